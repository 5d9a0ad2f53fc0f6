/*
 * Titled report with no data beyond the connection id and message GUID it passes to
 * TitledReportBase; code 2005.
 */
using System;
using App.Keys;
using log4net;

namespace App.Configuration
{
	internal class NamedReport : TitledReportBase
	{
		public NamedReport(string sConnectionID, string sMessageGUID)
			: base(sConnectionID, sMessageGUID)
		{
		}

		public override string Description()
		{
			return StringTable.GetEntry74();
		}

		public override int TypeCode()
		{
			return NamedReportCode;
		}
	}
}
