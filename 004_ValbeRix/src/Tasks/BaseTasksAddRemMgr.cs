/*
 * Base for managers that add tasks to one side of the sync and delete them from it. Subclasses
 * supply Add. Remove deletes through the task itself and then drops its index entries.
 * GetTasksInfo builds the label used in the statistics log.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace ValbeRix.Tasks
{
    internal abstract class BaseTasksAddRemMgr
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(BaseTasksAddRemMgr));

        protected TasksIndex _index;
        protected Settings _settings;
        protected ProgressInfo _taskInfo;
        protected TasksEngine _tasksEngine;
        public abstract List<BaseTask> Add(BaseTask doc, List<DateTime> instDates);

        protected BaseTasksAddRemMgr(TasksIndex index, Settings settings, ProgressInfo taskInfo, TasksEngine tasksEngine)
        {
            _index = index;
            _settings = settings;
            _taskInfo = taskInfo;
            _tasksEngine = tasksEngine;
        }

        public virtual void Remove(BaseTask doc)
        {
            // If response was removed -- main doc should be removed and vice versa.
            doc.Remove();
            RemoveFromIndex(doc);
        }

        /// <summary>
        /// A task with Google ids is removed from the index one id at a time. A task whose id list
        /// is null or empty is removed by its main unid instead.
        /// </summary>
        private void RemoveFromIndex(BaseTask task)
        {
            if (task.TaskIds != null && task.TaskIds.Count > 0)
            {
                foreach (string gTaskId in task.TaskIds)
                    _index.RemoveGoogleId(gTaskId, true);
            }
            else
                _index.RemoveMainUnid(task.MainUnid);
        }

        /// <summary>
        /// For each instance this lists the due date, or the start date when the due date is unset,
        /// in short date format. A negative ind includes every instance; otherwise only that index
        /// is included. Example: due [unset, D2] and start [S1, S2] with ind -1 give "Subject (S1,
        /// D2)", and ind 0 gives "Subject (S1)". When no date is found, the bare subject is
        /// returned.
        /// </summary>
        internal static string GetTasksInfo(BaseTask task, int ind)
        {
            List<string> userChanges = new List<string>();
            for (int i = 0; i < task.Times.DueDates.Count; i++)
            {
                DateTime changingTime = DateTime.MinValue;
                if (task.Times.DueDates[i] != DateTime.MinValue)
                    changingTime = task.Times.DueDates[i];
                else if (task.Times.StartDates.Count > i && task.Times.StartDates[i] != DateTime.MinValue)
                    changingTime = task.Times.StartDates[i];

                if(changingTime != DateTime.MinValue && (ind < 0 || ind == i))
                    userChanges.Add(changingTime.ToString("d"));
            }
            return task.Subject.Subject + (userChanges.Count <= 0 ? "" : " (" + string.Join(", ", userChanges.ToArray()) + ")");
        }

    }
}
