// Stand-in for the GData contacts client (Google.GData.Contacts) and Google's contacts server: the
// contact and group entries with their extension collections, as the in-process server stores and
// returns them.
using System;
using Google.GData.Client;
using Google.GData.Extensions;

namespace Google.GData.Contacts
{
    /// <summary>What contact and group entries share: extended properties and the deleted mark.</summary>
    public abstract class BaseContactEntry : AbstractEntry
    {
        private readonly ExtensionCollection<ExtendedProperty> _extendedProperties = new ExtensionCollection<ExtendedProperty>();

        public ExtensionCollection<ExtendedProperty> ExtendedProperties
        {
            get { return _extendedProperties; }
        }

        /// <summary>True for an entry the server returns as deleted (gd:deleted, only with showdeleted=true).</summary>
        public bool Deleted { get; internal set; }
    }

    /// <summary>A contact (category …/contact/2008#contact).</summary>
    public class ContactEntry : BaseContactEntry
    {
        private readonly ExtensionCollection<EMail> _emails = new ExtensionCollection<EMail>();
        private readonly ExtensionCollection<PhoneNumber> _phonenumbers = new ExtensionCollection<PhoneNumber>();
        private readonly ExtensionCollection<StructuredPostalAddress> _postalAddresses = new ExtensionCollection<StructuredPostalAddress>();
        private readonly ExtensionCollection<Organization> _organizations = new ExtensionCollection<Organization>();
        private readonly ExtensionCollection<IMAddress> _ims = new ExtensionCollection<IMAddress>();
        private readonly ExtensionCollection<GroupMembership> _groupMembership = new ExtensionCollection<GroupMembership>();
        private readonly ExtensionCollection<Relation> _relations = new ExtensionCollection<Relation>();
        private readonly ExtensionCollection<Website> _websites = new ExtensionCollection<Website>();
        private readonly ExtensionCollection<UserDefinedField> _userDefinedFields = new ExtensionCollection<UserDefinedField>();
        private readonly ExtensionCollection<Event> _events = new ExtensionCollection<Event>();

        public ExtensionCollection<EMail> Emails { get { return _emails; } }
        public ExtensionCollection<PhoneNumber> Phonenumbers { get { return _phonenumbers; } }
        public ExtensionCollection<StructuredPostalAddress> PostalAddresses { get { return _postalAddresses; } }
        public ExtensionCollection<Organization> Organizations { get { return _organizations; } }
        public ExtensionCollection<IMAddress> IMs { get { return _ims; } }
        public ExtensionCollection<GroupMembership> GroupMembership { get { return _groupMembership; } }
        public ExtensionCollection<Relation> Relations { get { return _relations; } }
        public ExtensionCollection<Website> Websites { get { return _websites; } }
        public ExtensionCollection<UserDefinedField> UserDefinedFields { get { return _userDefinedFields; } }
        public ExtensionCollection<Event> Events { get { return _events; } }

        /// <summary>gd:name (null when the contact has none).</summary>
        public Name Name { get; set; }

        /// <summary>gContact:birthday, "yyyy-MM-dd" or "--MM-dd"; null = none.</summary>
        public string Birthday { get; set; }

        /// <summary>gContact:shortName.</summary>
        public string ShortName { get; set; }

        /// <summary>Address of the contact's photo (…/photos/media/ACCOUNT/HEX); null before insertion.</summary>
        public Uri PhotoUri
        {
            get { return string.IsNullOrEmpty(PhotoLink) ? null : new Uri(PhotoLink); }
        }

        /// <summary>ETag of the photo; null when the contact has no photo. Changes with every new photo.</summary>
        public string PhotoEtag { get; set; }

        internal string PhotoLink;
        internal string PhotoContentType;
    }

    /// <summary>A contact group (category …/contact/2008#group).</summary>
    public class GroupEntry : BaseContactEntry
    {
        /// <summary>gContact:systemGroup id ("Contacts", "Friends", "Family", "Coworkers"); null for a user group.</summary>
        public string SystemGroup { get; internal set; }
    }
}
