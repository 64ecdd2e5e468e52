// Part of the stand-in for the Google Calendar servers: an account's calendars and events on disk.
// Layout, under %GOOGLE_DATA% (default: ~/GoogleData):
//   <account>/calendar/clock.txt                         last server time handed out (UTC ticks)
//   <account>/calendar/calendars/<calendar id>/calendar.json   the calendar and its list entry
//   <account>/calendar/calendars/<calendar id>/events/<event id>.json   one event (cancelled ones stay)
// Nothing is cached between calls, so every service, in this process or another, sees the same data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Requests;
using Newtonsoft.Json;

namespace Google.Apis.Calendar.v3.Server
{
    /// <summary>A calendar as kept on disk: its own properties and the account's list entry.</summary>
    internal sealed class StoredCalendar
    {
        [JsonProperty("id")] public string Id;
        [JsonProperty("summary")] public string Summary;
        [JsonProperty("summaryOverride")] public string SummaryOverride;
        [JsonProperty("description")] public string Description;
        [JsonProperty("location")] public string Location;
        [JsonProperty("timeZone")] public string TimeZone;
        [JsonProperty("accessRole")] public string AccessRole;
        [JsonProperty("primary")] public bool Primary;
        [JsonProperty("hidden")] public bool Hidden;
        [JsonProperty("created")] public DateTime Created;
        [JsonIgnore] public string Folder;

        public bool CanWrite
        {
            get { return AccessRole == "owner" || AccessRole == "writer"; }
        }
    }

    /// <summary>Disk store of one account's calendars; every member runs under one process-wide lock.</summary>
    internal sealed class CalendarStore
    {
        internal const string ServiceName = "calendar";
        internal static readonly object Sync = new object();
        internal static readonly JsonSerializerSettings Json = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.Indented,
        };

        public CalendarStore(string account)
        {
            Account = string.IsNullOrWhiteSpace(account) ? "default" : account.Trim().ToLowerInvariant();
        }

        /// <summary>The account (e-mail, lower case), also the id of its primary calendar.</summary>
        public string Account { get; }

        private string Folder
        {
            get
            {
                var name = Account;
                foreach (var c in Path.GetInvalidFileNameChars())
                    name = name.Replace(c, '_');
                return Path.Combine(GoogleStandIns.GoogleData.Root(), name, "calendar");
            }
        }

        private string CalendarsFolder
        {
            get { return Path.Combine(Folder, "calendars"); }
        }

        /// <summary>Next server time (UTC, whole milliseconds), later than every one before.</summary>
        public DateTime NextTime()
        {
            var file = Path.Combine(Folder, "clock.txt");
            var now = DateTime.UtcNow;
            now = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
            long last;
            if (File.Exists(file) && long.TryParse(File.ReadAllText(file).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out last) && last >= now.Ticks)
                now = new DateTime(last + TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
            Directory.CreateDirectory(Folder);
            File.WriteAllText(file, now.Ticks.ToString(CultureInfo.InvariantCulture));
            return now;
        }

        /// <summary>All calendars of the account; the primary one is made on first use.</summary>
        public List<StoredCalendar> Calendars()
        {
            EnsurePrimary();
            return Directory.GetDirectories(CalendarsFolder)
                .Select(d => Read<StoredCalendar>(Path.Combine(d, "calendar.json")))
                .Where(c => c != null)
                .Select(c => { c.Folder = CalendarFolder(c.Id); return c; })
                .OrderBy(c => c.Primary ? 0 : 1).ThenBy(c => c.SummaryOverride ?? c.Summary, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
        }

        /// <summary>The calendar ("primary" = the account's own); null when the account has none such.</summary>
        public StoredCalendar FindCalendar(string calendarId)
        {
            EnsurePrimary();
            if (string.IsNullOrEmpty(calendarId))
                return null;
            if (calendarId == "primary")
                calendarId = Account;
            var calendar = Read<StoredCalendar>(Path.Combine(CalendarFolder(calendarId), "calendar.json"));
            if (calendar != null)
                calendar.Folder = CalendarFolder(calendar.Id);
            return calendar;
        }

        /// <summary>The calendar, or 404.</summary>
        public StoredCalendar GetCalendar(string calendarId)
        {
            var calendar = FindCalendar(calendarId);
            if (calendar == null)
                throw Error(HttpStatusCode.NotFound, "notFound", "Not Found");
            return calendar;
        }

        /// <summary>The calendar if the account may change its events; 404 or 403 otherwise.</summary>
        public StoredCalendar GetWritableCalendar(string calendarId)
        {
            var calendar = GetCalendar(calendarId);
            if (!calendar.CanWrite)
                throw Error(HttpStatusCode.Forbidden, "requiredAccessLevel", "You need to have writer access to this calendar.");
            return calendar;
        }

        public void SaveCalendar(StoredCalendar calendar)
        {
            calendar.Folder = CalendarFolder(calendar.Id);
            Write(Path.Combine(calendar.Folder, "calendar.json"), calendar);
        }

        public void DeleteCalendar(StoredCalendar calendar)
        {
            Directory.Delete(calendar.Folder, true);
        }

        public List<Event> Events(StoredCalendar calendar)
        {
            var folder = Path.Combine(calendar.Folder, "events");
            if (!Directory.Exists(folder))
                return new List<Event>();
            return Directory.GetFiles(folder, "*.json").Select(Read<Event>).Where(e => e != null)
                .OrderBy(e => e.Created).ThenBy(e => e.Id, StringComparer.Ordinal).ToList();
        }

        /// <summary>The stored event; null when there is none.</summary>
        public Event FindEvent(StoredCalendar calendar, string eventId)
        {
            if (string.IsNullOrEmpty(eventId) || eventId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return null;
            return Read<Event>(Path.Combine(calendar.Folder, "events", eventId + ".json"));
        }

        public void SaveEvent(StoredCalendar calendar, Event item)
        {
            Write(Path.Combine(calendar.Folder, "events", item.Id + ".json"), item);
        }

        private void EnsurePrimary()
        {
            var folder = CalendarFolder(Account);
            if (File.Exists(Path.Combine(folder, "calendar.json")))
                return;
            SaveCalendar(new StoredCalendar
            {
                Id = Account,
                Summary = Account,
                TimeZone = Zones.LocalId(),
                AccessRole = "owner",
                Primary = true,
                Created = NextTime(),
            });
        }

        private string CalendarFolder(string calendarId)
        {
            var name = new StringBuilder();
            foreach (var c in calendarId)
            {
                if ((c < 128 && char.IsLetterOrDigit(c)) || c == '@' || c == '.' || c == '-' || c == '_')
                    name.Append(c);
                else
                    name.Append('%').Append(((int)c).ToString("X2"));
            }
            return Path.Combine(CalendarsFolder, name.ToString());
        }

        private static T Read<T>(string file) where T : class
        {
            return File.Exists(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(file, Encoding.UTF8), Json) : null;
        }

        private static void Write(string file, object value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var temp = file + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(value, Json), Encoding.UTF8);
            if (File.Exists(file))
                File.Delete(file);
            File.Move(temp, file);
        }

        /// <summary>A new id: 26 characters of lower-case base32hex (0-9, a-v).</summary>
        public static string NewId()
        {
            var data = new byte[17];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(data);
            var id = new StringBuilder();
            for (int bit = 0; id.Length < 26; bit += 5)
            {
                int value = ((data[bit / 8] << 8) | data[bit / 8 + 1]) >> (11 - bit % 8) & 31;
                id.Append("0123456789abcdefghijklmnopqrstuv"[value]);
            }
            return id.ToString();
        }

        /// <summary>The error the Calendar API answers with.</summary>
        public static GoogleApiException Error(HttpStatusCode status, string reason, string message)
        {
            return new GoogleApiException(ServiceName, message)
            {
                HttpStatusCode = status,
                Error = new RequestError
                {
                    Code = (int)status,
                    Message = message,
                    Errors = new List<SingleError> { new SingleError { Domain = "global", Reason = reason, Message = message } },
                },
            };
        }
    }
}
