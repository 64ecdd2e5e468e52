using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using log4net;
using ValbeRix.Calendar.Google.Batch;
using ValbeRix.Calendar.Google.Utils;
using ValbeRix.Domino;

namespace ValbeRix
{
    /// <summary>
    /// The Google calendars of the account (its calendar list), each with the settings' choice
    /// whether it is synced and the marks of its last sync.
    /// </summary>
    public partial class GoogleCalendars
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleCalendars));

        /// <summary>Profile document of the mail database that lists the calendars for Notes.</summary>
        internal const string CalendarProfile = "CalendarProfile";
        internal const string CalendarListItem = "GoogleCalendars";

        private readonly Settings _settings;
        private readonly List<BaseCalendarOne> _custCalendars = new List<BaseCalendarOne>();

        /// <summary>Reads the calendar list of the account of <paramref name="service"/>.</summary>
        public GoogleCalendars(BaseClientService.Initializer initializer, CalendarService service, Settings settings, AldeMexMain aldeMexMain)
        {
            _settings = settings;
            string pageToken = null;
            do
            {
                var request = service.CalendarList.List();
                request.PageToken = pageToken;
                CalendarList page = request.Execute();
                foreach (var entry in page.Items ?? new List<CalendarListEntry>())
                {
                    if (entry.Deleted == true || _custCalendars.Any(c => c.CalId == entry.Id))
                        continue;
                    _custCalendars.Add(CreateCalendar(entry, service, aldeMexMain));
                }
                pageToken = page.NextPageToken;
            }
            while (!string.IsNullOrEmpty(pageToken));
        }

        private BaseCalendarOne CreateCalendar(CalendarListEntry entry, CalendarService service, AldeMexMain aldeMexMain)
        {
            GoogleCalendarHelper.CalendarAccessRole role;
            if (!Enum.TryParse(entry.AccessRole, false, out role))
                role = GoogleCalendarHelper.CalendarAccessRole.reader;
            string name = !string.IsNullOrEmpty(entry.SummaryOverride) ? entry.SummaryOverride : entry.Summary ?? entry.Id;
            var cal = new BaseCalendarOne
            {
                CalId = entry.Id,
                CalName = name,
                NameNotes = name,
                TimeZone = entry.TimeZone,
                AccessLevel = role,
                IsEditor = role == GoogleCalendarHelper.CalendarAccessRole.writer || role == GoogleCalendarHelper.CalendarAccessRole.owner,
                IsActiveCal = _settings.GoogleCalendarsChecked.Contains(entry.Id) || entry.Id == _settings.GoogleDefCalendar,
            };
            var saved = _settings.GoogleCalendars.FirstOrDefault(c => c.CalId == entry.Id);
            if (saved != null)
            {
                cal.SyncTimeLotusStart = saved.LotusTimeStart;
                cal.SyncTimeGoogleStart = saved.GoogleTimeStart;
                cal.SyncTimeLotusFinish = saved.LotusTimeFinish;
                cal.SyncTimeGoogleFinish = saved.GoogleTimeFinish;
                cal.SyncToken = saved.SyncToken;
            }
            else
            {
                cal.SyncTimeLotusStart = cal.SyncTimeGoogleStart = cal.SyncTimeLotusFinish = cal.SyncTimeGoogleFinish = DateTime.MinValue;
            }
            cal.CalBatch = new BatchData(service, cal, aldeMexMain);
            return cal;
        }

        public List<BaseCalendarOne> CustCalendars
        {
            get { return _custCalendars; }
        }

        /// <summary>The calendar of that id; null when the account has none such.</summary>
        public BaseCalendarOne GetCalById(string calId)
        {
            return string.IsNullOrEmpty(calId) ? null : _custCalendars.FirstOrDefault(c => c.CalId == calId);
        }

        /// <summary>The calendar of that id when it is synced; null otherwise.</summary>
        public BaseCalendarOne ActiveCalendar(string calId)
        {
            var cal = GetCalById(calId);
            return cal != null && cal.IsActiveCal ? cal : null;
        }

        public bool ContainsCalendar(string calId)
        {
            return GetCalById(calId) != null;
        }

        /// <summary>The calendar whose Notes name is <paramref name="notesName"/> (any case); null when none is.</summary>
        public BaseCalendarOne ConatainsCalendarName(string notesName)
        {
            if (string.IsNullOrEmpty(notesName))
                return null;
            return _custCalendars.FirstOrDefault(c => string.Compare(c.NameNotes, notesName.Trim(), StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>Whether one of the values (an item's values) is the Notes name of a calendar.</summary>
        public bool ConatainsCalendarName(Array names)
        {
            if (names == null)
                return false;
            foreach (object name in names)
            {
                if (name != null && ConatainsCalendarName(name.ToString()) != null)
                    return true;
            }
            return false;
        }

        /// <summary>The default calendar of the settings (GoogleDefCalendar).</summary>
        public BaseCalendarOne GetDefaultCal()
        {
            return GetCalById(_settings.GoogleDefCalendar);
        }

        /// <summary>
        /// Lists the Notes names of the synced calendars in the mail database's calendar profile
        /// (item GoogleCalendars), and with <paramref name="storeGcalInCategs"/> among its
        /// categories, so that the user can file an entry into a calendar from Notes.
        /// </summary>
        internal void SynchrCalListToLotus(NotesDatabase db, bool storeGcalInCategs, DocumentsIndex index)
        {
            var names = _custCalendars.Where(c => c.IsActiveCal).Select(c => c.NameNotes).ToList();
            using (NotesDocument profile = db.GetProfileDocument(CalendarProfile, null))
            {
                bool changed = false;
                var listed = LotusHelper.GetItemValue<string>(profile, CalendarListItem, false) ?? new List<string>();
                if (!listed.SequenceEqual(names))
                {
                    LotusHelper.ReplaceItemValue(profile, CalendarListItem, names.ToArray());
                    changed = true;
                }
                if (storeGcalInCategs)
                {
                    var categories = (LotusHelper.GetItemValue<string>(profile, "Categories", false) ?? new List<string>()).Where(c => !string.IsNullOrEmpty(c)).ToList();
                    var missing = names.Where(n => !categories.Contains(n, StringComparer.OrdinalIgnoreCase)).ToList();
                    if (missing.Count > 0)
                    {
                        LotusHelper.ReplaceItemValue(profile, "Categories", categories.Concat(missing).ToArray());
                        changed = true;
                    }
                }
                if (changed)
                    profile.Save(true, false, true);
            }
        }
    }
}
