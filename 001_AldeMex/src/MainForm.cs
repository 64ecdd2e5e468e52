using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using log4net;
using ValbeRix;

namespace AldeMex
{
    /// <summary>
    /// The main window: runs and stops the synchronisation of the enabled parts (by hand, from the
    /// tray icon or by the automatic timer), shows its status, and opens the settings, the wizard,
    /// the log and index viewers and the update check. It lives on in the tray icon while hidden.
    /// </summary>
    public partial class MainForm : Form
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(MainForm));

        /// <summary>COM error of Notes for a wrong password (with "passw" in its message).</summary>
        private const int WrongPasswordError = -2147217504;

        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;

        private Settings _settings;
        private AldeMexMain _aldeMex;
        private Thread _syncThread;
        private SyncType _syncType;
        private readonly bool _startHidden;
        private bool _closeByUser;
        private bool _exiting;
        private int _dialogs;
        private DateTime _nextAutoSync;

        /// <summary>The configuration wizard while it is open (WizardForm sets it).</summary>
        internal WizardForm _wizard;

        /// <summary>True when the constructor decided that the program ends (no window is shown).</summary>
        public bool IsExit { get; private set; }

        /// <param name="startHided">start in the tray, without the window (/hide)</param>
        public MainForm(bool startHided)
        {
            log4net.Config.XmlConfigurator.Configure();
            try
            {
                _settings = new Settings(true);
            }
            catch (Exception ex)
            {
                // The data folder can't be written: nothing would be kept, so the program ends.
                _log.Error("Settings can't be read or saved: " + ex.Message);
                MessageBox.Show(string.Format(Lang.Log_ProgUnhandExcept, ex.Message), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                throw new SettingsNotSavedException();
            }
            SetCulture(_settings.Language);

            InitializeComponent();
            SetTexts();
            _startHidden = startHided || _settings.MinimizeOnStart;
            if (_startHidden)
            {
                WindowState = FormWindowState.Minimized;
                ShowInTaskbar = false;
            }
            if (FireEventAppender.Instance != null)
                FireEventAppender.Instance.MessageLoggedEvent += OnMessageLogged;

            // Never configured (no Google account yet): the wizard first; without it there is
            // nothing to synchronise, so closing it ends the program.
            if (string.IsNullOrEmpty(_settings.GoogleUser) && !RunWizard("welcome"))
            {
                IsExit = true;
                return;
            }
            ApplySettings();
            ShowLastStatus();
        }

        internal Settings Settings
        {
            get { return _settings; }
        }

        internal bool IsSyncing
        {
            get { return _syncThread != null; }
        }

        private static void SetCulture(string language)
        {
            var culture = string.IsNullOrEmpty(language) ? "en-US" : language;
            if (Thread.CurrentThread.CurrentUICulture.Name != culture)
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
        }

        private void SetTexts()
        {
            Text = Lang.Title;
            notifyIcon.Text = Lang.Title;
            btnSync.Text = Lang.F4_Sett_1Gen1_trayActionDblClickRun;
            btnSettings.Text = Lang.F1_Main_ButtnSettings;
            btnSettings.Image = Res.imgConfigure;
            btnWizard.Text = Lang.F4_Sett_WizardButton;
            lblCalendar.Text = Lang.F4_Sett_2Cal1_SectName;
            lblCalendar.Image = Res.imgCalendar;
            lblContacts.Text = Lang.F4_Sett_3Cont1_Name;
            lblContacts.Image = Res.imgContacts;
            lblTasks.Text = Lang.F4_Sett_4Tsk1_SectName;
            lblTasks.Image = Res.imgTasks;
            lblNotebook.Text = Lang.F4_Sett_5Nb1_SectName;
            lblNotebook.Image = Res.imgNotebook;
            btnLogEvents.Text = Lang.F8_Log_ViewerEvents;
            btnLogEvents.Tag = "StatFileAppender";
            btnLogContacts.Text = Lang.F8_Log_ViewerContacts;
            btnLogContacts.Tag = "StatFileContactsAppender";
            btnLogTasks.Text = Lang.F8_Log_ViewerTasks;
            btnLogTasks.Tag = "StatFileTasksAppender";
            btnLogNotebook.Text = Lang.F8_Log_ViewerNotebook;
            btnLogNotebook.Tag = "StatFileDocsAppender";
            btnLogFull.Text = Lang.F8_Log_ViewerFull;
            btnLogFull.Tag = "AldemexRollingFileAppender";
            btnIndexViewer.Text = Lang.F9_Ind_WindowCaption;
            btnUpdate.Text = Lang.F4_Sett_1Gen5Upd_settBtnCheckUpdate;
            btnUpdate.Image = Res.imgUpdate;
            btnAbout.Text = Lang.F4_Sett_aboutLink;
            miShowHide.Text = Lang.F4_Sett_1Gen1_trayActionDblClickShow;
            miSync.Text = Lang.F4_Sett_1Gen1_trayActionDblClickRun;
            miSettings.Text = Lang.F1_Main_ButtnSettings;
            toolTip.SetToolTip(btnSync, Lang.F4_Sett_1Gen1_trayActionDblClickRun);
            ShowSyncRunning(false);
        }

        /// <summary>Puts changed settings into effect: the parts shown, autostart, the timer.</summary>
        private void ApplySettings()
        {
            lblCalendar.Enabled = _settings.CalendarEnabledComp;
            lblContacts.Enabled = _settings.ContEnabledComp;
            lblTasks.Enabled = _settings.TskEnabledComp;
            lblNotebook.Enabled = _settings.NbEnabledComp;
            try
            {
                if (_settings.AutoStart)
                    AutoStart.SetAutoStartByRegistry();
                else if (AutoStart.IsAutoStartEnabledByRegisry)
                    AutoStart.UnSetAutoStartByRegistry();
            }
            catch (Exception ex)
            {
                _log.Warn("Autostart can't be changed: " + ex.Message);
            }
            _nextAutoSync = DateTime.Now.AddMinutes(Math.Max(1, _settings.AutoSyncInterval));
            autoSyncTimer.Enabled = true;
        }

        private void ShowLastStatus()
        {
            lblStatus.Text = _settings.LastSyncTime == DateTime.MinValue ? ""
                : string.Format("{0:g}: {1}", _settings.LastSyncTime, _settings.LastSyncStatus);
        }

        #region Synchronisation

        /// <summary>The parts enabled in the settings (Disable when none).</summary>
        internal static SyncType.Types GetEnabledTypes(Settings settings)
        {
            var types = SyncType.Types.Disable;
            if (settings.CalendarEnabledComp)
                types |= SyncType.Types.Events;
            if (settings.ContEnabledComp)
                types |= SyncType.Types.Contacts;
            if (settings.TskEnabledComp)
                types |= SyncType.Types.Tasks;
            if (settings.NbEnabledComp)
                types |= SyncType.Types.Notebook;
            return types;
        }

        /// <summary>
        /// Whether the automatic sync may run at <paramref name="now"/>: on one of AutoSyncDays
        /// (index = DayOfWeek) and, with AutoSyncLimitByTime, between the times of day of
        /// AutoSyncFrom and AutoSyncTo (both included).
        /// </summary>
        internal static bool IsAutoSyncTime(Settings settings, DateTime now)
        {
            if (Array.IndexOf(settings.AutoSyncDays, (int)now.DayOfWeek) < 0)
                return false;
            if (!settings.AutoSyncLimitByTime)
                return true;
            return now.TimeOfDay >= settings.AutoSyncFrom.TimeOfDay && now.TimeOfDay <= settings.AutoSyncTo.TimeOfDay;
        }

        /// <summary>
        /// Starts a sync of the enabled parts on a worker thread; asks for the Notes password first
        /// when none is saved. Does nothing while a sync runs or when no part is enabled.
        /// </summary>
        internal void StartSync(bool isStartedManually)
        {
            if (IsSyncing)
                return;
            var types = GetEnabledTypes(_settings);
            if (types == SyncType.Types.Disable)
                return;
            if (string.IsNullOrEmpty(_settings.SessionLotusPassword))
                PromptPasswordForm.Prompt(this, _settings, true);

            _syncType = new SyncType();
            _syncType.SetType(types, false);
            _aldeMex = new AldeMexMain { Settings = _settings };
            ShowSyncRunning(true);
            lblStatus.Text = Lang.Log_ProgSyncStarted;
            var syncType = _syncType;
            _syncThread = new Thread(() =>
            {
                bool ok;
                string text = RunSync(syncType, isStartedManually, out ok);
                try
                {
                    BeginInvoke((Action)(() => SyncFinished(text, ok)));
                }
                catch (InvalidOperationException)
                {
                    // The window is gone.
                }
            }) { IsBackground = true, Name = "Sync" };
            _syncThread.Start();
        }

        /// <summary>Asks the running sync to stop; it ends with the cancelled status.</summary>
        internal void StopSync()
        {
            var aldeMex = _aldeMex;
            if (IsSyncing && aldeMex != null)
                aldeMex.Stop();
        }

        /// <summary>
        /// Runs one sync and returns its status text (ok: the sync succeeded); each failure gives
        /// the message the console gives for it. The outcome is kept in the settings, which are saved.
        /// </summary>
        internal string RunSync(SyncType syncType, bool isStartedManually, out bool ok)
        {
            ok = false;
            string text;
            string stats = "";
            bool showBalloon = true;
            try
            {
                // Signed in to Notes first: a wrong password is then told as such (the parts only
                // report that they failed).
                LotusHelper.ConnectLotusNotes(_settings);
                var result = _aldeMex.Process(UpdateStatus, syncType, isStartedManually, false);
                if (result == AldeMexMain.Status.Ok)
                {
                    ok = true;
                    text = Lang.Log_ProgSyncCompleted;
                    string resultText = _aldeMex.GetSyncResultText(syncType, false);
                    if (!string.IsNullOrEmpty(resultText))
                        text += Environment.NewLine + resultText;
                    stats = _aldeMex.GetSyncResultText(syncType, true);
                }
                else
                {
                    text = _aldeMex.GetTextBySyncResult(result);
                }
            }
            catch (ActivationException)
            {
                _settings.LicenseKey = "";
                text = Lang.F1_Main_Stat_ActBadLicense;
                _log.ErrorFormat(Lang.F1_Main_Msg_CantProcess, Lang.F1_Main_Msg_ActBadLicenseDetailed);
            }
            catch (TrialException)
            {
                text = Lang.F1_Main_Msg_TrialExpired;
                _log.ErrorFormat(Lang.F1_Main_Msg_CantProcess, Lang.F1_Main_Msg_TrialExpired);
            }
            catch (CancelException x)
            {
                text = x.Message;
                _log.Info(x.Message);
            }
            catch (COMException x)
            {
                text = x.Message;
                if (x.ErrorCode == WrongPasswordError && x.Message.ToLower().Contains("passw"))
                {
                    // Asked again before the next sync.
                    _settings.SessionLotusPassword = "";
                }
                else
                {
                    _log.ErrorFormat(Lang.F1_Main_Msg_CantProcess, x.Message);
                    _log.Debug(x.ToString());
                }
            }
            catch (InvalidCredentialsException x)
            {
                _settings.SessionGooglePassword = "";
                text = x.Message;
            }
            catch (NoNetworkException x)
            {
                text = x.Message;
                showBalloon = !_settings.DisableBalloonOnNetworkErrors;
                _log.ErrorFormat(Lang.F1_Main_Msg_CantProcess, x.Message);
            }
            catch (NotesDatabaseException x)
            {
                text = x.Message;
                showBalloon = !_settings.DisableBalloonOnNotesUnavailable;
                _log.ErrorFormat(Lang.F1_Main_Msg_CantProcess, x.Message);
            }
            catch (IndexLockedException)
            {
                text = Lang.F1_Main_Msg_IndexIsLocked;
                _log.ErrorFormat(Lang.F1_Main_Msg_IndexIsLocked);
            }
            catch (ProxyAuthException x)
            {
                if (x.InnerException != null)
                    _settings.ProxyMisconfig = x.InnerException.Message;
                else if (string.IsNullOrEmpty(_settings.ProxyMisconfig))
                    _settings.ProxyMisconfig = "bad proxy";
                text = string.Format(Lang.F1_Main_Stat_ProxyAuthError, _settings.ProxyMisconfig);
                _log.Error(text);
                _log.Debug(x.ToString());
            }
            catch (Exception x)
            {
                text = x.Message;
                _log.ErrorFormat(Lang.F1_Main_Msg_CantProcess, x.Message);
                _log.Debug(x.ToString());
            }
            finally
            {
                _aldeMex.Free();
            }

            _settings.LastSyncTime = DateTime.Now;
            _settings.LastSyncStatus = text;
            try
            {
                _settings.Save();
            }
            catch (Exception x)
            {
                _log.Error("Settings can't be saved: " + x.Message);
            }
            // After a sync the statistics (as the settings say), after a failure its message.
            _lastBalloon = ok ? (_settings.ShowBallonAfterSync ? stats : null) : (showBalloon ? text : null);
            return text;
        }

        private string _lastBalloon;

        private void SyncFinished(string text, bool ok)
        {
            _syncThread = null;
            ShowSyncRunning(false);
            lblStatus.Text = string.Format("{0:g}: {1}", _settings.LastSyncTime, text);
            _nextAutoSync = DateTime.Now.AddMinutes(Math.Max(1, _settings.AutoSyncInterval));
            if (_lastBalloon != null)
            {
                string balloon = _lastBalloon.Length > 0 ? _lastBalloon : text;
                notifyIcon.ShowBalloonTip(5000, Lang.Title, balloon, ok ? ToolTipIcon.Info : ToolTipIcon.Error);
            }
        }

        /// <summary>Progress of the running sync (called on its thread).</summary>
        private void UpdateStatus(OperationType type, float progress, ProgressInfo infoCalendar,
            ProgressInfo infoContacts, ProgressInfo infoTasks, ProgressInfo infoNotebook)
        {
            try
            {
                BeginInvoke((Action)(() => progressSync.Value = Math.Max(0, Math.Min(100, (int)(progress * 100)))));
            }
            catch (InvalidOperationException)
            {
                // No window (yet) to show it in.
            }
        }

        private void ShowSyncRunning(bool running)
        {
            btnSync.Image = running ? Res.imgCancel : Res.imgSync;
            miSync.Image = btnSync.Image;
            progressSync.Value = 0;
            progressSync.Visible = running;
        }

        private void ToggleSync()
        {
            if (IsSyncing)
                StopSync();
            else
                StartSync(true);
        }

        private void OnMessageLogged(object sender, MessageLoggedEventArgs e)
        {
            if (!IsHandleCreated || IsDisposed)
                return;
            try
            {
                BeginInvoke((Action)(() =>
                {
                    if (tbMessages.TextLength > 30000)
                        tbMessages.Clear();
                    tbMessages.AppendText(e.Message + Environment.NewLine);
                }));
            }
            catch (InvalidOperationException)
            {
                // The window is being closed.
            }
        }

        #endregion

        #region Settings, wizard, viewers, updates

        /// <summary>
        /// Opens the settings on <paramref name="panel"/>; what the form saved is taken over.
        /// "Configuration Wizard" in the form (DialogResult.Ignore) starts the wizard.
        /// </summary>
        internal void OpenSettings(string panel)
        {
            var settings = new Settings(_settings);
            DialogResult result;
            _dialogs++;
            try
            {
                using (var form = new SettingsForm(panel, settings))
                {
                    form.ApplySettings(settings);
                    result = form.ShowDialog(this);
                }
            }
            finally
            {
                _dialogs--;
            }
            if (result == DialogResult.OK)
            {
                _settings = settings;
                ApplySettings();
            }
            else if (result == DialogResult.Ignore)
            {
                RunWizard("welcome");
            }
        }

        /// <summary>Runs the configuration wizard from <paramref name="firstStep"/>; true when it was finished (saved).</summary>
        internal bool RunWizard(string firstStep)
        {
            var settings = new Settings(_settings);
            bool finished;
            _dialogs++;
            try
            {
                using (var wizard = new WizardForm(this, settings, firstStep))
                {
                    finished = wizard.ShowDialog(IsHandleCreated ? this : null) == DialogResult.OK;
                }
            }
            finally
            {
                _wizard = null;
                _dialogs--;
            }
            if (!finished)
                return false;
            _settings = settings;
            if (IsHandleCreated)
                ApplySettings();
            return true;
        }

        /// <summary>
        /// Makes sure settings.LotusIniFile names the Notes client's notes.ini: the local client's
        /// when one is found, else the file the user picks. Cancel when there is none.
        /// </summary>
        public static DialogResult VerifyIniFile(Settings settings)
        {
            if (string.IsNullOrEmpty(settings.LotusIniFile))
                settings.SetLotusOptions();
            if (!string.IsNullOrEmpty(settings.LotusIniFile) && File.Exists(settings.LotusIniFile))
                return DialogResult.OK;
            using (var dialog = new OpenFileDialog())
            {
                dialog.FileName = "notes.ini";
                dialog.Filter = "notes.ini|notes.ini|*.ini|*.ini";
                if (dialog.ShowDialog() != DialogResult.OK || !File.Exists(dialog.FileName))
                    return DialogResult.Cancel;
                settings.LotusIniFile = dialog.FileName;
                return DialogResult.OK;
            }
        }

        private void CheckForUpdate(bool manualCheck)
        {
            AutoUpdate.CheckForUpdate(this, manualCheck, _settings);
            try
            {
                _settings.Save();
            }
            catch (Exception ex)
            {
                _log.Error("Settings can't be saved: " + ex.Message);
            }
        }

        #endregion

        #region Window and tray

        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Normal and in the taskbar again only when shown (ShowWindow): Mono shows a hidden
            // window when either is changed.
            if (_startHidden)
                Hide();
            if (_settings.CheckUpdateStartup)
                CheckForUpdate(false);
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            // Minimized, the window goes to the tray.
            if (WindowState == FormWindowState.Minimized && Visible && !_startHidden)
                Hide();
        }

        private void ShowWindow()
        {
            ShowInTaskbar = true;
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        }

        private void ToggleWindow()
        {
            if (Visible)
                Hide();
            else
                ShowWindow();
        }

        protected override void WndProc(ref Message m)
        {
            // The close box and Alt+F4 come as SC_CLOSE; a close from another copy of the program
            // ("AldeMex exit") comes without it and always ends the program.
            if (m.Msg == WM_SYSCOMMAND && ((int)m.WParam & 0xFFF0) == SC_CLOSE)
                _closeByUser = true;
            base.WndProc(ref m);
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            bool byUser = _closeByUser;
            _closeByUser = false;
            if (!_exiting && byUser && e.CloseReason == CloseReason.UserClosing && _settings.MinimizeOnClose)
            {
                e.Cancel = true;
                Hide();
                return;
            }
            _exiting = true;
            StopSync();
            autoSyncTimer.Enabled = false;
            if (FireEventAppender.Instance != null)
                FireEventAppender.Instance.MessageLoggedEvent -= OnMessageLogged;
            notifyIcon.Visible = false;
        }

        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            if (_settings.TrayIconDblClickRun)
                ToggleSync();
            else
                ToggleWindow();
        }

        private void miShowHide_Click(object sender, EventArgs e)
        {
            ToggleWindow();
        }

        private void autoSyncTimer_Tick(object sender, EventArgs e)
        {
            if (_dialogs > 0 || _wizard != null)
                return;
            DateTime now = DateTime.Now;
            if (_settings.AutoSync && !IsSyncing && now >= _nextAutoSync)
            {
                if (IsAutoSyncTime(_settings, now))
                    StartSync(false);
                else
                    _nextAutoSync = now.AddMinutes(1);
            }
            if (_settings.CheckUpdateDaily && (now - _settings.CheckUpdateLast).TotalDays >= 1)
                CheckForUpdate(false);
        }

        private void btnSync_Click(object sender, EventArgs e)
        {
            ToggleSync();
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            OpenSettings("general");
        }

        private void btnWizard_Click(object sender, EventArgs e)
        {
            RunWizard("welcome");
        }

        private void btnLog_Click(object sender, EventArgs e)
        {
            using (var viewer = new LogViewer((string)((Control)sender).Tag))
            {
                viewer.ShowDialog(this);
            }
        }

        private void btnIndexViewer_Click(object sender, EventArgs e)
        {
            string text;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                text = ValbeRix.Contacs.Lotus.LotusHelper.GetContIndexText(_settings);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            using (var viewer = new IndexViewer())
            {
                viewer.IndexBox.Text = text;
                viewer.ShowDialog(this);
            }
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            CheckForUpdate(true);
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            bool buyNow;
            using (var about = new AboutForm(_settings, false))
            {
                about.ShowDialog(this);
                buyNow = about.BuyNowClicked;
            }
            if (buyNow)
                OpenSettings("registration");
        }

        #endregion
    }
}
