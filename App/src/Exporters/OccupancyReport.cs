/*
 * Renders the occupancy table built by its base class as a portrait A4 PDF. The constructor
 * connects the PDF writer's cell, header, title, subtitle and column-width callbacks to this
 * class. Separator returns the rendered bytes encoded by BinaryEncoder, and Reset writes the same
 * bytes to FilePath. Dates and flags keep the base class formatting; only text cells are
 * overridden.
 */
using B;
using App.Contracts;
using App.Configuration;
using App.Keys;
using LorvaTro.DAO;
using LorvaTro.Logic;
using LorvaTro.LocalDatabase;
using iTextSharp.text;
using System;
using System.IO;

namespace Exporters
{
    public class OccupancyReport : OccupancyReportBase
    {
        private PdfReportWriter pdfWriter;
        public OccupancyReport(LocalParkingDB database, IEventQueries userDirectory, string path = null) : base(database, userDirectory, path)
        {
            pdfWriter = new PdfReportWriter();
            pdfWriter.SetPageSize(PageSize.A4);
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
        /// Returns false without writing when FilePath is null; an existing file is replaced.
        /// Failures are logged and give false.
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
                FileLogBase.Log.ErrorFormat(StringTable.GetEntry201(), value);
                return false;
            }
        }
        private string GetCellText(int row, int column)
        {
            return base.GetCell(row, column);
        }
        /// <summary>
        /// Only EndTime fills the localized subtitle template, which is built with the processed
        /// DateFormat.
        /// </summary>
        private string GetSubtitle()
        {
            string arg = FileLogBase.NormalizeText(DateFormat);
            return string.Format(LanguageHandling.OccupancyReportSubTitle(Language, arg), EndTime);
        }
        /// <summary>
        /// Text cells are escaped by Quote but not wrapped.
        /// </summary>
        protected override string FormatText(int row, int column, string value)
        {
            return Quote(value, false);
        }
        private string GetTitle()
        {
            return LanguageHandling.OccupancyReportTitle(Language);
        }
        /// <summary>
        /// Four values that add up to 100, returned through the writer's ColumnCount callback.
        /// </summary>
        private float[] GetColumnWidths()
        {
            return new float[4]
            {
            25f,
            25f,
            20f,
            30f
            };
        }
        private string GetHeaderText(int column)
        {
            return GetHeader(column);
        }
    }
}
