/*
 * Sends every pair with both tasks in active groups to the base Sync with the Lotus task first,
 * whatever their modified times are.
 */
namespace ValbeRix.Tasks
{
    class Lotus2GoogleSyncManager : BaseTasksSyncManager
    {
        public Lotus2GoogleSyncManager(TasksIndex index, Settings settings, ProgressInfo tasksInfo)
            : base(index, settings, tasksInfo)
        {

        }

        public override void Sync(BaseTask lotusTask, BaseTask googleTask)
        {
            if (!IsInActiveGroup(lotusTask.GroupId, _settings) || !IsInActiveGroup(googleTask.GroupId, _settings))
                return;
            base.Sync(lotusTask, googleTask);
        }
    }
}
