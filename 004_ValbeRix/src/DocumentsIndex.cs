using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using log4net;
using ValbeRix.Calendar.Google.Batch;
using ValbeRix.Domino;

namespace ValbeRix
{
    /// <summary>
    /// The calendar index: which Google event (key, the series id) is which Notes entry (value,
    /// the main UNID), in which calendar, and what each side looked like at its last sync (sync
    /// times, number of responses, first and last instance, repeat rule, exceptions, parts that
    /// could not be read). Kept in the mail database and in the file index.txt of the data folder
    /// (CalendarIndexStore); the trial start goes with the Notes copy.
    /// </summary>
    internal class DocumentsIndex : BaseIndex
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(DocumentsIndex));

        internal const string IndexTextItem = "IndexText";

        /// <summary>Saves to disk without rightNow happen at every tenth call.</summary>
        private const int DiskSaveEvery = 10;

        private readonly string _file;
        private readonly NotesDatabase _db;
        private readonly Settings _settings;
        private readonly GoogleCalendars _googleCalendars;
        private int _diskSaveCalls;

        private Dictionary<string, string> _calByKey = new Dictionary<string, string>();
        private Dictionary<string, string> _removedCals = new Dictionary<string, string>();
        private Dictionary<string, List<PrivacyContentTypes>> _privacy = new Dictionary<string, List<PrivacyContentTypes>>();
        private readonly List<KeyValuePair<DocType, PrivacyContentTypes>> _pendingPrivacy = new List<KeyValuePair<DocType, PrivacyContentTypes>>();
        private Dictionary<string, KeyValuePair<string, string>> _timeZones = new Dictionary<string, KeyValuePair<string, string>>();
        private readonly HashSet<string> _processed = new HashSet<string>();

        public DocumentsIndex(string file, NotesDatabase db, Settings settings, GoogleCalendars googleCalendars, bool isStartedManually,
            bool resetLockedIndex, string dbOwner)
        {
            _file = file;
            _db = db;
            _settings = settings;
            _googleCalendars = googleCalendars;
            DbOwnerCanon = LotusHelper.GetCanonical(dbOwner);
            DbOwner = LotusHelper.GetAbbreviated(dbOwner);
            if (resetLockedIndex)
                ResetIndexLock(db, settings);

            DateTime? trial;
            XElement xml = CalendarIndexStore.Read(db, settings, IndexTextItem, file, out trial);
            if (LotusHelper.CanWritePublicDocs(db))
                settings.TrialStartedAtLN = trial ?? settings.TrialStartedAt;
            if (xml != null)
                Load(xml);
            _log.InfoFormat("Calendar index opened: {0} entries", Count);

            if (googleCalendars != null)
            {
                foreach (var cal in googleCalendars.CustCalendars)
                {
                    if (cal.CalBatch != null)
                        cal.CalBatch.Index = this;
                }
            }
        }

        private DocumentsIndex(DocumentsIndex src)
            : base()
        {
            foreach (var pair in src)
                base.Add(pair.Key, pair.Value);
            _file = src._file;
            _db = src._db;
            _settings = src._settings;
            _googleCalendars = src._googleCalendars;
            _calByKey = new Dictionary<string, string>(src._calByKey);
            _removedCals = new Dictionary<string, string>(src._removedCals);
            ExceptionsIds = src.ExceptionsIds.ToDictionary(p => p.Key, p => new Dictionary<KeyValuePair<string, string>, IndexException>(p.Value));
            LotusInstanceDates = new Dictionary<string, KeyValuePair<DateTime, DateTime>>(src.LotusInstanceDates);
            DbOwner = src.DbOwner;
            DbOwnerCanon = src.DbOwnerCanon;
        }

        #region Run marks and owner

        /// <summary>Google clock (UTC) at the start of this run.</summary>
        public DateTime GoogleStartTime { get; set; }

        /// <summary>Notes clock (UTC) at the start of this run.</summary>
        public DateTime LotusStartTime { get; set; }

        /// <summary>Local clock (UTC) at the start of this run.</summary>
        public DateTime CurrStartTime { get; set; }

        /// <summary>The owner of the mail database, abbreviated ("Jane Doe/Example").</summary>
        public string DbOwner { get; private set; }

        /// <summary>The owner of the mail database, canonical.</summary>
        public string DbOwnerCanon { get; private set; }

        #endregion

        #region Per-entry state

        /// <summary>Last sync of each Google event (series and exceptions), UTC: its Updated after our last write or read.</summary>
        public Dictionary<string, DateTime> GoogleSyncTimes { get; private set; } = new Dictionary<string, DateTime>();

        /// <summary>Last sync of each Notes entry (main UNID), UTC.</summary>
        public Dictionary<string, DateTime> LotusSyncTimes { get; private set; } = new Dictionary<string, DateTime>();

        /// <summary>Number of response documents of each Notes entry at its last sync.</summary>
        public Dictionary<string, int> LotusRespCount { get; private set; } = new Dictionary<string, int>();

        /// <summary>First and last instance (UTC) of each Notes entry.</summary>
        public Dictionary<string, KeyValuePair<DateTime, DateTime>> LotusInstanceDates { get; private set; } = new Dictionary<string, KeyValuePair<DateTime, DateTime>>();

        /// <summary>Notes entries whose repeats are a list of dates.</summary>
        public Dictionary<string, bool> CanUseRdates { get; private set; } = new Dictionary<string, bool>();

        /// <summary>The repeat rule of each series at its last sync (BaseDocumentRecurrence.ToString).</summary>
        public Dictionary<string, string> RecurrRules { get; private set; } = new Dictionary<string, string>();

        /// <summary>The exceptions of each series: (exception id, calendar id) -> exception.</summary>
        public Dictionary<string, Dictionary<KeyValuePair<string, string>, IndexException>> ExceptionsIds { get; private set; }
            = new Dictionary<string, Dictionary<KeyValuePair<string, string>, IndexException>>();

        /// <summary>Exceptions to write after their series, by the UNID of the Notes entry (not kept).</summary>
        public Dictionary<string, List<PendingException>> PendExceptions { get; private set; } = new Dictionary<string, List<PendingException>>();

        #endregion

        #region Pairs

        /// <summary>A copy to walk while the index changes.</summary>
        public DocumentsIndex GetCopy()
        {
            return new DocumentsIndex(this);
        }

        /// <summary>The Google id of a Notes entry; null when it has none.</summary>
        public string GetKeyByValue(string unid)
        {
            if (string.IsNullOrEmpty(unid))
                return null;
            foreach (var pair in this)
            {
                if (pair.Value == unid)
                    return pair.Key;
            }
            return null;
        }

        /// <summary>Pairs a Google event with a Notes entry in a calendar; the exceptions among <paramref name="doms"/> (their tied events) are recorded.</summary>
        public void Add(string googleId, string unid, string calId, List<BaseDocumentChildOneDomain> doms)
        {
            if (string.IsNullOrEmpty(googleId) || string.IsNullOrEmpty(unid))
                return;
            foreach (string other in Keys.Where(k => this[k] == unid && k != googleId).ToList())
                Remove(other);
            this[googleId] = unid;
            if (!string.IsNullOrEmpty(calId))
                _calByKey[googleId] = calId;
            if (doms == null)
                return;
            var exceptions = new Dictionary<KeyValuePair<string, string>, IndexException>();
            foreach (var dom in doms)
            {
                if (dom.IsMainEvent || dom.Calendars == null)
                    continue;
                foreach (var tied in dom.TiedDocuments)
                {
                    var e = tied.TiedObject as Event;
                    if (e == null || string.IsNullOrEmpty(e.RecurringEventId))
                        continue;
                    string cal = dom.Calendars.MainCalendarId ?? calId;
                    exceptions[new KeyValuePair<string, string>(e.Id, cal)] = new IndexException(cal, e.Id,
                        Calendar.Google.Utils.GoogleCalendarHelper.GetEventTime(e.OriginalStartTime),
                        Calendar.Google.Utils.GoogleCalendarHelper.GetEventTime(e.Start), dom.IsHole);
                    if (e.Updated.HasValue)
                        GoogleSyncTimes[e.Id] = e.Updated.Value.ToUniversalTime();
                }
            }
            ExceptionsIds[googleId] = exceptions;
        }

        /// <summary>Drops a pair and what the index keeps of its Google event; its calendar is remembered.</summary>
        public new bool Remove(string googleId)
        {
            if (googleId == null || !ContainsKey(googleId))
                return false;
            string cal;
            if (_calByKey.TryGetValue(googleId, out cal))
                _removedCals[googleId] = cal;
            _calByKey.Remove(googleId);
            GoogleSyncTimes.Remove(googleId);
            RecurrRules.Remove(googleId);
            _timeZones.Remove(googleId);
            Dictionary<KeyValuePair<string, string>, IndexException> exceptions;
            if (ExceptionsIds.TryGetValue(googleId, out exceptions))
            {
                foreach (var exc in exceptions)
                    GoogleSyncTimes.Remove(exc.Key.Key);
                ExceptionsIds.Remove(googleId);
            }
            return base.Remove(googleId);
        }

        /// <summary>Drops the pair of a Notes entry and what the index keeps of the entry.</summary>
        public void RemoveByValue(string unid)
        {
            if (string.IsNullOrEmpty(unid))
                return;
            foreach (string key in Keys.Where(k => this[k] == unid).ToList())
                Remove(key);
            LotusSyncTimes.Remove(unid);
            LotusRespCount.Remove(unid);
            LotusInstanceDates.Remove(unid);
            CanUseRdates.Remove(unid);
        }

        /// <summary>The calendar of an indexed event (also of one removed in this run with <paramref name="searchRemoved"/>); else the default calendar with <paramref name="defaultWhenUnknown"/>, or "".</summary>
        public string GetCalendByKey(string googleId, bool searchRemoved, bool defaultWhenUnknown)
        {
            string cal;
            if (googleId != null && _calByKey.TryGetValue(googleId, out cal))
                return cal;
            if (searchRemoved && googleId != null && _removedCals.TryGetValue(googleId, out cal))
                return cal;
            return defaultWhenUnknown ? _settings.GoogleDefCalendar : string.Empty;
        }

        /// <summary>Records the calendar the event is now in.</summary>
        public void UpdateCalendar(string googleId, string calId)
        {
            if (!string.IsNullOrEmpty(googleId) && ContainsKey(googleId) && !string.IsNullOrEmpty(calId))
                _calByKey[googleId] = calId;
        }

        #endregion

        #region Sync state

        /// <summary>Records the last sync of a Google event; the last argument is not used.</summary>
        public void ReplaceGoogleSyncTime(string googleId, DateTime time, bool unused)
        {
            if (!string.IsNullOrEmpty(googleId))
                GoogleSyncTimes[googleId] = ToUtc(time);
        }

        public void ReplaceLotusSyncTime(string unid, DateTime time)
        {
            if (!string.IsNullOrEmpty(unid))
                LotusSyncTimes[unid] = ToUtc(time);
        }

        public void ReplaceLotusRespCount(string unid, int count)
        {
            if (!string.IsNullOrEmpty(unid))
                LotusRespCount[unid] = count;
        }

        public void ReplaceLotusInstanceDates(string unid, KeyValuePair<DateTime, DateTime> dates)
        {
            if (!string.IsNullOrEmpty(unid))
                LotusInstanceDates[unid] = dates;
        }

        /// <summary>
        /// Whether the Notes entry lies in the sync's date window, by its first and last instance;
        /// true when they are not known.
        /// </summary>
        public bool IsLotusDocEventInTimeFrame(string unid, Settings settings)
        {
            KeyValuePair<DateTime, DateTime> dates;
            if (string.IsNullOrEmpty(unid) || !LotusInstanceDates.TryGetValue(unid, out dates))
                return true;
            DateTime first = dates.Key.ToLocalTime(), last = dates.Value.ToLocalTime();
            if (settings.DateLimitedFromYes && last < DateTime.Now.AddDays(-settings.DateLimitedFrom))
                return false;
            if (settings.DateLimitedToYes && first > DateTime.Now.AddDays(settings.DateLimitedTo))
                return false;
            return true;
        }

        /// <summary>Marks a Notes entry as read in this run.</summary>
        public void SetLotusDocProcessed(string unid)
        {
            if (!string.IsNullOrEmpty(unid))
                _processed.Add(unid);
        }

        public bool IsLotusDocProcessed(string unid)
        {
            return unid != null && _processed.Contains(unid);
        }

        public void SetRecurrence(string googleId, string unid, string rule)
        {
            if (string.IsNullOrEmpty(googleId))
                return;
            if (string.IsNullOrEmpty(rule))
                RecurrRules.Remove(googleId);
            else
                RecurrRules[googleId] = rule;
        }

        /// <summary>Records the time zone of an event (as Notes and as Google name it) and whether it is all day.</summary>
        public void SetTzForEvent(string googleId, string lotusTz, string googleTz, bool allDay)
        {
            if (!string.IsNullOrEmpty(googleId))
                _timeZones[googleId] = new KeyValuePair<string, string>(lotusTz ?? "", (googleTz ?? "") + (allDay ? "|allday" : ""));
        }

        #endregion

        #region Exceptions

        public Dictionary<KeyValuePair<string, string>, IndexException> GetExceptionsByMainId(string mainId)
        {
            Dictionary<KeyValuePair<string, string>, IndexException> res;
            return mainId != null && ExceptionsIds.TryGetValue(mainId, out res) ? res : null;
        }

        public bool ContainsException(string calId, string eventId)
        {
            var key = new KeyValuePair<string, string>(eventId, calId);
            return ExceptionsIds.Values.Any(e => e.ContainsKey(key));
        }

        internal void AddException(string mainId, string calId, string eventId, DateTime instanceTime, DateTime startTime, bool isCanceled)
        {
            Dictionary<KeyValuePair<string, string>, IndexException> exceptions;
            if (!ExceptionsIds.TryGetValue(mainId, out exceptions))
                ExceptionsIds[mainId] = exceptions = new Dictionary<KeyValuePair<string, string>, IndexException>();
            exceptions[new KeyValuePair<string, string>(eventId, calId)] = new IndexException(calId, eventId, instanceTime, startTime, isCanceled);
        }

        public void RemoveException(string mainId, string calId, string eventId)
        {
            Dictionary<KeyValuePair<string, string>, IndexException> exceptions;
            if (mainId != null && ExceptionsIds.TryGetValue(mainId, out exceptions))
                exceptions.Remove(new KeyValuePair<string, string>(eventId, calId));
            if (eventId != null)
                GoogleSyncTimes.Remove(eventId);
        }

        /// <summary>Drops the exceptions tied to the domains (calendar id -> domain) from every series.</summary>
        public void RemoveExceptionByEvents(Dictionary<string, BaseDocumentChildOneDomain> subDomains, string calId)
        {
            if (subDomains == null)
                return;
            foreach (var sub in subDomains)
            {
                foreach (var tied in sub.Value.TiedDocuments)
                {
                    var key = new KeyValuePair<string, string>(tied.Id, sub.Key ?? calId);
                    foreach (var exceptions in ExceptionsIds.Values)
                        exceptions.Remove(key);
                    if (tied.Id != null)
                        GoogleSyncTimes.Remove(tied.Id);
                }
            }
        }

        /// <summary>Queues an exception to write once its series (the Notes entry <paramref name="unid"/>) is written.</summary>
        public void AddPendingException(string unid, string calId, Event entry, DateTime instDate, bool isNew, bool allDay)
        {
            if (string.IsNullOrEmpty(unid) || entry == null)
                return;
            List<PendingException> list;
            if (!PendExceptions.TryGetValue(unid, out list))
                PendExceptions[unid] = list = new List<PendingException>();
            list.RemoveAll(p => p.CalId == calId && p.InstDate == instDate);
            list.Add(new PendingException { CalId = calId, Entry = entry, InstDate = instDate, IsNew = isNew, AllDay = allDay });
        }

        #endregion

        #region Privacy

        /// <summary>The parts of the entry (a Google event id, or a Notes UNID) whose content could not be read before.</summary>
        public List<PrivacyContentTypes> GetPrivacy(DocType docType, string id)
        {
            List<PrivacyContentTypes> res;
            return id != null && _privacy.TryGetValue(PrivacyKey(docType, id), out res) ? res : new List<PrivacyContentTypes>();
        }

        /// <summary>Records that a part of the entry could not be read (by the Notes UNID; kept until saving when it has none yet).</summary>
        public void AddPrivacyByUnid(string unid, DocType docType, PrivacyContentTypes content)
        {
            if (string.IsNullOrEmpty(unid))
            {
                _pendingPrivacy.Add(new KeyValuePair<DocType, PrivacyContentTypes>(docType, content));
                return;
            }
            string id = docType == DocType.Google ? GetKeyByValue(unid) ?? unid : unid;
            AddPrivacy(docType, id, content);
        }

        /// <summary>Gives the entry just saved (its Google id is paired now) the parts recorded while it had no UNID.</summary>
        public void AddPrivacyAfterSave(string googleId, DocType docType, Settings settings)
        {
            string id = docType == DocType.Google ? googleId : (googleId != null && ContainsKey(googleId) ? this[googleId] : null);
            foreach (var pending in _pendingPrivacy.Where(p => p.Key == docType).ToList())
            {
                if (id != null)
                    AddPrivacy(docType, id, pending.Value);
                _pendingPrivacy.Remove(pending);
            }
        }

        private void AddPrivacy(DocType docType, string id, PrivacyContentTypes content)
        {
            string key = PrivacyKey(docType, id);
            List<PrivacyContentTypes> list;
            if (!_privacy.TryGetValue(key, out list))
                _privacy[key] = list = new List<PrivacyContentTypes>();
            if (!list.Contains(content))
                list.Add(content);
        }

        private static string PrivacyKey(DocType docType, string id)
        {
            return docType + "|" + id;
        }

        #endregion

        #region Saving

        /// <summary>
        /// Saves the index (file and Notes). After a completed sync (<paramref name="completed"/>)
        /// this run's marks become the synced calendars' marks (and the settings'), with the
        /// download tokens of this run. Then our lock is released.
        /// </summary>
        public void Save(NotesDatabase db, BaseClientService.Initializer initializer, CalendarService service, Settings settings, bool completed,
            UpdateStatusFunc updateFunc, bool unused)
        {
            if (completed && _googleCalendars != null)
            {
                DateTime lotusNow;
                using (NotesDocument tmp = db.CreateDocument())
                    lotusNow = tmp.Created.ToUniversalTime();
                DateTime googleNow = DateTime.UtcNow;
                foreach (var cal in _googleCalendars.CustCalendars.Where(c => c.IsActiveCal))
                {
                    cal.SyncTimeLotusStart = LotusStartTime;
                    cal.SyncTimeGoogleStart = GoogleStartTime;
                    cal.SyncTimeLotusFinish = lotusNow;
                    cal.SyncTimeGoogleFinish = googleNow;
                    var one = settings.GoogleCalendars.FirstOrDefault(c => c.CalId == cal.CalId);
                    if (one == null)
                        settings.GoogleCalendars.Add(one = new OneCalendar(cal.CalId, cal.CalName));
                    one.CalName = cal.CalName;
                    one.LotusTimeStart = cal.SyncTimeLotusStart;
                    one.GoogleTimeStart = cal.SyncTimeGoogleStart;
                    one.LotusTimeFinish = cal.SyncTimeLotusFinish;
                    one.GoogleTimeFinish = cal.SyncTimeGoogleFinish;
                    one.SyncToken = cal.SyncToken;
                    foreach (var all in settings.GoogleCalendarsAll.Where(a => a.Key == cal.CalId && a.Value != null))
                        all.Value.Value = cal.SyncTimeLotusFinish;
                }
            }
            CalendarIndexStore.Write(db, settings, IndexTextItem, _file, ToXml(), false);
            UnlockIndex(db, settings);
        }

        /// <summary>Writes the file copy now (<paramref name="rightNow"/>) or at every tenth call.</summary>
        public void SaveIndexToDisk(bool rightNow)
        {
            if (!rightNow && ++_diskSaveCalls < DiskSaveEvery)
                return;
            _diskSaveCalls = 0;
            CalendarIndexStore.Write(_db, _settings, IndexTextItem, _file, ToXml(), true);
        }

        private XElement ToXml()
        {
            var root = new XElement("CalendarIndex");
            foreach (var pair in this)
            {
                string cal;
                _calByKey.TryGetValue(pair.Key, out cal);
                root.Add(new XElement("Pair", new XAttribute("id", pair.Key), new XAttribute("unid", pair.Value), new XAttribute("cal", cal ?? "")));
            }
            foreach (var t in GoogleSyncTimes)
                root.Add(new XElement("GoogleSync", new XAttribute("id", t.Key), new XAttribute("time", CalendarIndexStore.Text(t.Value))));
            foreach (var t in LotusSyncTimes)
                root.Add(new XElement("LotusSync", new XAttribute("unid", t.Key), new XAttribute("time", CalendarIndexStore.Text(t.Value))));
            foreach (var c in LotusRespCount)
                root.Add(new XElement("Responses", new XAttribute("unid", c.Key), new XAttribute("count", c.Value)));
            foreach (var d in LotusInstanceDates)
                root.Add(new XElement("Instances", new XAttribute("unid", d.Key), new XAttribute("first", CalendarIndexStore.Text(d.Value.Key)), new XAttribute("last", CalendarIndexStore.Text(d.Value.Value))));
            foreach (var r in CanUseRdates.Where(r => r.Value))
                root.Add(new XElement("Rdates", new XAttribute("unid", r.Key)));
            foreach (var r in RecurrRules)
                root.Add(new XElement("Rule", new XAttribute("id", r.Key), new XAttribute("rule", r.Value)));
            foreach (var z in _timeZones)
                root.Add(new XElement("TimeZone", new XAttribute("id", z.Key), new XAttribute("lotus", z.Value.Key), new XAttribute("google", z.Value.Value)));
            foreach (var series in ExceptionsIds)
            {
                foreach (var exc in series.Value.Values)
                    root.Add(new XElement("Exception", new XAttribute("main", series.Key), new XAttribute("id", exc.EventId), new XAttribute("cal", exc.CalId ?? ""),
                        new XAttribute("inst", CalendarIndexStore.Text(exc.InstanceTime)), new XAttribute("start", CalendarIndexStore.Text(exc.StartTime)),
                        new XAttribute("canceled", exc.IsCanceled)));
            }
            foreach (var p in _privacy)
            {
                foreach (var content in p.Value)
                    root.Add(new XElement("Privacy", new XAttribute("key", p.Key), new XAttribute("content", content)));
            }
            return root;
        }

        private void Load(XElement root)
        {
            foreach (var e in root.Elements("Pair"))
            {
                string id = (string)e.Attribute("id"), unid = (string)e.Attribute("unid"), cal = (string)e.Attribute("cal");
                if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(unid))
                    continue;
                this[id] = unid;
                if (!string.IsNullOrEmpty(cal))
                    _calByKey[id] = cal;
            }
            foreach (var e in root.Elements("GoogleSync"))
                GoogleSyncTimes[(string)e.Attribute("id")] = CalendarIndexStore.Time(e.Attribute("time"));
            foreach (var e in root.Elements("LotusSync"))
                LotusSyncTimes[(string)e.Attribute("unid")] = CalendarIndexStore.Time(e.Attribute("time"));
            foreach (var e in root.Elements("Responses"))
                LotusRespCount[(string)e.Attribute("unid")] = (int)e.Attribute("count");
            foreach (var e in root.Elements("Instances"))
                LotusInstanceDates[(string)e.Attribute("unid")] = new KeyValuePair<DateTime, DateTime>(CalendarIndexStore.Time(e.Attribute("first")), CalendarIndexStore.Time(e.Attribute("last")));
            foreach (var e in root.Elements("Rdates"))
                CanUseRdates[(string)e.Attribute("unid")] = true;
            foreach (var e in root.Elements("Rule"))
                RecurrRules[(string)e.Attribute("id")] = (string)e.Attribute("rule");
            foreach (var e in root.Elements("TimeZone"))
                _timeZones[(string)e.Attribute("id")] = new KeyValuePair<string, string>((string)e.Attribute("lotus"), (string)e.Attribute("google"));
            foreach (var e in root.Elements("Exception"))
                AddException((string)e.Attribute("main"), (string)e.Attribute("cal"), (string)e.Attribute("id"),
                    CalendarIndexStore.Time(e.Attribute("inst")), CalendarIndexStore.Time(e.Attribute("start")), (bool)e.Attribute("canceled"));
            foreach (var e in root.Elements("Privacy"))
            {
                string key = (string)e.Attribute("key");
                PrivacyContentTypes content;
                int split = key == null ? -1 : key.IndexOf('|');
                DocType docType;
                if (split > 0 && Enum.TryParse(key.Substring(0, split), out docType) && Enum.TryParse((string)e.Attribute("content"), out content))
                    AddPrivacy(docType, key.Substring(split + 1), content);
            }
        }

        #endregion

        private static DateTime ToUtc(DateTime t)
        {
            if (t == DateTime.MinValue || t.Kind == DateTimeKind.Utc)
                return DateTime.SpecifyKind(t, DateTimeKind.Utc);
            return t.ToUniversalTime();
        }
    }
}
