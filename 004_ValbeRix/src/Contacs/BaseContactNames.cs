/*
 * Holds a contact's name parts as plain fields with matching get/set properties, kept next to the
 * owning contact, and hands itself to a contacts visitor through Accept so the visitor's
 * name-specific handling runs.
 */
namespace ValbeRix.Contacs
{
    /// <summary>
    /// The name parts of a contact; the subclasses read them from their side.
    /// </summary>
    internal class BaseContactNames : BaseVisitableContacts
    {
        protected string _prefix;
        protected string _suffix;
        protected string _fullName;
        protected string _firstName;
        protected string _middleName;
        protected string _lastName;
        protected string _shortName;

        public BaseContactNames(BaseContact parent)
        {
            // Stores the owning contact in the field inherited from the base class; nothing here
            // checks it for null.
            _parent = parent;
        }

        public string Prefix { get { return _prefix; } set { _prefix = value; } }
        public string Suffix { get { return _suffix; } set { _suffix = value; } }
        public string FullName { get { return _fullName; } set { _fullName = value; } }
        public string FirstName { get { return _firstName; } set { _firstName = value; } }
        public string MiddleName { get { return _middleName; } set { _middleName = value; } }
        public string LastName { get { return _lastName; } set { _lastName = value; } }
        public string ShortName { get { return _shortName; } set { _shortName = value; } }

        internal override void Accept(BaseVisitorContacts visitor)
        {
            // Passing this picks the visitor's overload for BaseContactNames.
            visitor.Visit(this);
        }
    }
}
