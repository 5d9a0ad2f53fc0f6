/*
 * Draws a gray page-number footer on each PDF page through iTextSharp page events. OnOpenDocument
 * must run first, as it creates the drawing surface and a shared 50 by 50 template. Each OnEndPage
 * writes the page number plus the entry-10 text so that it ends at the right margin on the
 * bottom-margin line, then places the template just after it. OnCloseDocument writes the writer's
 * final page number into that template, so the value appears on every page.
 */
using App.Keys;
using iTextSharp.text;
using iTextSharp.text.pdf;
namespace App.Contracts
{
    public class PageNumberFooter : PdfPageEventHelper
    {
        private PdfContentByte content;
        private PdfTemplate template;
        private Font font;
        public PageNumberFooter(Font footerFont)
        {
            font = footerFont;
        }
        public override void OnOpenDocument(PdfWriter writer, Document document)
        {
            content = writer.DirectContent;
            template = content.CreateTemplate(50f, 50f);
        }
        public override void OnEndPage(PdfWriter writer, Document document)
        {
            base.OnEndPage(writer, document);
            int pageNumber = writer.PageNumber;
            string text = pageNumber.ToString() + StringTable.GetEntry10();
            // The text width is subtracted from the right edge so the text ends at the margin.
            float textWidth = font.BaseFont.GetWidthPoint(text, font.Size);
            Rectangle pageSize = document.PageSize;
            content.SetRgbColorFill(100, 100, 100);
            float x = pageSize.GetRight(document.RightMargin) - textWidth;
            float y = pageSize.GetBottom(document.BottomMargin);
            content.BeginText();
            content.SetFontAndSize(font.BaseFont, font.Size);
            content.SetTextMatrix(x, y);
            content.ShowText(text);
            content.EndText();
            content.AddTemplate(template, x + textWidth, y);
        }
        public override void OnCloseDocument(PdfWriter writer, Document document)
        {
            base.OnCloseDocument(writer, document);
            template.BeginText();
            template.SetFontAndSize(font.BaseFont, font.Size);
            template.SetTextMatrix(0f, 0f);
            template.ShowText(writer.PageNumber.ToString());
            template.EndText();
        }
    }
}
