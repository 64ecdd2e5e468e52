/*
 * Calls the base Sync with the Lotus task first for pairs whose tasks are both in active groups,
 * but only when the Google task is older or unchanged since its last sync.
 */
namespace ValbeRix.Tasks
{
    class Lotus2GoogleIfOlderSyncManager : BaseTasksSyncManager
    {
        public Lotus2GoogleIfOlderSyncManager(TasksIndex index, Settings settings, ProgressInfo tasksInfo)
            : base(index, settings, tasksInfo)
        {

        }

        public override void Sync(BaseTask lotusTask, BaseTask googleTask)
        {
            if (!IsInActiveGroup(lotusTask.GroupId, _settings) || !IsInActiveGroup(googleTask.GroupId, _settings))
                return;
            // The call is skipped when the Google task has an edit that is newer than the Lotus
            // task and made after its last sync.
            if (googleTask.ModifiedTime < lotusTask.ModifiedTime || DatesEqual(googleTask.ModifiedTime, googleTask.LastSyncTime))
                base.Sync(lotusTask, googleTask);
        }
    }
}
