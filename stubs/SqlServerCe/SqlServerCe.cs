// Stand-in for SQL Server Compact (System.Data.SqlServerCe, not served): the few types the local database uses, as thin
// wrappers over SQLite (Microsoft.Data.Sqlite). Only "Data Source" of the connection string is used (no encryption).
// The SQL the code sends is turned into SQLite's dialect: TOP n, GETDATE(), Information_schema.Tables and positional
// '?' markers (bound to the parameters P0, P1, ... in order). Dates are bound as 'yyyy-MM-dd HH:mm:ss' text, the form
// the code's own SQL compares them in.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : Exception
    {
        public SqlCeException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class SqlCeConnection : IDisposable
    {
        static SqlCeConnection()
        {
            SQLitePCL.Batteries_V2.Init();
        }

        internal readonly SqliteConnection Inner;

        public SqlCeConnection(string connectionString)
        {
            Inner = new SqliteConnection("Data Source=" + DataSource(connectionString));
        }

        internal static string DataSource(string connectionString)
        {
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    return part.Substring(eq + 1).Trim();
            }
            throw new ArgumentException("No Data Source in the connection string");
        }

        public void Open()
        {
            Inner.Open();
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public class SqlCeEngine : IDisposable
    {
        private readonly string m_file;

        public SqlCeEngine(string connectionString)
        {
            m_file = SqlCeConnection.DataSource(connectionString);
        }

        /// <summary>Creates the (empty) database file.</summary>
        public void CreateDatabase()
        {
            // Opening the SQLite file creates it when missing and leaves an existing one as it is,
            // unlike SQL Server Compact's CreateDatabase, which throws when the file already
            // exists.
            using (SqlCeConnection con = new SqlCeConnection("Data Source=" + m_file))
            {
                con.Open();
            }
        }

        public void Dispose()
        {
        }
    }

    public class SqlCeParameter
    {
        public SqlCeParameter(string name, SqlDbType type)
        {
            ParameterName = name;
            SqlDbType = type;
        }

        public string ParameterName { get; }
        public SqlDbType SqlDbType { get; }
        public object Value { get; set; }

        internal object SqliteValue()
        {
            if (Value == null || Value is string && ((string)Value).Length == 0 && SqlDbType != SqlDbType.NVarChar)
                return DBNull.Value;
            switch (SqlDbType)
            {
                case SqlDbType.DateTime:
                    return Convert.ToDateTime(Value).ToString("yyyy-MM-dd HH:mm:ss");
                case SqlDbType.Int:
                case SqlDbType.Bit:
                    return Convert.ToInt32(Value);
                default:
                    return Value;
            }
        }
    }

    public class SqlCeParameterCollection
    {
        internal readonly List<SqlCeParameter> Items = new List<SqlCeParameter>();

        public SqlCeParameter Add(SqlCeParameter parameter)
        {
            Items.Add(parameter);
            return parameter;
        }

        public SqlCeParameter this[string name]
        {
            get { return Items.Find(p => p.ParameterName == name); }
        }
    }

    public class SqlCeCommand : IDisposable
    {
        private static readonly Regex Top = new Regex(@"^\s*SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
        private static readonly Regex SchemaTables = new Regex(@"Information_schema\.Tables\s+WHERE\s+TABLE_NAME\s*=", RegexOptions.IgnoreCase);
        private static readonly Regex GetDate = new Regex(@"GETDATE\(\)", RegexOptions.IgnoreCase);

        public SqlCeConnection Connection { get; set; }
        public string CommandText { get; set; }
        public SqlCeParameterCollection Parameters { get; } = new SqlCeParameterCollection();

        /// <summary>
        /// Does nothing in this stub, whereas SQL Server Compact prepares the command before it
        /// runs.
        /// </summary>
        public void Prepare()
        {
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = Build())
            {
                try
                {
                    return cmd.ExecuteNonQuery();
                }
                catch (SqliteException e)
                {
                    throw new SqlCeException(e.Message, e);
                }
            }
        }

        public SqlCeDataReader ExecuteReader()
        {
            SqliteCommand cmd = Build();
            try
            {
                return new SqlCeDataReader(cmd, cmd.ExecuteReader());
            }
            catch (SqliteException e)
            {
                cmd.Dispose();
                throw new SqlCeException(e.Message, e);
            }
        }

        private SqliteCommand Build()
        {
            SqliteCommand cmd = Connection.Inner.CreateCommand();
            cmd.CommandText = ToSqlite(CommandText);
            foreach (SqlCeParameter p in Parameters.Items)
                cmd.Parameters.AddWithValue("@" + p.ParameterName, p.SqliteValue());
            return cmd;
        }

        /// <summary>SQL Server Compact's dialect as the code sends it, in SQLite's.</summary>
        internal static string ToSqlite(string sql)
        {
            Match top = Top.Match(sql);
            if (top.Success)
                sql = "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
            sql = SchemaTables.Replace(sql, "sqlite_master WHERE type='table' AND name=");
            sql = GetDate.Replace(sql, "datetime('now','localtime')");
            StringBuilder sb = new StringBuilder();
            bool quoted = false;
            int marker = 0;
            foreach (char c in sql)
            {
                if (c == '\'')
                    quoted = !quoted;
                if (c == '?' && !quoted)
                    sb.Append("@P").Append(marker++);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Releases nothing here, unlike SQL Server Compact's command; each execution builds and
        /// disposes its own SQLite command.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SqlCeDataReader : IDisposable
    {
        private readonly SqliteCommand m_command;
        private readonly SqliteDataReader m_reader;

        internal SqlCeDataReader(SqliteCommand command, SqliteDataReader reader)
        {
            m_command = command;
            m_reader = reader;
        }

        public bool Read()
        {
            return m_reader.Read();
        }

        public object this[string name]
        {
            get { return m_reader[name]; }
        }

        public bool IsDBNull(int ordinal)
        {
            return m_reader.IsDBNull(ordinal);
        }

        public int GetOrdinal(string name)
        {
            return m_reader.GetOrdinal(name);
        }

        public int GetInt32(int ordinal)
        {
            return m_reader.GetInt32(ordinal);
        }

        public void Dispose()
        {
            m_reader.Dispose();
            m_command.Dispose();
        }
    }
}
