/*
 * Queued report wrapping a list of Net2 log records under type code 207.
 */
using System;
using System.Collections.Generic;
using App.Keys;
using Net2Base.DAO;

namespace App.Configuration
{
	internal class EventLogReport : ReportBase
	{
		private System.Collections.Generic.List<Net2LogRecord> records;

		public System.Collections.Generic.List<Net2LogRecord> Records()
		{
			return records;
		}

		private void Records(System.Collections.Generic.List<Net2LogRecord> value)
		{
			records = value;
		}

		public EventLogReport(System.Collections.Generic.List<Net2LogRecord> RecordList)
		{
			// The list reference is stored as given, not copied, so later changes the caller makes
			// to that list show through Records(); a null list stays null.
			Records(RecordList);
		}

		public override string Description()
		{
			return StringTable.GetEntry89();
		}

		public override int TypeCode()
		{
			return EventLogCode;
		}
	}
}
