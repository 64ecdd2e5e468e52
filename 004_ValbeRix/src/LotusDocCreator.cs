/*
 * Copies one synced event's parts onto a Notes calendar document and keeps per-invitee notice
 * documents in line with them. Each Visit overload handles one part: participants, subject, body,
 * times, recurrence, location, visibility, alarm and calendar category. Each overload reads and
 * rewrites items on the shared target document `_doc`, so later visits see what earlier ones
 * wrote. Visit(BaseDocument) writes placeholder times of today and today plus one hour, and
 * Visit(BaseDocumentTimes) writes the same items with real values. Visit(BaseDocumentRecurrence)
 * copies StartDate and StartDateTime and reads AppointmentType as it finds them on the document.
 * The participants visit also adds newly created notices to the shared `_notices` map.
 */
using System;
using System.Collections.Generic;
using ValbeRix.Calendar.Lotus.Sync;
using ValbeRix.Domino;
using ValbeRix.Calendar.Google.Utils;
using log4net;

namespace ValbeRix
{
    /// <summary>
    /// Visitor that writes event data onto `_doc`. Most overloads return without doing anything
    /// when `_doc` is null or the part cannot be synced.
    /// </summary>
    class LotusDocCreator: BaseDocCreator
    {
        /// <summary>
        /// Passed first to LotusHelper.MakeDocResponse when a new notice document is made a
        /// response of `_doc`.
        /// </summary>
        private NotesDocument _mainDoc;
        /// <summary>
        /// Target calendar document that nearly every Visit reads and rewrites.
        /// </summary>
        private NotesDocument _doc;
        /// <summary>
        /// Database used to look up existing notices by UNID, create new notices and read the
        /// calendar profile.
        /// </summary>
        private NotesDatabase _db;
        /// <summary>
        /// Child documents; only Visit(BaseDocumentCalendars) uses them, to set the category on
        /// each.
        /// </summary>
        private List<NotesDocument> _childs;
        /// <summary>
        /// Instance dates of the event, handed to GetParticipant and to GetLastNotice to match a
        /// notice to an instance.
        /// </summary>
        private List<DateTime> _instDates;
        private readonly Settings _settings;
        private readonly DocumentsIndex _index;
        /// <summary>
        /// Notices keyed by notesName, which is a Lotus name cut at "@" or an email; newly created
        /// notices are appended here, so later lookups in the same run find them.
        /// </summary>
        private readonly Dictionary<string, List<LotusNotice>> _notices;

        /// <summary>
        /// Reads the current invitees from `_doc`, places each incoming user in the field they were
        /// already in (default: the first field), updates or creates that user's notice, then
        /// rewrites the name fields and the paired internet-address fields.
        /// </summary>
        public override void Visit(BaseDocumentParticipants acceptor)
        {
            if (!acceptor.CanSync || _doc == null)
                return;

            // PostedDate picks the meeting attendee fields; without it the mail address fields are
            // used, e.g. RequiredAttendees/INetRequiredNames instead of SendTo/InetSendTo.
            var hasPostedDate = _doc.HasItem("PostedDate");

            // The two arrays are parallel: fldsNames[i] always pairs with inetFldsNames[i] when
            // reading and writing.
            var fldsNames = hasPostedDate ? new[] { "RequiredAttendees", "OptionalAttendees", "FYIAttendees" } : new[] { "SendTo", "CopyTo", "BlindCopyTo" };
            var inetFldsNames = hasPostedDate ? new[] { "INetRequiredNames", "INetOptionalNames", "INetFYINames" } : new[] { "InetSendTo", "InetCopyTo", "InetBlindCopyTo" };

            var lists = new Dictionary<string, Dictionary<string, BaseParticipant>>(); // key - fld, val - users
            // Because fields are scanned in order and only the first hit is stored, an email
            // present in both the first and second field is remembered as being in the first.
            var parts = new Dictionary<string, KeyValuePair<string, string>>(); // key - email, val - lists

            // If several users are marked Organizer, the last one wins; a Lotus address is matched
            // by name, any other by email. With no organizer user, the chair name read from the
            // document is used.
            var organizer = string.Empty;
            foreach (var user in acceptor.Users)
            {
                if (user.Value.Rel == GoogleCalendarHelper.EventUserReleation.Organizer)
                    organizer = user.Value.IsLotusAddress ? user.Value.Name : user.Value.Email;
            }

            if (string.IsNullOrEmpty(organizer))
                organizer = LotusHelper.GetChairName(_doc);

            for (int i = 0; i < fldsNames.Length; i++)
            {
                var list = new Dictionary<string, BaseParticipant>();
                // A missing item counts as an empty list, so every field still gets an entry in
                // `lists`; later code indexes lists[fldName] without checking.
                var vals = LotusHelper.GetItemValue<string>(_doc, fldsNames[i], false) ?? new List<string>();
                for (int j = 0; j < vals.Count; j++)
                {
                    if (string.IsNullOrEmpty(vals[j]))
                        continue;

                    LotusNotice n;
                    BaseParticipant user = null;
                    // A participant that cannot be resolved is skipped, and the parent document's
                    // invitees are flagged as a privacy case in the index.
                    try
                    {
                        user = LotusHelper.GetParticipant(vals[j], j, _doc, inetFldsNames[i], _notices, _instDates, out n, organizer, _index, _settings);
                    }
                    catch
                    {
                        if (acceptor.Parent != null && acceptor.Parent is BaseDocument)
                        {
                            _index.AddPrivacyByUnid(((BaseDocument)acceptor.Parent).Unid, DocType.Lotus,
                                                    PrivacyContentTypes.Invitees);
                        }
                    }

                    if (user != null)
                    {
                        // Within one field, the first participant with a given email is kept.
                        if (!list.ContainsKey(user.Email))
                            list.Add(user.Email, user);

                        if (!parts.ContainsKey(user.Email))
                            parts.Add(user.Email, new KeyValuePair<string, string>(fldsNames[i], inetFldsNames[i]));
                    }
                }
                lists.Add(fldsNames[i], list);
            }
            
            // SequenceNum is stored as a number and truncated to int, e.g. 2.0 gives 2; it is 0
            // when missing. GetLastNotice uses it to pick the matching notice.
            var seqNum = 0;
            var sq = LotusHelper.GetItemValue<double>(_doc, "SequenceNum", false);
            if (sq != null && sq.Count > 0)
                seqNum = (int)sq[0];

            // outVals is keyed by name field and outValsInet by the paired internet field; entries
            // are always added to both together, so position k in one matches position k in the
            // other.
            var outVals = new Dictionary<string, List<string>>();
            var outValsInet = new Dictionary<string, List<string>>();

            foreach (var gu in acceptor.Users)
            {
                // The organizer is left out of the attendee lists, compared case-insensitively
                // with both name and email. When no organizer is known, this whole block is
                // skipped for every user, but the organizer handling further down still runs.
                if (!string.IsNullOrEmpty(organizer) && string.Compare(organizer, gu.Value.Name, true) != 0 && string.Compare(organizer, gu.Value.Email, true) != 0)
                {
                    string name;
                    string emailPart;
                    bool isLotusAdd;

                    var fldName = fldsNames[0];
                    var fldInetName = inetFldsNames[0];

                    // A user whose key matches an email found on the document keeps that original
                    // field pair.
                    if (parts.ContainsKey(gu.Key))
                    {
                        fldName = parts[gu.Key].Key;
                        fldInetName = parts[gu.Key].Value;
                    }

                    var fld = lists[fldName];
                    // The incoming user's data is used unless the document already holds this user
                    // as a Lotus address, in which case the stored Lotus name and email win. A "."
                    // stands in the internet list when there is no valid email, so both lists keep
                    // the same length.
                    if (!fld.ContainsKey(gu.Key) || (fld.ContainsKey(gu.Key) && !fld[gu.Key].IsLotusAddress))
                    {
                        emailPart = gu.Value.IsValidEmail ? gu.Value.Email : ".";
                        name = string.IsNullOrEmpty(gu.Value.Name) ? gu.Value.Email : gu.Value.Name;
                        isLotusAdd = gu.Value.IsLotusAddress;
                    }
                    else
                    {
                        name = fld[gu.Key].Name;
                        emailPart = fld[gu.Key].IsValidEmail ? fld[gu.Key].Email : ".";
                        isLotusAdd = fld[gu.Key].IsLotusAddress;
                    }

                    if (!outVals.ContainsKey(fldName))
                        outVals[fldName] = new List<string>();

                    if (!outValsInet.ContainsKey(fldInetName))
                        outValsInet[fldInetName] = new List<string>();

                    // A name already in the field is skipped in both lists, which keeps them
                    // aligned.
                    if (!outVals[fldName].Contains(name))
                    {
                        outVals[fldName].Add(name);
                        outValsInet[fldInetName].Add(emailPart);
                    }

                    string notesName;
                    // For a Lotus address the name up to the first "@" is the notice key, e.g.
                    // "Name/Org@Dom" becomes "Name/Org"; other users are keyed by email.
                    if (isLotusAdd)
                    {
                        notesName = gu.Value.Name;
                        if (notesName != null && notesName.Contains("@"))
                            notesName = notesName.Substring(0, notesName.IndexOf("@"));
                    }
                    else
                        notesName = gu.Value.Email;

                    bool createNotice = false;
                    NotesDocument doc = null;

                    // No notice is handled for the database owner, for an empty key, or when no
                    // notice map was supplied.
                    if (string.Compare(_index.DbOwner, notesName, true) != 0 && _notices != null && !string.IsNullOrEmpty(notesName))
                    {
                        // With no notice yet for this user, one is created unless the user's
                        // NoticeType is Yet. With existing notices, the latest one matching this
                        // sequence and instance is opened, and a new one is created if it cannot
                        // be found in the database. If none matches, nothing is done.
                        if (!_notices.ContainsKey(notesName))
                        {
                            if (gu.Value.NoticeType != NoticeType.Yet)
                                createNotice = true;
                        }
                        else
                        {
                            var notice = GetLastNotice(seqNum, _notices[notesName], _instDates);
                            if (notice != null)
                            {
                                doc = _db.GetDocumentByUNID(notice.Unid, true);
                                if (doc == null)
                                    createNotice = true;
                            }
                        }
                    }

                    if (createNotice)
                    {
                        // The new notice starts as a full copy of `_doc`'s items and is made a
                        // response. It is then re-marked as a Notice with this user as Principal
                        // and InviteeName, and CalendarDateTime is removed.
                        doc = _db.CreateDocument();
                        _doc.CopyAllItems(doc, true);
                        LotusHelper.MakeDocResponse(_mainDoc, _doc, doc);
                        doc.ReplaceItemValue("Form", "Notice");
                        doc.ReplaceItemValue("$CSFlags", "wm");
                        doc.ReplaceItemValue("Principal", notesName);
                        doc.ReplaceItemValue("InviteeName", notesName);
                        doc.RemoveItem("CalendarDateTime");
                    }

                    if (doc != null)
                    {
                        // A missing NoticeType counts as "A". Declined sets "R" unless it is
                        // already "C" or "R", Accepted sets "A", Tentative sets "P", and any other
                        // type keeps the stored value. E.g. stored "C" with Declined stays "C".
                        var oldNoticeType = LotusHelper.GetItemValue<string>(doc, "NoticeType", false);
                        var noticeType = oldNoticeType == null || oldNoticeType.Count < 1 ? "A" : oldNoticeType[0];
                        if (gu.Value.NoticeType == NoticeType.Declined && noticeType != "C" && noticeType != "R")
                            noticeType = "R";
                        else if (gu.Value.NoticeType == NoticeType.Accepted)
                            noticeType = "A";
                        else if (gu.Value.NoticeType == NoticeType.Tentative)
                            noticeType = "P";
                        
                        doc.ReplaceItemValue("NoticeType", noticeType);
                        doc.ReplaceItemValue("AppointmentType", LotusHelper.GetItemValue(_doc, "AppointmentType").ToString());
                        var need_save = true;
                        // A new notice is parsed into a LotusNotice and added to `_notices`. If
                        // parsing throws, a warning is logged and the document is not saved.
                        if (createNotice)
                        {
                            LotusNotice lotusNotice = null;
                            try
                            {
                                lotusNotice = new LotusNotice(doc, _settings);
                                if (lotusNotice == null)
                                    throw new AldemexException(Lang.Log_LotusDocCrNoticeNull);
                            }
                            catch (Exception ex)
                            {
                                log.WarnFormat(Lang.Log_LotusDocCrCantParseNewNotice, ex.Message, ex);
                                need_save = false;
                            }
                            if (lotusNotice != null)
                            {
                                if (!_notices.ContainsKey(notesName))
                                    _notices[notesName] = new List<LotusNotice>();
                                _notices[notesName].Add(lotusNotice);
                            }
                        }
                        if (need_save)
                            doc.Save(true, false, true);
                        
                        // The notice document is disposed after saving whether it was opened or
                        // newly created.
                        if (doc != null)
                        {
                            doc.Dispose();
                            doc = null;
                        }
                    }
                }

                // This runs for every user, including ones skipped above. Only on a new note, the
                // organizer becomes From, Principal and Chair; a Lotus address is stored in
                // canonical form, and $INetPrincipal is removed when the email is invalid.
                if (gu.Value.Rel == GoogleCalendarHelper.EventUserReleation.Organizer && _doc.IsNewNote)
                {
                    if (gu.Value.IsValidEmail)
                    {
                        _doc.ReplaceItemValue("$INetPrincipal", gu.Value.Email);
                        _doc.ReplaceItemValue("From", gu.Value.Email);
                    }
                    else
                        _doc.RemoveItem("$INetPrincipal");

                    var notesName = gu.Value.IsLotusAddress ? NotesName.GetCanonicalName(gu.Value.Name) : gu.Value.Email;
                    _doc.ReplaceItemValue("Principal", notesName);
                    _doc.ReplaceItemValue("Chair", notesName);
                }
            }

            // A field with collected names is replaced as a names item, and for mail-style
            // documents its "Enter" copy is updated too. A field with no names is removed, so
            // invitees absent from acceptor.Users disappear from the document.
            foreach (var fld in fldsNames)
            {
                if (outVals.ContainsKey(fld) && outVals[fld].Count > 0)
                {
                    ReplaceEmails(_doc, fld, outVals[fld].ToArray());
                    if (!hasPostedDate)
                        _doc.ReplaceItemValue("Enter" + fld, outVals[fld].ToArray());
                }
                else    
                {
                    _doc.RemoveItem(fld);
                    if (!hasPostedDate)
                        _doc.RemoveItem("Enter" + fld);
                }
            }

            // Internet fields follow the same rule; their lists line up one to one with the name
            // lists filled above.
            foreach (var fld in inetFldsNames)
            {
                if (outValsInet.ContainsKey(fld) && outValsInet[fld].Count > 0)
                    ReplaceEmails(_doc, fld, outValsInet[fld].ToArray());
                else
                    _doc.RemoveItem(fld);
            }
        }

        /// <summary>
        /// Writes the values, then marks the item as a names item. With more than 100 values the
        /// item is also set to non-summary.
        /// </summary>
        private static void ReplaceEmails(NotesDocument doc, string fld, string[] emails)
        {
            doc.ReplaceItemValue(fld, emails);
             
            using (var item = doc.GetFirstItem(fld))
            {
            if (item != null)
            {
                item.IsNames = true;
                if (emails.Length > 100)
                    item.IsSummary = false;
            }
            }
        }

        /// <summary>
        /// Returns the notice with the newest LastModified among those whose SeqNum equals seqNum
        /// and that either have no instance dates or whose first instance date is in instDates.
        /// Returns null when none matches, and a notice with dates never matches when instDates is
        /// null. E.g. seqNum 2: notices (2, no dates) and (1, no dates) give the first one.
        /// </summary>
        private static LotusNotice GetLastNotice(int seqNum, IEnumerable<LotusNotice> notices, ICollection<DateTime> instDates)
        {
            LotusNotice res = null;
            foreach (var not in notices)
            {
                if (seqNum == not.SeqNum && (not.InstDates.Count <= 0 || (instDates != null && instDates.Contains(not.InstDates[0]))))
                {
                    if (res == null || not.LastModified > res.LastModified)
                        res = not;
                }
            }
            return res;
        }

        /// <summary>
        /// Stores the passed objects without copying, so the notice map and lists stay shared with
        /// the caller.
        /// </summary>
        public LotusDocCreator(NotesDocument mainDoc, 
            NotesDocument doc, 
            List<NotesDocument> childs, 
            NotesDatabase db, 
            List<DateTime> instDates,
            Dictionary<string, List<LotusNotice>> notices, 
            bool isNewDoc,
            Settings settings,
            DocumentsIndex index)

        {
            _mainDoc = mainDoc;
            _doc = doc;
            _childs = childs;
            _instDates = instDates;
            _notices = notices;
            _isNewDoc = isNewDoc;
            _settings = settings;
            _db = db;
            _index = index;
        }

        /// <summary>
        /// Skipped for child documents. It clears fields and then seeds the default items of a
        /// calendar entry; later visits overwrite several of them.
        /// </summary>
        public override void Visit(BaseDocument acceptor)
        {
            if (_isChild)
                return;

            if (_doc == null)
                return;

            // Clearing comes first, so the defaults below land on a cleared document.
            LotusHelper.ClearFields(_doc);

            // add requered fields to mail like do LN calendar

            NotesSession sess = NotesSession.Current;

            // Placeholder times: today at midnight to one hour later, written to all start, end
            // and calendar date items.
            var startTime = sess.CreateDateTime(DateTime.Today.ToString());
            var endTime = sess.CreateDateTime(DateTime.Today.AddHours(1).ToString());

            LotusHelper.ReplaceItemValue(_doc, "Form", "Appointment");
            // AppointmentType is only defaulted to "3" when empty, so an existing type survives.
            if (LotusHelper.GetItemValue(_doc, "AppointmentType").ToString() == "")
                LotusHelper.ReplaceItemValue(_doc, "AppointmentType", "3");
            LotusHelper.ReplaceItemValue(_doc, "StartDate", startTime.LSLocalTime);
            LotusHelper.ReplaceItemValue(_doc, "EndDate", endTime.LSLocalTime);
            LotusHelper.ReplaceItemValue(_doc, "StartTime", startTime.LSLocalTime);
            LotusHelper.ReplaceItemValue(_doc, "EndTime", endTime.LSLocalTime);
            LotusHelper.ReplaceItemValue(_doc, "StartDateTime", startTime.LSLocalTime);
            LotusHelper.ReplaceItemValue(_doc, "EndDateTime", endTime.LSLocalTime);
            LotusHelper.ReplaceItemValue(_doc, "CalendarDateTime", startTime.LSLocalTime);
            LotusHelper.ReplaceItemValue(_doc, "$CSVersion", "2");
            LotusHelper.ReplaceItemValue(_doc, "$PublicAccess", "1");
            // When the profile's ExcludeFromAll is "1", "A" is added to the excluded view codes;
            // otherwise only "D" and "S" are excluded.
            var exclAll = LotusHelper.GetCalendarProfileField(_db, "ExcludeFromAll");
            var exclViews = exclAll != null && exclAll.Length > 0 && exclAll[0] == "1"
                                     ? new[] {"D", "S", "A"}
                                     : new[] {"D", "S"};

            LotusHelper.ReplaceItemValue(_doc, "ExcludeFromView", exclViews);
            LotusHelper.ReplaceItemValue(_doc, "$NoPurge", endTime.LSLocalTime);
            // $BusyName uses the index's canonical owner name, or the current session user when
            // that is empty.
            var dbOwner = string.IsNullOrEmpty(_index.DbOwnerCanon) ? NotesSession.Current.UserName : _index.DbOwnerCanon;
            LotusHelper.ReplaceItemValue(_doc, "$BusyName", IT_TYPE.Names, dbOwner);
            LotusHelper.ReplaceItemIfEmpty(_doc, "$BusyPriority", "1");

            // Chair and Principal are only filled when empty, so an existing organizer is kept.
            LotusHelper.ReplaceItemIfEmpty(_doc, "Chair", NotesSession.Current.UserName);
            LotusHelper.ReplaceItemIfEmpty(_doc, "Principal", NotesSession.Current.UserName);

            var flds = "dispAppointmentType,dispAlarms,dispAlarmsRd,dispDuration,dispDuration_1,dispReadRepeatDateList,dispRepeatDateList,dispRepeatDates,dispRepeatText".Split(',');
            foreach (var fld in flds)
                LotusHelper.RemoveItemIfExist(_doc, fld);

            // A time zone is only written when StartTimeZone is empty. A timed event uses the
            // recurrence's Lotus zone if present, else the event zone at its start time. An
            // all-day event asks Notes through @GetCurrentTimeZone, only on builds of at least
            // 190, and takes the first array element.
            var tZones = LotusHelper.GetItemValue<string>(_doc, "StartTimeZone", false);
            if (tZones == null || tZones.Count <= 0 || string.IsNullOrEmpty(tZones[0]))
            {
                var tz = string.Empty;
                if (!acceptor.Times.AllDay)
                    if (acceptor.Recurrence != null && !string.IsNullOrEmpty(acceptor.Recurrence.RecurTimeZoneLotus))
                        tz = acceptor.Recurrence.RecurTimeZoneLotus;
                    else
                        tz = TimeZoneHelper.GetLotusTimeZone(acceptor.EventTimeZone, acceptor.Times.StartTime);
                else if (NotesSession.Current.NotesBuildVersion >= 190)
                {
                    var tzone = NotesSession.Current.Evaluate("@GetCurrentTimeZone", _doc);
                    if (tzone != null && tzone is Array && ((Array)tzone).Length > 0)
                        tz = ((Array)tzone).GetValue(0).ToString();
                }
                if (!string.IsNullOrEmpty(tz))
                {
                    LotusHelper.ReplaceItemValue(_doc, "StartTimeZone", tz);
                    LotusHelper.ReplaceItemValue(_doc, "EndTimeZone", tz);
                }
            }

            // Released only after their LSLocalTime values have been written.
            startTime.Dispose();
            endTime.Dispose();

            // SequenceNum is written back as an int, 0 when it was missing.
            var seqNum = 0;
            var sq = LotusHelper.GetItemValue<double>(_doc, "SequenceNum", false);
            if (sq != null && sq.Count > 0)
                seqNum = (int)sq[0];
            LotusHelper.ReplaceItemValue(_doc, "SequenceNum", seqNum);

            // Only new notes get PostedDate, which is the item Visit(BaseDocumentParticipants)
            // checks to choose attendee fields over mail fields.
            if (_doc.IsNewNote)
                _doc.ReplaceItemValue("PostedDate", DateTime.Now);
            
        }

        /// <summary>
        /// When the subject cannot be synced, an existing subject is kept and only an empty one
        /// gets the hidden-subject text. Otherwise LF becomes CRLF, e.g. "a\nb" becomes "a\r\nb".
        /// </summary>
        public override void Visit(BaseDocumentSubject acceptor)
        {
            if (_doc == null)
                return;

            if (!acceptor.CanSync)
            {
                var subj = LotusHelper.GetItemValue<string>(_doc, "Subject", false);
                if (subj == null || subj.Count <= 0 || string.IsNullOrEmpty(subj[0]))
                    LotusHelper.ReplaceItemValue(_doc, "Subject", Lang.Sett_HiddenSubject);
            }
            else
            {
                var text = (acceptor.Text ?? "").Replace("\n", "\r\n");
                LotusHelper.ReplaceItemValue(_doc, "Subject", text ?? "");
            }
        }

        /// <summary>
        /// Body is rebuilt only when the trimmed, transformed texts differ; the old Body is removed
        /// before a new rich text item is created.
        /// </summary>
        public override void Visit(BaseDocumentContent acceptor)
        {
            if (!acceptor.CanSync || _doc == null)
                return;

            var docContent = new LotusDocumentContent(null, _doc, null, _settings);

            if (StringUtils.TransString(docContent.Text).Trim() != StringUtils.TransString(acceptor.Text).Trim())
            {
                LotusHelper.RemoveItemIfExist(_doc, "Body");
                using (var rtf = _doc.CreateRichTextItem("Body"))
                {
                    LotusHelper.WriteStringToRtf(acceptor.Text ?? string.Empty, rtf);
                }
            }
        }

        /// <summary>
        /// The category goes on the first non-null child, or on `_doc` when there is none, and then
        /// on every child in the list.
        /// </summary>
        public override void Visit(BaseDocumentCalendars acceptor)
        {
            NotesDocument doc = null;
            if (_childs != null)
            {
                foreach (var child in _childs)
                    if (child != null)
                    {
                        doc = child;
                        break;
                    }
            }

            if (doc == null)
                doc = _doc;

            if (doc == null)
                return;

            LotusHelper.SetCategory(doc, acceptor.MainCalendar, _settings.StoreGcalInCategs);

            if (_childs != null)
            {
                foreach (var child in _childs)
                    LotusHelper.SetCategory(child, acceptor.MainCalendar, _settings.StoreGcalInCategs);
            }
        }

        /// <summary>
        /// Writes start and end, fixes AppointmentType for attendees and all-day changes, and sets
        /// free/busy and the time zone.
        /// </summary>
        public override void Visit(BaseDocumentTimes acceptor)
        {
            if (_doc == null)
               return;

            DateTime startTime, endTime;
            string appType;
            bool appTypeAllDay;
            BaseDocument parent;
            bool hasAttendees;
            bool hasPeriod;

            // All-day events use 04:00 on the start day and 20:00 on the day before the end date.
            // E.g. start D 00:00 and end D+1 00:00 give D 04:00 to D 20:00.
            if (acceptor.AllDay)
            {
                startTime = acceptor.StartTime.Date.AddHours(4);
                endTime = acceptor.EndTime.Date.AddDays(-1).AddHours(20);
            }
            else
            {
                // Timed events are converted from the event's time zone with ConvertZone.
                startTime = TimeZoneHelper.ConvertZone(acceptor.StartTime, acceptor.EventTimeZone, null, true, "Start");
                endTime = TimeZoneHelper.ConvertZone(acceptor.EndTime, acceptor.EventTimeZone, null, true, "End");
            }

            if (acceptor.AllDay)
            {
                LotusHelper.ReplaceItemValue(_doc, "AppendStartTime", startTime);
                LotusHelper.ReplaceItemValue(_doc, "AppendEndTime", endTime);
            }

            // "1" and "2" are the all-day types in this code, matching the values assigned in the
            // all-day branch below.
            appType = LotusHelper.GetItemValue(_doc, "AppointmentType").ToString();
            appTypeAllDay = appType == "1" || appType == "2";

            parent = acceptor.Parent as BaseDocument;

            // The index gets the parent's first and last instance for this document's UNID.
            if (parent != null)
                _index.ReplaceLotusInstanceDates(_doc.UniversalID, parent.GetFirstLastInstance());

            hasAttendees = parent != null && parent.Participant.Users.Count > 0;
            hasPeriod = parent != null && parent.Times.StartTime != parent.Times.EndTime;

            // A new meeting ("3") without attendees becomes "0" when it has a time span and "4"
            // otherwise. An existing "0" or "4" that now has attendees becomes "3".
            if (_doc.IsNewNote && appType == "3" && !hasAttendees)
                appType = hasPeriod ? "0" : "4";
            else if ((appType == "0" || appType == "4") & hasAttendees)
                appType = "3";

            LotusHelper.ReplaceItemValue(_doc, "AppointmentType", appType);

            // When the all-day state differs from the type, four items are swapped:
            // AppointmentType, $IconSwitcher, OrgTable and _ViewIcon. Each current value is saved
            // under saveSuffix, and a value saved earlier under restoreSuffix is restored when
            // present. E.g. timed to all-day saves to "_prevNotAll" and restores from "_prevAll",
            // else uses "2"/"AllDayEvent".
            if (appTypeAllDay != acceptor.AllDay || appType == "")
            {
                // not all day
                var restoreSuffix = "_prevNotAll";
                var saveSuffix = "_prevAll";

                var appMeeting = hasAttendees ? "3" : "0" + "";
                var iconMeeting = "Meeting" + "";
                var orgMeeting = "C0" + "";
                var viewMeeting = 158;
                
                if (acceptor.AllDay) // all day
                {
                    restoreSuffix = "_prevAll";
                    saveSuffix = "_prevNotAll";
                    
                    // A yearly recurrence picks the anniversary set of values instead of the
                    // all-day event set.
                    if (parent != null && parent.Recurrence != null && parent.Recurrence.Unit == RepeatUnit.Year)
                    {
                        appMeeting = "1" + "";
                        iconMeeting = "Anniversary" + "";
                        orgMeeting = "A0" + "";
                        viewMeeting = 63;
                    }
                    else
                    {
                        appMeeting = "2" + "";
                        iconMeeting = "AllDayEvent" + "";
                        orgMeeting = "P0" + "";
                        viewMeeting = 9;
                    }
                }

                // appType, used below for CalendarDateTime, takes the default value here, not a
                // restored one.
                appType = appMeeting;

                string prevApp;
                string realApp = appMeeting;
                
                // A new document has nothing saved, so the defaults are written directly.
                if (!_isNewDoc)
                {
                    prevApp = LotusHelper.GetItemValue(_doc, "AppointmentType" + restoreSuffix).ToString();
                    
                    if (prevApp != "")
                        realApp = prevApp;
                    
                    LotusHelper.ReplaceItemValue(_doc, "AppointmentType" + saveSuffix, LotusHelper.GetItemValue(_doc, "AppointmentType"));
                }

                LotusHelper.ReplaceItemValue(_doc, "AppointmentType", realApp);

                // tmpAppointmentType is only updated when it already holds a value.
                var tmpApp = LotusHelper.GetItemValue(_doc, "tmpAppointmentType");
                if (tmpApp != null && !string.IsNullOrEmpty((string) tmpApp))
                    LotusHelper.ReplaceItemValue(_doc, "tmpAppointmentType", realApp);

                
                if (!_isNewDoc)
                {
                    prevApp = LotusHelper.GetItemValue(_doc, "$IconSwitcher" + restoreSuffix).ToString();
                    if (prevApp != "")
                        iconMeeting = prevApp;

                    LotusHelper.ReplaceItemValue(_doc, "$IconSwitcher" + saveSuffix, LotusHelper.GetItemValue(_doc, "$IconSwitcher"));
                }

                LotusHelper.ReplaceItemValue(_doc, "$IconSwitcher", iconMeeting);
                
                if (!_isNewDoc)
                {
                    prevApp = LotusHelper.GetItemValue(_doc, "OrgTable" + restoreSuffix).ToString();
                    if (prevApp != "")
                        orgMeeting = prevApp;

                    LotusHelper.ReplaceItemValue(_doc, "OrgTable" + saveSuffix, LotusHelper.GetItemValue(_doc, "OrgTable"));
                }

                LotusHelper.ReplaceItemValue(_doc, "OrgTable", orgMeeting);
                
                if (!_isNewDoc)
                {
                    prevApp = LotusHelper.GetItemValue(_doc, "_ViewIcon" + restoreSuffix).ToString();
                    // A restored view icon is parsed back to a number before it is written.
                    if (prevApp != "")
                        viewMeeting = Convert.ToInt16(prevApp);

                    LotusHelper.ReplaceItemValue(_doc, "_ViewIcon" + saveSuffix, LotusHelper.GetItemValue(_doc, "_ViewIcon"));
                }

                LotusHelper.ReplaceItemValue(_doc, "_ViewIcon", viewMeeting);
            }
            LotusHelper.ReplaceItemValue(_doc, "StartDate", startTime);
            LotusHelper.ReplaceItemValue(_doc, "EndDate", endTime);
            LotusHelper.ReplaceItemValue(_doc, "StartTime", startTime);
            LotusHelper.ReplaceItemValue(_doc, "EndTime", endTime);
            LotusHelper.ReplaceItemValue(_doc, "StartDateTime", startTime);
            LotusHelper.ReplaceItemValue(_doc, "EndDateTime", endTime);
            
            // CalendarDateTime is computed from appType and both times.
            LotusHelper.ReplaceItemValue(_doc, "CalendarDateTime", 
                                            LotusHelper.GetCalendarDateTimeForAllDay(appType, startTime, endTime));

            // An available event gets BookFreeTime "1" and $BusyPriority "2"; a busy one gets ""
            // and "1".
            LotusHelper.ReplaceItemValue(_doc, "BookFreeTime", acceptor.IsAvailable ? "1" : "");
            LotusHelper.ReplaceItemValue(_doc, "$BusyPriority", acceptor.IsAvailable ? "2" : "1");

            string tZone;
            if (acceptor.AllDay)
                tZone = TimeZoneHelper.LotusTimeZone;
            else
                tZone = TimeZoneHelper.GetLotusTimeZone(acceptor.EventTimeZone, acceptor.StartTime);

            // As in Visit(BaseDocument), an existing StartTimeZone is never overwritten.
            var tZones = LotusHelper.GetItemValue<string>(_doc, "StartTimeZone", false);
            if (tZones == null || tZones.Count <= 0 || string.IsNullOrEmpty(tZones[0]))
            {
                LotusHelper.ReplaceItemValue(_doc, "StartTimeZone", tZone);
                LotusHelper.ReplaceItemValue(_doc, "EndTimeZone", tZone);
            }
        }

        /// <summary>
        /// Does nothing unless the interval is positive. It writes the repeat rule items and then
        /// computes RepeatDates, plus instance and end dates unless the type is "2".
        /// </summary>
        public override void Visit(BaseDocumentRecurrence acceptor)
        {
            if (acceptor.Interval <= 0 || _doc == null)
                return;

            // Remove before Add, so Add does not throw when the UNID is already a key.
            if (acceptor.CustomDates.Count > 0)
            {
                if (_index.CanUseRdates.ContainsKey(_doc.UniversalID))
                    _index.CanUseRdates.Remove(_doc.UniversalID);
                _index.CanUseRdates.Add(_doc.UniversalID, true);
            }

            // Read before any change, so the all-day checks below use the type
            // Visit(BaseDocumentTimes) left.
            var appType = LotusHelper.GetItemValue(_doc, "AppointmentType").ToString();
            
            LotusHelper.RemoveItemIfExist(_doc, "CalendarDateTime");
            
            LotusHelper.ReplaceItemValue(_doc, "OrgRepeat", "1");
            LotusHelper.ReplaceItemValue(_doc, "Repeats", "1");

            LotusHelper.ReplaceItemValue(_doc, "RepeatFromEnd", "");
            // RepeatCustom and RepeatStartDate copy the StartDate and StartDateTime already on the
            // document.
            LotusHelper.ReplaceItemValue(_doc, "RepeatCustom", LotusHelper.GetItemValue(_doc, "StartDate"));
            LotusHelper.ReplaceItemValue(_doc, "RepeatStartDate", LotusHelper.GetItemValue(_doc, "StartDateTime"));
            LotusHelper.ReplaceItemValue(_doc, "RepeatInterval", acceptor.Interval.ToString());
            LotusHelper.ReplaceItemValue(_doc, "RepeatFor", 5);
            LotusHelper.ReplaceItemValue(_doc, "RepeatHow", "U");

            // Week writes weekday codes. Month writes "MP" with weekday codes when weekdays are
            // given, else "MD" with the day numbers. Year uses "YD", Custom uses "C", and any
            // other unit uses daily "D".
            switch (acceptor.Unit)
            {
                case RepeatUnit.Week:
                    LotusHelper.ReplaceItemValue(_doc, "RepeatForUnit", "W");
                    LotusHelper.ReplaceItemValue(_doc, "RepeatUnit", "W");
                    LotusHelper.ReplaceItemValue(_doc, "RepeatAdjust", LotusHelper.ToLotusDayOfWeek(acceptor.WeeksDays, false));
                    break;
                case RepeatUnit.Month:
                    LotusHelper.ReplaceItemValue(_doc, "RepeatForUnit", "M");

                    if (acceptor.WeeksDays.Count > 0)
                    {
                        LotusHelper.ReplaceItemValue(_doc, "RepeatUnit", "MP");
                        LotusHelper.ReplaceItemValue(_doc, "RepeatAdjust", LotusHelper.ToLotusDayOfWeek(acceptor.WeeksDays, true));
                    }
                    else
                    {
                        LotusHelper.ReplaceItemValue(_doc, "RepeatUnit", "MD");
                        LotusHelper.ReplaceItemValue(_doc, "RepeatAdjust", LotusHelper.ToStringArray(acceptor.DaysOfMonth));
                    }
                    break;
                case RepeatUnit.Year:
                    LotusHelper.ReplaceItemValue(_doc, "RepeatForUnit", "Y");
                    LotusHelper.ReplaceItemValue(_doc, "RepeatUnit", "YD");
                    LotusHelper.ReplaceItemValue(_doc, "RepeatAdjust", "");
                    break;
                case RepeatUnit.Custom:
                    LotusHelper.ReplaceItemValue(_doc, "RepeatForUnit", "");
                    LotusHelper.ReplaceItemValue(_doc, "RepeatUnit", "C");
                    LotusHelper.ReplaceItemValue(_doc, "RepeatAdjust", "");
                    break;
                default:
                    LotusHelper.ReplaceItemValue(_doc, "RepeatForUnit", "D");
                    LotusHelper.ReplaceItemValue(_doc, "RepeatUnit", "D");
                    LotusHelper.ReplaceItemValue(_doc, "RepeatAdjust", "");
                    break;
            }

            var untilTime = acceptor.UntilTime;
            DateTime[] dates;

            // Without a readable StartDateTime the method stops here; the rule items above stay
            // written but no dates are set.
            var sDates = LotusHelper.GetDatesField(_doc, "StartDateTime");
            if (sDates == null) return;

            // All-day types use just the date. Timed starts are converted into the recurrence
            // zone, so the repeats are computed in that zone.
            if (appType == "1" || appType == "2")
                sDates[0] = sDates[0].Date;
            else
                sDates[0] = TimeZoneHelper.ConvertZone(sDates[0], null, acceptor.RecurTimeZone, true, "Start");


            // Explicit custom dates win. With no until time (DateTime.MinValue), dates are
            // generated over the span NeverEndDaysNum gives, WithoutEnd is set and the last date
            // becomes the until time. Otherwise dates are generated up to untilTime.
            if (acceptor.CustomDates.Count > 0)
            {
                var lstR = new List<DateTime>();
                foreach (var cDate in acceptor.CustomDates)
                    lstR.Add(cDate.Key);

                dates = lstR.ToArray();
            }
            else if (untilTime.Equals(DateTime.MinValue))
            {
                LotusHelper.ReplaceItemValue(_doc, "WithoutEnd", "1");
                dates = RepeatsComputing.GetRepeatDates(sDates[0], acceptor.Unit, acceptor.Interval, acceptor.WeeksDays,
                                    acceptor.DaysOfMonth, RepeatsComputing.NeverEndDaysNum(sDates[0]));
                untilTime = dates[dates.Length - 1];
            }
            else
            {
                LotusHelper.RemoveItemIfExist(_doc, "WithoutEnd");
                dates = RepeatsComputing.GetRepeatDates(sDates[0], acceptor.Unit, acceptor.Interval, acceptor.WeeksDays,
                                    acceptor.DaysOfMonth, untilTime);
            }

            var untilTimeDate = untilTime;
            // All-day dates get a fixed time of day from SetTimeForDate and the until value is cut
            // to its date. Timed dates are converted back out of the recurrence zone.
            if (appType == "1" || appType == "2")
            {
                dates = LotusHelper.SetTimeForDate(dates, 0, 4, 0);
                untilTimeDate = untilTimeDate.Date;
            }
            else
            {
                dates = TimeZoneHelper.ConvertZoneList(dates, acceptor.RecurTimeZone, null, true, "Start date").ToArray();
            }


            LotusHelper.SaveDateOnly(_doc, "RepeatUntil", untilTimeDate);

            // Removed before being written, so the old list of dates is not kept.
            LotusHelper.RemoveItemIfExist(_doc, "RepeatDates");
            
            LotusHelper.ReplaceItemValue(_doc, "RepeatDates", dates);

            // For types other than "2", each end date is its start plus the event's length. E.g.
            // start 09:00 and end 10:30 give every instance an end 1:30 after its start.
            if (appType != "2")
            {
                LotusHelper.RemoveItemIfExist(_doc, "RepeatInstanceDates");
                LotusHelper.ReplaceItemValue(_doc, "RepeatInstanceDates", dates);
                var endDates = GetEndDates(dates, ((DateTime)LotusHelper.GetItemValue(_doc, "EndDateTime")).Subtract((DateTime)LotusHelper.GetItemValue(_doc, "StartDateTime")));
                LotusHelper.RemoveItemIfExist(_doc, "RepeatEndDates");
                LotusHelper.ReplaceItemValue(_doc, "RepeatEndDates", endDates);
            }
        }

        public override void Visit(BaseDocumentLocation acceptor)
        {
            if (!acceptor.CanSync || _doc == null)
                return;

            // Location is written, or set to an empty string when the text is null.
            LotusHelper.ReplaceItemValue(_doc, "Location", acceptor.Text ?? "");
        }

        /// <summary>
        /// A setting other than Dont overrides the event: Public forces public, any other value
        /// forces private, and isDefault stays false. With Dont, the event's own flags are used.
        /// </summary>
        public override void Visit(BaseDocumentVisibility acceptor)
        {
            if (_doc == null)
                return;

            if (!acceptor.CanSync)
                return;

            var isPublic = false;
            var isDefault = false;

            if (_settings.SyncPrivLdefPrivType != LotusPrivPrivateType.Dont)
            {
                if (_settings.SyncPrivLdefPrivType == LotusPrivPrivateType.Public)
                    isPublic = true;
            }
            else
            {
                isPublic = acceptor.IsPublic;
                isDefault = acceptor.IsDefault;
            }

            // Public sets $PublicAccess "1" and clears OrgConfidential; private removes
            // $PublicAccess and sets OrgConfidential "1".
            if (isPublic)
            {
                LotusHelper.ReplaceItemValue(_doc, "$PublicAccess", "1");
                LotusHelper.ReplaceItemValue(_doc, "OrgConfidential", "");
            }
            else
            {
                LotusHelper.RemoveItemIfExist(_doc, "$PublicAccess");
                LotusHelper.ReplaceItemValue(_doc, "OrgConfidential", "1");
            }
            
            // GoogleCalIsDefaultVis records that the visibility came from the default.
            if (isDefault)
                LotusHelper.ReplaceItemValue(_doc, "GoogleCalIsDefaultVis", "Yes");
            else
                LotusHelper.RemoveItemIfExist(_doc, "GoogleCalIsDefaultVis");
        }

        /// <summary>
        /// A negative minute count removes the alarm. Zero or more sets an alarm that many minutes
        /// before the start, in the largest whole unit.
        /// </summary>
        public override void Visit(BaseDocumentNotification acceptor)
        {
            if (!acceptor.CanSync || _doc == null)
                return;

            var min = acceptor.Minutes;

            // All-day events start at 04:00 (see Visit(BaseDocumentTimes)), so 240 minutes are
            // added to reach the same moment, e.g. 15 becomes 255.
            if (min > 0 && acceptor.Parent != null && acceptor.Parent is BaseDocument)
            {
                var baseDocument = acceptor.Parent as BaseDocument;
                if (baseDocument.Times != null && baseDocument.Times.AllDay)
                    min += (int)new TimeSpan(4, 0, 0).TotalMinutes;
            }

            if (min < 0)
            {
                _doc.RemoveItem("$Alarm");
                _doc.RemoveItem("Alarms");
            }
            else
            {
                var alarmUnit = "M";

                // Days win over hours: 1440 gives "D", 120 gives "H", 90 gives "M". 0 also gives
                // "D". An all-day 1440 becomes 1680, which gives "H".
                if (min % (60 * 24) == 0)
                {
                    alarmUnit = "D";
                }
                else if (min % 60 == 0)
                {
                    alarmUnit = "H";
                }

                LotusHelper.ReplaceItemValue(_doc, "$Alarm", 1);
                LotusHelper.ReplaceItemValue(_doc, "$AlarmDescription", LotusHelper.GetItemValue(_doc, "Subject"));
                LotusHelper.ReplaceItemValue(_doc, "$AlarmMemoOptions", "");
                // The offset is stored as a negative number, meaning before the start.
                LotusHelper.ReplaceItemValue(_doc, "$AlarmOffset", -min);
                LotusHelper.ReplaceItemValue(_doc, "$AlarmUnit", alarmUnit);
                LotusHelper.ReplaceItemValue(_doc, "Alarms", "1");
            }
        }

        /// <summary>
        /// Child domains write nothing to the document.
        /// </summary>
        public override void Visit(BaseDocumentChildDomains acceptor)
        {
            
        }

        /// <summary>
        /// Returns one end per start, in the same order, each moved by timeSpan; an empty input
        /// gives an empty array.
        /// </summary>
        private static DateTime[] GetEndDates(DateTime[] startDates, TimeSpan timeSpan)
        {
            var res = new List<DateTime>();

            foreach (var dt in startDates)
                res.Add(dt.AddTicks(timeSpan.Ticks));

            return res.ToArray();
        }
        /// <summary>
        /// Used to warn when a newly created notice cannot be parsed.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(LotusDocCreator));
    }
}
