/*
 * Titled report holding the inputs for a full export: ticker entries, a list of ids, from and to
 * labels and dates, and an archived flag, all set after construction through public setters.
 */
using System;
using System.Collections.Generic;
using App.Keys;
using LorvaTro.DAO;
using log4net;

namespace App.Configuration
{
	internal class FullReport : TitledReportBase
	{
		private List<TickerBoxEntry> entries;

		private List<int> ids;

		private string fromLabel;

		private string toLabel;

		private DateTime fromDate;

		private DateTime toDate;

		private bool includeArchived;

		/// <summary>
		/// Title() and Subtitle() here hide the base methods and have different return types;
		/// through a TitledReportBase reference they still return the connection id and null.
		/// </summary>
		public List<TickerBoxEntry> Title()
		{
			return entries;
		}

		public void Entries(List<TickerBoxEntry> value)
		{
			entries = value;
		}

		public List<int> Subtitle()
		{
			return ids;
		}

		public void Subtitle(List<int> value)
		{
			ids = value;
		}

		public string FromLabel()
		{
			return fromLabel;
		}

		public void FromLabel(string value)
		{
			fromLabel = value;
		}

		public string ToLabel()
		{
			return toLabel;
		}

		public void ToLabel(string value)
		{
			toLabel = value;
		}

		public DateTime FromDate()
		{
			return fromDate;
		}

		public void FromDate(DateTime value)
		{
			fromDate = value;
		}

		public DateTime ToDate()
		{
			return toDate;
		}

		public void ToDate(DateTime value)
		{
			toDate = value;
		}

		public bool IncludeArchived()
		{
			return includeArchived;
		}

		public void IncludeArchived(bool value)
		{
			includeArchived = value;
		}

		/// <summary>
		/// No message GUID is passed, so the base Subtitle is null; every other field keeps its
		/// default until a setter runs.
		/// </summary>
		public FullReport(string sConnectionID)
			: base(sConnectionID, null)
		{
		}

		public override string Description()
		{
			return StringTable.GetEntry85();
		}

		public override int TypeCode()
		{
			return FullReportCode;
		}
	}
}
