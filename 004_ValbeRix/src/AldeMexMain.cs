using System.Collections.Generic;
using System.Threading;
using Google.Apis.Services;
using log4net;
using ValbeRix.Calendar;
using ValbeRix.Domino;
using ValbeRix.Google.Service;

namespace ValbeRix
{
    /// <summary>
    /// The library's entry point for both programs: checks the licence or trial, then runs the
    /// synchronizer of each part that is asked for and enabled.
    /// </summary>
    public class AldeMexMain
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(AldeMexMain));

        public enum Status
        {
            Ok = 0,
            Cancelled,
            ErrorWhileSync,
            ErrorWhileBatch,
            DocsNotParsed,
            WrongDefaultCalendar,
            WrongDefaultTask,
            WrongLotusAccess,
        }

        private ProgressInfo _infoCalendar;
        private ProgressInfo _infoContacts;
        private ProgressInfo _infoTasks;
        private ProgressInfo _infoNotebook;
        private SyncType.Types _ranTypes;

        public Settings Settings { get; set; }

        /// <summary>
        /// Set by Stop; the engines poll it and end the run with a CancelException.
        /// </summary>
        public bool IsStopped { get; private set; }

        public void Stop()
        {
            IsStopped = true;
        }

        /// <summary>
        /// Runs one synchronisation. Licence and trial failures are thrown to the caller; the
        /// result of the parts is the first status that is not Ok.
        /// </summary>
        public Status Process(UpdateStatusFunc updateFunc, SyncType syncType, bool isStartedManually, bool resetLockedIndex)
        {
            IsStopped = false;
            License.Check(Settings);

            _infoCalendar = new ProgressInfo();
            _infoContacts = new ProgressInfo();
            _infoTasks = new ProgressInfo();
            _infoNotebook = new ProgressInfo();
            _ranTypes = SyncType.Types.Disable;

            var status = Status.Ok;
            _log.DebugFormat("Process {0} (whole: {1})", syncType.Type, syncType.IsWholeSync);
            // The parts share one Notes session and one Google sign-in, made before any part runs:
            // a wrong Notes password (COMException) or a refused sign-in ends the run here.
            bool runCalendar = (syncType.Type & SyncType.Types.Events) != 0 && Settings.CalendarEnabledComp;
            bool runContacts = (syncType.Type & SyncType.Types.Contacts) != 0 && Settings.ContEnabledComp;
            bool runTasks = (syncType.Type & SyncType.Types.Tasks) != 0 && Settings.TskEnabledComp;
            bool runNotebook = (syncType.Type & SyncType.Types.Notebook) != 0 && Settings.NbEnabledComp;
            BaseClientService.Initializer initializer = null;
            if (runCalendar || runContacts || runTasks || runNotebook)
            {
                LotusHelper.ConnectLotusNotes(Settings);
                initializer = GoogleAuthHelper.CreateServiceInitiator(Settings, false, false, CancellationToken.None, null, null, null);
            }

            // Calendar
            if (runCalendar)
            {
                var calendarStatus = new CalendarSynchronize(this, Settings, _infoCalendar, initializer, updateFunc).SyncCalendar(isStartedManually, resetLockedIndex, syncType.IsWholeSync);
                _ranTypes |= SyncType.Types.Events;
                if (status == Status.Ok)
                    status = calendarStatus;
            }

            if (runContacts)
            {
                var contactsStatus = new Contacs.ContactsSynchronize(this, Settings, _infoContacts, initializer, updateFunc)
                    .SyncContacts(isStartedManually, resetLockedIndex, syncType.IsWholeSync);
                _ranTypes |= SyncType.Types.Contacts;
                if (status == Status.Ok)
                    status = contactsStatus;
            }

            if (runTasks)
            {
                var tasksStatus = new Tasks.TasksSynchronize(this, Settings, _infoTasks, initializer, updateFunc)
                    .SyncTasks(isStartedManually, resetLockedIndex, syncType.IsWholeSync);
                _ranTypes |= SyncType.Types.Tasks;
                if (status == Status.Ok)
                    status = tasksStatus;
            }

            // Notebook (NotebookEngine doesn't check NbEnabledComp itself)
            if (runNotebook)
            {
                var nbStatus = new Notebook.NotebookEngine(this, initializer, Settings, updateFunc, _infoNotebook, syncType.IsWholeSync, isStartedManually, resetLockedIndex).Synchronize();
                _ranTypes |= SyncType.Types.Notebook;
                if (status == Status.Ok)
                    status = nbStatus;
            }
            return status;
        }

        public string GetTextBySyncResult(Status status)
        {
            switch (status)
            {
                case Status.Ok:
                    return "";
                case Status.Cancelled:
                    return new CancelException().Message;
                case Status.WrongDefaultCalendar:
                    return Lang.Log_AslGoogleDefCalNotFound;
                case Status.WrongDefaultTask:
                    return Lang.F4_Sett_4Tsk3Goo_msgDefTasksListNotSelected;
                case Status.WrongLotusAccess:
                    return Lang.F7_Wizz_10LnDb_MsgInsuffAccess;
                default:
                    return Lang.F1_Main_Err_ErrorHappened;
            }
        }

        /// <summary>
        /// The counters of the last run, one line for each part that was asked for; empty when
        /// no part ran. The second argument is kept for the window's balloon text.
        /// </summary>
        public string GetSyncResultText(SyncType syncType, bool isBalloon)
        {
            var lines = new List<string>();
            var types = syncType.Type & _ranTypes;
            if ((types & SyncType.Types.Events) != 0)
                lines.Add(string.Format(Lang.Log_AslErrorCalendars, _infoCalendar.GetSummary()));
            if ((types & SyncType.Types.Contacts) != 0)
                lines.Add(string.Format(Lang.Log_ContEngContacts, _infoContacts.GetSummary()));
            if ((types & SyncType.Types.Tasks) != 0)
                lines.Add(string.Format(Lang.Log_TasksEngineResInfo, _infoTasks.GetSummary()));
            if ((types & SyncType.Types.Notebook) != 0)
                lines.Add(string.Format(Lang.Log_NbEngContacts, _infoNotebook.GetSummary()));
            return string.Join(isBalloon ? "\n" : System.Environment.NewLine, lines);
        }

        /// <summary>
        /// Releases what the last run opened; the object is not used again.
        /// </summary>
        public void Free()
        {
            _infoCalendar = _infoContacts = _infoTasks = _infoNotebook = null;
            _ranTypes = SyncType.Types.Disable;
            NotesSession.CloseCurrent();
        }
    }
}
