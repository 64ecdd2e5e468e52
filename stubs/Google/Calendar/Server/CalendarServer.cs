// Part of the stand-in for the Google Calendar servers: what the server does with each request
// (calendar list, calendars, events, instances of recurring events, sync tokens, settings), on the
// account's data in CalendarStore. Errors are the GoogleApiException the client library throws
// for the server's answer (400, 403, 404, 409, 410).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using Google.Apis.Calendar.v3.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Google.Apis.Calendar.v3.Server
{
    /// <summary>Parameters of an event listing (Events.List or Events.Instances).</summary>
    internal sealed class EventQuery
    {
        public string SyncToken;
        public DateTime? UpdatedMin;
        public DateTime? TimeMin;
        public DateTime? TimeMax;
        public bool ShowDeleted;
        public bool SingleEvents;
        public int? MaxResults;
        public string PageToken;
        public string OriginalStart;
    }

    /// <summary>The Calendar server of one account.</summary>
    internal sealed class CalendarServer
    {
        private const string Cancelled = "cancelled";
        private const int SyncTokenDays = 28;
        private static readonly string[] Roles = { "freeBusyReader", "reader", "writer", "owner" };

        /// <summary>Copies keep each DateTime's kind (unspecified = wall time of the event's zone).</summary>
        private static readonly JsonSerializerSettings Exact = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
            NullValueHandling = NullValueHandling.Ignore,
        };

        private readonly CalendarStore _store;

        public CalendarServer(string account)
        {
            _store = new CalendarStore(account);
        }

        public string Account
        {
            get { return _store.Account; }
        }

        #region Calendar list, calendars, settings

        public CalendarList ListCalendars(bool showHidden, string minAccessRole, string pageToken, int? maxResults)
        {
            lock (CalendarStore.Sync)
            {
                int minRank = minAccessRole == null ? 0 : Array.IndexOf(Roles, minAccessRole);
                if (minRank < 0)
                    throw CalendarStore.Error(HttpStatusCode.BadRequest, "invalidParameter", "Invalid value for minAccessRole: " + minAccessRole);
                var entries = _store.Calendars().Where(c => (showHidden || !c.Hidden) && Array.IndexOf(Roles, c.AccessRole) >= minRank).Select(ToEntry).ToList();
                int offset = PageOffset(pageToken);
                int size = Math.Min(Math.Max(maxResults ?? 100, 1), 250);
                return new CalendarList
                {
                    Items = entries.Skip(offset).Take(size).ToList(),
                    NextPageToken = offset + size < entries.Count ? PageToken(offset + size, DateTime.MinValue) : null,
                    Kind = "calendar#calendarList",
                    ETag = "\"" + DateTime.UtcNow.Ticks + "\"",
                };
            }
        }

        /// <summary>Adds a calendar to the list: shows a hidden one again, else subscribes (read-only).</summary>
        public CalendarListEntry InsertListEntry(CalendarListEntry body)
        {
            lock (CalendarStore.Sync)
            {
                if (body == null || string.IsNullOrEmpty(body.Id))
                    throw CalendarStore.Error(HttpStatusCode.BadRequest, "required", "Required");
                var calendar = _store.FindCalendar(body.Id);
                // An id the store does not hold becomes a new calendar with the reader role here.
                // The Calendar API instead answers 404 when the calendar does not exist or is not
                // visible to the user.
                if (calendar == null)
                {
                    calendar = new StoredCalendar
                    {
                        Id = body.Id,
                        Summary = body.Summary ?? body.Id,
                        TimeZone = CheckZone(body.TimeZone) ?? _store.GetCalendar("primary").TimeZone,
                        AccessRole = "reader",
                        Created = _store.NextTime(),
                    };
                }
                calendar.Hidden = body.Hidden ?? false;
                if (body.SummaryOverride != null)
                    calendar.SummaryOverride = body.SummaryOverride;
                _store.SaveCalendar(calendar);
                return ToEntry(calendar);
            }
        }

        public Data.Calendar GetCalendar(string calendarId)
        {
            lock (CalendarStore.Sync)
                return ToCalendar(_store.GetCalendar(calendarId));
        }

        /// <summary>Creates a secondary calendar owned by the account.</summary>
        public Data.Calendar InsertCalendar(Data.Calendar body)
        {
            lock (CalendarStore.Sync)
            {
                if (body == null || string.IsNullOrWhiteSpace(body.Summary))
                    throw CalendarStore.Error(HttpStatusCode.BadRequest, "required", "Missing title.");
                var calendar = new StoredCalendar
                {
                    Id = CalendarStore.NewId() + "@group.calendar.google.com",
                    Summary = body.Summary,
                    Description = body.Description,
                    Location = body.Location,
                    TimeZone = CheckZone(body.TimeZone) ?? _store.GetCalendar("primary").TimeZone,
                    AccessRole = "owner",
                    Created = _store.NextTime(),
                };
                _store.SaveCalendar(calendar);
                return ToCalendar(calendar);
            }
        }

        /// <summary>Deletes a secondary calendar the account owns, with its events.</summary>
        public string DeleteCalendar(string calendarId)
        {
            lock (CalendarStore.Sync)
            {
                var calendar = _store.GetCalendar(calendarId);
                if (calendar.Primary)
                    throw CalendarStore.Error(HttpStatusCode.BadRequest, "cannotDeletePrimaryCalendar", "Cannot delete primary calendar.");
                if (calendar.AccessRole != "owner")
                    throw CalendarStore.Error(HttpStatusCode.Forbidden, "forbidden", "Forbidden");
                _store.DeleteCalendar(calendar);
                return "";
            }
        }

        public Setting GetSetting(string id)
        {
            lock (CalendarStore.Sync)
            {
                // Any setting id other than "timezone" gets 404 in this stub. The Calendar API
                // also serves other user settings, such as locale and weekStart.
                if (id != "timezone")
                    throw CalendarStore.Error(HttpStatusCode.NotFound, "notFound", "Not Found");
                var primary = _store.GetCalendar("primary");
                return new Setting { Id = id, Value = primary.TimeZone, Kind = "calendar#setting", ETag = "\"" + primary.Created.Ticks + "\"" };
            }
        }

        private static CalendarListEntry ToEntry(StoredCalendar c)
        {
            return new CalendarListEntry
            {
                Id = c.Id,
                Summary = c.Summary,
                SummaryOverride = c.SummaryOverride,
                Description = c.Description,
                AccessRole = c.AccessRole,
                TimeZone = c.TimeZone,
                Primary = c.Primary ? true : (bool?)null,
                Hidden = c.Hidden ? true : (bool?)null,
                Kind = "calendar#calendarListEntry",
                ETag = "\"" + c.Created.Ticks + "\"",
            };
        }

        private static Data.Calendar ToCalendar(StoredCalendar c)
        {
            return new Data.Calendar
            {
                Id = c.Id,
                Summary = c.Summary,
                Description = c.Description,
                Location = c.Location,
                TimeZone = c.TimeZone,
                Kind = "calendar#calendar",
                ETag = "\"" + c.Created.Ticks + "\"",
            };
        }

        #endregion

        #region Reading events

        public Events ListEvents(string calendarId, EventQuery query)
        {
            lock (CalendarStore.Sync)
            {
                var calendar = _store.GetCalendar(calendarId);
                if (query.SyncToken != null && (query.UpdatedMin.HasValue || query.TimeMin.HasValue || query.TimeMax.HasValue))
                    throw CalendarStore.Error(HttpStatusCode.BadRequest, "invalid", "The sync token cannot be used together with updatedMin, timeMin or timeMax.");
                DateTime snapshot;
                int offset = PageOffset(query.PageToken, out snapshot);
                if (query.PageToken == null)
                    snapshot = _store.NextTime();
                DateTime? since = query.SyncToken != null ? SyncTokenTime(calendar, query.SyncToken) : (DateTime?)null;
                DateTime? updatedMin = Utc(query.UpdatedMin);
                DateTime? timeMin = Utc(query.TimeMin), timeMax = Utc(query.TimeMax);

                var all = _store.Events(calendar);
                var byId = all.ToDictionary(e => e.Id);
                Func<Event, bool> visible = e => e.Status != Cancelled || query.ShowDeleted || updatedMin.HasValue
                    || (!query.SingleEvents && e.RecurringEventId != null && byId.ContainsKey(e.RecurringEventId) && byId[e.RecurringEventId].Status != Cancelled);
                var selected = (since.HasValue
                    ? all.Where(e => e.Updated > since.Value)
                    : all.Where(e => (!updatedMin.HasValue || e.Updated >= updatedMin.Value) && visible(e)
                        && (!(timeMin.HasValue || timeMax.HasValue) || Occurrences(calendar, e, all, timeMin, timeMax).Any()))).ToList();
                var selectedIds = new HashSet<string>(selected.Select(e => e.Id));

                var items = new List<Event>();
                var ids = new HashSet<string>();
                foreach (var item in selected)
                {
                    bool expand = query.SingleEvents && item.Recurrence != null;
                    if (query.SingleEvents && item.RecurringEventId != null && selectedIds.Contains(item.RecurringEventId) && !since.HasValue)
                        continue; // comes with the series' instances
                    var entries = expand ? Occurrences(calendar, item, all, timeMin, timeMax).Where(e => since.HasValue || visible(e)) : new[] { item };
                    items.AddRange(entries.Where(e => ids.Add(e.Id)));
                }
                return Page(calendar, all, items, offset, query.MaxResults, snapshot, true);
            }
        }

        public Event GetEvent(string calendarId, string eventId)
        {
            lock (CalendarStore.Sync)
            {
                var calendar = _store.GetCalendar(calendarId);
                return Output(calendar, FindEvent(calendar, eventId));
            }
        }

        /// <summary>The instances of a recurring event, its exceptions included.</summary>
        public Events Instances(string calendarId, string eventId, EventQuery query)
        {
            lock (CalendarStore.Sync)
            {
                var calendar = _store.GetCalendar(calendarId);
                var master = _store.FindEvent(calendar, eventId);
                if (master == null)
                    throw CalendarStore.Error(HttpStatusCode.NotFound, "notFound", "Not Found");
                DateTime snapshot;
                int offset = PageOffset(query.PageToken, out snapshot);
                DateTime? timeMax = Utc(query.TimeMax);
                DateTime? original = null;
                string originalDate = null;
                if (query.OriginalStart != null)
                {
                    if (query.OriginalStart.Length == 10)
                        originalDate = query.OriginalStart;
                    else
                        original = DateTime.Parse(query.OriginalStart, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                    var at = original ?? DateTime.ParseExact(originalDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    timeMax = timeMax ?? at.AddDays(2);
                }
                var all = _store.Events(calendar);
                var items = (master.Recurrence == null ? new List<Event> { master } : Occurrences(calendar, master, all, Utc(query.TimeMin), timeMax))
                    .Where(e => query.ShowDeleted || e.Status != Cancelled)
                    .Where(e => query.OriginalStart == null || (e.OriginalStartTime != null
                        && (original.HasValue ? e.OriginalStartTime.DateTime == original : e.OriginalStartTime.Date == originalDate)))
                    .ToList();
                return Page(calendar, all, items, offset, query.MaxResults, snapshot, false);
            }
        }

        /// <summary>The stored event or an instance of a series; 404 when there is none.</summary>
        private Event FindEvent(StoredCalendar calendar, string eventId)
        {
            var item = _store.FindEvent(calendar, eventId);
            if (item != null)
                return item;
            int split = eventId == null ? -1 : eventId.LastIndexOf('_');
            var master = split > 0 ? _store.FindEvent(calendar, eventId.Substring(0, split)) : null;
            if (master != null && master.Recurrence != null)
            {
                var suffix = eventId.Substring(split + 1);
                DateTime at;
                if (DateTime.TryParseExact(suffix, new[] { "yyyyMMdd'T'HHmmss'Z'", "yyyyMMdd" }, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out at))
                {
                    item = Occurrences(calendar, master, _store.Events(calendar), null, at.AddDays(2)).FirstOrDefault(e => e.Id == eventId);
                    if (item != null)
                        return item;
                }
            }
            throw CalendarStore.Error(HttpStatusCode.NotFound, "notFound", "Not Found");
        }

        /// <summary>
        /// The instances of a recurring event (the event itself if it is none) that overlap
        /// [from, to), with its stored exceptions in place of the instances they replace.
        /// </summary>
        private IEnumerable<Event> Occurrences(StoredCalendar calendar, Event master, List<Event> all, DateTime? fromUtc, DateTime? toUtc)
        {
            IEnumerable<Event> items;
            if (master.Recurrence == null)
            {
                items = new[] { master };
            }
            else
            {
                bool allDay = master.Start.Date != null;
                var zone = Zones.Find(master.Start.TimeZone) ?? Zones.Find(calendar.TimeZone) ?? TimeZoneInfo.Utc;
                var start = allDay ? ParseDate(master.Start.Date) : Zones.ToWall(master.Start.DateTime.Value, zone);
                var length = allDay ? ParseDate(master.End.Date) - start : master.End.DateTime.Value - master.Start.DateTime.Value;
                var limit = toUtc.HasValue ? Zones.ToWall(toUtc.Value, zone) : start.AddYears(5);
                var exceptions = all.Where(e => e.RecurringEventId == master.Id).ToDictionary(e => e.Id);
                var list = new List<Event>();
                foreach (var wall in RecurrenceRule.Expand(master.Recurrence, start, allDay, zone, limit, 5000))
                {
                    var instance = Instance(master, wall, allDay, zone, length);
                    Event exception;
                    if (exceptions.TryGetValue(instance.Id, out exception))
                    {
                        exceptions.Remove(instance.Id);
                        instance = exception;
                    }
                    list.Add(instance);
                }
                list.AddRange(exceptions.Values);
                items = list;
            }
            return items.Where(e => (!fromUtc.HasValue || EndUtc(calendar, e.End) > fromUtc.Value) && (!toUtc.HasValue || StartUtc(calendar, e.Start) < toUtc.Value));
        }

        private static Event Instance(Event master, DateTime wall, bool allDay, TimeZoneInfo zone, TimeSpan length)
        {
            var instance = Clone(master);
            instance.Recurrence = null;
            instance.RecurringEventId = master.Id;
            if (allDay)
            {
                instance.Id = master.Id + "_" + wall.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                instance.Start = new EventDateTime { Date = wall.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) };
                instance.End = new EventDateTime { Date = wall.Add(length).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) };
                instance.OriginalStartTime = new EventDateTime { Date = instance.Start.Date };
            }
            else
            {
                var utc = Zones.ToUtc(wall, zone);
                instance.Id = master.Id + "_" + utc.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
                instance.Start = new EventDateTime { DateTime = utc, TimeZone = master.Start.TimeZone };
                instance.End = new EventDateTime { DateTime = utc.Add(length), TimeZone = master.End.TimeZone ?? master.Start.TimeZone };
                instance.OriginalStartTime = new EventDateTime { DateTime = utc, TimeZone = master.Start.TimeZone };
            }
            return instance;
        }

        private Events Page(StoredCalendar calendar, List<Event> all, List<Event> items, int offset, int? maxResults, DateTime snapshot, bool withSyncToken)
        {
            int size = Math.Min(Math.Max(maxResults ?? 250, 1), 2500);
            bool last = offset + size >= items.Count;
            return new Events
            {
                Items = items.Skip(offset).Take(size).Select(e => Output(calendar, e)).ToList(),
                NextPageToken = last ? null : PageToken(offset + size, snapshot),
                NextSyncToken = last && withSyncToken ? SyncToken(calendar, snapshot) : null,
                Summary = calendar.SummaryOverride ?? calendar.Summary,
                Description = calendar.Description,
                TimeZone = calendar.TimeZone,
                AccessRole = calendar.AccessRole,
                Updated = all.Count == 0 ? calendar.Created : all.Max(e => e.Updated ?? calendar.Created),
                Kind = "calendar#events",
                ETag = "\"" + snapshot.Ticks + "\"",
            };
        }

        #endregion

        #region Writing events

        /// <summary>
        /// Events.Insert and Events.Import. An event with the iCalUID of a series and an original
        /// start becomes that series' exception; Import of a known iCalUID replaces that event.
        /// </summary>
        public Event InsertEvent(string calendarId, Event body, bool import)
        {
            lock (CalendarStore.Sync)
            {
                var calendar = _store.GetWritableCalendar(calendarId);
                var item = Prepare(calendar, Clone(body));
                var all = _store.Events(calendar);
                if (!string.IsNullOrEmpty(item.ICalUID))
                {
                    var master = all.FirstOrDefault(e => e.ICalUID == item.ICalUID && e.Recurrence != null && e.Status != Cancelled);
                    if (master != null && item.OriginalStartTime != null)
                    {
                        item.Id = master.Id + "_" + (item.OriginalStartTime.Date != null
                            ? ParseDate(item.OriginalStartTime.Date).ToString("yyyyMMdd", CultureInfo.InvariantCulture)
                            : item.OriginalStartTime.DateTime.Value.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture));
                        item.RecurringEventId = master.Id;
                        item.Recurrence = null;
                        var existing = all.FirstOrDefault(e => e.Id == item.Id);
                        return existing != null ? Replace(calendar, existing, item) : Create(calendar, item, master.Sequence ?? 0);
                    }
                    var same = all.FirstOrDefault(e => e.ICalUID == item.ICalUID && e.RecurringEventId == null);
                    if (same != null && import)
                        return Replace(calendar, same, item);
                    if (same != null)
                        throw CalendarStore.Error(HttpStatusCode.Conflict, "duplicate", "The requested identifier already exists.");
                }
                else if (import)
                {
                    throw CalendarStore.Error(HttpStatusCode.BadRequest, "required", "Missing iCalUID.");
                }

                if (item.Id != null)
                {
                    // Only the minimum length of 5 is enforced here. The Calendar API also rejects
                    // event ids longer than 1024 characters.
                    if (item.Id.Length < 5 || item.Id.Any(c => !((c >= '0' && c <= '9') || (c >= 'a' && c <= 'v'))))
                        throw CalendarStore.Error(HttpStatusCode.BadRequest, "invalid", "Invalid resource id value.");
                    if (all.Any(e => e.Id == item.Id))
                        throw CalendarStore.Error(HttpStatusCode.Conflict, "duplicate", "The requested identifier already exists.");
                }
                else
                {
                    item.Id = CalendarStore.NewId();
                }
                item.RecurringEventId = null;
                item.OriginalStartTime = null;
                if (!import)
                    item.Organizer = null;
                return Create(calendar, item, 0);
            }
        }

        /// <summary>Events.Update (the event replaced) and Events.Patch (the given fields merged in).</summary>
        public Event UpdateEvent(string calendarId, string eventId, Event body, bool patch)
        {
            lock (CalendarStore.Sync)
            {
                var calendar = _store.GetWritableCalendar(calendarId);
                var stored = FindEvent(calendar, eventId);
                Event item;
                if (patch)
                {
                    var serializer = JsonSerializer.Create(Exact);
                    var merged = JObject.FromObject(stored, serializer);
                    merged.Merge(JObject.FromObject(body ?? new Event(), serializer),
                        new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace, MergeNullValueHandling = MergeNullValueHandling.Ignore });
                    item = merged.ToObject<Event>(serializer);
                }
                else
                {
                    item = Clone(body);
                }
                return Replace(calendar, stored, Prepare(calendar, item));
            }
        }

        /// <summary>Marks the event (and a series' exceptions) cancelled; 404 when it is gone already.</summary>
        public string DeleteEvent(string calendarId, string eventId)
        {
            lock (CalendarStore.Sync)
            {
                var calendar = _store.GetWritableCalendar(calendarId);
                var stored = FindEvent(calendar, eventId);
                if (stored.Status == Cancelled)
                    throw CalendarStore.Error(HttpStatusCode.NotFound, "notFound", "Not Found");
                var now = _store.NextTime();
                var cancelled = new List<Event> { stored };
                if (stored.Recurrence != null)
                    cancelled.AddRange(_store.Events(calendar).Where(e => e.RecurringEventId == stored.Id && e.Status != Cancelled));
                foreach (var item in cancelled)
                {
                    item.Status = Cancelled;
                    Stamp(item, now);
                    _store.SaveEvent(calendar, item);
                }
                return "";
            }
        }

        private Event Create(StoredCalendar calendar, Event item, int sequence)
        {
            var now = _store.NextTime();
            item.ICalUID = string.IsNullOrEmpty(item.ICalUID) ? item.Id + "@google.com" : item.ICalUID;
            item.Created = now;
            item.Sequence = item.Sequence ?? sequence;
            item.Creator = new Event.CreatorData { Email = _store.Account };
            if (item.Organizer == null || string.IsNullOrEmpty(item.Organizer.Email))
                item.Organizer = new Event.OrganizerData { Email = calendar.Id, DisplayName = calendar.Primary ? null : calendar.Summary };
            item.HtmlLink = "https://www.google.com/calendar/event?eid="
                + Convert.ToBase64String(Encoding.UTF8.GetBytes(item.Id + " " + calendar.Id)).TrimEnd('=');
            Stamp(item, now);
            _store.SaveEvent(calendar, item);
            return Output(calendar, item);
        }

        /// <summary>Stores the new state of an event; the server's own fields stay.</summary>
        private Event Replace(StoredCalendar calendar, Event stored, Event item)
        {
            item.Id = stored.Id;
            item.ICalUID = stored.ICalUID;
            item.Created = stored.Created;
            item.Creator = stored.Creator;
            item.Organizer = stored.Organizer;
            item.HtmlLink = stored.HtmlLink;
            item.RecurringEventId = stored.RecurringEventId;
            item.OriginalStartTime = stored.OriginalStartTime;
            if (item.RecurringEventId != null)
                item.Recurrence = null;
            bool timesChanged = Text(item.Start) != Text(stored.Start) || Text(item.End) != Text(stored.End) || Text(item.Recurrence) != Text(stored.Recurrence);
            int sequence = Math.Max(stored.Sequence ?? 0, item.Sequence ?? 0);
            if (timesChanged && sequence <= (stored.Sequence ?? 0))
                sequence = (stored.Sequence ?? 0) + 1;
            item.Sequence = sequence;
            Stamp(item, _store.NextTime());
            _store.SaveEvent(calendar, item);
            return Output(calendar, item);
        }

        private static void Stamp(Event item, DateTime now)
        {
            item.Updated = now;
            item.Kind = "calendar#event";
            item.ETag = "\"" + now.Ticks + "\"";
        }

        /// <summary>Checks an event as the server does, with times in UTC and the defaults filled in.</summary>
        private static Event Prepare(StoredCalendar calendar, Event item)
        {
            if (item.Start == null || item.End == null)
                throw CalendarStore.Error(HttpStatusCode.BadRequest, "required", item.Start == null ? "Missing start time." : "Missing end time.");
            Normalize(calendar, item.Start, "start");
            Normalize(calendar, item.End, "end");
            if (item.OriginalStartTime != null)
                Normalize(calendar, item.OriginalStartTime, "originalStart");
            bool allDay = item.Start.Date != null;
            if (allDay != (item.End.Date != null))
                throw CalendarStore.Error(HttpStatusCode.BadRequest, "invalid", "Start and end times must either both be date or both be dateTime.");
            if (allDay ? ParseDate(item.End.Date) <= ParseDate(item.Start.Date) : item.End.DateTime < item.Start.DateTime)
                throw CalendarStore.Error(HttpStatusCode.BadRequest, "timeRangeEmpty", "The specified time range is empty.");

            if (item.Recurrence != null && item.Recurrence.Count == 0)
                item.Recurrence = null;
            if (item.Recurrence != null)
            {
                try
                {
                    RecurrenceRule.Validate(item.Recurrence);
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
                {
                    throw CalendarStore.Error(HttpStatusCode.BadRequest, "invalid", "Invalid recurrence rule: " + ex.Message);
                }
                if (!allDay && string.IsNullOrEmpty(item.Start.TimeZone))
                    throw CalendarStore.Error(HttpStatusCode.BadRequest, "invalid", "Missing time zone definition for start time.");
            }

            item.Status = item.Status ?? "confirmed";
            Check(item.Status, "status", "confirmed", "tentative", Cancelled);
            Check(item.Visibility, "visibility", "default", "public", "private", "confidential");
            Check(item.Transparency, "transparency", "opaque", "transparent");
            foreach (var attendee in item.Attendees ?? new List<EventAttendee>())
            {
                if (string.IsNullOrWhiteSpace(attendee.Email))
                    throw CalendarStore.Error(HttpStatusCode.BadRequest, "required", "Missing attendee email.");
                attendee.ResponseStatus = attendee.ResponseStatus ?? "needsAction";
                Check(attendee.ResponseStatus, "responseStatus", "needsAction", "declined", "tentative", "accepted");
                attendee.Self = null;
            }
            item.Reminders = item.Reminders ?? new Event.RemindersData { UseDefault = true };
            if (item.Reminders.UseDefault == true && item.Reminders.Overrides != null && item.Reminders.Overrides.Count > 0)
                throw CalendarStore.Error(HttpStatusCode.BadRequest, "cannotUseDefaultRemindersAndSpecifyOverride", "Cannot specify both default reminders and overrides at the same time.");
            foreach (var reminder in item.Reminders.Overrides ?? new List<EventReminder>())
            {
                Check(reminder.Method ?? "", "reminder method", "email", "popup", "sms");
                if (!reminder.Minutes.HasValue || reminder.Minutes < 0 || reminder.Minutes > 40320)
                    throw CalendarStore.Error(HttpStatusCode.BadRequest, "invalid", "Invalid reminder minutes.");
            }
            if (item.Organizer != null)
                item.Organizer.Self = null;
            return item;
        }

        /// <summary>A date is checked; a date-time becomes UTC (unspecified kind = wall time of its zone).</summary>
        private static void Normalize(StoredCalendar calendar, EventDateTime time, string name)
        {
            if (!string.IsNullOrEmpty(time.TimeZone) && Zones.Find(time.TimeZone) == null)
                throw CalendarStore.Error(HttpStatusCode.BadRequest, "invalid", "Invalid time zone definition for " + name + " time.");
            if (!string.IsNullOrEmpty(time.Date))
            {
                DateTime date;
                if (!DateTime.TryParseExact(time.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    throw CalendarStore.Error(HttpStatusCode.BadRequest, "invalid", "Invalid " + name + " date.");
                time.DateTime = null;
                return;
            }
            time.Date = null;
            if (!time.DateTime.HasValue)
                throw CalendarStore.Error(HttpStatusCode.BadRequest, "required", "Missing " + name + " time.");
            var value = time.DateTime.Value;
            if (value.Kind == DateTimeKind.Local)
                value = value.ToUniversalTime();
            else if (value.Kind == DateTimeKind.Unspecified)
                value = Zones.ToUtc(value, Zones.Find(time.TimeZone) ?? Zones.Find(calendar.TimeZone) ?? TimeZoneInfo.Utc);
            time.DateTime = new DateTime(value.Ticks - value.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
        }

        private static void Check(string value, string name, params string[] allowed)
        {
            if (value != null && !allowed.Contains(value))
                throw CalendarStore.Error(HttpStatusCode.BadRequest, "invalid", "Invalid " + name + " value: " + value);
        }

        #endregion

        #region Helpers

        /// <summary>The event as the client receives it: a copy, times in local kind, "self" set.</summary>
        private Event Output(StoredCalendar calendar, Event item)
        {
            var copy = Clone(item);
            foreach (var time in new[] { copy.Start, copy.End, copy.OriginalStartTime })
            {
                if (time != null && time.DateTime.HasValue)
                    time.DateTime = time.DateTime.Value.ToLocalTime();
            }
            Func<string, bool?> self = email => email != null && (email.Equals(_store.Account, StringComparison.OrdinalIgnoreCase)
                || email.Equals(calendar.Id, StringComparison.OrdinalIgnoreCase)) ? true : (bool?)null;
            if (copy.Organizer != null)
                copy.Organizer.Self = self(copy.Organizer.Email);
            if (copy.Creator != null)
                copy.Creator.Self = self(copy.Creator.Email);
            foreach (var attendee in copy.Attendees ?? new List<EventAttendee>())
                attendee.Self = self(attendee.Email);
            return copy;
        }

        private static Event Clone(Event item)
        {
            return JsonConvert.DeserializeObject<Event>(JsonConvert.SerializeObject(item ?? new Event(), Exact), Exact);
        }

        private static string Text(object value)
        {
            return JsonConvert.SerializeObject(value, CalendarStore.Json);
        }

        private static DateTime ParseDate(string date)
        {
            return DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static DateTime? Utc(DateTime? time)
        {
            return time.HasValue ? time.Value.ToUniversalTime() : (DateTime?)null;
        }

        /// <summary>Start of an all-day date: midnight in the calendar's zone.</summary>
        private static DateTime StartUtc(StoredCalendar calendar, EventDateTime time)
        {
            return time.DateTime ?? Zones.ToUtc(ParseDate(time.Date), Zones.Find(calendar.TimeZone) ?? TimeZoneInfo.Utc);
        }

        private static DateTime EndUtc(StoredCalendar calendar, EventDateTime time)
        {
            return StartUtc(calendar, time);
        }

        private static string CheckZone(string zone)
        {
            if (!string.IsNullOrEmpty(zone) && Zones.Find(zone) == null)
                throw CalendarStore.Error(HttpStatusCode.BadRequest, "invalid", "Invalid time zone: " + zone);
            return string.IsNullOrEmpty(zone) ? null : zone;
        }

        private static string PageToken(int offset, DateTime snapshot)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(offset.ToString(CultureInfo.InvariantCulture) + "|" + snapshot.Ticks.ToString(CultureInfo.InvariantCulture)));
        }

        private static int PageOffset(string token)
        {
            DateTime snapshot;
            return PageOffset(token, out snapshot);
        }

        private static int PageOffset(string token, out DateTime snapshot)
        {
            snapshot = DateTime.MinValue;
            if (token == null)
                return 0;
            try
            {
                var parts = Encoding.UTF8.GetString(Convert.FromBase64String(token)).Split('|');
                snapshot = new DateTime(long.Parse(parts[1], CultureInfo.InvariantCulture), DateTimeKind.Utc);
                return int.Parse(parts[0], CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw CalendarStore.Error(HttpStatusCode.BadRequest, "invalid", "Invalid page token.");
            }
        }

        /// <summary>A sync token: the calendar and the server time of the listing.</summary>
        private static string SyncToken(StoredCalendar calendar, DateTime snapshot)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes("v1|" + calendar.Id + "|" + snapshot.Ticks.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>The server time of a sync token; 410 when it is not one for this calendar or too old.</summary>
        private DateTime SyncTokenTime(StoredCalendar calendar, string token)
        {
            try
            {
                var parts = Encoding.UTF8.GetString(Convert.FromBase64String(token)).Split('|');
                var time = new DateTime(long.Parse(parts[2], CultureInfo.InvariantCulture), DateTimeKind.Utc);
                if (parts[0] == "v1" && parts[1] == calendar.Id && time >= calendar.Created && time > DateTime.UtcNow.AddDays(-SyncTokenDays))
                    return time;
            }
            catch (Exception)
            {
            }
            throw CalendarStore.Error(HttpStatusCode.Gone, "fullSyncRequired", "Sync token is no longer valid, a full sync is required.");
        }

        #endregion
    }
}
