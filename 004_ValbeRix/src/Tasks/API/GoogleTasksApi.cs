using System;
using System.Collections.Generic;
using Google.Apis.Services;
using Google.Apis.Tasks.v1;
using Google.Apis.Tasks.v1.Data;
using log4net;

namespace ValbeRix.Tasks.API
{
    /// <summary>
    /// The account's task lists and tasks through the Google Tasks API. Times read from Google
    /// are given in local time; due dates keep only their (UTC) day.
    /// </summary>
    public class GoogleTasksApi
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleTasksApi));
        /// <summary>Page size of the list requests (the most the API gives at once).</summary>
        private const int PageSize = 100;

        private readonly Settings _settings;
        private readonly TasksService _service;
        private readonly DateTime _startTime;
        private readonly DateTime _startTimeGoogle;

        /// <summary>
        /// startTime is the local time the run started and startTimeGoogle Google's time then
        /// (MinValue when unknown): a task whose answer carries no modification time gets
        /// Google's time now.
        /// </summary>
        public GoogleTasksApi(Settings settings, BaseClientService.Initializer initializer, DateTime startTime, DateTime startTimeGoogle)
        {
            _settings = settings;
            _service = new TasksService(initializer);
            _startTime = startTime;
            _startTimeGoogle = startTimeGoogle;
        }

        /// <summary>All task lists of the account, the default list first.</summary>
        public List<GoogleTasksGroup> GetTaskGroups()
        {
            var groups = new List<GoogleTasksGroup>();
            string pageToken = null;
            do
            {
                var request = _service.Tasklists.List();
                request.MaxResults = PageSize;
                request.PageToken = pageToken;
                TaskLists page = request.Execute();
                if (page.Items != null)
                    foreach (TaskList list in page.Items)
                        groups.Add(new GoogleTasksGroup(list.Title, list.Id, ToLocal(list.Updated) ?? DateTime.MinValue));
                pageToken = page.NextPageToken;
            } while (!string.IsNullOrEmpty(pageToken));
            return groups;
        }

        /// <summary>The tasks of one list, the completed and hidden ones too (not the deleted).</summary>
        internal List<GTask> GetTasksForOneGroup(string groupId)
        {
            var tasks = new List<GTask>();
            string pageToken = null;
            do
            {
                var request = _service.Tasks.List(groupId);
                request.MaxResults = PageSize;
                request.PageToken = pageToken;
                request.ShowCompleted = true;
                request.ShowHidden = true;
                request.ShowDeleted = false;
                global::Google.Apis.Tasks.v1.Data.Tasks page = request.Execute();
                if (page.Items != null)
                    foreach (Task task in page.Items)
                        tasks.Add(new GTask(this, _settings, task, groupId, task.Id, task.Title, task.Notes,
                            task.Due.HasValue ? ToUtc(task.Due.Value).Date : DateTime.MinValue,
                            ToLocal(task.Updated) ?? DateTime.MinValue,
                            task.Status == GoogleHelper.GetEnumAttribute(GoogleTasksHelper.TasksStatus.completed),
                            ToLocal(task.Completed) ?? DateTime.MinValue));
                pageToken = page.NextPageToken;
            } while (!string.IsNullOrEmpty(pageToken));
            _log.DebugFormat("{0} tasks in task list {1}", tasks.Count, groupId);
            return tasks;
        }

        /// <summary>Creates the task in its list; sets its Id, Task and Modified from the answer.</summary>
        internal void InsertTask(GTask gTask)
        {
            var task = new Task();
            gTask.PushFields(task);
            Task created = _service.Tasks.Insert(task, gTask.GroupId).Execute();
            TakeAnswer(gTask, created);
        }

        /// <summary>Writes the task's fields (every field is replaced); refreshes Task and Modified.</summary>
        internal void UpdateTask(GTask gTask)
        {
            var task = gTask.Task ?? new Task();
            gTask.PushFields(task);
            task.Id = gTask.Id;
            Task updated = _service.Tasks.Update(task, gTask.GroupId, gTask.Id).Execute();
            TakeAnswer(gTask, updated);
        }

        internal void RemoveTask(GTask gTask)
        {
            _service.Tasks.Delete(gTask.GroupId, gTask.Id).Execute();
        }

        private void TakeAnswer(GTask gTask, Task answer)
        {
            gTask.Id = answer.Id;
            gTask.Task = answer;
            gTask.Modified = ToLocal(answer.Updated) ?? GoogleNow();
        }

        /// <summary>Google's time now, from the times given at the start; else the local time.</summary>
        private DateTime GoogleNow()
        {
            if (_startTime == DateTime.MinValue || _startTimeGoogle == DateTime.MinValue)
                return DateTime.Now;
            return _startTimeGoogle + (DateTime.Now - _startTime);
        }

        /// <summary>The time in local time; a time of unknown kind counts as UTC (as Google sends it).</summary>
        private static DateTime? ToLocal(DateTime? time)
        {
            if (!time.HasValue)
                return null;
            return time.Value.Kind == DateTimeKind.Local ? time.Value : ToUtc(time.Value).ToLocalTime();
        }

        private static DateTime ToUtc(DateTime time)
        {
            switch (time.Kind)
            {
                case DateTimeKind.Local:
                    return time.ToUniversalTime();
                case DateTimeKind.Unspecified:
                    return DateTime.SpecifyKind(time, DateTimeKind.Utc);
                default:
                    return time;
            }
        }
    }
}
