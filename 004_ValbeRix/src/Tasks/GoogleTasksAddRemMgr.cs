/*
 * Creates Google tasks from Lotus tasks and deletes Google tasks, ignoring groups the settings do
 * not mark as checked. Add turns each selected Lotus instance into its own Google task, inserts
 * it, records it in the index and counts it. Remove deletes through the base class and then drops
 * the ids from the map of all Google tasks supplied by the caller.
 */
using System;
using ValbeRix.Domino;
using log4net;
using ValbeRix.Tasks.API;
using System.Collections.Generic;

namespace ValbeRix.Tasks
{
    internal class GoogleTasksAddRemMgr : BaseTasksAddRemMgr
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleTasksAddRemMgr));
        private static readonly ILog _logStat = LogManager.GetLogger("TasksStat");

        readonly GoogleTasksApi _tasksApi;
        private Dictionary<string, GTask> _allGoogleTasks;
        
        public GoogleTasksAddRemMgr(TasksIndex index, Settings settings, ProgressInfo taskInfo,
            GoogleTasksApi tasksApi, Dictionary<string, GTask> allGoogleTasks, TasksEngine tasksEngine)
            : base(index, settings, taskInfo, tasksEngine)
        {
            _tasksApi = tasksApi;
            _allGoogleTasks = allGoogleTasks;
        }

        // If instDates = null - all instances are conflicted and should be added

        public override List<BaseTask> Add(BaseTask lotusTask, List<DateTime> instDates)
        {
            List<BaseTask> gTasks = new List<BaseTask>();
            // A task outside a checked group yields an empty list, as does a task flagged as
            // completed long ago below.
            if (!_settings.TskGoogleGroupChecked2.Contains(lotusTask.GroupId))
                return gTasks;

            if (lotusTask.SkipTaskCompletedAgo)
            {
                _log.DebugFormat(Lang.Log_GTasksAddRemSkippedLongAgo,
                    lotusTask.Times.DueDates.Count > 0 ? lotusTask.Times.DueDates[0].ToString() : "-no due date-", lotusTask.Unid);
                return gTasks;
            }

            // Each Lotus instance becomes one Google task. Instances A, B, C with instDates [B]
            // yield a single Google task for B. A start or due date missing at index i is passed
            // as MinValue.
            for (int i = 0; i < lotusTask.Times.InstDates.Count; i++)
            {
                if (instDates == null || instDates.Contains(lotusTask.Times.InstDates[i]))
                {
                    GTask newGoogleTask = new GTask(_tasksApi, _settings, lotusTask.GroupId, "Unid: " + lotusTask.MainUnid);

                    GoogleTasksCreator visitor = new GoogleTasksCreator(newGoogleTask, 
                        lotusTask.Times.StartDates.Count > i ? lotusTask.Times.StartDates[i] : DateTime.MinValue, 
                        lotusTask.Times.DueDates.Count > i ? lotusTask.Times.DueDates[i] : DateTime.MinValue, _settings);
                    lotusTask.Accept(visitor);

                    newGoogleTask.Insert();

                    // The index entry is written after Insert. It uses the Id and Modified value
                    // the Google task has at that point, plus a hash of its content.
                    _index.AddEntry(DocType.Google, lotusTask.MainUnid, lotusTask.Unid, 
                        new List<string> { newGoogleTask.Id }, new List<DateTime> { lotusTask.Times.InstDates[i] }, 
                        new List<string> { TasksEngine.ComputeTaskHash(newGoogleTask) }, lotusTask.GroupId, newGoogleTask.Modified);

                    _logStat.InfoFormat(Lang.Log_GTasksAddRemAddedToGoogle, GetTasksInfo(lotusTask, i));
                    _taskInfo.GoogleNew++;
                    gTasks.Add(new GoogleTask(newGoogleTask, _index, _settings, _taskInfo, null));
                }
            }
            return gTasks;
        }

        public override void Remove(BaseTask doc)
        {
            if (!_settings.TskGoogleGroupChecked2.Contains(doc.GroupId))
                return;

            _log.Debug(Lang.Log_GTasksAddRemDelFromGoogle);
            base.Remove(doc);

            _taskInfo.GoogleDel++;
            _logStat.InfoFormat(Lang.Log_GTasksAddRemDelFromGoogle2, GetTasksInfo(doc, -1));

            // This is the same map object given to the constructor, so removing the ids here also
            // removes them from the caller's map of Google tasks.
            if (doc.TaskIds != null)
            {
                foreach (string taskId in doc.TaskIds)
                {
                    if (!string.IsNullOrEmpty(taskId) && _allGoogleTasks.ContainsKey(taskId))
                        _allGoogleTasks.Remove(taskId);
                }
            }
        }
    }
}
