// Stands in for the HttpMultipartParser library (MultipartFormDataParser, FilePart), which no registry serves.
// Written from its callers in ANPRServer (Axis and Hikvision2 workers): Parse(Stream) reads a whole
// multipart/form-data body, takes the boundary from its first line, and lists every part in Files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace HttpMultipartParser
{
    /// <summary>One part of a multipart/form-data body.</summary>
    public class FilePart
    {
        public FilePart(string name, string fileName, Stream data, string contentType)
        {
            Name = name;
            FileName = fileName;
            Data = data;
            ContentType = contentType;
        }

        public string Name { get; private set; }
        public string FileName { get; private set; }
        public string ContentType { get; private set; }
        public Stream Data { get; private set; }
    }

    /// <summary>Parses a multipart/form-data body; the boundary is the body's first non-blank line.</summary>
    public class MultipartFormDataParser
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        private MultipartFormDataParser()
        {
            Files = new List<FilePart>();
        }

        /// <summary>Every part of the body, in the order sent (also parts without a file name).</summary>
        public List<FilePart> Files { get; private set; }

        public static MultipartFormDataParser Parse(Stream stream)
        {
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                body = ms.ToArray();
            }

            MultipartFormDataParser parser = new MultipartFormDataParser();
            int pos = 0;
            string line;
            do
            {
                line = ReadLine(body, ref pos);
            } while (line != null && line.Length == 0);
            if (line == null || !line.StartsWith("--"))
            {
                throw new InvalidDataException("Multipart body does not start with a boundary");
            }
            byte[] delimiter = Latin1.GetBytes("\n" + line);

            while (pos < body.Length)
            {
                // Part headers up to the empty line
                string name = null, fileName = null, contentType = "text/plain";
                while ((line = ReadLine(body, ref pos)) != null && line.Length > 0)
                {
                    int colon = line.IndexOf(':');
                    if (colon < 0)
                    {
                        continue;
                    }
                    string header = line.Substring(0, colon).Trim();
                    string value = line.Substring(colon + 1).Trim();
                    if (header.Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                    {
                        name = GetParameter(value, "name");
                        fileName = GetParameter(value, "filename");
                    }
                    else if (header.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        contentType = value;
                    }
                }

                // Part body up to the next "\n--boundary" (the CR before it, if any, is not data)
                int end = IndexOf(body, delimiter, pos - 1); // an empty part ends on the header block's own '\n'
                if (end < 0)
                {
                    throw new InvalidDataException("Multipart body ends without a closing boundary");
                }
                int dataEnd = Math.Max(pos, (end > pos && body[end - 1] == '\r') ? end - 1 : end);
                parser.Files.Add(new FilePart(name, fileName, new MemoryStream(body, pos, dataEnd - pos, false), contentType));

                pos = end + delimiter.Length;
                if (pos + 1 < body.Length && body[pos] == '-' && body[pos + 1] == '-')
                {
                    break; // closing boundary
                }
                ReadLine(body, ref pos); // rest of the boundary line
            }
            return parser;
        }

        private static string ReadLine(byte[] body, ref int pos)
        {
            if (pos >= body.Length)
            {
                return null;
            }
            int end = Array.IndexOf(body, (byte)'\n', pos);
            if (end < 0)
            {
                end = body.Length;
            }
            string line = Latin1.GetString(body, pos, end - pos).TrimEnd('\r');
            pos = end + 1;
            return line;
        }

        private static string GetParameter(string headerValue, string parameter)
        {
            foreach (string item in headerValue.Split(';'))
            {
                int eq = item.IndexOf('=');
                if (eq > 0 && item.Substring(0, eq).Trim().Equals(parameter, StringComparison.OrdinalIgnoreCase))
                {
                    return item.Substring(eq + 1).Trim().Trim('"');
                }
            }
            return null;
        }

        private static int IndexOf(byte[] body, byte[] pattern, int start)
        {
            for (int i = start; i <= body.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && body[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
