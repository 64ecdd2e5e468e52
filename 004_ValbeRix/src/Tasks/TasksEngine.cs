/*
 * Runs one task sync pass between the Notes mail database and the online task lists. Synchronize
 * opens the database, sets up time zones, the index and the API client, then loads every online
 * task into dictionaries keyed by task id, one holding the task and one a hash of its title and
 * notes. It then walks Notes task documents and hands each to TasksSynchronizer, syncs online
 * tasks that no Notes document covered, and finally revisits index entries whose Notes document
 * was not seen. ProcessedUnids links these phases, and the index is written to disk after each
 * change and saved with timing data at the end.
 */
using System;
using System.Collections.Generic;
using ValbeRix;
using ValbeRix.Domino;
using ValbeRix.Tasks.API;
using Google.Apis.Calendar.v3;
using Google.Apis.Services;
using Google.Apis.Tasks.v1.Data;
using log4net;

namespace ValbeRix.Tasks
{
    internal class TasksEngine
    {
        private readonly AldeMexMain _aldeMexMain;
        private readonly BaseClientService.Initializer _initiator;
        private readonly Settings _settings;
        private NotesDatabase _lotusDb;
        private readonly UpdateStatusFunc _updateFunc;
        private readonly ProgressInfo _infoTasks;
        private readonly bool _isWholeSyncTasks;
        private TasksIndex _index;
        private readonly bool _isStartedManually;
        private readonly bool _resetLockedIndex;

        private static readonly ILog _log = LogManager.GetLogger(typeof(TasksEngine));
        /// <summary>
        /// Main-document UNIDs handled this pass. A UNID is added only once its document passes the
        /// time filter, so unchanged indexed documents stay out and are rechecked by
        /// RemovedTasksByIndex.
        /// </summary>
        internal readonly List<string> ProcessedUnids = new List<string>();

        private TasksSynchronizer _sync;

        private GoogleTasksApi _taskApi;
        /// <summary>
        /// Online tasks by id. If an id appears in two lists, the first one loaded is kept. The
        /// same instance is handed to TasksSynchronizer, so its changes show up here.
        /// </summary>
        private Dictionary<string, GTask> _allGoogleTasks;
        private Dictionary<string, string> _allGoogleTasksHashs;
        /// <summary>
        /// Online ids that SyncUnprocessedGoogleTasks skips; the engine only reads this list and
        /// never adds to it.
        /// </summary>
        private readonly List<string> _allGoogleTasksProcessed = new List<string>();
        internal Dictionary<string, GTask> AllGoogleTasks => _allGoogleTasks;
        internal Dictionary<string, string> AllGoogleTasksHashs => _allGoogleTasksHashs;
        internal List<string> AllGoogleTasksProcessed => _allGoogleTasksProcessed;
        /// <summary>
        /// Categories per main UNID and instance date; the first list stored for a pair is kept.
        /// </summary>
        internal Dictionary<KeyValuePair<string, DateTime>, List<string>> AllLotusTasksCategs = new Dictionary<KeyValuePair<string, DateTime>, List<string>>();

        public TasksEngine(AldeMexMain aldeMexMain, BaseClientService.Initializer initiator, Settings settings, UpdateStatusFunc updateFunc, ProgressInfo infoTasks, bool isWholeSyncTasks, bool isStartedManually, bool resetLockedIndex)
        {
            _aldeMexMain = aldeMexMain;
            _initiator = initiator;
            _settings = settings;
            _updateFunc = updateFunc;
            _infoTasks = infoTasks;
            _isWholeSyncTasks = isWholeSyncTasks;
            _isStartedManually = isStartedManually;
            _resetLockedIndex = resetLockedIndex;
        }

        /// <summary>
        /// Exceptions thrown after the database opens are caught and turned into a status, and the
        /// index is still saved if it was built. The phases run in a fixed order: online tasks are
        /// loaded first because each later phase looks them up, and removal runs last because it
        /// needs ProcessedUnids to be complete.
        /// </summary>
        internal AldeMexMain.Status Synchronize()
        {
            var status = AldeMexMain.Status.Ok;
            _log.InfoFormat(Lang.Log_TasksEngineStarted);
            _updateFunc?.Invoke(OperationType.SyncTasks, 0.1f, null, null, _infoTasks, null);

            if (_isWholeSyncTasks)
                _log.Debug(Lang.Log_TasksEngineWholeSync);

            // The database is disposed when the using block ends. It is also kept in _lotusDb so
            // CheckCancellationAndLockIndex can lock the index.
            using (var mailDb = GetMailDatabase(_settings))
            {
                _lotusDb = mailDb;
                var googleBeginTime = DateTime.MinValue;
                var dbCreated = DateTime.MinValue;
                var beginSyncTime = DateTime.Now;
                var synchronizationFinishedSuccessfully = true;

                try
                {
                    // A new document is created only to read its Created time, which is later
                    // passed to the index save. No save call is made on it here.
                    using (var newDoc = mailDb.CreateDocument())
                    {
                        dbCreated = newDoc.Created; // Hack
                    }


                    TimeZoneHelper.Init(_initiator, new CalendarService(_initiator), null, _settings, out googleBeginTime);
                    googleBeginTime = TimeZoneHelper.ConvertZone(googleBeginTime, "UTC");

                    // Reset after the time-zone setup, so the duration passed to Save starts
                    // counting from here.
                    beginSyncTime = DateTime.Now;

                    TaskIndexConverter.ConvertToAldeMex5(_settings, _settings, false, mailDb, _initiator);

                    // Returns before the index exists, so neither the index save nor the final
                    // progress update happens.
                    if (string.IsNullOrEmpty(_settings.TskGoogleGroupDef2))
                        return AldeMexMain.Status.WrongDefaultTask;

                    _index = new TasksIndex(true, mailDb, _settings, _isWholeSyncTasks, _isStartedManually, _resetLockedIndex);

                    Trial.Check(_settings);

                    _updateFunc?.Invoke(OperationType.SyncTasks, 0.2f, null, null, _infoTasks, null);

                    CheckCancellationAndLockIndex();

                    _taskApi = new GoogleTasksApi(_settings, _initiator, beginSyncTime, googleBeginTime);

                    CheckCancellationAndLockIndex();

                    _allGoogleTasks = new Dictionary<string, GTask>();
                    _allGoogleTasksHashs = new Dictionary<string, string>();

                    // TasksSynchronizer receives the same dictionary object that the later phases
                    // read.
                    _sync = new TasksSynchronizer(_index, _settings, mailDb, this, _taskApi, _infoTasks, _allGoogleTasks);

                    _updateFunc?.Invoke(OperationType.SyncTasks, 0.3f, null, null, _infoTasks, null);

                    FindAllGoogleTasks();

                    _updateFunc?.Invoke(OperationType.SyncTasks, 0.5f, null, null, _infoTasks, null);

                    ProcessLotusTasks(mailDb);

                    _updateFunc?.Invoke(OperationType.SyncTasks, 0.7f, null, null, _infoTasks, null);

                    SyncUnprocessedGoogleTasks(mailDb);

                    _updateFunc?.Invoke(OperationType.SyncTasks, 0.9f, null, null, _infoTasks, null);

                    RemovedTasksByIndex(mailDb);
                }
                catch (Exception ex)
                {
                    synchronizationFinishedSuccessfully = false;
                    if (ex is CancelException)
                    {
                        status = AldeMexMain.Status.Cancelled;
                        _log.InfoFormat(ex.Message);
                    }
                    else
                    {
                        if (ex is DefaultTaskIsNotFound)
                            status = AldeMexMain.Status.WrongDefaultTask;
                        else
                            status = AldeMexMain.Status.ErrorWhileSync;

                        _log.ErrorFormat(Lang.Log_TasksEngineCantSync,
                            ex.Message +
                            (ex.InnerException == null ? "" : ("Inner: " + ex.InnerException.Message)));
                        _log.Debug(ex.ToString());
                    }
                }

                // _index is null when the failure came before it was built. The elapsed time and
                // the success flag are passed on.
                _index?.Save(_settings, mailDb, dbCreated,
                                 googleBeginTime, DateTime.Now - beginSyncTime, synchronizationFinishedSuccessfully);

                _log.InfoFormat(Lang.Log_TasksEngineResInfo, _infoTasks.GetSummary());
                _updateFunc?.Invoke(OperationType.SyncTasks, 1, null, null, _infoTasks, null);
            }
            return status;
        }

        /// <summary>
        /// Throws when the main object reports a stop; otherwise it renews the index lock. Long
        /// loops call it on every step to keep the lock fresh.
        /// </summary>
        private void CheckCancellationAndLockIndex()
        {
            if (_aldeMexMain.IsStopped)
                throw new CancelException();

            BaseIndex.LockIndex(_lotusDb, _settings, false);
        }

        /// <summary>
        /// The groups are first actualized in settings from what the server returns, then each
        /// configured group's tasks are fetched and merged by id.
        /// </summary>
        private void FindAllGoogleTasks()
        {
            var groups = _taskApi.GetTaskGroups();
            _settings.TskActualizeGroups(groups, true);

            var lists = new List<List<GTask>>();

            foreach (var group in _settings.TskGoogleGroups2)
            {
                CheckCancellationAndLockIndex();
                lists.Add(_taskApi.GetTasksForOneGroup(group.Key));
            }

            foreach (var list in lists)
                foreach (var task in list)
                {
                    if (!_allGoogleTasks.ContainsKey(task.Id))
                        _allGoogleTasks.Add(task.Id, task);

                    if (!_allGoogleTasksHashs.ContainsKey(task.Id))
                        _allGoogleTasksHashs.Add(task.Id, ComputeTaskHash(task));
                }
        }

        /// <summary>
        /// Name and notes are trimmed and joined by a separator, so a name of ab with empty notes
        /// gives ab~#~, unlike a name of a with notes b, which gives a~#~b. Each MD5 byte is
        /// appended in uppercase hex.
        /// </summary>
        internal static string ComputeTaskHash(GTask gTask)
        {
            string encodedString = gTask.Name.Trim() + "~#~" + gTask.Comments.Trim();
            var md5Code = new MD5Tmp.MD5 { Value = encodedString };
            byte[] hash = md5Code.FingerPrintAsByte;

            string hexHash = "";
            for (int index = 0; index < hash.Length; index++)
                hexHash += hash[index].ToString("X");

            return hexHash;
        }

        private void ProcessLotusTasks(NotesDatabase lotusDb)
        {
            long count = 0;

            // MinValue comes back when no checked list has a start time, which leads to the full
            // view walk.
            var beginSyncTimeL = GetMinimumCalTime();

            // A start at or before the cutoff means walking the whole to-do view; otherwise a
            // database search limited to documents modified since the start is used.
            if (beginSyncTimeL <= new DateTime(1901, 1, 1))  // Get all calendar entries
            {
                using (var view = lotusDb.GetView("($ToDo)", true))
                {
                    view.Refresh();

                    bool autoUpdate = view.AutoUpdate;
                    // Stops the view from refreshing while the walk changes documents; the
                    // previous setting is restored after the loop.
                    view.AutoUpdate = false;

                    try
                    {
                        count = view.AllEntriesCount;
                    }
                    catch (Exception)
                    {
                        count = 10L;
                    }

                    NotesDocument docR = view.GetFirstDocument();
                    while (docR != null)
                    {
                        NotesDocument currentDoc = docR;
                        CheckCancellationAndLockIndex();
                        // The next document is fetched before the current one is processed,
                        // because processing disposes it. Documents tied to the current one are
                        // skipped, since its main document is handled together with all of its
                        // responses.
                        docR = GetNextNotTiedDocument(view, docR);
                        ProcessOneLotusDoc(lotusDb, currentDoc);
                    }
                    view.AutoUpdate = autoUpdate;
                }
            }
            else
            {
                NotesDateTime startEvent = null;
                try
                {

                    startEvent = NotesSession.Current.CreateDateTime(beginSyncTimeL.ToString());

                    // Failure to build the start time is logged and rethrown, which ends the pass
                    // with ErrorWhileSync.
                    startEvent.LSLocalTime = beginSyncTimeL;
                }
                catch (Exception ex)
                {
                    _log.ErrorFormat(Lang.Log_TasksEngineCantCrDtObj, beginSyncTimeL);
                    _log.Debug(ex.ToString());
                    throw;
                }

                // Matches Task forms or any document with a due date, excluding flagged and Memo
                // forms. The date argument limits results to documents modified after startEvent,
                // and 0 puts no cap on the count.
                using (NotesDocumentCollection ndc = lotusDb.Search(@"((Form = ""Task"" | DueDateTime != """") & !(ExcludeFromView = ""T"") & form != ""Memo"")",
                                                            startEvent, 0))
                {
                    count = ndc.Count;
                    startEvent.Dispose();

                    int loop = 1;
                    NotesDocument calDoc = ndc.GetFirstDocument();
                    while (calDoc != null)
                    {
                        NotesDocument currentDoc = calDoc;
                        CheckCancellationAndLockIndex();
                        calDoc = LotusHelper.GetNextDocument(ndc, calDoc, ref loop);
                        ProcessOneLotusDoc(lotusDb, currentDoc);
                    }
                }
            }
        }

        private static NotesDocument GetNextNotTiedDocument(NotesView view, NotesDocument doc)
        {
            // Returns the first later document that is not tied to doc, or null at the end of the
            // view.
            for (NotesDocument nextDoc = view.GetNextDocument(doc); nextDoc != null; nextDoc = view.GetNextDocument(nextDoc))
            {
                if (!AreDocsTied(doc, nextDoc))
                    return nextDoc;
            }
            return null;
        }

        /// <summary>
        /// Two documents count as tied when they are the same document, when one is the other's
        /// parent, or when they share a parent; two top-level documents are not tied.
        /// </summary>
        private static bool AreDocsTied(NotesDocument doc1, NotesDocument doc2)
        {
            if (doc1 == null && doc2 == null) return true;
            if (doc1 == null || doc2 == null) return false;

            if (doc1.UniversalID == doc2.UniversalID)
                return true;

            string par1 = doc1.ParentDocumentUNID;
            string par2 = doc2.ParentDocumentUNID;

            // Empty parents make the final comparison fail for two top-level documents.
            if (par1 == null) par1 = "";
            if (par2 == null) par2 = "";

            // Parent and child: if B's parent UNID equals A's UNID, the two are tied.
            if (doc1.UniversalID == par2 || doc2.UniversalID == par1)
                return true;

            return par1 == par2 && par1 != "";
        }


        /// <summary>
        /// Steps: validate, map a response to its main document, drop duplicates and documents
        /// outside the time window, collect responses, hand off, then dispose. Any exception is
        /// logged with the last debug marker reached and rethrown, which stops the pass.
        /// </summary>
        private void ProcessOneLotusDoc(NotesDatabase lotusDb, NotesDocument doc)
        {
            AldemexDebugger debug = new AldemexDebugger(SyncType.Types.Tasks, "TasksEngine.ProcessOneLotusDoc");
            string docId = "";
            try
            {
                debug += "#1";
                if (doc == null)
                {
                    _log.Warn("Lotus task document is null.");
                    return;
                }
                debug += "#2";
                // Documents whose first Form value is not Task are dropped here, even though the
                // search also returns other documents that have a due date.
                if (!doc.IsValid || doc.IsDeleted || doc.Items(false) == null || string.IsNullOrEmpty(doc.UniversalID) ||
                    LotusHelper.GetItemValue<string>(doc, "Form")[0] != "Task")
                {
                    doc.Dispose();
                    return;
                }
                debug += "#3";
                if (doc.Items(false) == null)
                    throw new AldemexException(Lang.Log_TasksEngineComCorrupt, "http://www.vendor.example/error/bad_com");

                // if doc is response, we should translate main doc Id to docId
                docId = (!doc.IsResponse) ? doc.UniversalID : doc.ParentDocumentUNID;
                // A main document reached again through another response is processed only once.
                if (ProcessedUnids.Contains(docId))
                {
                    doc.Dispose();
                    return;
                }
                debug += "#4";
                // The filter reads the document that was found, which may be a response, not the
                // main document.
                if (!FilterLotusDocBySyncTime(doc))
                {
                    doc.Dispose();
                    return;
                }
                debug += "#5";

                ProcessedUnids.Add(docId);

                // For a response, the main document is loaded by the parent UNID computed above.
                NotesDocument mainDoc = (!doc.IsResponse) ? doc : lotusDb.GetDocumentByUNID(docId, false);

                if (mainDoc == null || mainDoc.IsDeleted || mainDoc.IsValid == false || String.IsNullOrEmpty(mainDoc.UniversalID))
                {
                    mainDoc?.Dispose();
                    return;
                }

                // allResps holds every response so all of them can be disposed. exceptResps holds
                // only valid, undeleted responses whose form is not TaskNotice, and only these go
                // to the sync.
                List<NotesDocument> allResps = new List<NotesDocument>();
                List<NotesDocument> exceptResps = new List<NotesDocument>();

                debug += "#6";
                using (NotesDocumentCollection notesDocumentCollection =
                       LotusHelper.GetResponses(lotusDb, mainDoc, null))
                {
                    debug += "#7";
                    int loop = 1;
                    if (notesDocumentCollection != null)
                    {
                        NotesDocument docResponse = notesDocumentCollection.GetFirstDocument();
                        debug += "#8";
                        while (docResponse != null)
                        {
                            allResps.Add(docResponse);
                            if (docResponse.IsValid == true && docResponse.IsDeleted == false &&
                                LotusHelper.GetItemValue<string>(docResponse, "Form")[0] != "TaskNotice")
                                exceptResps.Add(docResponse);
                            docResponse = LotusHelper.GetNextDocument(notesDocumentCollection, docResponse, ref loop);
                        }
                    }
                }

                debug += "#9";
                ProcessLotusMainDoc(lotusDb, mainDoc, ref exceptResps);

                mainDoc?.Dispose();

                foreach (NotesDocument listEntry in allResps)
                    listEntry?.Dispose();

                debug += "#10";
            }
            catch (Exception ex)
            {
                _log.WarnFormat("Error in TasksEngine.ProcessOneLotusDoc: {0}, Unid: {1}, Debug: {2}", ex.Message, docId, debug);
                throw;
            }
        }


        /// <summary>
        /// Returns true when the document should be synced. The list comes from the index entry or
        /// else from the default; when no list id is found, every document passes.
        /// </summary>
        private bool FilterLotusDocBySyncTime(NotesDocument doc)
        {
            string docId = doc.UniversalID;

            // Default group
            string groupId = _settings.TskGoogleGroupDef2;

            if (_index.Unids.ContainsKey(docId))
            {
                groupId = _index.Unids[docId].GroupId;
            }

            if (string.IsNullOrEmpty(groupId)) return true;

            DateTime lotusTimeStart = DateTime.MinValue;
            DateTime lotusTimeFinish = DateTime.MinValue;

            if (_settings.TskGoogleGroups2.ContainsKey(groupId))
            {
                lotusTimeStart = _settings.TskGoogleGroups2[groupId].LotusTimeStart;
                lotusTimeFinish = _settings.TskGoogleGroups2[groupId].LotusTimeFinish;
            }

            // At first, let's determine whether the entry modified within timewindow
            DateTime lastCalIndexSync = _index.GetLastSyncTime(DocType.Lotus, docId);

            // With a finish of 10:00:00, a modification at 10:00:03 passes because it is past
            // 10:00:02. With a start of 09:00, a modification at 09:30 passes only if the index's
            // last sync time for it is not equal to 09:30. A list missing from settings leaves
            // both bounds at MinValue.
            return doc.LastModified > lotusTimeFinish.AddSeconds(2) || (doc.LastModified > lotusTimeStart && !BaseTasksSyncManager.DatesEqual(doc.LastModified, lastCalIndexSync));
        }

        /// <summary>
        /// Indexed documents update their existing online tasks; new ones create online tasks. The
        /// index is written to disk after each document.
        /// </summary>
        private void ProcessLotusMainDoc(NotesDatabase lotusDb, NotesDocument mainDoc, ref List<NotesDocument> resps)
        {
            if (string.IsNullOrEmpty(mainDoc.UniversalID)) return;

            if (_index.ContainsKey(mainDoc.UniversalID))
                _sync.SyncLotusMainDoc(mainDoc, resps);
            else
                _sync.CreateNewGoogleDoc(mainDoc, resps);

            _index.SaveIndexToDisk(_settings, lotusDb);
        }

        /// <summary>
        /// Returns the earliest non-empty start among the checked lists, or MinValue when none has
        /// one. For example, starts of March 1 and May 1 give March 1.
        /// </summary>
        private DateTime GetMinimumCalTime()
        {
            DateTime minTime = DateTime.MinValue;

            foreach (var googleGroup in _settings.TskGoogleGroups2)
            {
                // Lists that are not checked do not affect the start time.
                if (!_settings.TskGoogleGroupChecked2.Contains(googleGroup.Value.GroupId)) continue;

                if (googleGroup.Value.LotusTimeStart != DateTime.MinValue && (minTime == DateTime.MinValue || googleGroup.Value.LotusTimeStart < minTime))
                    minTime = googleGroup.Value.LotusTimeStart;
            }

            return minTime;
        }

        public static NotesDatabase GetMailDatabase(Settings settings)
        {
            NotesDatabase mailDb = LotusHelper.OpenMailDatabase(settings);
            if (mailDb == null)
            {
                // The error message shows an empty server for a local database.
                var mailServer = settings.IsLocalDb ? "" : settings.LotusServer;
                throw new Exception(string.Format(Lang.Log_TasksEngineCantOpenLotusDb, mailServer, settings.LotusDatabase));
            }
            return mailDb;
        }

        /// <summary>
        /// Iterates over a copy because TasksSynchronizer holds the same dictionary. ContainsKey is
        /// checked again so entries removed during the loop are skipped.
        /// </summary>
        private void SyncUnprocessedGoogleTasks(NotesDatabase lotusDb)
        {
            var docsList = new Dictionary<string, GTask>(_allGoogleTasks);

            foreach (var doc in docsList)
            {
                if (!_allGoogleTasksProcessed.Contains(doc.Key) && _allGoogleTasks.ContainsKey(doc.Key) && IsModifTimeAppropriate(doc.Key, doc.Value.GroupId, doc.Value.Modified))
                {
                    // An online task with no mapped Notes document gets a new one; otherwise its
                    // Notes document is updated from it.
                    string mainUnid = _index.GetMainUnidByTaskId(doc.Key);

                    if (string.IsNullOrEmpty(mainUnid))
                        _sync.CreateNewLotusDoc(doc.Value);
                    else
                        _sync.SyncGoogleTask(mainUnid);

                    _index.SaveIndexToDisk(_settings, lotusDb); // Let's save indexes as soon as something happened
                }
                CheckCancellationAndLockIndex(); // Some long process. Update lock not allowing to remove index by parallel sync 
            }
        }

        /// <summary>
        /// Same window rule as FilterLotusDocBySyncTime, with a one-second margin: with a finish of
        /// 10:00:00, a modification at 10:00:01.5 passes.
        /// </summary>
        private bool IsModifTimeAppropriate(string id, string groupId, DateTime lastModified)
        {
            DateTime googleTimeStart = _settings.TskGoogleGroups2[groupId].GoogleTimeStart;
            DateTime googleTimeFinish = _settings.TskGoogleGroups2[groupId].GoogleTimeFinish;

            DateTime lastCalIndexSync = _index.GetLastSyncTime(DocType.Google, id);

            return lastModified > googleTimeFinish.AddSeconds(1) || (lastModified > googleTimeStart && !BaseTasksSyncManager.DatesEqual(lastModified, lastCalIndexSync));
        }

        // Removing tasks from google if corresponding letter or entry does not present in Lotus
        private void RemovedTasksByIndex(NotesDatabase mailDb)
        {
            // Keys are copied because removing and re-syncing can change the index during the
            // loop.
            var mainUnidsToGoogleTasks = new List<string>(_index.Keys);

            foreach (string mainDocUnid in mainUnidsToGoogleTasks)
            {
                // Only indexed documents that the earlier phases did not handle are examined here.
                if (!ProcessedUnids.Contains(mainDocUnid))
                {
                    NotesDocument mainDoc = mailDb.GetDocumentByUNID(mainDocUnid, false);
                    // A Notes document that is missing, invalid or deleted causes its online tasks
                    // to be removed.
                    if (mainDoc == null || mainDoc.IsValid == false || mainDoc.IsDeleted)
                    {
                        RemoveGoogleTasks(mainDocUnid, mainDoc);
                    }
                    else // mainDoc is processed, but does it have all responses? Let's check it
                    {
                        // Lists the online task ids the index maps to this document.
                        List<string> googleIds = _index.GetGoogleTaskIdsByMainUnid(mainDocUnid);
                        var isAnyMissing = false;

                        foreach (string googleId in googleIds)
                        {
                            if (!_allGoogleTasks.ContainsKey(googleId))
                            {
                                // This flag is true when at least one indexed online task is
                                // missing online. In that case, or when none is indexed, the
                                // document is re-synced.
                                isAnyMissing = true;
                                break;
                            }
                        }

                        if ((isAnyMissing || googleIds.Count <= 0))
                        {
                            _sync.SyncGoogleTask(mainDocUnid, mainDoc);
                        }
                    }
                }
                CheckCancellationAndLockIndex();
            }
        }

        private void RemoveGoogleTasks(string mainUnid, NotesDocument mainDoc)
        {

            // Ids are copied because removals change the index's list. Ids not found among the
            // loaded tasks are only dropped from the index.
            List<string> googleIds = new List<string>(_index.GetGoogleTaskIdsByMainUnid(mainUnid));
            foreach (string googleId in googleIds)
            {
                if (_allGoogleTasks.ContainsKey(googleId))
                {
                    _sync.RemoveGoogleTask(_allGoogleTasks[googleId], mainDoc);
                }
                else // The event can be already deleted manually
                    _index.RemoveGoogleId(googleId);
            }
        }

        /// <summary>
        /// Records the document's Categories value once per main UNID and instance date. Null,
        /// invalid or deleted documents and an empty UNID are ignored, and errors are logged rather
        /// than thrown.
        /// </summary>
        internal void AddLotusTaskCategory(NotesDocument doc, string mainUnid, List<DateTime> instDates)
        {
            try
            {
                if (doc == null || !doc.IsValid || doc.IsDeleted || string.IsNullOrEmpty(mainUnid))
                    return;

                foreach (var instDate in instDates)
                {
                    var pair = new KeyValuePair<string, DateTime>(mainUnid, instDate);
                    if (AllLotusTasksCategs.ContainsKey(pair)) continue;
                    var categs = LotusHelper.GetItemValue<string>(doc, "Categories");
                    AllLotusTasksCategs.Add(pair, categs);
                }
            }
            catch (Exception ex)
            {
                _log.WarnFormat("Error in AddLotusTaskCategory: {0}", ex);
            }
        }
    }
}
