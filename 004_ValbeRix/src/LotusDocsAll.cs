/*
 * Gathers Notes calendar documents into entries keyed by the universal id of the main document,
 * filing responses under their parent's id. Several passes then extend or prune this dictionary:
 * opening missing main documents and children, keeping only entries changed since the last sync,
 * loading documents referenced from the Google side, dropping entries without CalendarDateTime,
 * dropping entries outside the configured date range, and adding events held in the
 * unprocessed-documents index. The passes share _mainDocs, and several of them replace it with a
 * filtered dictionary, disposing the Notes documents of the entries they drop. Most passes check
 * _parent.IsStopped on each entry and throw CancelException to abort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeRix.Domino;
using ValbeRix.Calendar;
using ValbeRix.Calendar.Lotus.Sync;
using log4net;

namespace ValbeRix {
    /// <summary>
    /// To represent all main Lotus events (i.e. non-response documents with their responses)
    /// </summary>
    internal class LotusDocsAll {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocsAll));
        private readonly CalendarSynchronize _parent;
        private readonly NotesDatabase     _lotusDb;
        private readonly UnprocessedCalDocsIndex _unprDocsIndex;

        /// <summary>
        /// Keyed by the main document's universal id; a response is stored under its parent's id.
        /// </summary>
        private Dictionary<String, LotusDocOne> _mainDocs = new Dictionary<String, LotusDocOne>();
        /// <summary>
        /// Main Notes unids to delete
        /// </summary>
        public List<String> InvalidMainUnids = new List<String>();

        public LotusDocsAll(CalendarSynchronize parent, NotesDatabase lotusDb, UnprocessedCalDocsIndex unprDocsIndex) {
            _lotusDb = lotusDb;
            _parent = parent;
            _unprDocsIndex = unprDocsIndex;
        }
        /// <summary>
        /// Returns true only when the document was taken in. It returns false for null, deleted or
        /// invalid documents, documents without items, other forms, or an empty id, and callers
        /// dispose a rejected document. A response gets an empty note id and is filed under its
        /// parent's id; for an id already present, the result comes from AddOneDoc.
        /// </summary>
        internal bool AddDoc(NotesDocument doc, DocumentsIndex index, bool filterByDate) {
            if (doc == null || doc.IsDeleted) {
            } else if (!doc.IsValid || doc.Items(false) == null) {
            } else {
                String form = LotusHelper.GetItemValue(doc, "Form").ToString();
                // Accepted forms are Appointment, and Notice when the document is a response or
                // has responses. A Notice with no parent and no responses is skipped.
                if (form != "Appointment" && 
                    (form != "Notice" || (!doc.IsResponse && doc.ResponsesCount <= 0))) {
                } else {
                    String noteId = !doc.IsResponse ? doc.NoteID        : String.Empty;
                    String unid   = !doc.IsResponse ? doc.UniversalID   : doc.ParentDocumentUNID;
                    if (String.IsNullOrEmpty(unid)) {
                        if(_log.IsWarnEnabled) _log.WarnFormat(Lang.Log_AslLotusInvalidUnid);
                    } else {
                        bool isAdded = false;
                        if(!_mainDocs.ContainsKey(unid)){
                            _mainDocs.Add(unid, new LotusDocOne(_lotusDb, doc, unid, noteId, index, _parent.Settings));
                            isAdded = true;
                        } else isAdded = _mainDocs[unid].AddOneDoc(doc, index);
                        return isAdded;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Go thru main doc uniids to opene docs if only responses were added 
        /// and find missing main docs & all childs
        /// </summary>
        /// <param name="lotusDb"></param>
        internal void FindMissingMainDocsAndChilds(NotesDatabase lotusDb, DocumentsIndex index) {
            _log.Debug("FindMissingMainDocsAndChilds");
            AldemexDebugger debugInfo = new AldemexDebugger(SyncType.Types.Events, "LotusDocsAll.FindMissingMainDocsAndChilds");

            // The IsStopped check sits outside the try, so cancellation escapes the loop, while
            // any other error for one entry is only logged and the next entry is processed.
            foreach (KeyValuePair<String, LotusDocOne> kv in _mainDocs) {
                if (_parent.IsStopped) throw new CancelException();

                try {
                    debugInfo += "#1 " + kv.Key;
                    LotusDocOne
                    one = kv.Value;
                    // The main document is opened by id when only responses were added. If it is
                    // invalid, deleted or has no items, it is disposed and set to null.
                    if (one.MainDoc == null) one.MainDoc = lotusDb.GetDocumentByUNID(one.MainUnid, false);
                    if (one.MainDoc != null) {
                        if (!one.MainDoc.IsValid || one.MainDoc.IsDeleted || one.MainDoc.Items(true) == null) {
                            one.MainDoc.Dispose();
                            one.MainDoc = null;
                        }
                    }
                    // The id is marked processed even when its main document could not be opened.
                    index.SetLotusDocProcessed(one.MainUnid);

                    debugInfo += "#2";
                    one.FindChilds(index);
                } catch (Exception exc) {
                    _log.WarnFormat(Lang.Log_AslLotusErrorOpeningMainDoc, kv.Key, exc.Message, exc.StackTrace);
                }
            }
            debugInfo += "#3";
            _log.Debug(Lang.Log_Asl_Done);
        }
        /// <summary>
        /// To remove all events which were not modified
        /// </summary>
        internal void FilterByModifTime(GoogleCalendars googleCalendars, bool storeGcalInCategs, DocumentsIndex index, List<String> lotusAdditUnids) {
            // An entry is kept when any of its documents was modified after its calendar's finish
            // sync time, or after its start sync time when this id was last synced before that
            // start. It is also kept when its id is in the unprocessed index or in
            // lotusAdditUnids; otherwise its documents are disposed. Entries with an empty
            // MainUnid are not carried into the new dictionary.
            _log.Debug("FilterByModifTime...");
            Dictionary<String, LotusDocOne> newDocs = new Dictionary<string, LotusDocOne>();
            foreach (KeyValuePair<String, LotusDocOne> kv in _mainDocs) {
                if (_parent.IsStopped) throw new CancelException();

                LotusDocOne one = kv.Value;
                List<NotesDocument> allDocs = new List<NotesDocument>();

                String unid = one.MainUnid;
                if (!String.IsNullOrEmpty(unid)) {
                    // A missing sync time stays DateTime.MinValue and is not converted from UTC.
                    DateTime lastSyncTime = index.LotusSyncTimes.ContainsKey(unid) ? index.LotusSyncTimes[unid] : DateTime.MinValue;
                    if (lastSyncTime != DateTime.MinValue) lastSyncTime = TimeZoneHelper.ConvertZone(lastSyncTime, "UTC", null, true, "lastSyncTime");

                    if (one.ChildsList.Count > 0) {
                        allDocs.AddRange(one.ChildsList);
                        // With children present, the main document is checked too only when the
                        // stored response count differs from the current one. For example, 3
                        // stored and 4 found now adds it; an id missing from LotusRespCount does
                        // not.
                        if(index.LotusRespCount.ContainsKey(unid)) {
                            if(index.LotusRespCount[unid] != one.ChildsList.Count) allDocs.Add(one.MainDoc);
                        }
                    } else {
                        allDocs.Add(one.MainDoc);
                    }
                    bool needChanges = false;
                    foreach (NotesDocument doc in allDocs) {
                        if (doc != null) {
                            DateTime timeStart, timeFinish;
                            GetStartAndEndTimes(doc, googleCalendars, storeGcalInCategs, out timeStart, out timeFinish);
                            // Example: with start 10:00, finish 10:05 and a last sync at 09:00, a
                            // document modified at 10:02 needs changes; if the last sync were
                            // 10:30, only a change after 10:05 would count.
                            if (doc.LastModified > timeFinish || (doc.LastModified > timeStart && lastSyncTime < timeStart)) {
                                needChanges = true;
                                break;
                            }
                        }
                    }
                    // If main document exists then check it also
                    if(one.MainDoc != null){
                        // Notices are tested against the main document's calendar times. The break
                        // leaves only the inner loop, but needChanges stays true.
                        DateTime timeStart, timeFinish;
                        GetStartAndEndTimes(one.MainDoc, googleCalendars, storeGcalInCategs, out timeStart, out timeFinish);
                        foreach (KeyValuePair<String, List<LotusNotice>> respWithNotices in one.Notices) {
                            foreach (LotusNotice notice in respWithNotices.Value) {
                                if (notice.LastModified > timeFinish || (notice.LastModified > timeStart && lastSyncTime < timeStart)) {
                                    needChanges = true;
                                    break;
                                }
                            }
                        }
                    }
                    // Documents of a dropped entry are disposed here; kept entries keep theirs
                    // open for later passes.
                    if (!needChanges && !_unprDocsIndex.ContainsKey(kv.Key) && !lotusAdditUnids.Contains(kv.Key)) {
                        one.DisposeNotesDocs();
                    } else {
                        newDocs.Add(kv.Key, kv.Value);
                    }
                }
            }
            _mainDocs = newDocs;
            _log.Debug(Lang.Log_Asl_Done);
        }
        /// <summary>
        /// A MinValue sync time is passed through unconverted; other times are converted from UTC.
        /// The finish always gets one extra second.
        /// </summary>
        private void GetStartAndEndTimes(NotesDocument doc, GoogleCalendars googleCalendars, bool storeGcalInCategs, out DateTime timeStart, out DateTime timeFinish) {
            BaseCalendarOne calOne = GetCalendarFromLotusDoc(doc, googleCalendars, storeGcalInCategs);

            timeStart = calOne.SyncTimeLotusStart == DateTime.MinValue ? 
                             calOne.SyncTimeLotusStart :
                             TimeZoneHelper.ConvertZone(calOne.SyncTimeLotusStart, "UTC", null, true, "Lotus start");

            timeFinish = calOne.SyncTimeLotusFinish == DateTime.MinValue ?
                             calOne.SyncTimeLotusFinish :
                             TimeZoneHelper.ConvertZone(calOne.SyncTimeLotusFinish, "UTC", null, true, "Lotus finish");

            // Adding 1 seconds to finish time to avoid problems with rounding, as it has to be later anyway
            timeFinish = timeFinish.AddSeconds(1);
        }
        /// <summary>
        /// The calendar is chosen by matching item values against calendar names, ignoring case.
        /// GoogleCalendar is checked before Categories unless storeGcalInCategs reverses the order.
        /// The first custom calendar matched wins, else the default calendar is returned, and each
        /// item array element is cast to String.
        /// </summary>
        private static BaseCalendarOne GetCalendarFromLotusDoc(NotesDocument cdoc, GoogleCalendars googleCalendars, bool storeGcalInCategs) {
            List<String> keys = new List<string> { "GoogleCalendar", "Categories" };
            if(storeGcalInCategs) keys = new List<string> { "Categories", "GoogleCalendar" };
            foreach (String key in keys) {
                Array arr = LotusHelper.GetItemValueArr(cdoc, key);
                List<String> cats = new List<String>();
                foreach (String itemStr in arr)
                    if (!String.IsNullOrEmpty(itemStr)) cats.Add(itemStr.ToLower());
                foreach (BaseCalendarOne one in googleCalendars.CustCalendars) {
                    if (cats.Contains(one.NameNotes.ToLower())) {
                        return one;
                    }
                }
            }
            return googleCalendars.GetDefaultCal();
        }
        internal Dictionary<String, LotusDocOne> MainDocs {
            get {
                return _mainDocs;
            }
        }
        internal void RetrieveDocsBasedOnGoogle(GoogleDocsAll googleDocs, DocumentsIndex index, NotesDatabase lotusDb) {
            _log.Debug("RetrieveDocsBasedOnGoogle");
            List<String> unidsToRemove = new List<string>();
            foreach (KeyValuePair<String, GoogleDocOne> kv in googleDocs.MainDocs) {
                if (_parent.IsStopped) throw new CancelException();

                // Skips Google entries whose mapped Notes id is already loaded.
                if (index.ContainsKey(kv.Key) && _mainDocs.ContainsKey(index[kv.Key])) continue; // already was added

                // Null Google entries are collected and removed after the loop, since the
                // dictionary cannot be changed while it is being enumerated.
                if (kv.Value == null) {
                    unidsToRemove.Add(kv.Key);
                } else if (index.ContainsKey(kv.Key)) {
                    String unid = index[kv.Key];

                    // An unusable main document is disposed and nulled. Rejected documents are
                    // disposed, and the response lookup still runs with the id even when doc is
                    // null.
                    NotesDocument doc = lotusDb.GetDocumentByUNID(unid, false);
                    if (doc != null) {
                        if (!doc.IsValid || doc.IsDeleted || doc.Items(true) == null) {
                            doc.Dispose();
                            doc = null;
                        }
                    }
                    if (doc != null) {
                        if (!AddDoc(doc, index, false)) {
                            doc.Dispose();
                            doc = null;
                        }
                    }

                    // Getting responses
                    using (NotesDocumentCollection respColl = LotusHelper.GetResponses(lotusDb, doc, unid)) {
                        if (respColl != null) {
                            NotesDocument respDoc = respColl.GetFirstDocument();
                            int index1 = 1;
                            while (respDoc != null) {
                                if (_parent.IsStopped) throw new CancelException();

                                // The next response is fetched before the rejected current one is
                                // disposed, because GetNextDocument takes the current document.
                                NotesDocument docToDispose = null;
                                if (!AddDoc(respDoc, index, false)) docToDispose = respDoc;
                                respDoc = LotusHelper.GetNextDocument(respColl, respDoc, ref index1);
                                if (docToDispose != null) docToDispose.Dispose();
                            }
                        }
                    }
                }
            }
            foreach (String key in unidsToRemove) googleDocs.MainDocs.Remove(key);
            _log.Debug(Lang.Log_Asl_Done);
        }
        internal void RemoveCanceledEvents() {
            // An entry survives only if its main document or a child has CalendarDateTime and its
            // id is not among _parent._fixedYearlyEvents values. Entries lacking the item are
            // listed in InvalidMainUnids, and every dropped entry has its documents disposed.
            Dictionary<String, LotusDocOne> newMainDocs = new Dictionary<String, LotusDocOne>();
            foreach (KeyValuePair<String, LotusDocOne> kv in _mainDocs) {
                if (_parent.IsStopped) throw new CancelException();
                bool hasCalendarDateTime = false;
                if (kv.Value.MainDoc != null && kv.Value.MainDoc.HasItem("CalendarDateTime")) hasCalendarDateTime = true;
                if (kv.Value.ChildsList != null) {
                    foreach (NotesDocument cdoc in kv.Value.ChildsList) {
                        if (cdoc.HasItem("CalendarDateTime")) hasCalendarDateTime = true;
                    }
                }
                if (hasCalendarDateTime) {
                    if (!_parent._fixedYearlyEvents.ContainsValue(kv.Key)) newMainDocs.Add(kv.Key, kv.Value);
                    else kv.Value.DisposeNotesDocs();
                } else {
                    InvalidMainUnids.Add(kv.Key);
                    kv.Value.DisposeNotesDocs();
                }
            }
            _mainDocs = newMainDocs;
        }
        internal void FilterByEventDates() {
            _log.Debug("FilterByEventDates...");
            // Nothing is filtered unless at least one date limit is enabled. Only entries whose id
            // is not yet a value in _parent.Index are tested.
            if (!_parent.Settings.DateLimitedFromYes && !_parent.Settings.DateLimitedToYes) return;
            Dictionary<String, CRemDoc> remDocs = new Dictionary<String, CRemDoc>();
            foreach (KeyValuePair<String, LotusDocOne> kv in _mainDocs) {
                if (_parent.IsStopped) throw new CancelException();

                if (!_parent.Index.ContainsValue(kv.Key)) {
                    List<NotesDocument> docs = new List<NotesDocument>();
                    if (kv.Value.ChildsList != null && kv.Value.ChildsList.Count > 0) docs = kv.Value.ChildsList;
                    else docs.Add(kv.Value.MainDoc);

                    // min and max span all DateTime values of CalendarDateTime in the children, or
                    // in the main document when there are none. With no dates found, MaxValue and
                    // MinValue are passed to CheckEventDates as they are.
                    DateTime min = DateTime.MaxValue, max = DateTime.MinValue;
                    foreach (NotesDocument doc in docs) {
                        Array dates = LotusHelper.GetItemValueArr(doc, "CalendarDateTime");
                        foreach (object dobj in dates) {
                            if (dobj is DateTime) {
                                DateTime dt = (DateTime)dobj;
                                if (min == DateTime.MaxValue || dt < min) min = dt;
                                if (max == DateTime.MinValue || dt > max) max = dt;
                            }
                        }
                    }
                    if (!_parent.CheckEventDates(min, max)) {
                        if (remDocs.ContainsKey(kv.Key)) remDocs.Remove(kv.Key);
                        remDocs.Add(kv.Key, new CRemDoc(kv.Key, String.Empty, TimeZoneHelper.LocalTimeZoneLikeGoogle, min, max));
                    }
                }
            }
            
            // Each removed entry has its documents disposed and is recorded in the unprocessed
            // index with its date range, a local time zone and an empty calendar id.
            foreach (KeyValuePair<String, CRemDoc> remDoc in remDocs) {
                if (_mainDocs[remDoc.Key].MainDoc != null) _mainDocs[remDoc.Key].MainDoc.Dispose();
                foreach (NotesDocument cdoc in _mainDocs[remDoc.Key].ChildsList) if (cdoc != null) cdoc.Dispose();
                _mainDocs.Remove(remDoc.Key);
                // Remove as we don't access it next time
                _unprDocsIndex.AddPair(remDoc.Key, remDoc.Value.StartDate, remDoc.Value.EndDate, remDoc.Value.TimeZoneId, true, remDoc.Value.CalId);
            }
            _log.Debug(Lang.Log_Asl_Done);
        }

        /// <summary>
        /// To find Lotus events added from Google (i.e. Calendar events which are in the future)
        /// </summary>
        public void FindFutureLotusEvents(NotesDatabase lotusDb, UnprocessedCalDocsIndex unprDocsIndex, DocumentsIndex index, Settings settings) {
            // Only unprocessed ids flagged as Lotus events are looked at. Ids already indexed or
            // loaded are removed from the unprocessed index after the loop. The others are opened
            // and added when their stored start and end pass CheckEventDates and the document is
            // usable.
            List<String> appointmetToRemove = new List<String>();
            foreach (KeyValuePair<String, KeyValuePair<DateTime, DateTime>> pair in unprDocsIndex) {
                if (unprDocsIndex.LotusEvents.Contains(pair.Key)) {
                    if (index.ContainsValue(pair.Key) || _mainDocs.ContainsKey(pair.Key)) appointmetToRemove.Add(pair.Key);
                    else {
                        if (_parent.CheckEventDates(pair.Value.Key, pair.Value.Value)) {
                            NotesDocument doc = lotusDb.GetDocumentByUNID(pair.Key, false);
                            if (doc != null && doc.IsValid && !doc.IsDeleted && doc.Items(false) != null)
                                _mainDocs.Add(pair.Key, new LotusDocOne(lotusDb, doc, doc.UniversalID, doc.NoteID, index, settings));
                        }
                    }
                }
            }
            foreach (String unid in appointmetToRemove) { if (unprDocsIndex.ContainsKey(unid)) unprDocsIndex.Remove(unid); }
        }
    }

    /// <summary>
    /// Event removed from processing because of its dates
    /// </summary>
    internal class CRemDoc {
        /// <summary>
        /// Carries the values passed to the unprocessed index's AddPair for an event dropped by
        /// date.
        /// </summary>
        public String EventId;
        public String CalId;
        public String TimeZoneId;
        public DateTime StartDate;
        public DateTime EndDate;

        public CRemDoc(String eventId, String calId, String timeZoneId, DateTime startDate, DateTime endDate) {
            EventId = eventId;
            CalId = calId;
            TimeZoneId = timeZoneId;
            StartDate = startDate;
            EndDate = endDate;
        }
    }
}
