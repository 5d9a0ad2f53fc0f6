/*
 * Exports ticker box entries as rows of three columns, either as encoded text from Build or as a
 * file from Validate. Fill adds three columns named in the current Language. GetHeader joins
 * Columns(), and BuildRow joins the FormatField result for each field of an entry; both use the
 * string base.GetHeader() returns as the separator.
 */
using System.Collections.Generic;
using System.Text;
using B;
using LorvaTro.DAO;
using LorvaTro.Logic;

namespace App.Configuration
{
	internal class TickerBoxExporter : TickerBoxExportBase
	{
		public TickerBoxExporter(List<TickerBoxEntry> liste, System.DateTime d_StartTime, System.DateTime d_EndTime, string fileout = null)
			: base(liste, d_StartTime, d_EndTime, fileout)
		{
		}

		protected string GetHeader()
		{
			List<string> headerColumns = Columns();
			return string.Join(base.GetHeader(), headerColumns);
		}

		protected string BuildRow(TickerBoxEntry entry)
		{
			// Fields past MaxColumns() stay null, and string.Join writes null entries as empty
			// text.
			string[] array = new string[3];
			for (int i = 0; i < MaxColumns(); i++)
			{
				array[i] = FormatField(i, entry);
			}
			return string.Join(base.GetHeader(), array);
		}

		protected override void Fill()
		{
			AddColumn(LanguageHandling.EventTimeColumnName(Language));
			AddColumn(LanguageHandling.MessageType(Language));
			AddColumn(LanguageHandling.Message(Language));
		}

		protected override string Build()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string text = GetHeader();
			if (text != null)
			{
				stringBuilder.Append(text);
				stringBuilder.Append(System.Environment.NewLine);
			}
			foreach (TickerBoxEntry item in GetEntries())
			{
				stringBuilder.Append(BuildRow(item));
				stringBuilder.Append(System.Environment.NewLine);
			}
			// Text is encoded as UTF-8, as in the file output.
			return BinaryEncoder.Encode(Encoding.UTF8.GetBytes(stringBuilder.ToString()));
		}

		/// <summary>
		/// Returns false without writing when FilePath is null; otherwise it creates or overwrites
		/// the file and writes the same header and rows as Build, one per line.
		/// </summary>
		protected override bool Validate()
		{
			if (FilePath == null)
			{
				return false;
			}
			using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(FilePath))
			{
				string text = GetHeader();
				if (text != null)
				{
					streamWriter.WriteLine(text);
				}
				foreach (TickerBoxEntry item in GetEntries())
				{
					streamWriter.WriteLine(BuildRow(item));
				}
			}
			return true;
		}
	}
}
