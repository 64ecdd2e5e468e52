/*
 * Handles the settings dialog's events. It reads and checks the form controls into the shared
 * _settings object, keeps linked controls in step and runs licence activation. btnOK_Click is the
 * commit path: GetFormDataToSettings and _formValidator run first, then separate checks for
 * calendar, contacts and tasks. Only when all three pass are the date limits and removal action
 * written, the settings saved and the form closed with OK. CheckProxy copies the proxy controls
 * into a Settings before Google calendars are fetched, and the isCbUpdating flag stops the paired
 * server/local radio handlers from re-entering each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Lotus = ValbeRix.Domino;
using ValbeRix;
using ValbeRix.Utils;

namespace AldeMex
{
	public partial class SettingsForm : Form, IThreadHelper
	{
		#region Methods
		/// <summary>
		/// The three area flags are computed one after another without returning early, so a single
		/// click can show up to three warnings; the two early returns above them stop before any
		/// area check runs.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			// A false result aborts before Save is reached, so nothing is persisted.
			if (!GetFormDataToSettings(_settings)) return;

			if (!_formValidator.Validate()) return;

			//проверка доступности календаря для управления и только в случае этой операции
			bool okCal = false;
			// A disabled calendar component counts as passing and its checks are skipped.
			if (!_settings.CalendarEnabledComp)
				okCal = true;
			else
			{
				// The calendar list was loaded for a different account than the current
				// GoogleAccount, so the user must refresh it before the selections mean anything.
				if (_settings.GoogleCalendarEmail != _settings.GoogleAccount)
					MessageBox.Show(string.Format(Lang.F4_Sett_2Cal2Goo_msgNeedUpdateCalsList, _settings.GoogleAccount), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				else if (_settings.GoogleDefCalendar == "")
					MessageBox.Show(Lang.F4_Sett_2Cal2Goo_msgDefCalNotSelected, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				else
				{
					Int32 iVal;
					// Here the day counts only have to parse as non-negative integers; they are
					// stored later, once all areas pass. The Validating handlers below already
					// turn text outside 0 to 366 into "0".
					if (!Int32.TryParse(tbLimitFrom.Text, out iVal) || iVal < 0)
						MessageBox.Show(Lang.F4_Sett_2Cal1_dateLimitedFromMsg, Lang.F4_Sett_2Cal1_dateLimitedFromMsgCapt, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					else if (!Int32.TryParse(tbLimitTo.Text, out iVal) || iVal < 0)
						MessageBox.Show(Lang.F4_Sett_2Cal1_dateLimitedToMsg, Lang.F4_Sett_2Cal1_dateLimitedToMsgCapt, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					else if (rbActionMoveToOther.Checked && cbActionToCalendar.SelectedItem == null)
						MessageBox.Show(Lang.F4_Sett_2Cal2Goo_msgTaregetCalIsNotDefined, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					else
						okCal = true;
				}
			}

			//проверка доступности адресной книжки
			bool okCont = false;
			if (!_settings.ContEnabledComp)
				okCont = true;
			else
			{
				// When all contact categories are synced the category list is not used, so an
				// account mismatch matters only if ContCategsAll is false.
				if (!_settings.ContCategsAll && _settings.GoogleContactsEmail != _settings.GoogleAccount)
					MessageBox.Show(string.Format(Lang.F4_Sett_2Cal2Goo_msgNeedUpdateContCats, _settings.GoogleAccount), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				else
					okCont = true;
			}

			//проверка доступности календаря для задач
			bool okTasks = false;
			if (!_settings.TskEnabledComp)
				okTasks = true;
			else
			{
				// A null or empty default task list fails the same way.
				if (string.IsNullOrEmpty(_settings.TskGoogleGroupDef2))
					MessageBox.Show(Lang.F4_Sett_4Tsk3Goo_msgDefTasksListNotSelected, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				else if (rbTskActGrpMoveToOther.Checked && cbActGrpToTasks.SelectedItem == null)
					MessageBox.Show(Lang.F4_Sett_4Tsk3Goo_msgTaregetTasksListIsNotDefined, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				else
					okTasks = true;
			}

			if (okCal & okCont & okTasks)
			{
				// Date limits are written only outside trial mode; a trial leaves the stored
				// limits unchanged. Zero switches a limit off: "30" gives DateLimitedFrom 30 and
				// DateLimitedFromYes true, while "0" gives false.
				if (!_settings.IsTrial)
				{
					_settings.DateLimitedFrom = StringUtils.ParseInt(tbLimitFrom.Text);
					_settings.DateLimitedFromYes = _settings.DateLimitedFrom > 0;
					_settings.DateLimitedTo = StringUtils.ParseInt(tbLimitTo.Text);
					_settings.DateLimitedToYes = _settings.DateLimitedTo > 0;
				}
				// If none of the three action radios is checked, ActionWhenCalRemoved keeps its
				// previous value.
				if(rbActionNotRemove.Checked) _settings.ActionWhenCalRemoved = ActionWhenGoogleCalRemoved.DoNothing;
				else if(rbActionMoveToOther.Checked) _settings.ActionWhenCalRemoved = ActionWhenGoogleCalRemoved.MoveToOtherCalendar;
				else if(rbActionRemove.Checked) _settings.ActionWhenCalRemoved = ActionWhenGoogleCalRemoved.Remove;
				// Stores the chosen calendar's key, or an empty string when nothing is selected or
				// no name matches.
				_settings.ActionMoveToCalendar = GetSelectedCal(cbActionToCalendar);
				// The checkbox is inverted: ticking join stores split as false.
				_settings.CalSplitRdateField = !cbCalJoinRdateField.Checked;
				_settings.ContSetupInitialized = true;
				_settings.TskSetupInitialized = true;
				_settings.NbSetupInitialized = true;

				_settings.ProxyMisconfig = null;

				_settings.Policy.UpdateSaved();
				_settings.Save();

				// OK tells the caller that the settings were accepted and saved.
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Copies the proxy controls into settings.Proxy and checks them along the way. On the
		/// first problem it switches to the "network" panel, warns, focuses the offending control
		/// where there is one and returns false. Fields assigned before the failure stay written.
		/// </summary>
		private bool CheckProxy(Settings settings)
		{
			if(rbProxyTypeNone.Checked) settings.Proxy.ProxyType = ProxyGoogleSettings.ProxyTypes.None;
			else if(rbProxyTypeIE.Checked) settings.Proxy.ProxyType = ProxyGoogleSettings.ProxyTypes.SystemDefault;
			else if(rbProxyTypeManual.Checked) settings.Proxy.ProxyType = ProxyGoogleSettings.ProxyTypes.Manual;
			else
			{
				SelectPanel("network");
				MessageBox.Show(Lang.F4_Sett_1Gen2Nw_settProxyDefineType, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			// The trimmed server name is written back to the textbox, so the user sees what gets
			// stored.
			tbProxyServer.Text = tbProxyServer.Text.Trim();
			if(settings.Proxy.ProxyType == ProxyGoogleSettings.ProxyTypes.Manual)
			{
				if(tbProxyServer.Text.Length < 1)
				{
					SelectPanel("network");
					MessageBox.Show(Lang.F4_Sett_1Gen2Nw_settProxyDefineServer, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					tbProxyServer.Focus();
					return false;
				}
				// The port has its own field, so "proxy:8080" is rejected and must be entered as
				// "proxy" with port 8080.
				if (tbProxyServer.Text.Contains(":"))
				{
					SelectPanel("network");
					MessageBox.Show(Lang.F4_Sett_1Gen2Nw_settProxyDefineCorrect, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					tbProxyServer.Focus();
					return false;
				}
			}
			// The server is stored for every proxy type but is checked only for Manual.
			settings.Proxy.ProxyServer = tbProxyServer.Text;
			
			Int32 port = 0;
			// A port is required only for Manual; for other types, text that does not parse leaves
			// ProxyPort unchanged.
			bool portParsed = Int32.TryParse(tbProxyPort.Text, out port);
			if(settings.Proxy.ProxyType == ProxyGoogleSettings.ProxyTypes.Manual)
			{
				if(!portParsed)
				{
					SelectPanel("network");
					MessageBox.Show(Lang.F4_Sett_1Gen2Nw_settProxyPort, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					tbProxyPort.Focus();
					return false;
				}
				if(port <= 0)
				{
					SelectPanel("network");
					MessageBox.Show(Lang.F4_Sett_1Gen2Nw_settProxyPortPositive, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					tbProxyPort.Focus();
					return false;
				}
			}
			// For example, empty port text with type None keeps the old ProxyPort, while "3128"
			// stores 3128 whatever the type.
			settings.Proxy.ProxyPort = portParsed ? port : settings.Proxy.ProxyPort;

			// This test uses only the checkbox's Checked state, whatever its Enabled state.
			if(cbUserProxAuth.Checked && tbProxyUsername.Text == "")
			{
				SelectPanel("network");
				MessageBox.Show(Lang.F4_Sett_1Gen2Nw_settProxyUn, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				tbProxyUsername.Focus();
				return false;
			}
			
			settings.Proxy.ProxyUser = tbProxyUsername.Text;
			settings.Proxy.ProxyPassword = tbProxyPassword.Text;
			settings.Proxy.ProxyUseAuth = cbUserProxAuth.Checked;

			return true;
		}

		/// <summary>
		/// Matches by display name, so when two calendars share a name the first one met in
		/// _allGoogleCals wins; no selection or no match returns an empty string.
		/// </summary>
		private string GetSelectedCal(ComboBox cb)
		{
			foreach (KeyValuePair<string, OneCalendar> gCal in _allGoogleCals)
			{
				if ((string)cb.SelectedItem == gCal.Value.CalName)
				{
					return gCal.Key;
				}
			}
			return "";
		}

		/// <summary>
		/// Pairs every known calendar's key with its name and LotusTimeFinish, in dictionary
		/// enumeration order.
		/// </summary>
		private List<AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>>> GetAllCalendars()
		{
			List<AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>>> l = new List<AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>>>();
			foreach (KeyValuePair<string, OneCalendar> gCal in _allGoogleCals)
			{
				l.Add(new AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>>(gCal.Key, new AldeMexKeyValuePair<string, DateTime>(gCal.Value.CalName, gCal.Value.LotusTimeFinish)));
			}
			return l;
		}

		/// <summary>
		/// Returns keys for every checked name; a name shared by several calendars adds all of
		/// their keys.
		/// </summary>
		private List<string> GetCheckedCals()
		{
			
			List<string> l = new List<string>();
			foreach (string s in lstCalendars.CheckedItems)
			{
				foreach (KeyValuePair<string, OneCalendar> gCal in _allGoogleCals)
				{
					if (s == gCal.Value.CalName)
						l.Add(gCal.Key);
				}

			}
			return l;
		}


		/// <summary>
		/// Fires both when the radio becomes checked and when it is cleared; unchecked one-way is
		/// treated as two-way.
		/// </summary>
		private void rbOneWay_CheckedChanged(object sender, EventArgs e)
		{
			if (rbOneWay.Checked)
				UpdateCalendSyncMode(SyncMode.OneWayGoogleToLotus);
			else
				UpdateCalendSyncMode(SyncMode.TwoWayLotusToGoogle);
		}

		private void rbMode_CheckedChanged(object sender, EventArgs e)
		{
			UpdateCalendarSyncModeDesc();
		}

		/// <summary>
		/// Shows a wait caption and disables the button while the fetch runs on the UI thread, then
		/// restores the original text. The fetch is attempted only if the proxy settings pass
		/// CheckProxy.
		/// </summary>
		private void btnGetCalendars_Click(object sender, EventArgs e)
		{
			Button b = btnGetCalendars;
			string s = b.Text;
			b.Text = Lang.F4_Sett_2Cal2Goo_btnGetCalsPleaseWait;
			b.Enabled = false;

			if (CheckProxy(_settings)) UpdateGoogleCalendarsExt();

			b.Enabled = true;
			b.Text = s;
		}
		
		/// <summary>
		/// Rebuilds both target-calendar combo boxes from the checked calendars, leaving out
		/// read-only ones. It then re-selects the previous choices by name.
		/// </summary>
		private void lstCalendars_SelectedIndexChanged(object sender, EventArgs e)
		{
			string selDefCalendar = "";
			string selActCalendar = "";
			if (combDefCal.SelectedItem != null) selDefCalendar = combDefCal.SelectedItem.ToString();
			if (cbActionToCalendar.SelectedItem != null) selActCalendar = cbActionToCalendar.SelectedItem.ToString();
			combDefCal.Items.Clear();
			cbActionToCalendar.Items.Clear();
			foreach (string s in lstCalendars.CheckedItems)
			{
				// True here means the calendar is NOT in the read-only list and may be offered.
				bool isWritable = true;
				// A name that matches several calendars is left out if any one of them is
				// read-only.
				foreach (KeyValuePair<string, OneCalendar> gCal in _allGoogleCals)
				{
					if (gCal.Value.CalName == s && _settings.GoogleCalendarsReadOnly.Contains(gCal.Key))
					{
						isWritable = false;
						break;
					}
				}
				if (isWritable)
				{
					combDefCal.Items.Add(s);
					cbActionToCalendar.Items.Add(s);
				}
			}
			if (selDefCalendar != "") combDefCal.SelectedItem = selDefCalendar;
			if (selActCalendar != "") cbActionToCalendar.SelectedItem = selActCalendar;
		}

		/// <summary>
		/// The calendar and task sections share one server/local choice. The isCbUpdating guard
		/// stops the mirrored assignment from calling back into rbTskServer_CheckedChanged and
		/// bouncing between the two handlers.
		/// </summary>
		private void rbServer_CheckedChanged(object sender, EventArgs e)
		{
			txtLotusServer.Visible = rbServer.Checked;
			tbLotusLocal.Visible = !rbServer.Checked;
			if (!isCbUpdating)
			{
				isCbUpdating = true;
				rbTskServer.Checked = rbServer.Checked;
				rbTskLocal.Checked = rbLocal.Checked;
				isCbUpdating = false;
			}

		}

		/// <summary>
		/// Mirror of rbServer_CheckedChanged for the task section, guarded by the same flag.
		/// </summary>
		private void rbTskServer_CheckedChanged(object sender, EventArgs e)
		{
            txtTskLotusServer.Visible = rbTskServer.Checked;
            tbTskLotusLocal.Visible = !rbTskServer.Checked;
            if (!isCbUpdating)
            {
                isCbUpdating = true;
                rbServer.Checked = rbTskServer.Checked;
                rbLocal.Checked = rbTskLocal.Checked;
                isCbUpdating = false;
            }
		}

		private void rbCurentIdFile_CheckedChanged(object sender, EventArgs e)
		{
			ChangeIDSettings();
		}

		private void rbDefinedIdFile_CheckedChanged(object sender, EventArgs e)
		{
			ChangeIDSettings();
		}

		/// <summary>
		/// The displayed user belonged to the previous ID source, so it is cleared;
		/// btnRefreshUsername_Click fills it again.
		/// </summary>
		private void ChangeIDSettings()
		{
			txtLotusIdFile.Visible = btnLotusIdFile.Visible = rbDefinedIdFile.Checked;
			lblCurrentIdFile.Visible = !rbDefinedIdFile.Checked;
			txtNotesUser.Text = "";
			if (rbDefinedIdFile.Checked) tbIdFikeDescr.Text = Lang.F4_Sett_1Gen3Ln_idSettDefinedFileDescr;
			else tbIdFikeDescr.Text = Lang.F4_Sett_1Gen3Ln_idSettCurrFileDescr;
		}

		private void rbAction_CheckedChanged(object sender, EventArgs e)
		{
			cbActionToCalendar.Enabled = rbActionMoveToOther.Checked;
		}

		/// <summary>
		/// Quietly resets the text to "0" when it is not an unsigned integer or exceeds 366: "400"
		/// and "-5" both become "0", while "30" is kept. e.Cancel is never set, so focus can always
		/// leave.
		/// </summary>
		private void tbLimitFrom_Validating(object sender, CancelEventArgs e)
		{
			UInt32 val;
			if (!UInt32.TryParse(tbLimitFrom.Text, out val))
			{
				tbLimitFrom.Text = "0";
			}
			else if (val > 366)
				tbLimitFrom.Text = "0";
		}

		private void tbLimitTo_Validating(object sender, CancelEventArgs e)
		{
			UInt32 val;
			if (!UInt32.TryParse(tbLimitTo.Text, out val))
			{
				tbLimitTo.Text = "0";
			}
			else if (val > 366)
				tbLimitTo.Text = "0";
		}

		/// <summary>
		/// Checks for updates with a separate Settings from PrepareSettings; null means the form
		/// data was rejected and no check runs. The finally block re-enables the button on every
		/// path, the early return included.
		/// </summary>
		private void btnCheckUpdate_Click(object sender, EventArgs e)
		{
			btnCheckUpdate.Enabled = false;
			try
			{
				Settings settings = PrepareSettings();
				if (settings == null) return; // ошибка, выход

				settings.Language = GetCurrLanguage();

				AutoUpdate.CheckForUpdate(this, true, settings);

				// The timestamp is read from _settings, not from the prepared copy.
				lbLastCheckUpdate.Text = string.Format(Lang.F4_Sett_1Gen5Upd_lastCheckedAt, _settings.CheckUpdateLast);
			}
			finally
			{
				btnCheckUpdate.Enabled = true;
			}
		}

		/// <summary>
		/// Records the trimmed account text in _googleUser when the box gains focus.
		/// </summary>
		private void txtGoogleUser_Enter(object sender, EventArgs e)
		{
			TextBox tb = sender as TextBox;
			if (tb == null) return;
			this._googleUser = tb.Text.Trim();
		}

		private void txtGoogleUser_Validating(object sender, CancelEventArgs e)
		{
		}

		/// <summary>
		/// Ticking an item with the mouse also rebuilds the target combos by reusing the selection
		/// handler.
		/// </summary>
		private void lstCalendars_MouseUp(object sender, MouseEventArgs e)
		{
			lstCalendars_SelectedIndexChanged(sender, e);
		}

		/// <summary>
		/// Stores the cleaned key in _settings and refreshes the licence panel on every edit.
		/// </summary>
		private void tbSerial_TextChanged(object sender, EventArgs e)
		{
			//strip unneeded char
			txtSerial.Text = txtSerial.Text.Trim().Replace("\r", "").Replace("\n", "").Replace("\t", "");
			_settings.SerialKey = txtSerial.Text;
			CheckKey();
		}

		private void CheckKey()
		{
			UpdateActivationFields(_settings);
		}

		/// <summary>
		/// Congratulates only when the key has really left trial mode, adding the expiry date for
		/// time-limited licences; the licence fields are refreshed either way.
		/// </summary>
		private void SuccessfulActivation()
		{
			if (!_settings.IsTrial)
			{
				log.InfoFormat(Lang.F4_Sett_1Gen6Act_actActivated, _settings.SerialKey);
				MessageBox.Show(this, Lang.F4_Sett_1Gen6Act_actCongratulation + (!_settings.IsLicenseTimeLimited ? "" : String.Format(" " + Lang.F4_Sett_1Gen6Act_NotifExpireText, _settings.LicenseUntilDate.ToShortDateString())), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			UpdateActivationFields(_settings);
		}

		/// <summary>
		/// Builds the licence panel from trial and expiry state; expired means time-limited with
		/// LicenseUntilDate before now, for example yesterday. Trial and expired both get the
		/// warning header. Buying and editing the serial stay available for trial and time-limited
		/// licences; a permanent licence makes the serial read-only.
		/// </summary>
		private void UpdateActivationFields(Settings settings)
		{
			bool isTrial = settings.IsTrial;
			bool isRegTimeLimited = settings.IsLicenseTimeLimited;
			bool isExpired = (isRegTimeLimited && settings.LicenseUntilDate < DateTime.Now);

			lbNoticeHeader.Text = (isTrial || isExpired) ? Lang.F4_Sett_1Gen6Act_warning : Lang.F4_Sett_1Gen6Act_activated;
			if(isTrial)
				lbNoticeBody.Text = Lang.F4_Sett_1Gen6Act_actNotice;
			else if (isExpired)
				lbNoticeBody.Text = string.Format("{0} ({1})", Lang.F4_Sett_1Gen6Act_actKeyExpired, settings.LicenseUntilDate.ToShortDateString());
			else
				lbNoticeBody.Text = Lang.F4_Sett_1Gen6Act_actNoticeRegistered + (!isRegTimeLimited ? "" : (Environment.NewLine + String.Format(Lang.F4_Sett_1Gen6Act_NotifExpireText, settings.LicenseUntilDate.ToShortDateString())));

			bool isBuyVisible = isTrial || isRegTimeLimited;
			btnRegister.Enabled = isBuyVisible;
			linkBuyNow.Visible = isBuyVisible;
			txtSerial.ReadOnly = !isBuyVisible;
			ShowRegisterFields(false);

			refreshLicNotifyFields(settings);
		}

		/// <summary>
		/// A user name is needed before activating; if it is empty, btnRefreshUsername_Click tries
		/// to fetch it, and the method returns silently if it is still empty.
		/// </summary>
		private void btnActivate_Click(object sender, EventArgs e)
		{
			try
			{
				if (string.IsNullOrEmpty(_settings.NotesUser)) btnRefreshUsername_Click(sender, e);
				if (string.IsNullOrEmpty(_settings.NotesUser)) return;

				if (!GetFormDataToSettings(_settings)) return;
				
				try
				{
					// The first attempt passes true twice. On an SSL authentication failure the
					// user can retry with the second argument false, or cancel and have the system
					// open an update page. SuccessfulActivation runs after either choice, and
					// other WebExceptions are rethrown to the outer handlers.
					_settings.Activate(true, true);
				}
				catch (System.Net.WebException myEx)
				{
					if (myEx.InnerException is System.Security.Authentication.AuthenticationException)
					{
						DialogResult res = MessageBox.Show(this, Lang.F4_Sett_1Gen6Act_actSslError, Lang.Title, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
						switch (res)
						{
							case DialogResult.OK:
								_settings.Activate(true, false);
								break;
							case DialogResult.Cancel:
								System.Diagnostics.Process.Start(@"http://windowsupdate.microsoft.com");
								break;
						}
					}
					else throw;
				}

				SuccessfulActivation();
			}
			catch (BadKeyException)
			{
				MessageBox.Show(this, Lang.F4_Sett_1Gen6Act_actBadKey, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch (KeyRevokedException)
			{
				MessageBox.Show(this, Lang.F4_Sett_1Gen6Act_actKeyRevoked, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch (BadUserException)
			{
				MessageBox.Show(this, Lang.F4_Sett_1Gen6Act_actKeyBadUser, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch (LicensePeriodExpiredException ex)
			{
				MessageBox.Show(this, ex.ToString(), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch (System.Net.WebException)
			{
				// On a network failure the manual registration fields are shown and the activation
				// URL can be opened in a browser; declining hides the fields again.
				ShowRegisterFields(true);
				if (DialogResult.OK == MessageBox.Show(Lang.F4_Sett_1Gen6Act_QuestOpenBrows, Lang.Title, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk))
				{
					txtLicKey.Focus();
					System.Diagnostics.Process.Start(Activation.GetActivationUrl(_settings, false));
				}
				else
					ShowRegisterFields(false);
			}
			catch (Exception ex)
			{
				MessageBox.Show(Lang.F4_Sett_1Gen6Act_actCantActivate, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				log.InfoFormat(Lang.F4_Sett_1Gen6Act_MsgActException + ": {0}", ex.Message);
				log.DebugFormat(Lang.F4_Sett_1Gen6Act_MsgActException + ": {0}", ex.ToString());
			}
		}

		private void btnBuy_Click(object sender, EventArgs e)
		{
			System.Diagnostics.Process.Start(Lang.Sett_BuyNowUrl);
		}

		/// <summary>
		/// Pushes the current credentials into _settings, prompts for a password only when needed,
		/// then connects to read NotesUser. An ActivationException is retried once unless the user
		/// is corporate with an organisation set; any other error ends in a message and log
		/// entries.
		/// </summary>
		private void btnRefreshUsername_Click(object sender, EventArgs e)
		{
			try
			{
				txtNotesUser.Text = "";
				_settings.LotusAuthByEtoken = cbLotusAuthEtoken.Checked;
				_settings.LotusIdFile = txtLotusIdFile.Text;
				_settings.LotusPasswd = txtLotusPasswd.Text;
				_settings.UseCurrentIdFile = rbCurentIdFile.Checked;

				// Captured after the textbox value is assigned, so the comparison below shows
				// whether the prompt supplied a different password.
				string oldPass = _settings.LotusPasswd;

				// запрашиваем пароль неявно, чтобы не устраивать диалог при ненужном запросе
				PromptPasswordForm.Prompt(this, _settings, false);

				if (!string.IsNullOrEmpty(_settings.LotusPasswd) && _settings.LotusPasswd != oldPass)
					txtLotusPasswd.Text = _settings.LotusPasswd; // обновляем диалог, если пароль устранен отдельно

				try
				{
					LotusHelper.ConnectLotusNotes(_settings);
				}
				catch (ValbeRix.ActivationException)
				{
					if (!_settings.Policy.IsCorporateUser || string.IsNullOrEmpty(_settings.NotesUserOrganization))
						LotusHelper.ConnectLotusNotes(_settings);
				}

				// Shows the user and key read during the connection and refreshes the licence
				// state.
				txtNotesUser.Text = _settings.NotesUser;
				txtSerial.Text = _settings.SerialKey;
				CheckKey();
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format(Lang.F4_Sett_1Gen3Ln_lotusConnectError, ex.Message), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				log.Error(ex.Message);
				log.Debug(ex.ToString());
			}
		}

		private void pnlRegistration_VisibleChanged(object sender, EventArgs e)
		{
			CheckKey();
		}

		/// <summary>
		/// Any password edit closes the current NotesSession.
		/// </summary>
		private void txtLotusPasswd_TextChanged(object sender, EventArgs e)
		{
			Lotus.NotesSession.CloseCurrent();
		}

		/// <summary>
		/// KeyPress filters typed characters only, allowing digits and backspace.
		/// </summary>
		private void numSyncInterval_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (!Char.IsDigit(e.KeyChar) && e.KeyChar != '\b') e.Handled = true;
		}

		private void linkBuyNow_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(Lang.Sett_BuyNowUrl);
		}

		/// <summary>
		/// If the About dialog reports Buy Now, selects the tree node whose Panel tag is
		/// "registration"; each node's Tag is cast to Panel.
		/// </summary>
		private void btnAbout_Click(object sender, EventArgs e)
		{
			bool buyNow = false;
			using (AboutForm frm = new AboutForm(_settings, false))
			{
				frm.ShowDialog();
				buyNow = frm.BuyNowClicked;
			}
			if (buyNow)
			{
				foreach (TreeNode node in treeSettings.Nodes)
				{
					if ((node.Tag as Panel).Tag as string == "registration") treeSettings.SelectedNode = node;
				}
			}
		}

		/// <summary>
		/// Ignore lets the caller tell a wizard request apart from OK and Cancel.
		/// </summary>
		private void btnWizard_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Ignore;
			this.Close();
		}

		private void txtNotesUser_TextChanged(object sender, EventArgs e)
		{
			txtActCode.Text = _settings.ActivationCode;
		}

		private void SettingsForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape) this.Close();
		}

		/// <summary>
		/// Server and port are editable only for Manual, and authentication is offered for Manual
		/// and system default. Username and password need authentication both enabled and ticked.
		/// </summary>
		private void ChangeProxyTypeAndAuth()
		{
			bool onManual = rbProxyTypeManual.Checked;
			tbProxyServer.Enabled = tbProxyPort.Enabled = onManual;

			bool onManOrIE = onManual || rbProxyTypeIE.Checked;
			cbUserProxAuth.Enabled = onManOrIE;

			bool isAuthEnabled = cbUserProxAuth.Enabled && cbUserProxAuth.Checked;
			tbProxyUsername.Enabled = tbProxyPassword.Enabled = isAuthEnabled;
		}

		private void tbProxyPort_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (!Char.IsDigit(e.KeyChar) && e.KeyChar != '\b') e.Handled = true;
		}

		private void rbProxyTypeNone_CheckedChanged(object sender, EventArgs e)
		{
			ChangeProxyTypeAndAuth();
		}

		private void rbProxyTypeSystemDefault_CheckedChanged(object sender, EventArgs e)
		{
			ChangeProxyTypeAndAuth();
		}

		private void rbProxyTypeIE_CheckedChanged(object sender, EventArgs e)
		{
			ChangeProxyTypeAndAuth();
		}

		private void rbProxyTypeManual_CheckedChanged(object sender, EventArgs e)
		{
			ChangeProxyTypeAndAuth();
		}

		private void cbUserProxAuth_CheckedChanged(object sender, EventArgs e)
		{
			ChangeProxyTypeAndAuth();
		}

		/// <summary>
		/// Ticking location also ticks and enables resources and rooms; unticking clears and
		/// disables them.
		/// </summary>
		private void cbPrivLnLocation_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox cb = sender as CheckBox;
			if (cb == null) return;
			cbPrivLnResources.Enabled = cbPrivLnResources.Checked = cb.Checked;
			cbPrivLnRooms.Enabled = cbPrivLnRooms.Checked = cb.Checked;
		}

		/// <summary>
		/// Edit implies invite and see, so while edit is ticked both are forced on and locked. Edit
		/// stays available only while invite and see are both ticked; clearing either one also
		/// clears edit.
		/// </summary>
		private void cbPrivGdef_CheckedChanged(object sender, EventArgs e)
		{
			if (cbPrivGdefEdit.Checked)
			{
				cbPrivGdefInvite.Checked = cbPrivGdefSee.Checked = true;
				cbPrivGdefInvite.Enabled = cbPrivGdefSee.Enabled = false;
			}
			else
				cbPrivGdefInvite.Enabled = cbPrivGdefSee.Enabled = true;

			if (cbPrivGdefInvite.Checked && cbPrivGdefSee.Checked)
				cbPrivGdefEdit.Enabled = true;
			else
				cbPrivGdefEdit.Enabled = cbPrivGdefEdit.Checked = false;
		}

		private void rbCont_CheckedChanged(object sender, EventArgs e)
		{
			UpdateContactSyncMode(null, false);
		}
        #endregion
    }
}
