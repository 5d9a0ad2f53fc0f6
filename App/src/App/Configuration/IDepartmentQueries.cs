/*
 * Declares department and parking-counter queries: saving and loading counter dictionaries,
 * mapping a serial to a department, logging access events with capacity and in/out counts, and
 * checking alarm and door state per user. No shared state or call order is set by this interface.
 */
namespace App.Configuration
{
    public interface IDepartmentQueries
    {
        void SaveParkingCounter(LorvaTro.DAO.DictParkingCounterInfo dictParkingCounterInfo);
        void SaveDefaultParkingCounter(LorvaTro.DAO.DictParkingCounterInfo dictParkingCounterInfo);
        /// <summary>
        /// The parameter here is a serial, while IPresenceQueries declares the same name taking a
        /// user id.
        /// </summary>
        int GetDepartmentIdForUser(int serial);
        void LogAccessEvent(int departmentId, int capacity, int countedIn, int countedOut, int statusType, string status);
        System.Collections.Generic.List<LorvaTro.DAO.UsersLastAccessACUs> GetUserLastAccessAcus(int parkingIdx, int userId);
        LorvaTro.DAO.DictParkingCounterInfo LoadParkingCounterByStoreKey();
        LorvaTro.DAO.DictParkingCounterInfo LoadParkingCounter();
        void FillPeripheralInfo(LorvaTro.DAO.ParkingCounterLookupInfo parkingCounterLookupInfo);
        bool IsIntruderAlarmSet(int userId);
        bool IsDoorClosed(int userId);
        System.Collections.Generic.Dictionary<int, string> GetDepartmentNames();
        LorvaTro.DAO.UserNameDepartmentInfo GetShortUserInfo(int userId);
    }
}
