/*
 * Holds one online task as plain fields next to the Google API Task object it was read from, along
 * with the id of the list it belongs to. Insert, Update and Remove each pass this object to
 * GoogleTasksApi. PushFields copies title, notes, completion and due date onto a Task before it is
 * sent.
 */
using System;
using ValbeRix.Tasks.API;
using Google.Apis.Tasks.v1.Data;
using log4net;

namespace ValbeRix.Tasks.API
{
    class GTask
    {
        public readonly GoogleTasksApi _tasksApi;
        private Settings _settings;
        private readonly string _groupId;
        private readonly string _debugInfo;

        /// <summary>
        /// Underlying API object; it stays null after the four-argument constructor until the Task
        /// setter assigns it.
        /// </summary>
        private Task _task;

        public string Id;
        public string Name;
        public string Comments;
        public DateTime DueDate;
        public DateTime Modified;
        public bool Completed;
        public DateTime CompletedDate;

        private static readonly ILog _log = LogManager.GetLogger(typeof(GTask));

        public string GroupId => _groupId;

        public Task Task
        {
            get { return _task; }
            set { _task = value; }
        }

        public GTask(GoogleTasksApi tasksApi, Settings settings, string groupId, string debugInfo)
        {
            _tasksApi = tasksApi;
            _settings = settings;
            _groupId = groupId;
            _debugInfo = debugInfo;
        }

        /// <summary>
        /// Null name or comments become empty strings, so ComputeTaskHash in TasksEngine can trim
        /// them.
        /// </summary>
        public GTask(GoogleTasksApi tasksApi, Settings settings, Task task, string groupId, string id, string name, string comments, DateTime dueDate, 
            DateTime modified, bool completed, DateTime completedDate) : this(tasksApi, settings, groupId, "")
        {
            _task = task;
            Id = id;
            Name = name ?? string.Empty;
            Comments = comments ?? string.Empty;
            DueDate = dueDate;
            Modified = modified;
            Completed = completed;
            CompletedDate = completedDate;
        }

        public void Insert()
        {
            _tasksApi.InsertTask(this);
        }

        public void Update()
        {
            _tasksApi.UpdateTask(this);
        }

        private void Change(String changeAction)
        {
        }

        public void Remove()
        {
            _tasksApi.RemoveTask(this);
        }

        internal void PushFields(Task toTask)
        {
            toTask.Title = Name;
            toTask.Notes = Comments;

            // A missing Hidden value counts as not hidden.
            bool wasHidden = toTask.Hidden ?? false;

            if (Completed)
            {
                toTask.Status = GoogleHelper.GetEnumAttribute(GoogleTasksHelper.TasksStatus.completed);
                toTask.Completed = CompletedDate;
            }
            else
            {
                // Reopening a hidden task clears Hidden along with Completed.
                if (wasHidden) toTask.Hidden = null;

                toTask.Status = GoogleHelper.GetEnumAttribute(GoogleTasksHelper.TasksStatus.needsAction);
                toTask.Completed = null;
            }

            // Only the calendar day of DueDate is kept: 15:30 on some day becomes midnight UTC of
            // that day, converted to local time. MinValue means no due date.
            if (DueDate > DateTime.MinValue)
                toTask.Due = new DateTime(DueDate.Year, DueDate.Month, DueDate.Day, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();
            else
                toTask.Due = null;
        }

    }
}
