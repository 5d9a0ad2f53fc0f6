/*
 * Immutable key of eight values with code 211; IsSameKeyAs checks them one by one, and ToString
 * prints them in the order serial, direction, web user, user, peripheral, department, uuid, user
 * uuid.
 */
using System;
using App.Configuration;
using App.Keys;
using log4net;

namespace Exporters
{
	/// <summary>
	/// A web client's access request: department, ACU, users, direction, peripheral and the two
	/// uuids; all eight values, both uuids included, must match for
	/// equality.
	/// </summary>
	public class DetailedRecordKey : ReportIdentity
	{
		private readonly int acuSerial;

		private readonly int webUserId;

		private readonly int peripheralId;

		private readonly int zallerenUserId;

		private readonly int departmentId;

		private readonly bool isEntrance;

		private readonly string uuid;

		private readonly string userUuid;

		public int AcuSerial()
		{
			return acuSerial;
		}

		public int WebUserId()
		{
			return webUserId;
		}

		public int PeripheralId()
		{
			return peripheralId;
		}

		public int ZallerenUserId()
		{
			return zallerenUserId;
		}

		public int DepartmentId()
		{
			return departmentId;
		}

		public bool IsEntrance()
		{
			return isEntrance;
		}

		public string Uuid()
		{
			return uuid;
		}

		public string UserUuid()
		{
			return userUuid;
		}

		/// <summary>
		/// Parameters arrive as department, ACU serial, web user, user, direction, peripheral,
		/// uuid, user uuid; five are ints, so a call site that swaps two of them still compiles.
		/// </summary>
		public DetailedRecordKey(int departmentId, int acuSerial, int webUserId, int zallerenUserId, bool isEntrance, int peripheralId, string uuid, string userUuid)
		{
			this.departmentId = departmentId;
			this.acuSerial = acuSerial;
			this.webUserId = webUserId;
			this.zallerenUserId = zallerenUserId;
			this.peripheralId = peripheralId;
			this.uuid = uuid;
			this.userUuid = userUuid;
			this.isEntrance = isEntrance;
		}

		public override int TypeCode()
		{
			return DetailedRecordCode;
		}

		public override string Description()
		{
			return StringTable.GetEntry210();
		}

		public override string ToString()
		{
			return string.Format(StringTable.GetEntry211(), AcuSerial(), IsEntrance(), WebUserId(), ZallerenUserId(), PeripheralId(), DepartmentId(), Uuid(), UserUuid());
		}

		public override bool IsSameKeyAs(ReportIdentity other)
		{
			DetailedRecordKey detailedKey = other as DetailedRecordKey;
			// The uuid checks use string ==, which is ordinal and case-sensitive, so "abc" and
			// "ABC" differ while two null uuids match; the bool and int checks run first and stop
			// at the first difference.
			return detailedKey != null && (detailedKey.IsEntrance() == IsEntrance() && detailedKey.PeripheralId() == PeripheralId() && detailedKey.AcuSerial() == AcuSerial() && detailedKey.ZallerenUserId() == ZallerenUserId() && detailedKey.WebUserId() == WebUserId() && detailedKey.DepartmentId() == DepartmentId() && detailedKey.Uuid() == Uuid() && detailedKey.UserUuid() == UserUuid());
		}
	}
}
