/*
 * Runs one two-way contact synchronization between a Lotus Notes contact database and a Google
 * contacts account, and returns Ok, Cancelled or ErrorWhileSync. Syncronize opens the database and
 * may first run a one-time overwrite of one side. It then loads the stored ContactsIndex of Google
 * Id to UNID pairs, reads changed and deleted Google contacts, walks the Notes view for changed
 * and vanished documents, and hands each case to ContactsSynchronizer and BatchProcessor. The
 * fields _googleContacts, _deletedGoogleIds, _lotusDocuments and _processedIds carry state from
 * one step to the next, so the steps must run in this order on one engine instance. Each side is
 * filtered by a time window that SaveSyncTimes writes into the index at the end of every run.
 */
using ValbeRix.Domino;
using ValbeRix.Google.Service;
using Google.Apis.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Calendar.v3;
using Google.Contacts;
using Google.GData.Client;
using Google.GData.Contacts;
using log4net;
using ValbeRix.Contacs.Lotus;


namespace ValbeRix.Contacs
{
    /// <summary>
    /// One instance drives a single synchronization run. Its collections are filled during the run
    /// and are never cleared, so a second call to Syncronize would start with the first run's state
    /// still in them.
    /// </summary>
    public class ContactsEngine
    {
        /// <summary>
        /// Polled through IsStopped by CheckStopped and LoadGoogleChanges to cancel the run between
        /// items.
        /// </summary>
        private readonly AldeMexMain _main;
        /// <summary>
        /// Assigned in Syncronize and disposed by its using block when the run ends.
        /// </summary>
        private NotesDatabase _database;
        private readonly BaseClientService.Initializer _initializer;

        public readonly Settings _settings;
        private readonly UpdateStatusFunc _updateStatus;
        private readonly bool _isWholeSync;
        /// <summary>
        /// Created in Syncronize before anything else that talks to Google, including the
        /// first-time overwrite and LoadGoogleChanges.
        /// </summary>
        private ContactsRequest _contactsRequest;
        /// <summary>
        /// These three are created in LoadGoogleChanges. They stay null until that call, so nothing
        /// that uses them may run earlier. Syncronize checks _batch for null before disposing it.
        /// </summary>
        private ContactsSynchronizer _syncProcessor;
        private BatchProcessor _batch;
        private GoogleGroupsEngine _googleGroupsEngine;
        /// <summary>
        /// Usually created in Syncronize, but the GoogleOverwrites first-time path creates its own
        /// instance earlier. The later one replaces it.
        /// </summary>
        internal LotusGroupsEngine LotusGroupsEngine;
        private readonly ProgressInfo _progressInfo;
        internal bool _isLotusR8Design;
        /// <summary>
        /// Starts empty and is replaced by the stored index unless the first-time overwrite ran.
        /// Keys are Google contact Ids and values are Notes UNIDs.
        /// </summary>
        private ContactsIndex _index = new ContactsIndex();
        /// <summary>
        /// Google contacts that changed in this run, keyed by Id. Filled by AddUnprocessedContact,
        /// and trimmed by FindLotusRemovals so that ProcessGoogleContacts skips the contacts
        /// already queued for removal.
        /// </summary>
        private readonly Dictionary<string, Contact> _googleContacts = new Dictionary<string, Contact>();
        /// <summary>
        /// The same list instance is handed to BatchProcessor and ContactsSynchronizer. This class
        /// only reads it, to skip items those classes have already handled.
        /// </summary>
        private readonly List<string> _processedIds = new List<string>();
        /// <summary>
        /// UNID of every document seen in the main view, mapped to its upper-cased LocalUserId, or
        /// null when there is none. Filled only by CollectLotusChanges and used afterwards to
        /// decide whether a paired document still exists.
        /// </summary>
        private readonly Dictionary<string, string> _lotusDocuments = new Dictionary<string, string>();
        /// <summary>
        /// Google Ids reported deleted in the feed, with each Id kept once.
        /// </summary>
        private readonly List<string> _deletedGoogleIds = new List<string>();
        private static readonly ILog Log = LogManager.GetLogger(typeof(ContactsEngine));

        public ContactsEngine(AldeMexMain aldeMexMain, BaseClientService.Initializer initiator, Settings settings,
            UpdateStatusFunc updateFunc, ProgressInfo infoContacts, bool isWholeSync)
        {
            _main = aldeMexMain;
            _initializer = initiator;
            _settings = settings;
            _updateStatus = updateFunc;
            _progressInfo = infoContacts;
            _isWholeSync = isWholeSync;
        }

        /// <summary>
        /// The progress values 0.1, 0.3, 0.6, 0.9 and 1 are reported only when a status callback
        /// was given. Exceptions raised before the try block, such as from the database access
        /// check, index loading or Trial.Check, leave this method and are not turned into a status.
        /// </summary>
        public AldeMexMain.Status Syncronize()
        {
            AldeMexMain.Status result = AldeMexMain.Status.Ok;
            Log.InfoFormat(Lang.Log_ContEngStarted);
            if (_updateStatus != null)
            {
                _updateStatus(OperationType.ContSyncContacts, 0.1f, null, _progressInfo, null, null);
            }

            AldemexDebugger debugger = new AldemexDebugger(SyncType.Types.Contacts, "Sync_Info");
            _contactsRequest = CreateContactRequest(_settings, _initializer);
            debugger += "Google Request. ";
            _database = Lotus.LotusHelper.GetContactDatabase(_settings);
            // Disposing here closes _database when the run ends, after the sync times and the
            // index have been saved through it.
            using (var notesDatabase = _database)
            {
                Log.DebugFormat(Lang.Log_ContEngLnDb + ", " + _database.ReplicaID, string.IsNullOrEmpty(_database.Server) ? "Local" : _database.Server, _database.FilePath);
                // Checked once per run and stored in _isLotusR8Design so that other code can ask whether
                // profile documents in this database carry $Revisions.
                _isLotusR8Design = HasRevisions(_database);
                // The access message is not used here. Any handling of insufficient access is left
                // to CheckDbAccess itself.
                LotusHelper.CheckDbAccess(_database, SyncType.Types.Contacts, _settings.ContSyncMode, true, out string accessMessage);
                // The googleFeedUpdated value from this call is overwritten by LoadGoogleChanges.
                // It keeps this value only if that call is never reached.
                TimeZoneHelper.Init(_initializer, new CalendarService(_initializer), null, _settings, out DateTime googleFeedUpdated);
                debugger += "Init Calendar. ";
                // The stored index is loaded on every run but the one whose first-time overwrite
                // has just emptied a side; that run starts from the empty index of the field.
                if (!InitializeFirstSync())
                {
                    // The constructor receives _isWholeSync. The message returned through its out
                    // parameter is not used.
                    _index = new ContactsIndex(_database, _settings, _isWholeSync, out string indexMessage);
                }
                Trial.Check(_settings);
                bool isSuccess = true;
                // Captured before any changes are read, so the next run's Lotus window starts no
                // later than the moment this run began looking.
                DateTime localStart = DateTime.Now;
                DateTime lotusSyncStart = localStart.ToUniversalTime();
                if (_updateStatus != null)
                {
                    _updateStatus(OperationType.ContSyncContacts, 0.3f, null, _progressInfo, null, null);
                }

                try
                {
                    LotusGroupsEngine = new LotusGroupsEngine(_database, _lotusDocuments, _main, this, _index, _settings);
                    debugger += "Prepare Indexes. ";
                    // Google changes must be loaded first. FindLotusChanges reads
                    // _deletedGoogleIds and _googleContacts, and this call also creates
                    // _googleGroupsEngine, _batch and _syncProcessor.
                    LoadGoogleChanges(out googleFeedUpdated);
                    debugger += "Find Changes. ";
                    FindLotusChanges();
                    debugger += "Match. ";
                    if (_updateStatus != null)
                    {
                        _updateStatus(OperationType.ContSyncContacts, 0.6f, null, _progressInfo, null, null);
                    }

                    ProcessGoogleContacts();
                    debugger += "Clean. ";
                    ProcessLotusDocuments();
                    debugger += "Save Noids. ";
                    _batch.ProcessBatch();
                    debugger += "Save Unprocessed. ";
                    _googleGroupsEngine.DeleteEmptyGroups();
                    debugger += "Update NamesMap. ";
                }
                catch (Exception ex)
                {
                    isSuccess = false;
                    // A cancellation, raised through CheckStopped, is logged at info level only.
                    // Any other failure becomes ErrorWhileSync, and its inner exception message is
                    // appended to the log line.
                    if (ex is CancelException)
                    {
                        result = AldeMexMain.Status.Cancelled;
                        Log.InfoFormat(ex.Message);
                    }
                    else
                    {
                        result = AldeMexMain.Status.ErrorWhileSync;
                        Log.ErrorFormat(Lang.Log_AslCantSyncConts, ex.Message + ((ex.InnerException == null) ? string.Empty : (", " + ex.InnerException.Message)));
                        Log.Debug(ex.ToString());
                    }
                }

                if (_updateStatus != null)
                {
                    _updateStatus(OperationType.ContSyncContacts, 0.9f, null, _progressInfo, null, null);
                }

                // Reached on cancel and on error as well. If loading the feed failed,
                // googleFeedUpdated stays MinValue.
                SaveSyncTimes(lotusSyncStart, googleFeedUpdated, _database);
                // Saved on every path that reaches here. isSuccess tells the index whether the run
                // completed.
                _index.Save(_database, _settings, isSuccess);
                Log.InfoFormat(Lang.Log_ContEngContacts, _progressInfo.GetSummary());
                if (_batch != null)
                {
                    _batch.Dispose();
                }
            }
            if (_updateStatus != null)
            {
                _updateStatus(OperationType.ContSyncContacts, 1f, null, _progressInfo, null, null);
            }
            return result;
        }

        /// <summary>
        /// Reports whether a new, unsaved profile document already has a $Revisions item after the
        /// call to ComputeWithForm.
        /// </summary>
        private static bool HasRevisions(NotesDatabase database)
        {
            bool result;
            using (NotesDocument notesDocument = database.CreateDocument())
            {
                notesDocument.ReplaceItemValue("Form", "Profile");
                notesDocument.ComputeWithForm(false, false);
                result = notesDocument.HasItem("$Revisions");
            }

            return result;
        }

        /// <summary>
        /// Builds the GData contacts request from the settings and the Google client initializer.
        /// Syncronize uses it for every feed read, delete and batch call.
        /// </summary>
        public static ContactsRequest CreateContactRequest(Settings settings, BaseClientService.Initializer initiator)
        {
            return GoogleAuthHelper.GetContactsRequest(settings, initiator);
        }

        /// <summary>The People API service of the signed-in account (the contacts restorer).</summary>
        public static global::Google.Apis.PeopleService.v1.PeopleServiceService CreateContactRequest(BaseClientService.Initializer initiator)
        {
            return new global::Google.Apis.PeopleService.v1.PeopleServiceService(initiator);
        }

        /// <summary>
        /// Returns true only when a first-time overwrite ran. ContInitialized is set before the
        /// mode is checked, so Merge, both overwrite modes and an unexpected mode all mark the
        /// settings as initialized.
        /// </summary>
        private bool InitializeFirstSync()
        {
            AldemexDebugger debugger = new AldemexDebugger(SyncType.Types.Contacts, "Initialization");
            if (_settings.ContInitialized)
            {
                return false;
            }
            _settings.ContInitialized = true;
            if (_settings.ContFirstTimeMode == ContactsFirstTimeMode.Merge)
            {
                return false;
            }
            debugger += "Type. ";
            if (_settings.ContFirstTimeMode == ContactsFirstTimeMode.LotusOverwrites)
            {
                debugger += "Google Request. ";
                // Fetches the current Google contacts. Only the entries returned by this one
                // request are removed.
                var feed = _contactsRequest.GetContacts();
                debugger += "Google Request: Count. ";
                Log.DebugFormat(Lang.Log_ContEngInitRemGoogleCont, feed.TotalResults);
                // The entries are copied into a list first, so the deletes in the next loop do not
                // run while the feed is still being enumerated.
                var contacts = new List<Contact>();
                foreach (Contact entry in feed.Entries)
                {
                    contacts.Add(entry);
                }
                debugger += "Google Total";
                var removedGoogleCount = 0;
                foreach (Contact contact in contacts)
                {
                    removedGoogleCount++;
                    // Each contact is written out by SaveContactToXml before it is deleted from
                    // Google.
                    Google.GoogleHelper.SaveContactToXml(contact);
                    _contactsRequest.Delete(contact);
                }
                Log.DebugFormat(Lang.Log_ContEngInitRemovedGoogleCont, removedGoogleCount);
            }
            else
            {
                // Any mode other than Merge, LotusOverwrites and GoogleOverwrites ends in an
                // AldemexException.
                if (_settings.ContFirstTimeMode != ContactsFirstTimeMode.GoogleOverwrites)
                {
                    throw new AldemexException(string.Format(Lang.Log_ContEngUnexpFirstSyncMode, _settings.ContFirstTimeMode), "0B136A36E141360F");
                }
                debugger += "Notes Db. ";
                // The groups engine of the run is made later; the overwrite needs it now.
                LotusGroupsEngine = new LotusGroupsEngine(_database, _lotusDocuments, _main, this, _index, _settings);
                var notesView = LotusGroupsEngine.LocalContDb.Value;
                if (notesView == null)
                {
                    throw new AldemexException(Lang.Log_ContEngWrongDbView, string.Empty);
                }
                debugger += "Notes View Update. ";
                notesView.Refresh();
                debugger += "Notes View Entries. ";
                Log.DebugFormat(Lang.Log_ContEngInitRemLotusCont, notesView.AllEntriesCount);
                // Every document in the view is written out by SaveContactToXml before
                // RemoveAllEntries deletes them all. The count logged afterwards is the value
                // RemoveAllEntries returns.
                for (NotesDocument notesDocument = notesView.GetFirstDocument(); notesDocument != null; notesDocument = notesView.GetNextDocument(notesDocument))
                {
                    Google.GoogleHelper.SaveContactToXml(notesDocument, LotusGroupsEngine.LocalContDb.Key.ReplicaID, _index, _googleGroupsEngine, _settings, LotusGroupsEngine, this);
                }
                debugger += "Notes Delete. ";
                int removedLotusCount = notesView.RemoveAllEntries();
                Log.DebugFormat(Lang.Log_ContEngInitRemovedLotusCont, removedLotusCount);
            }
            return true;
        }

        /// <summary>
        /// Goes through the index pairs whose Lotus document was not seen in the main view and not
        /// handled yet. Only databases whose ReplicaID matches the main database are included. The index
        /// is copied first because _syncProcessor may change it during the loop.
        /// </summary>
        private void ProcessLotusDocuments()
        {
            // Pairs whose UNID is in _lotusDocuments were seen in the main view, and pairs in
            // _processedIds were handled already. Only the remaining pairs have a document that
            // may still need removal through RemoveLotusDoc.
            var unprocessedLotus = new Dictionary<string, string>(_index);
            foreach (var item in unprocessedLotus)
            {
                CheckStopped();
                string unid = item.Value;
                // The pair's key is used for the database lookup. When that returns nothing, the
                // main database is used, and the ReplicaID test below then passes.
                NotesDatabase notesDatabase = LotusGroupsEngine.GetDbByReplicaId(item.Key) ?? _database;
                if (_lotusDocuments.ContainsKey(unid) || _processedIds.Contains(unid) || notesDatabase.ReplicaID != _database.ReplicaID)
                {
                    continue;
                }
                NotesDocument notesDocument = notesDatabase.GetDocumentByUNID(unid, false);
                // A missing, invalid or deleted document, or one whose Items call returns null, is
                // skipped without changing the index.
                if (notesDocument != null && notesDocument.IsValid && !notesDocument.IsDeleted && notesDocument.Items(true) != null)
                {
                    LotusContact lotusContact = new LotusContact(notesDocument, notesDatabase.ReplicaID, false, _index, _googleGroupsEngine, _settings, LotusGroupsEngine, this);
                    _syncProcessor.RemoveLotusDoc(lotusContact);
                }
            }
        }

        /// <summary>
        /// Runs after FindLotusChanges, so contacts already handled from the Lotus side are in
        /// _processedIds, and those queued for Google removal are gone from _googleContacts.
        /// </summary>
        private void ProcessGoogleContacts()
        {
            foreach (var item in _googleContacts)
            {
                CheckStopped();
                ProcessGoogleContact(item.Value);
            }
        }

        /// <summary>
        /// If the contact has no pair, it goes to CreateNewLotusDoc. If it has a pair and the live Notes document
        /// is found, it goes to SyncLotusAndGoogle. If the pair's document is gone, invalid or has no items, it
        /// goes to RemoveGoogleDoc.
        /// </summary>
        private void ProcessGoogleContact(Contact contact)
        {
            // Skips a contact that the Lotus pass has already synced or removed, so no contact is
            // handled twice in one run.
            if (_processedIds.Contains(contact.Id))
            {
                return;
            }
            GoogleContact googleContact = new GoogleContact(contact, _index, _batch, _googleGroupsEngine, _database, _settings);
            if (!_index.ContainsKey(contact.Id))
            {
                _syncProcessor.CreateNewLotusDoc(googleContact);
                return;
            }
            string unid = _index[contact.Id];
            // An empty replicaId means the pair has no recorded replica. In that case only the
            // main-view branch can open the document.
            string replicaId = _index.LotusReplicaId.ContainsKey(contact.Id) ? _index.LotusReplicaId[contact.Id] : string.Empty;
            NotesDocument notesDocument = null;
            bool isOtherReplication = false;
            // A document seen in the main view is opened from its paired replica when one is
            // known, otherwise from the main database. A document in another replica is opened
            // only when LotusGroupsEngine.AllContactDbViews lists that replica.
            if (_lotusDocuments.ContainsKey(unid))
            {
                NotesDatabase notesDatabase = _database;
                if (_index.LotusReplicaId.ContainsKey(contact.Id))
                {
                    notesDatabase = (LotusGroupsEngine.GetDbByReplicaId(_index.LotusReplicaId[contact.Id]) ?? _database);
                }
                notesDocument = notesDatabase.GetDocumentByUNID(unid, false);
            }
            else if (!string.IsNullOrEmpty(replicaId) && LotusGroupsEngine.AllContactDbViews.ContainsKey(replicaId))
            {
                notesDocument = LotusGroupsEngine.AllContactDbViews[replicaId].Key.GetDocumentByUNID(unid, false);
                isOtherReplication = true;
            }
            // A document that was found but is unusable is treated as missing, which sends the
            // contact to RemoveGoogleDoc. The document object is not disposed on that path.
            if (notesDocument != null && (!notesDocument.IsValid || notesDocument.IsDeleted || notesDocument.Items(true) == null))
            {
                notesDocument = null;
            }
            if (notesDocument != null)
            {
                var lotusContact = new LotusContact(notesDocument, replicaId, isOtherReplication, _index, _googleGroupsEngine, _settings, LotusGroupsEngine, this);
                _syncProcessor.SyncLotusAndGoogle(lotusContact, googleContact);
            }
            else
            {
                _syncProcessor.RemoveGoogleDoc(googleContact);
            }
            if (notesDocument != null)
            {
                // Only a document opened here and passed to SyncLotusAndGoogle is disposed at this
                // point.
                notesDocument.Dispose("0B03364C2C063353");
            }
        }

        /// <summary>
        /// feedUpdated is set to MinValue first and changes only after a successful feed read,
        /// which is the value SaveSyncTimes later stores as the Google start.
        /// </summary>
        private void LoadGoogleChanges(out DateTime feedUpdated)
        {
            var googleSyncStart = DateTime.MinValue;
            var googleSyncEnd = DateTime.MinValue;
            feedUpdated = DateTime.MinValue;
            AldemexDebugger debugger = new AldemexDebugger(SyncType.Types.Contacts, "Google_GetData");
            // A stored Google window older than 25 days is ignored and both bounds stay MinValue,
            // which makes this a full read. For example, a window stored 30 days ago loads every
            // contact, while one stored 10 days ago asks only for contacts changed since its
            // start.
            if (_index.SyncTimes.ContainsKey(DocType.Google) && (DateTime.Now - _index.SyncTimes[DocType.Google].Key).TotalDays <= 25.0)
            {
                googleSyncStart = _index.SyncTimes[DocType.Google].Key;
                googleSyncEnd = _index.SyncTimes[DocType.Google].Value;
            }
            // ShowDeleted makes deleted contacts appear in the feed. The large NumberToRetrieve
            // requests everything in one feed, sorted oldest change first.
            var contactsQuery = new ContactsQuery(ContactsQuery.CreateContactsUri("default"))
            {
                StartDate = googleSyncStart,
                ShowDeleted = true,
                NumberToRetrieve = 1000000,
                OrderBy = "lastmodified",
                SortOrder = "ascending"
            };
            Feed<Contact> feed = null;
            debugger += "Get Data. ";
            // Up to three attempts. Cancellation is checked before each one, and a failed attempt
            // is logged with its attempt number.
            for (var attempt = 0; attempt < 3; attempt++)
            {
                if (_main.IsStopped)
                {
                    throw new CancelException();
                }
                try
                {
                    feed = _contactsRequest.Get<Contact>(contactsQuery);
                    Log.DebugFormat("Google: total unchanged: {0}", feed.TotalResults);
                    feedUpdated = feed.AtomFeed.Updated.ToUniversalTime();
                    break;
                }
                catch (Exception ex)
                {
                    Log.DebugFormat(Lang.Log_ContEngCantConnGoogle, attempt + 1, ex.Message + StringUtils.GetInnerException(ex));
                    Log.DebugFormat("Query: " + contactsQuery.Uri.AbsolutePath);
                    // On the third failure the raw query response is logged, and then the original
                    // exception propagates to Syncronize.
                    if (attempt >= 2)
                    {
                        LogQueryDetails(contactsQuery);
                        throw;
                    }
                }
            }
            debugger += "Get FeedProc. ";
            // The groups engine is created first because the BatchProcessor and
            // ContactsSynchronizer below both receive it. The synchronizer receives it twice, in
            // two parameter positions.
            _googleGroupsEngine = new GoogleGroupsEngine(_main, _contactsRequest, _settings, _index, LotusGroupsEngine);
            _googleGroupsEngine.FindUnprocessedContacts(_index, this);
            debugger += "Get RelationShip. ";
            // The batch is built on the fetched AtomFeed, so the feed must have been read
            // successfully before this point.
            _batch = new BatchProcessor(_main, feed.AtomFeed, _settings, _index, _processedIds, _contactsRequest, _googleGroupsEngine, _database, LotusGroupsEngine);
            _syncProcessor = new ContactsSynchronizer(_index, _settings, _database, LotusGroupsEngine, _googleGroupsEngine, _batch, _lotusDocuments, _processedIds, _googleGroupsEngine, _progressInfo, this, _contactsRequest);
            debugger += "Loop. ";
            try
            {
                foreach (Contact item in feed.Entries)
                {
                    CheckStopped();
                    // Deleted entries are only recorded. They never reach _googleContacts or the
                    // change test below.
                    if (item.Deleted)
                    {
                        if (!_deletedGoogleIds.Contains(item.Id))
                        {
                            _deletedGoogleIds.Add(item.Id);
                        }
                        continue;
                    }
                    string id = item.Id;
                    // The time recorded for this contact at its last sync, or MinValue when none
                    // is stored.
                    DateTime lastSyncTime = _index.GoogleSyncTimes.ContainsKey(id) ? _index.GoogleSyncTimes[id] : DateTime.MinValue;
                    // A contact counts as changed in either of two cases. The first is when it was
                    // updated more than 1 second after the last recorded end. The second is when
                    // it falls inside the window and its time differs from the one stored for this
                    // contact, using the SameToTheSecond comparison. For example, with end 10:00:00, an update
                    // at 10:00:01 counts as changed only through the per-contact check, while one
                    // at 10:00:02 always counts.
                    if (item.Updated > googleSyncEnd.AddSeconds(1.0) || (item.Updated >= googleSyncStart && !StringUtils.SameToTheSecond(item.Updated, lastSyncTime)))
                    {
                        AddUnprocessedContact(item);
                    }
                }
            }
            catch (Exception ex2)
            {
                Log.DebugFormat(Lang.Log_ContEngCantRetrUnpCont, ex2.Message);
                throw;
            }
            debugger += "End. ";
        }

        /// <summary>
        /// Reruns the failed query directly through the service and logs the raw response body. Its
        /// own failure is logged only as a warning, so the caller's exception is the one that
        /// propagates.
        /// </summary>
        private void LogQueryDetails(ContactsQuery query)
        {
            try
            {
                var stream = _contactsRequest.Service.Query(query.Uri, query.ModifiedSince);
                var streamReader = new System.IO.StreamReader(stream);
                Log.Debug(streamReader.ReadToEnd());
            }
            catch (Exception ex)
            {
                Log.WarnFormat("Detailed Google Query: " + ex.Message);
            }
        }

        /// <summary>
        /// Queues a changed Google contact. If the contact has no pair yet, it tries to pair it
        /// with an existing Notes document found by GoogleHelper.GetLotusUnids. The first candidate that is
        /// valid and not deleted wins, and the other candidates are not looked at.
        /// </summary>
        internal void AddUnprocessedContact(Contact contact)
        {
            AldemexDebugger debugger = new AldemexDebugger(SyncType.Types.Contacts, "GetGoogle_Reting");
            try
            {
                if (!_googleContacts.ContainsKey(contact.Id))
                {
                    _googleContacts.Add(contact.Id, contact);
                }
                debugger += "Reats. ";
                if (!_index.ContainsKey(contact.Id))
                {
                    Dictionary<NotesDatabase, NotesView> notesDatabases = LotusGroupsEngine.GetContactAllViews();
                    // Each result maps a replica Id to a UNID. The replica Id chooses the database
                    // from the open contact views, and the main database is used when no view
                    // matches.
                    Dictionary<string, string> lotusUnids = Google.GoogleHelper.GetLotusUnids(contact, "LotusContactUnid", notesDatabases);
                    debugger += "Update. ";
                    foreach (KeyValuePair<string, string> item in lotusUnids)
                    {
                        debugger += ".";
                        NotesDatabase notesDatabase = _database;
                        foreach (KeyValuePair<NotesDatabase, NotesView> dbView in notesDatabases)
                        {
                            if (dbView.Key.ReplicaID == item.Key)
                            {
                                notesDatabase = dbView.Key;
                                break;
                            }
                        }
                        debugger += "Docs. ";

                        NotesDocument notesDocument = notesDatabase.GetDocumentByUNID(item.Value, false);
                        if (notesDocument != null && !notesDocument.IsDeleted && notesDocument.IsValid && notesDocument.Items(true) != null)
                        {
                            debugger += "Lib. ";
                            // The first LocalUserId value, or an empty string, becomes the Notes
                            // user Id of the pair and selects the Lotus groups stored with it.
                            List<string> localUserIds = LotusHelper.GetItemValue<string>(notesDocument, "LocalUserId", true);
                            string notesUserId = localUserIds == null || localUserIds.Count <= 0 ? string.Empty : localUserIds[0];
                            debugger += "Pair. ";
                            _index.AddPair(contact.Id, item.Value, contact.Self, notesUserId, notesDatabase.ReplicaID, LotusGroupsEngine.GetLotusGroups(notesUserId, true));
                            break;
                        }
                        debugger += "Dispose. ";
                        // A candidate that failed the checks is disposed before the next one is
                        // tried. The loop stops at the candidate that was paired.
                        if (notesDocument != null)
                        {
                            notesDocument.Dispose("06073D0D271E0909");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WarnFormat(Lang.Log_ContEngErrInUpdateGoogleStr, ex.Message, debugger);
                throw;
            }
        }

        /// <summary>
        /// Throws CancelException, which Syncronize turns into the Cancelled status. Every long
        /// loop in this class calls it once per item.
        /// </summary>
        private void CheckStopped()
        {
            if (_main.IsStopped)
            {
                throw new CancelException();
            }
        }

        /// <summary>
        /// Walks the main view and fills _lotusDocuments. Documents paired with contacts deleted on
        /// Google go to deletedOnGoogle. Documents changed inside the window go through SyncLotusContact. Only
        /// documents kept in a list stay undisposed, and the callers dispose them later.
        /// </summary>
        private void CollectLotusChanges(Dictionary<NotesDocument, string> deletedOnGoogle, DateTime syncStart, DateTime syncEnd)
        {
            AldemexDebugger debugger = new AldemexDebugger(SyncType.Types.Contacts, "lotus_changos");
            try
            {
                debugger += "Exec. ";
                var changed = new List<KeyValuePair<NotesDocument, string>>();
                // Only the main contact view is walked. Documents in other replicas are reached
                // through the index and LotusGroupsEngine.
                NotesView notesView = LotusGroupsEngine.LocalContDb.Value;
                if (notesView == null)
                {
                    throw new AldemexException(Lang.Log_ContEngWrongDbView, string.Empty);
                }
                notesView.Refresh();
                // Automatic refresh of the view is turned off for the walk and set back
                // afterwards, so the view's contents stay fixed while the loop moves through it.
                var autoUpdate = notesView.AutoUpdate;
                notesView.AutoUpdate = false;
                var seenUnids = new List<string>();
                CheckStopped();
                Log.DebugFormat(Lang.Log_ContEngLotusDocCntBefore, notesView.AllEntriesCount);
                NotesDocument notesDocument = notesView.GetFirstDocument();
                debugger += "Loop. ";
                while (notesDocument != null)
                {
                    var keepDocument = false;
                    debugger += "Collect. ";
                    CheckStopped();
                    var current = notesDocument;
                    var universalID = notesDocument.UniversalID;
                    var localUserIds = LotusHelper.GetItemValue<string>(notesDocument, "LocalUserId", true);
                    var localUserId = localUserIds == null || localUserIds.Count <= 0 ? string.Empty : localUserIds[0];
                    debugger += "[][]. ";
                    // seenUnids stops a UNID that appears more than once in the view from being
                    // handled twice. That also keeps _lotusDocuments.Add from getting the same key
                    // twice in one walk.
                    if (!string.IsNullOrEmpty(universalID) && !seenUnids.Contains(universalID))
                    {
                        debugger += "Add. ";
                        _lotusDocuments.Add(universalID, string.IsNullOrEmpty(localUserId) ? null : localUserId.ToUpper());
                        seenUnids.Add(universalID);
                        debugger += "Mix. ";
                        var isDeletedOnGoogle = false;
                        if (_index.ContainsValue(universalID))
                        {
                            debugger += "Pair. ";
                            var googleId = _index.GetIdByUnid(universalID);
                            if (!string.IsNullOrEmpty(googleId) && _deletedGoogleIds.Contains(googleId))
                            {
                                isDeletedOnGoogle = true;
                            }
                        }
                        debugger += "Pair. ";
                        if (isDeletedOnGoogle)
                        {
                            deletedOnGoogle.Add(notesDocument, LotusGroupsEngine.LocalContDb.Key.ReplicaID);
                            keepDocument = true;
                        }
                        else
                        {
                            debugger += "Get Time. ";
                            var lastSyncTime = _index.LotusSyncTimes.ContainsKey(universalID) ? _index.LotusSyncTimes[universalID] : DateTime.MinValue;
                            debugger += "Time Data. ";
                            // The effective change time is the later of the GetUserLastModified value and the
                            // document's LastModified.
                            var modifiedTime = LotusGroupsEngine.GetUserLastModified(localUserId, null, universalID);
                            if (notesDocument.LastModified > modifiedTime)
                            {
                                modifiedTime = notesDocument.LastModified;
                            }
                            // Same two-part test as for Google. With a stored window of 09:00 to
                            // 10:00, a document modified at 09:30 counts as changed only if 09:30
                            // is not its recorded sync time. One modified at 10:05 always counts.
                            // With no stored window, both bounds are MinValue and every document
                            // counts.
                            if (modifiedTime > syncEnd.AddSeconds(1.0) || (modifiedTime >= syncStart && !StringUtils.SameToTheSecond(modifiedTime, lastSyncTime)))
                            {
                                debugger += "Changed. ";
                                changed.Add(new KeyValuePair<NotesDocument, string>(notesDocument, LotusGroupsEngine.LocalContDb.Key.ReplicaID));
                                keepDocument = true;
                            }
                        }
                    }
                    debugger += "View. ";
                    // The next document is fetched before the current one is disposed, since GetNextDocument
                    // needs the current document as its cursor.
                    notesDocument = notesView.GetNextDocument(notesDocument);
                    if (!keepDocument)
                    {
                        current.Dispose("0B031D123D143415");
                    }
                }
                notesView.AutoUpdate = autoUpdate;
                Log.DebugFormat("Lotus docs to process {0}", changed.Count);
                debugger += "Cont";
                // Documents are handled from the end of the list backward. Each one is disposed
                // only when SyncLotusContact reports it as handled.
                for (var num = changed.Count - 1; num >= 0; num--)
                {
                    CheckStopped();
                    NotesDocument changedDocument = changed[num].Key;
                    // A document may have been disposed or deleted by work done for an earlier
                    // item in this loop, so the state of each one is checked again first.
                    if (changedDocument != null && changedDocument.DisposeTime == DateTime.MinValue && changedDocument.IsValid && !changedDocument.IsDeleted)
                    {
                        // When SyncLotusContact returns false, the document is not disposed here.
                        // This also covers a document handed to AddInfoToRetrieve.
                        if (SyncLotusContact(changedDocument, changed[num].Value, false))
                        {
                            changedDocument.Dispose("ContactsEngine.CollectLotusChanges");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WarnFormat("Error collecting Lotus changes: {0}, {1}", ex.Message, debugger);
                throw;
            }
        }

        /// <summary>
        /// Finds pairs whose Lotus side is gone. Both deleted, the pair is dropped from the index.
        /// Google contact still changed, it goes to RemoveGoogleDoc. Neither, its Google Id goes to AddInfoToRetrieve.
        /// Contacts deleted on Google whose documents live in another replica are also added to
        /// deletedOnGoogle.
        /// </summary>
        private void FindLotusRemovals(Dictionary<NotesDocument, string> deletedOnGoogle)
        {
            AldemexDebugger debugger = new AldemexDebugger(SyncType.Types.Contacts, "Lotus_DetNlk");
            try
            {
                debugger += "Prep. ";
                var idsToRemove = new List<string>();
                var googleContactsToRemove = new List<Contact>();
                // Seeded with the Ids that LotusGroupsEngine.ContactIdsToDelete holds. Pairs found
                // below whose Google contact is not loaded are added without duplicates.
                var idsToRetrieve = new List<string>(LotusGroupsEngine.ContactIdsToDelete);
                debugger += "Exec. ";
                // Only the lists are changed inside this loop. Changes to the index are deferred
                // until after it, because the loop is still enumerating the index.
                foreach (KeyValuePair<string, string> keyValuePair in _index)
                {
                    CheckStopped();
                    string replicaId;
                    if (!_index.LotusReplicaId.ContainsKey(keyValuePair.Key))
                    {
                        replicaId = null;
                    }
                    else
                    {
                        replicaId = _index.LotusReplicaId[keyValuePair.Key];
                    }
                    // For pairs in the main database. A missing document leads to one of three
                    // cases: Google deleted too means the pair is dropped, Google changed means
                    // the contact is removed on Google, otherwise the contact is queued for
                    // retrieval.
                    if (LotusGroupsEngine.IsDbMain(replicaId))
                    {
                        if (!_lotusDocuments.ContainsKey(keyValuePair.Value))
                        {
                            debugger += "Remove. ";
                            if (_deletedGoogleIds.Contains(keyValuePair.Key))
                            {
                                idsToRemove.Add(keyValuePair.Key);
                            }
                            else if (_googleContacts.ContainsKey(keyValuePair.Key))
                            {
                                if (!googleContactsToRemove.Contains(_googleContacts[keyValuePair.Key]))
                                {
                                    googleContactsToRemove.Add(_googleContacts[keyValuePair.Key]);
                                }
                            }
                            else if (!idsToRetrieve.Contains(keyValuePair.Key))
                            {
                                debugger += "Add. ";
                                idsToRetrieve.Add(keyValuePair.Key);
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(replicaId) && LotusGroupsEngine.AllContactDbViews.ContainsKey(replicaId) && _deletedGoogleIds.Contains(keyValuePair.Key))
                    {
                        NotesDocument notesDocument = LotusGroupsEngine.AllContactDbViews[replicaId].Key.GetDocumentByUNID(keyValuePair.Value, false);
                        if (notesDocument != null)
                        {
                            if (!notesDocument.IsValid || notesDocument.IsDeleted || notesDocument.Items(false) == null)
                            {
                                notesDocument.Dispose();
                                notesDocument = null;
                            }
                        }
                        if (notesDocument == null)
                        {
                            idsToRemove.Add(keyValuePair.Key);
                        }
                        else
                        {
                            deletedOnGoogle.Add(notesDocument, replicaId);
                        }
                    }
                    // Runs the main-replica test a second time for the same pair.
                    if (!_lotusDocuments.ContainsKey(keyValuePair.Value) && LotusGroupsEngine.IsDbMain(replicaId))
                    {
                        debugger += "Remove. ";
                        if (_deletedGoogleIds.Contains(keyValuePair.Key))
                        {
                            idsToRemove.Add(keyValuePair.Key);
                        }
                        else if (_googleContacts.ContainsKey(keyValuePair.Key))
                        {
                            if (!googleContactsToRemove.Contains(_googleContacts[keyValuePair.Key]))
                            {
                                googleContactsToRemove.Add(_googleContacts[keyValuePair.Key]);
                            }
                        }
                        else if (!idsToRetrieve.Contains(keyValuePair.Key))
                        {
                            debugger += "Add. ";
                            idsToRetrieve.Add(keyValuePair.Key);
                        }
                    }
                }
                debugger += "Removed. ";
                // Each contact is taken out of _googleContacts before RemoveGoogleDoc, so
                // ProcessGoogleContacts does not handle it again later.
                for (var num = googleContactsToRemove.Count - 1; num >= 0; num--)
                {
                    CheckStopped();
                    GoogleContact googleContact = new GoogleContact(googleContactsToRemove[num], _index, _batch, _googleGroupsEngine, _database, _settings);
                    if (this._googleContacts.ContainsKey((googleContact.Id)))
                    {
                        this._googleContacts.Remove((googleContact.Id));
                    }
                    this._syncProcessor.RemoveGoogleDoc(googleContact);
                }
                debugger += "Unproc. ";
                // idsToRemove may list an Id more than once. The ContainsKey check means RemoveId
                // runs only while the Id is still in the index.
                foreach (string googleId in idsToRemove)
                {
                    if (this._index.ContainsKey(googleId))
                    {
                        this._index.RemoveId(googleId);
                    }
                }
                debugger += "Notes. ";
                // Covers documents from both the main view and other replicas. Each document is
                // disposed after its LotusContact has been passed to RemoveLotusDoc.
                foreach (var deletedDoc in deletedOnGoogle)
                {
                    CheckStopped();
                    var lotusContact = new LotusContact(deletedDoc.Key, deletedDoc.Value, false, _index, _googleGroupsEngine, _settings, LotusGroupsEngine, this);
                    this._syncProcessor.RemoveLotusDoc(lotusContact);
                    if (deletedDoc.Key != null)
                    {
                        deletedDoc.Key.Dispose("0602222E5E080A1D");
                    }
                }
                debugger += "Cleanup. ";
                foreach (string googleId in idsToRetrieve)
                {
                    // A null LotusContact queues only the Google Id. ProcessRetrieve then handles
                    // all queued retrievals in one call, including those added earlier by
                    // SyncLotusContact.
                    this._batch.AddInfoToRetrieve(null, googleId);
                }
                debugger += "Save. ";
                this._batch.ProcessRetrieve();
            }
            catch (Exception ex)
            {
                Log.WarnFormat(Lang.Log_ContEngErrFindLotusRem, ex.Message, debugger);
                throw;
            }
        }

        /// <summary>
        /// Unlike the Google side, the stored Lotus window has no age limit. It is used whenever
        /// the index holds one.
        /// </summary>
        private void FindLotusChanges()
        {
            var deletedOnGoogle = new Dictionary<NotesDocument, string>();
            var syncStart = DateTime.MinValue;
            var syncEnd = DateTime.MinValue;
            if (this._index.SyncTimes.ContainsKey(DocType.Lotus))
            {
                syncStart = this._index.SyncTimes[DocType.Lotus].Key;
                syncEnd = this._index.SyncTimes[DocType.Lotus].Value;
            }
            AldemexDebugger debugger = new AldemexDebugger(SyncType.Types.Contacts, "Lotus_LotMod");
            try
            {
                this.CollectLotusChanges(deletedOnGoogle, syncStart, syncEnd);
                debugger += "Proc. ";
                // Runs after the main view walk, with the same Lotus window, and before the
                // removal check, which reads ContactIdsToDelete from the groups engine.
                this.LotusGroupsEngine.SyncLotusExtraContacts(syncStart, syncEnd);
                debugger += "Lot2Google. ";
                this.FindLotusRemovals(deletedOnGoogle);
            }
            catch (Exception ex)
            {
                Log.WarnFormat(Lang.Log_ContEngErrInFindLotusUnprContacts, ex.Message, debugger);
                throw;
            }
        }

        /// <summary>
        /// Queues one Notes document. It returns false when the document is already disposed,
        /// invalid or deleted, or when it is paired with a contact that did not change in this run;
        /// that contact is handed to AddInfoToRetrieve instead. The pair is restored from the GoogleId item only
        /// when its first value equals the UNID and both stored ids can be read.
        /// </summary>
        internal bool SyncLotusContact(NotesDocument document, string lotusNotesId, bool isOtherReplication)
        {
            var unid = document.UniversalID;
            if (this._processedIds.Contains(unid))
            {
                return true;
            }
            if (document.DisposeTime != DateTime.MinValue)
            {
                Log.WarnFormat("Notes document is disposed: {0}, {1}, {2}, {3}", new object[]
                {
                unid,
                document.DisposeTime.ToString("hh:mm:ss zzz") + " != " + document.DisposeTime.ToString("dd.MM.yyyy"),
                document.DisposeStack,
                document.DisposeTrack
                });
                return false;
            }
            if (!document.IsValid || document.IsDeleted)
            {
                Log.WarnFormat("Notes document is invalid or deleted: {0}. Skipped.", new object[]
                {
                unid
                });
                return false;
            }
            if (!this._index.ContainsValue(unid))
            {
                // The GoogleId item is read with its values in a list, and a missing item counts
                // as an empty list. Recovery is tried only for documents that are not paired in
                // the index.
                var googleIds = LotusHelper.GetItemValue<string>(document, "GoogleId", false) ?? new List<string>();
                if (googleIds.Count > 0 && googleIds[0] == document.UniversalID)
                {
                    var storedSelfUri = LotusHelper.GetGoogleIdFromLotus(this._settings, document, "GoogleIdNoid");
                    var storedGoogleId = LotusHelper.GetGoogleIdFromLotus(this._settings, document, "GoogleId");
                    if (!string.IsNullOrEmpty(storedSelfUri) && !string.IsNullOrEmpty(storedGoogleId))
                    {
                        // The pair is restored only if the batch returns a contact that is not
                        // marked deleted. Otherwise the document falls through to
                        // CreateNewGoogleDoc below.
                        var contact = this._batch.GetContact(storedGoogleId);
                        if (contact != null && !contact.Deleted)
                        {
                            var localUserIds = LotusHelper.GetItemValue<string>(document, "LocalUserId", true);
                            var localUserId = localUserIds == null || localUserIds.Count <= 0 ? string.Empty : localUserIds[0];
                            this._index.AddPair(contact.Id, unid, contact.Self, localUserId, lotusNotesId, this.LotusGroupsEngine.GetLotusGroups(localUserId, true));
                        }
                    }
                }
            }
            var lotusContact = new LotusContact(document, lotusNotesId, isOtherReplication, this._index, this._googleGroupsEngine, this._settings, this.LotusGroupsEngine, this);
            if (this._index.ContainsValue(document.UniversalID))
            {
                var googleId = this._index.GetIdByUnid(document.UniversalID);
                // A paired contact is synced directly only if it changed in this run. Otherwise
                // its current data has to be fetched first, and the document waits in the retrieve
                // queue.
                if (this._googleContacts.ContainsKey(googleId))
                {
                    this._syncProcessor.SyncLotusAndGoogle(lotusContact, new GoogleContact(this._googleContacts[googleId], this._index, this._batch, this._googleGroupsEngine, this._database, this._settings));
                }
                else
                {
                    this._batch.AddInfoToRetrieve(lotusContact, googleId);
                    return false;
                }
            }
            else
            {
                this._syncProcessor.CreateNewGoogleDoc(lotusContact);
            }
            return true;
        }

        /// <summary>
        /// Stores both windows in server time, measured from the creation time of a new document
        /// that is never saved. For example, with local UTC now at 12:00:00, a server time of
        /// 12:00:05 and a run start of 11:50:00, the Lotus window becomes 11:50:05 to 12:00:05.
        /// </summary>
        private void SaveSyncTimes(DateTime lotusSyncTime, DateTime googleFeedUpdated, NotesDatabase notesDataBase)
        {
            var utcNow = DateTime.UtcNow;
            DateTime serverTime;
            using (var notesDocument = notesDataBase.CreateDocument())
            {
                serverTime = notesDocument.Created.ToUniversalTime();
            }
            // Shifts the local run start by the server's clock offset, so it can be compared with
            // document modification times on the next run.
            lotusSyncTime += serverTime - utcNow;
            // The Google end equals the feed's update time plus the length of the run on the
            // server clock. In the example above that is feed time plus 10 minutes. A MinValue
            // feed time yields MinValue plus the run length, and the 25-day check then forces a
            // full Google read on the next run.
            var googleSyncEnd = googleFeedUpdated + (serverTime - lotusSyncTime);
            // Cleared first so that only the two windows written here remain in the index.
            this._index.SyncTimes.Clear();
            this._index.SyncTimes.Add(DocType.Lotus, new KeyValuePair<DateTime, DateTime>(lotusSyncTime, serverTime));
            this._index.SyncTimes.Add(DocType.Google, new KeyValuePair<DateTime, DateTime>(googleFeedUpdated, googleSyncEnd));
        }
    }
}
