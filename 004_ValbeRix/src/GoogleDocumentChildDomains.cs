/*
 * Splits a Google event into per-instance domains for the sync: each exception (an instance
 * replaced or cancelled) becomes a domain of its own, and the series keeps one domain for the
 * instance dates no exception covers. The exception domains are built first because their instance
 * dates decide which series dates drop out; while walking them, the caller's modifiedTime and
 * lastSyncTime move to the newest exception change. Each one-domain constructor reads the event's
 * parts and its times, converting a timed exception's times into the event zone, and records a
 * tied document for the event it came from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Calendar.v3.Data;
using ValbeRix.Calendar;
using ValbeRix.Calendar.Google.Utils;

namespace ValbeRix
{
    /// <summary>
    /// The per-instance parts of a Google event: one domain for the instances of the series that
    /// no exception replaces, and one per exception (a cancelled one is a hole). Also gives the
    /// newest change among the exceptions, with its sync time.
    /// </summary>
    internal class GoogleDocumentChildDomains : BaseDocumentChildDomains
    {
        /// <summary>
        /// modifiedTime and lastSyncTime are read and written: lastSyncTime is replaced only
        /// together with modifiedTime, when an exception's Updated is later, so the pair keeps
        /// describing the same newest change.
        /// </summary>
        public GoogleDocumentChildDomains(BaseVisitable parent, GoogleDocument mainDoc, Event doc, Dictionary<KeyValuePair<string, string>, GoogleEntry> exceptions,
            bool isNewDoc, Settings settings, DocumentsIndex index, GoogleCalendars googleCalendars, ref DateTime modifiedTime, ref DateTime lastSyncTime,
            AldeMexMain aldeMexMain, CalendarSynchronize calendarSynchronize)
            : base(parent)
        {
            var times = mainDoc.Times;
            // The API string of the cancelled status, compared with each exception's Status below.
            string cancelled = GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventStatus.cancelled);
            var exceptionDoms = new List<BaseDocumentChildOneDomain>();
            // A null exception map counts as empty, which leaves only the series domain.
            foreach (var exc in exceptions ?? new Dictionary<KeyValuePair<string, string>, GoogleEntry>())
            {
                Event e = exc.Value.Entry;
                // Entries without an event give no domain and take no instance date from the
                // series.
                if (e == null)
                    continue;
                // Exceptions pass null instances, so the domain takes its dates from the
                // exception's own times instead of from the series list.
                var dom = new GoogleDocumentChildOneDomain(mainDoc, e, exc.Value.CalId, null, times, isNewDoc, settings, index, googleCalendars, aldeMexMain, calendarSynchronize);
                // A hole stands for a removed instance: the entry is flagged cancelled, or the
                // event's own status is cancelled.
                dom.IsHole = exc.Value.IsCanceled || e.Status == cancelled;
                exceptionDoms.Add(dom);
                // Example: modifiedTime at 10:00 and an exception updated at 10:05 give
                // modifiedTime 10:05 and the index's sync time for that exception id, or
                // DateTime.MinValue when the index has none.
                if (e.Updated.HasValue && e.Updated.Value > modifiedTime)
                {
                    modifiedTime = e.Updated.Value;
                    DateTime synced;
                    lastSyncTime = index.GoogleSyncTimes.TryGetValue(e.Id, out synced) ? synced : DateTime.MinValue;
                }
            }
            // Every instance date that any exception covers, holes included; the set makes the
            // filter below one lookup per date. Example: series dates on the 1st, 2nd and 3rd with
            // an exception on the 2nd leave the series the 1st and 3rd. Matches need exactly equal
            // DateTime values.
            var replaced = new HashSet<DateTime>(exceptionDoms.SelectMany(d => d.ChildTimes.InstanceDates));
            // An event without InstanceDates counts as a single instance at its start time, which
            // an exception on that time removes.
            var instances = (times.InstanceDates ?? new[] { times.StartTime }).Where(d => !replaced.Contains(d)).ToList();
            // The series domain lives in the event's main calendar, while each exception keeps the
            // calendar id of its entry.
            var series = new GoogleDocumentChildOneDomain(mainDoc, doc, mainDoc.Calendars.MainCalendarId, instances, times, isNewDoc, settings, index,
                googleCalendars, aldeMexMain, calendarSynchronize);
            series.IsMainEvent = true;

            var doms = new List<BaseDocumentChildOneDomain> { series };
            doms.AddRange(exceptionDoms);
            // The series is added first and then the whole list is sorted, so its place in
            // _childDoms is the comparer's choice.
            doms.Sort(new ChildDocmainsComparier(false));
            _childDoms = doms;
        }
    }

    /// <summary>The instances of a Google series (or one exception of it) with their parts.</summary>
    internal class GoogleDocumentChildOneDomain : BaseDocumentChildOneDomain
    {
        /// <param name="instances">The series' instances this domain stands for; null for an exception.</param>
        public GoogleDocumentChildOneDomain(GoogleDocument mainDoc, Event e, string calId, List<DateTime> instances, BaseDocumentTimes seriesTimes,
            bool isNewDoc, Settings settings, DocumentsIndex index, GoogleCalendars googleCalendars, AldeMexMain aldeMexMain, CalendarSynchronize calendarSynchronize)
            : base(aldeMexMain, calendarSynchronize, isNewDoc)
        {
            _docType = DocType.Google;
            _unid = mainDoc.Unid;
            _eventId = e.Id;
            _eventTimeZone = seriesTimes.EventTimeZone;
            // cal is null when calId is not in the account's calendar list; the calendar and
            // visibility parts get it as it is.
            BaseCalendarOne cal = googleCalendars.GetCalById(calId);
            _subject = new GoogleDocumentSubject(this, e, settings);
            _content = new GoogleDocumentContent(this, e, settings);
            _calendars = new GoogleDocumentCalendars(this, cal);
            _location = new GoogleDocumentLocation(this, e, settings);
            _notification = new GoogleDocumentNotification(this, e, settings);
            _visibility = new GoogleDocumentVisibility(this, e, cal);
            // The participants need the Google calendar uid from _calendars, so _calendars must be
            // built before this line.
            _participants = new GoogleDocumentParticipants(this, e, settings, _calendars.GoogleCalUid);

            bool allDay = seriesTimes.AllDay;
            // An exception without its own Transparency keeps the series' availability; one with a
            // value is available only when it is transparent.
            bool available = e.Transparency == null ? seriesTimes.IsAvailable
                : e.Transparency == GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventTransparency.transparent);
            // A cancelled instance may come without its own times: those of the instance it replaces count.
            Event timed = e.Start != null ? e : new Event { Start = e.OriginalStartTime, End = e.OriginalStartTime, OriginalStartTime = e.OriginalStartTime, RecurringEventId = e.RecurringEventId };
            // For a cancelled instance the substitute event puts start and end both at the
            // original start, so its length is zero.
            _childTimes = new GoogleDocumentChildTimes(this, timed, allDay, available);
            if (instances != null)
            {
                // Every series instance gets the series' length: a series from 09:00 to 10:30
                // gives 1:30, so an instance at 09:00 ends at 10:30.
                TimeSpan duration = seriesTimes.EndTime - seriesTimes.StartTime;
                _childTimes.InstanceDates = instances;
                _childTimes.StartDateTimes = new List<DateTime>(instances);
                _childTimes.EndDateTimes = instances.Select(d => d + duration).ToList();
            }
            else if (!allDay)
            {
                // Timed exception times are converted into the event zone, with no source zone
                // passed; all-day dates stay unconverted.
                _childTimes.InstanceDates = TimeZoneHelper.ConvertZoneList(_childTimes.InstanceDates, null, _eventTimeZone, false, "Exception instance");
                _childTimes.StartDateTimes = TimeZoneHelper.ConvertZoneList(_childTimes.StartDateTimes, null, _eventTimeZone, false, "Exception start");
                _childTimes.EndDateTimes = TimeZoneHelper.ConvertZoneList(_childTimes.EndDateTimes, null, _eventTimeZone, false, "Exception end");
            }
            // With no start or end dates at all, the series' own start and end stand in.
            _times = new BaseDocumentTimes(this)
            {
                AllDay = allDay,
                IsAvailable = available,
                EventTimeZone = _eventTimeZone,
                StartTime = _childTimes.StartDateTimes.Count > 0 ? _childTimes.StartDateTimes[0] : seriesTimes.StartTime,
                EndTime = _childTimes.EndDateTimes.Count > 0 ? _childTimes.EndDateTimes[0] : seriesTimes.EndTime,
            };
            // The flag is true only for exceptions, and the tied document gets a copy of the
            // instance dates.
            _tiedDocuments.Add(new BaseTiedDocument(e.Id, e, new List<DateTime>(_childTimes.InstanceDates), instances == null));
            // Only exception domains register themselves in their _subDomains, under their
            // calendar id.
            if (instances == null)
                _subDomains[calId] = this;
            // Privacy is looked up by the main event's id, so every domain of one event gets the
            // same privacy parts.
            SetPrivacyParts(index.GetPrivacy(DocType.Google, mainDoc.EventId));
        }
    }
}
