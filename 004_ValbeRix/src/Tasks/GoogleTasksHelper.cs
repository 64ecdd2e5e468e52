/*
 * Holds the Google task status enum, whose member names match the Tasks API status strings.
 */
using Google.Apis.Tasks;
using Google.Apis.Tasks.v1;
using Google.Apis.Tasks.v1.Data;

namespace ValbeRix.Tasks
{
    static class GoogleTasksHelper
    {
        public enum TasksStatus
        {
            needsAction,
            completed,
        }
    }
}
