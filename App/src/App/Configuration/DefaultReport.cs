/*
 * Report with no data of its own, only type code 212 and a description.
 */
using System;
using App.Keys;

namespace App.Configuration
{
	public class DefaultReport : ReportBase
	{
		public override int TypeCode()
		{
			return DefaultReportCode;
		}

		public override string Description()
		{
			return StringTable.GetEntry88();
		}
	}
}
