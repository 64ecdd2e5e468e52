/*
 * Visitor with one empty overload per task part, so a derived visitor overrides only the parts it
 * handles.
 */
namespace ValbeRix.Tasks
{
    internal class BaseVisitorTasks
    {
        public virtual void Visit(BaseTask acceptor)
        {

        }
        public virtual void Visit(BaseTaskSubject acceptor)
        {

        }
        public virtual void Visit(BaseTaskContent acceptor)
        {

        }
        public virtual void Visit(BaseTaskTimes acceptor)
        {

        }
        public virtual void Visit(BaseTaskOther acceptor)
        {

        }
    }
}
