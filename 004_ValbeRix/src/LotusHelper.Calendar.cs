using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using ValbeRix.Calendar;
using ValbeRix.Calendar.Google.Utils;
using ValbeRix.Calendar.Lotus.Sync;
using ValbeRix.Domino;

namespace ValbeRix
{
    /// <summary>The Lotus Notes side of the calendar sync: calendar entries, their responses and participants.</summary>
    public static partial class LotusHelper
    {
        /// <summary>Item stamped with the time (UTC) a calendar document was last saved as synced.</summary>
        internal const string SyncTimeItem = "GoogleLotusSyncTime";

        /// <summary>The repeat items of a calendar entry (written again by its repeat rule).</summary>
        private static readonly string[] RepeatItems =
        {
            "Repeats", "OrgRepeat", "RepeatUnit", "RepeatForUnit", "RepeatFor", "RepeatHow", "RepeatInterval", "RepeatAdjust",
            "RepeatFromEnd", "RepeatCustom", "RepeatStartDate", "RepeatUntil", "RepeatDates", "RepeatInstanceDates",
            "RepeatEndDates", "RepeatIds", "WithoutEnd",
        };

        #region Documents

        /// <summary>Saves the document as synced now (item GoogleLotusSyncTime); the index keeps the time of a main document.</summary>
        internal static void SaveDoc(NotesDocument doc, bool force, DocumentsIndex index)
        {
            ReplaceItemValue(doc, SyncTimeItem, DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Unspecified));
            doc.Save(force, false, true);
            if (index != null && !doc.IsResponse)
                index.ReplaceLotusSyncTime(doc.UniversalID, doc.LastModified);
        }

        /// <summary>Whether the database holds a live document of that UNID.</summary>
        internal static bool IsEventExist(NotesDatabase db, string unid)
        {
            if (db == null || string.IsNullOrEmpty(unid))
                return false;
            using (NotesDocument doc = db.GetDocumentByUNID(unid))
                return doc != null && doc.IsValid && !doc.IsDeleted;
        }

        /// <summary>Makes <paramref name="resp"/> a response of <paramref name="main"/> (<paramref name="src"/> is the document it was copied from).</summary>
        internal static void MakeDocResponse(NotesDocument main, NotesDocument src, NotesDocument resp)
        {
            resp.MakeResponse(main);
        }

        /// <summary>Removes the repeat items of the entry before they are written again.</summary>
        internal static void ClearFields(NotesDocument doc)
        {
            foreach (string item in RepeatItems)
                RemoveItemIfExist(doc, item);
        }

        /// <summary>Removes the temporary items (named "tmp...") that computing with the form leaves.</summary>
        internal static void RemoveTmpFields(NotesDocument doc)
        {
            var names = new List<string>();
            foreach (object raw in ToArray(doc.Items(false)))
            {
                string name = null;
                if (raw is Domino8.NotesItem)
                    name = ((Domino8.NotesItem)raw).Name;
                else if (raw is Domino6.NotesItem)
                    name = ((Domino6.NotesItem)raw).Name;
                if (name != null && name.StartsWith("tmp", StringComparison.OrdinalIgnoreCase))
                    names.Add(name);
            }
            foreach (string name in names.Distinct())
                RemoveItemIfExist(doc, name);
        }

        /// <summary>
        /// Notes files entries with an alarm in its folder ($Alarms); the wrappers have no folder
        /// call, and the Notes client files the entry when it next refreshes its alarms, so only
        /// the log tells of it.
        /// </summary>
        internal static void ProcessAlarmFolder(NotesDocument doc)
        {
            if (GetItemValue(doc, "$Alarm").ToString() == "1")
                _log.DebugFormat("Entry {0} has an alarm.", doc.UniversalID);
        }

        /// <summary>Files the entry in its Google calendar: the calendar's Notes name in GoogleCalendar, or among the Categories.</summary>
        internal static void SetCategory(NotesDocument doc, string calendarName, bool storeGcalInCategs)
        {
            if (doc == null || string.IsNullOrEmpty(calendarName))
                return;
            if (!storeGcalInCategs)
            {
                ReplaceItemValue(doc, "GoogleCalendar", calendarName);
                return;
            }
            var categories = (GetItemValue<string>(doc, "Categories", false) ?? new List<string>()).Where(c => !string.IsNullOrEmpty(c)).ToList();
            if (!categories.Contains(calendarName, StringComparer.OrdinalIgnoreCase))
            {
                categories.Add(calendarName);
                ReplaceItemValue(doc, "Categories", categories.ToArray());
            }
        }

        /// <summary>The values of an item of the calendar profile; null when it has none.</summary>
        internal static string[] GetCalendarProfileField(NotesDatabase db, string item)
        {
            using (NotesDocument profile = db.GetProfileDocument("CalendarProfile", null))
            {
                if (profile == null || !profile.HasItem(item))
                    return null;
                return GetItemValue<string>(profile, item, true).ToArray();
            }
        }

        /// <summary>"Subject" (first start) of a calendar entry, for the log.</summary>
        internal static string GetDocInfo(NotesDocument mainDoc, List<NotesDocument> childs)
        {
            NotesDocument doc = childs != null && childs.Count > 0 ? childs[0] : mainDoc;
            if (doc == null)
                return "-";
            var start = GetDatesField(doc, "CalendarDateTime", false) ?? GetDatesField(doc, "StartDateTime", false);
            return string.Format("\"{0}\" ({1})", GetItemValue(doc, "Subject"), start == null ? "-" : start[0].ToString("g", CultureInfo.CurrentCulture));
        }

        #endregion

        #region Times and repeats

        /// <summary>CalendarDateTime of an entry: each day of an all-day event ("2") at its start time, else the start.</summary>
        internal static object GetCalendarDateTimeForAllDay(string appType, DateTime start, DateTime end)
        {
            if (appType != "2" || end.Date <= start.Date)
                return start;
            var days = new List<DateTime>();
            for (DateTime d = start; d.Date <= end.Date; d = d.AddDays(1))
                days.Add(d);
            return days.ToArray();
        }

        /// <summary>RepeatAdjust of weekly rules ("0" = Sunday ... "6"), or by position in the month ("2.2" = the second Tuesday).</summary>
        internal static string[] ToLotusDayOfWeek(List<WeekDay> days, bool byPosition)
        {
            return days.Select(d => (byPosition ? d.WeekNumber.ToString(CultureInfo.InvariantCulture) + "." : "") + ((int)d.DayOfWeek).ToString(CultureInfo.InvariantCulture)).ToArray();
        }

        internal static string[] ToStringArray(List<int> values)
        {
            return values.Select(v => v.ToString(CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Writes the responses of a repeating entry from the domains of <paramref name="doc"/>:
        /// one response per domain that is no hole, a copy of the main document with the domain's
        /// instances (CalendarDateTime, StartDateTime, EndDateTime, RepeatInstanceDates) and, for
        /// an exception, its own subject, location and body. The former responses are deleted;
        /// <paramref name="responses"/> gives the new ones. An entry that does not repeat has none.
        /// </summary>
        internal static void ProcessChildren(NotesDatabase db, NotesDocument mainDoc, List<BaseDocumentChildOneDomain> prevDoms, ref List<NotesDocument> responses,
            Dictionary<string, List<LotusNotice>> notices, bool isNewDoc, BaseDocument doc, Settings settings, AldeMexMain aldeMexMain,
            CalendarSynchronize calendarSynchronize, DocumentsIndex index)
        {
            foreach (NotesDocument old in responses ?? new List<NotesDocument>())
            {
                if (old != null && !old.IsDeleted)
                    old.Remove(true);
            }
            responses = new List<NotesDocument>();
            if (doc.Recurrence == null || doc.Recurrence.Interval <= 0 || doc.ChildDomains == null || doc.ChildDomains.ChildDoms == null)
                return;

            string zone = doc.Times != null && !string.IsNullOrEmpty(doc.Times.EventTimeZone) ? doc.Times.EventTimeZone : doc.EventTimeZone;
            bool allDay = doc.Times != null && doc.Times.AllDay;
            foreach (var dom in doc.ChildDomains.ChildDoms)
            {
                var times = dom.ChildTimes;
                if (dom.IsHole || times == null || times.InstanceDates == null || times.InstanceDates.Count == 0)
                    continue;
                List<DateTime> starts, ends, instances;
                if (allDay)
                {
                    starts = times.StartDateTimes.Select(d => d.Date.AddHours(4)).ToList();
                    ends = times.EndDateTimes.Select((d, i) => (d.Date > starts[i].Date ? d.Date.AddDays(-1) : d.Date).AddHours(20)).ToList();
                    instances = times.InstanceDates.Select(d => d.Date.AddHours(4)).ToList();
                }
                else
                {
                    starts = TimeZoneHelper.ConvertZoneList(times.StartDateTimes, zone, null, true, "Child start");
                    ends = TimeZoneHelper.ConvertZoneList(times.EndDateTimes, zone, null, true, "Child end");
                    instances = TimeZoneHelper.ConvertZoneList(times.InstanceDates, zone, null, true, "Child instance");
                }
                NotesDocument child = db.CreateDocument();
                mainDoc.CopyAllItems(child, true);
                MakeDocResponse(mainDoc, mainDoc, child);
                ClearFields(child);
                ReplaceItemValue(child, "CalendarDateTime", starts.ToArray());
                ReplaceItemValue(child, "StartDateTime", starts.ToArray());
                ReplaceItemValue(child, "EndDateTime", ends.ToArray());
                ReplaceItemValue(child, "RepeatInstanceDates", instances.ToArray());
                if (!dom.IsMainEvent)
                {
                    var creator = new LotusDocCreator(mainDoc, child, null, db, instances, notices, isNewDoc, settings, index) { IsChild = true };
                    foreach (BaseVisitable part in new BaseVisitable[] { dom.Subject, dom.Location, dom.Content })
                    {
                        if (part != null)
                            part.Accept(creator);
                    }
                }
                SaveDoc(child, true, index);
                responses.Add(child);
            }
        }

        #endregion

        #region Participants

        /// <summary>The chair of an entry (Chair, else Principal or From), abbreviated; "" without one.</summary>
        internal static string GetChairName(NotesDocument doc)
        {
            if (doc == null)
                return string.Empty;
            foreach (string item in new[] { "Chair", "Principal", "From" })
            {
                string name = GetItemValue<string>(doc, item, true)[0];
                if (!string.IsNullOrEmpty(name))
                    return GetAbbreviated(name.Trim());
            }
            return string.Empty;
        }

        /// <summary>The chair of an entry as its organizer (accepted); null without one.</summary>
        internal static BaseParticipant GetLotusChair(NotesDocument doc, Settings settings)
        {
            string name = GetChairName(doc);
            if (string.IsNullOrEmpty(name))
                return null;
            string email = GetItemValue<string>(doc, "$INetPrincipal", true)[0].Trim();
            if (!IsEmail(email))
                email = NameToEmail(name, settings);
            bool valid = IsEmail(email);
            return new BaseParticipant(valid ? email : name, name, NoticeType.Accepted, true, valid, GoogleCalendarHelper.EventUserReleation.Organizer);
        }

        /// <summary>
        /// One participant of an entry: <paramref name="value"/> is the Notes name or address at
        /// <paramref name="index"/> of a names item, its Internet address the value at the same
        /// index of <paramref name="inetField"/> ("." for none), else the address book's. Its reply
        /// is that of its newest notice for these instances; the chair is the organizer.
        /// </summary>
        internal static BaseParticipant GetParticipant(string value, int index, NotesDocument doc, string inetField, Dictionary<string, List<LotusNotice>> notices,
            List<DateTime> instDates, out LotusNotice notice, string chairName, DocumentsIndex dIndex, Settings settings)
        {
            notice = null;
            MailAddress mail;
            NotesName notesName;
            GetEmailOrNotesName(value, out mail, out notesName);
            bool isLotus = notesName != null;
            string name, address;
            if (isLotus)
            {
                name = notesName.Abbreviated;
                var inets = GetItemValue<string>(doc, inetField, false);
                address = inets != null && index < inets.Count ? inets[index].Trim() : null;
                if (!IsEmail(address))
                    address = NameToEmail(name, settings);
            }
            else
            {
                address = mail.Address.ToLowerInvariant();
                name = string.IsNullOrEmpty(mail.DisplayName) ? address : mail.DisplayName;
            }
            bool valid = IsEmail(address);
            if (!valid)
                address = name;

            string noticeKey = isLotus ? (name.Contains("@") ? name.Substring(0, name.IndexOf('@')) : name) : address;
            List<LotusNotice> own;
            if (notices != null && notices.TryGetValue(noticeKey, out own))
            {
                foreach (var n in own)
                {
                    if ((n.InstDates.Count == 0 || instDates == null || instDates.Count == 0 || instDates.Contains(n.InstDates[0]))
                        && (notice == null || n.LastModified > notice.LastModified))
                        notice = n;
                }
            }
            bool isChair = !string.IsNullOrEmpty(chairName) && (string.Compare(GetAbbreviated(chairName), name, StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(chairName, address, StringComparison.OrdinalIgnoreCase) == 0);
            NoticeType reply = notice != null ? notice.NoticeType : isChair ? NoticeType.Accepted : NoticeType.Invited;
            return new BaseParticipant(address, name, reply, isLotus, valid,
                isChair ? GoogleCalendarHelper.EventUserReleation.Organizer : GoogleCalendarHelper.EventUserReleation.Attendee);
        }

        /// <summary>An Internet address (<paramref name="email"/>) or else a Notes name (<paramref name="name"/>) from the text.</summary>
        internal static void GetEmailOrNotesName(string user, out MailAddress email, out NotesName name)
        {
            email = null;
            name = null;
            string text = (user ?? string.Empty).Trim();
            if (text.Length == 0)
                return;
            if (text.Contains("@") && !text.Contains("/") && !text.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    email = new MailAddress(text);
                    return;
                }
                catch (FormatException)
                {
                }
            }
            name = NotesSession.Current.CreateName(text, null);
        }

        /// <summary>
        /// The value of <paramref name="field"/> of the user's person document in the local
        /// address book (matched by FullName); null when there is none.
        /// </summary>
        internal static string FindPabUser(string user, string field, Settings settings)
        {
            NotesSession session = NotesSession.Current;
            if (session == null || string.IsNullOrEmpty(user))
                return null;
            try
            {
                using (NotesDatabase names = session.GetDatabase(string.Empty, "names.nsf", false))
                {
                    if (names == null)
                        return null;
                    if (!names.IsOpen())
                        names.Open();
                    using (NotesView users = names.GetView("($Users)", false))
                    {
                        if (users == null)
                            return null;
                        using (NotesDocument person = users.GetDocumentByKey(user, true))
                        {
                            if (person == null)
                                return null;
                            string value = GetItemValue<string>(person, field, true)[0].Trim();
                            return value.Length == 0 ? null : value;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _log.DebugFormat("The address book has no {0} of {1}: {2}", field, user, e.Message);
                return null;
            }
        }

        private static string NameToEmail(string name, Settings settings)
        {
            string address = FindPabUser(name, "InternetAddress", settings);
            return IsEmail(address) ? address.ToLowerInvariant() : null;
        }

        private static bool IsEmail(string text)
        {
            if (string.IsNullOrEmpty(text) || text == "." || !text.Contains("@") || text.Contains("/"))
                return false;
            try
            {
                return new MailAddress(text).Address.Length > 0;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        #endregion
    }
}
