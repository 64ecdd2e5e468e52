/*
 * Turns the Recurrence lines of a Google event into the base recurrence fields: unit, interval,
 * week days, month days, custom and excluded dates, and end time. The constructor takes the zone
 * and the all-day flag from the event's start, converts the start into that zone, then passes each
 * RRULE to ReadRule and each RDATE or EXDATE line to ReadDates; ReadUntil and ReadDates turn the
 * iCalendar date forms into wall times of that zone. A COUNT becomes an end time by computing the
 * repeat dates from the start and taking the last one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Google.Apis.Calendar.v3.Data;
using ValbeRix.Calendar.Google.Utils;

namespace ValbeRix
{
    /// <summary>
    /// The repeat rule of a Google event, read from its RRULE (FREQ, INTERVAL, BYDAY, BYMONTHDAY,
    /// UNTIL, COUNT), RDATE and EXDATE lines, the reverse of GoogleDocCreator. Dates are wall
    /// times of the event's start zone.
    /// </summary>
    internal class GoogleDocumentRecurrence : BaseDocumentRecurrence
    {
        /// <summary>
        /// The order follows DayOfWeek's numbering with Sunday at 0, so a code's index casts
        /// straight to DayOfWeek.
        /// </summary>
        private static readonly string[] DayNames = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };

        public GoogleDocumentRecurrence(BaseVisitable parent, Event e)
            : base(parent)
        {
            // Without an event or a start nothing is set, not even the zone.
            if (e == null || e.Start == null)
                return;
            _recurTimeZone = e.Start.TimeZone;
            // An all-day event has a Date in its start instead of a time.
            _isAllDay = e.Start.Date != null;
            // Zone and all-day flag are kept even for an event without recurrence lines.
            if (e.Recurrence == null)
                return;
            DateTime start = GoogleCalendarHelper.GetEventTime(e.Start);
            // All-day starts are dates and are not converted between zones.
            if (!_isAllDay)
                start = TimeZoneHelper.ConvertZone(start, null, _recurTimeZone, false, "Recurrence start");
            int count = 0;
            foreach (string line in e.Recurrence)
            {
                if (string.IsNullOrEmpty(line))
                    continue;
                // The text before the first colon is the name with any parameters, such as
                // EXDATE;TZID=zone, and the rest holds the values; a line without a colon is
                // ignored.
                int colon = line.IndexOf(':');
                if (colon < 0)
                    continue;
                string name = line.Substring(0, colon).ToUpperInvariant();
                string value = line.Substring(colon + 1);
                // Each RRULE overwrites count, so only the last rule's COUNT is used.
                if (name == "RRULE")
                    count = ReadRule(value, start);
                else if (name.StartsWith("RDATE", StringComparison.Ordinal))
                {
                    // Custom dates are keyed by the date itself, so a date listed twice is kept
                    // once.
                    foreach (var d in ReadDates(name, value))
                        _customDates[d] = d;
                    // An RDATE makes the rule custom and, when no interval is set yet, gives
                    // interval 1 so it counts as repeating.
                    _unit = RepeatUnit.Custom;
                    if (_interval <= 0)
                        _interval = 1;
                }
                else if (name.StartsWith("EXDATE", StringComparison.Ordinal))
                    _excludeDates.AddRange(ReadDates(name, value));
            }
            // Without a COUNT, or with interval 0 from an unknown FREQ, the end time stays as
            // UNTIL set it; otherwise it becomes the last date GetRepeatDates returns for that
            // count.
            if (count > 0 && _interval > 0)
            {
                var dates = RepeatsComputing.GetRepeatDates(start, _unit, _interval, _weeksDays, _daysOfMonth, count);
                if (dates.Length > 0)
                    _untilTime = dates[dates.Length - 1];
            }
        }

        /// <summary>Reads an RRULE; gives its COUNT (0 without one).</summary>
        private int ReadRule(string rule, DateTime start)
        {
            int count = 0;
            // The interval starts at 1 for each rule and keeps that value when INTERVAL is
            // missing, unparsable or not positive.
            _interval = 1;
            string freq = null;
            foreach (string part in rule.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0)
                    continue;
                string key = part.Substring(0, eq).ToUpperInvariant(), value = part.Substring(eq + 1);
                switch (key)
                {
                    case "FREQ":
                        freq = value.ToUpperInvariant();
                        break;
                    case "INTERVAL":
                        int interval;
                        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out interval) && interval > 0)
                            _interval = interval;
                        break;
                    case "COUNT":
                        // An unparsable COUNT leaves count at 0, since TryParse sets it to 0 on
                        // failure, and so is read as no COUNT.
                        int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out count);
                        break;
                    case "UNTIL":
                        _untilTime = ReadUntil(value);
                        break;
                    case "BYDAY":
                        foreach (string day in value.Split(','))
                        {
                            string d = day.Trim().ToUpperInvariant();
                            if (d.Length < 2)
                                continue;
                            // The last two letters give the day and any prefix is an ordinal: 2TU
                            // gives Tuesday with week 2, -1FR Friday with -1, and MO Monday with
                            // 0. Unknown day codes are skipped.
                            int index = Array.IndexOf(DayNames, d.Substring(d.Length - 2));
                            int week;
                            if (index >= 0)
                                _weeksDays.Add(new WeekDay((DayOfWeek)index, d.Length > 2 && int.TryParse(d.Substring(0, d.Length - 2), NumberStyles.Integer, CultureInfo.InvariantCulture, out week) ? week : 0));
                        }
                        break;
                    case "BYMONTHDAY":
                        foreach (string day in value.Split(','))
                        {
                            int d;
                            // Only days 1 to 31 are kept, so negative counts from the month's end
                            // are dropped.
                            if (int.TryParse(day, NumberStyles.Integer, CultureInfo.InvariantCulture, out d) && d >= 1 && d <= 31)
                                _daysOfMonth.Add(d);
                        }
                        break;
                }
            }
            // The unit is chosen after all parts are read, so FREQ may stand anywhere in the rule
            // and the defaults below see every BYDAY and BYMONTHDAY.
            switch (freq)
            {
                case "DAILY":
                    _unit = RepeatUnit.Day;
                    break;
                case "WEEKLY":
                    _unit = RepeatUnit.Week;
                    // A weekly rule without BYDAY repeats on the start's weekday; ordinals are
                    // cleared because a weekly rule uses none.
                    if (_weeksDays.Count == 0)
                        _weeksDays.Add(new WeekDay(start.DayOfWeek));
                    foreach (var d in _weeksDays)
                        d.WeekNumber = 0;
                    break;
                case "MONTHLY":
                    _unit = RepeatUnit.Month;
                    // A monthly rule without BYDAY or BYMONTHDAY repeats on the start's day of the
                    // month.
                    if (_weeksDays.Count == 0 && _daysOfMonth.Count == 0)
                        _daysOfMonth.Add(start.Day);
                    foreach (var d in _weeksDays.Where(d => d.WeekNumber == 0))
                        d.WeekNumber = (start.Day - 1) / 7 + 1;
                    break;
                case "YEARLY":
                    _unit = RepeatUnit.Year;
                    break;
                default:
                    // A missing or unknown FREQ sets interval 0, which keeps the constructor from
                    // turning COUNT into an end time.
                    _interval = 0;
                    break;
            }
            return count;
        }

        /// <summary>An UNTIL value: a date (the whole day), or a UTC time as wall time of the rule's zone.</summary>
        private DateTime ReadUntil(string value)
        {
            DateTime t;
            // A bare date ends at 23:59:59 of that day, so the whole last day counts.
            if (value.Length == 8 && DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
                return t.AddDays(1).AddSeconds(-1);
            // The trailing Z is stripped only for parsing; the check below still looks for it in
            // the original value.
            if (DateTime.TryParseExact(value.TrimEnd('Z', 'z'), "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
            {
                // A time without Z is a floating wall time and is returned as it is.
                if (!value.EndsWith("Z", StringComparison.OrdinalIgnoreCase))
                    return t;
                // For an all-day rule a UTC until becomes the end of its UTC date; for a timed
                // rule it is converted from UTC into the event's start zone.
                return _isAllDay ? t.Date.AddDays(1).AddSeconds(-1) : TimeZoneHelper.ConvertZone(DateTime.SpecifyKind(t, DateTimeKind.Utc), "UTC", _recurTimeZone, false, "Until");
            }
            // An unreadable value gives DateTime.MinValue.
            return DateTime.MinValue;
        }

        /// <summary>The dates of an RDATE or EXDATE line (VALUE=DATE, TZID=zone, or UTC times), as wall times of the rule's zone.</summary>
        private IEnumerable<DateTime> ReadDates(string name, string value)
        {
            string zone = null;
            // Only the TZID parameter is used; a date-only value is told apart by its length of
            // eight characters.
            foreach (string param in name.Split(';').Skip(1))
            {
                if (param.StartsWith("TZID=", StringComparison.OrdinalIgnoreCase))
                    zone = param.Substring(5);
            }
            foreach (string item in value.Split(','))
            {
                string v = item.Trim();
                DateTime t;
                // A bare date is returned as it is, with no zone conversion.
                if (v.Length == 8 && DateTime.TryParseExact(v, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
                    yield return t;
                else if (DateTime.TryParseExact(v.TrimEnd('Z', 'z'), "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
                {
                    // UTC times are converted into the event's zone; times with a TZID are
                    // converted only when that zone differs; floating times are kept.
                    if (v.EndsWith("Z", StringComparison.OrdinalIgnoreCase))
                        yield return TimeZoneHelper.ConvertZone(DateTime.SpecifyKind(t, DateTimeKind.Utc), "UTC", _recurTimeZone, false, "Date");
                    else
                        yield return zone == null || zone == _recurTimeZone ? t : TimeZoneHelper.ConvertZone(t, zone, _recurTimeZone, false, "Date");
                }
            }
        }
    }
}
