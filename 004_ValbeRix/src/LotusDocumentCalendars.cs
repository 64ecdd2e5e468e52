/*
 * Chooses the Google calendar for a Domino document from its fields, then copies that calendar's
 * name, id, editor flag and time zone.
 */
using System;
using System.Collections.Generic;
using ValbeRix.Domino;
using log4net;

namespace ValbeRix
{
	#region Calendars
	internal class LotusDocumentCalendars : BaseDocumentCalendars
	{
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocumentCalendars));

        public LotusDocumentCalendars(BaseVisitable parent, NotesDocument child, GoogleCalendars googleCalendars, bool storeGcalInCategs) : base(parent)
		{
			var fieldsList = new List<string>(new[] { "GoogleCalendar", "Categories" });
			// The GoogleCalendar field is searched before Categories, unless storeGcalInCategs is
			// set, which reverses the order.
			if (storeGcalInCategs) fieldsList = new List<string>(new[] { "Categories", "GoogleCalendar" });

			BaseCalendarOne calOne = null;
			// A null document returns here and keeps the base-class defaults, without reaching the
			// default-calendar fallback.
			if (child == null) return;

			// The first non-empty value that names a known calendar wins and stops both loops; if
			// no value matches, the default calendar is used.
			foreach (string fieldName in fieldsList)
			{
				var calNames = LotusHelper.GetItemValueArr(child, fieldName);
				foreach (string calName in  calNames)
				{
					if (string.IsNullOrEmpty(calName)) continue;
					calOne = googleCalendars.ConatainsCalendarName(calName);
					if (calOne != null)
					{
						break;
					}
				}
				if (calOne != null)
				{
					break;
				}
			}
			if (calOne == null) calOne = googleCalendars.GetDefaultCal();

		    _mainCalendar  = calOne.NameNotes;
			_mainCalendarId = calOne.CalId;
	        _mainCalendarCanSynchr = calOne.IsEditor;
            _mainCalendarTimeZone = calOne.TimeZone;
        }

    }
	#endregion

}
