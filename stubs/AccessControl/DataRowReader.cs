// Stand-in for the access-control server's client library: readers of the cells of the DataSets that the proxy
// returns (DataRowReader for the service, DataSetHelper for the setup program), and the exceptions of its callers.
using System;
using System.Data;
using System.Globalization;

namespace B
{
    public class DataRowReader
    {
        /// <summary>True when the set has a table and, unless allowEmpty, at least one row.</summary>
        public static bool A(DataSet dataSet, bool allowEmpty)
        {
            return dataSet != null && dataSet.Tables.Count > 0 && (allowEmpty || dataSet.Tables[0].Rows.Count > 0);
        }

        public static int A(DataRow row, int column, int defaultValue)
        {
            object value = Cell(row, column);
            return value == null ? defaultValue : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static string A(DataRow row, int column, string defaultValue)
        {
            object value = Cell(row, column);
            return value == null ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static DateTime? A(DataRow row, int column, bool utc)
        {
            object value = Cell(row, column);
            if (value == null) { return null; }
            if (value is DateTime) { return (DateTime)value; }
            return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public static DateTime A(DataRow row, int column, DateTime defaultValue, bool utc)
        {
            return A(row, column, utc) ?? defaultValue;
        }

        public static bool a(DataRow row, int column, bool defaultValue)
        {
            object value = Cell(row, column);
            if (value == null) { return defaultValue; }
            if (value is string) { return (string)value == "1" || ((string)value).Equals("true", StringComparison.OrdinalIgnoreCase); }
            return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
        }

        public static string a(DataRow row, int column)
        {
            return A(row, column, (string)null);
        }

        public static int A(DataRow row, string column, int defaultValue)
        {
            return A(row, row.Table.Columns.IndexOf(column), defaultValue);
        }

        public static string A(DataRow row, string column, string defaultValue)
        {
            return A(row, row.Table.Columns.IndexOf(column), defaultValue);
        }

        public static bool a(DataRow row, string column, bool defaultValue)
        {
            return a(row, row.Table.Columns.IndexOf(column), defaultValue);
        }

        /// <summary>The cell's value, null when the column is missing or the value is NULL.</summary>
        protected static object Cell(DataRow row, int column)
        {
            if (row == null || column < 0 || column >= row.Table.Columns.Count || row.IsNull(column)) { return null; }
            return row[column];
        }
    }

    /// <summary>The setup program's name for the same reader.</summary>
    public class DataSetHelper : DataRowReader
    {
        public static int? A(DataRow row, int column)
        {
            object value = Cell(row, column);
            return value == null ? (int?)null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }

    public class ProxyException : Exception
    {
        public ProxyException(string message) : base(message) { }
    }

    public class DataAccessException : Exception
    {
        public DataAccessException(string message) : base(message) { }
    }
}
