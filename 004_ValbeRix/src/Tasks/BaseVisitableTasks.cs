/*
 * A node in a tree of task parts. Each part keeps its parent, and Accept does nothing here, so
 * subclasses choose which visitor overloads run.
 */
namespace ValbeRix.Tasks
{
    internal class BaseVisitableTasks
    {
        public BaseVisitableTasks Parent
        {
            get { return _parent; }
        }
        protected readonly BaseVisitableTasks _parent = null;
        public BaseVisitableTasks(BaseVisitableTasks parent)
        {
            _parent = parent;
        }

        internal virtual void Accept(BaseVisitorTasks visitor)
        {

        }
    }
}
