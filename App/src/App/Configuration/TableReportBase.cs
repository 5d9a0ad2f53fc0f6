/*
 * Keeps a report as a list of header strings plus a list of rows of string cells, and gives
 * subclasses the calls to build, format and read them. A subclass adds headers, opens each row
 * with StartRow and appends typed cells. Each cell passes through an overridable Format hook and
 * then a width check. The row width comes from the header count, or, with no headers, from the
 * widest row so far. GetCell and GetHeader return placeholder text instead of throwing when asked
 * for data that is not there.
 */
using App.Contracts;
using App.Keys;
using System;
using System.Collections.Generic;
using System.Text;

namespace App.Configuration
{
    public abstract class TableReportBase : FileLogBase
    {
        /// <summary>
        /// Row width used when there are no headers; CheckColumnCount sets it only in that case,
        /// and setting it clears the headers.
        /// </summary>
        private int fixedRowCount;
        private List<List<string>> rows;
        protected string Delimiter()
        {
            return separator;
        }
        protected void GetUniquePath(string value)
        {
            separator = value;
        }
        /// <summary>
        /// Restores the same state the field initializers give. numberFormat is set straight to its
        /// default, so a format rebuilt by SetItemsPerRow does not survive.
        /// </summary>
        protected void Reset()
        {
            headers.Clear();
            rows.Clear();
            fixedRowCount = 0;
            currentRow = -1;
            decimals = 2;
            numberFormat = StringTable.GetEntry61();
            GetUniquePath(StringTable.GetEntry51());
        }
        protected int ItemsPerRow()
        {
            return decimals;
        }
        /// <summary>
        /// Changing the decimals rebuilds numberFormat, which AddNumber uses.
        /// </summary>
        protected void SetItemsPerRow(int value)
        {
            decimals = value;
            UpdateNumberFormat();
        }
        /// <summary>
        /// Returns the row width: the fixed count when positive, else the header count, else 0.
        /// </summary>
        protected int RowCount()
        {
            if (fixedRowCount > 0)
            {
                return fixedRowCount;
            }
            if (headers.Count > 0)
            {
                return headers.Count;
            }
            return 0;
        }
        protected void SetFixedRowCount(int value)
        {
            fixedRowCount = value;
            headers.Clear();
        }
        protected int SectionCount()
        {
            return rows.Count;
        }
        protected List<string> Headers()
        {
            return headers;
        }
        protected List<List<string>> Rows()
        {
            return rows;
        }
        private List<string> headers = new List<string>();
        private int currentRow = -1;
        private int decimals = 2;
        private string numberFormat = StringTable.GetEntry61();
        private string separator = StringTable.GetEntry51();
        public TableReportBase(string path) : base(path)
        {
            rows = new List<List<string>>();
        }
        /// <summary>
        /// Returns a placeholder with the row and column filled in when the cell lies beyond the
        /// stored rows or beyond that row's cells.
        /// </summary>
        protected string GetCell(int row, int column)
        {
            if (row < rows.Count && column < rows[row].Count)
            {
                return rows[row][column];
            }
            return string.Format(StringTable.GetEntry62(), row, column);
        }
        protected string GetHeader(int column)
        {
            if (column < headers.Count)
            {
                return headers[column];
            }
            return string.Format(StringTable.GetEntry63(), column);
        }
        protected void NormalizeText(string header)
        {
            headers.Add(header);
        }
        /// <summary>
        /// Rounds to the nearest minute and shows days as hours. Example: 1 day 2:05:45 has 45
        /// seconds, so a minute is added, giving 2:06:45; hours becomes 1*24+2=26, and the minutes
        /// are padded to 06.
        /// </summary>
        protected void AddDuration(TimeSpan duration)
        {
            EnsureRow();
            if (duration.Seconds > 30)
            {
                duration = duration.Add(new TimeSpan(0, 1, 0));
            }
            int hours = (duration.Days > 0) ? (duration.Days * 24 + duration.Hours) : duration.Hours;
            AddText(string.Format(StringTable.GetEntry64(), hours, duration.Minutes.ToString().PadLeft(2, '0')));
        }
        protected void AddFlag(bool value)
        {
            EnsureRow();
            // The column index passed to the hook is the cell count before the add, so the first
            // cell of a row is column 0.
            rows[currentRow].Add(FormatFlag(currentRow, rows[currentRow].Count, value));
            CheckColumnCount();
        }
        protected void AddDateTime(DateTime value)
        {
            EnsureRow();
            rows[currentRow].Add(FormatDate(currentRow, rows[currentRow].Count, value));
            CheckColumnCount();
        }
        protected void AddNumber(double value)
        {
            // numberFormat is a composite format string, either rebuilt by UpdateNumberFormat or
            // reset to its default.
            AddText(string.Format(numberFormat, value));
        }
        protected void AddInt(int value)
        {
            AddText(value.ToString());
        }
        protected void AddText(string value)
        {
            EnsureRow();
            rows[currentRow].Add(FormatText(currentRow, rows[currentRow].Count, value));
            CheckColumnCount();
        }
        /// <summary>
        /// When text contains the delimiter or any of three listed strings, each '"' is followed by
        /// another copy of the entry-58 text, and with addQuotes the result is also wrapped in that
        /// text. Other non-null text is only wrapped when addQuotes is set, and null yields the
        /// entry-4 text.
        /// </summary>
        protected string Quote(string text, bool addQuotes = true)
        {
            if (text != null && (text.Contains(Delimiter()) || text.Contains(StringTable.GetEntry58()) || text.Contains(StringTable.GetEntry59()) || text.Contains(StringTable.GetEntry60())))
            {
                StringBuilder stringBuilder = new StringBuilder();
                if (addQuotes)
                {
                    stringBuilder.Append(StringTable.GetEntry58());
                }
                foreach (char c in text)
                {
                    stringBuilder.Append(c);
                    if (c == '"')
                    {
                        stringBuilder.Append(StringTable.GetEntry58());
                    }
                }
                if (addQuotes)
                {
                    stringBuilder.Append(StringTable.GetEntry58());
                }
                return stringBuilder.ToString();
            }
            if (text != null)
            {
                if (addQuotes)
                {
                    return StringTable.GetEntry58() + text + StringTable.GetEntry58();
                }
                return text;
            }
            return StringTable.GetEntry4();
        }
        protected virtual string FormatText(int row, int column, string value)
        {
            return value;
        }
        protected virtual string FormatFlag(int row, int column, bool value)
        {
            if (value)
            {
                return StringTable.GetEntry66();
            }
            return StringTable.GetEntry65();
        }
        /// <summary>
        /// Seconds above 30 move the time one minute later before formatting, e.g. 10:15:45 becomes
        /// 10:16:45.
        /// </summary>
        protected virtual string FormatDate(int row, int column, DateTime value)
        {
            if (value.Second > 30)
            {
                value = value.AddMinutes(1.0);
            }
            return value.ToString(StringTable.GetEntry67());
        }
        /// <summary>
        /// Moves to a new last row; all later cells go there.
        /// </summary>
        protected void StartRow()
        {
            currentRow++;
            rows.Add(new List<string>());
        }
        protected bool ValidateColumns()
        {
            if (RowCount() == 0 || (headers.Count > 0 && RowCount() != headers.Count))
            {
                FileLogBase.Log.DebugFormat(StringTable.GetEntry68(), RowCount(), headers.Count);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Lets cells be added before any StartRow by creating row 0 on first use.
        /// </summary>
        private void EnsureRow()
        {
            if (currentRow < 0)
            {
                rows.Add(new List<string>());
                currentRow = 0;
            }
        }
        /// <summary>
        /// Builds the format as the entry-69 prefix, then the entry-70 text once if decimals is at
        /// least 1, then one entry-65 text per decimal, then the entry-71 suffix; with 0 decimals
        /// only prefix and suffix remain.
        /// </summary>
        private void UpdateNumberFormat()
        {
            numberFormat = StringTable.GetEntry69();
            for (int i = 0; i < decimals; i++)
            {
                if (i == 0)
                {
                    numberFormat += StringTable.GetEntry70();
                }
                numberFormat += StringTable.GetEntry65();
            }
            numberFormat += StringTable.GetEntry71();
        }
        /// <summary>
        /// With headers, a row longer than the header list throws. Without them, the fixed width
        /// grows to the longest row, e.g. a first row of three cells sets it to 3.
        /// </summary>
        private void CheckColumnCount()
        {
            if (headers.Count > 0)
            {
                if (rows[currentRow].Count > headers.Count)
                {
                    throw new Exception(StringTable.GetEntry72());
                }
            }
            else if (rows[currentRow].Count > RowCount())
            {
                SetFixedRowCount(rows[currentRow].Count);
            }
        }
    }
}
