/*
 * Keeps a contact's Google group memberships in line with a wanted set of group names and ids, and
 * the Lotus group memberships in line with Google's. The constructor reads the Google groups feed
 * once and builds name and id lookups that every later call uses. FindUnprocessedContacts queues
 * contacts of recently changed groups. SetGroups rewrites a contact's memberships, creating
 * missing groups and recording groups it removed. NeedChangeLotusGroups decides whether Google's
 * groups should be pushed into Lotus. DeleteEmptyGroups should run after the SetGroups calls,
 * since it only considers groups that SetGroups recorded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Google.Contacts;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;
using log4net;

namespace ValbeRix.Contacs
{
    internal class GoogleGroupsEngine
    {
        private readonly AldeMexMain _aldeMexMain;
        private readonly ContactsRequest _contReq;
        /// <summary>
        /// Feed address taken from the groups feed; CreateGroupByName inserts new groups at this
        /// address.
        /// </summary>
        private readonly string _batchFeedUri;
        private readonly Settings _settings;
        private readonly ContactsIndex _index;
        private readonly LotusGroupsEngine _lotusGroupsEngine;
        /// <summary>
        /// Group name to Google group entry, one entry per name; the first group seen for a name
        /// wins.
        /// </summary>
        private readonly Dictionary<string, Group> _groups = new Dictionary<string, Group>();
        /// <summary>
        /// Group id to its name and Updated time; GetGroups uses the time to report when a
        /// contact's groups last changed.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<string, DateTime>> _groupsIds = new Dictionary<string, KeyValuePair<string, DateTime>>();
        /// <summary>
        /// Ids of the system group whose SystemGroup value is "Contacts"; GetGroups never strips
        /// these memberships, and AddMyContactsGroup can add them.
        /// </summary>
        private readonly List<string> _myContactsGroups = new List<string>();

        /// <summary>
        /// Id to name of groups that SetGroups removed from some contact; these are the only
        /// candidates DeleteEmptyGroups may delete.
        /// </summary>
        private readonly Dictionary<string, string> _groupsToDel = new Dictionary<string, string>();

        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleGroupsEngine));


        public GoogleGroupsEngine(AldeMexMain aldeMexMain, ContactsRequest contReq, Settings settings, ContactsIndex index, LotusGroupsEngine lotusGroupsEngine)
        {
            _aldeMexMain = aldeMexMain;
            _contReq = contReq;
            _settings = settings;
            _index = index;
            _lotusGroupsEngine = lotusGroupsEngine;

            // The IsStopped check comes after the feed call, so a stop request during the call
            // still cancels construction.
            Feed<Group> feed = _contReq.GetGroups();
            _batchFeedUri = feed.AtomFeed.Feed;

            if (_aldeMexMain.IsStopped)
                throw new CancelException();

            foreach (Group entry in feed.Entries)
            {
                // System groups take a display name from settings by id, and user groups use their
                // title; a group whose name comes out empty is left out of both lookups.
                string groupName = string.Empty;
                if (string.IsNullOrEmpty(entry.SystemGroup))
                    groupName = entry.Title;
                else
                {
                    if (entry.SystemGroup == "Contacts")
                        _myContactsGroups.Add(entry.Id);
                    groupName = SettingsHelper.GetGoogleSystGroupNameById(entry.Id, _settings);
                }

                if (!string.IsNullOrEmpty(groupName) && !_groups.ContainsKey(groupName))
                {
                    _groups.Add(groupName, entry);
                    if (!_groupsIds.ContainsKey(entry.Id))
                        _groupsIds.Add(entry.Id, new KeyValuePair<string, DateTime>(groupName, entry.Updated));
                }
            }
        }

        internal void FindUnprocessedContacts(ContactsIndex index, ContactsEngine contactEngine)
        {
            DateTime lastSyncTime = index.SyncTimes.ContainsKey(DocType.Google) ? index.SyncTimes[DocType.Google].Value : DateTime.MinValue;
            foreach (var group in _groups)
            {
                // The one-second margin skips groups changed at or just after the last sync; e.g.
                // with the last sync at 10:00:00, a group updated at 10:00:01 is skipped and one
                // at 10:00:02 is read.
                if (group.Value.Updated <= lastSyncTime.AddSeconds(1)) continue;

                ContactsQuery query = new ContactsQuery(ContactsQuery.CreateContactsUri("default")) { Group = @group.Value.Id };
                Feed<Contact> feed = null;
                // Makes up to three attempts with no pause between them; after the third failure
                // the exception is rethrown to the caller.
                for (int attempt = 0; attempt < 3; attempt++)
                {
                    if (_aldeMexMain.IsStopped)
                        throw new CancelException();

                    try
                    {
                        feed = _contReq.Get<Contact>(query);
                        // AtomFeed is read inside the try so that an error while the feed is
                        // loaded is caught here and retried.
                        AtomFeed atomFeed = feed.AtomFeed;
                        break;
                    }
                    catch (Exception ex)
                    {
                        _log.DebugFormat(Lang.Log_GroupsEngCantConnectGoogle, attempt + 1, ex.Message + (ex.InnerException != null ? ", Inner: " + ex.InnerException.Message : ""));
                        LogHeadersAndBody(ex);
                        if (attempt >= 2)
                            throw;
                    }
                }

                try
                {
                    foreach (Contact entry in feed.Entries)
                    {
                        if (_aldeMexMain.IsStopped)
                            throw new CancelException();

                        if (entry.Deleted)
                            continue;

                        // Raising the contact's Updated to the group's time lets a membership
                        // change count as a contact change for the contacts engine.
                        if (@group.Value.Updated > entry.Updated)
                            entry.Updated = @group.Value.Updated;

                        contactEngine.AddUnprocessedContact(entry);
                    }
                }
                catch (Exception ex)
                {
                    LogHeadersAndBody(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// For a GData request failure that carries a response with headers, logs the headers as
        /// "key: value" pairs joined by "; ", skipping empty keys, then logs the response body if
        /// it is not empty. Any other exception logs nothing.
        /// </summary>
        private static void LogHeadersAndBody(Exception ex)
        {
            GDataRequestException gDataRequestException = ex as GDataRequestException;
            if (gDataRequestException != null && gDataRequestException.Response != null && gDataRequestException.Response.Headers != null)
            {
                var headersInfo = new StringBuilder();
                foreach (string key in gDataRequestException.Response.Headers.AllKeys)
                {
                    if (string.IsNullOrEmpty(key))
                        continue;

                    if (headersInfo.Length > 0)
                        headersInfo.Append("; ");
                    headersInfo.Append(string.Format("{0}: {1}", key, gDataRequestException.Response.Headers.Get(key)));
                }
                _log.DebugFormat("Response headers: {0}", headersInfo);

                var responce = gDataRequestException.Response.GetResponseStream();
                if (responce == null)
                    return;

                var reader = new System.IO.StreamReader(responce);
                string text = reader.ReadToEnd();
                if (!string.IsNullOrEmpty(text))
                    _log.DebugFormat("Response: {0}", text);
            }
        }

        /// <summary>
        /// Returns the contact's groups as name to id, limited to known groups whose membership is
        /// not marked deleted. lastModified becomes the latest Updated time among those groups, or
        /// DateTime.MinValue if there are none. Changes the passed collection: memberships of
        /// unknown groups and deleted memberships are removed, except those pointing at a My
        /// Contacts group.
        /// </summary>
        public Dictionary<string, string> GetGroups(ExtensionCollection<GroupMembership> memberships, out DateTime lastModified)
        {
            var retDict = new Dictionary<string, string>();
            lastModified = DateTime.MinValue;
            if (memberships == null)
                return retDict;

            var membershipsForRemoving = new List<GroupMembership>();
            foreach (GroupMembership membership in memberships)
            {
                if (_groupsIds.ContainsKey(membership.HRef) && membership.Deleted != "true")
                {
                    retDict.Add(_groupsIds[membership.HRef].Key, membership.HRef);
                    if (_groupsIds[membership.HRef].Value > lastModified)
                        lastModified = _groupsIds[membership.HRef].Value;
                }
                else if (!_myContactsGroups.Contains(membership.HRef))
                    membershipsForRemoving.Add(membership);
            }

            foreach (GroupMembership membership in membershipsForRemoving)
                memberships.Remove(membership);

            return retDict;
        }

        /// <summary>
        /// groups is the wanted set as name to id. System groups are matched by id and user groups
        /// by name. Example: wanted {"Friends": ""} with a current membership in Work yields
        /// Friends added (created if unknown) and Work removed, with Work's id recorded for
        /// DeleteEmptyGroups.
        /// </summary>
        public void SetGroups(Contact contact, Dictionary<string, string> groups)
        {
            if (contact.GroupMembership == null)
                return;
           
            //-- remove memberships marked as deleted
            var membershipsForRemoving = new List<GroupMembership>();
            foreach (GroupMembership membership in contact.GroupMembership)
            {
                if (membership.Deleted == "true")
                    membershipsForRemoving.Add(membership);
            }

            foreach (GroupMembership membership in membershipsForRemoving)
                contact.GroupMembership.Remove(membership);

            DateTime dt;
            // GetGroups also strips unknown-group memberships from the contact, so only known
            // groups remain for the comparison below.
            Dictionary<string, string> googleGroups = GetGroups(contact.GroupMembership, out dt);

            var groupsToAdd = new List<string>();
            var groupsToRemove = new List<string>();

            foreach (KeyValuePair<string, string> pair in groups)
            {
                // A wanted system group is added by id directly, and is never put on the list of
                // names to create.
                if (!string.IsNullOrEmpty(pair.Value) && _groupsIds.ContainsKey(pair.Value) && !string.IsNullOrEmpty(SettingsHelper.GetGoogleSystGroupNameById(pair.Value, _settings)))
                {
                    if (!googleGroups.ContainsValue(pair.Value))
                        contact.GroupMembership.Add(new GroupMembership { HRef = pair.Value });
                    continue;
                }

                if (!string.IsNullOrEmpty(pair.Key) && !googleGroups.ContainsKey(pair.Key))
                    groupsToAdd.Add(pair.Key);
            }

            foreach (KeyValuePair<string, string> pair in googleGroups)
            {
                // Current system groups are dropped when their id is not wanted; user groups are
                // dropped when their name is not wanted.
                if (!string.IsNullOrEmpty(pair.Value) && !string.IsNullOrEmpty(SettingsHelper.GetGoogleSystGroupNameById(pair.Value, _settings)))
                {
                    if (!groups.ContainsValue(pair.Value))
                        groupsToRemove.Add(pair.Value);
                    continue;
                }

                if (!groups.ContainsKey(pair.Key))
                    groupsToRemove.Add(pair.Key);
            }

            foreach (string groupName in groupsToAdd)
            {
                // Only CreateGroupByName returns null, for excluded or blank names, and then no
                // membership is added.
                string groupId = _groups.ContainsKey(groupName) ? _groups[groupName].Id : CreateGroupByName(groupName);
                if (!string.IsNullOrEmpty(groupId))
                    contact.GroupMembership.Add(new GroupMembership { HRef = groupId });
            }

            foreach (string groupName in groupsToRemove)
            {
                // groupsToRemove holds names for user groups and ids for system groups; an entry
                // found as a name is looked up and recorded for deletion, and any other entry is
                // taken as an id.
                string id = null;
                if (_groups.ContainsKey(groupName))
                {
                    id = _groups[groupName].Id;
                    if (!_groupsToDel.ContainsKey(id))
                        _groupsToDel.Add(id, groupName);
                }
                else
                    id = groupName;

                if (_groupsIds.ContainsKey(id))
                {
                    GroupMembership groupMembh = null;
                    foreach (GroupMembership membership in contact.GroupMembership)
                    {
                        if (membership.HRef == id)
                            groupMembh = membership;
                    }
                    if (groupMembh != null)
                        contact.GroupMembership.Remove(groupMembh);
                }
            }

            AddMyContactsGroup(contact.GroupMembership);
        }

        /// <summary>
        /// Does nothing unless the ContMoveToMyCont setting is on; otherwise adds each My Contacts
        /// group the contact is not already in, without duplicating existing ones.
        /// </summary>
        private void AddMyContactsGroup(ExtensionCollection<GroupMembership> memberships)
        {
            if (!_settings.ContMoveToMyCont)
                return;

            List<string> myContGroups = new List<string>();
            foreach (GroupMembership member in memberships)
            {
                if (_myContactsGroups.Contains(member.HRef))
                    myContGroups.Add(member.HRef);
            }

            foreach (string group in _myContactsGroups)
            {
                if (!myContGroups.Contains(group))
                    memberships.Add(new GroupMembership { HRef = group });
            }
        }

        /// <summary>
        /// Returns the id of an existing group with this name, creating and caching the group if
        /// needed; returns null for an excluded name or a blank name. The debugger string collects
        /// progress marks, and they are logged with the error if any step throws.
        /// </summary>
        private string CreateGroupByName(string groupName)
        {
            List<string> excludedNames = new List<string>() { "Starred in Android" };
            if (excludedNames.Contains(groupName))
                return null;

            AldemexDebugger debugger = new AldemexDebugger(SyncType.Types.Contacts, "GoogleGroupsEngine.CreateGroupByName");
            try
            {
                if (string.IsNullOrEmpty(groupName) || string.IsNullOrEmpty(groupName.Trim()))
                    return null;

                debugger += "#1 (" + groupName + ")";

                if (_groups.ContainsKey(groupName))
                    return _groups[groupName].Id;

                debugger += "#2";

                Group gr = new Group { Title = groupName };
                // The new group carries an extended property marking that this program created it.
                Google.GoogleHelper.SetExtendedProperty(gr, "CreatedByAldemex", "Yes");

                debugger += "#3";

                Group newEntry = _contReq.Insert(new Uri(this._batchFeedUri), gr);

                debugger += "#4";

                // The cache is keyed by the title the server returns, so later lookups match what
                // Google stored.
                _groups.Add(newEntry.Title, newEntry);
                debugger += "#5";

                _groupsIds.Add(newEntry.Id, new KeyValuePair<string, DateTime>(newEntry.Title, newEntry.Updated));
                debugger += "#6";

                return newEntry.Id;
            }
            catch (Exception ex)
            {
                _log.DebugFormat("Error in GoogleGroupsEngine.CreateGroupByName: {0}. Debug: {1}", ex.Message, debugger);
                throw;
            }
        }

        /// <summary>
        /// Deletes recorded groups that no non-deleted membership refers to among the contacts
        /// returned by GetContacts. Errors are logged as warnings and not rethrown.
        /// </summary>
        internal void DeleteEmptyGroups()
        {
            try
            {
                if (_groupsToDel.Count <= 0)
                    return;
                List<string> usedGroups = new List<string>();
                Feed<Contact> feed = _contReq.GetContacts();
                foreach (Contact entry in feed.Entries)
                {
                    foreach (GroupMembership membership in entry.GroupMembership)
                        if (membership.Deleted != "true" && !usedGroups.Contains(membership.HRef))
                            usedGroups.Add(membership.HRef);
                }

                foreach (KeyValuePair<string, string> pair in _groupsToDel)
                {
                    if (!usedGroups.Contains(pair.Key))
                        _contReq.Delete(new Uri(pair.Key), "*");
                }
            }
            catch (Exception ex)
            {
                _log.WarnFormat("Error in GoogleGroupsEngine.DeleteEmptyGroups: {0}", ex.Message);
            }
        }

		//-- if groups are not synced : return
		//-- if lotus is not readonly : return
		//-- if lotus last modified > google last modified : return
		//-------------------
		//-- if lotus groups differ from the groups in DB : return
		//-- else check google groups with lotus groups. If difference : change lotus and return
		internal bool NeedChangeLotusGroups(LotusContact lotusCont, GoogleContact googleCont)
        {
            // Returns true only after it has written Google's groups into Lotus and refreshed
            // lotusCont.Others.Groups. Every other path leaves Lotus unchanged.
            if (_settings.ContGroupType != ContactsGroupType.Groups && _settings.ContGroupType != ContactsGroupType.Both)
                return false;

            if (!lotusCont.IsReadOnly)
                return false;

            if (lotusCont.ModifiedTime > googleCont.ModifiedTime)
                return false;

            //-- check DB
            Dictionary<string, string> lotusDbGroup = _index.LotusGroups.ContainsKey(googleCont.Id) ? ListToUpper(_index.LotusGroups[googleCont.Id]) : new Dictionary<string, string>();

            //-- check lotus 
            Dictionary<string, string> lotusEmailGroups = ListToUpper(_lotusGroupsEngine.GetLotusGroups(lotusCont.LotusFullName, true));

            if (!AreListsEqual(lotusEmailGroups, lotusDbGroup, _settings))
                return false;


            //-- check google
            DateTime googleGroupsModified;
            // GetGroups also strips unknown and deleted memberships from the Google document as a
            // side effect.
            Dictionary<string, string> googleGroups = GetGroups(googleCont.GoogleDoc.GroupMembership, out googleGroupsModified);

            Dictionary<string, string> googleGroupsUpper = ListToUpper(googleGroups);
            if (AreListsEqual(lotusEmailGroups, googleGroupsUpper, _settings))
                return false;


            Dictionary<string, string> members;
            _lotusGroupsEngine.UpdateGroupMembers(lotusCont.LotusFullName, lotusCont.Unid, googleGroups, out members, true);

            lotusCont.Others.Groups = _lotusGroupsEngine.GetLotusGroups(lotusCont.LotusFullName, false);

            return true;
        }

        /// <summary>
        /// Copies the map with uppercased keys; when two keys differ only in case, the first one
        /// enumerated keeps its value.
        /// </summary>
        private static Dictionary<string, string> ListToUpper(Dictionary<string, string> inList)
        {
            var outList = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> pair in inList)
            {
                var upper = pair.Key.ToUpper();
                if (!outList.ContainsKey(upper))
                    outList.Add(upper, pair.Value);
            }
            return outList;
        }

        /// <summary>
        /// Maps of different sizes are never equal; otherwise each entry of list1 must be found in
        /// list2 by the DictContainsGroup rule.
        /// </summary>
        private static bool AreListsEqual(Dictionary<string, string> list1, Dictionary<string, string> list2, Settings settings)
        {
            if (list1.Count != list2.Count)
                return false;

            foreach (KeyValuePair<string, string> pair1 in list1)
            {
                if (!DictContainsGroup(pair1, list2, settings))
                    return false;
            }

            foreach (KeyValuePair<string, string> pair2 in list2)
            {
                if (!DictContainsGroup(pair2, list2, settings))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// A system group, meaning one with an id that settings name, is matched by id among the
        /// values; any other group is matched by name among the keys.
        /// </summary>
        private static bool DictContainsGroup(KeyValuePair<string, string> group, Dictionary<string, string> otherGroups, Settings settings)
        {
            if (!string.IsNullOrEmpty(group.Value) && !string.IsNullOrEmpty(SettingsHelper.GetGoogleSystGroupNameById(group.Value, settings)))
                return otherGroups.ContainsValue(group.Value);

            return otherGroups.ContainsKey(group.Key);
        }
    }
}
