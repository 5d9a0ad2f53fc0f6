/*
 * Exposes parking settings: application name, entrance, exit and floor counts, connect timeout,
 * feature flags and area names. Controller lists are fetched per parking index.
 */
using Net2Base.DAO;
using LorvaTro.DAO;
using System.Collections.Generic;
using LorvaTro.LocalDatabase.DAOs;

namespace App.Configuration
{
    /// <summary>
    /// the communication with other applications
    /// get settings, send data
    /// </summary>
    public interface IParkingSettings
    {
        string ApplicationName();

        bool AutoCloseEnabled();

        int ExitCount();

        List<string> AreaNames();

        int ConnectTimeoutSeconds();

        int EntranceCount();

        bool FireDoorHandlingDisabled();

        int ParkingFloorCount();

        /// <summary>
        /// IParkingAccessPolicy declares the same per-parking controller lookups by parkingIdx.
        /// </summary>
        List<int> AreaEntranceControllers(int parkingIdx);

        List<int> AreaExitControllers(int parkingIdx);

        Dictionary<string, string> SecuritySettings();

        string AreaNameFor(int departmentId);

        bool Net2EntryEnabled();

        bool MultipleExitsProhibited();

        bool AutoAddGuests();
    }
}
