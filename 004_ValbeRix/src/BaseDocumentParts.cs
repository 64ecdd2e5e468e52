using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ValbeRix
{
    #region Times
    /// <summary>
    /// Start, end, all-day and free/busy of an entry, and the start of every instance of a series,
    /// as wall times of the entry's time zone.
    /// </summary>
    internal class BaseDocumentTimes : BaseVisitable
    {
        protected DateTime _startTime;
        protected DateTime _endTime;
        protected bool _isAllDay;
        protected bool _isAvialable;
        protected string _eventTimeZone;
        protected DateTime[] _instanceDates;

        public BaseDocumentTimes(BaseVisitable parent)
        {
            _parent = parent;
        }

        public DateTime StartTime { get { return _startTime; } set { _startTime = value; } }
        public DateTime EndTime { get { return _endTime; } set { _endTime = value; } }
        public bool AllDay { get { return _isAllDay; } set { _isAllDay = value; } }
        public bool IsAvailable { get { return _isAvialable; } set { _isAvialable = value; } }
        public string EventTimeZone { get { return _eventTimeZone; } set { _eventTimeZone = value; } }
        public DateTime[] InstanceDates { get { return _instanceDates; } set { _instanceDates = value; } }

        /// <summary>The entry is written as an exception of a series.</summary>
        public bool IsException { get; set; }

        /// <summary>The instance is cancelled (a gap in the series).</summary>
        public bool IsTimeHole { get; set; }

        /// <summary>
        /// The instance starts of a series beginning at <paramref name="start"/>: its rule up to the
        /// end date (two years without one), or its list of dates, less the excluded dates;
        /// [start] for an entry that does not repeat.
        /// </summary>
        protected DateTime[] GetRepeats(DateTime start, BaseDocumentRecurrence r)
        {
            if (r == null || r.Interval <= 0)
                return new[] { start };
            IEnumerable<DateTime> dates;
            if (r.Unit == RepeatUnit.Custom || r.CustomDates.Count > 0)
                dates = new[] { start }.Concat(r.CustomDates.Keys).Where(d => d >= start);
            else if (r.UntilTime == DateTime.MinValue)
                dates = RepeatsComputing.GetRepeatDates(start, r.Unit, r.Interval, r.WeeksDays, r.DaysOfMonth, RepeatsComputing.NeverEndDaysNum(start));
            else
                dates = RepeatsComputing.GetRepeatDates(start, r.Unit, r.Interval, r.WeeksDays, r.DaysOfMonth, r.UntilTime);
            var excluded = new HashSet<DateTime>(r.ExcludeDates ?? new List<DateTime>());
            return dates.Where(d => !excluded.Contains(d)).Distinct().OrderBy(d => d).ToArray();
        }

        public virtual void Clear()
        {
        }

        internal override void Accept(BaseVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
    #endregion

    #region Recurrence
    /// <summary>
    /// The repeat rule of a series: unit and interval (0 = no repeat), week days or month days, end
    /// (MinValue = none, else the last moment as wall time of RecurTimeZone), or a list of dates.
    /// </summary>
    internal class BaseDocumentRecurrence : BaseVisitable
    {
        protected RepeatUnit _unit = RepeatUnit.NotDefined;
        protected int _interval;
        protected string _recurTimeZone;
        protected string _recurTimeZoneLotus;
        protected List<int> _daysOfMonth = new List<int>();
        protected List<WeekDay> _weeksDays = new List<WeekDay>();
        protected DateTime _untilTime = DateTime.MinValue;
        protected bool _isAllDay;
        protected Dictionary<DateTime, DateTime> _customDates = new Dictionary<DateTime, DateTime>();
        protected List<DateTime> _excludeDates = new List<DateTime>();

        public BaseDocumentRecurrence(BaseVisitable parent)
        {
            _parent = parent;
        }

        public RepeatUnit Unit { get { return _unit; } set { _unit = value; } }
        public int Interval { get { return _interval; } set { _interval = value; } }
        /// <summary>IANA zone of the rule's times.</summary>
        public string RecurTimeZone { get { return _recurTimeZone; } set { _recurTimeZone = value; } }
        /// <summary>The same zone as Notes writes it.</summary>
        public string RecurTimeZoneLotus { get { return _recurTimeZoneLotus; } set { _recurTimeZoneLotus = value; } }
        public List<int> DaysOfMonth { get { return _daysOfMonth; } set { _daysOfMonth = value; } }
        public List<WeekDay> WeeksDays { get { return _weeksDays; } set { _weeksDays = value; } }
        public DateTime UntilTime { get { return _untilTime; } set { _untilTime = value; } }
        public bool IsAllDay { get { return _isAllDay; } set { _isAllDay = value; } }
        /// <summary>Instance starts of a series given by dates (key: the start).</summary>
        public Dictionary<DateTime, DateTime> CustomDates { get { return _customDates; } set { _customDates = value ?? new Dictionary<DateTime, DateTime>(); } }
        /// <summary>Instance starts left out of the rule.</summary>
        public List<DateTime> ExcludeDates { get { return _excludeDates; } set { _excludeDates = value ?? new List<DateTime>(); } }

        public virtual void Clear()
        {
        }

        internal override void Accept(BaseVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>The rule in one canonical line ("" without repeats); the index keeps it to see rule changes.</summary>
        public override string ToString()
        {
            if (_interval <= 0)
                return string.Empty;
            const string format = "yyyyMMdd'T'HHmmss";
            var sb = new StringBuilder();
            sb.Append("UNIT=").Append(_unit).Append(";INTERVAL=").Append(_interval.ToString(CultureInfo.InvariantCulture));
            if (_weeksDays.Count > 0)
                sb.Append(";BYDAY=").Append(string.Join(",", _weeksDays.Select(d => d.ToString()).ToArray()));
            if (_daysOfMonth.Count > 0)
                sb.Append(";BYMONTHDAY=").Append(string.Join(",", _daysOfMonth.Select(d => d.ToString(CultureInfo.InvariantCulture)).ToArray()));
            if (_untilTime != DateTime.MinValue)
                sb.Append(";UNTIL=").Append(_untilTime.ToString(format, CultureInfo.InvariantCulture));
            if (_customDates.Count > 0)
                sb.Append(";DATES=").Append(string.Join(",", _customDates.Keys.OrderBy(d => d).Select(d => d.ToString(format, CultureInfo.InvariantCulture)).ToArray()));
            if (_excludeDates.Count > 0)
                sb.Append(";EXCLUDE=").Append(string.Join(",", _excludeDates.OrderBy(d => d).Select(d => d.ToString(format, CultureInfo.InvariantCulture)).ToArray()));
            if (_isAllDay)
                sb.Append(";ALLDAY");
            return sb.ToString();
        }
    }
    #endregion

    #region Calendars
    /// <summary>The Google calendar an entry belongs to (by its Notes name and its id).</summary>
    internal class BaseDocumentCalendars : BaseVisitable
    {
        protected string _mainCalendar;
        protected string _mainCalendarId;
        protected bool _mainCalendarCanSynchr;
        protected string _mainCalendarTimeZone;
        protected List<string> _calendars = new List<string>();

        public BaseDocumentCalendars(BaseVisitable parent)
        {
            _parent = parent;
        }

        /// <summary>The calendar's name in Notes.</summary>
        public string MainCalendar { get { return _mainCalendar; } set { _mainCalendar = value; } }
        public string MainCalendarId { get { return _mainCalendarId; } }
        public string MainCalendarTimeZone { get { return _mainCalendarTimeZone; } set { _mainCalendarTimeZone = value; } }
        public List<string> Calendars { get { return _calendars; } set { _calendars = value; } }

        /// <summary>The calendar's address: its id after the last '/'.</summary>
        public string GoogleCalUid
        {
            get
            {
                if (string.IsNullOrEmpty(_mainCalendarId))
                    return _mainCalendarId;
                return _mainCalendarId.Substring(_mainCalendarId.LastIndexOf('/') + 1);
            }
        }

        /// <summary>The calendar's name.</summary>
        public string GoogleCalName { get { return _mainCalendar; } }

        internal void CopyFrom(BaseDocumentCalendars src)
        {
            _mainCalendar = src._mainCalendar;
            _mainCalendarId = src._mainCalendarId;
            _mainCalendarCanSynchr = src._mainCalendarCanSynchr;
            _mainCalendarTimeZone = src._mainCalendarTimeZone;
            _calendars = src._calendars;
        }

        public virtual void Clear()
        {
        }

        internal override void Accept(BaseVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
    #endregion

    #region Visibility
    /// <summary>Whether an entry is public, and whether that follows the calendar's default.</summary>
    internal class BaseDocumentVisibility : BaseVisitable, IComparable<BaseDocumentVisibility>
    {
        protected bool _isPublic;
        protected bool _isDefault;

        public BaseDocumentVisibility(BaseVisitable parent)
        {
            _parent = parent;
        }

        public bool IsPublic { get { return _isPublic; } set { _isPublic = value; } }
        public bool IsDefault { get { return _isDefault; } set { _isDefault = value; } }

        public virtual void Clear()
        {
        }

        internal override void Accept(BaseVisitor visitor)
        {
            visitor.Visit(this);
        }

        public int CompareTo(BaseDocumentVisibility other)
        {
            return _isPublic == other._isPublic && _isDefault == other._isDefault && _canSync == other._canSync ? 0 : 1;
        }
    }
    #endregion

    /// <summary>A visitor that creates or rewrites an entry on one side.</summary>
    internal class BaseDocCreator : BaseVisitor
    {
        protected bool _isNewDoc;
    }

    /// <summary>The add/remove manager of the side a one-way mode never writes: does nothing.</summary>
    internal class EmptyAddRemoveManager : BaseAddRemoveManager
    {
        public EmptyAddRemoveManager(DocumentsIndex index, UnprocessedCalDocsIndex unprIndex, ProgressInfo info, GoogleCalendars googleCalendars)
            : base(index, unprIndex, info, googleCalendars)
        {
        }

        public override void Add(BaseDocument doc, string calId)
        {
        }

        public override void Remove(BaseDocument doc)
        {
        }
    }

    /// <summary>How far the batch writes to Google have got, reported through the progress callback.</summary>
    internal class BatchProgress
    {
        private readonly UpdateStatusFunc _updateFunc;
        private readonly long _total;
        private long _done;

        public BatchProgress(UpdateStatusFunc updateFunc, long totalEntries)
        {
            _updateFunc = updateFunc;
            _total = totalEntries;
        }

        /// <summary>Counts entries as sent.</summary>
        public void Add(long entries)
        {
            _done += entries;
            if (_updateFunc != null && _total > 0)
                _updateFunc(OperationType.CalSync, Math.Min(1f, (float)_done / _total), null);
        }
    }

    /// <summary>A recurrence exception of a calendar event kept in the index.</summary>
    internal class IndexException
    {
        public IndexException(string calId, string eventId, DateTime instanceTime, DateTime startTime, bool isCanceled)
        {
            CalId = calId;
            EventId = eventId;
            InstanceTime = instanceTime;
            StartTime = startTime;
            IsCanceled = isCanceled;
        }

        public string CalId { get; set; }
        public string EventId { get; set; }
        /// <summary>The instance the exception replaces (local time).</summary>
        public DateTime InstanceTime { get; set; }
        /// <summary>Its own start (local time).</summary>
        public DateTime StartTime { get; set; }
        public bool IsCanceled { get; set; }
    }
}
