using System;
using ValbeRix.Calendar.Google.Batch;
using ValbeRix.Calendar.Google.Utils;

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

        /// <summary>The account may write events (writer or owner).</summary>
        public bool IsEditor { get; set; }

        /// <summary>The user syncs this calendar (it is checked, or it is the default calendar).</summary>
        public bool IsActiveCal { get; set; }

        /// <summary>The calendar's events are public by default.</summary>
        public bool IsPublicCal { get; set; }

        /// <summary>The account's role in the calendar.</summary>
        internal GoogleCalendarHelper.CalendarAccessRole AccessLevel { get; set; }

        /// <summary>The Google work of this calendar in the current sync.</summary>
        internal BatchData CalBatch { get; set; }

        /// <summary>Token of the last download (null: download everything); the next one after a download.</summary>
        public string SyncToken { get; set; }

        /// <summary>Notes clock (UTC) at the start of the last completed sync; MinValue when there was none.</summary>
        public DateTime SyncTimeLotusStart { get; set; }

        /// <summary>Google clock (UTC) at the start of the last completed sync.</summary>
        public DateTime SyncTimeGoogleStart { get; set; }

        /// <summary>Notes clock (UTC) at the end of the last completed sync.</summary>
        public DateTime SyncTimeLotusFinish { get; set; }

        /// <summary>Google clock (UTC) at the end of the last completed sync.</summary>
        public DateTime SyncTimeGoogleFinish { get; set; }
    }
}
