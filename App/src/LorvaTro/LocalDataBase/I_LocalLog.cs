using System;
using System.Collections.Generic;
using LorvaTro.LocalDatabase.DAOs;
using Net2Base.DAO;


namespace LorvaTro.LocalDatabase
{
    /// <summary>
    /// Database Methods
    /// </summary>
    public interface I_LocalLog
    {
        /// <summary>
        /// Adds an internal log message
        /// </summary>
        /// <param name="parkingIndex">The parking index</param>
        /// <param name="logEventType">The sync event</param>
        /// <param name="departmentId">The department ID (AssignedDepartment / Zalleren)</param>
        /// <param name="detail">The text in detail</param>
        /// <param name="isWarning">Warning instead of error</param>
        void AddAdditionalLogMessage(int parkingIndex, DbParkingLog.LOG_EVENT_TYPE_IDS logEventType, int departmentId, string detail, int userId, int serial, int subAddress, bool isEntrance, bool isWarning = false);
        /// <summary>
        /// Overload without a user ID, for events not tied to a user.
        /// </summary>
        void AddAdditionalLogMessage(int parkingIndex, DbParkingLog.LOG_EVENT_TYPE_IDS logEventType, int departmentId, string detail, int serial, int subAddress, bool isEntrance, bool isWarning = false);
        /// <summary>
        /// Shortest overload: no user, serial, sub-address or direction.
        /// </summary>
        void AddAdditionalLogMessage(int parkingIndex, DbParkingLog.LOG_EVENT_TYPE_IDS logEventType, int departmentId, string detail, bool isWarning = false);

        /// <summary>
        /// Gets a bool if a user is present in an specific PDS
        /// </summary>
        /// <param name="userID">User ID of the web application (not zalleren)</param>
        /// <param name="parkingIndex">Index of the current parking or Max Index for all parkings</param>
        bool IsUserAlreadyPresent(int userID, int parkingIndex);

        /// <summary>
        /// gets all logrecords from the start tot the end
        /// </summary>
        List<DbParkingLog> GetLogRecordByDateTime(DateTime startDateTime);

        /// <summary>
        /// gets all logrecords from the start to the end
        /// </summary>
        /// <param name="dtStart">Start</param>
        /// <param name="dtEnd">End</param>
        /// <returns>A list of logrecords</returns>
        List<DbParkingLog> GetLogRecordByStartAndEndTime(DateTime dtStart, DateTime dtEnd);

        /// <summary>
        /// Get log entries where id > last ID
        /// </summary>
        /// <param name="lastId">Id from where we want to collect log-entries</param>
        List<DbParkingLog> GetLogRecordById(int lastId);

        /// <summary>
        /// Gets the last entrance time for a user
        /// </summary>
        DateTime? GetUsersEntranceTime(int userId, int parkingIdx);
    }
}
