/*
 * Computes start, end, all-day, availability and instance dates of a Lotus calendar entry. With no
 * main document every value comes from the first child domain; otherwise the flags come from
 * main-document items, and start and end prefer the supplied Google times, where DateTime.MinValue
 * means absent, before falling back to Lotus date items converted to the event time zone. Instance
 * dates are rebuilt by GetRepeats from the first child's first instance date and the recurrence,
 * when that child has instance dates. Clear removes the start and end items from the main
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeRix.Domino;
using log4net;


namespace ValbeRix
{
    /// <summary>
    /// Класс компонента дат Lotus документа.
    /// </summary>
    class LotusDocumentTimes : BaseDocumentTimes
    {
        private NotesDocument _doc;
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocumentTimes));

        public LotusDocumentTimes(BaseVisitable parent, NotesDocument mainDoc, BaseDocumentChildDomains childDomains, 
            BaseDocumentRecurrence recurrence, string eventTimeZone, DateTime googleStartTime, DateTime googleEndTime) : base (parent)
        {
            _doc = mainDoc;
            _eventTimeZone = eventTimeZone;

            #region get base document info

            if (mainDoc == null)
            {
                // Requires at least one child domain; each value is the first entry of its list.
                BaseDocumentChildOneDomain child = childDomains.ChildDoms[0];

                _isAllDay = child.ChildTimes.IsAllDay;
                _isAvialable = child.Times.IsAvailable;
                _startTime = child.ChildTimes.StartDateTimes[0];
                _endTime = child.ChildTimes.EndDateTimes[0];
            }
            else
            {
                // if AppointmentType = all day then set all day flag
                List<string> appType = LotusHelper.GetItemValue<string>(mainDoc, "AppointmentType", false);
                // Types 1 and 2 set the all-day flag; otherwise it keeps its base value.
                if (appType != null && appType.Count > 0 && (appType[0] == "1" || appType[0] == "2"))
                    _isAllDay = true;
                // if BookFreeTime then marked free time
                List<string> isAvialable = LotusHelper.GetItemValue<string>(mainDoc, "BookFreeTime", false);
                // Busy unless BookFreeTime is exactly '1'.
                _isAvialable = isAvialable != null && isAvialable.Count > 0 && isAvialable[0] == "1";
                // we need dates from main document if it has repears and from first child doc if not
                List<string> mainDomRepeats = LotusHelper.GetItemValue<string>(mainDoc, "Repeats", false);
                // A non-empty first Repeats value selects RepeatDates; otherwise
                // RepeatInstanceDates is read, and CalendarDateTime is the last Lotus fallback.
                bool isRepeatsOnMainDoc = mainDomRepeats != null && mainDomRepeats.Count > 0 && !String.IsNullOrEmpty(mainDomRepeats[0]);

                List<DateTime> repeatDates = LotusHelper.GetDatesField(mainDoc,
                    isRepeatsOnMainDoc ? "RepeatDates" : "RepeatInstanceDates", false);

                if (repeatDates == null)
                    repeatDates = LotusHelper.GetDatesField(mainDoc, "CalendarDateTime", false);

                // Only main-document dates are converted to the event zone; dates taken from
                // children below are used as they are.
                if (repeatDates != null)
                    repeatDates = TimeZoneHelper.ConvertZoneList(repeatDates, null, eventTimeZone, true, "repeatDates");
                else
                {// если в основном документе не указаны даты повторения - берем их из дочернего
                    // Every child is checked, so the last child with instance dates wins.
                    foreach (BaseDocumentChildOneDomain child in childDomains.ChildDoms)
                    {
                        if (child.ChildTimes.InstanceDates.Count > 0)
                            repeatDates = child.ChildTimes.InstanceDates;
                    }
                }

                // Пробуем сначала брать дату и время начала из гугла
                // если есть - выбираем. Если нет - берем из Лотуса данные
                if (googleStartTime != DateTime.MinValue)
                    _startTime = googleStartTime;
                else
                {
                    // StartDateTime is converted to the event zone; without it the first repeat
                    // date is used, which requires repeatDates to hold a value here.
                    List<DateTime> eventStart = LotusHelper.GetDatesField(mainDoc, "StartDateTime", false);

                    if (eventStart != null && eventStart.Count > 0)
                        _startTime = TimeZoneHelper.ConvertZone(eventStart[0], null, eventTimeZone, true, "StartDateTime");
                    else
                        _startTime = repeatDates[0];
                }

                // All-day starts are cut to midnight, including a start taken from Google.
                if (this._isAllDay)
                    _startTime = _startTime.Date;
                // если гугл не выставлен как happy birthday, то end date должен быть на день старше
                // стартового дня, если all day event
                if (googleEndTime != DateTime.MinValue)
                    _endTime = googleEndTime;
                else
                {
                    // Without EndDateTime the end is one hour after start, or equal to start for
                    // appointment type 4.
                    List<DateTime> eventEnd = LotusHelper.GetDatesField(mainDoc, "EndDateTime", false);
                    if (eventEnd != null && eventEnd.Count > 0)
                        _endTime = TimeZoneHelper.ConvertZone(eventEnd[0], null, this._eventTimeZone, true, "End time");
                    else
                        _endTime = _startTime.AddHours((appType != null && appType[0] == "4") ? 0 : 1);
                    
                    // For all-day events an end at 05:00 or later, or on or before the start day,
                    // moves to the next midnight: an end on the start day becomes midnight after
                    // it, an end at 06:00 of a later day becomes midnight of the following day,
                    // and an end before 05:00 on a later day is kept.
                    if (_isAllDay && (_endTime.TimeOfDay.TotalHours >= 5 || _endTime.Date <= _startTime.Date))
                        _endTime = _endTime.Date.AddDays(1);
                }
            }
            #endregion
            // all child instance dates
            if (childDomains.ChildDoms[0].ChildTimes.InstanceDates != null && childDomains.ChildDoms[0].ChildTimes.InstanceDates.Count > 0)
                _instanceDates = GetRepeats(childDomains.ChildDoms[0].ChildTimes.InstanceDates[0], recurrence);
        }

        public override void Clear()
        {
            if (_doc == null)
                return;
            // Only a main document is touched, and only its start and end items are removed.
            _doc.RemoveItem("StartDateTime");
            _doc.RemoveItem("EndDateTime");
        }


    }
}
