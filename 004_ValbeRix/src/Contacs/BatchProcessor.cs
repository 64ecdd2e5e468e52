/*
 * Queues contact work for the Google Contacts API and sends it in batches of
 * Settings.BatchDocsCount entries, applying each result to the shared ContactsIndex. There are two
 * separate queues. AddInfoToRetrieve and ProcessRetrieve run the first one: they query Google
 * contacts and pass each Lotus/Google pair to the ContactsSynchronizer set through Sync, which
 * must be set before results arrive. Add and ProcessBatch run the second one: they write inserts,
 * updates and deletes, record the successes in the index and retry failed entries one call at a
 * time through ReprocessContact. Photos staged with SetPhotoToSend are uploaded after their
 * contact is written. A partly filled queue is only sent when ProcessRetrieve or ProcessBatch is
 * called directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using ValbeRix.Contacs.Google;
using ValbeRix.Domino;
using Google.Contacts;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;
using log4net;

namespace ValbeRix.Contacs
{
    internal class BatchProcessor : IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(BatchProcessor));
        private readonly Settings _settings;
        private readonly ContactsIndex _index;
        /// <summary>
        /// Caller-owned list; ProcessBatch appends the Google id of every insert or update that the
        /// batch reports as successful.
        /// </summary>
        private List<string> _processedIds;
        private readonly ContactsRequest _contReq;
        /// <summary>
        /// Set only through Sync; ProcessRetrieve dereferences it for every matched result, so it
        /// must be assigned before a query batch is processed.
        /// </summary>
        private ContactsSynchronizer _sync;
        private readonly GoogleGroupsEngine _groups;
        private readonly NotesDatabase _lotusDb;
        private readonly LotusGroupsEngine _lotusGroupsEngine;
        private readonly AldeMexMain _aldeMexMain;

        /// <summary>
        /// Write entries in the order they are sent; each entry's batch id is the Lotus unid given
        /// to Add.
        /// </summary>
        private readonly List<Contact> _batchContacts = new List<Contact>();
        /// <summary>
        /// Keyed by unid, the same string as the batch id, so a batch result can be mapped back to
        /// its replica id, Lotus full name and groups for indexing or retry.
        /// </summary>
        private readonly Dictionary<string, ContactBatchType> _batchContactsType = new Dictionary<string, ContactBatchType>();

        /// <summary>
        /// Query entries; each one's batch id is the Google id and its Id is the self URI taken
        /// from the index.
        /// </summary>
        private readonly List<Contact> _retrieveGDocs = new List<Contact>();
        /// <summary>
        /// Keyed by Google id; the value pairs the self URI with the Lotus contact, or with null
        /// when the Lotus document is gone, which later means the Google contact is removed rather
        /// than synced.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<string, LotusContact>> _retrieveLDocs = new Dictionary<string, KeyValuePair<string, LotusContact>>();

        /// <summary>
        /// Copy of the original feed; used both as the batch target for writes and as the insert
        /// target when an entry is retried alone.
        /// </summary>
        private readonly Feed<Contact> _batchFeed;
        /// <summary>
        /// Batch endpoint used for query batches.
        /// </summary>
        private readonly string _batchUri;

        /// <summary>
        /// Staged photos keyed by unid. A null stream means the Google photo should be removed.
        /// Streams are disposed when they are replaced, after upload, or in Dispose.
        /// </summary>
        private readonly Dictionary<string, Stream> _photos = new Dictionary<string, Stream>();

        /// <summary>
        /// Static, so the once-per-prefix logging in SaveXmlToLog applies across all instances.
        /// </summary>
        private static readonly List<string> _usedPrefixes = new List<string>();

        public BatchProcessor(AldeMexMain aldeMexMain, AtomFeed origFeed, 
			Settings settings, ContactsIndex index, List<string> processedIds, 
			ContactsRequest contReq, GoogleGroupsEngine groups, 
			NotesDatabase lotusDb, LotusGroupsEngine lotusGroupsEngine)
        {
            _aldeMexMain = aldeMexMain;
            _batchFeed = new Feed<Contact>(origFeed);
            _batchUri = origFeed.Batch;
			_settings = settings;
            _index = index;
            _processedIds = processedIds;
            _contReq = contReq;
            _groups = groups;
            _lotusDb = lotusDb;
            _lotusGroupsEngine = lotusGroupsEngine;
        }

        public ContactsSynchronizer Sync
        {
            set { _sync = value; }
        }

        #region Work with retrieving

        /// <summary>
        /// Queuing the same Google id again replaces its Lotus entry in the dictionary, but another
        /// query entry is still appended to _retrieveGDocs.
        /// </summary>
        public void AddInfoToRetrieve(LotusContact lotusContact, string googleId)
        {
            if (_retrieveLDocs.ContainsKey(googleId))
                _retrieveLDocs.Remove(googleId);

			if (lotusContact != null)
			{
			    // A DisposeTime other than MinValue marks a disposed Notes wrapper; the log shows
			    // the time down to microseconds plus the stack captured at disposal.
			    if (lotusContact.LotusDoc.DisposeTime != DateTime.MinValue)
			    {
			        _log.WarnFormat("AddInfoToRetrieve. NotesDocument was disposed: {0}, at {1}, stack: {2}",
			            lotusContact.Unid, lotusContact.LotusDoc.DisposeTime.ToString("G") + "." +
			                               lotusContact.LotusDoc.DisposeTime.ToString("ffffff"),
			            lotusContact.LotusDoc.DisposeStack);
			        // Nulling the contact here makes ProcessRetrieve treat the document as
			        // deleted, so the Google side gets removed instead of synced.
			        lotusContact = null;
			    }
			    else if (!lotusContact.LotusDoc.IsValid || lotusContact.LotusDoc.IsDeleted)
			    {
			        _log.WarnFormat("AddInfoToRetrieve. NotesDocument is invalid: {0}", lotusContact.Unid);
			        lotusContact = null;
			    }
			}

			var selfUri = _index.GetSelfUri(googleId);
			_retrieveLDocs.Add(googleId, new KeyValuePair<string, LotusContact>(selfUri, lotusContact));

            _retrieveGDocs.Add(new Contact
            {
				Id = selfUri,
                BatchData = new GDataBatchEntryData(googleId, GDataBatchOperationType.query)
            });

            // Sends the batch once it is full; with BatchDocsCount 100, the hundredth call sends
            // all 100 queries.
            if (_retrieveGDocs.Count >= _settings.BatchDocsCount)
                ProcessRetrieve();
        }

		/// <summary>
		/// Runs one query batch. Each result is synced, removed on the Google side, or skipped.
		/// Afterwards, any queued Lotus document whose Google contact was never confirmed is
		/// deleted.
		/// </summary>
		public void ProcessRetrieve()
		{
		    if (_retrieveGDocs.Count > 0) // Every query method must be called after at least one time of this method
		    {
		        Feed<Contact> batchResult = _contReq.Batch(_retrieveGDocs, new Uri(_batchUri), GDataBatchOperationType.query);
		        List<string> processedGoogleIds = new List<string>();
		        foreach (Contact googleContact in batchResult.Entries)
		        {
		            // A CancelException thrown here leaves the method before the final Clear
		            // calls, so both queues keep their entries.
		            CheckCancellation();

		            Contact fullGoogleContact = googleContact;
		            bool cancel = false;
		            // Only an explicit non-200 status goes down the error path; results without
		            // batch data or status are treated as successes.
		            if (googleContact.BatchData != null && googleContact.BatchData.Status != null &&
		                googleContact.BatchData.Status.Code != 200) // not ok
		            {
		                // Contact not found
		                if (googleContact.BatchData.Status.Code == 404 &&
		                    googleContact.BatchData.Status.Reason.Contains("Contact not found"))
		                {
		                    // We should find google Id and lotus unid, because Id may be null if previous contact batch has failed
		                    foreach (var info in _retrieveLDocs)
		                    {
		                        // Compares only the last path segment, so a full id ".../base/abc"
		                        // and a bare "abc" both give "abc" and can match either the queued
		                        // key or its self URI.
		                        var retrievingGoogleId = googleContact.Id.Substring(googleContact.Id.LastIndexOf("/") + 1);
		                        var queuedGoogleId = info.Key.Substring(info.Key.LastIndexOf("/") + 1);
		                        var queuedSelfUriId = info.Value.Key.Substring(info.Value.Key.LastIndexOf("/") + 1);
		                        // The result is dropped silently only when both sides are gone:
		                        // Google says not found and the Lotus document was already nulled.
		                        // The stale index entry is removed.
		                        if ((queuedGoogleId == retrievingGoogleId || queuedSelfUriId == retrievingGoogleId)
		                            && info.Value.Value == null)
		                        {
		                            // Lotus doc was deleted (info in index may be not consistent)
		                            cancel = true;
		                            if (_index.ContainsKey(info.Key))
		                                _index.RemoveId(info.Key);
		                        }
		                    }
		                }

		                if (!cancel)
		                {
		                    // Try to retrieve contact directly
		                    try
		                    {
		                        // An empty self URI throws, and the catch below then handles it
		                        // like any non-404 failure: it is logged and the Lotus document is
		                        // kept.
		                        string contactUri = _index.GetSelfUri(googleContact.Id);
								if (string.IsNullOrEmpty(contactUri))
									throw new Exception(string.Format(Lang.Log_ContBatchProcCantFindSelfuri, googleContact.Id));

		                        fullGoogleContact = _contReq.Retrieve<Contact>(new Uri(contactUri));
		                    }
		                    catch (Exception ex)
		                    {
		                        // Only a 404 from the direct retrieve counts as proof that the
		                        // Google contact was deleted. Any other error is only logged, and
		                        // the contact is then skipped, its Lotus document kept.
		                        if (ex is GDataRequestException &&
		                            ((GDataRequestException) ex).Response != null &&
		                            ((GDataRequestException) ex).Response is HttpWebResponse &&
		                            ((HttpWebResponse) ((GDataRequestException) ex).Response).StatusCode == HttpStatusCode.NotFound)
		                        {
		                            // Google contact was deleted (info in index may be not consistent)
		                            cancel = true;

		                            // Delete bad link from index
		                            if (_index.GoogleLinks.ContainsValue(googleContact.Id))
		                            {
		                                // Removes only the first index entry whose Google link
		                                // matches; the break also ends enumeration before the
		                                // dictionary changed by RemoveId is read again.
		                                foreach (var link in _index.GoogleLinks)
		                                {
		                                    if (link.Value == googleContact.Id && _index.ContainsKey(link.Key))
		                                    {
		                                        _index.RemoveId(link.Key);
		                                        break;
		                                    }
		                                }
		                            }
		                        }
		                        else
		                        {
		                            _log.WarnFormat(Lang.Log_ContBatchProcCantRetrOneCont,
		                                googleContact.Id, ex.Message, ex.InnerException == null ? "" : "\n Inner: " +
		                                ex.InnerException.Message);
		                            // Null makes the check below log a warning and skip the sync,
		                            // and the id added to processedGoogleIds protects the Lotus
		                            // document from the deletion loop.
		                            fullGoogleContact = null;
		                            processedGoogleIds.Add(googleContact.Id);
		                        }
		                    }
		                }
		            }

		            if (!cancel)
		            {
		                // A direct retrieve can still return an entry whose batch status is 404,
		                // so that case is checked again here.
		                if (fullGoogleContact == null ||
		                    (fullGoogleContact.BatchData != null && fullGoogleContact.BatchData.Status != null &&
		                    fullGoogleContact.BatchData.Status.Code == 404))
		                {
		                    _log.WarnFormat(Lang.Log_ContBatchProcCantRetrCont, googleContact.Id);
		                }
		                else if (_retrieveLDocs.ContainsKey(fullGoogleContact.Id))
		                {
							// Only results whose Id matches a queued Google id reach the
							// synchronizer; the Lotus contact being null selects removal of the
							// Google contact instead of a sync.
							processedGoogleIds.Add(fullGoogleContact.Id); // Processed Ok, we will not delete them, because may be there were some errors before (in batch processing).

		                    var currLotusContact = _retrieveLDocs[fullGoogleContact.Id].Value;
		                    GoogleContact currGoogleContact = new GoogleContact(fullGoogleContact, _index, this, _groups, _lotusDb, _settings);
		                    if (currLotusContact != null)
		                        _sync.SyncLotusAndGoogle(currLotusContact, currGoogleContact);
		                    else
		                        _sync.RemoveGoogleDoc(currGoogleContact);
		                }
		                else
		                {
		                    // The returned Id matches no queued key, so nothing is synced; both
		                    // entries are dumped as XML at debug level to help compare them.
		                    _log.WarnFormat(Lang.Log_ContBatchProcLotusContNotReqrId, googleContact.Id);

		                    DebugConts(googleContact.ContactEntry, fullGoogleContact.ContactEntry);
		                }
		            }
		        }
				
				// Delete not processed contacts
				foreach (var retrievedLDoc in _retrieveLDocs)
				{
					// Any queued id not marked processed, with a live Lotus document, is taken to
					// have no Google counterpart, so its Lotus document is removed.
					CheckCancellation();

					// A query that failed for another reason than a 404 was marked processed above,
					// so its Lotus document stays.
					if (!processedGoogleIds.Contains(retrievedLDoc.Key) && retrievedLDoc.Value.Value != null)
						_sync.RemoveLotusDoc(retrievedLDoc.Value.Value);
				}
			}
		    // Cleared even when nothing was sent, so Lotus-only entries never outlive one call.
		    _retrieveGDocs.Clear();
			_retrieveLDocs.Clear();
		}

		/// <summary>
		/// Serializes both entries to UTF-8 XML at debug level; each has its own try, so a failure
		/// on the source entry still lets the result entry be logged.
		/// </summary>
		private void DebugConts(ContactEntry sourceContact, ContactEntry resContact)
		{
		    try
		    {
		        MemoryStream retMs = new MemoryStream();
		        sourceContact.SaveToXml(retMs);
		        _log.DebugFormat("Source contact: {0}", Encoding.UTF8.GetString(retMs.ToArray()));
		    }
		    catch (Exception ex)
		    {
		        _log.Warn("Can't get source contact XML.", ex);
		    }

		    try
		    {
		        MemoryStream retMs = new MemoryStream();
		        resContact.SaveToXml(retMs);
		        _log.DebugFormat("Result contact: {0}", Encoding.UTF8.GetString(retMs.ToArray()));
		    }
		    catch (Exception ex)
		    {
		        _log.Warn("Can't get result contact XML.", ex);
		    }
		}

		/// <summary>
		/// Checked between entries so a stop request ends the loop part way through. The exception
		/// propagates to the caller.
		/// </summary>
		private void CheckCancellation()
		{
			if (_aldeMexMain.IsStopped)
				throw new CancelException();
		}

		#endregion

		#region Work with adding/updating

		/// <summary>
		/// Queues one write. The unid becomes the batch id that links the Google result back to the
		/// Lotus data stored in _batchContactsType. An empty unid is logged with the stack and the
		/// write is dropped.
		/// </summary>
		internal void Add(LotusContact lotusContact, Contact googleContact, GDataBatchOperationType operType, string unid)
        {
		    if (string.IsNullOrEmpty(unid))
		    {
				_log.WarnFormat(Lang.Log_ContBatchProcUnidNotDefined, Environment.StackTrace);
		        return;
		    }

            googleContact.BatchData = new GDataBatchEntryData(unid, operType);

            // A contact already queued, as List.Contains judges it, is moved to the end instead of
            // being sent twice.
            if (_batchContacts.Contains(googleContact))
                _batchContacts.Remove(googleContact);
            _batchContacts.Add(googleContact);

            // The latest Add for a unid replaces the earlier snapshot.
            if (_batchContactsType.ContainsKey(unid))
                _batchContactsType.Remove(unid);

            // LotusDoc may be equal null in 2 cases:
            // * lotus doc was deleted
            // * updated google contact "copy" (because of dsp problem)
            string lotusFullName = lotusContact != null ? lotusContact.LotusFullName : (_index.LotusFullNames.ContainsKey(googleContact.Id) ? _index.LotusFullNames[googleContact.Id] : "");

            Dictionary<string, string> lotusGroups = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(lotusFullName))
                lotusGroups = _lotusGroupsEngine.GetLotusGroups(lotusFullName, true);

            _batchContactsType.Add(unid, new ContactBatchType(unid, googleContact, operType, lotusFullName,
				lotusContact != null ? lotusContact.ReplicaId : "", // If null - problem
                lotusGroups));
            ProcessBatchIfNeeded();
        }

        private void ProcessBatchIfNeeded()
        {
            // With BatchDocsCount 50, the 50th queued write sends the batch.
            if (_batchContacts.Count < _settings.BatchDocsCount) return;
            ProcessBatch();
        }

        /// <summary>
        /// Sends the queued writes in one batch. Each result is matched to its snapshot by batch
        /// id: successes update the index, the processed ids and photos, and failures are corrected
        /// and retried singly.
        /// </summary>
        internal void ProcessBatch()
        {
            if (_batchContacts.Count <= 0) return;

			Feed<Contact> res = null;

            #region Results processing

            try
            {
                // A thrown exception leaves res null, and every queued entry is then retried
                // individually with its XML logged.
                res = _contReq.Batch(_batchContacts, _batchFeed);
            }
            catch (Exception ex)
            {
                _log.WarnFormat(Lang.Log_ContBatchProcErrorWhileBatchRun,
					ex.Message + (ex.InnerException == null ? "" : "\n Inner: " + ex.InnerException.Message));
                LogWebException("Main exception", ex);
                // InnerException may be null; LogWebException simply returns for anything that is
                // not a WebException.
                LogWebException("Inner exception", ex.InnerException);
            }

            if (res == null)
            {
                // Process all with error
                foreach (var contPair in _batchContactsType)
                {
                    CheckCancellation();
                    ReprocessContact(null, contPair.Value.Unid, contPair.Value.ReplicaId, contPair.Value.LotusFullName,
                                     contPair.Value.Contact, contPair.Value.BatchType, true);
                }
            }
            else
            {
            	// 1-based position of the current result, used to find the matching source entry
            	// by order when the batch id is unusable.
            	int currBatchResultEntriesCount = 0;
            	foreach (Contact curr in res.Entries)
                {
                    CheckCancellation();

					var googleId = string.Empty;
                    var batchId = string.Empty;
                    var containsErrors = false;
					currBatchResultEntriesCount++;

                    // A failing Id getter is ignored and leaves googleId empty, which only affects
                    // logging and indexing below.
                    try
                    {
                        googleId = curr.Id;
                    }
                    catch
                    {
                    }

                    // Error messages overview
                    string errMessage = string.Empty;
                    string statReason = string.Empty;
                    // Passed to ReprocessContact as logBadContact: a non-200/201 result has
                    // already logged its source XML, so false stops a second dump.
                    bool correctBatchId = true;
                    if (curr.BatchData != null)
                    {
                        if (curr.BatchData.Status != null && !string.IsNullOrEmpty(curr.BatchData.Status.Reason))
                            statReason = curr.BatchData.Status.Reason;
                        batchId = curr.BatchData.Id;
                        errMessage = (curr.BatchData.Interrupt != null ?
                            " " + Lang.Log_ContBatchProcInterrReason + " " + curr.BatchData.Interrupt.Reason : "") +
                            (curr.BatchData.Status != null ?
                            " " + Lang.Log_ContBatchProcStatReason + " " + curr.BatchData.Status.Reason : "");
                    }

                    if (string.IsNullOrEmpty(googleId) && string.IsNullOrEmpty(batchId))
                        _log.WarnFormat(Lang.Log_ContBatchProcNoIdNorBatchId, errMessage);
                    else
                    {
                        if (string.IsNullOrEmpty(googleId))
                            _log.WarnFormat(Lang.Log_ContBatchProcNoId, batchId, errMessage);
                        else if (string.IsNullOrEmpty(batchId))
                            _log.WarnFormat(Lang.Log_ContBatchProcNoBatchId, googleId, errMessage);

                        // Missing batch data is only logged and does not set containsErrors.
                        if (curr.BatchData == null)
                            _log.WarnFormat(Lang.Log_ContBatchProcNoBatch, googleId, batchId);
                        else if (curr.BatchData.Status == null)
                        {
                            _log.WarnFormat(Lang.Log_ContBatchProcStatusIsNull, 
								curr.BatchData.Id, errMessage);
                            containsErrors = true;
                        }
                        else if (curr.BatchData.Status.Code != 200 && curr.BatchData.Status.Code != 201)
                        {
                            _log.WarnFormat(Lang.Log_ContBatchProcUnxpCode, curr.BatchData.Status.Code, errMessage);
                            containsErrors = true;
                            correctBatchId = false;

							if (!string.IsNullOrEmpty(batchId) && _batchContactsType.ContainsKey(batchId))
								SaveXmlToLog("Source contact", true, _batchContactsType[batchId].Contact.AtomEntry);
							else
								SaveXmlToLog("Source contact", _batchContacts, currBatchResultEntriesCount);

							if (curr.AtomEntry != null)
								SaveXmlToLog("Received contact", true, curr.AtomEntry);

                            // A quota 503 aborts the whole batch by throwing; the Clear calls at
                            // the end are skipped, so the queues keep their entries.
                            if (curr.BatchData.Status.Code == 503 && statReason.Contains("Temporary problem") && statReason.Contains("The user is over quota"))
                            {
                                throw new AldemexException(statReason, "");
                            }

                            // 503 - service unavailable. Happen when try to save photo while photo upload service is down.
                            // 403 - Not authorized. Sometimes happen with not clear reason.
                            // 400 - Bad request. Should be checked is it really bad. There were some cases.
                            //     For instance when try to update contact with "new" etag. This may happen if first try was unsuccessfull but post-check not finished.
                        }
                    }

					if (containsErrors)
					{
						// Batch was unsuccessful
						if (!string.IsNullOrEmpty(batchId) && _batchContactsType.ContainsKey(batchId))
						{
							var contBatchType = _batchContactsType[batchId];

							// The current version is fetched for every failed entry, but its ETag
							// is only applied on 412, where the stored ETag no longer matches the
							// server copy.
							string newEtag = GetNewEtag(curr, contBatchType.Contact.Self);
							if (!string.IsNullOrEmpty(newEtag) && contBatchType.Contact != null && 
								curr.BatchData.Status != null && curr.BatchData.Status.Code == 412)
							{
								// set new ETag to contact, which will be updated
								contBatchType.Contact.ETag = newEtag;
							}

							// Strips an oversized extended property named by the server so the
							// retry can succeed.
							CorrectContact(contBatchType.Contact, curr);

				            ReprocessContact(googleId, batchId, contBatchType.ReplicaId,
				                contBatchType.LotusFullName, contBatchType.Contact, contBatchType.BatchType, correctBatchId);
				        }
				        else
				            _log.WarnFormat(Lang.Log_ContBatchProcCantRepr, batchId);
				    }
				    else
				    {
						// A successful delete only removes the Google id from the index.
						if (curr.BatchData.Type == GDataBatchOperationType.delete)
						{
							// remove id from index, if exists
							if (_index.ContainsKey(googleId))
								_index.RemoveId(googleId);
						}
						else
						{
							// add/update the contact (check success)
				        
	                        if (!string.IsNullOrEmpty(googleId) && !_index.ContainsKey(googleId) &&
	            	            !string.IsNullOrEmpty(batchId) && _batchContactsType.ContainsKey(batchId))
	                        {
	            	            ContactBatchType add = _batchContactsType[batchId];
	                            _index.AddPair(googleId, batchId, curr.Self, add.LotusFullName, add.ReplicaId, add.LotusGroups);
	                        }

	                        _processedIds.Add(googleId);
	
	                        _index.ReplaceGoogleSyncTime(googleId, curr.Updated, true, !string.IsNullOrEmpty(batchId) && _batchContactsType.ContainsKey(batchId) ?
	                          _batchContactsType[batchId].LotusGroups : null);

	                        // The photo is looked up by batch id, which is the unid that
	                        // SetPhotoToSend uses as its key.
	                        SendPhotoToGoogle(curr, batchId);
	                    }
	                }
	            }
	        }
	        
	        #endregion

            // Reached only when no exception escapes the loop; a failing retry, a cancellation or
            // a quota error leaves the queues as they were.
            _batchContacts.Clear();
            _batchContactsType.Clear();
        }

		/// <summary>
		/// Handles the server reason "gd:extendedProperty size limit exceeded: NAME". It takes the
		/// trimmed text after the colon and removes every extended property of that name, ignoring
		/// case. For example "...exceeded: notes" removes a property named "Notes". Errors are only
		/// logged, and the retry then goes ahead unchanged.
		/// </summary>
		private void CorrectContact(Contact origContact, Contact receivedContact)
		{
			try
			{
				if (receivedContact == null ||
					receivedContact.BatchData == null ||
					receivedContact.BatchData.Status == null)
					return;
				var statusReason = receivedContact.BatchData.Status.Reason;

				// gd:extendedProperty size limit exceeded
				var index = statusReason.IndexOf("gd:extendedProperty size limit exceeded:");

				if (index >= 0)
				{
					// extended property with size problem found - remove it.
					var extPropName = statusReason.Substring(index + "gd:extendedProperty size limit exceeded:".Length).Trim();

					// Matches are gathered first and removed afterwards because the collection
					// cannot be changed while it is being enumerated.
					var extPropsForRemove = new List<ExtendedProperty>();
					foreach (var extProp in origContact.ExtendedProperties)
					{
						if (string.Compare(extProp.Name, extPropName, true) == 0)
							extPropsForRemove.Add(extProp);
					}
					
					foreach (var extPropForRemove in extPropsForRemove)
						origContact.ExtendedProperties.Remove(extPropForRemove);
				}
			}
			catch (Exception ex)
			{
				_log.Warn("Can't correct contact before reprocessing.", ex);
			}
		}

        /// <summary>
        /// Logs the status, the headers as "key: value; key: value" and the full body of a
        /// WebException's response at debug level; anything else, or a missing response, logs
        /// nothing.
        /// </summary>
        private static void LogWebException(string logPrefix, Exception ex)
        {
        	WebException webEx = ex as WebException;
			if (webEx == null) return;

        	var resp = webEx.Response;
        	if (resp == null) return;

			StringBuilder respHeaders = new StringBuilder();
			if (resp.Headers != null)
			{
				foreach (var key in resp.Headers.AllKeys)
				{
					if (!string.IsNullOrEmpty(key))
					{
						if (respHeaders.Length > 0) respHeaders.Append("; ");
						respHeaders.Append(string.Format("{0}: {1}", key, resp.Headers.Get(key)));
					}
				}
			}

            string respBody = "";
            Stream respStream = resp.GetResponseStream();
            if (respStream != null)
            {
                StreamReader respStreamReader = new StreamReader(respStream);
                respBody = respStreamReader.ReadToEnd();
            }

			_log.DebugFormat("{0}. Status: {1}. Headers: {2}, \n\t Body: {3}", logPrefix, webEx.Status, respHeaders, respBody);
        }

        /// <summary>
        /// Returns the ETag of the server's current copy, or null if the retrieve fails or returns
        /// nothing.
        /// </summary>
        private string GetNewEtag(Contact contact, string selfUri)
        {
        	try
			{
				var newGoogleContact = _contReq.Retrieve<Contact>(new Uri(selfUri));
				if (newGoogleContact != null)
					return newGoogleContact.ETag;
			}
			catch (Exception)
			{
				_log.WarnFormat("Can't find contact by URI: {0}", contact.Self);
			}
        	return null;
        }

        /// <summary>
        /// Handles three cases for the staged photo of a unid. A stream is uploaded, disposed and
        /// the keep flag cleared. A null stream with an existing Google photo either keeps that
        /// photo or deletes it. A null stream with no Google photo does nothing. After an upload or
        /// delete, the contact is fetched again to store its new Updated time and photo ETag, and
        /// the staged entry is removed.
        /// </summary>
        private void SendPhotoToGoogle(Contact contact, string unid)
        {
            if (!_settings.ContNeedSyncPhotos)
                return;
            if (string.IsNullOrEmpty(unid))
            {
                _log.WarnFormat(Lang.Log_ContBatchProcNoUnidForPhoto);
                return;
            }

            // Nothing staged for this unid means the photo is left untouched.
            if (!_photos.ContainsKey(unid)) return;

            try
            {
                // PhotoEtag can be equal to null when we just update contact before. Emulate new unid here.
                string newEtag = null;
                if (_photos[unid] != null)
                {
                    newEtag = Google.GoogleHelper.SavePhotoToContact(contact, _contReq, _photos[unid], _settings);
                    _photos[unid].Dispose();
                    _index.SetKeepGooglePhoto(contact.Id, false);
                }
                else if (!string.IsNullOrEmpty(contact.PhotoEtag))
                {
                    // Both one-way Lotus-to-Google modes count as one-way for the keep decision
                    // below.
                    bool oneWaySync = _settings.ContSyncMode == SyncMode.OneWayLotusToGoogle ||
                                      _settings.ContSyncMode == SyncMode.OneWayLotusToGoogleIfOlder;

                    // If photo was not synchrinized we must ignore it. To do this - set etag and exit. (for unchanged contact)
                    // * One way sync and photo synchronization was disabled by default.
                    // * Google photo changed (Google has newer version). Ignore Google changes (not sure that it is correct)
                    bool skipRemovingReceivedGooglePhoto = (_index.KeepGooglePhoto.ContainsKey(contact.Id) ? _index.KeepGooglePhoto[contact.Id] : false)
                                                           || (oneWaySync && !_settings.ContPhotoSynced);

                    // Keeping the photo sets the flag and returns before the staged entry is
                    // removed from _photos.
                    if (skipRemovingReceivedGooglePhoto)
                    {
                        _index.SetKeepGooglePhoto(contact.Id, true);
                        return;
                    }
                    else
                    {
                        // The photo is deleted only when photo sync is enabled. newEtag stays null
                        // in this branch, so a null photo ETag is stored below.
                        if (_settings.ContPhotoSynced)
                            _contReq.Service.Delete(contact.PhotoUri, contact.PhotoEtag);
                    }
                }
                else return;
                
                // Re-fetched because the upload or delete changed the contact's ETag and Updated
                // time on the server.
                var contactNew = _contReq.Retrieve<Contact>(new Uri(contact.Self)); // Etag info updated
                _index.ReplaceGoogleSyncTime(contact.Id, contactNew.Updated, true,
string.IsNullOrEmpty(contact.Id) || !_batchContactsType.ContainsKey(contact.Id) ? null : _batchContactsType[contact.Id].LotusGroups);

                if (_settings.ContNeedSyncPhotos)
                    _index.ReplaceGooglePhotoEtag(contact.Id, newEtag);

                _photos.Remove(unid);
            }
            catch (Exception ex)
            {
                // A GDataRequestException also logs the server's response text.
                _log.WarnFormat(Lang.Log_ContBatchProcCantSetPhoto, contact.Id, ex.Message + (ex.InnerException == null ? "" : "\n Inner: " + ex.InnerException.Message) + (ex is GDataRequestException ? "\n Response: " + ((GDataRequestException) ex).ResponseString : "-none-"));
            }
        }

        /// <summary>
        /// Retries one failed batch entry with a single request. A delete resolves the Google id
        /// from the unid through the index when none is given. An insert or update adds an index
        /// pair when the returned id is new, records the sync time and then sends the staged photo.
        /// Exceptions from these requests are not caught here and propagate out of ProcessBatch.
        /// </summary>
        private void ReprocessContact(string id, string unid, string replicaId, string lotusFullName, Contact contact, GDataBatchOperationType operType, bool logBadContact)
        {
            if (logBadContact)
                SaveXmlToLog("Bad Contact Xml", true, contact.ContactEntry);

            if (operType == GDataBatchOperationType.delete)
            {
                // delete without batch
                if (string.IsNullOrEmpty(id) && _index.ContainsValue(unid))
                    id = _index.GetIdByUnid(unid);
                // Writes the contact's XML through GoogleHelper before the delete request is sent.
                Google.GoogleHelper.SaveContactToXml(contact);
                _contReq.Delete(contact);

                if (!string.IsNullOrEmpty(id) && _index.ContainsKey(id))
                    _index.RemoveId(id);
            }
            else
            {
                Contact processed;
                if (operType == GDataBatchOperationType.insert)
                    processed = _contReq.Insert(_batchFeed, contact);
                else if (operType == GDataBatchOperationType.update)
                {
                    processed = _contReq.Update(contact);
                }
                else
                    throw new AldemexException(string.Format(Lang.Log_ContBatchProcUnexpOperType, operType), "http://www.sync-support.example/error/bad_oper_type");

                // New contacts get their index pair with null groups; the groups, when the
                // snapshot has them, are passed to ReplaceGoogleSyncTime instead.
                if (!_index.ContainsKey(processed.Id))
                    _index.AddPair(processed.Id, unid, processed.Self, lotusFullName, replicaId, null);

                _index.ReplaceGoogleSyncTime(processed.Id, processed.Updated, true, !string.IsNullOrEmpty(unid) && _batchContactsType.ContainsKey(unid) ? 
_batchContactsType[unid].LotusGroups : null);

                SendPhotoToGoogle(processed, unid);
            }
        }

		#endregion

		#region Manual interaction

		/// <summary>
		/// Returns the downloaded photo, or null when there is no photo ETag or the download fails.
		/// The original ETag is returned through photoEtag. The contact's PhotoEtag is overwritten
		/// with the current local time string before the download and is not restored.
		/// </summary>
		public Stream GetPhoto(Contact contact, out string photoEtag)
        {
            Stream res = null;
            photoEtag = contact.PhotoEtag;
            try
            {
                if (string.IsNullOrEmpty(photoEtag)) return null;
                // unid equals to etag
                contact.PhotoEtag = DateTime.Now.ToString();

                using (var retStream = _contReq.GetPhoto(contact))
				{
					// res is filled by LotusHelper.CopyStreamData, and the downloaded stream is
					// disposed when the using block ends.
					if (retStream != null)
						LotusHelper.CopyStreamData(retStream, out res, null);
				}
            } catch (Exception ex)
            {
                _log.WarnFormat("Can't get photo ({0}): {1}", ex.GetType(), ex.Message);
                return null;
            }
            return res;
        }

        /// <summary>
        /// Stages a photo for the next write of this unid and takes ownership of the stream. A
        /// previously staged stream is disposed first. A null stream asks SendPhotoToGoogle to
        /// remove the Google photo.
        /// </summary>
        public void SetPhotoToSend(string unid, Stream stream, string currEtag)
        {
            if (string.IsNullOrEmpty(unid))
            {
                _log.WarnFormat(Lang.Log_ContBatchProcUnidNotSetForPhoto);
                return;
            }

            if (_photos.ContainsKey(unid))
            {
                if (_photos[unid] != null)
                    _photos[unid].Dispose();

                _photos.Remove(unid);
            }
            _photos.Add(unid, stream);
        }

        /// <summary>
        /// Fetches one contact by self URI; failures are logged and give null.
        /// </summary>
        public Contact GetContact(string selfUri)
        {
            Contact res = null;
            try
            {
                res = _contReq.Retrieve<Contact>(new Uri(selfUri));
            }
            catch (Exception ex)
            {
                _log.WarnFormat(Lang.Log_ContBatchProcCantRetrOne, ex.Message, selfUri);
            }
            return res;
        }

		#endregion

		/// <summary>
		/// Releases only staged photo streams; queued writes and queries are not sent or cleared.
		/// </summary>
		public void Dispose()
		{
			try
			{
				foreach (var photo in _photos)
				{
					if (photo.Value != null)
						photo.Value.Dispose();
				}

				_photos.Clear();
			} catch (Exception ex)
			{
				_log.WarnFormat("Error in BatchProcessor.Dispose: {0}", ex.Message);
			}
		}

        #region Util

		/// <summary>
		/// With printAlways false, each prefix is logged only once per process, because the list of
		/// used prefixes is static. The stream is rewound to 0 before reading, since SaveToXml
		/// leaves it at the end.
		/// </summary>
		internal static void SaveXmlToLog(string prefix, bool printAlways, AtomBase entry)
		{
			if (!printAlways)
			{
				if (_usedPrefixes.Contains(prefix)) return;
				_usedPrefixes.Add(prefix);
			}

			try
			{
				var resXml = new MemoryStream();
				entry.SaveToXml(resXml);
				resXml.Position = 0;
				using (var sr = new StreamReader(resXml))
					_log.DebugFormat("{0}: {1}", prefix, sr.ReadToEnd());
			}
			catch (Exception ex)
			{
				_log.WarnFormat(Lang.Log_BatchDataCantGetXml, ex.Message, ex.StackTrace);
			}
		}
        
		/// <summary>
		/// entryNum is 1-based: entryNum 3 logs batchContacts[2]. A value outside 1 to Count only
		/// logs a warning with both numbers.
		/// </summary>
		internal static void SaveXmlToLog(string prefix, List<Contact> batchContacts, int entryNum)
		{
			for (int currContLogIndex = 0; currContLogIndex < batchContacts.Count; currContLogIndex++)
			{
				if (currContLogIndex == entryNum - 1)
				{
					SaveXmlToLog(prefix, true, batchContacts[currContLogIndex].AtomEntry);
					return;
				}
			}
			_log.WarnFormat(Lang.Log_BatchDataCantFindEntry, entryNum,
				batchContacts.Count);
		}

		#endregion
	}

	/// <summary>
	/// Immutable snapshot of one queued write, keyed by unid. It keeps what is needed to index a
	/// successful result or retry a failed one without reading Lotus again.
	/// </summary>
	internal class ContactBatchType
	{
		public readonly string Unid;
		public readonly Contact Contact;
		public readonly GDataBatchOperationType BatchType;
		public readonly string LotusFullName;
		public readonly string ReplicaId;
		public readonly Dictionary<string, string> LotusGroups;

		public ContactBatchType(string unid, Contact contact, GDataBatchOperationType batchType, string lotusFullName,
			string replicaId, Dictionary<string, string> lotusGroups)
		{
			Unid = unid;
			Contact = contact;
			BatchType = batchType;
			LotusFullName = lotusFullName;
			ReplicaId = replicaId;
			LotusGroups = lotusGroups;
		}
	}
}
