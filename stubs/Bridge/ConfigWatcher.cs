// Stand-in for the maker's framework helper of the bridge that watches its settings: when the settings file of the
// data folder changes, the settings are read again.
using System;
using System.IO;
using log4net;

namespace Bridge
{
    public class ConfigWatcher
    {
        private static readonly ILog Log = LogManager.GetLogger("ConfigWatcher");

        private readonly B.ConfigBase m_settings;
        private FileSystemWatcher m_watcher;

        public ConfigWatcher(B.ConfigBase settings)
        {
            m_settings = settings;
        }

        /// <summary>Starts watching.</summary>
        public void A()
        {
            if (string.IsNullOrEmpty(m_settings.DataFolder))
                return;
            m_watcher = new FileSystemWatcher(m_settings.DataFolder, "settings.cfg");
            m_watcher.Changed += OnChanged;
            m_watcher.EnableRaisingEvents = true;
        }

        /// <summary>Stops watching.</summary>
        public void a()
        {
            if (m_watcher != null)
            {
                m_watcher.EnableRaisingEvents = false;
                m_watcher.Dispose();
                m_watcher = null;
            }
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                m_settings.Load(e.FullPath);
                Log.InfoFormat("Settings read again from '{0}'.", e.FullPath);
            }
            catch (Exception exc)
            {
                Log.Warn("Settings could not be read again: " + exc.Message);
            }
        }
    }
}
