/*
 * Base node of a visitable document tree: each node keeps a parent link and a CanSync flag, and
 * Accept does nothing unless a subclass overrides it.
 */
namespace ValbeRix
{
    class BaseVisitable
    {
        protected BaseVisitable _parent = null;
        protected bool _canSync = true;

        public BaseVisitable Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public bool CanSync
        {
            get {return _canSync;}
            set{_canSync = value;}
        }

        internal virtual void Accept(BaseVisitor visitor)
        {

        }   
    }
}
