// Stand-in for the GData contacts client (Google.Contacts) and Google's contacts server: the
// high-level Contact and Group objects, thin views over a ContactEntry / GroupEntry.
using System;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;

namespace Google.Contacts
{
    /// <summary>What Contact and Group share.</summary>
    public abstract class ContactBase : Entry
    {
        private BaseContactEntry BaseEntry
        {
            get { return AtomEntry as BaseContactEntry; }
        }

        public ExtensionCollection<ExtendedProperty> ExtendedProperties
        {
            get { return BaseEntry == null ? null : BaseEntry.ExtendedProperties; }
        }

        /// <summary>True for a contact or group the server returned as deleted.</summary>
        public bool Deleted
        {
            get { return BaseEntry != null && BaseEntry.Deleted; }
        }
    }

    public class Contact : ContactBase
    {
        protected override AtomEntry CreateAtomSubElement()
        {
            return new ContactEntry();
        }

        public ContactEntry ContactEntry
        {
            get { return AtomEntry as ContactEntry; }
        }

        public ExtensionCollection<EMail> Emails { get { return ContactEntry.Emails; } }
        public ExtensionCollection<PhoneNumber> Phonenumbers { get { return ContactEntry.Phonenumbers; } }
        public ExtensionCollection<StructuredPostalAddress> PostalAddresses { get { return ContactEntry.PostalAddresses; } }
        public ExtensionCollection<Organization> Organizations { get { return ContactEntry.Organizations; } }
        public ExtensionCollection<IMAddress> IMs { get { return ContactEntry.IMs; } }
        public ExtensionCollection<GroupMembership> GroupMembership { get { return ContactEntry.GroupMembership; } }

        /// <summary>The contact's gd:name, created empty when the contact has none.</summary>
        public Name Name
        {
            get
            {
                if (ContactEntry.Name == null)
                    ContactEntry.Name = new Name();
                return ContactEntry.Name;
            }
            set { ContactEntry.Name = value; }
        }

        public Uri PhotoUri
        {
            get { return ContactEntry.PhotoUri; }
        }

        public string PhotoEtag
        {
            get { return ContactEntry.PhotoEtag; }
            set { ContactEntry.PhotoEtag = value; }
        }
    }

    public class Group : ContactBase
    {
        protected override AtomEntry CreateAtomSubElement()
        {
            return new GroupEntry();
        }

        public GroupEntry GroupEntry
        {
            get { return AtomEntry as GroupEntry; }
        }

        /// <summary>"Contacts", "Friends", "Family" or "Coworkers" for Google's system groups; null otherwise.</summary>
        public string SystemGroup
        {
            get { return GroupEntry == null ? null : GroupEntry.SystemGroup; }
        }
    }
}
