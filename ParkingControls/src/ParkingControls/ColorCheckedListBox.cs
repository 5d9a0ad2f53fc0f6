/*
 * Draws a CheckedListBox whose rows are CheckListItem objects and colors each row by the item's
 * state. OnDrawItem picks one of three looks. When GetDirectionRole() is true it draws a checked
 * box in the checked color, and when the item is enabled it draws an unchecked box in the
 * unchecked color. Otherwise it draws an unchecked box in the disabled color on a WhiteSmoke
 * background. The color setters store the new value and call Invalidate so the next paint uses it,
 * and the constructor turns on double buffering to reduce flicker during these repaints.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ParkingControls
{
    public class ColorCheckedListBox : CheckedListBox
    {
        private Color checkedTextColor = Color.Blue;
        private Color disabledTextColor = Color.LightGray;
        private Color uncheckedTextColor = Color.Black;

        public Color GetCheckedTextColor() { return checkedTextColor; }
        public void SetCheckedTextColor(Color color)
        {
            checkedTextColor = color;
            Invalidate();
        }

        public Color GetUncheckedTextColor() { return uncheckedTextColor; }
        public void SetUncheckedTextColor(Color color)
        {
            uncheckedTextColor = color;
            Invalidate();
        }

        public Color GetDisabledTextColor() { return disabledTextColor; }
        public void SetDisabledTextColor(Color color)
        {
            disabledTextColor = color;
            Invalidate();
        }

        public ColorCheckedListBox()
        {
            DoubleBuffered = true;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // Windows can ask to draw index -1, for example on an empty list, so any out-of-range
            // index draws nothing.
            if (e.Index < 0 || e.Index >= Items.Count)
            {
                return;
            }
            CheckListItem item = Items[e.Index] as CheckListItem;

            e.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

            // No selection or focus highlight is drawn here; a row's look depends only on the
            // item.
            CheckBoxState state;
            Color textColor;
            // The check mark follows GetDirectionRole(), not the list box's own checked state, so
            // changing the checked items alone does not change what is drawn.
            if (item.GetDirectionRole())
            {
                state = CheckBoxState.CheckedNormal;
                textColor = GetCheckedTextColor();
                using (Brush brush = new SolidBrush(Color.White))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }
            else if (item.Enabled)
            {
                state = CheckBoxState.UncheckedNormal;
                textColor = GetUncheckedTextColor();
                using (Brush brush = new SolidBrush(Color.White))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }
            else
            {
                state = CheckBoxState.UncheckedNormal;
                textColor = GetDisabledTextColor();
                using (Brush brush = new SolidBrush(Color.WhiteSmoke))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }

            // The box sits one pixel in from the row's top-left corner.
            CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(e.Bounds.X + 1, e.Bounds.Y + 1), state);

            StringFormat strFormat = new StringFormat();
            strFormat.LineAlignment = StringAlignment.Near;
            using (StringFormat format = strFormat)
            {
                using (Brush brush = new SolidBrush(textColor))
                {
                    // Text starts right of a square as wide as the row is high: for a 200x16 row
                    // the text rectangle starts at x=16 and is 184 wide.
                    e.Graphics.DrawString(item.ToString(), e.Font, brush,
                        new Rectangle(e.Bounds.Height, e.Bounds.Top,
                            e.Bounds.Width - e.Bounds.Height, e.Bounds.Height), format);
                }
            }

            return;
        }
    }
}
