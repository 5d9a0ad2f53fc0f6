// Stand-in for the access-control server's client library (the proxy through which the service talks to the
// access-control server). The server is a host that is not rebuilt here: its data lives in a SQLite file in the data
// folder (accesscontrol.db), made and seeded from the embedded script AccessControlSeed.sql when missing. The SQL the
// service sends runs on that file. Events are raised by rows inserted into PendingEvents (polled here and handed to the
// registered AcuEventHandler); what the proxy is told is applied to the tables and written to CommandLog and the log.
// Its licence answer always refuses (standard level).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Microsoft.Data.Sqlite;

namespace B
{
    public partial class ControllerProxy
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ControllerProxy));
        private static global::a.LicenceType testLicence = global::a.LicenceType.STD;

        /// <summary>User id that means "no user".</summary>
        public static int eG = 0;
        /// <summary>The same "no user" id under the name the plate handling uses.</summary>
        public static int eGroupCount = eG;
        /// <summary>Access-level ids from here on are not levels but card updates.</summary>
        public static int eJ = 1000000;

        private readonly string databaseFile;
        private readonly object dbLock = new object();
        private volatile bool closed;
        private string lastError = string.Empty;

        static ControllerProxy()
        {
            SQLitePCL.Batteries_V2.Init();
        }

        /// <summary>Sets the licence level that the stand-in answers. Only tests call this.</summary>
        public static void SetLicenceForTest(global::a.LicenceType licenceType)
        {
            testLicence = licenceType;
        }

        /// <summary>The date that means "never expires".</summary>
        public static DateTime G()
        {
            return new DateTime(9999, 12, 31);
        }

        public static DateTime GetMaxDateTimeValue()
        {
            return G();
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
        public global::a.LicenceType GetLicenceType()
        {
            return testLicence;
        }

        public void Close()
        {
            closed = true;
        }

        /// <summary>Ready: the file is there and the proxy is open.</summary>
        public bool F() { return IsValid(); }

        /// <summary>Whether the server lets two users have the same PIN.</summary>
        public bool af() { return SystemInfo("DuplicatePinsAllowed") == "1"; }

        /// <summary>Parking (anti-passback) support of the server.</summary>
        public bool aG() { return SystemInfo("AntiPassbackSupported") == "1"; }

        /// <summary>Language of the server.</summary>
        public string c() { return SystemInfo("Language"); }

        /// <summary>Language of the server (the service reads it under this name too).</summary>
        public string q() { return SystemInfo("Language"); }

        /// <summary>Name of the system.</summary>
        public string N() { return SystemInfo("SystemName"); }

        /// <summary>Last error.</summary>
        public string m() { return lastError; }

        /// <summary>Runs the SQL text a caller sends; the row type names the shape the caller reads.</summary>
        public DataSet b<T>(string sql)
        {
            return Query(sql);
        }

        private string SystemInfo(string name)
        {
            return Convert.ToString(Scalar("SELECT Value FROM SystemInfo WHERE Name = @p0", name));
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
            using (SqliteConnection connection = Open(SqliteOpenMode.ReadWriteCreate))
            using (SqliteCommand command = Command(connection, script, new object[0]))
            {
                command.ExecuteNonQuery();
            }
            log.Info("access-control stand-in: created and seeded " + databaseFile);
        }

        /// <summary>Opens the file; an open fails while the file is missing (the server is unreachable).</summary>
        private SqliteConnection Open(SqliteOpenMode mode = SqliteOpenMode.ReadWrite)
        {
            SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = databaseFile,
                Mode = mode,
                Pooling = false,
                DefaultTimeout = 10
            }.ToString());
            connection.Open();
            return connection;
        }

        private SqliteCommand Command(SqliteConnection connection, string sql, object[] args)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>Runs a query; null (and m() set) on failure.</summary>
        internal DataSet Query(string sql, params object[] args)
        {
            try
            {
                lock (dbLock)
                {
                    using (SqliteConnection connection = Open())
                    using (SqliteCommand command = Command(connection, sql, args))
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        DataTable table = new DataTable();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            string name = reader.GetName(i);
                            table.Columns.Add(table.Columns.Contains(name) ? name + i : name, typeof(object));
                        }
                        while (reader.Read())
                        {
                            object[] values = new object[reader.FieldCount];
                            reader.GetValues(values);
                            table.Rows.Add(values);
                        }
                        DataSet dataSet = new DataSet();
                        dataSet.Tables.Add(table);
                        return dataSet;
                    }
                }
            }
            catch (Exception e)
            {
                lastError = e.Message;
                log.Warn("access-control stand-in: query failed: " + sql, e);
                return null;
            }
        }

        internal int Execute(string sql, params object[] args)
        {
            lock (dbLock)
            {
                using (SqliteConnection connection = Open())
                using (SqliteCommand command = Command(connection, sql, args))
                {
                    return command.ExecuteNonQuery();
                }
            }
        }

        internal object Scalar(string sql, params object[] args)
        {
            lock (dbLock)
            {
                using (SqliteConnection connection = Open())
                using (SqliteCommand command = Command(connection, sql, args))
                {
                    object value = command.ExecuteScalar();
                    return value is DBNull ? null : value;
                }
            }
        }

        /// <summary>Writes what the server was told to the command log and the log.</summary>
        private void LogCommand(string command, string details)
        {
            log.InfoFormat("access-control stand-in: {0} {1}", command, details);
            Execute("INSERT INTO CommandLog (Command, Details) VALUES (@p0, @p1)", command, details);
        }

        private static string Stamp(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
