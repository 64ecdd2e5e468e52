/*
 * Holds a contact's birthday and a list of labelled dates, and takes part in a visitor pass over a
 * contact's parts.
 */
using System;
using System.Collections.Generic;

namespace ValbeRix.Contacs
{
    class BaseContactDates : BaseVisitableContacts
    {
        /// <summary>
        /// DateTime.MinValue stays here until something sets a birthday.
        /// </summary>
        protected DateTime _birthday = DateTime.MinValue;
        protected List<KeyValuePair<string, DateTime>> _dates = new List<KeyValuePair<string, DateTime>>();

        public BaseContactDates(BaseContact parent)
        {
            _parent = parent;
        }

        public DateTime Birthday
        {
            get
            {
                return _birthday;
            }
            set
            {
                _birthday = value;
            }
        }

        public List<KeyValuePair<string, DateTime>> Dates
        {
            get
            {
                return _dates;
            }
            set
            {
                _dates = value;
            }
        }

        /// <summary>
        /// Double dispatch: calls the visitor's Visit overload for BaseContactDates.
        /// </summary>
        override internal void Accept(BaseVisitorContacts visitor)
        {
            visitor.Visit(this);
        }
    }
}
