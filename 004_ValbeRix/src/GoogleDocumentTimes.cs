/*
 * Builds the start, end, all-day flag, time zone, availability and instance dates of a Google
 * event. Nothing is set when the event has no Start. Times outside years 1000 to 2800 throw
 * InvalidEventDateException. For timed recurring events, start and end are converted into the
 * recurrence's time zone before GetRepeats computes the instance dates from them. Clear does
 * nothing.
 */
using System;
using Google.Apis.Calendar.v3.Data;
using log4net;
using System.Globalization;
using ValbeRix.Calendar.Google.Utils;

namespace ValbeRix
{
    internal class GoogleDocumentTimes : BaseDocumentTimes
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleDocumentTimes));
        readonly Event _doc;

        public GoogleDocumentTimes(BaseVisitable parent, Event doc, BaseDocumentRecurrence recurrence, BaseCalendarOne currCal)
            : base(parent)
        {
            _doc = doc;
            if (_doc.Start != null)
            {
                _startTime = GoogleCalendarHelper.GetEventTime(doc.Start);
                _endTime = GoogleCalendarHelper.GetEventTime(doc.End);
                // An event is all-day exactly when its start has a date-only value.
                _isAllDay = !string.IsNullOrEmpty(doc.Start.Date);
                if (_startTime < new DateTime(1000, 1, 1) || _startTime > new DateTime(2800, 1, 1))
                    throw new InvalidEventDateException("Start time is invalid: " + _startTime.ToString(CultureInfo.CurrentCulture));
                if (_endTime < new DateTime(1000, 1, 1) || _endTime > new DateTime(2800, 1, 1))
                    throw new InvalidEventDateException("End time is invalid: " + _endTime.ToString(CultureInfo.CurrentCulture));


                if (recurrence != null) _eventTimeZone = recurrence.RecurTimeZone;
                // Without a recurrence time zone, the first entry of
                // TimeZoneHelper.GoogleTimeZones is used.
                if (string.IsNullOrEmpty(_eventTimeZone)) _eventTimeZone = TimeZoneHelper.GoogleTimeZones[0];
                // Only timed recurring events are converted; all-day and single events keep the
                // times read from Google.
                if (!_isAllDay && recurrence != null && !string.IsNullOrEmpty(_eventTimeZone))
                {
                    _startTime = TimeZoneHelper.ConvertZone(_startTime, null, _eventTimeZone, false, "Start Date");
                    _endTime = TimeZoneHelper.ConvertZone(_endTime, null, _eventTimeZone, false, "End Date");
                
                }


                // Events on calendars without editor access always count as available. Otherwise a
                // transparent event is available, and a null Transparency leaves the inherited
                // value.
                if (!currCal.IsEditor)
                    _isAvialable = true;
                else if (_doc.Transparency != null)
                    _isAvialable = _doc.Transparency.Equals(GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventTransparency.transparent));
                // Instance dates use the start time after any zone conversion, so they match what
                // IsExceptionValid later compares against.
                _instanceDates = GetRepeats(_startTime, recurrence);
            }
        }

        public override void Clear()
        {
            //Appointment Time is always editable
        }

    }
}
