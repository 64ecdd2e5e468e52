/*
 * Base for entry parts that hold a read-only parent link; Accept does nothing here, so subclasses
 * choose which Visit overload runs.
 */
namespace ValbeRix.Notebook
{
    internal class BaseVisitableNbEntries
    {
        public BaseVisitableNbEntries Parent { get { return _parent; } }
        protected readonly BaseVisitableNbEntries _parent = null;

        public BaseVisitableNbEntries(BaseVisitableNbEntries parent)
        {
            _parent = parent;
        }

        internal virtual void Accept(BaseVisitorNbEntries visitor)
        {
        }
    }
}
