/*
 * Shows and edits the proxy part of a shared Settings object in a dialog. The caller must run
 * ApplyProxySettings before showing the form, because it stores the Settings reference that the OK
 * handler writes to. On OK, the chosen type, server, port and user name are checked in that order.
 * Each value is written into Settings.Proxy as soon as its check passes, and the dialog closes
 * with DialogResult.OK at the end. Every radio button and the authentication checkbox call one
 * routine that enables or disables the dependent fields.
 */
using System;
using System.Windows.Forms;
using ValbeRix;

namespace AldeMex
{
    public partial class ProxySettingsForm : Form
    {
        #region Constructor
        /// <summary>
        /// Set only by ApplyProxySettings. Its Proxy member is changed in place, so the caller sees
        /// the edits without copying anything back.
        /// </summary>
        Settings _settings;

        public ProxySettingsForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because the controls must exist before their
            // designer texts are replaced with Lang strings.
            SetLanguage();
        }

        void SetLanguage()
        {
            // Form Settings
            this.Text = Lang.F5_Proxy_CaptionWindow;
            grpProxyType.Text = Lang.F5_Proxy_Settings;
            rbProxyTypeNone.Text = Lang.F5_Proxy_DoNotUse;
            rbProxyTypeIE.Text = Lang.F5_Proxy_UseIe;
            rbProxyTypeManual.Text = Lang.F5_Proxy_UseManual;
            lblProxyServer.Text = Lang.F5_Proxy_LblProxyServer;
            lblProxyPort.Text = Lang.F5_Proxy_LblProxyPort;
            grpProxyAuth.Text = Lang.F5_Proxy_GrpProxyAuth;
            cbUserProxAuth.Text = Lang.F5_Proxy_CbUserProxAuth;
            lblProxyUsername.Text = Lang.F5_Proxy_LblProxyUsername;
            lblProxyPassword.Text = Lang.F5_Proxy_LblProxyPassword;
            btnCancel.Text = Lang.F5_Proxy_cancelButton;
        }
        #endregion

        #region Form loading and closing
        /// <summary>
        /// Setting a radio button here fires its CheckedChanged handler, which enables the matching
        /// fields. A ProxyType that matches no case leaves all three buttons unchecked, so OK then
        /// shows the define-type warning.
        /// </summary>
        internal  void ApplyProxySettings(Settings settings)
        {
            _settings=settings;
            tbProxyServer.Text = settings.Proxy.ProxyServer;
            tbProxyPort.Text = settings.Proxy.ProxyPort.ToString();
            tbProxyUsername.Text = settings.Proxy.ProxyUser;
            tbProxyPassword.Text = settings.Proxy.ProxyPassword;
            cbUserProxAuth.Checked = settings.Proxy.ProxyUseAuth;
            switch (settings.Proxy.ProxyType)
            {
                case ProxyGoogleSettings.ProxyTypes.None:
                    rbProxyTypeNone.Checked = true;
                    break;
                case ProxyGoogleSettings.ProxyTypes.SystemDefault:
                    rbProxyTypeIE.Checked = true;
                    break;
                case ProxyGoogleSettings.ProxyTypes.Manual:
                    rbProxyTypeManual.Checked = true;
                    break;
            }
        }
        #endregion

        #region Handling gui actions

        private void btnProxyOK_Click(object sender, EventArgs e)
        {
            // The Internet Explorer button maps to SystemDefault.
            if (rbProxyTypeNone.Checked) _settings.Proxy.ProxyType = ProxyGoogleSettings.ProxyTypes.None;
            else if (rbProxyTypeIE.Checked) _settings.Proxy.ProxyType = ProxyGoogleSettings.ProxyTypes.SystemDefault;
            else if (rbProxyTypeManual.Checked) _settings.Proxy.ProxyType = ProxyGoogleSettings.ProxyTypes.Manual;
            else
            {
                MessageBox.Show(Lang.F5_Proxy_settProxyDefineType, Lang.Title, MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return;
            }

            // The trimmed text is written back, so the box shows exactly what gets stored.
            tbProxyServer.Text = tbProxyServer.Text.Trim();
            if (_settings.Proxy.ProxyType == ProxyGoogleSettings.ProxyTypes.Manual)
            {
                if (tbProxyServer.Text.Length < 1)
                {
                    MessageBox.Show(Lang.F5_Proxy_settProxyDefineServer, Lang.Title, MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    tbProxyServer.Focus();
                    return;
                }
                // A combined value such as "proxy:8080" is refused, so the port has to go in its
                // own field.
                if (tbProxyServer.Text.Contains(":"))
                {
                    MessageBox.Show(Lang.F5_Proxy_settProxyDefineCorrect, Lang.Title, MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    tbProxyServer.Focus();
                    return;
                }
            }
            // The server is stored for every type, so text typed under None or SystemDefault is
            // kept too.
            _settings.Proxy.ProxyServer = tbProxyServer.Text;

            int nPort = 0;
            // The port is parsed for every type, but only Manual demands a valid positive number.
            // Empty text, or a value beyond Int32 range, makes ok false.
            bool ok = Int32.TryParse(tbProxyPort.Text, out nPort);
            if (_settings.Proxy.ProxyType == ProxyGoogleSettings.ProxyTypes.Manual)
            {
                if (!ok)
                {
                    MessageBox.Show(Lang.F5_Proxy_settProxyPort, Lang.Title, MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    tbProxyPort.Focus();
                    return;
                }
                if (nPort <= 0)
                {
                    MessageBox.Show(Lang.F5_Proxy_settProxyPortPositive, Lang.Title, MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    tbProxyPort.Focus();
                    return;
                }
            }

            // A failed parse outside Manual keeps the previous port. For example, an empty port
            // box under None leaves 8080 stored as 8080.
            _settings.Proxy.ProxyPort = ok ? nPort : _settings.Proxy.ProxyPort;
            // The checkbox keeps its state while it is disabled. So a checked box with an empty
            // user name blocks OK even when None is selected.
            if (cbUserProxAuth.Checked && tbProxyUsername.Text == "")
            {
                MessageBox.Show(Lang.F5_Proxy_settProxyUn, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbProxyUsername.Focus();
            }
            else
            {
                // The password may be empty, and only the user name is required.
                _settings.Proxy.ProxyUser = tbProxyUsername.Text;
                _settings.Proxy.ProxyPassword = tbProxyPassword.Text;
                _settings.Proxy.ProxyUseAuth = cbUserProxAuth.Checked;
                // Return to the calling program
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void rbProxyTypeNone_CheckedChanged(object sender, EventArgs e)
        {
            ChangeProxyTypeAndAuth();
        }

        private void rbProxyTypeIE_CheckedChanged(object sender, EventArgs e)
        {
            ChangeProxyTypeAndAuth();
        }

        private void rbProxyTypeSystemDefault_CheckedChanged(object sender, EventArgs e)
        {
            ChangeProxyTypeAndAuth();
        }

        private void rbProxyTypeManual_CheckedChanged(object sender, EventArgs e)
        {
            ChangeProxyTypeAndAuth();
        }

        /// <summary>
        /// Server, port and the auth checkbox are enabled for Manual or IE, and user name and
        /// password only when that checkbox is also ticked. For example, IE plus ticked enables all
        /// five, while None disables all of them.
        /// </summary>
        void ChangeProxyTypeAndAuth()
        {
            bool isproxy = rbProxyTypeManual.Checked || rbProxyTypeIE.Checked;
            tbProxyServer.Enabled = tbProxyPort.Enabled = cbUserProxAuth.Enabled = isproxy;
            bool userProxAuth = isproxy && cbUserProxAuth.Checked;
            tbProxyUsername.Enabled = tbProxyPassword.Enabled = userProxAuth;
        }

        private void cbUserProxAuth_CheckedChanged(object sender, EventArgs e)
        {
            ChangeProxyTypeAndAuth();
        }

        private void tbProxyPort_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and backspace (0x08) reach the box. Pasted text can still be anything,
            // and the OK handler's TryParse then rejects it.
            if (!Char.IsDigit(e.KeyChar))
                if (e.KeyChar != 0x08) e.Handled = true;
        }
        #endregion
    }
}
