using System;

namespace ValbeRix.Tasks
{
    /// <summary>
    /// The default task list of the settings (TskGoogleGroupDef2) is not among the account's task
    /// lists; the run ends with AldeMexMain.Status.WrongDefaultTask.
    /// </summary>
    internal class DefaultTaskIsNotFound : Exception
    {
        public DefaultTaskIsNotFound(string groupId)
            : base(Lang.F4_Sett_4Tsk3Goo_msgDefTasksListNotSelected + " (" + groupId + ")")
        {
        }
    }
}
