/*
 * Holds an event's occurrence times as three parallel lists: instance dates, start times and end
 * times, where index i of each describes the same occurrence. Lookups find an index in the
 * instance list and read the start and end at that index. Copies are built by selecting indices,
 * and removal deletes the same index from all three lists. Validation checks that every occurrence
 * keeps the same offsets from its instance date or the same duration. The all-day flag drives a
 * correction that drops the time of day.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValbeRix {
    /////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Класс описывает информацию о времени встречи
    /// </summary>
    /////////////////////////////////////////////////////////////////////////
    internal class BaseDocumentChildTimes : BaseVisitable {
        protected List<DateTime> _startDateTimes;
        protected List<DateTime> _endDateTimes;
        /// <summary>
        /// Methods that index by an instance position assume the start and end lists are at least
        /// as long as this one.
        /// </summary>
        protected List<DateTime> _instDates;

        protected bool _isAllDay;
        protected bool _isAvialable;
        protected bool _isTimeValid = true;

        public List<DateTime> StartDateTimes {
            get { return _startDateTimes; }
            set { _startDateTimes = value; }
        }

        public List<DateTime> EndDateTimes {
            get { return _endDateTimes; }
            set { _endDateTimes = value; }
        }
        /// <summary>
        /// Список дат вхождений
        /// </summary>
        public List<DateTime> InstanceDates {
            get { return _instDates; }
            set { _instDates = value; }
        }
        /// <summary>
        /// Признак события "на весь день"
        /// </summary>
        public bool IsAllDay {
            get { return _isAllDay; }
        }
        /// <summary>
        /// Признак доступности события(уведомление о событии отправляется всем)
        /// </summary>
        public bool IsAvilable {
            get { return _isAvialable; }
        }
        public bool IsTimeValid {
            get {
                return _isTimeValid;
            }
        }
        public DateTime FirstStartDate {
            get {
                return _startDateTimes[0];
            }
        }
        /// <summary>
        /// Falls back to the first start time only when the instance list is null. An empty list
        /// still throws.
        /// </summary>
        public DateTime FirstInstanceDate {
            get {
                return _instDates != null ? _instDates[0] : _startDateTimes[0];
            }
        }

        public BaseDocumentChildTimes(BaseVisitable parent) {
            _parent = parent;
        }
        /// <summary>
        /// Возвращает начальную и конечную даты по дату принадлежности к вхождению
        /// </summary>
        /// <param name="instDate">Дата вхождения</param>
        /// <returns></returns>
        public KeyValuePair<DateTime, DateTime> GetDateByInstance(DateTime instDate) {
            // Returns (start, end) at the first index whose instance date matches exactly. No
            // match raises a plain Exception with the date in its message.
            for (int i = 0; i < _instDates.Count; i++) {
                if (_instDates[i] == instDate)
                    return new KeyValuePair<DateTime, DateTime>(_startDateTimes[i], _endDateTimes[i]);
            }
            throw new Exception(string.Format(Lang.Log_BaseDocChildTimesCantFindStart, instDate));
        }
        /// <summary>
        /// Корректирует даты для события типа "All day", в частности проверяет времена
        /// и сдвигает дату
        /// </summary>
        /// <param name="dtArr">Массив дат для вхождений</param>
        protected void CorrectDates(ref List<DateTime> dtArr, bool needAppendDay) {
            if (dtArr == null)
                return;

            List<DateTime> res = new List<DateTime>();
            foreach (DateTime curDT in dtArr) {
                DateTime resDT = curDT;
                if (_isAllDay) {
                    // For all-day events the time is dropped, and with needAppendDay a time at or
                    // after 19:00 moves to the next midnight. For example, 5 Mar 20:30 becomes 6
                    // Mar 00:00, while 5 Mar 18:59 becomes 5 Mar 00:00.
                    resDT = resDT.Date.AddDays(resDT.TimeOfDay.TotalHours >= 19 && needAppendDay ? 1 : 0);
                }
                res.Add(resDT);
            }

            // Points the caller's variable at the new list and leaves the list that was passed in
            // unmodified.
            dtArr = res;
        }
        /// <summary>
        /// Проверяет разницу для всех вхождений двух событий типа
        /// </summary>
        /// <param name="otherChildTimes">Другое событие</param>
        /// <param name="instDateEqualStartDate">Является ли вхождение равным стартовой дате</param>
        /// <returns></returns>
        public bool ValidateTimeDiff(BaseDocumentChildTimes otherChildTimes, bool instDateEqualStartDate) {
            /////////////////////////////////////////////////////////////////////////////////////
            // Только для серии. Необходимо проверить, что:
            // 1) Начальная и конечная дата вхождений соотносятся с датами начал и концов цикла
            // 2) Начало и конец события одинаковые
            /////////////////////////////////////////////////////////////////////////////////////
            List<BaseDocumentChildTimes> docs = new List<BaseDocumentChildTimes>() { this, otherChildTimes };
            // The first occurrence seen fixes the start and end offsets from the instance date, in
            // ticks; it comes from this object, or from the other one if this has none. Every
            // later occurrence of both objects must match those offsets. For example, instance
            // 10:00, start 10:00 and end 11:00 give offsets 0 and one hour, so an occurrence
            // starting 10:30 fails. With no occurrences the result is true.
            long diffStart = -1, diffEnd = -1;
            bool isSet = false;
            foreach (BaseDocumentChildTimes child in docs) {
                for (int i = 0; i < child.InstanceDates.Count; i++) {
                    if (!isSet) {
                        isSet = true;
                        diffStart = child.StartDateTimes[i].Ticks - child.InstanceDates[i].Ticks;
                        diffEnd = child.EndDateTimes[i].Ticks - child.InstanceDates[i].Ticks;
                        // Checking only the first offset is enough, since all other offsets must
                        // equal it.
                        if (instDateEqualStartDate && diffStart != 0) // Дата начала должна быть равна дате вхождения
                            return false;
                        continue;
                    }
                    if ((child.StartDateTimes[i].Ticks - child.InstanceDates[i].Ticks != diffStart))
                        return false;
                    if ((child.EndDateTimes[i].Ticks - child.InstanceDates[i].Ticks != diffEnd))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns true when every instance date equals its start and every occurrence lasts
        /// exactly times.EndTime minus times.StartTime. An empty instance list yields true.
        /// </summary>
        public bool IsEqualToInstance(BaseDocumentTimes times) {
            if (_instDates.Count < 0)
                return false;
            for (int i = 0; i < _instDates.Count; i++) {
                if (_instDates[i] != _startDateTimes[i])
                    return false;
                if (_endDateTimes[i]-_startDateTimes[i] != times.EndTime-times.StartTime)
                    return false;
            }
            return true;

        }
        /// <summary>
        /// Result order follows this object's instance list, not the argument, and each index
        /// contributes once. For example, instances [A,B,C] with argument [C,A] give [start(A),
        /// start(C)].
        /// </summary>
        public List<DateTime> GetStartDatesForInstDates(List<DateTime> instDates) {
            var res = new List<DateTime>();
            for (int i = 0; i < _instDates.Count; i++) {
                if (instDates.Contains(_instDates[i]))
                    res.Add(_startDateTimes[i]);
            }
            return res;
        }
        public List<DateTime> GetEndDatesForInstDates(List<DateTime> instDates) {
            var res = new List<DateTime>();
            for (int i = 0; i < _instDates.Count; i++) {
                if (instDates.Contains(_instDates[i]))
                    res.Add(_endDateTimes[i]);
            }
            return res;
        }

        /// <summary>
        /// Builds a new object that shares the parent and copies the all-day and availability
        /// flags, with each list rebuilt from the given indices in the given order. _isTimeValid
        /// stays true. An out-of-range index throws from the list indexer.
        /// </summary>
        internal BaseDocumentChildTimes GetCopyForInstDateNums(List<int> instDateNums) {
            BaseDocumentChildTimes res = new BaseDocumentChildTimes(_parent);
            res._isAllDay = _isAllDay;
            res._isAvialable = _isAvialable;
            res._instDates = GetNewArray(_instDates, instDateNums);
            res._startDateTimes = GetNewArray(_startDateTimes, instDateNums);
            res._endDateTimes = GetNewArray(_endDateTimes, instDateNums);
            return res;
        }

        private static List<T> GetNewArray<T>(List<T> dates, List<int> instDateNums) {
            List<T> res = new List<T>();
            foreach (int i in instDateNums)
                res.Add(dates[i]);
            return res;
        }

        /// <summary>
        /// Removes only the first occurrence of the date and ignores an unknown date.
        /// </summary>
        internal void RemoveInstDate(DateTime instDate) {
            int ind = _instDates.IndexOf(instDate);
            if (ind < 0)
                return;
            _instDates.RemoveAt(ind);
            // The bounds checks keep shorter start or end lists from throwing.
            if (ind < _startDateTimes.Count) _startDateTimes.RemoveAt(ind);
            if (ind < _endDateTimes.Count) _endDateTimes.RemoveAt(ind);
        }
    }
}
