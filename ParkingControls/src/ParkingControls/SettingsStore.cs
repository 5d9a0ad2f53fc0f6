using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Configuration;
using LorvaTro.DAO;

namespace ParkingControls
{
    /// <summary>
    /// The settings the setup pages edit, read from and written to the same settings file that the service reads
    /// through ParkingR2Settings (settings.cfg in the data folder). Each page value is kept under the setting the
    /// service reads it from, so a saved value is what the service applies on its next start. Nothing is written
    /// to the file before Save.
    /// </summary>
    public class SettingsStore : ParkingR2Settings
    {
        /// <summary>Department access levels, keys DAL_{department}_{index}; the service reads them per department.</summary>
        const string DalSection = "DAL";
        /// <summary>The ICP CON modules of the setup program, keys IcpMod_{type}_{ip}_{port} = name.</summary>
        const string IcpModSection = "IcpMod";

        public SettingsStore(string dataFolder)
        {
            Load(Path.Combine(dataFolder, "settings.cfg"));
        }

        public string DatabaseName { get { return ApplicationName(); } }

        // Entrance rules
        public int GetRelay1EnergizeTime() { return ImageRetentionLimit(); }
        public void SetRelay1EnergizeTime(int value) { ImageRetentionLimit(value); }
        public int GetRelay2EnergizeTime() { return LoadTimeoutMs(); }
        public void SetRelay2EnergizeTime(int value) { LoadTimeoutMs(value); }
        public int GetNet2EntryHoldoff() { return RelayOpenSeconds(); }
        public void SetNet2EntryHoldoff(int value) { RelayOpenSeconds(value); }
        public int GetSameUserHoldoff() { return ProcessThreads(); }
        public void SetSameUserHoldoff(int value) { ProcessThreads(value); }
        public bool GetProhibitMultipleExits() { return AutoCloseEnabled(); }
        public void SetProhibitMultipleExits(bool value) { AutoCloseEnabled(value); }
        public int GetProhibitExitsDelay() { return ExitCount(); }
        public void SetProhibitExitsDelay(int value) { ExitCount(value); }
        public bool GetBlockAccessAfterLeave() { return FireDoorHandlingDisabled(); }
        public void SetBlockAccessAfterLeave(bool value) { FireDoorHandlingDisabled(value); }
        public int GetBlockAccessDelay() { return ParkingFloorCount(); }
        public void SetBlockAccessDelay(int value) { ParkingFloorCount(value); }
        public bool GetAntiPassBackEnabled() { return MultipleExitsProhibited(); }
        public void SetAntiPassBackEnabled(bool value) { MultipleExitsProhibited(value); }
        public bool GetAntiPassBackStrict() { return base.AutoAddGuests(); }
        public void SetAntiPassBackStrict(bool value) { base.AutoAddGuests(value); }
        public List<string> GetUnknownLicenseActions() { return AreaNames(); }
        public void SetUnknownLicenseActions(List<string> values) { AreaNames(values); }
        public int NumUnknownLicenseActions { get { return 1; } }

        // Department access levels
        public IEnumerable<KeyValuePair<string, string>> GetDataMap()
        {
            return L(DalSection).Where(e => !string.IsNullOrEmpty(e.Value));
        }

        public void SetDataMap(Dictionary<string, string> values) { ReplaceSection(DalSection, values); }

        // Guests and licence plates: the marker value, the user field that holds it and the free-exit access level
        public string GuestMarkerValue { get { return GuestField(); } set { GuestField(value); } }
        public string GuestSelectedFreeExit { get { return GuestMarker(); } set { GuestMarker(value); } }
        public int GuestSelectedMarker { get { return OpenSimulationMinutes(); } set { OpenSimulationMinutes(value); } }
        public int GuestAutoAddTimeout { get { return HoldoffSeconds(); } set { HoldoffSeconds(value); } }
        public int GuestAddUserLpTimeout { get { return UserHoldoffSeconds(); } set { UserHoldoffSeconds(value); } }
        public new bool AutoAddGuests { get { return AntiPassbackEntrance(); } set { AntiPassbackEntrance(value); } }
        public bool AssignLp { get { return FloorPlanSupport(); } set { FloorPlanSupport(value); } }

        // ICP CON modules
        public bool GetIcpConUsed() { return AntiPassbackExit(); }
        public void SetIcpConUsed(bool value) { AntiPassbackExit(value); }
        public Dictionary<string, string> GetIcpConConfiguredList() { return L(IcpModSection); }

        public void SetIcpConConfiguredList(Dictionary<string, string> values) { ReplaceSection(IcpModSection, values); }

        // LED screens per parking
        public LedScreenConfigType ledScreenConfig(int parkingIdx) { return LedScreenConfig(parkingIdx); }
        public void SetLedScreenConfig(int parkingIdx, LedScreenConfigType config) { LedScreenConfig(parkingIdx, config); }
        public void deleteLedScreenSettings() { ClearLedScreens(); }

        // Ticker box and local retention
        public int getEmailReportId() { return ConnectTimeoutSeconds(); }
        public void setEmailReportId(int value) { ConnectTimeoutSeconds(value); }
        public int getReportCreationPeriod() { return ExitHoldoffSeconds(); }
        public void setReportCreationPeriod(int value) { ExitHoldoffSeconds(value); }
        public Net2Base.DAO.Time getReportEmailDailyTime() { return OpenTime(); }
        public void setReportEmailDailyTime(Net2Base.DAO.Time value) { OpenTime(value); }

        /// <summary>The section then holds exactly the given entries (their keys carry the section prefix).</summary>
        void ReplaceSection(string section, Dictionary<string, string> values)
        {
            k(section);
            foreach (KeyValuePair<string, string> entry in values)
            {
                A(entry.Key, entry.Value);
            }
        }

        /// <summary>Parking index to name, for every parking the service counts.</summary>
        public Dictionary<int, string> GetParkingNames()
        {
            return Enumerable.Range(0, EntranceCount()).ToDictionary(i => i, i => AreaNameFor(i));
        }
    }
}
