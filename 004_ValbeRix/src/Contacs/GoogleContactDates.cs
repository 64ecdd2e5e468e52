/*
 * Reads a Google contact's birthday and events into the dates section. Dates before the 1701
 * cutoff are treated as absent.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Google contact dates.
    /// </summary>
    class GoogleContactDates : BaseContactDates
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="googleDoc"></param>
        /// <param name="parent"></param>
        public GoogleContactDates(global::Google.Contacts.Contact googleDoc, GoogleContact parent)
            : base(parent)
        {
            // Cutoff rule: a birthday earlier than this becomes DateTime.MinValue, and an event
            // must be strictly later than this to be kept.
            var superEarlyDate = new DateTime(1701, 1, 1);
            try
            {
                if (!string.IsNullOrEmpty(googleDoc.ContactEntry.Birthday))
                {
                    // Accepts only the yyyy-MM-dd form. Any other form, such as --03-15, throws;
                    // the exception is caught and logged, and the birthday keeps its base value.
                    _birthday =
                    DateTime.ParseExact(googleDoc.ContactEntry.Birthday, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.AdjustToUniversal);

                    // Example: 1600-05-01 parses, but it is earlier than the cutoff, so it is
                    // stored as MinValue.
                    if (_birthday < superEarlyDate)
                        _birthday = DateTime.MinValue;
                }
            }
            catch (Exception ex)
            {
                _log.WarnFormat(Lang.Log_GoogleContDatesCantParse, googleDoc.ContactEntry.Birthday, ex.Message);
            }

            // This loop is outside the try, so a failure here is not caught by the handler above.
            foreach (global::Google.GData.Contacts.Event googleEvent in googleDoc.ContactEntry.Events)
            {
                // The key is the event's relation, or LABEL: plus its custom label when no
                // relation is set.
                if (googleEvent.When.StartTime > superEarlyDate)
                    _dates.Add(new KeyValuePair<string, DateTime>(string.IsNullOrEmpty(googleEvent.Relation) ? "LABEL:" + googleEvent.Label : googleEvent.Relation, googleEvent.When.StartTime));
            }
        }
    }
}
