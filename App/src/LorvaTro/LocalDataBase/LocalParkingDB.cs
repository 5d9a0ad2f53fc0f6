/*
 * Stores and queries car-park stays and event logs in a local SQL Server Compact database.
 * ParkingUtilisation holds one row per stay, treated as still present while ExitDt is NULL, and
 * ParkingLog holds timestamped events. Each read takes m_lock, builds a command on the shared
 * m_connection, prepares it and consumes its reader inside the lock, so reads never overlap each
 * other; writes go through the inherited PerformNonQuery and PerformInsert. Query text is
 * assembled by formatting, with dates written as yyyy-MM-dd HH:mm:ss local time and strings passed
 * through EscapeSql. The two report methods share one window query in GetParkingTData and differ
 * only in the reader delegate that shapes its rows.
 */
using A;
using App.Configuration;
using App.Contracts;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase.DAOs;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;

namespace LorvaTro.LocalDatabase
{
    /// <summary>
    /// Database-specific interface implementation. Contains all direct database interaction.
    /// </summary>
    public class LocalParkingDB : LocalDBXS, I_LocalLog
    {

        /// <summary>
        /// Lets GetParkingTData run one query and hand the open reader to either ReadDurationData
        /// or ReadParkingPresenceData; both receive the window and flag so they can clip each stay
        /// to it.
        /// </summary>
        private delegate T SqlReader<T>(SqlCeDataReader sqlReader, int parkingIdx, bool restrictToStartAndEnd, DateTime start, DateTime end);

        public LocalParkingDB(string dbFilePath) : base(dbFilePath)
        {
            // The database is checked before it is opened, so every method can use m_connection as
            // soon as construction has finished.
            CheckDatabase(dbFilePath);
            OpenDatabase();
        }

        /// <summary>
        /// Sets the same Uuid on every ParkingUtilisation row of each listed ZallerenUserId, open or
        /// closed. Each entry runs as its own statement, so a failure part way through leaves the
        /// earlier entries already applied.
        /// </summary>
        public void UpdateGUIDs(List<DepartmentEntry> lstAllUserIdAndGUIDs)
        {
            foreach (DepartmentEntry kvp in lstAllUserIdAndGUIDs)
            {
                // Get() supplies the quoted, escaped Uuid and GetFirst() the unquoted user id; for
                // an entry with id 42 and Uuid ab'c the statement ends SET Uuid='ab''c' WHERE
                // ZallerenUserId=42.
                string query =
                    "UPDATE ParkingUtilisation SET Uuid='" + EscapeSql(kvp.Get()) + "' " +
                    String.Format("WHERE ZallerenUserId={0}", kvp.GetFirst());
                PerformNonQuery(query);
            }
        }

        /// <summary>
        /// Rewrites every row that carries oldUuid, open or closed, giving it both the new user id
        /// and the new Uuid; when no row has oldUuid nothing changes and no error is raised.
        /// </summary>
        public void UpdateZallerenUserIdAndGuid(int userId, string oldUuid, string newUuid)
        {
            string query =
                "UPDATE ParkingUtilisation " +
                $"SET ZallerenUserId='{userId}', " +
                $"Uuid='{EscapeSql(newUuid)}' WHERE Uuid='{EscapeSql(oldUuid)}'";
            PerformNonQuery(query);
        }

        /// <summary>
        /// Returns the row with the highest Id whose ZallerenUserId is positive, or null when no such
        /// row exists. Rows with user id 0 or below are never considered.
        /// </summary>
        public DepartmentEntry GetGUIDOfLatestZallerenUser()
        {
            // TOP(1) with ORDER BY Id DESC keeps only the highest-Id row, so at most one entry is
            // ever returned.
            string query =
                "SELECT TOP(1) Uuid, ZallerenUserId " +
                "FROM ParkingUtilisation " +
                "WHERE ZallerenUserId > 0 " +
                "ORDER BY Id DESC";

            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();

                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // The third argument to ReadInt is a fallback of 0 for the user id.
                            return new DepartmentEntry(ReadInt(reader, "ZallerenUserId", 0), ReadString(reader, "Uuid"));
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the Uuid stored for a user id, or null when the user has no rows. DISTINCT can
        /// yield several Uuids if the user's rows differ, and with no ORDER BY only whichever comes
        /// first is returned.
        /// </summary>
        public string GetUUIDByZallerenUserID(int zallerenUserID)
        {
            string query =
                "SELECT DISTINCT(Uuid) AS UUID FROM ParkingUtilisation " +
                $"WHERE ZallerenUserId={zallerenUserID}";

            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();

                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return ReadString(reader, "UUID");
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks only at open stays and takes the one with the latest EntranceDt; a user with no
        /// open stay gets null, even if closed stays exist.
        /// </summary>
        public string GetDepartmentIdByZallerenUserID(int zallerenUserID)
        {
            string query =
                 "SELECT TOP 1 DepartmentId AS DEPID FROM ParkingUtilisation " +
                 String.Format("WHERE ZallerenUserId={0} AND ExitDt IS NULL ", zallerenUserID) +
                 "ORDER BY EntranceDt DESC";

            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();

                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return ReadString(reader, "DEPID");
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Closes every open stay in one car park at once. All of them receive the same local clock
        /// time, the given web user id and the given exit provenance; stays in other car parks and
        /// already closed stays are untouched.
        /// </summary>
        public void MarkAllUsersAsLeft(int parkingIndex, int webUserId, int exitProvenanceId)
        {
            string query =
                String.Format(
                    "UPDATE ParkingUtilisation SET ExitDt='{0:yyyy-MM-dd HH:mm:ss}', WebUserId={1}, ExitProvenanceId={2} " +
                    "WHERE ExitDt IS NULL AND ParkingIndex={3}",
                    DateTime.Now, webUserId, exitProvenanceId, parkingIndex);
            PerformNonQuery(query);
        }

        /// <summary>
        /// The cutoff is now minus retentionDays, compared against EntranceDt, so open stays are
        /// removed as well once they are old enough. With 30, every stay entered more than 30 days
        /// ago goes; with 0, every stay entered before now goes.
        /// </summary>
        public void RemoveExpiredUtilizationRecords(int retentionDays)
        {
            string query =
                String.Format("DELETE FROM ParkingUtilisation WHERE EntranceDt < '{0:yyyy-MM-dd HH:mm:ss}'",
                    DateTime.Now.AddDays(-retentionDays));
            PerformNonQuery(query);
        }

        /// <summary>
        /// Same cutoff rule as the utilisation cleanup, applied to ParkingLog by EventTime.
        /// </summary>
        public void RemoveExpiredLogRecords(int retentionDays)
        {
            string query =
                String.Format("DELETE FROM ParkingLog WHERE EventTime < '{0:yyyy-MM-dd HH:mm:ss}'",
                    DateTime.Now.AddDays(-retentionDays));
            PerformNonQuery(query);
        }

        /// <summary>
        /// Closes only one row: the highest-Id open stay that matches car park, Uuid and
        /// department. If duplicate open rows exist for the same user, the older ones stay open and
        /// a second call is needed for each.
        /// </summary>
        public void MarkUserAsLeft(int parkingIndex, int webUserId, int exitProvenance, int departmentId, string userUuId)
        {
            string query =
                String.Format("UPDATE ParkingUtilisation SET ExitDt='{0:yyyy-MM-dd HH:mm:ss}', WebUserId={1}, ExitProvenanceId={2} " +
                              "WHERE Id IN (SELECT MAX(ID) FROM ParkingUtilisation WHERE ExitDt is NULL AND ParkingIndex={3} AND Uuid='{4}' AND DepartmentId={5} )",
                    DateTime.Now, webUserId, exitProvenance, parkingIndex, EscapeSql(userUuId), departmentId);
            PerformNonQuery(query);
        }

        /// <summary>
        /// Updates names, admin plate and web user id on every open stay of the given Uuid in one
        /// car park; closed stays keep the names they were recorded with, and entrance data is not
        /// touched.
        /// </summary>
        public void ModifyUser(int parkingIdx, int webUserId, UserPresenceInfo upi)
        {
            string query = String.Format("UPDATE ParkingUtilisation SET FirstName='{0}', MiddleName='{1}', Surname='{2}', AdminLicencePlate='{3}', WebUserId={4} " +
                                         "WHERE ExitDt IS NULL AND ParkingIndex={5} AND Uuid='{6}'",
                EscapeSql(upi.FirstName), EscapeSql(upi.MiddleName), EscapeSql(upi.Surname), EscapeSql(upi.AdminLicencePlate), webUserId, parkingIdx, EscapeSql(upi.UserUuId));
            PerformNonQuery(query);
        }

        /// <summary>
        /// Matches by ZallerenUserId across all car parks, where ModifyUser matches by Uuid within
        /// one car park.
        /// </summary>
        public void ModifyCurentlyPresentUser(int webUserId, int zallerenUserId, string firstName, string middleName,
            string surName, string lp)
        {
            // Closed stays are left as they were, so past reports keep the old names.
            string query =
                "UPDATE ParkingUtilisation " +
                $"SET FirstName='{EscapeSql(firstName)}', " +
                $"MiddleName='{EscapeSql(middleName)}', " +
                $"Surname='{EscapeSql(surName)}', " +
                $"AdminLicencePlate='{EscapeSql(lp)}', " +
                $"WebUserId={webUserId} " +
                "WHERE ExitDt IS NULL " +
                $"AND ZallerenUserId={zallerenUserId}";

            PerformNonQuery(query);
        }

        /// <summary>
        /// Only reads; nothing is inserted. It turns a user's utilisation rows into DbParkingLog
        /// entries: rows whose exit lies in the inclusive window with exit provenance 3 to 6, or
        /// whose entrance is at or after the start (no upper bound) with entrance provenance 4 or
        /// 6.
        /// </summary>
        public List<DbParkingLog> AddParkingUtilizationEvents(int userId, DateTime startDateTime, DateTime endDateTime)
        {
            List<DbParkingLog> lstDb = new List<DbParkingLog>();

            string query = String.Format(
                "SELECT ParkingIndex, ExitDt, EntranceDt, DepartmentId, ExitProvenanceId, EntranceProvenanceId FROM ParkingUtilisation " +
                "WHERE ZallerenUserId={0} " +
                "AND " +
                "((ExitDt >= '{1:yyyy-MM-dd HH:mm:ss}' AND ExitDt <= '{2:yyyy-MM-dd HH:mm:ss}' AND ExitProvenanceId in (3, 4, 5, 6)) " +
                "OR " +
                "(EntranceDt >= '{1:yyyy-MM-dd HH:mm:ss}' AND EntranceProvenanceId in (4,6)))",
                userId, startDateTime, endDateTime);

            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();

                    // Shared across loop iterations, but each branch assigns both before use.
                    DbParkingLog.LOG_EVENT_TYPE_IDS logEventTypeId = DbParkingLog.LOG_EVENT_TYPE_IDS.NONE;
                    DateTime d;
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int parkingIdx = ReadInt(reader, "ParkingIndex");
                            int depId = ReadInt(reader, "DepartmentId");
                            int eventTypeId = ReadInt(reader, "ExitProvenanceId");
                            int entranceEventTypeId = ReadInt(reader, "EntranceProvenanceId");

                            // The loop tests provenance values only, not which WHERE branch
                            // matched, so one row can yield an entrance entry, an exit entry,
                            // both, or none. A row with entrance provenance 6 and exit provenance
                            // 6 gives two entries; one matched only by exit provenance 3 gives
                            // none.
                            if (entranceEventTypeId == 6)
                            {
                                logEventTypeId = DbParkingLog.LOG_EVENT_TYPE_IDS.ADMINISTRATIVE_ENTRANCE;
                                d = ReadDate(reader, "EntranceDt");
                                // Synthesised entries carry an empty detail, the warning flag set,
                                // serial and sub-address 0, and the raw provenance number in
                                // EventTypeId.
                                DbParkingLog dbp1 = new DbParkingLog(parkingIdx, logEventTypeId, depId, "", true);
                                dbp1.EventTime = d;
                                dbp1.IsEntrance = true;
                                dbp1.ZallerenUserId = userId;
                                dbp1.Serial = 0;
                                dbp1.SubAddress = 0;
                                dbp1.EventTypeId = entranceEventTypeId;
                                lstDb.Add(dbp1);
                            }

                            if (eventTypeId == 4 || eventTypeId == 5 || eventTypeId == 6)
                            {
                                // Exit provenance 6 maps to an administrative exit; 4 and 5 both
                                // map to OFFLINE_EXTERIOR, with the raw value kept in EventTypeId.
                                logEventTypeId = (eventTypeId == 6) ? DbParkingLog.LOG_EVENT_TYPE_IDS.ADMINISTRATIVE_EXIT : DbParkingLog.LOG_EVENT_TYPE_IDS.OFFLINE_EXTERIOR;
                                d = ReadDate(reader, "ExitDt");

                                DbParkingLog dbp = new DbParkingLog(parkingIdx, logEventTypeId, depId, "", true);
                                dbp.EventTime = d;
                                dbp.IsEntrance = false;
                                dbp.ZallerenUserId = userId;
                                dbp.Serial = 0;
                                dbp.SubAddress = 0;
                                dbp.EventTypeId = eventTypeId;
                                lstDb.Add(dbp);
                            }
                        }
                    }
                }
            }
            return lstDb;
        }

        /// <summary>
        /// Returns who was present in one car park at one moment: stays entered at or before it and
        /// either still open or exited strictly after it. A stay from 08:00 to 10:00 counts at
        /// 08:00 and 09:59 but not at 10:00. departments must hold at least one id, since [3,7]
        /// becomes IN (3,7) and an empty list leaves nothing inside the parentheses.
        /// </summary>
        public List<ReportTitle> GetParkingOccupancy(int parkingIdx, DateTime measuringMoment,
            List<int> departments)
        {
            // Builds one ReportTitle per row in query order, so a user with two qualifying rows
            // appears twice.
            List<ReportTitle> ReadOccupancyData(SqlCeDataReader reader)
            {
                List<ReportTitle> lstDB = new List<ReportTitle>();
                while (reader.Read())
                {
                    int departmentId = ReadInt(reader, "DepartmentId");
                    int entranceProvenance = ReadInt(reader, "EntranceProvenanceId");
                    int exitProvenance = ReadInt(reader, "ExitProvenanceId");
                    int userId = ReadInt(reader, "ZallerenUserId");

                    string licencePlate = ReadString(reader, "AdminLicencePlate");
                    string accessLicencePlate = ReadString(reader, "AccessLicencePlate");
                    string readLicencePlate = ReadString(reader, "ReadLicencePlate");

                    string lpr2Use = String.IsNullOrWhiteSpace(readLicencePlate)
                        ? (String.IsNullOrWhiteSpace(accessLicencePlate) ? licencePlate : accessLicencePlate)
                        : accessLicencePlate;

                    string firstName = ReadString(reader, "FirstName");
                    string lastName = ReadString(reader, "Surname");
                    string middleName = ReadString(reader, "MiddleName");

                    lstDB.Add(new ReportTitle(firstName, middleName, lastName, userId, departmentId,
                        entranceProvenance,
                        exitProvenance, lpr2Use));
                }

                return lstDB;
            }

            string query =
                "SELECT DepartmentId, EntranceProvenanceId, ExitProvenanceId, FirstName, MiddleName, Surname, ZallerenUserId, AdminLicencePlate, AccessLicencePlate, ReadLicencePlate FROM ParkingUtilisation " +
                $"WHERE ParkingIndex = {parkingIdx} AND EntranceDt <= '{measuringMoment:yyyy-MM-dd HH:mm:ss}' " +
                $"AND (ExitDt > '{measuringMoment:yyyy-MM-dd HH:mm:ss}' OR ExitDt is NULL) " +
                "AND DepartmentId in (" + string.Join(",", departments) + ") " +
                $"ORDER BY ParkingIndex, DepartmentId, Uuid, EntranceDt";

            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        return ReadOccupancyData(reader);
                    }
                }
            }
        }

        /// <summary>
        /// Log entry with no user or device details; only what the DbParkingLog constructor sets is
        /// filled in.
        /// </summary>
        public void AddAdditionalLogMessage(int parkingIndex, DbParkingLog.LOG_EVENT_TYPE_IDS logEventType,
            int departmentId, string detail, bool isWarning = false)
        {
            DbParkingLog pl = new DbParkingLog(parkingIndex, logEventType, departmentId, detail, isWarning);
            AddParkingLog(pl);
        }

        /// <summary>
        /// User-level event: the user id, device serial, sub-address and direction are copied onto
        /// the entry before it is inserted.
        /// </summary>
        public void AddAdditionalLogMessage(int parkingIndex, DbParkingLog.LOG_EVENT_TYPE_IDS logEventType, int departmentId,
            string detail, int userId, int serial, int subAddress, bool isEntrance, bool isWarning = false)
        {
            DbParkingLog pl = new DbParkingLog(parkingIndex, logEventType, departmentId, detail, isWarning)
            {
                ZallerenUserId = userId,
                Serial = serial,
                IsEntrance = isEntrance,
                SubAddress = subAddress
            };
            AddParkingLog(pl);
        }

        /// <summary>
        /// Device-level event with no user, so ZallerenUserId is set to 0 explicitly.
        /// </summary>
        public void AddAdditionalLogMessage(int parkingIndex, DbParkingLog.LOG_EVENT_TYPE_IDS logEventType,
            int departmentId, string detail, int serial, int subAddress, bool isEntrance, bool isWarning = false)
        {
            DbParkingLog pl = new DbParkingLog(parkingIndex, logEventType, departmentId, detail, isWarning)
            {
                Serial = serial,
                IsEntrance = isEntrance,
                ZallerenUserId = 0,
                SubAddress = subAddress
            };
            AddParkingLog(pl);
        }

        /// <summary>
        /// The ? placeholders are positional, so this column order must line up with the order in
        /// which PerformInsert binds the record's values.
        /// </summary>
        private void AddParkingLog(DbParkingLog pl)
        {
            string query = "INSERT INTO ParkingLog " +
                           "(EventTime, ZallerenUserID, SerialNumber, SubAddress, IsEntrance, EventTypeID, Details, DepartmentId, ParkingIndex, LogEventType) " +
                           "VALUES (?,?,?,?,?,?,?,?,?,?)";
            PerformInsert(query, pl);
        }

        /// <summary>
        /// True as soon as one open stay exists for this user in this car park; the ORDER BY has no
        /// effect on the answer.
        /// </summary>
        public bool IsUserAlreadyPresent(int userID, int parkingIndex)
        {
            string query =
                 "SELECT ZallerenUserId FROM ParkingUtilisation " +
                 String.Format("WHERE ZallerenUserId={0} AND ", userID) +
                 String.Format("ParkingIndex={0} AND ", parkingIndex) +
                 "ExitDt IS NULL ORDER BY Id DESC";

            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();

                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Entrance time of the highest-Id open stay for this user in this car park, or null when
        /// the user has no open stay there.
        /// </summary>
        public DateTime? GetUsersEntranceTime(int userID, int parkingIndex)
        {
            string query =
                 "SELECT EntranceDt FROM ParkingUtilisation " +
                 String.Format("WHERE ZallerenUserId={0} AND ", userID) +
                 String.Format("ParkingIndex={0} AND ", parkingIndex) +
                 "ExitDt IS NULL ORDER BY Id DESC";

            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();

                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return ReadDateOrNull(reader, "EntranceDt");
                        }
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// The window excludes dtStart and includes dtEnd, so back-to-back calls with 10:00–11:00
        /// and 11:00–12:00 return an event at exactly 11:00 only once, from the first.
        /// </summary>
        public List<DbParkingLog> GetLogRecordByStartAndEndTime(DateTime dtStart, DateTime dtEnd)
        {
            string query = String.Format("SELECT EventId, EventTime, ZallerenUserId, " +
                                         "SerialNumber, SubAddress, IsEntrance, Details, ParkingIndex, DepartmentId, EventTypeId, LogEventType FROM ParkingLog WHERE EventTime > '{0:yyyy-MM-dd HH:mm:ss}' and EventTime <= '{1:yyyy-MM-dd HH:mm:ss}' ", dtStart, dtEnd);
            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        return ReadLogData(reader);
                    }
                }
            }
        }

        /// <summary>
        /// Everything strictly after startDateTime, with no upper bound and no ORDER BY.
        /// </summary>
        public List<DbParkingLog> GetLogRecordByDateTime(DateTime startDateTime)
        {
            string query =
                String.Format("SELECT EventId, EventTime, ZallerenUserId, " +
                              "SerialNumber, SubAddress, IsEntrance, Details, ParkingIndex, DepartmentId, EventTypeId, LogEventType FROM ParkingLog WHERE EventTime > '{0:yyyy-MM-dd HH:mm:ss}'",
                    startDateTime);

            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        return ReadLogData(reader);
                    }
                }
            }
        }

        /// <summary>
        /// Incremental fetch: passing the largest EventId from the previous call returns only rows
        /// added since; passing 0 returns every row with a positive EventId.
        /// </summary>
        public List<DbParkingLog> GetLogRecordById(int lastId)
        {
            string query = $"SELECT EventId, EventTime, ZallerenUserId, " +
                                         "SerialNumber, SubAddress, IsEntrance, Details, ParkingIndex, DepartmentId, EventTypeId, LogEventType " +
                                         $"FROM ParkingLog WHERE EventId > {lastId}";
            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        return ReadLogData(reader);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the user's highest-Id stay, open or closed, or null when the user has no rows.
        /// Only some selected columns are used: the middle name is passed as empty and the plate is
        /// the read plate alone.
        /// </summary>
        public ReportTitle GetLatestUserOccupancyRecord(int userId)
        {
            ReportTitle ReadParkingOccupancy(SqlCeDataReader reader)
            {
                if (reader.Read())
                {
                    int zallerenUserId = ReadInt(reader, "ZallerenUserId");
                    int departmentId = ReadInt(reader, "DepartmentId");
                    string firstName = ReadString(reader, "FirstName");
                    string lastName = ReadString(reader, "Surname");
                    int entranceProvenanceId = ReadInt(reader, "EntranceProvenanceId");
                    int exitProvenanceId = ReadInt(reader, "ExitProvenanceId");
                    string readLicencePlate = ReadString(reader, "ReadLicencePlate");

                    return new ReportTitle(firstName, "", lastName, zallerenUserId, departmentId,
                        entranceProvenanceId, exitProvenanceId, readLicencePlate);
                }

                return null;
            }

            string query =
                "SELECT Id, EntranceDt, ExitDt, ZallerenUserId, Uuid, ExitProvenanceId, EntranceProvenanceId, FirstName, MiddleName, Surname, AdminLicencePlate, " +
                "AccessLicencePlate, ParkingIndex, DepartmentId, WebUserId, ReadLicencePlate FROM ParkingUtilisation " +
                $"WHERE ZallerenUserId={userId} AND " +
                $"Id IN (SELECT MAX(id) FROM ParkingUtilisation " +
                $"WHERE ZallerenUserId={userId})";
            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();

                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        return ReadParkingOccupancy(reader);
                    }
                }
            }
        }

        /// <summary>
        /// Includes start and excludes end, the opposite boundaries to
        /// GetLogRecordByStartAndEndTime.
        /// </summary>
        public List<DbParkingLog> GetLogRecordsByUserIdAndDateTime(int userId, DateTime start, DateTime end)
        {
            string query =
                $"SELECT EventId, EventTime, ZallerenUserId, " +
                $"SerialNumber, SubAddress, IsEntrance, Details, ParkingIndex, DepartmentId, EventTypeId, LogEventType FROM ParkingLog " +
                $"WHERE EventTime >= '{start:yyyy-MM-dd HH:mm:ss}' AND EventTime < '{end:yyyy-MM-dd HH:mm:ss}' AND ZallerenUserId={userId}";
            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();

                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        return ReadLogData(reader);
                    }
                }
            }
        }

        /// <summary>
        /// Turns every remaining reader row into a DbParkingLog using the constructor that takes
        /// the stored EventId.
        /// </summary>
        private List<DbParkingLog> ReadLogData(SqlCeDataReader reader)
        {
            List<DbParkingLog> lstDbLog = new List<DbParkingLog>();
            while (reader.Read())
            {
                int eventId = ReadInt(reader, "EventId");
                // Any stored integer is cast to the enum, named or not; SafeReadInt falls back to
                // UNKNOWN for this column.
                DbParkingLog.LOG_EVENT_TYPE_IDS logEventType =
                    (DbParkingLog.LOG_EVENT_TYPE_IDS)SafeReadInt(reader, "LogEventType",
                        (int)DbParkingLog.LOG_EVENT_TYPE_IDS.UNKNOWN);
                DateTime eventTime = ReadDate(reader, "EventTime");
                int depId = ReadInt(reader, "DepartmentId");
                int parkingIndex = ReadInt(reader, "ParkingIndex");
                string details = ReadString(reader, "Details");
                DbParkingLog dbLog = new DbParkingLog(eventId, logEventType, eventTime, parkingIndex, depId, details)
                {
                    ZallerenUserId = SafeReadInt(reader, "ZallerenUserId", 0),
                    Serial = SafeReadInt(reader, "SerialNumber", 0),
                    SubAddress = SafeReadInt(reader, "SubAddress", 0),
                    IsEntrance = ReadBool(reader, "IsEntrance"),
                    EventTypeId = ReadInt(reader, "EventTypeId"),
                };

                lstDbLog.Add(dbLog);
            }
            return lstDbLog;
        }

        /// <summary>
        /// Groups stays into department blocks, user items and time ranges by watching for changes
        /// in DepartmentId and Uuid. This works only because GetParkingTData orders rows by
        /// DepartmentId, Uuid, EntranceDt; a row arriving out of that order would open a second
        /// block or item for the same department or user.
        /// </summary>
        private ReportSet ReadParkingPresenceData(SqlCeDataReader reader, int parkingIdx,
            bool restrictToStartAndEnd, DateTime start, DateTime end)
        {
            ReportSet presenceData = new ReportSet(parkingIdx);
            ReportBlock depData = null;
            ReportItem userData = null;
            string userUuId = "";

            int lastDepId = -1;
            DateTime entranceDt = DateTime.MinValue;
            DateTime exitDt = DateTime.MinValue;
            while (reader.Read())
            {
                int depId = ReadInt(reader, "DepartmentId");
                // A new block starts each time the department differs from the previous row;
                // lastDepId starts at -1 so the first row always opens one.
                if (depId != lastDepId)
                {
                    lastDepId = depId;
                    depData = new ReportBlock(depId);
                    presenceData.Blocks().Add(depData);
                }

                string uuid = ReadString(reader, "Uuid");
                int userId = ReadInt(reader, "ZallerenUserId");

                // A new item starts when the Uuid changes, and names and plate are taken from that
                // first row only; later rows of the same user add ranges without rereading them.
                if (!uuid.Equals(userUuId))
                {
                    userUuId = uuid;
                    string licencePlate = ReadString(reader, "AdminLicencePlate");
                    string accessLicencePlate = ReadString(reader, "AccessLicencePlate");
                    string readLicencePlate = ReadString(reader, "ReadLicencePlate");

                    string lpr2Use = String.IsNullOrWhiteSpace(readLicencePlate)
                        ? (String.IsNullOrWhiteSpace(accessLicencePlate) ? licencePlate : accessLicencePlate)
                        : accessLicencePlate;

                    string firstName = ReadString(reader, "FirstName");
                    string lastName = ReadString(reader, "Surname");
                    string middleName = ReadString(reader, "MiddleName");
                    userData = new ReportItem(ReadInt(reader, "ZallerenUserId"), uuid, firstName, middleName, lastName, lpr2Use);
                    depData.Items().Add(userData);
                }

                entranceDt = ReadDate(reader, "EntranceDt");
                exitDt = ReadDate(reader, "ExitDt");

                // With restriction, each stay is clipped to the window: in an 08:00–18:00 window,
                // a stay from 07:00 that is still open becomes 08:00–18:00. An exit equal to
                // DateTime.MinValue is treated as still present.
                if (restrictToStartAndEnd)
                {
                    if (exitDt == DateTime.MinValue || exitDt > end)
                    {
                        exitDt = end;
                    }

                    if (entranceDt < start)
                    {
                        entranceDt = start;
                    }
                }
                else if (exitDt == DateTime.MinValue)
                {
                    exitDt = DateTime.Now;
                }

                DateRange pt = new DateRange(entranceDt, exitDt);
                userData.Ranges().Add(pt);
            }

            return presenceData;
        }

        /// <summary>
        /// Same department and user grouping as ReadParkingPresenceData, but each row becomes a
        /// TimeSlot holding the stay's duration and its entrance and exit provenance, and each user
        /// group is flagged through SetEnabled.
        /// </summary>
        private ReportLayout ReadDurationData(SqlCeDataReader reader, int parkingIdx, bool restrictToStartAndEnd,
            DateTime start, DateTime end)
        {
            // True when the user's previous row existed (lastStart above MinValue) and its range
            // intersects the window with strict bounds. Because lastStart is MinValue on a user's
            // first row, only a second or later row can switch the flag on.
            bool UserPresenceOverlap(DateTime lastStart, DateTime lastEnd)
            {
                return lastStart > DateTime.MinValue && start < lastEnd && lastStart < end;
            }

            ReportLayout durationData = new ReportLayout(parkingIdx);
            ReportGroup userData = null;
            ReportSheet depData = null;

            DateTime lastUsrStartTime = DateTime.MinValue;
            DateTime lastUsrEndTime = DateTime.MinValue;
            string userUuId = "";

            int lastDepId = -1;
            DateTime entranceDt = DateTime.MinValue;
            DateTime exitDt = DateTime.MinValue;
            while (reader.Read())
            {
                int depId = ReadInt(reader, "DepartmentId");
                if (depId != lastDepId)
                {
                    lastDepId = depId;
                    depData = new ReportSheet(depId);
                    durationData.Sheets().Add(depData);
                }

                string uuid = ReadString(reader, "Uuid");
                int userId = ReadInt(reader, "ZallerenUserId");

                if (!uuid.Equals(userUuId))
                {
                    userUuId = uuid;
                    // Resetting the previous range here keeps one user's last stay from affecting
                    // the next user's flag.
                    lastUsrStartTime = DateTime.MinValue;
                    lastUsrEndTime = DateTime.MinValue;
                    string licencePlate = ReadString(reader, "AdminLicencePlate");
                    string accessLicencePlate = ReadString(reader, "AccessLicencePlate");
                    string readLicencePlate = ReadString(reader, "ReadLicencePlate");

                    string lpr2Use = String.IsNullOrWhiteSpace(readLicencePlate)
                        ? (String.IsNullOrWhiteSpace(accessLicencePlate) ? licencePlate : accessLicencePlate)
                        : accessLicencePlate;

                    string firstName = ReadString(reader, "FirstName");
                    string lastName = ReadString(reader, "Surname");
                    string middleName = ReadString(reader, "MiddleName");
                    userData = new ReportGroup(ReadInt(reader, "ZallerenUserId"), uuid, firstName, middleName, lastName, lpr2Use);
                    depData.Groups().Add(userData);
                }


                entranceDt = ReadDate(reader, "EntranceDt");
                exitDt = ReadDate(reader, "ExitDt");

                if (restrictToStartAndEnd)
                {
                    if (exitDt == DateTime.MinValue || exitDt > end)
                    {
                        exitDt = end;
                    }

                    if (entranceDt < start)
                    {
                        entranceDt = start;
                    }
                }
                else if (exitDt == DateTime.MinValue)
                {
                    exitDt = DateTime.Now;
                }

                // Duration after clipping: in an 08:00–18:00 window with restriction, a stay from
                // 17:00 still open gives one hour; without restriction it runs to now.
                TimeSpan ts = exitDt - entranceDt;
                // The OR keeps the flag on once set. With rows 09:00–10:00 and 12:00–13:00 in an
                // 08:00–18:00 window, the flag turns on at the second row, because the first range
                // overlaps the window.
                userData.SetEnabled(userData.IsEnabled() ||
                                     UserPresenceOverlap(lastUsrStartTime, lastUsrEndTime));
                // Stores the clipped values, so the next row's overlap test uses the range as
                // adjusted above.
                lastUsrStartTime = entranceDt;
                lastUsrEndTime = exitDt;

                int entEvtTypeId = ReadInt(reader, "EntranceProvenanceId");
                int exitEvtTypeId = ReadInt(reader, "ExitProvenanceId");
                TimeSlot dut = new TimeSlot(ts, entEvtTypeId, exitEvtTypeId);
                userData.Slots().Add(dut);
            }

            return durationData;
        }

        /// <summary>
        /// Per-user stay durations for one car park and the listed departments in the window.
        /// </summary>
        public ReportLayout GetParkingDurationData(DateTime start, DateTime end, int parkingIdx, List<int> departments,
            bool restrictToStartAndEnd)
        {
            return GetParkingTData<ReportLayout>(start, end, parkingIdx, departments,
                restrictToStartAndEnd, ReadDurationData);
        }

        /// <summary>
        /// Per-user date ranges for one car park and the listed departments in the window.
        /// </summary>
        public ReportSet GetParkingPresenceData(DateTime start, DateTime end, int parkingIdx, List<int> departments,
            bool restrictToStartAndEnd)
        {
            return GetParkingTData<ReportSet>(start, end, parkingIdx, departments,
                restrictToStartAndEnd, ReadParkingPresenceData);
        }

        /// <summary>
        /// The two WHERE branches split stays by whether they entered before start or inside
        /// [start, end); both need an exit after start or no exit. Together they select stays with
        /// EntranceDt &lt; end and (ExitDt IS NULL or ExitDt &gt; start). In a 08:00–18:00 window,
        /// a stay ending at exactly 08:00 or starting at exactly 18:00 is left out.
        /// </summary>
        private T GetParkingTData<T>(DateTime start, DateTime end, int parkingIdx, List<int> departments,
            bool restrictToStartAndEnd, SqlReader<T> reader)
        {
            // Formatted the same way as every other query in this class, so all date comparisons
            // use the same text form.
            string strStart = String.Format("{0:yyyy-MM-dd HH:mm:ss}", start);
            string strEnd = String.Format("{0:yyyy-MM-dd HH:mm:ss}", end);
            // departments must be non-empty, for the same reason as in GetParkingOccupancy.
            string depIds = string.Join(",", departments);

            string query =
                "SELECT Uuid, EntranceDt, ExitDt, ZallerenUserId, DepartmentId, FirstName, MiddleName, Surname, EntranceProvenanceId, " +
                "ExitProvenanceId, AdminLicencePlate, AccessLicencePlate, ReadLicencePlate FROM ParkingUtilisation " +
                $"WHERE ParkingIndex={parkingIdx} AND " +
                "DepartmentId in (" + depIds + ") AND " +
                "(" +
                " (EntranceDt < '" + strStart + "' AND " +
                "  (ExitDt > '" + strEnd + "' OR " +
                "   ExitDt IS NULL OR " +
                "  (ExitDt > '" + strStart + "' AND ExitDT <= '" + strEnd + "')" +
                "  )" +
                " ) " +
                "  OR " +
                " (EntranceDt >= '" + strStart + "' AND " +
                "   EntranceDt < '" + strEnd + "' AND " +
                "   (ExitDt > '" + strEnd + "' OR " +
                "    ExitDt IS NULL OR " +
                "   (ExitDt > '" + strStart + "' AND ExitDT <= '" + strEnd + "')" +
                "  )" +
                "))" +
                "ORDER BY ParkingIndex, DepartmentId, Uuid, EntranceDt";

            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();

                    // The delegate consumes the whole reader while the lock is still held, so the
                    // returned structure is complete.
                    using (SqlCeDataReader sqlReader = command.ExecuteReader())
                    {
                        return reader(sqlReader, parkingIdx, restrictToStartAndEnd, start, end);
                    }
                }
            }
        }

        /// <summary>
        /// Unpacks a UserPresenceInfo into the column values, converting the provenance enums to
        /// their integer codes. The exit provenance is stored on the new row as well.
        /// </summary>
        public void AddEntranceRecord(int parkingIdx, int departmentId, int webUserId, UserPresenceInfo upi)
        {
            AddEntranceRecord(parkingIdx, departmentId, upi.UserId, webUserId, (int)upi.EntranceProvenance,
                upi.UserUuId, upi.FirstName, upi.MiddleName, upi.Surname, (int)upi.ExitProvenance,
                upi.AdminLicencePlate, upi.AccessLicencePlate, upi.ReadLicencePlate, upi.EntranceTime);
        }

        private void AddEntranceRecord(int parkingIdx, int departmentId, int zallerenUserId, int webUserId,
            int entranceProvenance, string uuid, string firstName, string middleName, string surName, int exitProvenance,
            string adminLicencePlate, string accessLicencePlate, string readLicencePlate, DateTime entranceTime)
        {
            // Fourteen positional placeholders that PerformInsert fills from the record in this
            // column order. ExitDt is not in the list, so the new row takes the column's default;
            // the rest of the class treats ExitDt IS NULL as still present.
            void InsertEntranceRecord(DbEntranceRecord dbEnt)
            {
                string query =
                    "INSERT INTO ParkingUtilisation " +
                    "(EntranceDt, ZallerenUserId, Uuid, FirstName, MiddleName, Surname, AdminLicencePlate, AccessLicencePlate, " +
                    "ReadLicencePlate, EntranceProvenanceId, ExitProvenanceId, ParkingIndex, DepartmentId, WebUserId)" +
                    "VALUES(?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
                PerformInsert(query, dbEnt);
            }

            DbEntranceRecord localDbEntranceRecord = new DbEntranceRecord()
            {
                DepartmentId = departmentId,
                EntranceDt = entranceTime,
                FirstName = firstName,
                MiddleName = middleName,
                ParkingIndex = parkingIdx,
                ZallerenUserId = zallerenUserId,
                EntranceProvenance = entranceProvenance,
                ExitProvenance = exitProvenance,
                Surname = surName,
                Uuid = uuid,
                AdminLicencePlate = adminLicencePlate,
                AccessLicencePlate = accessLicencePlate,
                ReadLicencePlate = readLicencePlate,
                WebUserId = webUserId,
            };
            InsertEntranceRecord(localDbEntranceRecord);
        }

        /// <summary>
        /// Deletes every stay in one car park, open or closed, whose department is not in the keep
        /// list; [2,5] gives NOT in (2, 5). An empty list leaves the NOT IN clause with nothing
        /// inside.
        /// </summary>
        public void RemoveObsoletePresenceRecords(int parkingIdx, List<int> depIdsToKeep)
        {
            string sqlDepIdsToKeep = string.Join(", ", depIdsToKeep);
            string query =
                "DELETE FROM ParkingUtilisation " +
                String.Format("WHERE ParkingIndex = {0} AND DepartmentID NOT in ({1}) ", parkingIdx, sqlDepIdsToKeep);
            PerformNonQuery(query);
        }

        /// <summary>
        /// Builds a car park, department, user tree of every open stay across all car parks and
        /// records the latest entrance time seen in LastSaveDateTime, which stays DateTime.MinValue
        /// when no one is present.
        /// </summary>
        public AllParkingPresenceInfo GetAllParkingPresenceInfo()
        {
            // Returns the entrance time so the caller can keep the running maximum.
            DateTime AddUserPresenceInfoRecord(SqlCeDataReader reader, DepartmentPresenceInfo dpi)
            {
                UserPresenceInfo upi = new UserPresenceInfo(
                    ReadInt(reader, "ZallerenUserId"),
                    ReadInt(reader, "EntranceProvenanceId"),
                    ReadString(reader, "Uuid"),
                    ReadString(reader, "FirstName"),
                    ReadString(reader, "MiddleName"),
                    ReadString(reader, "Surname"),
                     ReadString(reader, "AdminLicencePlate"),
                     ReadString(reader, "AccessLicencePlate"),
                     ReadString(reader, "ReadLicencePlate"),
                    ReadDate(reader, "EntranceDt"));
                dpi.LstPresenceInfo.Add(upi);
                return upi.EntranceTime;
            }

            // The reader is opened here, but the command belongs to the caller's using block, and
            // the caller's lock is held for the whole read.
            AllParkingPresenceInfo ReadAllParkingPresenceInfo(SqlCeCommand cmd)
            {
                AllParkingPresenceInfo rv = new AllParkingPresenceInfo();
                rv.LastSaveDateTime = DateTime.MinValue;

                int lastParkingIndex = -1;
                int lastDepIndex = -1;
                ParkingPresenceInfo currentParkingInfo = null;
                DepartmentPresenceInfo currentDeptInfo = null;

                using (SqlCeDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int parkingIdx = ReadInt(reader, "ParkingIndex");
                        // Depends on the ORDER BY ParkingIndex, DepartmentId below; rows are
                        // grouped by change, not by lookup.
                        if (parkingIdx != lastParkingIndex)
                        {
                            currentParkingInfo = new ParkingPresenceInfo(parkingIdx);
                            rv.LstAllParkingPresenceInfo.Add(currentParkingInfo);
                            lastParkingIndex = parkingIdx;
                            // Reset so that the same department id in the next car park still
                            // opens a new department entry instead of appending to the previous
                            // car park's one.
                            lastDepIndex = -1;
                        }

                        int depIdx = ReadInt(reader, "DepartmentId");
                        if (depIdx != lastDepIndex)
                        {
                            currentDeptInfo = new DepartmentPresenceInfo(depIdx);
                            currentParkingInfo.LstDepartmentPresenceInfo.Add(currentDeptInfo);
                            lastDepIndex = depIdx;
                        }

                        DateTime userLastEntry = AddUserPresenceInfoRecord(reader, currentDeptInfo);
                        // Keeps the maximum entrance time: with open stays entered at 07:30 and
                        // 09:15, LastSaveDateTime ends as 09:15.
                        if (userLastEntry > rv.LastSaveDateTime)
                        {
                            rv.LastSaveDateTime = userLastEntry;
                        }
                    }
                }

                return rv;
            }
            string query =
                 "SELECT EntranceDt, ZallerenUserId, Uuid, EntranceProvenanceId, FirstName, MiddleName, Surname, AdminLicencePlate, AccessLicencePlate, ReadLicencePlate, ParkingIndex, DepartmentId " +
                 "FROM ParkingUtilisation WHERE ExitDt IS NULL ORDER BY ParkingIndex, DepartmentId";

            lock (m_lock)
            {
                using (SqlCeCommand command = m_connection.CreateCommand())
                {
                    command.CommandText = query;
                    command.Prepare();
                    return ReadAllParkingPresenceInfo(command);
                }
            }
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted literal, so ab'c becomes ab''c; a null
        /// value becomes an empty string, so null names are stored as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
