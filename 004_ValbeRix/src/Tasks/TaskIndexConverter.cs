using Google.Apis.Services;
using log4net;
using ValbeRix.Domino;

namespace ValbeRix.Tasks
{
    /// <summary>
    /// Moves the tasks data of versions before AldeMex 5 (kept for the old Tasks web pages and
    /// their ids) to the Google Tasks API. Those ids can't be matched with the API's ids any more,
    /// so nothing is carried over: the settings are only marked as converted.
    /// </summary>
    public static class TaskIndexConverter
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(TaskIndexConverter));

        /// <summary>
        /// Marks current and target as converted. Returns true when task data was converted (the
        /// settings window then shows the task lists again); false when there was nothing to do.
        /// </summary>
        public static bool ConvertToAldeMex5(Settings current, Settings target, bool fromUi, NotesDatabase mailDb, BaseClientService.Initializer initializer)
        {
            if (current.TskConvertedToAldeMex5 && target.TskConvertedToAldeMex5)
                return false;

            _log.Debug("Tasks settings marked as converted to AldeMex 5; no earlier task data is carried over.");
            current.TskConvertedToAldeMex5 = true;
            target.TskConvertedToAldeMex5 = true;
            return false;
        }
    }
}
