/*
 * Base for contact parts that hang under a parent part and accept a visitor; Accept does nothing
 * here.
 */
namespace ValbeRix.Contacs
{
    internal class BaseVisitableContacts
    {
        protected BaseVisitableContacts _parent = null;

        public BaseVisitableContacts Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        internal virtual void Accept(BaseVisitorContacts visitor)
        {
        }
    }
}
