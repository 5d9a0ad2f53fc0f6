// Stand-in for the maker's service framework: the logic side of a service. It reads the settings file of the
// data folder, opens the access-control server (B.ControllerProxy), asks it for the licence level, creates the
// scheduler and hands over to the service's CustomStart; Stop runs CustomStop and closes what it opened.
using System;
using System.IO;
using B;
using log4net;

namespace Net2SrvBase
{
    /// <summary>What the program host drives, whatever the settings type of the logic.</summary>
    public abstract class BaseLogic
    {
        /// <summary>Set by the host: asks it to stop the service (StopService).</summary>
        internal Action StopRequested;

        public abstract void Start(string dataFolder);

        public abstract void Stop();
    }

    public abstract class BaseLogic<TSettings> : BaseLogic where TSettings : ConfigBase, new()
    {
        public const string SettingsFileName = "settings.cfg";
        public const string AccessControlDbFileName = "accesscontrol.db";

        private static readonly ILog Log = LogManager.GetLogger("BaseLogic");

        protected TSettings m_settings;
        protected ControllerProxy m_net2XS;
        protected ScheduledActions m_scheduler;
        protected a.LicenceType m_licenceType = a.LicenceType.STD;

        private readonly object m_stateLock = new object();
        private bool m_started;

        protected abstract void CustomStart();

        protected abstract void CustomStop();

        protected virtual void OnFailedToStart(string reason)
        {
        }

        /// <summary>False: the service runs without the access-control server.</summary>
        protected virtual bool IsStartOfNet2Required()
        {
            return true;
        }

        /// <summary>Sets m_licenceType from the access-control server's licence answer.</summary>
        protected virtual void TestLicence()
        {
            m_licenceType = m_net2XS != null ? m_net2XS.GetLicenceType() : a.LicenceType.STD;
        }

        public override void Start(string dataFolder)
        {
            string folder = Path.GetFullPath(dataFolder);
            try
            {
                m_settings = new TSettings();
                m_settings.Load(Path.Combine(folder, SettingsFileName));
                Log.InfoFormat("Settings read from '{0}'.", Path.Combine(folder, SettingsFileName));

                if (IsStartOfNet2Required())
                {
                    m_net2XS = new ControllerProxy(Path.Combine(folder, AccessControlDbFileName));
                    Log.InfoFormat("Access-control server connected ('{0}').", Path.Combine(folder, AccessControlDbFileName));
                }
                TestLicence();
                m_settings.LicenceLevel = m_licenceType;
                Log.InfoFormat("Licence level: {0}.", m_licenceType);

                m_scheduler = new ScheduledActions();
                CustomStart();
                lock (m_stateLock)
                    m_started = true;
                Log.Info("Service started.");
            }
            catch (Exception exc)
            {
                Log.Fatal("The service failed to start: " + exc.Message, exc);
                OnFailedToStart(exc.Message);
                Release();
                throw;
            }
        }

        public override void Stop()
        {
            lock (m_stateLock)
            {
                if (!m_started)
                    return;
                m_started = false;
            }
            Log.Info("Service stopping..");
            try
            {
                CustomStop();
            }
            catch (Exception exc)
            {
                Log.Error("CustomStop failed: " + exc.Message, exc);
            }
            Release();
            Log.Info("Service stopped.");
        }

        /// <summary>Stops the service: the host (when there is one) stops it as on Ctrl+C.</summary>
        protected void StopService()
        {
            if (StopRequested != null)
                StopRequested();
            else
                Stop();
        }

        private void Release()
        {
            m_scheduler?.Dispose();
            m_net2XS?.Close();
        }
    }
}
