/*
 * Report with no payload, identified only by type code 208 and its description string.
 */
using System;
using App.Keys;

namespace App.Configuration
{
	internal class EmptyReport : ReportBase
	{
		public EmptyReport()
		{
		}

		public override int TypeCode()
		{
			return EmptyReportCode;
		}

		public override string Description()
		{
			return StringTable.GetEntry73();
		}
	}
}
