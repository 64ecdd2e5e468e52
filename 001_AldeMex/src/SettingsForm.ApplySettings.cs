/*
 * Fills the settings dialog from a Settings object and copies the edited values back into one.
 * LoadPanels builds the section tree and the panel list, and it must run before ApplySettings,
 * which uses the tree nodes it creates. ApplySettings writes the stored values into the controls
 * and calls several CheckedChanged handlers directly so that dependent controls match. It also
 * reads Lotus client data to fill the ID-file section. Selecting a tree node shows only the panel
 * held in that node's Tag, and SettingsForm_Load opens the section whose key LoadPanels kept.
 * GetFormDataToSettings reads the controls back, keeps policy-locked privacy values unchanged, and
 * returns false when the proxy input is rejected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using log4net;

using ValbeRix;
using ValbeRix.Utils;

namespace AldeMex
{
	public partial class SettingsForm : Form, IThreadHelper
	{
		# region Implementation

		/// <summary>
		/// Maps a panel to its localized section title by reference comparison against each known
		/// panel field; a control that is none of them yields the literal "Unknown".
		/// </summary>
		private string GetLangWordByPanel(Control panel)
		{
		    if (panel == pnlGeneral) return Lang.F4_Sett_1Gen1_SectName;
		    if (panel == pnlNetwork) return Lang.F4_Sett_1Gen2Nw_SectName;
		    if (panel == pnlLotus) return Lang.F4_Sett_1Gen3Ln_SectName;
		    if (panel == pnlGoogle) return Lang.F4_Sett_1Gen4Goo_SectName;
		    if (panel == pnlUpdates) return Lang.F4_Sett_1Gen5Upd_SectName;
		    if (panel == pnlRegistration) return Lang.F4_Sett_1Gen6Act_SectName;

		    if (panel == pnlCalendar) return Lang.F4_Sett_2Cal1_SectName;
		    if (panel == pnlCalendarLotus) return Lang.F4_Sett_2Cal2Ln_SectName;
		    if (panel == pnlCalendarGoogle) return Lang.F4_Sett_2Cal2Goo_SectName;
		    if (panel == pnlPrivacy) return Lang.F4_Sett_2Cal2Priv_SectName;

		    if (panel == pnlContacts) return Lang.F4_Sett_3Cont1_Name;
		    if (panel == pnlContLotus) return Lang.F4_Sett_3Cont3Ln_SectName;
		    if (panel == pnlContFilter) return Lang.F4_Sett_3Cont2Filt_SectName;

		    if (panel == pnlTasks) return Lang.F4_Sett_4Tsk1_SectName;
		    if (panel == pnlTasksLotus) return Lang.F4_Sett_4Tsk2Ln_SectName;
		    if (panel == pnlTasksGoogle) return Lang.F4_Sett_4Tsk3Goo_SectName;

		    if (panel == pnlNotebook) return Lang.F4_Sett_5Nb1_SectName;
		    if (panel == pnlNotebookLotus) return Lang.F4_Sett_5Nb2_SectName;
		    return "Unknown";
		}

	    /// <summary>
	    /// Rebuilds the settings tree and records the section to open; passing needInitComps false
	    /// reuses controls that already exist instead of creating them again.
	    /// </summary>
	    private void LoadPanels(string panelToOpen, bool needInitComps)
		{
            if (needInitComps) InitializeComponent();
		    _panelToOpen = panelToOpen;

            // The tree and the node lookup are reset before nodes are added, so a second call does
            // not show stale nodes.
            treeSettings.Nodes.Clear();
		    _nodedByPanel = new Dictionary<Control, TreeNode>();
		    // _panels is the list treeSettings_AfterSelect walks to hide every panel except the
		    // selected one, so a panel missing here would stay visible beside others.
		    _panels.Add(pnlGeneral);
			_panels.Add(pnlNetwork);
			_panels.Add(pnlLotus);
			_panels.Add(pnlGoogle);
			_panels.Add(pnlUpdates);
			_panels.Add(pnlRegistration);
			_panels.Add(pnlCalendar);
		    _panels.Add(pnlCalendarLotus);
		    _panels.Add(pnlCalendarGoogle);
		    _panels.Add(pnlPrivacy);
		    _panels.Add(pnlContacts);
		    _panels.Add(pnlContLotus);
		    _panels.Add(pnlContFilter);
		    _panels.Add(pnlTasks);
		    _panels.Add(pnlTasksLotus);
		    _panels.Add(pnlTasksGoogle);
		    _panels.Add(pnlNotebook);
		    _panels.Add(pnlNotebookLotus);

			// Root nodes get a null parent; the returned nodes are kept in fields because
			// ApplySettings later greys _nodeCalendar and other code can reach the section roots.
			_nodeGeneral = AddNode(null, Lang.F4_Sett_1Gen1_SectName, "general", pnlGeneral);
			AddNode(_nodeGeneral, Lang.F4_Sett_1Gen2Nw_SectName, "network", pnlNetwork);
			AddNode(_nodeGeneral, Lang.F4_Sett_1Gen3Ln_SectName, "lotus", pnlLotus);
			AddNode(_nodeGeneral, Lang.F4_Sett_1Gen4Goo_SectName, "google", pnlGoogle);
			AddNode(_nodeGeneral, Lang.F4_Sett_1Gen5Upd_SectName, "updates", pnlUpdates);
			AddNode(_nodeGeneral, Lang.F4_Sett_1Gen6Act_SectName, "registration", pnlRegistration);
		    _nodeGeneral.Expand();

			_nodeCalendar = AddNode(null, Lang.F4_Sett_2Cal1_SectName, "calendar", pnlCalendar);
			_nodeCalendar.Expand();
		    AddNode(_nodeCalendar, Lang.F4_Sett_2Cal2Ln_SectName, "lotus", pnlCalendarLotus);
		    AddNode(_nodeCalendar, Lang.F4_Sett_2Cal2Goo_SectName, "google", pnlCalendarGoogle);
		    AddNode(_nodeCalendar, Lang.F4_Sett_2Cal2Priv_SectName, "privacy", pnlPrivacy);

		    _nodeConctacts = AddNode(null, Lang.F4_Sett_3Cont1_Name, "contacts", pnlContacts);
			_nodeConctacts.Expand();
		    AddNode(_nodeConctacts, Lang.F4_Sett_3Cont3Ln_SectName, "lotus", pnlContLotus);
		    AddNode(_nodeConctacts, Lang.F4_Sett_3Cont2Filt_SectName, "contacts", pnlContFilter);

		    _nodeTasks = AddNode(null, Lang.F4_Sett_4Tsk1_SectName, "tasks", pnlTasks);
			_nodeTasks.Expand();
		    _nodeTasksLotus = AddNode(_nodeTasks, Lang.F4_Sett_4Tsk2Ln_SectName, "lotus", pnlTasksLotus);
		    AddNode(_nodeTasks, Lang.F4_Sett_4Tsk3Goo_SectName, "google", pnlTasksGoogle);

		    _nodeNotebook = AddNode(null, Lang.F4_Sett_5Nb1_SectName, "notebook", pnlNotebook);
		    _nodeNotebook.Expand();
		    AddNode(_nodeNotebook, Lang.F4_Sett_5Nb2_SectName, "lotus", pnlNotebookLotus);

            // Only known section keys are accepted; anything else, such as "foo" or null, falls
            // back to "general" so SettingsForm_Load always has a section to select.
            if (_panelToOpen != "general" && _panelToOpen != "network" 
                && _panelToOpen != "updates" && _panelToOpen != "registration"
                && _panelToOpen != "lotus" && _panelToOpen != "google"
                && _panelToOpen != "calendar" && _panelToOpen != "privacy"
                && _panelToOpen != "contacts" && _panelToOpen != "tasks" && _panelToOpen != "notebook"
				) _panelToOpen = "general";
            LoadLangStrings();
		}

		/// <summary>
		/// Decides whether the Lotus ID-file choice may be changed, and must run after
		/// rbDefinedIdFile.Checked has been set from the settings.
		/// </summary>
		private void CheckWinVersion(bool isMultiConfig)
		{
		    // When a defined ID file is already selected, the option is marked usable and kept
		    // editable, because the return below then skips the lock.
		    if (rbDefinedIdFile.Checked) _settings.CanUseDefinedId = true;
		    if(isMultiConfig || _settings.CanUseDefinedId) return;
			var osVersion = Environment.OSVersion.Version;
		    // Version 6 is Vista, and later releases such as Windows 7 (6.1) also pass, so on
		    // these systems both radios are disabled and the description text is replaced.
		    bool isVistaOrLater = osVersion.Major >= 6;
		    if (isVistaOrLater)
		    {
		        _settings.CanUseDefinedId = false;
		        rbDefinedIdFile.Enabled = false;
		        rbCurentIdFile.Enabled = false;
		        tbIdFikeDescr.Text = Lang.F4_Sett_1Gen3Ln_idSettNoChangeDescr;
		    }
		}

		/// <summary>
		/// Copies the proxy block into the network controls; the port is shown as its decimal
		/// string, and a proxy type outside the three handled leaves the radios as they were.
		/// </summary>
		private void ApplyProxySettings(Settings settings)
		{
			tbProxyServer.Text = settings.Proxy.ProxyServer;
		    tbProxyPort.Text = settings.Proxy.ProxyPort.ToString();
			tbProxyUsername.Text = settings.Proxy.ProxyUser;
			tbProxyPassword.Text = settings.Proxy.ProxyPassword;

			cbUserProxAuth.Checked = settings.Proxy.ProxyUseAuth;

			switch(settings.Proxy.ProxyType)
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

		/// <summary>
		/// Keeps the given Settings as the form's current object and pushes its values into the
		/// controls; LoadPanels must have run first because _nodeCalendar is used below.
		/// </summary>
		public void ApplySettings(Settings settings)
		{
			_settings = settings;
			// The policy cache is cleared before any Policy query below, so the checks reflect the
			// current settings object.
			_settings.Policy.ClearCache();
		    _formValidator = new SettingsFormValidator(_settings);
			ApplyLanguages(settings);
			ApplyProxySettings(settings);

            // The general Lotus section and the task Lotus section show the same server, database
            // and local/server choice, so both sets of controls are filled together.
            txtLotusServer.Text = txtTskLotusServer.Text = _settings.LotusServer;
            txtLotusDatabase.Text = txtTskLotusDatabase.Text = _settings.LotusDatabase;
            if (_settings.IsLocalDb)
			{
                rbLocal.Checked = rbTskLocal.Checked = true;
                rbServer.Checked = rbTskServer.Checked = false;
            }
			else
			{
                rbLocal.Checked = rbTskLocal.Checked = false;
                rbServer.Checked = rbTskServer.Checked = true;
            }
			// Only the version numbers 6, 8 and 0 map to a radio; any other stored number leaves
			// all three unchecked.
			rbInterop6.Checked = _settings.InteropVersion == 6;
			rbInterop8.Checked = _settings.InteropVersion == 8;
			rbInterop0.Checked = _settings.InteropVersion == 0;
			cbLotusAuthEtoken.Checked = _settings.LotusAuthByEtoken;
			// Setting Checked to its current value raises no CheckedChanged event, so the handler
			// is called by hand to bring dependent controls in line.
			cbLotusAuthEtoken_CheckedChanged(null,null);
			txtLotusIdFile.Text = _settings.LotusIdFile;
			// When a session password exists, the box stays empty and the stored password is not
			// shown.
			txtLotusPasswd.Text = string.IsNullOrEmpty(_settings.SessionLotusPassword) ? _settings.LotusPasswd : "";

			cbGoogleClientIdUseDefault.Checked = _settings.GoogleOAuthUseDefault;
			txtGoogleClientID.Text = _settings.GoogleClientId;
            txtGoogleClientSecret.Text = _settings.GoogleClientSecret;
		    cbGoogleClientIdUseDefault_CheckedChanged(null, null);
            txtGoogleUser.Text = _settings.GoogleUser;
			SetGoogleCalendars();

			chkAutoStart.Checked = _settings.AutoStart;
			chkSyncAuto.Checked = _settings.AutoSync;
			// NumericUpDown throws when the value lies outside its Minimum..Maximum range, so the
			// stored interval must fit the designer limits.
			numSyncInterval.Value = (decimal)_settings.AutoSyncInterval;
			chkMinimizeOnClose.Checked = _settings.MinimizeOnClose;
			cbRestartAfterSync.Checked = _settings.RestartAldemexAfterSync;
			cbShowBallonAfterSync.Checked = _settings.ShowBallonAfterSync;
			chkMinimizeOnStart.Checked = _settings.MinimizeOnStart;

			cbCleanOldLogs.Checked = _settings.CleanOldLogs;
			// The handlers get their own checkbox as sender, so the day text boxes are enabled or
			// disabled to match the checkbox just set.
			cbCleanOldLogs_CheckedChanged(cbCleanOldLogs, null);
			tbCleanOldLogs.Text = _settings.CleanOldLogsDays.ToString();
			cbCleanOldBackups.Checked = _settings.CleanOldBackups;
			cbCleanOldBackups_CheckedChanged(cbCleanOldBackups, null);
			tbCleanOldBackups.Text = _settings.CleanOldBackupsDays.ToString();

			cbOneWayRestore.Checked = _settings.OneWayRestore;
            cbSyncRemovedEvents.Checked = _settings.CalendarSyncRemovedEvents;

			cbSsl.Checked = _settings.UseSsl;

			cbCheckOnStartup.Checked = _settings.CheckUpdateStartup;
			cbCheckDaily.Checked = _settings.CheckUpdateDaily;
			lbLastCheckUpdate.Text = string.Format(Lang.F4_Sett_1Gen5Upd_lastCheckedAt, _settings.CheckUpdateLast);

			chStoreInCateg.Checked = _settings.StoreGcalInCategs;

            // Policy can forbid calendar sync: the checkbox is then disabled and the calendar root
            // is drawn grey, while its checked state still comes from the stored value.
            cbCalEnabled.Enabled = _settings.Policy.CalEnabled;
		    if (!_settings.Policy.CalEnabled) _nodeCalendar.ForeColor = Color.Gray;
            cbCalEnabled.Checked = _settings.CalendarEnabledComp;
            cbCalEnabled_CheckedChanged(null, null);
			UpdateCalendSyncMode(_settings.SyncMode);

			ShowContacts();
			ShowContactsLotus();
			UpdateContactSyncMode(_settings.ContSyncMode, true);

			ShowTasks();
			UpdateTasksSyncMode(_settings.TskSyncMode, true);
			chkSyncAuto_CheckedChanged(null,null);

		    ShowNotebook();
		    ShowNotebookLotus();
		    UpdateNbSyncMode(_settings.NbSyncMode, true);

            // A date limit that is switched off is shown as "0"; in trial mode both limit boxes
            // are disabled.
            tbLimitFrom.Text = _settings.DateLimitedFromYes ? _settings.DateLimitedFrom.ToString() : "0";
            tbLimitTo.Text = _settings.DateLimitedToYes ? _settings.DateLimitedTo.ToString() : "0";
            if (_settings.IsTrial)
            {
                tbLimitFrom.Enabled = false;
                tbLimitTo.Enabled = false;
            }

			// The ID-file and tray radios are written as complementary pairs, so exactly one of
			// each pair is checked.
			rbCurentIdFile.Checked = _settings.UseCurrentIdFile;
			rbDefinedIdFile.Checked = !_settings.UseCurrentIdFile;
			rbTrayDblClickRun.Checked = _settings.TrayIconDblClickRun;
			rbTrayDblClickShow.Checked = !_settings.TrayIconDblClickRun;
			cbNetworkBaloon.Checked = !_settings.DisableBalloonOnNetworkErrors;
			cbNotesBaloon.Checked = !_settings.DisableBalloonOnNotesUnavailable;
			cbExcludeSubscriptions.Checked = _settings.LotusExcludeSubscriptions;

			// GetLotusData fills these by reference; idFile starts as "" so that GetFileName below
			// has a string when the call fails before setting it.
			string iniFile = _settings.LotusIniFile;
			string lang = null;
			string userName = null;
			string idFile = "";
			string mailServer = null, mailPath = null;
			bool isMultiConfig = false;
            try
			{
				LotusHelper.GetLotusData(ref iniFile, ref lang, ref userName, ref idFile, ref mailServer, ref mailPath, ref isMultiConfig);
			}
			catch (System.IO.FileNotFoundException ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, Lang.Title, 
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
			// GetFileName can throw on a path with invalid characters; the failure is logged and
			// the label keeps its old text.
			try { lblCurrentIdFile.Text = System.IO.Path.GetFileName(idFile); }
			catch (Exception ex) { _log.WarnFormat("SettingsForm.ApplySettings. Error setting lblCurrentIdFile: {0}, idFile: {1}", ex.Message, idFile); }

		    // Runs after the ID-file radios were set above, using the multi-config flag returned
		    // by GetLotusData.
		    CheckWinVersion(isMultiConfig);

			switch (_settings.ActionWhenCalRemoved)
			{
				case ActionWhenGoogleCalRemoved.DoNothing:
					rbActionNotRemove.Checked = true;
					break;
				case ActionWhenGoogleCalRemoved.MoveToOtherCalendar:
					rbActionMoveToOther.Checked = true;
					break;
				case ActionWhenGoogleCalRemoved.Remove:
					rbActionRemove.Checked = true;
					break;
			}
		    // The checkbox shows the inverse of the stored split flag, so checked means the field
		    // is joined.
		    cbCalJoinRdateField.Checked = !settings.CalSplitRdateField;

		    txtSerial.Text = settings.SerialKey;
		    txtNotesUser.Text = settings.NotesUser;
		    // Upper casing converts later typing in the serial box, and assigning it to a box that
		    // already has text converts that text too.
		    txtSerial.CharacterCasing = CharacterCasing.Upper;
		    cbLicNotifYes.Checked = settings.LicNotifyExpired;
            tbLicNotifDays.Text = settings.LicNotifyExpiredDays.ToString();
		    UpdateActivationFields(settings);

            // Each privacy box can be ticked only when policy allows that field in the given
            // direction; rooms and resources share the Where policy with location.
            SetPrivacy(cbPrivLnSubject, _settings.SyncLnSubject, _settings.Policy.EnabledToGoogle(SettingsPolicy.PrivType.Subj));
            SetPrivacy(cbPrivLnBody, _settings.SyncLnBody, _settings.Policy.EnabledToGoogle(SettingsPolicy.PrivType.Body));
            SetPrivacy(cbPrivLnParticipants, _settings.SyncLnParticipants, _settings.Policy.EnabledToGoogle(SettingsPolicy.PrivType.Users));
            SetPrivacy(cbPrivLnLocation, _settings.SyncLnLocation, _settings.Policy.EnabledToGoogle(SettingsPolicy.PrivType.Where));
            SetPrivacy(cbPrivLnRooms, _settings.SyncLnRooms, _settings.Policy.EnabledToGoogle(SettingsPolicy.PrivType.Where));
            SetPrivacy(cbPrivLnResources, _settings.SyncLnResources, _settings.Policy.EnabledToGoogle(SettingsPolicy.PrivType.Where));

		    SetPrivacy(cbPrivGcSubject, _settings.SyncGoogleSubject, _settings.Policy.EnabledToLotus(SettingsPolicy.PrivType.Subj));
		    SetPrivacy(cbPrivGcBody, _settings.SyncGoogleBody, _settings.Policy.EnabledToLotus(SettingsPolicy.PrivType.Body));
		    SetPrivacy(cbPrivGcParticipants, _settings.SyncGoogleParticipants, _settings.Policy.EnabledToLotus(SettingsPolicy.PrivType.Users));
		    SetPrivacy(cbPrivGcWhere, _settings.SyncGoogleWhere, _settings.Policy.EnabledToLotus(SettingsPolicy.PrivType.Where));

		    cbPrivGdefPrivate.Checked = _settings.SyncPrivGdefPrivate;
		    cbPrivGdefDefaultVis.Checked = _settings.SyncPrivGdefDefaultVis;
		    cbPrivGdefSee.Checked = _settings.SyncPrivGdefSee;
		    cbPrivGdefInvite.Checked = _settings.SyncPrivGdefInvite;
		    cbPrivGdefEdit.Checked = _settings.SyncPrivGdefEdit;
		    cbPrivGdefAlarm.Checked = _settings.SyncPrivGdefAlarm;
		    cbUseSms.Checked = _settings.UseSms;
		    // A stored Lotus privacy type outside the three cases leaves all three radios
		    // unchanged.
		    switch (_settings.SyncPrivLdefPrivType)
		    {
                case LotusPrivPrivateType.Default:
		            rbPrivLdefDefault.Checked = true;
		            break;
                case LotusPrivPrivateType.Private:
		            rbPrivLdefPrivate.Checked = true;
		            break;
                case LotusPrivPrivateType.Public:
		            rbPrivLdefPublic.Checked = true;
		            break;
		    }
		}

	    /// <summary>
	    /// Enables the box by policy and ticks it only when policy and the stored flag both allow
	    /// it; for example policy false with canSync true gives a disabled, unticked box.
	    /// </summary>
	    private static void SetPrivacy(CheckBox checkBox, bool canSync, bool polyceEnabled)
	    {
	        checkBox.Enabled = polyceEnabled;
	        checkBox.Checked = polyceEnabled && canSync;
	    }

		/// <summary>
		/// Fills the language combo with display names and selects the current language, which it
		/// then stores as a key in _currLanguage.
		/// </summary>
		private void ApplyLanguages(Settings settings)
		{
			cbLanguage.Items.Clear();
		    // A language already chosen in this form wins over the saved one; when that key is
		    // unknown but the UI culture name (e.g. "de-DE") is a key, the culture is used.
		    string currLang = string.IsNullOrEmpty(_currLanguage) ? settings.Language : _currLanguage;
            if (!settings.Languages.ContainsKey(currLang) && settings.Languages.ContainsKey(System.Threading.Thread.CurrentThread.CurrentUICulture.Name))
                currLang = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            foreach (KeyValuePair<string, string> item in settings.Languages)
            {
                // When no language is known, the first dictionary entry becomes the current one,
                // so the combo is never left without a selection for a non-empty list.
                if (string.IsNullOrEmpty(currLang)) currLang = item.Key;
                cbLanguage.Items.Add(item.Value);
                if (item.Key == currLang)
                    cbLanguage.Text = item.Value;
            }
            // The key is read back from the displayed text, so _currLanguage is empty when no
            // entry matched.
            _currLanguage = GetCurrLanguage();
		}

        /// <summary>
        /// Returns the key of the language shown in the combo by matching its display text against
        /// _settings.Languages; the first matching value wins and no match gives an empty string.
        /// </summary>
        private string GetCurrLanguage()
		{
            string currLang = null;
            try
            {
                currLang = cbLanguage.Text;
            }
            catch (Exception)
            {
                cbLanguage.Invoke(new System.Action(() =>
                {
                    currLang = cbLanguage.Text;
                }));
            }
            foreach (KeyValuePair<string, string> item in _settings.Languages)
                if (item.Value == currLang) return item.Key;
            return String.Empty;
		}

        /// <summary>
        /// The five license-notification controls are shown only for a time-limited license and
        /// hidden otherwise.
        /// </summary>
        private void refreshLicNotifyFields(Settings settings)
        {
            lbLicNotifText.Visible = cbLicNotifYes.Visible = lbLicNotifFor.Visible
                = tbLicNotifDays.Visible = lbLicNotifDescr.Visible = settings.IsLicenseTimeLimited;
        }

		/// <summary>
		/// Rebuilds the calendar list and both calendar combos from the stored calendars; each
		/// stored entry pairs a calendar key with its display name and a Lotus finish value.
		/// </summary>
		private void SetGoogleCalendars()
		{
            _allGoogleCals = new Dictionary<string, OneCalendar>();
            combDefCal.Items.Clear();
            cbActionToCalendar.Items.Clear();
            lstCalendars.Items.Clear();
            // With no stored calendars, the controls stay empty after the clears above.
            if (_settings.GoogleCalendarsAll == null) return;
			foreach(var calPair in _settings.GoogleCalendarsAll)
			{
                // A key already added is skipped, so the first entry for a key decides its name
                // and checked state.
                if (_allGoogleCals.ContainsKey(calPair.Key)) continue;
			    bool isChecked = _settings.GoogleCalendarsChecked.Contains(calPair.Key);
				lstCalendars.Items.Add(calPair.Value.Key, isChecked);
                _allGoogleCals.Add(calPair.Key, new OneCalendar(calPair.Key, calPair.Value.Key) { LotusTimeFinish = calPair.Value.Value });
			    // The default and move-to combos offer only calendars that are checked and not
			    // read-only; a saved default that fails this test is left unselected.
			    if (isChecked && !_settings.GoogleCalendarsReadOnly.Contains(calPair.Key)){
					combDefCal.Items.Add(calPair.Value.Key); cbActionToCalendar.Items.Add(calPair.Value.Key);
					if (calPair.Key == _settings.GoogleDefCalendar ) combDefCal.SelectedItem = calPair.Value.Key;
					if (calPair.Key == _settings.ActionMoveToCalendar ) cbActionToCalendar.SelectedItem = calPair.Value.Key;
				}
			}
			
		}

		#region helpers

		/// <summary>
		/// Shows only the panel stored in the selected node's Tag by hiding each entry in _panels
		/// that is not that panel, then redraws it.
		/// </summary>
		private void treeSettings_AfterSelect(object sender, TreeViewEventArgs e)
		{
			for(int i = 0; i < _panels.Count; i++)
				_panels[i].Visible = (_panels[i] == (Control)e.Node.Tag);
			(e.Node.Tag as Panel).Visible =true;
			(e.Node.Tag as Panel).Refresh();
		}

		/// <summary>
		/// Opens the section key that LoadPanels validated, once the form is loading.
		/// </summary>
		private void SettingsForm_Load(object sender, EventArgs e)
		{
		    SelectPanel(_panelToOpen);
		}

        /// <summary>
        /// Depth-first search that checks the node's own panel Tag before its children; when
        /// several panels share a tag, a parent beats its children and earlier siblings beat later
        /// ones.
        /// </summary>
        private TreeNode FindNodeByName(TreeNode node, string nodeName)
        {
            Panel pan = node.Tag as Panel;
            if (pan != null)
            {
                if (pan.Tag.ToString() == nodeName) return node;
            }
            foreach (TreeNode n in node.Nodes)
            {
                TreeNode nNode = FindNodeByName(n, nodeName);
                if (nNode != null) return nNode;
            }
            return null;
        }

        /// <summary>
        /// Searches each root in order and selects the first match; setting SelectedNode raises
        /// AfterSelect, which switches the visible panel.
        /// </summary>
        private void SelectPanel(string panel)
        {
            TreeNode goodNode = null;
            foreach (TreeNode treeNode in treeSettings.Nodes)
            {
                goodNode = FindNodeByName(treeNode, panel);
                if (goodNode != null)
                {
                    treeSettings.SelectedNode = goodNode;
                    break;
                }
            }
		    // The privacy handlers run whether or not a node was found, so the Google
		    // default-privacy controls are brought in line with their boxes.
		    cbPrivGdef_CheckedChanged(null, null);
            cbPrivGdefAlarm_CheckedChanged(null, null);
        }

		private void btnLotusIdFile_Click(object sender, EventArgs e)
		{
		    OpenFileDialog dialog = new OpenFileDialog();
		    dialog.Title = Lang.F4_Sett_1Gen3Ln_selectIdFile;
		    dialog.Filter = Lang.F4_Sett_1Gen3Ln_lotusSelectIdFileFilter;
		    if (dialog.ShowDialog() == DialogResult.OK)
		        txtLotusIdFile.Text = dialog.FileName;
		    // The Notes user text is cleared even when the dialog is cancelled.
		    txtNotesUser.Text = "";
		}

		/// <summary>
		/// The interval and schedule button are usable only while automatic sync is on.
		/// </summary>
		private void chkSyncAuto_CheckedChanged(object sender, EventArgs e)
		{
			numSyncInterval.Enabled = btnAutoRunSched.Enabled = chkSyncAuto.Checked;
		}

		/// <summary>
		/// Copies the controls back into the given settings; returning false means proxy input was
		/// rejected, and the fields assigned before that check are already written.
		/// </summary>
		private bool GetFormDataToSettings(Settings settings)
		{
			settings.Language = GetCurrLanguage();
			settings.IsLocalDb = rbLocal.Checked;
			settings.LotusServer = txtLotusServer.Text;
			settings.LotusDatabase = txtLotusDatabase.Text;
			settings.LotusAuthByEtoken = cbLotusAuthEtoken.Checked;
			settings.LotusIdFile = txtLotusIdFile.Text;
			settings.LotusPasswd = txtLotusPasswd.Text;

			settings.GoogleOAuthUseDefault = cbGoogleClientIdUseDefault.Checked;
			// Google credentials and user are trimmed, so surrounding spaces pasted into the boxes
			// are not saved.
			settings.GoogleClientId = txtGoogleClientID.Text.Trim();
		    settings.GoogleClientSecret = txtGoogleClientSecret.Text.Trim();
			settings.GoogleUser = txtGoogleUser.Text.Trim();

			settings.AutoStart = chkAutoStart.Checked;
			settings.MinimizeOnStart = chkMinimizeOnStart.Checked;
			settings.AutoSync = chkSyncAuto.Checked;
			settings.AutoSyncInterval = (int)numSyncInterval.Value;
			settings.MinimizeOnClose = chkMinimizeOnClose.Checked;
			settings.ShowBallonAfterSync = cbShowBallonAfterSync.Checked;
			settings.RestartAldemexAfterSync = cbRestartAfterSync.Checked;

			if (!CheckProxy(settings))
				return false;

			settings.CleanOldLogs = cbCleanOldLogs.Checked;
			int tempInt;
            // Text that does not parse as an integer keeps the previous day count instead of
            // saving zero.
            if (int.TryParse(tbCleanOldLogs.Text, out tempInt)) settings.CleanOldLogsDays = tempInt;
			settings.CleanOldBackups = cbCleanOldBackups.Checked;
			if (int.TryParse(tbCleanOldBackups.Text, out tempInt)) settings.CleanOldBackupsDays = tempInt;

			settings.UseCurrentIdFile = rbCurentIdFile.Checked;
			// Radio state maps back to 6, 8 or 0, the same codes ApplySettings reads.
			settings.InteropVersion = rbInterop6.Checked ? 6 : rbInterop8.Checked ? 8 : 0;

			settings.UseSsl = cbSsl.Checked;

			settings.CheckUpdateDaily = cbCheckDaily.Checked;
			settings.CheckUpdateStartup = cbCheckOnStartup.Checked;

			settings.LicNotifyExpired = cbLicNotifYes.Checked;
            if (int.TryParse(tbLicNotifDays.Text, out tempInt)) settings.LicNotifyExpiredDays = tempInt;

			settings.OneWayRestore = cbOneWayRestore.Checked;
            settings.CalendarSyncRemovedEvents = cbSyncRemovedEvents.Checked;

			settings.CalendarEnabledComp = cbCalEnabled.Checked;
			settings.SyncMode = GetCalendSelectedSyncMode();

			// Calendars are rebuilt from the list and combo state through helpers, so the default
			// calendar is read from combDefCal's selection.
			settings.GoogleCalendarsAll = GetAllCalendars();
		    settings.GoogleCalendarsChecked = GetCheckedCals();
		    settings.GoogleDefCalendar = GetSelectedCal(combDefCal);
			settings.StoreGcalInCategs = chStoreInCateg.Checked;

		    settings.TrayIconDblClickRun = rbTrayDblClickRun.Checked;
		    settings.DisableBalloonOnNetworkErrors = !cbNetworkBaloon.Checked;
		    settings.DisableBalloonOnNotesUnavailable = !cbNotesBaloon.Checked;

		    // Policy is read from the form's own _settings, not the argument; a field that policy
		    // locks keeps its saved value, so a stored true stays true although SetPrivacy showed
		    // the box unticked.
		    if (_settings.Policy.EnabledToGoogle(SettingsPolicy.PrivType.Subj)) settings.SyncLnSubject = cbPrivLnSubject.Checked;
		    if (_settings.Policy.EnabledToGoogle(SettingsPolicy.PrivType.Body)) settings.SyncLnBody = cbPrivLnBody.Checked;
		    if (_settings.Policy.EnabledToGoogle(SettingsPolicy.PrivType.Users)) settings.SyncLnParticipants = cbPrivLnParticipants.Checked;
		    if (_settings.Policy.EnabledToGoogle(SettingsPolicy.PrivType.Where)) settings.SyncLnLocation = cbPrivLnLocation.Checked;
		    if (_settings.Policy.EnabledToGoogle(SettingsPolicy.PrivType.Where)) settings.SyncLnRooms = cbPrivLnRooms.Checked;
		    if (_settings.Policy.EnabledToGoogle(SettingsPolicy.PrivType.Where)) settings.SyncLnResources = cbPrivLnResources.Checked;

		    if (_settings.Policy.EnabledToLotus(SettingsPolicy.PrivType.Subj)) settings.SyncGoogleSubject = cbPrivGcSubject.Checked;
		    if (_settings.Policy.EnabledToLotus(SettingsPolicy.PrivType.Body)) settings.SyncGoogleBody = cbPrivGcBody.Checked;
		    if (_settings.Policy.EnabledToLotus(SettingsPolicy.PrivType.Users)) settings.SyncGoogleParticipants = cbPrivGcParticipants.Checked;
		    if (_settings.Policy.EnabledToLotus(SettingsPolicy.PrivType.Where)) settings.SyncGoogleWhere = cbPrivGcWhere.Checked;

		    settings.SyncPrivGdefPrivate = cbPrivGdefPrivate.Checked;
            settings.SyncPrivGdefDefaultVis = cbPrivGdefDefaultVis.Checked;
		    settings.SyncPrivGdefSee = cbPrivGdefSee.Checked;
		    settings.SyncPrivGdefInvite = cbPrivGdefInvite.Checked;
		    settings.SyncPrivGdefEdit = cbPrivGdefEdit.Checked;
		    settings.SyncPrivGdefAlarm = cbPrivGdefAlarm.Checked;
		    settings.UseSms = cbUseSms.Checked;
            settings.LotusExcludeSubscriptions = cbExcludeSubscriptions.Checked;
		    // The Public check stands apart from the else-if chain; with no radio checked, the
		    // saved privacy type is left unchanged.
		    if (rbPrivLdefDefault.Checked) settings.SyncPrivLdefPrivType = LotusPrivPrivateType.Default;
		    else if (rbPrivLdefPrivate.Checked) settings.SyncPrivLdefPrivType = LotusPrivPrivateType.Private;
            if (rbPrivLdefPublic.Checked) settings.SyncPrivLdefPrivType = LotusPrivPrivateType.Public;

			// Contacts, tasks and notebook are written last, after the proxy check has already
			// passed.
			SaveContacts(settings);
			SaveTasks(settings);
			SaveNotebook(settings);

			return true;
		}
		#endregion helpers
		# endregion Implementation
	}
}
