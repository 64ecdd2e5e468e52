/*
 * Copies every Google phone number with a type mapped from its rel, and records the first number
 * flagged primary.
 */
using System.Collections.Generic;
using Google.GData.Extensions;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Google Phones.
    /// </summary>
    class GoogleContactPhones : BaseContactPhones
    {
        private readonly global::Google.Contacts.Contact _googleDoc;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="googleDoc"></param>
        /// <param name="parent"></param>
        public GoogleContactPhones(global::Google.Contacts.Contact googleDoc, GoogleContact parent)
            : base(parent)
        {
            _googleDoc = googleDoc;

            foreach (PhoneNumber phoneNumber in _googleDoc.Phonenumbers)
            {
                // Unlike emails, numbers are not checked for empty values, and there is no
                // fallback: with no primary flag, the primary phone stays unset.
                if (phoneNumber.Primary && string.IsNullOrEmpty(_primaryPhone))
                    _primaryPhone = phoneNumber.Value;

                _phones.Add(new KeyValuePair<PhoneTypes.Types, string>(PhoneTypes.GetTypeByRel(phoneNumber.Rel), phoneNumber.Value));
            }
        }
    }
}
