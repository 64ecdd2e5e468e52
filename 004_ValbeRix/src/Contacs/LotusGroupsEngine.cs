/*
 * Loads the Lotus Notes group documents of the local address book into memory and uses them to map
 * a contact's full name to its groups, add or remove group memberships, and find when a contact's
 * memberships last changed. It also finds contacts stored in the other address books the session
 * can open, through their ($Users) views, and passes changed ones to
 * ContactsEngine.SyncLotusContact. Index entries whose database or document is gone are collected
 * in ContactIdsToDelete for the caller. The views of the other books and the replica id map are
 * built on first use and then cached. Most work runs only when ContGroupType is Groups or Both.
 */
using System;
using System.Collections.Generic;
using ValbeRix.Domino;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Takes the local database from the caller and never disposes it; only views and group objects
    /// created here are released in Dispose.
    /// </summary>
    internal class LotusGroupsEngine : IDisposable
    {
        /// <summary>
        /// Local address book paired with its "People" view, which is opened in the constructor and
        /// disposed in Dispose.
        /// </summary>
        private readonly KeyValuePair<NotesDatabase, NotesView> _localContDb;
        internal KeyValuePair<NotesDatabase, NotesView> LocalContDb { get { return _localContDb; } }
        /// <summary>
        /// Groups read from the local "Groups" view plus any made by CreateLotusGroup; membership
        /// is matched by comparing MembersUpper with upper-cased full names.
        /// </summary>
        private readonly List<LotusGroupOne> _groups = new List<LotusGroupOne>();
        /// <summary>
        /// Sync checks this with ContainsValue against upper-cased names, so values are compared in
        /// upper case.
        /// </summary>
        private readonly Dictionary<string, string> _allLotusLocalContacts;
        /// <summary>
        /// Upper-cased names already handled by SyncLotusExtraContacts, so each member is processed
        /// at most once. The list is never cleared, so a second call on the same instance skips
        /// names seen before.
        /// </summary>
        private readonly List<string> _allLotusExtraContacts = new List<string>();
        private readonly ContactsEngine _contactsEngine;
        private readonly AldeMexMain _aldeMexMain;
        private readonly ContactsIndex _index;
        private readonly Settings _settings;
        /// <summary>
        /// Stays null until GetContactExtraViews runs; it then holds an empty dictionary when group
        /// mode is off.
        /// </summary>
        private Dictionary<NotesDatabase, NotesView> _contactExtraViews = null;
        internal readonly List<string> ContactIdsToDelete = new List<string>();
        /// <summary>
        /// Built on first read of AllContactDbViews and then reused.
        /// </summary>
        private Dictionary<string, KeyValuePair<NotesDatabase, NotesView>> _allContactDbViews = null;

        public LotusGroupsEngine(NotesDatabase localContDb, Dictionary<string, string> allLotusLocalContacts, AldeMexMain aldeMexMain,
            ContactsEngine contactsEngine, ContactsIndex index, Settings settings)
        {
            var localView = localContDb.GetView("People", true);
            _localContDb = new KeyValuePair<NotesDatabase, NotesView>(localContDb, localView);
            _allLotusLocalContacts = allLotusLocalContacts;
            _contactsEngine = contactsEngine;
            _aldeMexMain = aldeMexMain;
            _index = index;
            _settings = settings;

            // Outside Groups/Both mode _groups stays empty, so every membership lookup below
            // returns nothing.
            if (_settings.ContGroupType == ContactsGroupType.Groups || _settings.ContGroupType == ContactsGroupType.Both)
            {
                using (var contGroupsView = _localContDb.Key.GetView("Groups", true))
                {
                    // AutoUpdate is turned off so the view does not refresh while GetNextDocument
                    // walks it.
                    contGroupsView.AutoUpdate = false;
                    var contGroupDoc = contGroupsView.GetFirstDocument();
                    while (contGroupDoc != null)
                    {
                        CheckCancellation();
                        // Each LotusGroupOne keeps its document until Dispose.
                        _groups.Add(new LotusGroupOne(contGroupDoc));
                        contGroupDoc = contGroupsView.GetNextDocument(contGroupDoc);
                    }
                    contGroupsView.AutoUpdate = true;
                }
            }
        }
        
        private void CheckCancellation()
        {
            // Throwing instead of returning lets any of the long loops here abort the whole sync
            // at once.
            if (_aldeMexMain.IsStopped) throw new CancelException();
        }

        /// <summary>
        /// Returns group name to GroupId for every group whose members include the name, compared
        /// in upper case; if two groups share a name, the first one wins.
        /// </summary>
        public Dictionary<string, string> FindTiedGroups(string fullName)
        {
            var res = new Dictionary<string, string>();
            if (String.IsNullOrEmpty(fullName)) return res;

            var fullNameUpper = fullName.ToUpper();
            foreach (var group in _groups)
            {
                if (group.MembersUpper.Contains(fullNameUpper) && !res.ContainsKey(group.Name))
                    res.Add(group.Name, group.GroupId);
            }
            return res;
        }

        /// <summary>
        /// First pass handles indexed contacts that live in other address books; second pass
        /// handles group members not found among local contacts.
        /// </summary>
        internal void SyncLotusExtraContacts(DateTime prevStartTime, DateTime prevEndTime)
        {
            if (_settings.ContGroupType != ContactsGroupType.Groups && _settings.ContGroupType != ContactsGroupType.Both) return;

            // The loop walks a copy, so _index itself is not being enumerated while contacts are
            // synced.
            var tmpIndex = new Dictionary<string, string>(_index);
            // debugInfo marks the stages #1, #2 and #3 as the method moves on.
            var debugInfo = new AldemexDebugger(SyncType.Types.Contacts, "LotusGroupsEngine.SyncLotusExtraContacts");

            debugInfo += "#1";
            foreach (var pair in tmpIndex)
            {
                CheckCancellation();
                // Entries with no replica id, or with the local book's replica id, are local
                // contacts and are skipped here.
                var contReplicaId = _index.LotusReplicaId.ContainsKey(pair.Key) ? _index.LotusReplicaId[pair.Key] : null;
                if (!String.IsNullOrEmpty(contReplicaId) && contReplicaId != _localContDb.Key.ReplicaID)
                {
                    // The source book is no longer among the readable address books, so the index
                    // entry is marked for deletion.
                    if (!AllContactDbViews.ContainsKey(contReplicaId))
                    {
                        ContactIdsToDelete.Add(pair.Key);
                        continue;
                    }
                    var doc = AllContactDbViews[contReplicaId].Key.GetDocumentByUNID(pair.Value, false);
                    if (doc == null || !doc.IsValid || doc.IsDeleted || doc.Items(true) == null)
                    {
                        ContactIdsToDelete.Add(pair.Key);
                        continue;
                    }
                    // The name is saved so that the second pass does not look up the same person
                    // again.
                    var fullNameItems = LotusHelper.GetItemValue<string>(doc, "FullName", true);
                    var fullName = (fullNameItems != null && fullNameItems.Count > 0) ? fullNameItems[0] : "";
                    if (!String.IsNullOrEmpty(fullName)) _allLotusExtraContacts.Add(fullName.ToUpper());

                    // Sync times are keyed by UNID (pair.Value); a missing entry counts as
                    // DateTime.MinValue.
                    var prevSyncTime = _index.LotusSyncTimes.ContainsKey(pair.Value)
                        ? _index.LotusSyncTimes[pair.Value]
                        : DateTime.MinValue;

                    // The effective change time is the later of the contact's last group change
                    // and its document's own change.
                    var lastModified = GetUserLastModified(fullName, pair.Key, pair.Value);
                    if (doc.LastModified > lastModified) lastModified = doc.LastModified;
                    // Example: last sync ran 10:00:00–10:05:00. A change at 10:06 is always
                    // synced; one at 10:05:00.5 is not after 10:05:01 but is within the window, so
                    // it is synced only if DatesEqual finds it different from the stored sync
                    // time; one at 9:59 is skipped.
                    if (lastModified > prevEndTime.AddSeconds(1) ||
                        (lastModified >= prevStartTime && !BaseSyncManager.DatesEqual(lastModified, prevSyncTime)))
                    {
                        // если за время прошлой синхронизации произошло изменение контакта в Lotus, но синхронизация контакта закончилась неудачно,
                        // то данные в базе никогда не будут синхронизированы
                        if (_contactsEngine.SyncLotusContact(doc, contReplicaId, true))
                            doc.Dispose();
                    }
                    else
                    {
                        // The document is disposed here only when SyncLotusContact returns true;
                        // otherwise it is kept.
                        doc.Dispose();
                    }
                }
            }

            debugInfo += "#2";
            foreach (var lotusGroup in _groups)
            {
                foreach (var fullName in lotusGroup.Members)
                {
                    CheckCancellation();
                    var fullNameUpper = fullName.ToUpper();
                    if (!_allLotusLocalContacts.ContainsValue(fullNameUpper) && !_allLotusExtraContacts.Contains(fullNameUpper))
                    {
                        // The name is recorded before the lookup, so a member not found in any
                        // book is not looked up again.
                        _allLotusExtraContacts.Add(fullNameUpper);
                        // Only the other books are searched; the first ($Users) view that returns
                        // a match wins.
                        var findResult = FindExtraContact(fullName);
                        var doc = findResult.Key;
                        if (doc == null) continue;
                        var canDisposeDoc = true;

                        var contactNeedUpdate = false;
                        // A contact already in the index goes through the same time window as the
                        // first pass, using only its document time. A contact not in the index is
                        // always synced.
                        if (_index.ContainsValue(doc.UniversalID))
                        {
                            var prevSyncTime = _index.LotusSyncTimes.ContainsKey(doc.UniversalID)
                                ? _index.LotusSyncTimes[doc.UniversalID]
                                : DateTime.MinValue;
                            if (doc.LastModified > prevEndTime.AddSeconds(1) ||
                                (doc.LastModified >= prevStartTime && !BaseSyncManager.DatesEqual(doc.LastModified, prevSyncTime)))
                            {
                                contactNeedUpdate = true;
                            }
                        }
                        else contactNeedUpdate = true;

                        if (contactNeedUpdate && !_contactsEngine.SyncLotusContact(findResult.Key, findResult.Value, true))
                            canDisposeDoc = false;

                        if (canDisposeDoc) doc.Dispose();
                    }
                }
            }
            debugInfo += "#3";
        }

        /// <summary>
        /// Views are cached after the first call, and each is refreshed once when added.
        /// </summary>
        internal Dictionary<NotesDatabase, NotesView> GetContactExtraViews()
        {
            if (_contactExtraViews != null)
                return _contactExtraViews;

            _contactExtraViews = new Dictionary<NotesDatabase, NotesView>();

            if (_settings.ContGroupType == ContactsGroupType.Groups || _settings.ContGroupType == ContactsGroupType.Both) //если выбрана отправка в группы, следует обработать внешние адресные книги
            {
                var addrBooks = NotesSession.Current.AddressBooks(false);
                // A null list aborts the sync instead of being treated as having no other books.
                if (addrBooks == null) throw new AldemexException("Can't get list of Lotus address books. \nPlease choose \"Categories\" option for \"Synchronize Google groups with Lotus Notes\" field to avoid this error.", "");
                foreach (var dbLocal in addrBooks)// Теперь поиск производится в каждой локальной адресной книге отдельно, так как пользователи могут иметь одинаковые имена
                {
                    // The local book is skipped because its contacts come through the "People"
                    // view, and books with an access level below 2 are skipped.
                    if (dbLocal.ReplicaID != _localContDb.Key.ReplicaID && dbLocal.CurrentAccessLevel >= 2)// Главную адресную перебирать не надо
                    {
                        var view = dbLocal.GetView("($Users)", false);
                        if (view != null)
                        {
                            view.Refresh();
                            _contactExtraViews.Add(dbLocal, view);
                        }
                    }
                }
            }

            return _contactExtraViews;
        }

        /// <summary>
        /// Builds a new dictionary on each call, with the local book first. The extra views are the
        /// same objects held in the cache, so callers must not dispose them.
        /// </summary>
        internal Dictionary<NotesDatabase, NotesView> GetContactAllViews()
        {
            var allViews = new Dictionary<NotesDatabase, NotesView>
                               {
                                   {_localContDb.Key, _localContDb.Value}
                               };
            var resAllViews = allViews;
            if (_settings.ContGroupType == ContactsGroupType.Groups || _settings.ContGroupType == ContactsGroupType.Both) //если выбрана отправка в группы, следует обработать внешние адресные книги
            {
                var viewsExtra = GetContactExtraViews();
                foreach (var contactView in viewsExtra) resAllViews.Add(contactView.Key, contactView.Value);
            }

            return resAllViews;
        }

        /// <summary>
        /// Keyed by replica id; when two databases share a replica id, only the first one
        /// enumerated is kept.
        /// </summary>
        internal Dictionary<string, KeyValuePair<NotesDatabase, NotesView>> AllContactDbViews
        {
            get
            {
                if (_allContactDbViews == null)
                {
                    _allContactDbViews = new Dictionary<string, KeyValuePair<NotesDatabase, NotesView>>();
                    foreach (var contactView in GetContactAllViews())
                    {
                        if (!_allContactDbViews.ContainsKey(contactView.Key.ReplicaID))
                            _allContactDbViews.Add(contactView.Key.ReplicaID, new KeyValuePair<NotesDatabase, NotesView>(contactView.Key, contactView.Value));
                    }
                }
                return _allContactDbViews;
            }
        }

        /// <summary>
        /// Returns null for an unknown id; a null id makes Dictionary.ContainsKey throw.
        /// </summary>
        internal NotesDatabase GetDbByReplicaId(string replicaId)
        {
            return AllContactDbViews.ContainsKey(replicaId) ? AllContactDbViews[replicaId].Key : null;
        }

        /// <summary>
        /// Returns the matching document with its book's replica id, or a null pair when no book
        /// matches.
        /// </summary>
        private KeyValuePair<NotesDocument, string> FindExtraContact(string fullName)
        {
            if (String.IsNullOrEmpty(fullName)) return new KeyValuePair<NotesDocument, string>(null, null);

            var views = GetContactExtraViews();
            NotesDocument doc = null;
            string dbId = null;
            foreach (var view in views)
            {
                doc = view.Value.GetDocumentByKey(fullName, true);
                if (doc != null)
                {
                    dbId = view.Key.ReplicaID;
                    break;
                }
            }
            return new KeyValuePair<NotesDocument, string>(doc, dbId);
        }

        /// <summary>
        /// A null or empty replica id counts as the main book, just as index entries without one
        /// are treated as local during sync.
        /// </summary>
        internal bool IsDbMain(string replicaId)
        {
            if (String.IsNullOrEmpty(replicaId)) return true;
            return _localContDb.Key.ReplicaID == replicaId;
        }

        /// <summary>
        /// The local database and the document returned by FindExtraContact are not released here.
        /// </summary>
        public void Dispose()
        {
            _localContDb.Value.Dispose();
            if (_contactExtraViews != null)
            {
                foreach (var view in _contactExtraViews) view.Value.Dispose();
            }
            foreach (var group in _groups)
                group.Dispose();
        }

        /// <summary>
        /// Makes the contact's Lotus memberships match groupNames (name to id), comparing names
        /// case-insensitively. Example: groupNames {Friends:g1, Work:g2} with only Friends in Lotus
        /// gives a tie to Friends and the contact is removed from other groups. In Both mode
        /// without moveAllToGroups, categs returns {Work:g2}.
        /// </summary>
        public void UpdateGroupMembers(string fullName, string unid, Dictionary<string, string> groupNames,
            out Dictionary<string, string> categs, bool moveAllToGroups)
        {
            // categs is assigned even on the early return, so callers always get a dictionary.
            categs = new Dictionary<string, string>();

            // Moved forward only by AddMembers through ref; removing a member does not change it.
            var lastGroupChange = DateTime.MinValue;
            if (String.IsNullOrEmpty(fullName)) return;

            var tiedGroups = new Dictionary<string, string>();
            if (_settings.ContGroupType == ContactsGroupType.Groups || _settings.ContGroupType == ContactsGroupType.Both)
            {
                var wantedGroups = new Dictionary<string, KeyValuePair<string, string>>();
                foreach (var pair in groupNames)
                {
                    var key = pair.Key.ToUpper();
                    // Keys are upper-cased for matching and the first spelling wins; the original
                    // name and id are kept for output.
                    if (!wantedGroups.ContainsKey(key)) wantedGroups.Add(key, new KeyValuePair<string,string>(pair.Key,pair.Value));
                }
                var fullNameUpper = fullName.ToUpper();
                foreach (var group in _groups)
                {
                    var groupNameUpper = group.Name.ToUpper();
                    if (wantedGroups.ContainsKey(groupNameUpper))
                    {
                        if (!tiedGroups.ContainsKey(wantedGroups[groupNameUpper].Key)) tiedGroups.Add(wantedGroups[groupNameUpper].Key, wantedGroups[groupNameUpper].Value);
                        // add user to group if not exists
                        if(!group.MembersUpper.Contains(fullNameUpper)) group.AddMembers(new List<string>{fullName}, ref lastGroupChange);
                        continue;
                    }
                    if (group.MembersUpper.Contains(fullNameUpper)) group.RemoveMember(fullName);
                }
            }

            // tiedGroups keys use the original spelling from groupNames, so removing them from
            // this copy matches exactly.
            var leftGroups = new Dictionary<string, string>(groupNames);
            foreach (var tGroup in tiedGroups)
            {
                if (leftGroups.ContainsKey(tGroup.Key)) leftGroups.Remove(tGroup.Key);
            }
            // Because && binds tighter than ||, this reads Groups || (Both && moveAllToGroups), so
            // in Groups mode missing groups are always created.
            if (_settings.ContGroupType == ContactsGroupType.Groups || _settings.ContGroupType == ContactsGroupType.Both && moveAllToGroups)
            {
                foreach (var lGroup in leftGroups) // create Lotus groups
                    CreateLotusGroup(lGroup.Key, lGroup.Value, new List<string>{fullName}, ref lastGroupChange);
            }
            else categs = new Dictionary<string, string>(leftGroups);

            // The index is updated only for a contact it already knows, storing lastGroupChange
            // (MinValue if nothing was added) and the current upper-cased group set.
            if (!String.IsNullOrEmpty(unid) && _index.ContainsValue(unid))
                _index.ReplaceLotusSyncTime(unid, lastGroupChange, true, true, GetLotusGroups(fullName, true));
        }

        /// <summary>
        /// Creates a group document in the local book, adds it to _groups so later lookups see it,
        /// and then adds the members.
        /// </summary>
        private void CreateLotusGroup(string groupName, string groupId, List<string> userFullNames, ref DateTime updateTime)
        {
            var document = _localContDb.Key.CreateDocument();
            document.ReplaceItemValue("Form", "Group"); 
            document.ReplaceItemValue("GroupTitle", "0"); 
            document.ReplaceItemValue("GroupType", "0"); 
            document.ReplaceItemValue("ListName", groupName);
            document.ReplaceItemValue("ListNameId", groupId);
            document.ReplaceItemValue("$ConflictAction", "1");
            document.ReplaceItemValue("ListDescription", Lang.Log_LotGrEngCreatedByAs);
            document.ReplaceItemValue("Type", "Group");
            // The empty using block disposes the returned item object right away; the item itself
            // stays on the document.
            using (var editor = document.CreateNamesItem("DocumentAccess", IT_TYPE.Authors, "[GroupModifier]")) { }
            using (var editor = document.CreateNamesItem("ListOwner", IT_TYPE.Authors, NotesSession.Current.UserName)) { }
            using (var editor = document.CreateNamesItem("LocalAdmin", IT_TYPE.Authors, NotesSession.Current.UserName)) { }
            var group = new LotusGroupOne(document);
            _groups.Add(group);
            group.AddMembers(userFullNames, ref updateTime);
        }

        /// <summary>
        /// Returns DateTime.Now when the index lists a group the contact no longer belongs to, so a
        /// removed group still counts as a change. Otherwise it returns the latest LastModified
        /// among the groups that contain the contact, or MinValue if there are none.
        /// </summary>
        public DateTime GetUserLastModified(string fullName, string id, string unid)
        {
            var maxDate = DateTime.MinValue;
            if (String.IsNullOrEmpty(fullName)) return maxDate;

            if (_settings.ContGroupType == ContactsGroupType.Groups || _settings.ContGroupType == ContactsGroupType.Both)
            {
                //для удаленных групп должно затронуть текущее время
                if (String.IsNullOrEmpty(id) && !String.IsNullOrEmpty(unid) && _index.ContainsValue(unid)) id = _index.GetIdByUnid(unid);
                if (!String.IsNullOrEmpty(id) && _index.LotusGroups.ContainsKey(id))
                {
                    var lotusGroups = GetLotusGroups(fullName, true);
                    var indexGroups = _index.LotusGroups[id];
                    foreach (var group in indexGroups)
                    {
                        if (!String.IsNullOrEmpty(group.Key))
                        {
                            // Index group keys are stored by UpdateGroupMembers from
                            // GetLotusGroups(fullName, true), so comparing them with upper-cased
                            // names here is consistent.
                            if (!lotusGroups.ContainsKey(group.Key))
                            {
                                maxDate = DateTime.Now;
                                break;
                            }
                        }
                    }
                }

                var fullNameUpper = fullName.ToUpper();
                foreach (var group in _groups)
                {
                    if (group.MembersUpper.Contains(fullNameUpper))
                        if (group.LastModified > maxDate)
                            maxDate = group.LastModified;
                }
            }
            return maxDate;
        }

        /// <summary>
        /// isUpper chooses whether the returned group names are upper-cased, which is the form
        /// stored in the index. The result goes through StringUtils.SortStringDictionaryByKey
        /// before it is returned.
        /// </summary>
        internal Dictionary<string, string> GetLotusGroups(string fullName, bool isUpper)
        {
            var res = new Dictionary<string, string>();
            if (String.IsNullOrEmpty(fullName)) return res;

            if (_settings.ContGroupType == ContactsGroupType.Groups || _settings.ContGroupType == ContactsGroupType.Both)
            {
                var fullNameUpper = fullName.ToUpper();
                foreach (var group in _groups)
                {
                    var groupName = isUpper ? group.Name.ToUpper() : group.Name;
                    if (group.MembersUpper.Contains(fullNameUpper) && !res.ContainsKey(groupName))
                        res.Add(groupName, group.GroupId);
                }
                StringUtils.SortStringDictionaryByKey(res);
            }

            return res;
        }
    }
}
