using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using log4net;
using ValbeRix.Domino;

namespace ValbeRix
{
    /// <summary>
    /// The Lotus Notes side shared by every area: signing in, opening the databases, walking
    /// collections and reading and writing items. Partial: each area adds the members only it
    /// uses in its own file.
    /// </summary>
    public static partial class LotusHelper
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusHelper));
        private static readonly object _connectLock = new object();

        /// <summary>Notes access levels (NotesDatabase.CurrentAccessLevel).</summary>
        private const int AccessReader = 2;
        private const int AccessAuthor = 3;
        private const int AccessEditor = 4;

        #region Session

        /// <summary>
        /// Signs in to Notes and makes the session NotesSession.Current, unless one is open already
        /// (NotesSession.CloseCurrent drops it, so the next call signs in again); then fills
        /// settings.NotesUser (canonical) and settings.NotesUserOrganization. A wrong password's
        /// COMException (-2147217504, "...Wrong Password...") reaches the caller unchanged.
        /// </summary>
        public static void ConnectLotusNotes(Settings settings)
        {
            lock (_connectLock)
            {
                NotesSession session = NotesSession.Current;
                if (null == session)
                {
                    session = CreateSession(settings);
                    NotesSession.Current = session;
                }
                FillNotesUser(settings, session);
            }
        }

        /// <summary>
        /// Signs in with the settings' credentials in a separate session and drops it; throws as
        /// ConnectLotusNotes does on failure. NotesSession.Current is left as it is.
        /// </summary>
        public static void CheckCredentials(Settings settings)
        {
            NotesSession session = CreateSession(settings);
            try
            {
                _log.DebugFormat("Notes credentials accepted for {0}", session.UserName);
            }
            finally
            {
                session.Dispose();
            }
        }

        /// <summary>
        /// A signed-in session of the interop version in settings.InteropVersion: 6, 8, or 0
        /// (automatic: 8, and 6 when 8 can't be created for a reason other than a Notes error).
        /// The password is settings.SessionLotusPassword when set, else settings.LotusPasswd; with
        /// LotusAuthByEtoken the running client's unlocked ID is used without a password.
        /// </summary>
        internal static NotesSession CreateSession(Settings settings)
        {
            string password = !string.IsNullOrEmpty(settings.SessionLotusPassword) ? settings.SessionLotusPassword : settings.LotusPasswd;
            bool usePassword = !settings.LotusAuthByEtoken;
            switch (settings.InteropVersion)
            {
                case 6:
                    return CreateSession6(password, usePassword);
                case 8:
                    return CreateSession8(password, usePassword);
                default:
                    try
                    {
                        return CreateSession8(password, usePassword);
                    }
                    catch (COMException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        _log.InfoFormat("The Notes 8 interface can't be used ({0}); trying Notes 6.", e.Message);
                        return CreateSession6(password, usePassword);
                    }
            }
        }

        // Kept out of line, so a missing interop assembly fails inside the call (and can be caught)
        // rather than when the caller is compiled.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static NotesSession CreateSession8(string password, bool usePassword)
        {
            Domino8.NotesSession session = new Domino8.NotesSession();
            if (usePassword)
                session.Initialize(password ?? string.Empty);
            else
                session.Initialize();
            return new NotesSession(session);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static NotesSession CreateSession6(string password, bool usePassword)
        {
            Domino6.NotesSession session = new Domino6.NotesSession();
            if (usePassword)
                session.Initialize(password ?? string.Empty);
            else
                session.Initialize();
            return new NotesSession(session);
        }

        private static void FillNotesUser(Settings settings, NotesSession session)
        {
            string user = session.UserName;
            using (NotesName name = session.CreateName(user, null))
            {
                settings.NotesUser = name.Canonical;
                settings.NotesUserOrganization = name.Organization;
            }
        }

        /// <summary>
        /// The Notes version of the current session, for the log; "" when there is none.
        /// </summary>
        public static string LnVersion
        {
            get
            {
                try
                {
                    NotesSession session = NotesSession.Current;
                    return null == session ? string.Empty : session.NotesVersion;
                }
                catch (Exception e)
                {
                    _log.Debug("The Notes version can't be read", e);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// The folders holding a Notes client program (notes.exe, nlnotes.exe or notes): the
        /// NotesProgram folder of NOTES_DATA's notes.ini, the NOTES_DATA folder and its parent,
        /// and the folders of PATH. Never null; empty when none is found.
        /// </summary>
        public static List<string> GetExecutablePath()
        {
            List<string> candidates = new List<string>();
            string dataFolder = Environment.GetEnvironmentVariable("NOTES_DATA");
            if (!string.IsNullOrEmpty(dataFolder))
            {
                string program = ReadIniValue(Path.Combine(dataFolder, "notes.ini"), "NotesProgram");
                if (!string.IsNullOrEmpty(program))
                    candidates.Add(program);
                candidates.Add(dataFolder);
                try
                {
                    DirectoryInfo parent = Directory.GetParent(Path.GetFullPath(dataFolder));
                    if (null != parent)
                        candidates.Add(parent.FullName);
                }
                catch (Exception e)
                {
                    _log.Debug("NOTES_DATA is not a usable path", e);
                }
            }
            string path = Environment.GetEnvironmentVariable("PATH") ?? Environment.GetEnvironmentVariable("Path");
            if (!string.IsNullOrEmpty(path))
                candidates.AddRange(path.Split(Path.PathSeparator));

            string[] programs = { "notes.exe", "nlnotes.exe", "notes", "nlnotes" };
            List<string> folders = new List<string>();
            foreach (string candidate in candidates)
            {
                string folder = (candidate ?? string.Empty).Trim().Trim('"');
                if (folder.Length == 0)
                    continue;
                try
                {
                    folder = Path.GetFullPath(folder);
                    if (!Directory.Exists(folder) || folders.Exists(f => string.Equals(f, folder, StringComparison.OrdinalIgnoreCase)))
                        continue;
                    foreach (string program in programs)
                    {
                        if (File.Exists(Path.Combine(folder, program)))
                        {
                            folders.Add(folder);
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    _log.DebugFormat("Skipping the folder \"{0}\": {1}", candidate, e.Message);
                }
            }
            return folders;
        }

        private static string ReadIniValue(string iniFile, string key)
        {
            try
            {
                if (!File.Exists(iniFile))
                    return null;
                foreach (string line in File.ReadAllLines(iniFile))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        return line.Substring(eq + 1).Trim();
                }
            }
            catch (Exception e)
            {
                _log.DebugFormat("{0} can't be read: {1}", iniFile, e.Message);
            }
            return null;
        }

        #endregion

        #region Databases

        /// <summary>
        /// The mail database of the settings (server "" when IsLocalDb), opened; connects first
        /// when no session is open. Null when it can't be opened (the reason is logged); sign-in
        /// errors reach the caller.
        /// </summary>
        public static NotesDatabase OpenMailDatabase(Settings settings)
        {
            string reason;
            return OpenDatabase(settings, settings.IsLocalDb ? string.Empty : settings.LotusServer, settings.LotusDatabase, out reason);
        }

        /// <summary>
        /// The notebook database: the mail database, or NbLotusServer ("" when NbLotusIsLocalDb) /
        /// NbLotusDatabase. Throws NotesDatabaseException when it can't be opened.
        /// </summary>
        public static NotesDatabase GetNotebookDatabase(Settings settings)
        {
            string server, file, reason;
            NotesDatabase db;
            if (settings.NbLotusDbType == AddrBookType.MailDatabase)
            {
                server = settings.IsLocalDb ? string.Empty : settings.LotusServer;
                file = settings.LotusDatabase;
            }
            else
            {
                server = settings.NbLotusIsLocalDb ? string.Empty : settings.NbLotusServer;
                file = settings.NbLotusDatabase;
            }
            db = OpenDatabase(settings, server, file, out reason);
            if (null == db)
                throw new NotesDatabaseException(string.Format(Lang.Log_LHelperCantOpenLnDb, server, file, reason, string.Empty));
            return db;
        }

        /// <summary>
        /// The local main address book (names.nsf), opened; connects first when no session is
        /// open. Null when it can't be opened (the reason is logged).
        /// </summary>
        public static NotesDatabase GetLocalAddrBook(Settings settings)
        {
            string reason;
            return OpenDatabase(settings, string.Empty, "names.nsf", out reason);
        }

        private static NotesDatabase OpenDatabase(Settings settings, string server, string file, out string reason)
        {
            if (!NotesSession.IsInitialized)
                ConnectLotusNotes(settings);

            reason = null;
            NotesDatabase db = null;
            if (string.IsNullOrEmpty(file))
                reason = Lang.Log_AslSpecNotesDb;
            else
            {
                try
                {
                    db = NotesSession.Current.GetDatabase(server, file, false);
                    if (null == db)
                        reason = "Notes gave no database";
                    else
                    {
                        if (!db.IsOpen())
                            db.Open();
                        if (db.IsOpen())
                            return db;
                        reason = "the database is not open";
                    }
                }
                catch (Exception e)
                {
                    reason = e.Message;
                }
            }

            _log.WarnFormat(Lang.Log_LHelperCantOpenLnDb, server, file, reason, string.Empty);
            if (null != db)
                db.Dispose();
            return null;
        }

        /// <summary>
        /// Whether the current user's access to the database suffices for the sync type in that
        /// mode: reading needs Reader access, a mode that writes to Notes needs Author. False with
        /// the reason (logged when logReason) otherwise, and when the access can't be read.
        /// </summary>
        public static bool CheckDbAccess(NotesDatabase db, SyncType.Types type, SyncMode mode, bool logReason, out string reason)
        {
            reason = string.Empty;
            string insufficient = type == SyncType.Types.Notebook ? Lang.F7_Wizz_14NbLotus_MsgInsuffAccess : Lang.F7_Wizz_10LnDb_MsgInsuffAccess;
            int level;
            try
            {
                if (null == db)
                    throw new ArgumentNullException("db");
                if (!db.IsOpen())
                    db.Open();
                level = db.CurrentAccessLevel;
            }
            catch (Exception e)
            {
                reason = insufficient + ": " + e.Message;
                if (logReason)
                    _log.Warn(reason);
                return false;
            }

            int needed = WritesToNotes(mode) ? AccessAuthor : AccessReader;
            if (level >= needed)
                return true;
            reason = string.Format("{0} ({1} access; {2} or higher is needed).", insufficient, AccessLevelName(level), AccessLevelName(needed));
            if (logReason)
                _log.Warn(reason);
            return false;
        }

        private static bool WritesToNotes(SyncMode mode)
        {
            return mode != SyncMode.OneWayLotusToGoogle && mode != SyncMode.OneWayLotusToGoogleIfOlder;
        }

        private static string AccessLevelName(int level)
        {
            switch (level)
            {
                case 0: return "No";
                case 1: return "Depositor";
                case AccessReader: return "Reader";
                case AccessAuthor: return "Author";
                case AccessEditor: return "Editor";
                case 5: return "Designer";
                case 6: return "Manager";
                default: return level.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Whether the user may write public documents (the profile documents that hold the
        /// contacts index): Editor access and above always may. False when the access can't be read.
        /// </summary>
        public static bool CanWritePublicDocs(NotesDatabase db)
        {
            try
            {
                return null != db && db.CurrentAccessLevel >= AccessEditor;
            }
            catch (Exception e)
            {
                _log.Debug("The access level can't be read", e);
                return false;
            }
        }

        /// <summary>
        /// The owner of the mail database (item Owner of its CalendarProfile), else the session's
        /// user; canonical, or abbreviated when asked.
        /// </summary>
        public static string GetDbOwner(NotesDatabase db, NotesSession session, bool abbreviated = false)
        {
            string owner = null;
            try
            {
                using (NotesDocument profile = db.GetProfileDocument("CalendarProfile", null))
                {
                    if (null != profile && profile.HasItem("Owner"))
                        owner = GetItemValue<string>(profile, "Owner", true)[0].Trim();
                }
            }
            catch (Exception e)
            {
                _log.Debug("The calendar profile can't be read", e);
            }
            if (string.IsNullOrEmpty(owner) && null != session)
                owner = session.UserName;
            return abbreviated ? GetAbbreviated(owner) : GetCanonical(owner);
        }

        #endregion

        #region Collections

        /// <summary>
        /// The responses of the document, or of the document with that UNID when doc is null or
        /// disposed; null when neither is known.
        /// </summary>
        internal static NotesDocumentCollection GetResponses(NotesDatabase db, NotesDocument doc, string unid)
        {
            if (null != doc && !doc.IsNull)
                return doc.Responses;
            if (string.IsNullOrEmpty(unid) && null != doc)
                unid = doc.UniversalID;
            if (string.IsNullOrEmpty(unid))
                return null;
            using (NotesDocument parent = db.GetDocumentByUNID(unid))
                return null == parent ? null : parent.Responses;
        }

        /// <summary>
        /// The document after current in the collection (null at the end); index is its 1-based
        /// position, counted up. When current is gone, the position is used instead.
        /// </summary>
        internal static NotesDocument GetNextDocument(NotesDocumentCollection coll, NotesDocument current, ref int index)
        {
            index++;
            if (null != current && !current.IsNull)
            {
                try
                {
                    return coll.GetNextDocument(current);
                }
                catch (COMException e)
                {
                    _log.DebugFormat("Next document after {0} taken by position {1}: {2}", current.UniversalID, index, e.Message);
                }
            }
            return coll.GetNthDocument(index);
        }

        #endregion

        #region Items

        /// <summary>
        /// The item's values converted to T (values that don't convert are left out). A missing
        /// item gives null, or with notNull (the default) a list of one empty value ("" for
        /// strings), as does an item without values.
        /// </summary>
        internal static List<T> GetItemValue<T>(NotesDocument doc, string item, bool notNull = true)
        {
            List<T> values = null;
            if (doc.HasItem(item))
            {
                values = new List<T>();
                foreach (object raw in ToArray(doc.GetItemValue(item)))
                {
                    T value;
                    if (TryConvert(raw, out value))
                        values.Add(value);
                }
            }
            if (notNull)
            {
                if (null == values)
                    values = new List<T>();
                if (values.Count == 0)
                    values.Add(EmptyValue<T>());
            }
            return values;
        }

        /// <summary>
        /// The item's first value as Notes gives it (string, double or DateTime); "" when the item
        /// is missing or empty.
        /// </summary>
        internal static object GetItemValue(NotesDocument doc, string item)
        {
            Array values = ToArray(doc.GetItemValue(item));
            object first = values.Length > 0 ? values.GetValue(0) : null;
            return first ?? string.Empty;
        }

        /// <summary>
        /// The values as strings; never empty ("" for a missing item).
        /// </summary>
        internal static List<string> GetItemValueString(NotesDocument doc, string item)
        {
            return GetItemValue<string>(doc, item, true);
        }

        /// <summary>
        /// The raw values as Notes gives them; never null.
        /// </summary>
        internal static Array GetItemValueArr(NotesDocument doc, string item)
        {
            return ToArray(doc.GetItemValue(item));
        }

        /// <summary>
        /// The item's date/time values; null when the item is missing or holds none, or with
        /// notNull a list of one DateTime.MinValue.
        /// </summary>
        internal static List<DateTime> GetDatesField(NotesDocument doc, string item, bool notNull = false)
        {
            List<DateTime> dates = null;
            if (doc.HasItem(item))
            {
                foreach (object raw in ToArray(doc.GetItemValue(item)))
                {
                    if (raw is DateTime)
                    {
                        if (null == dates)
                            dates = new List<DateTime>();
                        dates.Add((DateTime)raw);
                    }
                }
            }
            if (null == dates && notNull)
                dates = new List<DateTime> { DateTime.MinValue };
            return dates;
        }

        /// <summary>
        /// Writes the item: a string, number or DateTime, an array or list of these, or a value read
        /// by GetItemValue (null is written as "").
        /// </summary>
        internal static void ReplaceItemValue(NotesDocument doc, string name, object value)
        {
            using (doc.ReplaceItemValue(name, ToItemValue(value)))
            {
            }
        }

        /// <summary>
        /// Writes the item and marks it as the type says: Names, Authors or Readers (a names item
        /// each).
        /// </summary>
        internal static void ReplaceItemValue(NotesDocument doc, string name, IT_TYPE type, object value)
        {
            using (NotesItem it = doc.ReplaceItemValue(name, ToItemValue(value)))
            {
                if (null == it)
                    return;
                if (type == IT_TYPE.Names || type == IT_TYPE.Authors || type == IT_TYPE.Readers)
                    it.IsNames = true;
                if (type == IT_TYPE.Authors)
                    it.IsAuthors = true;
                if (type == IT_TYPE.Readers)
                    it.IsReaders = true;
            }
        }

        /// <summary>
        /// Writes the item only when it is missing or its first value is empty.
        /// </summary>
        internal static void ReplaceItemIfEmpty(NotesDocument doc, string name, string value)
        {
            if (!doc.HasItem(name) || string.IsNullOrEmpty(GetItemValue<string>(doc, name, true)[0]))
                ReplaceItemValue(doc, name, value);
        }

        internal static void RemoveItemIfExist(NotesDocument doc, string name)
        {
            if (doc.HasItem(name))
                doc.RemoveItem(name);
        }

        /// <summary>
        /// Writes the date without a time (Birthday, RepeatUntil, ...).
        /// </summary>
        internal static void SaveDateOnly(NotesDocument doc, string name, DateTime date)
        {
            using (NotesDateTime dt = NotesSession.Current.CreateDateTime(date.ToString()))
            {
                dt.LSLocalTime = date;
                dt.SetAnyTime();
                using (doc.ReplaceItemValue(name, dt))
                {
                }
            }
        }

        /// <summary>
        /// Writes the time of day without a date (AppendStartTime, AppendEndTime).
        /// </summary>
        internal static void SaveTimeOnly(NotesDocument doc, string name, DateTime time)
        {
            using (NotesDateTime dt = NotesSession.Current.CreateDateTime(time.ToString()))
            {
                dt.LSLocalTime = time;
                dt.SetAnyDate();
                using (doc.ReplaceItemValue(name, dt))
                {
                }
            }
        }

        /// <summary>
        /// Replaces the item with a rich text item holding the text.
        /// </summary>
        internal static void ReplaceRtfField(NotesDocument doc, string name, string text)
        {
            RemoveItemIfExist(doc, name);
            using (NotesRichTextItem rtf = doc.CreateRichTextItem(name))
            {
                WriteStringToRtf(text, rtf);
            }
        }

        /// <summary>
        /// Appends the text to the rich text item, each line break ("\r\n", "\n" or "\r") as a new
        /// paragraph.
        /// </summary>
        internal static void WriteStringToRtf(string text, NotesRichTextItem rtf)
        {
            string[] lines = (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                    rtf.AddNewLine(1, true);
                if (lines[i].Length > 0)
                    rtf.AppendText(lines[i]);
            }
            rtf.Update();
        }

        private static Array ToArray(object raw)
        {
            if (null == raw)
                return new object[0];
            Array values = raw as Array;
            return values ?? new object[] { raw };
        }

        private static object ToItemValue(object value)
        {
            if (null == value)
                return string.Empty;
            IList list = value as IList;
            if (null == list || value is Array)
                return value;
            Type type = value.GetType();
            Type elementType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
            Array values = Array.CreateInstance(elementType, list.Count);
            list.CopyTo(values, 0);
            return values;
        }

        private static T EmptyValue<T>()
        {
            if (typeof(T) == typeof(string))
                return (T)(object)string.Empty;
            return default(T);
        }

        private static bool TryConvert<T>(object raw, out T value)
        {
            value = default(T);
            if (raw is T)
            {
                value = (T)raw;
                return true;
            }
            if (typeof(T) == typeof(string))
            {
                value = (T)(object)(null == raw ? string.Empty : raw is DateTime ? raw.ToString() : Convert.ToString(raw, CultureInfo.InvariantCulture));
                return true;
            }
            if (null == raw)
                return false;
            try
            {
                if (typeof(T) == typeof(DateTime))
                {
                    DateTime date;
                    if (!(raw is string) || !DateTime.TryParse((string)raw, out date))
                        return false;
                    value = (T)(object)date;
                    return true;
                }
                value = (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Names and addresses

        /// <summary>
        /// "Ann Lee/Sales/Org" for "CN=Ann Lee/OU=Sales/O=Org"; other names are given back as they
        /// are.
        /// </summary>
        public static string GetAbbreviated(string name)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOf('=') < 0)
                return name ?? string.Empty;
            NotesSession session = NotesSession.Current;
            if (null != session)
            {
                try
                {
                    using (NotesName nn = session.CreateName(name, null))
                        return nn.Abbreviated;
                }
                catch (Exception e)
                {
                    _log.DebugFormat("Notes can't abbreviate \"{0}\": {1}", name, e.Message);
                }
            }
            string[] parts = name.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                int eq = parts[i].IndexOf('=');
                if (eq > 0 && eq <= 2)
                    parts[i] = parts[i].Substring(eq + 1);
            }
            return string.Join("/", parts);
        }

        /// <summary>
        /// Each name abbreviated; empty names are left out.
        /// </summary>
        public static List<string> GetAbbreviated(List<string> names)
        {
            if (null == names)
                return new List<string>();
            List<string> abbreviated = new List<string>();
            foreach (string name in names)
            {
                if (!string.IsNullOrEmpty(name) && name.Trim().Length > 0)
                    abbreviated.Add(GetAbbreviated(name.Trim()));
            }
            return abbreviated;
        }

        /// <summary>
        /// "CN=Ann Lee/OU=Sales/O=Org" for "Ann Lee/Sales/Org"; a name without "/" is given back as
        /// it is.
        /// </summary>
        public static string GetCanonical(string name)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOf('/') < 0)
                return name ?? string.Empty;
            NotesSession session = NotesSession.Current;
            if (null != session)
            {
                try
                {
                    using (NotesName nn = session.CreateName(name, null))
                        return nn.Canonical;
                }
                catch (Exception e)
                {
                    _log.DebugFormat("Notes can't canonicalize \"{0}\": {1}", name, e.Message);
                }
            }
            if (name.IndexOf('=') >= 0)
                return name;
            string[] parts = name.Split('/');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = (i == 0 ? "CN=" : i == parts.Length - 1 ? "O=" : "OU=") + parts[i].Trim();
            return string.Join("/", parts);
        }

        /// <summary>
        /// The Internet domain of the current user: the part after "@" of the InternetAddress of
        /// the user's person document in the local address book. "" when there is none.
        /// </summary>
        public static string GetInternetDomain()
        {
            NotesSession session = NotesSession.Current;
            if (null == session)
                return string.Empty;
            try
            {
                using (NotesDatabase names = session.GetDatabase(string.Empty, "names.nsf", false))
                {
                    if (null == names)
                        return string.Empty;
                    if (!names.IsOpen())
                        names.Open();
                    using (NotesView users = names.GetView("($Users)", false))
                    {
                        if (null == users)
                            return string.Empty;
                        using (NotesDocument person = users.GetDocumentByKey(session.UserName, true))
                        {
                            if (null == person)
                                return string.Empty;
                            string address = GetItemValue<string>(person, "InternetAddress", true)[0].Trim();
                            int at = address.LastIndexOf('@');
                            return at < 0 ? string.Empty : address.Substring(at + 1).Trim();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _log.Debug("The Internet domain can't be read", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Whether the user part of an e-mail address holds a character other than ASCII letters,
        /// digits and . - _ + ' ! # $ % &amp; * = ? ^ ` { | } ~.
        /// </summary>
        public static bool ContainsBadSymbol(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            foreach (char c in text)
            {
                if (IsBadSymbol(c))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The text with every bad symbol (see ContainsBadSymbol; "@" included) replaced by "_",
        /// e.g. "Ann Lee/Org" gives "Ann_Lee_Org".
        /// </summary>
        public static string ReplaceBadSymbols(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text ?? string.Empty;
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
                sb.Append(IsBadSymbol(c) ? '_' : c);
            return sb.ToString();
        }

        private static bool IsBadSymbol(char c)
        {
            if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                return false;
            return ".-_+'!#$%&*=?^`{|}~".IndexOf(c) < 0;
        }

        /// <summary>
        /// The address with doubled dots made single and dots at the start or end of its user and
        /// domain parts removed, e.g. ".ann..lee.@example.com." gives "ann.lee@example.com".
        /// </summary>
        public static string RemoveUnnecessartDots(string email)
        {
            if (string.IsNullOrEmpty(email))
                return email;
            int at = email.LastIndexOf('@');
            if (at < 0)
                return TidyDots(email);
            return TidyDots(email.Substring(0, at)) + "@" + TidyDots(email.Substring(at + 1));
        }

        private static string TidyDots(string part)
        {
            while (part.Contains(".."))
                part = part.Replace("..", ".");
            return part.Trim('.');
        }

        #endregion

        #region Dates, files and streams

        /// <summary>
        /// The dates at midnight plus the days, hours and minutes given, e.g. (0, 4, 0) gives 04:00
        /// of each day and (1, 0, 0) the midnight that ends it.
        /// </summary>
        public static DateTime[] SetTimeForDate(DateTime[] dates, int days, int hours, int minutes)
        {
            if (null == dates)
                return null;
            DateTime[] result = new DateTime[dates.Length];
            for (int i = 0; i < dates.Length; i++)
                result[i] = dates[i].Date.AddDays(days).AddHours(hours).AddMinutes(minutes);
            return result;
        }

        /// <summary>
        /// A path for a temporary file (not created); null when there is no temporary folder.
        /// </summary>
        public static string GetTempFileName()
        {
            try
            {
                return Path.Combine(Path.GetTempPath(), "AldeMex_" + Guid.NewGuid().ToString("N") + ".tmp");
            }
            catch (Exception e)
            {
                _log.Debug("No temporary folder", e);
                return null;
            }
        }

        /// <summary>
        /// The image format of the stream, read from its first bytes (the stream is read from its
        /// start; with keepPosition its position is put back): "jpg", "png", "gif", "bmp", "tiff"
        /// or "ico", or with asMime "image/jpeg", ...; null when unknown.
        /// </summary>
        public static string GetImageFormat(Stream stream, bool keepPosition, bool asMime)
        {
            if (null == stream || !stream.CanRead)
                return null;
            byte[] head = new byte[8];
            int read = 0;
            long position = stream.CanSeek ? stream.Position : 0;
            try
            {
                if (stream.CanSeek)
                    stream.Position = 0;
                int n;
                while (read < head.Length && (n = stream.Read(head, read, head.Length - read)) > 0)
                    read += n;
            }
            finally
            {
                if (keepPosition && stream.CanSeek)
                    stream.Position = position;
            }

            string ext = null, mime = null;
            if (read >= 3 && head[0] == 0xFF && head[1] == 0xD8 && head[2] == 0xFF)
            {
                ext = "jpg";
                mime = "image/jpeg";
            }
            else if (read >= 8 && head[0] == 0x89 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
            {
                ext = "png";
                mime = "image/png";
            }
            else if (read >= 4 && head[0] == 'G' && head[1] == 'I' && head[2] == 'F' && head[3] == '8')
            {
                ext = "gif";
                mime = "image/gif";
            }
            else if (read >= 2 && head[0] == 'B' && head[1] == 'M')
            {
                ext = "bmp";
                mime = "image/bmp";
            }
            else if (read >= 4 && ((head[0] == 'I' && head[1] == 'I' && head[2] == 42 && head[3] == 0) || (head[0] == 'M' && head[1] == 'M' && head[2] == 0 && head[3] == 42)))
            {
                ext = "tiff";
                mime = "image/tiff";
            }
            else if (read >= 4 && head[0] == 0 && head[1] == 0 && head[2] == 1 && head[3] == 0)
            {
                ext = "ico";
                mime = "image/x-icon";
            }
            return asMime ? mime : ext;
        }

        /// <summary>
        /// Copies the rest of src into a new memory stream (positioned at its start) and, when a
        /// Notes stream is given, writes the bytes to it as well.
        /// </summary>
        internal static void CopyStreamData(Stream src, out Stream dst, NotesStream notesStream)
        {
            MemoryStream copy = new MemoryStream();
            src.CopyTo(copy);
            copy.Position = 0;
            if (null != notesStream)
                notesStream.Write(copy.ToArray());
            dst = copy;
        }

        #endregion
    }
}
