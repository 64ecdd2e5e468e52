/*
 * Shows a newer-version notice in a fixed dialog: the caption as title and the message in a
 * read-only text box, with OK and Cancel buttons whose DialogResult ends ShowDialog, so the caller
 * learns which one was chosen from its return value.
 */
using System.Drawing;
using System.Windows.Forms;
using ValbeRix;

namespace AldeMex.Forms.Subforms
{
    /// <summary>
    /// Tells about a newer version; OK (download) closes with DialogResult.OK, Cancel with Cancel.
    /// </summary>
    public class CheckForUpdateForm : Form
    {
        private readonly TextBox tbMessage;
        private readonly Button btnOk;
        private readonly Button btnCancel;

        public CheckForUpdateForm(string caption, string message)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 230);

            // A null message shows as empty. "\r\n" is first folded to "\n" so it is not doubled:
            // "a\r\nb\nc" becomes "a\r\nb\r\nc". With TabStop off, Tab moves only between the
            // buttons.
            tbMessage = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                BorderStyle = BorderStyle.None,
                BackColor = SystemColors.Control,
                Location = new Point(12, 12),
                Size = new Size(396, 170),
                TabStop = false,
                // The texts use "\n" line breaks; a TextBox needs "\r\n".
                Text = (message ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n")
            };
            btnOk = new Button { Text = Lang.F4_Sett_okButton, DialogResult = DialogResult.OK, Location = new Point(252, 194), Size = new Size(75, 25) };
            btnCancel = new Button { Text = Lang.F4_Sett_cancelButton, DialogResult = DialogResult.Cancel, Location = new Point(333, 194), Size = new Size(75, 25) };
            Controls.AddRange(new Control[] { tbMessage, btnOk, btnCancel });
            // Enter acts as OK and Escape as Cancel, giving the same results as the buttons.
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }
    }
}
