/*
 * Completion state of a task, compared for equality only and visited like the other task
 * components.
 */
using System;
using ValbeRix.Domino;

namespace ValbeRix.Tasks
{
    class BaseTaskOther : BaseVisitableTasks, IComparable<BaseTaskOther>
    {
        protected bool _completed;
        /// <summary>
        /// MinValue means no completion date.
        /// </summary>
        protected DateTime _completedDate = DateTime.MinValue;

        public bool Completed
        {
            get { return _completed; }
            set { _completed = value; }
        }

        public DateTime CompletedDate
        {
            get { return _completedDate; }
            set { _completedDate = value; }
        }

        public BaseTaskOther(BaseVisitableTasks parent) : base(parent)
        {
        }

        /// <summary>
        /// Returns 1 when the completed flags differ, or when both are completed with different
        /// dates; dates of unfinished tasks are ignored.
        /// </summary>
        public int CompareTo(BaseTaskOther other)
        {
            if (_completed != other._completed)
                return 1;
            if (_completed && _completedDate != other._completedDate)
                return 1;
            return 0;
        }

        internal override void Accept(BaseVisitorTasks visitor)
        {
            visitor.Visit(this);
        }

        public virtual void Clear()
        {
        }
    }
}
