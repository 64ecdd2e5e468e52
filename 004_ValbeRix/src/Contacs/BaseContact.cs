using System;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// One contact of either side (GoogleContact, LotusContact): its ids, times and the parts a
    /// visitor walks through. The subclasses fill the protected fields in their constructors.
    /// </summary>
    internal abstract class BaseContact : BaseVisitableContacts
    {
        /// <summary>Google contact id (empty for a Notes document not yet paired).</summary>
        protected string _id;
        /// <summary>Notes UNID (empty for a Google contact not yet paired).</summary>
        protected string _unid;
        protected string _selfUri;
        protected DocType _docType;
        protected bool _isReadOnly;
        /// <summary>Last change; a field, as the Google side moves it forward by ref.</summary>
        protected DateTime _modifiedTime = DateTime.MinValue;
        /// <summary>Change time stored in the index at the last sync of this contact.</summary>
        protected DateTime _lastSyncTime = DateTime.MinValue;

        protected BaseContactNames _names;
        protected BaseContactEmails _emails;
        protected BaseContactPostAddr _postAddress;
        protected BaseContactPhones _phones;
        protected BaseContactDates _dates;
        protected BaseContactPersons _persons;
        protected BaseContactOthers _others;

        public string Id { get { return _id; } }
        public string Unid { get { return _unid; } }
        public string SelfUri { get { return _selfUri; } }
        public DocType DocType { get { return _docType; } }
        public bool IsReadOnly { get { return _isReadOnly; } }
        public DateTime ModifiedTime { get { return _modifiedTime; } }
        public DateTime LastSyncTime { get { return _lastSyncTime; } }

        public BaseContactNames Names { get { return _names; } }
        public BaseContactEmails Emails { get { return _emails; } }
        public BaseContactPostAddr PostAddress { get { return _postAddress; } }
        public BaseContactPhones Phones { get { return _phones; } }
        public BaseContactDates Dates { get { return _dates; } }
        public BaseContactPersons Persons { get { return _persons; } }
        public BaseContactOthers Others { get { return _others; } }

        /// <summary>
        /// Set by MarkEmptyContact: the contact has no name and the user chose to skip such
        /// contacts (Settings.ContSkipEmpty); it is then neither created nor synced.
        /// </summary>
        public bool SkipContactByEmptyName { get; private set; }

        /// <summary>
        /// Called last in the subclass constructors, once the names are filled: a contact whose
        /// full, first and last names are all empty is marked to be skipped when the settings say
        /// so.
        /// </summary>
        protected void MarkEmptyContact(Settings settings)
        {
            SkipContactByEmptyName = settings.ContSkipEmpty
                && (_names == null
                    || (string.IsNullOrEmpty(_names.FullName) && string.IsNullOrEmpty(_names.FirstName) && string.IsNullOrEmpty(_names.LastName)));
        }

        /// <summary>Removes the contact on its side; true when done or queued.</summary>
        public abstract bool Remove();

        /// <summary>Writes the contact's parts (as set by a ContactsUpdater) to its side.</summary>
        public abstract void Update();

        /// <summary>
        /// Sends the visitor on to the parts. Names go before Others: the Notes writer of Others
        /// reads the FullName item that the names wrote.
        /// </summary>
        internal override void Accept(BaseVisitorContacts visitor)
        {
            if (_names != null) _names.Accept(visitor);
            if (_emails != null) _emails.Accept(visitor);
            if (_postAddress != null) _postAddress.Accept(visitor);
            if (_phones != null) _phones.Accept(visitor);
            if (_dates != null) _dates.Accept(visitor);
            if (_persons != null) _persons.Accept(visitor);
            if (_others != null) _others.Accept(visitor);
        }

        /// <summary>For the log: the name, else the first e-mail, with the side.</summary>
        public override string ToString()
        {
            string name = _names == null ? null : _names.FullName;
            if (string.IsNullOrEmpty(name) && _emails != null && _emails.Emails.Count > 0)
                name = _emails.Emails[0].Value;
            return _docType + " \"" + name + "\"";
        }
    }
}
