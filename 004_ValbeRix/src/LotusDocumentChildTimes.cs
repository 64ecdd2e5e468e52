/*
 * Computes start, end and instance dates, plus all-day and free-time flags, for one Lotus calendar
 * document. Dates come from the child, while AppointmentType and BookFreeTime prefer the main
 * document. Values are converted to the event time zone, and missing or inverted ends are filled
 * from a default duration. Instance dates come from one of three routes: a given hole time, an
 * all-day repeating entry matched through the main document's RepeatIds, or other repeating
 * entries read from RepeatInstanceDates and normalised to the repeat time of day. Last, an event
 * marked GoogleIsAllDay that runs 00:00 to 23:59 is promoted to all-day.
 */
namespace ValbeRix
{
	using System;
	using System.Collections.Generic;
	using Domino;
	using log4net;

    internal class LotusDocumentChildTimes : BaseDocumentChildTimes
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocumentChildTimes));
        private string _unid;

        public LotusDocumentChildTimes(BaseVisitable parent, NotesDocument mainDoc, NotesDocument doc, 
            string eventTimeZone, DateTime holeInstTime, TimeSpan repeatTimePart)
            : base(parent)
        {
            _unid = doc.UniversalID;
            // Only non-hole documents need CalendarDateTime; without it the object is left invalid
            // with no date lists set.
            if (holeInstTime == DateTime.MinValue)
            {
                var _st = LotusHelper.GetDatesField(doc, "CalendarDateTime", false);
                if (_st == null)
                {
                    _isTimeValid = false;
                    _log.DebugFormat("Child document is not processed since it doesn't have CalendarDateTime field: {0}", _unid);
                    return;
                }
            }

            
            // appTypeOriginal keeps the child's type for the recurrence test and the default
            // duration. appType is then replaced by the main document's type for the all-day and
            // end-filling decisions.
            string appType = LotusHelper.GetItemValue(doc, "AppointmentType").ToString();
            string appTypeOriginal = appType;
            TimeSpan defDuration = GetDefaultEventDuration(doc, appType);
            List<string> free = null;
            if (mainDoc != null)
            {
                appType = LotusHelper.GetItemValue(mainDoc, "AppointmentType").ToString();
                free = LotusHelper.GetItemValue<string>(mainDoc, "BookFreeTime", false);
            }

            _isAllDay = appType == "1" || appType == "2";

            if (free == null)
                free = LotusHelper.GetItemValue<string>(doc, "BookFreeTime", false);
            // Free time is read from the main document unless it has no BookFreeTime, and only a
            // first value of "1" counts as available.
            _isAvialable = free != null && free.Count > 0 && free[0] == "1";

            _startDateTimes = LotusHelper.GetDatesField(doc, "CalendarDateTime", false);
            if (_startDateTimes == null)
                _startDateTimes = LotusHelper.GetDatesField(doc, "StartDateTime", false);
            if (_startDateTimes == null)
                _startDateTimes = new List<DateTime>();

            _startDateTimes = TimeZoneHelper.ConvertZoneList(_startDateTimes, eventTimeZone: eventTimeZone, tag: "Start time");

            if (_isAllDay)
                CorrectDates(ref _startDateTimes, false);

            _endDateTimes = LotusHelper.GetDatesField(doc, "EndDateTime", false);

            // Ends are rebuilt when missing or fewer than the starts. Starts are already
            // converted, so the rebuilt ends need no conversion. For example, starts 09:00 and
            // 14:00 with a single end and a one-hour default become ends 10:00 and 15:00.
            if (_endDateTimes == null || _endDateTimes.Count < _startDateTimes.Count)
            {
                _endDateTimes = new List<DateTime>();
                foreach (var dt in _startDateTimes)
                    _endDateTimes.Add(dt.Add(defDuration));
            }
            else
                _endDateTimes = TimeZoneHelper.ConvertZoneList(_endDateTimes, eventTimeZone: eventTimeZone, tag: "End time");

            // Any end earlier than its start is replaced by start plus the default duration; ends
            // beyond the start count are left alone.
            for (int i = 0; i < _startDateTimes.Count; i++)
            {
                if (_endDateTimes[i] < _startDateTimes[i])
                    _endDateTimes[i] = _startDateTimes[i].Add(defDuration);
            }

            if (_isAllDay)
                CorrectDates(ref _endDateTimes, true);

            bool isRepEntry = false;
            // The entry counts as repeating when there is no main document or when its Repeats
            // field is "1".
            if (mainDoc == null || LotusHelper.GetItemValue(mainDoc, "Repeats").ToString() == "1")
                isRepEntry = true;

            // For Hole documents we have already calculated instance dates
            if (holeInstTime != DateTime.MinValue)
                _instDates = new List<DateTime>() { holeInstTime };
            // Certainly recurring event
            else if (appTypeOriginal == "2" && isRepEntry)
            {
                #region Find instance date by Unit

                if (mainDoc != null)
                {
                    var _mainDates = LotusHelper.GetDatesField(mainDoc, "RepeatDates", false);
                    if (_mainDates == null || _mainDates.Count <= 0)
                        _mainDates = LotusHelper.GetDatesField(mainDoc, "CalendarDateTime", false);
                    var _mainUnids = LotusHelper.GetItemValue<string>(mainDoc, "RepeatIds", true);
                    // RepeatIds and RepeatDates are parallel lists, so the position of this
                    // child's UNID (compared case-insensitively) picks its date. For example, a
                    // UNID at index 2 takes the third repeat date. If there is no match, the
                    // starts are used.
                    for (int _i = 0; _i < _mainUnids.Count; _i++)
                    {
                        if (string.Compare(_mainUnids[_i], _unid, true) == 0 &&
                            _mainDates != null && _i < _mainDates.Count)
                        {
                            _instDates = new List<DateTime>() { _mainDates[_i] };
                            _instDates = TimeZoneHelper.ConvertZoneList(_instDates, eventTimeZone: eventTimeZone, tag: "Inst date (AllDay)");
                            break;
                        }
                    }
                }

                if (_instDates == null || _instDates.Count < 1)
                    _instDates = new List<DateTime>(_startDateTimes);
                #endregion
            }
            // Recurring repeated event (weekly/daily etc) or not all day event at all
            else if (isRepEntry)
            {
                _instDates = LotusHelper.GetDatesField(doc, "RepeatInstanceDates", false);
                if (_instDates == null || _instDates.Count < 1)
                    _instDates = LotusHelper.GetDatesField(doc, "CalendarDateTime", false);

                _instDates = TimeZoneHelper.ConvertZoneList(_instDates, eventTimeZone: eventTimeZone, tag: "Inst date (not AllDay)");
                for (int _i = 0; _i < _instDates.Count; _i++)
                {
                    // Only the time of day is forced to repeatTimePart, keeping the date and Kind
                    // and dropping milliseconds. For example, 10:00 with a part of 09:30 becomes
                    // 09:30 on the same day.
                    if (_instDates[_i].TimeOfDay != repeatTimePart)
                        _instDates[_i] = new DateTime(_instDates[_i].Year, _instDates[_i].Month, _instDates[_i].Day,
                            repeatTimePart.Hours, repeatTimePart.Minutes, repeatTimePart.Seconds, _instDates[_i].Kind);
                }
            }

            if (isRepEntry)
            {
                // A repeating entry must end up with instance dates, or construction fails.
                if (_instDates == null || _instDates.Count < 1)
                    throw new Exception("Cannot find Repeate Instance Date for doc: " + _unid);

                CorrectDates(ref _instDates, false);

                // On a count mismatch the instance dates become the starts. Ends are then rebuilt
                // with a fixed one hour, or zero for type "4", rather than the default duration.
                if (_startDateTimes.Count != _instDates.Count)
                    _startDateTimes = _instDates;

                if (_endDateTimes.Count != _startDateTimes.Count)
                {
                    _endDateTimes = new List<DateTime>();
                    foreach (var item in _startDateTimes)
                        _endDateTimes.Add(item.AddHours(appType == "4"? 0 : 1));
                }
            }

            // Promotion happens only if every start is exactly 00:00:00 and every end exactly
            // 23:59:00. For example, 00:00 to 23:59:30 does not qualify.
            if (!_isAllDay && (LotusHelper.GetItemValue<string>(doc, "GoogleIsAllDay", true)[0]) == "Yes")
            {
                bool isAllDay = true;

                foreach (var item in _startDateTimes)
                    if (item.TimeOfDay.Ticks != 0)
                    {
                        isAllDay = false;
                        break;
                    }

                foreach (var item in _endDateTimes)
                    if (item.TimeOfDay.Ticks != new TimeSpan(0, 23, 59, 0).Ticks)
                    {
                        isAllDay = false;
                        break;
                    }

                if (isAllDay)
                {
                    _isAllDay = true;
                    _startDateTimes = new List<DateTime>(LotusHelper.SetTimeForDate(_startDateTimes.ToArray(), 0, 0, 0));
                    _endDateTimes = new List<DateTime>(LotusHelper.SetTimeForDate(_endDateTimes.ToArray(), 1, 0, 0));
                }
            }
        }

        /// <summary>
        /// Derives the default length from the first start (StartDateTime, else CalendarDateTime)
        /// and the first end. It falls back to one hour, or zero for type "4", when either is
        /// missing or the end precedes the start. A non-repeating type "2" entry spanning more than
        /// a day is capped at one day; for example, ends four days apart yield one day.
        /// </summary>
        private static TimeSpan GetDefaultEventDuration(NotesDocument doc, string appType)
        {
            bool isRepeating = LotusHelper.GetItemValue<string>(doc, "Repeats", true)[0] == "1";
            var start = LotusHelper.GetDatesField(doc, "StartDateTime", false);
            if (start == null)
                start = LotusHelper.GetDatesField(doc, "CalendarDateTime", false);
            var end = LotusHelper.GetDatesField(doc, "EndDateTime", false);
            if (start == null || start.Count <= 0 || end == null || end.Count <= 0 ||
                end[0] < start[0])
                return new TimeSpan(appType == "4"? 0 : 1, 0, 0);
            else
            {
                var maxReasonableDur = new TimeSpan(1, 0, 0, 0);

                // Possibly user uses wizard and doesn't increment times for next events
                if (appType == "2" && !isRepeating && end[0] - start[0] > maxReasonableDur)
                    return maxReasonableDur;
                else
                    return end[0] - start[0];
            }
        }
    }
}
