using System;
using ValbeRix.Domino;
using Google.Apis.Calendar.v3.Data;
using System.Net.Mail;

namespace ValbeRix.Calendar
{
    class GoogleEntry
    {
        /// <summary>
        /// Full calendar id; GoogleCalUid is derived from it.
        /// </summary>
        public string CalId;
        public string GoogleCalUid;
        public string EventId;
        public Event Entry;
        public DateTime InstanceTime;
        public bool IsUtcInstTime;
        public bool IsCanceled;
        public bool IsAllDay;
        public string TimeZone;

        public GoogleEntry(string calId, string eventId, Event entry, DateTime instanceTime, bool isUtcInstTime, bool isCanceled)
        {
            this.CalId = calId;
            this.EventId = eventId;
            this.Entry = entry;
            this.InstanceTime = instanceTime;
            this.IsUtcInstTime = isUtcInstTime;
            this.IsCanceled = isCanceled;
            if(entry != null && entry.Start != null)
            {
                // An event counts as all-day when its start carries a date rather than a
                // date-time; TimeZone is taken from the start either way.
                this.IsAllDay = !string.IsNullOrEmpty(entry.Start.Date);
                this.TimeZone = entry.Start.TimeZone;
            }
            // Runs last and needs CalId set; a null CalId throws here.
            SetGoogleCalUid();
        }

        /// <summary>
        /// Sets GoogleCalUid from CalId. It contains some extra information.
        /// </summary>
        private void SetGoogleCalUid()
        {
            // The UID is the text after the last '/', so "a/b/c" gives "c" and an id without '/'
            // is kept whole. Split always returns at least one element.
            Array a = CalId.Split('/');
            if (a.Length > 0)
                this.GoogleCalUid = a.GetValue(a.Length - 1).ToString();
        }
    }

    /// <summary>
    /// Represents an event in a opposite calendar.
    /// </summary>
    class ExpectEvent
    {
        /// <summary>
        /// Event ID in the main event held in the calendar which expects this event.
        /// </summary>
        public string MainEventId;
        /// <summary>
        /// Calendar ID where the expected event must be present.
        /// </summary>
        public string CalId;

        /// <summary>
        /// Records which main event expects a copy in which calendar.
        /// </summary>
        public ExpectEvent(string mainEventId, string calId)
        {
            this.MainEventId = mainEventId;
            this.CalId = calId;
        }
    }
}
