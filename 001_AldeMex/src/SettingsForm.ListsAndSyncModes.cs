/*
 * Handles the settings dialog's controls for contact categories, Google task lists, the task and
 * notebook sync modes, the UI language, the licence key and the enabling of dependent fields. The
 * two fetch handlers merge fresh remote data with the check state the list boxes already show,
 * then write the result into the shared _settings. The task and notebook mode methods turn a
 * SyncMode into radio buttons and visible panels, and the matching Get…SelectedSyncMode methods
 * read a SyncMode back from those radios. Setting a radio's Checked fires the CheckedChanged
 * handlers that call the mode methods again, so each mode method guards itself with a flag. The
 * field _cancelTokenSourceGetTsk is non-null only while a task-list fetch is running.
 */
using ValbeRix;
using ValbeRix.Contacs;
using ValbeRix.Google.Service;
using ValbeRix.Tasks;
using ValbeRix.Tasks.API;
using ValbeRix.Utils;
using Google.Apis.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace AldeMex {

    public partial class SettingsForm : Form, IThreadHelper {

        /// <summary>
        /// Builds the category list from the union of Google and Lotus contact categories, sorted,
        /// and keeps each category's old check state. Example: the list holds A (checked) and B
        /// (unchecked), the fetch returns A and C, and cbContSyncNewCategs is on; the result is A
        /// checked, C checked, and B is gone.
        /// </summary>
        private void btnContGetCategs_Click(object sender, EventArgs e) {
            // The current cursor is saved so the finally block can restore it on every path,
            // including the early returns.
            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try {
                // Disabled during the fetch and re-enabled in finally, even when PrepareSettings
                // or CheckProxy ends the handler early.
                btnContGetCategs.Enabled = false;

                Settings settings = PrepareSettings();
                if (settings == null)
                    return;

                if (!CheckProxy(settings))
                    return;

                // This list is the one extended with the Lotus categories below, so it becomes the
                // merged result.
                List<string> contCategs = SettingsHelper.GetGoogleContactCategories(settings, this, this);
                List<string> lotContCategs = SettingsHelper.GetLotusContactCategs(settings);
                // List.Contains compares strings exactly, so categories that differ only in case
                // both stay in the list.
                foreach (string categ in lotContCategs) {
                    if (!contCategs.Contains(categ))
                        contCategs.Add(categ);
                }
                // Sorting happens after the merge, so Google and Lotus categories are mixed in one
                // order.
                contCategs.Sort();

                // Check state and the old item set are copied before Items.Clear, because Clear
                // drops both.
                List<string> checkedItems = new List<string>();
                foreach (string checkedItem in lstContCategs.CheckedItems)
                    checkedItems.Add(checkedItem);

                List<string> currItems = new List<string>();
                foreach (string item in lstContCategs.Items)
                    currItems.Add(item);

                lstContCategs.Items.Clear();
                bool checkNew = cbContSyncNewCategs.Checked;
                // A category already shown keeps its check; a category not seen before is checked
                // only if new categories are set to sync.
                foreach (string contCateg in contCategs)
                    lstContCategs.Items.Add(contCateg, currItems.Contains(contCateg) ? checkedItems.Contains(contCateg) : checkNew);

                // The account the categories were fetched for is recorded in the form's _settings,
                // taken from the prepared settings.
                _settings.GoogleContactsEmail = settings.GoogleAccount;
            }
            catch (Exception ex) {
                // The error is logged with its stack trace and shown as a warning; the list keeps
                // whatever state it had before the failure.
                _log.WarnFormat(Lang.F4_Sett_3Cont2Filt_settErrorRetrCategs + "{0} \n {1}", ex.Message, ex.StackTrace);
                MessageBox.Show(this, Lang.F4_Sett_3Cont2Filt_settErrorRetrCategs + ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally {
                Cursor.Current = cursor;
                btnContGetCategs.Enabled = true;
            }
        }

        private void SetSystemCategs() {
        }

        /// <summary>
        /// Works as a start/cancel toggle: while a fetch token exists, a click cancels it instead
        /// of starting another fetch.
        /// </summary>
        private void btnGetTasksList_Click(object sender, EventArgs e) {
            Cursor.Current = Cursors.WaitCursor;

            try {
                // The finally block below sets the field to null on this cancel path as well as on
                // all other paths.
                if (_cancelTokenSourceGetTsk != null) {
                    _cancelTokenSourceGetTsk.Cancel();
                    return;
                }

                Settings settings = PrepareSettings();
                if (settings == null)
                    return;

                if (!CheckProxy(settings))
                    return;

                // The token is created before the initializer so the authorization started by
                // CreateServiceInitiator can be cancelled with it.
                _cancelTokenSourceGetTsk = new CancellationTokenSource();
                try {
                    // This method will start with thread DialogForm if form is not yet loaded (should be loaded every time for server-side authorization)
                    // It should be launched ad-hoc (opposite to SyncingForm, to be immediately available after method finished
                    BaseClientService.Initializer initializer = GoogleAuthHelper.CreateServiceInitiator(settings, false, false, _cancelTokenSourceGetTsk.Token, null, null, this);

                    // ProcessGoogleTasks catches and reports its own errors, so the catch below
                    // mainly receives errors from creating the initializer.
                    ProcessGoogleTasks(initializer);
                }
                catch (Exception ex) {
                    // The inner exception's message is appended only when there is one; otherwise
                    // the second placeholder gets an empty string.
                    MessageBox.Show(string.Format(Lang.F4_Sett_4Tsk3Goo_settTskGoogleCantGetTasks, ex.Message, ex.InnerException != null ? " " + Lang.F4_Sett_4Tsk3Goo_settInternalError + " " + ex.InnerException.Message : ""), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                return;
            }
            catch (Exception ex) {
                // Catches failures outside the inner try, such as those from PrepareSettings or
                // CheckProxy.
                _log.WarnFormat(Lang.Log_SettFormCantGetTasksList, ex.Message, ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace);
                MessageBox.Show(ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally {
                _cancelTokenSourceGetTsk = null;
            }
        }

        /// <summary>
        /// Runs the index migration, remembers which task lists are checked (by id), fetches the
        /// lists from Google, and rebuilds the list box, the default-list combo and
        /// _settings.TskGoogleGroups2. It then stores the chosen removal action. Returns true on
        /// success; on failure it logs, shows the message and returns false.
        /// </summary>
        private bool ProcessGoogleTasks(BaseClientService.Initializer initializer) {
            try {
                // Vista and UAC comp. UI freezes while waiting when launching authorization window because new proc started, so have to do it before
                FocusCurrentWindow();

                // The prepared settings go to the migration and to the tasks API, while results
                // are written into the form's _settings.
                Settings settings = PrepareSettings();
                // When the conversion returns true, the displayed groups are refreshed first, so
                // the check state read below comes from the migrated data.
                if (TaskIndexConverter.ConvertToAldeMex5(_settings, settings, true, null, initializer))
                    // MIGR5: GetGoogleTaskGroups virtual tasks list group data migrate
                    ShowGoogleTasksGroups();

                // fill taskgroup lists with checked / selected values
                List<string> checkedIds = new List<string>();
                // selectId stays empty unless the default combo's text names one of the checked
                // lists.
                string selectId = "";
                // Checked names are mapped to ids through the groups known before the fetch, and
                // the rebuilt list matches by id. A list renamed on Google therefore stays
                // checked; two known lists with the same checked name both count as checked.
                foreach (string groupName in lstTaskGroups.CheckedItems) {
                    foreach (KeyValuePair<string, GoogleTasksGroup> pair in _settings.TskGoogleGroups2) {
                        if (groupName == pair.Value.GroupName) {
                            checkedIds.Add(pair.Key);
                            if (combDefTasksGroup.Text == groupName)
                                selectId = pair.Key;
                        }
                    }
                }

                GoogleTasksApi googTasksApi = null;
                // Both date arguments are DateTime.MinValue.
                googTasksApi = new GoogleTasksApi(settings, initializer, DateTime.MinValue, DateTime.MinValue);
                List<GoogleTasksGroup> tasksGroups = googTasksApi.GetTaskGroups();

                lstTaskGroups.Items.Clear();
                combDefTasksGroup.Items.Clear();
                // The dictionary is rebuilt only from the fetched lists; a duplicate GroupId makes
                // Add throw, which ends in the catch below.
                _settings.TskGoogleGroups2.Clear();
                foreach (GoogleTasksGroup groupItem in tasksGroups) {
                    bool isChecked = checkedIds.Contains(groupItem.GroupId);
                    _settings.TskGoogleGroups2.Add(groupItem.GroupId, groupItem);
                    lstTaskGroups.Items.Add(groupItem.GroupName, isChecked);
                    // Only checked lists enter the default-list combo, and the default id is
                    // updated only for the list that matches selectId; otherwise
                    // TskGoogleGroupDef2 keeps its previous value.
                    if (isChecked) {
                        combDefTasksGroup.Items.Add(groupItem.GroupName);
                        if (groupItem.GroupId == selectId) {
                            // select control
                            combDefTasksGroup.Text = groupItem.GroupName;
                            // save current tasks group ID in settings
                            _settings.TskGoogleGroupDef2 = groupItem.GroupId;
                        }
                    }
                }
                // If none of the three radios is checked, TskActGroupRemoved keeps its previous
                // value.
                if (rbTskActGrpNotRemove.Checked)
                    _settings.TskActGroupRemoved = ActionWhenGoogleCalRemoved.DoNothing;
                else if (rbTskActGrpMoveToOther.Checked)
                    _settings.TskActGroupRemoved = ActionWhenGoogleCalRemoved.MoveToOtherCalendar;
                else if (rbTskActGrpRemove.Checked)
                    _settings.TskActGroupRemoved = ActionWhenGoogleCalRemoved.Remove;
                // The combo's text is turned back into a list id; it is an empty string when no
                // known list has that name.
                _settings.TskActGroupToCal2 = GetSelectedTaskGroup(cbActGrpToTasks);
                return true;
            }
            catch (Exception ex) {
                _log.WarnFormat(Lang.Log_SettFormCantGetTasksList, ex.Message, ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace);
                // Invoke shows the message through the form's thread.
                this.Invoke(new Action(() => {
                    MessageBox.Show(ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }));
            }
            finally {
                // The cursor is reset to the default here; btnGetTasksList_Click sets the wait
                // cursor but never restores it itself.
                Cursor.Current = Cursors.Default;
            }
            return false;
        }

        /// <summary>
        /// Linear search by display name over TskGoogleGroups2; the first name match in the
        /// dictionary's enumeration order wins, and an empty string means no match.
        /// </summary>
        private string GetSelectedTaskGroup(Control cb) {
            foreach (KeyValuePair<string, GoogleTasksGroup> pair in _settings.TskGoogleGroups2) {
                if (pair.Value.GroupName == cb.Text)
                    return pair.Key;
            }
            return "";
        }

        /// <summary>
        /// Refills both combos from the checked task lists and tries to restore their previous
        /// selections by text. A selection whose list is no longer checked is not among the
        /// refilled items.
        /// </summary>
        private void lstTaskGroups_SelectedIndexChanged(object sender, EventArgs e) {
            string selDefText = "";
            string selActText = "";
            if (combDefTasksGroup.SelectedItem != null)
                selDefText = combDefTasksGroup.SelectedItem.ToString();
            if (cbActGrpToTasks.SelectedItem != null)
                selActText = cbActGrpToTasks.SelectedItem.ToString();
            combDefTasksGroup.Items.Clear();
            cbActGrpToTasks.Items.Clear();
            foreach (string item in lstTaskGroups.CheckedItems) {
                combDefTasksGroup.Items.Add(item);
                cbActGrpToTasks.Items.Add(item);
            }
            if (selDefText != "")
                combDefTasksGroup.SelectedItem = selDefText;
            if (selActText != "")
                cbActGrpToTasks.SelectedItem = selActText;
        }

        /// <summary>
        /// Repeats the combo refresh on mouse up, so the combos also follow check changes made by a
        /// click.
        /// </summary>
        private void lstTaskGroups_MouseUp(object sender, MouseEventArgs e) {
            lstTaskGroups_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// The target-list combo is usable only when the 'move to other list' action is chosen.
        /// </summary>
        private void rbActGrp_CheckedChanged(object sender, EventArgs e) {
            cbActGrpToTasks.Enabled = rbTskActGrpMoveToOther.Checked;
        }

        /// <summary>
        /// Rerunning the mode update applies the new enabled state to all task mode controls and
        /// the tree node.
        /// </summary>
        private void cbTasksEnabled_CheckedChanged(object sender, EventArgs e) {
            rbTasks_CheckedChanged(null, null);
        }

        /// <summary> It can overwrite exact mode with opossite one if rb changed </summary>
        /// <param name="mode">not null -> read mode value from it | null read checked value in radiobuttons</param>
        /// <param name="setExactly">set passed mode exactly (comparing with mode may be different)</param>
        private void UpdateTasksSyncMode(SyncMode? mode, bool setExactly) {
            // Re-entry guard: setting Checked on the radios below fires rbTasks_CheckedChanged,
            // which calls this method again, and those nested calls must return at once.
            if (_isUpdateTasksSyncMode)
                return;
            _isUpdateTasksSyncMode = true;

            // With no explicit mode, the mode is the one the radios show now.
            if (mode == null)
                mode = GetTasksSelectedSyncMode();

            DisplaySyncDirectionFields(_settings, SyncType.Types.Tasks, rbTasksTwoWay, rbTasksOneWay, rbTasksOneWayLotus2Google, rbTasksOneWayGoogle2Lotus);
            // The mode family picks the visible panel and whether the restore option is shown; any
            // other value is treated like a two-way mode.
            switch (mode) {
                case SyncMode.TwoWaySelectNewer:
                case SyncMode.TwoWayGoogleToLotus:
                case SyncMode.TwoWayLotusToGoogle:
                    rbTasksTwoWay.Checked = true;
                    pnlTasksOneWay.Visible = false;
                    pnlTasksTwoWay.Visible = true;
                    cbTasksOneWayRestore.Visible = false;
                    break;

                case SyncMode.OneWayLotusToGoogle:
                case SyncMode.OneWayGoogleToLotus:
                case SyncMode.OneWayLotusToGoogleIfOlder:
                case SyncMode.OneWayGoogleToLotusIfOlder:
                    rbTasksOneWay.Checked = true;
                    pnlTasksOneWay.Visible = true;
                    pnlTasksTwoWay.Visible = false;
                    cbTasksOneWayRestore.Visible = true;
                    break;
                default:
                    rbTasksTwoWay.Checked = true;
                    pnlTasksOneWay.Visible = false;
                    pnlTasksTwoWay.Visible = true;
                    cbTasksOneWayRestore.Visible = false;
                    break;
            }

            // With setExactly, the direction and conflict radios are always set from the mode.
            // Otherwise they are set only when the mode's one-way state differs from whether a
            // one-way direction radio is checked. Example: mode TwoWaySelectNewer with
            // Lotus2Google checked gives false != true, so rbTasksTwoWayConflictNewer gets
            // checked; mode OneWayLotusToGoogle read from radios with Lotus2Google checked gives
            // true == true, so the radios are left alone.
            bool mapOneWayOpposite = true;
            if (!setExactly) {
                bool modeOneWay = mode == SyncMode.OneWayGoogleToLotus || mode == SyncMode.OneWayGoogleToLotusIfOlder || mode == SyncMode.OneWayLotusToGoogle || mode == SyncMode.OneWayLotusToGoogleIfOlder;
                bool oneWayDirectionChecked = rbTasksOneWayGoogle2Lotus.Checked || rbTasksOneWayLotus2Google.Checked;
                mapOneWayOpposite = modeOneWay != oneWayDirectionChecked;
            }

            if (mapOneWayOpposite) {
                switch (mode) {
                    case SyncMode.OneWayGoogleToLotus:
                        rbTasksOneWayGoogle2Lotus.Checked = true;
                        rbTasksOneWayConflictAlways.Checked = true;
                        break;
                    case SyncMode.OneWayGoogleToLotusIfOlder:
                        rbTasksOneWayGoogle2Lotus.Checked = true;
                        rbTasksOneWayConflictIfOlder.Checked = true;
                        break;
                    case SyncMode.OneWayLotusToGoogle:
                        rbTasksOneWayLotus2Google.Checked = true;
                        rbTasksOneWayConflictAlways.Checked = true;
                        break;
                    case SyncMode.OneWayLotusToGoogleIfOlder:
                        rbTasksOneWayLotus2Google.Checked = true;
                        rbTasksOneWayConflictIfOlder.Checked = true;
                        break;
                    case SyncMode.TwoWayGoogleToLotus:
                        rbTasksTwoWayConflictGoogle.Checked = true;
                        break;
                    case SyncMode.TwoWayLotusToGoogle:
                        rbTasksTwoWayConflictLotus.Checked = true;
                        break;
                    case SyncMode.TwoWaySelectNewer:
                        rbTasksTwoWayConflictNewer.Checked = true;
                        break;
                }
            }
            // The description is read from the radios after they have been set, so it matches what
            // is shown rather than the mode argument.
            UpdateTasksSyncModeDesc();

            // One chained assignment enables or disables every task option control together with
            // the tasks-enabled checkbox.
            grpTasksSyncMode.Enabled
                = pnlTasksOneWay.Enabled
                = pnlTasksTwoWay.Enabled
                = lblTasksSyncModeDesc.Enabled
                = cbTasksOneWayRestore.Enabled
                = cbTasksSkipEmpty.Enabled
                = cbTskSkipComplAgo.Enabled
                    = tbTskSkipComplAgo.Enabled
                    = cbTasksSyncRemovedTasks.Enabled
                    = cbTskMarkLotusTaskPrivate.Enabled
                = cbTasksEnabled.Checked;
            // Inside an enabled section, the days box additionally requires its own checkbox.
            if (cbTskSkipComplAgo.Enabled)
                tbTskSkipComplAgo.Enabled = cbTskSkipComplAgo.Checked;

            // The tasks tree node is expanded when tasks are enabled and collapsed when they are
            // not.
            if (cbTasksEnabled.Checked)
                _nodeTasks.Expand();
            else
                _nodeTasks.Collapse();
            // The flag is cleared only here, at the end of the method.
            _isUpdateTasksSyncMode = false;
        }

        private void UpdateTasksSyncModeDesc() {
            string desc = "";
            // GetTasksSelectedSyncMode returns only these seven modes, so the label always
            // receives one of the texts.
            switch (GetTasksSelectedSyncMode()) {
                case SyncMode.TwoWaySelectNewer: desc = Lang.F4_Sett_4Tsk1_syncTwoWaySelectNewerDesc;
                    break;
                case SyncMode.TwoWayLotusToGoogle: desc = Lang.F4_Sett_4Tsk1_syncTwoWayLotusToGoogleDesc;
                    break;
                case SyncMode.TwoWayGoogleToLotus: desc = Lang.F4_Sett_4Tsk1_syncTwoWayGoogleToLotusDesc;
                    break;
                case SyncMode.OneWayLotusToGoogle: desc = Lang.F4_Sett_4Tsk1_syncOneWayLotusToGoogleDesc;
                    break;
                case SyncMode.OneWayGoogleToLotus: desc = Lang.F4_Sett_4Tsk1_syncOneWayGoogleToLotusDesc;
                    break;
                case SyncMode.OneWayGoogleToLotusIfOlder: desc = Lang.F4_Sett_4Tsk1_syncOneWayGoogleToLotusIfOlderDesc;
                    break;
                case SyncMode.OneWayLotusToGoogleIfOlder: desc = Lang.F4_Sett_4Tsk1_syncOneWayLotusToGoogleIfOlderDesc;
                    break;
            }
            lblTasksSyncModeDesc.Text = desc;
        }

        /// <summary>
        /// Derives the mode from three radio groups. In the one-way group, any state other than
        /// Lotus2Google counts as Google to Lotus, and any conflict state other than Always counts
        /// as IfOlder. In the two-way group, the fallback is SelectNewer. Example: one-way,
        /// Lotus2Google and IfOlder give OneWayLotusToGoogleIfOlder.
        /// </summary>
        private SyncMode GetTasksSelectedSyncMode() {
            if (rbTasksOneWay.Checked) {
                if (rbTasksOneWayLotus2Google.Checked) {
                    if (rbTasksOneWayConflictAlways.Checked)
                        return SyncMode.OneWayLotusToGoogle;
                    else
                        return SyncMode.OneWayLotusToGoogleIfOlder;
                }
                else {
                    if (rbTasksOneWayConflictAlways.Checked)
                        return SyncMode.OneWayGoogleToLotus;
                    else
                        return SyncMode.OneWayGoogleToLotusIfOlder;
                }
            }
            else {
                if (rbTasksTwoWayConflictGoogle.Checked)
                    return SyncMode.TwoWayGoogleToLotus;
                else if (rbTasksTwoWayConflictLotus.Checked)
                    return SyncMode.TwoWayLotusToGoogle;
                else
                    return SyncMode.TwoWaySelectNewer;
            }
        }

        /// <summary> It can overwrite exact mode with opossite one if rb changed </summary>
        /// <param name="mode">not null -> read mode value from it | null read checked value in radiobuttons</param>
        /// <param name="setExactly">set passed mode exactly (comparing with mode may be different)</param>
        private void UpdateNbSyncMode(SyncMode? mode, bool setExactly) {
            // Same re-entry guard as for tasks, with its own flag, because rbNb radio changes call
            // back into this method.
            if (_isUpdateNbSyncMode)
                return;
            _isUpdateNbSyncMode = true;

            if (mode == null)
                mode = GetNbSelectedSyncMode();

            // The notebook direction fields are set up before the mode-specific radios and panels.
            DisplaySyncDirectionFields(_settings, SyncType.Types.Notebook, rbNbTwoWay, rbNbOneWay, rbNbOneWayLotus2Google, rbNbOneWayGoogle2Lotus);
            // Same panel choice as for tasks: two-way modes and unknown values show the two-way
            // panel, one-way modes show the one-way panel with the restore option.
            switch (mode) {
                case SyncMode.TwoWaySelectNewer:
                case SyncMode.TwoWayGoogleToLotus:
                case SyncMode.TwoWayLotusToGoogle:
                    rbNbTwoWay.Checked = true;
                    pnlNbOneWay.Visible = false;
                    pnlNbTwoWay.Visible = true;
                    cbNbOneWayRestore.Visible = false;
                    break;

                case SyncMode.OneWayLotusToGoogle:
                case SyncMode.OneWayGoogleToLotus:
                case SyncMode.OneWayLotusToGoogleIfOlder:
                case SyncMode.OneWayGoogleToLotusIfOlder:
                    rbNbOneWay.Checked = true;
                    pnlNbOneWay.Visible = true;
                    pnlNbTwoWay.Visible = false;
                    cbNbOneWayRestore.Visible = true;
                    break;
                default:
                    rbNbTwoWay.Checked = true;
                    pnlNbOneWay.Visible = false;
                    pnlNbTwoWay.Visible = true;
                    cbNbOneWayRestore.Visible = false;
                    break;
            }

            // Same overwrite rule as for tasks: the radios are rewritten from the mode only with
            // setExactly or when the mode's one-way state differs from the checked direction
            // radios.
            bool mapOneWayOpposite = true;
            if (!setExactly) {
                bool modeOneWay = mode == SyncMode.OneWayGoogleToLotus || mode == SyncMode.OneWayGoogleToLotusIfOlder || mode == SyncMode.OneWayLotusToGoogle || mode == SyncMode.OneWayLotusToGoogleIfOlder;
                bool oneWayDirectionChecked = rbNbOneWayGoogle2Lotus.Checked || rbNbOneWayLotus2Google.Checked;
                mapOneWayOpposite = modeOneWay != oneWayDirectionChecked;
            }

            if (mapOneWayOpposite) {
                switch (mode) {
                    case SyncMode.OneWayGoogleToLotus:
                        rbNbOneWayGoogle2Lotus.Checked = true;
                        rbNbOneWayConflictAlways.Checked = true;
                        break;
                    case SyncMode.OneWayGoogleToLotusIfOlder:
                        rbNbOneWayGoogle2Lotus.Checked = true;
                        rbNbOneWayConflictIfOlder.Checked = true;
                        break;
                    case SyncMode.OneWayLotusToGoogle:
                        rbNbOneWayLotus2Google.Checked = true;
                        rbNbOneWayConflictAlways.Checked = true;
                        break;
                    case SyncMode.OneWayLotusToGoogleIfOlder:
                        rbNbOneWayLotus2Google.Checked = true;
                        rbNbOneWayConflictIfOlder.Checked = true;
                        break;
                    case SyncMode.TwoWayGoogleToLotus:
                        rbNbTwoWayConflictGoogle.Checked = true;
                        break;
                    case SyncMode.TwoWayLotusToGoogle:
                        rbNbTwoWayConflictLotus.Checked = true;
                        break;
                    case SyncMode.TwoWaySelectNewer:
                        rbNbTwoWayConflictNewer.Checked = true;
                        break;
                }
            }
            // The label text comes from the notebook radios as they now stand.
            UpdateNbSyncModeDesc();

            // All notebook option controls, including the Google folder name, follow the
            // notebook-enabled checkbox.
            grpNbSyncMode.Enabled
                = pnlNbOneWay.Enabled
                = pnlNbTwoWay.Enabled
                = lblNbSyncModeDesc.Enabled
                = cbNbOneWayRestore.Enabled
                = cbNbSyncRemovedDocs.Enabled
                = cbNbContentAsHtml.Enabled
                = lblNbGFolderNameLbl.Enabled
                = txtNbGFolderName.Enabled
                = cbNbEnabled.Checked;
            // The notebook tree node follows the same checkbox.
            if (cbNbEnabled.Checked)
                _nodeNotebook.Expand();
            else
                _nodeNotebook.Collapse();

            _isUpdateNbSyncMode = false;
        }

        private void UpdateNbSyncModeDesc() {
            string desc = "";
            // Every value GetNbSelectedSyncMode can return has a text here, so the label is never
            // left empty.
            switch (GetNbSelectedSyncMode()) {
                case SyncMode.TwoWaySelectNewer: desc = Lang.F4_Sett_5Nb1_syncTwoWaySelectNewerDesc;
                    break;
                case SyncMode.TwoWayLotusToGoogle: desc = Lang.F4_Sett_5Nb1_syncTwoWayLotusToGoogleDesc;
                    break;
                case SyncMode.TwoWayGoogleToLotus: desc = Lang.F4_Sett_5Nb1_syncTwoWayGoogleToLotusDesc;
                    break;
                case SyncMode.OneWayLotusToGoogle: desc = Lang.F4_Sett_5Nb1_syncOneWayLotusToGoogleDesc;
                    break;
                case SyncMode.OneWayGoogleToLotus: desc = Lang.F4_Sett_5Nb1_syncOneWayGoogleToLotusDesc;
                    break;
                case SyncMode.OneWayGoogleToLotusIfOlder: desc = Lang.F4_Sett_5Nb1_syncOneWayGoogleToLotusIfOlderDesc;
                    break;
                case SyncMode.OneWayLotusToGoogleIfOlder: desc = Lang.F4_Sett_5Nb1_syncOneWayLotusToGoogleIfOlderDesc;
                    break;
            }
            lblNbSyncModeDesc.Text = desc;
        }

        /// <summary>
        /// Any task radio change rereads the mode from the radios without forcing the direction
        /// radios.
        /// </summary>
        private void rbTasks_CheckedChanged(object sender, EventArgs e) {
            UpdateTasksSyncMode(null, false);
        }

        /// <summary>
        /// Lets only digits and Backspace through as typed keys; this handler does not filter
        /// pasted text.
        /// </summary>
        private void tbTskSkipComplAgo_KeyPress(object sender, KeyPressEventArgs e) {
            if (!char.IsDigit(e.KeyChar))
                if (e.KeyChar != (char)Keys.Back)
                    e.Handled = true;
        }

        /// <summary>
        /// The task and calendar Lotus server and database boxes are mirrored: leaving a task box
        /// copies into the main box, and leaving a main box copies back.
        /// </summary>
        private void txtTskLotusServer_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
            txtLotusServer.Text = txtTskLotusServer.Text;
        }

        private void txtTskLotusDatabase_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
            txtLotusDatabase.Text = txtTskLotusDatabase.Text;
        }

        private void txtLotusServer_Leave(object sender, EventArgs e) {
            txtTskLotusServer.Text = txtLotusServer.Text;
        }

        private void txtLotusDatabase_Leave(object sender, EventArgs e) {
            txtTskLotusDatabase.Text = txtLotusDatabase.Text;
        }

        /// <summary>
        /// _isChangingLang blocks re-entry while the reload below refreshes the form and its
        /// settings.
        /// </summary>
        private void cbLanguage_SelectedIndexChanged(object sender, EventArgs e) {
            if (_isChangingLang)
                return;
            _isChangingLang = true;

            // The dictionary is created only on the first call.
            if (_tmpLangs == null) {
                _tmpLangs = new Dictionary<string, string>() {
                    { "1", Lang.F1_Main_ButtnSettings }
                };
            }

            _currLanguage = GetCurrLanguage();

            // The culture is switched and the form reloaded only when the chosen language differs
            // from the current UI culture.
            if (Thread.CurrentThread.CurrentUICulture.Name != _currLanguage) {
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(_currLanguage);
                Reload();
            }

            _isChangingLang = false;
        }

        /// <summary>
        /// Node captions are set first, then the form's strings, and then ApplySettings puts the
        /// current _settings back into the reloaded controls.
        /// </summary>
        private void Reload() {
            foreach (var pair in _nodedByPanel)
                pair.Value.Text = GetLangWordByPanel(pair.Key);

            LoadLangStrings();
            ApplySettings(_settings);
        }

        /// <summary>
        /// The private and default-visibility checkboxes exclude each other; unchecking the other
        /// one fires its handler, which does nothing because that box is now unchecked.
        /// </summary>
        private void cbPrivGdefPrivate_CheckedChanged(object sender, EventArgs e) {
            if (cbPrivGdefPrivate.Checked) {
                if (cbPrivGdefDefaultVis.Checked)
                    cbPrivGdefDefaultVis.Checked = false;
            }
        }

        private void cbPrivGdefDefault_CheckedChanged(object sender, EventArgs e) {
            if (cbPrivGdefDefaultVis.Checked) {
                if (cbPrivGdefPrivate.Checked)
                    cbPrivGdefPrivate.Checked = false;
            }
        }

        private void rbContLotManualDb_CheckedChanged(object sender, EventArgs e) {
            AddrBookTypeChanged();
        }

        private void rbContLotMainPribAb_CheckedChanged(object sender, EventArgs e) {
            AddrBookTypeChanged();
        }

        private void rbContLotMailDb_CheckedChanged(object sender, EventArgs e) {
            AddrBookTypeChanged();
        }

        /// <summary>
        /// The address book path is editable only for a manually chosen database.
        /// </summary>
        private void AddrBookTypeChanged() {
            grpContLotABPath.Enabled = rbContLotManualDb.Checked;
        }

        /// <summary>
        /// Exactly one of the local-database and server fields is visible, depending on
        /// rbContLocal.
        /// </summary>
        private void ContLotusDbChanged() {
            tbContLotusLocal.Visible = rbContLocal.Checked;
            txtContLotusServer.Visible = !rbContLocal.Checked;
        }

        private void rbContLocal_CheckedChanged(object sender, EventArgs e) {
            ContLotusDbChanged();
        }

        private void rbContServer_CheckedChanged(object sender, EventArgs e) {
            ContLotusDbChanged();
        }

        /// <summary>
        /// Strips CR, LF and tab characters and surrounding spaces as the user types or pastes. The
        /// assignment fires TextChanged again, but the second pass produces the same text.
        /// </summary>
        private void txtLicKey_TextChanged(object sender, EventArgs e) {
            txtLicKey.Text = txtLicKey.Text.Trim().Replace("\r", "").Replace("\n", "").Replace("\t", "");
        }

        /// <summary>
        /// CheckActivation may replace licKey through ref; an empty result is treated as an invalid
        /// key, and the key is neither stored nor saved.
        /// </summary>
        private void btnLicense_Click(object sender, EventArgs e) {
            string licKey = txtLicKey.Text.Replace("\r", "").Replace("\n", "").Replace("\t", "").Trim();
            Activation.CheckActivation(_settings, txtNotesUser.Text.Trim(), txtSerial.Text.Trim(), ref licKey);
            if (String.IsNullOrEmpty(licKey)) {
                MessageBox.Show(Lang.F4_Sett_1Gen6Act_MsgLicKeyInvalid, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtLicKey.Focus();
                return;
            }
            // A valid key is stored and the settings file is written at once; afterwards the key
            // fields are disabled so the key cannot be submitted again.
            _settings.LicenseKey = licKey;
            _settings.Save();
            SuccessfulActivation();
            lbLicKey.Enabled = txtLicKey.Enabled = btnLicense.Enabled = false;
        }

        private void ShowRegisterFields(bool isVisible) {
            lbLicKey.Visible = txtLicKey.Visible = btnLicense.Visible = isVisible;
        }

        private void cbNbEnabled_CheckedChanged(object sender, EventArgs e) {
            UpdateNbSyncMode(null, false);
        }

        private void NotebookTypeChanged() {
            // The notebook database path is editable only for a manually chosen database.
            grpNbLotABPath.Enabled = rbNbLotManualDb.Checked;
        }

        /// <summary>
        /// Exactly one of the local-database and server fields is visible, depending on rbNbLocal.
        /// </summary>
        private void NotebookLotusDbChanged() {
            tbNbLotusLocal.Visible = rbNbLocal.Checked;
            txtNbLotusServer.Visible = !rbNbLocal.Checked;
        }

        private void rbNbLotDb_CheckedChanged(object sender, EventArgs e) {
            NotebookTypeChanged();
        }

        private void rbNbServer_CheckedChanged(object sender, EventArgs e) {
            NotebookLotusDbChanged();
        }

        /// <summary>
        /// After the schedule dialog is confirmed with no week days left, automatic sync is
        /// switched off in the form.
        /// </summary>
        private void btnAutoRunSched_Click(object sender, EventArgs e) {
            using (AutosyncOptions opts = new AutosyncOptions(_settings)) {
                if (opts.ShowDialog(this) == DialogResult.OK) {
                    if (_settings.AutoSyncDays.Length == 0)
                        chkSyncAuto.Checked = false;
                }
            }
        }

        private void checkIsNumeric(object sender, KeyPressEventArgs e) {
            if (!char.IsDigit(e.KeyChar))
                if (e.KeyChar != (char)Keys.Back)
                    e.Handled = true;
        }

        private void tbCleanOldBackups_KeyPress(object sender, KeyPressEventArgs e) {
            if (!char.IsDigit(e.KeyChar))
                if (e.KeyChar != (char)Keys.Back)
                    e.Handled = true;
        }

        /// <summary>
        /// The textbox follows the checkbox only when the sender is a CheckBox; any other sender
        /// changes nothing.
        /// </summary>
        private void cbCleanOldLogs_CheckedChanged(object sender, EventArgs e) {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
                tbCleanOldLogs.Enabled = cb.Checked;
        }

        private void cbCleanOldBackups_CheckedChanged(object sender, EventArgs e) {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
                tbCleanOldBackups.Enabled = cb.Checked;
        }

        /// <summary>
        /// The custom OAuth client id and secret fields are editable only when the default client
        /// is not used.
        /// </summary>
        private void cbGoogleClientIdUseDefault_CheckedChanged(object sender, EventArgs e) {
            lblGoogleClientID.Enabled = txtGoogleClientID.Enabled = lblGoogleClientSecret.Enabled = txtGoogleClientSecret.Enabled = !cbGoogleClientIdUseDefault.Checked;
        }

        private void btnGoogleOAuthHelp_Click(object sender, EventArgs e) {
            using (AldeMex.Forms.Subforms.OAuthHelp help = new AldeMex.Forms.Subforms.OAuthHelp()) {
                help.ShowDialog(this);
            }
        }

        #region IThreadHelper Members
        public void AppendCurrentThread(Thread thread) {
            // abstract for SyncingForm
        }
        public void RemoveCurrentThread(Thread thread) {
            // abstract for SyncingForm
        }
        public void AbortCurrentThreads() {
            // abstract for SyncingForm
        }
        #endregion

        /// <summary>
        /// Disposes the designer's components container before the base Form disposal.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
