// Stand-in for the access-control server's client library as the setup program reaches it: the same server
// (ControllerProxy, the SQLite file in the data folder) under the names the setup program calls.
using System;
using System.Collections.Generic;
using System.Data;

namespace B
{
    public class DatabaseAccessBase : ControllerProxy
    {
        public DatabaseAccessBase(string databaseFile) : base(databaseFile)
        {
        }

        public bool IsConnected()
        {
            return IsValid();
        }

        /// <summary>Name of a reader (by peripheral id); throws when there is none.</summary>
        public string l(int readerId)
        {
            object name = Scalar("SELECT ReaderName FROM Readers WHERE PeripheralID = @p0", readerId);
            if (name == null) { throw new DataAccessException("no reader " + readerId); }
            return Convert.ToString(name);
        }

        /// <summary>Names of the user custom fields 1..16 (null where a field has no name).</summary>
        public List<string> GetUserFields()
        {
            List<string> fields = new List<string>();
            for (int i = 0; i < 16; i++) { fields.Add(null); }
            DataSet dataSet = Query("SELECT FieldNumber, FieldName FROM UserFields");
            if (dataSet != null)
            {
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    int number = DataRowReader.A(row, 0, 0);
                    if (number >= 1 && number <= 16) { fields[number - 1] = DataRowReader.A(row, 1, (string)null); }
                }
            }
            return fields;
        }
    }
}
