/*
 * Holds names, two flags and a reader name for one camera, with the controller serial and
 * sub-address it belongs to.
 */
namespace LorvaTro.DAO
{
    public class AcuCameraName
	{
		public int AcuSerial { get; set; }

		public int SubAddress { get; set; }

		public string AcuName { get; set; }

		public string CameraName { get; set; }

		public bool IsEntranceCamera { get; set; }

		public bool InUse { get; set; }

		public string ReaderName { get; set; }
	}
}
