/*
 * Builds a three-column PDF listing of ticker box entries by plugging callbacks into a
 * PdfReportWriter. Fill registers the column headers, and while rendering the writer pulls header
 * text, cell text, icons, title and subtitle back from this class. Build returns the rendered PDF
 * through BinaryEncoder.Encode, while Validate writes the same bytes to FilePath.
 */
using App.Contracts;
using App.Keys;
using LorvaTro.DAO;
using System;
using System.Collections.Generic;
using System.IO;

namespace App.Configuration
{
    internal class TickerBoxReport : TickerBoxExportBase
	{
		private PdfReportWriter writer;
		private string boxName;
		
	    /// <summary>
	    /// Every callback is wired here, so the writer is ready before Build or Validate runs. The
	    /// page size is set to A4 explicitly.
	    /// </summary>
	    public TickerBoxReport(List<TickerBoxEntry> entries, DateTime startTime, DateTime endTime, string boxName, string path = null) : base(entries, startTime, endTime, path)
		{
			this.boxName = boxName;
			this.writer = new PdfReportWriter();
			this.writer.SetPageSize(iTextSharp.text.PageSize.A4);
			this.writer.CellText += this.GetCellText;
			this.writer.SubtitleSource += this.GetSubtitle;
			this.writer.TitleSource += this.GetTitle;
			this.writer.ColumnCount += this.GetColumnWidths;
			this.writer.HeaderText += this.GetHeaderText;
			this.writer.CellImage += this.GetCellImage;
			this.writer.IsImageRow += this.IsImageColumn;
		}
		protected override string Build()
		{
			return global::B.BinaryEncoder.Encode(this.writer.Render(this.EntryCount(), base.MaxColumns()));
		}
		protected override bool Validate()
		{
			try
			{
				// With no path, nothing is rendered and false is returned.
				bool flag = this.FilePath == null;
				bool result;
				if (flag)
				{
					result = false;
				}
				else
				{
					// FileMode.Create overwrites an existing file. An exception from rendering or
					// writing is logged and reported as false.
					using (FileStream fileStream = new FileStream(this.FilePath, FileMode.Create, FileAccess.Write))
					{
						byte[] array = this.writer.Render(this.EntryCount(), base.MaxColumns());
						fileStream.Write(array, 0, array.Length);
						result = true;
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				FileLogBase.Log.ErrorFormat(StringTable.GetEntry201(), new object[]
				{
					ex
				});
			}
			return false;
		}
		/// <summary>
		/// Column order must match GetColumnWidths and IsImageColumn. Index 0 is event time, 1 is
		/// the message type shown as an icon, and 2 is the message.
		/// </summary>
		protected override void Fill()
		{
			this.AddColumn(LorvaTro.Logic.LanguageHandling.EventTimeColumnName(this.Language));
			this.AddColumn(LorvaTro.Logic.LanguageHandling.ShortMessageType(this.Language));
			this.AddColumn(LorvaTro.Logic.LanguageHandling.Message(this.Language));
		}
		private string GetCellText(int row, int column)
		{
			string result;
			// Column 1 is drawn as an icon, so it gets the GetEntry202() text, as do rows outside
			// Entries.
			if (column != 1 && row >= 0 && row < this.Entries.Count)
			{
				result = this.FormatField(column, this.Entries[row]);
			}
			else
			{
                result = StringTable.GetEntry202();
			}
			return result;
		}
		private string GetSubtitle()
		{
            return string.Format(LorvaTro.Logic.LanguageHandling.TickerBoxEntriesReportSubTitle(this.boxName, this.StartTime, this.EndTime));
		}
		private System.Drawing.Image GetCellImage(int row, int column)
		{
			System.Drawing.Image result;
			// Types 1 to 8 each map to their own icon, and any other type value gets IconPrimary.
			switch (this.Entries[row].type)
			{
			case 1:
				result = ReportIcons.IconSenary();
				break;
			case 2:
				result = ReportIcons.IconOctonary();
				break;
			case 3:
				result = ReportIcons.IconSecondary();
				break;
			case 4:
				result = ReportIcons.IconTertiary();
				break;
			case 5:
				result = ReportIcons.IconQuinary();
				break;
			case 6:
				result = ReportIcons.IconSeptenary();
				break;
			case 7:
				result = ReportIcons.IconNonary();
				break;
			case 8:
				result = ReportIcons.IconQuaternary();
				break;
			default:
				result = ReportIcons.IconPrimary();
				break;
			}
			return result;
		}
		private string GetTitle()
		{
			return LorvaTro.Logic.LanguageHandling.TickerBoxEntriesReportTitle(this.boxName);
		}
		private float[] GetColumnWidths()
		{
			// Relative widths 18:7:75. The array length sets the table's column count, so it must
			// stay at three to match Fill.
			return new float[]
			{
				18f,
				7f,
				75f
			};
		}
		private string GetHeaderText(int column)
		{
			return base.GetColumn(column);
		}
		private bool IsImageColumn(int column)
		{
			return column == 1;
		}
	}
}
