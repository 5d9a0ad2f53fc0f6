using LorvaTro.DAO;

namespace Exporters
{
	/// <summary>
	/// Record key that also carries a licence plate, which takes part in key matching.
	/// </summary>
	public class CameraRecordKey : RecordKey
	{
		private string licencePlate;

		public string LicencePlate()
		{
			return licencePlate;
		}

		public void LicencePlate(string value)
		{
			licencePlate = value;
		}

		/// <summary>
		/// True when a licence plate is set, meaning one that is neither null nor whitespace.
		/// </summary>
		public bool HasLicencePlate()
		{
			return !string.IsNullOrWhiteSpace(LicencePlate());
		}

		/// <summary>
		/// The card number and peripheral id are fixed at 0, and the department goes into
		/// Reference, not DepartmentId.
		/// </summary>
		public CameraRecordKey(int userId, int acuSerial, int subAddress, string licencePlate, System.DateTime time, System.Nullable<int> departmentId = null)
			: base(userId, 0, acuSerial, subAddress, 0, time, default(System.Nullable<int>))
		{
			LicencePlate(licencePlate);
			Reference(departmentId);
		}
	}
}
