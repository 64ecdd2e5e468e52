using System;
using System.Collections;
using ValbeRix;
#if SM
using Google.GData.AccessControl;
using Google.GData.Extensions;
#else
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Http;
using Google.Apis.Logging;
using Google.Apis.Services;
using ValbeRix.Google;
using ValbeRix.Google.Service;
#endif
using LotusUtils;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using ValbeRix.Utils;
using System.Threading.Tasks;
using System.Threading;
using Google.Apis.Util;
using ValbeRix.Tasks.API;
using ValbeRix.Contacs;
using ValbeRix.Tasks;

namespace AldeMex
{
    public partial class SettingsForm : Form ,IThreadHelper
	{
        
        private void UpdateContactSyncMode(SyncMode? mode, bool setExactly) {
            if (_isUpdateContactSyncMode) return;
            _isUpdateContactSyncMode = true;

            if (mode == null) {
                mode = GetContactSelectedSyncMode();
            }

            DisplaySyncDirectionFields(_settings, SyncType.Types.Contacts, rbContTwoWay, rbContOneWay, rbContOneWayLotus2Google,
                    rbContOneWayGoogle2Lotus);

            // One way or two way?
            switch (mode)
            {
                case SyncMode.OneWayGoogleToLotusIfOlder:
                case SyncMode.OneWayGoogleToLotus:
                case SyncMode.OneWayLotusToGoogle:
                case SyncMode.OneWayLotusToGoogleIfOlder:
                    rbContOneWay.Checked = true;
                    pnlContOneWay.Visible = true;
                    pnlContTwoWay.Visible = false;
                    cbContOneWayRestore.Visible = true;
                    break;
                default:
                    rbContTwoWay.Checked = true;
                    pnlContOneWay.Visible = false;
                    pnlContTwoWay.Visible = true;
                    cbContOneWayRestore.Visible = false;
                    break;
            }

            bool updateDirection = true;
            if (!setExactly ) updateDirection = ((mode == SyncMode.OneWayGoogleToLotus || mode == SyncMode.OneWayGoogleToLotusIfOlder || mode == SyncMode.OneWayLotusToGoogle || mode == SyncMode.OneWayLotusToGoogleIfOlder) != (rbContOneWayGoogle2Lotus.Checked || rbContOneWayGoogle2Lotus.Checked || rbContOneWayLotus2Google.Checked || rbContOneWayLotus2Google.Checked));

            if (updateDirection)
                switch (mode)
                {
                    case SyncMode.OneWayGoogleToLotus:
                        rbContOneWayGoogle2Lotus.Checked = true;
                        rbContOneWayConflictAlways.Checked = true;
                        break;
                    case SyncMode.OneWayGoogleToLotusIfOlder:
                        rbContOneWayGoogle2Lotus.Checked = true;
                        rbContOneWayConflictIfOlder.Checked = true;
                        break;
                    case SyncMode.OneWayLotusToGoogle:
                        rbContOneWayLotus2Google.Checked = true;
                        rbContOneWayConflictAlways.Checked = true;
                        break;
                    case SyncMode.OneWayLotusToGoogleIfOlder:
                        rbContOneWayLotus2Google.Checked = true;
                        rbContOneWayConflictIfOlder.Checked = true;
                        break;
                    case SyncMode.TwoWayGoogleToLotus:
                        rbContTwoWayConflictGoogle.Checked = true;
                        break;
                    case SyncMode.TwoWayLotusToGoogle:
                        rbContTwoWayConflictLotus.Checked = true;
                        break;
                    case SyncMode.TwoWaySelectNewer:
                        rbContTwoWayConflictNewer.Checked = true;
                        break;
                }

            UpdateContactSyncModeDesc();

            grpContSyncMode.Enabled = pnlContOneWay.Enabled = pnlContTwoWay.Enabled = lblContSyncModeDesc.Enabled =
            cbContOneWayRestore.Enabled = cbContSkipEmpty.Enabled = cbContSyncRemovedCont.Enabled = cbContEnabled.Checked;
            if (cbContEnabled.Checked && !_settings.ContInitialized)
            {
                gbContFirstRun.Enabled = rbContactsMerge.Enabled = rbContactsLotusOverwrites.Enabled = rbContactsGoogleOverwrites.Enabled = true;
                if (rbContOneWay.Checked)
                {
                    if (rbContOneWayLotus2Google.Checked)
                    {
                        rbContactsGoogleOverwrites.Enabled = false;
                        if (rbContactsGoogleOverwrites.Checked) rbContactsLotusOverwrites.Checked = true;
                    }
                    else if (rbContOneWayGoogle2Lotus.Checked)
                    {
                        rbContactsLotusOverwrites.Enabled = false;
                        if (rbContactsLotusOverwrites.Checked) rbContactsGoogleOverwrites.Checked = true;
                    }
                }
            }
            else gbContFirstRun.Enabled = false;

            if (cbContEnabled.Checked)
            {
                _nodeConctacts.Expand();
            }
            else
            {
                _nodeConctacts.Collapse();
            }

            _isUpdateContactSyncMode = false;
        }
        private SyncMode GetContactSelectedSyncMode() {
            if (rbContOneWay.Checked)
            {
                if (rbContOneWayLotus2Google.Checked)
                {
                    if (rbContOneWayConflictAlways.Checked) return SyncMode.OneWayLotusToGoogle;
                    else return SyncMode.OneWayLotusToGoogleIfOlder;
                }
                else
                {
                    if (rbContOneWayConflictAlways.Checked) return SyncMode.OneWayGoogleToLotus;
                    else return SyncMode.OneWayGoogleToLotusIfOlder;
                }
            }
            else
            {
                if (rbContTwoWayConflictGoogle.Checked) return SyncMode.TwoWayGoogleToLotus;
                else if (rbContTwoWayConflictLotus.Checked) return SyncMode.TwoWayLotusToGoogle;
                else return SyncMode.TwoWaySelectNewer;
            }
        } 
        private void UpdateContactSyncModeDesc () {
            string desc = "";
            // Short Description
            switch (GetContactSelectedSyncMode()) {
                case SyncMode.TwoWaySelectNewer:
                    desc = Lang.F4_Sett_3Cont1_syncTwoWaySelectNewerDesc;
                    break;
                case SyncMode.TwoWayLotusToGoogle:
                    desc = Lang.F4_Sett_3Cont1_syncTwoWayLotusToGoogleDesc;
                    break;
                case SyncMode.TwoWayGoogleToLotus:
                    desc = Lang.F4_Sett_3Cont1_syncTwoWayGoogleToLotusDesc;
                    break;
                case SyncMode.OneWayLotusToGoogle:
                    desc = Lang.F4_Sett_3Cont1_syncOneWayLotusToGoogleDesc;
                    break;
                case SyncMode.OneWayGoogleToLotus:
                    desc = Lang.F4_Sett_3Cont1_syncOneWayGoogleToLotusDesc;
                    break;
                case SyncMode.OneWayGoogleToLotusIfOlder:
                    desc = Lang.F4_Sett_3Cont1_syncOneWayGoogleToLotusIfOlderDesc;
                    break;
                case SyncMode.OneWayLotusToGoogleIfOlder:
                    desc = Lang.F4_Sett_3Cont1_syncOneWayLotusToGoogleIfOlderDesc;
                    break;
            }
            lblContSyncModeDesc.Text = desc;
        }
        private void ShowContacts() {
            cbContEnabled.Enabled = _settings.Policy.ContEnabled;
            if (!_settings.Policy.ContEnabled) _nodeConctacts.ForeColor = Color.Gray;
            cbContEnabled.Checked = _settings.ContEnabledComp;
            cbContOneWayRestore.Checked = _settings.ContOneWayRestore;
            rbContactsMerge.Checked = _settings.ContFirstTimeMode == ContactsFirstTimeMode.Merge;
            rbContactsLotusOverwrites.Checked = _settings.ContFirstTimeMode == ContactsFirstTimeMode.LotusOverwrites;
            rbContactsGoogleOverwrites.Checked = _settings.ContFirstTimeMode == ContactsFirstTimeMode.GoogleOverwrites;
            cbContSyncRemovedCont.Checked = _settings.ContSyncRemovedEvents;
            cbContSkipEmpty.Checked = _settings.ContSkipEmpty;
            switch (_settings.ContGroupType)
            {
                case ContactsGroupType.Groups: rbContGrpTypeGroups.Checked = true; break;
                case ContactsGroupType.Both: rbContGrpTypeBoth.Checked = true; break;
                default: rbContGrpTypeCat.Checked = true; break;
            }
            cbContAllCategs.Checked = _settings.ContCategsAll;
            cbContSyncEmptyCateg.Checked = _settings.ContCategsSyncEmpty;
            cbContSyncNewCategs.Checked = _settings.ContCategsSyncNew;

            lstContCategs.Items.Clear();
            foreach (String catg in _settings.ContCategs) lstContCategs.Items.Add(catg, _settings.ContCategsSelected.Contains(catg));

            SetSystemCategs();
        }
        private void ShowContactsLotus() {
            switch (_settings.ConLotusDbType)
            {
                case AddrBookType.MailDatabase: rbContLotMailDb.Checked = true; break;
                case AddrBookType.ManualDatabase: rbContLotManualDb.Checked = true ; break;
                default: rbContLotMainPribAb.Checked = true; break;
            }
            rbContServer.Checked = !_settings.ContLotusIsLocalDb;
            rbContLocal.Checked = _settings.ContLotusIsLocalDb;
            txtContLotusServer.Text = _settings.ContLotusServer;
            txtContLotusDatabase.Text = _settings.ContLotusDatabase;
        }

        private void SaveContacts(Settings settings)
        {
            settings.ContEnabledComp = cbContEnabled.Checked;
            settings.ContOneWayRestore = cbContOneWayRestore.Checked;
            settings.ContSyncMode = GetContactSelectedSyncMode();
            settings.ContSkipEmpty= cbContSkipEmpty.Checked;
            settings.ContSyncRemovedEvents = cbContSyncRemovedCont.Checked;
            
            settings.ContGroupType = ContactsGroupType.Categories;
            
            settings.ContFirstTimeMode = rbContactsGoogleOverwrites.Checked ? ContactsFirstTimeMode.GoogleOverwrites : rbContactsLotusOverwrites.Checked ? ContactsFirstTimeMode.LotusOverwrites : ContactsFirstTimeMode.Merge;
            if (rbContLotMailDb.Checked) settings.ConLotusDbType = AddrBookType.MailDatabase;
            else if (rbContLotManualDb.Checked) settings.ConLotusDbType = AddrBookType.ManualDatabase;
            else settings.ConLotusDbType = AddrBookType.LocalMainAddressBook;
            settings.ContLotusIsLocalDb = rbContLocal.Checked;
            settings.ContLotusServer = txtContLotusServer.Text;
            settings.ContLotusDatabase = txtContLotusDatabase.Text;
            settings.ContCategsAll = cbContAllCategs.Checked;
            settings.ContCategsSyncEmpty = cbContSyncEmptyCateg.Checked;
            settings.ContCategsSyncNew = cbContSyncNewCategs.Checked;

            settings.ContCategs.Clear();
            foreach (string cg in lstContCategs.Items) settings.ContCategs.Add(cg);

            settings.ContCategsSelected.Clear();
            foreach (string selcg in lstContCategs.CheckedItems) settings.ContCategsSelected.Add(selcg);

            settings.ContCategsSystSelected.Clear();
        }

        private void ShowTasks()
        {
            cbTasksEnabled.Enabled = _settings.Policy.TskEnabled;
            if (!_settings.Policy.TskEnabled) _nodeTasks.ForeColor = Color.Gray;
            cbTasksEnabled.Checked = _settings.TskEnabledComp;
            tbTasksPassword.Text = _settings.TskGooglePasswd;
            if (_settings.TskConvertedToAldeMex5)
                lblTasksPassword.Enabled = tbTasksPassword.Enabled = lblTasksPwdDescr.Enabled = false;
            cbTasksOneWayRestore.Checked = _settings.TskOneWayRestore;
            cbTasksSkipEmpty.Checked = _settings.TskSkipEmpty;
            cbTasksSyncRemovedTasks.Checked = _settings.TskSyncRemovedTasks;
            cbTskSkipComplAgo.Checked = _settings.TskTskSkipComplAgo;
            tbTskSkipComplAgo.Text = _settings.TskTskSkipComplAgoDays.ToString();
            cbTskMarkLotusTaskPrivate.Checked = _settings.TskMarkLotusTaskPrivate;

            ShowGoogleTasksGroups();
        }

        private void ShowGoogleTasksGroups()
        {
            combDefTasksGroup.Items.Clear();
            cbActGrpToTasks.Items.Clear();
            lstTaskGroups.Items.Clear();
            if (_settings.TskGoogleGroups2 != null)
            {
                foreach (KeyValuePair<String, GoogleTasksGroup> kvTgroup in _settings.TskGoogleGroups2)
                {
                    bool bchecked = _settings.TskGoogleGroupChecked2.Contains(kvTgroup.Key);
                    lstTaskGroups.Items.Add(kvTgroup.Value.GroupName, bchecked);
                    if (bchecked)
                    {
                        combDefTasksGroup.Items.Add(kvTgroup.Value.GroupName);
                        cbActGrpToTasks.Items.Add(kvTgroup.Value.GroupName);
                        if (kvTgroup.Key == _settings.TskGoogleGroupDef2) combDefTasksGroup.Text = kvTgroup.Value.GroupName;
                        if (kvTgroup.Key == _settings.TskActGroupToCal2) cbActGrpToTasks.Text = kvTgroup.Value.GroupName;
                    }
                }
            }

            switch (_settings.TskActGroupRemoved)
            {
                case ActionWhenGoogleCalRemoved.DoNothing: rbTskActGrpNotRemove.Checked = true; break;
                case ActionWhenGoogleCalRemoved.MoveToOtherCalendar: rbTskActGrpMoveToOther.Checked = true; break;
                case ActionWhenGoogleCalRemoved.Remove: rbTskActGrpRemove.Checked = true; break;
            }
        }

        private void SaveTasks(Settings settings)
        {
            settings.TskEnabledComp = cbTasksEnabled.Checked;
            settings.TskSyncMode = GetTasksSelectedSyncMode();
            settings.TskGooglePasswd = tbTasksPassword.Text;
            settings.TskOneWayRestore = cbTasksOneWayRestore.Checked;
            settings.TskSkipEmpty = cbTasksSkipEmpty.Checked;
            settings.TskSyncRemovedTasks = cbTasksSyncRemovedTasks.Checked;
            settings.TskTskSkipComplAgo = cbTskSkipComplAgo.Checked;
            int i = settings.TskTskSkipComplAgoDays;
            int.TryParse(tbTskSkipComplAgo.Text, out i);
            settings.TskTskSkipComplAgoDays = i;
            settings.TskMarkLotusTaskPrivate = cbTskMarkLotusTaskPrivate.Checked;
            SaveTaskGroups(settings);
        }

        private void SaveTaskGroups(Settings settings)
        {
            settings.TskGoogleGroupChecked2 = new List<string>();
            settings.TskGoogleGroupDef2 = "";
            foreach (KeyValuePair<string, GoogleTasksGroup> kvGrp in settings.TskGoogleGroups2)
            {
                foreach (string sGrp in lstTaskGroups.CheckedItems)
                    if (kvGrp.Value.GroupName == sGrp)
                    {
                        settings.TskGoogleGroupChecked2.Add(kvGrp.Key);
                        break;
                    }
                if (combDefTasksGroup.Text == kvGrp.Value.GroupName) settings.TskGoogleGroupDef2 = kvGrp.Key;
            }
            if (rbTskActGrpNotRemove.Checked) settings.TskActGroupRemoved = ActionWhenGoogleCalRemoved.DoNothing;
            else if (rbTskActGrpMoveToOther.Checked) settings.TskActGroupRemoved = ActionWhenGoogleCalRemoved.MoveToOtherCalendar;
            else if (rbTskActGrpRemove.Checked) settings.TskActGroupRemoved = ActionWhenGoogleCalRemoved.Remove;
            settings.TskActGroupToCal2 = GetSelectedTaskGroup(cbActGrpToTasks);
        }
        private void ShowNotebook()
        {
            cbNbEnabled.Enabled = _settings.Policy.NbEnabled;
            if (!_settings.Policy.NbEnabled) _nodeNotebook.ForeColor = Color.Gray;
            cbNbEnabled.Enabled = _settings.Policy.NbEnabled;
            cbNbEnabled.Checked = _settings.NbEnabledComp;
            cbNbOneWayRestore.Checked = _settings.NbOneWayRestore;
        }
        private void ShowNotebookLotus()
        {
            switch (_settings.NbLotusDbType)
            {
                case AddrBookType.ManualDatabase: rbNbLotManualDb.Checked = true; break;
                default: rbNbLotMailDb.Checked = true; break;
            }
            rbNbServer.Checked = !_settings.NbLotusIsLocalDb;
            rbNbLocal.Checked = _settings.NbLotusIsLocalDb;
            txtNbLotusServer.Text = _settings.NbLotusServer;
            txtNbLotusDatabase.Text = _settings.NbLotusDatabase;
            txtNbGFolderName.Text = _settings.NbGoogleFolderName;
            cbNbSyncRemovedDocs.Checked = _settings.NbSyncRemovedDocs;
            cbNbContentAsHtml.Checked = _settings.NbContentAsHtml;
        }

        private void SaveNotebook(Settings settings)
        {
            settings.NbEnabledComp = cbNbEnabled.Checked;
            settings.NbSyncMode = GetNbSelectedSyncMode();
            settings.NbOneWayRestore = cbNbOneWayRestore.Checked;
            if (rbNbLotManualDb.Checked) settings.NbLotusDbType = AddrBookType.ManualDatabase;
            else settings.NbLotusDbType = AddrBookType.MailDatabase;
            settings.NbLotusIsLocalDb = rbNbLocal.Checked;
            settings.NbLotusServer = txtNbLotusServer.Text;
            settings.NbLotusDatabase = txtNbLotusDatabase.Text;
            settings.NbGoogleFolderName = txtNbGFolderName.Text;
            settings.NbSyncRemovedDocs = cbNbSyncRemovedDocs.Checked;
            settings.NbContentAsHtml = cbNbContentAsHtml.Checked;
        }

        private SyncMode GetNbSelectedSyncMode()
        {
            // One way or two wayw?
            if (rbNbOneWay.Checked)
            {
                if (rbNbOneWayLotus2Google.Checked)
                {
                    if (rbNbOneWayConflictAlways.Checked) return SyncMode.OneWayLotusToGoogle;
                    else return SyncMode.OneWayLotusToGoogleIfOlder;
                }
                else
                {
                    if (rbNbOneWayConflictAlways.Checked) return SyncMode.OneWayGoogleToLotus;
                    else return SyncMode.OneWayGoogleToLotusIfOlder;
                }
            }
            else
            {
                if (rbNbTwoWayConflictGoogle.Checked) return SyncMode.TwoWayGoogleToLotus;
                else if (rbNbTwoWayConflictLotus.Checked) return SyncMode.TwoWayLotusToGoogle;
                else return SyncMode.TwoWaySelectNewer;
            }
        }

        private void cbCalEnabled_CheckedChanged(object sender, EventArgs e)
        {
            grpSyncMode.Enabled = pnlOneWay.Enabled = pnlTwoWay.Enabled = 
                lblSyncModeDesc.Enabled = grpLimit.Enabled = cbSyncRemovedEvents.Enabled = cbCalEnabled.Checked; 
            if (cbCalEnabled.Checked) {
                _nodeCalendar.Expand();
                if (_nodeTasksLotus!=null) {
                    _nodeTasksLotus.Remove();
                    _nodeTasksLotus=null;
                }
            }
            else {
                _nodeCalendar.Collapse();
                if (_nodeTasksLotus==null) _nodeTasksLotus = AddNode(_nodeTasks, 0, Lang.F4_Sett_2Cal2Ln_SectName, "lotus", pnlTasksLotus);
            }
        }

        private void cbContEnabled_CheckedChanged(object sender, EventArgs e)
        {
            rbCont_CheckedChanged(null,null);
        }
        private void SetButtonLabel(Button button, String label)
        {
            button.Text = label;
        }
        private void btnCheckGoogleCred_Click(object sender, EventArgs e)
        {
            try
            {
                if (_cancelTokenSourceCheckUserCred == null)
                {
                    _btnChecUsrCredClickTime = DateTime.Now;
                    if (!CheckProxy(_settings)) return;
                    CallCheckGoogleCredentials(false);
                }
                else if (DateTime.Now.Ticks - _btnChecUsrCredClickTime.Ticks > 1500)
                {
                    _cancelTokenSourceCheckUserCred.Value.Value.Cancel();
                    btnCheckGoogleCred.Text = Lang.F4_Sett_1Gen4Goo_settBtnCheckGoogleCred;
                    _cancelTokenSourceCheckUserCred = null;
                }
            }
            catch (Exception ex)
            {
                ShowCheckCredException(ex);
            }
            finally { }
        }

        private void ShowCheckCredException(Exception ex)
        {
            FocusCurrentWindow();
            String msg = StringUtils.GetExceptionMessage(ex);
            _log.WarnFormat(Lang.Log_settGoogleCantConnect + "{0} \n Stack: " + ex.StackTrace, msg);
            Invoke((System.Action)delegate
            {
                if (_cancelTokenSourceCheckUserCred != null && !_cancelTokenSourceCheckUserCred.Value.Value.IsCancellationRequested) _cancelTokenSourceCheckUserCred.Value.Value.Cancel();
                _cancelTokenSourceCheckUserCred = null;
                btnCheckGoogleCred.Text = Lang.F4_Sett_1Gen4Goo_settBtnCheckGoogleCred;
                MessageBox.Show(this, String.Format(Lang.Log_settGoogleCantConnect, msg) + ".", Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            });
        }

        private void CallCheckGoogleCredentials(bool askNewGoogleUsername)
        {
            Invoke((SetButtonLabelDelegate)SetButtonLabel, btnCheckGoogleCred, Lang.F4_Sett_cancelButton);

            Settings newSettings = PrepareSettings();
            if (newSettings == null) return;
            CancellationTokenSource cancelToken = new CancellationTokenSource();
            Task checkTask = new Task((System.Action)delegate
            {
                try
                {
                    GoogleAuthHelper.CreateServiceInitiator(newSettings, askNewGoogleUsername,true , cancelToken.Token, this
                        , new KeyValuePair<Control, DelegateUserCredentialAction>(this, delegate (String newEmail, BaseClientService.Initializer initializer)
                        {
                            return ProcessUserCredential(newEmail,initializer);
                        }), this);
                    
                }
                catch (Exception ex)
                {
                    ShowCheckCredException(ex);
                }
            }, TaskCreationOptions.LongRunning);
            _cancelTokenSourceCheckUserCred = new KeyValuePair<Task, CancellationTokenSource>(checkTask, cancelToken);
            checkTask.Start();

        }

        internal Boolean ProcessUserCredential(String newEmail, BaseClientService.Initializer initializer)
        {
            try
            {
                FocusCurrentWindow();
                if (String.Compare(GoogleHelper.GetGoogleAccount(txtGoogleUser.Text),newEmail,true) != 0  )
                    Invoke((System.Action)delegate
                    {
                        MessageBox.Show(this, String.Format(Lang.F4_Sett_1Gen4Goo_EmailChangedMsg, newEmail, txtGoogleUser.Text),
                        Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    });
                else
                {
                    _formValidator.ValidatedGoogleEmail = newEmail;
                    this.InitAllServices(initializer);
                    Invoke((System.Action)delegate
                    {
                        MessageBox.Show(this, Lang.F4_Sett_1Gen4Goo_settGoogleConntected,
                            Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    });
                    return true;
                }
            }
            finally
            {
                btnCheckGoogleCred.Invoke((System.Action)delegate
                {
                    btnCheckGoogleCred.Text = Lang.F4_Sett_1Gen4Goo_settBtnCheckGoogleCred;
                    _cancelTokenSourceCheckUserCred = null;
                });
            }
            return false;
        }

        private void InitAllServices(BaseClientService.Initializer initializer)
        {
            if (cbCalEnabled.Checked)
            {
                if (CheckProxy(_settings))UpdateGoogleCalendarsInt();
            }
        }

        #region FocusWidow
        internal static void FocusWindow(Form form)
        {
            form.TopMost = true;
            form.TopMost = false;
            form.Activate();
        }
        public void FocusCurrentWindow()
        {
            Invoke((FocusWindowDelegate)FocusWindow, this);
        }
        #endregion
        private void cbLotusAuthEtoken_CheckedChanged(object sender, EventArgs e)
        {
            txtLotusPasswd.Enabled = !cbLotusAuthEtoken.Checked;
        }

        private void btnCheckLotusCred_Click(object sender, EventArgs e)
        {
            Settings nSettings = new Settings(_settings)
            {
                LotusPasswd = txtLotusPasswd.Text,
                LotusAuthByEtoken = cbLotusAuthEtoken.Checked
            };

            try
            {
                LotusHelper.CheckCredentials(nSettings);
            }
            catch (Exception ex)
            {
                if (!(ex is ActivationException))
                {
                    MessageBox.Show(this, ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            MessageBox.Show(this, Lang.F4_Sett_1Gen3Ln_settEnteredLotusAccInc, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);

        }

        private void cbPrivGdefAlarm_CheckedChanged(object sender, EventArgs e)
        {
            cbUseSms.Checked = cbPrivGdefAlarm.Checked ? cbUseSms.Checked : false;
            cbUseSms.Enabled = cbPrivGdefAlarm.Checked;
        }

        private void treeSettings_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node == _nodeCalendar && !cbCalEnabled.Checked) e.Cancel = true;
            if (e.Node == _nodeConctacts && !cbContEnabled.Checked) e.Cancel = true;
            if (e.Node == _nodeTasks && !cbTasksEnabled.Checked) e.Cancel = true;
            if (e.Node == _nodeNotebook && !cbNbEnabled.Checked) e.Cancel = true;
        }

        private void treeSettings_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node == _nodeCalendar && cbCalEnabled.Checked) e.Cancel = true;
            if (e.Node == _nodeConctacts && cbContEnabled.Checked) e.Cancel = true;
            if (e.Node == _nodeTasks && cbTasksEnabled.Checked) e.Cancel = true;
            if (e.Node == _nodeNotebook && cbNbEnabled.Checked) e.Cancel = true;
        }

        private void cbContAllCategs_CheckedChanged(object sender, EventArgs e)
        {
            cbContSyncEmptyCateg.Enabled = cbContSyncNewCategs.Enabled = lstContCategs.Enabled = btnContGetCategs.Enabled = !cbContAllCategs.Checked;

            if (sender is CheckBox checkBox)
            {
                if (!checkBox.Checked && lstContCategs.Items.Count == 0)
                {
                    btnContGetCategs_Click(null, null);
                }
            }
        }
    }
}
