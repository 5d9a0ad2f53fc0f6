/*
 * Extends the base device record with four flags that mark whether travel in each of the two
 * directions leads into or out of a parking area; each flag is false unless set.
 */
namespace LorvaTro.DAO {
    public class ParkingDeviceRecord : Net2Base.DAO.DeviceRecord {

        public bool ToDirIsParkingExit { get; set; } = false;

        public bool ToDirIsParkingEntrance { get; set; } = false;

        public bool FromDirIsParkingExit { get; set; } = false;

        public bool FromDirIsParkingEntrance { get; set; } = false;

        public ParkingDeviceRecord() { }

        public ParkingDeviceRecord(int serialNumber, string doorName, bool isNet2NanoDevice = false) : base(serialNumber, doorName, isNet2NanoDevice) { }

        /// <summary>
        /// Copies the base fields through the base generic clone, then copies the four parking
        /// flags onto the result so the clone carries them too.
        /// </summary>
        public ParkingDeviceRecord GetClone() {
            var clone = base.GetClone<ParkingDeviceRecord>();
            clone.ToDirIsParkingExit = ToDirIsParkingExit;
            clone.ToDirIsParkingEntrance = ToDirIsParkingEntrance;
            clone.FromDirIsParkingExit = FromDirIsParkingExit;
            clone.FromDirIsParkingEntrance = FromDirIsParkingEntrance;
            return clone;
        }

        /// <summary>
        /// Represents the record by its door name alone.
        /// </summary>
        public override string ToString() {
            return DoorName;
        }
    }
}
