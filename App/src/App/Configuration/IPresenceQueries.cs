using System.Collections.Generic;
using System;
using Net2Base.DAO;

namespace App.Configuration
{
    /// <summary>
    /// Logrecords from the Net2 server
    /// </summary>
    interface IPresenceQueries
    {
        /// <summary>
        /// Fetches records from a date upon the server date
        /// </summary>
        /// <returns>A list of logrecords</returns>
        List<Net2LogRecord> GetLogRecordsSince(System.DateTime days);

        /// <summary>
        /// Fetches records for a range of 2 dates upon the server date
        /// </summary>
        /// <returns>A list of logrecords</returns>
        List<Net2LogRecord> GetLogRecords(System.DateTime startDate, System.DateTime endDate);

        /// <summary>
        /// Fetches logrecords from the Net2Log for a user
        /// </summary>
        /// <param name="userId">The user</param>
        /// <returns>A list of logrecords</returns>
        List<Net2LogRecord> GetLogRecordsForUser(int userId);

        /// <summary>
        /// Returns the department ID for the user as recorded in Net2.
        /// </summary>
        int GetDepartmentIdForUser(int userId);

        /// <summary>
        /// Maps user ID to department ID for all users.
        /// </summary>
        Dictionary<int, int> GetUserDepartmentIds();

        string GetProxyAddress();

        /// <summary>
        /// Maps a Net2 device ID to its serial number.
        /// </summary>
        int GetSerialNumber(int deviceId);

        Dictionary<int, string> GetDepartmentNames();

        /// <summary>
        /// ACU names keyed by ID.
        /// </summary>
        Dictionary<int, string> GetAcuNames();

        /// <summary>
        /// Is the services connected?
        /// </summary>
        bool IsReady();
    }
}
