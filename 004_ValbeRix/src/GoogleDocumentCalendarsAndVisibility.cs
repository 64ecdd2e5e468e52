/*
 * Fills the calendar and visibility parts of a document from a Google calendar and a Google event.
 */
using System;
using log4net;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Requests;
using Google.Apis.Services;

using ValbeRix.Calendar.Google.Utils;

namespace ValbeRix
{
	#region Calendars
	internal class GoogleDocumentCalendars : BaseDocumentCalendars
	{
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleDocumentCalendars));

		public GoogleDocumentCalendars(BaseVisitable parent, BaseCalendarOne calOne) : base(parent)
		{
			// Without a calendar, the part keeps the defaults from its base class.
			if (calOne == null) return;

		    _mainCalendar = calOne.NameNotes;
			_mainCalendarId = calOne.CalId;
	        _mainCalendarCanSynchr = calOne.IsEditor;
            _mainCalendarTimeZone = calOne.TimeZone;
		}

	}
	#endregion

	#region Visibility
	internal class GoogleDocumentVisibility : BaseDocumentVisibility
	{
		private Event _doc;
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleDocumentVisibility));

		public GoogleDocumentVisibility(BaseVisitable parent, Event doc, BaseCalendarOne currCal) : base(parent)
		{
			_doc = doc;
			// With no visibility value, both flags keep their defaults.
			if (doc.Visibility == null) return;
		    // Public visibility makes the event public. Default visibility marks it as default,
		    // and as public only when its calendar is public. Any other value leaves both flags
		    // unchanged.
		    if (doc.Visibility == GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventVisibility.Public)) _isPublic = true;
			else if (doc.Visibility == GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventVisibility.Default))
			{
				if (currCal.IsPublicCal) _isPublic = true;
				_isDefault = true;
			}
		}

		public override void Clear()
		{
		}
	}
	#endregion
}
