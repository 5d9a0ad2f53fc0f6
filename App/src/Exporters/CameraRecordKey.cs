using LorvaTro.DAO;

namespace Exporters
{
	/// <summary>
	/// Record key that also carries a camera name, which takes part in key matching.
	/// </summary>
	public class CameraRecordKey : RecordKey
	{
		private string cameraName;

		public string EndIndex()
		{
			return cameraName;
		}

		public void CameraName(string value)
		{
			cameraName = value;
		}

		/// <summary>
		/// True when a camera name is set, meaning one that is neither null nor whitespace.
		/// </summary>
		public bool StartIndex()
		{
			return !string.IsNullOrWhiteSpace(EndIndex());
		}

		/// <summary>
		/// Jump and Instance are fixed at 0, and the card number goes into Reference, not
		/// ExtraValue.
		/// </summary>
		public CameraRecordKey(int doorId, int controllerId, int dayIteration, string masId, System.DateTime time, System.Nullable<int> CardNumber = null)
			: base(doorId, 0, controllerId, dayIteration, 0, time, default(System.Nullable<int>))
		{
			CameraName(masId);
			Reference(CardNumber);
		}
	}
}
