/*
 * Fills a Google Calendar API Event from a BaseDocument through a visitor: each Visit overload
 * reads one part of the document (subject, content, times, recurrence, location, visibility,
 * reminders, participants) and writes the matching Event fields in place. Visit order matters. The
 * times visit stores _timeStart and _timeEnd, which the recurrence visit then turns into the
 * event's Start and End. The recurrence visit sets _repeatUnit, and the child-domains visit does
 * nothing until that is set. The child-domains visit compares previous and current exception
 * instances and passes each result to GoogleAddRemoveManager to create, update or restore instance
 * events.
 */
using System;
using System.Collections.Generic;
using System.Text;
using log4net;
using Google.Apis.Calendar.v3.Data;
using ValbeRix.Calendar.Google.Utils;
using ValbeRix.Calendar;

namespace ValbeRix
{
    /// <summary>
    /// One instance builds one event: _timeStart, _timeEnd and _repeatUnit carry state from one
    /// visit to the next, so they are only meaningful within a single traversal of one document.
    /// </summary>
    class GoogleDocCreator : BaseDocCreator
    {
        /// <summary>
        /// The Google event being populated; every Visit overload mutates this object directly
        /// rather than returning anything.
        /// </summary>
        private readonly Event _currEntry;
        private readonly BaseDocument _mainDoc;
        private readonly GoogleAddRemoveManager _addRemManager;
        /// <summary>
        /// Set by Visit(BaseDocumentTimes), truncated to midnight for all-day events, then read by
        /// Visit(BaseDocumentRecurrence) and by the custom-exception date counter in
        /// Visit(BaseDocumentChildDomains).
        /// </summary>
        private DateTime _timeStart;
        private DateTime _timeEnd;
        /// <summary>
        /// When true, Visit(BaseDocumentTimes) writes Start and End itself instead of leaving that
        /// to the recurrence visit.
        /// </summary>
        private readonly bool _isException;
        private readonly Settings _settings;
        private readonly AldeMexMain _aldeMexMain;
        private readonly CalendarSynchronize _calendarSynchronize;
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleDocCreator));

        /// <summary>
        /// Stays NotDefined until Visit(BaseDocumentRecurrence) copies the document's unit;
        /// Visit(BaseDocumentChildDomains) returns at once while it is NotDefined.
        /// </summary>
        private RepeatUnit _repeatUnit = RepeatUnit.NotDefined;

        /// <summary>
        /// When non-empty, this calendar id decides in Visit(BaseDocumentVisibility) whether the
        /// target calendar is public; otherwise the main document's calendar is used.
        /// </summary>
        protected string _destCalId;

        public GoogleDocCreator(Event mainEntry, BaseDocument mainDoc, 
            BaseAddRemoveManager addRemManager, bool isException, bool isNewDoc,
            Settings settings, AldeMexMain aldeMexMain, CalendarSynchronize calendarSynchronize,string destCalId)
        {
            _currEntry = mainEntry;
            _mainDoc = mainDoc;
            // Direct cast, so passing any other BaseAddRemoveManager subclass throws
            // InvalidCastException here.
            _addRemManager = (GoogleAddRemoveManager)addRemManager;
            _isException = isException;
            // _isNewDoc comes from the base class; Visit(BaseDocumentVisibility) only writes guest
            // permissions when it is true.
            _isNewDoc = isNewDoc;
            _settings = settings;
            _aldeMexMain = aldeMexMain;
            _calendarSynchronize = calendarSynchronize;
            _destCalId = destCalId;
        }

        /// <summary>
        /// Reconciles exception instances of a recurring event. Custom repeats without custom dates
        /// take a short path that adds every exception instance. Otherwise previous and current
        /// exceptions are keyed by instance date, sorted into added, updated, removed and ignored
        /// pairs of (date, calendar id), and each pair is synced through the add/remove manager.
        /// </summary>
        public override void Visit(BaseDocumentChildDomains acceptor)
        {
            if (_repeatUnit == RepeatUnit.NotDefined) return;

            var addRem = _addRemManager;
            var mainDoc = acceptor.Parent as BaseDocument;
            // The short path runs for Custom units when the parent is not a BaseDocument or its
            // recurrence has no custom dates.
            if (_repeatUnit == RepeatUnit.Custom &&
                !(mainDoc != null && mainDoc.Recurrence.CustomDates.Count > 0))
            {
                var exceps = acceptor.ChildDomsException;
                var counter = -1;
                // When there are more child domains than exception domains, each instance keeps
                // its own InstanceDates entry. Otherwise dates are consecutive days from
                // _timeStart, counted across all exception domains: two domains with 2 and 3 start
                // times get day D, D+1 for the first and D+2..D+4 for the second.
                var secondRule = acceptor.ChildDoms.Count > acceptor.ChildDomsException.Count;
                foreach (var domain in exceps)
                {
                    var timesChild = domain.ChildTimes;
                    var datesStart = timesChild.StartDateTimes;
                    var datesEnd = timesChild.EndDateTimes;
                    var count = datesStart.Count;
                    for (var k = 0; k < count; k++)
                    {
                        counter++;
                        var excepDate = !secondRule 
                            ? _timeStart.AddDays(counter) 
                            : timesChild.InstanceDates[k];

                        // The same domain object is reused for each k, so its Times are
                        // overwritten with the k-th start and end before being handed to the
                        // manager.
                        domain.Times.StartTime = datesStart[k];
                        domain.Times.EndTime = datesEnd[k];
                        Event tiedEvent = null;
                        var tiedEventsList = new List<Event>();
                        // Looks through the previous domains for a tied document covering
                        // excepDate whose Event has a RecurringEventId, meaning a series instance.
                        // The first match ends both loops; if nothing matches, tiedEvent stays
                        // null and the manager gets no existing event.
                        if(acceptor.ChildDomsPrev != null)
                            foreach (var prevDomain in acceptor.ChildDomsPrev)
                            {
                                foreach (var tiedDoc in prevDomain.TiedDocuments)
                                    if (tiedDoc.TiedDates.Contains(excepDate) 
                                        && !tiedEventsList.Contains(tiedEvent))
                                    {
                                        var evt = (Event)tiedDoc.TiedObject;
                                        if (evt.RecurringEventId != null)
                                        {
                                            tiedEvent = evt;
                                            tiedEventsList.Add(tiedEvent);
                                            break;
                                        }
                                    }
                                if (tiedEvent != null) break;
                            }
                        addRem.AddGoogleCustomException(_currEntry, 
                            tiedEvent, _mainDoc, domain, domain.Calendars.MainCalendarId, excepDate);
                    }
                }
                return;
            }
            // Both maps are keyed by instance date, and the first domain seen for a date wins
            // because of the ContainsKey guards.
            var childOneDomainsPrev = new Dictionary<DateTime, BaseDocumentChildOneDomain>();
            var childOneDomainsException = new Dictionary<DateTime, BaseDocumentChildOneDomain>();
            // Fallback calendar: a current exception that ends up on any other calendar is moved
            // onto this one before being added.
            var mainCal = addRem.GoogleCalendars.GetCalById(_mainDoc.Calendars.MainCalendarId);

            if(acceptor.ChildDomsPrev != null)
                foreach (var domainPrev in acceptor.ChildDomsPrev)
                {
                    for (var i = 0; i < domainPrev.ChildTimes.InstanceDates.Count; i++)
                    {
                        var baseDateTime = domainPrev.ChildTimes.InstanceDates[i];
                        // A previous domain counts if it is not the main event, or if it is the
                        // main event and its tied document at that date is an exception.
                        if ((!domainPrev.IsMainEvent || domainPrev.IsMainEvent && domainPrev.IsTiedDocException(baseDateTime))
                            && !childOneDomainsPrev.ContainsKey(baseDateTime))
                            childOneDomainsPrev.Add(baseDateTime, domainPrev);
                    }
                }

            foreach (var domainException in acceptor.ChildDomsException)
            {
                for (var i = 0; i < domainException.ChildTimes.InstanceDates.Count; i++)
                    if (!childOneDomainsException.ContainsKey(domainException.ChildTimes.InstanceDates[i]))
                        childOneDomainsException.Add(
                            domainException.ChildTimes.InstanceDates[i], domainException);
            }

            var removed = new List<KeyValuePair<DateTime, string>>();
            var updated = new List<KeyValuePair<DateTime, string>>();
            var added = new List<KeyValuePair<DateTime, string>>();
            var ignored = new List<KeyValuePair<DateTime, string>>();
            var removeException = new List<KeyValuePair<DateTime, string>>();

            // For each previous instance and each of its calendar sub-domains (keyed by calendar
            // id): a current exception at the same date is moved to the sub-domain's calendar when
            // that sub-domain is not a hole, then marked updated if the calendars now match and it
            // is not a hole, otherwise ignored. A previous date with no current exception is
            // marked removed.
            foreach (var domainPrev in childOneDomainsPrev)
                foreach (var domainSub in domainPrev.Value.SubDomains)
                {
                    var removeExcep = false;
                    foreach (var domainException in childOneDomainsException)
                    {
                        KeyValuePair<DateTime, string> date;
                        if (domainPrev.Key == domainException.Key)
                        {
                            if (!domainSub.Value.IsHole && domainSub.Key != domainException.Value.Calendars.MainCalendarId)
                            {
                                var newCalOne = addRem.GoogleCalendars.GetCalById(domainSub.Key);
                                // Replacing Calendars changes MainCalendarId, which the next
                                // comparison and all later (date, calendar) pairs read.
                                domainException.Value.Calendars = new GoogleDocumentCalendars(
                                    domainException.Value, newCalOne);
                            }
                            date = new KeyValuePair<DateTime, string>(domainPrev.Key, domainSub.Key);
                            if (domainSub.Key == domainException.Value.Calendars.MainCalendarId && !domainSub.Value.IsHole)
                                updated.Add(date);
                            else ignored.Add(date);
                            removeExcep = true;
                            break;
                        }
                    }
                    if(!removeExcep)
                        removed.Add(new KeyValuePair<DateTime, string>(domainPrev.Key, domainSub.Value.Calendars.MainCalendarId));
                }
            // Current exceptions that were not matched become additions. One on a calendar other
            // than the main document's is first moved to mainCal and its pair rebuilt, so it is
            // checked again against the existing lists.
            foreach (var domainException in childOneDomainsException)
            {
                var date = new KeyValuePair<DateTime, string>(domainException.Key, domainException.Value.Calendars.MainCalendarId);
                if (updated.Contains(date) || removed.Contains(date) || ignored.Contains(date)) continue;
                if(domainException.Value.Calendars.MainCalendarId != mainCal.CalId)
                {
                    domainException.Value.Calendars = new GoogleDocumentCalendars(
                        domainException.Value, mainCal);
                    date = new KeyValuePair<DateTime, string>(domainException.Key, domainException.Value.Calendars.MainCalendarId);
                }
                if (updated.Contains(date) || removed.Contains(date) || ignored.Contains(date)) continue;
                added.Add(date);
            }
            // For each removed pair, if the main document still has an instance at that date, the
            // previous exception event is rebuilt as a GoogleDocument, filled from the main
            // document via GetCopy, and synced at the main document's times for that instance.
            // Otherwise the previous exception entries are removed from the index.
            foreach (var domainPrev in childOneDomainsPrev)
                foreach (var change in removed)
                    if (domainPrev.Key == change.Key && domainPrev.Value.Calendars.MainCalendarId == change.Value)
                    {
                        var times = _mainDoc.ChildDomains.GetDateByInstance(domainPrev.Key);
                        if (times != null)
                        {
                            var excepEvent = (Event)domainPrev.Value.GetTiedDocByInstDate(domainPrev.Key).TiedObject;
                            var excepDocId = domainPrev.Value.GetTiedDocByInstDate(domainPrev.Key).Id;
                            var excepDoc = new GoogleDocument(_mainDoc.Calendars.MainCalendarId,
                                                              excepEvent, excepDocId, false, addRem.Index, addRem.GoogleCalendars,
                                                              addRem, false, null, _settings, _aldeMexMain, _calendarSynchronize);
                            excepDoc.GetCopy(_mainDoc, true);
                            addRem.SyncGoogleException(_mainDoc, excepEvent, excepDoc, change.Value, domainPrev.Key,
                                                       times.Value.Key, times.Value.Value);
                        }
                        else if (domainPrev.Value.Calendars != null)
                            addRem.Index.RemoveExceptionByEvents(domainPrev.Value.SubDomains, domainPrev.Value.Calendars.MainCalendarId);
                    }
            // Only added and updated pairs are synced here. Added ones have no previous event
            // (null); updated ones reuse the event tied to the previous sub-domain on the same
            // calendar. Times come from the exception's own ChildTimes for that instance.
            foreach (var domainException in childOneDomainsException)
            {
                // The exception's own times for that instance are used.
                var timesException = domainException.Value.ChildTimes.GetDateByInstance(domainException.Key);
                var date = new KeyValuePair<DateTime, string>(domainException.Key, domainException.Value.Calendars.MainCalendarId);
                if (added.Contains(date))
                    addRem.SyncGoogleException(_mainDoc, null, domainException.Value,
                                          domainException.Value.Calendars.MainCalendarId,
                                          domainException.Key, timesException.Key, timesException.Value);
                else if (updated.Contains(date))
                {
                    // These lookups succeed because a pair is only in updated when the previous
                    // map has that date and the sub-domain key equals this calendar id. The
                    // additions loop skips updated pairs before it can reassign Calendars.
                    var entryPrev = (Event)childOneDomainsPrev[domainException.Key].
                        SubDomains[domainException.Value.Calendars.MainCalendarId].GetTiedDocByInstDate(domainException.Key).TiedObject;
                    addRem.SyncGoogleException(_mainDoc, entryPrev, domainException.Value,
                                          domainException.Value.Calendars.MainCalendarId,
                                          domainException.Key, timesException.Key, timesException.Value);
                }
            }
            // Collects every date already handled, so the loop below only touches previous series
            // instances that none of the branches above covered.
            var all = new List<KeyValuePair<DateTime, string>>();
            all.AddRange(added);
            all.AddRange(updated);
            all.AddRange(removed);
            all.AddRange(ignored);
            // Previous tied documents of the main domain are resynced from a copy of the main
            // document when they are recurring instances with at least one date, none of those
            // dates is in all, and the acceptor still has times for their first date.
            if(acceptor.ChildDomsPrev != null)
                foreach (var prevTied in acceptor.ChildDomsPrevMain.TiedDocuments)
                {
                    var entry = (Event) prevTied.TiedObject;
                    var entryId = prevTied.Id;
                    if (entry.RecurringEventId == null || prevTied.TiedDates.Count <= 0
                        || Intersect(prevTied.TiedDates, all)) continue;
                    var date = prevTied.TiedDates[0];
                    var times = acceptor.GetDateByInstance(date);
                    if(times == null) continue;
                    var excepDoc = new GoogleDocument(_mainDoc.Calendars.MainCalendarId, entry,
                        entryId, false, addRem.Index, addRem.GoogleCalendars, addRem,
                        false, null, _settings, _aldeMexMain, _calendarSynchronize);
                    excepDoc.GetCopy(_mainDoc, true);
                    addRem.SyncGoogleException(_mainDoc, entry, excepDoc, _mainDoc.Calendars.MainCalendarId,
                        date, times.Value.Key, times.Value.Value);
                }
        }

        /// <summary>
        /// Returns true as soon as any key of otherArrs is found in thisArr; an empty otherArrs
        /// gives false. The cost is a linear Contains for each pair.
        /// </summary>
        private static bool Intersect(List<DateTime> thisArr, List<KeyValuePair<DateTime, string>> otherArrs)
        {
            foreach (var otherArr in otherArrs)
            {
                if (thisArr.Contains(otherArr.Key)) return true;
            }
            return false;
        }

        /// <summary>
        /// An existing ICalUID is kept. Otherwise the event is marked as a private copy and given a
        /// UID built from the document Unid, a random number from 1 to 999 (Next's upper bound is
        /// exclusive) and a fixed suffix.
        /// </summary>
        public override void Visit(BaseDocument acceptor)
        {
            base.Visit(acceptor);
            if (!string.IsNullOrEmpty(_currEntry.ICalUID)) return;

            _currEntry.PrivateCopy = true;
            _currEntry.ICalUID = acceptor.Unid + "_" + new Random().Next(1, 1000) + "_AldeMex";
        }
        
        /// <summary>
        /// When the subject may not be synced, an existing summary is left as is and only an empty
        /// one gets the hidden-subject placeholder.
        /// </summary>
        public override void Visit(BaseDocumentSubject acceptor)
        {
            if (!acceptor.CanSync)
            {
                if(string.IsNullOrEmpty(_currEntry.Summary))
                    _currEntry.Summary = Lang.Sett_HiddenSubject;
                return;
            }
            _currEntry.Summary = acceptor.Text;
        }
        
        public override void Visit(BaseDocumentContent acceptor)
        {
            if (!acceptor.CanSync) return;
            // The text passes through InsertTrialText together with the trial flag before it
            // becomes the description.
            _currEntry.Description = GoogleHelper.InsertTrialText(acceptor.Text, _settings.IsTrial);
        }

        /// <summary>
        /// Calendars write nothing onto the event; the other visits read _mainDoc.Calendars
        /// directly when they need a calendar id.
        /// </summary>
        public override void Visit(BaseDocumentCalendars acceptor) {}

        /// <summary>
        /// Recurrence is cleared for exceptions and when the parent document has no recurrence or a
        /// non-positive interval. With instance dates, the first instance is the start and the
        /// duration is kept: start 09:00, end 10:30, first instance 14:00 gives 14:00 to 15:30.
        /// </summary>
        public override void Visit(BaseDocumentTimes acceptor)
        {
            if (acceptor.IsException)
                _currEntry.Recurrence = null;
            var doc = acceptor.Parent as BaseDocument;
            if(doc != null)
            {
                var rec = doc.Recurrence;
                if (rec == null || rec.Interval <= 0)
                    _currEntry.Recurrence = null;
            }
            DateTime dateStart, dateEnd;
            if(acceptor.IsException || acceptor.InstanceDates == null || acceptor.InstanceDates.Length == 0)
            {
                dateStart = acceptor.StartTime;
                dateEnd = acceptor.EndTime;
            }
            else
            {
                dateStart = acceptor.InstanceDates[0];
                dateEnd = acceptor.InstanceDates[0].Add(acceptor.EndTime - acceptor.StartTime);
            }
            if (acceptor.AllDay)
            {
                _timeStart = dateStart.Date;
                _timeEnd = dateEnd.Date;
            }
            else
            {
                _timeStart = dateStart;
                _timeEnd = dateEnd;
            }
            // Only exceptions get Start and End written here; for other events
            // Visit(BaseDocumentRecurrence) writes them from _timeStart and _timeEnd, so it has to
            // run after this visit.
            if (_isException)
            {
                if(acceptor.AllDay)
                {
                    // All-day times are written without a time zone; timed ones below pass through
                    // ConvertZone and are tagged with the main document's event time zone.
                    _currEntry.Start = GoogleCalendarHelper.SetEventTime(_currEntry.Start, _timeStart, acceptor.AllDay, null);
                    _currEntry.End = GoogleCalendarHelper.SetEventTime(_currEntry.End, _timeEnd, acceptor.AllDay, null);
                }
                else
                {
                    var localTime = TimeZoneHelper.ConvertZone(_timeStart, _mainDoc.EventTimeZone, null, false, "Start");
                    _currEntry.Start = GoogleCalendarHelper.SetEventTime(_currEntry.Start, localTime, acceptor.AllDay, _mainDoc.EventTimeZone);
                    localTime = TimeZoneHelper.ConvertZone(_timeEnd, _mainDoc.EventTimeZone, null, false, "End");
                    _currEntry.End = GoogleCalendarHelper.SetEventTime(_currEntry.End, localTime, acceptor.AllDay, _mainDoc.EventTimeZone);
                }
                
            }
            // Available time maps to transparent (does not block the calendar), busy time to
            // opaque, and a time hole makes the event cancelled.
            _currEntry.Transparency =
                GoogleHelper.GetEnumAttribute(acceptor.IsAvailable
                                                  ? GoogleCalendarHelper.EventTransparency.Transparent
                                                  : GoogleCalendarHelper.EventTransparency.Opaque);
            _currEntry.Status = GoogleHelper.GetEnumAttribute(acceptor.IsTimeHole
                                                                  ? GoogleCalendarHelper.EventStatus.Cancelled
                                                                  : GoogleCalendarHelper.EventStatus.Confirmed);
        }

        /// <summary>
        /// Always rewrites Start and End from the stored times, then clears Recurrence for a
        /// non-positive interval. For a positive interval it builds one RRULE when there are no
        /// custom dates, or RDATE lines listing the custom dates.
        /// </summary>
        public override void Visit(BaseDocumentRecurrence acceptor)
        {
            _repeatUnit = acceptor.Unit;
            var allDay = acceptor.IsAllDay;
            _currEntry.Start = GoogleCalendarHelper.SetEventTime(_currEntry.Start, allDay ? _timeStart : TimeZoneHelper.ConvertZone(_timeStart, _mainDoc.EventTimeZone, null, false, "Start"), allDay, _mainDoc.EventTimeZone);
            _currEntry.End = GoogleCalendarHelper.SetEventTime(_currEntry.End, allDay ? _timeEnd : TimeZoneHelper.ConvertZone(_timeEnd, _mainDoc.EventTimeZone, null, false, "End"), allDay, _mainDoc.EventTimeZone);
            if (acceptor.Interval <= 0)
            {
                _currEntry.Recurrence = null;
                // This allDay value is not read again on this path.
                allDay = _mainDoc.Times.AllDay;
            }
            else
            {
                var recurrence = new List<string>();
                // A Start with no DateTime value is date-only, so dates are formatted as all-day
                // below even if the recurrence says otherwise.
                if (!_currEntry.Start.DateTime.HasValue) allDay = true;
                if (acceptor.CustomDates.Count <= 0)
                {
                    var ruleBuild = new StringBuilder();
                    ruleBuild.Append("RRULE:FREQ=");
                    // Examples: Week with Monday and Wednesday gives FREQ=WEEKLY;BYDAY=MO,WE;
                    // Month with week 2 Tuesday gives FREQ=MONTHLY;BYDAY=2TU; Month with days 1
                    // and 15 gives FREQ=MONTHLY;BYMONTHDAY=1,15. Custom uses DAILY.
                    switch (acceptor.Unit)
                    {
                        case RepeatUnit.Day: 
                            ruleBuild.Append("DAILY"); break;
                        case RepeatUnit.Custom: 
                            ruleBuild.Append("DAILY"); break;
                        case RepeatUnit.Week:
                            ruleBuild.Append("WEEKLY;BYDAY=");
                            for (var i = 0; i < acceptor.WeeksDays.Count; i++)
                            {
                                ruleBuild.Append(GetWeekDayName(acceptor.WeeksDays[i].DayOfWeek));
                                if (i < acceptor.WeeksDays.Count - 1) ruleBuild.Append(",");
                            }
                            break;
                        case RepeatUnit.Month:
                            ruleBuild.Append("MONTHLY");
                            if(acceptor.WeeksDays.Count > 0)
                            {
                                ruleBuild.Append(";BYDAY=");
                                for (var i = 0; i < acceptor.WeeksDays.Count; i++)
                                {
                                    ruleBuild.Append(acceptor.WeeksDays[i].WeekNumber.ToString());
                                    ruleBuild.Append(GetWeekDayName(acceptor.WeeksDays[i].DayOfWeek));
                                    if (i < acceptor.WeeksDays.Count - 1) ruleBuild.Append(",");
                                }
                            }
                            else
                            {
                                ruleBuild.Append(";BYMONTHDAY=");
                                for (var i = 0; i < acceptor.DaysOfMonth.Count; i++)
                                {
                                    ruleBuild.Append(acceptor.DaysOfMonth[i].ToString());
                                    if (i < acceptor.DaysOfMonth.Count - 1) ruleBuild.Append(",");
                                }
                            }
                            break;
                        case RepeatUnit.Year: 
                            ruleBuild.Append("YEARLY");  break;
                    }
                    ruleBuild.Append(";INTERVAL="); ruleBuild.Append(acceptor.Interval.ToString());
                    // DateTime.MinValue means the series has no end. All-day ends are written as a
                    // bare yyyyMMdd date; timed ends are converted from the recurrence time zone
                    // to UTC and given the Z suffix.
                    if (acceptor.UntilTime != DateTime.MinValue)
                    {
                        ruleBuild.Append(";UNTIL=");
                        if (allDay) ruleBuild.Append(acceptor.UntilTime.ToString("yyyyMMdd"));
                        else
                        {
                            var untilUtc = TimeZoneHelper.ConvertZone(
                                acceptor.UntilTime, acceptor.RecurTimeZone, "UTC", false, "Until");
                            ruleBuild.Append(untilUtc.ToString("yyyyMMdd'T'HHmmss'Z'"));
                        }
                    }
                    recurrence.Add(ruleBuild.ToString());
                }
                else
                {
                    // With CalSplitRdateField each custom date gets its own RDATE line; otherwise
                    // all dates share one line, joined by commas. Timed dates are local times
                    // qualified by TZID, and all-day dates use VALUE=DATE.
                    if (_settings.CalSplitRdateField)
                    {
                        foreach (var date in acceptor.CustomDates)
                        {
                            var gDate = allDay ? date.Key.ToString("yyyyMMdd") : date.Key.ToString("yyyyMMdd'T'HHmmss");
                            recurrence.Add(string.Format("RDATE;{0}:{1}", allDay ? "VALUE=DATE" : "TZID=" + _mainDoc.EventTimeZone, gDate));
                        }
                    }
                    else
                    {
                        var dateTexts = new List<string>();
                        foreach(var date in acceptor.CustomDates)
                        {
                            var gDate = allDay ? date.Key.ToString("yyyyMMdd") : date.Key.ToString("yyyyMMdd'T'HHmmss");
                            dateTexts.Add(gDate);
                        }
                        recurrence.Add(string.Format("RDATE;{0}:{1}", allDay ? "VALUE=DATE" : "TZID=" + _mainDoc.EventTimeZone, string.Join(",", dateTexts.ToArray())));
                    }
                }
                _currEntry.Recurrence = recurrence;
            }
        }

        public override void Visit(BaseDocumentLocation acceptor)
        {
            if (!acceptor.CanSync) return;
            // Location is written only when syncing is allowed; otherwise the event's existing
            // location stays.
            _currEntry.Location = acceptor.Text;
        }

        /// <summary>
        /// Visibility precedence: the force-private setting, then the force-default setting, then
        /// default when the document uses the default and its public flag matches the calendar's;
        /// otherwise an explicit public or private. For example, a private document on a public
        /// calendar becomes private.
        /// </summary>
        public override void Visit(BaseDocumentVisibility acceptor)
        {
            if (!acceptor.CanSync) return;

            var googleCalId = !string.IsNullOrEmpty(_destCalId) ? _destCalId : _mainDoc.Calendars.MainCalendarId;
            var cal = _addRemManager.GoogleCalendars.GetCalById(googleCalId);
            if(_settings.SyncPrivGdefPrivate)
                _currEntry.Visibility = GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventVisibility.Private);
            else if(_settings.SyncPrivGdefDefaultVis)
                _currEntry.Visibility = GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventVisibility.Default);
            else if (acceptor.IsDefault &&
                ((cal.IsPublicCal && acceptor.IsPublic) || (!cal.IsPublicCal && !acceptor.IsPublic)))
                _currEntry.Visibility = GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventVisibility.Default);
            else
                _currEntry.Visibility = GoogleHelper.GetEnumAttribute(acceptor.IsPublic
                                                                    ? GoogleCalendarHelper.EventVisibility.Public
                                                                    : GoogleCalendarHelper.EventVisibility.Private);
            // Guest permissions are set only for new documents whose participant is not an
            // invitee. Modify and invite rights also need a participant, while the
            // see-other-guests right follows its setting alone.
            if (!_isNewDoc || (_mainDoc.Participant != null && _mainDoc.Participant.IsEventInvitee)) return;
            var guestsCanModify = _settings.SyncPrivGdefEdit && _mainDoc != null && _mainDoc.Participant != null;
            var guestsCanInviteOthers = _settings.SyncPrivGdefInvite && _mainDoc != null && _mainDoc.Participant != null;
            _currEntry.GuestsCanModify = guestsCanModify;
            _currEntry.GuestsCanInviteOthers = guestsCanInviteOthers;
            _currEntry.GuestsCanSeeOtherGuests = _settings.SyncPrivGdefSee;
        }

        /// <summary>
        /// Normalizes reminders: an empty override list becomes null, and UseDefault is true
        /// exactly when no overrides remain, so the calendar's default reminders apply.
        /// </summary>
        private void correctDefaultReminders()
        {
            if (_currEntry.Reminders == null) return;
            var reminders = _currEntry.Reminders;
            if(reminders.Overrides != null && !(reminders.Overrides.Count > 0))
                reminders.Overrides = null;
            reminders.UseDefault = !(reminders.Overrides != null);
        }

        /// <summary>
        /// Reuses the first existing popup reminder or adds one, and sets its minutes. An SMS
        /// reminder is added only when SMS is enabled and none exists; an existing SMS reminder
        /// keeps its minutes. Negative minutes clear all overrides, which correctDefaultReminders
        /// then turns into default reminders.
        /// </summary>
        public override void Visit(BaseDocumentNotification acceptor)
        {
            if (!acceptor.CanSync)
            {
                correctDefaultReminders();
                return;
            }

            if (_currEntry.Reminders == null) _currEntry.Reminders = new Event.RemindersData();

            var popupNots = new List<EventReminder>();
            var smsNots = new List<EventReminder>();
            if (_currEntry.Reminders.Overrides != null)
                foreach (var rem in _currEntry.Reminders.Overrides)
                {
                    if (rem.Method == GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventReminderMethod.popup))
                        popupNots.Add(rem);
                    if (rem.Method == GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventReminderMethod.sms))
                        smsNots.Add(rem);
                }
            if (acceptor.Minutes >= 0)
            {
                var minutes = acceptor.Minutes;
                if (_currEntry.Reminders.Overrides == null)
                    _currEntry.Reminders.Overrides = new List<EventReminder>();
                EventReminder popup;
                if (acceptor.Parent != null)
                {
                    var doc = acceptor.Parent as BaseDocument;
                    if(doc != null && doc.Times != null && doc.Times.AllDay)
                    {
                        // All-day events move the reminder 360 minutes later, with a floor of
                        // zero: 720 becomes 360 and 120 becomes 0.
                        minutes -= (int) new TimeSpan(6, 0, 0).TotalMinutes;
                        if (minutes <= 0) minutes = 0;
                    }
                }
                if (!(popupNots.Count > 0))
                {
                    popup = new EventReminder
                                {
                                    Method =
                                        GoogleHelper.GetEnumAttribute(
                                            GoogleCalendarHelper.EventReminderMethod.popup)
                                };
                    _currEntry.Reminders.Overrides.Add(popup);
                }else
                    popup = popupNots[0];
                popup.Minutes = minutes;
                if (_settings.UseSms && !(smsNots.Count > 0))
                {
                    if (!(smsNots.Count > 0))
                        _currEntry.Reminders.Overrides.Add(
                            new EventReminder
                                {
                                    Method =
                                        GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventReminderMethod.sms),
                                    Minutes = minutes
                                });
                }
            }
            else
            {
                if(_currEntry.Reminders.Overrides != null)
                    _currEntry.Reminders.Overrides.Clear();
            }
            
            correctDefaultReminders();
        }

        /// <summary>
        /// Attendees whose key is missing from the document's users are removed. Those that remain
        /// get their response status refreshed, but only if they already have one. Users that are
        /// neither attendees nor chairs are added: a chair gets the status from its notice type,
        /// and everyone else gets NeedsAction.
        /// </summary>
        public override void Visit(BaseDocumentParticipants acceptor)
        {
            if (!acceptor.CanSync) return;

            bool isChair;
            Dictionary<string, EventAttendee> chairs;
            var attendees = GoogleCalendarHelper.GetAttendees(_settings.GoogleAccount, 
                _currEntry.Attendees, out isChair, out chairs, _mainDoc.Calendars.GoogleCalUid);
            var removed = new List<KeyValuePair<string, EventAttendee>>();
            var added = new List<KeyValuePair<string, BaseParticipant>>();
            foreach (var attendee in attendees)
            {
                if (!acceptor.Users.ContainsKey(attendee.Key))
                    removed.Add(attendee);
                else
                   if(attendee.Value.ResponseStatus != null) attendee.Value.ResponseStatus = GoogleHelper.GetEnumAttribute(BaseParticipant.ToGoogleStatus(acceptor.Users[attendee.Key].NoticeType));
            }
            foreach (var user in acceptor.Users)
            {
                if(!attendees.ContainsKey(user.Key) && !chairs.ContainsKey(user.Key))
                    added.Add(user);
            }
            if(_currEntry.Attendees != null)
                foreach (var attendeesRem in removed)
                    _currEntry.Attendees.Remove(attendeesRem.Value);
            foreach (var user in added)
            {
                var ia = new EventAttendee();
                GoogleCalendarHelper.SetEventRelation(ia, user.Value.Rel);
                ia.ResponseStatus = GoogleHelper.GetEnumAttribute(
                    user.Value.Rel == GoogleCalendarHelper.EventAttendeeRelation.Chair
                        ? BaseParticipant.ToGoogleStatus(user.Value.NoticeType)
                        : GoogleCalendarHelper.EventAttendeeStatus.NeedsAction);
                // The user key is written as the attendee email, so keys in acceptor.Users are
                // compared with the keys returned by GetAttendees.
                ia.Email = user.Key;
                ia.DisplayName = user.Value.Name;
                if (_currEntry.Attendees == null) _currEntry.Attendees = new List<EventAttendee>();
                _currEntry.Attendees.Add(ia);
            }
        }

        /// <summary>
        /// Maps a weekday to the two-letter code used in RRULE BYDAY parts; any value outside the
        /// seven named days falls back to SU.
        /// </summary>
        internal static string GetWeekDayName(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Sunday:
                    return "SU";
                case DayOfWeek.Monday:
                    return "MO";
                case DayOfWeek.Tuesday:
                    return "TU";
                case DayOfWeek.Wednesday:
                    return "WE";
                case DayOfWeek.Thursday:
                    return "TH";
                case DayOfWeek.Friday:
                    return "FR";
                case DayOfWeek.Saturday:
                    return "SA";
            }
            return "SU";
        }

    }
}
