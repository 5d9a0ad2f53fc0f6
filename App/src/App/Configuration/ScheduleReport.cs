using System;
using App.Keys;

namespace App.Configuration
{
	/// <summary>
	/// Settings come straight from constructor arguments and cannot change afterwards.
	/// </summary>
	internal class ScheduleReport : ReportBase
	{
		private readonly int maxRows;

		private readonly bool includeHeader;

		private readonly bool sortDescending;

		public int MaxRows()
		{
			return maxRows;
		}

		public bool IncludeHeader()
		{
			return includeHeader;
		}

		public bool SortDescending()
		{
			return sortDescending;
		}

		/// <summary>
		/// camId becomes MaxRows and the two flags become IncludeHeader and SortDescending.
		/// </summary>
		public ScheduleReport(int camId, bool showBinaryLprResultPicOnScreen, bool ShowColorOverview)
		{
			maxRows = camId;
			includeHeader = showBinaryLprResultPicOnScreen;
			sortDescending = ShowColorOverview;
		}

		public override int TypeCode()
		{
			return 213;
		}

		public override string Description()
		{
			return StringTable.GetEntry76();
		}
	}
}
