// Part of the stand-in for the Google Calendar servers: time zones by IANA name and the expansion
// of recurring events (RFC 5545 RRULE with FREQ DAILY/WEEKLY/MONTHLY/YEARLY, INTERVAL, COUNT,
// UNTIL, BYDAY, BYMONTHDAY, BYMONTH; RDATE and EXDATE), as the server does for Events.Instances.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Google.Apis.Calendar.v3.Server
{
    /// <summary>Time zones named by IANA id, as the Calendar API names them.</summary>
    internal static class Zones
    {
        /// <summary>Windows id - IANA id of common zones (for Windows, where ids are not IANA).</summary>
        private static readonly string[,] Table =
        {
            { "UTC", "UTC" }, { "GMT Standard Time", "Europe/London" }, { "W. Europe Standard Time", "Europe/Berlin" },
            { "Romance Standard Time", "Europe/Paris" }, { "Central Europe Standard Time", "Europe/Prague" },
            { "Central European Standard Time", "Europe/Warsaw" }, { "GTB Standard Time", "Europe/Bucharest" },
            { "FLE Standard Time", "Europe/Kiev" }, { "E. Europe Standard Time", "Europe/Chisinau" },
            { "Russian Standard Time", "Europe/Moscow" }, { "Eastern Standard Time", "America/New_York" },
            { "Central Standard Time", "America/Chicago" }, { "Mountain Standard Time", "America/Denver" },
            { "Pacific Standard Time", "America/Los_Angeles" }, { "China Standard Time", "Asia/Shanghai" },
            { "Tokyo Standard Time", "Asia/Tokyo" }, { "India Standard Time", "Asia/Kolkata" },
            { "AUS Eastern Standard Time", "Australia/Sydney" },
        };

        private static readonly Dictionary<string, TimeZoneInfo> Cache = new Dictionary<string, TimeZoneInfo>(StringComparer.OrdinalIgnoreCase);

        /// <summary>IANA id of this machine's zone; "UTC" when it has none.</summary>
        public static string LocalId()
        {
            var id = TimeZoneInfo.Local.Id;
            if (id == "Etc/UTC" || id == "Etc/GMT" || id == "GMT" || id == "Universal" || id == "Zulu")
                return "UTC";
            if (id.Contains("/") && Find(id) != null)
                return id;
            for (int i = 0; i < Table.GetLength(0); i++)
                if (Table[i, 0] == id)
                    return Table[i, 1];
            return "UTC";
        }

        /// <summary>The zone of an IANA id; null when unknown.</summary>
        public static TimeZoneInfo Find(string ianaId)
        {
            if (string.IsNullOrEmpty(ianaId))
                return null;
            lock (Cache)
            {
                TimeZoneInfo zone;
                if (Cache.TryGetValue(ianaId, out zone))
                    return zone;
                if (ianaId == "UTC" || ianaId == "Etc/UTC" || ianaId == "GMT")
                    zone = TimeZoneInfo.Utc;
                else
                    zone = TryFind(ianaId);
                for (int i = 0; zone == null && i < Table.GetLength(0); i++)
                    if (Table[i, 1] == ianaId)
                        zone = TryFind(Table[i, 0]);
                Cache[ianaId] = zone;
                return zone;
            }
        }

        private static TimeZoneInfo TryFind(string id)
        {
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(id);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>UTC of a wall time of the zone; a time in a daylight-saving gap moves forward.</summary>
        public static DateTime ToUtc(DateTime wall, TimeZoneInfo zone)
        {
            wall = DateTime.SpecifyKind(wall, DateTimeKind.Unspecified);
            if (zone.IsInvalidTime(wall))
                wall = wall.AddHours(1);
            return TimeZoneInfo.ConvertTimeToUtc(wall, zone);
        }

        public static DateTime ToWall(DateTime utc, TimeZoneInfo zone)
        {
            return DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), zone), DateTimeKind.Unspecified);
        }
    }

    /// <summary>Occurrences of a recurring event, in wall time of the event's zone.</summary>
    internal static class RecurrenceRule
    {
        private static readonly string[] Days = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };

        /// <summary>Throws FormatException when a line is not a rule, date list or exclusion list this server knows.</summary>
        public static void Validate(IList<string> lines)
        {
            foreach (var line in lines)
            {
                if (line == null || !(line.StartsWith("RRULE:") || line.StartsWith("RDATE") || line.StartsWith("EXDATE")))
                    throw new FormatException("Invalid recurrence line: " + line);
                if (line.StartsWith("RRULE:"))
                    new Rule(line.Substring(6));
            }
        }

        /// <summary>
        /// Starts of the occurrences in order: the first start (always the first occurrence),
        /// those of the rules and RDATEs, less the EXDATEs, up to <paramref name="limit"/>
        /// (inclusive) and at most <paramref name="max"/>.
        /// </summary>
        /// <param name="start">first start as wall time (the date, for all-day events)</param>
        public static List<DateTime> Expand(IList<string> lines, DateTime start, bool allDay, TimeZoneInfo zone, DateTime limit, int max)
        {
            var result = new SortedSet<DateTime> { start };
            var exTimes = new HashSet<DateTime>();
            var exDates = new HashSet<DateTime>();
            foreach (var line in lines ?? new string[0])
            {
                if (line.StartsWith("RRULE:"))
                {
                    foreach (var time in new Rule(line.Substring(6)).Occurrences(start, allDay, zone, limit, max))
                        result.Add(time);
                }
                else if (line.StartsWith("RDATE") || line.StartsWith("EXDATE"))
                {
                    int colon = line.IndexOf(':');
                    var head = line.Substring(0, colon).Split(';');
                    var tzid = head.Where(p => p.StartsWith("TZID=")).Select(p => p.Substring(5)).FirstOrDefault();
                    foreach (var value in line.Substring(colon + 1).Split(','))
                    {
                        bool dateOnly;
                        var time = ParseValue(value.Trim(), tzid, allDay, zone, out dateOnly);
                        if (line.StartsWith("RDATE"))
                        {
                            if (dateOnly && !allDay)
                                time = time.Add(start.TimeOfDay);
                            if (time <= limit)
                                result.Add(time);
                        }
                        else if (dateOnly)
                            exDates.Add(time.Date);
                        else
                            exTimes.Add(time);
                    }
                }
            }
            return result.Where(t => !exTimes.Contains(t) && !exDates.Contains(t.Date)).Take(max).ToList();
        }

        /// <summary>A date or date-time value as wall time of the event's zone.</summary>
        internal static DateTime ParseValue(string value, string tzid, bool allDay, TimeZoneInfo zone, out bool dateOnly)
        {
            dateOnly = value.Length == 8;
            if (dateOnly)
                return DateTime.ParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture);
            var time = DateTime.ParseExact(value.TrimEnd('Z'), "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
            if (value.EndsWith("Z"))
                time = Zones.ToWall(time, zone);
            else if (tzid != null && Zones.Find(tzid) != null)
                time = Zones.ToWall(Zones.ToUtc(time, Zones.Find(tzid)), zone);
            return allDay ? time.Date : time;
        }

        private sealed class Rule
        {
            private readonly string _freq;
            private readonly int _interval = 1;
            private readonly int? _count;
            private readonly string _until;
            private readonly List<KeyValuePair<int, DayOfWeek>> _byDay = new List<KeyValuePair<int, DayOfWeek>>();
            private readonly List<int> _byMonthDay = new List<int>();
            private readonly List<int> _byMonth = new List<int>();

            public Rule(string text)
            {
                foreach (var part in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var pair = part.Split('=');
                    if (pair.Length != 2)
                        throw new FormatException("Invalid rule part: " + part);
                    var value = pair[1];
                    switch (pair[0])
                    {
                        case "FREQ": _freq = value; break;
                        case "INTERVAL": _interval = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "COUNT": _count = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "UNTIL": _until = value; break;
                        case "BYMONTHDAY": _byMonthDay.AddRange(value.Split(',').Select(v => int.Parse(v, CultureInfo.InvariantCulture))); break;
                        case "BYMONTH": _byMonth.AddRange(value.Split(',').Select(v => int.Parse(v, CultureInfo.InvariantCulture))); break;
                        case "BYDAY":
                            foreach (var day in value.Split(','))
                            {
                                int index = Array.IndexOf(Days, day.Substring(day.Length - 2));
                                if (index < 0)
                                    throw new FormatException("Invalid day: " + day);
                                var ordinal = day.Length > 2 ? int.Parse(day.Substring(0, day.Length - 2), CultureInfo.InvariantCulture) : 0;
                                _byDay.Add(new KeyValuePair<int, DayOfWeek>(ordinal, (DayOfWeek)index));
                            }
                            break;
                        case "WKST":
                        // WKST and BYSETPOS are accepted but ignored. So
                        // FREQ=MONTHLY;BYDAY=MO,TU,WE,TH,FR;BYSETPOS=-1 gives every weekday of
                        // each month here, whereas RFC 5545 keeps only the last one.
                        case "BYSETPOS":
                            break;
                        default:
                            throw new FormatException("Unsupported rule part: " + part);
                    }
                }
                if (_freq != "DAILY" && _freq != "WEEKLY" && _freq != "MONTHLY" && _freq != "YEARLY")
                    throw new FormatException("Invalid FREQ: " + _freq);
                if (_interval < 1)
                    throw new FormatException("Invalid INTERVAL.");
            }

            public IEnumerable<DateTime> Occurrences(DateTime start, bool allDay, TimeZoneInfo zone, DateTime limit, int max)
            {
                DateTime? until = null;
                if (_until != null)
                {
                    bool dateOnly;
                    until = ParseValue(_until, null, allDay, zone, out dateOnly);
                    if (dateOnly && !allDay)
                        until = until.Value.AddDays(1).AddTicks(-1);
                }
                int produced = 1; // the first start counts as the first occurrence
                for (int period = 0; period < 100000; period++)
                {
                    DateTime first;
                    var dates = Dates(start, period, out first);
                    if (first > limit)
                        yield break;
                    foreach (var date in dates.Where(d => _byMonth.Count == 0 || _byMonth.Contains(d.Month)).OrderBy(d => d))
                    {
                        var time = date.Add(start.TimeOfDay);
                        if (time <= start)
                            continue;
                        if ((until.HasValue && time > until.Value) || (_count.HasValue && produced >= _count.Value) || time > limit || produced >= max)
                            yield break;
                        produced++;
                        yield return time;
                    }
                }
            }

            /// <summary>The dates of one period (day, week, month or year) of the rule.</summary>
            private IEnumerable<DateTime> Dates(DateTime start, int period, out DateTime first)
            {
                var day = start.Date;
                switch (_freq)
                {
                    case "DAILY":
                        first = day.AddDays((double)period * _interval);
                        return Matches(first) ? new[] { first } : new DateTime[0];
                    case "WEEKLY":
                        // Weeks always begin on Monday, which is RFC 5545's default week start,
                        // because WKST is ignored. With INTERVAL above 1 and WKST=SU, this can
                        // pick other weeks than RFC 5545 would.
                        first = day.AddDays(-(((int)day.DayOfWeek + 6) % 7)).AddDays(7.0 * period * _interval);
                        var weekStart = first;
                        var weekDays = _byDay.Count > 0 ? _byDay.Select(d => d.Value).ToList() : new List<DayOfWeek> { day.DayOfWeek };
                        return Enumerable.Range(0, 7).Select(i => weekStart.AddDays(i)).Where(d => weekDays.Contains(d.DayOfWeek)).ToList();
                    case "MONTHLY":
                        first = new DateTime(day.Year, day.Month, 1).AddMonths(period * _interval);
                        return InMonth(first, day.Day);
                    default:
                        first = new DateTime(day.Year, 1, 1).AddYears(period * _interval);
                        var yearStart = first;
                        // Without BYMONTH, a yearly rule looks only at the start's month, so a
                        // BYDAY ordinal counts within that month. RFC 5545 applies BYDAY across
                        // the whole year: FREQ=YEARLY;BYDAY=20MO means the 20th Monday of the year
                        // there, but matches nothing here.
                        var months = _byMonth.Count > 0 ? _byMonth : new List<int> { day.Month };
                        return months.SelectMany(m => InMonth(yearStart.AddMonths(m - 1), day.Day)).ToList();
                }
            }

            /// <summary>Days of a month by BYMONTHDAY and/or BYDAY; else the start's day of month.</summary>
            private List<DateTime> InMonth(DateTime month, int startDay)
            {
                int length = DateTime.DaysInMonth(month.Year, month.Month);
                var all = Enumerable.Range(0, length).Select(i => month.AddDays(i)).ToList();
                if (_byMonthDay.Count == 0 && _byDay.Count == 0)
                    return all.Where(d => d.Day == startDay).ToList();
                return all.Where(Matches).ToList();
            }

            /// <summary>True when a date fits BYMONTHDAY and BYDAY (an ordinal counts within the month).</summary>
            private bool Matches(DateTime date)
            {
                int length = DateTime.DaysInMonth(date.Year, date.Month);
                if (_byMonthDay.Count > 0 && !_byMonthDay.Any(d => d == date.Day || d == date.Day - length - 1))
                    return false;
                if (_byDay.Count == 0)
                    return true;
                int fromStart = (date.Day - 1) / 7 + 1;
                int fromEnd = -((length - date.Day) / 7 + 1);
                return _byDay.Any(d => d.Value == date.DayOfWeek && (d.Key == 0 || d.Key == fromStart || d.Key == fromEnd));
            }
        }
    }
}
