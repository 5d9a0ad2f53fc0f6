// Stand-in for the maker's framework base of the bridge's settings (ServerSettings): named settings read and
// written through the key/value settings file of B.ConfigBase, plus the overridable application name, version
// and level.
namespace Net2
{
    public abstract class CustomizationsBase : B.ConfigBase
    {
        private int m_timeout;

        public abstract string ReadApplicationName { get; }

        public abstract string ReadApplicationVersion { get; }

        public abstract a.LicenceType GetLogLevel { get; }

        /// <summary>Reads a setting; throws when it is missing.</summary>
        public string GetSetting(string key)
        {
            return j(key);
        }

        public void SetSetting(string key, string value)
        {
            A(key, value);
        }

        public void SetSetting(string key, int value)
        {
            A(key, value);
        }

        public int GetTimeout()
        {
            return m_timeout;
        }

        public void SetTimeout(int value)
        {
            m_timeout = value;
        }
    }
}
