// Stands in for the resizable message box the setup program shows its warnings in (FlexibleMessageBox),
// which no registry here serves: the plain WinForms message box.
using System.Windows.Forms;

namespace Net2Base.Generic
{
    public static class FlexibleMessageBox
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static DialogResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption);
        }
    }
}
