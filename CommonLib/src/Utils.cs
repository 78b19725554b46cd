using System.Windows.Forms;

namespace CommonLib.Common
{
    public static class Utils
    {
        /// <summary>
        /// Caption of every message box; the program sets it once at start.
        /// </summary>
        public static string AppCaption { get; set; }

        public static void MessageBoxError(string text)
        {
            MessageBox.Show(text, AppCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void MessageBoxWarning(string text)
        {
            MessageBox.Show(text, AppCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void MessageBoxInformation(string text)
        {
            MessageBox.Show(text, AppCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Returns true only when the user answers Yes.
        /// </summary>
        public static bool MessageBoxConfirmation(string text)
        {
            return MessageBox.Show(text, AppCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// While locked the form takes no input and shows the wait cursor.
        /// </summary>
        public static void LockForm(Form form, bool isLock)
        {
            form.Enabled = !isLock;
            form.UseWaitCursor = isLock;
        }
    }
}
