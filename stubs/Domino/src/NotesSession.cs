// Stand-in for the Lotus Notes COM interop (Domino6 / Domino8): NotesSession, NotesName,
// NotesDateTime and NotesDXLImporter. The session signs in as the user of the stand-in ID file
// NOTES_DATA/user.id: a plain text file whose first line is the user's name (e.g.
// "CN=Jane Doe/O=Example") and whose second line is the password (no second line: no password).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

#if DOMINO6
namespace Domino6
#else
namespace Domino8
#endif
{
    /// <summary>Stand-in for the Notes COM NotesSession.</summary>
    public class NotesSession
    {
        private bool _initialized;
        private string _userName;
        private bool _convertMime = true;
        private readonly Dictionary<string, object> _environment = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public NotesSession()
        {
        }

        internal static string IdFilePath
        {
            get { return Path.Combine(NotesData.Folder, "user.id"); }
        }

        /// <summary>
        /// Signs in as the user of NOTES_DATA/user.id, checking the password (case-sensitive) against
        /// the ID's; a wrong one throws the Notes "Wrong Password" COMException.
        /// </summary>
        public void Initialize(string password)
        {
            SignIn(password ?? string.Empty, true);
        }

        /// <summary>Signs in with the ID the running client already holds unlocked: no password check.</summary>
        public void Initialize()
        {
            SignIn(null, false);
        }

        private void SignIn(string password, bool check)
        {
            string path = IdFilePath;
            if (!File.Exists(path))
                throw NotesError.Make("Could not open the ID file " + path + " (file not found)");
            string[] lines = File.ReadAllLines(path, Encoding.UTF8);
            int i = 0;
            while (i < lines.Length && lines[i].Trim().Length == 0) i++;
            string name = i < lines.Length ? lines[i].Trim() : string.Empty;
            if (name.Length == 0)
                throw NotesError.Make("The ID file " + path + " holds no user name on its first line");
            string stored = i + 1 < lines.Length ? lines[i + 1].TrimEnd('\r', '\n') : string.Empty;
            if (check && stored.Length > 0 && !string.Equals(stored, password, StringComparison.Ordinal))
                throw NotesError.Make("Wrong Password. (Passwords are case sensitive - be sure to use correct upper and lower case.)");
            _userName = NameUtil.Canonicalize(name);
            _initialized = true;
        }

        private void CheckInit()
        {
            if (!_initialized)
                throw NotesError.Make("The session is not initialized: call Initialize first");
        }

        /// <summary>The user's canonical name, e.g. "CN=Jane Doe/O=Example".</summary>
        public string UserName
        {
            get { CheckInit(); return _userName; }
        }

        public string CommonUserName
        {
            get { CheckInit(); return NameUtil.Component(_userName, "CN"); }
        }

        public string NotesVersion
        {
            get { CheckInit(); return "Release 8.5.3 (Notes stand-in)"; }
        }

        /// <summary>390, the build number of Notes 8.5.3.</summary>
        public int NotesBuildVersion
        {
            get { CheckInit(); return 390; }
        }

        /// <summary>Kept and given back; the stand-in never converts MIME to rich text.</summary>
        public bool ConvertMime
        {
            get { CheckInit(); return _convertMime; }
            set { CheckInit(); _convertMime = value; }
        }

        public NotesName CreateName(string name, object lang = null)
        {
            CheckInit();
            return new NotesName(name);
        }

        public NotesDateTime CreateDateTime(string dateTime)
        {
            CheckInit();
            return new NotesDateTime(dateTime);
        }

        public NotesStream CreateStream()
        {
            CheckInit();
            return new NotesStream();
        }

        public NotesDXLImporter CreateDXLImporter()
        {
            CheckInit();
            return new NotesDXLImporter();
        }

        /// <summary>A NotesDatabase[]: the local names.nsf of NOTES_DATA when it exists, else empty.</summary>
        public object AddressBooks
        {
            get
            {
                CheckInit();
                var list = new List<NotesDatabase>();
                var names = new NotesDatabase(string.Empty, "names.nsf", false);
                if (names.IsOpen) list.Add(names);
                return list.ToArray();
            }
        }

        /// <summary>Only @GetCurrentTimeZone is known; it gives an object[] with the Notes time zone string of this machine.</summary>
        public object Evaluate(string formula, NotesDocument doc = null)
        {
            CheckInit();
            if (formula != null && string.Equals(formula.Trim(), "@GetCurrentTimeZone", StringComparison.OrdinalIgnoreCase))
                return new object[] { CurrentTimeZone() };
            throw NotesError.Make("Formula error: the Notes stand-in can only evaluate @GetCurrentTimeZone, not \"" + formula + "\"");
        }

        /// <summary>"Z=-1 DO=1 DL=3 -1 1 10 -1 1 ZN=..." from TimeZoneInfo.Local (Z is minus the standard offset).</summary>
        internal static string CurrentTimeZone()
        {
            var tz = TimeZoneInfo.Local;
            var sb = new StringBuilder();
            int quarters = (int)Math.Round(tz.BaseUtcOffset.TotalMinutes / 15.0);
            int sign = quarters > 0 ? -1 : 1;
            int q = Math.Abs(quarters);
            int z = q % 4 == 0 ? q / 4 : (q / 4) * 10 + q % 4;
            sb.Append("Z=").Append((sign * z).ToString(CultureInfo.InvariantCulture));
            // The daylight saving changes of this year, found by asking the zone day by day
            // (works whatever shape the runtime gives the adjustment rules).
            DateTime? dstStart = null, dstEnd = null;
            if (tz.SupportsDaylightSavingTime)
            {
                int year = DateTime.Today.Year;
                bool prev = tz.IsDaylightSavingTime(new DateTime(year - 1, 12, 31, 12, 0, 0, DateTimeKind.Local));
                for (var d = new DateTime(year, 1, 1, 12, 0, 0, DateTimeKind.Local); d.Year == year; d = d.AddDays(1))
                {
                    bool now = tz.IsDaylightSavingTime(d);
                    if (now && !prev && dstStart == null) dstStart = d.Date;
                    if (!now && prev && dstEnd == null) dstEnd = d.Date;
                    prev = now;
                }
            }
            if (dstStart == null || dstEnd == null)
                sb.Append(" DO=0");
            else
                sb.Append(" DO=1 DL=").Append(Transition(dstStart.Value)).Append(' ').Append(Transition(dstEnd.Value));
            sb.Append(" ZN=").Append(tz.StandardName);
            return sb.ToString();
        }

        /// <summary>"month week weekday" as Notes writes it: week -1 = the last one of the month, weekday 1 = Sunday.</summary>
        private static string Transition(DateTime d)
        {
            int week = d.Day + 7 > DateTime.DaysInMonth(d.Year, d.Month) ? -1 : (d.Day - 1) / 7 + 1;
            int dow = (int)d.DayOfWeek + 1;
            return d.Month.ToString(CultureInfo.InvariantCulture) + " " + week.ToString(CultureInfo.InvariantCulture) + " " + dow.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Kept for the session's lifetime (the stand-in writes no notes.ini).</summary>
        public void SetEnvironmentVar(string name, object value, bool isSystem = false)
        {
            CheckInit();
            if (string.IsNullOrEmpty(name)) throw NotesError.Make("An environment variable needs a name");
            _environment[(isSystem ? "" : "$") + name] = value;
        }

        /// <summary>
        /// The database <paramref name="file"/> ("mail\jdoe.nsf" style, relative to the data folder)
        /// on <paramref name="server"/> ("" = local). When its file does not exist: created when
        /// <paramref name="createOnFail"/>, else IsOpen is false and Open() throws.
        /// </summary>
        public NotesDatabase GetDatabase(string server, string file, bool createOnFail = false)
        {
            CheckInit();
            return new NotesDatabase(server, file, createOnFail);
        }

        public NotesDbDirectory GetDbDirectory(string server)
        {
            CheckInit();
            return new NotesDbDirectory(server);
        }
    }

    /// <summary>Stand-in for the Notes COM NotesName.</summary>
    public class NotesName
    {
        private readonly string _name;

        internal NotesName(string name)
        {
            _name = (name ?? string.Empty).Trim();
        }

        /// <summary>"CN=Ann Lee/OU=Sales/O=Org" (a name without "/" stays as it is).</summary>
        public string Canonical { get { return NameUtil.Canonicalize(_name); } }

        /// <summary>"Ann Lee/Sales/Org".</summary>
        public string Abbreviated { get { return NameUtil.Abbreviate(_name); } }

        public string Common { get { return NameUtil.Component(_name, "CN"); } }

        public string Organization { get { return NameUtil.Component(_name, "O"); } }
    }

    /// <summary>Stand-in for the Notes COM NotesDateTime.</summary>
    public class NotesDateTime
    {
        internal NDate Value; // null: no date (made from "")

        internal NotesDateTime(string text)
        {
            string s = (text ?? string.Empty).Trim();
            if (s.Length == 0) return;
            DateTime today = DateTime.Today;
            if (s.Equals("Today", StringComparison.OrdinalIgnoreCase)) { Value = new NDate { Local = DateTime.SpecifyKind(today, DateTimeKind.Local), DateOnly = true }; return; }
            if (s.Equals("Tomorrow", StringComparison.OrdinalIgnoreCase)) { Value = new NDate { Local = DateTime.SpecifyKind(today.AddDays(1), DateTimeKind.Local), DateOnly = true }; return; }
            if (s.Equals("Yesterday", StringComparison.OrdinalIgnoreCase)) { Value = new NDate { Local = DateTime.SpecifyKind(today.AddDays(-1), DateTimeKind.Local), DateOnly = true }; return; }
            DateTime d;
            var styles = DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault;
            if (!DateTime.TryParse(s, CultureInfo.CurrentCulture, styles, out d) && !DateTime.TryParse(s, CultureInfo.InvariantCulture, styles, out d))
                throw NotesError.Make("Invalid date/time: \"" + text + "\"");
            bool hasTime = s.IndexOf(':') >= 0;
            bool hasDate = d.Date != DateTime.MinValue.Date;
            if (!hasDate && hasTime)
                Value = new NDate { Local = DateTime.SpecifyKind(new DateTime(1899, 12, 30).Add(d.TimeOfDay), DateTimeKind.Local), TimeOnly = true };
            else
            {
                if (d.Kind == DateTimeKind.Utc) d = d.ToLocalTime();
                Value = new NDate { Local = DateTime.SpecifyKind(d, DateTimeKind.Local), DateOnly = !hasTime };
            }
        }

        /// <summary>
        /// A DateTime in local time (Kind Unspecified, as the COM interop gives); "" when made from "".
        /// Setting takes a DateTime (a UTC one is turned into local time).
        /// </summary>
        public object LSLocalTime
        {
            get { return Value == null ? (object)string.Empty : Value.Value; }
            set
            {
                if (value is DateTime)
                    Value = NDate.From((DateTime)value);
                else if (value is NotesDateTime)
                    Value = ((NotesDateTime)value).Value == null ? null : ((NotesDateTime)value).Value.Clone();
                else if (value is string)
                    Value = new NotesDateTime((string)value).Value;
                else
                    throw NotesError.Make("Type mismatch: LSLocalTime takes a DateTime");
            }
        }

        /// <summary>Keeps the date only.</summary>
        public void SetAnyTime()
        {
            if (Value == null) return;
            Value.DateOnly = true;
            Value.TimeOnly = false;
            Value.Local = DateTime.SpecifyKind(Value.Local.Date, DateTimeKind.Local);
        }

        /// <summary>Keeps the time only.</summary>
        public void SetAnyDate()
        {
            if (Value == null) return;
            Value.TimeOnly = true;
            Value.DateOnly = false;
            Value.Local = DateTime.SpecifyKind(new DateTime(1899, 12, 30).Add(Value.Local.TimeOfDay), DateTimeKind.Local);
        }
    }

    /// <summary>Stand-in for the Notes COM NotesDXLImporter: takes its options, but can't import DXL.</summary>
    public class NotesDXLImporter
    {
        internal NotesDXLImporter()
        {
            DesignImportOption = DXLIMPORTOPTION.DXLIMPORTOPTION_IGNORE;
            ACLImportOption = DXLIMPORTOPTION.DXLIMPORTOPTION_IGNORE;
            DocumentImportOption = DXLIMPORTOPTION.DXLIMPORTOPTION_CREATE;
        }

        public bool ReplaceDbProperties { get; set; }
        public bool ReplicaRequiredForReplaceOrUpdate { get; set; }
        public DXLIMPORTOPTION DesignImportOption { get; set; }
        public DXLIMPORTOPTION ACLImportOption { get; set; }
        public DXLIMPORTOPTION DocumentImportOption { get; set; }

        public void Import(string dxl, NotesDatabase db)
        {
            throw NotesError.Make("DXL import is not supported by the Notes stand-in");
        }
    }
}
