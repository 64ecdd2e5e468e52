using System;
using System.Collections.Generic;
using log4net;
using ValbeRix.Domino;
using ValbeRix.Tasks.API;

namespace ValbeRix.Tasks
{
    /// <summary>
    /// Pairs the Notes tasks of one main document with their online tasks (one for each instance
    /// of a repeating task) and routes each add, remove and sync to the managers of the tasks sync
    /// mode. A one-way mode gets an EmptyTasksAddRemMgr on the side that must not change.
    /// </summary>
    internal class TasksSynchronizer
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(TasksSynchronizer));

        private readonly TasksIndex _index;
        private readonly Settings _settings;
        private readonly NotesDatabase _mailDb;
        private readonly TasksEngine _engine;
        private readonly GoogleTasksApi _tasksApi;
        private readonly ProgressInfo _info;
        private readonly Dictionary<string, GTask> _allGoogleTasks;
        private BaseTasksAddRemMgr _lotusManager;
        private BaseTasksAddRemMgr _googleManager;
        private BaseTasksSyncManager _syncManager;
        private bool _oneWayRestore;

        public TasksSynchronizer(TasksIndex index, Settings settings, NotesDatabase mailDb, TasksEngine engine, GoogleTasksApi tasksApi,
            ProgressInfo info, Dictionary<string, GTask> allGoogleTasks)
        {
            _index = index;
            _settings = settings;
            _mailDb = mailDb;
            _engine = engine;
            _tasksApi = tasksApi;
            _info = info;
            _allGoogleTasks = allGoogleTasks;
            Init();
        }

        private void Init()
        {
            switch (_settings.TskSyncMode)
            {
                case SyncMode.TwoWaySelectNewer:
                    _lotusManager = new LotusTasksAddRemMgr(_index, _settings, _info, _mailDb, _engine);
                    _googleManager = new GoogleTasksAddRemMgr(_index, _settings, _info, _tasksApi, _allGoogleTasks, _engine);
                    _syncManager = new UpdateNewerSyncManager(_index, _settings, _info);
                    break;
                case SyncMode.TwoWayGoogleToLotus:
                    _lotusManager = new LotusTasksAddRemMgr(_index, _settings, _info, _mailDb, _engine);
                    _googleManager = new GoogleTasksAddRemMgr(_index, _settings, _info, _tasksApi, _allGoogleTasks, _engine);
                    _syncManager = new Google2LotusSyncManagerTwoWay(_index, _settings, _info);
                    break;
                case SyncMode.TwoWayLotusToGoogle:
                    _lotusManager = new LotusTasksAddRemMgr(_index, _settings, _info, _mailDb, _engine);
                    _googleManager = new GoogleTasksAddRemMgr(_index, _settings, _info, _tasksApi, _allGoogleTasks, _engine);
                    _syncManager = new Lotus2GoogleSyncManagerTwoWay(_index, _settings, _info);
                    break;
                case SyncMode.OneWayGoogleToLotus:
                    _oneWayRestore = true;
                    _lotusManager = new LotusTasksAddRemMgr(_index, _settings, _info, _mailDb, _engine);
                    _googleManager = new EmptyTasksAddRemMgr(_index, _settings, _info, _engine);
                    _syncManager = new Google2LotusSyncManager(_index, _settings, _info);
                    break;
                case SyncMode.OneWayLotusToGoogle:
                    _oneWayRestore = true;
                    _lotusManager = new EmptyTasksAddRemMgr(_index, _settings, _info, _engine);
                    _googleManager = new GoogleTasksAddRemMgr(_index, _settings, _info, _tasksApi, _allGoogleTasks, _engine);
                    _syncManager = new Lotus2GoogleSyncManager(_index, _settings, _info);
                    break;
                case SyncMode.OneWayGoogleToLotusIfOlder:
                    _oneWayRestore = true;
                    _lotusManager = new LotusTasksAddRemMgr(_index, _settings, _info, _mailDb, _engine);
                    _googleManager = new EmptyTasksAddRemMgr(_index, _settings, _info, _engine);
                    _syncManager = new Google2LotusIfOlderSyncManager(_index, _settings, _info);
                    break;
                case SyncMode.OneWayLotusToGoogleIfOlder:
                    _oneWayRestore = true;
                    _lotusManager = new EmptyTasksAddRemMgr(_index, _settings, _info, _engine);
                    _googleManager = new GoogleTasksAddRemMgr(_index, _settings, _info, _tasksApi, _allGoogleTasks, _engine);
                    _syncManager = new Lotus2GoogleIfOlderSyncManager(_index, _settings, _info);
                    break;
                default:
                    throw new AldemexException(string.Format(Lang.Log_ContSyncrUnexpSyncType, _settings.TskSyncMode),
                        "http://www.sync-help.example/error/bad_syncmode");
            }
            // Restore is on only in a one-way mode, and only when the user asked for it.
            _oneWayRestore = _oneWayRestore && _settings.TskOneWayRestore;
        }

        /// <summary>A main Notes task already in the index: syncs it with its online tasks.</summary>
        internal void SyncLotusMainDoc(NotesDocument mainDoc, List<NotesDocument> resps)
        {
            SyncMainDoc(mainDoc, resps);
        }

        /// <summary>A main Notes task the index doesn't know: each instance becomes an online task.</summary>
        internal void CreateNewGoogleDoc(NotesDocument mainDoc, List<NotesDocument> resps)
        {
            List<NotesDocument> childTasks;
            foreach (LotusTask lotusTask in LotusTask.GetLotusTasksObjects(mainDoc, resps, out childTasks, _mailDb, _index, _settings, _info, _engine))
                AddToGoogle(lotusTask, null);
        }

        /// <summary>An online task the index doesn't know: becomes a Notes task.</summary>
        internal void CreateNewLotusDoc(GTask gTask)
        {
            MarkProcessed(gTask.Id);
            AddToLotus(new GoogleTask(gTask, _index, _settings, _info, null));
        }

        /// <summary>
        /// An online task of the main Notes task changed or is missing: syncs the main task (read
        /// again when mainDoc is null); when it is gone, its online tasks are removed.
        /// </summary>
        internal void SyncGoogleTask(string mainUnid, NotesDocument mainDoc = null)
        {
            if (!_engine.ProcessedUnids.Contains(mainUnid))
                _engine.ProcessedUnids.Add(mainUnid);

            NotesDocument doc = mainDoc ?? _mailDb.GetDocumentByUNID(mainUnid, false);
            try
            {
                if (doc == null || !doc.IsValid || doc.IsDeleted)
                {
                    foreach (string id in _index.GetGoogleTaskIdsByMainUnid(mainUnid))
                    {
                        if (_allGoogleTasks.ContainsKey(id))
                            RemoveGoogleTask(_allGoogleTasks[id], null);
                        else
                            _index.RemoveGoogleId(id);
                    }
                    return;
                }

                List<NotesDocument> resps = GetResponses(doc);
                try
                {
                    SyncMainDoc(doc, resps);
                }
                finally
                {
                    foreach (NotesDocument resp in resps)
                        resp.Dispose();
                }
            }
            finally
            {
                if (mainDoc == null && doc != null)
                    doc.Dispose();
            }
        }

        /// <summary>
        /// The Notes task of the online task is gone: the online task is removed, or (one-way
        /// restore with the online side kept as it is) made again in Notes.
        /// </summary>
        internal void RemoveGoogleTask(GTask gTask, NotesDocument mainDoc)
        {
            MarkProcessed(gTask.Id);
            RemoveFromGoogle(new GoogleTask(gTask, _index, _settings, _info, null));
        }

        private void RemoveFromGoogle(GoogleTask googleTask)
        {
            if (_oneWayRestore && _googleManager is EmptyTasksAddRemMgr)
            {
                foreach (string id in googleTask.TaskIds)
                    _index.RemoveGoogleId(id, true);
                foreach (GTask gTask in googleTask.GTasks)
                    AddToLotus(new GoogleTask(gTask, _index, _settings, _info, null));
            }
            else if (_settings.TskSyncRemovedTasks)
                _googleManager.Remove(googleTask);
        }

        private void MarkProcessed(string id)
        {
            if (!string.IsNullOrEmpty(id) && !_engine.AllGoogleTasksProcessed.Contains(id))
                _engine.AllGoogleTasksProcessed.Add(id);
        }

        /// <summary>The live responses of the document that are not TaskNotice.</summary>
        private List<NotesDocument> GetResponses(NotesDocument doc)
        {
            var resps = new List<NotesDocument>();
            using (NotesDocumentCollection coll = LotusHelper.GetResponses(_mailDb, doc, null))
            {
                if (coll == null)
                    return resps;
                int loop = 1;
                NotesDocument resp = coll.GetFirstDocument();
                while (resp != null)
                {
                    NotesDocument next = LotusHelper.GetNextDocument(coll, resp, ref loop);
                    if (resp.IsValid && !resp.IsDeleted && LotusHelper.GetItemValue<string>(resp, "Form", true)[0] != "TaskNotice")
                        resps.Add(resp);
                    else
                        resp.Dispose();
                    resp = next;
                }
            }
            return resps;
        }

        /// <summary>
        /// Pairs each instance of the Notes tasks with the online task of the same instance date.
        /// Online tasks left without a Notes instance have lost it in Notes.
        /// </summary>
        private void SyncMainDoc(NotesDocument mainDoc, List<NotesDocument> resps)
        {
            List<NotesDocument> childTasks;
            List<LotusTask> lotusTasks = LotusTask.GetLotusTasksObjects(mainDoc, resps, out childTasks, _mailDb, _index, _settings, _info, _engine);

            var googleTasks = new List<GoogleTask>();
            foreach (string id in _index.GetGoogleTaskIdsByMainUnid(mainDoc.UniversalID))
            {
                GTask gTask;
                if (!_allGoogleTasks.TryGetValue(id, out gTask))
                    continue;
                MarkProcessed(id);
                googleTasks.Add(new GoogleTask(gTask, _index, _settings, _info, childTasks.Count > 0 ? mainDoc : null));
            }

            // A document that can't be read as a task leaves both sides as they are.
            if (lotusTasks.Count == 0)
            {
                _log.WarnFormat("No task could be read from the Notes document {0}; it is not synced.", mainDoc.UniversalID);
                return;
            }

            var cutDocs = new List<NotesDocument>();
            try
            {
                foreach (LotusTask lotusTask in lotusTasks)
                    SyncLotusTask(lotusTask, googleTasks, cutDocs, ref childTasks);
            }
            finally
            {
                foreach (NotesDocument doc in cutDocs)
                    doc.Dispose();
            }

            foreach (GoogleTask googleTask in googleTasks)
                RemoveFromGoogle(googleTask);
        }

        /// <summary>
        /// Takes the online tasks of the task's instances out of googleTasks. An instance without
        /// one is added online, unless the index shows its online task was removed: then the
        /// instance (or the whole task) is removed in Notes.
        /// </summary>
        private void SyncLotusTask(LotusTask lotusTask, List<GoogleTask> googleTasks, List<NotesDocument> cutDocs, ref List<NotesDocument> childTasks)
        {
            var paired = new List<GoogleTask>();
            var unpaired = new List<DateTime>();
            foreach (DateTime instDate in lotusTask.Times.InstDates)
            {
                GoogleTask googleTask = googleTasks.Find(t => t.Times.InstDates[0] == instDate);
                if (googleTask == null)
                    unpaired.Add(instDate);
                else
                {
                    paired.Add(googleTask);
                    googleTasks.Remove(googleTask);
                }
            }

            foreach (DateTime instDate in unpaired)
            {
                List<string> removedIds = _index.GetGoogleTaskIdsByMainUnid(lotusTask.MainUnid)
                    .FindAll(id => !_allGoogleTasks.ContainsKey(id) && _index.GetInstDateByGoogleId(id) == instDate);
                if (removedIds.Count == 0)
                    AddToGoogle(lotusTask, new List<DateTime> { instDate });
                else if (RemovedOnline(lotusTask, instDate, removedIds))
                    return;
            }

            if (paired.Count > 0)
                SyncPaired(lotusTask, paired, cutDocs, ref childTasks);
            else if (lotusTask.IsCutted)
                SaveCut(lotusTask, null);
        }

        /// <summary>
        /// The online task of the instance was removed: the instance is removed in Notes (the
        /// whole task when it is the last one; true then). With the Notes side kept as it is, a
        /// one-way restore adds the instance online again.
        /// </summary>
        private bool RemovedOnline(LotusTask lotusTask, DateTime instDate, List<string> removedIds)
        {
            if (_lotusManager is EmptyTasksAddRemMgr)
            {
                if (_oneWayRestore)
                {
                    foreach (string id in removedIds)
                        _index.RemoveGoogleId(id);
                    AddToGoogle(lotusTask, new List<DateTime> { instDate });
                }
                return false;
            }

            lotusTask.TaskIds = removedIds;
            if (!lotusTask.RemoveLotusInstDate(instDate))
                return false;
            _lotusManager.Remove(lotusTask);
            return true;
        }

        /// <summary>
        /// Instances whose online tasks differ from the first instance's are cut into a new Notes
        /// task each (one for each kind of difference), then each part is synced with its online
        /// tasks.
        /// </summary>
        private void SyncPaired(LotusTask lotusTask, List<GoogleTask> paired, List<NotesDocument> cutDocs, ref List<NotesDocument> childTasks)
        {
            var kinds = new List<List<GoogleTask>>();
            foreach (GoogleTask googleTask in paired)
            {
                List<GoogleTask> kind = kinds.Find(k => k[0].CompareTo(googleTask) == 0);
                if (kind == null)
                    kinds.Add(new List<GoogleTask> { googleTask });
                else
                    kind.Add(googleTask);
            }

            var rest = new List<GoogleTask>(paired);
            for (int k = 1; k < kinds.Count; k++)
            {
                var dates = kinds[k].ConvertAll(t => t.Times.InstDates[0]);
                KeyValuePair<LotusTask, List<GoogleTask>> cut = lotusTask.CutLotusTask(dates.ToArray(), rest, ref cutDocs, ref childTasks);
                SyncPair(cut.Key, Merge(cut.Value));
            }
            SyncPair(lotusTask, Merge(rest));
        }

        private static GoogleTask Merge(List<GoogleTask> googleTasks)
        {
            GoogleTask first = googleTasks[0];
            for (int i = 1; i < googleTasks.Count; i++)
                first.Append(googleTasks[i]);
            return first;
        }

        /// <summary>
        /// Syncs a pair when either side changed since it was last synced; the sync manager picks
        /// the direction. The side copied from is then recorded as synced as it was.
        /// </summary>
        private void SyncPair(LotusTask lotusTask, GoogleTask googleTask)
        {
            lotusTask.TaskIds = new List<string>(googleTask.TaskIds);
            lotusTask.TaskHashs = new List<string>(googleTask.TaskHashs);
            if (lotusTask.IsCutted)
                SaveCut(lotusTask, googleTask);

            if (lotusTask.SkipEmptyTask || googleTask.SkipEmptyTask || lotusTask.SkipTaskCompletedAgo || googleTask.SkipTaskCompletedAgo)
                return;
            bool lotusChanged = !BaseTasksSyncManager.DatesEqual(lotusTask.ModifiedTime, lotusTask.LastSyncTime);
            bool googleChanged = !BaseTasksSyncManager.DatesEqual(googleTask.ModifiedTime, googleTask.LastSyncTime);
            if (!lotusChanged && !googleChanged)
                return;

            var googleModified = googleTask.GTasks.ConvertAll(t => t.Modified);
            _syncManager.Sync(lotusTask, googleTask);

            if (_index.GetLastSyncTime(DocType.Lotus, lotusTask.Unid) < lotusTask.ModifiedTime)
                _index.AddEntry(DocType.Lotus, lotusTask.MainUnid, lotusTask.Unid, null, null, null, "", lotusTask.ModifiedTime);
            for (int k = 0; k < googleTask.GTasks.Count; k++)
            {
                string id = googleTask.GTasks[k].Id;
                if (_index.GetLastSyncTime(DocType.Google, id) < googleModified[k])
                    _index.AddEntry(DocType.Google, _index.GetMainUnidByTaskId(id), _index.GetUnidByTaskId(id), new List<string> { id },
                        null, null, "", googleModified[k]);
            }
        }

        /// <summary>Saves a Notes task whose instances were cut, and records it with its online tasks.</summary>
        private void SaveCut(LotusTask lotusTask, GoogleTask googleTask)
        {
            lotusTask.Doc.Save(true, false, true);
            _index.AddEntry(DocType.Lotus, lotusTask.MainUnid, lotusTask.Unid, googleTask == null ? null : googleTask.TaskIds,
                googleTask == null ? null : googleTask.Times.InstDates, null, lotusTask.GroupId, lotusTask.Doc.LastModified);
            lotusTask.IsCutted = false;
        }

        /// <summary>Adds the instances online (all when instDates is null); the Notes task counts as synced.</summary>
        private void AddToGoogle(LotusTask lotusTask, List<DateTime> instDates)
        {
            if (lotusTask.SkipEmptyTask)
            {
                _log.DebugFormat("Empty Notes task {0} skipped", lotusTask.Unid);
                return;
            }
            if (_googleManager.Add(lotusTask, instDates).Count > 0)
                _index.AddEntry(DocType.Lotus, lotusTask.MainUnid, lotusTask.Unid, null, null, null, "", lotusTask.Doc.LastModified);
        }

        /// <summary>Makes the online task a Notes task; the online task counts as synced.</summary>
        private void AddToLotus(GoogleTask googleTask)
        {
            if (_lotusManager.Add(googleTask, null).Count == 0)
                return;
            foreach (GTask gTask in googleTask.GTasks)
                _index.AddEntry(DocType.Google, _index.GetMainUnidByTaskId(gTask.Id), _index.GetUnidByTaskId(gTask.Id),
                    new List<string> { gTask.Id }, null, null, "", gTask.Modified);
        }
    }
}
