/*
 * Wraps an encrypted SQL Server Compact database file. The constructor only builds the connection
 * string. CheckDatabase creates the file or upgrades it by running embedded SQL scripts, and
 * OpenDatabase opens the long-lived connection that derived classes use through PerformNonQuery,
 * PerformInsert and IsRecordPresent. Upgrade scripts are resource strings keyed LOCAL_DB_0001,
 * LOCAL_DB_0002 and so on. After script N runs, version N is recorded in a VersionInfo table,
 * whose highest Version is taken as the database version. The schema code uses short-lived
 * connections of its own, while m_lock serialises commands on the shared connection, and the Read
 * helpers turn nullable reader columns into plain values.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;

namespace LorvaTro.LocalDatabase
{
    /// <summary>
    /// Thrown by the creation, versioning and script code; the underlying SqlCe or resource error
    /// is kept only as text in the message.
    /// </summary>
    [Serializable()]
    class DBXSException : Exception
    {
        public DBXSException(string message) : base(message)
        {
        }
    }
    
    public class LocalDBXS : IDisposable
    {
        protected static readonly ILog m_logger = LogManager.GetLogger("LDB");

        /// <summary>
        /// Prefix of the script resource keys; a four-digit version is appended, so version 3 gives
        /// LOCAL_DB_0003.
        /// </summary>
        private const string LOCAL_PARKING_DB = "LOCAL_DB_";

        /// <summary>
        /// Opened by OpenDatabase and released by Dispose; PerformNonQuery, PerformInsert and
        /// IsRecordPresent dereference it, so calling them before OpenDatabase throws a
        /// NullReferenceException.
        /// </summary>
        protected SqlCeConnection m_connection;

        // Database
        protected string ConnectionString { get; }  // Open in constructor and used in base classes as protected in each 'operation'
        /// <summary>
        /// Guards every command on m_connection; the versioning code does not take it because it
        /// works on its own connections.
        /// </summary>
        protected readonly object m_lock = new object();
        private string m_dbFilePath;

        public LocalDBXS(string dbFilePath)
        {
            m_dbFilePath = dbFilePath;
            // Only the string is built here; the file is not touched until CheckDatabase or
            // OpenDatabase runs.
            ConnectionString = DefineConnectionString(dbFilePath);
        }

        protected void OpenDatabase()
        {
            // The database file must already exist, so CheckDatabase has to have created it first,
            // otherwise Open fails.
            m_connection = new SqlCeConnection(ConnectionString);
            m_connection.Open();
        }

        protected void PerformNonQuery(string query)
        {
            lock (m_lock)
            {
                using (var cmd = m_connection.CreateCommand())
                {
                    cmd.CommandText = query;
                    cmd.Prepare();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Inserts one row from an object's readable properties: they become parameters P0, P1 and
        /// so on in GetProperties order, so the query text must refer to them in that same order.
        /// </summary>
        protected void PerformInsert(string query, object classObj)
        {
            lock (m_lock)
            {
                using (var cmd = m_connection.CreateCommand())
                {
                    cmd.CommandText = query;

                    // Parameter types are chosen from the current values before Prepare, and the
                    // values are only assigned after it.
                    AddClassParamsByType(cmd, classObj);

                    cmd.Prepare();

                    AddClassValues(cmd, classObj);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        private void AddClassValues(SqlCeCommand cmd, object paramClass)
        {
            var idx = 0;
            var properties = paramClass.GetType().GetProperties();
            foreach (var prop in properties)
            {
                // Both passes skip the same unreadable properties, so the P index stays aligned
                // between AddClassValues and AddClassParamsByType.
                if (prop.CanRead)
                {
                    var type = prop.GetType();
                    var name = string.Format("P{0}", idx);
                    // A null value is sent as an empty string, matching the NVarChar type chosen
                    // for nulls in AddClassParamsByType.
                    cmd.Parameters[name].Value = prop.GetValue(paramClass, null) ?? "";
                    idx++;
                }
            }
        }

        private void AddClassParamsByType(SqlCeCommand cmd, object paramClass)
        {
            var idx = 0;
            var properties = paramClass.GetType().GetProperties();
            foreach (var prop in properties)
            {
                if (prop.CanRead)
                {
                    var obj = prop.GetValue(paramClass, null);
                    // A null value has no runtime type and is typed as a string; for example, a
                    // null DateTime? property becomes an NVarChar parameter.
                    var type = (obj == null ) ? typeof(string) : obj.GetType();
                    var name = string.Format("P{0}", idx);
                    idx++;
                    if (type == typeof(string))
                    {
                        cmd.Parameters.Add(new SqlCeParameter(name, System.Data.SqlDbType.NVarChar));
                    }
                    else if (type == typeof(Int32))
                    {
                        cmd.Parameters.Add(new SqlCeParameter(name, System.Data.SqlDbType.Int));
                    }
                    else if (type == typeof(Single))
                    {
                        cmd.Parameters.Add(new SqlCeParameter(name, System.Data.SqlDbType.Real));
                    }
                    else if (type == typeof(Double))
                    {
                        cmd.Parameters.Add(new SqlCeParameter(name, System.Data.SqlDbType.Float));
                    }
                    else if (type == typeof(DateTime))
                    {
                        cmd.Parameters.Add(new SqlCeParameter(name, System.Data.SqlDbType.DateTime));
                    }
                    else if (type == typeof(Boolean))
                    {
                        cmd.Parameters.Add(new SqlCeParameter(name, System.Data.SqlDbType.Bit));
                    }
                    else if (type.BaseType == typeof(System.Enum))
                    {
                        cmd.Parameters.Add(new SqlCeParameter(name, System.Data.SqlDbType.Int));
                    }
                    else
                    {
                        // Any other type, such as Int64 or Decimal, aborts the insert before
                        // anything is executed.
                        throw new Exception(string.Format("NOT (yet) supported datatype: '{0}'.", type.ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// True when the query yields at least one row; only the first row is read.
        /// </summary>
        protected bool IsRecordPresent(string query)
        {
            lock (m_lock)
            {
                using (var cmd = m_connection.CreateCommand())
                {
                    cmd.CommandText = query;
                    cmd.Prepare();
                    using (var reader = cmd.ExecuteReader())
                    {
                        return reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Compares the number of embedded scripts with the VersionInfo maximum. With scripts up to
        /// 0004 and a database at version 2, scripts 3 and 4 run. A database ahead of the scripts
        /// is refused, and a missing file is created and given every script.
        /// </summary>
        protected void CheckDatabase(string dbPath)
        {
            if (File.Exists(dbPath))
            {
                var scriptVer = GetLastSqlScriptVersion();
                var dbVer = GetDBVersion();
                m_logger.InfoFormat("LocalDB is located at: '{0}', script version: {1}, DB version: {2}.", dbPath, scriptVer, dbVer);

                if (scriptVer > dbVer)
                {
                    SyncVersion();
                }
                else if (scriptVer < dbVer)
                {
                    throw new DBXSException(
                        string.Format("Sql script has a lower number: {0} than the database: {1}!", scriptVer, dbVer));
                }
            }
            else
            {
                m_logger.InfoFormat("Creating a new local database: '{0}.", dbPath);
                CreateDatabase();
            }
        }

        protected DateTime ReadDate(SqlCeDataReader reader, string fieldName)
        {
            DateTime GetLocalDateTime()
            {
                DateTime ctrlTm = Convert.ToDateTime(reader[fieldName]);


                // Marks the stored value as local time without shifting its clock value.
                return DateTime.SpecifyKind(ctrlTm, DateTimeKind.Local);
            }

            if (reader.IsDBNull(reader.GetOrdinal(fieldName)) == false)
            {
                return GetLocalDateTime();
            }
            else
            {
                // A NULL column reads as DateTime.MinValue rather than null; ReadDateOrNull keeps
                // that distinction.
                return DateTime.MinValue;
            }
        }

        protected bool ReadBool(SqlCeDataReader reader, string fieldName)
        {
            bool AsBool(object fromReader)
            {
                // Text columns count 1, j, ja, y, yes, t or true (in any letter case) as true;
                // anything else, such as "0" or "nej", is false.
                if (typeof(string) == fromReader.GetType())
                {
                    string boolStr = fromReader.ToString();

                    bool boolVal = boolStr.Equals("1") ||
                                   boolStr.Equals("j", StringComparison.OrdinalIgnoreCase) ||
                                   boolStr.Equals("ja", StringComparison.OrdinalIgnoreCase) ||
                                   boolStr.Equals("y", StringComparison.OrdinalIgnoreCase) ||
                                   boolStr.Equals("yes", StringComparison.OrdinalIgnoreCase) ||
                                   boolStr.Equals("t", StringComparison.OrdinalIgnoreCase) ||
                                   boolStr.Equals("true", StringComparison.OrdinalIgnoreCase);  // For testing

                    return boolVal;
                }
                else
                {
                    // Other types go through Convert.ToBoolean, so a numeric 0 is false and any
                    // other number is true.
                    return Convert.ToBoolean(fromReader);
                }
            }

            if (reader.IsDBNull(reader.GetOrdinal(fieldName)) == false)
            {
                return AsBool(reader[fieldName]);
            }
            else
            {
                // NULL reads as false.
                return false;
            }
        }

        protected DateTime? ReadDateOrNull(SqlCeDataReader reader, string fieldName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(fieldName)) == false)
            {
                // Unlike ReadDate, the DateTimeKind is left as the conversion returns it.
                return Convert.ToDateTime(reader[fieldName]);
            }
            else
            {
                return null;
            }
        }

        protected string ReadString(SqlCeDataReader reader, string fieldName)
        {
            if (reader.IsDBNull(reader.GetOrdinal(fieldName)) == false)
            {
                return Convert.ToString(reader[fieldName]);
            }
            else
            {
                // NULL stays null here, not an empty string.
                return null;
            }
        }

        protected int ReadInt(SqlCeDataReader reader, string fieldName)
        {
            // No NULL check: Convert.ToInt32 on DBNull throws InvalidCastException, which
            // SafeReadInt catches.
            return Convert.ToInt32(reader[fieldName]);
        }

        protected int ReadInt(SqlCeDataReader reader, string fieldName, int defaultValue)
        {
            if (reader.IsDBNull(reader.GetOrdinal(fieldName)) == false)
            {
                return Convert.ToInt32(reader[fieldName]);
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Only InvalidCastException becomes the default; FormatException or OverflowException from
        /// Convert.ToInt32 still propagate.
        /// </summary>
        protected int SafeReadInt(SqlCeDataReader reader, string fieldName, int defaultValue)
        {
            try
            {
                return ReadInt(reader, fieldName, defaultValue);
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
        }
        
        /// <summary>
        /// The password is the five key parts joined with hyphens; the file is opened with
        /// encryption and a Max Database Size of 1024.
        /// </summary>
        private static string DefineConnectionString(string dbFilePath)
        {
            string[] unique = { "<DB_KEY_PART_1>", "<DB_KEY_PART_2>", "<DB_KEY_PART_3>", "<DB_KEY_PART_4>", "<DB_KEY_PART_5>" };
            string password = String.Join("-", unique);
            // Create connection from same directory: "Data Source=MyPersonal.sdf;password=password";
            // Create connection to different directory: "Data Source=E:/SQl Server Compact/Sample/MyPersonal.sdf;password=password";
            return String.Format("Data Source={0};password={1};encrypt database=TRUE;Max Database Size=1024", dbFilePath, password);
        }

        private ResourceManager GetSqlScriptResourceMgr()
        {
            // Scripts come from the resources of the LorvaTro.LocalDatabase.LocalDB class.
            return LocalDatabase.LocalDB.ResourceManager;
        }

        private void AddVersion(SqlCeConnection con, int version)
        {
            // Needs a VersionInfo table with a version column followed by a date column; GETDATE
            // stamps when the script was applied.
            var versionInfoSql = string.Format("INSERT INTO VersionInfo VALUES ({0}, GETDATE())", version);
            QueryExecuter(con, new[] { versionInfoSql });
        }

        /// <summary>
        /// Returns the SQL part of one script line, or null: "a INT, -- id" gives "a INT,", while
        /// an empty line or a comment-only line gives null.
        /// </summary>
        private string StripComment(string query)
        {
            if ("".Equals(query) || (query.StartsWith("--")))
            {
                // Ignore comment
                return null;
            }
            var idx = query.IndexOf("--");
            if (idx >= 0)
            {
                var beforeComment = query.Substring(0, idx).Trim();
                if ("".Equals(beforeComment))
                {
                    // Only comment
                    return null;
                }
                // Return query before comment starts on line
                return beforeComment;
            }
            // Entire line after possible only white spaces
            return query;
        }

        /// <summary>
        /// Statements starting with IF EXISTS or EXEC are skipped. Only the first CLUSTERED or
        /// NONCLUSTERED is removed, and the search is case-sensitive.
        /// </summary>
        private string FilterInvalidCommands(string query)
        {
            // Also drops the empty pieces produced by splitting on ';', such as the piece after a
            // trailing semicolon.
            if ((query == null) || "".Equals(query) ||
                query.StartsWith("IF EXISTS") || query.StartsWith("EXEC "))
            {
                // These statements are not permitted in Kompakt SQL
                return null;
            }

            // When both keywords occur, NONCLUSTERED wins; "CREATE NONCLUSTERED INDEX i ON t (c)"
            // becomes "CREATE  INDEX i ON t (c)", with a double space.
            var keyword = query.Contains("NONCLUSTERED") ? "NONCLUSTERED" : "CLUSTERED";
            var idx = query.IndexOf(keyword);
            if (idx >= 0)
            {
                // This "keyword" are not permitted in Kompakt SQL
                return query.Remove(idx, keyword.Length);
            }

            return query;
        }

        /// <summary>
        /// Runs the statements in order on one command without a transaction. Statements that ran
        /// before a failing one stay applied, and the error message quotes the unfiltered
        /// statement.
        /// </summary>
        private void QueryExecuter(SqlCeConnection con, string[] queries)
        {
            using (var cmd = new SqlCeCommand())
            {
                cmd.Connection = con;
                foreach (var oldQuery in queries)
                {
                    var query = FilterInvalidCommands(oldQuery);
                    if (null != query)
                    {
                        cmd.CommandText = query;
                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (SqlCeException e)
                        {
                            throw new DBXSException(string.Format("Query failed: '{0}'. {1}", oldQuery, e.Message));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refuses an existing file and creates the parent directory when needed. It then creates
        /// the empty encrypted file from ConnectionString and applies scripts up to version, where
        /// -1 means all of them.
        /// </summary>
        private void CreateDatabase(int version)
        {
            if (File.Exists(m_dbFilePath))
            {
                throw new DBXSException(string.Format("Database file '{0}' already exists", m_dbFilePath));
            }
            var dirInfo = new FileInfo(m_dbFilePath).Directory;
            if (!dirInfo.Exists)
            {
                m_logger.InfoFormat("Creating local DB directory: '{0}'.", m_dbFilePath);
                dirInfo.Create();
            }
            try
            {
                using (var engine = new SqlCeEngine(ConnectionString))
                {
                    engine.CreateDatabase();
                }
            }
            catch (Exception e)
            {
                throw new DBXSException(string.Format("Failed to create database: {0}", e.Message));
            }
            SyncVersion(version);
        }
            
        private void CreateDatabase()
        {
            CreateDatabase(-1);
        }

        /// <summary>
        /// Opens its own connection. Returns 0 when the file or the VersionInfo table is missing,
        /// or the table is empty; otherwise returns the largest Version.
        /// </summary>
        private int GetDBVersion()
        {
            if (!File.Exists(m_dbFilePath))
            {
                // No DB defined yet
                m_logger.InfoFormat("Local DB: '{0} does not exist (yet).", m_dbFilePath);
                return 0;
            }
            using (var con = new SqlCeConnection(ConnectionString))
            {
                con.Open();
                using (var cmd = new SqlCeCommand())
                {
                    cmd.Connection = con;
                    SqlCeDataReader reader = null;
                    try
                    {
                        cmd.CommandText = "SELECT * FROM Information_schema.Tables WHERE TABLE_NAME='VersionInfo'";
                        using (reader = cmd.ExecuteReader())
                        {
                            if (!reader.Read())
                            {
                                // No table named: versioninfo
                                return 0;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw new DBXSException(string.Format("Failed to obtain version table info. Error message: {0}", e.Message));
                    }

                    try
                    {
                        cmd.CommandText = "SELECT max(Version) FROM VersionInfo";
                        using (reader = cmd.ExecuteReader())
                        {
                            reader.Read();
                            // MAX over an empty table yields one row holding NULL, not zero rows,
                            // so Read succeeds here.
                            if (reader.IsDBNull(0))
                            {
                                return 0; // Version table not initialized
                            }
                            else
                            {
                                return reader.GetInt32(0);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw new DBXSException(string.Format("Failed to obtain current version. Error message: {0}", e.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Probes keys upward from LOCAL_DB_0001 until one is absent. With 0001 and 0002 present,
        /// the loop stops at idx 3 and returns 2; a gap in the numbering ends the count early.
        /// </summary>
        private int GetLastSqlScriptVersion()
        {
            var resources = GetSqlScriptResourceMgr();
            var idx = 1;
            string queriesKey;
            while (true)
            {
                queriesKey = string.Format("{0}{1:D4}", LOCAL_PARKING_DB, idx);
                try
                {
                    if (resources.GetObject(queriesKey) == null)
                    {
                        break;
                    }
                }
                catch (MissingManifestResourceException)
                {
                    // A MissingManifestResourceException means no resource set was found at all,
                    // unlike an absent key, which returns null.
                    throw new DBXSException(string.Format("Missing script resource", new object[] {}));
                }
                ++idx;
            }
            return idx - 1;
        }

        /// <summary>
        /// Records the next version number without running any script.
        /// </summary>
        private void IncVersion()
        {
            var currentVersion = GetDBVersion();
            using (var con = new SqlCeConnection(ConnectionString))
            {
                con.Open();
                AddVersion(con, currentVersion + 1);
            }
        }

        /// <summary>
        /// Starts at the version after the database's and applies each script in turn. It stops
        /// after toVersion when that is non-negative, or at the first missing key. Each script is
        /// recorded right after it runs, so a later upgrade starts again at a script that failed.
        /// </summary>
        private void SyncVersion(int toVersion)
        {
            var currentVersion = GetDBVersion();
            m_logger.InfoFormat("Syncing local DB to version: {0}.", toVersion == -1 ? "<latest>" : toVersion.ToString());
            using (var con = new SqlCeConnection(ConnectionString))
            {
                con.Open();
                using (var cmd = new SqlCeCommand())
                {
                    var resources = GetSqlScriptResourceMgr();
                    while (true)
                    {
                        ++currentVersion;
                        if (toVersion >= 0 && currentVersion > toVersion)
                        {
                            break;
                        }
                        object obj = null;
                        string queriesKey = "<not set>";
                        try
                        {
                            queriesKey = string.Format("{0}{1:D4}", LOCAL_PARKING_DB, currentVersion);
                            obj = resources.GetObject(queriesKey);
                        }
                        catch (MissingManifestResourceException)
                        {
                            throw new DBXSException(string.Format("Missing script resource: '{0}'.", queriesKey));
                        }

                        if (null == obj)
                        {
                            break;
                        }
                        // Carriage returns are dropped and tabs become spaces, so CRLF and LF
                        // scripts split into the same lines.
                        var lines = ((string)obj).Replace("\r", "").Replace("\t", " ").Split('\n');
                        var sqlSB = new StringBuilder();
                        foreach (var line in lines)
                        {
                            var stripped = StripComment(line);
                            if (null != stripped)
                            {
                                // Kept lines are appended with nothing between them; only ';'
                                // later separates statements.
                                sqlSB.Append(stripped);
                            }
                        }
                        // "CREATE TABLE A (x INT);CREATE INDEX i ON A (x);" gives two statements
                        // plus an empty piece, which FilterInvalidCommands drops.
                        var queries = sqlSB.ToString().Split(';');
                        QueryExecuter(con, queries);
                        AddVersion(con, currentVersion);
                    }
                }
            }
        }

        private void SyncVersion()
        {
            SyncVersion(-1);
        }

        /// <summary>
        /// The connection is nulled after disposal, so a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_connection?.Dispose();
                m_connection = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
