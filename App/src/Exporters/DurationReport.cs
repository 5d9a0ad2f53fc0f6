/*
 * Turns the duration table built by its base class into a landscape A4 PDF. The constructor
 * connects the PDF writer's cell, header, title, subtitle and column-width callbacks to this
 * class. Both output methods render with SectionCount and RowCount: Separator returns the bytes as
 * a string made by BinaryEncoder, and Reset writes the bytes to FilePath. Date and flag cells are
 * formatted by column before they are stored.
 */
using B;
using App.Contracts;
using App.Configuration;
using App.Keys;
using LorvaTro.Logic;
using LorvaTro.LocalDatabase;
using iTextSharp.text;
using System;
using System.IO;

namespace Exporters
{
    public class DurationReport : DurationReportBase
    {
        private PdfReportWriter pdfWriter;
        public DurationReport(LocalParkingDB database, IEventQueries userDirectory, string path = null) : base(database, userDirectory, path)
        {
            pdfWriter = new PdfReportWriter();
            pdfWriter.SetPageSize(PageSize.A4.Rotate());
            pdfWriter.CellText += new CellTextFunc(GetCellText);
            pdfWriter.SubtitleSource += new TextSupplier(GetSubtitle);
            pdfWriter.TitleSource += new TextSupplier(GetTitle);
            pdfWriter.ColumnCount += new ColumnCallback(GetColumnWidths);
            pdfWriter.HeaderText += new CellCallback(GetHeaderText);
        }
        protected override string Separator()
        {
            return BinaryEncoder.Encode(pdfWriter.Render(SectionCount(), RowCount()));
        }
        /// <summary>
        /// Returns false without writing when FilePath is null; FileMode.Create replaces an
        /// existing file. Failures are written to the console, not the log, and give false.
        /// </summary>
        protected override bool Reset()
        {
            try
            {
                if (FilePath == null)
                {
                    return false;
                }
                using (FileStream fileStream = new FileStream(FilePath, FileMode.Create, FileAccess.Write))
                {
                    byte[] array = pdfWriter.Render(SectionCount(), RowCount());
                    fileStream.Write(array, 0, array.Length);
                    return true;
                }
            }
            catch (Exception value)
            {
                Console.WriteLine(StringTable.GetEntry334(), value);
                return false;
            }
        }
        /// <summary>
        /// Column 4 uses its own format but the base rounding: more than 30 seconds moves the time
        /// one minute later.
        /// </summary>
        protected override string FormatDate(int row, int column, DateTime value)
        {
            if (column == 4)
            {
                if (value.Second > 30)
                {
                    value = value.AddMinutes(1.0);
                }
                return value.ToString(StringTable.GetEntry335());
            }
            return base.FormatDate(row, column, value);
        }
        /// <summary>
        /// Only column 5 shows the flag, as the localized yes text or the entry-336 text; a flag in
        /// any other column becomes the entry-337 text whatever its value.
        /// </summary>
        protected override string FormatFlag(int row, int column, bool value)
        {
            if (column == 5)
            {
                if (!value)
                {
                    return StringTable.GetEntry336();
                }
                return LanguageHandling.Yes(LanguageCulture);
            }
            return StringTable.GetEntry337();
        }
        /// <summary>
        /// Applies Quote's escaping without wrapping the value.
        /// </summary>
        protected override string FormatText(int row, int column, string value)
        {
            return Quote(value, false);
        }
        private string GetCellText(int row, int column)
        {
            return base.GetCell(row, column);
        }
        private string GetTitle()
        {
            return LanguageHandling.DurationReportTitle(LanguageCulture);
        }
        /// <summary>
        /// The localized template, built with the processed DateFormat, receives FromDate and
        /// ToDate as its two arguments.
        /// </summary>
        private string GetSubtitle()
        {
            string arg = FileLogBase.NormalizeText(DateFormat);
            return string.Format(LanguageHandling.DurationReportSubTitle(LanguageCulture, arg), FromDate, ToDate);
        }
        /// <summary>
        /// Six values that add up to 100, returned through the writer's ColumnCount callback.
        /// </summary>
        private float[] GetColumnWidths()
        {
            return new float[6]
            {
            20f,
            18f,
            18f,
            14f,
            12f,
            18f
            };
        }
        private string GetHeaderText(int column)
        {
            return GetHeader(column);
        }
    }
}
