/*
 * Copies one task's content onto its counterpart on the other side and counts the update. Sync
 * runs a TasksUpdater visitor over the source to fill the destination, saves the destination, logs
 * it, and adds to the counter of the side that was written. DatesEqual tolerates small time
 * differences when dates are compared.
 */
using System;
using ValbeRix.Domino;
using log4net;
using ValbeRix.Tasks.API;

namespace ValbeRix.Tasks
{
    internal class BaseTasksSyncManager
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(BaseTasksSyncManager));
        private static readonly ILog _logStat = LogManager.GetLogger("TasksStat");
        protected readonly TasksIndex _index;
        protected readonly Settings _settings;
        readonly ProgressInfo _tasksInfo;

        public BaseTasksSyncManager(TasksIndex index, Settings settings, ProgressInfo tasksInfo)
        {
            _index = index;
            _settings = settings;
            _tasksInfo = tasksInfo;
        }

        public virtual void Sync(BaseTask src, BaseTask dest)
        {
            TasksUpdater visitor = new TasksUpdater(dest);
            src.Accept(visitor);
            dest.Update();
            _logStat.InfoFormat(Lang.Log_BTasksSyncManUpdatedTo, dest.DocType, BaseTasksAddRemMgr.GetTasksInfo(dest, -1));
            
            // The counter grows by the number of source instances rather than by one, so a task
            // with three instances adds three.
            if (dest.DocType == DocType.Google)
                _tasksInfo.UpdatedToGoogle += src.Times.InstDates.Count;
            else if (dest.DocType == DocType.Lotus)
                _tasksInfo.UpdatedToLotus += src.Times.InstDates.Count;
            else
                _log.WarnFormat(Lang.Log_BTasksSyncUndefDocType, src.Unid, src.TaskIds);
        }

        /// <summary>
        /// A gap of exactly five seconds still counts as equal. Dates 4 s apart are equal; dates 6
        /// s apart are not.
        /// </summary>
        protected internal static bool DatesEqual(DateTime dt1, DateTime dt2)
        {
            // Changes less than 5 sec should be neglected due to round errors
            return (dt1 - dt2).Duration() <= new TimeSpan(0, 0, 5);
        }

        protected static bool IsInActiveGroup(string groupId, Settings settings)
        {
            return settings.TskGoogleGroupChecked2.Contains(groupId);
        }
    }
}
