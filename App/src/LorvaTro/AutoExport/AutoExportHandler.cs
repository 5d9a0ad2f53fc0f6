/*
 * Records occupation values and "full" events for each parking|department key, and writes them as
 * CSV rows to the directories set in the configuration. SetOccupation and SetFull only update
 * dictionaries, each guarded by a lock on that dictionary. A worker thread started at the end of
 * the constructor wakes about once a second and writes pending data under the same locks. Repeated
 * full reports are suppressed per acuAddress by the last userId seen, and that memory is cleared
 * whenever a key's occupation value changes. Once an hour the worker trims each export file to the
 * line limit. Dispose stops the worker and waits for it to finish.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace LorvaTro.AutoExport
{
    public class AutoExportHandler : IDisposable
    {
        /// <summary>
        /// The 'Z' here is only literal text and converts nothing, so values must already be UTC
        /// when formatted (see the ToUniversalTime call and the use of DateTime.UtcNow).
        /// </summary>
        private const string DATETIME_FMT = "yyyy-MM-ddTHH:mm:ss.fffZ";
        private static readonly ILog m_logger = LogManager.GetLogger("AuEx");
        /// <summary>
        /// Used when Generic is absent or MaxLines is 0; a negative MaxLines turns trimming off
        /// instead.
        /// </summary>
        private const int DEFAULT_MAX_LINES = 10000;

        /// <summary>
        /// Keyed by "parkingId|departmentId" and filled once by ProcessConfig before the worker
        /// starts; after that these maps are only read.
        /// </summary>
        private Dictionary<string, AutoExportOccupation> m_occupationConfig;
        private Dictionary<string, AutoExportFull> m_fullConfig;

        /// <summary>
        /// Holds the latest occupation value per key; the dictionary itself also serves as the lock
        /// for that state.
        /// </summary>
        private Dictionary<string, OccupationEntry> m_occupation;
        /// <summary>
        /// Full-event timestamps per key that are waiting to be written; the worker empties each
        /// list after appending it.
        /// </summary>
        private Dictionary<string, List<DateTime>> m_full;
        /// <summary>
        /// Per key, maps acuAddress to the last userId recorded, so SetFull can drop a report that
        /// repeats it.
        /// </summary>
        private Dictionary<string, Dictionary<int, int>> m_fullHoldoff;

        /// <summary>
        /// Marked volatile so the worker loop sees the false written by Dispose.
        /// </summary>
        private volatile bool m_running;
        private Thread m_thread;
        private int m_maxLines = DEFAULT_MAX_LINES;

        /// <summary>
        /// Debug messages already logged once; it grows by at most one entry per configured
        /// occupation key.
        /// </summary>
        private List<string> m_lstLog = new List<string>();

        /// <summary>
        /// If ProcessConfig throws on a bad entry, the constructor is abandoned before any thread
        /// is created.
        /// </summary>
        public AutoExportHandler(AutoExportConfig config)
        {
            // Example: MaxLines -1 gives m_maxLines -1, which is logged as "disabled" and skips
            // HandleLineLimit.
            if ((config.Generic != null) && (config.Generic.MaxLines != 0))
            {
                m_maxLines = config.Generic.MaxLines;
            }

            m_occupationConfig = new Dictionary<string, AutoExportOccupation>();
            m_fullConfig = new Dictionary<string, AutoExportFull>();
            m_occupation = new Dictionary<string, OccupationEntry>();
            m_full = new Dictionary<string, List<DateTime>>();
            m_fullHoldoff = new Dictionary<string, Dictionary<int, int>>();

            ProcessConfig(config);
            m_logger.InfoFormat("AutoExport enabled (max lines {0}); occupaton count: {1}, full count: {2}",
                (m_maxLines <= 0) ? "disabled" : m_maxLines.ToString(), 
                (config.Occupation == null) ? 0 : config.Occupation.Count,
                (config.Full == null) ? 0 : config.Full.Count);

            // The thread starts only after every map is filled, so the worker never sees a partly
            // built configuration.
            m_thread = new Thread(DoWork);
            m_running = true;
            m_thread.Start();
        }

        /// <summary>
        /// Calls for keys without an occupation config are ignored. The first call for a key
        /// creates an entry whose NextExport is DateTime.MinValue, so the next worker pass writes
        /// it. A changed value clears the key's full-event holdoff, so SetFull records the same
        /// acuAddress/userId pair again.
        /// </summary>
        public void SetOccupation(DateTime timeStamp, int parkingIdx, int departmentId, int occupation)
        {
            var key = GetBaseKey(parkingIdx, departmentId);
            if (!m_occupationConfig.ContainsKey(key))
            {
                return;
            }

            lock (m_occupation)
            {
                OccupationEntry entry;
                if (m_occupation.ContainsKey(key))
                {
                    entry = m_occupation[key];
                    if (entry.Occupation != occupation)
                    {
                        // Here m_fullHoldoff is locked while m_occupation is still held.
                        lock (m_fullHoldoff)
                        {
                            if (m_fullHoldoff.ContainsKey(key))
                            {
                                m_fullHoldoff[key].Clear();
                            }
                        }
                    }
                    entry.Occupation = occupation;
                    entry.TimeStamp = timeStamp;
                }
                else
                {
                    entry = new OccupationEntry() { Occupation = occupation, TimeStamp = timeStamp };
                    m_occupation.Add(key, entry);
                }
            }
        }

        /// <summary>
        /// Queues timestamp unless the same userId was already recorded for this acuAddress since
        /// the last occupation change. Example: (user 5, acu 3) queues t1; a repeat of (5, 3)
        /// returns at once; (6, 3) replaces the entry and queues its timestamp.
        /// </summary>
        public void SetFull(DateTime timeStamp, int parkingId, int departmentId, int userId, int acuAddress)
        {
            var key = GetBaseKey(parkingId, departmentId);
            if (!m_fullConfig.ContainsKey(key))
            {
                return;
            }

            lock (m_fullHoldoff)
            {
                Dictionary<int, int> holdoff;
                if (m_fullHoldoff.ContainsKey(key))
                {
                    holdoff = m_fullHoldoff[key];
                    if (holdoff.ContainsKey(acuAddress) && (holdoff[acuAddress] == userId))
                    {
                        // already known
                        return;
                    }

                    // Storing the new user means later repeats from this user on this address are
                    // suppressed.
                    holdoff[acuAddress] = userId;
                }
                else
                {
                    holdoff = new Dictionary<int, int>();
                    holdoff.Add(acuAddress, userId);
                    m_fullHoldoff[key] = holdoff;
                }
            }

            // The holdoff lock is released before this one is taken, so SetFull never holds both
            // locks at once.
            lock (m_full)
            {
                List<DateTime> list;
                if (m_full.ContainsKey(key))
                {
                    list = m_full[key];
                }
                else
                {
                    list = new List<DateTime>();
                    m_full[key] = list;
                }
                // Timestamps pile up here until the worker's next pass writes them.
                list.Add(timeStamp);
            }
        }

        /// <summary>
        /// The worker only checks m_running after its one-second sleep or between keys, so Join can
        /// wait about a second plus any file I/O in progress.
        /// </summary>
        public void Dispose()
        {
            m_running = false;
            if (m_thread != null)
            {
                m_thread.Join();
            }
        }

        /// <summary>
        /// Throws on the first invalid entry or duplicate key. Two entries with the same ParkingId
        /// and DepartmentId are rejected even if their directories differ.
        /// </summary>
        private void ProcessConfig(AutoExportConfig config)
        {
            if (config == null)
            {
                throw new Exception("AutoExportHandler configuration can not be null");
            }

            if (config.Occupation != null)
            {
                m_logger.DebugFormat("Found: {0} AutoExport configurations.", config.Occupation.Count);
                foreach (var entry in config.Occupation)
                {
                    ValidateBaseEntry(entry, "Occupation");

                    // Interval is a number of seconds, because the worker adds it with AddSeconds.
                    if (entry.Interval <= 0)
                    {
                        throw new Exception(string.Format("Occupation entry hads invalid interval: '{0}'", entry.Interval));
                    }

                    var key = GetBaseKey(entry);
                    if (m_occupationConfig.ContainsKey(key))
                    {
                        throw new Exception(string.Format("Occupation duplicate for parking|department: '{0}'", key));
                    }

                    m_logger.DebugFormat("Adding AutoExport configuration: {0}->{1} pId:{2}", key, entry.DepartmentId, entry.ParkingId);

                    m_occupationConfig.Add(key, entry);
                }
            }

            if (config.Full != null)
            {
                foreach (var entry in config.Full)
                {
                    ValidateBaseEntry(entry, "Full");

                    var key = GetBaseKey(entry);
                    if (m_fullConfig.ContainsKey(key))
                    {
                        throw new Exception(string.Format("Occupation duplicate for parking|department: '{0}'", key));
                    }

                    m_fullConfig.Add(key, entry);
                }
            }
        }

        /// <summary>
        /// ParkingId 0 is allowed, but DepartmentId must be at least 1. FileType must be exactly
        /// "csv", compared case-sensitively. The directory must already exist when the handler is
        /// constructed.
        /// </summary>
        private void ValidateBaseEntry(BaseExportEntry entry, string entryType)
        {
            if (entry == null)
            {
                throw new Exception(string.Format("{0} entry can not be null", entryType));
            }

            if (entry.ParkingId < 0)
            {
                throw new Exception(string.Format("{0} entry contains invalid parking id", entryType));
            }

            if (entry.DepartmentId <= 0)
            {
                throw new Exception(string.Format("{0} entry contains invalid department id", entryType));
            }

            if (entry.FileType != "csv")
            {
                throw new Exception(string.Format("{0} entry contains file type: '{1}'", entryType, entry.FileType));
            }

            if (string.IsNullOrEmpty(entry.Directory) || !Directory.Exists(entry.Directory))
            {
                throw new Exception(string.Format("{0} entry contains invalid directory: '{1}'", entryType, entry.Directory));
            }
        }

        /// <summary>
        /// Each pass runs in this order: the hourly line trim, then flushing full events, then
        /// writing due occupation rows. Any exception skips all work for the next 60 seconds.
        /// </summary>
        private void DoWork()
        {
            m_logger.Debug("Worker thread started");
            // Both start at MinValue, so nothing is blocked and the first pass trims the files.
            DateTime blockAll = DateTime.MinValue;
            DateTime nextLineHandling = DateTime.MinValue;
            while (m_running)
            {
                // check interval
                Thread.Sleep(1000);
                var now = DateTime.UtcNow;
                if (blockAll > now)
                {
                    continue;
                }
                try
                {
                    // nextLineHandling moves forward only after HandleLineLimit succeeds; if it
                    // throws, the trim is tried again once the 60-second block ends.
                    if ((nextLineHandling <= now) && (m_maxLines > 0))
                    {
                        HandleLineLimit();
                        nextLineHandling = now.AddHours(1);
                    }

                    // m_full stays locked during the file writes, so SetFull callers wait until
                    // the append is done.
                    lock (m_full)
                    {
                        foreach (var key in m_fullConfig.Keys)
                        {
                            if (!m_running)
                            {
                                break;
                            }
                            if (m_full.ContainsKey(key))
                            {
                                var list = m_full[key];
                                if (list.Count > 0)
                                {
                                    var config = m_fullConfig[key];
                                    var filePath = GetFullFilePath(config);
                                    // A header is added only when the file does not exist yet; an
                                    // existing file without one never gets it.
                                    if (!File.Exists(filePath) && config.IncludeHeader)
                                    {
                                        File.WriteAllLines(filePath, new string[] { "time" });
                                    }
                                    var stringList = new List<string>();
                                    foreach (var time in list)
                                    {
                                        // ToUniversalTime treats a timestamp of Unspecified kind
                                        // as local time.
                                        stringList.Add(time.ToUniversalTime().ToString(DATETIME_FMT));
                                    }
                                    File.AppendAllLines(filePath, stringList);
                                    // The list is cleared only after the append succeeds; if the
                                    // write throws, the timestamps stay and are written again
                                    // after the block.
                                    list.Clear();
                                }
                            }
                        }
                    }

                    // A row is written every interval with the current value, whether or not the
                    // value has changed.
                    lock (m_occupation)
                    {
                        foreach (var key in m_occupationConfig.Keys)
                        {
                            if (!m_running)
                            {
                                break;
                            }
                            if (m_occupation.ContainsKey(key))
                            {
                                var contains = string.Format("Occupation contains basekey: {0}", key);
                                // Logs the message only once per key, not on every one-second
                                // pass.
                                if (!m_lstLog.Contains(contains))
                                {
                                    m_logger.Debug(contains);
                                    m_lstLog.Add(contains);
                                }

                                var occ = m_occupation[key];
                                // The time written is the worker's current time, not the time
                                // passed to SetOccupation.
                                if (now >= occ.NextExport)
                                {
                                    var config = m_occupationConfig[key];
                                    var filePath = GetOccupationFilePath(config);
                                    if (!File.Exists(filePath) && config.IncludeHeader)
                                    {
                                        File.WriteAllLines(filePath, new string[] { "time;occupation" });
                                    }
                                    var toWrite = string.Format("{0};{1}", now.ToString(DATETIME_FMT), occ.Occupation);
                                    File.AppendAllLines(filePath, new string[] { toWrite });
                                    // The next export is scheduled from now, not from the last due
                                    // time. Example: Interval 60 and a pass at 10:00:00.5 give
                                    // 10:01:00.5, so the schedule can drift up to about a second
                                    // per row.
                                    occ.NextExport = now.AddSeconds(config.Interval);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the message text is logged, not the stack trace.
                    m_logger.WarnFormat(ex.Message);
                    blockAll = DateTime.UtcNow.AddSeconds(60);
                }
            }
            m_logger.Debug("Worker thread stopped");
        }

        /// <summary>
        /// Example: parking 2, department 7 gives "2|7".
        /// </summary>
        private string GetBaseKey(int parkingId, int departmentId)
        {
            return string.Format("{0}|{1}", parkingId, departmentId);
        }

        private string GetBaseKey(BaseExportEntry entry)
        {
            return GetBaseKey(entry.ParkingId, entry.DepartmentId);
        }

        private string GetOccupationKey(int parkingId, int departmentId)
        {
            return string.Format("{0}|{1}", parkingId, departmentId);
        }

        private string GetFullKey(int parkingId, int departmentId, int acuAddress)
        {
            return string.Format("{0}|{1}|{2}", parkingId, departmentId, acuAddress);
        }

        /// <summary>
        /// The file name is fixed within a directory, so entries of the same kind that share a
        /// directory write into one file.
        /// </summary>
        private string GetOccupationFilePath(BaseExportEntry config)
        {
            return Path.Combine(config.Directory, string.Format("occupation.{0}", config.FileType));
        }

        private string GetFullFilePath(BaseExportEntry config)
        {
            return Path.Combine(config.Directory, string.Format("full.{0}", config.FileType));
        }

        /// <summary>
        /// Paths are collected under the locks, but the files are trimmed without them. This method
        /// runs only on the worker thread, so the worker's own appends cannot interleave with it.
        /// </summary>
        private void HandleLineLimit()
        {
            var files = new List<string>();
            lock (m_full)
            {
                foreach (var key in m_fullConfig.Keys)
                {
                    var config = m_fullConfig[key];
                    files.Add(GetFullFilePath(config));
                }
            }
            lock (m_occupation)
            {
                foreach (var key in m_occupationConfig.Keys)
                {
                    var config = m_occupationConfig[key];
                    files.Add(GetOccupationFilePath(config));
                }
            }

            foreach (var file in files)
            {
                if (!m_running)
                {
                    return;
                }

                if (!File.Exists(file))
                {
                    continue;
                }

                var lines = File.ReadAllLines(file).ToList();
                // Files that are empty or already within the limit are left unread.
                if ((lines.Count <= 0) || (lines.Count <= m_maxLines))
                {
                    continue;
                }

                var first = 0;
                // Any first line starting with "time" is kept as a header and does not count
                // toward the limit.
                if (lines[0].StartsWith("time"))
                {
                    first = 1;
                }

                var toRemove = lines.Count - first - m_maxLines;
                if (toRemove > 0)
                {
                    lines.RemoveRange(first, toRemove);
                }
                File.WriteAllLines(file, lines);
            }
        }

        /// <summary>
        /// A mutable entry that is read and changed only while m_occupation is locked; NextExport
        /// defaults to DateTime.MinValue.
        /// </summary>
        private class OccupationEntry
        {
            public int Occupation { get; set; }
            public DateTime TimeStamp { get; set; }
            public DateTime NextExport { get; set; }
        }
    }
}
