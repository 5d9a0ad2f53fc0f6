/*
 * Type argument given with the query in GetAccessDeviceRecords, with nullable fields for reader,
 * serial, area, mode, action and signal strength; that method reads rows by column position.
 */
namespace Parking_R2_Mgr.DAO
{
    public class QueryGetAccessDeviceRecords
    {
        public int? ReaderID { get; set; }
        public string ReaderName { get; set; }
        public int? SerialNumber { get; set; }
        public int? SubAddress { get; set; }
        public int? ToAreaID { get; set; }
        public int? ReaderTypeID { get; set; }
        public int? DefaultModeID { get; set; }
        public int? ReaderAction { get; set; }
        public string AreaName { get; set; }
        public int? SignalStrength { get; set; }
    }
}
