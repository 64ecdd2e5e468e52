using System;

namespace ValbeRix
{
    /// <summary>
    /// One Google calendar of the account as a sync works with it: its ids and names, the
    /// account's rights in it, whether the user syncs it, and the marks of its last sync.
    /// </summary>
    public partial class BaseCalendarOne
    {
        /// <summary>The calendar id (for the primary calendar the account's e-mail).</summary>
        public string CalId { get; set; }

        /// <summary>The calendar's name as the account sees it.</summary>
        public string CalName { get; set; }

        /// <summary>The name used for the calendar in Notes (categories, GoogleCalendar item).</summary>
        public string NameNotes { get; set; }

        /// <summary>The calendar's time zone (IANA id).</summary>
        public string TimeZone { get; set; }
    }
}
