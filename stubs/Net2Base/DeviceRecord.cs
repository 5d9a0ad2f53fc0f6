// Stand-in for the access-control system's client library: a door controller (ACU) record.
namespace Net2Base.DAO
{
    public class DeviceRecord
    {
        public int SerialNumber { get; set; }
        public string DoorName { get; set; }
        public bool IsNet2NanoDevice { get; set; }

        /// <summary>Kind of controller of the area a reader direction leads into (the setup program's reader sides).</summary>
        public enum ControllerType { Standard, ParkingController }

        public bool ToDirectionIsUsed { get; set; }
        public string ToReaderName { get; set; }
        public int ToAreaId { get; set; }
        public string ToAreaName { get; set; }
        public int ToReaderId { get; set; }
        public ControllerType ToAreaControllerType { get; set; }
        public bool ToOutsideWorld { get; set; }
        public bool FromDirectionIsUsed { get; set; }
        public string FromReaderName { get; set; }
        public int FromAreaId { get; set; }
        public string FromAreaName { get; set; }
        public int FromReaderId { get; set; }
        public ControllerType FromAreaControllerType { get; set; }
        public bool FromOutsideWorld { get; set; }

        public DeviceRecord()
        {
        }

        public DeviceRecord(int serialNumber, string doorName, bool isNet2NanoDevice)
        {
            SerialNumber = serialNumber;
            DoorName = doorName;
            IsNet2NanoDevice = isNet2NanoDevice;
        }

        /// <summary>The reader of the "to" direction and the area it leads into.</summary>
        public void SetToArea(int areaId, int readerId, int defaultMode, int readerAction, int signal, string readerName, string areaName)
        {
            ToDirectionIsUsed = true;
            ToAreaId = areaId;
            ToReaderId = readerId;
            ToReaderName = readerName;
            ToAreaName = areaName;
        }

        /// <summary>The reader of the "from" direction and the area it leads into.</summary>
        public void SetFromArea(int areaId, int readerId, int defaultMode, int readerAction, int signal, string readerName, string areaName)
        {
            FromDirectionIsUsed = true;
            FromAreaId = areaId;
            FromReaderId = readerId;
            FromReaderName = readerName;
            FromAreaName = areaName;
        }

        /// <summary>A copy as T (a DeviceRecord or a type derived from it) with the device's and both readers' values.</summary>
        public T GetClone<T>() where T : DeviceRecord, new()
        {
            T clone = new T();
            foreach (System.Reflection.PropertyInfo property in typeof(DeviceRecord).GetProperties())
            {
                property.SetValue(clone, property.GetValue(this));
            }
            return clone;
        }
    }
}
