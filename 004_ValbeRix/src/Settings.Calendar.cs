using System;
using System.Collections.Generic;
using System.Linq;

namespace ValbeRix
{
    public partial class Settings
    {
        private List<OneCalendar> _googleCalendars = new List<OneCalendar>();

        /// <summary>The Google calendars the calendar sync knows, with the marks of their last sync.</summary>
        public List<OneCalendar> GoogleCalendars
        {
            get { return _googleCalendars; }
            set { _googleCalendars = value ?? new List<OneCalendar>(); }
        }

        /// <summary>
        /// Takes in calendars found in the account (id -> name) that the settings don't know yet;
        /// the default calendar among them is checked. Calendars listed as invisible are unchecked.
        /// </summary>
        public void ChangeSettingCalendars(Dictionary<string, string> addedCals, List<string> invisibleCals)
        {
            foreach (var cal in addedCals ?? new Dictionary<string, string>())
            {
                if (!_googleCalendars.Any(c => c.CalId == cal.Key))
                    _googleCalendars.Add(new OneCalendar(cal.Key, cal.Value));
                if (!GoogleCalendarsAll.Any(c => c.Key == cal.Key))
                    GoogleCalendarsAll.Add(new AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>>(cal.Key,
                        new AldeMexKeyValuePair<string, DateTime>(cal.Value, DateTime.MinValue)));
                if (cal.Key == GoogleDefCalendar && !GoogleCalendarsChecked.Contains(cal.Key))
                    GoogleCalendarsChecked.Add(cal.Key);
            }
            foreach (string id in invisibleCals ?? new List<string>())
                GoogleCalendarsChecked.Remove(id);
        }
    }
}
