using Net2Base.DAO;

namespace LorvaTro.DAO
{
    /// <summary>
    /// The time of day at which a parking's presence is cleared, when enabled.
    /// </summary>
    public class ParkingAutoClearInfo
    {
        public int ParkingIndex { get; set; }
        public Time AutoClearTime { get; set; }
        public bool Enabled { get; set; }
    }
}
