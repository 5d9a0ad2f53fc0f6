/*
 * Renders a single-table PDF into memory and pulls all content through delegate fields that the
 * caller assigns. Render writes a date and time line, a title, a subtitle and a rule, then a
 * header row and one row for each index from 0 to rowCount - 1. For each column it asks IsImageRow
 * whether to fetch an icon through CellImage or text through CellText. Icons are flattened onto
 * white, encoded as PNG and scaled so their longer side is 12 points. The fonts built in the
 * constructor are shared by every render.
 */
using App.Keys;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.IO;
namespace App.Contracts
{
    public class PdfReportWriter
    {
        private const int IconSize = 12;
        private BaseFont baseFont;
        private Font normalFont;
        private Font boldFont;
        private Font grayFont;
        public Rectangle GetPageSize()
        {
            return this.pageSize;
        }
        public void SetPageSize(Rectangle value)
        {
            this.pageSize = value;
        }
        public TextSupplier TitleSource;
        public TextSupplier SubtitleSource;
        public ColumnCallback ColumnCount;
        public CellTextFunc CellText;
        public CellCallback HeaderText;
        public RowFilter IsImageRow;
        public CellImageFunc CellImage;
        private Rectangle pageSize = PageSize.A4;
        public PdfReportWriter()
        {
            // The bold font uses style 1, and the gray font uses style 0 with a gray color. The
            // gray font serves both the heading date line and the page footer handler.
            this.baseFont = BaseFont.CreateFont(StringTable.GetEntry11(), StringTable.GetEntry12(), false);
            this.normalFont = new Font(this.baseFont, 11f);
            this.boldFont = new Font(this.baseFont, 11f, 1);
            this.grayFont = new Font(this.baseFont, 11f, 0, BaseColor.Gray);
        }
        public byte[] Render(int rowCount, int columnCount)
        {
            Document document = new Document();
            document.SetPageSize(this.GetPageSize());
            byte[] result;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                PdfWriter.GetInstance(document, memoryStream).PageEvent = new PageNumberFooter(this.grayFont);
                document.Open();
                string title = this.TitleSource?.Invoke();
                string text = this.SubtitleSource?.Invoke();
                this.AddHeading(document, DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), title, text);
                // The widths array from ColumnCount sets the number of columns, and cells fill the
                // table left to right. The columnCount given to Render should therefore equal that
                // array's length, or cells shift into the next rows. HeaderRows = 1 repeats the
                // header row on each page.
                PdfPTable pdfPTable = new PdfPTable(this.ColumnCount?.Invoke())
                {
                    HeaderRows = 1,
                    WidthPercentage = 100f
                };
                pdfPTable.DefaultCell.Border = 0;
                this.AddHeaderRow(pdfPTable, columnCount);
                for (int i = 0; i < rowCount; i++)
                {
                    this.AddRow(i, columnCount, pdfPTable);
                }
                document.Add(pdfPTable);
                // Close finishes the PDF before the bytes are read. MemoryStream.ToArray still
                // works after the stream has been closed.
                document.Close();
                result = memoryStream.ToArray();
            }
            return result;
        }
        private void AddHeaderRow(PdfPTable table, int columnCount)
        {
            for (int i = 0; i < columnCount; i++)
            {
                table.AddCell(this.CreateTextCell(this.HeaderText?.Invoke(i), this.boldFont));
            }
        }
        private void AddRow(int row, int columnCount, PdfPTable table)
        {
            for (int i = 0; i < columnCount; i++)
            {
                // A null IsImageRow makes every cell a text cell.
                bool flag = this.IsImageRow != null && this.IsImageRow(i);
                if (flag)
                {
                    iTextSharp.text.Image image = this.ToPdfImage(this.CellImage(row, i));
                    table.AddCell(this.CreateImageCell(image));
                }
                else
                {
                    string text = this.CellText?.Invoke(row, i);
                    // A null font falls back to normalFont, while the header row passes boldFont.
                    table.AddCell(this.CreateTextCell(text, null));
                }
            }
        }
        private void AddHeading(Document document, string date, string time, string title, string subtitle)
        {
            Paragraph paragraph = new Paragraph(date + StringTable.GetEntry13() + time, this.grayFont);
            // Alignment 2 right-aligns the date and time line above the title.
            paragraph.Alignment = 2;
            document.Add(paragraph);
            document.Add(new Paragraph(title, FontFactory.GetFont(StringTable.GetEntry14(), 18f)));
            document.Add(new Paragraph(subtitle, FontFactory.GetFont(StringTable.GetEntry15(), 14f)));
            // A full-width gray rule separates the heading from the table.
            document.Add(new Paragraph(new Chunk(new iTextSharp.text.pdf.draw.LineSeparator(0f, 100f, BaseColor.Gray, Element.ALIGN_LEFT, 1f))));
        }
        private PdfPCell CreateTextCell(string text, Font font = null)
        {
            if (font == null)
            {
                font = this.normalFont;
            }
            // VerticalAlignment 5 centers the text vertically and HorizontalAlignment 0
            // left-aligns it. Border = 0 removes the cell border.
            PdfPCell pdfPCell = new PdfPCell(new Phrase(text, font))
            {
                VerticalAlignment = 5,
                HorizontalAlignment = 0
            };
            pdfPCell.Border = 0;
            return pdfPCell;
        }
        private PdfPCell CreateImageCell(iTextSharp.text.Image image)
        {
            PdfPCell pdfPCell = new PdfPCell(image)
            {
                VerticalAlignment = 5,
                HorizontalAlignment = 1
            };
            pdfPCell.Border = 0;
            // A fixed 14-point height leaves room for the 12-point icon and keeps image rows the
            // same height.
            pdfPCell.FixedHeight = 14f;
            return pdfPCell;
        }
        private iTextSharp.text.Image ToPdfImage(System.Drawing.Image source)
        {
            iTextSharp.text.Image instance = iTextSharp.text.Image.GetInstance(OnWhitePng(source));
            // Scales the longer side to 12 points and the other side in proportion. A 24×16 icon
            // becomes 12×8 and a 16×32 icon becomes 6×12. A square icon takes the else branch and
            // becomes 12×12.
            bool flag = instance.Width > instance.Height;
            if (flag)
            {
                instance.ScaleAbsolute(12f, 12f * instance.Height / instance.Width);
            }
            else
            {
                instance.ScaleAbsolute(12f * instance.Width / instance.Height, 12f);
            }
            return instance;
        }
        private static byte[] OnWhitePng(System.Drawing.Image source)
        {
            // Clearing to white before drawing turns transparent pixels white in the PNG handed to
            // iTextSharp.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(source.Width, source.Height))
            using (MemoryStream stream = new MemoryStream())
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    graphics.Clear(System.Drawing.Color.White);
                    graphics.DrawImage(source, 0, 0, source.Width, source.Height);
                }
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
