using System;

namespace ValbeRix
{
    /// <summary>
    /// A Google calendar as the settings keep it (Settings.GoogleCalendars): id, name, and the
    /// marks of its last completed calendar sync (UTC) with the token of its last download.
    /// </summary>
    public class OneCalendar
    {
        public OneCalendar()
        {
        }

        public OneCalendar(string calId, string calName)
        {
            CalId = calId;
            CalName = calName;
        }

        public string CalId { get; set; }
        public string CalName { get; set; }
        public DateTime LotusTimeStart { get; set; }
        public DateTime GoogleTimeStart { get; set; }
        public DateTime LotusTimeFinish { get; set; }
        public DateTime GoogleTimeFinish { get; set; }
        public string SyncToken { get; set; }
    }
}
