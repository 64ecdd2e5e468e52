/*
 * Wraps one Notes calendar entry, with its main document, its response documents and its
 * invitation notices, as a sync document whose parts are all read in the constructor. A failure
 * while reading marks the document as incorrect and is logged instead of thrown. Update writes the
 * parts back through LotusDocCreator and LotusHelper.ProcessChildren, saves, and records the
 * result in DocumentsIndex; UpdateAsSource and UpdateCalendarInLotusDoc only save the documents
 * again and store the response count; Remove deletes notices, responses, children and the main
 * document. Documents that Update creates are kept until MarshalLotusDocs disposes of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Calendar.v3.Data;
using log4net;
using ValbeRix.Calendar;
using ValbeRix.Calendar.Google.Utils;
using ValbeRix.Calendar.Lotus.Sync;
using ValbeRix.Domino;

namespace ValbeRix
{
    /// <summary>
    /// A Notes calendar entry (main document, its dated responses and the invitation notices) as
    /// a document of the sync; the Notes counterpart of GoogleDocument.
    /// </summary>
    internal class LotusDocument : BaseDocument
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocument));

        private readonly NotesDocument _mainDoc;
        /// <summary>
        /// Not readonly because Update replaces the list with the responses that ProcessChildren
        /// leaves.
        /// </summary>
        private List<NotesDocument> _childs;
        private readonly NotesDatabase _db;
        private readonly DocumentsIndex _index;
        private readonly GoogleCalendars _googleCalendars;
        private readonly Settings _settings;
        private readonly Dictionary<string, List<LotusNotice>> _notices;
        /// <summary>
        /// The paired Google main event supplies the times while the entry is unchanged, and its
        /// Updated time after Update.
        /// </summary>
        private readonly Event _pairedGoogleEvent;
        /// <summary>Documents this object created; released by MarshalLotusDocs.</summary>
        private readonly List<NotesDocument> _created = new List<NotesDocument>();

        public LotusDocument(string mainUnid, NotesDocument mainDoc, List<NotesDocument> childs, bool isNewDoc, NotesDatabase db,
            DocumentsIndex index, GoogleCalendars googleCalendars, Settings settings, Dictionary<string, List<LotusNotice>> notices,
            AldeMexMain aldeMexMain, CalendarSynchronize calendarSynchronize, Event pairedGoogleMainEvent)
            : base(aldeMexMain, calendarSynchronize, isNewDoc)
        {
            _docType = DocType.Lotus;
            _unid = mainUnid;
            _mainDoc = mainDoc;
            // Null children and notices become empty collections, so later loops need no null
            // checks.
            _childs = childs ?? new List<NotesDocument>();
            _db = db;
            _index = index;
            _googleCalendars = googleCalendars;
            _settings = settings;
            _notices = notices ?? new Dictionary<string, List<LotusNotice>>();
            _pairedGoogleEvent = pairedGoogleMainEvent;
            // The event id is found by reverse lookup, as the index key whose value is this
            // entry's unid.
            _eventId = index.GetKeyByValue(mainUnid);

            // A marker is added after each step, so the warning of a failure shows the last step
            // reached.
            AldemexDebugger debug = new AldemexDebugger(SyncType.Types.Events, "LotusDocument.ctr");
            try
            {
                // firstDoc is the first child when there is one, else the main document; doc
                // prefers the main document.
                NotesDocument firstDoc = _childs.Count > 0 ? _childs[0] : mainDoc;
                NotesDocument doc = mainDoc ?? firstDoc;
                if (doc == null)
                    throw new AldemexException("The calendar entry has no document: " + mainUnid);
                // An invitation that is not answered (still a notice) is not synced.
                SkipThis = LotusHelper.GetItemValue(doc, "Form").ToString() == "Notice" && !doc.IsResponse;

                debug += "#1";
                // The Notes start zone is mapped to a Google zone at the entry's first date,
                // falling back to the current time when no date is found.
                var lotusZone = LotusHelper.GetItemValue<string>(doc, "StartTimeZone", false);
                var firstDates = LotusHelper.GetDatesField(firstDoc, "CalendarDateTime", false) ?? LotusHelper.GetDatesField(firstDoc, "StartDateTime", false);
                DateTime at = firstDates != null ? firstDates[0] : DateTime.Now;
                // Without a StartTimeZone value the local zone in Google's form is used.
                _eventTimeZone = lotusZone != null && !string.IsNullOrEmpty(lotusZone[0])
                    ? TimeZoneHelper.GetGoogleTimeZoneByLotus(lotusZone[0], at)
                    : TimeZoneHelper.LocalTimeZoneLikeGoogle;

                debug += "#2";
                _subject = new LotusDocumentSubject(this, doc, _childs, settings);
                _content = new LotusDocumentContent(this, doc, _childs, settings);
                _location = new LotusDocumentLocation(this, doc, _childs, settings);
                _notification = new LotusDocumentNotification(this, doc, _childs, settings);
                // The calendars are read from firstDoc, not from doc, so a child's calendar field
                // wins over the main document's.
                _calendars = new LotusDocumentCalendars(this, firstDoc, googleCalendars, settings.StoreGcalInCategs);
                _visibility = new LotusDocumentVisibility(this, doc);
                // The recurrence is read from mainDoc alone, which may be null.
                var recurrence = new LotusDocumentRecurrence(this, mainDoc, _eventTimeZone);
                _recurrence = recurrence;

                debug += "#3";
                bool needChangeToCustom;
                // The child domains also give the entry's modified and last sync times through the
                // out parameters.
                var childDomains = new LotusDocumentChildDomains(this, mainUnid, mainDoc, isNewDoc, googleCalendars, out _modifiedTime, out _lastSyncTime,
                    _childs, recurrence, _eventTimeZone, out needChangeToCustom, index, settings, _notices, aldeMexMain, calendarSynchronize);
                _childDomains = childDomains;
                // When the child domains ask for it, the recurrence becomes a custom list of every
                // instance date that any child domain holds.
                if (needChangeToCustom)
                    recurrence.ChangeToCustom(childDomains.ChildDoms.Where(d => d.ChildTimes.InstanceDates != null).SelectMany(d => d.ChildTimes.InstanceDates));

                debug += "#4";
                // While the entry is unchanged since its last sync, the paired event's times are
                // taken, so that writing Google from it changes no time.
                DateTime googleStart = DateTime.MinValue, googleEnd = DateTime.MinValue;
                // The paired times are used only when the entry's modified time equals its last
                // sync time; otherwise both stay DateTime.MinValue.
                if (pairedGoogleMainEvent != null && pairedGoogleMainEvent.Start != null && BaseSyncManager.DatesEqual(_modifiedTime, _lastSyncTime))
                {
                    googleStart = GoogleTime(pairedGoogleMainEvent.Start);
                    googleEnd = GoogleTime(pairedGoogleMainEvent.End);
                }
                _times = new LotusDocumentTimes(this, mainDoc, childDomains, recurrence, _eventTimeZone, googleStart, googleEnd);

                debug += "#5";
                // A copy of the instance dates, empty for a single entry, for the participants to
                // read.
                var instanceDates = _times.InstanceDates == null ? new List<DateTime>() : _times.InstanceDates.ToList();
                _participants = new LotusDocumentParticipants(this, doc, _childs, settings, index, _notices, instanceDates);
                // Child domains are merged only for a repeating entry, that is one with a positive
                // interval and instance dates.
                if (recurrence.Interval > 0 && _times.InstanceDates != null)
                    childDomains.MergeChildDomains(_times.InstanceDates, recurrence.Unit, recurrence.UntilTime, _times);
                SetPrivacyParts(index.GetPrivacy(DocType.Lotus, _unid));
                debug += "#6";
            }
            catch (Exception ex)
            {
                // The object still exists with the parts read so far; the warning gives the
                // message and the last marker, and the full exception goes to debug.
                _isCorrectDoc = false;
                _log.WarnFormat("Can't parse the Notes calendar entry {0}: {1} (debug: {2})", mainUnid, ex.Message, debug);
                _log.Debug(ex.ToString());
            }
        }

        /// <summary>The entry is left out of the sync without counting as an error (an unanswered invitation).</summary>
        public bool SkipThis { get; private set; }

        private DateTime GoogleTime(EventDateTime time)
        {
            DateTime t = GoogleCalendarHelper.GetEventTime(time);
            // All-day times (with a Date) and a null time are returned as GetEventTime gives them;
            // timed ones are converted into the entry's zone.
            return time == null || !string.IsNullOrEmpty(time.Date) ? t : TimeZoneHelper.ConvertZone(t, null, _eventTimeZone, false, "Google time");
        }

        /// <summary>Writes the calendar's Notes name into the entry (GoogleCalendar or Categories) and saves it as synced.</summary>
        public void UpdateCalendarInLotusDoc(string notesCalName)
        {
            // The main document comes first, then each non-null child; every one gets the name and
            // is saved before the response count is stored.
            foreach (var doc in AllDocs())
            {
                LotusHelper.SetCategory(doc, notesCalName, _settings.StoreGcalInCategs);
                LotusHelper.SaveDoc(doc, true, _index);
            }
            _index.ReplaceLotusRespCount(_unid, _childs.Count);
        }

        /// <summary>Releases the documents this object created (the others belong to LotusDocOne).</summary>
        public void MarshalLotusDocs()
        {
            // Only documents created here are disposed of; the main document and the original
            // children are left alone.
            foreach (var doc in _created)
                doc.Dispose();
            _created.Clear();
        }

        internal override void Accept(BaseVisitor visitor)
        {
            // The visitor sees this document before the base class passes it on.
            visitor.Visit(this);
            base.Accept(visitor);
        }

        /// <summary>Rewrites the entry from its parts (as the sync copied Google's into them).</summary>
        public override void Update()
        {
            // Without a main document nothing is written, indexed or marked as processed.
            if (_mainDoc == null)
                return;
            // The main document serves as both arguments; the instance dates go as a copy, or null
            // when there are none.
            var creator = new LotusDocCreator(_mainDoc, _mainDoc, _childs, _db, _times == null || _times.InstanceDates == null ? null : _times.InstanceDates.ToList(),
                _notices, false, _settings, _index);
            Accept(creator);
            var responses = new List<NotesDocument>(_childs);
            // ProcessChildren gets the child domains as they were before the sync, and may add to
            // or replace the response list through ref.
            LotusHelper.ProcessChildren(_db, _mainDoc, _childDomains == null ? null : _childDomains.ChildDomsPrev, ref responses, _notices, false, this,
                _settings, _aldeMexMain, _calendarSynchronize, _index);
            // New responses are those that were not in the old list; they are tracked so
            // MarshalLotusDocs can dispose of them.
            _created.AddRange(responses.Where(r => !_childs.Contains(r)));
            _childs = responses;
            // The form's fields are computed before the temporary fields are removed and the
            // document is saved.
            _mainDoc.ComputeWithForm(false, false);
            LotusHelper.RemoveTmpFields(_mainDoc);
            LotusHelper.SaveDoc(_mainDoc, true, _index);

            // The count is stored after ProcessChildren, so it includes the responses just
            // created.
            _index.ReplaceLotusRespCount(_unid, _childs.Count);
            // Without an event id the recurrence, domains and Google sync time are not recorded,
            // but the entry is still marked as processed.
            if (!string.IsNullOrEmpty(_eventId))
            {
                _index.SetRecurrence(_eventId, _unid, _recurrence == null ? "" : _recurrence.ToString());
                if (_childDomains != null && _calendars != null)
                    _index.Add(_eventId, _unid, _calendars.MainCalendarId, _childDomains.ChildDoms);
                // The paired event's Updated time is stored as its sync time, so that the next run
                // sees no change on the Google side.
                if (_pairedGoogleEvent != null && _pairedGoogleEvent.Updated.HasValue)
                    _index.ReplaceGoogleSyncTime(_eventId, _pairedGoogleEvent.Updated.Value, false);
            }
            _index.SetLotusDocProcessed(_unid);
        }

        /// <summary>Records that Google was written from the entry: the entry is saved as synced now.</summary>
        public override void UpdateAsSource(BaseDocument target)
        {
            // Every document is saved as synced, and the response count is stored.
            foreach (var doc in AllDocs())
                LotusHelper.SaveDoc(doc, true, _index);
            _index.ReplaceLotusRespCount(_unid, _childs.Count);
        }

        /// <summary>Deletes the entry: the main document, its responses and its notices.</summary>
        public override void Remove()
        {
            // Each notice is opened again by its unid; one that is missing or already deleted is
            // skipped.
            foreach (var notices in _notices.Values)
            {
                foreach (var notice in notices)
                {
                    using (NotesDocument doc = _db.GetDocumentByUNID(notice.Unid))
                    {
                        if (doc != null && !doc.IsDeleted)
                            doc.Remove(true);
                    }
                }
            }
            if (_mainDoc != null && !_mainDoc.IsDeleted)
            {
                // The next response is fetched before the current one is removed, so the walk
                // continues, and each one is disposed of after use.
                using (var responses = LotusHelper.GetResponses(_db, _mainDoc, _unid))
                {
                    if (responses != null)
                    {
                        int index = 1;
                        NotesDocument resp = responses.GetFirstDocument();
                        while (resp != null)
                        {
                            NotesDocument next = LotusHelper.GetNextDocument(responses, resp, ref index);
                            if (!resp.IsDeleted)
                                resp.Remove(true);
                            resp.Dispose();
                            resp = next;
                        }
                    }
                }
            }
            // The known children are removed too; those already deleted by the loop above are
            // skipped by the IsDeleted check.
            foreach (var child in _childs)
            {
                if (child != null && !child.IsDeleted)
                    child.Remove(true);
            }
            // The main document goes last, after everything that hangs on it.
            if (_mainDoc != null && !_mainDoc.IsDeleted)
                _mainDoc.Remove(true);
        }

        /// <summary>
        /// The main document when there is one, then each non-null child, in list order.
        /// </summary>
        private IEnumerable<NotesDocument> AllDocs()
        {
            if (_mainDoc != null)
                yield return _mainDoc;
            foreach (var child in _childs)
            {
                if (child != null)
                    yield return child;
            }
        }
    }
}
