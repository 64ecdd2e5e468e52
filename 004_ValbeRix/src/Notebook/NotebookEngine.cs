/*
 * Runs a two-way sync between notebook documents in a local Lotus Notes database and files on
 * Google Drive, once per Synchronize call. Synchronize opens the database and index and collects
 * Drive files under the main folder, plus every file already in the index, into _allGoogleDocs. It
 * then walks the Lotus journal view, deciding for each document whether to sync, create or delete,
 * and then handles Drive files that have no live Lotus counterpart. The sets _allLotusDocs and
 * _allGoogleDocs filled by the earlier passes drive the later deletion checks and the index
 * cleanup, so the passes must run in this order. Each run stores its start and end times in the
 * index, and the next run reads them back to detect changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeRix.Google.GCal;
using ValbeRix.Google.Service;
using ValbeRix.Lotus;
using Google.Apis.Drive.v2;
using Google.Apis.Requests;
using Google.Apis.Services;

namespace ValbeRix.Notebook
{
    class NotebookEngine
    {
        private readonly AldeMexMain _aldeMexMain;
        private readonly BaseClientService.Initializer _initiator;
        private readonly Settings _settings;
        /// <summary>
        /// Set at the start of Synchronize and read by CheckCancellationAndLockIndex, so that
        /// method only works during a run.
        /// </summary>
        ValbeRix.Domino.NotesDatabase _localNbDb;
        private readonly UpdateStatusFunc _updateFunc;
        private readonly ProgressInfo _infoDocs;
        private readonly bool _isWholeSyncNoteEntries;
        private readonly bool _isStartedManually;
        private readonly bool _resetLockedIndex;
        /// <summary>
        /// An empty placeholder that Synchronize replaces with the loaded index; the index
        /// enumerates pairs of Drive file id (key) and Lotus UNID (value).
        /// </summary>
        private NotebookIndex _index = new NotebookIndex();
        /// <summary>
        /// Drive files found this run, keyed by file id; filled during folder discovery and passed
        /// to NotebookSynchronizer.
        /// </summary>
        private readonly Dictionary<string, GoogleNbEntry> _allGoogleDocs = new Dictionary<string, GoogleNbEntry>();
        private readonly Dictionary<string, string> _allGoogleDocsVersions = new Dictionary<string, string>();
        /// <summary>
        /// UNIDs of the JournalEntry and CleanSheet documents seen in the Lotus view this run, used
        /// to detect documents deleted on the Lotus side.
        /// </summary>
        private readonly List<string> _allLotusDocs = new List<string>();
        private FoldersEngine _folders;
        private NotebookSynchronizer _sync;
        private DriveService _driveService;
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(NotebookEngine));

        public NotebookEngine(
            AldeMexMain aldeMexMain,
            BaseClientService.Initializer initiator,
            Settings settings,
            UpdateStatusFunc updateFunc,
            ProgressInfo infoDocs,
            bool isWholeSyncNoteEntries,
            bool isStartedManually,
            bool resetLockedIndex
            )
        {
            _aldeMexMain = aldeMexMain;
            _initiator = initiator;
            _settings = settings;
            _updateFunc = updateFunc;
            _infoDocs = infoDocs;
            _isWholeSyncNoteEntries = isWholeSyncNoteEntries;
            _isStartedManually = isStartedManually;
            _resetLockedIndex = resetLockedIndex;
        }

        /// <summary>
        /// Returns Ok, Cancelled (stop requested) or ErrorWhileSync (any other exception), while a
        /// LicenseException propagates to the caller.
        /// </summary>
        public AldeMexMain.Status Synchronize()
        {
            _log.InfoFormat(Lang.Log_NbEngStarted);

            if(_updateFunc != null) _updateFunc(OperationType.NotebookSync, 0.1f, null, null, null, _infoDocs);
            var ret = AldeMexMain.Status.Ok;
            using (var localNbDb = LotusHelper.GetNotebookDatabase(_settings))
            {
                _localNbDb = localNbDb;
                _log.DebugFormat(Lang.Log_NbEngLnDb, localNbDb.Server, localNbDb.FilePath);
                var dtStartSync = DateTime.Now;

                DateTime dtStartLotus, dtStartGoogle;
                // The Google-side current time arrives through the out parameter; it is made local
                // here and turned back into UTC in SetSyncTime.
                TimeZoneHelper.Init(_initiator, new global::Google.Apis.Calendar.v3.CalendarService(_initiator), null, _settings, out dtStartGoogle);
                dtStartGoogle = dtStartGoogle.ToLocalTime();

                _index = new NotebookIndex(localNbDb, _settings, _isWholeSyncNoteEntries, _isStartedManually, _resetLockedIndex);
                CheckCancellationAndLockIndex();
                Trial.Check(_settings);

                // Cleared in the catch block, so a failed or cancelled run still calls _index.Save
                // but passes false.
                var saveIndex = true;
                if (_updateFunc != null) _updateFunc(OperationType.NotebookSync, 0.2f, null, null, null, _infoDocs);
                try
                {
                    // The temporary document serves only to read its Created stamp, which gives
                    // the Lotus side's own clock at the start of the run.
                    using (var doc = localNbDb.CreateDocument())
                    {
                        dtStartLotus = doc.Created;
                    }
                    CheckCancellationAndLockIndex();

                    _driveService = GoogleAuthHelper.GetDriveService(_settings, _initiator);
                    _folders = new FoldersEngine(_aldeMexMain, _driveService, _settings);

                    FindAllGoogleDocsInLotusFolders(0.2f, 0.4f);

                    // Created only after discovery, because it receives the already filled
                    // _allLotusDocs and _allGoogleDocs collections.
                    _sync = new NotebookSynchronizer(_index, localNbDb, _settings, _infoDocs, this, _driveService, _folders, _allLotusDocs, _allGoogleDocs);
                    _sync.Init();
                    _log.Debug("NotebookEngine.ctr/SyncLotusUnprDocs");
                    SyncLotusUnprDocs(localNbDb, 0.4f, 0.7f);
                    _log.Debug("NotebookEngine.ctr/SyncGoogleUnprDocs");
                    SyncGoogleUnprDocs(0.7f, 0.9f);

                    // Must follow both passes, since it removes entries that neither pass saw.
                    ClearIndex();

                    if (_updateFunc != null) _updateFunc(OperationType.NotebookSync, 0.95f, null, null, null, _infoDocs);

                    // Reached only when every step succeeded, so a failed run keeps the previous
                    // sync window.
                    SetSyncTime(dtStartSync, dtStartLotus, dtStartGoogle);
                }
                catch (Exception ex)
                {
                    saveIndex = false;
                    // Rethrowing skips the index save and the summary below, because they come
                    // after the try statement.
                    if (ex is LicenseException) throw;
                    if (ex is CancelException)
                    {
                        ret = AldeMexMain.Status.Cancelled;
                        _log.InfoFormat(ex.Message);
                    }
                    else
                    {
                        ret = AldeMexMain.Status.ErrorWhileSync;
                        _log.ErrorFormat(Lang.Log_NotebookEngineCantSync, ex.Message + (ex.InnerException == null ? "" : ", Inner: " + ex.InnerException.Message));
                        _log.Debug(ex.ToString());
                    }
                }
                finally
                {
                    ExportHandler.Dispose();
                }

                _index.Save(localNbDb, _settings, saveIndex);
                _log.InfoFormat(Lang.Log_NbEngContacts, _infoDocs.GetSummary());
                if (_updateFunc != null) _updateFunc(OperationType.NotebookSync, 1f, null, null, null, _infoDocs);
            }
            return ret;
        }

        /// <summary>
        /// Called between steps and for each document, so a stop request ends the run quickly with
        /// a CancelException that Synchronize reports as Cancelled; each call also repeats the
        /// index lock call.
        /// </summary>
        private void CheckCancellationAndLockIndex()
        {
            if (_aldeMexMain.IsStopped) throw new CancelException();
            BaseIndex.LockIndex(_localNbDb, _settings, false);
        }
        /// <summary>
        /// The run's duration is measured on the local clock and added to each side's own start
        /// time. For example, a local run from 10:00 to 10:05 with a Lotus start of 09:58:30 UTC
        /// stores a Lotus window of 09:58:30 to 10:03:30.
        /// </summary>
        private void SetSyncTime(DateTime thisLocalStartTime, DateTime dtStartLotus, DateTime dtStartGoogle)
        {
            dtStartLotus = dtStartLotus.ToUniversalTime();
            dtStartGoogle = dtStartGoogle.ToUniversalTime();
            TimeSpan ts = DateTime.Now - thisLocalStartTime;
            DateTime dtEndLotus = dtStartLotus + ts;
            DateTime dtEndGoogle = dtStartGoogle + ts;
            _index.SyncTimes.Clear();
            _index.SyncTimes.Add(DocType.Lotus, new KeyValuePair<DateTime, DateTime>(dtStartLotus, dtEndLotus));
            _index.SyncTimes.Add(DocType.Google, new KeyValuePair<DateTime, DateTime>(dtStartGoogle, dtEndGoogle));
        }

        private void FindAllGoogleDocsInLotusFolders(float progressFrom, float progressTo)
        {
            // Returning here leaves _allGoogleDocs empty, and the Lotus pass then treats the Drive
            // side of every indexed document as gone.
            if (_folders.MainFolder == null) return;
            if (_updateFunc != null) _updateFunc(OperationType.NotebookSync, progressFrom, null, null, null, _infoDocs);
            List<string> processedFolers = new List<string>();
            List<string> foundChilds = new List<string>();
            // Modified dates from a full file listing, used below to raise each fetched file's
            // LastViewedByMeDate.
            var fileChangeDates = FindEditedDates(_driveService);

            FindDocsInFolder(_folders.MainFolder, processedFolers, foundChilds);
            var requestBatch = new BatchRequest(_driveService);
            // Indexed file ids are fetched as well, so a file that moved out of the folder tree is
            // still found.
            foreach (var indexEntry in _index)
            {
                if (!foundChilds.Contains(indexEntry.Key)) foundChilds.Add(indexEntry.Key);
            }
            var retrieveFailed = false;
            for(int i = 0; i < foundChilds.Count; i++)
            {
                var fileId = foundChilds[i];
                requestBatch.Queue<global::Google.Apis.Drive.v2.Data.File>(
                    _driveService.Files.Get(fileId),
                    (respFile, error, index, message) =>
                    {
                        if (error != null)
                        {
                            // A notFound 404 is ignored, which leaves the file out of
                            // _allGoogleDocs; its Lotus partner is then handled as deleted on
                            // Drive.
                            if (error.Code == 404
                                && error.Errors.Count > 0
                                && string.Compare(error.Errors[0].Reason, "notFound", true) == 0
                                )
                            {
                            }
                            else
                            {
                                _log.WarnFormat("Can't retrieve file (ID: {0}): {1} ({2})", fileId, error.Message, error.Code);
                                retrieveFailed = true;
                            }
                        }
                        else
                        {
                            // Trashed files are skipped. An id can occur twice in foundChilds when
                            // a file sits in two folders, and the ContainsKey check keeps only the
                            // first.
                            if (
                                !(respFile.Labels.Trashed.HasValue && respFile.Labels.Trashed.Value)
                                && !_allGoogleDocs.ContainsKey(respFile.Id)
                                )
                            {
                                if (fileChangeDates.ContainsKey(respFile.Id))
                                {
                                    // The stored date is raised to the listed modified date when
                                    // it is missing or earlier.
                                    if (!respFile.LastViewedByMeDate.HasValue || respFile.LastViewedByMeDate < fileChangeDates[respFile.Id])
                                        respFile.LastViewedByMeDate = fileChangeDates[respFile.Id];
                                }
                                _allGoogleDocs.Add(respFile.Id, new GoogleNbEntry(respFile, _index, _settings, _folders, _driveService, false));
                            }
                        }
                    });
                // && binds tighter than ||, so a batch is sent at i = 29, 58, 87… and at the last
                // index. With 40 ids, batches hold ids 0–29 (30 requests) and 30–39 (10 requests).
                if (i > 0 && i % 29 == 0 || i >= foundChilds.Count - 1)
                {
                    _log.DebugFormat("Finding all docs in batch: {0}", requestBatch.Count);
                    // The callbacks run during this wait, so retrieveFailed and _allGoogleDocs are
                    // up to date when the next line checks them.
                    requestBatch.ExecuteAsync().Wait();
                    if (retrieveFailed) throw new Exception("Can't retrieve all files from the drive.");
                    _log.DebugFormat("Batch complete.");
                    requestBatch = new BatchRequest(_driveService);
                    System.Threading.Thread.Sleep(100);
                }
                if (_updateFunc != null) _updateFunc(OperationType.NotebookSync, (progressFrom + (progressTo - progressFrom) / foundChilds.Count * i), null, null, null, _infoDocs);
            }
            if (_updateFunc != null) _updateFunc(OperationType.NotebookSync, progressTo, null, null, null, _infoDocs);
        }

        /// <summary>
        /// Depth-first: child folders are walked first, then the folder's own non-folder,
        /// non-trashed children are read page by page and their ids appended to foundChilds.
        /// </summary>
        private void FindDocsInFolder(NotebookFolder folder, List<string> processedFolers, List<string> foundChilds)
        {
            // The processed list stops a folder that can be reached by two paths from being read
            // twice, and also stops endless recursion if folders refer to each other.
            if (processedFolers.Contains(folder.Id)) return;
            processedFolers.Add(folder.Id);
            foreach (var ch in folder.ChildFolders) FindDocsInFolder(ch.Value, processedFolers, foundChilds);
            // add all docs
            var doListRequest = _driveService.Children.List(folder.Id);
            // The Drive v2 query leaves out subfolders (handled through ChildFolders) and trashed
            // items.
            doListRequest.Q = "mimeType!='application/vnd.google-apps.folder' and trashed!=true";
            string pageToken = null;
            var cnt = 0;
            var docsCnt = 0;
            try
            {
                do
                {
                    cnt++;
                    doListRequest.PageToken = pageToken;
                    _log.DebugFormat("Finding docs in folder {0}.", RijndaelHelper.Encrypt(folder.Title + " " + folder.Id));
                    var docs = doListRequest.ExecuteAsync().Result;
                    _log.DebugFormat("Found docs: {0}", docs.Items.Count);
                    pageToken = docs.NextPageToken;
                    foreach (var item in docs.Items)
                    {
                        docsCnt++;
                        if(!_allGoogleDocs.ContainsKey(item.Id)) foundChilds.Add(item.Id);
                    }
                    System.Threading.Thread.Sleep(100);
                } while (!string.IsNullOrWhiteSpace(pageToken));
            }
            catch (Exception)
            {
                // Logs how far paging got and the folder path for diagnosis, then rethrows
                // unchanged.
                var folderPath = string.Join("/", folder.ParentFolderIds) + "/" + folder.Folder.Title;
                _log.DebugFormat("Reqs: {0}. FoundDocs: {1}. All docs cnt: {2}. Folder: {3}", cnt, docsCnt, _allGoogleDocs.Count, folderPath);
                throw;
            }
        }

        /// <summary>
        /// Pages through every file the Drive listing returns, 200 at a time, fetching only id and
        /// modifiedDate, and maps each id to its modified date.
        /// </summary>
        private static Dictionary<string, DateTime> FindEditedDates(DriveService driveService)
        {
            var filesReq = driveService.Files.List();
            filesReq.Fields = "items(id,modifiedDate),nextPageToken";
            filesReq.MaxResults = 200;
            Dictionary<string, DateTime> ret = new Dictionary<string, DateTime>();
            string nextPgToken = null;
            do
            {
                filesReq.PageToken = nextPgToken;
                _log.DebugFormat("Executing request: {0}", filesReq.CreateRequest().RequestUri);
                var reqRes = filesReq.ExecuteAsync().Result;
                nextPgToken = reqRes.NextPageToken;
                _log.DebugFormat("Execution result: {0}", reqRes.Items.Count);
                foreach (var file in reqRes.Items)
                {
                    // If an id repeats across pages, its first date is kept.
                    if (!ret.ContainsKey(file.Id)) ret.Add(file.Id, file.ModifiedDate.Value);
                }
                System.Threading.Thread.Sleep(100);
            } while (!string.IsNullOrEmpty(nextPgToken));
            return ret;
        }

        /// <summary>
        /// DateTime.MinValue means there is no previous window, so every document counts as
        /// changed.
        /// </summary>
        private class SyncTimes
        {
            internal DateTime startLotusSyncTime = DateTime.MinValue;
            internal DateTime endLotusSyncTime = DateTime.MinValue;
            internal DateTime startGoogleSyncTime = DateTime.MinValue;
            internal DateTime endGoogleSyncTime = DateTime.MinValue;
        }
        private void SyncLotusUnprDocs(ValbeRix.Domino.NotesDatabase localNbDb, float progressFrom, float progressTo)
        {
            SyncTimes syncTimes = new SyncTimes();

            if (_index.SyncTimes.ContainsKey(DocType.Lotus))
            {
                syncTimes.startLotusSyncTime = _index.SyncTimes[DocType.Lotus].Key;
                syncTimes.endLotusSyncTime = _index.SyncTimes[DocType.Lotus].Value;
            }

            // The Google window is used only if the last Google start was at most 25 days ago;
            // otherwise it stays at MinValue and every linked document is resynced.
            if (_index.SyncTimes.ContainsKey(DocType.Google)
                && (DateTime.Now - _index.SyncTimes[DocType.Google].Key).TotalDays <= 25)
            {
                syncTimes.startGoogleSyncTime = _index.SyncTimes[DocType.Google].Key;
                syncTimes.endGoogleSyncTime = _index.SyncTimes[DocType.Google].Value;
            }

            // Falls back to the ($All) view when ($Journal) is absent; ProcessOneDoc filters by
            // form either way.
            using (var localView =
                localNbDb.GetView("($Journal)", false)
                ?? localNbDb.GetView("($All)", false))
            {
                if (localView == null) throw new AldemexException(Lang.Log_NotebookEngineViewAbsent, "");
                long cnt = 0;
                long totalCnt = localView.AllEntriesCount;
                localView.Refresh();
                var localViewAutoUpdate = localView.AutoUpdate;
                // Automatic view refresh is turned off while walking and restored afterwards, so
                // that edits made during the walk do not disturb the traversal.
                localView.AutoUpdate = false;
                // Documents to delete are kept until the walk ends, because removing them mid-walk
                // would break GetNextDocument.
                var docsToDel = new List<ValbeRix.Domino.NotesDocument>();
                var docsToRelease = new List<ValbeRix.Domino.NotesDocument>();
                var lotusDoc = localView.GetFirstDocument();
                while (lotusDoc != null)
                {
                    CheckCancellationAndLockIndex();
                    // Progress is reported every tenth document. The check uses the old count and
                    // the formula the new one, so the first document reports progressFrom plus one
                    // step.
                    if (cnt++ % 10 == 0)
                    {
                        if (_updateFunc != null) _updateFunc(OperationType.NotebookSync, (progressFrom + (progressTo - progressFrom) / totalCnt * cnt), null, null, null, _infoDocs);
                    }
                    ProcessOneDoc(lotusDoc, docsToRelease, docsToDel, syncTimes);
                    // The next document is fetched before the current one is released, because
                    // GetNextDocument needs it.
                    lotusDoc = localView.GetNextDocument(lotusDoc);
                    // release some docs
                    foreach (var d in docsToRelease) if (d != null) d.Dispose();
                    docsToRelease.Clear();
                }
                localView.AutoUpdate = localViewAutoUpdate;

                // Each deletion checks for cancellation first, and a document is disposed only
                // after its removal.
                while (docsToDel.Count > 0)
                {
                    CheckCancellationAndLockIndex();
                    _sync.RemoveLotusDoc(new LotusNbEntry(docsToDel[0], localNbDb, _index, _settings));
                    if (docsToDel[0] != null) docsToDel[0].Dispose();
                    docsToDel.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Decides what happens to one Lotus document. With no linked Drive id it is synced as new
        /// (googleDoc stays null); if its Drive file was not found it is queued for deletion;
        /// otherwise it is synced when either side changed since the last run.
        /// </summary>
        private void ProcessOneDoc(ValbeRix.Domino.NotesDocument lotusDoc, List<ValbeRix.Domino.NotesDocument> docsToRelease, List<ValbeRix.Domino.NotesDocument> docsToDel, SyncTimes syncTimes)
        {
            var form = Lotus.LotusHelper.GetItemValue<string>(lotusDoc, "Form", true)[0];
            // Documents of any other form are neither tracked nor synced.
            if (form == "JournalEntry"
                || form == "CleanSheet"
                )
            {
                _allLotusDocs.Add(lotusDoc.UniversalID);
                DateTime prevLotusSyncDate = _index.LotusSyncTimes.ContainsKey(lotusDoc.UniversalID)
                    ? _index.LotusSyncTimes[lotusDoc.UniversalID]
                    : DateTime.MinValue;
                GoogleNbEntry googleDoc = null;
                var unid = lotusDoc.UniversalID;
                var googleId = _index.GetGoogleIdByUnid(unid);
                var shouldDeleteDoc = false;
                var shouldSave = false;
                if (string.IsNullOrEmpty(googleId)) shouldSave = true;
                else if (!_allGoogleDocs.ContainsKey(googleId)) shouldDeleteDoc = true;
                else
                {
                    // Example: with a last Lotus window of 10:00–10:05, LastModified 10:05:00.5
                    // falls inside the one-second tolerance. It triggers a save only if it differs
                    // from the date recorded for this document, so the engine's own writes are not
                    // synced again.
                    if (lotusDoc.LastModified > syncTimes.endLotusSyncTime.AddSeconds(1) // somebody changed doc in another place
                        || lotusDoc.LastModified >= syncTimes.startLotusSyncTime && !BaseSyncManager.DatesEqual(lotusDoc.LastModified, prevLotusSyncDate)
                        ) shouldSave = true;

                    googleDoc = _allGoogleDocs[googleId];
                    DateTime prevGoogleSyncDate = _index.GoogleSyncTimes.ContainsKey(googleId)
                        ? _index.GoogleSyncTimes[googleId]
                        : DateTime.MinValue;

                    if (googleDoc.ModifiedTime > syncTimes.endGoogleSyncTime.AddSeconds(1) // somebody changed doc in another place
                        || googleDoc.ModifiedTime >= syncTimes.startGoogleSyncTime && !BaseSyncManager.DatesEqual(googleDoc.ModifiedTime, prevGoogleSyncDate)
                        ) shouldSave = true;
                    else if (googleDoc.EditedTime > syncTimes.endGoogleSyncTime.AddSeconds(1)
                        || googleDoc.EditedTime >= syncTimes.startGoogleSyncTime &&  !BaseSyncManager.DatesEqual(googleDoc.EditedTime, prevGoogleSyncDate)
                        )
                    { 
                        googleDoc.RetrieveGoogleContent(false);
                        if (googleDoc.ModifiedTime >= googleDoc.EditedTime) shouldSave = true;
                    }
                }

                if (shouldSave) _sync.SyncLotusAndGoogle(lotusDoc, googleDoc);

                if (shouldDeleteDoc) docsToDel.Add(lotusDoc);
                else docsToRelease.Add(lotusDoc);
            }
        }

        /// <summary>
        /// Indexed ids whose UNID was seen in the Lotus pass are left alone here, because that pass
        /// already handled them.
        /// </summary>
        private void SyncGoogleUnprDocs(float progressFrom, float progressTo)
        {
            long cnt = 0;
            long totalCnt = _allGoogleDocs.Count;
            // remove google docs if Lotus doc has been deleted
            foreach (var doc in _allGoogleDocs)
            {
                CheckCancellationAndLockIndex();
                if (cnt++ % 10 == 0)
                {
                    if (_updateFunc != null) _updateFunc(OperationType.NotebookSync, (progressFrom + (progressTo - progressFrom) / totalCnt * cnt), null, null, null, _infoDocs);
                }

                // A Drive file with no index entry is new, so it is synced with no Lotus document.
                if (!_index.ContainsKey(doc.Key))
                {
                    _sync.SyncLotusAndGoogle((ValbeRix.Domino.NotesDocument)null, doc.Value);
                }
                else if (!_allLotusDocs.Contains(_index[doc.Key]))
                {
                    //Lotus doc doesn't exist
                    _sync.RemoveGoogleDoc(doc.Value);
                }
            }
        }

        /// <summary>
        /// Drops index entries whose Lotus UNID and Drive id were both absent this run; the keys
        /// are collected first, so removal doesn't happen while the index is being enumerated.
        /// </summary>
        private void ClearIndex()
        {
            List<string> toDelete = new List<string>();
            foreach (var ie in _index)
            {
                if (!_allLotusDocs.Contains(ie.Value) && !_allGoogleDocs.ContainsKey(ie.Key)) toDelete.Add(ie.Key);
            }
            foreach (var k in toDelete) _index.RemoveId(k);
        }
    }
}
