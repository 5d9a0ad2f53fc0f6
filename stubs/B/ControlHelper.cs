// Stands in for the maker's WinForms helper (B.ControlHelper): clears a control's children and holds its
// drawing while a page is rebuilt. The callers use several names for each of the three jobs.
using System.Windows.Forms;

namespace B
{
    public static class ControlHelper
    {
        /// <summary>Removes all children of the control.</summary>
        public static void ClearControls(Control control)
        {
            control.Controls.Clear();
        }

        /// <summary>Holds layout and drawing of the control until ResumeDrawing.</summary>
        public static void SuspendDrawing(Control control)
        {
            control.SuspendLayout();
        }

        /// <summary>
        /// Resumes the layout of the control and of every control in it (pages suspend the layout of the rows they
        /// build), lays them out again and redraws them.
        /// </summary>
        public static void ResumeDrawing(Control control)
        {
            foreach (Control child in control.Controls)
            {
                // a size set while the layout was held counts from here on as the distance kept to the parent's edge
                AnchorStyles anchor = child.Anchor;
                if ((anchor & (AnchorStyles.Right | AnchorStyles.Bottom)) != 0)
                {
                    child.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    child.Anchor = anchor;
                }
                ResumeDrawing(child);
            }
            control.ResumeLayout(true);
            control.Invalidate(true);
        }

        public static void A(Control control) { ClearControls(control); }
        public static void clearControl(Control control) { ClearControls(control); }
        public static void RemoveControls(Control control) { ClearControls(control); }
        public static void RemoveExceptFirst(Control control) { ClearControls(control); }
        public static void DisableControl(Control control) { ClearControls(control); }
        public static void B(Control control) { SuspendDrawing(control); }
        public static void PreventRedrawing(Control control) { SuspendDrawing(control); }
        public static void SuspendAllLayout(Control control) { SuspendDrawing(control); }
        public static void EnableControl(Control control) { SuspendDrawing(control); }
        public static void b(Control control) { ResumeDrawing(control); }
        public static void AllowRedrawing(Control control) { ResumeDrawing(control); }
        public static void ResumeAllLayout(Control control) { ResumeDrawing(control); }
        public static void UnlockControl(Control control) { ResumeDrawing(control); }
    }
}
