/*
 * Reads the repeat rule and the visibility of a Notes calendar entry into the base recurrence and
 * visibility models. The recurrence constructor first records the event zone, the Notes start zone
 * and the all-day flag. It stops there unless Repeats is "1" and instance dates exist. Those dates
 * become sorted, distinct wall times of the event zone (dates only for all-day entries), and the
 * earliest one supplies the default day for weekly and monthly rules. ChangeToCustom can later
 * merge further dates and turn any rule into a plain date list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ValbeRix.Domino;

namespace ValbeRix
{
    /// <summary>
    /// The repeat rule of a Notes calendar entry, read from the items the Notes client (and
    /// LotusDocCreator) writes on the main document: Repeats, RepeatUnit (D, W, MP, MD, YD, C),
    /// RepeatInterval, RepeatAdjust, RepeatUntil or WithoutEnd, RepeatDates and StartTimeZone.
    /// </summary>
    internal class LotusDocumentRecurrence : BaseDocumentRecurrence
    {
        /// <summary>
        /// Stays null when the entry does not repeat or lists no dates; otherwise it is sorted and
        /// distinct, with index 0 the earliest instance.
        /// </summary>
        private List<DateTime> _repeatDates;

        public LotusDocumentRecurrence(BaseVisitable parent, NotesDocument mainDoc, string eventTimeZone)
            : base(parent)
        {
            _recurTimeZone = eventTimeZone;
            if (mainDoc == null)
                return;
            var zone = LotusHelper.GetItemValue<string>(mainDoc, "StartTimeZone", false);
            // Only a non-empty first value is taken, so an empty StartTimeZone leaves the Lotus
            // zone as the base class holds it.
            if (zone != null && !string.IsNullOrEmpty(zone[0]))
                _recurTimeZoneLotus = zone[0];
            string appType = LotusHelper.GetItemValue(mainDoc, "AppointmentType").ToString();
            _isAllDay = appType == "1" || appType == "2";
            if (LotusHelper.GetItemValue(mainDoc, "Repeats").ToString() != "1")
                return;

            // RepeatInstanceDates is used only when RepeatDates is missing.
            var dates = LotusHelper.GetDatesField(mainDoc, "RepeatDates", false) ?? LotusHelper.GetDatesField(mainDoc, "RepeatInstanceDates", false);
            if (dates == null || dates.Count == 0)
                return;
            // All-day dates lose their time of day, and other dates are converted into the event
            // zone. Distinct runs after this, so two stored values that land on the same wall time
            // become one instance.
            _repeatDates = (_isAllDay ? dates.Select(d => d.Date) : TimeZoneHelper.ConvertZoneList(dates, null, eventTimeZone, true, "Repeat dates"))
                .Distinct().OrderBy(d => d).ToList();

            int interval;
            // A non-numeric, zero or negative RepeatInterval falls back to 1.
            _interval = int.TryParse(LotusHelper.GetItemValue(mainDoc, "RepeatInterval").ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out interval) && interval > 0 ? interval : 1;
            var adjust = (LotusHelper.GetItemValue<string>(mainDoc, "RepeatAdjust", false) ?? new List<string>()).Where(a => !string.IsNullOrEmpty(a)).ToList();
            DateTime first = _repeatDates[0];
            switch (LotusHelper.GetItemValue(mainDoc, "RepeatUnit").ToString())
            {
                case "W":
                    _unit = RepeatUnit.Week;
                    foreach (string a in adjust)
                    {
                        int day;
                        // Values outside 0 to 6 are skipped, and the number is cast straight to
                        // DayOfWeek, where 0 is Sunday.
                        if (int.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out day) && day >= 0 && day <= 6)
                            _weeksDays.Add(new WeekDay((DayOfWeek)day));
                    }
                    if (_weeksDays.Count == 0)
                        _weeksDays.Add(new WeekDay(first.DayOfWeek));
                    break;
                case "MP":
                    _unit = RepeatUnit.Month;
                    foreach (string a in adjust)
                    {
                        var parts = a.Split('.');
                        int week, day;
                        // Each value has the form "week.day", so "2.2" gives week 2 and Tuesday;
                        // the week part is not range-checked.
                        if (parts.Length == 2 && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out week)
                            && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out day) && day >= 0 && day <= 6)
                            _weeksDays.Add(new WeekDay((DayOfWeek)day, week));
                    }
                    if (_weeksDays.Count == 0)
                        _weeksDays.Add(new WeekDay(first.DayOfWeek, (first.Day - 1) / 7 + 1));
                    break;
                case "MD":
                    _unit = RepeatUnit.Month;
                    foreach (string a in adjust)
                    {
                        int day;
                        if (int.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out day) && day >= 1 && day <= 31)
                            _daysOfMonth.Add(day);
                    }
                    if (_daysOfMonth.Count == 0)
                        _daysOfMonth.Add(first.Day);
                    break;
                case "YD":
                    _unit = RepeatUnit.Year;
                    break;
                case "C":
                    _unit = RepeatUnit.Custom;
                    break;
                // An empty or unknown RepeatUnit is read as daily.
                default:
                    _unit = RepeatUnit.Day;
                    break;
            }
            if (_unit == RepeatUnit.Custom)
            {
                foreach (var d in _repeatDates)
                    _customDates[d] = d;
            }

            if (LotusHelper.GetItemValue(mainDoc, "WithoutEnd").ToString() == "1")
                _untilTime = DateTime.MinValue;
            else
            {
                var until = LotusHelper.GetDatesField(mainDoc, "RepeatUntil", false);
                // The end day is RepeatUntil if present, else the last instance. It is widened to
                // the day's last second, so a last day ending at 00:00 becomes 23:59:59 of that
                // day.
                DateTime last = until != null ? until[0].Date : _repeatDates[_repeatDates.Count - 1].Date;
                _untilTime = last.AddDays(1).AddSeconds(-1);
            }
        }

        /// <summary>The instance starts the entry lists (RepeatDates), as wall times of the entry's zone; null without repeats.</summary>
        public List<DateTime> RepeatDates
        {
            get { return _repeatDates; }
        }

        /// <summary>Turns the rule into a list of dates: its own and <paramref name="moreDates"/>.</summary>
        public void ChangeToCustom(IEnumerable<DateTime> moreDates)
        {
            // A null list counts as empty, so an entry without repeats can become custom from
            // moreDates alone.
            var dates = new List<DateTime>(_repeatDates ?? new List<DateTime>());
            dates.AddRange(moreDates ?? new DateTime[0]);
            _repeatDates = dates.Distinct().OrderBy(d => d).ToList();
            _unit = RepeatUnit.Custom;
            _weeksDays.Clear();
            _daysOfMonth.Clear();
            // Weekday and month-day rules no longer apply, and the custom dates are rebuilt from
            // the merged list.
            _customDates.Clear();
            foreach (var d in _repeatDates)
                _customDates[d] = d;
            if (_interval <= 0)
                _interval = 1;
        }
    }

    /// <summary>Visibility of a Notes entry: public when $PublicAccess is "1" and it is not confidential.</summary>
    internal class LotusDocumentVisibility : BaseDocumentVisibility
    {
        public LotusDocumentVisibility(BaseVisitable parent, NotesDocument doc)
            : base(parent)
        {
            if (doc == null)
                return;
            // Both conditions must hold, so OrgConfidential "1" makes the entry private whatever
            // $PublicAccess holds.
            _isPublic = LotusHelper.GetItemValue(doc, "$PublicAccess").ToString() == "1" && LotusHelper.GetItemValue(doc, "OrgConfidential").ToString() != "1";
            // The comparison is case-sensitive, so only the exact value "Yes" counts.
            _isDefault = LotusHelper.GetItemValue(doc, "GoogleCalIsDefaultVis").ToString() == "Yes";
        }
    }
}
