using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Google.Apis.Calendar.v3;
using Google.Apis.Services;
using log4net;
using ValbeRix.Domino;

namespace ValbeRix
{
    /// <summary>
    /// Time zones of the three sides: Google names zones by IANA id ("Europe/Berlin"), Notes by a
    /// rule string ("Z=-1 DO=1 DL=3 -1 1 10 -1 1 ZX=25 ZN=W. Europe": Z is minus the standard
    /// offset in hours, DO whether daylight saving is observed, DL its start and end as month,
    /// week (-1 = last) and weekday (1 = Sunday)), and this machine keeps local times. A null or
    /// empty zone always means the local zone.
    /// </summary>
    internal static class TimeZoneHelper
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(TimeZoneHelper));

        /// <summary>Windows id - IANA id of common zones (for machines whose ids are not IANA ids).</summary>
        private static readonly string[,] WindowsZones =
        {
            { "GMT Standard Time", "Europe/London" }, { "W. Europe Standard Time", "Europe/Berlin" },
            { "Romance Standard Time", "Europe/Paris" }, { "Central Europe Standard Time", "Europe/Prague" },
            { "Central European Standard Time", "Europe/Warsaw" }, { "GTB Standard Time", "Europe/Bucharest" },
            { "FLE Standard Time", "Europe/Kiev" }, { "E. Europe Standard Time", "Europe/Chisinau" },
            { "Russian Standard Time", "Europe/Moscow" }, { "Eastern Standard Time", "America/New_York" },
            { "Central Standard Time", "America/Chicago" }, { "Mountain Standard Time", "America/Denver" },
            { "Pacific Standard Time", "America/Los_Angeles" }, { "China Standard Time", "Asia/Shanghai" },
            { "Tokyo Standard Time", "Asia/Tokyo" }, { "India Standard Time", "Asia/Kolkata" },
            { "AUS Eastern Standard Time", "Australia/Sydney" }, { "UTC", "UTC" },
        };

        private static readonly object _lock = new object();
        private static readonly Dictionary<string, TimeZoneInfo> _zones = new Dictionary<string, TimeZoneInfo>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, string> _byLotus = new Dictionary<string, string>();
        private static List<string> _googleTimeZones;
        private static string _lotusTimeZone;

        /// <summary>
        /// The zones of the Google account: [0] is the account's own zone (its calendar settings),
        /// then the zones of its calendars. Filled by Init; the local zone until then.
        /// </summary>
        public static List<string> GoogleTimeZones
        {
            get
            {
                lock (_lock)
                    return _googleTimeZones ?? new List<string> { LocalTimeZoneLikeGoogle };
            }
        }

        /// <summary>The local zone by its IANA id ("UTC" when it has none).</summary>
        public static string LocalTimeZoneLikeGoogle
        {
            get { return IanaId(TimeZoneInfo.Local); }
        }

        /// <summary>The local zone as Notes writes it (the Notes session's own when signed in).</summary>
        public static string LotusTimeZone
        {
            get
            {
                lock (_lock)
                {
                    if (_lotusTimeZone == null)
                        _lotusTimeZone = SessionTimeZone() ?? GetLotusTimeZone(LocalTimeZoneLikeGoogle, DateTime.Now);
                    return _lotusTimeZone;
                }
            }
        }

        /// <summary>
        /// Reads the zones of the Google account (and of the given calendars, null from the parts
        /// that have none) and gives the Google clock at the start of this run, in UTC; the clock
        /// is also kept in settings.GoogleServerDate for the trial check.
        /// </summary>
        public static void Init(BaseClientService.Initializer initializer, CalendarService service, List<BaseCalendarOne> calendars,
            Settings settings, out DateTime currMinGoogleTime)
        {
            var zones = new List<string>();
            try
            {
                var setting = service.Settings.Get("timezone").Execute();
                if (setting != null && FindZone(setting.Value) != null)
                    zones.Add(setting.Value);
            }
            catch (Exception e)
            {
                _log.WarnFormat("The time zone of the Google account can't be read, the local zone is used: {0}", e.Message);
            }
            if (calendars != null)
            {
                foreach (var cal in calendars)
                {
                    if (cal != null && !string.IsNullOrEmpty(cal.TimeZone) && !zones.Contains(cal.TimeZone))
                        zones.Add(cal.TimeZone);
                }
            }
            if (zones.Count == 0)
                zones.Add(LocalTimeZoneLikeGoogle);
            lock (_lock)
            {
                _googleTimeZones = zones;
                _lotusTimeZone = null;
            }
            currMinGoogleTime = DateTime.UtcNow;
            if (settings != null)
                settings.GoogleServerDate = currMinGoogleTime;
            _log.DebugFormat("Google time zones: {0}; Notes zone: {1}", string.Join(", ", zones.ToArray()), LotusTimeZone);
        }

        /// <summary>
        /// The wall time <paramref name="dt"/> of zone <paramref name="fromTz"/> (a UTC-kind value
        /// always counts as UTC) as wall time of <paramref name="toTz"/>. The result is of local
        /// kind for the local zone, UTC kind for UTC, else unspecified. Zones are IANA ids, "UTC",
        /// Windows ids or Notes zone strings.
        /// </summary>
        public static DateTime ConvertZone(DateTime dt, string fromTz, string toTz = null, bool isLotus = false, string tag = null)
        {
            if (dt == DateTime.MinValue || dt == DateTime.MaxValue)
                return dt;
            TimeZoneInfo from = dt.Kind == DateTimeKind.Utc ? TimeZoneInfo.Utc : FindZoneOrLocal(fromTz, tag);
            TimeZoneInfo to = FindZoneOrLocal(toTz, tag);
            DateTime utc = ToUtc(DateTime.SpecifyKind(dt, DateTimeKind.Unspecified), from);
            DateTime res = TimeZoneInfo.ConvertTimeFromUtc(utc, to);
            if (to == TimeZoneInfo.Utc)
                return DateTime.SpecifyKind(res, DateTimeKind.Utc);
            return DateTime.SpecifyKind(res, IsLocal(to) ? DateTimeKind.Local : DateTimeKind.Unspecified);
        }

        /// <summary>ConvertZone for each date.</summary>
        public static List<DateTime> ConvertZoneList(IEnumerable<DateTime> dates, string fromTimeZone = null, string eventTimeZone = null,
            bool isLotus = true, string tag = null)
        {
            var res = new List<DateTime>();
            if (dates == null)
                return res;
            foreach (var date in dates)
                res.Add(ConvertZone(date, fromTimeZone, eventTimeZone, isLotus, tag));
            return res;
        }

        /// <summary>
        /// The IANA zone a Notes zone string stands for at <paramref name="at"/>: a zone with the
        /// same standard offset and daylight saving dates, the local zone first; the local zone
        /// when the string can't be read.
        /// </summary>
        public static string GetGoogleTimeZoneByLotus(string lotusTz, DateTime at)
        {
            if (string.IsNullOrEmpty(lotusTz))
                return LocalTimeZoneLikeGoogle;
            string key = lotusTz + "|" + at.Year.ToString(CultureInfo.InvariantCulture);
            lock (_lock)
            {
                string known;
                if (_byLotus.TryGetValue(key, out known))
                    return known;
            }
            string res = null;
            TimeSpan offset;
            if (TryReadLotusOffset(lotusTz, out offset))
            {
                string rules = LotusRules(lotusTz);
                var candidates = new List<string> { LocalTimeZoneLikeGoogle };
                for (int i = 0; i < WindowsZones.GetLength(0); i++)
                    candidates.Add(WindowsZones[i, 1]);
                candidates.AddRange(TimeZoneInfo.GetSystemTimeZones().Select(z => z.Id).Where(id => id.Contains("/")).OrderBy(id => id, StringComparer.Ordinal));
                foreach (var id in candidates)
                {
                    var zone = FindZone(id);
                    if (zone != null && zone.BaseUtcOffset == offset && LotusRules(GetLotusTimeZone(zone, at)) == rules)
                    {
                        res = IanaId(zone);
                        break;
                    }
                }
            }
            if (res == null)
            {
                _log.WarnFormat("No time zone fits the Notes zone \"{0}\"; the local zone is used.", lotusTz);
                res = LocalTimeZoneLikeGoogle;
            }
            lock (_lock)
                _byLotus[key] = res;
            return res;
        }

        /// <summary>The Notes zone string of a Google (IANA) zone, with its rules of the year of <paramref name="at"/>.</summary>
        public static string GetLotusTimeZone(string googleTz, DateTime at)
        {
            return GetLotusTimeZone(FindZoneOrLocal(googleTz, "Lotus zone"), at);
        }

        private static string GetLotusTimeZone(TimeZoneInfo tz, DateTime at)
        {
            var sb = new StringBuilder();
            int quarters = (int)Math.Round(tz.BaseUtcOffset.TotalMinutes / 15.0);
            int sign = quarters > 0 ? -1 : 1;
            int q = Math.Abs(quarters);
            int z = q % 4 == 0 ? q / 4 : (q / 4) * 10 + q % 4;
            sb.Append("Z=").Append((sign * z).ToString(CultureInfo.InvariantCulture));
            // The daylight saving changes of that year, found day by day (whatever shape the
            // runtime gives the zone's adjustment rules).
            DateTime? dstStart = null, dstEnd = null;
            if (tz.SupportsDaylightSavingTime)
            {
                int year = at.Year < 2 || at.Year > 9998 ? DateTime.Today.Year : at.Year;
                bool prev = tz.IsDaylightSavingTime(new DateTime(year - 1, 12, 31, 12, 0, 0));
                for (var d = new DateTime(year, 1, 1, 12, 0, 0); d.Year == year; d = d.AddDays(1))
                {
                    bool now = tz.IsDaylightSavingTime(d);
                    if (now && !prev && dstStart == null) dstStart = d.Date;
                    if (!now && prev && dstEnd == null) dstEnd = d.Date;
                    prev = now;
                }
            }
            if (dstStart == null || dstEnd == null)
                sb.Append(" DO=0");
            else
                sb.Append(" DO=1 DL=").Append(Transition(dstStart.Value)).Append(' ').Append(Transition(dstEnd.Value));
            sb.Append(" ZN=").Append(tz.StandardName);
            return sb.ToString();
        }

        /// <summary>"month week weekday": week -1 = the last one of the month, weekday 1 = Sunday.</summary>
        private static string Transition(DateTime d)
        {
            int week = d.Day + 7 > DateTime.DaysInMonth(d.Year, d.Month) ? -1 : (d.Day - 1) / 7 + 1;
            int dow = (int)d.DayOfWeek + 1;
            return d.Month.ToString(CultureInfo.InvariantCulture) + " " + week.ToString(CultureInfo.InvariantCulture) + " " + dow.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The DO and DL parts of a Notes zone string ("DO=0" without daylight saving).</summary>
        private static string LotusRules(string lotusTz)
        {
            string observes = Field(lotusTz, "DO");
            if (observes != "1")
                return "DO=0";
            return "DO=1 DL=" + string.Join(" ", (Field(lotusTz, "DL") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>Minus Z: Z=-1 is UTC+1; |Z| over 14 is hours and quarters (Z=-52 is UTC+5:30).</summary>
        private static bool TryReadLotusOffset(string lotusTz, out TimeSpan offset)
        {
            offset = TimeSpan.Zero;
            int z;
            if (!int.TryParse(Field(lotusTz, "Z"), NumberStyles.Integer, CultureInfo.InvariantCulture, out z))
                return false;
            int abs = Math.Abs(z);
            double hours = abs <= 14 ? abs : abs / 10 + (abs % 10) * 0.25;
            offset = TimeSpan.FromHours(z > 0 ? -hours : hours);
            return true;
        }

        /// <summary>The value of "NAME=" in a Notes zone string: the text up to the next "X=".</summary>
        private static string Field(string lotusTz, string name)
        {
            var parts = (lotusTz ?? "").Split(' ');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!parts[i].StartsWith(name + "=", StringComparison.Ordinal))
                    continue;
                var sb = new StringBuilder(parts[i].Substring(name.Length + 1));
                for (int k = i + 1; k < parts.Length && parts[k].IndexOf('=') < 0; k++)
                    sb.Append(' ').Append(parts[k]);
                return sb.ToString();
            }
            return null;
        }

        /// <summary>The zone of an id, or the local zone (logged) when it is unknown.</summary>
        private static TimeZoneInfo FindZoneOrLocal(string id, string tag)
        {
            if (string.IsNullOrEmpty(id))
                return TimeZoneInfo.Local;
            var zone = FindZone(id);
            if (zone != null)
                return zone;
            _log.WarnFormat("Unknown time zone \"{0}\" ({1}); the local zone is used.", id, tag);
            return TimeZoneInfo.Local;
        }

        /// <summary>The zone of an IANA id, Windows id, "UTC" or Notes zone string; null when unknown.</summary>
        internal static TimeZoneInfo FindZone(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            if (id.StartsWith("Z=", StringComparison.Ordinal))
                return FindZone(GetGoogleTimeZoneByLotus(id, DateTime.Now));
            lock (_lock)
            {
                TimeZoneInfo zone;
                if (_zones.TryGetValue(id, out zone))
                    return zone;
                if (id == "UTC" || id == "Etc/UTC" || id == "GMT" || id == "Z")
                    zone = TimeZoneInfo.Utc;
                else if (id == TimeZoneInfo.Local.Id || id == TimeZoneInfo.Local.StandardName)
                    zone = TimeZoneInfo.Local;
                else
                    zone = TryFind(id);
                for (int i = 0; zone == null && i < WindowsZones.GetLength(0); i++)
                {
                    if (WindowsZones[i, 0] == id)
                        zone = TryFind(WindowsZones[i, 1]);
                    else if (WindowsZones[i, 1] == id)
                        zone = TryFind(WindowsZones[i, 0]);
                }
                if (zone != null)
                    _zones[id] = zone;
                return zone;
            }
        }

        private static TimeZoneInfo TryFind(string id)
        {
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(id);
            }
            catch (TimeZoneNotFoundException)
            {
            }
            catch (InvalidTimeZoneException)
            {
            }
            return null;
        }

        /// <summary>The IANA id of a zone ("UTC" for UTC and unknown ones).</summary>
        private static string IanaId(TimeZoneInfo zone)
        {
            string id = zone.Id;
            if (zone == TimeZoneInfo.Utc || id == "Etc/UTC" || id == "Etc/GMT" || id == "GMT" || id == "UTC" || id == "Universal" || id == "Zulu")
                return "UTC";
            if (id.Contains("/"))
                return id;
            for (int i = 0; i < WindowsZones.GetLength(0); i++)
            {
                if (WindowsZones[i, 0] == id)
                    return WindowsZones[i, 1];
            }
            return "UTC";
        }

        private static bool IsLocal(TimeZoneInfo zone)
        {
            return zone == TimeZoneInfo.Local || zone.Id == TimeZoneInfo.Local.Id;
        }

        /// <summary>UTC of a wall time; a time in the spring gap counts as the hour after it.</summary>
        private static DateTime ToUtc(DateTime wall, TimeZoneInfo zone)
        {
            if (zone.IsInvalidTime(wall))
                wall = wall.AddHours(1);
            return TimeZoneInfo.ConvertTimeToUtc(wall, zone);
        }

        /// <summary>The Notes session's own zone (@GetCurrentTimeZone); null without a session.</summary>
        private static string SessionTimeZone()
        {
            try
            {
                var session = NotesSession.Current;
                if (session == null)
                    return null;
                var res = session.Evaluate("@GetCurrentTimeZone", null) as Array;
                return res != null && res.Length > 0 && res.GetValue(0) != null ? res.GetValue(0).ToString() : null;
            }
            catch (Exception e)
            {
                _log.Debug("The Notes time zone can't be read", e);
                return null;
            }
        }
    }
}
