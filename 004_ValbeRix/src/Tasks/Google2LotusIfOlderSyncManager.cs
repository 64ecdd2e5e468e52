/*
 * Calls the base Sync with the Google task first for pairs whose tasks are both in active groups,
 * but only when the Lotus task is older or unchanged since its last sync.
 */
namespace ValbeRix.Tasks
{
    class Google2LotusIfOlderSyncManager : BaseTasksSyncManager
    {
        public Google2LotusIfOlderSyncManager(TasksIndex index, Settings settings, ProgressInfo tasksInfo)
            : base(index, settings, tasksInfo)
        {

        }

        public override void Sync(BaseTask lotusTask, BaseTask googleTask)
        {
            if (!IsInActiveGroup(lotusTask.GroupId, _settings) || !IsInActiveGroup(googleTask.GroupId, _settings))
                return;
            // The call is skipped when the Lotus task has an edit that is newer than the Google
            // task and made after its last sync.
            if (lotusTask.ModifiedTime < googleTask.ModifiedTime || DatesEqual(lotusTask.ModifiedTime, lotusTask.LastSyncTime))
                base.Sync(googleTask, lotusTask);
        }
    }
}
