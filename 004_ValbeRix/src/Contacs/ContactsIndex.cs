namespace ValbeRix.Contacs
{
   using System;
   using System.Collections.Generic;
   using System.IO;
   using System.Text;

   using ValbeRix.Domino;

   using log4net;

   /// <summary>
   ///     Contacts sync index
   /// </summary>
   public class ContactsIndex : Dictionary<string, string>
   {
      #region Static Fields

      /// <summary>
      ///     The log.
      /// </summary>
      private static readonly ILog Log = LogManager.GetLogger(typeof(ContactsIndex));

      /// <summary>
      ///     The _index save iterator.
      /// </summary>
      private static int indexSaveIterator = 0;

      #endregion

      #region Fields

      /// <summary>
      ///     The _disk file path
      /// </summary>
      private string diskFilePath;

      /// <summary>
      ///     Unids index
      /// </summary>
      private readonly Dictionary<string, string> unidsIndex = new Dictionary<string, string>();

      /// <summary>
      ///     The _google links index
      /// </summary>
      private Dictionary<string, string> googleLinks = new Dictionary<string, string>();

      /// <summary>
      ///     The _Lotus full names index
      /// </summary>
      private Dictionary<string, string> lotusFullNames = new Dictionary<string, string>();

      /// <summary>
      ///     The _Lotus replica id index
      /// </summary>
      private Dictionary<string, string> lotusReplicaIds = new Dictionary<string, string>();

      /// <summary>
      ///     The _Lotus groups index
      /// </summary>
      private Dictionary<string, Dictionary<string, string>> lotusGroupsIndex = new Dictionary<string, Dictionary<string, string>>();

      /// <summary>
      ///     The _lotus sync times
      /// </summary>
      private Dictionary<string, DateTime> lotusSyncTimes = new Dictionary<string, DateTime>();

      /// <summary>
      ///     The _lotus new created docs sync times
      /// </summary>
      private Dictionary<string, DateTime> lotusNewSyncTimes = new Dictionary<string, DateTime>();

      /// <summary>
      ///     The google sync times.
      /// </summary>
      private Dictionary<string, DateTime> googleSyncTimes = new Dictionary<string, DateTime>();

      /// <summary>
      ///     The _google new created docs sync times
      /// </summary>
      private Dictionary<string, DateTime> googleNewSyncTimes = new Dictionary<string, DateTime>();

      /// <summary>
      ///     The _sync times
      /// </summary>
      private Dictionary<DocType, KeyValuePair<DateTime, DateTime>> syncTimes =
         new Dictionary<DocType, KeyValuePair<DateTime, DateTime>>();

      /// <summary>
      ///     The _google photo etags.
      /// </summary>
      private Dictionary<string, string> googlePhotoEtags = new Dictionary<string, string>();

      /// <summary>
      ///     The _google photos pin lotus pictures.
      /// </summary>
      private Dictionary<string, bool> keepGooglePhotos = new Dictionary<string, bool>();

      #endregion

      #region Constructors and Destructors

      /// <summary>
      ///     Default constructor for deserialization
      /// </summary>
      public ContactsIndex()
      {
      }

      /// <summary>
      ///     Create and init contacs indexes
      /// </summary>
      /// <param name="lotusDb">
      ///     The lotus db.
      /// </param>
      /// <param name="settings">
      ///     The settings.
      /// </param>
      /// <param name="isWholeSync">
      ///     The is whole sync.
      /// </param>
      /// <param name="indexText">
      ///     The index text.
      /// </param>
      public ContactsIndex(
         ValbeRix.Domino.NotesDatabase lotusDb,
         Settings settings,
         bool isWholeSync,
         out string indexText)
      {
         this.diskFilePath = GetDiskCachePath(settings, lotusDb);

         var settingsIndex = (ContactsIndex)null;

         DateTime indexDate;
         List<DateTime> indexTimes;
         // indexTimes holds four entries in the order Lotus start, Lotus end, Google start, Google
         // end; UploadIndexes relies on that order.
         indexText = GetIndexFromLotus(lotusDb, settings, out indexDate, out indexTimes);

         // An empty or missing index item leaves settingsIndex null, which later forces the disk
         // cache to be tried.
         bool isXmlFound = !string.IsNullOrEmpty(indexText);
         if (isXmlFound)
         {
            try
            {
               settingsIndex = ContactsSerializer<ContactsIndex>.Deserialize(new StringReader(indexText));
            }
            catch (Exception ex)
            {
               // A broken index in the mail database is only logged; loading goes on with the disk
               // cache or an empty index.
               IndexCantDeserializeIndexError(ex);
            }
         }

         // MinValue stands for "no cache file", so the date comparison below can never prefer a
         // missing file.
         var saveDate = DateTime.MinValue;

         if (File.Exists(this.diskFilePath))
         {
            saveDate = File.GetLastWriteTime(this.diskFilePath);
         }

         // The disk cache wins when the mail-database copy failed to load or the file was written
         // more than one second after the stored index date; the one-second margin keeps a cache
         // saved alongside the database copy from counting as newer.
         bool isTempSaveNewer = (settingsIndex == null || saveDate > indexDate.AddSeconds(1)) && File.Exists(this.diskFilePath);
         if (isTempSaveNewer)
         {
            try
            {
               // temp save settings
               var tempSaveBytes = File.ReadAllBytes(this.diskFilePath);
               // The file bytes are decoded twice because the first reader is consumed by
               // ReadToEnd; the raw text goes back to the caller through indexText and the second
               // reader feeds the deserializer.
               var reader = new StringReader(Encoding.UTF8.GetString(tempSaveBytes));
               indexText = reader.ReadToEnd();
               
               reader = new StringReader(Encoding.UTF8.GetString(tempSaveBytes));
               settingsIndex = ContactsSerializer<ContactsIndex>.Deserialize(reader);

               // From here on the cache file's write time stands as the index date, so the caller
               // sees the date of the copy that was actually loaded.
               indexDate = saveDate;
            }
            catch (Exception ex)
            {
               // On a failed cache read, settingsIndex keeps the mail-database copy if that one
               // loaded, else stays null and the index starts empty.
               IndexCantDeserializeTempSaveError(ex);
            }
         }

         // Runs even when both sources failed; UploadIndexes then builds from an empty index.
         this.UploadIndexes(settingsIndex, indexTimes, isWholeSync);
         InfoCalDocIndexOpened(this.Count);
      }

      #endregion

      #region Public Properties

      /// <summary>
      ///     Gets the Lotus sync times.
      /// </summary>
      public Dictionary<string, DateTime> LotusSyncTimes => this.lotusSyncTimes;

      /// <summary>
      ///     Gets the Google sync times.
      /// </summary>
      public Dictionary<string, DateTime> GoogleSyncTimes => this.googleSyncTimes;

      /// <summary>
      ///     Gets or sets the Sync Times
      /// </summary>
      public Dictionary<DocType, KeyValuePair<DateTime, DateTime>> SyncTimes
      {
         get
         {
            return this.syncTimes;
         }

         set
         {
            this.syncTimes = value;
         }
      }

      /// <summary>
      ///     Gets or sets the Google contact links.
      /// </summary>
      public Dictionary<string, string> GoogleLinks
      {
         get
         {
            return this.googleLinks;
         }

         set
         {
            this.googleLinks = value;
         }
      }

      /// <summary>
      ///     Gets or sets the Lotus Alternate Full names to display to User
      /// </summary>
      public Dictionary<string, string> LotusFullNames
      {
         get
         {
            return this.lotusFullNames;
         }

         set
         {
            this.lotusFullNames = value;
         }
      }

      /// <summary>
      ///     Gets or sets the Lotus replica ids of the contacts.
      /// </summary>
      public Dictionary<string, string> LotusReplicaId
      {
         get
         {
            return this.lotusReplicaIds;
         }

         set
         {
            this.lotusReplicaIds = value;
         }
      }

      /// <summary>
      ///     Gets or sets the Lotus Groups
      /// </summary>
      public Dictionary<string, Dictionary<string, string>> LotusGroups
      {
         get
         {
            return this.lotusGroupsIndex;
         }

         set
         {
            this.lotusGroupsIndex = value;
         }
      }

      /// <summary>
      ///     Gets or sets the Google contacts photo etags.
      /// </summary>
      public Dictionary<string, string> GooglePhotoEtag
      {
         get
         {
            return this.googlePhotoEtags;
         }

         set
         {
            this.googlePhotoEtags = value;
         }
      }

      /// <summary>
      ///     Gets or sets the KeepGooglePhoto list.
      /// </summary>
      public Dictionary<string, bool> KeepGooglePhoto
      {
         get
         {
            return this.keepGooglePhotos;
         }

         set
         {
            this.keepGooglePhotos = value;
         }
      }

      #endregion

      /// <summary>
      ///     The _get Indexes from Lotus index document
      /// </summary>
      /// <param name="lDb">
      ///     The db
      /// </param>
      /// <param name="settings">
      ///     The settings
      /// </param>
      /// <param name="saveDate">
      ///     The save date
      /// </param>
      /// <param name="indexTimes">
      ///     index times
      /// </param>
      /// <returns>
      ///     The <see cref="string" /> .
      /// </returns>
      private static string GetIndexFromLotus(
         NotesDatabase lDb,
         Settings settings,
         out DateTime saveDate,
         out List<DateTime> indexTimes)
      {
         var idx = (NotesDocument)null;
         var item = (NotesItem)null;
         var indexAsXml = (string)null;

         saveDate = DateTime.MinValue;

         indexTimes = new List<DateTime>();

         // Without rights to write public documents the index is not read from the mail database
         // at all, and the caller falls back to the disk cache alone.
         if (!LotusHelper.CanWritePublicDocs(lDb))
         {
            return null;
         }

         idx = lDb.GetProfileDocument(Names.IndexForm, settings.GoogleAccount);

         try
         {
            item = idx.GetFirstItem(Names.IndexText);

            try
            {
               if (item != null)
               {
                  // If the reader throws, the item's plain text is used instead, so a read failure
                  // still yields some index text.
                  try
                  {
                     var tempObject = new ItemReader(item);
                     try
                     {
                        indexAsXml = tempObject.ReadText();
                     }
                     finally
                     {
                        tempObject.Dispose();
                     }
                  }
                  catch
                  {
                     indexAsXml = item.Text;
                  }
               }
            }
            finally
            {
               if (null != item)
               {
                  item.Dispose();
               }
            }

            if (idx.HasItem(Names.IndexDate))
            {
               var savedDate = LotusHelper.GetDatesField(idx, Names.IndexDate, false);
               if (savedDate != null)
               {
                  // Only the first value of a multi-value date item counts.
                  saveDate = savedDate[0];
               }
            }

            var lotusFields = new List<string>
                                                 {
                                                    Names.IndexLotusSyncStart,
                                                    Names.IndexLotusSyncEnd,
                                                    Names.IndexGoogleSyncStart,
                                                    Names.IndexGoogleSyncEnd
                                                 };

            // The four dates are added in a fixed order, and a missing or empty value adds
            // MinValue, so the list always holds exactly four entries when this loop finishes.
            foreach (var fieldName in lotusFields)
            {
               var importDates = LotusHelper.GetItemValue<string>(idx, fieldName, false);

               indexTimes.Add(
                  importDates != null && importDates.Count > 0 && !string.IsNullOrEmpty(importDates[0])
                     ? TimeZoneHelper.ConvertZone(
                       DateTime.ParseExact(importDates[0], Names.ConstSaveDateFormatOld, null, System.Globalization.DateTimeStyles.AdjustToUniversal),
                        "UTC",
                        null,
                        false,
                        fieldName) : DateTime.MinValue);
            }

            try
            {
               settings.TrialStartedAtLNContacts = LotusHelper.GetItemValue<DateTime>(
                  idx,
                  Names.TrialStartedAtLNContacts,
                  false)[0];
            }
            catch
            {
               settings.TrialStartedAtLNContacts = DateTime.Now;
            }
         }
         finally
         {
            if (null != idx)
            {
               idx.Dispose();
            }
         }

         return indexAsXml;
      }

      /// <summary>
      ///     The _upload index settings
      /// </summary>
      /// <param name="savedIndex">
      ///     The settings index
      /// </param>
      /// <param name="sinceTimes">
      ///     since fields
      /// </param>
      /// <param name="startedWithAllParam">
      ///     /all option used
      /// </param>
      private void UploadIndexes(ContactsIndex savedIndex, IList<DateTime> sinceTimes, bool startedWithAllParam)
      {

         // A null saved index is replaced by an empty one so the copying below never needs null
         // checks.
         if (savedIndex == null)
         {
            savedIndex = new ContactsIndex();
         }

         try
         {
            // With the whole-sync option the stored since-times are skipped, so every entry is
            // treated as unsynced; fewer than four times also skips them.
            if (!startedWithAllParam && sinceTimes.Count >= 4)
            {
               // Add throws if the deserialized index already carries these keys; the exception is
               // caught and only logged, and the loop below still runs.
               savedIndex.SyncTimes.Add(DocType.Lotus, new KeyValuePair<DateTime, DateTime>(sinceTimes[0], sinceTimes[1]));
               savedIndex.SyncTimes.Add(DocType.Google, new KeyValuePair<DateTime, DateTime>(sinceTimes[2], sinceTimes[3]));
            }
         }
         catch (Exception ie)
         {
            IndexCantLoad(
               ie.Message,
               ie.InnerException == null ? string.Empty : ie.InnerException.Message,
               ie.StackTrace);
         }

         // Load unids
         foreach (var val in savedIndex)
         {
            // Side data missing for a key comes through as null, which AddPair ignores; groups
            // default to an empty dictionary rather than null.
            this.AddPair(
               val.Key, 
               val.Value,
               savedIndex.GoogleLinks.ContainsKey(val.Key) ? savedIndex.GoogleLinks[val.Key] : null,
               savedIndex.LotusFullNames.ContainsKey(val.Key) ? savedIndex.LotusFullNames[val.Key] : null,
               savedIndex.LotusReplicaId.ContainsKey(val.Key) ? savedIndex.LotusReplicaId[val.Key] : null,
               savedIndex.LotusGroups.ContainsKey(val.Key) ? savedIndex.LotusGroups[val.Key] : new Dictionary<string, string>());
         }

         // Fields are copied into new dictionaries so this instance does not share storage with
         // the deserialized index.
         this.syncTimes = new Dictionary<DocType, KeyValuePair<DateTime, DateTime>>(savedIndex.syncTimes);
         this.googlePhotoEtags = new Dictionary<string, string>(savedIndex.googlePhotoEtags);
         this.keepGooglePhotos = new Dictionary<string, bool>(savedIndex.keepGooglePhotos);

         this.lotusSyncTimes = new Dictionary<string, DateTime>(savedIndex.lotusSyncTimes);
         this.lotusNewSyncTimes = new Dictionary<string, DateTime>(savedIndex.lotusNewSyncTimes);

         this.googleSyncTimes = new Dictionary<string, DateTime>(savedIndex.googleSyncTimes);
         this.googleNewSyncTimes = new Dictionary<string, DateTime>(savedIndex.googleNewSyncTimes);
      }

      #region Public Methods and Operators

      /// <summary>
      ///     Add unid to index
      /// </summary>
      /// <param name="id">
      ///     Unid
      /// </param>
      /// <param name="unid">
      ///     Unid
      /// </param>
      /// <param name="googleLink">
      ///     Google contact link url
      /// </param>
      /// <param name="fullName">
      ///     Lotus full name isn't unique
      /// </param>
      /// <param name="replicaId">
      ///     Lotus replica id
      /// </param>
      /// <param name="lotusGroups">
      ///     The lotus groups.
      /// </param>
      public void AddPair(
         string id,
         string unid,
         string googleLink,
         string fullName,
         string replicaId,
         Dictionary<string, string> lotusGroups)
      {
         // An existing id is removed together with its old unid in unidsIndex.
         this.RemoveId(id);

         if (this.unidsIndex.ContainsKey(unid))
         {
            this.unidsIndex.Remove(unid);
         }

         this.Add(id, unid);
         this.unidsIndex.Add(unid, id);

         // Null or empty side values leave any earlier stored value for this id untouched instead
         // of clearing it.
         if (!string.IsNullOrEmpty(googleLink))
         {
            if (this.googleLinks.ContainsKey(id))
            {
               this.googleLinks.Remove(id);
            }

            this.googleLinks.Add(id, googleLink);
         }

         if (!string.IsNullOrEmpty(fullName))
         {
            if (this.lotusFullNames.ContainsKey(id))
            {
               this.lotusFullNames.Remove(id);
            }

            this.lotusFullNames.Add(id, fullName);
         }

         if (!string.IsNullOrEmpty(replicaId))
         {
            if (this.lotusReplicaIds.ContainsKey(id))
            {
               this.lotusReplicaIds.Remove(id);
            }

            this.lotusReplicaIds.Add(id, replicaId);
         }

         if (lotusGroups != null)
         {
            if (this.lotusGroupsIndex.ContainsKey(id))
            {
               this.lotusGroupsIndex.Remove(id);
            }

            this.lotusGroupsIndex.Add(id, lotusGroups);
         }
      }

      /// <summary>
      ///     Unid index remove
      /// </summary>
      /// <param name="unid">
      ///     Lotus unid to remove from index
      /// </param>
      public void RemoveUnid(string unid)
      {
         if (!this.unidsIndex.ContainsKey(unid))
         {
            return;
         }

         if (this.ContainsKey(this.unidsIndex[unid]))
         {
            this.Remove(this.unidsIndex[unid]);
         }

         this.unidsIndex.Remove(unid);
      }

      /// <summary>
      ///     Id index remove
      /// </summary>
      /// <param name="id">
      ///     Google contact url id to remove from index
      /// </param>
      public void RemoveId(string id)
      {
         if (!this.ContainsKey(id))
         {
            return;
         }

         if (this.unidsIndex.ContainsKey(this[id]))
         {
            this.unidsIndex.Remove(this[id]);
         }

         this.Remove(id);
      }

      /// <summary>
      ///     Lookup id by unid
      /// </summary>
      /// <param name="unid">
      ///     Lotus unid
      /// </param>
      /// <returns>
      ///     Google contact id
      /// </returns>
      public string GetIdByUnid(string unid)
      {
         return this.unidsIndex.ContainsKey(unid) ? this.unidsIndex[unid] : null;
      }

      /// <summary>
      ///     Save index to Lotus
      /// </summary>
      /// <param name="lotusDb">
      ///     Lotus database with access url equal to settings App ID
      /// </param>
      /// <param name="settings">
      ///     Program settings
      /// </param>
      /// <param name="saveSyncTime">
      ///     to save last synced contacts date or not
      /// </param>
      public void Save(NotesDatabase lotusDb, Settings settings, bool saveSyncTime)
      {
         var idx = (NotesDocument)null;
         var formItem = (NotesItem)null;

         // New-document sync times are merged into the main maps before serializing, so both saved
         // copies hold them.
         this.MergeNewSyncTimes();
         this.SaveIndexToDisk(true, settings, lotusDb);

         if (!LotusHelper.CanWritePublicDocs(lotusDb))
         {
            return;
         }

         try
         {
            idx = lotusDb.GetProfileDocument(Names.IndexForm, settings.GoogleAccount);

            try
            {
               // A missing index document ends the save quietly; only the disk copy has been
               // written.
               if (idx == null)
               {
                  return;
               }

               idx.ReplaceItemValue(Names.IndexConstID, Names.ConstId);
               idx.ReplaceItemValue(Names.IndexForm, Names.FormName);

               formItem = idx.GetFirstItem(Names.IndexForm);
               try
               {
                  // The form item is marked as an authors field; a failure to set it is only
                  // logged and the save continues.
                  if (!formItem.IsAuthors)
                  {
                     formItem.IsAuthors = true;
                  }
               }
               catch (Exception ex)
               {
                  IndexCantSetIsAuthor(ex.Message);
               }
               finally
               {
                  if (null != formItem)
                  {
                     formItem.Dispose();
                  }
               }

               var tempWriter = new StringWriter();

               ContactsSerializer<ContactsIndex>.Serialize(this, tempWriter);

               // The old index item is cleared before the new text is written through the stream.
               idx.RemoveItem(Names.IndexText);

               using (var sw = idx.CreateRichTextItem(Names.IndexText))
               {
                  LotusHelper.WriteStringToRtf(tempWriter.ToString(), sw);
               }

               // This local time is what the constructor compares against the cache file's write
               // time on the next load.
               idx.ReplaceItemValue(Names.IndexDate, DateTime.Now);

               // When saveSyncTime is false the stored since-times keep their previous values.
               if (saveSyncTime)
               {
                  if (this.syncTimes.ContainsKey(DocType.Lotus))
                  {
                     idx.ReplaceItemValue(Names.IndexLotusSyncStart, this.syncTimes[DocType.Lotus].Key.ToString(Names.ConstSaveDateFormat));
                     idx.ReplaceItemValue(Names.IndexLotusSyncEnd, this.syncTimes[DocType.Lotus].Value.ToString(Names.ConstSaveDateFormat));
                  }

                  if (this.syncTimes.ContainsKey(DocType.Google))
                  {
                     idx.ReplaceItemValue(Names.IndexGoogleSyncStart, this.syncTimes[DocType.Google].Key.ToString(Names.ConstSaveDateFormat));
                     idx.ReplaceItemValue(Names.IndexGoogleSyncEnd, this.syncTimes[DocType.Google].Value.ToString(Names.ConstSaveDateFormat));
                  }
               }

               idx.ReplaceItemValue(Names.TrialStartedAtLNContacts, settings.TrialStartedAtLNContacts);

               LotusHelper.SaveIndexDoc(idx, true, null);
            }
            finally
            {
               if (null != idx)
               {
                  idx.Dispose();
               }
            }
         }
         catch (Exception ex)
         {
            this.IndexCantSave(
               ex.Message, 
               ex.InnerException == null ? string.Empty : ex.InnerException.Message, 
               ex.StackTrace);
         }
      }

      /// <summary>
      ///     Save index to disk file
      /// </summary>
      /// <param name="rightNow">
      ///     Save to disk right now, not by iterator no matter what is value
      /// </param>
      /// <param name="settings">
      ///     The settings.
      /// </param>
      /// <param name="db">
      ///     The database.
      /// </param>
      public void SaveIndexToDisk(bool rightNow, Settings settings, NotesDatabase db)
      {
         // Calls without rightNow save only on every eleventh call; the counter is static, so it
         // is shared by all instances.
         if (!rightNow)
         {
            indexSaveIterator++;
            if (indexSaveIterator <= 10)
            {
               return;
            }
         }

         indexSaveIterator = 0;

         try
         {
            this.diskFilePath = GetDiskCachePath(settings, db);
            // An empty cache path means nothing is written to disk.
            if (string.IsNullOrEmpty(this.diskFilePath))
            {
               return;
            }

            if (File.Exists(this.diskFilePath))
            {
               // The old file is deleted first because CreateNew throws if the file exists.
               File.Delete(this.diskFilePath);
            }

            var tempWriter = new StringWriter();

            ContactsSerializer<ContactsIndex>.Serialize(this, tempWriter);

            var saveBytes = Encoding.UTF8.GetBytes(tempWriter.ToString());
            using (var fs = new FileStream(this.diskFilePath, FileMode.CreateNew, FileAccess.Write))
            {
               fs.Write(saveBytes, 0, saveBytes.Length);
            }
         }
         catch (Exception ex)
         {
            // Any disk error is only logged, so a failed cache write never stops the sync.
            IndexCantSaveTempError(ex.Message);
         }
      }

      /// <summary>
      /// The _get disk cache path.
      /// </summary>
      /// <param name="settings">
      /// The settings.
      /// </param>
      /// <param name="db">
      /// The database.
      /// </param>
      /// <returns>
      /// The <see cref="string"/>.
      /// </returns>
      private static string GetDiskCachePath(Settings settings, NotesDatabase db)
      {
         // The file name depends on the Google account and the database, so each pairing gets its
         // own cache file.
         return Path.Combine(Settings.GetDataFolder(), Names.ContactsIndexFile + StringUtils.GetHashStr(settings.GoogleAccount + db.ReplicaID, true) + Names.ContactsIndexFileExt);
      }

      /// <summary>
      ///     Replace Lotus sync time
      /// </summary>
      /// <param name="unid">
      ///     Unid of Lotus contact or Google contact without .0 Updated suffic
      /// </param>
      /// <param name="lastModified">
      ///     Datetime to save
      /// </param>
      /// <param name="toUtc">
      ///     lotus date should be to utc
      /// </param>
      /// <param name="isNew">
      ///     The is New.
      /// </param>
      /// <param name="lotusGroups">
      ///     The lotus groups.
      /// </param>
      public void ReplaceLotusSyncTime(
         string unid,
         DateTime lastModified,
         bool toUtc,
         bool isNew,
         Dictionary<string, string> lotusGroups)
      {
         if (isNew)
         {
            this.ReplaceSyncTime(unid, lastModified, ref this.lotusNewSyncTimes, lotusGroups);
         }
         else
         {
            this.ReplaceSyncTime(unid, lastModified, ref this.lotusSyncTimes, lotusGroups);
         }
      }

      /// <summary>
      ///     Replace Google sync time
      /// </summary>
      /// <param name="id">
      ///     Google contact id
      /// </param>
      /// <param name="lastModified">
      ///     Datetime to save
      /// </param>
      /// <param name="isNew">
      /// The is new.
      /// </param>
      /// <param name="lotusGroups">
      /// The lotus groups.
      /// </param>
      public void ReplaceGoogleSyncTime(string id, DateTime lastModified, bool isNew, Dictionary<string, string> lotusGroups)
      {
         if (isNew)
         {
            this.ReplaceSyncTime(id, lastModified, ref this.googleNewSyncTimes, lotusGroups);
         }
         else
         {
            this.ReplaceSyncTime(id, lastModified, ref this.googleSyncTimes, lotusGroups);
         }
      }

      /// <summary>
      ///     Replace an google contact photo etag to keep track of changes
      /// </summary>
      /// <param name="id">
      ///     Google contact id
      /// </param>
      /// <param name="photoEtag">
      ///     Google contact photo etag
      /// </param>
      public void ReplaceGooglePhotoEtag(string id, string photoEtag)
      {
         if (string.IsNullOrEmpty(id))
         {
            return;
         }

         if (this.googlePhotoEtags.ContainsKey(id))
         {
            this.googlePhotoEtags.Remove(id);
         }

         if (!string.IsNullOrEmpty(photoEtag))
         {
            this.googlePhotoEtags.Add(id, photoEtag);
         }
      }

      /// <summary>
      ///     Pin or unpin keep google photo, use Google photo for this contact instead of picture from the Lotus one
      /// </summary>
      /// <param name="id">
      ///     Google contact id
      /// </param>
      /// <param name="needKeepPhoto">
      ///     true to pin google photo, false to unpin
      /// </param>
      public void SetKeepGooglePhoto(string id, bool needKeepPhoto)
      {
         if (string.IsNullOrEmpty(id))
         {
            return;
         }

         if (this.keepGooglePhotos.ContainsKey(id))
         {
            this.keepGooglePhotos.Remove(id);
         }

         this.keepGooglePhotos.Add(id, needKeepPhoto);
      }

      /// <summary>
      /// The _replace sync time.
      /// </summary>
      /// <param name="id">
      /// The id.
      /// </param>
      /// <param name="lastModified">
      /// The last modified.
      /// </param>
      /// <param name="syncTimesIndex">
      /// The sync times index.
      /// </param>
      /// <param name="lotusGroups">
      /// The lotus groups.
      /// </param>
      private void ReplaceSyncTime(
         string id,
         DateTime lastModified,
         ref Dictionary<string, DateTime> syncTimesIndex,
         Dictionary<string, string> lotusGroups)
      {
         // A time is only replaced by a later one; an equal or earlier time is ignored.
         DateTime savedTime = syncTimesIndex.ContainsKey(id) ? syncTimesIndex[id] : DateTime.MinValue;
         if (lastModified > savedTime)
         {
            if (syncTimesIndex.ContainsKey(id))
            {
               syncTimesIndex.Remove(id);
            }

            syncTimesIndex.Add(id, lastModified);
         }

         if (lotusGroups != null)
         {
            // Group data is stored under the Google id when the key is a known unid, so it lines
            // up with the keys AddPair uses.
            var groupIndexKey = id;
            if (this.unidsIndex.ContainsKey(groupIndexKey))
            {
               groupIndexKey = this.unidsIndex[groupIndexKey];
            }

            if (this.lotusGroupsIndex.ContainsKey(groupIndexKey))
            {
               this.lotusGroupsIndex.Remove(groupIndexKey);
            }

            this.lotusGroupsIndex.Add(groupIndexKey, lotusGroups);
         }
      }

      /// <summary>
      ///     Google contact id by url id
      /// </summary>
      /// <param name="id">
      ///     The id
      /// </param>
      /// <returns>
      ///     Google contact id
      /// </returns>
      public string GetSelfUri(string id)
      {
         // Returns the stored link when one exists, otherwise the id itself, including null or
         // empty.
         return !string.IsNullOrEmpty(id) && this.googleLinks.ContainsKey(id) ? this.googleLinks[id] : id;
      }

      #endregion

      #region Log

      /// <summary>
      /// The info cal doc index opened.
      /// </summary>
      /// <param name="count">
      /// The count.
      /// </param>
      private static void InfoCalDocIndexOpened(int count)
      {
         Log.InfoFormat(Lang.Log_CalDocIndexOpened, count);
      }

      /// <summary>
      /// The index cant deserialize index error.
      /// </summary>
      /// <param name="messageEx">
      /// The messageEx.
      /// </param>
      private static void IndexCantDeserializeIndexError(Exception messageEx)
      {
         Log.WarnFormat(Lang.Log_ContIndexCantDeserIndex, messageEx.Message);
      }

      /// <summary>
      /// The index cant deserialize temp save error.
      /// </summary>
      /// <param name="messageEx">
      /// The messageEx.
      /// </param>
      private static void IndexCantDeserializeTempSaveError(Exception messageEx)
      {
         Log.WarnFormat(Lang.Log_ContIndexErrorDesserIndex, messageEx.Message);
      }

      /// <summary>
      /// The index cant load.
      /// </summary>
      /// <param name="message">
      /// The message.
      /// </param>
      /// <param name="innerException">
      /// The inner exception.
      /// </param>
      /// <param name="stackTrace">
      /// The stack trace.
      /// </param>
      private void IndexCantLoad(string message, string innerException, string stackTrace)
      {
         Log.WarnFormat(Lang.Log_ContIndexCantLoad, message, innerException, stackTrace);
      }

      /// <summary>
      ///     Authors flag setter failed
      /// </summary>
      /// <param name="message">
      ///     The message.
      /// </param>
      private static void IndexCantSetIsAuthor(string message)
      {
         Log.WarnFormat(Lang.Log_ContIndexCantSetIsAuthor, message);
      }

      /// <summary>
      /// The index cant save.
      /// </summary>
      /// <param name="message">
      /// The message.
      /// </param>
      /// <param name="innerException">
      /// The inner exception.
      /// </param>
      /// <param name="stackTrace">
      /// The stack trace.
      /// </param>
      private void IndexCantSave(string message, string innerException, string stackTrace)
      {
         Log.WarnFormat(Lang.Log_ContIndexCantSave, message, innerException, stackTrace);
      }

      /// <summary>
      /// The index cant save temp error.
      /// </summary>
      /// <param name="message">
      /// The message.
      /// </param>
      private static void IndexCantSaveTempError(string message)
      {
         Log.WarnFormat(Lang.Log_ContIndexCantSaveTemp, message);
      }

      /// <summary>
      /// Moves the sync times of newly created docs into the sync times.
      /// </summary>
      private void MergeNewSyncTimes()
      {
         foreach (var val in this.lotusNewSyncTimes)
         {
            // Merged times go into the main maps with the later time winning; the new-document
            // maps themselves are not cleared here.
            this.ReplaceLotusSyncTime(val.Key, val.Value, true, false, null);
         }

         foreach (var val in this.googleNewSyncTimes)
         {
            this.ReplaceGoogleSyncTime(val.Key, val.Value, false, null);
         }
      }

      #endregion
   }
}
