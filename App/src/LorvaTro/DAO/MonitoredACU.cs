/*
 * Holds a serial number and a flag named IsParkingAccessACU.
 */
namespace LorvaTro.DAO
{
    public class MonitoredACU
	{
		public int Serial { get; set; }

		public bool IsParkingAccessACU { get; set; }
	}
}
