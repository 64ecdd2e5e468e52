/*
 * Two-way sync that picks each pair's direction from per-group start and finish times in settings;
 * unless both time tests pass, the second task goes first to the base Sync.
 */
using System;

namespace ValbeRix.Tasks
{
    class Google2LotusSyncManagerTwoWay : BaseTasksSyncManager
    {
        public Google2LotusSyncManagerTwoWay(TasksIndex index, Settings settings, ProgressInfo tasksInfo)
            : base(index, settings, tasksInfo)
        {

        }

        public override void Sync(BaseTask src, BaseTask dest)
        {
            if (!IsInActiveGroup(src.GroupId, _settings) || !IsInActiveGroup(dest.GroupId, _settings))
                return;
            // Start times come from the first task's group and finish times come from the second
            // task's group.
            DateTime lotusStart = _settings.TskGoogleGroups2[src.GroupId].LotusTimeStart;
            DateTime googleStart = _settings.TskGoogleGroups2[src.GroupId].GoogleTimeStart;
            DateTime lotusFinish = _settings.TskGoogleGroups2[dest.GroupId].LotusTimeFinish;
            DateTime googleFinish = _settings.TskGoogleGroups2[dest.GroupId].GoogleTimeFinish;

            DateTime srcStart, destFinish;
            // The first task's type decides which side's start time and which side's finish time
            // apply.
            if (src.DocType == DocType.Lotus)
            {
                srcStart = lotusStart;
                destFinish = googleFinish;
            }
            else
            {
                srcStart = googleStart;
                destFinish = lotusFinish;
            }
            BaseTask s, d;
            // Example: a Lotus src modified at 10:00 with a Lotus start of 9:00, and a dest
            // modified at 8:00 with a Google finish of 9:30, keeps src first.
            if (src.ModifiedTime > srcStart && dest.ModifiedTime < destFinish)
            {
                d = dest;
                s = src;
            }
            else
            {
                d = src;
                s = dest;
            }
            base.Sync(s, d);
        }
    }
}
