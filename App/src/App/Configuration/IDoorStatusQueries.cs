using System.Collections.Generic;
using Net2Base.DAO;
using LorvaTro.DAO;

namespace App.Configuration
{
    /// <summary>
    /// All Zalleren network related methods
    /// </summary>
    public interface IDoorStatusQueries
    {
        /// <summary>
        /// Gets the status of a door
        /// </summary>
        DoorStatus GetDoorStatus(int doorId);

        /// <summary>
        /// Persistent data about acus for reboot
        /// </summary>
        Dictionary<int, PersistentAcuInfo> LoadPersistentAcuInfo();

        /// <summary>
        /// Sets a peripheral counter for a department, given a map counter and an array department
        /// ID.
        /// </summary>
        void SetPeripheralCounter(int mapCounter, int arrayDepartmentId, int departmentId);

        /// <summary>
        /// Saves the persistent data about acus
        /// </summary>
        /// <param name="persistentAcuInfo">The acu data</param>
        void SavePersistentAcuInfo(Dictionary<int, PersistentAcuInfo> persistentAcuInfo);

        /// <summary>
        /// Service connected
        /// </summary>
        bool IsReady();
    }
}
