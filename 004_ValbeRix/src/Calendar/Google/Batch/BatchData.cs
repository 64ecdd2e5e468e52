using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Google;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using log4net;
using ValbeRix.Calendar.Google.Utils;

namespace ValbeRix.Calendar.Google.Batch
{
    /// <summary>
    /// The Google work of one calendar: the writes queued during a sync (sent in batches at its
    /// end, one request after the other), and the events read from it, kept so that each is
    /// fetched only once. Writing an event also writes its pending exceptions and records the
    /// result in the index.
    /// </summary>
    internal class BatchData
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(BatchData));

        /// <summary>Entries sent per call of ProcessRemainEvents, and ids fetched at once.</summary>
        internal const int BatchSize = 50;

        /// <summary>The SYNC property of an event: the UNID of its Notes entry.</summary>
        internal const string SyncProperty = "SYNC";

        private class Entry
        {
            public Event Event;
            public BatchOperationType Operation;
            public string Unid;
            public long Weight;
        }

        private readonly CalendarService _service;
        private readonly BaseCalendarOne _calendar;
        private readonly AldeMexMain _aldeMexMain;
        private readonly List<Entry> _queue = new List<Entry>();
        private readonly Dictionary<string, Event> _cache = new Dictionary<string, Event>();
        private readonly List<string> _toRetrieve = new List<string>();

        public BatchData(CalendarService service, BaseCalendarOne calendar, AldeMexMain aldeMexMain)
        {
            _service = service;
            _calendar = calendar;
            _aldeMexMain = aldeMexMain;
        }

        /// <summary>The calendar index; set when the index is built.</summary>
        internal DocumentsIndex Index { get; set; }

        /// <summary>A write failed during this sync.</summary>
        public bool ErrorHappened { get; private set; }

        /// <summary>The writes not yet sent.</summary>
        public List<KeyValuePair<Event, BatchOperationType>> RemainEntries
        {
            get
            {
                lock (_queue)
                    return _queue.Select(e => new KeyValuePair<Event, BatchOperationType>(e.Event, e.Operation)).ToList();
            }
        }

        /// <summary>
        /// Queues a write; inserts and updates of a Notes entry get its UNID as SYNC property.
        /// <paramref name="weight"/> is the number of instances, for the statistics.
        /// </summary>
        public void Add(Event e, BatchOperationType operation, string unid, object reserved1, object reserved2, long weight, BatchSyncStatistics stats)
        {
            if (operation != BatchOperationType.Delete && !string.IsNullOrEmpty(unid))
                GoogleCalendarHelper.SetExtendedProperty(e, SyncProperty, unid);
            lock (_queue)
                _queue.Add(new Entry { Event = e, Operation = operation, Unid = unid, Weight = weight });
            if (stats != null)
                stats.AddStatistics(e, operation, weight);
        }

        public bool ContainsEvent(Event e)
        {
            lock (_queue)
                return _queue.Any(x => ReferenceEquals(x.Event, e));
        }

        /// <summary>The event from what was read already, else from Google; null when it is not there.</summary>
        public Event GetOneEvent(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            lock (_cache)
            {
                Event known;
                if (_cache.TryGetValue(id, out known))
                    return known;
            }
            Event e;
            try
            {
                e = _service.Events.Get(_calendar.CalId, id).Execute();
            }
            catch (GoogleApiException ex)
            {
                if (ex.HttpStatusCode != HttpStatusCode.NotFound && ex.HttpStatusCode != HttpStatusCode.Gone)
                    throw;
                _log.DebugFormat("Event {0} is not in calendar {1}", id, _calendar.CalName);
                return null;
            }
            Remember(new[] { e });
            return e;
        }

        /// <summary>Queues an id to fetch; when a batch is full, fetches it and gives the events.</summary>
        public Dictionary<string, Event> AddIdToRetrieve(string id)
        {
            lock (_toRetrieve)
            {
                if (!_toRetrieve.Contains(id))
                    _toRetrieve.Add(id);
                if (_toRetrieve.Count < BatchSize)
                    return new Dictionary<string, Event>();
            }
            return RetrieveEvents();
        }

        /// <summary>Fetches the queued ids; the events found by id.</summary>
        public Dictionary<string, Event> RetrieveEvents()
        {
            List<string> ids;
            lock (_toRetrieve)
            {
                ids = new List<string>(_toRetrieve);
                _toRetrieve.Clear();
            }
            var res = new Dictionary<string, Event>();
            foreach (string id in ids)
            {
                if (_aldeMexMain != null && _aldeMexMain.IsStopped)
                    throw new CancelException();
                Event e = GetOneEvent(id);
                if (e != null)
                    res[id] = e;
            }
            return res;
        }

        /// <summary>Keeps events read from this calendar.</summary>
        internal void Remember(IEnumerable<Event> events)
        {
            lock (_cache)
            {
                foreach (var e in events)
                {
                    if (e != null && !string.IsNullOrEmpty(e.Id))
                        _cache[e.Id] = e;
                }
            }
        }

        /// <summary>
        /// Sends the next batch of queued writes, then the pending exceptions of entries that are
        /// not queued. True while writes remain.
        /// </summary>
        public bool ProcessRemainEvents(BatchProgress progress)
        {
            List<Entry> batch;
            lock (_queue)
            {
                batch = _queue.Take(BatchSize).ToList();
                _queue.RemoveRange(0, batch.Count);
            }
            foreach (var entry in batch)
            {
                if (_aldeMexMain != null && _aldeMexMain.IsStopped)
                    throw new CancelException();
                try
                {
                    Send(entry);
                }
                catch (CancelException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    ErrorHappened = true;
                    _log.WarnFormat("Can't {0} event {1} in calendar {2}: {3}", entry.Operation, GoogleCalendarHelper.GetDocInfo(entry.Event), _calendar.CalName, ex.Message);
                    _log.Debug(ex.ToString());
                }
                if (progress != null)
                    progress.Add(entry.Weight);
            }
            lock (_queue)
            {
                if (_queue.Count > 0)
                    return true;
            }
            SendPendingOfIndexedEntries(progress);
            return false;
        }

        private void Send(Entry entry)
        {
            Event e = entry.Event;
            switch (entry.Operation)
            {
                case BatchOperationType.Delete:
                    try
                    {
                        _service.Events.Delete(_calendar.CalId, e.Id).Execute();
                    }
                    catch (GoogleApiException ex)
                    {
                        if (ex.HttpStatusCode != HttpStatusCode.NotFound && ex.HttpStatusCode != HttpStatusCode.Gone)
                            throw;
                        _log.DebugFormat("Event {0} was deleted already", e.Id);
                    }
                    lock (_cache)
                        _cache.Remove(e.Id);
                    break;
                case BatchOperationType.Insert:
                    Written(entry, _service.Events.Insert(e, _calendar.CalId).Execute());
                    break;
                case BatchOperationType.Update:
                    Written(entry, _service.Events.Update(e, _calendar.CalId, e.Id).Execute());
                    break;
            }
        }

        /// <summary>Records a written series in the index (pair, sync time, rule) and writes its pending exceptions.</summary>
        private void Written(Entry entry, Event written)
        {
            Remember(new[] { written });
            if (Index == null || string.IsNullOrEmpty(entry.Unid))
                return;
            Index.Add(written.Id, entry.Unid, _calendar.CalId, null);
            Index.ReplaceGoogleSyncTime(written.Id, SyncTime(written), false);
            Index.SetRecurrence(written.Id, entry.Unid, new GoogleDocumentRecurrence(null, written).ToString());
            SendPending(entry.Unid, written);
        }

        /// <summary>Pending exceptions of entries whose series is already in this calendar (their series was not rewritten).</summary>
        private void SendPendingOfIndexedEntries(BatchProgress progress)
        {
            if (Index == null)
                return;
            foreach (string unid in Index.PendExceptions.Keys.ToList())
            {
                string mainId = Index.GetKeyByValue(unid);
                if (string.IsNullOrEmpty(mainId) || Index.GetCalendByKey(mainId, false, false) != _calendar.CalId)
                    continue;
                Event main = GetOneEvent(mainId);
                if (main != null)
                    SendPending(unid, main);
            }
        }

        /// <summary>
        /// Writes the exceptions pending for the entry <paramref name="unid"/> as instances of the
        /// series <paramref name="main"/> (a new one replaces the instance of its date).
        /// </summary>
        private void SendPending(string unid, Event main)
        {
            List<PendingException> pending;
            if (!Index.PendExceptions.TryGetValue(unid, out pending))
                return;
            var others = pending.Where(p => p.CalId != _calendar.CalId).ToList();
            if (others.Count > 0)
                Index.PendExceptions[unid] = others;
            else
                Index.PendExceptions.Remove(unid);
            foreach (var p in pending.Where(p => p.CalId == _calendar.CalId))
            {
                if (_aldeMexMain != null && _aldeMexMain.IsStopped)
                    throw new CancelException();
                string id = !p.IsNew && !string.IsNullOrEmpty(p.Entry.Id) ? p.Entry.Id : InstanceId(main.Id, p.InstDate, p.AllDay);
                try
                {
                    Event written = _service.Events.Update(p.Entry, _calendar.CalId, id).Execute();
                    Remember(new[] { written });
                    bool canceled = written.Status == GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventStatus.cancelled);
                    Index.AddException(main.Id, _calendar.CalId, written.Id,
                        GoogleCalendarHelper.GetEventTime(written.OriginalStartTime ?? written.Start), GoogleCalendarHelper.GetEventTime(written.Start), canceled);
                    Index.ReplaceGoogleSyncTime(written.Id, SyncTime(written), false);
                }
                catch (GoogleApiException ex)
                {
                    if (ex.HttpStatusCode == HttpStatusCode.NotFound)
                    {
                        _log.WarnFormat("The instance {0} of event {1} is not in the series.", id, GoogleCalendarHelper.GetDocInfo(main));
                        continue;
                    }
                    ErrorHappened = true;
                    _log.WarnFormat("Can't write the exception {0} of event {1}: {2}", id, GoogleCalendarHelper.GetDocInfo(main), ex.Message);
                }
            }
        }

        /// <summary>The id of the instance of a series at a local start (a date for all-day series).</summary>
        internal static string InstanceId(string mainId, DateTime localStart, bool allDay)
        {
            if (allDay)
                return mainId + "_" + localStart.AddHours(12).Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            DateTime utc = DateTime.SpecifyKind(localStart, localStart.Kind == DateTimeKind.Utc ? DateTimeKind.Utc : DateTimeKind.Local).ToUniversalTime();
            return mainId + "_" + utc.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
        }

        private static DateTime SyncTime(Event e)
        {
            return e.Updated.HasValue ? e.Updated.Value.ToUniversalTime() : DateTime.MinValue;
        }
    }

    /// <summary>An exception written to Google after its series (see DocumentsIndex.AddPendingException).</summary>
    internal class PendingException
    {
        public string CalId;
        public Event Entry;
        /// <summary>The start of the instance it replaces, local time.</summary>
        public DateTime InstDate;
        public bool IsNew;
        public bool AllDay;
    }
}
