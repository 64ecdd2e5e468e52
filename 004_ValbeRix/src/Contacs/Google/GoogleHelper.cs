/*
 * Handles the Google-side storage details of contact sync. The Notes document ids for a contact
 * are kept in one extended property as a comma-separated list of "replicaId-unid" entries.
 * SetLotusUnid writes that list and GetLotusUnids reads it back per database. Before writing,
 * duplicate, empty and oversized extended properties are removed. Both SaveContactToXml overloads
 * write a backup copy of a contact into the data folder: the entry's XML is gzip-compressed, then
 * passed to RijndaelHelper. SavePhotoToContact uploads a photo stream and returns the eTag Google
 * sends back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using Google.GData.Extensions;
using Google.GData.Client;
using ValbeRix.Domino;
using log4net;

namespace ValbeRix.Contacs.Google
{
    static class GoogleHelper
    {
        static readonly ILog _log = LogManager.GetLogger(typeof(GoogleHelper));
        /// <summary>
        /// The name match ignores case. An empty string is returned both when no property matches
        /// and when the collection is null, so callers cannot tell these two cases apart.
        /// </summary>
        public static string GetExtendedProperty(global::Google.Contacts.Contact contact, string propName)
        {
            if (contact.ExtendedProperties == null) return string.Empty;
            foreach (var p in contact.ExtendedProperties)
            {
                if (p.Name.ToLower().CompareTo(propName.ToLower()) == 0)
                    return p.Value;
            }
            return string.Empty;
        }        

        /// <summary>
        /// Marks a property for removal when its value is empty, when its name (case-insensitive)
        /// was already seen earlier in the collection, or when its value is over 1000 characters.
        /// The first property with a given name wins.
        /// </summary>
        private static void DelEmptyAndHugeExtendedProperties(global::Google.Contacts.ContactBase googleContact)
        {
            List<ExtendedProperty> strangeProps = new List<ExtendedProperty>();
            // iterate an additional list contains names of proceeded properties
            // as unfortunatelly during our manipulations we can slightly damage some props values
            // and GContact.ExtendProperties can contain therefore two properties with the same name
            List<string> procceedProps = new List<string>(); 
            foreach (var prop in googleContact.ExtendedProperties)
            {
                string propName = (prop.Name ?? "").ToLower();
                if (string.IsNullOrEmpty(prop.Value))
                    strangeProps.Add(prop);
                else if (procceedProps.Contains(propName)) // this property was already proceeded
                    strangeProps.Add(prop);
                else if (!string.IsNullOrEmpty(prop.Value) && prop.Value.Length > 1000) // Google contacts can handle till can contain properties up to 1kb long
                        strangeProps.Add(prop);
                // The name is recorded even when the property itself is removed, so a later
                // property with the same name is also removed, even if its value is valid.
                procceedProps.Add(propName);
            }
            // properties are removed in a separate cycle, as the collection can't be changed while it is iterated above
            foreach (var exProp in strangeProps)
                googleContact.ExtendedProperties.Remove(exProp);
        }

        /// <summary>
        /// Replaces this replica's entry in the id list with replicaId-unid and keeps at most two
        /// older entries from other replicas. For example, "A-1,B-2,C-3" with replica B and unid 9
        /// keeps the last two entries "B-2,C-3", drops B-2, and stores "C-3,B-9".
        /// </summary>
        public static void SetLotusUnid(global::Google.Contacts.Contact contact, string propName, string replicaId, string unid)
        {
            DelEmptyAndHugeExtendedProperties(contact);

            string exProps = GetExtendedProperty(contact, propName);

            List<string> unids = new List<string>();
            string curRepUnid = replicaId + "-";
            if (!string.IsNullOrEmpty(exProps))
                // this is for avoiding the case when on the same google account can work more then 2 databases
                // in this case old unids should be removed
            {
                string[] dbUnids = exProps.Split(',');
                if(dbUnids.Length > 2)
                    dbUnids = dbUnids.Skip(dbUnids.Length - 2).ToArray();
                foreach (string u in dbUnids)
                {
                    if (string.IsNullOrEmpty(u)) continue;
                    // The trailing dash in curRepUnid prevents a replica id from matching a longer
                    // id that merely starts with it.
                    if (!u.StartsWith(curRepUnid))
                        unids.Add(u);
                }
            }
            unids.Add(curRepUnid + unid);

            SetExtendedProperty(contact, propName, string.Join(",", unids.ToArray()));
        }

        // Just to read: https://developers.google.com/google-apps/contacts/v3/reference                
        internal static void SetExtendedProperty(global::Google.Contacts.ContactBase googleContact, string propName, string propValue)
        {
            // Removes every property with exactly this name (case-sensitive) before adding the new
            // one, so at most one property with that exact name remains.
            List<ExtendedProperty> props = new List<ExtendedProperty>();
            foreach (ExtendedProperty ep in googleContact.ExtendedProperties)
            {
                if (ep != null && ep.Name == propName)
                    props.Add(ep);
            }
            foreach (ExtendedProperty p in props)
                googleContact.ExtendedProperties.Remove(p);
            if (!string.IsNullOrEmpty(propValue))
            {
                // The count is checked after the removal, so replacing an existing value still
                // works at nine other properties. A new name is added only while fewer than ten
                // properties exist; otherwise only a warning listing the current names is logged.
                if (googleContact.ExtendedProperties.Count < 10)
                    googleContact.ExtendedProperties.Add(new ExtendedProperty(propValue, propName));
                else
                    _log.WarnFormat(Lang.Log_GHelperTooManyPops, GetExtendedPropArray(googleContact.ExtendedProperties));
            }
            else
                _log.WarnFormat(Lang.Log_GHelperTryAddNullVal, propName, Environment.StackTrace);
        }

        private static string GetExtendedPropArray(ExtensionCollection<ExtendedProperty> extendProps)
        {
            List<string> retProps = new List<string>();
            foreach (ExtendedProperty ep in extendProps)
                retProps.Add(ep.Name);
            return string.Join(",", retProps.ToArray());
        }

        /// <summary>
        /// Returns replica id to unid for each given database that has an entry in the list.
        /// Databases with no entry are left out. The unid is everything after the "replicaId-"
        /// prefix, trimmed. Two entries for the same replica make Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public static Dictionary<string, string> GetLotusUnids(global::Google.Contacts.Contact contact, string propName, 
            Dictionary<NotesDatabase, NotesView> dbs)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            string lotusIds = GetExtendedProperty(contact, propName);
            if (string.IsNullOrEmpty(lotusIds)) return ret;
            string[] idsArray = lotusIds.Split(',');
            foreach (var db in dbs)
            {
                string curReplicaId = db.Key.ReplicaID + "-";
                foreach (string pair in idsArray)
                {
                    if (string.IsNullOrEmpty(pair)) continue;
                    if (pair.StartsWith(curReplicaId))
                        ret.Add(db.Key.ReplicaID, pair.Substring(curReplicaId.Length).Trim());                    
                }
            }
            return ret;
        }

        /// <summary>
        /// Backs up a Google contact under Contacts\Google in the data folder. Any failure is
        /// logged as a warning and is not rethrown.
        /// </summary>
        public static void SaveContactToXml(global::Google.Contacts.Contact contact)
        {
            string id = string.Empty;
            try
            {
                id = contact.Id.Trim();
                int slashIndex = id.LastIndexOf("/");
                // One trailing slash is stripped, so an id ending in "/abc/" still yields the
                // short name "abc".
                if (slashIndex == (id.Length - 1))
                {
                    id = id.Substring(0, id.Length - 1).Trim();
                    slashIndex = id.LastIndexOf("/");
                }
                string shortName = slashIndex < 0 ? id : id.Substring(slashIndex + 1);
                if (string.IsNullOrEmpty(shortName))
                {
                    _log.WarnFormat(Lang.Log_GHelperCantFindFileName, id);
                    return;
                }
                string fileName;
                string contactFileName = shortName;
                int cnt = 0;
                string backupFolder = Path.Combine(Settings.GetDataFolder(), "Contacts\\Google");
                Directory.CreateDirectory(backupFolder); // if directory exists noting will happened
                // Finds the first free name so that existing backups are never overwritten. For
                // example, if abc.xmlx exists, the loop tries abc_1.xmlx, then abc_2.xmlx, and so
                // on.
                while (true)
                {
                    fileName = Path.Combine(backupFolder, contactFileName + ".xmlx");
                    if (!File.Exists(fileName))
                        break;
                    else
                        contactFileName = shortName + "_" + (++cnt);
                }                
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    EncryptContact(contact.ContactEntry, fs);
            }
            catch (Exception ex)
            {
                _log.WarnFormat(Lang.Log_GHelperCantBackupGCont, id, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Backs up a Notes document by converting it into a new Google contact with
        /// GoogleContactCreator and saving that entry under Contacts\Lotus, named by the document's
        /// UniversalID. Errors are logged, not rethrown.
        /// </summary>
        internal static void SaveContactToXml(NotesDocument lotusDoc, string replicaId, ContactsIndex index, GoogleGroupsEngine groups,
            Settings settings, LotusGroupsEngine lotusGroups, ContactsEngine contactsEngine)
        {
            string id = string.Empty;
            try
            {
                id = lotusDoc.UniversalID;
                // do not need SendingAddress in this case (we use it just to generate a Google unid)
                LotusContact lotusCont = new LotusContact(lotusDoc, replicaId, false, index, null, settings, lotusGroups, contactsEngine);
                global::Google.Contacts.Contact gCont = new global::Google.Contacts.Contact();
                GoogleContactCreator creator = new GoogleContactCreator(gCont, false, null, lotusCont.Unid, null, settings);
                // The creator fills gCont from the Notes contact's data, so gCont must not be
                // saved before this call.
                lotusCont.Accept(creator);
                string fileName;
                string contactFileName = id;
                int cnt = 0;
                string backupFolder = Path.Combine(Settings.GetDataFolder(), "Contacts\\Lotus");
                Directory.CreateDirectory(backupFolder); // if directory exists noting will happened
                while (true)
                {
                    fileName = Path.Combine(backupFolder, contactFileName + ".xmlx");
                    if (!File.Exists(fileName))
                        break;
                    else
                        contactFileName = id + "_" + (++cnt);
                }
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    EncryptContact(gCont.ContactEntry, fs);
            }
            catch (Exception ex)
            {                
                _log.WarnFormat(Lang.Log_GHelperCantBackupLotusCont, id, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// The compressed bytes are read from the memory stream only after the gzip stream is
        /// closed, so the output includes the final compressed data.
        /// </summary>
        private static void EncryptContact(global::Google.GData.Contacts.ContactEntry contact, FileStream fs)
        {
            using (MemoryStream contactStream = new MemoryStream())
            {
                using (GZipStream compressed = new GZipStream(contactStream, CompressionMode.Compress))
                {
                    contact.SaveToXml(compressed);
                    // Closing flushes the gzip footer into contactStream. ToArray on a
                    // MemoryStream still works after the stream is closed.
                    compressed.Close();
                    RijndaelHelper.EncryptBytesToStream(contactStream.ToArray(), fs);
                }
            }
        }

        // Method returns the new google contact photo eTag
        public static string SavePhotoToContact(global::Google.Contacts.Contact contact, global::Google.Contacts.ContactsRequest contReq, Stream srcStream, Settings settings)
        {
            // Returns null, without uploading, when photo sync is turned off in the settings.
            if (!settings.ContNeedSyncPhotos)
                return null;

            string imgFormat = LotusHelper.GetImageFormat(srcStream, false, false) ?? "jpg";

            // The upload must start from the first byte, whatever position format detection left
            // the stream at. The format falls back to jpg when it cannot be detected.
            srcStream.Position = 0;

            string curETag;
            using (Stream curPhotoStream = contReq.Service.StreamSend(contact.PhotoUri, srcStream, GDataRequestType.Update, "image/" + imgFormat, null, contact.PhotoEtag))
            {
                // The new eTag is read only when the service returns a GDataReturnStream;
                // otherwise the method returns null.
                curETag = curPhotoStream is GDataReturnStream ? ((GDataReturnStream)curPhotoStream).Etag : null;

                curPhotoStream.Close();
            }
            return curETag;
        }
    }
}
