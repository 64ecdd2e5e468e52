using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using ValbeRix.Domino;
using log4net;

namespace ValbeRix.Notebook
{
    /// <summary>
    /// The notebook sync index: Drive file id to Notes UNID, with the last sync stamp of each side,
    /// the content hash and the folders (folder id to category) of each Drive file, and the time
    /// window of the last run on each side. It is kept as XML in a profile document of the notebook
    /// database (with the trial start, TrialStartedAtLNNotebook) when the user may write public
    /// documents, and in a file of the data folder; the newer copy is loaded.
    /// </summary>
    internal class NotebookIndex : BaseIndex
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(NotebookIndex));

        internal const string IndexForm = "AldeMexNotebookIndex";
        internal const string IndexText = "IndexText";
        internal const string IndexDate = "IndexDate";
        internal const string TrialStartedAtLNNotebook = "TrialStartedAtLNNotebook";
        internal const string IndexFilePrefix = "NotebookIndex_";
        internal const string IndexFileExt = ".xml";

        private readonly Dictionary<string, DateTime> _lotusSyncTimes = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, DateTime> _googleSyncTimes = new Dictionary<string, DateTime>();
        // Stamps written during a run; merged into the maps above when the index is saved, so this
        // run's own writes don't change its decisions.
        private readonly Dictionary<string, DateTime> _lotusNewSyncTimes = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, DateTime> _googleNewSyncTimes = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, DocType> _createdFrom = new Dictionary<string, DocType>();
        private readonly Dictionary<string, string> _contentHashes = new Dictionary<string, string>();
        private readonly Dictionary<string, BaseIndex> _docFolders = new Dictionary<string, BaseIndex>();
        private Dictionary<DocType, KeyValuePair<DateTime, DateTime>> _syncTimes = new Dictionary<DocType, KeyValuePair<DateTime, DateTime>>();
        // The windows as loaded; saved again when this run's are not to be kept.
        private Dictionary<DocType, KeyValuePair<DateTime, DateTime>> _storedSyncTimes = new Dictionary<DocType, KeyValuePair<DateTime, DateTime>>();

        public NotebookIndex()
        {
        }

        /// <summary>
        /// Loads the index of the account and the database. A whole sync starts without the last
        /// run's windows, so every paired entry is compared again; resetLockedIndex first drops the
        /// index lock whoever holds it.
        /// </summary>
        public NotebookIndex(NotesDatabase db, Settings settings, bool isWholeSync, bool isStartedManually, bool resetLockedIndex)
        {
            if (resetLockedIndex)
                ResetIndexLock(db, settings, false);

            DateTime lotusDate;
            string text = GetIndexFromLotus(db, settings, out lotusDate);
            string path = GetDiskFilePath(settings, db);
            if (File.Exists(path) && (string.IsNullOrEmpty(text) || File.GetLastWriteTime(path) > lotusDate.AddSeconds(1)))
            {
                try
                {
                    text = Encoding.UTF8.GetString(File.ReadAllBytes(path));
                }
                catch (Exception ex)
                {
                    _log.WarnFormat("The notebook index file can't be read: {0}", ex.Message);
                }
            }

            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    ReadXml(text);
                }
                catch (Exception ex)
                {
                    _log.WarnFormat("The notebook index can't be read, starting with an empty one: {0}", ex.Message);
                    Clear();
                    _lotusSyncTimes.Clear();
                    _googleSyncTimes.Clear();
                    _createdFrom.Clear();
                    _contentHashes.Clear();
                    _docFolders.Clear();
                    _syncTimes.Clear();
                }
            }
            _storedSyncTimes = new Dictionary<DocType, KeyValuePair<DateTime, DateTime>>(_syncTimes);
            if (isWholeSync)
                _syncTimes.Clear();
            _log.InfoFormat("Notebook index opened: {0} pairs (whole sync: {1}, started manually: {2}).", Count, isWholeSync, isStartedManually);
        }

        /// <summary>Last sync stamp of each Notes document (UNID).</summary>
        public Dictionary<string, DateTime> LotusSyncTimes
        {
            get { return _lotusSyncTimes; }
        }

        /// <summary>Last sync stamp of each Drive file (id).</summary>
        public Dictionary<string, DateTime> GoogleSyncTimes
        {
            get { return _googleSyncTimes; }
        }

        /// <summary>Start and end of the last run on each side (UTC).</summary>
        public Dictionary<DocType, KeyValuePair<DateTime, DateTime>> SyncTimes
        {
            get { return _syncTimes; }
            set { _syncTimes = value; }
        }

        /// <summary>Pairs the Drive file with the Notes document; createdFrom is the side the pair was made from.</summary>
        public void AddPair(string id, string unid, DocType createdFrom)
        {
            this[id] = unid;
            _createdFrom[id] = createdFrom;
        }

        /// <summary>The Drive file id paired with the UNID; null when there is none.</summary>
        public string GetGoogleIdByUnid(string unid)
        {
            foreach (var pair in this)
            {
                if (pair.Value == unid)
                    return pair.Key;
            }
            return null;
        }

        /// <summary>Drops the pair of the Drive file and what is kept for both of its documents.</summary>
        public void RemoveId(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;
            string unid;
            if (TryGetValue(id, out unid) && !string.IsNullOrEmpty(unid))
            {
                _lotusSyncTimes.Remove(unid);
                _lotusNewSyncTimes.Remove(unid);
            }
            Remove(id);
            _googleSyncTimes.Remove(id);
            _googleNewSyncTimes.Remove(id);
            _createdFrom.Remove(id);
            _contentHashes.Remove(id);
            _docFolders.Remove(id);
        }

        /// <summary>Drops the pairs of the Notes document.</summary>
        public void RemoveUnid(string unid)
        {
            if (string.IsNullOrEmpty(unid))
                return;
            var ids = new List<string>();
            foreach (var pair in this)
            {
                if (pair.Value == unid)
                    ids.Add(pair.Key);
            }
            foreach (var id in ids)
                RemoveId(id);
            _lotusSyncTimes.Remove(unid);
            _lotusNewSyncTimes.Remove(unid);
        }

        /// <summary>Records the stamp a sync gave the Notes document (taken into account from the next run on when isNew).</summary>
        public void ReplaceLotusSyncTime(string unid, DateTime lastModified, bool isNew)
        {
            ReplaceSyncTime(isNew ? _lotusNewSyncTimes : _lotusSyncTimes, unid, lastModified);
        }

        /// <summary>Records the stamp a sync gave the Drive file (taken into account from the next run on when isNew).</summary>
        public void ReplaceGoogleSyncTime(string id, DateTime modified, bool isNew)
        {
            ReplaceSyncTime(isNew ? _googleNewSyncTimes : _googleSyncTimes, id, modified);
        }

        private static void ReplaceSyncTime(Dictionary<string, DateTime> times, string key, DateTime time)
        {
            if (string.IsNullOrEmpty(key))
                return;
            times[key] = time;
        }

        /// <summary>Hash of the Drive file's content when it was last read; null when unknown.</summary>
        public string GetContentHash(string id)
        {
            string hash;
            return _contentHashes.TryGetValue(id, out hash) ? hash : null;
        }

        public void SetContentHash(string id, string hash)
        {
            _contentHashes[id] = hash;
        }

        /// <summary>The folders (folder id to category) the Drive file was in at the last run; never null.</summary>
        public BaseIndex GetDocFolders(string id)
        {
            BaseIndex folders;
            return _docFolders.TryGetValue(id, out folders) ? folders : new BaseIndex();
        }

        public void SetDocFolders(string id, BaseIndex folders)
        {
            _docFolders[id] = folders;
        }

        /// <summary>
        /// Writes the index to the data folder and to the database's profile document, then releases
        /// the index lock the run took. keepThisRunsChanges false (after an error or a stop) keeps the windows of
        /// the last complete run, so the next run compares everything changed since then; the pairs
        /// made in this run are kept either way.
        /// </summary>
        public void Save(NotesDatabase db, Settings settings, bool keepThisRunsChanges)
        {
            MergeNewSyncTimes();
            var windows = keepThisRunsChanges ? _syncTimes : _storedSyncTimes;
            string xml = WriteXml(windows);

            try
            {
                string path = GetDiskFilePath(settings, db);
                File.WriteAllBytes(path, Encoding.UTF8.GetBytes(xml));
            }
            catch (Exception ex)
            {
                _log.WarnFormat("The notebook index file can't be written: {0}", ex.Message);
            }

            if (LotusHelper.CanWritePublicDocs(db))
            {
                try
                {
                    using (NotesDocument idx = db.GetProfileDocument(IndexForm, settings.GoogleAccount))
                    {
                        LotusHelper.ReplaceRtfField(idx, IndexText, xml);
                        LotusHelper.ReplaceItemValue(idx, IndexDate, DateTime.Now);
                        if (settings.TrialStartedAtLNNotebook.HasValue)
                            LotusHelper.ReplaceItemValue(idx, TrialStartedAtLNNotebook, settings.TrialStartedAtLNNotebook.Value);
                        idx.Save(true, false, true);
                    }
                }
                catch (Exception ex)
                {
                    _log.WarnFormat("The notebook index can't be saved in the database: {0}", ex.Message);
                }
            }

            try
            {
                UnlockIndex(db, settings, false);
            }
            catch (Exception ex)
            {
                _log.WarnFormat("The notebook index can't be unlocked: {0}", ex.Message);
            }
        }

        private void MergeNewSyncTimes()
        {
            foreach (var t in _lotusNewSyncTimes)
                _lotusSyncTimes[t.Key] = t.Value;
            foreach (var t in _googleNewSyncTimes)
                _googleSyncTimes[t.Key] = t.Value;
            _lotusNewSyncTimes.Clear();
            _googleNewSyncTimes.Clear();
        }

        /// <summary>
        /// The index text of the profile document and the time it was saved; reads the trial start
        /// kept there, or starts it now. Null when the user may not write public documents or there
        /// is no index yet.
        /// </summary>
        private static string GetIndexFromLotus(NotesDatabase db, Settings settings, out DateTime saveDate)
        {
            saveDate = DateTime.MinValue;
            if (!LotusHelper.CanWritePublicDocs(db))
                return null;

            string text = null;
            using (NotesDocument idx = db.GetProfileDocument(IndexForm, settings.GoogleAccount))
            {
                if (idx == null)
                    return null;
                if (idx.HasItem(IndexText))
                {
                    using (NotesItem item = idx.GetFirstItem(IndexText))
                    {
                        try
                        {
                            using (var rtf = new NotesRichTextItem(item))
                                text = rtf.GetUnformattedText();
                        }
                        catch
                        {
                            text = item.Text;
                        }
                    }
                }
                var saved = LotusHelper.GetDatesField(idx, IndexDate, false);
                if (saved != null)
                    saveDate = saved[0];
                var trial = LotusHelper.GetDatesField(idx, TrialStartedAtLNNotebook, false);
                settings.TrialStartedAtLNNotebook = trial != null ? trial[0] : DateTime.Now;
            }
            return text;
        }

        private static string GetDiskFilePath(Settings settings, NotesDatabase db)
        {
            return Path.Combine(Settings.GetDataFolder(),
                IndexFilePrefix + StringUtils.GetHashStr(settings.GoogleAccount + db.ReplicaID, true) + IndexFileExt);
        }

        #region XML

        private const string DateFormat = "o";

        private string WriteXml(Dictionary<DocType, KeyValuePair<DateTime, DateTime>> windows)
        {
            var sb = new StringBuilder();
            using (var w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = false }))
            {
                w.WriteStartElement("NotebookIndex");
                foreach (var window in windows)
                {
                    w.WriteStartElement("SyncTimes");
                    w.WriteAttributeString("side", window.Key.ToString());
                    w.WriteAttributeString("start", window.Value.Key.ToString(DateFormat, CultureInfo.InvariantCulture));
                    w.WriteAttributeString("end", window.Value.Value.ToString(DateFormat, CultureInfo.InvariantCulture));
                    w.WriteEndElement();
                }
                foreach (var pair in this)
                {
                    w.WriteStartElement("Entry");
                    w.WriteAttributeString("id", pair.Key);
                    w.WriteAttributeString("unid", pair.Value ?? "");
                    DocType from;
                    if (_createdFrom.TryGetValue(pair.Key, out from))
                        w.WriteAttributeString("createdFrom", from.ToString());
                    DateTime time;
                    if (pair.Value != null && _lotusSyncTimes.TryGetValue(pair.Value, out time))
                        w.WriteAttributeString("lotusSyncTime", time.ToString(DateFormat, CultureInfo.InvariantCulture));
                    if (_googleSyncTimes.TryGetValue(pair.Key, out time))
                        w.WriteAttributeString("googleSyncTime", time.ToString(DateFormat, CultureInfo.InvariantCulture));
                    string hash;
                    if (_contentHashes.TryGetValue(pair.Key, out hash) && hash != null)
                        w.WriteAttributeString("contentHash", hash);
                    BaseIndex folders;
                    if (_docFolders.TryGetValue(pair.Key, out folders))
                    {
                        foreach (var folder in folders)
                        {
                            w.WriteStartElement("Folder");
                            w.WriteAttributeString("id", folder.Key);
                            w.WriteAttributeString("category", folder.Value ?? "");
                            w.WriteEndElement();
                        }
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        private void ReadXml(string text)
        {
            var doc = new XmlDocument();
            doc.LoadXml(text);
            foreach (XmlElement e in doc.DocumentElement.ChildNodes)
            {
                if (e.Name == "SyncTimes")
                {
                    var side = (DocType)Enum.Parse(typeof(DocType), e.GetAttribute("side"));
                    _syncTimes[side] = new KeyValuePair<DateTime, DateTime>(ParseDate(e.GetAttribute("start")), ParseDate(e.GetAttribute("end")));
                }
                else if (e.Name == "Entry")
                {
                    string id = e.GetAttribute("id");
                    string unid = e.GetAttribute("unid");
                    this[id] = unid;
                    if (e.HasAttribute("createdFrom"))
                        _createdFrom[id] = (DocType)Enum.Parse(typeof(DocType), e.GetAttribute("createdFrom"));
                    if (e.HasAttribute("lotusSyncTime"))
                        _lotusSyncTimes[unid] = ParseDate(e.GetAttribute("lotusSyncTime"));
                    if (e.HasAttribute("googleSyncTime"))
                        _googleSyncTimes[id] = ParseDate(e.GetAttribute("googleSyncTime"));
                    if (e.HasAttribute("contentHash"))
                        _contentHashes[id] = e.GetAttribute("contentHash");
                    var folders = new BaseIndex();
                    foreach (XmlElement f in e.GetElementsByTagName("Folder"))
                        folders[f.GetAttribute("id")] = f.GetAttribute("category");
                    if (folders.Count > 0)
                        _docFolders[id] = folders;
                }
            }
        }

        private static DateTime ParseDate(string value)
        {
            return DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        #endregion
    }
}
