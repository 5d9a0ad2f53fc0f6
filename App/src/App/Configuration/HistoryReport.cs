/*
 * Titled report that carries masFileName next to the connection id and message GUID, under code
 * 2003.
 */
using System;
using App.Keys;
using log4net;

namespace App.Configuration
{
	internal class HistoryReport : TitledReportBase
	{
		private string masFileName;

		/// <summary>
		/// Hides the base Title; a TitledReportBase reference still yields the connection id.
		/// </summary>
		public string Title()
		{
			return masFileName;
		}

		private void Title(string value)
		{
			masFileName = value;
		}

		public HistoryReport(string masFileName, string sConnectionID, string sMessageGUID)
			: base(sConnectionID, sMessageGUID)
		{
			Title(masFileName);
		}

		public override string Description()
		{
			return StringTable.GetEntry84();
		}

		public override int TypeCode()
		{
			return HistoryReportCode;
		}
	}
}
