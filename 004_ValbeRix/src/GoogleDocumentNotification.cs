/*
 * Reads a reminder lead time in minutes from a Google event's override reminders. The first popup
 * reminder that has a minutes value wins, and all-day events get six hours added. _minutes stays
 * -1 when no such reminder exists. Clear does nothing.
 */
using System;
using Google.Apis.Calendar.v3.Data;
using log4net;
using ValbeRix.Calendar.Google.Utils;


namespace ValbeRix
{
    internal class GoogleDocumentNotification : BaseDocumentNotification
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleDocumentNotification));
        private Event _doc;

        public GoogleDocumentNotification(BaseVisitable parent, Event doc, Settings settings)
            : base(parent)
        {
            _doc = doc;
            int i = 0;
            _minutes = -1;
            if (doc.Reminders != null && doc.Reminders.Overrides != null)
            {
                foreach (EventReminder reminder in doc.Reminders.Overrides)
                {
                    if (reminder.Method == GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventReminderMethod.popup) && reminder.Minutes != null)
                    {
                        _minutes = reminder.Minutes.Value;
                        // Start.Date is set only for all-day events, so those add 360 minutes: a
                        // 30-minute popup becomes 390.
                        if (doc.Start != null && !string.IsNullOrEmpty(doc.Start.Date))
                            _minutes += (int)(new TimeSpan(6, 0, 0).TotalMinutes);
                        break;
                    }

                    // Caps the scan: the loop ends after the reminder at index 100, so at most 101
                    // reminders are examined.
                    if (i++ >= 100)
                        break;
                }
            }
        }


        internal override void Clear()
        {
            //GNotification is always editable
        }
    }
}
