/*
 * Base for reports in the 2000 range; it derives from QueuedEvent directly, not from ReportBase,
 * and keeps a connection id as Title and a message GUID as Subtitle.
 */
namespace App.Configuration
{
	internal abstract class TitledReportBase : App.Contracts.QueuedEvent
	{
		private string title;

		private string subtitle;

		public const int TitledBaseCode = 2000;

		public const int ReportRequestCode = 2001;

		public const int FilteredReportCode = 2002;

		public const int HistoryReportCode = 2003;

		public const int FullReportCode = 2004;

		public const int NamedReportCode = 2005;

		public string Title()
		{
			return title;
		}

		private void Title(string value)
		{
			title = value;
		}

		public string Subtitle()
		{
			return subtitle;
		}

		private void Subtitle(string value)
		{
			subtitle = value;
		}

		/// <summary>
		/// Both values are fixed here, since the setters are private; either may be null.
		/// </summary>
		public TitledReportBase(string sConnectionID, string sMessageGUID)
		{
			Title(sConnectionID);
			Subtitle(sMessageGUID);
		}
	}
}
