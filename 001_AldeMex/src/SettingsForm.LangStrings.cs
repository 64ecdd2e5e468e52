/*
 * Fills the captions of the settings window's controls with localized text read from the static
 * Lang string class, one assignment per control. The assignments are grouped by the window's
 * sections: general, calendar, contacts, tasks, notes and the bottom buttons. The single method
 * only sets Text properties and reads one flag from _settings, so it changes no stored setting,
 * and a repeated call simply overwrites the captions already shown. It depends on the
 * designer-created controls and the _settings field being assigned first; if either is still null,
 * the call stops with a NullReferenceException at the first control or read that touches it.
 */
using System.Globalization;
using System.Windows.Forms;
using log4net;
using System.Net.Mail;
using System.Security;
using ValbeRix;
using ValbeRix.Utils;


namespace AldeMex
{
    public partial class SettingsForm : Form, IThreadHelper
    {
        #region UI localization

        /// <summary>
        /// Function, responsible for getting localization strings for this form
        /// </summary>
        private void LoadLangStrings()
        {
            #region Root
            // The statements are independent of each other. Their order matters only in that a
            // missing control stops the method there and leaves every later caption at its
            // previous text.
            this.Text = Lang.F4_Sett_Caption;
            #endregion
            #region "General"
            // Each section block starts with its header label, which reads the section's _SectName
            // key, and then fills the controls in that section.
            lblGeneralIcon.Text = Lang.F4_Sett_1Gen1_SectName;
            CurrLang.Text = Lang.F4_Sett_1Gen1_Language;
            chkSyncAuto.Text = Lang.F4_Sett_1Gen1_syncAuto;
            btnAutoRunSched.Text = Lang.F4_Sett_1Gen1_BtnMore;
            lblSyncIntervalUnits.Text = Lang.F4_Sett_1Gen1_syncIntervalUnits;
            chkAutoStart.Text = Lang.F4_Sett_1Gen1_autoStart;
            chkMinimizeOnStart.Text = Lang.F4_Sett_1Gen1_minimizeOnStart;
            chkMinimizeOnClose.Text = Lang.F4_Sett_1Gen1_minimizeToTrayOnClose;
            cbShowBallonAfterSync.Text = Lang.F4_Sett_1Gen1_showBallonAfterSync;
            cbRestartAfterSync.Text = Lang.F4_Sett_1Gen1_restartAldemexAfterSync;
            // The tray double-click group box and its two radio buttons each get their own key.
            // Renaming the group therefore does not change the option texts.
            gbTrayDblClick.Text = Lang.F4_Sett_1Gen1_settGbTrayDblClick;
            rbTrayDblClickShow.Text = Lang.F4_Sett_1Gen1_trayActionDblClickShow;
            rbTrayDblClickRun.Text = Lang.F4_Sett_1Gen1_trayActionDblClickRun;

            // This cleanup group reads three F1_Main keys instead of the F4_Sett keys used
            // everywhere else in this method. Editing those three resource entries changes these
            // captions as well as any other place that reads the same keys.
            gbCleaningOldData.Text = Lang.F1_MainCleaningOldData;
            cbCleanOldLogs.Text = Lang.F1_MainCleanOldLogs;
            cbCleanOldBackups.Text = Lang.F1_MainCleanOldBackups;

            // The network block covers SSL, two balloon options and the proxy settings. Those are
            // three proxy modes (none, IE, manual), the manual server and port labels, and the
            // proxy authentication group with its user name and password labels.
            lblNetwork.Text = Lang.F4_Sett_1Gen2Nw_SectName;
            cbSsl.Text = Lang.F4_Sett_1Gen2Nw_useSsl;
            cbNetworkBaloon.Text = Lang.F4_Sett_1Gen2Nw_settCbNetworkBaloon;
            cbNotesBaloon.Text = Lang.F4_Sett_1Gen2Nw_settCbNotesBaloon;
            grpProxyType.Text = Lang.F4_Sett_1Gen2Nw_ProxySettings;
            rbProxyTypeNone.Text = Lang.F4_Sett_1Gen2Nw_ProxyDoNotUse;
            rbProxyTypeIE.Text = Lang.F4_Sett_1Gen2Nw_ProxyUseIe;
            rbProxyTypeManual.Text = Lang.F4_Sett_1Gen2Nw_ProxyUseManual;
            lblProxyServer.Text = Lang.F4_Sett_1Gen2Nw_settLblProxyServer;
            lblProxyPort.Text = Lang.F4_Sett_1Gen2Nw_settLblProxyPort;
            grpProxyAuth.Text = Lang.F4_Sett_1Gen2Nw_settGrpProxyAuth;
            cbUserProxAuth.Text = Lang.F4_Sett_1Gen2Nw_settCbUserProxAuth;
            lblProxyUsername.Text = Lang.F4_Sett_1Gen2Nw_settLblProxyUsername;
            lblProxyPassword.Text = Lang.F4_Sett_1Gen2Nw_settLblProxyPassword;

            // The Lotus block first captions the identity options: the current or a specified ID
            // file, the eToken option, and the credential check button with its description. After
            // that come the interop troubleshooting controls.
            lblLotusIcon.Text = Lang.F4_Sett_1Gen3Ln_SectName;
            IDSettings.Text = Lang.F4_Sett_1Gen3Ln_settIDSettings;
            cbLotusAuthEtoken.Text = Lang.F4_Sett_1Gen3Ln_lotusAuthEtoken;
            rbCurentIdFile.Text = Lang.F4_Sett_1Gen3Ln_useCurrId;
            rbDefinedIdFile.Text = Lang.F4_Sett_1Gen3Ln_useSpecId;
            lblLotusIdFile.Text = Lang.F4_Sett_1Gen3Ln_lotusIdFile;
            lblLotusPasswd.Text = Lang.F4_Sett_1Gen3Ln_lotusPasswd;
            btnCheckLotusCred.Text = Lang.F4_Sett_1Gen3Ln_settBtnCheckLotusCred;
            lblLotusCredDesc.Text = Lang.F4_Sett_1Gen3Ln_settLblLotusCredDesc;
            InteropTroblShout.Text = Lang.F4_Sett_1Gen3Ln_settUiIoTrobleshouting;
            InteropVersion.Text = Lang.F4_Sett_1Gen3Ln_settUiIoVersion;
            // rbInterop6 and rbInterop8 get the two forced-version captions, and rbInterop0 gets
            // the automatic-choice caption. The number in each control name matches the key it
            // reads here.
            rbInterop6.Text = Lang.F4_Sett_1Gen3Ln_settUiIoForce6;
            rbInterop8.Text = Lang.F4_Sett_1Gen3Ln_settUiIoForce8;
            rbInterop0.Text = Lang.F4_Sett_1Gen3Ln_settUiIoAuto;
            InteropTroblDescr.Text = Lang.F4_Sett_1Gen3Ln_settUiIoDescr;

            // The Google block captions the OAuth group, which holds the use-default check box and
            // the client ID and secret labels. It also captions the user label and the credential
            // check button with its description.
            lblGoogleIcon.Text = Lang.F4_Sett_1Gen4Goo_SectName;
            gbGoogleOAuth.Text = Lang.F4_Sett_1Gen4Goo_OAuthSection;
            cbGoogleClientIdUseDefault.Text = Lang.F4_Sett_1Gen4Goo_OAuthUseDef;
            lblGoogleClientID.Text = Lang.F4_Sett_1Gen4Goo_OAuthClientId;
            lblGoogleClientSecret.Text = Lang.F4_Sett_1Gen4Goo_OAuthClientSecret;
            lblGoogleUser.Text = Lang.F4_Sett_1Gen4Goo_googleUser;
            btnCheckGoogleCred.Text = Lang.F4_Sett_1Gen4Goo_settBtnCheckGoogleCred;
            lblGoogleCredDescr.Text = Lang.F4_Sett_1Gen4Goo_settLblGoogleCredDescr;

            lblUpdates.Text = Lang.F4_Sett_1Gen5Upd_SectName;
            cbCheckOnStartup.Text = Lang.F4_Sett_1Gen5Upd_settCbCheckOnStartup;
            cbCheckDaily.Text = Lang.F4_Sett_1Gen5Upd_settCbCheckDaily;
            btnCheckUpdate.Text = Lang.F4_Sett_1Gen5Upd_settBtnCheckUpdate;

            // The registration block covers user name, activation code, serial, the activate
            // button and the buy link. It also covers the license key label and button, and the
            // three pieces of the expiry notification line.
            lbRegistration.Text = Lang.F4_Sett_1Gen6Act_SectName;
            lbUsername.Text = Lang.F4_Sett_1Gen6Act_actUsername;
            lbActCode.Text = Lang.F4_Sett_1Gen6Act_settLbActCode;
            lbSerial.Text = Lang.F4_Sett_1Gen6Act_actSerial;
            btnRegister.Text = Lang.F4_Sett_1Gen6Act_actBtnActivate;
            linkBuyNow.Text = Lang.F4_Sett_1Gen6Act_actBuyNowText;
            lbLicKey.Text = Lang.F4_Sett_1Gen6Act_LblLicKey;
            btnLicense.Text = Lang.F4_Sett_1Gen6Act_BtnLicKey;
            // The notification line is built from separate keys for the header, the Yes check box,
            // the for text and the days text. Each translation therefore has to read sensibly when
            // these controls appear side by side.
            lbLicNotifText.Text = Lang.F4_Sett_1Gen6Act_NotifHeader;
            cbLicNotifYes.Text = Lang.F4_Sett_1Gen6Act_NotifTextYes;
            lbLicNotifFor.Text = Lang.F4_Sett_1Gen6Act_NotifTextFor;
            lbLicNotifDescr.Text = Lang.F4_Sett_1Gen6Act_NotifTextDays;

            #endregion
            #region Calendar
            // The calendar section sets the layout that contacts, tasks and notes repeat below.
            // That layout is an enable box, a one-way or two-way mode group, a direction group,
            // separate one-way and two-way conflict groups, a restore option and a removed-items
            // option.
            lblCalendar.Text = Lang.F4_Sett_2Cal1_SectName;
            cbCalEnabled.Text = Lang.F4_Sett_2Cal1_settCbCalEnabled;
            grpSyncMode.Text = Lang.F4_Sett_2Cal1_syncMode;
            rbOneWay.Text = Lang.F4_Sett_2Cal1_syncOneWay;
            rbTwoWay.Text = Lang.F4_Sett_2Cal1_syncTwoWay;
            grpDirection.Text = Lang.F4_Sett_2Cal1_syncDirection;
            rbOneWayLotus2Google.Text = Lang.F4_Sett_2Cal1_syncOneWayLotusToGoogle;
            rbOneWayGoogle2Lotus.Text = Lang.F4_Sett_2Cal1_syncOneWayGoogleToLotus;
            grpOneWayOnConflict.Text = Lang.F4_Sett_2Cal1_syncConflictHandling;
            rbOneWayConflictAlways.Text = Lang.F4_Sett_2Cal1_syncOneWayConflictAlways;
            rbOneWayConflictIfOlder.Text = Lang.F4_Sett_2Cal1_syncOneWayConflictIfOlder;
            // The one-way and two-way conflict group boxes both read the syncConflictHandling key.
            // They always show the same caption and differ only in their radio buttons.
            grpTwoWayOnConflict.Text = Lang.F4_Sett_2Cal1_syncConflictHandling;
            rbTwoWayConflictNewer.Text = Lang.F4_Sett_2Cal1_syncTwoWayConflictNewer;
            rbTwoWayConflictLotus.Text = Lang.F4_Sett_2Cal1_syncTwoWayConflictLotus;
            rbTwoWayConflictGoogle.Text = Lang.F4_Sett_2Cal1_syncTwoWayConflictGoogle;
            cbOneWayRestore.Text = Lang.F4_Sett_2Cal1_settCbOneWayRestore;
            cbSyncRemovedEvents.Text = Lang.F4_Sett_2Cal1_SyncRemovedEvents;
            grpLimit.Text = Lang.F4_Sett_2Cal1_dateLimitGrp;
            lbFrom.Text = Lang.F4_Sett_2Cal1_from;
            lbTo.Text = Lang.F4_Sett_2Cal1_to;
            lblLimitFrom.Text = Lang.F4_Sett_2Cal1_dateLimitFrom;
            lblLimitTo.Text = Lang.F4_Sett_2Cal1_dateLimitTo;
            // This is the only caption here that depends on state rather than on a fixed key. For
            // example, when _settings.IsTrial is true the label shows dateLimitDescrTrial, and
            // when it is false it shows dateLimitDescr. The choice is made at call time, so a
            // later change to the trial flag is not shown until this method runs again.
            lblLimitDescr.Text = _settings.IsTrial
                ? Lang.F4_Sett_2Cal1_dateLimitDescrTrial
                : Lang.F4_Sett_2Cal1_dateLimitDescr;
            // The calendar's Lotus sub-section labels the database location choice (server or
            // local) and the server and database fields, plus the category storage and
            // subscription exclusion check boxes.
            pnlCalendarLn.Text = Lang.F4_Sett_2Cal2Ln_SectName;
            lblDBLocation.Text = Lang.F4_Sett_2Cal2Ln_settLblDBLocation;
            rbServer.Text = Lang.F4_Sett_2Cal2Ln_rbServer;
            rbLocal.Text = Lang.F4_Sett_2Cal2Ln_rbLocal;
            lblLotusServer.Text = Lang.F4_Sett_2Cal2Ln_lotusServer;
            lblLotusDatabase.Text = Lang.F4_Sett_2Cal2Ln_lotusDatabase;
            chStoreInCateg.Text = Lang.F4_Sett_2Cal2Ln_storeCalInCateg;
            cbExcludeSubscriptions.Text = Lang.F4_Sett_2Cal2Ln_settCbExcludeSubscriptions;
            // From here the calendar's Google sub-section is captioned. It reads Cal2Goo keys for
            // its header, the calendar list and fetch button, and the default calendar label.
            lblContactsGoogle.Text = Lang.F4_Sett_2Cal2Goo_SectName;
            lblCalendarsList.Text = Lang.F4_Sett_2Cal2Goo_googleCalendars;
            btnGetCalendars.Text = Lang.F4_Sett_2Cal2Goo_getGoogleCalsButton;
            lblDefCal.Text = Lang.F4_Sett_2Cal2Goo_googleCalendarDefLbl;
            // The removed-calendar group has three choices: keep the events, move them to another
            // calendar, or remove them. It is followed by the RDATE option group.
            gpActionWhenCalDel.Text = Lang.F4_Sett_2Cal2Goo_ifSyncedCalIsRemoved;
            rbActionNotRemove.Text = Lang.F4_Sett_2Cal2Goo_ActionNotRemove;
            rbActionMoveToOther.Text = Lang.F4_Sett_2Cal2Goo_ActionMoveToOther;
            rbActionRemove.Text = Lang.F4_Sett_2Cal2Goo_ActionRemove;
            grpCalGoogleOptions.Text = Lang.F4_Sett_2Cal2Goo_SplitRdateGrp;
            cbCalJoinRdateField.Text = Lang.F4_Sett_2Cal2Goo_SplitRdate;
            lblPrivacy.Text = Lang.F4_Sett_2Cal2Priv_SectName;
            lbPrivacyDescription.Text = Lang.F4_Sett_2Cal2Priv_PrivacyDescription;
            // The Lotus-side subject and body check boxes read the same two privGCbPrivGc keys as
            // the Google-side subject and body boxes below. Both field groups show identical
            // wording for those two fields.
            grpNotesFields.Text = Lang.F4_Sett_2Cal2Priv_PrivacyGrpNotes;
            cbPrivLnSubject.Text = Lang.F4_Sett_2Cal2Priv_privGCbPrivGcSubject;
            cbPrivLnBody.Text = Lang.F4_Sett_2Cal2Priv_privGCbPrivGcBody;
            cbPrivLnParticipants.Text = Lang.F4_Sett_2Cal2Priv_privLnCbPrivLnParticipants;
            cbPrivLnLocation.Text = Lang.F4_Sett_2Cal2Priv_privLnCbPrivLnLocation;
            cbPrivLnRooms.Text = Lang.F4_Sett_2Cal2Priv_privLnCbPrivLnRooms;
            cbPrivLnResources.Text = Lang.F4_Sett_2Cal2Priv_privLnCbPrivLnResources;
            grpGoogleFields.Text = Lang.F4_Sett_2Cal2Priv_PrivacyGrpGoogle;
            cbPrivGcSubject.Text = Lang.F4_Sett_2Cal2Priv_privGCbPrivGcSubject;
            cbPrivGcBody.Text = Lang.F4_Sett_2Cal2Priv_privGCbPrivGcBody;
            cbPrivGcParticipants.Text = Lang.F4_Sett_2Cal2Priv_privGCbPrivGcParticipants;
            cbPrivGcWhere.Text = Lang.F4_Sett_2Cal2Priv_privGCbPrivGcWhere;
            // The default Google options are independent check boxes, including the SMS option.
            // The default Lotus options below are three radio buttons: private, public and
            // default.
            grpPrivDefaultGoogleOptions.Text = Lang.F4_Sett_2Cal2Priv_PrivacyGrpDefGoogleOptions;
            cbPrivGdefPrivate.Text = Lang.F4_Sett_2Cal2Priv_privDGCbPrivGdefPrivate;
            cbPrivGdefDefaultVis.Text = Lang.F4_Sett_2Cal2Priv_privDGCbPrivGdefDefaultVis;
            cbPrivGdefEdit.Text = Lang.F4_Sett_2Cal2Priv_privDGCbPrivGdefEdit;
            cbPrivGdefInvite.Text = Lang.F4_Sett_2Cal2Priv_privDGCbPrivGdefInvite;
            cbPrivGdefSee.Text = Lang.F4_Sett_2Cal2Priv_privDGCbPrivGdefSee;
            cbPrivGdefAlarm.Text = Lang.F4_Sett_2Cal2Priv_privDGCbPrivGdefAlarm;
            cbUseSms.Text = Lang.F4_Sett_2Cal2Priv_privDGCbUseSms;
            grpPrivDefaultLotusOptions.Text = Lang.F4_Sett_2Cal2Priv_PrivacyGrpDefLotusOptions;
            rbPrivLdefPrivate.Text = Lang.F4_Sett_2Cal2Priv_privDLRbPrivLdefPrivate;
            rbPrivLdefPublic.Text = Lang.F4_Sett_2Cal2Priv_privDLRbPrivLdefPublic;
            rbPrivLdefDefault.Text = Lang.F4_Sett_2Cal2Priv_privDLRbPrivLdefDefault;
            #endregion
            #region Contacts
            // Contacts repeat the calendar's sync-mode layout using Cont1 keys, and add a
            // skip-empty option and the first-run group with its merge and overwrite choices.
            lblContacts.Text = Lang.F4_Sett_3Cont1_Name;
            cbContEnabled.Text = Lang.F4_Sett_3Cont1_settCbContEnabled;
            grpContSyncMode.Text = Lang.F4_Sett_3Cont1_syncMode;
            rbContOneWay.Text = Lang.F4_Sett_3Cont1_syncOneWay;
            rbContTwoWay.Text = Lang.F4_Sett_3Cont1_syncTwoWay;
            grpContDirection.Text = Lang.F4_Sett_3Cont1_syncDirection;
            rbContOneWayLotus2Google.Text = Lang.F4_Sett_3Cont1_syncOneWayLotusToGoogle;
            rbContOneWayGoogle2Lotus.Text = Lang.F4_Sett_3Cont1_syncOneWayGoogleToLotus;
            grpContOneWayOnConflict.Text = Lang.F4_Sett_3Cont1_syncConflictHandling;
            rbContOneWayConflictAlways.Text = Lang.F4_Sett_3Cont1_syncOneWayConflictAlways;
            rbContOneWayConflictIfOlder.Text = Lang.F4_Sett_3Cont1_syncOneWayConflictIfOlder;
            grpContTwoWayOnConflict.Text = Lang.F4_Sett_3Cont1_syncConflictHandling;
            rbContTwoWayConflictNewer.Text = Lang.F4_Sett_3Cont1_syncTwoWayConflictNewer;
            rbContTwoWayConflictLotus.Text = Lang.F4_Sett_3Cont1_syncTwoWayConflictLotus;
            rbContTwoWayConflictGoogle.Text = Lang.F4_Sett_3Cont1_syncTwoWayConflictGoogle;
            // The restore check box reads syncOneWayRestore here, while the calendar one reads
            // settCbOneWayRestore. Changing one resource entry leaves the other section's caption
            // unchanged.
            cbContOneWayRestore.Text = Lang.F4_Sett_3Cont1_syncOneWayRestore;
            cbContSyncRemovedCont.Text = Lang.F4_Sett_3Cont1_SyncRemovedCont;
            cbContSkipEmpty.Text = Lang.F4_Sett_3Cont1_settCbContSkipEmpty;
            gbContFirstRun.Text = Lang.F4_Sett_3Cont1_settGbContFirstRun;
            rbContactsMerge.Text = Lang.F4_Sett_3Cont1_settRbContactsMerge;
            rbContactsLotusOverwrites.Text = Lang.F4_Sett_3Cont1_settRbContactsLotusOverwrites;
            rbContactsGoogleOverwrites.Text = Lang.F4_Sett_3Cont1_settRbContactsGoogleOverwrites;

            // The contacts Lotus block captions the address book type (main private book, mail
            // database or manual database) and the path group with its server or local choice. The
            // group type radio buttons, categories, groups or both, read Cont4Grp keys.
            lblContLotusHead.Text = Lang.F4_Sett_3Cont3Ln_SectName;
            grpContLotABType.Text = Lang.F4_Sett_3Cont3Ln_GrpAbType;
            rbContLotMainPribAb.Text = Lang.F4_Sett_3Cont3Ln_MainPrivAb;
            rbContLotMailDb.Text = Lang.F4_Sett_3Cont3Ln_MailDb;
            rbContLotManualDb.Text = Lang.F4_Sett_3Cont3Ln_ManualDb;
            grpContLotABPath.Text = Lang.F4_Sett_3Cont3Ln_grpABPath;
            lblContDBLocation.Text = Lang.F4_Sett_3Cont3Ln_DBLocation;
            rbContServer.Text = Lang.F4_Sett_3Cont3Ln_Server;
            rbContLocal.Text = Lang.F4_Sett_3Cont3Ln_Local;
            lblContLotusServer.Text = Lang.F4_Sett_3Cont3Ln_LotusServer;
            lblContLotusDatabase.Text = Lang.F4_Sett_3Cont3Ln_LotusDatabase;
            gbContGrpType.Text = Lang.F4_Sett_3Cont4Grp_Type;
            rbContGrpTypeCat.Text = Lang.F4_Sett_3Cont4Grp_Categs;
            rbContGrpTypeGroups.Text = Lang.F4_Sett_3Cont4Grp_Groups;
            rbContGrpTypeBoth.Text = Lang.F4_Sett_3Cont4Grp_Both;

            // The filter block captions the category filter group: sync all categories, sync empty
            // categories, the retrieve button, and syncing contacts that have no category.
            lblContFilter.Text = Lang.F4_Sett_3Cont2Filt_SectName;
            gbFilter.Text = Lang.F4_Sett_3Cont2Filt_contFiltGrp;
            cbContAllCategs.Text = Lang.F4_Sett_3Cont2Filt_contFiltSyncAll;
            cbContSyncEmptyCateg.Text = Lang.F4_Sett_3Cont2Filt_contFiltSyncEmpty;
            btnContGetCategs.Text = Lang.F4_Sett_3Cont2Filt_contFiltBtnRetrieve;
            cbContSyncNewCategs.Text = Lang.F4_Sett_3Cont2Filt_contFiltSyncWithNoCateg;
            #endregion
            #region Tasks
            // Tasks repeat the same sync-mode layout with Tsk1 keys. They add a skip-empty option,
            // a removed-tasks option and an option to skip tasks completed some time ago.
            lblTasks.Text = Lang.F4_Sett_4Tsk1_SectName;
            cbTasksEnabled.Text = Lang.F4_Sett_4Tsk1_tskCbTasksEnabled;
            grpTasksSyncMode.Text = Lang.F4_Sett_4Tsk1_syncMode;
            rbTasksOneWay.Text = Lang.F4_Sett_4Tsk1_syncOneWay;
            rbTasksTwoWay.Text = Lang.F4_Sett_4Tsk1_syncTwoWay;
            grpTasksDirection.Text = Lang.F4_Sett_4Tsk1_syncDirection;
            rbTasksOneWayLotus2Google.Text = Lang.F4_Sett_4Tsk1_syncOneWayLotusToGoogle;
            rbTasksOneWayGoogle2Lotus.Text = Lang.F4_Sett_4Tsk1_syncOneWayGoogleToLotus;
            grpTasksOneWayOnConflict.Text = Lang.F4_Sett_4Tsk1_syncConflictHandling;
            rbTasksOneWayConflictAlways.Text = Lang.F4_Sett_4Tsk1_syncOneWayConflictAlways;
            rbTasksOneWayConflictIfOlder.Text = Lang.F4_Sett_4Tsk1_syncOneWayConflictIfOlder;
            grpTasksTwoWayOnConflict.Text = Lang.F4_Sett_4Tsk1_syncConflictHandling;
            rbTasksTwoWayConflictNewer.Text = Lang.F4_Sett_4Tsk1_syncTwoWayConflictNewer;
            rbTasksTwoWayConflictLotus.Text = Lang.F4_Sett_4Tsk1_syncTwoWayConflictLotus;
            rbTasksTwoWayConflictGoogle.Text = Lang.F4_Sett_4Tsk1_syncTwoWayConflictGoogle;
            cbTasksOneWayRestore.Text = Lang.F4_Sett_4Tsk1_syncOneWayRestore;
            cbTasksSkipEmpty.Text = Lang.F4_Sett_4Tsk1_tskCbTasksSkipEmpty;
            cbTasksSyncRemovedTasks.Text = Lang.F4_Sett_4Tsk1_tskSyncRemovedTasks;
            cbTskSkipComplAgo.Text = Lang.F4_Sett_4Tsk1_tskCbTskSkipComplAgo;

            // The tasks Lotus block mirrors the calendar's database location labels and adds the
            // option that marks Lotus tasks as private.
            lblTasksLotusNotes.Text = Lang.F4_Sett_4Tsk2Ln_SectName;
            lblTskDBLocation.Text = Lang.F4_Sett_4Tsk2Ln_settLblDBLocation;
            rbTskServer.Text = Lang.F4_Sett_4Tsk2Ln_rbServer;
            rbTskLocal.Text = Lang.F4_Sett_4Tsk2Ln_rbLocal;
            lblTskLotusServer.Text = Lang.F4_Sett_4Tsk2Ln_lotusServer;
            lblTskLotusDatabase.Text = Lang.F4_Sett_4Tsk2Ln_lotusDatabase;
            cbTskMarkLotusTaskPrivate.Text = Lang.F4_Sett_4Tsk2Ln_MakePrivate;

            tskPnlGoogle.Text = Lang.F4_Sett_4Tsk3Goo_SectName;
            lblTasksGroups.Text = Lang.F4_Sett_4Tsk3Goo_tskLblTasksGroups;
            // The password label reads the Gen4Goo_googlePasswd key from the general Google
            // section rather than a Tsk3Goo key, so it shares that entry's wording. Its
            // description label reads a tasks key.
            lblTasksPassword.Text = Lang.F4_Sett_1Gen4Goo_googlePasswd;
            lblTasksPwdDescr.Text = Lang.F4_Sett_4Tsk3Goo_tskLblTasksPwd;
            btnGetTasksList.Text = Lang.F4_Sett_4Tsk3Goo_tskBtnGetTasksList;
            lblDefTaskGroup.Text = Lang.F4_Sett_4Tsk3Goo_tskLblDefTaskGroup;
            // The removed task group block offers the same three choices as the calendar's
            // removed-calendar group: keep, move to another group, or remove.
            gpActionWhenGroupDel.Text = Lang.F4_Sett_4Tsk3Goo_tskGpActionWhenGroupDel;
            rbTskActGrpNotRemove.Text = Lang.F4_Sett_4Tsk3Goo_tskRbTskActGrpNotRemove;
            rbTskActGrpMoveToOther.Text = Lang.F4_Sett_4Tsk3Goo_tskRbTskActGrpMoveToOther;
            rbTskActGrpRemove.Text = Lang.F4_Sett_4Tsk3Goo_tskRbTskActGrpRemove;
            #endregion
            #region Notes
            // Notes repeat the same sync-mode layout with Nb1 keys. They add the Google folder
            // name label and the option to store content as HTML.
            lblNotebook.Text = Lang.F4_Sett_5Nb1_SectName;
            cbNbEnabled.Text = Lang.F4_Sett_5Nb1_CbNbEnabled;
            grpNbSyncMode.Text = Lang.F4_Sett_5Nb1_syncMode;
            rbNbOneWay.Text = Lang.F4_Sett_5Nb1_syncOneWay;
            rbNbTwoWay.Text = Lang.F4_Sett_5Nb1_syncTwoWay;
            grpNbDirection.Text = Lang.F4_Sett_5Nb1_syncDirection;
            rbNbOneWayLotus2Google.Text = Lang.F4_Sett_5Nb1_syncOneWayLotusToGoogle;
            rbNbOneWayGoogle2Lotus.Text = Lang.F4_Sett_5Nb1_syncOneWayGoogleToLotus;
            grpNbOneWayOnConflict.Text = Lang.F4_Sett_5Nb1_syncConflictHandling;
            rbNbOneWayConflictAlways.Text = Lang.F4_Sett_5Nb1_syncOneWayConflictAlways;
            rbNbOneWayConflictIfOlder.Text = Lang.F4_Sett_5Nb1_syncOneWayConflictIfOlder;
            grpNbTwoWayOnConflict.Text = Lang.F4_Sett_5Nb1_syncConflictHandling;
            rbNbTwoWayConflictNewer.Text = Lang.F4_Sett_5Nb1_syncTwoWayConflictNewer;
            rbNbTwoWayConflictLotus.Text = Lang.F4_Sett_5Nb1_syncTwoWayConflictLotus;
            rbNbTwoWayConflictGoogle.Text = Lang.F4_Sett_5Nb1_syncTwoWayConflictGoogle;
            cbNbOneWayRestore.Text = Lang.F4_Sett_5Nb1_syncOneWayRestore;
            cbNbSyncRemovedDocs.Text = Lang.F4_Sett_5Nb1_SyncRemovedDocs;
            lblNbGFolderNameLbl.Text = Lang.F4_Sett_5Nb1_GFolderName;
            cbNbContentAsHtml.Text = Lang.F4_Sett_5Nb1_ContAsHtml;
            // The notes Lotus block offers only mail database or manual database as the database
            // type. Its path group uses the same server or local labels as the other sections.
            lblNbLotusHead.Text = Lang.F4_Sett_5Nb2_SectName;
            grpNbLotDbType.Text = Lang.F4_Sett_5Nb2_grpNbLotDbType;
            rbNbLotMailDb.Text = Lang.F4_Sett_5Nb2_rbNbLotMailDb;
            rbNbLotManualDb.Text = Lang.F4_Sett_5Nb2_rbNbLotManualDb;
            grpNbLotABPath.Text = Lang.F4_Sett_5Nb2_grpNbLotABPath;
            lblNbDBLocation.Text = Lang.F4_Sett_5Nb2_lblNbDBLocation;
            rbNbServer.Text = Lang.F4_Sett_5Nb2_rbNbServer;
            rbNbLocal.Text = Lang.F4_Sett_5Nb2_rbNbLocal;
            lblNbLotusServer.Text = Lang.F4_Sett_5Nb2_lblNbLotusServer;
            lblNbLotusDatabase.Text = Lang.F4_Sett_5Nb2_lblNbLotusDatabase;
            #endregion
            #region General Buttons
            // The bottom buttons are set last, and all four read F4_Sett keys that belong to no
            // section.
            btnOK.Text = Lang.F4_Sett_okButton;
            btnCancel.Text = Lang.F4_Sett_cancelButton;
            btnAbout.Text = Lang.F4_Sett_aboutLink;
            btnWizard.Text = Lang.F4_Sett_WizardButton;
            #endregion
        }
        #endregion
    }
}
