/*
 * Three exporters write report rows as delimited text, each built on a different report base
 * class. Each produces output two ways. Separator builds the whole text in memory, header line
 * first and then each non-empty row, and returns its UTF-8 bytes through BinaryEncoder.Encode.
 * Reset writes the same lines to FilePath. BuildRow pads short rows with trailing delimiters so
 * each line has RowCount() fields. CsvExporter formats columns by position, while the other two
 * quote every text value.
 */
using App.Configuration;
using App.Keys;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LorvaTro.LocalDatabase;
namespace Exporters
{
    public class CsvExporter : DurationReportBase
	{
		public CsvExporter(LocalParkingDB database, IEventQueries queries, string filePath = null) : base(database, queries, filePath)
		{
		}
		/// <summary>
		/// Each line ends with Environment.NewLine, including the last one. Rows with no cells are
		/// skipped here.
		/// </summary>
		protected override string Separator()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string text = this.ItemsPerRow();
			bool flag = text != null;
			if (flag)
			{
				stringBuilder.Append(text);
				stringBuilder.Append(Environment.NewLine);
			}
			foreach (List<string> list in this.Rows())
			{
				bool flag2 = list.Count > 0;
				if (flag2)
				{
					stringBuilder.Append(this.BuildRow(list));
					stringBuilder.Append(Environment.NewLine);
				}
			}
			return global::B.BinaryEncoder.Encode(Encoding.UTF8.GetBytes(stringBuilder.ToString()));
		}

		/// <summary>
		/// Columns below 4 are quoted through Quote(value, true), column 4 is kept as is, and
		/// higher columns get the GetEntry338() prefix. Example: column 2 is quoted, and column 6
		/// becomes GetEntry338() + value.
		/// </summary>
		protected override string FormatText(int row, int column, string value)
		{
			bool flag = column < 4;
			string result;
			if (flag)
			{
				result = this.Quote(value, true);
			}
			else
			{
				bool flag2 = column == 4;
				if (flag2)
				{
					result = value;
				}
				else
				{
					result = StringTable.GetEntry338() + value;
				}
			}
			return result;
		}
        /// <summary>
        /// Only column 5 shows the boolean, as the localized Excel true or false text for
        /// LanguageCulture. Other columns get GetEntry339().
        /// </summary>
        protected override string FormatFlag(int row, int column, bool value)
        {
            bool flag = column == 5;
            string result;
            if (flag)
            {
                result = this.ToExcelBool(value);
            }
            else
            {
                result = StringTable.GetEntry339();
            }
            return result;
        }
        private string ToExcelBool(bool value)
		{
            string result;
            if (value)
            {
                result = LorvaTro.Logic.LanguageHandling.ExcelTrueValue(this.LanguageCulture);
            }
            else
            {
                result = LorvaTro.Logic.LanguageHandling.ExcelFalseValue(this.LanguageCulture);
            }
			return result;
		}
        protected override bool Reset()
		{
			// With no path, nothing is written and false is returned.
			bool flag = this.FilePath == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				// StreamWriter(string) overwrites an existing file. Unlike Separator, rows with no
				// cells are still written, as a line made only of delimiters.
				using (StreamWriter streamWriter = new StreamWriter(this.FilePath))
				{
					string value = this.ItemsPerRow();
					bool flag2 = value != null;
					if (flag2)
					{
						streamWriter.WriteLine(value);
					}
					foreach (List<string> list in this.Rows())
					{
						streamWriter.WriteLine(this.BuildRow(list));
					}
				}
				result = true;
			}
			return result;
		}
		protected string ItemsPerRow()
		{
			List<string> list = this.Headers();
			// Delimiter gives the base class's separator. This class's Separator override builds the
			// full export instead, so calling it here would recurse.
			return string.Join(Delimiter(), list);
		}
		/// <summary>
		/// Adds one delimiter for each missing cell so each line has RowCount() fields. Example:
		/// with RowCount() 6 and cells a, b, c, d, the join yields three delimiters and the loop
		/// adds two more. That gives six fields, and the last two are empty. A row longer than
		/// RowCount() makes num negative, so it gets no padding.
		/// </summary>
		protected string BuildRow(List<string> cells)
		{
			string text = string.Join(Delimiter(), cells);
			int num = this.RowCount() - cells.Count;
			for (int i = 0; i < num; i++)
			{
				text += Delimiter();
			}
			return text;
		}
	}
    /// <summary>
    /// Follows the same output path as CsvExporter on a different base class, but quotes every text
    /// value whatever its column.
    /// </summary>
    public class TextExporter : OccupancyReportBase
	{
		public TextExporter(LocalParkingDB database, IEventQueries queries, string filePath = null) : base(database, queries, filePath)
		{
		}

		protected override string Separator()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string text = this.ItemsPerRow();
			bool flag = text != null;
			if (flag)
			{
				stringBuilder.Append(text);
				stringBuilder.Append(Environment.NewLine);
			}
			foreach (List<string> list in this.Rows())
			{
				bool flag2 = list.Count > 0;
				if (flag2)
				{
					stringBuilder.Append(this.BuildRow(list));
					stringBuilder.Append(Environment.NewLine);
				}
			}
			return global::B.BinaryEncoder.Encode(Encoding.UTF8.GetBytes(stringBuilder.ToString()));
		}
		/// <summary>
		/// Writes every row, including empty ones, whereas Separator skips them.
		/// </summary>
		protected override bool Reset()
		{
			bool flag = this.FilePath == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				using (StreamWriter streamWriter = new StreamWriter(this.FilePath))
				{
					string value = this.ItemsPerRow();
					bool flag2 = value != null;
					if (flag2)
					{
						streamWriter.WriteLine(value);
					}
					foreach (List<string> list in this.Rows())
					{
						streamWriter.WriteLine(this.BuildRow(list));
					}
				}
				result = true;
			}
			return result;
		}
		/// <summary>
		/// The header line is joined with the base class's Delimiter(), as in CsvExporter.
		/// </summary>
		protected string ItemsPerRow()
		{
			List<string> list = this.Headers();
			return string.Join(Delimiter(), list);
		}
		protected string BuildRow(List<string> cells)
		{
			string text = string.Join(Delimiter(), cells);
			int num = this.RowCount() - cells.Count;
			for (int i = 0; i < num; i++)
			{
				text += Delimiter();
			}
			return text;
		}
		protected override string FormatText(int row, int column, string value)
		{
			return this.Quote(value, true);
		}
	}
    /// <summary>
    /// Matches TextExporter, but is built on PresenceReportBase and is internal to its assembly.
    /// </summary>
    internal class PlainTextExporter : PresenceReportBase
	{
		public PlainTextExporter(LocalParkingDB database, IEventQueries queries, string filePath = null) : base(database, queries, filePath)
		{
		}
		protected override string Separator()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string text = this.ItemsPerRow();
			bool flag = text != null;
			if (flag)
			{
				stringBuilder.Append(text);
				stringBuilder.Append(Environment.NewLine);
			}
			foreach (List<string> list in this.Rows())
			{
				bool flag2 = list.Count > 0;
				if (flag2)
				{
					stringBuilder.Append(this.BuildRow(list));
					stringBuilder.Append(Environment.NewLine);
				}
			}
			return global::B.BinaryEncoder.Encode(Encoding.UTF8.GetBytes(stringBuilder.ToString()));
		}
		protected override bool Reset()
		{
			bool flag = this.FilePath == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				using (StreamWriter streamWriter = new StreamWriter(this.FilePath))
				{
					string value = this.ItemsPerRow();
					bool flag2 = value != null;
					if (flag2)
					{
						streamWriter.WriteLine(value);
					}
					foreach (List<string> list in this.Rows())
					{
						streamWriter.WriteLine(this.BuildRow(list));
					}
				}
				result = true;
			}
			return result;
		}
		protected string ItemsPerRow()
		{
			List<string> list = this.Headers();
			return string.Join(Delimiter(), list);
		}
		protected string BuildRow(List<string> cells)
		{
			string text = string.Join(Delimiter(), cells);
			int num = this.RowCount() - cells.Count;
			for (int i = 0; i < num; i++)
			{
				text += Delimiter();
			}
			return text;
		}
		protected override string FormatText(int row, int column, string value)
		{
			return this.Quote(value, true);
		}
	}
}
