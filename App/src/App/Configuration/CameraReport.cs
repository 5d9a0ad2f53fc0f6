/*
 * Carries one camera plate read as a queued report with type code 210; all three values are
 * readonly and set only in the constructor.
 */
using System;
using App.Keys;
using LorvaTro.DAO;

namespace App.Configuration
{
	/// <summary>
	/// One licence-plate read from a camera; all values are fixed at construction.
	/// </summary>
	public class CameraReport : ReportBase
	{
		private readonly AcuCameraName camera;

		private readonly DateTime capturedAt;

		private readonly string licencePlate;

		public AcuCameraName Camera()
		{
			return camera;
		}

		public DateTime CapturedAt()
		{
			return capturedAt;
		}

		public string LicencePlate()
		{
			return licencePlate;
		}

		public CameraReport(AcuCameraName camera, string licencePlate, DateTime timeStamp)
		{
			this.camera = camera;
			this.licencePlate = licencePlate;
			capturedAt = timeStamp;
		}

		public override int TypeCode()
		{
			return CameraReportCode;
		}

		public override string Description()
		{
			return StringTable.GetEntry79();
		}

		public override string ToString()
		{
			// The format gets six values in order: the plate, the camera's ACU serial, its
			// sub-address and its name, an entrance or exit label picked by IsEntranceCamera, and
			// then the capture time; a null camera throws here.
			return string.Format(StringTable.GetEntry80(), LicencePlate(), Camera().AcuSerial, Camera().SubAddress, Camera().CameraName, Camera().IsEntranceCamera ? StringTable.GetEntry82() : StringTable.GetEntry81(), CapturedAt());
		}
	}
}
