/*
 * Key of a controller record with code 202; it matches on ACU serial, sub-address, card number and
 * peripheral id, and CameraRecordKey adds the licence plate to these. ToString picks one of two
 * formats by the runtime type.
 */
using System;
using App.Configuration;
using App.Keys;
using log4net;

namespace Exporters
{
	/// <summary>
	/// Key for a controller record; the stored time, UserId, DepartmentId and Reference take no part
	/// in matching.
	/// </summary>
	public class RecordKey : ReportIdentity
	{
		private readonly int subAddress;

		private readonly int cardNumber;

		private readonly int acuSerial;

		private readonly int userId;

		private readonly int peripheralId;

		private readonly System.Nullable<int> departmentId;

		/// <summary>
		/// Reference is the only mutable field, set after construction through its public setter.
		/// </summary>
		private System.Nullable<int> reference;

		private readonly DateTime timestamp;

		public int SubAddress()
		{
			return subAddress;
		}

		public int CardNumber()
		{
			return cardNumber;
		}

		public int AcuSerial()
		{
			return acuSerial;
		}

		public int UserId()
		{
			return userId;
		}

		public int PeripheralId()
		{
			return peripheralId;
		}

		public System.Nullable<int> DepartmentId()
		{
			return departmentId;
		}

		public System.Nullable<int> Reference()
		{
			return reference;
		}

		public void Reference(System.Nullable<int> value)
		{
			reference = value;
		}

		public DateTime Timestamp()
		{
			return timestamp;
		}

		public RecordKey(int UserId, int CardNumber, int AcuSerial, int SubAddress, int PeripheralId, DateTime Timestamp, System.Nullable<int> DepartmentId = null)
		{
			userId = UserId;
			cardNumber = CardNumber;
			subAddress = SubAddress;
			acuSerial = AcuSerial;
			peripheralId = PeripheralId;
			timestamp = Timestamp;
			departmentId = DepartmentId;
		}

		public override int TypeCode()
		{
			return RecordKeyCode;
		}

		public override string Description()
		{
			return StringTable.GetEntry203();
		}

		/// <summary>
		/// A camera key only matches when this instance is also a camera key, and then its licence
		/// plate must match too.
		/// </summary>
		public override bool IsSameKeyAs(ReportIdentity other)
		{
			// Both casts are taken up front; an other that is a CameraRecordKey takes the first
			// branch, so the general branch only sees others that are not camera keys.
			RecordKey recordKey = other as RecordKey;
			CameraRecordKey cameraKey = other as CameraRecordKey;
			if (cameraKey != null)
			{
				// GetType() == typeof checks the exact type, so a subclass of CameraRecordKey
				// fails here; the plate check uses string ==, which is ordinal and case-sensitive.
				return GetType() == typeof(CameraRecordKey) && cameraKey.SubAddress() == SubAddress() && cameraKey.CardNumber() == CardNumber() && cameraKey.AcuSerial() == AcuSerial() && cameraKey.PeripheralId() == PeripheralId() && cameraKey.LicencePlate() == (this as CameraRecordKey).LicencePlate();
			}
			// Example: with the four fields equal, a plain key compared to a camera key gives
			// false, but the camera key compared to the plain key reaches this line and gives
			// true, since the plate is not checked.
			return recordKey != null && recordKey.SubAddress() == SubAddress() && recordKey.CardNumber() == CardNumber() && recordKey.AcuSerial() == AcuSerial() && recordKey.PeripheralId() == PeripheralId();
		}

		public override string ToString()
		{
			if (GetType() == typeof(CameraRecordKey))
			{
				return string.Format(StringTable.GetEntry204(), AcuSerial(), SubAddress(), UserId(), (this as CameraRecordKey).LicencePlate());
			}
			return string.Format(StringTable.GetEntry205(), AcuSerial(), SubAddress(), CardNumber(), UserId(), PeripheralId());
		}
	}
}
