/*
 * Builds a contact's name fields from a Google entry and falls back step by step so that the full
 * name is filled whenever the entry offers any name or email.
 */
using ValbeRix.Contacs.Google;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Google contact names.
    /// </summary>
    class GoogleContactNames : BaseContactNames
    {
        private readonly global::Google.Contacts.Contact _googleDoc;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="googleDoc"></param>
        /// <param name="parent"></param>
        /// <param name="settings"></param>
        public GoogleContactNames(global::Google.Contacts.Contact googleDoc, GoogleContact parent, Settings settings)
            : base(parent)
        {
            _googleDoc = googleDoc;
            _prefix = _googleDoc.Name.NamePrefix;
            _suffix = _googleDoc.Name.NameSuffix;
            // Full, first and last names become empty rather than null. Prefix, suffix, middle
            // name and short name may stay null.
            _fullName = _googleDoc.Name.FullName ?? "";
            // Commas become spaces. Example: Doe, John becomes Doe  John before the final trim.
            if (!string.IsNullOrEmpty(_fullName) && _fullName.Contains(","))
                _fullName = _fullName.Replace(",", " ");
            _firstName = _googleDoc.Name.GivenName ?? "";
            _lastName = _googleDoc.Name.FamilyName ?? "";
            _middleName = _googleDoc.Name.AdditionalName;
            _shortName = _googleDoc.ContactEntry.ShortName;

            // First fallback: first and last name joined by a space. With only a last name, such
            // as Doe, Trim removes the leading space.
            if (string.IsNullOrEmpty(_fullName))
            {
                _fullName = string.Empty;
                if (!string.IsNullOrEmpty(_firstName))
                    _fullName = _firstName;
                if (!string.IsNullOrEmpty(_lastName))
                    _fullName = (_fullName + " " + _lastName).Trim();
            }

            // Second fallback: the first email address, used only when the entry has at least one.
            if (string.IsNullOrEmpty(_fullName))
            {
                if (googleDoc.Emails != null && googleDoc.Emails.Count > 0)
                    _fullName = googleDoc.Emails[0].Address;
            }

            _fullName = StringUtils.FullTrim(_fullName, true);
        }
    }
}
