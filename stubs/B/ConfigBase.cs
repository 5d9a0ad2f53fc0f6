// Stand-in for the maker's framework settings base: a key/value settings file (one "key=value" a line) in the
// program's data folder. Sections are the keys that start with "<section>_".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace B
{
    public class ConfigBase
    {
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
        private List<a.AccessLevel> m_allowedAccessLevels = new List<a.AccessLevel>();
        private string m_file;

        /// <summary>Folder of the loaded settings file.</summary>
        public string DataFolder { get; private set; }

        /// <summary>The licence level, filled from the framework's licence check (the settings file does not hold it).</summary>
        public a.LicenceType LicenceLevel { get; set; } = a.LicenceType.STD;

        /// <summary>Reads the settings file; a missing file gives empty settings.</summary>
        public void Load(string file)
        {
            m_file = Path.GetFullPath(file);
            DataFolder = Path.GetDirectoryName(m_file);
            lock (m_values)
            {
                m_values.Clear();
                if (!File.Exists(m_file))
                    return;
                foreach (string line in File.ReadAllLines(m_file, Encoding.UTF8))
                {
                    int eq = line.IndexOf('=');
                    if (line.StartsWith("#") || eq <= 0)
                        continue;
                    string key = line.Substring(0, eq).Trim();
                    string value = Unescape(line.Substring(eq + 1));
                    m_values[key] = ProtectedKeys().Contains(key) ? global::A.PasswordCipher.a(value) : value;
                }
            }
        }

        public void Save()
        {
            lock (m_values)
            {
                if (!string.IsNullOrEmpty(DataFolder))
                    Directory.CreateDirectory(DataFolder);
                File.WriteAllLines(m_file, m_values.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv =>
                    kv.Key + "=" + Escape(ProtectedKeys().Contains(kv.Key) ? global::A.PasswordCipher.A(kv.Value, true) : kv.Value)), Encoding.UTF8);
            }
        }

        public virtual List<a.AccessLevel> AllowedAccessLevels()
        {
            return m_allowedAccessLevels;
        }

        public virtual void AllowedAccessLevels(List<a.AccessLevel> levels)
        {
            A(levels);
        }

        public void A(List<a.AccessLevel> levels)
        {
            m_allowedAccessLevels = new List<a.AccessLevel>(levels);
        }

        public virtual string ApplicationName()
        {
            return AppDomain.CurrentDomain.FriendlyName;
        }

        public virtual string ProductName()
        {
            return ApplicationName();
        }

        /// <summary>Keys whose values are kept ciphered in the file.</summary>
        protected virtual string[] ProtectedKeys()
        {
            return new string[0];
        }

        /// <summary>Debug bit flags (key "DebugFlags"), 0 when not set.</summary>
        public int DebugFlags()
        {
            int flags;
            return int.TryParse(Find("DebugFlags"), out flags) ? flags : 0;
        }

        /// <summary>Reads a value; throws when the key is missing.</summary>
        public string j(string key)
        {
            string value = Find(key);
            if (value == null)
                throw new KeyNotFoundException(key);
            return value;
        }

        /// <summary>Reads a boolean value; throws when the key is missing or not a boolean.</summary>
        public bool l(string key)
        {
            return bool.Parse(j(key));
        }

        public void A(string key, string value)
        {
            lock (m_values)
                m_values[key] = value ?? "";
        }

        public void A(string key, bool value)
        {
            A(key, value.ToString());
        }

        public void A(string key, int value)
        {
            A(key, value.ToString());
        }

        /// <summary>All entries of a section, with their full keys.</summary>
        public Dictionary<string, string> L(string section)
        {
            lock (m_values)
                return m_values.Where(kv => kv.Key.StartsWith(section + "_", StringComparison.Ordinal))
                    .ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        /// <summary>Removes all entries of a section.</summary>
        public void k(string section)
        {
            lock (m_values)
                foreach (string key in L(section).Keys)
                    m_values.Remove(key);
        }

        private string Find(string key)
        {
            lock (m_values)
            {
                string value;
                return m_values.TryGetValue(key, out value) ? value : null;
            }
        }

        private static string Escape(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string value)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    char c = value[++i];
                    sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                    sb.Append(value[i]);
            }
            return sb.ToString();
        }
    }
}
