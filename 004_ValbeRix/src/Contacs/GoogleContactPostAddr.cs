/*
 * Turns each structured postal address of a Google entry into an Address paired with the type
 * mapped from its rel, in the entry's order.
 */
using System.Collections.Generic;
using Google.GData.Extensions;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Google Postal addresses.
    /// </summary>
    class GoogleContactPostAddr : BaseContactPostAddr
    {
        private readonly global::Google.Contacts.Contact _googleDoc;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="googleDoc"></param>
        /// <param name="parent"></param>
        public GoogleContactPostAddr(global::Google.Contacts.Contact googleDoc, GoogleContact parent)
            : base(parent)
        {
            _googleDoc = googleDoc;

            foreach (StructuredPostalAddress spa in _googleDoc.PostalAddresses)
            {
                _addrList.Add(new KeyValuePair<AddressType, Address>(Address.GetTypeByRel(spa.Rel), new Address(spa)));
            }
        }
    }
}
