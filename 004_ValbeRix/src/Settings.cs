using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using log4net;
using ValbeRix.Tasks;

namespace ValbeRix
{
    /// <summary>
    /// All user settings of AldeMex and AldeMexCmd. The public read/write properties are stored
    /// with XmlSerializer in Settings.xml of GetDataFolder(); members marked [XmlIgnore] live for
    /// the session only or are computed.
    /// </summary>
    public partial class Settings
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Settings));

        private const string SettingsFileName = "Settings.xml";
        private static readonly object _fileLock = new object();
        private static XmlSerializer _serializer;

        #region Constructors and persistence

        /// <summary>
        /// Defaults of a fresh install, without a trial start (TrialStartedAt stays MinValue).
        /// Needed by XmlSerializer; programs use Settings(bool).
        /// </summary>
        public Settings()
        {
        }

        /// <summary>
        /// Loads Settings.xml from the data folder. When there is none, starts from the defaults
        /// with the trial starting now, and writes the file at once if <paramref name="createIfMissing"/>.
        /// A corrupt file is logged and replaced by the defaults (in memory, until the next Save).
        /// IO and access errors (reading, or the first Save) reach the caller.
        /// </summary>
        public Settings(bool createIfMissing) : this()
        {
            string file = GetSettingsFile();
            if (!File.Exists(file))
            {
                TrialStartedAt = DateTime.Now;
                if (createIfMissing)
                    Save();
                return;
            }

            XmlSerializer serializer = Serializer;
            Settings loaded = null;
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                try
                {
                    loaded = Deserialize(serializer, stream);
                }
                catch (InvalidOperationException ex)
                {
                    _log.WarnFormat("Settings file {0} can't be read, using defaults: {1}", file, ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                }
                catch (XmlException ex)
                {
                    _log.WarnFormat("Settings file {0} can't be read, using defaults: {1}", file, ex.Message);
                }
            }

            if (loaded == null)
            {
                TrialStartedAt = DateTime.Now;
                return;
            }
            CopyProperties(loaded, false);
            AfterLoad();
        }

        /// <summary>
        /// Independent full copy of <paramref name="other"/>: the stored values through an XML
        /// round trip, the session values ([XmlIgnore] with a public setter) taken over as they are.
        /// </summary>
        public Settings(Settings other) : this()
        {
            if (other == null)
                throw new ArgumentNullException("other");

            Settings clone;
            using (var stream = new MemoryStream())
            {
                Serialize(other, stream);
                stream.Position = 0;
                clone = Deserialize(Serializer, stream);
            }
            CopyProperties(clone, false);
            CopyProperties(other, true);
            AfterLoad();
        }

        /// <summary>
        /// Per-user folder of settings, indexes, logs and backups (%APPDATA%\AldeMex); created
        /// when missing.
        /// </summary>
        public static string GetDataFolder()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AldeMex");
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Name of the single-instance mutex shared by AldeMex and AldeMexCmd (per user).</summary>
        public static string GetMutexId()
        {
            return "AldeMex_" + Environment.UserName;
        }

        /// <summary>
        /// Writes Settings.xml (UTF-8) to the data folder. IO and access errors reach the caller.
        /// </summary>
        public void Save()
        {
            TskRefreshGroupsXml();

            byte[] data;
            using (var stream = new MemoryStream())
            {
                Serialize(this, stream);
                data = stream.ToArray();
            }

            string file = GetSettingsFile();
            lock (_fileLock)
            {
                File.WriteAllBytes(file, data);
            }
        }

        private static string GetSettingsFile()
        {
            return Path.Combine(GetDataFolder(), SettingsFileName);
        }

        private static XmlSerializer Serializer
        {
            get
            {
                if (_serializer == null)
                    _serializer = new XmlSerializer(typeof(Settings));
                return _serializer;
            }
        }

        private static void Serialize(Settings settings, Stream stream)
        {
            var writerSettings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true };
            using (var writer = XmlWriter.Create(stream, writerSettings))
            {
                Serializer.Serialize(writer, settings);
            }
        }

        private static Settings Deserialize(XmlSerializer serializer, Stream stream)
        {
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, CloseInput = false };
            using (var reader = XmlReader.Create(stream, readerSettings))
            {
                return (Settings)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Copies the public read/write properties of <paramref name="source"/>: the stored ones
        /// (<paramref name="sessionValues"/> false) or the [XmlIgnore] ones (true). Reference
        /// values are taken over as they are.
        /// </summary>
        private void CopyProperties(Settings source, bool sessionValues)
        {
            foreach (PropertyInfo property in typeof(Settings).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
                    continue;
                if (property.IsDefined(typeof(XmlIgnoreAttribute), true) != sessionValues)
                    continue;
                property.SetValue(this, property.GetValue(source, null), null);
            }
        }

        /// <summary>Settings files that only have the id/name list of the task lists get the lists from it.</summary>
        private void AfterLoad()
        {
            if (_tskGoogleGroups2.Count != 0)
                return;
            foreach (var pair in _tskGoogleGroupsXml2)
            {
                if (pair != null && !string.IsNullOrEmpty(pair.Key) && !_tskGoogleGroups2.ContainsKey(pair.Key))
                    _tskGoogleGroups2.Add(pair.Key, new GoogleTasksGroup(pair.Value, pair.Key, DateTime.MinValue));
            }
        }

        #endregion

        #region General and GUI

        /// <summary>UI culture name, e.g. "en-US"; empty = en-US.</summary>
        public string Language { get; set; } = "";

        /// <summary>Available UI cultures: culture name -> display name.</summary>
        [XmlIgnore]
        public Dictionary<string, string> Languages { get; } = new Dictionary<string, string>
        {
            { "en-US", "English" }
        };

        public bool AutoStart { get; set; }

        public bool AutoSync { get; set; }

        /// <summary>Minutes between automatic syncs.</summary>
        public int AutoSyncInterval { get; set; } = 60;

        private int[] _autoSyncDays = { 0, 1, 2, 3, 4, 5, 6 };

        /// <summary>Indexes of the week days on which the automatic sync runs.</summary>
        public int[] AutoSyncDays
        {
            get { return _autoSyncDays; }
            set { _autoSyncDays = value ?? new int[0]; }
        }

        public bool AutoSyncLimitByTime { get; set; }

        /// <summary>Start of the automatic sync window (time of day counts).</summary>
        public DateTime AutoSyncFrom { get; set; } = new DateTime(2000, 1, 1, 8, 0, 0);

        /// <summary>End of the automatic sync window (time of day counts).</summary>
        public DateTime AutoSyncTo { get; set; } = new DateTime(2000, 1, 1, 18, 0, 0);

        public bool MinimizeOnClose { get; set; }

        public bool MinimizeOnStart { get; set; }

        public bool ShowBallonAfterSync { get; set; } = true;

        public bool RestartAldemexAfterSync { get; set; }

        /// <summary>Double click on the tray icon starts a sync (false: shows the window).</summary>
        public bool TrayIconDblClickRun { get; set; }

        public bool DisableBalloonOnNetworkErrors { get; set; }

        public bool DisableBalloonOnNotesUnavailable { get; set; }

        public bool CleanOldLogs { get; set; } = true;

        public int CleanOldLogsDays { get; set; } = 30;

        public bool CleanOldBackups { get; set; }

        public int CleanOldBackupsDays { get; set; } = 30;

        public bool CheckUpdateStartup { get; set; }

        public bool CheckUpdateDaily { get; set; }

        public DateTime CheckUpdateLast { get; set; } = DateTime.MinValue;

        /// <summary>Use https for the activation request.</summary>
        public bool UseSsl { get; set; } = true;

        private ProxyGoogleSettings _proxy = new ProxyGoogleSettings();

        public ProxyGoogleSettings Proxy
        {
            get { return _proxy; }
            set { _proxy = value ?? new ProxyGoogleSettings(); }
        }

        /// <summary>Text of the last proxy error; null when none.</summary>
        public string ProxyMisconfig { get; set; }

        private readonly SettingsPolicy _policy = new SettingsPolicy();

        [XmlIgnore]
        public SettingsPolicy Policy
        {
            get { return _policy; }
        }

        #endregion

        #region Lotus Notes

        /// <summary>Notes COM interop to use: 6, 8 or 0 (automatic).</summary>
        public int InteropVersion { get; set; }

        public string LotusIniFile { get; set; } = "";

        public string LotusIdFile { get; set; } = "";

        /// <summary>Log in with the ID of the Notes client instead of LotusIdFile.</summary>
        public bool UseCurrentIdFile { get; set; } = true;

        /// <summary>The user may pick another ID file than the client's.</summary>
        public bool CanUseDefinedId { get; set; }

        public bool LotusAuthByEtoken { get; set; }

        /// <summary>Saved Notes password.</summary>
        public string LotusPasswd { get; set; } = "";

        /// <summary>The Notes ID has an empty password.</summary>
        public bool LotusPasswordIsEmpty { get; set; }

        /// <summary>Notes password for this session only (not saved).</summary>
        [XmlIgnore]
        public string SessionLotusPassword { get; set; } = "";

        /// <summary>Mail server of the calendar database ("" when local).</summary>
        public string LotusServer { get; set; } = "";

        /// <summary>Mail database (calendar, tasks).</summary>
        public string LotusDatabase { get; set; } = "";

        public bool IsLocalDb { get; set; }

        public bool LotusExcludeSubscriptions { get; set; }

        /// <summary>Canonical Notes user name, filled when Notes is connected.</summary>
        public string NotesUser { get; set; } = "";

        /// <summary>Notes organisation, filled when Notes is connected.</summary>
        public string NotesUserOrganization { get; set; } = "";

        /// <summary>Clock of the Domino server seen during the sync.</summary>
        [XmlIgnore]
        public DateTime? DominoServerDate { get; set; }

        /// <summary>
        /// Prefills LotusIniFile, when empty, with the notes.ini of the local Notes client found
        /// through the environment variable NOTES_DATA (its data folder).
        /// </summary>
        public void SetLotusOptions()
        {
            if (!string.IsNullOrEmpty(LotusIniFile))
                return;
            string dataFolder = Environment.GetEnvironmentVariable("NOTES_DATA");
            if (string.IsNullOrEmpty(dataFolder))
                return;
            string iniFile = Path.Combine(dataFolder, "notes.ini");
            if (File.Exists(iniFile))
                LotusIniFile = iniFile;
        }

        #endregion

        #region Google

        /// <summary>Google user name as typed by the user.</summary>
        public string GoogleUser { get; set; } = "";

        /// <summary>Effective Google account e-mail: GoogleUser trimmed, lower case.</summary>
        [XmlIgnore]
        public string GoogleAccount
        {
            get { return (GoogleUser ?? "").Trim().ToLowerInvariant(); }
        }

        /// <summary>Use the built-in OAuth client instead of GoogleClientId/GoogleClientSecret.</summary>
        public bool GoogleOAuthUseDefault { get; set; } = true;

        public string GoogleClientId { get; set; } = "";

        public string GoogleClientSecret { get; set; } = "";

        /// <summary>Google password for this session only (not saved).</summary>
        [XmlIgnore]
        public string SessionGooglePassword { get; set; } = "";

        /// <summary>Clock of the Google server (UTC) seen during the sync.</summary>
        [XmlIgnore]
        public DateTime? GoogleServerDate { get; set; }

        #endregion

        #region Calendar

        /// <summary>Calendar sync enabled on this computer.</summary>
        public bool CalendarEnabledComp { get; set; }

        public SyncMode SyncMode { get; set; } = SyncMode.TwoWaySelectNewer;

        /// <summary>One-way modes restore entries deleted on the target side.</summary>
        public bool OneWayRestore { get; set; }

        public bool CalendarSyncRemovedEvents { get; set; } = true;

        /// <summary>Account the calendar list was fetched for.</summary>
        public string GoogleCalendarEmail { get; set; } = "";

        private List<AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>>> _googleCalendarsAll = new List<AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>>>();

        /// <summary>All Google calendars: id -> (name, LotusTimeFinish).</summary>
        public List<AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>>> GoogleCalendarsAll
        {
            get { return _googleCalendarsAll; }
            set { _googleCalendarsAll = value ?? new List<AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>>>(); }
        }

        private List<string> _googleCalendarsChecked = new List<string>();

        /// <summary>Ids of the calendars to sync.</summary>
        public List<string> GoogleCalendarsChecked
        {
            get { return _googleCalendarsChecked; }
            set { _googleCalendarsChecked = value ?? new List<string>(); }
        }

        private List<string> _googleCalendarsReadOnly = new List<string>();

        /// <summary>Ids of the read-only calendars.</summary>
        public List<string> GoogleCalendarsReadOnly
        {
            get { return _googleCalendarsReadOnly; }
            set { _googleCalendarsReadOnly = value ?? new List<string>(); }
        }

        /// <summary>Id of the default Google calendar.</summary>
        public string GoogleDefCalendar { get; set; } = "";

        /// <summary>What to do with the Lotus entries of a Google calendar that was removed.</summary>
        public ActionWhenGoogleCalRemoved ActionWhenCalRemoved { get; set; } = ActionWhenGoogleCalRemoved.DoNothing;

        /// <summary>Id of the calendar that receives the entries (ActionWhenCalRemoved = move).</summary>
        public string ActionMoveToCalendar { get; set; } = "";

        /// <summary>Time of the last check for removed calendars (done once a day).</summary>
        public DateTime ActionWhenCalRemovedLastCheck { get; set; } = DateTime.MinValue;

        /// <summary>Store the Google calendar name in the Lotus categories.</summary>
        public bool StoreGcalInCategs { get; set; }

        public bool CalSplitRdateField { get; set; }

        /// <summary>Set after a successful calendar run.</summary>
        public bool CalTimeFramesFixed { get; set; }

        public bool UseSms { get; set; }

        /// <summary>Days back of the calendar window (used when DateLimitedFromYes).</summary>
        public int DateLimitedFrom { get; set; } = 30;

        public bool DateLimitedFromYes { get; set; } = true;

        /// <summary>Days forward of the calendar window (used when DateLimitedToYes).</summary>
        public int DateLimitedTo { get; set; } = 365;

        public bool DateLimitedToYes { get; set; } = true;

        #endregion

        #region Calendar privacy

        // Lotus -> Google
        public bool SyncLnSubject { get; set; } = true;

        public bool SyncLnBody { get; set; } = true;

        public bool SyncLnParticipants { get; set; } = true;

        public bool SyncLnLocation { get; set; } = true;

        public bool SyncLnRooms { get; set; } = true;

        public bool SyncLnResources { get; set; } = true;

        public bool SyncLnAttach { get; set; } = true;

        // Google -> Lotus
        public bool SyncGoogleSubject { get; set; } = true;

        public bool SyncGoogleBody { get; set; } = true;

        public bool SyncGoogleParticipants { get; set; } = true;

        public bool SyncGoogleWhere { get; set; } = true;

        public bool SyncGoogleAttachments { get; set; } = true;

        // Defaults of entries created in Google
        public bool SyncPrivGdefPrivate { get; set; }

        public bool SyncPrivGdefDefaultVis { get; set; }

        /// <summary>Guests see the guest list.</summary>
        public bool SyncPrivGdefSee { get; set; } = true;

        /// <summary>Guests can invite others.</summary>
        public bool SyncPrivGdefInvite { get; set; } = true;

        /// <summary>Guests can edit.</summary>
        public bool SyncPrivGdefEdit { get; set; }

        /// <summary>Sync the alarms.</summary>
        public bool SyncPrivGdefAlarm { get; set; } = true;

        /// <summary>Privacy of entries created in Lotus (Dont: the entry's own).</summary>
        public LotusPrivPrivateType SyncPrivLdefPrivType { get; set; } = LotusPrivPrivateType.Dont;

        #endregion

        #region Contacts

        /// <summary>Contacts sync enabled on this computer.</summary>
        public bool ContEnabledComp { get; set; }

        public SyncMode ContSyncMode { get; set; } = SyncMode.TwoWaySelectNewer;

        public bool ContOneWayRestore { get; set; }

        public bool ContSyncRemovedEvents { get; set; } = true;

        public ContactsFirstTimeMode ContFirstTimeMode { get; set; } = ContactsFirstTimeMode.Merge;

        /// <summary>The first contacts sync was done.</summary>
        public bool ContInitialized { get; set; }

        /// <summary>The wizard page of the contacts was completed.</summary>
        public bool ContSetupInitialized { get; set; }

        public bool ContSkipEmpty { get; set; }

        /// <summary>Which Notes database holds the contacts.</summary>
        public AddrBookType ConLotusDbType { get; set; } = AddrBookType.LocalMainAddressBook;

        public bool ContLotusIsLocalDb { get; set; }

        public string ContLotusServer { get; set; } = "";

        public string ContLotusDatabase { get; set; } = "";

        public bool ContCategsAll { get; set; } = true;

        public bool ContCategsSyncEmpty { get; set; } = true;

        public bool ContCategsSyncNew { get; set; } = true;

        private List<string> _contCategs = new List<string>();

        /// <summary>Known contact categories.</summary>
        public List<string> ContCategs
        {
            get { return _contCategs; }
            set { _contCategs = value ?? new List<string>(); }
        }

        private List<string> _contCategsSelected = new List<string>();

        public List<string> ContCategsSelected
        {
            get { return _contCategsSelected; }
            set { _contCategsSelected = value ?? new List<string>(); }
        }

        /// <summary>Google system groups: id suffix of the group feed -> display name.</summary>
        [XmlIgnore]
        public Dictionary<string, string> ContCategsSyst { get; } = new Dictionary<string, string>
        {
            { "/base/6", "My Contacts" },
            { "/base/d", "Friends" },
            { "/base/e", "Family" },
            { "/base/f", "Coworkers" }
        };

        private List<string> _contCategsSystSelected = new List<string>();

        /// <summary>Selected Google system groups (feed ids).</summary>
        public List<string> ContCategsSystSelected
        {
            get { return _contCategsSystSelected; }
            set { _contCategsSystSelected = value ?? new List<string>(); }
        }

        /// <summary>Put contacts created in Google into 'My Contacts'.</summary>
        public bool ContMoveToMyCont { get; set; } = true;

        public bool ContNeedSyncPhotos { get; set; } = true;

        /// <summary>The photos were synced once; until then every contacts run is a whole one.</summary>
        public bool ContPhotoSynced { get; set; }

        /// <summary>Google contacts per batch request.</summary>
        [XmlIgnore]
        public int BatchDocsCount
        {
            get { return 50; }
        }

        /// <summary>Account the contact categories were fetched for.</summary>
        public string GoogleContactsEmail { get; set; } = "";

        #endregion

        #region Tasks

        /// <summary>Tasks sync enabled on this computer.</summary>
        public bool TskEnabledComp { get; set; }

        public SyncMode TskSyncMode { get; set; } = SyncMode.TwoWaySelectNewer;

        public bool TskOneWayRestore { get; set; }

        public bool TskSyncRemovedTasks { get; set; } = true;

        public bool TskSkipEmpty { get; set; }

        /// <summary>Skip tasks completed more than TskTskSkipComplAgoDays ago.</summary>
        public bool TskTskSkipComplAgo { get; set; }

        public int TskTskSkipComplAgoDays { get; set; } = 30;

        public bool TskMarkLotusTaskPrivate { get; set; }

        /// <summary>The wizard page of the tasks was completed.</summary>
        public bool TskSetupInitialized { get; set; }

        /// <summary>Password of the old Tasks web API.</summary>
        public string TskGooglePasswd { get; set; } = "";

        /// <summary>The tasks index was converted to the AldeMex 5 format.</summary>
        public bool TskConvertedToAldeMex5 { get; set; }

        /// <summary>What to do when a Google task list was removed.</summary>
        public ActionWhenGoogleCalRemoved TskActGroupRemoved { get; set; } = ActionWhenGoogleCalRemoved.DoNothing;

        /// <summary>Id of the task list that receives the tasks of a removed list.</summary>
        public string TskActGroupToCal2 { get; set; } = "";

        /// <summary>Id of the default task list.</summary>
        public string TskGoogleGroupDef2 { get; set; } = "";

        private List<string> _tskGoogleGroupChecked2 = new List<string>();

        /// <summary>Ids of the task lists to sync.</summary>
        public List<string> TskGoogleGroupChecked2
        {
            get { return _tskGoogleGroupChecked2; }
            set { _tskGoogleGroupChecked2 = value ?? new List<string>(); }
        }

        private readonly Dictionary<string, GoogleTasksGroup> _tskGoogleGroups2 = new Dictionary<string, GoogleTasksGroup>();

        /// <summary>Task lists by id with their sync times; stored through TskGoogleGroupsTimesXml2.</summary>
        [XmlIgnore]
        public Dictionary<string, GoogleTasksGroup> TskGoogleGroups2
        {
            get { return _tskGoogleGroups2; }
        }

        private List<AldeMexKeyValuePair<string, string>> _tskGoogleGroupsXml2 = new List<AldeMexKeyValuePair<string, string>>();

        /// <summary>Task lists as id -> name; rewritten from TskGoogleGroups2 on every Save.</summary>
        public List<AldeMexKeyValuePair<string, string>> TskGoogleGroupsXml2
        {
            get { return _tskGoogleGroupsXml2; }
            set { _tskGoogleGroupsXml2 = value ?? new List<AldeMexKeyValuePair<string, string>>(); }
        }

        /// <summary>Stored form of one entry of TskGoogleGroups2.</summary>
        public class TskGroupXml
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public DateTime LotusTimeStart { get; set; }
            public DateTime GoogleTimeStart { get; set; }
            public DateTime LotusTimeFinish { get; set; }
            public DateTime GoogleTimeFinish { get; set; }
        }

        /// <summary>Stored form of TskGoogleGroups2 (for XmlSerializer; use TskGoogleGroups2).</summary>
        public TskGroupXml[] TskGoogleGroupsTimesXml2
        {
            get
            {
                var result = new List<TskGroupXml>();
                foreach (var pair in _tskGoogleGroups2)
                {
                    result.Add(new TskGroupXml
                    {
                        Id = pair.Key,
                        Name = pair.Value.GroupName,
                        LotusTimeStart = pair.Value.LotusTimeStart,
                        GoogleTimeStart = pair.Value.GoogleTimeStart,
                        LotusTimeFinish = pair.Value.LotusTimeFinish,
                        GoogleTimeFinish = pair.Value.GoogleTimeFinish
                    });
                }
                return result.ToArray();
            }
            set
            {
                _tskGoogleGroups2.Clear();
                if (value == null)
                    return;
                foreach (var group in value)
                {
                    if (group == null || string.IsNullOrEmpty(group.Id) || _tskGoogleGroups2.ContainsKey(group.Id))
                        continue;
                    _tskGoogleGroups2.Add(group.Id, new GoogleTasksGroup(group.Name, group.Id, DateTime.MinValue,
                        group.LotusTimeStart, group.GoogleTimeStart, group.LotusTimeFinish, group.GoogleTimeFinish));
                }
            }
        }

        /// <summary>
        /// Makes TskGoogleGroups2 the fetched task lists: new lists are added, names of known ones
        /// updated, lists no longer present dropped. With <paramref name="keepTimes"/> the known
        /// lists keep their sync times; otherwise the fetched objects are taken as they are. Throws
        /// DefaultTaskIsNotFound when a default list is set and is not among them.
        /// </summary>
        public void TskActualizeGroups(List<GoogleTasksGroup> groups, bool keepTimes)
        {
            var actual = new List<GoogleTasksGroup>();
            var ids = new HashSet<string>();
            if (groups != null)
            {
                foreach (var group in groups)
                {
                    if (group == null || string.IsNullOrEmpty(group.GroupId) || !ids.Add(group.GroupId))
                        continue;
                    GoogleTasksGroup known;
                    if (keepTimes && _tskGoogleGroups2.TryGetValue(group.GroupId, out known))
                        group.CopyWriteValues(known);
                    actual.Add(group);
                }
            }

            _tskGoogleGroups2.Clear();
            foreach (var group in actual)
                _tskGoogleGroups2.Add(group.GroupId, group);
            TskRefreshGroupsXml();
            if (!string.IsNullOrEmpty(TskGoogleGroupDef2) && !_tskGoogleGroups2.ContainsKey(TskGoogleGroupDef2))
                throw new DefaultTaskIsNotFound(TskGoogleGroupDef2);
        }

        /// <summary>Rewrites TskGoogleGroupsXml2 from TskGoogleGroups2.</summary>
        private void TskRefreshGroupsXml()
        {
            _tskGoogleGroupsXml2.Clear();
            foreach (var pair in _tskGoogleGroups2)
                _tskGoogleGroupsXml2.Add(new AldeMexKeyValuePair<string, string>(pair.Key, pair.Value.GroupName));
        }

        #endregion

        #region Notebook

        /// <summary>Notebook sync enabled on this computer.</summary>
        public bool NbEnabledComp { get; set; }

        public SyncMode NbSyncMode { get; set; } = SyncMode.TwoWaySelectNewer;

        public bool NbOneWayRestore { get; set; }

        public bool NbSyncRemovedDocs { get; set; } = true;

        /// <summary>The wizard page of the notebook was completed.</summary>
        public bool NbSetupInitialized { get; set; }

        /// <summary>Which Notes database is the notebook.</summary>
        public AddrBookType NbLotusDbType { get; set; } = AddrBookType.MailDatabase;

        public bool NbLotusIsLocalDb { get; set; }

        public string NbLotusServer { get; set; } = "";

        public string NbLotusDatabase { get; set; } = "";

        /// <summary>Google Drive folder of the notebook.</summary>
        public string NbGoogleFolderName { get; set; } = "Lotus Notebook";

        /// <summary>Notebook bodies are exported as HTML.</summary>
        public bool NbContentAsHtml { get; set; } = true;

        #endregion

        #region Licence and trial

        /// <summary>Serial number XXXXX-XXXXX-XXXXX-XXXXX-XXXXX.</summary>
        public string SerialKey { get; set; } = "";

        /// <summary>Signed licence key received at activation (base64 signature[~#~yyyyMMdd]).</summary>
        public string LicenseKey { get; set; } = "";

        private List<AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, string>>> _licenseKeysByUser = new List<AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, string>>>();

        /// <summary>Licence keys received before: Key = Notes user, Value = (serial, licence key).</summary>
        public List<AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, string>>> LicenseKeysByUser
        {
            get { return _licenseKeysByUser; }
            set { _licenseKeysByUser = value ?? new List<AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, string>>>(); }
        }

        /// <summary>Address of the licence server's activation request (see Activation).</summary>
        public string ActivationUrl { get; set; } = "http://localhost:8745/activate";

        /// <summary>Time of the last verified activation.</summary>
        public DateTime ActivationVerifiedAt { get; set; } = DateTime.MinValue;

        public bool LicNotifyExpired { get; set; } = true;

        /// <summary>Days before the licence end to warn.</summary>
        public int LicNotifyExpiredDays { get; set; } = 7;

        /// <summary>No licence key: the program runs as a trial.</summary>
        [XmlIgnore]
        public bool IsTrial
        {
            get { return string.IsNullOrEmpty(LicenseKey); }
        }

        /// <summary>Last day of the licence from the key's date part; MinValue when the key has none.</summary>
        [XmlIgnore]
        public DateTime LicenseUntilDate
        {
            get
            {
                if (string.IsNullOrEmpty(LicenseKey))
                    return DateTime.MinValue;
                string[] parts = LicenseKey.Split(new[] { License.Delimiter }, StringSplitOptions.RemoveEmptyEntries);
                DateTime until;
                if (parts.Length < 2 || !DateTime.TryParseExact(parts[1].Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out until))
                    return DateTime.MinValue;
                return until;
            }
        }

        /// <summary>The licence key has an end date.</summary>
        [XmlIgnore]
        public bool IsLicenseTimeLimited
        {
            get { return LicenseUntilDate != DateTime.MinValue; }
        }

        /// <summary>Code the user quotes for a manual activation: Notes user and serial.</summary>
        [XmlIgnore]
        public string ActivationCode
        {
            get
            {
                if (string.IsNullOrEmpty(NotesUser) && string.IsNullOrEmpty(SerialKey))
                    return "";
                return (NotesUser ?? "") + "/" + (SerialKey ?? "");
            }
        }

        /// <summary>Activates SerialKey online (see License.Activate).</summary>
        public void Activate(bool verbose, bool useSsl)
        {
            License.Activate(this, verbose, useSsl);
        }

        /// <summary>Records the licence key of a Notes user, replacing the user's earlier one.</summary>
        public void AddLicenseKey(string notesUser, string serialKey, string licenseKey)
        {
            if (string.IsNullOrEmpty(notesUser) || string.IsNullOrEmpty(licenseKey))
                return;
            _licenseKeysByUser.RemoveAll(lic => lic == null || string.Equals(lic.Key, notesUser, StringComparison.Ordinal));
            _licenseKeysByUser.Add(new AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, string>>(notesUser,
                new AldeMexKeyValuePair<string, string>(serialKey, licenseKey)));
        }

        /// <summary>Forgets every recorded licence key of that serial.</summary>
        public void CleanLicenseForSerialFromCache(string serialKey)
        {
            if (string.IsNullOrEmpty(serialKey))
                return;
            _licenseKeysByUser.RemoveAll(lic => lic == null || lic.Value == null
                || string.Equals(lic.Value.Key, serialKey, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Records that the licence key was verified by the server now.</summary>
        public void ActivationVerified()
        {
            ActivationVerifiedAt = DateTime.Now;
        }

        /// <summary>Local start of the trial, set when the settings are first created.</summary>
        public DateTime TrialStartedAt { get; set; }

        /// <summary>Trial start kept in the calendar index document in Notes (not saved here).</summary>
        [XmlIgnore]
        public DateTime? TrialStartedAtLN { get; set; }

        /// <summary>Trial start kept in the contacts index document in Notes (not saved here).</summary>
        [XmlIgnore]
        public DateTime? TrialStartedAtLNContacts { get; set; }

        /// <summary>Trial start kept in the tasks index document in Notes (not saved here).</summary>
        [XmlIgnore]
        public DateTime? TrialStartedAtLNTasks { get; set; }

        /// <summary>Trial start kept in the notebook index document in Notes (not saved here).</summary>
        [XmlIgnore]
        public DateTime? TrialStartedAtLNNotebook { get; set; }

        #endregion
    }
}
