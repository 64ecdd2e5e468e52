/*
 * Derives the reminder offset in minutes for a Lotus calendar document from alarm items of the
 * first child or the main document. _minutes stays -1 when $Alarm is not '1'; otherwise the Lotus
 * offset is negated, reduced by the event's time of day for appointment types 1 and 2, and clamped
 * to 0..40320.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeRix.Domino;
using log4net;

namespace ValbeRix
{
    class LotusDocumentNotification : BaseDocumentNotification
    {
        private NotesDocument _doc;
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocumentNotification));

        public LotusDocumentNotification(BaseVisitable parent, NotesDocument doc, List<NotesDocument> childs, Settings settings)
            : base(parent)
        {
            _doc = doc;
            NotesDocument defDoc = childs != null && childs.Count > 0 ? childs[0] : _doc;

            // -1 marks no alarm and is replaced only inside the $Alarm branch.
            _minutes = -1;
            if (!settings.SyncPrivGdefAlarm)
                _canSync = false;
            if (LotusHelper.GetItemValue(defDoc, "$Alarm").ToString() == "1")
            {
                int predefMin = 1;
                string minutes = LotusHelper.GetItemValue(defDoc, "$AlarmOffset").ToString();
                // An empty offset keeps predefMin at 1; a failed parse sets it to 0 through
                // TryParse.
                if (!string.IsNullOrEmpty(minutes))
                    Int32.TryParse(minutes, out predefMin);
                // Only zero or negative offsets are used: -15 gives 15 minutes, while a positive
                // offset leaves -1, which the clamp below raises to 0.
                if (predefMin <= 0)
                    _minutes = -predefMin;
                string appType = LotusHelper.GetItemValue<string>(defDoc, "AppointmentType", true)[0];

                // For types 1 and 2 a positive offset is reduced by the event's time of day; e.g.
                // 600 minutes with a start at 08:00 (480 minutes) leaves 120.
                if (appType == "1" || appType == "2")
                {
                    List<DateTime> eventTime = LotusHelper.GetItemValue<DateTime>(defDoc, "CalendarDateTime", false);
                    if (eventTime == null || eventTime.Count <= 0)
                        eventTime = LotusHelper.GetItemValue<DateTime>(defDoc, "StartDateTime", false);
                    if(eventTime != null && eventTime.Count > 0 && _minutes > 0)
                        _minutes -= (int)(eventTime[0].TimeOfDay.TotalMinutes);
                }

                // The range 0 to 40320 minutes equals up to 28 days.
                if (_minutes < 0)
                    _minutes = 0;
                if (_minutes > 40320)
                    _minutes = 40320;
            }
        }

        internal override void Clear()
        {
            if (_doc == null)
                return;
        }
    }
}
