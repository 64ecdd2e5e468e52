/*
 * Collects Google Calendar events into one GoogleDocOne per main event id, grouping
 * recurring-series exceptions under their series id so they can be matched to Lotus documents.
 * AddEntry is the entry point for fetched events: it files events outside the sync date window in
 * the unprocessed index and otherwise routes them to AddMainEntry or AddException.
 * SetEventIdsByLotus and SetMissingIDsFromIndex pair the collected docs with the shared
 * DocumentsIndex, and RetrieveMissingEvent fetches series or exceptions that are known but lack
 * event data. RemoveCanceledEvents prunes the set and FindFutureGoogleEvents extends it. All of
 * them share the _mainDocs dictionary, which some methods lock and two replace outright with a
 * rebuilt copy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Google.Apis.Calendar.v3.Data;
using log4net;

namespace ValbeRix {
    internal class GoogleDocsAll {
        #region Private fields

        // ReSharper disable once InconsistentNaming
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleDocsAll));
        /// <summary>
        /// Used only to confirm that the Lotus event named by a Google event's SYNC property still
        /// exists before pairing the two.
        /// </summary>
        private readonly Domino.NotesDatabase _lotusDb;
        private readonly GoogleCalendars _googleCalendars;
        /// <summary>
        /// Holds events that fell outside the sync date window, with their time span and calendar,
        /// so FindFutureGoogleEvents can bring them in later.
        /// </summary>
        private readonly UnprocessedCalDocsIndex _unprDocsIndex;
        /// <summary>
        /// Supplies the shared DocumentsIndex, the date-window check CheckEventDates, the IsStopped
        /// flag and the fixed yearly event set.
        /// </summary>
        private readonly Calendar.CalendarSynchronize _parent;
        /// <summary>
        /// Keyed by Google main event id; exceptions are filed under the unescaped RecurringEventId
        /// of their series. It is volatile because RetrieveMissingEvent and RemoveCanceledEvents
        /// assign a new dictionary rather than editing the old one.
        /// </summary>
        private volatile Dictionary<string, GoogleDocOne> _mainDocs = new Dictionary<string, GoogleDocOne>();

        #endregion Private fields

        #region Public properties
        // ReSharper disable once ConvertToAutoProperty
        public Dictionary<string, GoogleDocOne> MainDocs {
            // Returns the dictionary current at the call; a caller that keeps the reference will
            // not see a later replacement.
            get { return _mainDocs; }
        }
        #endregion Public properties
        #region Constructor
        public GoogleDocsAll(Calendar.CalendarSynchronize parent, Domino.NotesDatabase lotusDb, GoogleCalendars googleCalendars, UnprocessedCalDocsIndex unprDocsIndex) {
            _parent = parent;
            _lotusDb = lotusDb;
            _googleCalendars = googleCalendars;
            _unprDocsIndex = unprDocsIndex;
        }

        #endregion Constructor

        #region Public methods
        /// <summary>
        /// Returns true when the event was stored in _mainDocs. It returns false when its dates
        /// could not be parsed, or when it lies outside the sync window, in which case it is
        /// recorded in the unprocessed index instead. Any other exception is logged with the debug
        /// trail and rethrown.
        /// </summary>
        internal bool AddEntry(BaseCalendarOne calOne, Event entry, String entryId, bool isUtcTime, bool addAnyway) {
            // Each step appends a marker to debug, so the warning logged on failure shows how far
            // the method got.
            AldemexDebugger debug = new AldemexDebugger(SyncType.Types.Events, "GoogleDocsAll.AddEntry");
            try {
                debug += "#1";
                // Because && binds tighter than ||, this reads Status == null || (not cancelled &&
                // !addAnyway). Events with no status always get the window checks. Cancelled
                // events, and any event with a status when addAnyway is true, skip them and go
                // straight to storage.
                if (entry.Status == null || entry.Status != GoogleHelper.GetEnumAttribute(Calendar.Google.Utils.GoogleCalendarHelper.EventStatus.cancelled) && !addAnyway) {
                    debug += "#2";
                    // Only single events and series not yet paired in the index are checked; an
                    // already indexed event is stored even when it lies outside the window.
                    if (entry.RecurringEventId == null && !_parent.Index.ContainsKey(entry.Id)) {
                        debug += "#3";
                        GoogleDocumentRecurrence recurRule;
                        GoogleDocumentTimes eventTime;
                        try {
                            debug += "#4";
                            // A parse failure is logged and the event is dropped without being
                            // recorded in the unprocessed index.
                            recurRule = new GoogleDocumentRecurrence(null, entry);
                            eventTime = new GoogleDocumentTimes(null, entry, recurRule, calOne);
                        } catch (Exception e) {
                            _log.WarnFormat(Lang.Log_AslCantParseGoogleEvents, entry.Id, e.Message);
                            return false;
                        }
                        debug += "#5";
                        var fromTime = eventTime.StartTime;
                        // Non-recurring events use their own end time. Recurring ones run to
                        // UntilTime, or to DateTime.MaxValue when UntilTime is MinValue. Example:
                        // Interval 1 with no UNTIL gives a span from StartTime to MaxValue, so an
                        // open-ended series passes whenever its start suits the window.
                        var toTime = (recurRule.Interval <= 0 ? eventTime.EndTime : recurRule.UntilTime == DateTime.MinValue ? DateTime.MaxValue : recurRule.UntilTime);
                        if (!_parent.CheckEventDates(fromTime, toTime)) {
                            debug += "#6";
                            // The out-of-window event is recorded under entryId with its span,
                            // time zone and calendar, and false keeps it out of _mainDocs.
                            _unprDocsIndex.AddPair(entryId, fromTime, toTime, eventTime.EventTimeZone, false, calOne.CalId);
                            return false;
                        }
                    } else if (entry.RecurringEventId != null && !_parent.Index.ContainsException(calOne.CalId, entry.Id)) {
                        debug += "#7 Cal:" + calOne.CalId + " Id:" + entry.Id;
                        GoogleDocumentTimes eventTime;
                        try {
                            // The recurrence is null because an exception is a single occurrence
                            // with its own start and end. Only InvalidEventDateException is caught
                            // here; anything else reaches the outer catch and is rethrown.
                            eventTime = new GoogleDocumentTimes(null, entry, null, calOne);
                        } catch (InvalidEventDateException e) {
                            _log.WarnFormat("Can't parse event exception: {0} ({1} {2})", e.Message, calOne.CalId, entry.Id);
                            return false;
                        }
                        if (!_parent.CheckEventDates(eventTime.StartTime, eventTime.EndTime)) {
                            // The exception is filed under its series id with the original start
                            // time, which identifies the occurrence it replaces, plus its new
                            // start and its cancelled flag. All-day exceptions store an empty time
                            // zone.
                            _unprDocsIndex.AddExceptionId(entry.RecurringEventId, calOne.CalId, entry.Id, eventTime.AllDay, eventTime.AllDay ? "": eventTime.EventTimeZone, Calendar.Google.Utils.GoogleCalendarHelper.GetEventTime(entry.OriginalStartTime), eventTime.StartTime, calOne.CalId, (entry.Status != null && entry.Status == GoogleHelper.GetEnumAttribute(Calendar.Google.Utils.GoogleCalendarHelper.EventStatus.cancelled)));
                            return false;
                        }
                    }
                    debug += "#8";
                }
                // Routing depends only on RecurringEventId: a null value means a series or a
                // single event, otherwise an exception of a series.
                if (entry.RecurringEventId == null) {
                    debug += "#9";
                    AddMainEntry(calOne.CalId, entry);
                } else {
                    debug += "#10";
                    AddException(calOne.CalId, entry, entryId, isUtcTime);
                }
                debug += "#11";
            } catch (Exception e) {
                _log.WarnFormat("Error in GoogleDocsAll.AddEntry: {0}, debug: {1}", e.Message, debug);
                throw;
            }
            return true;
        }

        /// <summary>
        /// Returns the doc stored under mainID, or null when there is none, reading under the
        /// dictionary lock.
        /// </summary>
        private GoogleDocOne GetDocByMainId(String mainID) {
            lock (_mainDocs) {
                foreach (KeyValuePair<string, GoogleDocOne> keyValuePair in _mainDocs) {
                    if (keyValuePair.Key == mainID) return keyValuePair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Stores or completes the doc for a series or single event and pairs it with its Lotus
        /// event when the SYNC extended property names one that exists.
        /// </summary>
        private void AddMainEntry(string calId, Event mainEntry) {
            string mainId = mainEntry.Id;
            GoogleDocOne curEvents = GetDocByMainId(mainId);
            bool canceled = (mainEntry.Status != null && mainEntry.Status == GoogleHelper.GetEnumAttribute(Calendar.Google.Utils.GoogleCalendarHelper.EventStatus.cancelled));

            // When the doc already holds a cancelled main entry, the whole doc is dropped,
            // including any exceptions it held, and rebuilt from the incoming entry.
            if (curEvents != null && curEvents.MainEntry != null && curEvents.MainEntry.Entry != null && curEvents.MainEntry.Entry.Status != null && curEvents.MainEntry.Entry.Status == GoogleHelper.GetEnumAttribute(Calendar.Google.Utils.GoogleCalendarHelper.EventStatus.cancelled)) {
                curEvents = null;
                lock (_mainDocs) {
                    _mainDocs.Remove(mainId);
                }
            }

            // Pairing happens only for non-cancelled events not already in the index, and only
            // when SYNC is non-empty and the Lotus database still has that event.
            if (!canceled && !_parent.Index.ContainsKey(mainId)) {
                String eventId = Calendar.Google.Utils.GoogleCalendarHelper.GetExtendedProperty(mainEntry, "SYNC");
                if(!String.IsNullOrEmpty(eventId) && LotusHelper.IsEventExist(_lotusDb, eventId))
                    _parent.Index.Add(mainId, eventId, calId, null);
            }

            // The key is checked again inside the lock so Add never meets an existing key.
            if (curEvents == null) {
                lock (_mainDocs) {
                    if (!_mainDocs.ContainsKey(mainId))
                        _mainDocs.Add(mainId, new GoogleDocOne(new Calendar.GoogleEntry(calId, mainId, mainEntry, DateTime.MinValue, false, canceled), null));
                }
            } else {
                // An existing doc may come from AddException or from a placeholder. Its missing
                // main entry is filled in, but an Entry that is already set is kept, not
                // overwritten.
                if (curEvents.MainEntry == null)
                    curEvents.AddMainEntry(new Calendar.GoogleEntry(calId, mainId, mainEntry, DateTime.MinValue, false, canceled));
                else
                    if (curEvents.MainEntry.Entry == null)
                        curEvents.MainEntry.Entry = mainEntry;
            }
        }

        /// <summary>
        /// Files one exception under its series doc, creating the doc when the series has not been
        /// seen yet.
        /// </summary>
        private void AddException(string calId, Event entry, string entryId, bool isUtcTime) {
            if (entry.RecurringEventId == null)
                return;

            // The series id is unescaped before it is used as the _mainDocs key; an empty result
            // is treated as an unresolvable parent and thrown.
            var unescapeRecurEventId = Uri.UnescapeDataString(entry.RecurringEventId);
            if (string.IsNullOrEmpty(unescapeRecurEventId))
                throw new Exception(string.Format(Lang.Log_AslCantGetOrigGoogleEvent, entry.Id));

            var curMain = GetDocByMainId(unescapeRecurEventId);

            // The exception is keyed by entryId and carries its original start time, the isUtcTime
            // flag and its cancelled state.
            Calendar.GoogleEntry exception = new Calendar.GoogleEntry(calId, entryId, entry, Calendar.Google.Utils.GoogleCalendarHelper.GetEventTime(entry.OriginalStartTime), isUtcTime, (entry.Status != null && entry.Status == GoogleHelper.GetEnumAttribute(Calendar.Google.Utils.GoogleCalendarHelper.EventStatus.cancelled)));

            // A series seen only through its exceptions gets a doc with a null main entry.
            // AddMainEntry fills it later, or RetrieveMissingEvent fetches it.
            if (curMain == null) {
                lock (_mainDocs) {
                    if (!_mainDocs.ContainsKey(unescapeRecurEventId))
                        _mainDocs.Add(unescapeRecurEventId, new GoogleDocOne(null, exception));
                }
            } else
                curMain.AddException(exception);
        }

        /// <summary>
        /// Pairs Lotus documents with collected Google docs through the GoogleEventId item. It then
        /// makes sure each paired Google id has an entry in _mainDocs, so that RetrieveMissingEvent
        /// can fetch data it lacks.
        /// </summary>
        internal void SetEventIdsByLotus(DocumentsIndex index, LotusDocsAll lotusDocs) {
            AldemexDebugger debug = new AldemexDebugger(SyncType.Types.Events, "GoogleDocsAll.SetEventIdsByLotus");
            List<string> delUnids = new List<string>();
            try {
                debug += "#1";
                // The key is the Notes UNID, which is the value side of the index.
                foreach (var lotusEvents in lotusDocs.MainDocs) {
                    // A stop request aborts the pass with CancelException, which is logged and
                    // rethrown by the catch below.
                    if (_parent.IsStopped) throw new CancelException();

                    var googleId = String.Empty;
                    debug += "#2";
                    // For a Lotus event not yet paired, the main document and then its children
                    // are searched for a GoogleEventId.
                    if (!index.ContainsValue(lotusEvents.Key)) {
                        debug += "#3";
                        List<Domino.NotesDocument> lstLotusEvent = new List<Domino.NotesDocument>();
                        if (lotusEvents.Value.MainDoc != null)
                            lstLotusEvent.Add(lotusEvents.Value.MainDoc);
                        debug += "#4";
                        foreach (var evn in lotusEvents.Value.ChildsList)
                            if (evn != null)
                                lstLotusEvent.Add(evn);

                        debug += "#5";
                        // The first non-empty GoogleEventId wins, so the main document's value
                        // takes precedence over its children's.
                        foreach (var lotusEvent in lstLotusEvent) {
                            debug += "#6";
                            var evId = LotusHelper.GetItemValue<String>(lotusEvent, "GoogleEventId", false);
                            if (evId != null && evId.Count>0 && !String.IsNullOrEmpty(evId[0])) {
                                googleId = evId[0];
                                break;
                            }
                        }
                        debug += "#7";
                        lock (_mainDocs) {
                            // A pair is added only when the Google side was collected with a
                            // non-cancelled main entry and that Google id is not already paired.
                            if (_mainDocs.ContainsKey(googleId) && !index.ContainsKey(googleId))
                                if (_mainDocs[googleId].MainEntry != null && !_mainDocs[googleId].IsCanceled)
                                    index.Add(googleId, lotusEvents.Key, _mainDocs[googleId].MainEntry.CalId, null);
                        }
                    }

                    debug += "#8";
                    // This check also covers Lotus events paired just above in the same iteration.
                    if (index.ContainsValue(lotusEvents.Key)) {
                        debug += "#9";
                        var pairedGoogleId = index.GetKeyByValue(lotusEvents.Key);
                        debug += "#10";
                        bool _hasKey;
                        lock (_mainDocs) {
                            _hasKey = _mainDocs.ContainsKey(pairedGoogleId);
                        }
                        // The event is paired in the index, but no Google data was collected for
                        // it.
                        if (!_hasKey) {
                            debug += "#11";
                            var calid = index.GetCalendByKey(pairedGoogleId, true, true);
                            BaseCalendarOne cal = _googleCalendars.GetCalById(calid);
                            debug += "#12";
                            // On a free/busy reader calendar the Lotus event is set aside for
                            // removal from lotusDocs instead of getting a placeholder.
                            if (cal != null && cal.AccessLevel == Calendar.Google.Utils.GoogleCalendarHelper.CalendarAccessRole.freeBusyReader)
                                delUnids.Add(lotusEvents.Key);
                            else {
                                debug += "#13";
                                // The placeholder carries only the calendar and id. The exception
                                // ids come from the index, so the exceptions can be fetched later.
                                var curEvents = GetDocByMainId(pairedGoogleId) ?? new GoogleDocOne(calid, pairedGoogleId);
                                debug += "#14";
                                curEvents.AddExceptionIds(index.GetExceptionsByMainId(pairedGoogleId));
                                lock (_mainDocs) {
                                    if (!_mainDocs.ContainsKey(pairedGoogleId))
                                        _mainDocs.Add(pairedGoogleId, curEvents);
                                }
                                debug += "#15";
                            }
                            debug += "#16";
                        }
                    }
                }

                debug += "#17";
                // Removal is deferred until after the loop, because removing from
                // lotusDocs.MainDocs while enumerating it would throw.
                foreach (var cur in delUnids) {
                    debug += "#18";
                    lotusDocs.MainDocs.Remove(cur);
                }
                debug += "#19";
            } catch (Exception e) {
                _log.WarnFormat("Error in GoogleDocsAll.SetEventIdsByLotus: {0}, Debug: {1}", e.Message, debug);
                throw;
            }
        }

        /// <summary>
        /// Copies each indexed series' known exception ids into its collected doc, so later steps
        /// know which exceptions to expect.
        /// </summary>
        internal void SetMissingIDsFromIndex(DocumentsIndex index) {
            lock (_mainDocs) {
                foreach (KeyValuePair<string, GoogleDocOne> keyValuePair in _mainDocs) {
                    if (_parent.IsStopped) throw new CancelException();
                    string key = keyValuePair.Key;
                    GoogleDocOne curDoc = keyValuePair.Value;
                    if (index.ContainsKey(key)) {
                        curDoc.AddExceptionIds(index.GetExceptionsByMainId(key));
                    }
                }
            }
        }

        /// <summary>
        /// Runs in stages. It collects series or exceptions that are known but lack event data,
        /// drops docs marked bad, and fetches the queued ids through each calendar's batch. It then
        /// adds each active custom calendar's batch results and finally removes exceptions that are
        /// still empty or are stale after a recurrence rule change.
        /// </summary>
        internal void RetrieveMissingEvent(GoogleCalendars googleCalendars) {
            _log.Debug("RetrieveMissingEvent");
            AldemexDebugger debug = new AldemexDebugger();
            try {
                List<String> badEvents = new List<String>();
                // Keyed by (main event id, calendar id) so each fetch is queued once.
                Dictionary<KeyValuePair<string, string>, Calendar.ExpectEvent> missingCalEvents = new Dictionary<KeyValuePair<string, string>, Calendar.ExpectEvent>();

                debug += "#1";
                foreach (KeyValuePair<string, GoogleDocOne> curDocKeyPair in _mainDocs) {
                    debug += "#2";
                    GoogleDocOne curDoc = curDocKeyPair.Value;
                    if (_parent.IsStopped) throw new CancelException();
                    String googleMainId = curDocKeyPair.Key;
                    debug += "#3";
                    // The doc has no main event data, either because it was created by an
                    // exception or because it is a placeholder.
                    if (curDoc.MainEntry == null || curDoc.MainEntry.Entry == null) {
                        debug += "#4";
                        // The calendar is taken from the main entry, then from the index, then
                        // from the unprocessed index, stopping at the first non-empty id.
                        String calIdByMainId = "";
                        if (curDoc.MainEntry != null)
                            calIdByMainId = curDoc.MainEntry.CalId;
                        if (String.IsNullOrEmpty(calIdByMainId))
                            calIdByMainId = _parent.Index.GetCalendByKey(googleMainId, false, false);
                        if (String.IsNullOrEmpty(calIdByMainId))
                            calIdByMainId = _unprDocsIndex.GetCalendByKey(googleMainId, false, false);

                        if (!String.IsNullOrEmpty(calIdByMainId)) {
                            debug += "#5";
                            BaseCalendarOne calOne = googleCalendars.ActiveCalendar(calIdByMainId);
                            if (calOne != null) {
                                var eventPair = new KeyValuePair<string, string>(googleMainId, calOne.CalId);
                                if (!missingCalEvents.ContainsKey(eventPair))
                                    missingCalEvents.Add(eventPair, new Calendar.ExpectEvent(googleMainId, calOne.CalId));
                            }
                        } else {
                            debug += "#6";
                            // With no calendar known, a fetch is queued in each calendar the
                            // exceptions came from, except those where the main entry is already
                            // known to be cancelled.
                            foreach (String exceptCalIte in curDoc.ExceptCals)
                                if (!curDoc.CanceledMainEntries.ContainsKey(exceptCalIte)) {
                                    var eventPair = new KeyValuePair<string, string>(googleMainId, exceptCalIte);
                                    if (!missingCalEvents.ContainsKey(eventPair))
                                        missingCalEvents.Add(eventPair, new Calendar.ExpectEvent(googleMainId, exceptCalIte));
                                }
                        }
                    }

                    debug += "#7";
                    foreach (KeyValuePair<KeyValuePair<string, string>, Calendar.GoogleEntry> exception in curDoc.Exceptions) {
                        debug += "#8";
                        if (_parent.IsStopped) throw new CancelException();
                        // The exception is known only by its id, with no event data.
                        if (exception.Value.Entry == null) {
                            debug += "#9";
                            BaseCalendarOne calOne = googleCalendars.ActiveCalendar(exception.Value.CalId);
                            // When the exception's calendar is not active, the doc's main event id
                            // is marked bad so the doc is dropped below.
                            if (calOne == null) {
                                if (curDoc.MainEntry != null)
                                    badEvents.Add(curDoc.MainEntry.EventId);
                            } else {
                                if (!missingCalEvents.ContainsKey(exception.Key))
                                    missingCalEvents.Add(exception.Key, new Calendar.ExpectEvent(curDocKeyPair.Key, calOne.CalId));
                            }
                            debug += "#10";
                        }
                    }
                }

                debug += "#11";
                // The dictionary is rebuilt without bad events and swapped in as a whole.
                var newMainDocs = new Dictionary<string, GoogleDocOne>();
                foreach (KeyValuePair<string, GoogleDocOne> curDocKeyPair in _mainDocs) {
                    debug += "#12";
                    if (_parent.IsStopped) throw new CancelException();
                    if (!badEvents.Contains(curDocKeyPair.Key) && !newMainDocs.ContainsKey(curDocKeyPair.Key))
                    newMainDocs.Add(curDocKeyPair.Key, curDocKeyPair.Value);
                }
                _mainDocs = newMainDocs;

                debug += "#13";
                foreach (KeyValuePair<KeyValuePair<string, string>, Calendar.ExpectEvent> missingEvents in missingCalEvents) {
                    debug += "#14";
                    if (_parent.IsStopped) throw new CancelException();
                    // Only queued series that survived the drop above are fetched.
                    if (_mainDocs.ContainsKey(missingEvents.Value.MainEventId)) {
                        debug += "#15";
                        BaseCalendarOne calOne = googleCalendars.ActiveCalendar(missingEvents.Value.CalId);
                        if (calOne != null) {
                            debug += "#16";
                            // Each returned event goes through AddEntry with addAnyway true, so
                            // events that carry a status bypass the date-window checks.
                            Dictionary<string, Event> retMainEntries = calOne.CalBatch.AddIdToRetrieve(missingEvents.Key.Key);
                            foreach (var retriveMainEntry in retMainEntries)
                                AddEntry(calOne, retriveMainEntry.Value, retriveMainEntry.Value.Id, false, true);
                        }
                    }
                }

                debug += "#17";
                foreach (BaseCalendarOne curCal in googleCalendars.CustCalendars) {
                    debug += "#18";
                    if (_parent.IsStopped) throw new CancelException();
                    if (curCal.IsActiveCal) {
                        debug += "#19";
                        // Whatever the calendar's batch returns is added the same way as the
                        // queued fetches above.
                        Dictionary<string, Event> retMainEntries = curCal.CalBatch.RetrieveEvents();
                        foreach (var retriveMainEntry in retMainEntries)
                            AddEntry(curCal, retriveMainEntry.Value, retriveMainEntry.Value.Id, false, true);
                    }
                }

                debug += "#20";
                // The cleanup stage runs over the dictionary after both fetch stages have added to
                // it.
                foreach (var curDocKeyPair in _mainDocs)
                {
                    debug += "#21";
                    List<KeyValuePair<string, string>> badExceptions = new List<KeyValuePair<string, string>>();
                    if (_parent.IsStopped) throw new CancelException();
                    bool recurrRuleChanged = false;
                    if (curDocKeyPair.Value.MainEntry != null && curDocKeyPair.Value.MainEntry.Entry != null)
                    {
                        debug += "#22";
                        // Only series whose recurrence rule is stored in the index can be
                        // compared.
                        if (_parent.Index.RecurrRules.ContainsKey(curDocKeyPair.Key))
                        {
                            debug += "#23";
                            BaseDocumentRecurrence googleRule = null;
                            try
                            {
                                // A parse failure leaves googleRule null, which counts as no
                                // change.
                                googleRule = new GoogleDocumentRecurrence(null, curDocKeyPair.Value.MainEntry.Entry);
                            }
                            catch (Exception e)
                            {
                                _log.WarnFormat(Lang.Log_AslCantParseGoogleEvent, curDocKeyPair.Key, e.Message);
                            }
                            var indexRecurRule = _parent.Index.RecurrRules[curDocKeyPair.Key];
                            // The flag is set when the stored rule differs from the current Google
                            // rule. It triggers the cancelled-exception check below.
                            if (googleRule != null && googleRule.ToString() != indexRecurRule && !String.IsNullOrEmpty(indexRecurRule))
                                recurrRuleChanged = true;
                        }
                    }
                    debug += "#24";
                    foreach (var exception in curDocKeyPair.Value.Exceptions) {
                        debug += "#25";
                        // Exceptions that still have no data after retrieval are removed.
                        if (exception.Value.Entry == null)
                            badExceptions.Add(exception.Key);
                        else
                            if (recurrRuleChanged && _parent.Index.ExceptionsIds.ContainsKey(curDocKeyPair.Key)) {
                                debug += "#26";
                                foreach (var val in _parent.Index.ExceptionsIds[curDocKeyPair.Key]) {
                                    debug += "#27";
                                    // After a rule change, an exception that the index marks
                                    // cancelled is removed when its entry has no id; any failure
                                    // reading the id counts as empty.
                                    if (val.Key.Key == exception.Key.Key && val.Value.IsCanceled) {
                                        string id = "";
                                        try {
                                            id = exception.Value.Entry.Id;
                                        }
                                        catch { }
                                        if (String.IsNullOrEmpty(id)) 
                                            badExceptions.Add(exception.Key);
                                        break;
                                    }
                                }
                            }
                    }
                    debug += "#28";
                    // Each bad exception is removed from both the doc and the index. Note that
                    // RemoveException takes the pair's Value before its Key.
                    foreach (var badException in badExceptions) {
                        debug += "#29";
                        curDocKeyPair.Value.DelExceptionById(badException);
                        _parent.Index.RemoveException(curDocKeyPair.Key, badException.Value, badException.Key);
                    }
                }
            } catch (Exception e) {
                _log.WarnFormat(Lang.Log_AslErrorWhileRetrieveMissingEvent, e.Message, debug);
                throw;
            }
            _log.Debug(Lang.Log_Asl_Done + ": RetrieveMissingEvent");
        }

        /// <summary>
        /// Keeps only docs that have a non-null, non-cancelled main entry and are not in the
        /// parent's fixed yearly events. Docs whose MainEntry is null, such as those built only
        /// from exceptions, are dropped as well.
        /// </summary>
        internal void RemoveCanceledEvents() {
            var newMainDocs = new Dictionary<string, GoogleDocOne>();
            foreach (KeyValuePair<string, GoogleDocOne> mainDocsItem in _mainDocs) {
                if (mainDocsItem.Value.MainEntry != null && !mainDocsItem.Value.MainEntry.IsCanceled && !_parent._fixedYearlyEvents.ContainsKey(mainDocsItem.Key))
                    if (!newMainDocs.ContainsKey(mainDocsItem.Key))
                        newMainDocs.Add(mainDocsItem.Key, mainDocsItem.Value);
            }
            _mainDocs = newMainDocs;
        }

        /// <summary>
        /// Promotes unprocessed Google events whose span now falls inside the sync window into
        /// _mainDocs, and removes from the unprocessed index those that are already paired or
        /// collected.
        /// </summary>
        public void FindFutureGoogleEvents(DocumentsIndex index, UnprocessedCalDocsIndex unprDocsIndex) {
            List<string> badEvents = new List<string>();
            foreach (var unprDocIndItem in unprDocsIndex) {
                // Entries listed in LotusEvents are skipped.
                if (!unprDocsIndex.LotusEvents.Contains(unprDocIndItem.Key)) {
                    if (index.ContainsKey(unprDocIndItem.Key) || _mainDocs.ContainsKey(unprDocIndItem.Key))
                        badEvents.Add(unprDocIndItem.Key);
                    else {
                        // The stored span is widened by the start times of non-cancelled
                        // exceptions. Example: a stored span from day 10 to day 12 with an
                        // exception starting on day 20 is checked as day 10 to day 20.
                        DateTime minT = unprDocIndItem.Value.Key;
                        DateTime maxT = unprDocIndItem.Value.Value;
                        var exceps = unprDocsIndex.GetExceptionsByMainId(unprDocIndItem.Key);
                        if (exceps != null)
                        {
                            foreach (KeyValuePair<KeyValuePair<string, string>, IndexException> item in exceps)
                            {
                                if (!item.Value.IsCanceled)
                                {
                                    if (item.Value.StartTime < minT)
                                        minT = item.Value.StartTime;
                                    if (item.Value.StartTime > maxT)
                                        maxT = item.Value.StartTime;
                                }
                            }
                        }
                        // Inside the window, the event gets a doc, existing or new, with its
                        // calendar and the exception ids recorded for it.
                        if (_parent.CheckEventDates(minT, maxT)) {
                            string calId = unprDocsIndex.GetCalendByKey(unprDocIndItem.Key, false, true);
                            GoogleDocOne newDoc = GetDocByMainId(unprDocIndItem.Key);
                            if (newDoc == null)
                                newDoc = new GoogleDocOne(calId, unprDocIndItem.Key);
                            newDoc.AddExceptionIds(unprDocsIndex.GetExceptionsByMainId(unprDocIndItem.Key));

                            if (!_mainDocs.ContainsKey(unprDocIndItem.Key))
                                _mainDocs.Add(unprDocIndItem.Key, newDoc);
                        }
                    }
                }
            }
            // Removal is deferred because the unprocessed index is being enumerated above.
            foreach (var cur in badEvents) {
                if (unprDocsIndex.ContainsKey(cur))
                    unprDocsIndex.Remove(cur);
            }
        }
        #endregion Public methods
    }
}
