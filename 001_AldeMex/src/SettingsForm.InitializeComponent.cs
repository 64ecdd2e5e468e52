/*
 * Creates the settings window's controls, suspends layout on the containers, and stacks the option
 * panels in one group beside an icon tree, before four further setup methods run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using ValbeRix;
using log4net;
using Microsoft.Win32;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Tasks.v1;
using Google.Apis.Tasks.v1.Data;
using ValbeRix.Utils;

namespace AldeMex
{
    public partial class SettingsForm : Form, IThreadHelper
    {
        #region Вложенные методы
        /// <summary>
        /// All controls are created before any property is set, because containers add children by
        /// reference and those children must already exist.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            this.grpSettings = new System.Windows.Forms.GroupBox();
            this.treeSettings = new System.Windows.Forms.TreeView();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.grpSettingsTab = new System.Windows.Forms.GroupBox();
            this.pnlContLotus = new System.Windows.Forms.Panel();
            this.gbContGrpType = new System.Windows.Forms.GroupBox();
            this.rbContGrpTypeBoth = new System.Windows.Forms.RadioButton();
            this.rbContGrpTypeGroups = new System.Windows.Forms.RadioButton();
            this.rbContGrpTypeCat = new System.Windows.Forms.RadioButton();
            this.grpContLotABPath = new System.Windows.Forms.GroupBox();
            this.rbContLocal = new System.Windows.Forms.RadioButton();
            this.tbContLotusLocal = new System.Windows.Forms.TextBox();
            this.rbContServer = new System.Windows.Forms.RadioButton();
            this.txtContLotusDatabase = new System.Windows.Forms.TextBox();
            this.lblContLotusDatabase = new System.Windows.Forms.Label();
            this.lblContLotusServer = new System.Windows.Forms.Label();
            this.txtContLotusServer = new System.Windows.Forms.TextBox();
            this.lblContDBLocation = new System.Windows.Forms.Label();
            this.grpContLotABType = new System.Windows.Forms.GroupBox();
            this.rbContLotManualDb = new System.Windows.Forms.RadioButton();
            this.rbContLotMailDb = new System.Windows.Forms.RadioButton();
            this.rbContLotMainPribAb = new System.Windows.Forms.RadioButton();
            this.lblContDelim = new System.Windows.Forms.Label();
            this.lblContLotusHead = new System.Windows.Forms.Label();
            this.pnlContFilter = new System.Windows.Forms.Panel();
            this.gbFilter = new System.Windows.Forms.GroupBox();
            this.cbContSyncNewCategs = new System.Windows.Forms.CheckBox();
            this.cbContSyncEmptyCateg = new System.Windows.Forms.CheckBox();
            this.btnContGetCategs = new System.Windows.Forms.Button();
            this.lstContCategs = new System.Windows.Forms.CheckedListBox();
            this.cbContAllCategs = new System.Windows.Forms.CheckBox();
            this.lblContFilter = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.pnlGeneral = new System.Windows.Forms.Panel();
            this.numSyncInterval = new System.Windows.Forms.NumericUpDown();
            this.gbCleaningOldData = new System.Windows.Forms.GroupBox();
            this.tbCleanOldBackups = new System.Windows.Forms.TextBox();
            this.tbCleanOldLogs = new System.Windows.Forms.TextBox();
            this.cbCleanOldBackups = new System.Windows.Forms.CheckBox();
            this.cbCleanOldLogs = new System.Windows.Forms.CheckBox();
            this.cbRestartAfterSync = new System.Windows.Forms.CheckBox();
            this.btnAutoRunSched = new System.Windows.Forms.Button();
            this.cbLanguage = new System.Windows.Forms.ComboBox();
            this.CurrLang = new System.Windows.Forms.Label();
            this.cbShowBallonAfterSync = new System.Windows.Forms.CheckBox();
            this.gbTrayDblClick = new System.Windows.Forms.GroupBox();
            this.rbTrayDblClickShow = new System.Windows.Forms.RadioButton();
            this.rbTrayDblClickRun = new System.Windows.Forms.RadioButton();
            this.chkMinimizeOnStart = new System.Windows.Forms.CheckBox();
            this.chkAutoStart = new System.Windows.Forms.CheckBox();
            this.chkMinimizeOnClose = new System.Windows.Forms.CheckBox();
            this.lblGeneralSep = new System.Windows.Forms.Label();
            this.chkSyncAuto = new System.Windows.Forms.CheckBox();
            this.lblSyncIntervalUnits = new System.Windows.Forms.Label();
            this.lblGeneralIcon = new System.Windows.Forms.Label();
            this.pnlNetwork = new System.Windows.Forms.Panel();
            this.cbNotesBaloon = new System.Windows.Forms.CheckBox();
            this.cbNetworkBaloon = new System.Windows.Forms.CheckBox();
            this.grpProxyAuth = new System.Windows.Forms.GroupBox();
            this.tbProxyPassword = new System.Windows.Forms.TextBox();
            this.lblProxyPassword = new System.Windows.Forms.Label();
            this.tbProxyUsername = new System.Windows.Forms.TextBox();
            this.lblProxyUsername = new System.Windows.Forms.Label();
            this.cbUserProxAuth = new System.Windows.Forms.CheckBox();
            this.grpProxyType = new System.Windows.Forms.GroupBox();
            this.tbProxyPort = new System.Windows.Forms.TextBox();
            this.lblProxyPort = new System.Windows.Forms.Label();
            this.tbProxyServer = new System.Windows.Forms.TextBox();
            this.lblProxyServer = new System.Windows.Forms.Label();
            this.rbProxyTypeManual = new System.Windows.Forms.RadioButton();
            this.rbProxyTypeIE = new System.Windows.Forms.RadioButton();
            this.rbProxyTypeNone = new System.Windows.Forms.RadioButton();
            this.cbSsl = new System.Windows.Forms.CheckBox();
            this.lblNetwork = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.pnlUpdates = new System.Windows.Forms.Panel();
            this.lbLastCheckUpdate = new System.Windows.Forms.Label();
            this.cbCheckDaily = new System.Windows.Forms.CheckBox();
            this.btnCheckUpdate = new System.Windows.Forms.Button();
            this.cbCheckOnStartup = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.lblUpdates = new System.Windows.Forms.Label();
            this.pnlRegistration = new System.Windows.Forms.Panel();
            this.lbLicNotifDescr = new System.Windows.Forms.Label();
            this.tbLicNotifDays = new System.Windows.Forms.TextBox();
            this.lbLicNotifFor = new System.Windows.Forms.Label();
            this.cbLicNotifYes = new System.Windows.Forms.CheckBox();
            this.lbLicNotifText = new System.Windows.Forms.Label();
            this.btnLicense = new System.Windows.Forms.Button();
            this.txtLicKey = new System.Windows.Forms.TextBox();
            this.lbLicKey = new System.Windows.Forms.Label();
            this.lbActCode = new System.Windows.Forms.Label();
            this.txtActCode = new System.Windows.Forms.TextBox();
            this.linkBuyNow = new System.Windows.Forms.LinkLabel();
            this.lbNoticeHeader = new System.Windows.Forms.Label();
            this.btnRefreshUsername = new System.Windows.Forms.Button();
            this.lbRegistration = new System.Windows.Forms.Label();
            this.txtSerial = new System.Windows.Forms.TextBox();
            this.btnRegister = new System.Windows.Forms.Button();
            this.txtNotesUser = new System.Windows.Forms.TextBox();
            this.lbUsername = new System.Windows.Forms.Label();
            this.lbSerial = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.lbNoticeBody = new System.Windows.Forms.Label();
            this.pnlGoogle = new System.Windows.Forms.Panel();
            this.gbGoogleOAuth = new System.Windows.Forms.GroupBox();
            this.btnGoogleOAuthHelp = new System.Windows.Forms.Button();
            this.lblGoogleClientSecret = new System.Windows.Forms.Label();
            this.cbGoogleClientIdUseDefault = new System.Windows.Forms.CheckBox();
            this.txtGoogleClientSecret = new System.Windows.Forms.TextBox();
            this.lblGoogleClientID = new System.Windows.Forms.Label();
            this.txtGoogleClientID = new System.Windows.Forms.TextBox();
            this.lblGoogleCredDescr = new System.Windows.Forms.Label();
            this.btnCheckGoogleCred = new System.Windows.Forms.Button();
            this.lblGoogleSep = new System.Windows.Forms.Label();
            this.lblGoogleIcon = new System.Windows.Forms.Label();
            this.txtGoogleUser = new System.Windows.Forms.TextBox();
            this.lblGoogleUser = new System.Windows.Forms.Label();
            this.pnlCalendar = new System.Windows.Forms.Panel();
            this.cbSyncRemovedEvents = new System.Windows.Forms.CheckBox();
            this.cbCalEnabled = new System.Windows.Forms.CheckBox();
            this.grpSyncMode = new System.Windows.Forms.GroupBox();
            this.rbTwoWay = new System.Windows.Forms.RadioButton();
            this.rbOneWay = new System.Windows.Forms.RadioButton();
            this.lblSyncModeDesc = new System.Windows.Forms.Label();
            this.pnlOneWay = new System.Windows.Forms.Panel();
            this.cbOneWayRestore = new System.Windows.Forms.CheckBox();
            this.grpDirection = new System.Windows.Forms.GroupBox();
            this.rbOneWayGoogle2Lotus = new System.Windows.Forms.RadioButton();
            this.rbOneWayLotus2Google = new System.Windows.Forms.RadioButton();
            this.grpOneWayOnConflict = new System.Windows.Forms.GroupBox();
            this.rbOneWayConflictIfOlder = new System.Windows.Forms.RadioButton();
            this.rbOneWayConflictAlways = new System.Windows.Forms.RadioButton();
            this.pnlTwoWay = new System.Windows.Forms.Panel();
            this.grpTwoWayOnConflict = new System.Windows.Forms.GroupBox();
            this.rbTwoWayConflictGoogle = new System.Windows.Forms.RadioButton();
            this.rbTwoWayConflictLotus = new System.Windows.Forms.RadioButton();
            this.rbTwoWayConflictNewer = new System.Windows.Forms.RadioButton();
            this.grpLimit = new System.Windows.Forms.GroupBox();
            this.lbTo = new System.Windows.Forms.Label();
            this.lbFrom = new System.Windows.Forms.Label();
            this.lblLimitDescr = new System.Windows.Forms.Label();
            this.tbLimitTo = new System.Windows.Forms.TextBox();
            this.tbLimitFrom = new System.Windows.Forms.TextBox();
            this.lblLimitTo = new System.Windows.Forms.Label();
            this.lblLimitFrom = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.lblCalendar = new System.Windows.Forms.Label();
            this.pnlLotus = new System.Windows.Forms.Panel();
            this.InteropTroblShout = new System.Windows.Forms.GroupBox();
            this.rbInterop0 = new System.Windows.Forms.RadioButton();
            this.rbInterop8 = new System.Windows.Forms.RadioButton();
            this.rbInterop6 = new System.Windows.Forms.RadioButton();
            this.InteropVersion = new System.Windows.Forms.Label();
            this.InteropTroblDescr = new System.Windows.Forms.Label();
            this.lblLotusSep = new System.Windows.Forms.Label();
            this.lblLotusIcon = new System.Windows.Forms.Label();
            this.IDSettings = new System.Windows.Forms.GroupBox();
            this.cbLotusAuthEtoken = new System.Windows.Forms.CheckBox();
            this.lblLotusCredDesc = new System.Windows.Forms.Label();
            this.btnCheckLotusCred = new System.Windows.Forms.Button();
            this.tbIdFikeDescr = new System.Windows.Forms.TextBox();
            this.rbDefinedIdFile = new System.Windows.Forms.RadioButton();
            this.rbCurentIdFile = new System.Windows.Forms.RadioButton();
            this.txtLotusPasswd = new System.Windows.Forms.TextBox();
            this.lblLotusPasswd = new System.Windows.Forms.Label();
            this.lblLotusIdFile = new System.Windows.Forms.Label();
            this.txtLotusIdFile = new System.Windows.Forms.TextBox();
            this.lblCurrentIdFile = new System.Windows.Forms.Label();
            this.btnLotusIdFile = new System.Windows.Forms.Button();
            this.pnlCalendarLotus = new System.Windows.Forms.Panel();
            this.tbLotusLocal = new System.Windows.Forms.TextBox();
            this.rbServer = new System.Windows.Forms.RadioButton();
            this.rbLocal = new System.Windows.Forms.RadioButton();
            this.txtLotusDatabase = new System.Windows.Forms.TextBox();
            this.lblLotusDatabase = new System.Windows.Forms.Label();
            this.txtLotusServer = new System.Windows.Forms.TextBox();
            this.lblLotusServer = new System.Windows.Forms.Label();
            this.cbExcludeSubscriptions = new System.Windows.Forms.CheckBox();
            this.chStoreInCateg = new System.Windows.Forms.CheckBox();
            this.label20 = new System.Windows.Forms.Label();
            this.pnlCalendarLn = new System.Windows.Forms.Label();
            this.lblDBLocation = new System.Windows.Forms.Label();
            this.pnlCalendarGoogle = new System.Windows.Forms.Panel();
            this.grpCalGoogleOptions = new System.Windows.Forms.GroupBox();
            this.cbCalJoinRdateField = new System.Windows.Forms.CheckBox();
            this.gpActionWhenCalDel = new System.Windows.Forms.GroupBox();
            this.cbActionToCalendar = new System.Windows.Forms.ComboBox();
            this.rbActionRemove = new System.Windows.Forms.RadioButton();
            this.rbActionMoveToOther = new System.Windows.Forms.RadioButton();
            this.rbActionNotRemove = new System.Windows.Forms.RadioButton();
            this.combDefCal = new System.Windows.Forms.ComboBox();
            this.lblDefCal = new System.Windows.Forms.Label();
            this.btnGetCalendars = new System.Windows.Forms.Button();
            this.lblCalendarsList = new System.Windows.Forms.Label();
            this.lstCalendars = new System.Windows.Forms.CheckedListBox();
            this.label14 = new System.Windows.Forms.Label();
            this.lblContactsGoogle = new System.Windows.Forms.Label();
            this.pnlPrivacy = new System.Windows.Forms.Panel();
            this.grpPrivDefaultLotusOptions = new System.Windows.Forms.GroupBox();
            this.rbPrivLdefPublic = new System.Windows.Forms.RadioButton();
            this.rbPrivLdefPrivate = new System.Windows.Forms.RadioButton();
            this.rbPrivLdefDefault = new System.Windows.Forms.RadioButton();
            this.grpPrivDefaultGoogleOptions = new System.Windows.Forms.GroupBox();
            this.cbPrivGdefDefaultVis = new System.Windows.Forms.CheckBox();
            this.cbUseSms = new System.Windows.Forms.CheckBox();
            this.cbPrivGdefAlarm = new System.Windows.Forms.CheckBox();
            this.cbPrivGdefEdit = new System.Windows.Forms.CheckBox();
            this.cbPrivGdefInvite = new System.Windows.Forms.CheckBox();
            this.cbPrivGdefSee = new System.Windows.Forms.CheckBox();
            this.cbPrivGdefPrivate = new System.Windows.Forms.CheckBox();
            this.grpGoogleFields = new System.Windows.Forms.GroupBox();
            this.cbPrivGcBody = new System.Windows.Forms.CheckBox();
            this.cbPrivGcParticipants = new System.Windows.Forms.CheckBox();
            this.cbPrivGcWhere = new System.Windows.Forms.CheckBox();
            this.cbPrivGcSubject = new System.Windows.Forms.CheckBox();
            this.lbPrivacyDescription = new System.Windows.Forms.Label();
            this.grpNotesFields = new System.Windows.Forms.GroupBox();
            this.cbPrivLnResources = new System.Windows.Forms.CheckBox();
            this.cbPrivLnRooms = new System.Windows.Forms.CheckBox();
            this.cbPrivLnLocation = new System.Windows.Forms.CheckBox();
            this.cbPrivLnBody = new System.Windows.Forms.CheckBox();
            this.cbPrivLnSubject = new System.Windows.Forms.CheckBox();
            this.cbPrivLnParticipants = new System.Windows.Forms.CheckBox();
            this.lblPrivacy = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.pnlTasks = new System.Windows.Forms.Panel();
            this.cbTskMarkLotusTaskPrivate = new System.Windows.Forms.CheckBox();
            this.cbTasksSyncRemovedTasks = new System.Windows.Forms.CheckBox();
            this.tbTskSkipComplAgo = new System.Windows.Forms.TextBox();
            this.cbTskSkipComplAgo = new System.Windows.Forms.CheckBox();
            this.pnlTasksOneWay = new System.Windows.Forms.Panel();
            this.cbTasksOneWayRestore = new System.Windows.Forms.CheckBox();
            this.grpTasksDirection = new System.Windows.Forms.GroupBox();
            this.rbTasksOneWayGoogle2Lotus = new System.Windows.Forms.RadioButton();
            this.rbTasksOneWayLotus2Google = new System.Windows.Forms.RadioButton();
            this.grpTasksOneWayOnConflict = new System.Windows.Forms.GroupBox();
            this.rbTasksOneWayConflictIfOlder = new System.Windows.Forms.RadioButton();
            this.rbTasksOneWayConflictAlways = new System.Windows.Forms.RadioButton();
            this.cbTasksSkipEmpty = new System.Windows.Forms.CheckBox();
            this.cbTasksEnabled = new System.Windows.Forms.CheckBox();
            this.grpTasksSyncMode = new System.Windows.Forms.GroupBox();
            this.rbTasksTwoWay = new System.Windows.Forms.RadioButton();
            this.rbTasksOneWay = new System.Windows.Forms.RadioButton();
            this.lblTasksSyncModeDesc = new System.Windows.Forms.Label();
            this.lblTasks = new System.Windows.Forms.Label();
            this.lblTasksLine = new System.Windows.Forms.Label();
            this.pnlTasksTwoWay = new System.Windows.Forms.Panel();
            this.grpTasksTwoWayOnConflict = new System.Windows.Forms.GroupBox();
            this.rbTasksTwoWayConflictGoogle = new System.Windows.Forms.RadioButton();
            this.rbTasksTwoWayConflictLotus = new System.Windows.Forms.RadioButton();
            this.rbTasksTwoWayConflictNewer = new System.Windows.Forms.RadioButton();
            this.pnlTasksLotus = new System.Windows.Forms.Panel();
            this.tbTskLotusLocal = new System.Windows.Forms.TextBox();
            this.rbTskLocal = new System.Windows.Forms.RadioButton();
            this.rbTskServer = new System.Windows.Forms.RadioButton();
            this.txtTskLotusDatabase = new System.Windows.Forms.TextBox();
            this.lblTskLotusDatabase = new System.Windows.Forms.Label();
            this.txtTskLotusServer = new System.Windows.Forms.TextBox();
            this.lblTskLotusServer = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.lblTasksLotusNotes = new System.Windows.Forms.Label();
            this.lblTskDBLocation = new System.Windows.Forms.Label();
            this.pnlTasksGoogle = new System.Windows.Forms.Panel();
            this.lblTasksPwdDescr = new System.Windows.Forms.Label();
            this.tbTasksPassword = new System.Windows.Forms.TextBox();
            this.lblTasksPassword = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.gpActionWhenGroupDel = new System.Windows.Forms.GroupBox();
            this.cbActGrpToTasks = new System.Windows.Forms.ComboBox();
            this.rbTskActGrpRemove = new System.Windows.Forms.RadioButton();
            this.rbTskActGrpMoveToOther = new System.Windows.Forms.RadioButton();
            this.rbTskActGrpNotRemove = new System.Windows.Forms.RadioButton();
            this.combDefTasksGroup = new System.Windows.Forms.ComboBox();
            this.lblDefTaskGroup = new System.Windows.Forms.Label();
            this.btnGetTasksList = new System.Windows.Forms.Button();
            this.lblTasksGroups = new System.Windows.Forms.Label();
            this.lstTaskGroups = new System.Windows.Forms.CheckedListBox();
            this.tskPnlGoogle = new System.Windows.Forms.Label();
            this.pnlNotebook = new System.Windows.Forms.Panel();
            this.cbNbSyncRemovedDocs = new System.Windows.Forms.CheckBox();
            this.cbNbContentAsHtml = new System.Windows.Forms.CheckBox();
            this.txtNbGFolderName = new System.Windows.Forms.TextBox();
            this.lblNbGFolderNameLbl = new System.Windows.Forms.Label();
            this.cbNbEnabled = new System.Windows.Forms.CheckBox();
            this.pnlNbOneWay = new System.Windows.Forms.Panel();
            this.cbNbOneWayRestore = new System.Windows.Forms.CheckBox();
            this.grpNbDirection = new System.Windows.Forms.GroupBox();
            this.rbNbOneWayGoogle2Lotus = new System.Windows.Forms.RadioButton();
            this.rbNbOneWayLotus2Google = new System.Windows.Forms.RadioButton();
            this.grpNbOneWayOnConflict = new System.Windows.Forms.GroupBox();
            this.rbNbOneWayConflictIfOlder = new System.Windows.Forms.RadioButton();
            this.rbNbOneWayConflictAlways = new System.Windows.Forms.RadioButton();
            this.grpNbSyncMode = new System.Windows.Forms.GroupBox();
            this.rbNbTwoWay = new System.Windows.Forms.RadioButton();
            this.rbNbOneWay = new System.Windows.Forms.RadioButton();
            this.lblNbSyncModeDesc = new System.Windows.Forms.Label();
            this.pnlNbTwoWay = new System.Windows.Forms.Panel();
            this.grpNbTwoWayOnConflict = new System.Windows.Forms.GroupBox();
            this.rbNbTwoWayConflictGoogle = new System.Windows.Forms.RadioButton();
            this.rbNbTwoWayConflictLotus = new System.Windows.Forms.RadioButton();
            this.rbNbTwoWayConflictNewer = new System.Windows.Forms.RadioButton();
            this.lblNotebook = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.pnlNotebookLotus = new System.Windows.Forms.Panel();
            this.grpNbLotABPath = new System.Windows.Forms.GroupBox();
            this.rbNbLocal = new System.Windows.Forms.RadioButton();
            this.tbNbLotusLocal = new System.Windows.Forms.TextBox();
            this.rbNbServer = new System.Windows.Forms.RadioButton();
            this.txtNbLotusDatabase = new System.Windows.Forms.TextBox();
            this.lblNbLotusDatabase = new System.Windows.Forms.Label();
            this.lblNbLotusServer = new System.Windows.Forms.Label();
            this.txtNbLotusServer = new System.Windows.Forms.TextBox();
            this.lblNbDBLocation = new System.Windows.Forms.Label();
            this.grpNbLotDbType = new System.Windows.Forms.GroupBox();
            this.rbNbLotManualDb = new System.Windows.Forms.RadioButton();
            this.rbNbLotMailDb = new System.Windows.Forms.RadioButton();
            this.label6 = new System.Windows.Forms.Label();
            this.lblNbLotusHead = new System.Windows.Forms.Label();
            this.pnlContacts = new System.Windows.Forms.Panel();
            this.cbContSyncRemovedCont = new System.Windows.Forms.CheckBox();
            this.cbContSkipEmpty = new System.Windows.Forms.CheckBox();
            this.cbContEnabled = new System.Windows.Forms.CheckBox();
            this.gbContFirstRun = new System.Windows.Forms.GroupBox();
            this.rbContactsGoogleOverwrites = new System.Windows.Forms.RadioButton();
            this.rbContactsLotusOverwrites = new System.Windows.Forms.RadioButton();
            this.rbContactsMerge = new System.Windows.Forms.RadioButton();
            this.pnlContOneWay = new System.Windows.Forms.Panel();
            this.cbContOneWayRestore = new System.Windows.Forms.CheckBox();
            this.grpContDirection = new System.Windows.Forms.GroupBox();
            this.rbContOneWayGoogle2Lotus = new System.Windows.Forms.RadioButton();
            this.rbContOneWayLotus2Google = new System.Windows.Forms.RadioButton();
            this.grpContOneWayOnConflict = new System.Windows.Forms.GroupBox();
            this.rbContOneWayConflictIfOlder = new System.Windows.Forms.RadioButton();
            this.rbContOneWayConflictAlways = new System.Windows.Forms.RadioButton();
            this.grpContSyncMode = new System.Windows.Forms.GroupBox();
            this.rbContTwoWay = new System.Windows.Forms.RadioButton();
            this.rbContOneWay = new System.Windows.Forms.RadioButton();
            this.lblContSyncModeDesc = new System.Windows.Forms.Label();
            this.pnlContTwoWay = new System.Windows.Forms.Panel();
            this.grpContTwoWayOnConflict = new System.Windows.Forms.GroupBox();
            this.rbContTwoWayConflictGoogle = new System.Windows.Forms.RadioButton();
            this.rbContTwoWayConflictLotus = new System.Windows.Forms.RadioButton();
            this.rbContTwoWayConflictNewer = new System.Windows.Forms.RadioButton();
            this.lblContacts = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnAbout = new System.Windows.Forms.Button();
            this.btnWizard = new System.Windows.Forms.Button();
            this.grpSettings.SuspendLayout();
            this.grpSettingsTab.SuspendLayout();
            this.pnlContLotus.SuspendLayout();
            this.gbContGrpType.SuspendLayout();
            this.grpContLotABPath.SuspendLayout();
            this.grpContLotABType.SuspendLayout();
            this.pnlContFilter.SuspendLayout();
            this.gbFilter.SuspendLayout();
            this.pnlGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSyncInterval)).BeginInit();
            this.gbCleaningOldData.SuspendLayout();
            this.gbTrayDblClick.SuspendLayout();
            this.pnlNetwork.SuspendLayout();
            this.grpProxyAuth.SuspendLayout();
            this.grpProxyType.SuspendLayout();
            this.pnlUpdates.SuspendLayout();
            this.pnlRegistration.SuspendLayout();
            this.pnlGoogle.SuspendLayout();
            this.gbGoogleOAuth.SuspendLayout();
            this.pnlCalendar.SuspendLayout();
            this.grpSyncMode.SuspendLayout();
            this.pnlOneWay.SuspendLayout();
            this.grpDirection.SuspendLayout();
            this.grpOneWayOnConflict.SuspendLayout();
            this.pnlTwoWay.SuspendLayout();
            this.grpTwoWayOnConflict.SuspendLayout();
            this.grpLimit.SuspendLayout();
            this.pnlLotus.SuspendLayout();
            this.InteropTroblShout.SuspendLayout();
            this.IDSettings.SuspendLayout();
            this.pnlCalendarLotus.SuspendLayout();
            this.pnlCalendarGoogle.SuspendLayout();
            this.grpCalGoogleOptions.SuspendLayout();
            this.gpActionWhenCalDel.SuspendLayout();
            this.pnlPrivacy.SuspendLayout();
            this.grpPrivDefaultLotusOptions.SuspendLayout();
            this.grpPrivDefaultGoogleOptions.SuspendLayout();
            this.grpGoogleFields.SuspendLayout();
            this.grpNotesFields.SuspendLayout();
            this.pnlTasks.SuspendLayout();
            this.pnlTasksOneWay.SuspendLayout();
            this.grpTasksDirection.SuspendLayout();
            this.grpTasksOneWayOnConflict.SuspendLayout();
            this.grpTasksSyncMode.SuspendLayout();
            this.pnlTasksTwoWay.SuspendLayout();
            this.grpTasksTwoWayOnConflict.SuspendLayout();
            this.pnlTasksLotus.SuspendLayout();
            this.pnlTasksGoogle.SuspendLayout();
            this.gpActionWhenGroupDel.SuspendLayout();
            this.pnlNotebook.SuspendLayout();
            this.pnlNbOneWay.SuspendLayout();
            this.grpNbDirection.SuspendLayout();
            this.grpNbOneWayOnConflict.SuspendLayout();
            this.grpNbSyncMode.SuspendLayout();
            this.pnlNbTwoWay.SuspendLayout();
            this.grpNbTwoWayOnConflict.SuspendLayout();
            this.pnlNotebookLotus.SuspendLayout();
            this.grpNbLotABPath.SuspendLayout();
            this.grpNbLotDbType.SuspendLayout();
            this.pnlContacts.SuspendLayout();
            this.gbContFirstRun.SuspendLayout();
            this.pnlContOneWay.SuspendLayout();
            this.grpContDirection.SuspendLayout();
            this.grpContOneWayOnConflict.SuspendLayout();
            this.grpContSyncMode.SuspendLayout();
            this.pnlContTwoWay.SuspendLayout();
            this.grpContTwoWayOnConflict.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpSettings
            // 
            this.grpSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpSettings.Controls.Add(this.treeSettings);
            this.grpSettings.Controls.Add(this.grpSettingsTab);
            this.grpSettings.Location = new System.Drawing.Point(16, 15);
            this.grpSettings.Margin = new System.Windows.Forms.Padding(4);
            this.grpSettings.Name = "grpSettings";
            this.grpSettings.Padding = new System.Windows.Forms.Padding(4);
            this.grpSettings.Size = new System.Drawing.Size(685, 625);
            this.grpSettings.TabIndex = 1;
            this.grpSettings.TabStop = false;
            // 
            // treeSettings
            // 
            this.treeSettings.HideSelection = false;
            this.treeSettings.ImageIndex = 0;
            this.treeSettings.ImageList = this.imgList;
            this.treeSettings.ItemHeight = 26;
            this.treeSettings.Location = new System.Drawing.Point(8, 23);
            this.treeSettings.Margin = new System.Windows.Forms.Padding(4);
            this.treeSettings.Name = "treeSettings";
            this.treeSettings.SelectedImageIndex = 0;
            this.treeSettings.ShowRootLines = false;
            this.treeSettings.Size = new System.Drawing.Size(195, 594);
            this.treeSettings.TabIndex = 0;
            this.treeSettings.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeSettings_BeforeCollapse);
            this.treeSettings.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeSettings_BeforeExpand);
            this.treeSettings.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeSettings_AfterSelect);
            // 
            // imgList
            // 
            // The list's image stream can't be produced here (Mono can't write an ImageListStreamer):
            // 15 blank placeholders stand in for its images, so the keys below have images to name.
            for (int i = 0; i < 15; i++) this.imgList.Images.Add(new System.Drawing.Bitmap(16, 16));
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            this.imgList.Images.SetKeyName(0, "general");
            this.imgList.Images.SetKeyName(1, "lotus");
            this.imgList.Images.SetKeyName(2, "google");
            this.imgList.Images.SetKeyName(3, "updates");
            this.imgList.Images.SetKeyName(4, "registration");
            this.imgList.Images.SetKeyName(5, "privacy1");
            this.imgList.Images.SetKeyName(6, "network1");
            this.imgList.Images.SetKeyName(7, "contacts1");
            this.imgList.Images.SetKeyName(8, "calendar1");
            this.imgList.Images.SetKeyName(9, "calendar");
            this.imgList.Images.SetKeyName(10, "contacts");
            this.imgList.Images.SetKeyName(11, "network");
            this.imgList.Images.SetKeyName(12, "privacy");
            this.imgList.Images.SetKeyName(13, "tasks");
            this.imgList.Images.SetKeyName(14, "notebook");
            // 
            // grpSettingsTab
            // 
            this.grpSettingsTab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSettingsTab.Controls.Add(this.pnlContLotus);
            this.grpSettingsTab.Controls.Add(this.pnlContFilter);
            this.grpSettingsTab.Controls.Add(this.pnlGeneral);
            this.grpSettingsTab.Controls.Add(this.pnlNetwork);
            this.grpSettingsTab.Controls.Add(this.pnlUpdates);
            this.grpSettingsTab.Controls.Add(this.pnlRegistration);
            this.grpSettingsTab.Controls.Add(this.pnlGoogle);
            this.grpSettingsTab.Controls.Add(this.pnlCalendar);
            this.grpSettingsTab.Controls.Add(this.pnlLotus);
            this.grpSettingsTab.Controls.Add(this.pnlCalendarLotus);
            this.grpSettingsTab.Controls.Add(this.pnlCalendarGoogle);
            this.grpSettingsTab.Controls.Add(this.pnlPrivacy);
            this.grpSettingsTab.Controls.Add(this.pnlTasks);
            this.grpSettingsTab.Controls.Add(this.pnlTasksLotus);
            this.grpSettingsTab.Controls.Add(this.pnlTasksGoogle);
            this.grpSettingsTab.Controls.Add(this.pnlNotebook);
            this.grpSettingsTab.Controls.Add(this.pnlNotebookLotus);
            this.grpSettingsTab.Controls.Add(this.pnlContacts);
            this.grpSettingsTab.Location = new System.Drawing.Point(212, 16);
            this.grpSettingsTab.Margin = new System.Windows.Forms.Padding(4);
            this.grpSettingsTab.Name = "grpSettingsTab";
            this.grpSettingsTab.Padding = new System.Windows.Forms.Padding(4);
            this.grpSettingsTab.Size = new System.Drawing.Size(468, 601);
            this.grpSettingsTab.TabIndex = 12;
            this.grpSettingsTab.TabStop = false;
            // 
            // pnlContLotus
            // 
            this.pnlContLotus.Controls.Add(this.gbContGrpType);
            this.pnlContLotus.Controls.Add(this.grpContLotABPath);
            this.pnlContLotus.Controls.Add(this.grpContLotABType);
            this.pnlContLotus.Controls.Add(this.lblContDelim);
            this.pnlContLotus.Controls.Add(this.lblContLotusHead);
            this.pnlContLotus.Location = new System.Drawing.Point(7, 10);
            this.pnlContLotus.Margin = new System.Windows.Forms.Padding(4);
            this.pnlContLotus.Name = "pnlContLotus";
            this.pnlContLotus.Size = new System.Drawing.Size(459, 580);
            this.pnlContLotus.TabIndex = 27;
            // 
            // gbContGrpType
            // 
            this.gbContGrpType.Controls.Add(this.rbContGrpTypeBoth);
            this.gbContGrpType.Controls.Add(this.rbContGrpTypeGroups);
            this.gbContGrpType.Controls.Add(this.rbContGrpTypeCat);
            this.gbContGrpType.Location = new System.Drawing.Point(21, 336);
            this.gbContGrpType.Margin = new System.Windows.Forms.Padding(4);
            this.gbContGrpType.Name = "gbContGrpType";
            this.gbContGrpType.Padding = new System.Windows.Forms.Padding(4);
            this.gbContGrpType.Size = new System.Drawing.Size(427, 110);
            this.gbContGrpType.TabIndex = 31;
            this.gbContGrpType.TabStop = false;
            this.gbContGrpType.Text = "Synchronize Google groups with Lotus Notes:";
            this.gbContGrpType.Visible = false;
            // 
            // rbContGrpTypeBoth
            // 
            this.rbContGrpTypeBoth.AutoSize = true;
            this.rbContGrpTypeBoth.Enabled = false;
            this.rbContGrpTypeBoth.Location = new System.Drawing.Point(12, 81);
            this.rbContGrpTypeBoth.Margin = new System.Windows.Forms.Padding(4);
            this.rbContGrpTypeBoth.Name = "rbContGrpTypeBoth";
            this.rbContGrpTypeBoth.Size = new System.Drawing.Size(53, 19);
            this.rbContGrpTypeBoth.TabIndex = 2;
            this.rbContGrpTypeBoth.TabStop = true;
            this.rbContGrpTypeBoth.Text = "Both";
            this.rbContGrpTypeBoth.UseVisualStyleBackColor = true;
            // 
            // rbContGrpTypeGroups
            // 
            this.rbContGrpTypeGroups.AutoSize = true;
            this.rbContGrpTypeGroups.Enabled = false;
            this.rbContGrpTypeGroups.Location = new System.Drawing.Point(12, 53);
            this.rbContGrpTypeGroups.Margin = new System.Windows.Forms.Padding(4);
            this.rbContGrpTypeGroups.Name = "rbContGrpTypeGroups";
            this.rbContGrpTypeGroups.Size = new System.Drawing.Size(68, 19);
            this.rbContGrpTypeGroups.TabIndex = 1;
            this.rbContGrpTypeGroups.TabStop = true;
            this.rbContGrpTypeGroups.Text = "Groups";
            this.rbContGrpTypeGroups.UseVisualStyleBackColor = true;
            // 
            // rbContGrpTypeCat
            // 
            this.rbContGrpTypeCat.AutoSize = true;
            this.rbContGrpTypeCat.Location = new System.Drawing.Point(12, 25);
            this.rbContGrpTypeCat.Margin = new System.Windows.Forms.Padding(4);
            this.rbContGrpTypeCat.Name = "rbContGrpTypeCat";
            this.rbContGrpTypeCat.Size = new System.Drawing.Size(87, 19);
            this.rbContGrpTypeCat.TabIndex = 0;
            this.rbContGrpTypeCat.TabStop = true;
            this.rbContGrpTypeCat.Text = "Categories";
            this.rbContGrpTypeCat.UseVisualStyleBackColor = true;
            // 
            // grpContLotABPath
            // 
            this.grpContLotABPath.Controls.Add(this.rbContLocal);
            this.grpContLotABPath.Controls.Add(this.tbContLotusLocal);
            this.grpContLotABPath.Controls.Add(this.rbContServer);
            this.grpContLotABPath.Controls.Add(this.txtContLotusDatabase);
            this.grpContLotABPath.Controls.Add(this.lblContLotusDatabase);
            this.grpContLotABPath.Controls.Add(this.lblContLotusServer);
            this.grpContLotABPath.Controls.Add(this.txtContLotusServer);
            this.grpContLotABPath.Controls.Add(this.lblContDBLocation);
            this.grpContLotABPath.Location = new System.Drawing.Point(21, 185);
            this.grpContLotABPath.Margin = new System.Windows.Forms.Padding(4);
            this.grpContLotABPath.Name = "grpContLotABPath";
            this.grpContLotABPath.Padding = new System.Windows.Forms.Padding(4);
            this.grpContLotABPath.Size = new System.Drawing.Size(427, 144);
            this.grpContLotABPath.TabIndex = 29;
            this.grpContLotABPath.TabStop = false;
            this.grpContLotABPath.Text = "Address Book Path";
            // 
            // rbContLocal
            // 
            this.rbContLocal.AutoSize = true;
            this.rbContLocal.Location = new System.Drawing.Point(183, 49);
            this.rbContLocal.Margin = new System.Windows.Forms.Padding(4);
            this.rbContLocal.Name = "rbContLocal";
            this.rbContLocal.Size = new System.Drawing.Size(125, 19);
            this.rbContLocal.TabIndex = 22;
            this.rbContLocal.Text = "Local Workstation";
            this.rbContLocal.UseVisualStyleBackColor = true;
            this.rbContLocal.CheckedChanged += new System.EventHandler(this.rbContLocal_CheckedChanged);
            // 
            // tbContLotusLocal
            // 
            this.tbContLotusLocal.Enabled = false;
            this.tbContLotusLocal.Location = new System.Drawing.Point(183, 79);
            this.tbContLotusLocal.Margin = new System.Windows.Forms.Padding(4);
            this.tbContLotusLocal.Name = "tbContLotusLocal";
            this.tbContLotusLocal.ReadOnly = true;
            this.tbContLotusLocal.Size = new System.Drawing.Size(220, 20);
            this.tbContLotusLocal.TabIndex = 26;
            this.tbContLotusLocal.Text = "Local";
            // 
            // rbContServer
            // 
            this.rbContServer.AutoSize = true;
            this.rbContServer.Location = new System.Drawing.Point(183, 22);
            this.rbContServer.Margin = new System.Windows.Forms.Padding(4);
            this.rbContServer.Name = "rbContServer";
            this.rbContServer.Size = new System.Drawing.Size(63, 19);
            this.rbContServer.TabIndex = 21;
            this.rbContServer.Text = "Server";
            this.rbContServer.UseVisualStyleBackColor = true;
            this.rbContServer.CheckedChanged += new System.EventHandler(this.rbContServer_CheckedChanged);
            // 
            // txtContLotusDatabase
            // 
            this.txtContLotusDatabase.Location = new System.Drawing.Point(183, 110);
            this.txtContLotusDatabase.Margin = new System.Windows.Forms.Padding(4);
            this.txtContLotusDatabase.Name = "txtContLotusDatabase";
            this.txtContLotusDatabase.Size = new System.Drawing.Size(220, 20);
            this.txtContLotusDatabase.TabIndex = 24;
            // 
            // lblContLotusDatabase
            // 
            this.lblContLotusDatabase.AutoSize = true;
            this.lblContLotusDatabase.Location = new System.Drawing.Point(12, 113);
            this.lblContLotusDatabase.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblContLotusDatabase.Name = "lblContLotusDatabase";
            this.lblContLotusDatabase.Size = new System.Drawing.Size(87, 15);
            this.lblContLotusDatabase.TabIndex = 18;
            this.lblContLotusDatabase.Text = "Mail Database";
            // 
            // lblContLotusServer
            // 
            this.lblContLotusServer.AutoSize = true;
            this.lblContLotusServer.Location = new System.Drawing.Point(12, 84);
            this.lblContLotusServer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblContLotusServer.Name = "lblContLotusServer";
            this.lblContLotusServer.Size = new System.Drawing.Size(89, 15);
            this.lblContLotusServer.TabIndex = 17;
            this.lblContLotusServer.Text = "Domino Server";
            // 
            // txtContLotusServer
            // 
            this.txtContLotusServer.Location = new System.Drawing.Point(183, 79);
            this.txtContLotusServer.Margin = new System.Windows.Forms.Padding(4);
            this.txtContLotusServer.Name = "txtContLotusServer";
            this.txtContLotusServer.Size = new System.Drawing.Size(220, 20);
            this.txtContLotusServer.TabIndex = 23;
            // 
            // lblContDBLocation
            // 
            this.lblContDBLocation.AutoSize = true;
            this.lblContDBLocation.Location = new System.Drawing.Point(12, 25);
            this.lblContDBLocation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblContDBLocation.Name = "lblContDBLocation";
            this.lblContDBLocation.Size = new System.Drawing.Size(110, 15);
            this.lblContDBLocation.TabIndex = 23;
            this.lblContDBLocation.Text = "Database Location";
            // 
            // grpContLotABType
            // 
            this.grpContLotABType.Controls.Add(this.rbContLotManualDb);
            this.grpContLotABType.Controls.Add(this.rbContLotMailDb);
            this.grpContLotABType.Controls.Add(this.rbContLotMainPribAb);
            this.grpContLotABType.Location = new System.Drawing.Point(21, 64);
            this.grpContLotABType.Margin = new System.Windows.Forms.Padding(4);
            this.grpContLotABType.Name = "grpContLotABType";
            this.grpContLotABType.Padding = new System.Windows.Forms.Padding(4);
            this.grpContLotABType.Size = new System.Drawing.Size(427, 113);
            this.grpContLotABType.TabIndex = 28;
            this.grpContLotABType.TabStop = false;
            this.grpContLotABType.Text = "Address Book Type";
            // 
            // rbContLotManualDb
            // 
            this.rbContLotManualDb.AutoSize = true;
            this.rbContLotManualDb.Location = new System.Drawing.Point(12, 81);
            this.rbContLotManualDb.Margin = new System.Windows.Forms.Padding(4);
            this.rbContLotManualDb.Name = "rbContLotManualDb";
            this.rbContLotManualDb.Size = new System.Drawing.Size(124, 19);
            this.rbContLotManualDb.TabIndex = 12;
            this.rbContLotManualDb.Text = "Defined Manually";
            this.rbContLotManualDb.UseVisualStyleBackColor = true;
            this.rbContLotManualDb.CheckedChanged += new System.EventHandler(this.rbContLotManualDb_CheckedChanged);
            // 
            // rbContLotMailDb
            // 
            this.rbContLotMailDb.AutoSize = true;
            this.rbContLotMailDb.Location = new System.Drawing.Point(12, 53);
            this.rbContLotMailDb.Margin = new System.Windows.Forms.Padding(4);
            this.rbContLotMailDb.Name = "rbContLotMailDb";
            this.rbContLotMailDb.Size = new System.Drawing.Size(108, 19);
            this.rbContLotMailDb.TabIndex = 11;
            this.rbContLotMailDb.Text = "Mail Database";
            this.rbContLotMailDb.UseVisualStyleBackColor = true;
            this.rbContLotMailDb.CheckedChanged += new System.EventHandler(this.rbContLotMailDb_CheckedChanged);
            // 
            // rbContLotMainPribAb
            // 
            this.rbContLotMainPribAb.AutoSize = true;
            this.rbContLotMainPribAb.Location = new System.Drawing.Point(12, 25);
            this.rbContLotMainPribAb.Margin = new System.Windows.Forms.Padding(4);
            this.rbContLotMainPribAb.Name = "rbContLotMainPribAb";
            this.rbContLotMainPribAb.Size = new System.Drawing.Size(174, 19);
            this.rbContLotMainPribAb.TabIndex = 10;
            this.rbContLotMainPribAb.Text = "Main Private Address Book";
            this.rbContLotMainPribAb.UseVisualStyleBackColor = true;
            this.rbContLotMainPribAb.CheckedChanged += new System.EventHandler(this.rbContLotMainPribAb_CheckedChanged);
            // 
            // lblContDelim
            // 
            this.lblContDelim.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblContDelim.Location = new System.Drawing.Point(21, 55);
            this.lblContDelim.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblContDelim.Name = "lblContDelim";
            this.lblContDelim.Size = new System.Drawing.Size(427, 2);
            this.lblContDelim.TabIndex = 10;
            // 
            // lblContLotusHead
            // 
            this.lblContLotusHead.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblContLotusHead.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblContLotusHead.ImageKey = "lotus";
            this.lblContLotusHead.ImageList = this.imgList;
            this.lblContLotusHead.Location = new System.Drawing.Point(17, 12);
            this.lblContLotusHead.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblContLotusHead.Name = "lblContLotusHead";
            this.lblContLotusHead.Size = new System.Drawing.Size(427, 36);
            this.lblContLotusHead.TabIndex = 9;
            this.lblContLotusHead.Text = "Lotus Notes";
            this.lblContLotusHead.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlContFilter
            // 
            this.pnlContFilter.Controls.Add(this.gbFilter);
            this.pnlContFilter.Controls.Add(this.lblContFilter);
            this.pnlContFilter.Controls.Add(this.label22);
            this.pnlContFilter.Location = new System.Drawing.Point(7, 10);
            this.pnlContFilter.Margin = new System.Windows.Forms.Padding(4);
            this.pnlContFilter.Name = "pnlContFilter";
            this.pnlContFilter.Size = new System.Drawing.Size(459, 580);
            this.pnlContFilter.TabIndex = 22;
            // 
            // gbFilter
            // 
            this.gbFilter.Controls.Add(this.cbContSyncNewCategs);
            this.gbFilter.Controls.Add(this.cbContSyncEmptyCateg);
            this.gbFilter.Controls.Add(this.btnContGetCategs);
            this.gbFilter.Controls.Add(this.lstContCategs);
            this.gbFilter.Controls.Add(this.cbContAllCategs);
            this.gbFilter.Location = new System.Drawing.Point(21, 64);
            this.gbFilter.Margin = new System.Windows.Forms.Padding(4);
            this.gbFilter.Name = "gbFilter";
            this.gbFilter.Padding = new System.Windows.Forms.Padding(4);
            this.gbFilter.Size = new System.Drawing.Size(427, 482);
            this.gbFilter.TabIndex = 18;
            this.gbFilter.TabStop = false;
            this.gbFilter.Text = "Filter by categories";
            // 
            // cbContSyncNewCategs
            // 
            this.cbContSyncNewCategs.Location = new System.Drawing.Point(12, 412);
            this.cbContSyncNewCategs.Margin = new System.Windows.Forms.Padding(4);
            this.cbContSyncNewCategs.Name = "cbContSyncNewCategs";
            this.cbContSyncNewCategs.Size = new System.Drawing.Size(411, 65);
            this.cbContSyncNewCategs.TabIndex = 5;
            this.cbContSyncNewCategs.Text = "Synchronize contacts with categories not present in this list (ex. created after t" +
    "his list is built) qwe qwe qww qwe qwe qwe qwe ";
            this.cbContSyncNewCategs.UseVisualStyleBackColor = true;
            // 
            // cbContSyncEmptyCateg
            // 
            this.cbContSyncEmptyCateg.Location = new System.Drawing.Point(12, 44);
            this.cbContSyncEmptyCateg.Margin = new System.Windows.Forms.Padding(4);
            this.cbContSyncEmptyCateg.Name = "cbContSyncEmptyCateg";
            this.cbContSyncEmptyCateg.Size = new System.Drawing.Size(407, 37);
            this.cbContSyncEmptyCateg.TabIndex = 4;
            this.cbContSyncEmptyCateg.Text = "Synchronize contacts without any category assigned";
            this.cbContSyncEmptyCateg.UseVisualStyleBackColor = true;
            // 
            // btnContGetCategs
            // 
            this.btnContGetCategs.Location = new System.Drawing.Point(227, 87);
            this.btnContGetCategs.Margin = new System.Windows.Forms.Padding(4);
            this.btnContGetCategs.Name = "btnContGetCategs";
            this.btnContGetCategs.Size = new System.Drawing.Size(184, 27);
            this.btnContGetCategs.TabIndex = 3;
            this.btnContGetCategs.Text = "Retrieve Categories";
            this.btnContGetCategs.UseVisualStyleBackColor = true;
            this.btnContGetCategs.Click += new System.EventHandler(this.btnContGetCategs_Click);
            // 
            // lstContCategs
            // 
            this.lstContCategs.FormattingEnabled = true;
            this.lstContCategs.Location = new System.Drawing.Point(12, 130);
            this.lstContCategs.Margin = new System.Windows.Forms.Padding(4);
            this.lstContCategs.Name = "lstContCategs";
            this.lstContCategs.Size = new System.Drawing.Size(399, 259);
            this.lstContCategs.TabIndex = 2;
            // 
            // cbContAllCategs
            // 
            this.cbContAllCategs.AutoSize = true;
            this.cbContAllCategs.Location = new System.Drawing.Point(12, 25);
            this.cbContAllCategs.Margin = new System.Windows.Forms.Padding(4);
            this.cbContAllCategs.Name = "cbContAllCategs";
            this.cbContAllCategs.Size = new System.Drawing.Size(160, 19);
            this.cbContAllCategs.TabIndex = 1;
            this.cbContAllCategs.Text = "Synchronize all contacts";
            this.cbContAllCategs.UseVisualStyleBackColor = true;
            this.cbContAllCategs.CheckedChanged += new System.EventHandler(this.cbContAllCategs_CheckedChanged);
            // 
            // lblContFilter
            // 
            this.lblContFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblContFilter.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblContFilter.ImageKey = "contacts";
            this.lblContFilter.ImageList = this.imgList;
            this.lblContFilter.Location = new System.Drawing.Point(17, 12);
            this.lblContFilter.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblContFilter.Name = "lblContFilter";
            this.lblContFilter.Size = new System.Drawing.Size(427, 36);
            this.lblContFilter.TabIndex = 9;
            this.lblContFilter.Text = "Filtering";
            this.lblContFilter.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label22
            // 
            this.label22.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label22.Location = new System.Drawing.Point(21, 55);
            this.label22.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(427, 2);
            this.label22.TabIndex = 10;
            // 
            // pnlGeneral
            // 
            this.pnlGeneral.Controls.Add(this.numSyncInterval);
            this.pnlGeneral.Controls.Add(this.gbCleaningOldData);
            this.pnlGeneral.Controls.Add(this.cbRestartAfterSync);
            this.pnlGeneral.Controls.Add(this.btnAutoRunSched);
            this.pnlGeneral.Controls.Add(this.cbLanguage);
            this.pnlGeneral.Controls.Add(this.CurrLang);
            this.pnlGeneral.Controls.Add(this.cbShowBallonAfterSync);
            this.pnlGeneral.Controls.Add(this.gbTrayDblClick);
            this.pnlGeneral.Controls.Add(this.chkMinimizeOnStart);
            this.pnlGeneral.Controls.Add(this.chkAutoStart);
            this.pnlGeneral.Controls.Add(this.chkMinimizeOnClose);
            this.pnlGeneral.Controls.Add(this.lblGeneralSep);
            this.pnlGeneral.Controls.Add(this.chkSyncAuto);
            this.pnlGeneral.Controls.Add(this.lblSyncIntervalUnits);
            this.pnlGeneral.Controls.Add(this.lblGeneralIcon);
            this.pnlGeneral.Location = new System.Drawing.Point(7, 10);
            this.pnlGeneral.Margin = new System.Windows.Forms.Padding(4);
            this.pnlGeneral.Name = "pnlGeneral";
            this.pnlGeneral.Size = new System.Drawing.Size(459, 580);
            this.pnlGeneral.TabIndex = 6;
            // 
            // numSyncInterval
            // 
            this.numSyncInterval.Enabled = false;
            this.numSyncInterval.Location = new System.Drawing.Point(325, 108);
            this.numSyncInterval.Margin = new System.Windows.Forms.Padding(4);
            this.numSyncInterval.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.numSyncInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSyncInterval.Name = "numSyncInterval";
            this.numSyncInterval.Size = new System.Drawing.Size(47, 20);
            this.numSyncInterval.TabIndex = 3;
            this.numSyncInterval.ThousandsSeparator = true;
            this.numSyncInterval.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSyncInterval.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.numSyncInterval_KeyPress);
            // 
            // gbCleaningOldData
            // 
            this.gbCleaningOldData.Controls.Add(this.tbCleanOldBackups);
            this.gbCleaningOldData.Controls.Add(this.tbCleanOldLogs);
            this.gbCleaningOldData.Controls.Add(this.cbCleanOldBackups);
            this.gbCleaningOldData.Controls.Add(this.cbCleanOldLogs);
            this.gbCleaningOldData.Location = new System.Drawing.Point(21, 399);
            this.gbCleaningOldData.Margin = new System.Windows.Forms.Padding(4);
            this.gbCleaningOldData.Name = "gbCleaningOldData";
            this.gbCleaningOldData.Padding = new System.Windows.Forms.Padding(4);
            this.gbCleaningOldData.Size = new System.Drawing.Size(427, 80);
            this.gbCleaningOldData.TabIndex = 30;
            this.gbCleaningOldData.TabStop = false;
            this.gbCleaningOldData.Text = "Cleaning logs and backups";
            // 
            // tbCleanOldBackups
            // 
            this.tbCleanOldBackups.Location = new System.Drawing.Point(368, 50);
            this.tbCleanOldBackups.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tbCleanOldBackups.Name = "tbCleanOldBackups";
            this.tbCleanOldBackups.Size = new System.Drawing.Size(49, 20);
            this.tbCleanOldBackups.TabIndex = 23;
            this.tbCleanOldBackups.Text = "30";
            this.tbCleanOldBackups.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbCleanOldBackups.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbCleanOldBackups_KeyPress);
            // 
            // tbCleanOldLogs
            // 
            this.tbCleanOldLogs.Location = new System.Drawing.Point(368, 25);
            this.tbCleanOldLogs.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tbCleanOldLogs.Name = "tbCleanOldLogs";
            this.tbCleanOldLogs.Size = new System.Drawing.Size(49, 20);
            this.tbCleanOldLogs.TabIndex = 21;
            this.tbCleanOldLogs.Text = "30";
            this.tbCleanOldLogs.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbCleanOldLogs.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.checkIsNumeric);
            // 
            // cbCleanOldBackups
            // 
            this.cbCleanOldBackups.AutoSize = true;
            this.cbCleanOldBackups.Location = new System.Drawing.Point(12, 52);
            this.cbCleanOldBackups.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.cbCleanOldBackups.Name = "cbCleanOldBackups";
            this.cbCleanOldBackups.Size = new System.Drawing.Size(176, 19);
            this.cbCleanOldBackups.TabIndex = 22;
            this.cbCleanOldBackups.Text = "Clean backups after (days):";
            this.cbCleanOldBackups.UseVisualStyleBackColor = true;
            this.cbCleanOldBackups.CheckedChanged += new System.EventHandler(this.cbCleanOldBackups_CheckedChanged);
            // 
            // cbCleanOldLogs
            // 
            this.cbCleanOldLogs.AutoSize = true;
            this.cbCleanOldLogs.Location = new System.Drawing.Point(12, 25);
            this.cbCleanOldLogs.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.cbCleanOldLogs.Name = "cbCleanOldLogs";
            this.cbCleanOldLogs.Size = new System.Drawing.Size(153, 19);
            this.cbCleanOldLogs.TabIndex = 20;
            this.cbCleanOldLogs.Text = "Clean logs after (days):";
            this.cbCleanOldLogs.UseVisualStyleBackColor = true;
            this.cbCleanOldLogs.CheckedChanged += new System.EventHandler(this.cbCleanOldLogs_CheckedChanged);
            // 
            // cbRestartAfterSync
            // 
            this.cbRestartAfterSync.AutoSize = true;
            this.cbRestartAfterSync.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this.cbRestartAfterSync.Location = new System.Drawing.Point(29, 540);
            this.cbRestartAfterSync.Margin = new System.Windows.Forms.Padding(4);
            this.cbRestartAfterSync.Name = "cbRestartAfterSync";
            this.cbRestartAfterSync.Size = new System.Drawing.Size(235, 19);
            this.cbRestartAfterSync.TabIndex = 29;
            this.cbRestartAfterSync.Text = "Restart AldeMex after synchronization";
            this.cbRestartAfterSync.UseVisualStyleBackColor = true;
            this.cbRestartAfterSync.Visible = false;
            // 
            // btnAutoRunSched
            // 
            this.btnAutoRunSched.Location = new System.Drawing.Point(59, 142);
            this.btnAutoRunSched.Margin = new System.Windows.Forms.Padding(4);
            this.btnAutoRunSched.Name = "btnAutoRunSched";
            this.btnAutoRunSched.Size = new System.Drawing.Size(151, 28);
            this.btnAutoRunSched.TabIndex = 4;
            this.btnAutoRunSched.Text = "More...";
            this.btnAutoRunSched.UseVisualStyleBackColor = true;
            this.btnAutoRunSched.Click += new System.EventHandler(this.btnAutoRunSched_Click);
            // 
            // cbLanguage
            // 
            this.cbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLanguage.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4"});
            this.cbLanguage.Location = new System.Drawing.Point(208, 71);
            this.cbLanguage.Margin = new System.Windows.Forms.Padding(4);
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.Size = new System.Drawing.Size(239, 24);
            this.cbLanguage.TabIndex = 1;
            this.cbLanguage.SelectedIndexChanged += new System.EventHandler(this.cbLanguage_SelectedIndexChanged);
            // 
            // CurrLang
            // 
            this.CurrLang.AutoSize = true;
            this.CurrLang.Location = new System.Drawing.Point(33, 79);
            this.CurrLang.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.CurrLang.Name = "CurrLang";
            this.CurrLang.Size = new System.Drawing.Size(94, 15);
            this.CurrLang.TabIndex = 25;
            this.CurrLang.Text = "Lang.Language";
            // 
            // cbShowBallonAfterSync
            // 
            this.cbShowBallonAfterSync.AutoSize = true;
            this.cbShowBallonAfterSync.Location = new System.Drawing.Point(33, 282);
            this.cbShowBallonAfterSync.Margin = new System.Windows.Forms.Padding(4);
            this.cbShowBallonAfterSync.Name = "cbShowBallonAfterSync";
            this.cbShowBallonAfterSync.Size = new System.Drawing.Size(207, 19);
            this.cbShowBallonAfterSync.TabIndex = 8;
            this.cbShowBallonAfterSync.Text = "Show statistics balloon after sync";
            this.cbShowBallonAfterSync.UseVisualStyleBackColor = true;
            // 
            // gbTrayDblClick
            // 
            this.gbTrayDblClick.Controls.Add(this.rbTrayDblClickShow);
            this.gbTrayDblClick.Controls.Add(this.rbTrayDblClickRun);
            this.gbTrayDblClick.Location = new System.Drawing.Point(21, 311);
            this.gbTrayDblClick.Margin = new System.Windows.Forms.Padding(4);
            this.gbTrayDblClick.Name = "gbTrayDblClick";
            this.gbTrayDblClick.Padding = new System.Windows.Forms.Padding(4);
            this.gbTrayDblClick.Size = new System.Drawing.Size(427, 80);
            this.gbTrayDblClick.TabIndex = 23;
            this.gbTrayDblClick.TabStop = false;
            this.gbTrayDblClick.Text = "Tray icon action by double-click";
            // 
            // rbTrayDblClickShow
            // 
            this.rbTrayDblClickShow.AutoSize = true;
            this.rbTrayDblClickShow.Location = new System.Drawing.Point(12, 25);
            this.rbTrayDblClickShow.Margin = new System.Windows.Forms.Padding(4);
            this.rbTrayDblClickShow.Name = "rbTrayDblClickShow";
            this.rbTrayDblClickShow.Size = new System.Drawing.Size(135, 19);
            this.rbTrayDblClickShow.TabIndex = 9;
            this.rbTrayDblClickShow.TabStop = true;
            this.rbTrayDblClickShow.Text = "Show/Hide Window";
            this.rbTrayDblClickShow.UseVisualStyleBackColor = true;
            // 
            // rbTrayDblClickRun
            // 
            this.rbTrayDblClickRun.AutoSize = true;
            this.rbTrayDblClickRun.Location = new System.Drawing.Point(12, 52);
            this.rbTrayDblClickRun.Margin = new System.Windows.Forms.Padding(4);
            this.rbTrayDblClickRun.Name = "rbTrayDblClickRun";
            this.rbTrayDblClickRun.Size = new System.Drawing.Size(108, 19);
            this.rbTrayDblClickRun.TabIndex = 10;
            this.rbTrayDblClickRun.TabStop = true;
            this.rbTrayDblClickRun.Text = "Run/Stop Sync";
            this.rbTrayDblClickRun.UseVisualStyleBackColor = true;
            // 
            // chkMinimizeOnStart
            // 
            this.chkMinimizeOnStart.AutoSize = true;
            this.chkMinimizeOnStart.Location = new System.Drawing.Point(33, 217);
            this.chkMinimizeOnStart.Margin = new System.Windows.Forms.Padding(4);
            this.chkMinimizeOnStart.Name = "chkMinimizeOnStart";
            this.chkMinimizeOnStart.Size = new System.Drawing.Size(153, 19);
            this.chkMinimizeOnStart.TabIndex = 6;
            this.chkMinimizeOnStart.Text = "Minimize when started";
            this.chkMinimizeOnStart.UseVisualStyleBackColor = true;
            // 
            // chkAutoStart
            // 
            this.chkAutoStart.AutoSize = true;
            this.chkAutoStart.Location = new System.Drawing.Point(33, 181);
            this.chkAutoStart.Margin = new System.Windows.Forms.Padding(4);
            this.chkAutoStart.Name = "chkAutoStart";
            this.chkAutoStart.Size = new System.Drawing.Size(181, 19);
            this.chkAutoStart.TabIndex = 5;
            this.chkAutoStart.Text = "Autorun on Windows startup";
            this.chkAutoStart.UseVisualStyleBackColor = true;
            // 
            // chkMinimizeOnClose
            // 
            this.chkMinimizeOnClose.AutoSize = true;
            this.chkMinimizeOnClose.Location = new System.Drawing.Point(33, 249);
            this.chkMinimizeOnClose.Margin = new System.Windows.Forms.Padding(4);
            this.chkMinimizeOnClose.Name = "chkMinimizeOnClose";
            this.chkMinimizeOnClose.Size = new System.Drawing.Size(129, 19);
            this.chkMinimizeOnClose.TabIndex = 7;
            this.chkMinimizeOnClose.Text = "Minimize on close";
            this.chkMinimizeOnClose.UseVisualStyleBackColor = true;
            // 
            // lblGeneralSep
            // 
            this.lblGeneralSep.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblGeneralSep.Location = new System.Drawing.Point(21, 55);
            this.lblGeneralSep.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGeneralSep.Name = "lblGeneralSep";
            this.lblGeneralSep.Size = new System.Drawing.Size(427, 2);
            this.lblGeneralSep.TabIndex = 11;
            // 
            // chkSyncAuto
            // 
            this.chkSyncAuto.Location = new System.Drawing.Point(33, 100);
            this.chkSyncAuto.Margin = new System.Windows.Forms.Padding(4);
            this.chkSyncAuto.Name = "chkSyncAuto";
            this.chkSyncAuto.Size = new System.Drawing.Size(291, 38);
            this.chkSyncAuto.TabIndex = 2;
            this.chkSyncAuto.Text = "Auto Sync";
            this.chkSyncAuto.UseVisualStyleBackColor = true;
            this.chkSyncAuto.CheckedChanged += new System.EventHandler(this.chkSyncAuto_CheckedChanged);
            // 
            // lblSyncIntervalUnits
            // 
            this.lblSyncIntervalUnits.Location = new System.Drawing.Point(373, 100);
            this.InitializeComponentPart2();
            this.InitializeComponentPart3();
            this.InitializeComponentPart4();
            this.InitializeComponentPart5();
        }
        #endregion
    }
}
