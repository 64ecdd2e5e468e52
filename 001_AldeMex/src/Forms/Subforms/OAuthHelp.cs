using System.Drawing;
using System.Windows.Forms;
using ValbeRix;

namespace AldeMex.Forms.Subforms
{
    /// <summary>
    /// Help for the OAuth fields of the Google settings: what the sign-in does, and which client
    /// (the program's own, or the Client ID and secret entered) it uses.
    /// </summary>
    public class OAuthHelp : Form
    {
        public OAuthHelp()
        {
            Text = Lang.F4_Sett_1Gen4Goo_OAuthSection;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 170);

            var text = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                BorderStyle = BorderStyle.None,
                BackColor = SystemColors.Control,
                Location = new Point(12, 12),
                Size = new Size(376, 112),
                TabStop = false,
                Text = Lang.F4_Sett_1Gen4Goo_settLblGoogleCredDescr + "\r\n\r\n"
                    + Lang.F4_Sett_1Gen4Goo_OAuthUseDef + " / " + Lang.F4_Sett_1Gen4Goo_OAuthClientId + " "
                    + Lang.F4_Sett_1Gen4Goo_OAuthClientSecret
            };
            var ok = new Button { Text = Lang.F4_Sett_okButton, DialogResult = DialogResult.OK, Location = new Point(313, 134), Size = new Size(75, 25) };
            Controls.AddRange(new Control[] { text, ok });
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
