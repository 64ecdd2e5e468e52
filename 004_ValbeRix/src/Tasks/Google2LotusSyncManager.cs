/*
 * Sends every pair with both tasks in active groups to the base Sync with the Google task first,
 * whatever their modified times are.
 */
namespace ValbeRix.Tasks
{
    class Google2LotusSyncManager : BaseTasksSyncManager
    {
        public Google2LotusSyncManager(TasksIndex index, Settings settings, ProgressInfo tasksInfo)
            : base(index, settings, tasksInfo)
        {

        }

        public override void Sync(BaseTask lotusTask, BaseTask googleTask)
        {
            if (!IsInActiveGroup(lotusTask.GroupId, _settings) || !IsInActiveGroup(googleTask.GroupId, _settings))
                return;
            base.Sync(googleTask, lotusTask);
        }
    }
}
