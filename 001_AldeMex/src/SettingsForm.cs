/*
 * Builds a settings dialog. It links a navigation tree to content panels, and moves the calendar
 * sync mode between a SyncMode value and its radio buttons in both directions. AddNode creates
 * tree nodes that point at their panel, and the panel's Tag gets the node's image key.
 * UpdateCalendSyncMode writes a mode into the controls, and GetCalendSelectedSyncMode reads the
 * mode back from them. The description label is always refreshed from that read-back.
 * PrepareSettings copies the current Settings and fills the copy from the controls on the UI
 * thread, returning null when gathering the form data fails.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValbeRix;
using ValbeRix.Utils;

namespace AldeMex
{
    public partial class SettingsForm : Form, IThreadHelper
    {

        #region Members
        /// <summary>
        /// Source of the sync policy that DisplaySyncDirectionFields checks. PrepareSettings passes
        /// it to the Settings constructor and writes form values into that new object, not into
        /// this field.
        /// </summary>
        private Settings _settings;
        private SettingsFormValidator _formValidator;

        private TreeNode _nodeGeneral;

        private TreeNode _nodeCalendar;
        private TreeNode _nodeConctacts;
        private TreeNode _nodeTasks;
        private TreeNode _nodeTasksLotus;

        private TreeNode _nodeNotebook;

        private Dictionary<String, OneCalendar> _allGoogleCals;
        private string _panelToOpen;
        /// <summary>
        /// Maps each panel to the tree node created for it by the four-argument AddNode. Each panel
        /// has at most one entry, because adding a panel again replaces its earlier node.
        /// </summary>
        private Dictionary<Control, TreeNode> _nodedByPanel;
        private string _googleUser;
        private bool _isUpdateContactSyncMode;
        private Dictionary<String, String> _prevSystCat;
        private bool _isUpdateTasksSyncMode;
        private bool _isUpdateNbSyncMode;
        #endregion

        #region Controls
        private GroupBox grpSettings;
        /// <summary>
        /// Nodes added with a null parent node go directly into this tree's root collection.
        /// </summary>
        private TreeView treeSettings;
        private GroupBox grpSettingsTab;
        private Panel pnlGeneral;
        private Label lblGeneralSep;
        private Label lblGeneralIcon;
        private CheckBox chkSyncAuto;
        private Label lblSyncIntervalUnits;
        private NumericUpDown numSyncInterval;
        private Panel pnlGoogle;
        private Label lblGoogleSep;
        private Label lblGoogleIcon;
        private TextBox txtGoogleUser;
        private Label lblGoogleUser;
        private Panel pnlLotus;
        private Label lblLotusSep;
        private Label lblLotusIcon;
        private TextBox txtLotusPasswd;
        private Label lblLotusPasswd;
        private Button btnLotusIdFile;
        private TextBox txtLotusIdFile;
        private Label lblLotusIdFile;
        private ImageList imgList;
        private Button btnOK;
        private Button btnCancel;
        private CheckBox chkMinimizeOnClose;
        private CheckBox chkAutoStart;
        private GroupBox IDSettings;
        private RadioButton rbDefinedIdFile;
        private RadioButton rbCurentIdFile;
        private Label lblCurrentIdFile;
        private TextBox tbIdFikeDescr;
        private CheckBox chkMinimizeOnStart;
        private GroupBox InteropTroblShout;
        private Label InteropTroblDescr;
        private RadioButton rbInterop8;
        private RadioButton rbInterop6;
        private Label InteropVersion;
        private RadioButton rbInterop0;
        private Panel pnlUpdates;
        private Label label5;
        private Label lblUpdates;
        private CheckBox cbCheckOnStartup;
        private Button btnCheckUpdate;
        private CheckBox cbCheckDaily;
        private Label lbLastCheckUpdate;
        private Panel pnlRegistration;
        private Label label11;
        private Label lbRegistration;
        private TextBox txtSerial;
        private Button btnRegister;
        private TextBox txtNotesUser;
        private Label lbUsername;
        private Label lbSerial;
        private Label lbNoticeBody;
        private Button btnRefreshUsername;
        private Label lbNoticeHeader;
        private LinkLabel linkBuyNow;
        private RadioButton rbTrayDblClickShow;
        private RadioButton rbTrayDblClickRun;
        private Button btnAbout;
        private Button btnWizard;
        private Label lbActCode;
        private TextBox txtActCode;
        private Panel pnlNetwork;
        private Label lblNetwork;
        private Label label15;
        private CheckBox cbSsl;
        private CheckBox cbNetworkBaloon;
        private GroupBox grpProxyAuth;
        private TextBox tbProxyPassword;
        private Label lblProxyPassword;
        private TextBox tbProxyUsername;
        private Label lblProxyUsername;
        private CheckBox cbUserProxAuth;
        private GroupBox grpProxyType;
        private TextBox tbProxyPort;
        private Label lblProxyPort;
        private TextBox tbProxyServer;
        private Label lblProxyServer;
        private RadioButton rbProxyTypeManual;
        private RadioButton rbProxyTypeIE;
        private RadioButton rbProxyTypeNone;
        private Panel pnlPrivacy;
        private Label lblPrivacy;
        private Label label17;
        private GroupBox grpNotesFields;
        private Label lbPrivacyDescription;
        private GroupBox grpGoogleFields;
        private CheckBox cbPrivLnSubject;
        private CheckBox cbPrivLnParticipants;
        private CheckBox cbPrivLnResources;
        private CheckBox cbPrivLnRooms;
        private CheckBox cbPrivLnLocation;
        private CheckBox cbPrivLnBody;
        private CheckBox cbPrivGcWhere;
        private CheckBox cbPrivGcSubject;
        private GroupBox grpPrivDefaultGoogleOptions;
        private CheckBox cbPrivGcBody;
        private CheckBox cbPrivGcParticipants;
        private CheckBox cbPrivGdefPrivate;
        private CheckBox cbPrivGdefEdit;
        private CheckBox cbPrivGdefInvite;
        private CheckBox cbPrivGdefSee;
        private CheckBox cbNotesBaloon;
        private GroupBox grpPrivDefaultLotusOptions;
        private RadioButton rbPrivLdefDefault;
        private RadioButton rbPrivLdefPublic;
        private RadioButton rbPrivLdefPrivate;
        private Panel pnlContacts;
        private Label lblContacts;
        private Label label18;
        private GroupBox grpContSyncMode;
        private RadioButton rbContTwoWay;
        private RadioButton rbContOneWay;
        private Label lblContSyncModeDesc;
        private Panel pnlContOneWay;
        private CheckBox cbContOneWayRestore;
        private GroupBox grpContDirection;
        private RadioButton rbContOneWayGoogle2Lotus;
        private RadioButton rbContOneWayLotus2Google;
        private GroupBox grpContOneWayOnConflict;
        private RadioButton rbContOneWayConflictIfOlder;
        private RadioButton rbContOneWayConflictAlways;
        private Panel pnlContTwoWay;
        private GroupBox grpContTwoWayOnConflict;
        private RadioButton rbContTwoWayConflictGoogle;
        private RadioButton rbContTwoWayConflictLotus;
        private RadioButton rbContTwoWayConflictNewer;
        private GroupBox gbContFirstRun;
        private RadioButton rbContactsGoogleOverwrites;
        private RadioButton rbContactsLotusOverwrites;
        private RadioButton rbContactsMerge;
        private CheckBox cbContEnabled;
        private Panel pnlCalendar;
        private Label label13;
        private Label lblCalendar;
        private GroupBox grpSyncMode;
        private RadioButton rbTwoWay;
        /// <summary>
        /// GetCalendSelectedSyncMode looks only at this button to choose between one-way and
        /// two-way. If it is unchecked, the result is a two-way mode, whatever state rbTwoWay is
        /// in.
        /// </summary>
        private RadioButton rbOneWay;
        /// <summary>
        /// Shows the text that UpdateCalendarSyncModeDesc picks for the mode currently selected in
        /// the radio buttons.
        /// </summary>
        private Label lblSyncModeDesc;
        private Panel pnlOneWay;
        private CheckBox cbOneWayRestore;
        private GroupBox grpDirection;
        private RadioButton rbOneWayGoogle2Lotus;
        private RadioButton rbOneWayLotus2Google;
        private GroupBox grpOneWayOnConflict;
        private RadioButton rbOneWayConflictIfOlder;
        private RadioButton rbOneWayConflictAlways;
        private Panel pnlTwoWay;
        private GroupBox grpTwoWayOnConflict;
        private RadioButton rbTwoWayConflictGoogle;
        private RadioButton rbTwoWayConflictLotus;
        private RadioButton rbTwoWayConflictNewer;
        private GroupBox grpLimit;
        private Label lbTo;
        private Label lbFrom;
        private Label lblLimitDescr;
        private TextBox tbLimitTo;
        private TextBox tbLimitFrom;
        private Label lblLimitTo;
        private Label lblLimitFrom;
        private CheckBox cbCalEnabled;
        private Panel pnlCalendarLotus;
        private Label label20;
        private Label pnlCalendarLn;
        private CheckBox cbExcludeSubscriptions;
        private CheckBox chStoreInCateg;
        private Panel pnlCalendarGoogle;
        private Label label14;
        private Label lblContactsGoogle;
        private GroupBox gpActionWhenCalDel;
        private ComboBox cbActionToCalendar;
        private RadioButton rbActionRemove;
        private RadioButton rbActionMoveToOther;
        private RadioButton rbActionNotRemove;
        private ComboBox combDefCal;
        private Label lblDefCal;
        private Button btnGetCalendars;
        private Label lblCalendarsList;
        private CheckedListBox lstCalendars;
        private Label lblDBLocation;
        private RadioButton rbLocal;
        private RadioButton rbServer;
        private TextBox txtLotusDatabase;
        private Label lblLotusDatabase;
        private TextBox txtLotusServer;
        private Label lblLotusServer;
        private GroupBox gbTrayDblClick;
        private Button btnCheckGoogleCred;
        private Button btnCheckLotusCred;
        private CheckBox cbPrivGdefAlarm;
        private CheckBox cbUseSms;
        private Label lblGoogleCredDescr;
        private Label lblLotusCredDesc;
        private CheckBox cbContSkipEmpty;
        private Panel pnlContFilter;
        private GroupBox gbFilter;
        private CheckBox cbContAllCategs;
        private Label lblContFilter;
        private Label label22;
        private CheckedListBox lstContCategs;
        private Button btnContGetCategs;
        private CheckBox cbContSyncEmptyCateg;
        private CheckBox cbContSyncNewCategs;
        private CheckBox cbShowBallonAfterSync;
        private Panel pnlTasks;
        private TextBox tbTskSkipComplAgo;
        private CheckBox cbTskSkipComplAgo;
        private Panel pnlTasksOneWay;
        private CheckBox cbTasksOneWayRestore;
        private GroupBox grpTasksDirection;
        private RadioButton rbTasksOneWayGoogle2Lotus;
        private RadioButton rbTasksOneWayLotus2Google;
        private GroupBox grpTasksOneWayOnConflict;
        private RadioButton rbTasksOneWayConflictIfOlder;
        private RadioButton rbTasksOneWayConflictAlways;
        private CheckBox cbTasksSkipEmpty;
        private CheckBox cbTasksEnabled;
        private GroupBox grpTasksSyncMode;
        private RadioButton rbTasksTwoWay;
        private RadioButton rbTasksOneWay;
        private Label lblTasksSyncModeDesc;
        private Label lblTasks;
        private Label lblTasksLine;
        private Panel pnlTasksTwoWay;
        private GroupBox grpTasksTwoWayOnConflict;
        private RadioButton rbTasksTwoWayConflictGoogle;
        private RadioButton rbTasksTwoWayConflictLotus;
        private RadioButton rbTasksTwoWayConflictNewer;
        private Panel pnlTasksGoogle;
        private Label label24;
        private GroupBox gpActionWhenGroupDel;
        private ComboBox cbActGrpToTasks;
        private RadioButton rbTskActGrpRemove;
        private RadioButton rbTskActGrpMoveToOther;
        private RadioButton rbTskActGrpNotRemove;
        private ComboBox combDefTasksGroup;
        private Label lblDefTaskGroup;
        private Button btnGetTasksList;
        private Label lblTasksGroups;
        private CheckedListBox lstTaskGroups;
        private Label tskPnlGoogle;
        private Panel pnlTasksLotus;
        private Label lblTskDBLocation;
        private RadioButton rbTskLocal;
        private RadioButton rbTskServer;
        private TextBox txtTskLotusDatabase;
        private Label lblTskLotusDatabase;
        private TextBox txtTskLotusServer;
        private Label lblTskLotusServer;
        private Label label25;
        private Label lblTasksLotusNotes;
        private Label CurrLang;
        private ComboBox cbLanguage;
        private CheckBox cbPrivGdefDefaultVis;
        private TextBox tbLotusLocal;
        private TextBox tbTskLotusLocal;
        private Panel pnlContLotus;
        private TextBox tbContLotusLocal;
        private RadioButton rbContLocal;
        private RadioButton rbContServer;
        private TextBox txtContLotusDatabase;
        private Label lblContLotusDatabase;
        private TextBox txtContLotusServer;
        private Label lblContLotusServer;
        private Label lblContDelim;
        private Label lblContLotusHead;
        private Label lblContDBLocation;
        private GroupBox grpContLotABType;
        private RadioButton rbContLotManualDb;
        private RadioButton rbContLotMailDb;
        private RadioButton rbContLotMainPribAb;
        private GroupBox grpContLotABPath;
        private TextBox txtLicKey;
        private Label lbLicKey;
        private Button btnLicense;
        private Panel pnlNotebook;
        private CheckBox cbNbEnabled;
        private Panel pnlNbOneWay;
        private CheckBox cbNbOneWayRestore;
        private GroupBox grpNbDirection;
        private RadioButton rbNbOneWayGoogle2Lotus;
        private RadioButton rbNbOneWayLotus2Google;
        private GroupBox grpNbOneWayOnConflict;
        private RadioButton rbNbOneWayConflictIfOlder;
        private RadioButton rbNbOneWayConflictAlways;
        private GroupBox grpNbSyncMode;
        private RadioButton rbNbTwoWay;
        private RadioButton rbNbOneWay;
        private Label lblNbSyncModeDesc;
        private Panel pnlNbTwoWay;
        private GroupBox grpNbTwoWayOnConflict;
        private RadioButton rbNbTwoWayConflictGoogle;
        private RadioButton rbNbTwoWayConflictLotus;
        private RadioButton rbNbTwoWayConflictNewer;
        private Label lblNotebook;
        private Label label3;
        private Panel pnlNotebookLotus;
        private GroupBox grpNbLotABPath;
        private RadioButton rbNbLocal;
        private TextBox tbNbLotusLocal;
        private RadioButton rbNbServer;
        private TextBox txtNbLotusDatabase;
        private Label lblNbLotusDatabase;
        private Label lblNbLotusServer;
        private TextBox txtNbLotusServer;
        private Label lblNbDBLocation;
        private GroupBox grpNbLotDbType;
        private RadioButton rbNbLotManualDb;
        private RadioButton rbNbLotMailDb;
        private Label label6;
        private Label lblNbLotusHead;
        private Button btnAutoRunSched;
        private GroupBox gbContGrpType;
        private RadioButton rbContGrpTypeCat;
        private Label lblNbGFolderNameLbl;
        private TextBox txtNbGFolderName;
        private CheckBox cbNbContentAsHtml;
        private CheckBox cbRestartAfterSync;
        private GroupBox gbCleaningOldData;
        private CheckBox cbCleanOldBackups;
        private CheckBox cbCleanOldLogs;
        private TextBox tbCleanOldLogs;
        private TextBox tbCleanOldBackups;
        private CheckBox cbSyncRemovedEvents;
        private CheckBox cbTasksSyncRemovedTasks;
        private CheckBox cbContSyncRemovedCont;
        private CheckBox cbNbSyncRemovedDocs;
        private CheckBox cbTskMarkLotusTaskPrivate;
        private CheckBox cbLotusAuthEtoken;
        private Label lblTasksPwdDescr;
        private TextBox tbTasksPassword;
        private Label lblTasksPassword;
        private Label lblGoogleClientID;
        private CheckBox cbGoogleClientIdUseDefault;
        private TextBox txtGoogleClientSecret;
        private TextBox txtGoogleClientID;
        private Label lblGoogleClientSecret;
        private GroupBox gbGoogleOAuth;
        private Button btnGoogleOAuthHelp;
        private Label lbLicNotifDescr;
        private TextBox tbLicNotifDays;
        private Label lbLicNotifFor;
        private CheckBox cbLicNotifYes;
        private Label lbLicNotifText;
        private CheckBox cbCalJoinRdateField;
        private GroupBox grpCalGoogleOptions;
        private RadioButton rbContGrpTypeBoth;
        private RadioButton rbContGrpTypeGroups;
        #endregion

        /// <summary>
        /// Inserts a node at a given position with caption text supplied by the caller. Unlike the
        /// four-argument overload, it does not record the node in _nodedByPanel, so a panel added
        /// this way cannot be looked up there.
        /// </summary>
        private TreeNode AddNode(TreeNode parentNode, int index, string text, string imageKey, Control panel)
        {
            TreeNode child = new TreeNode(text);

            // Any Tag the panel already had is overwritten, because the panel's Tag now holds the
            // image key shared with its node.
            panel.Tag = imageKey;
            child.ImageKey = imageKey;
            child.SelectedImageKey = imageKey;
            // Links the node back to its panel, so code that has a selected node can reach the
            // panel it stands for.
            child.Tag = panel;
            // A null parent makes the new node a top-level entry of treeSettings. Otherwise it
            // becomes a child of the given node.
            if (parentNode != null)
                parentNode.Nodes.Insert(index, child);
            else
                treeSettings.Nodes.Insert(index, child);

            return child;
        }
        /// <summary>
        /// Appends a node for a panel. The caption comes from GetLangWordByPanel, so the text
        /// argument is not used for the node. Calling this twice for the same panel creates two
        /// nodes, but _nodedByPanel keeps only the second one.
        /// </summary>
        private TreeNode AddNode(TreeNode parentNode, string text, string imageKey, Control panel)
        {
            TreeNode child = new TreeNode(GetLangWordByPanel(panel));

            // Dictionary.Add throws on a key that already exists. Removing any earlier entry first
            // lets a panel be added again without an exception.
            if (_nodedByPanel.ContainsKey(panel))
                _nodedByPanel.Remove(panel);
            _nodedByPanel.Add(panel, child);

            panel.Tag = imageKey;
            child.ImageKey = imageKey;
            child.SelectedImageKey = imageKey;
            child.Tag = panel;
            if (parentNode != null)
                parentNode.Nodes.Add(child);
            else
                treeSettings.Nodes.Add(child);
            return child;
        }

        /// <summary>
        /// Enables the direction radio buttons that the policy allows for one sync type. If
        /// settings is null or the policy disables the type, nothing changes and the controls keep
        /// their current Enabled state. Only Enabled is set; no button is checked or unchecked, and
        /// fldOneWay is left as it is.
        /// </summary>
        private static void DisplaySyncDirectionFields(Settings settings, SyncType.Types syncType, RadioButton fldTwoWay, RadioButton fldOneWay, RadioButton fldOnwWayL2G, RadioButton fldOnwWayG2L)
        {
            if ((settings != null) && (settings.Policy.IsEnabled(syncType)))
            {
                bool enabledToGoogle = settings.Policy.EnabledToGoogle(syncType);
                bool enabledToLotus = settings.Policy.EnabledToLotus(syncType);

                // Two-way needs both directions. For example, enabledToGoogle true and
                // enabledToLotus false gives two-way disabled, Lotus-to-Google enabled and
                // Google-to-Lotus disabled.
                fldTwoWay.Enabled = enabledToGoogle & enabledToLotus;
                fldOnwWayL2G.Enabled = enabledToGoogle;
                fldOnwWayG2L.Enabled = enabledToLotus;
            }
        }

        /// <summary>
        /// Shows a SyncMode in the calendar controls. The first switch chooses the one-way or
        /// two-way layout, and the second checks the direction and conflict buttons. The
        /// description is then rebuilt by reading the controls back. For example,
        /// OneWayLotusToGoogleIfOlder checks rbOneWay, shows pnlOneWay, and checks
        /// rbOneWayLotus2Google and rbOneWayConflictIfOlder.
        /// </summary>
        private void UpdateCalendSyncMode(SyncMode mode)
        {
            // Sets which buttons are enabled before any are checked. A mode can still check a
            // button that the policy has just disabled, because only Enabled is set there.
            DisplaySyncDirectionFields(_settings, SyncType.Types.Events, rbTwoWay, rbOneWay, rbOneWayLotus2Google, rbOneWayGoogle2Lotus);

            switch (mode)
            {
                case SyncMode.OneWayGoogleToLotus:
                case SyncMode.OneWayGoogleToLotusIfOlder:
                case SyncMode.OneWayLotusToGoogle:
                case SyncMode.OneWayLotusToGoogleIfOlder:
                    rbOneWay.Checked = true;
                    pnlOneWay.Visible = true;
                    pnlTwoWay.Visible = false;
                    cbOneWayRestore.Visible = true;
                    break;
                // Only the four one-way values count as one-way. Every other value, including any
                // value outside the enum's named cases, gives the two-way layout.
                default:
                    rbTwoWay.Checked = true;
                    pnlOneWay.Visible = false;
                    pnlTwoWay.Visible = true;
                    cbOneWayRestore.Visible = false;
                    break;
            }
            // Checking one radio button clears the others in its group. So the direction and the
            // conflict choice are each set by a single assignment here.
            switch (mode)
            {
                case SyncMode.OneWayGoogleToLotus:
                    rbOneWayGoogle2Lotus.Checked = true;
                    rbOneWayConflictAlways.Checked = true;
                    break;
                case SyncMode.OneWayGoogleToLotusIfOlder:
                    rbOneWayGoogle2Lotus.Checked = true;
                    rbOneWayConflictIfOlder.Checked = true;
                    break;
                case SyncMode.OneWayLotusToGoogle:
                    rbOneWayLotus2Google.Checked = true;
                    rbOneWayConflictAlways.Checked = true;
                    break;
                case SyncMode.OneWayLotusToGoogleIfOlder:
                    rbOneWayLotus2Google.Checked = true;
                    rbOneWayConflictIfOlder.Checked = true;
                    break;
                case SyncMode.TwoWayGoogleToLotus:
                    rbTwoWayConflictGoogle.Checked = true;
                    break;
                case SyncMode.TwoWayLotusToGoogle:
                    rbTwoWayConflictLotus.Checked = true;
                    break;
                case SyncMode.TwoWaySelectNewer:
                    rbTwoWayConflictNewer.Checked = true;
                    break;
            }
            // The text comes from GetCalendSelectedSyncMode, so it matches what the controls now
            // hold. If the second switch left the radio buttons unchanged, the text follows their
            // earlier state, not the mode passed in.
            UpdateCalendarSyncModeDesc();
        }
        /// <summary>
        /// Rebuilds the SyncMode from the calendar radio buttons, turning around the mapping used
        /// by UpdateCalendSyncMode. Each branch falls through to a default, so one of the seven
        /// modes is always returned, even when no button in a group is checked. For example,
        /// one-way with Lotus-to-Google and "if older" checked returns OneWayLotusToGoogleIfOlder,
        /// which UpdateCalendSyncMode maps back to the same buttons.
        /// </summary>
        private SyncMode GetCalendSelectedSyncMode()
        {
            if (rbOneWay.Checked)
            {
                // If Lotus-to-Google is not checked, the direction is taken as Google-to-Lotus,
                // including when neither direction button is checked.
                if (rbOneWayLotus2Google.Checked)
                {
                    // If Always is not checked, the conflict rule is taken as "if older".
                    if (rbOneWayConflictAlways.Checked)
                        return SyncMode.OneWayLotusToGoogle;
                    else
                        return SyncMode.OneWayLotusToGoogleIfOlder;
                }
                else
                {
                    if (rbOneWayConflictAlways.Checked)
                        return SyncMode.OneWayGoogleToLotus;
                    else
                        return SyncMode.OneWayGoogleToLotusIfOlder;
                }
            }
            //Two ways
            else
            {
                // If neither the Google nor the Lotus conflict button is checked, the result is
                // TwoWaySelectNewer.
                if (rbTwoWayConflictGoogle.Checked)
                    return SyncMode.TwoWayGoogleToLotus;
                else if (rbTwoWayConflictLotus.Checked)
                    return SyncMode.TwoWayLotusToGoogle;
                else
                    return SyncMode.TwoWaySelectNewer;
            }
        }
        /// <summary>
        /// Gives the label the localized text from Lang for the mode read back from the controls.
        /// GetCalendSelectedSyncMode only returns the seven modes listed here, so each call sets
        /// one of these texts.
        /// </summary>
        private void UpdateCalendarSyncModeDesc()
        {
            // The empty string is kept only if the selected mode matches none of the seven cases
            // below.
            string desc = "";
            switch (GetCalendSelectedSyncMode())
            {
                case SyncMode.TwoWaySelectNewer:
                    desc = Lang.F4_Sett_2Cal1_syncTwoWaySelectNewerDesc;
                    break;
                case SyncMode.TwoWayLotusToGoogle:
                    desc = Lang.F4_Sett_2Cal1_syncTwoWayLotusToGoogleDesc;
                    break;
                case SyncMode.TwoWayGoogleToLotus:
                    desc = Lang.F4_Sett_2Cal1_syncTwoWayGoogleToLotusDesc;
                    break;
                case SyncMode.OneWayLotusToGoogle:
                    desc = Lang.F4_Sett_2Cal1_syncOneWayLotusToGoogleDesc;
                    break;
                case SyncMode.OneWayGoogleToLotus:
                    desc = Lang.F4_Sett_2Cal1_syncOneWayGoogleToLotusDesc;
                    break;
                case SyncMode.OneWayGoogleToLotusIfOlder:
                    desc = Lang.F4_Sett_2Cal1_syncOneWayGoogleToLotusIfOlderDesc;
                    break;
                case SyncMode.OneWayLotusToGoogleIfOlder:
                    desc = Lang.F4_Sett_2Cal1_syncOneWayLotusToGoogleIfOlderDesc;
                    break;
            }
            lblSyncModeDesc.Text = desc;
        }

        /// <summary>
        /// Collects the form into a new Settings object on the thread that owns the form. The
        /// caller gets either the filled object or null when GetFormDataToSettings reports failure.
        /// </summary>
        private Settings PrepareSettings()
        {
            // The copy is made on the calling thread before any marshaling. Only the filling step,
            // which reads control values, moves to the UI thread.
            var settings = new Settings(_settings);
            // InvokeRequired is true when the caller is not on the thread that created the form.
            // Control properties must be read on that thread.
            if (InvokeRequired)
                settings = (Settings)Invoke(new PrepareSettingsDelegate(PrepareSettings), new object[] { settings });
            else
                settings = PrepareSettings(settings);
            return settings;
        }
        /// <summary>
        /// Fills the given object from the controls and returns that same object. It must run on
        /// the UI thread, which the parameterless overload arranges.
        /// </summary>
        private Settings PrepareSettings(Settings settings)
        {
            // When GetFormDataToSettings returns false, the object is not returned. Callers must
            // check for null before using the result.
            if (!GetFormDataToSettings(settings))
                return null;
            // These three values are written after the shared gathering step, so they overwrite
            // whatever that step put into the same properties. The password is trimmed, so a value
            // of only spaces is stored as an empty string.
            settings.UseSsl = cbSsl.Checked;
            settings.LotusAuthByEtoken = cbLotusAuthEtoken.Checked;
            settings.LotusPasswd = txtLotusPasswd.Text.Trim();
            return settings;
        }
        /// <summary>
        /// Builds the Google calendar collection from the given settings, with null as the second
        /// argument and the given form as the parent. It is static and uses no state from this
        /// form.
        /// </summary>
        private static GoogleCalendars GetGoogleCalendars(Settings settings, Form parentForm)
        {
            return GoogleCalendars.CreateGoogleCalendars(settings, null, parentForm);
        }

    }
}
