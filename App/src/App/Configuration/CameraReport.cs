using System;
using App.Keys;
using LorvaTro.DAO;

namespace App.Configuration
{
	/// <summary>
	/// Message for one camera capture; all values are fixed at construction.
	/// </summary>
	public class CameraReport : ReportBase
	{
		private readonly AcuCameraName camera;

		private readonly DateTime capturedAt;

		private readonly string label;

		public AcuCameraName Camera()
		{
			return camera;
		}

		public DateTime CapturedAt()
		{
			return capturedAt;
		}

		public string Label()
		{
			return label;
		}

		public CameraReport(AcuCameraName camera, string sMessageGUID, DateTime timeStamp)
		{
			this.camera = camera;
			label = sMessageGUID;
			capturedAt = timeStamp;
		}

		public override int TypeCode()
		{
			return 210;
		}

		public override string Description()
		{
			return StringTable.GetEntry79();
		}

		public override string ToString()
		{
			// The entrance flag selects between two table entries for the direction text.
			return string.Format(StringTable.GetEntry80(), Label(), Camera().AcuSerial, Camera().SubAddress, Camera().CameraName, Camera().IsEntranceCamera ? StringTable.GetEntry82() : StringTable.GetEntry81(), CapturedAt());
		}
	}
}
