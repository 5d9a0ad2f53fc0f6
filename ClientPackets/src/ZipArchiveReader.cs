using System.Collections.Generic;
using System.IO;
using at;
using Ionic.Zip;
using log4net;

namespace ClientPackets
{
    /// <summary>
    /// The zip container (readonly)
    /// </summary>
    public class ZipArchiveReader
    {
        /// <summary>
        /// The zip containers path equals the webapp path
        /// </summary>
        private string _webAppPath;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="zipFile">The zip file</param>
        public ZipArchiveReader(string zipFile)
        {
            // The path is stored as given; whether the file exists is checked separately by
            // ArchiveExists, so construction never touches the file system.
            _webAppPath = zipFile;
        }

        /// <summary>
        /// Check if container exists.
        /// </summary>
        /// <returns>true if container file exists</returns>
        public bool ArchiveExists()
        {
            // A missing archive is logged and reported as false instead of throwing, so the caller
            // decides whether that is fatal.
            if (!File.Exists(_webAppPath))
            {
                log.ErrorFormat(Messages.FileNotFound, _webAppPath);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get a List of all internal pathes to all files in webapp folder inside the zip container.
        /// Filesnames are with full path, based on the webapp folder.
        /// </summary>
        /// <returns>List with all filenames</returns>
        public List<string> ListEntries()
        {
            var filenames = new List<string>();
            // The archive is opened again on every call and closed before returning, so no file
            // handle is held between calls.
            using (var zip = ZipFile.Read(_webAppPath))
            {
                foreach (var e in zip.SelectEntries(Messages.WebAppSelector))
                {
                    // Names are stored as the archive reports them, relative to its root. Callers
                    // look up request paths against this list, so both must use the same
                    // separators.
                    filenames.Add(e.FileName);
                }
            }
            return filenames;
        }

        /// <summary>
        /// Get content of a file in webapp folder of internal zip container.
        /// 
        /// all pathes are # webapp referenced, for example to get:
        ///    login.htm in webapp folder, get('login.htm)
        ///    index.js in subfolder lib, get('lib/index.js')
        /// </summary>
        /// <param name="path">The path to the file inside the zip archive (with webapp folder as base)</param>
        /// <returns>Content as byte array</returns>
        public byte[] ReadEntry(string path)
        {
            try
            {
                // The request path is split so SelectEntries can match the file name inside that
                // directory of the archive. For "lib/index.js" this gives dir "lib" and filename
                // "index.js".
                string dir = Path.GetDirectoryName(path);
                string filename = Path.GetFileName(path);

                using (var zip = ZipFile.Read(_webAppPath))
                {
                    foreach (ZipEntry e in zip.SelectEntries(filename, dir))
                    {
                        using (MemoryStream memStream = new MemoryStream())
                        {
                            // Every entry is extracted with the same archive password. The first
                            // match is returned at once, so any further matches are never read.
                            e.ExtractWithPassword(memStream, Messages.ZipExtractionKey);

                            return memStream.ToArray();
                        }
                    }
                }

                // A null result means no entry matched. The catch below also returns null, so
                // callers cannot tell "not found" from "failed to read".
                return null;
            }
            catch 
            {
                log.Warn(string.Format(Messages.FileContentLoadError, _webAppPath));
                return null;
            }
            
        }

        private static readonly ILog log = LogManager.GetLogger(Messages.ZipLogName);
    }
}
