/*
 * Holds a contact's postal addresses as an ordered list of address-type/address pairs and passes
 * itself to a contact visitor. Subclass constructors fill the list, and AddrList returns that same
 * list instance.
 */
using System.Collections.Generic;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Postal addresses.
    /// </summary>
    class BaseContactPostAddr : BaseVisitableContacts
    {
        /// <summary>
        /// AddrList
        /// </summary>
        protected List<KeyValuePair<AddressType, Address>> _addrList = new List<KeyValuePair<AddressType, Address>>();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="parent"></param>
        public BaseContactPostAddr(BaseContact parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// AddrList
        /// </summary>
        public List<KeyValuePair<AddressType, Address>> AddrList { get => _addrList; set => _addrList = value; }

        /// <summary>
        /// Visit with this resolves to the postal-address overload of the visitor.
        /// </summary>
        internal override void Accept(BaseVisitorContacts visitor)
        {
            visitor.Visit(this);
        }
    }
}
