/*
 * Wraps one Google contact entry as a sync-side contact. The constructor repairs custom field
 * keys, links the entry to its Lotus counterpart through the shared ContactsIndex, and builds one
 * section object per data area from the same entry. Update and Remove do not call Google directly;
 * they queue an update or delete on the shared BatchProcessor, keyed by the Lotus unid. Update
 * first runs a GoogleContactCreator visitor over this contact so that it can write into the entry
 * before the entry is queued.
 */
using System.Collections.Generic;
using System.Reflection;
using ValbeRix.Contacs.Google;
using Google.Contacts;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Google contact.
    /// </summary>
    class GoogleContact : BaseContact
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// GoogleDoc
        /// </summary>
        public readonly Contact GoogleDoc;
        /// <summary>
        /// Maps Google ids to Lotus unids and holds per-id Google sync times.
        /// </summary>
        private readonly ContactsIndex _index;
        private readonly BatchProcessor _batch;
        private readonly GoogleGroupsEngine _groups;
        private readonly ValbeRix.Domino.NotesDatabase _localNamesDb;
        private readonly Settings _settings;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="googleDoc"></param>
        /// <param name="index"></param>
        /// <param name="batch"></param>
        /// <param name="groups"></param>
        /// <param name="localNamesDb"></param>
        /// <param name="settings"></param>
        public GoogleContact(Contact googleDoc, ContactsIndex index, BatchProcessor batch, GoogleGroupsEngine groups, ValbeRix.Domino.NotesDatabase localNamesDb, Settings settings)
        {
            GoogleDoc = googleDoc;
            _index = index;
            _batch = batch;
            _groups = groups;
            _docType = DocType.Google;
            _localNamesDb = localNamesDb;
            _settings = settings;

            // Runs before any section reads the entry, so GoogleContactOthers only ever sees
            // non-empty, unique custom field keys.
            FixUserDefinedFields(googleDoc);

            _id = googleDoc.Id;
            // When the index has no entry for this Google id, the unid is left unset.
            if (_index.ContainsKey(_id))
                _unid = _index[_id];

            _selfUri = googleDoc.Self;

            // Keeps the later of the current modified time and the entry's Updated stamp. The
            // groups section can raise it again further down.
            if (googleDoc.Updated > _modifiedTime)
                _modifiedTime = googleDoc.Updated;

            if (_index.GoogleSyncTimes.ContainsKey(_id))
                _lastSyncTime = _index.GoogleSyncTimes[_id];

            _names = new GoogleContactNames(googleDoc, this, _settings);
            _emails = new GoogleContactEmails(googleDoc, this);
            _postAddress = new GoogleContactPostAddr(googleDoc, this);
            _phones = new GoogleContactPhones(googleDoc, this);
            _dates = new GoogleContactDates(googleDoc, this);
            _persons = new GoogleContactPersons(googleDoc, this);
            // Passed by ref so that group changes newer than the entry itself move this contact's
            // modified time forward.
            _others = new GoogleContactOthers(googleDoc, _batch, _groups, ref _modifiedTime, this, settings);

            // Called only after every section exists, so it can inspect all of them.
            MarkEmptyContact(_settings);
        }

        /// <summary>
        /// Gives each custom field with a null, empty or duplicate key a new key of the form
        /// UserField_N. The first holder of each key keeps it. Example: keys A, empty, A,
        /// UserField_1. The first pass keeps A and UserField_1. The empty one then becomes
        /// UserField_2, because 1 is taken, and the second A becomes UserField_3. The counter never
        /// resets, so no two new keys collide.
        /// </summary>
        private static void FixUserDefinedFields(Contact googleDoc)
        {
            if (googleDoc == null || googleDoc.ContactEntry == null || googleDoc.ContactEntry.UserDefinedFields == null)
                return;

            var usedKeys = new Dictionary<string, global::Google.GData.Contacts.UserDefinedField>();
            var needFix = new List<global::Google.GData.Contacts.UserDefinedField>();
            foreach (var userDefinedField in googleDoc.ContactEntry.UserDefinedFields)
            {
                // Null fields are skipped entirely and get no key.
                if (userDefinedField == null)
                    continue;
                if (!string.IsNullOrEmpty(userDefinedField.Key) && !usedKeys.ContainsKey(userDefinedField.Key))
                    usedKeys.Add(userDefinedField.Key, userDefinedField);
                else
                    needFix.Add(userDefinedField);
            }

            long newKeyNameIndex = 0;
            foreach (var fixItem in needFix)
            {
                while (true)
                {
                    newKeyNameIndex++;
                    var newKey = "UserField_" + newKeyNameIndex;
                    if (usedKeys.ContainsKey(newKey))
                        continue;
                    fixItem.Key = newKey;
                    usedKeys.Add(fixItem.Key, fixItem);
                    break;
                }
            }
        }

        internal override void Accept(BaseVisitorContacts visitor)
        {
            visitor.Visit(this);
            // The contact-level Visit runs before base.Accept, so a visitor sees the Google
            // contact before anything the base class passes it.
            base.Accept(visitor);
        }

        public override bool Remove()
        {
            // The entry is saved to XML before the delete is queued, while GoogleDoc still holds
            // all its data.
            Google.GoogleHelper.SaveContactToXml(GoogleDoc);

            // This only queues the delete. The true result means it was queued, not that Google
            // carried it out.
            _batch.Add(null, GoogleDoc, global::Google.GData.Client.GDataBatchOperationType.delete, _unid);

            return true;
        }

        public override void Update()
        {
            // Writes the Lotus replica id and unid into the Google entry before the creator and
            // the batch see it.
            Google.GoogleHelper.SetLotusUnid(GoogleDoc, "LotusContactUnid", _localNamesDb.ReplicaID, _unid);

            var googleConCreator = new GoogleContactCreator(GoogleDoc, false, _batch, _unid, _groups, _settings);
            Accept(googleConCreator);

            // Queued after the visitor has run, so the batch carries the entry as the creator left
            // it.
            _batch.Add(null, GoogleDoc, global::Google.GData.Client.GDataBatchOperationType.update, _unid);
        }
    }
}
