// Stand-in for the access-control server's client library: the records it hands out as objects (door status, event
// log rows, I/O boards), read from its tables.
using System;
using System.Collections.Generic;
using System.Data;
using A;
using Net2Base.DAO;

namespace B
{
    public partial class ControllerProxy
    {
        private const string LogSelect = "SELECT e.EventID, e.EventType, e.EventSubType, e.EventTime, e.UserID, u.DepartmentID, e.SerialNumber, e.SubAddress, e.CardNumber, " +
            "u.FirstName, u.MiddleName, u.Surname, e.EventDescription, e.EventDetails, r.ReaderName FROM EventLog e LEFT JOIN Users u ON u.UserID = e.UserID " +
            "LEFT JOIN Readers r ON r.SerialNumber = e.SerialNumber AND r.SubAddress = e.SubAddress ";

        /// <summary>Status of the door of an ACU; null for an unknown ACU.</summary>
        public DoorStatus J(int serial)
        {
            DataSet dataSet = Query("SELECT d.DoorClosed, d.StatusKnown, d.IntruderAlarm, EXISTS (SELECT 1 FROM Relays WHERE SerialNumber = d.SerialNumber AND State <> 0) " +
                "FROM Doors d WHERE d.SerialNumber = @p0", serial);
            if (!DataRowReader.A(dataSet, false)) { return null; }
            DataRow row = dataSet.Tables[0].Rows[0];
            return new DoorStatus
            {
                DoorIsClosed = DataRowReader.a(row, 0, true),
                IsStatusKnown = DataRowReader.a(row, 1, false),
                IntruderAlarmIsSet = DataRowReader.a(row, 2, false),
                DoorRelayIsEnergized = DataRowReader.a(row, 3, false)
            };
        }

        /// <summary>The I/O boards.</summary>
        public List<AcuEntry> u()
        {
            List<AcuEntry> boards = new List<AcuEntry>();
            DataSet dataSet = Query("SELECT BoardID, Address, BoardName, MacAddress FROM IOBoards WHERE Enabled <> 0 ORDER BY BoardID");
            if (dataSet != null)
            {
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    boards.Add(new AcuEntry(DataRowReader.A(row, 0, 0), DataRowReader.A(row, 1, 0), DataRowReader.A(row, 2, string.Empty), DataRowReader.A(row, 3, string.Empty)));
                }
            }
            return boards;
        }

        /// <summary>Event log rows between two times, oldest first.</summary>
        public List<Net2LogRecord> A(DateTime from, DateTime to, bool withDetails)
        {
            return LogRecords("WHERE e.EventTime BETWEEN @p0 AND @p1", Stamp(from), Stamp(to));
        }

        /// <summary>Event log rows after a time, oldest first.</summary>
        public List<Net2LogRecord> A(DateTime from, bool withDetails)
        {
            return LogRecords("WHERE e.EventTime > @p0", Stamp(from));
        }

        /// <summary>Event log rows after an event id, oldest first (the ticker box reads on from the last id it saw).</summary>
        public List<Net2LogRecord> a(int lastEventId, bool withDetails)
        {
            return LogRecords("WHERE e.EventID > @p0", lastEventId);
        }

        private List<Net2LogRecord> LogRecords(string where, params object[] args)
        {
            List<Net2LogRecord> records = new List<Net2LogRecord>();
            DataSet dataSet = Query(LogSelect + where + " ORDER BY e.EventID", args);
            if (dataSet == null) { return records; }
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                records.Add(new Net2LogRecord
                {
                    EventID = DataRowReader.A(row, 0, 0),
                    EventTypeID = Nullable(row, 1),
                    EventSubTypeID = Nullable(row, 2),
                    EventTime = DataRowReader.A(row, 3, false),
                    UserID = Nullable(row, 4),
                    DepartmentID = Nullable(row, 5),
                    SerialNumber = Nullable(row, 6),
                    SubAddress = Nullable(row, 7),
                    CardNumber = Nullable(row, 8),
                    FirstName = DataRowReader.a(row, 9),
                    MiddleName = DataRowReader.a(row, 10),
                    Surname = DataRowReader.a(row, 11),
                    EventTypeDescription = DataRowReader.a(row, 12),
                    EventDetails = DataRowReader.a(row, 13),
                    PeripheralName = DataRowReader.a(row, 14)
                });
            }
            return records;
        }

        private static int? Nullable(DataRow row, int column)
        {
            return DataSetHelper.A(row, column);
        }
    }
}
