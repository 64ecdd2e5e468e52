/*
 * Copies the parts of a visited source document into one target document, with one Visit overload
 * per part. Each overload first asks the update policy whether that part may be written. If it
 * may, the overload overwrites the target's matching part; if not, the target keeps its own
 * values. The target and the policy are fixed at construction, so one instance always writes into
 * the same document.
 */
#region

using System.Collections.Generic;

#endregion

namespace ValbeRix
{
	internal class DocsUpdater : BaseVisitor
	{
		private BaseDocument _doc;
		private BaseUpdatePolicy _policy;

		public DocsUpdater(BaseDocument doc, BaseUpdatePolicy policy)
		{
			_doc = doc;
			_policy = policy;
		}

		public override void Visit(BaseDocument acceptor)
		{
			base.Visit(acceptor);
		}

		public override void Visit(BaseDocumentSubject acceptor)
		{
			if (_policy.CanUpdate(acceptor))
			{
				_doc.Subject.Text = acceptor.Text;
				_doc.Subject.CanSync = acceptor.CanSync;
			}
		}

		public override void Visit(BaseDocumentContent acceptor)
		{
			if (_policy.CanUpdate(acceptor))
			{
				_doc.Content.Text = acceptor.Text;
				_doc.Content.CanSync = acceptor.CanSync;
			}
		}

		public override void Visit(BaseDocumentCalendars acceptor)
		{
			if (_policy.CanUpdate(acceptor))
			{
				_doc.Calendars.MainCalendar = acceptor.MainCalendar;
				_doc.Calendars.Calendars = acceptor.Calendars;
				_doc.Calendars.MainCalendarTimeZone = acceptor.MainCalendarTimeZone;
			}
		}

		public override void Visit(BaseDocumentTimes acceptor)
		{
			if (_policy.CanUpdate(acceptor))
			{
				_doc.Times.InstanceDates = acceptor.InstanceDates;
				_doc.Times.StartTime = acceptor.StartTime;
				_doc.Times.EndTime = acceptor.EndTime;
				_doc.Times.AllDay = acceptor.AllDay;
				_doc.Times.IsAvailable = acceptor.IsAvailable;
                _doc.Times.EventTimeZone = acceptor.EventTimeZone;
			}
		}

        public override void Visit(BaseDocumentRecurrence acceptor)
        {
            if (_policy.CanUpdate(acceptor))
            {
                _doc.Recurrence.Unit = acceptor.Unit;
                _doc.Recurrence.Interval = acceptor.Interval;
                _doc.Recurrence.RecurTimeZone = acceptor.RecurTimeZone;
                _doc.Recurrence.RecurTimeZoneLotus = acceptor.RecurTimeZoneLotus;
                // The day lists are cleared and refilled item by item, so the target keeps its own
                // list objects, while CustomDates and ExcludeDates below are assigned as they are.
                _doc.Recurrence.DaysOfMonth.Clear();
                for (int i = 0; i < (acceptor).DaysOfMonth.Count; ++i)
                    _doc.Recurrence.DaysOfMonth.Add((acceptor).DaysOfMonth[i]);
                _doc.Recurrence.WeeksDays.Clear();
                for (int i = 0; i < (acceptor).WeeksDays.Count; ++i)
                    _doc.Recurrence.WeeksDays.Add((acceptor).WeeksDays[i]);
                _doc.Recurrence.UntilTime = acceptor.UntilTime;
                _doc.Recurrence.IsAllDay = acceptor.IsAllDay;
                _doc.Recurrence.CustomDates = acceptor.CustomDates;
                _doc.Recurrence.ExcludeDates = acceptor.ExcludeDates;
            }
        }

		public override void Visit(BaseDocumentLocation acceptor)
		{
			if (_policy.CanUpdate(acceptor))
			{
				_doc.Location.Text = acceptor.Text;
				_doc.Location.CanSync = acceptor.CanSync;
			}
		}

		public override void Visit(BaseDocumentVisibility acceptor)
		{
			if (_policy.CanUpdate(acceptor))
			{
				_doc.Visibility.IsPublic = acceptor.IsPublic;
				_doc.Visibility.IsDefault = acceptor.IsDefault;
				_doc.Visibility.CanSync = acceptor.CanSync;
			}
		}

		public override void Visit(BaseDocumentNotification acceptor)
		{
			if (_policy.CanUpdate(acceptor))
			{
				_doc.Notification.Minutes = acceptor.Minutes;
				_doc.Notification.CanSync = acceptor.CanSync;
			}
		}

		public override void Visit(BaseDocumentParticipants acceptor)
		{
			if (_policy.CanUpdate(acceptor))
			{
				// A new dictionary is built from the source users, so later adds or removes on
				// either side do not reach the other, though both still refer to the same
				// participant objects.
				_doc.Participant.Users = new Dictionary<string, BaseParticipant>(acceptor.Users);
				_doc.Participant.CanSync = acceptor.CanSync;
				_doc.Participant.Chair = acceptor.Chair;
				_doc.Participant.IsEventInvitee = acceptor.IsEventInvitee;
			}
		}

		public override void Visit(BaseDocumentChildDomains acceptor)
		{
			if (_policy.CanUpdate(acceptor))
			{
				// The target may have no child-domain part yet, so one is created with the target
				// document as its parent before it is filled.
				if (_doc.ChildDomains == null)
					_doc.ChildDomains = new BaseDocumentChildDomains(_doc);

				// The current list is kept in ChildDomsPrev before it is replaced, so the earlier
				// set stays readable after the update. The new list is a fresh list, but it holds
				// the same domain objects as the source.
				_doc.ChildDomains.ChildDomsPrev = _doc.ChildDomains.ChildDoms;

				_doc.ChildDomains.ChildDoms = new List<BaseDocumentChildOneDomain>();
				foreach (BaseDocumentChildOneDomain domChi in acceptor.ChildDoms)
					_doc.ChildDomains.ChildDoms.Add(domChi);

			}
		}

	}
}
