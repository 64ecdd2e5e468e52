/*
 * Holds a contact's phone numbers as one primary number plus a list of type/number pairs, and
 * takes part in the contact visitor. Subclass constructors fill the protected fields. The
 * properties return the fields themselves, so callers work on the same list instance.
 */
using System.Collections.Generic;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Phones.
    /// </summary>
    class BaseContactPhones : BaseVisitableContacts
    {
        /// <summary>
        /// PrimaryPhone
        /// </summary>
        protected string _primaryPhone;

        /// <summary>
        /// Phones
        /// </summary>
        protected List<KeyValuePair<PhoneTypes.Types, string>> _phones = new List<KeyValuePair<PhoneTypes.Types, string>>();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="parent"></param>
        public BaseContactPhones(BaseContact parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Phones
        /// </summary>
        public List<KeyValuePair<PhoneTypes.Types, string>> Phones { get => _phones; set => _phones = value; }
        /// <summary>
        /// PrimaryPhone
        /// </summary>
        public string PrimaryPhone { get => _primaryPhone; set => _primaryPhone = value; }

        /// <summary>
        /// Calling Visit with this selects the visitor overload for the phones section (double
        /// dispatch).
        /// </summary>
        internal override void Accept(BaseVisitorContacts visitor)
        {
            visitor.Visit(this);
        }
    }
}
