/*
 * Titled report carrying a message text next to the base connection id and message GUID, under
 * code 2002.
 */
using System;
using App.Keys;
using log4net;

namespace App.Configuration
{
	internal class FilteredReport : TitledReportBase
	{
		private string messageText;

		/// <summary>
		/// Hides the base Title, so through a TitledReportBase reference Title() still returns the
		/// connection id, not this text.
		/// </summary>
		public string Title()
		{
			return messageText;
		}

		private void Title(string value)
		{
			messageText = value;
		}

		public FilteredReport(string sMessageText, string sConnectionID, string sMessageGUID)
			: base(sConnectionID, sMessageGUID)
		{
			Title(sMessageText);
		}

		public override string Description()
		{
			return StringTable.GetEntry75();
		}

		public override int TypeCode()
		{
			return FilteredReportCode;
		}
	}
}
