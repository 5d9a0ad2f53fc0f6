/*
 * Builds and parses the image store's names: root/type/source/yyyyMMdd/HH for folders and
 * source_identifier_timestamp.extension for files, with a 17-digit timestamp. Source and
 * identifier text is reduced to an allowed character set before use. The date and hour checks
 * decide whether a folder can hold images in a time range, and ParseFileName turns a stored name
 * back into ImageData. Times in names are treated as UTC and converted to local time when read
 * back.
 */
using ImageStore.DAO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ImageStore
{
    public class PathHelper
    {
        private static readonly string DATE_FMT = "yyyyMMdd";
        private static readonly string DATE_REGEX = @"^\d{4}\d{2}\d{2}$";
        private static readonly string HOUR_FMT = "HH";
        private static readonly string HOUR_REGEX = @"^\d{2}$";
        /// <summary>
        /// HHmmssfff gives nine digits, and with the eight-digit date that makes 17, the length
        /// FILE_NAME_REGEX expects.
        /// </summary>
        private static readonly string TIME_FMT = HOUR_FMT + "mmssfff";
        private static readonly string DATE_TIME_FMT = DATE_FMT + TIME_FMT;
        /// <summary>
        /// Groups are source, identifier, timestamp and extension. The greedy first group takes
        /// everything up to the last two underscores before the timestamp, so underscores in a
        /// source still parse, while the identifier must contain none.
        /// </summary>
        private static readonly string FILE_NAME_REGEX = @"^(.+)_(.+)_([0-9]{17})[.](.+)$";

        private string m_rootPath;
        public string RootPath => m_rootPath;

        public PathHelper(string rootPath)
        {
            m_rootPath = rootPath;
        }

        public string GetFilePath()
        {
            return m_rootPath;
        }

        public string GetFilePath(ImgTypeEnum imgType)
        {
            var list = new List<string>{m_rootPath, ImgTypeToStr(imgType)};
            return Path.Combine(list.ToArray());
        }
        public string GetFilePath(ImgTypeEnum imgType, string source)
        {
            // Sources may arrive raw or already sanitized: disallowed characters become '#', and
            // '#' maps to itself, so a second pass changes nothing.
            var list = new List<string>{m_rootPath, ImgTypeToStr(imgType), Sanatize(source)};
            return Path.Combine(list.ToArray());
        }

        /// <summary>
        /// The invariant culture keeps folder names independent of the machine's culture settings.
        /// </summary>
        public string GetFilePath(ImgTypeEnum imgType, string source, DateTime time)
        {
            var list = new List<string>
                     {
                         m_rootPath,
                         ImgTypeToStr(imgType),
                         Sanatize(source),
                         time.ToString(DATE_FMT, CultureInfo.InvariantCulture),
                         time.ToString(HOUR_FMT, CultureInfo.InvariantCulture)
                     };
            return Path.Combine(list.ToArray());
        }

        public string GetFileName(string source, string identifier, DateTime time, string extension)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Sanatize(source)).Append('_');
            // Identifiers are sanitized without '_' in the allowed set, since '_' separates the
            // fields of the name.
            sb.Append(Sanatize(identifier, true)).Append('_');
            sb.Append(time.ToString(DATE_FMT + TIME_FMT, CultureInfo.InvariantCulture)).Append(".");
            sb.Append(extension);
            return sb.ToString();
        }

        public static string ImgTypeToStr(ImgTypeEnum imgType)
        {
            switch (imgType)
            {
                case ImgTypeEnum.OVERVIEW:
                    return "overview";
                case ImgTypeEnum.CUTOUT:
                    return "cutout";
                default:
                    return "generic";
            }
        }

        public bool IsValidType(string typeStr)
        {
            // The list is built from the enum on every call, so the accepted names are "overview",
            // "cutout" and "generic", compared case-sensitively.
            List<string> list = new List<string>();
            foreach (ImgTypeEnum type in Enum.GetValues(typeof(ImgTypeEnum)))
            {
                list.Add(ImgTypeToStr(type));
            }
            return list.IndexOf(typeStr) >= 0;
        }

        /// <summary>
        /// Null or empty input is returned unchanged. Every character other than digits, ASCII
        /// letters, ä, ö, ü and their capitals, space, '-', '(', ')', '[', ']', '+' and, outside
        /// identifiers, '_' becomes '#'. For example, "cam/1" gives "cam#1", and identifier "a_b"
        /// gives "a#b".
        /// </summary>
        public string Sanatize(string value, bool isIdentifier = false)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (isIdentifier)
            {
                return Regex.Replace(value, @"[^0-9a-zäöüA-ZÄÖÜ \-\(\)\[\]\+]", "#");
            }

            return Regex.Replace(value, @"[^0-9a-zäöüA-ZÄÖÜ_ \-\(\)\[\]\+]", "#");
        }

        public string GetDateStr(DateTime value)
        {
            return value.ToString(DATE_FMT, CultureInfo.InvariantCulture);
        }

        public string GetHourStr(DateTime value)
        {
            return value.ToString(HOUR_FMT, CultureInfo.InvariantCulture);
        }

        public bool IsDateMatch(string value)
        {
            return Regex.IsMatch(value, DATE_REGEX);
        }

        public bool IsHourMatch(string value)
        {
            return Regex.IsMatch(value, HOUR_REGEX);
        }

        /// <summary>
        /// The parsed date counts as UTC midnight and is converted to local time before comparing.
        /// The result is true when that day's start lies in [startTime, endTime) or startTime falls
        /// within the day, that is, when the day overlaps the range.
        /// </summary>
        public bool IsRelevantDate(string dateValue, DateTime startTime, DateTime endTime)
        {
            DateTime dateTime;
            if (!DateTime.TryParseExact(dateValue, DATE_FMT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
            {
                return false;
            }

            dateTime = dateTime.ToLocalTime();
            DateTime nextDT = dateTime.AddDays(1);

            return startTime <= dateTime && endTime > dateTime || startTime >= dateTime && startTime < nextDT;
        }

        /// <summary>
        /// Applies the same test to a single hour. For example, a startTime of 14:30 and a folder
        /// hour that converts to 14:00 local match through the second clause, since 14:30 lies
        /// within 14:00–15:00.
        /// </summary>
        public bool IsRelevantHour(string dateValue, string hourValue, DateTime startTime, DateTime endTime)
        {
            DateTime dateTime;
            if (!DateTime.TryParseExact(dateValue + hourValue, DATE_FMT + HOUR_FMT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
            {
                return false;
            }

            dateTime = dateTime.ToLocalTime();
            DateTime nextDT = dateTime.AddHours(1);

            return startTime <= dateTime && endTime > dateTime || startTime >= dateTime && startTime < nextDT;
        }
        /// <summary>
        /// Returns false for a null or blank name, a name not matching FILE_NAME_REGEX, or an
        /// unparsable timestamp. In the last case Identifier, Extension and possibly Source have
        /// already been written to imgData.
        /// </summary>
        public bool ParseFileName(string fileName, ImageData imgData)
        {
            if (string.IsNullOrWhiteSpace(fileName) || imgData == null) return false;

            Match match = Regex.Match(fileName, FILE_NAME_REGEX);
            if (match == null || !match.Success)
            {
                return false;
            }

            // set source when not already set
            if (imgData.Source == null)
            {
                imgData.Source = match.Groups[1].Value;
            }
            imgData.Identifier = match.Groups[2].Value;
            imgData.Extension = match.Groups[4].Value;

            DateTime dateTime;
            if (!DateTime.TryParseExact(match.Groups[3].Value, DATE_TIME_FMT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
            {
                return false;
            }
            imgData.Time = dateTime.ToLocalTime();

            return true;
        }

        /// <summary>
        /// A null pattern accepts every identifier.
        /// </summary>
        public bool IsIdentifierMatch(Regex searchIdentifier, string identifier)
        {
            if (searchIdentifier == null) return true;
            return searchIdentifier.IsMatch(identifier);
        }

        /// <summary>
        /// Builds the same '*' wildcard pattern as GetImages; null or empty search text accepts
        /// every identifier.
        /// </summary>
        public bool IsIdentifierMatch(string searchIdentifier, string identifier)
        {
            if (string.IsNullOrEmpty(searchIdentifier)) return true;

            Regex regexIdentifier = new Regex("^" + Regex.Escape(searchIdentifier).Replace("\\*", ".*") + "$");
            return IsIdentifierMatch(regexIdentifier, identifier);
        }

    }
}
