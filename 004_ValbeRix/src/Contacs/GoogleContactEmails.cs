/*
 * Copies a Google contact's non-empty email addresses, each tagged with a type mapped from its rel
 * value, and chooses the primary address.
 */
using System.Collections.Generic;
using Google.GData.Extensions;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Google emails.
    /// </summary>
    class GoogleContactEmails : BaseContactEmails
    {
        private readonly global::Google.Contacts.Contact _googleDoc;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="googleDoc"></param>
        /// <param name="parent"></param>
        public GoogleContactEmails(global::Google.Contacts.Contact googleDoc, GoogleContact parent)
            : base(parent)
        {
            _googleDoc = googleDoc;

            foreach (EMail email in _googleDoc.Emails)
            {
                if (!string.IsNullOrEmpty(email.Address))
                {
                    _emails.Add(new KeyValuePair<EmailTypes.Types, string>(EmailTypes.GetTypeByRel(email.Rel), email.Address));

                    // The first address flagged primary wins; later primary flags are ignored.
                    if (email.Primary && string.IsNullOrEmpty(_primaryEmail))
                        _primaryEmail = email.Address;
                }
            }

            // With no primary flag, the first listed address is used. Example: a, b (primary), c
            // (primary) gives b; a, b with no flag gives a.
            if (string.IsNullOrEmpty(_primaryEmail) && _emails.Count > 0)
                _primaryEmail = _emails[0].Value;
        }
    }
}
