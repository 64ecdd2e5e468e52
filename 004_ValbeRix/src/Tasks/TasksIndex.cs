using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using log4net;
using Newtonsoft.Json;
using ValbeRix.Domino;

namespace ValbeRix.Tasks
{
    /// <summary>A main Notes task (the key of TasksIndex): its task documents and online tasks.</summary>
    internal class TaskMainEntry
    {
        public readonly List<string> Unids = new List<string>();
        public readonly List<string> GoogleIds = new List<string>();
    }

    /// <summary>One Notes task document (the main one or a response of it).</summary>
    internal class TaskUnidEntry
    {
        public string MainUnid { get; set; }
        public string GroupId { get; set; }
        /// <summary>LastModified of the document when it was last synced.</summary>
        public DateTime LastSync { get; set; }
    }

    /// <summary>One online task: the Notes task and instance it belongs to.</summary>
    internal class TaskGoogleIdEntry
    {
        public string MainUnid { get; set; }
        public string Unid { get; set; }
        /// <summary>The instance of a repeating Notes task; MinValue when it doesn't repeat.</summary>
        public DateTime InstDate { get; set; }
        /// <summary>TasksEngine.ComputeTaskHash of the task when it was last synced.</summary>
        public string TaskHash { get; set; }
        public string GroupId { get; set; }
        /// <summary>Modification time of the online task when it was last synced.</summary>
        public DateTime LastSync { get; set; }
    }

    /// <summary>
    /// Pairs Notes tasks with online tasks, keyed by the UNID of the main Notes task (a repeating
    /// task's instances are responses of it; each instance is one online task). Kept in the data
    /// folder (rewritten after each document) and, when the user may write public documents, in a
    /// profile document of the mail database with the trial start (TrialStartedAtLNTasks); the
    /// newer copy is read.
    /// </summary>
    internal class TasksIndex : Dictionary<string, TaskMainEntry>
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(TasksIndex));

        private const string IndexForm = "AldeMexTasksIndex";
        private const string IndexText = "IndexText";
        private const string IndexDate = "IndexDate";
        private const string TrialStartedAtLNTasks = "TrialStartedAtLNTasks";
        private const string DiskFilePrefix = "TasksIndex_";

        private readonly bool _useLotusCopy;
        private readonly Dictionary<string, TaskUnidEntry> _unids = new Dictionary<string, TaskUnidEntry>();
        private readonly Dictionary<string, TaskGoogleIdEntry> _googleIds = new Dictionary<string, TaskGoogleIdEntry>();

        /// <summary>The stored form of the index.</summary>
        private class Stored
        {
            public Dictionary<string, TaskUnidEntry> Unids { get; set; }
            public Dictionary<string, TaskGoogleIdEntry> GoogleIds { get; set; }
        }

        /// <summary>Notes task documents by UNID.</summary>
        public Dictionary<string, TaskUnidEntry> Unids
        {
            get { return _unids; }
        }

        /// <summary>Online tasks by id.</summary>
        public Dictionary<string, TaskGoogleIdEntry> GoogleIds
        {
            get { return _googleIds; }
        }

        /// <summary>
        /// Reads the index of the mail database and account and takes the index lock. With
        /// useLotusCopy the copy in the mail database (and the trial start kept there) is read and
        /// written too; otherwise only the data folder's. A whole sync forgets the task lists'
        /// sync windows, so every task is looked at.
        /// </summary>
        public TasksIndex(bool useLotusCopy, NotesDatabase mailDb, Settings settings, bool isWholeSync, bool isStartedManually, bool resetLockedIndex)
        {
            _useLotusCopy = useLotusCopy;
            _log.DebugFormat("Tasks index of {0} (started manually: {1}, reset lock: {2})", settings.GoogleAccount, isStartedManually, resetLockedIndex);

            DateTime lotusDate = DateTime.MinValue;
            string text = useLotusCopy ? ReadFromLotus(mailDb, settings, out lotusDate) : null;

            string diskFile = GetDiskFilePath(settings, mailDb);
            if (File.Exists(diskFile) && (string.IsNullOrEmpty(text) || File.GetLastWriteTime(diskFile) > lotusDate.AddSeconds(1)))
            {
                try
                {
                    text = File.ReadAllText(diskFile, Encoding.UTF8);
                }
                catch (Exception ex)
                {
                    _log.WarnFormat("The tasks index file {0} can't be read: {1}", diskFile, ex.Message);
                }
            }
            Load(text);

            if (isWholeSync)
                foreach (GoogleTasksGroup group in settings.TskGoogleGroups2.Values)
                    group.CopyWriteValues(new GoogleTasksGroup(group.GroupName, group.GroupId, DateTime.MinValue));

            if (resetLockedIndex)
                BaseIndex.ResetIndexLock(mailDb, settings, false);
            BaseIndex.LockIndex(mailDb, settings, false);
            _log.InfoFormat("Tasks index opened: {0} tasks, {1} online tasks", Count, _googleIds.Count);
        }

        private void Load(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            try
            {
                var stored = JsonConvert.DeserializeObject<Stored>(text);
                if (stored == null)
                    return;
                if (stored.Unids != null)
                    foreach (var pair in stored.Unids)
                    {
                        _unids[pair.Key] = pair.Value;
                        AddToMain(pair.Value.MainUnid).Unids.Add(pair.Key);
                    }
                if (stored.GoogleIds != null)
                    foreach (var pair in stored.GoogleIds)
                    {
                        _googleIds[pair.Key] = pair.Value;
                        AddToMain(pair.Value.MainUnid).GoogleIds.Add(pair.Key);
                    }
            }
            catch (Exception ex)
            {
                _log.WarnFormat("The tasks index can't be read, it starts empty: {0}", ex.Message);
                Clear();
                _unids.Clear();
                _googleIds.Clear();
            }
        }

        private TaskMainEntry AddToMain(string mainUnid)
        {
            TaskMainEntry main;
            if (!TryGetValue(mainUnid, out main))
            {
                main = new TaskMainEntry();
                Add(mainUnid, main);
            }
            return main;
        }

        /// <summary>
        /// Records a Notes task document (unid, under mainUnid) and the online tasks paired with it:
        /// googleIds with their instance dates and hashes (parallel lists, each may be null). The
        /// side says whose last sync lastModified is: the document's (Lotus), the online tasks'
        /// (Google), or nobody's (NotSet). An empty groupId keeps the known one.
        /// </summary>
        public void AddEntry(DocType side, string mainUnid, string unid, List<string> googleIds, List<DateTime> instDates,
            List<string> hashes, string groupId, DateTime lastModified)
        {
            if (string.IsNullOrEmpty(mainUnid))
                return;
            TaskMainEntry main = AddToMain(mainUnid);

            if (!string.IsNullOrEmpty(unid))
            {
                TaskUnidEntry entry;
                if (!_unids.TryGetValue(unid, out entry))
                {
                    entry = new TaskUnidEntry { MainUnid = mainUnid, GroupId = groupId };
                    _unids.Add(unid, entry);
                }
                MoveTo(main, mainUnid, entry.MainUnid, m => m.Unids, unid);
                entry.MainUnid = mainUnid;
                if (!string.IsNullOrEmpty(groupId))
                    entry.GroupId = groupId;
                if (side == DocType.Lotus)
                    entry.LastSync = lastModified;
            }

            if (googleIds == null)
                return;
            for (int i = 0; i < googleIds.Count; i++)
            {
                string id = googleIds[i];
                if (string.IsNullOrEmpty(id))
                    continue;
                TaskGoogleIdEntry entry;
                if (!_googleIds.TryGetValue(id, out entry))
                {
                    entry = new TaskGoogleIdEntry { MainUnid = mainUnid, GroupId = groupId };
                    _googleIds.Add(id, entry);
                }
                MoveTo(main, mainUnid, entry.MainUnid, m => m.GoogleIds, id);
                entry.MainUnid = mainUnid;
                if (!string.IsNullOrEmpty(unid))
                    entry.Unid = unid;
                if (instDates != null && i < instDates.Count)
                    entry.InstDate = instDates[i];
                if (hashes != null && i < hashes.Count)
                    entry.TaskHash = hashes[i];
                if (!string.IsNullOrEmpty(groupId))
                    entry.GroupId = groupId;
                if (side == DocType.Google)
                    entry.LastSync = lastModified;
            }
        }

        /// <summary>Puts the id into the list of main (leaving the one of its former main).</summary>
        private void MoveTo(TaskMainEntry main, string mainUnid, string formerMainUnid, Func<TaskMainEntry, List<string>> list, string id)
        {
            TaskMainEntry former;
            if (formerMainUnid != mainUnid && formerMainUnid != null && TryGetValue(formerMainUnid, out former))
            {
                list(former).Remove(id);
                DropIfEmpty(formerMainUnid);
            }
            if (!list(main).Contains(id))
                list(main).Add(id);
        }

        private void DropIfEmpty(string mainUnid)
        {
            TaskMainEntry main;
            if (TryGetValue(mainUnid, out main) && main.Unids.Count == 0 && main.GoogleIds.Count == 0)
                Remove(mainUnid);
        }

        /// <summary>The online tasks of the main task (a new list; empty when none).</summary>
        public List<string> GetGoogleTaskIdsByMainUnid(string mainUnid)
        {
            TaskMainEntry main;
            return mainUnid != null && TryGetValue(mainUnid, out main) ? new List<string>(main.GoogleIds) : new List<string>();
        }

        /// <summary>The task list of the document; null when unknown.</summary>
        public string GetGroupIdByUnid(string unid)
        {
            TaskUnidEntry entry;
            return unid != null && _unids.TryGetValue(unid, out entry) ? entry.GroupId : null;
        }

        /// <summary>The instance date of the online task; MinValue when unknown or not repeating.</summary>
        public DateTime GetInstDateByGoogleId(string id)
        {
            TaskGoogleIdEntry entry;
            return id != null && _googleIds.TryGetValue(id, out entry) ? entry.InstDate : DateTime.MinValue;
        }

        /// <summary>The last sync of a document (Lotus, by UNID) or online task (Google, by id); MinValue when never.</summary>
        public DateTime GetLastSyncTime(DocType side, string id)
        {
            if (id == null)
                return DateTime.MinValue;
            if (side == DocType.Lotus)
            {
                TaskUnidEntry entry;
                return _unids.TryGetValue(id, out entry) ? entry.LastSync : DateTime.MinValue;
            }
            TaskGoogleIdEntry gEntry;
            return side == DocType.Google && _googleIds.TryGetValue(id, out gEntry) ? gEntry.LastSync : DateTime.MinValue;
        }

        /// <summary>The main Notes task of the online task; null when unknown.</summary>
        public string GetMainUnidByTaskId(string id)
        {
            TaskGoogleIdEntry entry;
            return id != null && _googleIds.TryGetValue(id, out entry) ? entry.MainUnid : null;
        }

        /// <summary>The Notes task document of the online task; null when unknown.</summary>
        public string GetUnidByTaskId(string id)
        {
            TaskGoogleIdEntry entry;
            return id != null && _googleIds.TryGetValue(id, out entry) ? entry.Unid : null;
        }

        /// <summary>
        /// Forgets the online task. With withUnid (the pair was removed on one side) its Notes
        /// document is forgotten too, when no other online task is paired with it. A main task left
        /// without online tasks is forgotten with its documents.
        /// </summary>
        public void RemoveGoogleId(string id, bool withUnid = false)
        {
            TaskGoogleIdEntry entry;
            if (id == null || !_googleIds.TryGetValue(id, out entry))
                return;
            _googleIds.Remove(id);
            TaskMainEntry main;
            if (entry.MainUnid == null || !TryGetValue(entry.MainUnid, out main))
                return;
            main.GoogleIds.Remove(id);
            if (withUnid && entry.Unid != null && !main.GoogleIds.Exists(g => _googleIds[g].Unid == entry.Unid))
            {
                main.Unids.Remove(entry.Unid);
                _unids.Remove(entry.Unid);
            }
            if (main.GoogleIds.Count == 0)
                RemoveMainUnid(entry.MainUnid);
        }

        /// <summary>Forgets the online tasks of that instance of the main task.</summary>
        public void RemoveInstanceDate(string mainUnid, DateTime instDate)
        {
            foreach (string id in GetGoogleTaskIdsByMainUnid(mainUnid))
                if (_googleIds[id].InstDate.Date == instDate.Date)
                    RemoveGoogleId(id);
        }

        /// <summary>Forgets the main task, its documents and its online tasks.</summary>
        public void RemoveMainUnid(string mainUnid)
        {
            TaskMainEntry main;
            if (mainUnid == null || !TryGetValue(mainUnid, out main))
                return;
            foreach (string unid in main.Unids)
                _unids.Remove(unid);
            foreach (string id in main.GoogleIds)
                _googleIds.Remove(id);
            Remove(mainUnid);
        }

        /// <summary>Writes the index to the data folder; a failure is only logged.</summary>
        public void SaveIndexToDisk(Settings settings, NotesDatabase mailDb)
        {
            string file = GetDiskFilePath(settings, mailDb);
            try
            {
                File.WriteAllText(file, Serialize(), new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                _log.WarnFormat("The tasks index file {0} can't be written: {1}", file, ex.Message);
            }
        }

        /// <summary>
        /// Saves the index at the end of a run and releases the lock. After a successful run the
        /// task lists' sync windows become this run's: from its start on each side's clock
        /// (lotusStart, googleStart) for its duration; the next run looks at what changed since.
        /// </summary>
        public void Save(Settings settings, NotesDatabase mailDb, DateTime lotusStart, DateTime googleStart, TimeSpan duration, bool success)
        {
            if (success)
                foreach (GoogleTasksGroup group in settings.TskGoogleGroups2.Values)
                {
                    group.LotusTimeStart = lotusStart;
                    group.LotusTimeFinish = lotusStart + duration;
                    group.GoogleTimeStart = googleStart;
                    group.GoogleTimeFinish = googleStart + duration;
                }

            SaveIndexToDisk(settings, mailDb);
            if (_useLotusCopy)
                SaveToLotus(mailDb, settings);
            BaseIndex.UnlockIndex(mailDb, settings, false);
        }

        private string Serialize()
        {
            return JsonConvert.SerializeObject(new Stored { Unids = _unids, GoogleIds = _googleIds });
        }

        private static string GetDiskFilePath(Settings settings, NotesDatabase mailDb)
        {
            return Path.Combine(Settings.GetDataFolder(), DiskFilePrefix + StringUtils.GetHashStr(settings.GoogleAccount + mailDb.ReplicaID, true) + ".json");
        }

        /// <summary>
        /// The index text of the profile document (null when there is none) and its date; fills
        /// settings.TrialStartedAtLNTasks, which a new document takes from the settings' trial start.
        /// </summary>
        private static string ReadFromLotus(NotesDatabase mailDb, Settings settings, out DateTime date)
        {
            date = DateTime.MinValue;
            if (!LotusHelper.CanWritePublicDocs(mailDb))
                return null;
            string text = null;
            using (NotesDocument idx = mailDb.GetProfileDocument(IndexForm, settings.GoogleAccount))
            {
                if (idx == null)
                    return null;
                if (idx.HasItem(IndexText))
                    using (NotesItem item = idx.GetFirstItem(IndexText))
                    using (var reader = new ItemReader(item))
                        text = reader.ReadText();
                List<DateTime> dates = LotusHelper.GetDatesField(idx, IndexDate);
                if (dates != null)
                    date = dates[0];
                List<DateTime> trial = LotusHelper.GetDatesField(idx, TrialStartedAtLNTasks);
                settings.TrialStartedAtLNTasks = trial != null ? trial[0]
                    : settings.TrialStartedAt != DateTime.MinValue ? settings.TrialStartedAt : DateTime.Now;
            }
            return text;
        }

        private void SaveToLotus(NotesDatabase mailDb, Settings settings)
        {
            if (!LotusHelper.CanWritePublicDocs(mailDb))
                return;
            try
            {
                using (NotesDocument idx = mailDb.GetProfileDocument(IndexForm, settings.GoogleAccount))
                {
                    if (idx == null)
                        return;
                    LotusHelper.RemoveItemIfExist(idx, IndexText);
                    using (NotesRichTextItem item = idx.CreateRichTextItem(IndexText))
                        LotusHelper.WriteStringToRtf(Serialize(), item);
                    LotusHelper.ReplaceItemValue(idx, IndexDate, DateTime.Now);
                    if (settings.TrialStartedAtLNTasks.HasValue)
                        LotusHelper.ReplaceItemValue(idx, TrialStartedAtLNTasks, settings.TrialStartedAtLNTasks.Value);
                    idx.Save(true, false, true);
                }
            }
            catch (Exception ex)
            {
                _log.WarnFormat("The tasks index can't be saved in the mail database: {0}", ex.Message);
                _log.Debug(ex.ToString());
            }
        }
    }
}
