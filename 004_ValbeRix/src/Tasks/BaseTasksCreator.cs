/*
 * Empty visitor base that the task creators of each side derive from.
 */
using ValbeRix.Domino;
using log4net;

namespace ValbeRix.Tasks
{
    internal class BaseTasksCreator : BaseVisitorTasks
    {
        public BaseTasksCreator()
        {
        }
    }
}
