using System;
using System.Linq;
using static LorvaTro.Logic.LanguageHandling;
using App.Contracts;
using App.Keys;

namespace App.Contracts
{
    //Basic logging class.  All classes to inherit from this
    public class FileLogBase
    {
        /// <summary>
        /// Null when no file name was given.
        /// </summary>
        protected string FilePath;

        public FileLogBase(string fileName)
        {
            // A null name skips directory creation and leaves no path to write to.
            if (fileName != null)
            {
                //Ensure directory exists
                string directory = System.IO.Path.GetDirectoryName(fileName);
                // A bare file name has no directory part, and creating an empty directory name
                // would throw.
                if (!String.IsNullOrEmpty(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }

                //Ensure file doesn't already exist (if so, use an alternative)
                FilePath = this.GetUniquePath(fileName);
            }
            else
            {
                FilePath = null;
            }
        }

        //Ensure file doesn't already exist (if so, use an alternative)
        //Return file to create if it doesn't exist
        protected string GetUniquePath(string fileNameIn)
        {
            // The check and the later file creation are separate steps, so a file made in between
            // is not detected.
            if (!System.IO.File.Exists(fileNameIn))
            {
                return fileNameIn;
            }

            string fileName = System.IO.Path.GetFileNameWithoutExtension(fileNameIn);
            string directory = System.IO.Path.GetDirectoryName(fileNameIn);
            string extension = System.IO.Path.GetExtension(fileNameIn);
            // Tries numbered variants from 1 up to 99999 and takes the first that does not exist.
            for (int i = 1; i < 100000; i++)
            {
                //Return overridden value if doesn't exist
                string fileNameOut = String.Format(StringTable.GetEntry0(), directory, fileName, i, extension);
                if (!System.IO.File.Exists(fileNameOut))
                {
                    return fileNameOut;
                }
            }

            //Fall back to a backup name
            return String.Format(StringTable.GetEntry1(), directory, extension);
        }

        /// <summary>
        /// Static and null-sensitive: a null text throws on ToUpper. The suffix appended depends on
        /// a case-insensitive contains check.
        /// </summary>
        public static string NormalizeText(string text)
        {
            return (text + (text.ToUpper().Contains(StringTable.GetEntry2()) ? StringTable.GetEntry4() : StringTable.GetEntry3()))
                .Replace(StringTable.GetEntry5(), StringTable.GetEntry6())
                .Replace(StringTable.GetEntry7(), StringTable.GetEntry8());
        }

        /// <summary>
        /// One shared logger for every class derived from this one.
        /// </summary>
        protected static log4net.ILog Log = log4net.LogManager.GetLogger(StringTable.GetEntry9());
    }
}
