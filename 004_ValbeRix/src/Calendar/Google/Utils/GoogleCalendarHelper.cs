using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using Google;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using log4net;
using Newtonsoft.Json;
using ValbeRix.Domino;

namespace ValbeRix.Calendar.Google.Utils
{
    /// <summary>
    /// The Google Calendar side of the calendar sync: the API's value strings, event times,
    /// attendees, the SYNC property that names an event's Notes entry, and the download of the
    /// changed events of a calendar.
    /// </summary>
    internal static class GoogleCalendarHelper
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleCalendarHelper));

        /// <summary>Events per page of a download.</summary>
        private const int PageSize = 250;

        /// <summary>Folder of the data folder that keeps a copy of each event before it is deleted.</summary>
        internal const string BackupFolderName = "EventBackups";

        #region API strings

        public enum EventStatus
        {
            confirmed,
            tentative,
            cancelled,
            [Description("cancelled")] Cancelled,
            [Description("confirmed")] Confirmed,
        }

        public enum EventTransparency
        {
            opaque,
            transparent,
            [Description("transparent")] Transparent,
            [Description("opaque")] Opaque,
        }

        public enum EventVisibility
        {
            [Description("default")] Default,
            [Description("public")] Public,
            [Description("private")] Private,
        }

        public enum EventReminderMethod
        {
            popup,
            sms,
        }

        public enum EventAttendeeStatus
        {
            needsAction,
            declined,
            tentative,
            accepted,
            [Description("needsAction")] NeedsAction,
        }

        public enum CalendarAccessRole
        {
            freeBusyReader,
            reader,
            writer,
            owner,
        }

        /// <summary>How a person takes part in an event.</summary>
        public enum EventUserReleation
        {
            Attendee,
            Organizer,
        }

        /// <summary>Relations under the names of the participant lists.</summary>
        public static class EventAttendeeRelation
        {
            public const EventUserReleation Chair = EventUserReleation.Organizer;
        }

        #endregion

        #region Times

        /// <summary>The time of an event: a date at 00:00 for all-day events, else the local time.</summary>
        public static DateTime GetEventTime(EventDateTime time)
        {
            if (time == null)
                return DateTime.MinValue;
            if (!string.IsNullOrEmpty(time.Date))
                return DateTime.ParseExact(time.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (!time.DateTime.HasValue)
                return DateTime.MinValue;
            DateTime value = time.DateTime.Value;
            return value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : DateTime.SpecifyKind(value, DateTimeKind.Local);
        }

        /// <summary>Sets an event time: the date of <paramref name="time"/> when all day, else the time in zone <paramref name="timeZone"/>.</summary>
        public static EventDateTime SetEventTime(EventDateTime current, DateTime time, bool allDay, string timeZone)
        {
            var res = current ?? new EventDateTime();
            if (allDay)
            {
                res.Date = time.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                res.DateTime = null;
                res.TimeZone = null;
            }
            else
            {
                res.Date = null;
                res.DateTime = time;
                res.TimeZone = string.IsNullOrEmpty(timeZone) ? null : timeZone;
            }
            return res;
        }

        #endregion

        #region Properties, attendees, log text

        /// <summary>A private extended property of the event; null when it has none.</summary>
        public static string GetExtendedProperty(Event e, string name)
        {
            if (e == null || e.ExtendedProperties == null)
                return null;
            string value;
            if (e.ExtendedProperties.Private__ != null && e.ExtendedProperties.Private__.TryGetValue(name, out value))
                return value;
            if (e.ExtendedProperties.Shared != null && e.ExtendedProperties.Shared.TryGetValue(name, out value))
                return value;
            return null;
        }

        internal static void SetExtendedProperty(Event e, string name, string value)
        {
            if (e.ExtendedProperties == null)
                e.ExtendedProperties = new Event.ExtendedPropertiesData();
            if (e.ExtendedProperties.Private__ == null)
                e.ExtendedProperties.Private__ = new Dictionary<string, string>();
            e.ExtendedProperties.Private__[name] = value;
        }

        /// <summary>"Subject" (start) [id] of an event, for the log.</summary>
        public static string GetDocInfo(Event e)
        {
            if (e == null)
                return "-";
            return string.Format("\"{0}\" ({1}) [{2}]", e.Summary, GetEventTime(e.Start).ToString("g", CultureInfo.CurrentCulture), e.Id);
        }

        /// <summary>
        /// The guests of an event by e-mail (lower case), without its organizers, which come in
        /// <paramref name="chairs"/>. <paramref name="isEventInvitee"/> tells whether someone other
        /// than the account (or the calendar <paramref name="mainCalUid"/>) organizes the event.
        /// </summary>
        public static Dictionary<string, EventAttendee> GetAttendees(this string account, IList<EventAttendee> attendees,
            out bool isEventInvitee, out Dictionary<string, EventAttendee> chairs, string mainCalUid)
        {
            var res = new Dictionary<string, EventAttendee>();
            chairs = new Dictionary<string, EventAttendee>();
            isEventInvitee = false;
            if (attendees == null)
                return res;
            foreach (var attendee in attendees)
            {
                if (attendee == null || string.IsNullOrEmpty(attendee.Email))
                    continue;
                string key = attendee.Email.Trim().ToLowerInvariant();
                if (attendee.GetEventUserReleation() == EventUserReleation.Organizer)
                {
                    chairs[key] = attendee;
                    if (string.Compare(key, account, StringComparison.OrdinalIgnoreCase) != 0 && string.Compare(key, mainCalUid, StringComparison.OrdinalIgnoreCase) != 0)
                        isEventInvitee = true;
                }
                else if (!res.ContainsKey(key))
                {
                    res.Add(key, attendee);
                }
            }
            return res;
        }

        public static EventUserReleation GetEventUserReleation(this EventAttendee attendee)
        {
            return attendee.Organizer == true ? EventUserReleation.Organizer : EventUserReleation.Attendee;
        }

        public static void SetEventRelation(EventAttendee attendee, EventUserReleation relation)
        {
            attendee.Organizer = relation == EventUserReleation.Organizer ? true : (bool?)null;
        }

        /// <summary>Keeps a copy of the event (JSON) in the data folder, EventBackups/&lt;calendar&gt;/.</summary>
        public static void BackupDocumentGoogle(SyncType.Types type, Event e, string calId)
        {
            if (e == null || string.IsNullOrEmpty(e.Id))
                return;
            try
            {
                string folder = Path.Combine(Settings.GetDataFolder(), BackupFolderName, SafeName(calId));
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, SafeName(e.Id) + ".json"), JsonConvert.SerializeObject(e, Formatting.Indented));
            }
            catch (Exception ex)
            {
                _log.WarnFormat("Can't back up the {0} event {1}: {2}", type, e.Id, ex.Message);
            }
        }

        private static string SafeName(string name)
        {
            name = name ?? "";
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name;
        }

        #endregion

        #region Reading events

        /// <summary>
        /// The exceptions of an indexed series, fetched from their calendars, keyed by (exception
        /// id, calendar id).
        /// </summary>
        public static Dictionary<KeyValuePair<string, string>, GoogleEntry> GetExceptions(string eventId, DocumentsIndex index, Settings settings, GoogleCalendars calendars)
        {
            var res = new Dictionary<KeyValuePair<string, string>, GoogleEntry>();
            var known = index.GetExceptionsByMainId(eventId);
            if (known == null || calendars == null)
                return res;
            foreach (var exc in known)
            {
                var cal = calendars.GetCalById(exc.Key.Value);
                if (cal == null || cal.CalBatch == null)
                    continue;
                Event e = cal.CalBatch.GetOneEvent(exc.Key.Key);
                if (e == null || e.Start == null)
                    continue;
                bool canceled = e.Status == GoogleHelper.GetEnumAttribute(EventStatus.cancelled);
                res[exc.Key] = new GoogleEntry(cal.CalId, exc.Key.Key, e, GetEventTime(e.OriginalStartTime ?? e.Start), false, canceled);
            }
            return res;
        }

        /// <summary>
        /// The events of one calendar changed since its last sync (the whole calendar the first
        /// time, or after a whole sync): series, their exceptions and deleted ones. The calendar's
        /// SyncToken becomes the one for the next run; events whose last change is our own write
        /// (the index's Google sync time) are left out of an incremental download.
        /// </summary>
        public static List<Event> FindGoogleEvents(NotesDatabase lotusDb, Settings settings, DocumentsIndex index, UnprocessedCalDocsIndex unprIndex,
            GoogleCalendars calendars, BaseCalendarOne cal, BaseClientService.Initializer initializer, CalendarService service,
            UpdateStatusFunc updateFunc, ProgressInfo info, int calNum, float calCount, AldeMexMain aldeMexMain, CalendarSynchronize calendarSynchronize)
        {
            if (!cal.IsActiveCal || cal.AccessLevel == CalendarAccessRole.freeBusyReader)
                return null;
            string syncToken = cal.SyncToken;
            var events = new List<Event>();
            string nextSyncToken;
            try
            {
                nextSyncToken = ListEvents(service, cal, syncToken, events, aldeMexMain);
            }
            catch (GoogleApiException e)
            {
                if (syncToken == null || e.HttpStatusCode != HttpStatusCode.Gone)
                    throw;
                _log.InfoFormat("The sync token of calendar {0} has expired; reading the whole calendar.", cal.CalName);
                syncToken = null;
                events.Clear();
                nextSyncToken = ListEvents(service, cal, null, events, aldeMexMain);
            }
            cal.SyncToken = nextSyncToken;
            cal.CalBatch.Remember(events);

            var res = new List<Event>();
            foreach (var e in events)
            {
                DateTime written;
                if (syncToken != null && e.Updated.HasValue && index.GoogleSyncTimes.TryGetValue(e.Id, out written)
                    && e.Updated.Value.ToUniversalTime() == written)
                    continue;
                res.Add(e);
            }
            _log.DebugFormat("Calendar {0}: {1} changed events ({2} read)", cal.CalName, res.Count, events.Count);
            if (updateFunc != null)
                updateFunc(OperationType.CalGetGoogleDocs, (calNum + 1) / Math.Max(1f, calCount), info);
            return res;
        }

        private static string ListEvents(CalendarService service, BaseCalendarOne cal, string syncToken, List<Event> events, AldeMexMain aldeMexMain)
        {
            string pageToken = null;
            while (true)
            {
                if (aldeMexMain != null && aldeMexMain.IsStopped)
                    throw new CancelException();
                var request = service.Events.List(cal.CalId);
                request.ShowDeleted = true;
                request.SingleEvents = false;
                request.MaxResults = PageSize;
                request.PageToken = pageToken;
                request.SyncToken = syncToken;
                var page = request.Execute();
                if (page.Items != null)
                    events.AddRange(page.Items);
                if (string.IsNullOrEmpty(page.NextPageToken))
                    return page.NextSyncToken;
                pageToken = page.NextPageToken;
            }
        }

        #endregion
    }
}
