/*
 * Runs a multi-step setup wizard that fills one shared Settings object with Lotus Notes and Google
 * options. SetSteps builds an ordered list of Step objects, and each Step ties a panel and a title
 * to a show handler and a validator. Next validates the current step and then advances. ShowStep
 * walks past any step flagged NeedSkip. Validators copy control values into _settings, may contact
 * Lotus Notes or Google, and change the NeedSkip flags of later steps. Finish saves the settings
 * and closes with OK. Any other close asks for confirmation and restores the language the wizard
 * started with.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using ValbeRix;
using ValbeRix.Domino;
using ValbeRix.Google.Service;
using ValbeRix.Tasks;
using ValbeRix.Tasks.API;
using ValbeRix.Utils;
using Google.Apis.Services;
using log4net;
using Control = System.Windows.Forms.Control;

namespace AldeMex
{
	public partial class WizardForm : Form, IThreadHelper {
		/// <summary>
		/// The steps are built before the language texts are set, because SetLanguages reads
		/// _steps[_currentStep] for the header; _currentStep is still 0 at this point. The form
		/// also registers itself on mainForm._wizard before anything is shown.
		/// </summary>
		public WizardForm(MainForm mainForm, Settings settings, string firstStep)
        {
			InitializeComponent();
            _settings = settings;
	        // The policy cache is cleared first, so the Policy.*Enabled checks in SetSteps read
	        // fresh values.
	        _settings.Policy.ClearCache(); //clear policy

            _firstStep = firstStep;

			mainForm._wizard = this;
			SetSteps();
			SetLanguages();
		}

		/// <summary>
		/// Set by Finish, and by the path in ShowLotusCredentials that closes the wizard when the
		/// ini dialog is cancelled. While it is true, FormClosing neither prompts nor restores the
		/// initial language.
		/// </summary>
		private bool _saved = false;
		/// <summary>
		/// Set on the first FormClosing call. Every later call returns at once, without the prompt.
		/// </summary>
		private bool _isFormClosed = false;
		/// <summary>
		/// Index into _steps of the visible step. ShowStep may move it further to pass over skipped
		/// steps.
		/// </summary>
		private int _currentStep = 0;
		/// <summary>
		/// Index of the step the wizard opened on. Back never goes below it, and the Back button is
		/// disabled at it.
		/// </summary>
		private int _firstStepNum = 0;
		/// <summary>
		/// Language key picked in cbLanguage; it is written to _settings.Language only when the
		/// welcome step validates.
		/// </summary>
		private string _currLanguage = string.Empty;
		/// <summary>
		/// Settings.Language as it was at load. FormClosing puts it back when the wizard closes
		/// without saving.
		/// </summary>
		private string _initLanguage = string.Empty;
		/// <summary>
		/// Holds the server text typed on the main database step while the Local option shows the
		/// literal "Local". It stays null until Local is first ticked.
		/// </summary>
		private string server = null;
		/// <summary>
		/// Checked-item counts from the last rebuild of the default combos. The mouse and key
		/// handlers compare against them to tell whether checks changed.
		/// </summary>
		private int _prevCalCheckedCount = 0;
		private int _prevTskCheckedCount = 0;

		protected Settings _settings;
		/// <summary>
		/// Both collections hold the same Step objects: the dictionary finds a step by key, and the
		/// list fixes the display order used by the index-based navigation.
		/// </summary>
		private Dictionary<string, Step> _stepsByKey;
		private List<Step> _steps;
		/// <summary>
		/// Key of the opening step. WizardForm_Load matches it against the dictionary keys; an
		/// unknown key leaves the wizard on the welcome step.
		/// </summary>
		private readonly string _firstStep;
        
        /// <summary>
        /// The database opened by the last Lotus database check. Each check disposes it through a
        /// using block.
        /// </summary>
        private NotesDatabase db;
        /// <summary>
        /// Filled by ValidateGoogleCredentials. ShowGoogleCalendars, InitDefCalendarCombo and
        /// ValidateGoogleCalendars read it later, so the Google step must validate before the
        /// calendar step is shown.
        /// </summary>
        private GoogleCalendars _googleCalendars;
        private GoogleTasksApi _googleTasksApi;
        /// <summary>
        /// Filled by ValidateTasks when tasks are enabled, and read by the task list step that
        /// follows.
        /// </summary>
        private List<GoogleTasksGroup> _googleTaskGroupsList; 

		private void WizardForm_Load(object sender, EventArgs e)
		{
			_currentStep = 0;
			int i = 0;
			_initLanguage = _settings.Language;

			// The counter i matches an index in _steps only while the dictionary enumerates its
			// entries in the order SetSteps added them. Both collections receive the steps in the
			// same sequence.
			foreach (KeyValuePair<string, Step> pair in _stepsByKey)
			{
				if (pair.Key == _firstStep)
				{
					_firstStepNum = i;
					_currentStep = i;
					break;
				}
				i++;
			}

			// The forward direction makes ShowStep skip ahead when the starting step itself is
			// flagged NeedSkip.
			ShowStep(true);
		}

	    /// <summary>
	    /// Also called again after a language change. That replaces every Step, so the Validated
	    /// and NeedSkip flags set by validators return to their policy-based defaults. The order of
	    /// the _steps.Add calls is the order the user sees.
	    /// </summary>
	    private void SetSteps()
		{
			_stepsByKey = new Dictionary<string, Step>();
			_steps = new List<Step>();

            _stepsByKey.Add("welcome", new Step(
				this, pnl0Welcome, Lang.F7_Wizz_01Welc_TitleWelcome, 
				new OnShowHandler(ShowWelcomScreen), new ValidationHandler(ValidateWelcomeScreen)));
            _steps.Add(_stepsByKey["welcome"]);

            _stepsByKey.Add("google", new Step(
				this, pnl3Google, Lang.F7_Wizz_03GoogCred_TitleGoogle, 
				new OnShowHandler(ShowGoogleCredentials), new ValidationHandler(ValidateGoogleCredentials)));
            _steps.Add(_stepsByKey["google"]);

		    _stepsByKey.Add("mode", new Step(
				this, pnl5SyncMode, Lang.F7_Wizz_02EvntMd_TitleMode, 
				new OnShowHandler(ShowSyncMode), new ValidationHandler(ValidateSyncMode)));
		    _steps.Add(_stepsByKey["mode"]);

            _stepsByKey.Add("googlecal", new Step(
                this, pnl4Calendars, Lang.F7_Wizz_04GoogCals_TitleGoogleCal,
                new OnShowHandler(ShowGoogleCalendars), new ValidationHandler(ValidateGoogleCalendars)));
		    _steps.Add(_stepsByKey["googlecal"]);
            //skip by Calendar
            if (!_settings.Policy.CalEnabled)
            {
                // With events disabled by policy, ValidateSyncMode never runs, so nothing later
                // clears the skip on googlecal.
                _stepsByKey["mode"].NeedSkip = true;
                _stepsByKey["googlecal"].NeedSkip = true;
            }

            _stepsByKey.Add("contactsDirection", new Step(
				this, pnl52Contacts, Lang.F7_Wizz_05ContMd_TitleConactDir, 
				new OnShowHandler(ShowContacts), new ValidationHandler(ValidateContacts)));
            _steps.Add(_stepsByKey["contactsDirection"]);

		    _stepsByKey.Add("contactsFirstRun", new Step(
				this, pnl55Contacts, Lang.F7_Wizz_06ContFirst_TitleContactFirstSync, 
				new OnShowHandler(ShowContactsFirstRun), new ValidationHandler(ValidateContactsFirstRun)));
		    _steps.Add(_stepsByKey["contactsFirstRun"]);
            //skip by Contacts
            if (!_settings.Policy.ContEnabled)
            {
                _stepsByKey["contactsDirection"].NeedSkip = true;
                _stepsByKey["contactsFirstRun"].NeedSkip = true;
            }

			_stepsByKey.Add("tskDirection", new Step(
				this, pnl56Tasks, Lang.F7_Wizz_07TskMd_TitleTaskDir, 
				new OnShowHandler(ShowTasks), new ValidationHandler(ValidateTasks)));
			_steps.Add(_stepsByKey["tskDirection"]);

	        _stepsByKey.Add("tskGoogleTasksList", new Step(
                this, pnl56TasksList, Lang.F7_Wizz_08TskGrps_TitleTasksList,
                new OnShowHandler(ShowGoogleTasksList), new ValidationHandler(ValidateGoogleTasksList)));
		    _steps.Add(_stepsByKey["tskGoogleTasksList"]);
            //skip by Tasks
            if (!_settings.Policy.TskEnabled)
            {
                _stepsByKey["tskDirection"].NeedSkip = true;
                _stepsByKey["tskGoogleTasksList"].NeedSkip = true;
            }

		    _stepsByKey.Add("nbDirection", new Step(
		        this, pnl58DocsSyncMode, Lang.F7_Wizz_13NbMd_TitleNbDir,
		        new OnShowHandler(ShowNotebook), new ValidationHandler(ValidateNotebook)));
		    _steps.Add(_stepsByKey["nbDirection"]);

		    _stepsByKey.Add("nbLotusDb", new Step(
		        this, pnl59NbLotusDb, Lang.F7_Wizz_14NbLotus_Title,
		        new OnShowHandler(ShowNotebookLotus), new ValidationHandler(ValidateNotebookLotus)));
		    _steps.Add(_stepsByKey["nbLotusDb"]);
			//skip by Notebook
		    if (!_settings.Policy.NbEnabled)
		    {
		        _stepsByKey["nbDirection"].NeedSkip = true;
                _stepsByKey["nbLotusDb"].NeedSkip = true;
            }

            // The Lotus credentials and database steps come after the feature steps.
            // ValidateLotusDatabase therefore checks access with the events SyncMode already
            // chosen, and the lotusdb skip set by the mode and tasks validators applies here.
            _stepsByKey.Add("lotus", new Step(
				this, pnl1Lotus, Lang.F7_Wizz_09LnCred_TitleLotusCred, 
				new OnShowHandler(ShowLotusCredentials), new ValidationHandler(ValidateLotusCredentials)));
            _steps.Add(_stepsByKey["lotus"]);

		    _stepsByKey.Add("lotusdb", new Step(
				this, pnl2LotusDb, Lang.F7_Wizz_10LnDb_TitleLotusDb, 
				new OnShowHandler(ShowLotusDatabase), new ValidationHandler(ValidateLotusDatabase)));
		    _steps.Add(_stepsByKey["lotusdb"]);

		    _stepsByKey.Add("activ", new Step(
				this, pnl6Activation, Lang.F7_Wizz_11Act_TitleActivation, 
				new OnShowHandler(ShowActivation), new ValidationHandler(ValidateActivation)));
		    _steps.Add(_stepsByKey["activ"]);

		    // The validator of the last step is Finish, which saves and closes. It returns false,
		    // so btnNext_Click never moves the index past this step.
		    _stepsByKey.Add("finish", new Step(
				this, pnl7Finish, Lang.F7_Wizz_12Fin_TitleFinish, 
				new OnShowHandler(ShowFinish), new ValidationHandler(Finish)));
		    _steps.Add(_stepsByKey["finish"]);
		}

        /// <summary>
        /// Every text comes from Lang, which follows the current UI culture.
        /// cbLanguage_SelectedIndexChanged calls this again after it switches the culture, so all
        /// panels, including hidden ones, are relabelled at once.
        /// </summary>
        private void SetLanguages()
	    {
            Text = Lang.Title + " " + Lang.F7_Wizz_WindowCaption;
            lbTop.Text = _steps[_currentStep].Text;
            btnCancel.Text			= Lang.F7_Wizz_BtnCancel;
            btnBack.Text			= Lang.F7_Wizz_BtnBack;
            btnNext.Text			= Lang.F7_Wizz_BtnNext;
            lb0.Text				= Lang.F7_Wizz_01Welc_Lable;
            WizLangTitle.Text	    = Lang.F7_Wizz_01Welc_Language;

            lblEventsSelMode.Text	= Lang.F7_Wizz_02EvntMd_LblEventsSelMode;
            cbCalendarEnabled.Text  = Lang.F7_Wizz_02EvntMd_CbCalendarEnabled;
            rbTwoWay.Text			= Lang.F7_Wizz_02EvntMd_RbTwoWay;
            rbOneWayLotus.Text		= Lang.F7_Wizz_02EvntMd_RbOneWayLotus;
            rbOneWayGoogle.Text		= Lang.F7_Wizz_02EvntMd_RbOneWayGoogle;
            lblEventDetDescr.Text	= Lang.F7_Wizz_02EvntMd_LblEventDetDescr;

            lblGoogleEnterCred.Text     = Lang.F7_Wizz_03GoogCred_LblGoogleEnterCred;
            lblGoogleEmailAddr.Text     = Lang.F7_Wizz_03GoogCred_LblGoogleEmailAddr;
            lblGoogleEmailAddrExampl.Text= Lang.F7_Wizz_03GoogCred_LblGoogleEmailAddrExampl;
            btnProxy.Text               = Lang.F7_Wizz_03GoogCred_BtnProxy;

            lblGoogleConfCals.Text		= Lang.F7_Wizz_04GoogCals_LblGoogleConfCals;
            lblCalsList.Text			= Lang.F7_Wizz_04GoogCals_LblCalsList;
            lblGoogleCalDef.Text		= Lang.F7_Wizz_04GoogCals_LblGoogleCalDef;
            lblGoogleCalToLotus.Text    = Lang.F7_Wizz_04GoogCals_LblGoogleCalToLotus;
            cbUseSMS.Text				= Lang.F7_Wizz_04GoogCals_CbUseSMS;

			lblContSelectSyncMode.Text	= Lang.F7_Wizz_05ContMd_LblContSelectSyncMode;
			cbContEnabled.Text			= Lang.F7_Wizz_05ContMd_CbContEnabled;
            rbContTwoWay.Text			= Lang.F7_Wizz_05ContMd_RbContTwoWay;
            rbContOneWayLotus.Text		= Lang.F7_Wizz_05ContMd_RbContOneWayLotus;
            rbContOneWayGoogle.Text		= Lang.F7_Wizz_05ContMd_RbContOneWayGoogle;
            lblYouCanAdvConf.Text		= Lang.F7_Wizz_05ContMd_LblYouCanAdvConf;
            lbValidating.Text			= Lang.F7_Wizz_05ContMd_LbValidating;

            lblMergeContFirstRun.Text	= Lang.F7_Wizz_06ContMrg_LblMergeContFirstRun;
            rbContactsMerge.Text		= Lang.F7_Wizz_06ContMrg_RbContactsMerge;
            rbContactsLotusOverwrites.Text= Lang.F7_Wizz_06ContMrg_RbContactsLotusOverwrites;
            rbContactsGoogleOverwrites.Text= Lang.F7_Wizz_06ContMrg_RbContactsGoogleOverwrites;
            tbMergeDescr.Text			= Lang.F7_Wizz_06ContMrg_TbMergeDescr;

            lblTskSelSyncMode.Text		= Lang.F7_Wizz_07TskMd_LblTskSelSyncMode;
            cbTskEnabled.Text			= Lang.F7_Wizz_07TskMd_CbTskEnabled;
            rbTskTwoWay.Text			= Lang.F7_Wizz_07TskMd_RbTskTwoWay;
            rbTskOneWayLotus.Text	    = Lang.F7_Wizz_07TskMd_RbTskOneWayLotus;
            rbTskOneWayGoogle.Text	    = Lang.F7_Wizz_07TskMd_RbTskOneWayGoogle;
            lblTasksPassword.Text       = Lang.F4_Sett_1Gen4Goo_googlePasswd;
            lblTasksPwdDescr.Text       = Lang.F4_Sett_4Tsk3Goo_tskLblTasksPwd;
            lblTasksAdvSett.Text		= Lang.F7_Wizz_07TskMd_LblTasksAdvSett;

			lblConfGoogleTasks.Text	    = Lang.F7_Wizz_08TskGrps_LblConfGoogleTasks;
			lblSelectTasksList.Text	    = Lang.F7_Wizz_08TskGrps_LblSelectTasksList;
			lblSelectGoogleTasks.Text	= Lang.F7_Wizz_08TskGrps_LblSelectGoogleTasks;
			lblToGoogleDescr.Text	    = Lang.F7_Wizz_08TskGrps_LblToGoogleDescr;

		    lblLotusOptions.Text            = Lang.F7_Wizz_09LnCred_LblLotusOptions;
			rbLotusCurrentId.Text			= Lang.F7_Wizz_09LnCred_RbLotusCurrentId;
            cbLotusAuthEtoken.Text          = Lang.F7_Wizz_09LnCred_lotusAuthEtoken;
		    rbLotusAnotherId.Text			= Lang.F7_Wizz_09LnCred_RbLotusAnotherId;
		    lbIdFileTip.Text	            = Lang.F7_Wizz_09LnCred_LbIdFileTip;
		    lbNotesId.Text	                = Lang.F7_Wizz_09LnCred_LbNotesId;
		    lbLotusPassword.Text	        = Lang.F7_Wizz_09LnCred_LbLotusPassword;

		    lblLotusSetDb.Text              = Lang.F7_Wizz_10LnDb_LblLotusSetDb;
		    rbDbLocal.Text			        = Lang.F7_Wizz_10LnDb_RbDbLocal;
		    rbDbServer.Text			        = Lang.F7_Wizz_10LnDb_RbDbServer;
		    lbDominoServer.Text	            = Lang.F7_Wizz_10LnDb_LbDominoServer;
		    lbServerTip.Text	            = Lang.F7_Wizz_10LnDb_LbServerTip;
		    lbDbPath.Text	                = Lang.F7_Wizz_10LnDb_LbDbPath;
		    lbDbTip.Text	                = Lang.F7_Wizz_10LnDb_LbDbTip;

		    lblNbSelSyncMode.Text           = Lang.F7_Wizz_13NbMd_LblNbSelSyncMode;
		    cbNbEnabled.Text                = Lang.F7_Wizz_13NbMd_CbNbEnabled;
		    rbNbTwoWay.Text                 = Lang.F7_Wizz_13NbMd_RbNbTwoWay;
		    rbNbOneWayLotus.Text            = Lang.F7_Wizz_13NbMd_RbNbOneWayLotus;
		    rbNbOneWayGoogle.Text           = Lang.F7_Wizz_13NbMd_RbNbOneWayGoogle;
		    lblNbAdvSett.Text               = Lang.F7_Wizz_13NbMd_LblNbAdvSett;

		    lblNbLotusSetDb.Text            = Lang.F7_Wizz_14NbLotus_Descr;
		    grpNbDbType.Text                = Lang.F7_Wizz_14NbLotus_DbType;
		    rbNbTypeMailDb.Text             = Lang.F7_Wizz_14NbLotus_DbTypeMail;
		    rbNbTypeManual.Text             = Lang.F7_Wizz_14NbLotus_DbTypeMan;
		    grpNbDbLocation.Text            = Lang.F7_Wizz_14NbLotus_DbLoc;
		    rbNbDbLocal.Text                = Lang.F7_Wizz_14NbLotus_DbLocal;
		    rbNbDbServer.Text               = Lang.F7_Wizz_14NbLotus_DbServer;
		    lbNbDominoServer.Text           = Lang.F7_Wizz_14NbLotus_DbSrvName;
		    lbNbServerTip.Text              = Lang.F7_Wizz_14NbLotus_DbSrvTip;
		    lbNbDbPath.Text                 = Lang.F7_Wizz_14NbLotus_DbPath;
		    lbNbDbTip.Text                  = Lang.F7_Wizz_14NbLotus_DbPathTip;

		    lbActivation0.Text              = Lang.F7_Wizz_11Act_LbActivation0;
		    lblLotusNotesName.Text          = Lang.F7_Wizz_11Act_LblLotusNotesName;
		    lblActivCode.Text               = Lang.F7_Wizz_11Act_LblActivCode;
		    lblProductKey.Text              = Lang.F7_Wizz_11Act_LblProductKey;
		    lbClickBuyNow.Text              = Lang.F7_Wizz_11Act_LbClickBuyNow;
		    btnBuyNow.Text	                = Lang.F7_Wizz_11Act_BtnBuyNow;
		    lbActivationNote.Text           = Lang.F7_Wizz_11Act_LbActivationNote;
	    }

		private void btnNext_Click(object sender, EventArgs e)
		{
			// Validation runs on the UI thread and may block on network or Notes calls. The
			// buttons are disabled and Refresh forces the label and the disabled state to paint
			// before the call starts.
			lbValidating.Visible = true;

			// The previous enabled states are restored afterwards, rather than set to true. This
			// keeps Back disabled on the first step and keeps any state that a handler chose.
			bool nextEnabled = btnNext.Enabled;
			bool backEnabled = btnBack.Enabled;
			bool cancelEnabled = btnCancel.Enabled;
			btnNext.Enabled = false;
			btnBack.Enabled = false;
			btnCancel.Enabled = false;
			Refresh();

			// The validator may show dialogs, change NeedSkip flags of later steps, or close the
			// form outright, as Finish does.
			bool valid = _steps[_currentStep].Validate();

			btnNext.Enabled = nextEnabled;
			btnBack.Enabled = backEnabled;
			btnCancel.Enabled = cancelEnabled;
			lbValidating.Visible = false;

			if (valid)
			{
				// Only one step is added here. ShowStep carries the index further past any steps
				// flagged NeedSkip.
				_currentStep++;
				ShowStep(true);
			}
		}

		private void btnBack_Click(object sender, EventArgs e)
		{
			// Back only moves when above the opening step, so a wizard started at a later key
			// cannot return to earlier steps.
			if (_currentStep > _firstStepNum)
			{
				_currentStep--;
				ShowStep(false);
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Every panel is hidden except the current one. When the current step is flagged NeedSkip,
		/// the index moves one step in the direction of travel. The loop runs in that same
		/// direction, so the next index it visits equals the new value and runs of skipped steps
		/// are passed in one call. For example, going forward to 3 with 3 and 4 skipped, i=3 sets
		/// 4, i=4 sets 5, and step 5 is shown.
		/// </summary>
		private void ShowStep(bool toForward)
		{
			if (toForward)
			{
				for (int i = 0; i < _steps.Count; i++)
				{
					var show = false;
					if (i == _currentStep)
					{
						if (_steps[i].NeedSkip)
						{
							_currentStep = i + 1;
						}
						else
						{
							show = true;
						}
					}
					_steps[i].Show(show);

				}
			}
			else
			{
				for (int i = _steps.Count - 1; i >= 0; i--)
				{
					var show = false;
					if (i == _currentStep)
					{
						if (_steps[i].NeedSkip)
						{
							_currentStep = i - 1;
						}
						else
						{
							show = true;
						}
					}
					_steps[i].Show(show);
				}
			}

			// Reaching the last step turns Next into Finish (Finish closes with DialogResult.OK). It also sets the
			// setup-initialized flags on the in-memory settings, which are written only if Finish
			// saves them.
			if (_currentStep >= (_steps.Count - 1))
			{
				btnNext.Text = Lang.F7_Wizz_12Fin_BtnFinish;
				// No DialogResult on the button: Mono closes a modal form as soon as it is set, before
				// Finish has saved; Finish gives the OK.
				btnNext.DialogResult = DialogResult.None; // AcceptButton is set to this button
			    _settings.ContSetupInitialized = true;
                _settings.TskSetupInitialized = true;
			    _settings.NbSetupInitialized = true;
				_settings.ProxyMisconfig = null;
			}
			else
			{
				btnNext.Text = Lang.F7_Wizz_BtnNext;
				// Re-enabling Next here undoes the disabling that tbActivationKey_TextChanged can
				// apply, once the user leaves that step.
				btnNext.Enabled = true;
				btnNext.DialogResult = DialogResult.None; // AcceptButton is set to this button
			}

			// Evaluated after skipping, so Back follows the index that was actually reached.
			btnBack.Enabled = (_currentStep > _firstStepNum);
		}

		private void WizardForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (_isFormClosed) return;
			_isFormClosed = true;
			// The prompt appears only when nothing was saved and the index is past 0. A wizard
			// that opened at a later key and is closed right away still asks. A No answer cancels
			// this close.
			if (!_saved && _currentStep > 0 &&
				DialogResult.Yes != MessageBox.Show(null, Lang.F7_Wizz_QuestNeedCancel, Lang.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
			{
				e.Cancel = true;
			}
			else if (!_saved)
			{
				// An unsaved close puts back the stored language and the thread UI culture. An
				// empty initial language falls back to "en-US".
				_settings.Language = _initLanguage;
				var newLang = string.IsNullOrEmpty(_initLanguage) ? "en-US" : _initLanguage;
				if (Thread.CurrentThread.CurrentUICulture.Name != newLang)
					Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(newLang);
			}

		}

		/// <summary>
		/// Rebuilds the language combo from settings.Languages, which maps keys to display names.
		/// The current key is the one chosen earlier, else settings.Language. When that is not a
		/// known key but the UI culture name is, the culture wins; when it is still empty, the
		/// first key is used. For example, an empty Language with culture "de-DE" listed selects
		/// "de-DE".
		/// </summary>
		private void ApplyLanguages(Settings settings)
		{
			cbLanguage.Items.Clear();
			string currLang = !string.IsNullOrEmpty(_currLanguage) ? _currLanguage : settings.Language;
			if (!settings.Languages.ContainsKey(currLang)
				&& settings.Languages.ContainsKey(Thread.CurrentThread.CurrentUICulture.Name))
				currLang = Thread.CurrentThread.CurrentUICulture.Name;
			foreach (KeyValuePair<string, string> pair in settings.Languages)
			{
				if (string.IsNullOrEmpty(currLang))
					currLang = pair.Key;
				cbLanguage.Items.Add(pair.Value);

				if (pair.Key == currLang)
					cbLanguage.Text = pair.Value;
			}
			// The key is read back from the combo text, so it ends up empty when no display name
			// matched.
			_currLanguage = GetCurrLanguage(settings);
		}

		/// <summary>
		/// Reverse lookup from display name to key. The first key with a matching name wins, and no
		/// match gives an empty string.
		/// </summary>
		private string GetCurrLanguage(Settings settings)
		{
			foreach (KeyValuePair<string, string> pair in settings.Languages)
			{
				if (pair.Value == cbLanguage.Text)
					return pair.Key;
			}
			return string.Empty;
		}

		/// <summary>
		/// True only when the policy permits both directions for the sync type. The enable-checkbox
		/// handlers and DisplaySyncWayFields use it to decide whether the user may change
		/// direction.
		/// </summary>
		private static bool IsTwoWay(Settings settings, SyncType.Types syncType)
		{
			bool canToGoogle = settings.Policy.EnabledToGoogle(syncType);
			bool canToLotus = settings.Policy.EnabledToLotus(syncType);
			return canToGoogle && canToLotus;
		}

		/// <summary>
		/// The radios must be ordered as two-way, Lotus to Google, then Google to Lotus. The
		/// IfOlder variants select the same radio as their plain modes; for example,
		/// OneWayLotusToGoogleIfOlder checks radios[1]. When the policy does not allow both
		/// directions, every unchecked radio is disabled, leaving only the current mode. Radios are
		/// never re-enabled here.
		/// </summary>
		private static void DisplaySyncWayFields(Settings settings, SyncType.Types syncType, 
			RadioButton[] radios, SyncMode syncMode)
		{
			if (radios.Length != 3)
				throw new ArgumentException("Parameter should contain 3 fields.", "radios");

			radios[0].Checked = syncMode == SyncMode.TwoWaySelectNewer;
			radios[1].Checked = syncMode == SyncMode.OneWayLotusToGoogle || syncMode == SyncMode.OneWayLotusToGoogleIfOlder;
			radios[2].Checked = syncMode == SyncMode.OneWayGoogleToLotus || syncMode == SyncMode.OneWayGoogleToLotusIfOlder;

			bool isTwoWay = IsTwoWay(settings, syncType);
			foreach (RadioButton radio in radios)
			{
				if (!isTwoWay && !radio.Checked)
					radio.Enabled = false;
			}
		}

		private void ShowLotusCredentials()
		{
			// SetLotusOptions is called before the password check below, which reads
			// _settings.LotusPasswd.
			_settings.SetLotusOptions();
			tbLotusPassword.Focus();
			try {
				// The ini file is only read when no password is stored. Its values then overwrite
				// the ID file, ini path, database and server in _settings.
				if (string.IsNullOrEmpty(_settings.LotusPasswd))
				{
					string iniFile = _settings.LotusIniFile;
					// These locals shadow the server and db fields of the form; the fields are not
					// touched here.
					string server, db, idFile; server = db = idFile = "";
					string ignored = null; bool isPreVista;

					bool canUseSharedId = false;
					try
					{
						// ignored receives two values that are not used (language and user name).
						LotusHelper.GetLotusData(ref iniFile, ref ignored, ref ignored, ref idFile,
                                                             ref server, ref db, ref canUseSharedId);
						_settings.LotusIdFile = idFile;
						_settings.LotusIniFile = iniFile;
						_settings.LotusDatabase = db;
						_settings.LotusServer = server;

						Version osVer = Environment.OSVersion.Version;
						// Major version 6 is Windows Vista. On earlier systems a defined ID file
						// is always allowed.
						isPreVista = osVer.Major < 6;
						_settings.CanUseDefinedId = (canUseSharedId || isPreVista);
					}
					catch (System.IO.FileNotFoundException fex)
					{
						MessageBox.Show(fex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}

                cbLotusAuthEtoken.Checked = _settings.LotusAuthByEtoken;
                // The stored password is shown only when no session password is set. Otherwise the
                // box is left empty.
                tbLotusPassword.Text = string.IsNullOrEmpty(_settings.SessionLotusPassword) ? _settings.LotusPasswd : "";
				rbLotusCurrentId.Checked = _settings.UseCurrentIdFile;
				rbLotusAnotherId.Checked = ! _settings.UseCurrentIdFile;
				
				// When a defined ID file cannot be used, the current ID is forced, both radios are
				// locked, and the tip text is replaced with the explanation.
				if( _settings.CanUseDefinedId)
				{
					rbLotusCurrentId.Checked = _settings.UseCurrentIdFile;
					rbLotusAnotherId.Checked = ! _settings.UseCurrentIdFile;
				}
				else
				{
					rbLotusCurrentId.Checked = true;
					rbLotusAnotherId.Checked = false;
					rbLotusCurrentId.Enabled = false;
					rbLotusAnotherId.Enabled = false;
                    lbIdFileTip.Text = Lang.F7_Wizz_09LnCred_idSettNoChangeDescr;
				}

				try
				{
					tbLotusCurrentId.Text = System.IO.Path.GetFileName(_settings.LotusIdFile);
				}
				catch (Exception e)
				{
					_log.WarnFormat("WizardForm.ShowLotusCredentials. Error setting tbLotusCurrentId: {0}, idFile: {1}",
						e.Message, _settings.LotusIdFile);
				}

				tbLotusUserId.Text = _settings.LotusIdFile;

                // With no ini path, MainForm.VerifyIniFile asks for one. Unless that is cancelled,
                // the method runs again to reload everything, and this repeats while the path
                // stays empty. A cancel marks the wizard saved so FormClosing does not prompt,
                // then closes it.
                if (string.IsNullOrEmpty(_settings.LotusIniFile))
			    {
			        if (DialogResult.Cancel != MainForm.VerifyIniFile(_settings))
			            ShowLotusCredentials();
			        else
			        {
			            _saved = true;
			            Close();
			        }
			    }
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				_log.Error(ex.Message);
				_log.Debug(ex.ToString());
			}
		}

		private bool ValidateLotusCredentials()
		{
            // Control values are copied into _settings before connecting, because ConnectToLotus
            // only receives the settings object.
            _settings.LotusAuthByEtoken = cbLotusAuthEtoken.Checked;
            _settings.LotusIdFile = tbLotusUserId.Text;
			_settings.LotusPasswd = tbLotusPassword.Text;
			_settings.UseCurrentIdFile = rbLotusCurrentId.Checked;
		    var prevPass = _settings.LotusPasswd;

		    if (string.IsNullOrEmpty(_settings.SessionLotusPassword)
                && !string.IsNullOrEmpty(_settings.LotusPasswd) && _settings.LotusPasswd != prevPass) 
                tbLotusPassword.Text = _settings.LotusPasswd;

			// The open Notes session is closed first, so ConnectToLotus runs with the values just
			// stored.
			NotesSession.CloseCurrent();

		    if (!ConnectToLotus())
		        return false;

			// Marks the step as passed; Step.Validate then overwrites the flag with the return
			// value.
			_stepsByKey["lotus"].Validated = true;
			return true;
		}

		/// <summary>
		/// Every failure is reported in a message box and returns false, so the step stays put. For
		/// the specific COM error code whose message mentions a password, the session password is
		/// cleared so it will be asked for again.
		/// </summary>
		private bool ConnectToLotus()
		{
			try
			{
				LotusHelper.ConnectLotusNotes(_settings);
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				if (e.ErrorCode == -2147217504 && e.Message.ToLower().Contains("passw"))
				{
					_settings.SessionLotusPassword = "";//keep it empty to ask again
					MessageBox.Show(string.Format(Lang.F7_Wizz_09LnCred_lotusConnectError, e.Message), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
					_log.Debug(e.ToString());
					return false;
				}
				MessageBox.Show(string.Format(Lang.F7_Wizz_09LnCred_lotusConnectError, e.Message), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				_log.Debug(e.ToString());
				return false;
			}
			catch (Exception e)
			{
				MessageBox.Show(string.Format(Lang.F7_Wizz_09LnCred_lotusConnectError, e.Message), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				_log.Debug(e.ToString());
				return false;
			}

			return true;
		}

		/// <summary>
		/// The two ID boxes sit at the same position. Current ID shows the read-only file name; the
		/// other choice shows the editable full path with the browse button.
		/// </summary>
		private void rbCurrentId_CheckedChanged(object sender, EventArgs e)
		{
			_stepsByKey["lotus"].Validated = false;

			if (rbLotusCurrentId.Checked)
			{
				tbLotusUserId.Visible = false;
				btnLotusIdSelect.Visible = false;
				tbLotusCurrentId.Visible = true;
			}
			else
			{
				tbLotusUserId.Visible = true;
				btnLotusIdSelect.Visible = true;
				tbLotusCurrentId.Visible = false;
			}
		}

		/// <summary>
		/// Any edit to the ID path or password clears the cached result, so the next Next
		/// reconnects.
		/// </summary>
		private void tbLotusUserId_TextChanged(object sender, EventArgs e)
		{
			_stepsByKey["lotus"].Validated = false;
		}

		private void tbLotusPassword_TextChanged(object sender, EventArgs e)
		{
			_stepsByKey["lotus"].Validated = false;
		}

		private void btnLotusIdSelect_Click(object sender, EventArgs e)
		{
			using (var dlg = new OpenFileDialog())
			{
				dlg.Title = Lang.F7_Wizz_09LnCred_selectIdFile;
				dlg.Filter = Lang.F7_Wizz_09LnCred_lotusSelectIdFileFilter;
				if (dlg.ShowDialog() == DialogResult.OK)
					tbLotusUserId.Text = dlg.FileName;
			}
		}

	    private void cbLotusAuthEtoken_CheckedChanged(object sender, EventArgs e)
	    {
            tbLotusPassword.Enabled = !cbLotusAuthEtoken.Checked;
	    }

		private void ShowLotusDatabase()
		{
			// The server text is set before the radios. Ticking Local then raises
			// rbDbLocal_CheckedChanged, which stashes that text and shows "Local".
			tbServer.Text = _settings.LotusServer;
			tbLotusDb.Text = _settings.LotusDatabase;
			
			// An empty server string is the sign of a local database.
			rbDbLocal.Checked = _settings.LotusServer == "";
			rbDbServer.Checked = _settings.LotusServer != "";

			tbLotusDb.Focus();
		}

		private bool ValidateLotusDatabase()
		{
			_settings.LotusDatabase = tbLotusDb.Text;
			_settings.IsLocalDb = rbDbLocal.Checked;
			// A local database stores an empty server, so the "Local" placeholder in tbServer is
			// never saved.
			_settings.LotusServer = _settings.IsLocalDb ? "" : tbServer.Text;
			string reason;
			
			try {
                // A session opened in the credentials step is reused. A connection is made here
                // only when none exists, for example when the wizard opened at this step.
                if (!NotesSession.IsInitialized)
			    {
			        if (!ConnectToLotus()) return false;
			    }
			    db = NotesSession.Current.GetDatabase(_settings.LotusServer, _settings.LotusDatabase, false);
                using (db)
                {
                    // Access is checked against the events sync mode chosen earlier. The reason
                    // text is not used beyond this call.
                    if (!LotusHelper.CheckDbAccess(db, SyncType.Types.Events, _settings.SyncMode, false, out reason))
                    {
                        _log.DebugFormat("{0}: {1}!!{2}", Lang.F7_Wizz_10LnDb_MsgInsuffAccess, _settings.LotusServer, _settings.LotusDatabase);
                        MessageBox.Show(this, string.Format("{0}...", Lang.F7_Wizz_10LnDb_MsgInsuffAccess), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
			} catch(Exception ex) {
				_log.DebugFormat("{0} {1}!!{2}:{3}", Lang.F7_Wizz_10LnDb_MsgErrorOpenLnDb, _settings.LotusServer, _settings.LotusDatabase, ex);
				MessageBox.Show(this, string.Format("{0}: {1}", Lang.F7_Wizz_10LnDb_MsgErrorOpenLnDb, ex.Message), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

		    _stepsByKey["lotusdb"].Validated = true;

			return true;
		}

		/// <summary>
		/// Ticking Local stashes the typed server and shows "Local" read-only. Ticking Server
		/// restores the stash, or the saved server if nothing was stashed. For example, typing
		/// "srv/Org" and then ticking Local stores "srv/Org" in server, and ticking Server again
		/// shows "srv/Org" once more.
		/// </summary>
		private void rbDbLocal_CheckedChanged(object sender, EventArgs e)
		{
			_stepsByKey["lotusdb"].Validated = false;
			if (rbDbLocal.Checked)
			{
				tbServer.ReadOnly = true;
				server = tbServer.Text;
				tbServer.Text = "Local";
			}
			else
			{
				tbServer.ReadOnly = false;
                tbServer.Text = server ?? _settings.LotusServer;
			}
		}

		private void tbServer_TextChanged(object sender, EventArgs e)
		{
			_stepsByKey["lotusdb"].Validated = false;
		}

		private void tbLotusDb_TextChanged(object sender, EventArgs e)
		{
			_stepsByKey["lotusdb"].Validated = false;
		}

		private void ShowWelcomScreen()
		{
			ApplyLanguages(_settings);
		}

		/// <summary>
		/// Stores the key picked on the welcome screen, which may be empty when the combo text
		/// matched no language.
		/// </summary>
		private bool ValidateWelcomeScreen()
		{
			_settings.Language = _currLanguage;
			return true;
		}

		private void cbLanguage_SelectedIndexChanged(object sender, EventArgs e) {
			// SetSteps and SetLanguages rewrite controls, which can raise this event again. The
			// flag makes such nested calls return at once.
			if (_isChangingLang) return;
			_isChangingLang = true;
			_currLanguage = GetCurrLanguage(_settings);

            //apply language
            if (Thread.CurrentThread.CurrentUICulture.Name != _currLanguage)
            {
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(_currLanguage);
                SetSteps();
                SetLanguages();
            }
			_isChangingLang = false;
		}

	    bool _isChangingLang = false;

		private void ShowGoogleCredentials()
		{
			// Forces Validate to run the check even if it passed before, because validation is
			// what loads the calendar list the next step shows.
			_stepsByKey["google"].ValidateAnyway = true;

			tbGoogleEmail.Text = _settings.GoogleUser;
			tbGoogleEmail.Focus();
		}

		private bool ValidateGoogleCredentials()
		{
		    try {
			    // Authorization runs on a copy of the settings, so a failed or redirected sign-in
			    // does not change _settings.GoogleUser.
			    Settings settings = new Settings(_settings);
			    settings.GoogleUser = tbGoogleEmail.Text.Trim();
			    var origGoogleUser = settings.GoogleUser;
			    var setAuthState = false; //we should not actualize Google credentials for validation!
			    while (true) {
			        BaseClientService.Initializer googleAuth;
			        try
			        {
			            // The helper may return a different account in settings.GoogleUser. The
			            // focus call in finally returns the wizard to the front whether or not it
			            // threw.
			            googleAuth = GoogleAuthHelper.CreateServiceInitiator(
			                settings, setAuthState, true, CancellationToken.None, this, null, this);
			        }
			        finally
			        {
			            SettingsForm.FocusWindow(this);
			        }

			        // A case-insensitive match with the typed address ends the loop. Otherwise the
			        // user is told the account changed. OK repeats the authorization, now with
			        // setAuthState true, and Cancel fails the step. The loop ends only on a match
			        // or a cancel.
			        if (string.Compare(origGoogleUser, settings.GoogleUser, /*ignoreCase=*/true) == 0)
			            break; //username not changed
			        setAuthState = true;
			        //If username is modified, we should notify user, that invitations can be sent
			        //to messed account
			        var dialogResult = MessageBox.Show(this,
                        string.Format(Lang.F4_Sett_1Gen4Goo_EmailChangedMsg, origGoogleUser, settings.GoogleUser),
			                                           Lang.Title, MessageBoxButtons.OKCancel,
			                                           MessageBoxIcon.Question);
			        if (dialogResult == DialogResult.Cancel)
			            return false;
			    }

			    // The typed, trimmed address is stored, not the account the authorization
			    // reported.
			    _settings.GoogleUser = tbGoogleEmail.Text.Trim();

			    // Calendars where the account is not an editor are recorded as read-only.
			    // InitDefCalendarCombo also keeps them out of the default choice.
			    _googleCalendars = GoogleCalendars.CreateGoogleCalendars(_settings, null, this);
                _settings.GoogleCalendarsReadOnly = new List<string>();
                foreach (var cal in _googleCalendars.CustCalendars)
                {
                    if (!cal.IsEditor)
                        _settings.GoogleCalendarsReadOnly.Add(cal.CalId);
                }
		    }
		    catch (Exception ex) {
				MessageBox.Show(Lang.F7_Wizz_03GoogCred_MsgGoogleError + ": " + StringUtils.GetExceptionMessage(ex), Lang.Title, 
				                MessageBoxButtons.OK, MessageBoxIcon.Error);
			    return false;
		    }

		    _stepsByKey["google"].Validated = true;
            return true;
        }

        private void btnProxy_Click(object sender, EventArgs e)
        {
            // The proxy dialog receives _settings through ApplyProxySettings and is shown modally.
            ProxySettingsForm proxyForm = new ProxySettingsForm();
            proxyForm.ApplyProxySettings(_settings); 
            proxyForm.ShowDialog();
        }

		private void tbGoogleEmail_TextChanged(object sender, EventArgs e)
		{
			_stepsByKey["google"].Validated = false;
		}

		private void tbGooglePassword_TextChanged(object sender, EventArgs e)
		{
			_stepsByKey["google"].Validated = false;
		}

		private void ShowGoogleCalendars()
		{
			// Set so this step always revalidates and rewrites the calendar lists in settings.
			_stepsByKey["googlecal"].ValidateAnyway = true;

			try {
				lstCalendars.Items.Clear();
			    foreach (var cal in _googleCalendars.CustCalendars)
			    {
			        // A calendar is checked when its id was saved as checked, or when it is the
			        // only calendar. For example, a single calendar is always checked.
			        var isChecked = IsCalendarChecked(cal) || !(_googleCalendars.CustCalendars.Count > 1);
			        lstCalendars.Items.Add(cal.CalName, isChecked);
			    }
			    // The count is taken before the combo is built, so the later mouse and key
			    // handlers compare against this baseline.
			    _prevCalCheckedCount = lstCalendars.CheckedItems.Count;

			    InitDefCalendarCombo();
				cbUseSMS.Checked = _settings.UseSms;

				lstCalendars.Focus();
				// With no calendars, selecting index 0 throws, and the catch below reports it.
				lstCalendars.SelectedIndex = 0;
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				_log.Error(ex.Message);
				_log.Debug(ex.ToString());
			}
		}

        /// <summary>
        /// Rebuilds the default-calendar choices from the checked calendars and keeps the previous
        /// pick when it is still offered. With no current selection, the name of the calendar whose
        /// id is the saved default is used. A name is offered only when every calendar with that
        /// name is editable. For example, with A (editor) and B (read-only) checked, only A is
        /// listed, and it is selected automatically.
        /// </summary>
        private void InitDefCalendarCombo()
        {
            var oldValue = combDefCal.SelectedItem as string;
            if (string.IsNullOrEmpty(oldValue))
            {
                foreach (var cal in _googleCalendars.CustCalendars)
                    if (cal.CalId == _settings.GoogleDefCalendar)
                        oldValue = cal.CalName;
            }

            combDefCal.Items.Clear();
            foreach (var item in lstCalendars.CheckedItems)
            {
                var calName = item as string;
                if (!string.IsNullOrEmpty(calName))
                {
                    var isWritable = true; // can not be default, if not author or editor
                    foreach (var cal in _googleCalendars.CustCalendars)
                    {
                        if (cal.CalName == calName && !cal.IsEditor) isWritable = false;
                    }
                    if (isWritable) combDefCal.Items.Add(calName);
                }
            }

            // A single candidate is selected automatically. A matching old value found in the loop
            // below overrides it.
            if (combDefCal.Items.Count == 1)
                combDefCal.SelectedIndex = 0;
            foreach (string item in combDefCal.Items)
            {
                if (item == oldValue)
                    combDefCal.SelectedItem = item;
            }
        }

        private bool IsCalendarChecked(BaseCalendarOne cal)
        {
            foreach (var calId in _settings.GoogleCalendarsChecked)
				if (calId == cal.CalId) return true;
			return false;
		}

		private bool ValidateGoogleCalendars()
		{
		    try {
				_settings.UseSms = cbUseSMS.Checked;

				// The lists are rebuilt from scratch on every pass. Each calendar is recorded with
				// DateTime.MinValue as its timestamp.
				_settings.GoogleCalendarsAll.Clear();
				_settings.GoogleCalendarsChecked.Clear();
				_settings.GoogleCalendarEmail = _settings.GoogleAccount;

			    foreach (var cal in _googleCalendars.CustCalendars)
			    {
			        _settings.GoogleCalendarsAll.Add(
			            new AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>>(cal.CalId,
			                 new AldeMexKeyValuePair<string, DateTime>(cal.CalName, DateTime.MinValue)));
                    // The default is found by matching names with the combo text. When nothing
                    // matches, GoogleDefCalendar keeps whatever id it already held.
                    if (cal.CalName == combDefCal.SelectedItem as string)
                        _settings.GoogleDefCalendar = cal.CalId;
			    }

			    // Checked names are mapped back to ids. A name shared by several calendars adds
			    // all of their ids.
			    foreach (var calName in lstCalendars.CheckedItems) {
			        foreach (var cal in _googleCalendars.CustCalendars)
			        {
			            if (calName as string == cal.CalName) _settings.GoogleCalendarsChecked.Add(cal.CalId);
			        }
			    }

			    // At least one checked calendar and a default are both required before the step
			    // passes.
			    if (_settings.GoogleCalendarsChecked.Count == 0) {
					MessageBox.Show(this, Lang.F7_Wizz_04GoogCals_MsgSelectCalendar, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

			    if (string.IsNullOrEmpty(_settings.GoogleDefCalendar))
			    {
			        MessageBox.Show(this, Lang.F7_Wizz_04GoogCals_MsgSelectDefCalendar, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

			    _stepsByKey["googlecal"].Validated = true;
			    return true;
		    }
		    catch (Exception ex) {
				MessageBox.Show(ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				_log.Error(ex.Message);
				_log.Debug(ex.ToString());
			}
			return false;
		}

		private void lstCalendars_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			_stepsByKey["google"].Validated = false;
		}

		/// <summary>
		/// ItemCheck fires before the check state changes, so the combo is rebuilt here, after the
		/// key press has applied the change, and only when the checked count moved.
		/// </summary>
		private void lstCalendars_KeyPress(object sender, KeyPressEventArgs e)
		{
            if (lstCalendars.CheckedItems.Count != _prevCalCheckedCount)
            {
                InitDefCalendarCombo();
                _prevCalCheckedCount = lstCalendars.CheckedItems.Count;
            }
		}

		private void combDefCal_SelectedIndexChanged(object sender, EventArgs e)
		{
			_stepsByKey["google"].Validated = false;
		}

		/// <summary>
		/// Same rebuild as for key presses, for checks made with the mouse.
		/// </summary>
		private void lstCalendars_MouseUp(object sender, MouseEventArgs e)
		{
            if (lstCalendars.CheckedItems.Count != _prevCalCheckedCount)
            {
                InitDefCalendarCombo();
                _prevCalCheckedCount = lstCalendars.CheckedItems.Count;
            }
		}

		private void ShowSyncMode()
		{
			_stepsByKey["mode"].ValidateAnyway = true;
			cbCalendarEnabled.Checked = _settings.CalendarEnabledComp;
			// Setting Checked to its current value raises no event, so the handler is called
			// directly to put the radios in the right enabled state.
			cbCalendarEnabled_CheckedChanged(null, null);
			DisplaySyncWayFields(_settings, SyncType.Types.Events, 
				new[] {rbTwoWay, rbOneWayLotus, rbOneWayGoogle}, _settings.SyncMode);
		}

		private bool ValidateSyncMode()
		{
			_settings.CalendarEnabledComp = cbCalendarEnabled.Checked;
			// A mode is required only when events are enabled. A disabled checkbox accepts an
			// empty selection.
			if (_settings.CalendarEnabledComp && !rbTwoWay.Checked && !rbOneWayLotus.Checked && !rbOneWayGoogle.Checked)
			{
				MessageBox.Show(this, Lang.F7_Wizz_02EvntMd_MsgSelectSyncMode, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			// When no radio is checked, the mode falls through to Google to Lotus.
			_settings.SyncMode = rbTwoWay.Checked ? SyncMode.TwoWaySelectNewer : 
				(rbOneWayLotus.Checked ? SyncMode.OneWayLotusToGoogle : SyncMode.OneWayGoogleToLotus);
			_stepsByKey["mode"].Validated = false;
			// Disabling events skips the calendar step. The Lotus database step is skipped only
			// when events and tasks are both off. ValidateTasks applies the same rule, so
			// whichever of the two validates last decides.
			_stepsByKey["googlecal"].NeedSkip = !_settings.CalendarEnabledComp;
            //lightweight database is required by Contacs and Tasls, don't skip
		    _stepsByKey["lotusdb"].NeedSkip = !_settings.CalendarEnabledComp && !_settings.TskEnabledComp;
			return true;
		}

		private void ShowContacts()
		{
			_stepsByKey["contactsDirection"].ValidateAnyway = true;
			cbContEnabled.Checked = _settings.ContEnabledComp;
            // The handler is called directly for the same reason as in ShowSyncMode.
            cbContEnabled_CheckedChanged(null, null);
			DisplaySyncWayFields(_settings, SyncType.Types.Contacts,
                new[] { rbContTwoWay, rbContOneWayLotus, rbContOneWayGoogle }, _settings.ContSyncMode);
		}

		/// <summary>
		/// Restricts the first-run choices to the direction chosen. For the two Lotus-to-Google
		/// modes, the choice that overwrites Lotus from Google is disabled, and a selection of it
		/// moves to the Lotus-overwrites choice. Every other one-way mode disables the
		/// Lotus-overwrites choice the same way. Two-way modes leave all three open.
		/// </summary>
		private void ShowContactsFirstRun()
		{
			_stepsByKey["contactsFirstRun"].ValidateAnyway = true;

			rbContactsMerge.Checked = (_settings.ContFirstTimeMode == ContactsFirstTimeMode.Merge);
			rbContactsLotusOverwrites.Checked = (_settings.ContFirstTimeMode == ContactsFirstTimeMode.LotusOverwrites);
			rbContactsGoogleOverwrites.Checked = (_settings.ContFirstTimeMode == ContactsFirstTimeMode.GoogleOverwrites);
			rbContactsLotusOverwrites.Enabled = rbContactsGoogleOverwrites.Enabled = true;
			bool isTwoWay = (_settings.ContSyncMode == SyncMode.TwoWaySelectNewer ||
                _settings.ContSyncMode == SyncMode.TwoWayLotusToGoogle ||
                _settings.ContSyncMode == SyncMode.TwoWayGoogleToLotus);
			if (!isTwoWay)
			{
				bool toLotus = (_settings.ContSyncMode == SyncMode.OneWayLotusToGoogleIfOlder || 
                    _settings.ContSyncMode == SyncMode.OneWayLotusToGoogle);
				if (toLotus)
				{
					rbContactsGoogleOverwrites.Enabled = false;
					if (rbContactsGoogleOverwrites.Checked)
						rbContactsLotusOverwrites.Checked = true;
				}
				else
				{
					rbContactsLotusOverwrites.Enabled = false;
					if (rbContactsLotusOverwrites.Checked)
						rbContactsGoogleOverwrites.Checked = true;
				}
			}
		}

		private bool ValidateContacts()
		{
			_settings.ContEnabledComp = cbContEnabled.Checked;
			// The mode is stored before the check below, even when the check then fails.
			_settings.ContSyncMode = rbContTwoWay.Checked ? SyncMode.TwoWaySelectNewer : 
				(rbContOneWayLotus.Checked ? SyncMode.OneWayLotusToGoogle : SyncMode.OneWayGoogleToLotus);
			if (_settings.ContEnabledComp && !rbContTwoWay.Checked && !rbContOneWayLotus.Checked && !rbContOneWayGoogle.Checked)
			{
				MessageBox.Show(this, Lang.F7_Wizz_05ContMd_MsgSelectContSyncMode, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			// Turning contacts off skips the first-run step that follows.
			_stepsByKey["contactsFirstRun"].NeedSkip = !_settings.ContEnabledComp;
			return true;
		}

		private bool ValidateContactsFirstRun()
		{
			_settings.ContFirstTimeMode = rbContactsGoogleOverwrites.Checked ? ContactsFirstTimeMode.GoogleOverwrites : 
				(rbContactsLotusOverwrites.Checked ? ContactsFirstTimeMode.LotusOverwrites : ContactsFirstTimeMode.Merge);
			// Either overwrite choice needs a Yes answer; Merge passes without a question.
			if (ContactsFirstTimeMode.Merge != _settings.ContFirstTimeMode)
			{
				DialogResult dialogResult = MessageBox.Show(this, Lang.F7_Wizz_06ContMrg_QuestCanMergeConts,
					Lang.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (dialogResult != DialogResult.Yes)
					return false;
			}
			return true;
		}

		private void cbCalendarEnabled_CheckedChanged(object sender, EventArgs e)
		{
			// Only when the policy allows both directions does the checkbox drive the radios.
			// Otherwise the disabling done by DisplaySyncWayFields stays.
			if (IsTwoWay(_settings, SyncType.Types.Events))
			{
				rbTwoWay.Enabled = rbOneWayLotus.Enabled = rbOneWayGoogle.Enabled = cbCalendarEnabled.Checked;
			}
		}

		private void cbContEnabled_CheckedChanged(object sender, EventArgs e)
		{
			if (IsTwoWay(_settings, SyncType.Types.Contacts))
			{
				rbContTwoWay.Enabled = rbContOneWayLotus.Enabled = rbContOneWayGoogle.Enabled = cbContEnabled.Checked;
			}
		}

		private void ShowActivation()
		{
			tbLotusUsername.Text = _settings.NotesUser;
			tbActivationKey.Text = _settings.SerialKey;
			tbActCode.Text = _settings.ActivationCode;
			// A non-trial license switches the panel to its registered layout, so the key box
			// becomes read-only.
			if (!_settings.IsTrial)
			{
				ShowActivated();
			}
			else
			{
				tbActivationKey.Focus();
			}
		}

		private void ShowActivated()
		{
			lbActivation0.Text = Lang.F7_Wizz_11Act_NoticeRegistered;
			lbActivationNote.Visible = false;
			btnBuyNow.Visible = false;
			tbActivationKey.ReadOnly = true;
			lbClickBuyNow.Visible = false;
		}

		private bool ValidateActivation()
		{
			// An empty key passes, and the program keeps running in evaluation mode. An already
			// activated license also passes without contacting anything.
			if (string.IsNullOrEmpty(_settings.SerialKey)) return true;
			if (!_settings.IsTrial)
			{
				_stepsByKey["activ"].Validated = true;
				return true;
			}
			try {
				try {
					// An SSL authentication failure inside a WebException gives a three-way
					// question. Yes and Cancel open external pages and keep the wizard on this
					// step. No retries activation with the second flag false. Other web errors are
					// rethrown to the catches below.
					_settings.Activate(true, true);
				}
				catch (System.Net.WebException wex) {
					if (wex.InnerException is System.Security.Authentication.AuthenticationException)
					{
						DialogResult dialogResult = MessageBox.Show(this, Lang.F7_Wizz_11Act_SslError,
							Lang.Title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question,
							MessageBoxDefaultButton.Button1);
						switch (dialogResult) {
							case DialogResult.Yes:
								System.Diagnostics.Process.Start("http://www.startssl.com/certs/ca.cer");
								System.Diagnostics.Process.Start("http://forum.startcom.org/viewtopic.php?t=954");
								return false;
							case DialogResult.No:
								_settings.Activate(true, false);
								break;
							case DialogResult.Cancel:
								System.Diagnostics.Process.Start("http://windowsupdate.microsoft.com");
								return false;
						}
					}
					else
						throw;
				}

				// The success message is shown only when activation actually left trial mode. It
				// adds the expiry date for time-limited licenses.
				if (!_settings.IsTrial)
				{
					_log.InfoFormat(Lang.F7_Wizz_11Act_Activated, _settings.SerialKey);
					ShowActivation();
					Refresh();
					MessageBox.Show(this, Lang.F7_Wizz_11Act_Congratulation +
						(!_settings.IsLicenseTimeLimited
						 ? ""
						 : " " + string.Format(Lang.F4_Sett_1Gen6Act_NotifExpireText, _settings.LicenseUntilDate.ToShortDateString())),
						Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
			catch (BadKeyException)
			{
				MessageBox.Show(this, Lang.F7_Wizz_11Act_BadKey, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			catch (KeyRevokedException)
			{
				MessageBox.Show(this, Lang.F7_Wizz_11Act_KeyRevoked, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			catch (BadUserException)
			{
				MessageBox.Show(this, Lang.F7_Wizz_11Act_KeyBadUser, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			catch (LicensePeriodExpiredException ex) {
				MessageBox.Show(this, ex.ToString(), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(Lang.F7_Wizz_11Act_CantActivate, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				_log.InfoFormat(Lang.Log_wizMsgActException + ": {0}", ex.Message);
				_log.DebugFormat(Lang.Log_wizMsgActException + ": {0}", ex);
				return false;
			}

            // Reached whenever no exception escaped, including when the license is still a trial.
            ShowActivated();
			_stepsByKey["activ"].Validated = false;
			return true;
		}

		private void tbActivationKey_TextChanged(object sender, EventArgs e)
		{
			_stepsByKey["activ"].Validated = false;
			// The key is trimmed in place. A non-empty value goes straight into
			// _settings.SerialKey, so ValidateActivation sees it. Clearing the box leaves the
			// previous SerialKey in the settings.
			tbActivationKey.Text = tbActivationKey.Text.Trim();
			if (String.IsNullOrEmpty(tbActivationKey.Text))
			{
				btnNext.Enabled = true;
			}
			else
			{
				_settings.SerialKey = tbActivationKey.Text;
				if (String.IsNullOrEmpty(_settings.SerialKey))
					btnNext.Enabled = false;
				else
					btnNext.Enabled = true;
			}
		}


		private void btnBuyNow_Click(object sender, EventArgs e)
		{
			System.Diagnostics.Process.Start(Lang.Sett_BuyNowUrl);
		}

		private void ShowTasks()
		{
			_stepsByKey["tskDirection"].ValidateAnyway = true;
			cbTskEnabled.Checked = _settings.TskEnabledComp;
			// The handler is called directly, as in the other mode steps, so that the radios and
			// the password box get the right enabled state.
			cbTskEnabled_CheckedChanged(null, null);
			DisplaySyncWayFields(_settings, SyncType.Types.Tasks, 
				new[] {rbTskTwoWay, rbTskOneWayLotus, rbTskOneWayGoogle}, _settings.TskSyncMode);
		}

		/// <summary>
		/// Works like InitDefCalendarCombo, without the editable filter: every checked task list
		/// can be the default. A previous selection, or the saved default group id, is kept when
		/// still present.
		/// </summary>
		private void InitDefTasksGroupCombo()
		{
			var oldValue = combDefTaskList.SelectedItem as string;
			if (String.IsNullOrEmpty(oldValue)) {
			    foreach (var group in _googleTaskGroupsList)
			    {
			        if (group.GroupId == _settings.TskGoogleGroupDef2) oldValue = group.GroupName;
			    }
			}
            combDefTaskList.Items.Clear();
			foreach (var item in lstTasksLists.CheckedItems) {
			    var groupName = item as string;
                if (!string.IsNullOrEmpty(groupName)) combDefTaskList.Items.Add(groupName);
			}

			if(combDefTaskList.Items.Count == 1)
                combDefTaskList.SelectedIndex = 0;
            foreach (string item in combDefTaskList.Items) {
				if(item == oldValue)
					combDefTaskList.SelectedItem = item;
			}
		}


		private bool IsTaskChecked(GoogleTasksGroup group)
		{
			foreach (var groupId in _settings.TskGoogleGroupChecked2)
				if (groupId == group.GroupId) return true;
			return false;
		}

		private bool ValidateTasks()
		{
			_settings.TskEnabledComp = cbTskEnabled.Checked;
			_settings.TskSyncMode = rbTskTwoWay.Checked ? SyncMode.TwoWaySelectNewer : 
				(rbTskOneWayLotus.Checked ? SyncMode.OneWayLotusToGoogle : SyncMode.OneWayGoogleToLotus);
			if (_settings.TskEnabledComp && !rbTskTwoWay.Checked && !rbTskOneWayLotus.Checked && !rbTskOneWayGoogle.Checked) {
				MessageBox.Show(this, Lang.F7_Wizz_07TskMd_MsgSelectTasksSyncMode, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			// Task lists are fetched here, not on the next step. Authorization uses the real
			// settings, with both flags false. A network error shows its own message, and any
			// other error shows the Google error text.
			if (_settings.TskEnabledComp)
			{
				try
				{
					try
					{
						BaseClientService.Initializer googleAuth = GoogleAuthHelper.CreateServiceInitiator(
							_settings, false, false, CancellationToken.None, this, null, this);
						_googleTasksApi = new GoogleTasksApi(_settings, googleAuth,
							                                       DateTime.MinValue, DateTime.MinValue);
					}
					finally
					{
						SettingsForm.FocusWindow(this);
					}
					_googleTaskGroupsList = _googleTasksApi.GetTaskGroups();
				}
				catch (NoNetworkException ex)
				{
					MessageBox.Show(ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				catch (Exception ex)
				{
					MessageBox.Show(Lang.F7_Wizz_03GoogCred_MsgGoogleError + ": " + ex.Message, Lang.Title,
									MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
		    // Disabling tasks skips the list step and, together with events being off, the Lotus
		    // database step.
		    _stepsByKey["tskGoogleTasksList"].NeedSkip = !_settings.TskEnabledComp;

            //lightweight database is required by Contacs and Tasls, don't skip
            _stepsByKey["lotusdb"].NeedSkip = !_settings.CalendarEnabledComp && !_settings.TskEnabledComp;
            return true;
		}

		private void ShowGoogleTasksList()
		{
			try {
				lstTasksLists.Items.Clear();
			    var taskGroups = _googleTaskGroupsList;
			    foreach (var group in taskGroups)
			    {
                    // A group is checked when its id was saved as checked, or when it is the only
                    // group.
                    var isChecked = IsTaskChecked(group) || !(taskGroups.Count > 1);
			        lstTasksLists.Items.Add(group.GroupName, isChecked);
			    }

				InitDefTasksGroupCombo();

				lstTasksLists.Focus();
				lstTasksLists.SelectedIndex = 0;
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				_log.Error(ex.Message);
				_log.Debug(ex.ToString());
			}
		}

		private bool ValidateGoogleTasksList()
		{
			try {
				// The checked ids and the default are reset before being rebuilt, so a default no
				// longer in the combo leaves the default empty and fails the check below.
				_settings.TskGoogleGroupChecked2.Clear();
				_settings.TskGoogleGroupDef2 = null;
			    var taskGroups = _googleTaskGroupsList;
				_settings.TskActualizeGroups(taskGroups, false);

			    foreach (var group in taskGroups) {
					// Every fetched group is appended to TskGoogleGroupsXml2 as an id and name
					// pair.
					_settings.TskGoogleGroupsXml2.Add(new AldeMexKeyValuePair<string, string>(group.GroupId, group.GroupName));
					if (group.GroupName == combDefTaskList.SelectedItem as string)
						_settings.TskGoogleGroupDef2 = group.GroupId;
				}

			    foreach (var groupName in lstTasksLists.CheckedItems)
			    {
			        foreach (GoogleTasksGroup group in taskGroups)
			            if (groupName as string == group.GroupName) _settings.TskGoogleGroupChecked2.Add(group.GroupId);
			    }

			    if (_settings.TskGoogleGroupChecked2.Count == 0)
			    {
					MessageBox.Show(this, Lang.F7_Wizz_08TskGrps_MsgSelectTasks, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				if (string.IsNullOrEmpty(_settings.TskGoogleGroupDef2)) {
					MessageBox.Show(this, Lang.F7_Wizz_08TskGrps_MsgSelectDefTasksList, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				_stepsByKey["tskGoogleTasksList"].Validated = true;
				return true;
			} catch(Exception ex) {
				MessageBox.Show(ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				_log.Error(ex.Message);
				_log.Debug(ex.ToString());
				return false;
			}
		}

        private void lstTasksLists_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (lstTasksLists.CheckedItems.Count != _prevTskCheckedCount)
            {
                InitDefTasksGroupCombo();
                _prevTskCheckedCount = lstTasksLists.CheckedItems.Count;
            }
        }

        private void lstTasksLists_MouseUp(object sender, MouseEventArgs e)
        {
            if (lstTasksLists.CheckedItems.Count != _prevTskCheckedCount)
            {
                InitDefTasksGroupCombo();
                _prevTskCheckedCount = lstTasksLists.CheckedItems.Count;
            }
        }

        /// <summary>
        /// These two handlers clear the cached result of the "google" step, not of the task list
        /// step.
        /// </summary>
        private void lstTasksLists_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            _stepsByKey["google"].Validated = false;
        }

        private void combDefTaskList_SelectedIndexChanged(object sender, EventArgs e)
        {
            _stepsByKey["google"].Validated = false;
        }
// ReSharper disable UnusedMember.Local
	    public delegate bool ValidationHandlerTask(string tmp1);
// ReSharper restore UnusedMember.Local

	    private void cbTskEnabled_CheckedChanged(object sender, EventArgs e)
	    {
            if (IsTwoWay(_settings, SyncType.Types.Tasks))
            {
                // Only when both directions are allowed does the checkbox drive the radios and the
                // tasks password box.
                rbTskTwoWay.Enabled = rbTskOneWayLotus.Enabled = rbTskOneWayGoogle.Enabled = tbTasksPassword.Enabled = cbTskEnabled.Checked;
            }
	    }

	    private void ShowNotebook()
	    {
	        _stepsByKey["nbDirection"].ValidateAnyway = true;
	        cbNbEnabled.Checked = _settings.NbEnabledComp;
	        cbNbEnabled_CheckedChanged(null, null);
	        // Same enable and radio setup as the other mode steps.
	        DisplaySyncWayFields(_settings, SyncType.Types.Notebook,
	                             new[] { rbNbTwoWay, rbNbOneWayLotus, rbNbOneWayGoogle }, _settings.NbSyncMode);
	    }

	    private bool ValidateNotebook()
	    {
	        _settings.NbEnabledComp = cbNbEnabled.Checked;
	        _settings.NbSyncMode = rbNbTwoWay.Checked ? SyncMode.TwoWaySelectNewer :
	                               (rbNbOneWayLotus.Checked ? SyncMode.OneWayLotusToGoogle : SyncMode.OneWayGoogleToLotus);
	        if (_settings.NbEnabledComp && !rbNbTwoWay.Checked && !rbNbOneWayLotus.Checked && !rbNbOneWayGoogle.Checked)
	        {
	            MessageBox.Show(this, Lang.F7_Wizz_13NbMd_MsgSelectNbSyncMode, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
	            return false;
	        }
	        // Turning documents off skips the notebook database step that follows.
	        _stepsByKey["nbLotusDb"].NeedSkip = !_settings.NbEnabledComp;
	        return true;
	    }

	    private void ShowNotebookLotus()
	    {
	        // Clearing both type radios first makes the later assignment a real change whenever
	        // the mail type is restored. rbNbTypeMailDb_CheckedChanged then runs and sets which
	        // location fields are enabled. When the stored type is neither value, both radios stay
	        // unchecked.
	        rbNbTypeMailDb.Checked = rbNbTypeManual.Checked = false;
	        rbNbTypeMailDb.Checked = (_settings.NbLotusDbType == AddrBookType.MailDatabase);
	        rbNbTypeManual.Checked = (_settings.NbLotusDbType == AddrBookType.ManualDatabase);
	        // Only the radio that should be on is set; radios in the same group box clear each
	        // other.
	        if (_settings.NbLotusIsLocalDb && !rbNbDbLocal.Checked) rbNbDbLocal.Checked = true;
	        else if (!_settings.NbLotusIsLocalDb && !rbNbDbServer.Checked) rbNbDbServer.Checked = true;
	        tbNbServer.Text = _settings.NbLotusServer;
	        tbNbLotusDb.Text = _settings.NbLotusDatabase;
            // Called directly because the location radio may already be in the wanted state and
            // raise no event.
            rbNbDbLocal_CheckedChanged(null, null);
	    }

	    private bool ValidateNotebookLotus()
	    {
	        _settings.NbLotusDbType = rbNbTypeMailDb.Checked ? AddrBookType.MailDatabase : AddrBookType.ManualDatabase;

            // Only a manually defined database is stored and checked. The mail database type
            // passes straight through.
            if (_settings.NbLotusDbType == AddrBookType.ManualDatabase)
            {
		        _settings.NbLotusIsLocalDb = rbNbDbLocal.Checked;
		        _settings.NbLotusServer = tbNbServer.Text;
		        _settings.NbLotusDatabase = tbNbLotusDb.Text;
                // This local shadows the server field. A local database uses an empty server,
                // while the typed server text is still saved in NbLotusServer.
                var server = _settings.NbLotusIsLocalDb ? "" : _settings.NbLotusServer;
                try
                {
                    if (!NotesSession.IsInitialized)
                    {
                        if (!ConnectToLotus()) return false;
                    }
                    // A session is reused when present. Otherwise one is made first. Access is
                    // checked against the notebook sync mode chosen on the previous step.
                    using (db = NotesSession.Current.GetDatabase(server, _settings.NbLotusDatabase, false))
                    {
                        string reason;
                        if (!LotusHelper.CheckDbAccess(db, SyncType.Types.Notebook, _settings.NbSyncMode, false,
                                                      out reason))
                        {
                            _log.DebugFormat("{0}: {1}!!{2}", Lang.F7_Wizz_14NbLotus_MsgInsuffAccess,
                                             server, _settings.NbLotusDatabase);
                            MessageBox.Show(this, string.Format("{0}...", Lang.F7_Wizz_14NbLotus_MsgInsuffAccess), Lang.Title,
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.DebugFormat("{0} {1}!!{2}:{3}", Lang.F7_Wizz_14NbLotus_MsgErrorOpenLnDb, server,
                                     _settings.NbLotusDatabase, ex);
                    MessageBox.Show(this, string.Format("{0}: {1}", Lang.F7_Wizz_14NbLotus_MsgErrorOpenLnDb, ex.Message), Lang.Title,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
	        _stepsByKey["nbLotusDb"].Validated = true;

	        return true;
	    }

	    private void cbNbEnabled_CheckedChanged(object sender, EventArgs e)
	    {
	        if (IsTwoWay(_settings, SyncType.Types.Notebook))
	        {
	            rbNbTwoWay.Enabled = rbNbOneWayLotus.Enabled = rbNbOneWayGoogle.Enabled = cbNbEnabled.Checked;
	        }
	    }

        /// <summary>
        /// The textbox and the "Local" label sit at the same spot. Only their visibility swaps, so
        /// the typed server text survives switching back.
        /// </summary>
        private void rbNbDbLocal_CheckedChanged(object sender, EventArgs e)
        {
            _stepsByKey["nbLotusDb"].Validated = false;
            if (rbNbDbLocal.Checked)
            {
                tbNbServer.Hide();
                lblNbServerLocal.Show();
            }
            else
            {
                tbNbServer.Show();
                lblNbServerLocal.Hide();
            }
        }

        private void rbNbTypeMailDb_CheckedChanged(object sender, EventArgs e)
        {
            _stepsByKey["nbLotusDb"].Validated = false;
            // The type is written to settings as soon as it changes. The database path and
            // location fields are enabled only for a manual database.
            _settings.NbLotusDbType = rbNbTypeMailDb.Checked ? AddrBookType.MailDatabase : AddrBookType.ManualDatabase;

            tbNbLotusDb.Enabled = lbNbDbPath.Enabled = lblNbServerLocal.Enabled = tbNbServer.Enabled =
                    lbNbDominoServer.Enabled = grpNbDbLocation.Enabled = _settings.NbLotusDbType == AddrBookType.ManualDatabase;
        }

		private void ShowFinish()
		{
		    lbSuccess.Text = Lang.F7_Wizz_12Fin_Text;
			// Next now reads Finish and is the form's AcceptButton, so Enter runs Finish.
			btnNext.Focus(); // Finish is default button
		}

		private bool Finish()
		{
            // The policy is updated before Save, so the saved settings include it.
            _settings.Policy.UpdateSaved(); //update policy
			_settings.Save();

			// Setting _saved first keeps FormClosing from prompting or restoring the language
			// during the Close below.
			_saved = true;
			DialogResult = DialogResult.OK;
			Close();
			// Returning false keeps btnNext_Click from advancing past the last step.
			return false;
		}

		private static readonly ILog _log = LogManager.GetLogger(typeof(WizardForm));
// ReSharper disable MemberCanBeMadeStatic.Global
	    public void AppendCurrentThread(Thread thread)
// ReSharper restore MemberCanBeMadeStatic.Global
	    {
	    }
// ReSharper disable MemberCanBeMadeStatic.Global
	    public void RemoveCurrentThread(Thread thread)
// ReSharper restore MemberCanBeMadeStatic.Global
	    {
	    }
// ReSharper disable MemberCanBeMadeStatic.Global
	    public void AbortCurrentThreads()
// ReSharper restore MemberCanBeMadeStatic.Global
	    {
	    }

		/// <summary>
		/// Signatures of the per-step show and validation callbacks stored in each Step.
		/// </summary>
		public delegate void OnShowHandler();
		public delegate bool ValidationHandler();

		/// <summary>
		/// One wizard page. Validated caches a passed check. ValidateAnyway forces the check to run
		/// again. NeedSkip makes ShowStep pass over the page.
		/// </summary>
		private class Step
		{
			public readonly string Text;
			public bool Validated = false;
			public bool ValidateAnyway = false;
			public bool NeedSkip = false;

			private readonly WizardForm _wizard;
			private readonly Panel _panel;
			private readonly ValidationHandler _validator;
			private readonly OnShowHandler _onShow;

			public Step(WizardForm wizard, Panel panel, string text, OnShowHandler onShow, ValidationHandler validate)
			{
				_wizard = wizard;
				_panel = panel;
				Text = text;
				_validator = validate;
				_onShow = onShow;
			}

			/// <summary>
			/// Showing also sets the form header through the panel's top-level form. An exception
			/// from the show handler is reported in full, and the page stays visible.
			/// </summary>
			public void Show(bool show)
			{
				if (show)
				{
					_panel.Visible = true;
					((WizardForm)_panel.TopLevelControl).lbTop.Text = Text;

					if (_onShow != null)
					{
						try {
							_onShow();
						}
						catch (Exception e) {
							MessageBox.Show(e.ToString(), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
				else
				{
					_panel.Visible = false;
				}
			}

			public bool Validate()
			{
				// A cached pass is reused unless ValidateAnyway is set. A step without a validator
				// always passes.
				if (Validated && !ValidateAnyway)
					return true;
				if (_validator == null)
					return true;

				try {
					_panel.TopLevelControl.Cursor = Cursors.WaitCursor;
					// The validator's return value replaces the Validated flag, overwriting any
					// value the validator wrote to its own step. ValidateSyncMode, for example,
					// sets false and then returns true.
					if (_validator != null) Validated = _validator.Invoke();
					_panel.TopLevelControl.Cursor = Cursors.Default;
				}
				catch (Exception e) {
					// An exception from the validator is shown in full and fails the step.
					MessageBox.Show(e.ToString(), Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				return Validated;
			}

		}
	    
	}
}
