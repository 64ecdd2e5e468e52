/*
 * Wraps one Domino contact document as a sync-side contact. The constructor reads the document's
 * unid and FullName and looks up the matching Google id and self URI in the shared ContactsIndex.
 * It takes the modified time as the later of the document's time and its group membership's time,
 * then builds one section object per data area. Update writes the section data back into the
 * document through a LotusContactCreator visitor, saves it and records the new sync time in the
 * index. Remove detaches the contact from its Lotus groups; in the main database only, it also
 * archives and deletes the document. Both log any failure and rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ValbeRix.Contacs.Google;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Lotus contact.
    /// </summary>
    class LotusContact : BaseContact
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private readonly ValbeRix.Domino.NotesDocument _lotusDoc;
        /// <summary>
        /// Holds the first value of the document's FullName item, or an empty string. It is the
        /// member name used in Lotus group lookups and updates.
        /// </summary>
        private readonly string _lotusFullName;
        private readonly string _replicaID;
        private readonly ContactsIndex _index;
        private readonly GoogleGroupsEngine _groups;
        private readonly Settings _settings;
        private readonly LotusGroupsEngine _lotusGroups;
        private readonly ContactsEngine _contactsEngine;

        internal Domino.NotesDocument LotusDoc { get => _lotusDoc; }
        internal string LotusFullName { get => _lotusFullName; }
        internal string ReplicaId { get => _replicaID; }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="lotusDoc"></param>
        /// <param name="replicaId"></param>
        /// <param name="isReadOnly"></param>
        /// <param name="index"></param>
        /// <param name="groups"></param>
        /// <param name="settings"></param>
        /// <param name="lotusGroups"></param>
        /// <param name="contactsEngine"></param>
        public LotusContact(ValbeRix.Domino.NotesDocument lotusDoc, string replicaId, bool isReadOnly, ContactsIndex index, GoogleGroupsEngine groups, Settings settings,
            LotusGroupsEngine lotusGroups, ContactsEngine contactsEngine)
        {
            AldemexDebugger debugger = new AldemexDebugger(SyncType.Types.Contacts, "LotusContact.ctr");
            _lotusDoc = lotusDoc;
            _replicaID = replicaId;
            _isReadOnly = isReadOnly;
            _index = index;
            _groups = groups;
            _settings = settings;
            _lotusGroups = lotusGroups;
            _docType = DocType.Lotus;
            _contactsEngine = contactsEngine;

            _unid = lotusDoc.UniversalID;

            // Reverse lookup: the index is keyed by Google id, so the id is found from the unid.
            // With a null index or no match, the id and self URI stay unset.
            if (_index != null && _index.ContainsValue(_unid))
            {
                _id = _index.GetIdByUnid(_unid);
                _selfUri = _index.GetSelfUri(_id);
            }
            debugger += "#1";

            List<string> lotudFullNames = LotusHelper.GetItemValue<string>(lotusDoc, "FullName", true);
            // Only the first FullName value is kept; a missing or empty item gives an empty
            // string.
            _lotusFullName = lotudFullNames != null && lotudFullNames.Count > 0 ? lotudFullNames[0] : "";

            // Starts from the last change to the contact's group membership, so a group edit alone
            // can raise the modified time. The document's own LastModified replaces it when it is
            // later.
            _modifiedTime = _lotusGroups.GetUserLastModified(_lotusFullName, _id, _unid);
            if (lotusDoc.LastModified > _modifiedTime)
                _modifiedTime = lotusDoc.LastModified;

            // Lotus sync times are keyed by unid, while the Google side keys them by Google id.
            if (_index != null && _index.LotusSyncTimes.ContainsKey(_unid))
                _lastSyncTime = _index.LotusSyncTimes[_unid];
            debugger += "#2";

            _names = new LotusContactNames(lotusDoc, this, settings);
            debugger += "#3";
            _emails = new LotusContactEmails(lotusDoc, _contactsEngine, this);
            debugger += "#4";
            _postAddress = new LotusContactPostAddr(lotusDoc, this);
            debugger += "#5";
            _phones = new LotusContactPhones(lotusDoc, this);
            debugger += "#6";
            _dates = new LotusContactDates(lotusDoc, this);
            debugger += "#7";
            _persons = new LotusContactPersons(lotusDoc, this);
            debugger += "#8";
            _others = new LotusContactOthers(lotusDoc, _settings, _lotusGroups, this);
            debugger += "#9";

            // Runs only after all sections have been built.
            MarkEmptyContact(_settings);
            debugger += "#10";
        }

        internal override void Accept(BaseVisitorContacts visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
        }

        public override bool Remove()
        {
            // Built only for the error log. It falls back to first and last name when the full
            // name is empty.
            string infoAboutContact = string.Empty;
            try
            {
                infoAboutContact = _names.FullName;
                if (string.IsNullOrEmpty(infoAboutContact))
                    infoAboutContact = _names.FirstName + " " + _names.LastName;

                // Group removal below happens for every replica; archiving and deleting the
                // document happen only for the main database.
                bool isDbMain = _lotusGroups.IsDbMain(_replicaID);

                //first remove contact to remove all groups association
                Dictionary<string, string> unknownGroups;
                _lotusGroups.UpdateGroupMembers(_lotusFullName, string.Empty, new Dictionary<string, string>(), out unknownGroups, false);

                if (isDbMain)
                {
                    // The document is archived to XML before it is deleted, while it still exists.
                    Google.GoogleHelper.SaveContactToXml(_lotusDoc, _replicaID, _index, _groups, _settings, _lotusGroups, _contactsEngine);

                    if (_lotusDoc != null && _lotusDoc.IsValid && !_lotusDoc.IsDeleted)
                        _lotusDoc.Remove(true);
                }

                // Also returns true for a non-main replica, where only the group association has
                // been removed.
                return true;
            }
            catch (Exception)
            {
                _log.ErrorFormat("Can't remove contact ({0}): {1}", _unid, infoAboutContact);
                // The bare throw keeps the original stack trace after logging which contact
                // failed.
                throw;
            }
        }

        public override void Update()
        {
            string infoAboutContact = string.Empty;
            try
            {
                infoAboutContact = _names.FullName;
                if (string.IsNullOrEmpty(infoAboutContact))
                    infoAboutContact = _names.FirstName + " " + _names.LastName;

                // The creator visitor writes this contact's section data into the same document
                // object that is saved below.
                LotusContactCreator lotusConCreator = new LotusContactCreator(_lotusDoc, false, _contactsEngine, _settings, _index);

                Accept(lotusConCreator);
                // Written before the save, so the Google id and self URI are stored along with the
                // rest of the document.
                LotusHelper.SaveGoogleIdToLotus(_settings, _lotusDoc, _id, _selfUri);

                try
                {
                    _lotusDoc.Save(true, false, true);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // Only an author-permission failure is tolerated: it is logged and the update
                    // carries on, so the sync time below is still recorded. Any other COM error is
                    // rethrown.
                    if (ex.ToString().Contains("since you are not listed as an allowable Author"))
                    {
                        _log.ErrorFormat("Can't save contact ({0}): {1}. ReplicaID: {2}", infoAboutContact, ex.Message, _replicaID);
                    }
                    else
                        throw;
                }

                // Records the document's LastModified after the save, together with its current
                // Lotus groups.
                _index.ReplaceLotusSyncTime(_unid, _lotusDoc.LastModified, true, true, _lotusGroups.GetLotusGroups(_lotusFullName, true));
            }
            catch (Exception)
            {
                _log.WarnFormat(Lang.Log_LotusContCantUpdate, _unid, infoAboutContact);
                throw;
            }
        }
    }
}
