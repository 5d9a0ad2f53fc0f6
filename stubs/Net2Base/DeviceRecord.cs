// Stand-in for the access-control system's client library: a door controller (ACU) record.
namespace Net2Base.DAO
{
    public class DeviceRecord
    {
        public int SerialNumber { get; set; }
        public string DoorName { get; set; }
        public bool IsNet2NanoDevice { get; set; }

        public DeviceRecord()
        {
        }

        public DeviceRecord(int serialNumber, string doorName, bool isNet2NanoDevice)
        {
            SerialNumber = serialNumber;
            DoorName = doorName;
            IsNet2NanoDevice = isNet2NanoDevice;
        }

        public T GetClone<T>() where T : DeviceRecord
        {
            return (T)MemberwiseClone();
        }
    }
}
