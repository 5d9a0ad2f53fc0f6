/*
 * Report with no payload, distinguished only by type code 201 and its description.
 */
using System;
using App.Keys;

namespace App.Configuration
{
	internal class SummaryReport : ReportBase
	{
		public SummaryReport()
		{
		}

		public override int TypeCode()
		{
			return SummaryReportCode;
		}

		public override string Description()
		{
			return StringTable.GetEntry83();
		}
	}
}
