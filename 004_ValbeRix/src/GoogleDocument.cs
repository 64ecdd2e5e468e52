/*
 * Wraps a Google Calendar event as a document that the sync engine can compare, update and delete.
 * A light instance parses at most the subject and calendar, and resolves the event id and sync id
 * through the index. A full instance also parses times, recurrence, participants, exceptions and
 * child domains through InitFullDoc; one is built by the second constructor or later by
 * GetFullDocument. Update rewrites the wrapped event through a GoogleDocCreator visitor, and
 * Remove first backs up the event and its exceptions. Both then queue the change in the batch of
 * the calendar the event was read from.
 */
using System;
using System.Collections.Generic;
using Google.Apis.Calendar.v3.Data;
using log4net;
using ValbeRix.Calendar;
using ValbeRix.Calendar.Google.Batch;
using ValbeRix.Calendar.Google.Utils;

namespace ValbeRix
{
    internal class GoogleDocument : BaseDocument
    {
        private Event _realGoogleDoc;
        private GoogleCalendars _googleCalendars;
        /// <summary>
        /// Exception entries keyed by a pair of strings. This stays null when a light instance gets
        /// none, and it may be replaced by a filtered copy.
        /// </summary>
        private Dictionary<KeyValuePair<string, string>, GoogleEntry> _initExceptions;
        private readonly BaseAddRemoveManager _googleManager;
        private readonly Settings _settings;
        private DocumentsIndex _index;
        private string _initCalId = "";
        /// <summary>
        /// Becomes true once InitFullDoc has run, which lets GetFullDocument return at once.
        /// </summary>
        private bool _isFullDocument = false;

        static readonly ILog _log;
        private readonly static ILog _logStat;

        static GoogleDocument()
        {
            _log = LogManager.GetLogger(typeof(GoogleDocument));
            _logStat = LogManager.GetLogger("EventsStat");
        }

        public Event RealGoogleDoc
        {
            get { return _realGoogleDoc; }
        }

        public GoogleCalendars GoogleCalendars
        {
            get { return _googleCalendars; }
        }

        public Dictionary<KeyValuePair<string, string>, GoogleEntry> InitExceptions
        {
            get { return _initExceptions; }
        }


        public GoogleDocument(string mainEventCalId, Event doc, string eventId, bool isNewDoc, DocumentsIndex index, GoogleCalendars googleCalendars,
               BaseAddRemoveManager googleManager, bool parseCalendarAndSubj,
               Dictionary<KeyValuePair<string, string>, GoogleEntry> initExceptions,
               Settings settings, AldeMexMain aldeMexMain, CalendarSynchronize calendarSynchronize)
            : base(aldeMexMain, calendarSynchronize, isNewDoc)
        {
            _googleManager = googleManager;
            _docType = DocType.Google;
            _realGoogleDoc = doc;
            _googleCalendars = googleCalendars;
            _initCalId = mainEventCalId;
            if (initExceptions != null) _initExceptions = initExceptions;
            _settings = settings;
            _index = index;


            if (parseCalendarAndSubj)
            {
                _subject = new GoogleDocumentSubject(this, doc, settings);
                _calendars = new GoogleDocumentCalendars(this, googleCalendars.GetCalById(_initCalId));
            }

            // An explicit event id takes priority; otherwise the Google event's own id is used.
            _eventId = !string.IsNullOrEmpty(eventId) ? eventId : doc.Id; 
            // For an instance of a recurring event, the unescaped series id is looked up instead,
            // so an instance gets the sync id of its series. If the index has no entry, the sync
            // id is left as it was.
            var sourceId = !string.IsNullOrEmpty(doc.RecurringEventId)
                               ? Uri.UnescapeDataString(doc.RecurringEventId)
                               : _eventId;
            if (index.ContainsKey(sourceId)) _unid = index[sourceId];
        }

        /// <summary>
        /// Builds the light part with subject and calendar parsing turned off, because InitFullDoc
        /// parses both again right after.
        /// </summary>
        public GoogleDocument(string mainEventCalId, string mainCalUid, Event doc, bool isNewDoc, DocumentsIndex index, GoogleCalendars googleCalendars,
               BaseAddRemoveManager googleManager, 
               Dictionary<KeyValuePair<string, string>, GoogleEntry> initExceptions,
               Settings settings, AldeMexMain aldeMexMain, CalendarSynchronize calendarSynchronize)
            : this(mainEventCalId, doc, doc.Id, isNewDoc, index, googleCalendars, googleManager, false, initExceptions, settings, aldeMexMain, calendarSynchronize)
        {
            InitFullDoc(mainEventCalId, mainCalUid, doc, isNewDoc, index, googleCalendars, googleManager, initExceptions, settings, aldeMexMain);
        }

        private GoogleDocument InitFullDoc(string mainEventCalId, string mainCalUid, Event doc, bool isNewDoc, DocumentsIndex index, GoogleCalendars googleCalendars,
               BaseAddRemoveManager googleManager, 
               Dictionary<KeyValuePair<string, string>, GoogleEntry> initExceptions,
               Settings settings, AldeMexMain aldeMexMain)
        {

            _initExceptions = initExceptions;

            // This is set before parsing, so a document whose parsing fails still counts as full
            // and GetFullDocument will not try it again.
            _isFullDocument = true;
            try
            {
                

                // A missing update time or sync record becomes DateTime.MinValue, which compares
                // earlier than any real time.
                _modifiedTime = doc.Updated != null ? doc.Updated.Value : DateTime.MinValue;
                _lastSyncTime = index.GoogleSyncTimes.ContainsKey(_eventId) ? index.GoogleSyncTimes[_eventId] : DateTime.MinValue;

                BaseCalendarOne currCal = googleCalendars.GetCalById(_initCalId);
                _subject = new GoogleDocumentSubject(this, doc, settings);
                
                _content = new GoogleDocumentContent(this, doc, settings);
                _calendars = new GoogleDocumentCalendars(this, currCal);
                _location = new GoogleDocumentLocation(this, doc, settings);
                // Recurrence must exist before the times part, which takes it as an argument, and
                // before exceptions are filtered against its end.
                _recurrence = new GoogleDocumentRecurrence(this, doc);
                _eventTimeZone = !string.IsNullOrEmpty(_recurrence.RecurTimeZone) ? _recurrence.RecurTimeZone : null;
                // Only recurring events, those with an interval above zero, drop exceptions that
                // fall after the series end.
                if (_recurrence.Interval > 0)
                    RemoveNotRequiredExceptons(_recurrence, _recurrence.RecurTimeZone);
                index.SetTzForEvent(_eventId, "", _eventTimeZone, _recurrence.IsAllDay);
                

                _times = new GoogleDocumentTimes(this, doc, _recurrence, currCal);
                
                // This loop runs after the times part exists, because each correction compares
                // against its start time. All-day events are skipped. For other events, both the
                // instance time and the original start are rewritten and then marked as no longer
                // UTC.
                foreach (var el in _initExceptions)
                {
                    if (!_times.AllDay)
                    {
                        el.Value.InstanceTime = CorrectUtcTime(_times, _eventTimeZone, el.Value.InstanceTime, el.Value, "Inst");
                        el.Value.Entry.OriginalStartTime.DateTime = CorrectUtcTime(_times, _eventTimeZone, el.Value.Entry.OriginalStartTime.DateTime.Value, el.Value, "Start");
                        el.Value.IsUtcInstTime = false;
                    }
                }
                

                _notification = new GoogleDocumentNotification(this, doc, settings);
                _visibility = new GoogleDocumentVisibility(this, doc, currCal);
                _participants = new GoogleDocumentParticipants(this, doc, settings, _calendars.GoogleCalUid);

                _isEventAccepted = VerifyIsEventAccepted(settings.GoogleAccount);
                // An event counts as free only when it has no status and its description is
                // exactly "free".
                _isEventFree = (doc.Status == null) && (doc.Description != null) && (doc.Description == "free");

                // The modified and last sync times are passed by reference, so building the child
                // domains can change them.
                _childDomains = new GoogleDocumentChildDomains(this, this, doc, 
                    _initExceptions, isNewDoc, settings, index, googleCalendars, ref _modifiedTime, ref _lastSyncTime, aldeMexMain, _calendarSynchronize);
                _childDomains.MergeChildDomains(_times.InstanceDates, _recurrence.Unit, _recurrence.UntilTime, _times);
                SetPrivacyParts(index.GetPrivacy(DocType.Google, _eventId));
            }
            catch (Exception exception)
            {
                // Any parsing failure marks the document as incorrect and logs the ids and the
                // error. This instance is still returned with whatever parts were built before the
                // failure.
                _isCorrectDoc = false;
                string errorDescr = (doc != null) ? doc.Id : "Document is empty";

                _log.InfoFormat(Lang.Log_GoogleDocCantParse, _eventId, mainEventCalId);
                var innErrMess = (exception.InnerException == null) ? "" : "\n InnerError: " + exception.InnerException.Message;
                _log.WarnFormat(Lang.Log_GoogleDocCantParse2, errorDescr, exception.Message, innErrMess, exception.StackTrace);

                _logStat.InfoFormat(Lang.Log_GoogleDocSkippedInGoogle, GoogleCalendarHelper.GetDocInfo(doc));
            }
            return this;
        }

        /// <summary>
        /// Returns an exception time whose time of day matches the series start, trying three
        /// readings in turn. The value is returned unchanged if it already matches, or if it
        /// matches after converting it with no source zone into the event zone. If it only matches
        /// when read as UTC, the conversion from UTC with no target zone is returned. For example,
        /// with a series at 10:00 and an exception that becomes 10:00 only when read as UTC, the
        /// UTC-converted value comes back. If none of the readings match, a warning is logged and
        /// the input is returned.
        /// </summary>
        private static DateTime CorrectUtcTime(BaseDocumentTimes times, string eventTimeZone, DateTime startTime, GoogleEntry googleEntry, string timeDescr)
        {                
                if (startTime.TimeOfDay == times.StartTime.TimeOfDay)
                    return startTime;//startTime is OK

                var fromLocal = TimeZoneHelper.ConvertZone(startTime, null, eventTimeZone, false, timeDescr + " 1");
                if (fromLocal.TimeOfDay == times.StartTime.TimeOfDay)
                    return startTime;//startTime is OK

                var fromUtc = TimeZoneHelper.ConvertZone(startTime, "UTC", eventTimeZone, false, timeDescr + " 2");
                DateTime fixedStartTime = DateTime.MinValue;
                if (fromUtc.TimeOfDay == times.StartTime.TimeOfDay)
                {
                    fixedStartTime = TimeZoneHelper.ConvertZone(startTime, "UTC", null, false, timeDescr + " 3");
                    return fixedStartTime;//fixedStartTime is OK
                }

                _log.WarnFormat(Lang.Log_GoogleDocCantCorrect, timeDescr, startTime, times.StartTime, fixedStartTime, eventTimeZone, googleEntry.IsCanceled);
                return startTime;
        }

        /// <summary>
        /// Converts both values to UTC from their own zones and compares only the time of day, so
        /// the dates may differ.
        /// </summary>
        private static bool CompareTimes(string tz1, DateTime dt1, string tz2, DateTime dt2)
        {
            
            DateTime utc1 = TimeZoneHelper.ConvertZone(dt1, tz1, "UTC", false, "1");
            DateTime utc2 = TimeZoneHelper.ConvertZone(dt2, tz2, "UTC", false, "2");

            return (utc1.TimeOfDay == utc2.TimeOfDay);
        }


        /// <summary>
        /// Keeps only the exceptions at or before the series end, in a new dictionary that replaces
        /// the field, so the caller's dictionary is not changed. With no end time, every exception
        /// stays. For a series that is not all-day, the end is first converted from the recurrence
        /// zone.
        /// </summary>
        private void RemoveNotRequiredExceptons(BaseDocumentRecurrence recur, string recurTimeZone)
        {
            DateTime endTime = recur.UntilTime;
            if (endTime == DateTime.MinValue) return;
            if (!recur.IsAllDay)
                endTime = TimeZoneHelper.ConvertZone(endTime, recurTimeZone, null, false, "untilTime");

            Dictionary<KeyValuePair<string, string>,GoogleEntry> newExceptions = new Dictionary<KeyValuePair<string, string>,GoogleEntry>();
            foreach (var entr in _initExceptions)
            {
                if (entr.Value.InstanceTime <= endTime) newExceptions.Add(entr.Key, entr.Value);
            }
            _initExceptions = newExceptions;

        }



        /// <summary>
        /// Returns false only when the current account is a required participant whose notice type
        /// is Invited; an account not in the list counts as accepted.
        /// </summary>
        private bool VerifyIsEventAccepted(string currEmail)
        {
            if (_participants.Users.ContainsKey(currEmail))
            {
                if ((_participants.Users[currEmail].Rel == ParticipantRelType.Required)
                    && (_participants.Users[currEmail].NoticeType == NoticeType.Invited))
                {
                    return false;
                }
            }
            return true;
        }

        public override void Remove()
        {
            // The main event and every exception are backed up before the delete is queued.
            GoogleCalendarHelper.BackupDocumentGoogle(SyncType.Types.Events, _realGoogleDoc, _initCalId);
            if (_initExceptions != null)
            {
                foreach (var ex in _initExceptions)
                    GoogleCalendarHelper.BackupDocumentGoogle(SyncType.Types.Events, ex.Value.Entry, _initCalId);
            }

            BatchData batch = _googleCalendars.GetCalById(_initCalId).CalBatch;
            batch.Add(_realGoogleDoc, BatchOperationType.Delete, null, null, null, 1, _calendarSynchronize.BatchSyncStats);
        }

        public override void Update()
        {
            Clear();

            var creator = new GoogleDocCreator(_realGoogleDoc, this, _googleManager, false, false, _settings, _aldeMexMain, _calendarSynchronize, _calendars.MainCalendarId);
            Accept(creator);

            BatchData batch = _googleCalendars.GetCalById(_initCalId).CalBatch;
            // The batch weight is the number of instance dates, or 1 when there are none.
            batch.Add(_realGoogleDoc, BatchOperationType.Update, _unid, null, null,
                (_times == null || _times.InstanceDates == null || _times.InstanceDates.Length == 0) ? 1 : _times.InstanceDates.Length, _calendarSynchronize.BatchSyncStats); 
        }

        internal override void Accept(BaseVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
        }

        public override void UpdateAsSource(BaseDocument target)
        {
        }

        /// <summary>
        /// A light document fetches its exceptions and is filled in place by InitFullDoc, which
        /// returns this same instance.
        /// </summary>
        public GoogleDocument GetFullDocument()
        {
            if (_isFullDocument) return this;

            Dictionary<KeyValuePair<string, string>, GoogleEntry> exceptions = GoogleCalendarHelper.GetExceptions(_eventId, _index, _settings, _googleCalendars);

            return InitFullDoc(_initCalId, _calendars != null ? _calendars.GoogleCalUid : null, _realGoogleDoc, _isNewDoc, _index, 
                _googleCalendars, _googleManager, exceptions, _settings, _aldeMexMain);

        }

    }
}
