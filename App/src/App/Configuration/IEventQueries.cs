using System.Collections.Generic;
using Net2Base.DAO;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase.DAOs;

namespace App.Configuration
{
    /// <summary>
    /// Methods for accessing the database
    /// </summary>
    public interface IEventQueries
    {
        /// <summary>
        /// Keyed by user ID, limited to the users of one parking index.
        /// </summary>
        Dictionary<int, ItemConfig> GetShortestUserInfos(int parkingIdx);

        /// <summary>
        /// Only the requested department IDs are looked up; the result is keyed by department ID.
        /// </summary>
        Dictionary<int, string> GetDepartmentNamesByIds(List<int> departmentIds);

        /// <summary>
        /// Gets the info of a user together with the department name
        /// </summary>
        /// <param name="userId">the userId</param>
        /// <returns>Department and user name</returns>
        UserNameDepartmentInfo GetShortUserInfo(int userId);

        /// <summary>
        /// Fetches the parking logs between two times
        /// </summary>
        /// <param name="parkingIdx">Parking Index (dataSource + description)</param>
        void LoadParkingLogs(int parkingIdx, System.DateTime lastTime, System.DateTime endTime, List<LorvaTro.LocalDatabase.DAOs.DbParkingLog> log);
    }
}
