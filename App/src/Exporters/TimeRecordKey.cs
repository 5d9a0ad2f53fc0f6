/*
 * Immutable key of an ACU serial, a department id and a direction under code 203, compared field
 * by field by IsSameKeyAs and printed by ToString in the order serial, direction, department.
 */
using System;
using App.Configuration;
using App.Keys;

namespace Exporters
{
	/// <summary>
	/// A remote I/O opening request: ACU, department and direction; all three must match for equality.
	/// </summary>
	public class TimeRecordKey : ReportIdentity
	{
		private readonly bool isEntrance;

		private readonly int acuSerial;

		private readonly int departmentId;

		public bool IsEntrance()
		{
			return isEntrance;
		}

		public int AcuSerial()
		{
			return acuSerial;
		}

		public int DepartmentId()
		{
			return departmentId;
		}

		public TimeRecordKey(int acuSerial, int departmentId, bool isEntrance)
		{
			this.acuSerial = acuSerial;
			this.departmentId = departmentId;
			this.isEntrance = isEntrance;
		}

		public override int TypeCode()
		{
			return TimeRecordCode;
		}

		public override string Description()
		{
			return StringTable.GetEntry208();
		}

		public override string ToString()
		{
			return string.Format(StringTable.GetEntry209(), AcuSerial(), IsEntrance(), DepartmentId());
		}

		public override bool IsSameKeyAs(ReportIdentity other)
		{
			TimeRecordKey timeKey = other as TimeRecordKey;
			// A null other, or one that is not a TimeRecordKey, gives false through the as cast;
			// for example, keys (5, 2, true) and (5, 2, false) differ only in direction and do not
			// match.
			return timeKey != null && (timeKey.IsEntrance() == IsEntrance() && timeKey.AcuSerial() == AcuSerial() && timeKey.DepartmentId() == DepartmentId());
		}
	}
}
