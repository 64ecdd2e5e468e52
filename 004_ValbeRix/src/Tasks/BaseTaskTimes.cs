/*
 * Date lists of a task (instance, start and due dates) with an equality-style comparison and a way
 * to merge another task's dates into this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ATask = ValbeRix.Tasks.API;

namespace ValbeRix.Tasks
{
    class BaseTaskTimes : BaseVisitableTasks, IComparable<BaseTaskTimes>
    {
        protected List<DateTime> _instDates = new List<DateTime>();
        protected List<DateTime> _dueDates = new List<DateTime>();
        protected List<DateTime> _startDates = new List<DateTime>();

        public List<DateTime> InstDates
        {
            get { return _instDates; }
            set { _instDates = value; }
        }

        public List<DateTime> DueDates
        {
            get { return _dueDates; }
            set { _dueDates = value; }
        }

        public List<DateTime> StartDates
        {
            get { return _startDates; }
            set { _startDates = value; }
        }

        public BaseTaskTimes(BaseVisitableTasks parent) : base(parent)
        {
        }

        internal override void Accept(BaseVisitorTasks visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Returns 1 at the first list that differs and 0 otherwise; never -1.
        /// </summary>
        public int CompareTo(BaseTaskTimes other)
        {
            if (!CompareDatesList(_instDates, other._instDates))
                return 1;
            if (!CompareDatesList(_startDates, other._startDates))
                return 1;
            if (!CompareDatesList(_dueDates, other._dueDates))
                return 1;
            return 0;
        }

        /// <summary>
        /// Lists match when they have the same length and, index by index, either both or neither
        /// date is DateTime.MinValue; two different non-minimum dates at the same index still
        /// match.
        /// </summary>
        private static bool CompareDatesList(IList<DateTime> dt1, IList<DateTime> dt2)
        {
            if (dt1.Count != dt2.Count)
                return false;
            for(int i = 0; i < dt1.Count; ++i)
                // проверка, что одно время минимальное, а другое нет
                if ((dt1[i] == DateTime.MinValue) && (dt2[i] != DateTime.MinValue)
                    || (dt1[i] != DateTime.MinValue) && (dt2[i] == DateTime.MinValue))
                    return false;
            return true;
        }

        public virtual void Clear()
        {
        }

        /// <summary>
        /// Appends the other task's dates after this task's, keeping each list's order; e.g. two
        /// tasks with one due date each give a two-entry due list.
        /// </summary>
        public void AppendTime(BaseTaskTimes otherTimes)
        {
            _instDates.AddRange(otherTimes._instDates);
            _dueDates.AddRange(otherTimes._dueDates);
            _startDates.AddRange(otherTimes._startDates);
        }
    }
}
