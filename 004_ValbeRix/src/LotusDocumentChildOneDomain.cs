/*
 * Assembles one calendar instance of a Lotus entry by building each part (subject, content,
 * calendars, location, notification, visibility, times and participants) from the given child
 * document. The main document is passed only to the time calculation. A hole is requested through
 * a non-MinValue holeInstTime.
 */
namespace ValbeRix
{
	using System;
	using System.Collections.Generic;
	using Domino;
	using System.Windows.Forms;
	using log4net;
	using System.Net.Mail;
	using System.Xml.Serialization;
	using ValbeRix.Calendar;
	using ValbeRix.Calendar.Lotus.Sync;
	using ValbeRix.Calendar.Google.Utils;
	using System.Net.Mime;
	using Microsoft.Win32;

    internal class LotusDocumentChildOneDomain : BaseDocumentChildOneDomain
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocumentChildOneDomain));

        public LotusDocumentChildOneDomain(string mainUnid, NotesDocument mainDoc, NotesDocument child, 
            bool isNewDoc, DocumentsIndex index, 
            GoogleCalendars googleCalendars, string eventTimeZone,
            DateTime holeInstTime, TimeSpan repeatTimePart, Settings settings, Dictionary<string, List<LotusNotice>> notices,
            AldeMexMain aldeMexMain, CalendarSynchronize calendarSynchronize)
            : base(aldeMexMain, calendarSynchronize, isNewDoc)
        {
            AldemexDebugger debug = new AldemexDebugger(SyncType.Types.Events, "LotusDocumentChildOneDomain.ctr");
            _unid = mainUnid;
            _eventTimeZone = eventTimeZone;
            debug += "#1";
            _subject = new LotusDocumentSubject(this, child, null, settings);
            debug += "#2";
            _content = new LotusDocumentContent(this, child, null, settings);
            debug += "#3";
            _calendars = new LotusDocumentCalendars(this, child, googleCalendars, settings.StoreGcalInCategs);
            debug += "#4";
            _location = new LotusDocumentLocation(this, child, null, settings);
            debug += "#5";
            _notification = new LotusDocumentNotification(this, child, null, settings);
            debug += "#6";
            _visibility = new LotusDocumentVisibility(this, child);
            debug += "#7";
            // Times must be computed before participants, which need the instance dates. Invalid
            // times mark the domain invalid, but the remaining parts are still built.
            _childTimes= new LotusDocumentChildTimes(this, mainDoc, child, eventTimeZone, holeInstTime, repeatTimePart);
            if (!_childTimes.IsTimeValid)
                _isValidDomain = false;
            debug += "#8";
            _participants = new LotusDocumentParticipants(this, child, null, settings, index, notices, _childTimes.InstanceDates);
            debug += "#9";
            _times = new BaseDocumentTimes(this) { AllDay = _childTimes.IsAllDay, IsAvailable = _childTimes.IsAvilable };
            // The child is tied to a copy of its instance dates. This is skipped when times
            // returned early without instance dates.
            if (_childTimes.InstanceDates != null)
                _tiedDocuments.Add(new BaseTiedDocument(child.UniversalID, child, 
                    new List<DateTime>(_childTimes.InstanceDates), true));
            debug += "#10";
            // Privacy is looked up by the main UNID, not the child's, so every instance of one
            // entry shares it.
            SetPrivacyParts(index.GetPrivacy(DocType.Lotus, _unid));
        }

        public override void Remove()
        {
            
        }

        public override void Update()
        {
            
        }
    }
}
