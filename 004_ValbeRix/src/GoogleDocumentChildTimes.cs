/*
 * Builds the time data for one Google Calendar event occurrence from an Event. The start and end
 * each become a one-item list, which goes through CorrectDates and is then range-checked. For an
 * occurrence of a recurring series, its original start time is also kept as the instance date.
 */
using Google.Apis.Calendar.v3.Data;
using System;
using System.Collections.Generic;
using ValbeRix.Calendar.Google.Utils;
using log4net;

namespace ValbeRix
{
    internal class GoogleDocumentChildTimes : BaseDocumentChildTimes
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleDocumentChildTimes));

        public GoogleDocumentChildTimes(BaseVisitable parent, Event exception, bool allDay, bool isAvailable)
            : base(parent)
        {
            // A Start that carries a Date rather than a DateTime marks an all-day event, so a
            // mismatch with allDay aborts construction; when Start is null the check is skipped.
            if (exception.Start != null && allDay != !string.IsNullOrEmpty(exception.Start.Date))
                throw new Exception(Lang.Log_GoogleDocChildTimesDiffAllday);
             
            _isAllDay = allDay;
            _isAvialable = isAvailable;

            _startDateTimes = new List<DateTime>();
            _startDateTimes.Add(GoogleCalendarHelper.GetEventTime(exception.Start));
            CorrectDates(ref _startDateTimes, false);
            CheckAreDatesValid(_startDateTimes, "Start time");

            _endDateTimes = new List<DateTime>();
            _endDateTimes.Add(GoogleCalendarHelper.GetEventTime(exception.End));
            CorrectDates(ref _endDateTimes, false);
            CheckAreDatesValid(_endDateTimes, "End time");

            _instDates = new List<DateTime>();
            // Only an occurrence of a recurring series has RecurringEventId; otherwise _instDates
            // stays empty and the check below passes without looking at anything.
            if (exception.RecurringEventId != null)
                _instDates.Add(GoogleCalendarHelper.GetEventTime(exception.OriginalStartTime));
            CheckAreDatesValid(_instDates, "Instance time");
        }

        /// <summary>
        /// Throws when a date lies outside the supported range.
        /// </summary>
        /// <param name="times"></param>
        /// <param name="msg"></param>
        private void CheckAreDatesValid(List<DateTime> times, string msg)
        {
            if (times == null) return;
            // Both bounds are exclusive, so a time exactly at 1000-01-01 or 2800-01-01 passes.
            foreach (DateTime time in times)
                if (time < new DateTime(1000, 1, 1) || time > new DateTime(2800, 1, 1))
                    throw new InvalidEventDateException(msg + " is invalid: " + time.ToString(System.Globalization.CultureInfo.CurrentCulture));
        }
    }
}
