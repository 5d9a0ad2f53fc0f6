namespace Parking_R2_Mgr.DAO
{
    /// <summary>
    /// This class is used by code to find a relevant pair of readers in/out that share the same serial number, but are parking readers,
    /// those instances are to exclusively locate which of them is the entrance/exit to the given parking processor (/be bound to it:)) 
    /// </summary>
    public class ParkingDeviceRecord : Net2Base.DAO.DeviceRecord
    {
        /// <summary>
        /// True if the current reader is the exit of the parking instance being viewed. 
        /// Exit (in this system) refers to the direction where a reader becomes reader A. 
        /// Example: if exiting parking: reads card + turns next light green - reader becomes reader A for this device.
        /// </summary>
        public bool ToDirIsParkingExit { get; set; }
        /// <summary>
        /// True if the current reader is the entrance of the parking instance being viewed. 
        /// Entrance refers to the direction where a reader becomes reader B. 
        /// Example: If entering parking - reads card + turns next light green - reader becomes reader B for this device.
        /// </summary>
        public bool ToDirIsParkingEntrance { get; set; }
        /// <summary>
        /// True if the current reader is the exit of the parking instance being viewed. 
        /// Exit (in this system) refers to the direction where a reader becomes reader A. 
        /// Example: if exiting parking: reads card + turns next light green - reader becomes reader A for this device.
        /// </summary>
        public bool FromDirIsParkingExit { get; set; }
        /// <summary>
        /// True if the current reader is the entrance of the parking instance being viewed. 
        /// Entrance refers to the direction where a reader becomes reader B. 
        /// Example: If entering parking - reads card + turns next light green - reader becomes reader B for this device.
        /// </summary>
        public bool FromDirIsParkingEntrance { get; set; }

        public ParkingDeviceRecord()
          : base()
        {
        }

        /// <summary>
        /// The Nano flag defaults to false when omitted.
        /// </summary>
        public ParkingDeviceRecord(int serialNumber, string doorName, bool isNet2NanoDevice = false)
          : base(serialNumber, doorName, isNet2NanoDevice)
        {
        }

        /// <summary>
        /// The base clone does not know the four direction flags, so they are copied over here.
        /// </summary>
        public ParkingDeviceRecord GetClone()
        {
          ParkingDeviceRecord val = base.GetClone<ParkingDeviceRecord>();
          val.ToDirIsParkingExit = ToDirIsParkingExit;
          val.ToDirIsParkingEntrance = ToDirIsParkingEntrance;
          val.FromDirIsParkingExit = FromDirIsParkingExit;
          val.FromDirIsParkingEntrance = FromDirIsParkingEntrance;
          return val;
        }

        public override string ToString()
        {
            return base.DoorName ;
        }
    }
}
