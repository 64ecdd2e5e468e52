/*
 * Runs one calendar synchronization between a Lotus Notes mail database and the user's Google
 * calendars, and returns a status code. SyncCalendar drives a fixed sequence. It loads the Google
 * calendar list, opens the mail database, and builds the document index and the index of
 * unprocessed documents. It then collects candidate Lotus documents (GetEntriesFromLotus) before
 * Google events (GetEntriesFromGoogleCals), because the Google step matches events against the
 * Lotus set already gathered. SynchronizeDocs then creates, updates or removes pairs and deletes
 * orphans, BatchRemainEvents flushes the queued Google writes, and the index is saved. The index
 * maps a Google event key to a Lotus UNID and is shared by every step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using ValbeRix.Domino;
using Google.Apis.Util.Store;
using Google.Apis.Requests;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Newtonsoft.Json;
using log4net;

namespace ValbeRix.Calendar
{
    /// <summary>
    /// Holds the state of one synchronization run. Fields such as the index, the Lotus and Google
    /// document sets and the Synchronizer are rebuilt by each SyncCalendar call and read by the
    /// private steps it calls.
    /// </summary>
    internal class CalendarSynchronize
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(CalendarSynchronize));

        private Settings _settings;
        private readonly AldeMexMain _aldeMexMain;
        private readonly ProgressInfo InfoCalendar;

        /// <summary>
        /// Google API initializer passed to the calendar service, the time-zone helper and the
        /// index save, so every Google call in a run uses the same credentials.
        /// </summary>
        private readonly global::Google.Apis.Services.BaseClientService.Initializer _initiator;
        private readonly UpdateStatusFunc _updateFunc;
        /// <summary>
        /// Created in SynchronizeDocs. CheckEventsOfRemmedCals uses it, so that check must run only
        /// after SynchronizeDocs has assigned it.
        /// </summary>
        private Synchronizer _sync;

        /// <summary>
        /// Maps a Google event key to the UNID of the main Lotus document. Keys are read with
        /// ContainsKey or the indexer, and UNIDs with ContainsValue or GetKeyByValue.
        /// </summary>
        private DocumentsIndex _index;
        /// <summary>
        /// Records unprocessed calendar documents for the current database. It is created right
        /// after _index and saved right after it.
        /// </summary>
        private UnprocessedCalDocsIndex _unprDocsIndex;
        /// <summary>
        /// Defaults to index.txt in the application data folder. Any change through IndexFile must
        /// happen before SyncCalendar, because the path is read only when DocumentsIndex is
        /// constructed.
        /// </summary>
        private string _indexFile = Path.Combine(Settings.GetDataFolder(), "index.txt");
        /// <summary>
        /// Replaced at the start of every enabled run. It stays null if the calendar is disabled on
        /// the first call, because that call returns before creating it.
        /// </summary>
        private ValbeRix.Calendar.Google.Batch.BatchSyncStatistics _batchSyncStats;

        /// <summary>
        /// Filled by GetGoogleCalendars from the live calendar list. Almost every later step reads
        /// calendars, their batches and their sync times through this object.
        /// </summary>
        private GoogleCalendars _googleCalendars = null;
        private LotusDocsAll _lotusInitDocs = null;               // Lotus docs, which have been evaluated while downloading
        /// <summary>
        /// Marked volatile because it is assigned on the calling thread and then read inside the
        /// per-calendar tasks. Those tasks also lock on it while adding events.
        /// </summary>
        private volatile GoogleDocsAll _googleInitDocs = null;    // Google docs, which have been evaluated while downloading
        /// <summary>
        /// Count of Google and Lotus documents that turned out to be unusable during
        /// SynchronizeDocs. Both counters are reset before collection, and any non-zero value makes
        /// SynchronizeDocs return false.
        /// </summary>
        private Double _googleDocsError = 0;
        private Double _lotusDocsError = 0;

        internal Dictionary<string, string> _fixedYearlyEvents = new Dictionary<string, string>();        // For debugging. List of events with year set to 1900

        /// <param name="aldeMexMain">Synchronization parent class, containing main functions for synchronization</param>
        /// <param name="settings">Current settings</param>
        /// <param name="infoCalendar">Info object for logging progress on synchronizing calendar</param>
        /// <param name="initiator">Google object for initial setting</param>
        /// <param name="updateFunc">UpdateStatus method for updating progress in main thread</param>
        public CalendarSynchronize(AldeMexMain aldeMexMain, Settings settings, ProgressInfo infoCalendar, global::Google.Apis.Services.BaseClientService.Initializer initiator, UpdateStatusFunc updateFunc)
        {
            this._settings = settings;
            this._aldeMexMain = aldeMexMain;
            this.InfoCalendar = infoCalendar;
            this._initiator = initiator;
            this._updateFunc = updateFunc;
        }

        /// <summary>
        /// Statistics for the Google batch operations of the last run. Only the debug line after
        /// synchronization logs them in this class.
        /// </summary>
        public ValbeRix.Calendar.Google.Batch.BatchSyncStatistics BatchSyncStats { get{ return _batchSyncStats; } }

        public string IndexFile { 
            get { return _indexFile; }
            set { _indexFile = value; }
        }

        /// <summary>
        /// Null until the first run reaches the point where the index is built.
        /// </summary>
        internal DocumentsIndex Index { 
            get { return _index; }
        }

        /// <summary>
        /// Is synchronization stopped
        /// </summary>
        internal bool IsStopped { get { return _aldeMexMain.IsStopped; } }

        internal Settings Settings { get { return _settings; } }


        /// <summary>
        /// Returns Ok without doing anything when the calendar is disabled. Otherwise it validates
        /// the settings and runs preparation, collection, synchronization, batching and saving in
        /// that order. Cancellation at any stage yields Cancelled. A LicenseException is rethrown,
        /// and any other exception is logged and becomes ErrorWhileSync. isWholeSyncCalendar clears
        /// every stored sync time so that all events are re-read. isStartedManually and
        /// resetLockedIndex are passed straight to the index.
        /// </summary>
        internal AldeMexMain.Status SyncCalendar(bool isStartedManually, bool resetLockedIndex, bool isWholeSyncCalendar)
        {
            var status = AldeMexMain.Status.Ok;
            // Check, whether the calendar is enabled
            if (!_settings.CalendarEnabledComp)
                return status;

            try
            {
                // Progress for the preparing phase is reported in steps 0, 0.2, 0.3, 0.4, 0.5 and
                // 1.0, interleaved with the work below.
                _batchSyncStats = new ValbeRix.Calendar.Google.Batch.BatchSyncStatistics();
                if (_updateFunc != null)
                    _updateFunc(OperationType.CalPreparing, 0, InfoCalendar);

                // Check settings
                if (String.IsNullOrEmpty(_settings.LotusServer) && !_settings.IsLocalDb)
                    throw new ArgumentNullException(null, Lang.Log_AslSpecNotesServer);
                // These checks throw ArgumentNullException with a localized message. The outer
                // catch turns it into a logged ErrorWhileSync status rather than letting it
                // escape.
                if (String.IsNullOrEmpty(_settings.LotusDatabase))
                    throw new ArgumentNullException(null, Lang.Log_AslSpecNotesDb);
                if (String.IsNullOrEmpty(_settings.GoogleDefCalendar))
                    throw new ArgumentNullException(null, Lang.Log_AslSpecGoogleDefCal);
                _log.InfoFormat(Lang.Log_AslCalSyncMode, 
                    SyncModeDescr.GetModeDescr(_settings.SyncMode, _settings.OneWayRestore),
                    SyncModeDescr.GetTimeFrame(_settings.DateLimitedFromYes, _settings.DateLimitedFrom, _settings.DateLimitedToYes, _settings.DateLimitedTo));

                // A single service instance is reused for the calendar list, the time-zone setup,
                // the event retrieval tasks and the index save.
                var googleService = new global::Google.Apis.Calendar.v3.CalendarService(_initiator);

                // Get all custom Google calendars
                if (!GetGoogleCalendars(_initiator, googleService, _aldeMexMain))
                    return AldeMexMain.Status.WrongDefaultCalendar;
                if (_updateFunc != null)
                    _updateFunc(OperationType.CalPreparing, 0.2f, InfoCalendar);

                // The database is kept outside the inner try so that the finally block can dispose
                // it, together with all held Lotus documents, whatever path is taken.
                NotesDatabase lotusDb = null;
                try
                {
                    // Retrieve Lotus Mail Database
                    lotusDb = GetMailDatabase();
                    if (_updateFunc != null)
                        _updateFunc(OperationType.CalPreparing, 0.3f, InfoCalendar);

                    // Check access rights to mail-database
                    string err;
                    // The returns here and in GetGoogleCalendars happen before the index is built,
                    // so nothing has been locked or needs saving.
                    if (!LotusHelper.CheckDbAccess(lotusDb, SyncType.Types.Events, _settings.SyncMode, true, out err))
                        return AldeMexMain.Status.WrongLotusAccess;
                    if (_aldeMexMain.IsStopped)
                        throw new CancelException();
                    if (_updateFunc != null)
                        _updateFunc(OperationType.CalPreparing, 0.4f, InfoCalendar);

                    // Set to false by any cancellation or error in synchronization or batching.
                    // The index is still saved afterwards, but with this flag passed along.
                    bool canSaveIndex = true;
                    // Find eny entries in Lotus Notes
                    try
                    {
                        if (_aldeMexMain.IsStopped)
                            throw new CancelException();

                        // Get mail file owner
                        string dbOwnerName = LotusHelper.GetDbOwner(lotusDb, NotesSession.Current, false);

                        // Needs _googleCalendars, so GetGoogleCalendars must have succeeded first.
                        // The unprocessed-documents index is created from this index and must
                        // follow it.
                        _index = new DocumentsIndex(_indexFile, lotusDb, _settings, _googleCalendars, isStartedManually, resetLockedIndex, dbOwnerName);
                        _unprDocsIndex = new UnprocessedCalDocsIndex(lotusDb, _settings, _index);

                        // Read all Google Calendar lists from "Categories" in LN
                        _googleCalendars.SynchrCalListToLotus(lotusDb, _settings.StoreGcalInCategs, _index);
                        if (_aldeMexMain.IsStopped)
                            throw new CancelException();

                        // Reset all calendar sync dates on "Sync Mode has been changed", "Remove doc from Google Calendar", "Whole sync calendar"
                        if (isWholeSyncCalendar)
                        {
                            _log.Debug(Lang.Log_AslCalWholeSync);
                            // For a whole sync, each configured calendar is re-created from its id
                            // and name only. The live calendar object has all four sync times set
                            // to DateTime.MinValue and its sync token cleared, so the next
                            // retrieval is not limited by earlier runs.
                            List<OneCalendar> newGoogleCals = new List<OneCalendar>();
                            foreach (OneCalendar googleCal in _settings.GoogleCalendars)
                            {
                                if (_aldeMexMain.IsStopped)
                                    throw new CancelException();
                                newGoogleCals.Add(new OneCalendar(googleCal.CalId, googleCal.CalName));
                                var cal = _googleCalendars.GetCalById(googleCal.CalId);
                                if (cal != null)
                                {
                                    cal.SyncTimeLotusStart = DateTime.MinValue;
                                    cal.SyncTimeGoogleStart = DateTime.MinValue;
                                    cal.SyncTimeLotusFinish = DateTime.MinValue;
                                    cal.SyncTimeGoogleFinish = DateTime.MinValue;
                                    cal.SyncToken = null;
                                }
                            }
                            // The rebuilt list replaces the configured calendars before
                            // GetEntriesFromLotus reads their times through GetMinimumCalTime.
                            _settings.GoogleCalendars = newGoogleCals;
                        }
                        // Both error counters start from zero for this run. SynchronizeDocs
                        // increments them and its return value depends on them.
                        _googleDocsError = 0;
                        _lotusDocsError = 0;

                        if (_aldeMexMain.IsStopped)
                            throw new CancelException();

                        if (_updateFunc != null)
                            _updateFunc(OperationType.CalPreparing, 0.5f, InfoCalendar);
                        DateTime currMinGoogleTime;
                        // Sets up time-zone handling for the custom calendars and reports the
                        // Google-side current time, which becomes the index's Google start time.
                        TimeZoneHelper.Init(_initiator, googleService, _googleCalendars.CustCalendars, _settings, out currMinGoogleTime);
                        _index.GoogleStartTime = currMinGoogleTime;
                        // The Lotus start time is taken from the creation timestamp of a new
                        // document, so it follows the Notes clock rather than the local machine
                        // clock.
                        using (NotesDocument tmpDoc = lotusDb.CreateDocument())
                        {
                            _index.LotusStartTime = tmpDoc.Created.ToUniversalTime();
                        }
                        // The local start time is stored in UTC next to the Google and Lotus
                        // times.
                        _index.CurrStartTime = DateTime.Now.ToUniversalTime(); 
                        Trial.Check(_settings);
                        if (_aldeMexMain.IsStopped)
                            throw new CancelException();

                        if (_updateFunc != null)
                            _updateFunc(OperationType.CalPreparing, 1.0f, InfoCalendar);  // End of preparing

                        // The index is locked before collection starts. The catch below unlocks it
                        // only if collection fails.
                        BaseIndex.LockIndex(lotusDb, _settings);       // Lock out other users during reading Lotus Notes data

                        // Get Google events from all Google calendars
                        List<string> lotusAdditUnids = new List<string>();     // Working array with unids of Lotus notes documents, which were changed after closing AldeMex on other user machines
                        // The additional Google set is created empty here and merged into
                        // _googleInitDocs after retrieval. Keys already present in _googleInitDocs
                        // are kept.
                        GoogleDocsAll googleAdditDocs = new GoogleDocsAll(this, lotusDb, _googleCalendars, _unprDocsIndex); // Working array with Google events, which are not found on initial steps 
                        _googleInitDocs = new GoogleDocsAll(this, lotusDb, _googleCalendars, _unprDocsIndex);
                        _lotusInitDocs = new LotusDocsAll(this, lotusDb, _unprDocsIndex);

                        // Retrieve correct lotus notes unprocessed entries
                        GetEntriesFromLotus(lotusDb, _updateFunc, lotusAdditUnids);

                        // Retrieve correct Google unprocessed entries
                        GetEntriesFromGoogleCals(googleService, _updateFunc, googleAdditDocs, lotusDb);

                        // Retrieve correct lotus event docs related to Google events
                        _lotusInitDocs.RetrieveDocsBasedOnGoogle(_googleInitDocs, _index, lotusDb);
                        // Both cancel removals run after RetrieveDocsBasedOnGoogle, so Lotus
                        // documents found through Google events are filtered as well.
                        _lotusInitDocs.RemoveCanceledEvents();
                        _googleInitDocs.RemoveCanceledEvents();
                    }
                    catch (Exception)
                    {
                        // Unlocks only when the index was built. If the failure came before that,
                        // no lock was taken through the index. The exception is rethrown to the
                        // outer handlers.
                        if (_index != null)
                            BaseIndex.UnlockIndex(lotusDb, _settings);
                        throw;
                    }

                    // Errors raised from here on do not skip the index save below. They only
                    // change the status and the canSaveIndex flag.
                    try 
                    { 
                        // Synchronize all calendar documents
                        bool synced = SynchronizeDocs(lotusDb, _updateFunc);
                        // A false result means some documents could not be parsed. The run
                        // continues to batching with status DocsNotParsed unless batching sets a
                        // worse status.
                        if (!synced)
                            status = AldeMexMain.Status.DocsNotParsed;

                        // Make batches for remaining events
                        BatchRemainEvents(ref canSaveIndex, ref status, _updateFunc);
                    }
                    catch(CancelException ex)
                    {
                        // A cancel during synchronization still saves the index, with canSaveIndex
                        // set to false, and reports Cancelled.
                        canSaveIndex = false;
                        status = AldeMexMain.Status.Cancelled;
                        _log.InfoFormat(ex.Message);
                    }
                    catch (Exception ex)
                    {
                        canSaveIndex = false;
                        status = AldeMexMain.Status.ErrorWhileSync;
                        _log.ErrorFormat(Lang.Log_AslErrorDurSync, ex.Message);
                        _log.Debug(ex.ToString());
                    }

                    // The index save and the unprocessed-documents save run after both the success
                    // path and the caught failures of synchronization.
                    _log.DebugFormat("BatchStat. {0}", _batchSyncStats);
                    // Receives the Google service and initializer as well as the canSaveIndex
                    // flag, so the save can also write Google-side data.
                    _index.Save(lotusDb, _initiator, googleService, _settings, canSaveIndex, _updateFunc, false);
                    _unprDocsIndex.Save();
                    _log.InfoFormat(Lang.Log_AslErrorCalendars, InfoCalendar.GetSummary());
                }
                finally
                {
                    // Clear memory
                    DisposeInitDocs();
                    // DisposeInitDocs runs first, so the held Lotus documents are released before
                    // their database.
                    if (lotusDb != null)
                        lotusDb.Dispose();
                }

                // Set only when the inner block completed without an exception escaping. A cancel
                // or error caught by the outer handlers leaves the flag unchanged.
                _settings.CalTimeFramesFixed = true;    // Fix ChangeCalendarDate
            }
            catch(CancelException ex)
            {
                status = AldeMexMain.Status.Cancelled;
                _log.InfoFormat(ex.Message);
            }
            catch (Exception ex)
            {
                // A license failure is the only exception that escapes SyncCalendar. Every other
                // one becomes ErrorWhileSync.
                if (ex is LicenseException)
                    throw;
                _log.Error(Lang.F1_Main_Err_ErrorHappened, ex);
                status = AldeMexMain.Status.ErrorWhileSync;
            }
            return status;
        }

        /// <summary>
        /// Disposes the Notes documents held by every main Lotus entry and drops both document
        /// sets. The Google set is cleared even when the Lotus set is null.
        /// </summary>
        private void DisposeInitDocs()
        {
            if (_lotusInitDocs != null && _lotusInitDocs.MainDocs != null)
            {
                foreach (var mDoc in _lotusInitDocs.MainDocs)
                    if (mDoc.Value != null)
                        mDoc.Value.DisposeNotesDocs();
                _lotusInitDocs = null;
            }
            _googleInitDocs = null;
        }

        /// <summary>
        /// Get minimum of "Lotus Start Time" or "Google Start Time" fields from saved calendars
        /// </summary>
        /// <param name="isLotus">True, when it's Lotus, false - Google</param>
        /// <param name="isStart">True, when it's start sync time, false - finish sync time</param>
        private DateTime GetMinimumCalTime(bool isLotus, bool isStart)
        {
            // Returns DateTime.MinValue when no checked calendar exists. GetEntriesFromLotus
            // treats that like an unsynchronized state and scans the whole calendar view.
            DateTime minDate = DateTime.MinValue;
            string existFromCalName = "-not found-";
            // The first checked calendar seeds the minimum, so a stored MinValue is kept and not
            // skipped. For example, with checked calendars holding times T1 and T0 where T0 < T1,
            // the result is T0 and the log names that calendar.
            bool isFound = false;
            foreach (OneCalendar oneCalendar in _settings.GoogleCalendars)
            {
                if (_settings.GoogleCalendarsChecked.Contains(oneCalendar.CalId))
                {
                    DateTime oneCalTime;
                    if (isStart)
                        oneCalTime = isLotus ? oneCalendar.LotusTimeStart : oneCalendar.GoogleTimeStart;
                    else  // Get time of Finish sync
                        oneCalTime = isLotus ? oneCalendar.LotusTimeFinish : oneCalendar.GoogleTimeFinish;
                    // Only calendars whose id appears in GoogleCalendarsChecked take part.
                    // Unchecked ones never influence the result.
                    if (!isFound)
                    {
                        minDate = oneCalTime;
                        existFromCalName = oneCalendar.CalName;
                        isFound = true;
                    }
                    else if (oneCalTime < minDate)
                    {
                        minDate = oneCalTime;
                        existFromCalName = oneCalendar.CalName;
                    }
                }
            }
            // Logs the chosen time and the calendar it came from, or the placeholder name when
            // nothing was found.
            _log.DebugFormat("Found date: {0} in calendar \"{1}\"", minDate, existFromCalName);
            return minDate;
        }

        /// <summary>
        /// Open mail database of Lotus Notes
        /// </summary>
        private NotesDatabase GetMailDatabase()
        {
            _log.Debug(Lang.Log_AslConnectingLotusNotes);
            // A null database becomes an exception whose message names the server and database.
            // For a local database the server part is left empty.
            NotesDatabase tmpLotusDb = LotusHelper.OpenMailDatabase(_settings);
            _log.DebugFormat("LN: {0}", LotusHelper.LnVersion);
            if (tmpLotusDb == null)
            {
                string lotusServerDisp = _settings.IsLocalDb ? "" : _settings.LotusServer;
                string exceptionMess = String.Format(Lang.Log_AslCantConnectLotusNotes, lotusServerDisp, _settings.LotusDatabase);
                throw new Exception(exceptionMess);
            }
            return tmpLotusDb;
        }

        /// <summary>
        /// Get all Google calendars for current user
        /// </summary>
        private bool GetGoogleCalendars(global::Google.Apis.Services.BaseClientService.Initializer initializer, global::Google.Apis.Calendar.v3.CalendarService googleService, AldeMexMain aldeMexMain)
        {
            // Builds the calendar list from Google and compares it with the configured calendars.
            // It returns false when the configured default calendar is absent. It throws when the
            // default calendar is read-only in a mode that writes to Google. Otherwise it records
            // newly seen calendars in the settings and returns true.
            _log.Info(Lang.Log_AslRetrGoogleCals);
            _googleCalendars = new GoogleCalendars(initializer, googleService, _settings, aldeMexMain);
            // Remains null unless some calendar id equals the configured default. That null value
            // decides the false result.
            BaseCalendarOne defCal = null;
            List<string> readOnlyCals = new List<string>();
            List<string> allCalNames = new List<string>();
            Dictionary<String, String> newExternalCals = new Dictionary<string, string>();
            List<String> newExternalCalsInvisible = new List<string>();
            // Each Google calendar is matched against the configured list by id. Calendars not yet
            // configured are collected once, even if the list repeats an id.
            foreach (var googleCalendar in _googleCalendars.CustCalendars)
            {
                bool alreadyExist = false;
                allCalNames.Add(googleCalendar.CalId);
                foreach (OneCalendar oneCal in _settings.GoogleCalendars)
                {
                    if (oneCal.CalId == googleCalendar.CalId)
                        alreadyExist = true;
                }
                if (googleCalendar.CalId == _settings.GoogleDefCalendar)
                    defCal = googleCalendar;
                if (!alreadyExist && !newExternalCals.ContainsKey(googleCalendar.CalId))
                {
                    newExternalCals.Add(googleCalendar.CalId, googleCalendar.CalName);
                    _log.InfoFormat(Lang.Log_AslGoogleCalAdded, googleCalendar.CalName);
                }
                // Only checked calendars without editor rights count as read-only for the warning.
                if (!googleCalendar.IsEditor && _settings.GoogleCalendarsChecked.Contains(googleCalendar.CalId))
                    readOnlyCals.Add(googleCalendar.CalName);
            }
            if (defCal == null)
            {
                _log.Info(Lang.Log_AslGoogleDefCalNotFound);
                return false;
            }
            // Passes the newly discovered calendars to the settings. The second list is always
            // empty here.
            _settings.ChangeSettingCalendars(newExternalCals, newExternalCalsInvisible);

            // Write access matters only when events may be written to Google. The two
            // Google-to-Lotus one-way modes skip both the warning and the default-calendar check.
            if (_settings.SyncMode != SyncMode.OneWayGoogleToLotus && _settings.SyncMode != SyncMode.OneWayGoogleToLotusIfOlder)
            {
                // Test whether all calendars are writeable
                if (readOnlyCals.Count > 0)
                    _log.InfoFormat(Lang.Log_AslGoogleCalReadOnly, String.Join(", ", readOnlyCals.ToArray()));
                // The failure throws an AldemexException instead of returning false, so
                // SyncCalendar reports it as ErrorWhileSync rather than WrongDefaultCalendar.
                if (!defCal.IsEditor)
                    throw new AldemexException(Lang.Log_AslGoogleCalDefCalNotEditable, "");
            }
            return true;
        }

        /// <summary>
        /// Collect all unprocessed entries from Lotus
        /// </summary>
        private void GetEntriesFromLotus(NotesDatabase lotusDb, UpdateStatusFunc updateFunc, List<String> lotusAdditUnids)
        {
            // Fills _lotusInitDocs with candidate Lotus calendar documents, then narrows the set.
            // If no checked calendar has been synced since 1901, the whole ($Calendar) view is
            // walked. Otherwise the database is searched for documents changed since the earliest
            // Lotus start time. After that it adds documents from lotusAdditUnids, future events
            // and index entries not yet found, then filters by modification time and by event
            // dates.
            _log.Info(Lang.Log_AslGetUnprLotusDocs);
            if (updateFunc != null)
                updateFunc(OperationType.CalGetLotusDocs, 0, InfoCalendar);

            AldemexDebugger dbg = new AldemexDebugger(SyncType.Types.Events, "CalendarSynchronize.GetEntriesFromLotus");
            long currAction = 0;
            long allActions = 0;

            // Example: a whole sync or a never-synced calendar gives MinValue, which takes the
            // full-view branch. A stored time after 1901 takes the search branch.
            DateTime minLotusSyncTime = GetMinimumCalTime(true, true);
            if (minLotusSyncTime <= new DateTime(1901, 1, 1))
            {
                dbg += "~1";
                // Go through all entries in the view (appointments and meetings only)
                using (NotesView allEntries = lotusDb.GetView("($Calendar)", true))
                {
                    // The view is refreshed and then its auto-update is turned off, so the walk
                    // sees a stable list. The previous setting is restored after the walk.
                    allEntries.Refresh();
                    bool prevAutoUpdate = allEntries.AutoUpdate;
                    allEntries.AutoUpdate = false;
                    // If the entry count cannot be read, 10 is used as the progress denominator so
                    // the progress division still has a non-zero value.
                    try { allActions = allEntries.AllEntriesCount; }
                    catch (Exception) { allActions = 10; }
                    if (updateFunc != null)
                        updateFunc(OperationType.CalGetLotusDocs, 0, InfoCalendar);
                    if (_aldeMexMain.IsStopped)
                        throw new CancelException();
                    dbg += "~2";
                    NotesDocument tmpDoc;
                    // Each document is passed to AddDoc or disposed. AddDoc returning false means
                    // the set did not keep it, so this loop must dispose it.
                    NotesDocument doc = allEntries.GetFirstDocument();
                    while (doc != null)
                    {
                        if (updateFunc != null)
                            updateFunc(OperationType.CalGetLotusDocs, ((float)currAction++ / (float)allActions), InfoCalendar);
                        // The lock call is repeated on every pass rather than taken once before
                        // the loop.
                        BaseIndex.LockIndex(lotusDb, _settings);   // Lock out other users during reading Lotus Notes data
                        tmpDoc = null;
                        // Invalid or deleted documents, and documents whose items cannot be read,
                        // are never offered to the set. They are only disposed.
                        if (doc.IsValid && !doc.IsDeleted && doc.Items(false) != null)
                        {
                            dbg += "~3 " + doc.UniversalID;
                            string formName = LotusHelper.GetItemValue(doc, "Form").ToString();
                            List<DateTime> calendarDates = LotusHelper.GetDatesField(doc, "CalendarDateTime", false);
                            // Only Appointment and Notice forms that carry CalendarDateTime are
                            // candidates. Any other view entry is disposed.
                            if ((formName == "Appointment" || formName == "Notice") && calendarDates != null)
                            {
                                // Checking, whether this entry is in "lotusInitDocs" or in "lotusInitUnprocessedDocs"
                                if (!_lotusInitDocs.AddDoc(doc, _index, true))
                                    tmpDoc = doc;
                            }
                            else
                                tmpDoc = doc;
                        }
                        else
                            tmpDoc = doc;           // Delete it here
                        dbg += "~4";
                        if (_aldeMexMain.IsStopped)
                            throw new CancelException();
                        // The next document is fetched before the current one is disposed, because
                        // the view walk needs the current document to advance.
                        doc = allEntries.GetNextDocument(doc);
                        if (tmpDoc != null)
                            tmpDoc.Dispose();
                    }
                    allEntries.AutoUpdate = prevAutoUpdate;
                }
            }
            else
            {
                dbg += "~5";
                NotesDateTime searchStart = null;
                // The earliest start time is converted to UTC and then into a Notes date-time to
                // act as the search cutoff. A failure is logged with the time that was tried and
                // then rethrown.
                DateTime utcMinLotusSyncTime = TimeZoneHelper.ConvertZone(minLotusSyncTime, "UTC", null, true, "Min time");
                try
                {
                    searchStart = NotesSession.Current.CreateDateTime(utcMinLotusSyncTime.ToString());
                    searchStart.LSLocalTime = utcMinLotusSyncTime;
                }
                catch (Exception ex)
                {
                    _log.ErrorFormat(Lang.Log_AslCannotCreateLotusDateObj, utcMinLotusSyncTime);
                    _log.Debug(ex.ToString());
                    throw;
                }
                dbg += "~6";
                // Go through all entries in the search
                using (NotesDocumentCollection foundDocs = lotusDb.Search("Form=\"Appointment\" | Form=\"Notice\" | @IsAvailable(CalendarDateTime)", searchStart, 0))
                {
                    dbg += "~7";
                    // The formula also matches any document that has CalendarDateTime, whatever
                    // its form. Every match still passes through AddDoc, which decides whether to
                    // keep it.
                    allActions = foundDocs.Count;
                    // The cutoff date object is no longer needed once the search has run, so it is
                    // disposed immediately.
                    searchStart.Dispose();
                    int docInd = 1;
                    NotesDocument tmpDoc;
                    NotesDocument doc = foundDocs.GetFirstDocument();
                    while (doc != null)
                    {
                        if (updateFunc != null)
                            updateFunc(OperationType.CalGetLotusDocs, ((float)currAction++ / (float)allActions), InfoCalendar);
                        BaseIndex.LockIndex(lotusDb, _settings);   // Lock out other users during reading Lotus Notes data
                        tmpDoc = null;
                        if (doc.IsValid && !doc.IsDeleted && doc.Items(false) != null)
                        {
                            dbg += "~8 " + doc.UniversalID;
                            // Checking, whether this entry is in "lotusInitDocs" or in "lotusInitUnprocessedDocs"
                            if (!_lotusInitDocs.AddDoc(doc, _index, true))
                                tmpDoc = doc;
                        }
                        else
                            tmpDoc = doc;
                        dbg += "~9";
                        // The helper advances through the collection with docInd as a running
                        // position. As in the view walk, the current document is disposed only
                        // after advancing.
                        doc = LotusHelper.GetNextDocument(foundDocs, doc, ref docInd);
                        dbg += "~9_1 " + (doc == null ? "null" : doc.UniversalID);
                        if (tmpDoc != null)
                            tmpDoc.Dispose();
                        dbg += "~9_2";
                        if (_aldeMexMain.IsStopped)
                            throw new CancelException();
                    }
                }
            }
            dbg += "~10";
            // Go through all Lotus documents, which were recently changed or modified after last sync with Google
            foreach (string oneUnid in lotusAdditUnids)
            {
                // Documents listed in lotusAdditUnids are added when they still exist and are
                // valid. A document refused by AddDoc is disposed.
                NotesDocument additDoc = lotusDb.GetDocumentByUNID(oneUnid);
                if (additDoc != null && additDoc.IsValid && !additDoc.IsDeleted && additDoc.Items(false) != null)
                {
                    if (!_lotusInitDocs.AddDoc(additDoc, _index, true))
                        additDoc.Dispose();
                }
            }
            dbg += "~11";
            // Find future lotus events
            _lotusInitDocs.FindFutureLotusEvents(lotusDb, _unprDocsIndex, _index, _settings);

            dbg += "~12";
            // Add documents, which exist in index, but not found in previous operations
            _lotusInitDocs.FindMissingMainDocsAndChilds(lotusDb, _index);

            dbg += "~13";
            // Choose documents with relevant modification date
            _lotusInitDocs.FilterByModifTime(_googleCalendars, _settings.StoreGcalInCategs, _index, lotusAdditUnids);

            dbg += "~14";
            // Find events, which have to be synchronized
            _lotusInitDocs.FilterByEventDates();

            // The logged count is taken after both filters, so it reports only the documents that
            // will be synchronized.
            _log.InfoFormat(Lang.Log_AslNumbOfUnprLotusDocs, _lotusInitDocs.MainDocs.Count);
        }

        /// <summary>
        /// Retrieving Google events from all calendars
        /// </summary>
        private void GetEntriesFromGoogleCals(CalendarService googleService, UpdateStatusFunc updateFunc, GoogleDocsAll googleAdditDocs, NotesDatabase lotusDb)
        {
            if (updateFunc != null)
                updateFunc(OperationType.CalGetGoogleDocs, 0, InfoCalendar);
            _log.Info(Lang.Log_AslRetrUnprGoogleEvents);
            GoogleHelper.CleanTestFolder();
            // Starts one long-running task per custom calendar to fetch its events. Each task adds
            // the events to _googleInitDocs while holding a lock on it. After all tasks finish,
            // the method merges the additional documents and then resolves event ids through the
            // index and the Lotus set. For that reason GetEntriesFromLotus must run before it.
            float calCntAll = _googleCalendars.CustCalendars.Count;
            List<Task> tasks = new List<Task>();

            AldemexDebugger dbg = new AldemexDebugger(SyncType.Types.Events, "CalendarSynchronize.GetEntriesFromGoogleCals");
            for (int i = 0; i < _googleCalendars.CustCalendars.Count; i++)
            {
                // Each iteration gets its own calCnt and calOne, so every task sees its own
                // calendar and position instead of the shared loop variable.
                int calCnt = int.Parse(i.ToString());
                var calOne = _googleCalendars.CustCalendars[calCnt];
                dbg += "#1 [" + calCnt + "] Cal: " + calOne.CalName + " (" + calOne.CalId + ")";
                // calCnt and calCntAll let the helper report progress for each calendar within the
                // overall Google retrieval.
                Task t = Task.Factory.StartNew(() =>
                { 
                    List<Event> entries = ValbeRix.Calendar.Google.Utils.GoogleCalendarHelper.FindGoogleEvents(lotusDb, _settings, _index, _unprDocsIndex, _googleCalendars, calOne, _initiator,
                        googleService, updateFunc, InfoCalendar, calCnt, calCntAll, _aldeMexMain, this); 
                    if (entries != null)
                    {
                        // All tasks add to the same set, so the lock makes their AddEntry calls
                        // run one at a time.
                        lock (_googleInitDocs)
                        {
                            foreach (var oneEvent in entries)
                            {
                                // We don't check for ugly LN unique id's (of google events)
                                // We don't allow here to replace event by ical unique id, since different calendars may contain the same event
                                _googleInitDocs.AddEntry(calOne, oneEvent, oneEvent.Id, false, false);
                            }
                        }
                    }
                }, 
                TaskCreationOptions.LongRunning);
                tasks.Add(t);
                dbg += "#2";
            }
            dbg += "#3";

            // Wait for all action to be finished
            foreach (Task t in tasks)
                t.Wait();
            dbg += "#4";

            // Add all not found documents to _googleInitDocs
            foreach (var oldDoc in googleAdditDocs.MainDocs)
            {
                // An event already found by the tasks wins over the additional set. Only keys
                // missing from _googleInitDocs are copied across.
                if (!_googleInitDocs.MainDocs.ContainsKey(oldDoc.Key))
                    _googleInitDocs.MainDocs.Add(oldDoc.Key, oldDoc.Value);
            }
            dbg += "#5";

            // Find future google events
            _googleInitDocs.FindFutureGoogleEvents(_index, _unprDocsIndex);

            // The id mapping from the index and the Lotus set is applied before missing events are
            // fetched.
            _googleInitDocs.SetEventIdsByLotus(_index, _lotusInitDocs);
            _googleInitDocs.SetMissingIDsFromIndex(_index);

            // Retrieve Google Events in those cases when nothing was found(Google Calendar was modified before the last current time
            // or when Lotus Calendar was modified earlier)
            _googleInitDocs.RetrieveMissingEvent(_googleCalendars);

            _log.Debug(Lang.Log_Asl_Done + ": " + Lang.Log_AslRetrUnprGoogleEvents);
        }


        /// <summary>
        /// Handles index entries whose Google calendar no longer exists, at most once every 24
        /// hours. The check time is stored before the work starts, so a failed check also waits a
        /// full day. Any failure other than cancellation is logged as a warning and does not stop
        /// the synchronization.
        /// </summary>
        private void CheckEventsOfRemmedCals(NotesDatabase lotusDb)
        {
            AldemexDebugger dbg = new AldemexDebugger();
            // Example: if the last check was 23 hours ago, the method returns at once. At 25 hours
            // it proceeds.
            if (DateTime.Now - _settings.ActionWhenCalRemovedLastCheck <= new TimeSpan(24, 0, 0))    // 24 hours
                return;
            _settings.ActionWhenCalRemovedLastCheck = DateTime.Now;

            try
            {
                _log.Debug(Lang.Log_AslCheckRemmedCals);
                // The loop walks a copy because entries are removed from _index while it runs.
                DocumentsIndex cpIndex = _index.GetCopy();
                dbg += "#1";

                foreach (var idx in cpIndex)
                {
                    dbg += "#2";
                    if (_aldeMexMain.IsStopped)
                        throw new CancelException();
                    BaseIndex.LockIndex(lotusDb, _settings);   // Lock out other users during reading Lotus Notes data

                    // Check, whether google calendar of index entry still exist in GoogleCalendar list
                    if (!_googleCalendars.ContainsCalendar(cpIndex.GetCalendByKey(idx.Key, false, true)))        // findscal = false for not searching in cancelled 
                    {
                        LotusDocOne lotusDoc = null;
                        dbg += "#3";
                        // The Lotus document comes from the loaded set if present. Otherwise it is
                        // opened by UNID, and an unusable document is replaced by null before the
                        // LotusDocOne is built.
                        if (_lotusInitDocs.MainDocs.ContainsKey(idx.Value))
                        {
                            dbg += "#4";
                            lotusDoc = _lotusInitDocs.MainDocs[idx.Value];
                        }
                        else
                        {
                            dbg += "#5";
                            NotesDocument newDoc = lotusDb.GetDocumentByUNID(idx.Value);
                            // An invalid, deleted, id-less or unreadable document is disposed and
                            // treated as missing, so LotusDocOne receives null and an empty note
                            // id.
                            if (newDoc != null && ((!newDoc.IsValid || newDoc.IsDeleted || String.IsNullOrEmpty(newDoc.UniversalID)) ||
                              newDoc.Items(true) == null))
                            {
                                newDoc.Dispose();
                                newDoc = null;
                            }
                            lotusDoc = new LotusDocOne(lotusDb, newDoc, idx.Value, newDoc != null ? newDoc.NoteID : String.Empty, cpIndex, _settings);
                            lotusDoc.FindChilds(cpIndex);
                        }
                        // Find event LN docsByRepeatDates 
                        dbg += "#6";
                        // The first child is inspected if there is one, otherwise the main
                        // document.
                        bool canRemove = true;
                        var someDoc = lotusDoc.ChildsList.Count > 0 ? lotusDoc.ChildsList[0] : lotusDoc.MainDoc;
                        // If that document is missing, or its Categories or GoogleCalendar item
                        // names a calendar that still exists, only the index entry is dropped and
                        // nothing is removed or moved.
                        if (someDoc == null || _googleCalendars.ConatainsCalendarName(LotusHelper.GetItemValueArr(someDoc, "Categories")) ||  // Need to check that Category exists
                            _googleCalendars.ConatainsCalendarName(LotusHelper.GetItemValueArr(someDoc, "GoogleCalendar")))          // Because it might be clicked in Categories. Then it's moved to GoogleCalendar
                        {
                            dbg += "#7";
                            // We assume, that at least the first event has non-cancelled calendar
                            _index.Remove(idx.Key);
                            canRemove = false;
                        }
                        dbg += "#8";
                        // The event is removed from both loaded sets, so the main synchronization
                        // loops no longer handle it.
                        if (canRemove)
                        {
                            dbg += "#9";
                            // Remove lotus document from _googleInitDocs and from _lotusInitDocs
                            if (_googleInitDocs.MainDocs.ContainsKey(idx.Key))
                            {
                                dbg += "#10";
                                _googleInitDocs.MainDocs.Remove(idx.Key);
                            }
                            // The Lotus entry is looked up again in the loaded set, because the
                            // removal must also drop it from that set.
                            lotusDoc = null;
                            if (_lotusInitDocs.MainDocs.ContainsKey(idx.Value))
                            {
                                dbg += "#11";
                                lotusDoc = _lotusInitDocs.MainDocs[idx.Value];
                                _lotusInitDocs.MainDocs.Remove(idx.Value);
                            }

                            // With DoNothing the event only leaves the working sets. For the other
                            // actions the index entry is dropped and the event is moved or its
                            // Lotus document removed.
                            if (_settings.ActionWhenCalRemoved != ActionWhenGoogleCalRemoved.DoNothing)
                            {
                                dbg += "#12";
                                if (_index.ContainsKey(idx.Key))
                                {
                                    dbg += "#13";
                                    _index.Remove(idx.Key);
                                }
                                LotusDocument lotusEvent;
                                if (lotusDoc == null)
                                {
                                    dbg += "#14";
                                    NotesDocument newDoc = lotusDb.GetDocumentByUNID(idx.Value);
                                    if (newDoc != null && ((!newDoc.IsValid || newDoc.IsDeleted || String.IsNullOrEmpty(newDoc.UniversalID)) ||
                                      newDoc.Items(true) == null))
                                    {
                                        newDoc.Dispose();
                                        newDoc = null;
                                    }
                                    lotusDoc = new LotusDocOne(lotusDb, newDoc, idx.Value, newDoc != null ? newDoc.NoteID : String.Empty, cpIndex, _settings);

                                    lotusDoc.FindChilds(cpIndex);
                                }

                                dbg += "#15";
                                // The event is built as a new document, so moving it creates a
                                // fresh Google event rather than updating the old one.
                                lotusEvent = new LotusDocument(lotusDoc.MainUnid, lotusDoc.MainDoc, lotusDoc.ChildsList, true, lotusDb, _index, _googleCalendars, _settings, lotusDoc.Notices, _aldeMexMain, this, null);
                                // The event is moved only if the target calendar exists. Otherwise
                                // a warning is logged and nothing is created. Any action value
                                // other than the three handled ones throws, and the outer catch
                                // logs that as a warning.
                                if (_settings.ActionWhenCalRemoved == ActionWhenGoogleCalRemoved.MoveToOtherCalendar)
                                {
                                    dbg += "#16";
                                    if (_googleCalendars.ContainsCalendar(_settings.ActionMoveToCalendar))
                                    {
                                        dbg += "#17";
                                        _sync.CreateNewGoogleDoc(lotusEvent, _settings.ActionMoveToCalendar);
                                        lotusEvent.MarshalLotusDocs();
                                    }
                                    else
                                        _log.WarnFormat(Lang.Log_AslCheckRemmedCalsNoCal, _settings.ActionMoveToCalendar);
                                }
                                else if (_settings.ActionWhenCalRemoved == ActionWhenGoogleCalRemoved.Remove)
                                {
                                    dbg += "#18";
                                    _sync.RemoveLotusDoc(lotusEvent);
                                }
                                else
                                    throw new ArgumentException(Lang.Log_Asl_IncorrectParameter + ": " + _settings.ActionWhenCalRemoved);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Cancellation must reach SyncCalendar, so it is the only exception rethrown here.
                if (ex is CancelException)
                    throw;
                _log.WarnFormat(Lang.Log_AslCheckRemmedCalsCantCheck, ex.Message,ex.StackTrace);
            }
            _log.Debug(Lang.Log_Asl_Done + ": " + Lang.Log_AslCheckRemmedCals);
        }


        /// <summary>
        /// Synchronize all events of the calendar
        /// </summary>
        private bool SynchronizeDocs(NotesDatabase lotusDb, UpdateStatusFunc updateFunc)
        {
            // Creates the Synchronizer and handles removed calendars. It then makes three passes:
            // the Lotus documents, the Google events without a processed Lotus partner, and
            // finally index entries whose Lotus document was never processed, which may be deleted
            // from Google. Unusable documents increase the error counters, and the method returns
            // true only if both counters are still zero.
            AldemexDebugger dbg = new AldemexDebugger(SyncType.Types.Events, "AldeMexMain.SynchronizeDocs");
            // The Synchronizer must exist before CheckEventsOfRemmedCals, which uses it to create
            // or remove events.
            this._sync = new Synchronizer(this._index, this._unprDocsIndex, lotusDb, this.InfoCalendar, this._googleCalendars, _settings.UseSms, _settings, _aldeMexMain, this);
            _sync.Init(_settings.SyncMode, _settings.OneWayRestore);

            _log.Info(Lang.Log_AslSyncEventDocs);
            if (updateFunc != null)
                updateFunc(OperationType.CalSync, 0, InfoCalendar);
            BaseIndex.LockIndex(lotusDb, _settings);        // Lock out other users during reading Lotus Notes data

            dbg += "#1";
            // Runs before the document sets are read below, because it can remove entries from
            // both sets.
            CheckEventsOfRemmedCals(lotusDb);
            var lotusDocs = _lotusInitDocs.MainDocs;
            var googleDocs = _googleInitDocs.MainDocs;
            // The progress total counts each main document plus its Lotus children and Google
            // exceptions. GetAllDocsCount shows a worked example.
            long allActions = GetAllDocsCount(lotusDocs, googleDocs);
            long currAction = 0;

            dbg += "#2";
            #pragma warning disable

            // Go through all Lotus Notes docs - create, sync or delete
            foreach (var oneLLDoc in lotusDocs)
            {
                LotusDocOne lotusDocOne = oneLLDoc.Value;
                // Documents already marked invalid are skipped without counting toward progress.
                if (lotusDocOne.IsValidDocument)
                {
                    _log.DebugFormat(Lang.Log_AslPreparingSync, lotusDocOne.MainUnid + (!String.IsNullOrEmpty(lotusDocOne.NoteId) ? ("/" + lotusDocOne.NoteId) : ""), LotusHelper.GetDocInfo(lotusDocOne.MainDoc, lotusDocOne.ChildsList));
                    dbg += "#3";
                    // A Lotus document is new when its UNID is not a value in the index, so it has
                    // never been linked to a Google event.
                    bool isNewDoc = !_index.ContainsValue(oneLLDoc.Key);
                    LotusDocument lotusEvent = new LotusDocument(lotusDocOne.MainUnid, lotusDocOne.MainDoc, lotusDocOne.ChildsList, isNewDoc, lotusDb,
                        _index, _googleCalendars, _settings, lotusDocOne.Notices, _aldeMexMain, this, GetGoogleMainDocByUnid(lotusDocOne.MainUnid, googleDocs, _index));
                    // A document that is neither correct nor flagged to skip is marked invalid and
                    // counted as an error. Skipped documents are not counted.
                    if (lotusEvent.IsCorrectDoc && !lotusEvent.SkipThis)
                    {
                        // Events whose main calendar is not active are skipped, and only logged.
                        if ((_googleCalendars.ActiveCalendar(lotusEvent.Calendars.MainCalendarId) != null))  
                        {
                            // Count all actions (inc. exceptions)
                            int actionCount = 0;
                            dbg += "#4";
                            if (isNewDoc)
                            {
                                _sync.CreateNewGoogleDoc(lotusEvent, lotusEvent.Calendars.MainCalendarId);
                            }
                            else   // Not new doc - sync then (or delete), when is newer than 
                            {
                                // For linked documents, the Google key and calendar come from the
                                // index. Processing goes on if that calendar no longer exists or
                                // is still active, and stops if it exists but is inactive.
                                string indKey = _index.GetKeyByValue(oneLLDoc.Key);
                                string calendId = _index.GetCalendByKey(indKey, false, true);
                                if (!_googleCalendars.ContainsCalendar(calendId) || _googleCalendars.ActiveCalendar(calendId) != null)
                                {
                                    // Get related google event
                                    bool googleDocIsCanceled = false;
                                    // The Google side counts as cancelled when its key was not
                                    // loaded, when it has no entry, or when its status is
                                    // cancelled. In all three cases the Lotus document is removed.
                                    if (!googleDocs.ContainsKey(indKey))
                                        googleDocIsCanceled = true;
                                    else if (googleDocs[indKey].MainEntry.Entry == null)
                                        googleDocIsCanceled = true;
                                    else if (googleDocs[indKey].MainEntry.Entry.Status != null && googleDocs[indKey].MainEntry.Entry.Status == GoogleHelper.GetEnumAttribute(Google.Utils.GoogleCalendarHelper.EventStatus.cancelled))
                                        googleDocIsCanceled = true;
                                    // Remove or synchronize
                                    if (googleDocIsCanceled)
                                    {
                                        _sync.RemoveLotusDoc(lotusEvent);
                                    }
                                    else if (!lotusDocOne.IsSyncronized)
                                    {
                                        // The pair is synced only if the Lotus side was not
                                        // synchronized already. An incorrect Google document is
                                        // marked invalid and counted as an error.
                                        GoogleDocOne googleDocOne = googleDocs[indKey];
                                        if (googleDocOne.IsValidDocument)
                                        {
                                            GoogleDocument googleEvent = new GoogleDocument(googleDocOne.MainEntry.CalId, googleDocOne.MainEntry.GoogleCalUid, googleDocOne.MainEntry.Entry, false, _index,
                                                _googleCalendars, _sync.GoogleManager, googleDocOne.Exceptions, _settings, _aldeMexMain, this);
                                            // The Google event plus its exceptions are added to
                                            // the progress count.
                                            actionCount = 1 + googleDocOne.Exceptions.Count;
                                            if(googleEvent.IsCorrectDoc)
                                            {
                                                _sync.SyncLotusAndGoogle(lotusEvent, googleEvent);
                                                // Both sides are marked synchronized here, so the
                                                // Google loop below skips this pair.
                                                lotusDocOne.IsSyncronized = googleDocOne.IsSyncronized = true;       // Fix it here, because later google event might be removed from index in SynchronizeGoogleDoc
                                            }
                                            else
                                            {
                                                googleDocOne.IsValidDocument = false;
                                                _googleDocsError++;
                                            }
                                        }
                                    }
                                }
                            }
                            // Example: a Lotus document with 2 children whose Google event has 3
                            // exceptions advances progress by 1 + 2 + (1 + 3) = 7.
                            currAction = currAction + 1 + lotusDocOne.ChildsList.Count + actionCount;
                            if (updateFunc != null)
                                updateFunc(OperationType.CalSync, ((float)currAction / (float)allActions), InfoCalendar);
                            if (_aldeMexMain.IsStopped)
                                throw new CancelException();
                            BaseIndex.LockIndex(lotusDb, _settings);        // Lock out other users during reading Lotus Notes data
                            // Runs last for each document, after all synchronization work on it.
                            lotusEvent.MarshalLotusDocs();  // Do it in the end for not changing documents in the index
                            dbg += "#5";
                        }
                        else
                            _log.DebugFormat("Doc is skipped. Calendar is inactive: {0}", lotusEvent.Calendars.MainCalendarId);
                    }
                    else
                    {
                        _log.DebugFormat("Doc is skipped. lotusDoc.IsCorrectDoc: {0}, lotusDoc.SkipThis: {1}", lotusEvent.IsCorrectDoc, lotusEvent.SkipThis);
                        // Skipped documents stay valid and are not counted as errors.
                        if (!lotusEvent.SkipThis){
                            lotusDocOne.IsValidDocument = false;
                            _lotusDocsError++;
                        }
                    }
                }
            }

            dbg += "#6";
            // Check google events, which were not processed (no Lotus related documents)
            foreach (var oneGDoc in googleDocs)
            {
                int actionCount = 0;
                GoogleDocOne googleDocOne = oneGDoc.Value;
                if (googleDocOne.IsValidDocument)
                {
                    // Only Google events not yet synchronized, with an entry and a status other
                    // than cancelled, are handled here. Every event still advances the progress
                    // count.
                    if (!googleDocOne.IsSyncronized  && googleDocOne.MainEntry.Entry != null &&
                             (googleDocOne.MainEntry.Entry.Status == null || googleDocOne.MainEntry.Entry.Status != GoogleHelper.GetEnumAttribute(ValbeRix.Calendar.Google.Utils.GoogleCalendarHelper.EventStatus.cancelled)))
                    {
                        _log.DebugFormat(Lang.Log_AslPreparingSync, googleDocOne.MainEventId, Google.Utils.GoogleCalendarHelper.GetDocInfo(googleDocOne.MainEntry.Entry));
                        dbg += "#7";
                        // A Google key missing from the index means the event has never been
                        // linked, so a Lotus document is created in the event's calendar.
                        bool isNewDoc = !_index.ContainsKey(oneGDoc.Key);
                        GoogleDocument googleEvent = new GoogleDocument(googleDocOne.MainEntry.CalId, googleDocOne.MainEntry.GoogleCalUid, googleDocOne.MainEntry.Entry,
                            isNewDoc, _index, _googleCalendars, _sync.GoogleManager, googleDocOne.Exceptions, _settings, _aldeMexMain, this);
                        if (googleEvent.IsCorrectDoc)
                        {
                            if ((_googleCalendars.ActiveCalendar(googleEvent.Calendars.MainCalendarId) != null))
                            {
                                dbg += "#8";
                                // Check for non-processed, but extisting unid
                                if (isNewDoc)
                                {
                                    // Creating of new LN events
                                    _sync.CreateNewLotusDoc(googleEvent, googleDocOne.MainEntry.CalId);
                                }
                                else  // Not new doc - sync then, when is newer, than 
                                {
                                    // The linked Lotus document counts as gone if it was not
                                    // loaded or has no main document. The Google event is then
                                    // removed.
                                    string lotusKey = _index[oneGDoc.Key];
                                    bool lotusDocIsCanceled = false;
                                    if (!lotusDocs.ContainsKey(lotusKey))
                                        lotusDocIsCanceled = true;
                                    else if (lotusDocs[lotusKey].MainDoc == null)
                                        lotusDocIsCanceled = true;
                                    if (lotusDocIsCanceled)
                                    {
                                        _sync.RemoveGoogleDoc(googleEvent);
                                    }
                                    else
                                    {
                                        LotusDocOne lotusDocOne = lotusDocs[lotusKey];
                                        if (lotusDocOne.IsValidDocument)
                                        {
                                            LotusDocument lotusEvent = new LotusDocument(lotusDocOne.MainUnid, lotusDocOne.MainDoc, lotusDocOne.ChildsList,
                                                false, lotusDb, _index, _googleCalendars, _settings, lotusDocOne.Notices, _aldeMexMain, this, googleDocOne.MainEntry.Entry);
                                            // The Lotus main document plus its children are added
                                            // to the progress count.
                                            actionCount = 1 + lotusDocOne.ChildsList.Count;
                                            if (lotusEvent.IsCorrectDoc)
                                            {
                                                // A correct Lotus document flagged to skip is not
                                                // synced, but both sides are still marked
                                                // synchronized and marshalled.
                                                if (!lotusEvent.SkipThis)
                                                {
                                                    _sync.SyncLotusAndGoogle(lotusEvent, googleEvent);
                                                }
                                                lotusDocOne.IsSyncronized = googleDocOne.IsSyncronized = true;
                                                lotusEvent.MarshalLotusDocs();
                                            }
                                            else
                                            {
                                                lotusDocOne.IsValidDocument = false;
                                                _lotusDocsError++;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                                _log.DebugFormat("Doc is skipped. Calendar inactive: {0}", googleEvent.Calendars.MainCalendarId);
                            dbg += "#9";
                        }
                        else
                        {
                            _log.DebugFormat("Doc is skipped. Incorrect.");
                            googleDocOne.IsValidDocument = false;
                            _googleDocsError++;
                        }
                    }
                }
                dbg += "#10";
                if (updateFunc != null) 
                {
                    // Guards the division below. This loop can run for documents even when the
                    // total was computed as zero.
                    if (allActions == 0)    // Protection for division by Zero
                        allActions = 1;
                    // Progress for each Google event adds 1 plus its exceptions plus any Lotus
                    // documents counted in actionCount.
                    currAction = currAction + 1 + googleDocOne.Exceptions.Count + actionCount;
                    updateFunc(OperationType.CalSync, ((float)currAction / (float)allActions), InfoCalendar);
                }
                if (_aldeMexMain.IsStopped)
                    throw new CancelException();
                BaseIndex.LockIndex(lotusDb, _settings);             // Lock out other users during reading Lotus Notes data
            }
            if (updateFunc != null)
                updateFunc(OperationType.CalSync, 1, InfoCalendar);

            // Removing all documents (lotus or google), which are not found in Lotus Db or in Gsync
            // Find unprocessed entries
            var removableList = new List<string>();
            // The deletion pass walks a copy of the index because entries are removed from the
            // live index during the loop. The copy's count, or 1 when it is empty, is the progress
            // denominator.
            var indexCopy = this._index.GetCopy();
            allActions = indexCopy.Count == 0 ? 1 : indexCopy.Count;
            currAction = 0;

            dbg += "#11";
            _log.InfoFormat(Lang.Log_AslCheckDelEvents, allActions);

            foreach (var item in indexCopy)
            {
                // Candidates are index entries whose Lotus document was never processed in this
                // run. They are considered only when the Synchronizer allows removal from Google
                // or restoring to Lotus in one-way mode.
                if (!_index.IsLotusDocProcessed(item.Value) && (_sync.CanRemoveFromGoogle || _sync.CanRestoreToLotusForOneWay))
                {
                    bool itemIsKilled = false;
                    // Check whether LN Event exists. Event may be excluded from index incorrectly with LN UID
                    if (_lotusInitDocs.InvalidMainUnids.Contains(item.Value))
                        itemIsKilled = true;
                    else if (_index.IsLotusDocEventInTimeFrame(item.Value, _settings))
                    {
                        // This branch is reached only when the event is inside the configured time
                        // frame, and it opens the Lotus document by UNID. A missing, deleted or
                        // invalid document marks the event for removal when DeleteResponses allows
                        // it. A declined meeting is always marked.
                        using (NotesDocument lotDoc = lotusDb.GetDocumentByUNID(item.Value))
                        {
                            // Delete, when event doc for Responses (Meeting accepted, Canceled and etc)
                            if (lotDoc == null || lotDoc.IsDeleted || !lotDoc.IsValid)
                            {
                                if (DeleteResponses(lotusDb, item.Value, item.Key))
                                    itemIsKilled = true;
                            }
                            else if (IsEventDeclined(lotDoc))
                            {
                                itemIsKilled = true;
                            }
                            else
                            {
                                // A surviving document is not removed. Its date range is recorded
                                // in the index instead.
                                SetLotusInstanceDatesToIndex(item.Value, lotDoc);
                            }
                        }
                    }
                    if (itemIsKilled)
                    {
                        // Remove event in Google Calendar (if it's not yet removed)
                        var cal = _googleCalendars.GetCalById(_index.GetCalendByKey(item.Key, false, true));
                        // If the calendar exists and is active, the Google event is fetched
                        // through the calendar's batch. An existing event is removed together with
                        // the exceptions from the index. A missing event only loses its index
                        // entry. An inactive calendar leaves everything untouched. An unknown
                        // calendar queues the key for removal after the loop.
                        if (cal != null)
                        {
                            if (cal.IsActiveCal)
                            {
                                // The event is fetched through the calendar's batch object before
                                // it is removed.
                                global::Google.Apis.Calendar.v3.Data.Event oneEvent = cal.CalBatch.GetOneEvent(item.Key);
                                if (oneEvent != null)
                                {
                                    var localExceptionsList = GetEventException(indexCopy, item.Key);
                                    GoogleDocument googleEventReadonly = new GoogleDocument(cal.CalId, oneEvent, item.Key,
                                        true, _index, _googleCalendars, _sync.GoogleManager, true, localExceptionsList, _settings, _aldeMexMain, this);
                                    _sync.RemoveGoogleDoc(googleEventReadonly);
                                }
                                else
                                {
                                    if (_index.ContainsKey(item.Key))
                                        _index.Remove(item.Key);
                                }
                            }
                        }
                        else
                            removableList.Add(item.Key);
                    }
                }
                if (updateFunc != null)
                    updateFunc(OperationType.CalRemoveDeleted, ((float)currAction++ / (float)allActions), InfoCalendar);
                if (_aldeMexMain.IsStopped)
                    throw new CancelException();
                BaseIndex.LockIndex(lotusDb, _settings);        // Lock out other users during reading Lotus Notes data
            }
            _log.Debug(Lang.Log_Asl_Done);

            dbg += "#12";
            // To prevent writing problems. We cannot call "remove" function together with "foreach"
            foreach (var removeItem in removableList)
                if (_index.ContainsKey(removeItem))
                    _index.Remove(removeItem);

            // True only when no document of either side was found unusable during this run.
            return _googleDocsError <= 0 && _lotusDocsError <= 0;
        }

        /// <summary>
        /// Test, whether this event is declined
        /// </summary>
        private static bool IsEventDeclined(NotesDocument mainDoc)
        {
            // A document counts as declined when the first value of NoticeType is R. A missing or
            // empty item returns false.
            var noticeTypes = LotusHelper.GetItemValueString(mainDoc, "NoticeType");
            return noticeTypes != null && noticeTypes.Count > 0 && "R".Equals(noticeTypes[0]);
        }


        /// <summary>
        /// Some operations (e.g. Decline meetings) may create responses in mail databases
        /// These responses are not correct Events (Appointment, Notice, Holiday)
        /// We have to delete them, when all Google Events will be deleted
        /// </summary>
        private bool DeleteResponses(NotesDatabase lotusDb, string mainUnid, string mainId)
        {
            // Returns true when the main event may be deleted. That holds when no response is
            // itself an Appointment or Notice with CalendarDateTime, when there are no responses
            // at all, and when the responses cannot be read.
            bool relatedEventFound = false;
            bool canDelete = false;
            NotesDocumentCollection unidCol = null;

            try
            {
                // Responses are looked up by the main UNID. If the lookup throws, the failure is
                // logged at debug level and the method returns true.
                unidCol = LotusHelper.GetResponses(lotusDb, null, mainUnid);
            }
            catch (Exception ex)
            {
                _log.Debug("Can't find responses to delete. mainUnid: " + mainUnid + ". mainId: " + mainId + ".", ex);
                return true;
            }

            if (unidCol != null && unidCol.Count > 0)
            {
                int resCnt = 1;
                NotesDocument tmpDoc;
                NotesDocument lotDoc = unidCol.GetFirstDocument();
                while (lotDoc != null)
                {
                    // The current document is kept in tmpDoc, so it can be disposed after the
                    // collection has advanced to the next one.
                    tmpDoc = lotDoc;
                    List<string> formType = LotusHelper.GetItemValue<string>(lotDoc, "Form", false);
                    // The first response that is a real calendar event stops the walk. That
                    // document is disposed before leaving the loop.
                    if (formType != null && formType.Count > 0 && (formType[0] == "Appointment" || formType[0] == "Notice") &&
                        lotDoc.HasItem("CalendarDateTime"))
                    {
                        // Some related events exist. Can't delete them
                        relatedEventFound = true;
                        tmpDoc.Dispose();
                        break;
                    }
                    lotDoc = LotusHelper.GetNextDocument(unidCol, lotDoc, ref resCnt);
                    tmpDoc.Dispose();
                }
            }
            if (!relatedEventFound)
                canDelete = true;
            return canDelete;
        }

        /// <summary>
        /// Find min and max dates and fix them in Index
        /// </summary>
        private void SetLotusInstanceDatesToIndex(string unid, NotesDocument mainDoc)
        {
            // Dates already recorded for this UNID are never recomputed within the run.
            if (_index.LotusInstanceDates.ContainsKey(unid))
                return;
            bool isSet = false;
            DateTime minDate = DateTime.MaxValue;
            DateTime maxDate = DateTime.MinValue;
            // Every date in these nine fields is converted to UTC and folded into one minimum and
            // maximum. Example: CalendarDateTime on day 3 and RepeatUntil on day 9 store the pair
            // (day 3, day 9).
            string[] allFields = new string[] { "CalendarDateTime", "RepeatInstanceDates", "RepeatDates", "RepeatCustom", "RepeatEndDates",
                    "RepeatStartDate", "RepeatUntil", "StartDateTime", "EndDateTime"};
            foreach (string oneField in allFields)
            {
                List<DateTime> allDates = LotusHelper.GetDatesField(mainDoc, oneField, false);
                if (allDates != null && allDates.Count > 0)
                {
                    foreach (var oneDate in allDates)
                    {
                        isSet = true;
                        DateTime utcDate = oneDate.ToUniversalTime();
                        if (utcDate < minDate)
                            minDate = utcDate;
                        if (utcDate > maxDate)
                            maxDate = utcDate;
                    }
                }
            }
            // If none of the fields holds a date, nothing is stored, so the MaxValue and MinValue
            // start values never reach the index.
            if (isSet)
                _index.ReplaceLotusInstanceDates(unid, new KeyValuePair<DateTime, DateTime>(minDate, maxDate));
        }

        /// <summary>
        /// For a full event this function returns exceptions with suitable calendar names
        /// </summary>
        private Dictionary<KeyValuePair<string, string>, GoogleEntry> GetEventException(DocumentsIndex index, string eventId)
        {
            AldemexDebugger dbg = new AldemexDebugger(SyncType.Types.Events, "AldeMexMain.GetEventException");
            dbg += "#1";
            // Builds a map from (event id, calendar id) to a GoogleEntry for each exception of the
            // given event. Exceptions that are cancelled, lack a calendar or event id, point to an
            // unknown calendar, or cannot be fetched with a start time are left out.
            Dictionary<KeyValuePair<string, string>, GoogleEntry> returnExceptions = new Dictionary<KeyValuePair<string, string>, GoogleEntry>();
            try
            {
                // Returns an empty map when the index has no exceptions for the event or when the
                // calendar list is not loaded.
                Dictionary<KeyValuePair<string, string>, IndexException> exepts = index.GetExceptionsByMainId(eventId);
                if (exepts == null || _googleCalendars == null)
                    return returnExceptions;
                dbg += "#2";
                foreach (var exc in exepts)
                {
                    dbg += "#3";
                    if (!String.IsNullOrEmpty(exc.Key.Value) && exc.Value != null && !exc.Value.IsCanceled)
                    {
                        dbg += "#4";
                        var cal = _googleCalendars.GetCalById(exc.Key.Value);
                        if (cal != null && !String.IsNullOrEmpty(cal.CalId) && !String.IsNullOrEmpty(cal.CalId) && !String.IsNullOrEmpty(exc.Key.Key))
                        {
                            dbg += "#5 " + cal.CalName;
                            // A calendar without a batch object is logged and skipped. Other
                            // exceptions of the same event are still collected.
                            if (cal.CalBatch == null)
                                _log.WarnFormat("cal.CalBatch is not set for calendar: {0}", cal.CalName);
                            else
                            {
                                global::Google.Apis.Calendar.v3.Data.Event oneEvent = cal.CalBatch.GetOneEvent(exc.Key.Key);
                                if (oneEvent != null && oneEvent.Start != null)
                                {
                                    dbg += "#6";
                                    // The entry's time is read from the event's start, which is
                                    // why events without Start were skipped above.
                                    GoogleEntry ge = new GoogleEntry(cal.CalId, exc.Key.Key, oneEvent,
                                        ValbeRix.Calendar.Google.Utils.GoogleCalendarHelper.GetEventTime(oneEvent.Start), false, false);
                                    dbg += "#7";
                                    returnExceptions.Add(new KeyValuePair<string, string>(exc.Key.Key, exc.Key.Value), ge);
                                    dbg += "#8";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the progress markers collected in dbg, to show how far the method got, and
                // rethrows the exception.
                _log.WarnFormat("Error in {0}: {1} Debug: {2}", dbg.Context, ex.Message, dbg);
                throw;
            }
            return returnExceptions;
        }


        /// <summary>
        /// Retrieves Google main doc by Lotus UniversalId from index
        /// </summary>
        /// <param name="mainUnid">UniversalId, which is used for searching</param>
        /// <param name="googleMainDocs">List of Google docs</param>
        /// <param name="index">Index</param>
        private static global::Google.Apis.Calendar.v3.Data.Event GetGoogleMainDocByUnid(string mainUnid, IDictionary<string, GoogleDocOne> googleMainDocs, DocumentsIndex index)
        {
            // Goes from Lotus UNID to Google key through the index. It returns null when there is
            // no link or the linked event was not loaded.
            string googleDocKey = index.GetKeyByValue(mainUnid);
            if (String.IsNullOrEmpty(googleDocKey))
                return null;
            if (!googleMainDocs.ContainsKey(googleDocKey))
                return null;
            return googleMainDocs[googleDocKey].MainEntry.Entry;
        }


        private static long GetAllDocsCount(ICollection<KeyValuePair<string, LotusDocOne>> lotusDocs, ICollection<KeyValuePair<string, GoogleDocOne>> googleDocs)
        {
            // Example: two Lotus documents with 1 and 2 children and one Google event with 2
            // exceptions give 2 + 1 + 1 + 2 + 2 = 8.
            long allDocs = lotusDocs.Count + googleDocs.Count;
            foreach (KeyValuePair<string, LotusDocOne> oneLotusDoc in lotusDocs)
                allDocs += oneLotusDoc.Value.ChildsList.Count;
            foreach (KeyValuePair<string, GoogleDocOne> oneGoogleDoc in googleDocs)
                allDocs += oneGoogleDoc.Value.Exceptions.Count;
            return allDocs;
        }

        /// <summary>
        /// Initiate batch processing for all remaining entries
        /// </summary>
        private void BatchRemainEvents(ref bool updateSyncTyme, ref AldeMexMain.Status resultStatus, UpdateStatusFunc updateFunc)
        {
            // Runs the remaining batch entries of every calendar in repeated passes until no
            // calendar reports remaining work. The caller's save flag and status are updated
            // through the ref parameters when a calendar's batch fails or is cancelled.
            bool hasPendingRemains = true;
            // The total passed to the progress tracker includes pending exceptions as well as main
            // entries.
            var totalEntries = GetCountOfPendingBatch();
            BatchProgress bProgr = new BatchProgress(updateFunc, totalEntries);
            _log.InfoFormat(Lang.Log_AslBatchGoogleEvents, totalEntries);
            while (hasPendingRemains)
            {
                hasPendingRemains = false;
                foreach (var calOne in this._googleCalendars.CustCalendars)
                    if (calOne.CalBatch != null)
                    {
                        try
                        {
                            // The flag becomes true if any calendar in this pass still has work,
                            // so another pass over all calendars follows.
                            hasPendingRemains = calOne.CalBatch.ProcessRemainEvents(bProgr) ? true : hasPendingRemains;
                        }
                        catch (CancelException)
                        {
                            updateSyncTyme = false;
                            resultStatus = AldeMexMain.Status.Cancelled;
                            // A cancel ends the current pass over calendars and sets the status to
                            // Cancelled. Other exceptions are logged, and the loop moves on to the
                            // next calendar.
                            break;
                        }
                        catch (Exception ex)
                        {
                            updateSyncTyme = false;
                            resultStatus = AldeMexMain.Status.ErrorWhileBatch;
                            _log.ErrorFormat(Lang.Log_AslEventsErrorBatchRun, ex.Message);
                            _log.Debug(ex.ToString());
                        }
                        // A batch that recorded an error sets ErrorWhileBatch even when no
                        // exception was thrown.
                        if (calOne.CalBatch.ErrorHappened)
                            resultStatus = AldeMexMain.Status.ErrorWhileBatch;
                    }
            }
        }

        /// <summary>
        /// Get total count of batch-processable events
        /// </summary>
        private long GetCountOfPendingBatch()
        {
            long totalEntries = 0;
            // Returns 0 when the calendar list is not loaded. Only active calendars with a batch
            // are counted.
            if (this._googleCalendars == null || this._googleCalendars.CustCalendars == null)
                return totalEntries;
            foreach (var calOne in this._googleCalendars.CustCalendars)
                if (calOne.IsActiveCal && calOne.CalBatch != null)
                {
                    // Each remaining batch entry counts once. Entries whose SYNC extended property
                    // matches pending exceptions in the index add those exceptions too. Example: 5
                    // remaining entries, one with 3 pending exceptions, give 8.
                    List<System.Collections.Generic.KeyValuePair<global::Google.Apis.Calendar.v3.Data.Event, ValbeRix.Calendar.Google.Batch.BatchOperationType>> remainList = calOne.CalBatch.RemainEntries;
                    totalEntries += remainList.Count;
                    foreach (var oneRemEntry in remainList)
                    {
                        string syncId = ValbeRix.Calendar.Google.Utils.GoogleCalendarHelper.GetExtendedProperty(oneRemEntry.Key, "SYNC");
                        if (!String.IsNullOrEmpty(syncId) && _index != null && _index.PendExceptions != null && _index.PendExceptions.ContainsKey(syncId))
                            totalEntries += _index.PendExceptions[syncId].Count;
                    }
                }
            return totalEntries;
        }

        /// <summary>
        /// Is among timeframes
        /// </summary>
        internal bool CheckEventDates(DateTime dateMin, DateTime dateMax)
        {
            // Swap dates, just in the case
            if (dateMin > dateMax)
            {
                // Reversed bounds are swapped, so the checks below always see dateMin <= dateMax.
                var oldMax = dateMax;
                dateMax = dateMin;
                dateMin = oldMax;
            }

            // Each window edge starts at the local current time and is moved only when its limit
            // is enabled. Example: with DateLimitedFrom 30 and DateLimitedTo 60, events ending
            // before now minus 30 days or starting after now plus 60 days are outside.
            DateTime dateLimitedFromDate = DateTime.Now;
            if (_settings.DateLimitedFromYes)
                dateLimitedFromDate = dateLimitedFromDate.AddDays(-_settings.DateLimitedFrom);
            DateTime dateLimitedToDate = DateTime.Now;
            if (_settings.DateLimitedToYes)
                dateLimitedToDate = dateLimitedToDate.AddDays(_settings.DateLimitedTo);

            // The event is rejected only when it lies wholly outside an enabled edge. An event
            // that overlaps the window at all passes.
            if (_settings.DateLimitedFromYes && _settings.DateLimitedToYes)
            {
                if (dateMax < dateLimitedFromDate || dateMin > dateLimitedToDate)
                    return false;
            }
            else if (_settings.DateLimitedFromYes)
            {
                if (dateMax < dateLimitedFromDate)
                    return false;
            }
            else if (_settings.DateLimitedToYes)
            {
                if (dateMin > dateLimitedToDate)
                    return false;
            }
            // With neither limit enabled, every range is accepted.
            return true;
        }
    }
}
