// Stand-in for the access-control server's client library (the proxy through which the service talks to the
// access-control server). The server is a host that is not rebuilt here: its data lives in a SQLite file in the data
// folder (accesscontrol.db), made and seeded from the embedded script AccessControlSeed.sql when missing. Events are
// raised by rows inserted into PendingEvents; what the proxy is told is applied to the tables and written to
// CommandLog and the log. Its licence answer always refuses (standard level).
using System;
using System.IO;
using Microsoft.Data.Sqlite;

namespace B
{
    public partial class ControllerProxy
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ControllerProxy));
        private static a.LicenceType testLicence = a.LicenceType.STD;

        private readonly string databaseFile;
        private readonly object dbLock = new object();
        private volatile bool closed;

        static ControllerProxy()
        {
            SQLitePCL.Batteries_V2.Init();
        }

        /// <summary>Sets the licence level that the stand-in answers. Only tests call this.</summary>
        public static void SetLicenceForTest(a.LicenceType licenceType)
        {
            testLicence = licenceType;
        }

        public ControllerProxy(string databaseFile)
        {
            this.databaseFile = Path.GetFullPath(databaseFile);
            if (!File.Exists(this.databaseFile))
            {
                CreateDatabase();
            }
        }

        public string DatabaseFile { get { return databaseFile; } }

        public bool IsValid()
        {
            return !closed && File.Exists(databaseFile);
        }

        /// <summary>The licence server refuses: standard level, unless a test set the level itself.</summary>
        public a.LicenceType GetLicenceType()
        {
            return testLicence;
        }

        public void Close()
        {
            closed = true;
        }

        private void CreateDatabase()
        {
            string folder = Path.GetDirectoryName(databaseFile);
            if (!string.IsNullOrEmpty(folder)) { Directory.CreateDirectory(folder); }
            string script;
            using (Stream s = typeof(ControllerProxy).Assembly.GetManifestResourceStream("AccessControl.AccessControlSeed.sql"))
            using (StreamReader r = new StreamReader(s))
            {
                script = r.ReadToEnd();
            }
            lock (dbLock)
            {
                using (SqliteConnection c = Open())
                using (SqliteCommand cmd = c.CreateCommand())
                {
                    cmd.CommandText = script;
                    cmd.ExecuteNonQuery();
                }
            }
            log.Info("access-control stand-in: created and seeded " + databaseFile);
        }

        internal SqliteConnection Open()
        {
            SqliteConnection c = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = databaseFile,
                Pooling = false,
                DefaultTimeout = 10
            }.ToString());
            c.Open();
            return c;
        }
    }
}
