/*
 * Visitor base with one empty virtual Visit overload per contact part type, so a subclass
 * overrides only the parts it handles and the others are silently ignored.
 */
namespace ValbeRix.Contacs
{
    internal class BaseVisitorContacts
    {
        public virtual void Visit(BaseContact acceptor)
        {
        }

        public virtual void Visit(BaseContactNames acceptor)
        {
        }

        public virtual void Visit(BaseContactEmails acceptor)
        {
        }

        public virtual void Visit(BaseContactPostAddr acceptor)
        {
        }

        public virtual void Visit(BaseContactPhones acceptor)
        {
        }

        public virtual void Visit(BaseContactDates acceptor)
        {
        }

        public virtual void Visit(BaseContactPersons acceptor)
        {
        }

        public virtual void Visit(BaseContactOthers acceptor)
        {
        }
    }
}
