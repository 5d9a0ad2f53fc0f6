using System.Collections.Generic;

namespace LorvaTro.DAO
{
    /// <summary>
    /// Which parking a reader's counter peripheral belongs to, and whether it counts entrances or exits.
    /// </summary>
    public class ParkingCounterLookupInfo
    {
        public int ParkingIndex { get; set; }
        public bool IsEntrance { get; set; }
        public int PeripheralId { get; set; }
        public int Serial { get; set; }
        public int SubAddress { get; set; }
        public List<ParkingCounterInfo> LstParkingCounterInfo { get; set; } = new List<ParkingCounterInfo>();

        public override string ToString()
        {
            return string.Format("ParkingIndex: {0}, IsEntrance: {1}, PeripheralId: {2}, Serial: {3}, SubAddress: {4}", ParkingIndex, IsEntrance, PeripheralId, Serial, SubAddress);
        }
    }
}
