using System.Drawing;
using System.Windows.Forms;

namespace PrinoVan
{
    /// <summary>
    /// Message boxes with an owner, or shown above all windows.
    /// </summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(IWin32Window owner, string text)
        {
            return MessageBox.Show(owner, text);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        /// <summary>
        /// With topMost the box is owned by a hidden topmost form, so it comes in front of every
        /// window, also when it is shown from a worker thread.
        /// </summary>
        public static DialogResult Show(string text, string caption, bool topMost, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (!topMost)
            {
                return MessageBox.Show(text, caption, buttons, icon);
            }
            using (Form topMostForm = new Form { TopMost = true, ShowInTaskbar = false, FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.Manual, Location = new Point(-100, -100), Size = new Size(1, 1) })
            {
                topMostForm.Show();
                return MessageBox.Show(topMostForm, text, caption, buttons, icon);
            }
        }
    }
}
