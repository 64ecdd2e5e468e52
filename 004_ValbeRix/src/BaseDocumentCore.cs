/*
 * Holds one calendar entry as a set of optional parts that may each be null; Clear, Accept,
 * CompareTo, GetCopy, GetFirstLastInstance and SetPrivacyParts all test parts for null before
 * using them. Remove, Update and UpdateAsSource do nothing here, so the writing of an entry to
 * either side is left to subclasses. GetCopy fills an entry built without parts from another entry
 * so that a single instance of a series can be written. CompareTo tests equality on only some of
 * the parts.
 */
using System;
using System.Collections.Generic;
using ValbeRix.Calendar;

namespace ValbeRix
{
    /// <summary>
    /// One calendar entry of either side, made of parts (subject, body, calendars, times, repeats,
    /// location, alarm, visibility, participants, per-instance domains). Visitors walk the parts;
    /// the sync managers copy one side's parts into the other and call Update.
    /// </summary>
    internal class BaseDocument : BaseVisitable, IComparable<BaseDocument>
    {
        /// <summary>
        /// Stays NotSet unless a subclass assigns it, because this class only reads it through
        /// DocType.
        /// </summary>
        protected DocType _docType = DocType.NotSet;
        protected string _unid;
        protected string _eventId;
        protected string _eventTimeZone;
        protected bool _isNewDoc;
        protected AldeMexMain _aldeMexMain;
        protected CalendarSynchronize _calendarSynchronize;

        /// <summary>
        /// MinValue here means the time was never filled in.
        /// </summary>
        protected DateTime _modifiedTime = DateTime.MinValue;
        protected DateTime _lastSyncTime = DateTime.MinValue;
        /// <summary>
        /// An entry counts as correct and accepted, and as not free, until a subclass changes these
        /// flags.
        /// </summary>
        protected bool _isCorrectDoc = true;
        protected bool _isEventAccepted = true;
        protected bool _isEventFree;

        /// <summary>
        /// Any of these parts may be null, for example on an entry built by the constructor alone,
        /// which sets none of them.
        /// </summary>
        protected BaseDocumentSubject _subject;
        protected BaseDocumentContent _content;
        protected BaseDocumentCalendars _calendars;
        protected BaseDocumentLocation _location;
        protected BaseDocumentRecurrence _recurrence;
        protected BaseDocumentTimes _times;
        protected BaseDocumentNotification _notification;
        protected BaseDocumentVisibility _visibility;
        protected BaseDocumentParticipants _participants;
        protected BaseDocumentChildDomains _childDomains;

        /// <summary>
        /// Sets only the owners and the new-entry flag; the parts come later from a subclass or
        /// from GetCopy.
        /// </summary>
        protected BaseDocument(AldeMexMain aldeMexMain, CalendarSynchronize calendarSynchronize, bool isNewDoc)
        {
            _aldeMexMain = aldeMexMain;
            _calendarSynchronize = calendarSynchronize;
            _isNewDoc = isNewDoc;
        }

        public DocType DocType { get { return _docType; } }
        public string Unid { get { return _unid; } }
        public string EventId { get { return _eventId; } }
        public DateTime ModifiedTime { get { return _modifiedTime; } }
        public DateTime LastSyncTime { get { return _lastSyncTime; } }
        public bool IsCorrectDoc { get { return _isCorrectDoc; } }
        public bool IsEventAccepted { get { return _isEventAccepted; } }
        public bool IsEventFree { get { return _isEventFree; } }

        public string EventTimeZone
        {
            get { return _eventTimeZone; }
            set { _eventTimeZone = value; }
        }

        public BaseDocumentSubject Subject { get { return _subject; } }
        public BaseDocumentContent Content { get { return _content; } }
        public BaseDocumentLocation Location { get { return _location; } }
        public BaseDocumentNotification Notification { get { return _notification; } }
        public BaseDocumentVisibility Visibility { get { return _visibility; } }
        public BaseDocumentRecurrence Recurrence { get { return _recurrence; } }
        public BaseDocumentParticipants Participant { get { return _participants; } }

        public BaseDocumentCalendars Calendars
        {
            get { return _calendars; }
            set { _calendars = value; }
        }

        public BaseDocumentTimes Times
        {
            get { return _times; }
            set { _times = value; }
        }

        public BaseDocumentChildDomains ChildDomains
        {
            get { return _childDomains; }
            set { _childDomains = value; }
        }

        /// <summary>Deletes the entry on its side.</summary>
        public virtual void Remove()
        {
        }

        /// <summary>Writes the entry's parts (as a sync copied them in) to its side.</summary>
        public virtual void Update()
        {
        }

        /// <summary>Called on the source side after <paramref name="target"/> was written from it.</summary>
        public virtual void UpdateAsSource(BaseDocument target)
        {
        }

        /// <summary>Clears every part before the entry is rewritten.</summary>
        public virtual void Clear()
        {
            // Skipping null parts lets an entry that lacks some parts still be cleared without a
            // NullReferenceException.
            if (_subject != null) _subject.Clear();
            if (_content != null) _content.Clear();
            if (_calendars != null) _calendars.Clear();
            if (_times != null) _times.Clear();
            if (_recurrence != null) _recurrence.Clear();
            if (_location != null) _location.Clear();
            if (_notification != null) _notification.Clear();
            if (_visibility != null) _visibility.Clear();
            if (_participants != null) _participants.Clear();
            if (_childDomains != null) _childDomains.Clear();
        }

        /// <summary>
        /// Visits the parts in the order the creators rely on (times before repeats, repeats
        /// before the domains); parts the entry has not got are skipped. Subclasses visit
        /// themselves first.
        /// </summary>
        internal override void Accept(BaseVisitor visitor)
        {
            // The array fixes the visiting order; the null test below drops missing parts without
            // changing the order of the rest.
            foreach (BaseVisitable part in new BaseVisitable[] { _subject, _content, _calendars, _times, _recurrence, _location,
                _notification, _visibility, _participants, _childDomains })
            {
                if (part != null)
                    part.Accept(visitor);
            }
        }

        /// <summary>0 when the comparable parts are equal, 1 otherwise (an equality test).</summary>
        public int CompareTo(BaseDocument other)
        {
            // A null other counts as different, so the result is only ever 0 or 1 and gives no
            // sort order.
            if (other == null)
                return 1;
            // Times, repeats and domains are not compared, and calendars are compared only by
            // MainCalendarId. Two entries that differ only in start time therefore return 0.
            bool equal = Same(_subject, other._subject, (a, b) => a.CompareTo(b))
                && Same(_content, other._content, (a, b) => a.CompareTo(b))
                && Same(_location, other._location, (a, b) => a.CompareTo(b))
                && Same(_notification, other._notification, (a, b) => a.CompareTo(b))
                && Same(_visibility, other._visibility, (a, b) => a.CompareTo(b))
                && Same(_participants, other._participants, (a, b) => a.CompareTo(b))
                && Same(_calendars, other._calendars, (a, b) => a.MainCalendarId == b.MainCalendarId ? 0 : 1);
            return equal ? 0 : 1;
        }

        private static bool Same<T>(T a, T b, Func<T, T, int> compare) where T : class
        {
            // Both missing counts as equal, and only one missing counts as different, e.g. an
            // entry with a location against one without it.
            if (a == null || b == null)
                return a == null && b == null;
            return compare(a, b) == 0;
        }

        /// <summary>
        /// Gives this entry (built without parts) copies of the parts of <paramref name="src"/>, so
        /// that one instance can be written from the series; for an exception copy the repeats and
        /// domains are left out.
        /// </summary>
        public void GetCopy(BaseDocument src, bool isExceptionCopy)
        {
            // An entry that already has its own unid keeps it; only an empty one takes the
            // source's.
            if (string.IsNullOrEmpty(_unid))
                _unid = src._unid;
            _eventTimeZone = src._eventTimeZone;
            // When the source lacks a part, the copy gets null text with CanSync true; a missing
            // notification becomes Minutes -1.
            _subject = new BaseDocumentSubject(this) { Text = src._subject == null ? null : src._subject.Text, CanSync = src._subject == null || src._subject.CanSync };
            _content = new BaseDocumentContent(this) { Text = src._content == null ? null : src._content.Text, CanSync = src._content == null || src._content.CanSync };
            _location = new BaseDocumentLocation(this) { Text = src._location == null ? null : src._location.Text, CanSync = src._location == null || src._location.CanSync };
            _notification = new BaseDocumentNotification(this) { Minutes = src._notification == null ? -1 : src._notification.Minutes, CanSync = src._notification == null || src._notification.CanSync };
            // Visibility and participants are always created, so a source without them leaves
            // these parts at their constructor defaults rather than null.
            _visibility = new BaseDocumentVisibility(this);
            if (src._visibility != null)
            {
                _visibility.IsPublic = src._visibility.IsPublic;
                _visibility.IsDefault = src._visibility.IsDefault;
                _visibility.CanSync = src._visibility.CanSync;
            }
            _participants = new BaseDocumentParticipants(this);
            if (src._participants != null)
            {
                // A new dictionary means users added to or removed from the copy do not change the
                // source's list, but the BaseParticipant objects themselves are shared.
                _participants.Users = new Dictionary<string, BaseParticipant>(src._participants.Users);
                _participants.Chair = src._participants.Chair;
                _participants.IsEventInvitee = src._participants.IsEventInvitee;
                _participants.CanSync = src._participants.CanSync;
            }
            _calendars = new BaseDocumentCalendars(this);
            if (src._calendars != null)
                _calendars.CopyFrom(src._calendars);
            _times = new BaseDocumentTimes(this);
            if (src._times != null)
            {
                _times.StartTime = src._times.StartTime;
                _times.EndTime = src._times.EndTime;
                _times.AllDay = src._times.AllDay;
                _times.IsAvailable = src._times.IsAvailable;
                _times.EventTimeZone = src._times.EventTimeZone;
                // The array is assigned, not cloned, so the copy and the source share the same
                // instance dates.
                _times.InstanceDates = src._times.InstanceDates;
            }
            // For a full copy the repeats and domains are the source's own objects, not copies.
            // For an exception copy they keep whatever this entry already had.
            if (!isExceptionCopy)
            {
                _recurrence = src._recurrence;
                _childDomains = src._childDomains;
            }
        }

        /// <summary>The first and the last instance start (UTC); the start alone for a single entry.</summary>
        public KeyValuePair<DateTime, DateTime> GetFirstLastInstance()
        {
            // Without times there is no start to report, so both values are MinValue.
            if (_times == null)
                return new KeyValuePair<DateTime, DateTime>(DateTime.MinValue, DateTime.MinValue);
            // A single entry has first equal to last, both StartTime. With three instance starts,
            // first is element 0 and last is element 2, whatever StartTime holds.
            DateTime first = _times.StartTime, last = _times.StartTime;
            if (_times.InstanceDates != null && _times.InstanceDates.Length > 0)
            {
                first = _times.InstanceDates[0];
                last = _times.InstanceDates[_times.InstanceDates.Length - 1];
            }
            // The times part's zone wins; the entry's zone is used only when the times part has
            // none. Both values are then converted from that zone to UTC.
            string zone = _times.EventTimeZone ?? _eventTimeZone;
            return new KeyValuePair<DateTime, DateTime>(TimeZoneHelper.ConvertZone(first, zone, "UTC", false, "First instance"),
                TimeZoneHelper.ConvertZone(last, zone, "UTC", false, "Last instance"));
        }

        /// <summary>Turns off the parts whose content could not be read before (see DocumentsIndex.GetPrivacy).</summary>
        public void SetPrivacyParts(List<PrivacyContentTypes> hidden)
        {
            // A null list changes nothing, and of the listed types only Invitees has an effect: it
            // stops participants from syncing.
            if (hidden == null)
                return;
            if (hidden.Contains(PrivacyContentTypes.Invitees) && _participants != null)
                _participants.CanSync = false;
        }
    }
}
