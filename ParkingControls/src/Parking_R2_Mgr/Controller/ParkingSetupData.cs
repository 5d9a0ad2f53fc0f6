using System.Collections.Generic;
using System.Linq;
using ParkingControls;
using Parking_R2_Mgr.DAO;
using Parking_R2_Mgr.Resources;

namespace Parking_R2_Mgr.Controller
{
    /// <summary>
    /// What several pages read from the access-control server and the settings: the reader devices with the
    /// entrances and exits of a parking marked, and the I/O boards a page can map (index 0 "not connected").
    /// </summary>
    static class ParkingSetupData
    {
        /// <summary>Every reader device of the server, in the server's order, each a copy of its own.</summary>
        public static List<ParkingDeviceRecord> AllDevices(ParkingDataService net2)
        {
            return net2.GetAccessDeviceRecords().Values.Select(d => d.GetClone<ParkingDeviceRecord>()).ToList();
        }

        /// <summary>Copies of the devices with the entrance and exit readers (peripheral ids) the settings give the parking.</summary>
        public static List<ParkingDeviceRecord> MarkParking(List<ParkingDeviceRecord> devices, SettingsStore settings, int parkingIdx)
        {
            List<int> entrances = settings.AreaEntranceControllers(parkingIdx);
            List<int> exits = settings.AreaExitControllers(parkingIdx);
            List<ParkingDeviceRecord> marked = new List<ParkingDeviceRecord>();
            foreach (ParkingDeviceRecord device in devices)
            {
                ParkingDeviceRecord copy = device.GetClone();
                copy.ToDirIsParkingEntrance = copy.ToDirectionIsUsed && entrances.Contains(copy.ToReaderId);
                copy.FromDirIsParkingEntrance = copy.FromDirectionIsUsed && entrances.Contains(copy.FromReaderId);
                copy.ToDirIsParkingExit = copy.ToDirectionIsUsed && exits.Contains(copy.ToReaderId);
                copy.FromDirIsParkingExit = copy.FromDirectionIsUsed && exits.Contains(copy.FromReaderId);
                marked.Add(copy);
            }
            return marked;
        }

        /// <summary>The reader (peripheral id and name) of a parking device's entrance, or of its exit; null when it has none.</summary>
        public static KeyValuePair<int, string>? Reader(ParkingDeviceRecord device, bool entrance)
        {
            if (entrance ? device.FromDirIsParkingEntrance : device.FromDirIsParkingExit)
            {
                return new KeyValuePair<int, string>(device.FromReaderId, device.FromReaderName);
            }
            if (entrance ? device.ToDirIsParkingEntrance : device.ToDirIsParkingExit)
            {
                return new KeyValuePair<int, string>(device.ToReaderId, device.ToReaderName);
            }
            return null;
        }

        /// <summary>The board list of the I/O pages: "not connected", the server's built-in boards, then the ICP CON modules.</summary>
        public static List<MgrIOBoard> IoBoards(ParkingDataService net2, List<MgrICPConModule> modules)
        {
            List<MgrIOBoard> boards = new List<MgrIOBoard> { new MgrIOBoard(true) { BoardName = Lang.notConnected } };
            boards.AddRange(net2.GetIOBoards());
            boards.AddRange(modules.Select(m => new MgrIOBoard(m)));
            return boards;
        }

        /// <summary>The board a key names: a built-in board by its address, a module by its address and port.</summary>
        public static MgrIOBoard FindBoard(List<MgrIOBoard> boards, string address, int port)
        {
            return boards.Skip(1).FirstOrDefault(b => b.UniqueAddress == address && (b.IsZallerenIOBoard || b.PortNumber == port));
        }

        /// <summary>Settings entries as one text, in key order: what a page compares with what it stored.</summary>
        public static string EntriesText(Dictionary<string, string> entries)
        {
            return string.Join("|", entries.OrderBy(e => e.Key).Select(e => e.Key + "=" + e.Value));
        }

        /// <summary>The entries of one settings section (the keys that start with its prefix).</summary>
        public static Dictionary<string, string> Section(Dictionary<string, string> entries, string prefix)
        {
            return entries.Where(e => e.Key.StartsWith(prefix)).ToDictionary(e => e.Key, e => e.Value);
        }
    }
}
