/*
 * Stores image bytes as files under a root folder laid out as type/source/date/hour, reads them
 * back by time range, and can delete old date and hour folders on a background task. StoreImage
 * and GetImages both build and parse names through the shared PathHelper, so the reader expects
 * the same pattern the writer produces. The multi-type and multi-source GetImages overloads repeat
 * the single search for each distinct value and then sort the combined list by time. Start
 * launches the cleanup loop only when keepHours is positive. Stop raises a volatile flag that the
 * loop polls, then waits for the loop to end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using ImageStore.DAO;
using log4net;

namespace ImageStore
{
    public class ImageStoreHandler : I_StoreImages, I_FetchImages
    {
        private static readonly log4net.ILog m_logger = LogManager.GetLogger("ImageStore");

        /// <summary>
        /// Cleanup runs at most once per 60 s, while the loop polls every 500 ms between runs.
        /// </summary>
        private const int CLEANUP_CHECK_INTERVAL_SEC = 60;
        public const string DEFAULT_EXTENSION = "jpg";

        /// <summary>
        /// Age in hours beyond which cleanup deletes folders; zero or a negative value keeps Start
        /// from launching the cleanup task.
        /// </summary>
        private int m_keepHours;
        /// <summary>
        /// Written by Stop on the caller's thread and read by the cleanup task, so volatile keeps
        /// the task from missing the change.
        /// </summary>
        private volatile bool m_stopped;
        /// <summary>
        /// Unix time in milliseconds at or after which the next cleanup pass may run.
        /// </summary>
        private Int64 m_nextCleanup;
        /// <summary>
        /// Limit on images loaded per single-type, single-source search; the multi-value overloads
        /// apply it to each inner search separately.
        /// </summary>
        private int m_maxImages;

        private Task m_cleanupTask;

        private PathHelper m_pathHelper;

        /// <summary>
        /// Invoked after each folder deletion with that folder's path; exceptions it throws are
        /// logged and do not stop cleanup.
        /// </summary>
        public OnImageDirectoryRemovedType OnImageDirectoryRemoved;

        /// <summary>
        /// A failure to create the root throws from the constructor rather than being logged. The
        /// first cleanup pass is scheduled 60 s after construction.
        /// </summary>
        public ImageStoreHandler(string rootPath, int maxImages, int keepHours)
        {
            // Ensure given root exists.
            CreatePathIfNeeded(rootPath);

            m_keepHours = keepHours;
            m_maxImages = maxImages;

            m_pathHelper = new PathHelper(rootPath);

            // Set initial cleanup time.
            SetNextCleanup();
        }

        /// <summary>
        /// Does nothing if a task is already running; after Stop a new call starts a fresh task,
        /// because Stop clears m_cleanupTask.
        /// </summary>
        public void Start()
        {
            if (m_keepHours > 0 && m_cleanupTask == null)
            {
                // Reset before launch so that an earlier Stop does not end the new loop at once.
                m_stopped = false;
                m_cleanupTask = Task.Run(() => HandleCleanup());
            }
        }

        /// <summary>
        /// Blocks until the loop notices the flag, which can take up to one 500 ms sleep plus the
        /// deletion of the folder in progress.
        /// </summary>
        public void Stop()
        {
            m_stopped = true;

            if (m_cleanupTask != null)
            {
                m_cleanupTask.Wait();
                m_cleanupTask = null;
            }
        }

        /// <summary>
        /// Returns the full path of the written file, or null when the folder cannot be created,
        /// the name holds invalid characters or writing fails; each failure is logged rather than
        /// thrown.
        /// </summary>
        public string StoreImage(ImgTypeEnum imgType, string source, string identifier, DateTime time, byte[] image, string extension = DEFAULT_EXTENSION)
        {
            // Folder and file names are built from UTC, and the readers convert them back with
            // ToLocalTime; a DateTime of unspecified kind is treated as local here.
            time = time.ToUniversalTime();

            // Determine directory path.
            string fileDir = m_pathHelper.GetFilePath(imgType, source, time);

            // Ensure directory exists.
            try
            {
                CreatePathIfNeeded(fileDir);
            }
            catch (Exception ex)
            {
                m_logger.ErrorFormat("Error creating or accessing file path '{0}': {1}", fileDir, ex.Message);
                return null;
            }

            // Determine file name.
            string filename = m_pathHelper.GetFileName(source, identifier, time, extension);
            // Source and identifier are already sanitized, but the extension is used as given, so
            // a character such as a path separator in it is caught by this check.
            if (filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                m_logger.ErrorFormat("Invalid file name '{0}'", filename);
                return null;
            }

            // Determine full file path.
            string filePath = Path.Combine(fileDir, filename);

            // Write file.
            try
            {
                // FileMode.Create replaces an existing file, so two stores with the same source,
                // identifier and millisecond overwrite each other. A null image throws inside this
                // try and is reported as a write failure.
                WriteFile(filePath, image);
            }
            catch (Exception ex)
            {
                m_logger.ErrorFormat("Failed to write file '{0}': {1}", filePath, ex.Message);
                return null;
            }

            // Return file path.
            return filePath;
        }

        public string StoreImage(ImageData imgData)
        {
            if (imgData == null) return null;

            // An empty or missing extension falls back to jpg, and the type string is mapped
            // through StringToImgType.
            return StoreImage(StringToImgType(imgData.ImgType), imgData.Source, imgData.Identifier, imgData.Time, imgData.Image, string.IsNullOrEmpty(imgData.Extension) ? ImageStoreHandler.DEFAULT_EXTENSION : imgData.Extension);
        }

        /// <summary>
        /// Matching is case-insensitive, and any unrecognized name, for example "Thumb", maps to
        /// GENERIC and so to the generic folder.
        /// </summary>
        private ImgTypeEnum StringToImgType(string imgType)
        {
            imgType = imgType.ToLower();
            switch (imgType)
            {
                case "cutout":
                    return ImgTypeEnum.CUTOUT;
                case "overview":
                    return ImgTypeEnum.OVERVIEW;
            }
            return ImgTypeEnum.GENERIC;
        }

        /// <summary>
        /// Appends matches to lstImageData and returns true only when more matches existed than
        /// m_maxImages, meaning the result was cut off. A match must fall in [startTime, endTime),
        /// pass the identifier wildcard and pass the optional filter. Date and hour folders outside
        /// the range are skipped before their files are listed.
        /// </summary>
        public bool GetImages(List<ImageData> lstImageData, string imgType, string source, string identifier, DateTime startTime, DateTime endTime, bool skipFirstImage, ImageFilterHandler imageFilterHandler = null)
        {
            if (string.IsNullOrWhiteSpace(source)) return false;

            // The folder path uses the sanitized source, while each result keeps the caller's
            // source string.
            string sanSource = m_pathHelper.Sanatize(source);

            string typeDir = m_pathHelper.GetFilePath(StringToImgType(imgType), sanSource);

            if (!Directory.Exists(typeDir)) return false;

            Regex searchIdentifier = null;
            if (!string.IsNullOrEmpty(identifier))
            {
                // Only '*' acts as a wildcard: Regex.Escape turns it into "\*", which is replaced
                // by ".*". For example "cam*" yields ^cam.*$, which matches "cam12" but not
                // "xcam"; every other character must match literally across the whole identifier.
                searchIdentifier = new Regex("^" + Regex.Escape(identifier).Replace("\\*", ".*") + "$");
            }

            int imgCount = 0;
            //Iterate over date dirs and load matching images
            foreach (string dateDir in Directory.GetDirectories(typeDir))
            {
                string dateDirName = Path.GetFileName(dateDir);
                // Folders that are not eight digits are dropped before any date parsing.
                if (!m_pathHelper.IsDateMatch(dateDirName)) continue;
                if (!m_pathHelper.IsRelevantDate(dateDirName, startTime, endTime)) continue;

                foreach (string hourDir in Directory.GetDirectories(dateDir))
                {
                    string hourDirName = Path.GetFileName(hourDir);
                    if (!m_pathHelper.IsHourMatch(hourDirName)) continue;
                    if (!m_pathHelper.IsRelevantHour(dateDirName, hourDirName, startTime, endTime)) continue;

                    foreach (string file in Directory.GetFiles(hourDir))
                    {
                        string filename = Path.GetFileName(file);
                        ImageData imgData = new ImageData();
                        imgData.ImgType = imgType;
                        // Source is set before parsing so that ParseFileName keeps it instead of
                        // taking the sanitized form from the file name.
                        imgData.Source = source;
                        if (m_pathHelper.ParseFileName(filename, imgData) && imgData.Time >= startTime && imgData.Time < endTime && m_pathHelper.IsIdentifierMatch(searchIdentifier, imgData.Identifier))
                        {
                            // Check if image passsed callback filter.
                            bool includeImage = true;
                            if (imageFilterHandler != null)
                            {
                                includeImage = imageFilterHandler(imgData);
                            }

                            if (includeImage)
                            {
                                // A skipped first image still counts toward the limit: with
                                // m_maxImages 2 and skipFirstImage, the first match is counted and
                                // skipped, the second is loaded, and the third returns true.
                                imgCount++;
                                if (imgCount > m_maxImages)
                                {
                                    return true;
                                }

                                if (imgCount == 1 && skipFirstImage)
                                {
                                    continue;
                                }

                                // Bytes are read only for images that pass every check and the
                                // limit, so rejected files cost only a directory listing.
                                imgData.Image = File.ReadAllBytes(file);
                                lstImageData.Add(imgData);
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sorts in place by Time, oldest first, using ImageDataComparer.
        /// </summary>
        private void SortImageList(List<ImageData> lstImageData)
        {
            ImageDataComparer comparer = new ImageDataComparer();
            lstImageData.Sort(comparer);
        }

        /// <summary>
        /// Duplicate type names are searched once. Each inner search has its own limit and its own
        /// skipped first image, so the list can hold up to m_maxImages entries per type; the result
        /// is true if any inner search was cut off.
        /// </summary>
        public bool GetImages(List<ImageData> lstImageData, string[] imgTypes, string source, string identifier, DateTime startTime, DateTime endTime, bool skipFirstImage, ImageFilterHandler imageFilterHandler = null)
        {
            if (imgTypes == null) return false;

            HashSet<string> uniqueImgTypes = new HashSet<string>(imgTypes);
            bool hasMore = false;
            foreach(string imgType in uniqueImgTypes)
            {
                if (GetImages(lstImageData, imgType, source, identifier, startTime, endTime, skipFirstImage, imageFilterHandler))
                {
                    hasMore = true;
                }
            }

            // sort imageList
            SortImageList(lstImageData);
            return hasMore;
        }

        /// <summary>
        /// Follows the same rules as the type overload, applied to each distinct source.
        /// </summary>
        public bool GetImages(List<ImageData> lstImageData, string imgType, List<string> sources, string identifier, DateTime startTime, DateTime endTime, bool skipFirstImage, ImageFilterHandler imageFilterHandler = null)
        {
            if (sources == null) return false;

            HashSet<string> uniqueSources = new HashSet<string>(sources);
            bool hasMore = false;
            foreach(string source in uniqueSources)
            {
                if (GetImages(lstImageData, imgType, source, identifier, startTime, endTime, skipFirstImage, imageFilterHandler))
                {
                    hasMore = true;
                }
            }

            // sort imageList
            SortImageList(lstImageData);
            return hasMore;
        }

        /// <summary>
        /// Directory.CreateDirectory also creates every missing parent, so a full
        /// type/source/date/hour path is built in one call.
        /// </summary>
        private void CreatePathIfNeeded(string path)
        {
            if (!Directory.Exists(path))
            {
                m_logger.DebugFormat("Creating root directory '{0}'", path);
                Directory.CreateDirectory(path);
            }
        }

        private void WriteFile(string path, byte[] content)
        {
            using (BinaryWriter file = new BinaryWriter(File.Open(path, FileMode.Create)))
            {
                file.Write(content);
            }

            m_logger.DebugFormat("Written '{0}' ({1} bytes)", path, content.Length);
        }

        /// <summary>
        /// Runs on the task from Start until m_stopped is set. Each pass walks only the type
        /// folders whose names match an ImgTypeEnum name. Any exception ends that pass and is
        /// logged, and the finally block still schedules the next pass 60 s later.
        /// </summary>
        private void HandleCleanup()
        {
            m_logger.Debug("Started cleanup task");
            while (!m_stopped)
            {
                // Attempt clean-up only if it's time.
                System.Threading.Thread.Sleep(500);
                // Between passes the loop only sleeps, so Stop is noticed within about 500 ms.
                if (this.EpochMsec < m_nextCleanup) continue;

                //Iterate over type dirs and remove directories that are too old
                try
                {
                    foreach (string imgTypeDir in Directory.GetDirectories(m_pathHelper.RootPath))
                    {
                        if (m_stopped) break;

                        string imgType = Path.GetFileName(imgTypeDir);
                        if (!m_pathHelper.IsValidType(imgType)) continue;

                        // Perform cleaning for each type directory.
                        CleanTypeDir(imgTypeDir);
                    }
                }
                catch (Exception ex)
                {
                    m_logger.ErrorFormat("Error while cleaning: {0}", ex.Message);
                }
                finally
                {
                    // Schedule next clean-up.
                    SetNextCleanup();
                }
            }
        }

        /// <summary>
        /// keepFromTime is in UTC because folder names are written in UTC, and fixed-width digit
        /// strings compare in the same order as the dates they name. For example, with keepHours 30
        /// at 06:00 UTC the cutoff is 00:00 UTC on the previous day. Older date folders are deleted
        /// whole, that day's folder goes to CleanupDateDir, and newer ones are left alone.
        /// </summary>
        private void CleanTypeDir(string typeDir)
        {
            //Determine oldest date / hour according to the current time.
            DateTime keepFromTime = DateTime.Now.ToUniversalTime().AddHours(-1 * m_keepHours);
            string oldestDate = m_pathHelper.GetDateStr(keepFromTime);

            // Iterate over source dirs.
            foreach (string dateDir in Directory.GetDirectories(typeDir))
            {
                //Iterate over date directories.
                foreach (string hourDir in Directory.GetDirectories(dateDir))
                {
                    // Check for exit.
                    if (m_stopped) break;

                    // Check if folder is a valid date directory.
                    string hourDirName = Path.GetFileName(hourDir);
                    // Second-level folders that are not eight-digit dates are left untouched.
                    if (!m_pathHelper.IsDateMatch(hourDirName)) continue;

                    // Remove if date dir is older than oldest date.
                    if (hourDirName.CompareTo(oldestDate) < 0)
                    {
                        RemoveDirectory(hourDir);
                        continue;
                    }

                    // Check if we reached the oldest day.
                    if (hourDirName.CompareTo(oldestDate) == 0)
                    {
                        // Delete hours before the keep threshold.
                        CleanupDateDir(hourDir, keepFromTime);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes hour folders whose two-digit name sorts before the hour of utcKeepTime. A keep
        /// hour of "09" removes "00" through "08" and keeps "09" onward. Folders whose names are
        /// not two digits stay.
        /// </summary>
        private void CleanupDateDir(string dateDir, DateTime utcKeepTime)
        {
            string keepHour = m_pathHelper.GetHourStr(utcKeepTime);

            foreach (string hourDir in Directory.GetDirectories(dateDir))
            {
                // Check for exit.
                if (m_stopped) break;

                string hourDirName = Path.GetFileName(hourDir);

                // Check hour is valid and if threshold has reached.
                bool remove = m_pathHelper.IsHourMatch(hourDirName) && hourDirName.CompareTo(keepHour) < 0;
                if (remove)
                {
                    RemoveDirectory(hourDir);
                    continue;
                }
            }
        }

        /// <summary>
        /// Current UTC time as Unix milliseconds, the same scale that m_nextCleanup uses.
        /// </summary>
        private Int64 EpochMsec
        {
            get {
                DateTime utcDateTime = DateTime.UtcNow;
                return ((DateTimeOffset)utcDateTime).ToUnixTimeMilliseconds();
            }
        }

        /// <summary>
        /// Now plus 60 × 1000 = 60000 ms.
        /// </summary>
        private void SetNextCleanup()
        {
            m_nextCleanup = EpochMsec + CLEANUP_CHECK_INTERVAL_SEC * 1000;
        }

        /// <summary>
        /// Deletes the folder and everything in it. A failed delete throws up to HandleCleanup and
        /// ends that pass, so the event fires only after a successful delete.
        /// </summary>
        private void RemoveDirectory(string directory)
        {
            m_logger.DebugFormat("Cleanup directory '{0}'", directory);
            Directory.Delete(directory, true);

            // Call directory removed event handler.
            try
            {
                OnImageDirectoryRemoved?.Invoke(directory);
            }
            catch (Exception ex)
            {
                m_logger.ErrorFormat("Error in OnImageDirectoryRemoved call: {0}", ex.Message);
            }
        }
    }
}
