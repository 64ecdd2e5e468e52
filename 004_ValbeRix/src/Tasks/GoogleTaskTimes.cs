/*
 * Times for a task read from Google. There is always exactly one instance: its instance date comes
 * from the index by Google id, its due date is the date part of the task's due date, and it has no
 * start date.
 */
using System;

using log4net;
using ValbeRix.Tasks.API;
using System.Collections.Generic;

namespace ValbeRix.Tasks
{
    internal class GoogleTaskTimes : BaseTaskTimes
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleTaskTimes));

        public GoogleTaskTimes(BaseVisitableTasks parent, GTask googleTask, TasksIndex index)
            : base(parent)
        {
            _instDates = new List<DateTime>();
            _instDates.Add(index.GetInstDateByGoogleId(googleTask.Id));
            _dueDates = new List<DateTime>();
            _dueDates.Add(googleTask.DueDate.Date);
            _startDates = new List<DateTime>();
            _startDates.Add(DateTime.MinValue);
        }
    }
}
