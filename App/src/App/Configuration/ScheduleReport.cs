/*
 * Immutable report of an ACU serial with occupied and inside-loop flags, under code 213; all three
 * fields are readonly and set only in the constructor.
 */
using System;
using App.Keys;

namespace App.Configuration
{
	/// <summary>
	/// A detection loop's state change at an ACU; it cannot change after construction.
	/// </summary>
	internal class ScheduleReport : ReportBase
	{
		private readonly int acuSerial;

		private readonly bool isOccupied;

		private readonly bool isInsideLoop;

		public int AcuSerial()
		{
			return acuSerial;
		}

		public bool IsOccupied()
		{
			return isOccupied;
		}

		public bool IsInsideLoop()
		{
			return isInsideLoop;
		}

		/// <summary>
		/// Parameter order is serial, then occupied, then inside-loop; both flags are plain bools,
		/// so swapping them at a call site still compiles.
		/// </summary>
		public ScheduleReport(int acuSerial, bool isOccupied, bool isInsideLoop)
		{
			this.acuSerial = acuSerial;
			this.isOccupied = isOccupied;
			this.isInsideLoop = isInsideLoop;
		}

		public override int TypeCode()
		{
			return ScheduleCode;
		}

		public override string Description()
		{
			return StringTable.GetEntry76();
		}
	}
}
