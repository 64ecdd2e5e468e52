using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using ValbeRix;

namespace AldeMex
{
    /// <summary>
    /// The program's name, version and licence state; "Buy Now" opens the shop's page
    /// (Lang.Sett_BuyNowUrl) and is remembered in BuyNowClicked, so the caller can lead the user to
    /// the registration.
    /// </summary>
    public class AboutForm : Form
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(AboutForm));

        private readonly Button btnBuyNow;

        /// <summary>True when the user clicked Buy Now.</summary>
        public bool BuyNowClicked { get; private set; }

        /// <param name="settings">the licence state shown</param>
        /// <param name="closeOnBuyNow">Buy Now also closes the window</param>
        public AboutForm(Settings settings, bool closeOnBuyNow)
        {
            Text = Lang.F4_Sett_aboutLink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 150);

            var title = new Label
            {
                AutoSize = true,
                Font = new Font(Font, FontStyle.Bold),
                Location = new Point(12, 12),
                Text = Lang.Title + " " + Assembly.GetExecutingAssembly().GetName().Version
            };
            var licence = new Label
            {
                Location = new Point(12, 40),
                Size = new Size(336, 60),
                Text = settings.IsTrial ? Lang.F4_Sett_1Gen6Act_actNotice : Lang.F4_Sett_1Gen6Act_actNoticeRegistered
            };
            btnBuyNow = new Button
            {
                Text = Lang.F7_Wizz_11Act_BtnBuyNow,
                Location = new Point(12, 113),
                Size = new Size(100, 25),
                // As in the registration panel: only a trial or a time-limited licence can be bought.
                Visible = settings.IsTrial || settings.IsLicenseTimeLimited
            };
            btnBuyNow.Click += delegate
            {
                BuyNowClicked = true;
                try
                {
                    Process.Start(Lang.Sett_BuyNowUrl);
                }
                catch (Exception ex)
                {
                    // No program for web pages is set up on this system.
                    _log.WarnFormat("Can't open {0}: {1}", Lang.Sett_BuyNowUrl, ex.Message);
                }
                if (closeOnBuyNow)
                    Close();
            };
            var ok = new Button { Text = Lang.F4_Sett_okButton, DialogResult = DialogResult.OK, Location = new Point(273, 113), Size = new Size(75, 25) };
            Controls.AddRange(new Control[] { title, licence, btnBuyNow, ok });
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
