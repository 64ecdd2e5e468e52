/*
 * Entry point for a task sync run. It returns Ok at once when the tasks component is disabled;
 * otherwise it logs the sync mode, hands the work to a new TasksEngine and returns that engine's
 * status.
 */
using ValbeRix.Tasks.API;
using Google.Apis.Services;
using log4net;

namespace ValbeRix.Tasks
{
    internal class TasksSynchronize
    {
        private readonly Settings _settings;
        private readonly AldeMexMain _aldeMexMain;
        private readonly ProgressInfo _infoTasks;
        private readonly BaseClientService.Initializer _initiator;
        private readonly UpdateStatusFunc _updateFunc;
        private static readonly ILog _log = LogManager.GetLogger(typeof(TasksSynchronize));

        internal TasksSynchronize(AldeMexMain aldeMexMain, Settings settings, ProgressInfo infoTasks, BaseClientService.Initializer initiator, UpdateStatusFunc updateFunc)
        {
            _settings = settings;
            _aldeMexMain = aldeMexMain;
            _infoTasks = infoTasks;
            _initiator = initiator;
            _updateFunc = updateFunc;
        }


        /// <summary>
        /// Each call builds a fresh TasksEngine, so no dictionaries or processed lists carry over
        /// between runs.
        /// </summary>
        internal AldeMexMain.Status SyncTasks(bool isStartedManually, bool resetLockedIndex, bool isWholeSyncTasks)
        {
            AldeMexMain.Status status = AldeMexMain.Status.Ok;

            // When disabled, no engine is built and no database is opened.
            if (!_settings.TskEnabledComp)
                return status;

            _log.InfoFormat(Lang.Log_AslTskSyncMode,
                SyncModeDescr.GetModeDescr(_settings.TskSyncMode, _settings.TskOneWayRestore));

            var engine = new TasksEngine(_aldeMexMain, _initiator, _settings, _updateFunc, _infoTasks, isWholeSyncTasks, isStartedManually, resetLockedIndex); // There is some logic inside the engine
            status = engine.Synchronize();

            return status;
        }
    }
}
