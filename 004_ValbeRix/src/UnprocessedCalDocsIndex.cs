/*
 * Keeps calendar entries that lie outside the sync window, as an id mapped to a first and last
 * date, alongside per-id tables of time zone, calendar, Notes flag and exception instances. The
 * constructor reads the stored XML through CalendarIndexStore and replays it through AddPair and
 * AddExceptionId, so loaded data passes the same checks as live additions. Save writes the whole
 * state back as Entry and Exception elements. Remove clears an id from the date map and every
 * per-id table together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using log4net;
using ValbeRix.Domino;

namespace ValbeRix
{
    /// <summary>
    /// Calendar entries of either side that lie outside the sync's date window: id (Google series
    /// id, or the Notes UNID of the entries in LotusEvents) -> first and last date, with their zone,
    /// calendar and (Google) exceptions. A later run picks them up once the window reaches them.
    /// Kept with the calendar index (CalendarIndexStore), in the file unprocessed.txt.
    /// </summary>
    internal class UnprocessedCalDocsIndex : Dictionary<string, KeyValuePair<DateTime, DateTime>>
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(UnprocessedCalDocsIndex));

        internal const string TextItem = "UnprocessedText";
        internal const string FileName = "unprocessed.txt";

        private readonly NotesDatabase _db;
        private readonly Settings _settings;
        private readonly string _file;
        private readonly Dictionary<string, string> _calendars = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _timeZones = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by series id, then by (event id, calendar id), so one event id seen in two
        /// calendars is kept as two exceptions; adding the same pair again replaces the earlier
        /// one.
        /// </summary>
        private readonly Dictionary<string, Dictionary<KeyValuePair<string, string>, IndexException>> _exceptions
            = new Dictionary<string, Dictionary<KeyValuePair<string, string>, IndexException>>();

        public UnprocessedCalDocsIndex(NotesDatabase db, Settings settings, DocumentsIndex index)
        {
            _db = db;
            _settings = settings;
            _file = Path.Combine(Settings.GetDataFolder(), FileName);
            DateTime? trial;
            XElement xml = CalendarIndexStore.Read(db, settings, TextItem, _file, out trial);
            // A null result means nothing is stored yet, and the index starts empty.
            if (xml != null)
                Load(xml);
        }

        /// <summary>The ids that are Notes entries.</summary>
        public List<string> LotusEvents { get; } = new List<string>();

        /// <summary>Records an entry outside the window.</summary>
        public void AddPair(string id, DateTime from, DateTime to, string timeZone, bool isLotus, string calId)
        {
            // Entries with no id are dropped, so a stored Entry lacking its id attribute is
            // skipped on load.
            if (string.IsNullOrEmpty(id))
                return;
            // The indexer overwrites, so the latest range recorded for an id wins.
            this[id] = new KeyValuePair<DateTime, DateTime>(from, to);
            // The Contains check keeps LotusEvents free of duplicates; passing false later does
            // not clear an existing flag.
            if (isLotus && !LotusEvents.Contains(id))
                LotusEvents.Add(id);
            _timeZones[id] = timeZone ?? "";
            // An empty calendar id leaves any earlier calendar in place rather than clearing it.
            if (!string.IsNullOrEmpty(calId))
                _calendars[id] = calId;
        }

        /// <summary>Records an exception outside the window of the series <paramref name="mainId"/>.</summary>
        public void AddExceptionId(string mainId, string calId, string eventId, bool allDay, string timeZone, DateTime originalStart, DateTime start,
            string mainCalId, bool isCanceled)
        {
            if (string.IsNullOrEmpty(mainId) || string.IsNullOrEmpty(eventId))
                return;
            Dictionary<KeyValuePair<string, string>, IndexException> exceptions;
            if (!_exceptions.TryGetValue(mainId, out exceptions))
                _exceptions[mainId] = exceptions = new Dictionary<KeyValuePair<string, string>, IndexException>();
            exceptions[new KeyValuePair<string, string>(eventId, calId)] = new IndexException(calId, eventId, originalStart, start, isCanceled);
            // The series calendar is only set when none is known yet; AddPair, by contrast,
            // overwrites it.
            if (!string.IsNullOrEmpty(mainCalId) && !_calendars.ContainsKey(mainId))
                _calendars[mainId] = mainCalId;
        }

        public new bool Remove(string id)
        {
            // The id is also dropped as a series key in the exception table, so all its exceptions
            // go with it; the result reports only whether the date pair existed.
            LotusEvents.Remove(id);
            _timeZones.Remove(id);
            _calendars.Remove(id);
            _exceptions.Remove(id);
            return base.Remove(id);
        }

        /// <summary>The calendar of an entry; the default calendar when unknown and <paramref name="defaultWhenUnknown"/>, else "".</summary>
        public string GetCalendByKey(string id, bool searchRemoved, bool defaultWhenUnknown)
        {
            string cal;
            if (id != null && _calendars.TryGetValue(id, out cal))
                return cal;
            // An unknown id with defaultWhenUnknown true yields the configured default Google
            // calendar; with false, "".
            return defaultWhenUnknown ? _settings.GoogleDefCalendar : string.Empty;
        }

        public Dictionary<KeyValuePair<string, string>, IndexException> GetExceptionsByMainId(string mainId)
        {
            Dictionary<KeyValuePair<string, string>, IndexException> res;
            // The returned dictionary is the one held here, so changes made by a caller are
            // written by the next Save.
            return mainId != null && _exceptions.TryGetValue(mainId, out res) ? res : null;
        }

        public void Save()
        {
            var root = new XElement("UnprocessedIndex");
            foreach (var pair in this)
            {
                string cal, zone;
                _calendars.TryGetValue(pair.Key, out cal);
                _timeZones.TryGetValue(pair.Key, out zone);
                root.Add(new XElement("Entry", new XAttribute("id", pair.Key), new XAttribute("from", CalendarIndexStore.Text(pair.Value.Key)),
                    new XAttribute("to", CalendarIndexStore.Text(pair.Value.Value)), new XAttribute("tz", zone ?? ""), new XAttribute("cal", cal ?? ""),
                    new XAttribute("lotus", LotusEvents.Contains(pair.Key))));
            }
            // Exceptions are written per series even when that series has no Entry element.
            foreach (var series in _exceptions)
            {
                foreach (var exc in series.Value.Values)
                    root.Add(new XElement("Exception", new XAttribute("main", series.Key), new XAttribute("id", exc.EventId), new XAttribute("cal", exc.CalId ?? ""),
                        new XAttribute("inst", CalendarIndexStore.Text(exc.InstanceTime)), new XAttribute("start", CalendarIndexStore.Text(exc.StartTime)),
                        new XAttribute("canceled", exc.IsCanceled)));
            }
            CalendarIndexStore.Write(_db, _settings, TextItem, _file, root, false);
        }

        private void Load(XElement root)
        {
            // The lotus attribute is cast to a non-nullable bool, which throws when it is missing;
            // Save always writes it.
            foreach (var e in root.Elements("Entry"))
                AddPair((string)e.Attribute("id"), CalendarIndexStore.Time(e.Attribute("from")), CalendarIndexStore.Time(e.Attribute("to")),
                    (string)e.Attribute("tz"), (bool)e.Attribute("lotus"), (string)e.Attribute("cal"));
            // The all-day flag, zone and series calendar are not stored per exception, so fixed
            // values are passed; the series calendar comes from its Entry instead.
            foreach (var e in root.Elements("Exception"))
                AddExceptionId((string)e.Attribute("main"), (string)e.Attribute("cal"), (string)e.Attribute("id"), false, "",
                    CalendarIndexStore.Time(e.Attribute("inst")), CalendarIndexStore.Time(e.Attribute("start")), null, (bool)e.Attribute("canceled"));
            _log.DebugFormat("Unprocessed calendar entries: {0}", Count);
        }
    }
}
