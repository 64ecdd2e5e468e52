/*
 * Newest-edit-wins sync for pairs in active groups: the Lotus task goes first to the base Sync
 * when it is judged newer, and the Google task goes first in every other case, including ties.
 */
namespace ValbeRix.Tasks
{
    class UpdateNewerSyncManager : BaseTasksSyncManager
    {
        public UpdateNewerSyncManager(TasksIndex index, Settings settings, ProgressInfo tasksInfo)
            : base(index, settings, tasksInfo)
        {

        }

        public override void Sync(BaseTask lotusTask, BaseTask googleTask)
        {
            if (!IsInActiveGroup(lotusTask.GroupId, _settings) || !IsInActiveGroup(googleTask.GroupId, _settings))
                return;
            bool lotusNewer = false;
            // Lotus wins if it is later and was edited since its last sync, or if it is earlier
            // but Google still equals its own last sync while Lotus does not.
            if (lotusTask.ModifiedTime > googleTask.ModifiedTime && !DatesEqual(lotusTask.ModifiedTime, lotusTask.LastSyncTime))
                lotusNewer = true;
            else if (lotusTask.ModifiedTime < googleTask.ModifiedTime && DatesEqual(googleTask.ModifiedTime, googleTask.LastSyncTime) && !DatesEqual(lotusTask.ModifiedTime, lotusTask.LastSyncTime))
                lotusNewer = true;
            if (lotusNewer)
            {
                base.Sync(lotusTask, googleTask);
            }
            else
            {
                base.Sync(googleTask, lotusTask);
            }
        }
    }
}
