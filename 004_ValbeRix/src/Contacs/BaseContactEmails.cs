/*
 * Stores a contact's primary email address plus two lists of type-and-address pairs, Emails and
 * EmailsPrev, and accepts a contact visitor.
 */
using System.Collections.Generic;
using ValbeRix;

namespace ValbeRix.Contacs
{
    class BaseContactEmails : BaseVisitableContacts
    {
        protected string _primaryEmail;
        /// <summary>
        /// A list of pairs rather than a dictionary, so one email type can appear with several
        /// addresses.
        /// </summary>
        protected List<KeyValuePair<EmailTypes.Types, string>> _emails = new List<KeyValuePair<EmailTypes.Types, string>>();
        protected List<KeyValuePair<EmailTypes.Types, string>> _emailsPrev = new List<KeyValuePair<EmailTypes.Types, string>>();

        public BaseContactEmails(BaseContact parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// The getter returns the live list and the setter replaces the reference, so anyone still
        /// holding the old list does not see changes made through the new one.
        /// </summary>
        public List<KeyValuePair<EmailTypes.Types, string>> Emails
        {
            get
            {
                return _emails;
            }
            set
            {
                _emails = value;
            }
        }

        public List<KeyValuePair<EmailTypes.Types, string>> EmailsPrev
        {
            get
            {
                return _emailsPrev;
            }
            set
            {
                _emailsPrev = value;
            }
        }

        public string PrimaryEmail
        { 
            get
            {
                return _primaryEmail;
            }
            set
            {
                _primaryEmail = value;
            } 
        }

        override internal void Accept(BaseVisitorContacts visitor)
        {
            visitor.Visit(this);
        }
    }
}
