/*
 * Writes the parking log grid as delimited text: a header line from Headers() and one line per row
 * from Rows(), each row padded to RowCount() fields. Separator returns the text as UTF-8 encoded
 * through BinaryEncoder, and Reset writes it to FilePath.
 */
using System.Collections.Generic;
using System.Text;
using App.Configuration;
using B;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase;

namespace Exporters
{
	internal class GridReportExporter : ParkingLogReport
	{
		public GridReportExporter(LocalParkingDB localParkingDB, IEventQueries eventQueries, string fileout = null)
			: base(localParkingDB, eventQueries, fileout)
		{
		}

		protected override string Separator()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string text = ItemsPerRow();
			if (text != null)
			{
				stringBuilder.Append(text);
				stringBuilder.Append(System.Environment.NewLine);
			}
			foreach (List<string> item in Rows())
			{
				// Empty rows are skipped here, while Reset writes them as lines of padding
				// delimiters alone.
				if (item.Count > 0)
				{
					stringBuilder.Append(BuildGridRow(item));
					stringBuilder.Append(System.Environment.NewLine);
				}
			}
			return BinaryEncoder.Encode(Encoding.UTF8.GetBytes(stringBuilder.ToString()));
		}

		protected string ItemsPerRow()
		{
			List<string> headerLineItems = Headers();
			// Delimiter gives the base class separator, not this class's Separator override, which
			// builds the whole report.
			return string.Join(Delimiter(), headerLineItems);
		}

		protected string BuildGridRow(List<string> lineItems)
		{
			string text = string.Join(Delimiter(), lineItems);
			// Example: with RowCount() 5 and the items a, b, c joined by ';', num is 2 and the
			// result is a;b;c;; with five fields; a row at or over RowCount() gets no padding.
			int num = RowCount() - lineItems.Count;
			for (int i = 0; i < num; i++)
			{
				text += Delimiter();
			}
			return text;
		}

		protected override bool Reset()
		{
			if (FilePath == null)
			{
				return false;
			}
			using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(FilePath))
			{
				string text = ItemsPerRow();
				if (text != null)
				{
					streamWriter.WriteLine(text);
				}
				foreach (List<string> item in Rows())
				{
					streamWriter.WriteLine(BuildGridRow(item));
				}
			}
			return true;
		}
	}
}
