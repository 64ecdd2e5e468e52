/*
 * Builds a per-attendee record from a Lotus Notes calendar notice document: its repeat instance
 * dates converted into one Google-style time zone, a response type mapped from the NoticeType
 * item, the attendee name resolved through the address book, plus the last-modified time, document
 * id and sequence number. The static GetNoticeType does the response mapping on its own and can be
 * called without building the object.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using ValbeRix.Domino;

namespace ValbeRix.Calendar.Lotus.Sync
{
    class LotusNotice
    {
        public NoticeType NoticeType = NoticeType.Invited;
        public string Attendee;
        public List<DateTime> InstDates = new List<DateTime>();
        public DateTime LastModified;
        public string Unid;
        public int SeqNum = 0;

        public LotusNotice(NotesDocument doc, Settings settings)
        {
            // Stays the local zone unless both repeat instance dates and a non-empty start zone
            // are present.
            string googleTimeZone = TimeZoneHelper.LocalTimeZoneLikeGoogle;
            
            var lotusTimeZone = LotusHelper.GetItemValue<string>(doc, "StartTimeZone", false);
            var lotusRepIstances = LotusHelper.GetItemValue<DateTime>(doc, "RepeatInstanceDates", false);

            if (lotusRepIstances != null && lotusRepIstances.Count > 0 && lotusTimeZone != null && 
                lotusTimeZone.Count > 0 && !string.IsNullOrEmpty(lotusTimeZone[0]))
            {
                // The zone is looked up once, from the Lotus zone name and the first instance
                // date, and every instance date is then converted into that single zone.
                googleTimeZone = TimeZoneHelper.GetGoogleTimeZoneByLotus(lotusTimeZone[0], lotusRepIstances[0]);
                foreach (DateTime d in lotusRepIstances)
                    InstDates.Add(TimeZoneHelper.ConvertZone(d, null, googleTimeZone, true, "Inst date"));
            }

            // Passing false means an "A" notice always becomes Accepted here, never Tentative.
            NoticeType = GetNoticeType(doc, false);

            // Read with the required flag set, and index [0] takes only the first value.
            string userWithoutPab = LotusHelper.GetItemValue<string>(doc, "Principal", true)[0];

            if (string.IsNullOrEmpty(userWithoutPab))
                throw new AldemexException(Lang.Log_AslFieldParticipantEmpty, null);

            // The attendee is resolved in this order: the abbreviated Notes name of the
            // address-book entry found by FullName, then its lowercased email, then the raw
            // Principal value. An abbreviated name such as "x@y/Org" is cut at "@" to "x".
            string pabUser = LotusHelper.FindPabUser(userWithoutPab, "FullName", settings);

            if (!string.IsNullOrEmpty(pabUser))
            {
                MailAddress userEmail;
                NotesName userName;
                LotusHelper.GetEmailOrNotesName(pabUser, out userEmail, out userName);
                if (userName != null)
                {
                    Attendee = userName.Abbreviated;
                    if (String.IsNullOrEmpty(Attendee))
                        throw new AldemexException(Lang.Log_AslAbbrNameEmpty + userWithoutPab, null);
                    else if (Attendee.Contains("@")) //CN may contain email address
                        Attendee = Attendee.Substring(0, Attendee.IndexOf("@"));
                }
                else if (userEmail != null)
                    Attendee = userEmail.Address.ToLower();
            }
            // Covers a failed lookup, and also an entry that yields neither a name nor an email.
            if (string.IsNullOrEmpty(Attendee))
                Attendee = userWithoutPab;

            LastModified = doc.LastModified;
            Unid = doc.UniversalID;

            var itemSeq = LotusHelper.GetItemValue<double>(doc, "SequenceNum", false);
            // The number is stored as a double, so the cast truncates it, for example 3.0 to 3. A
            // missing item leaves SeqNum at 0.
            if (itemSeq != null && itemSeq.Count > 0)
                SeqNum = (int)itemSeq[0];
        }

        /// <summary>
        /// Gets the notice type from its document.
        /// </summary>
        /// <param name="doc">Lotus notice document</param>
        /// <param name="isDbOwner">Is this notice in the database of chair or attendee?</param>
        /// <returns>Notice type</returns>
        internal static NoticeType GetNoticeType(NotesDocument doc, bool isDbOwner)
        {
            // Any code other than C, R, A or P, including a missing one, stays Invited. "P"
            // becomes Tentative whatever isDbOwner is.
            NoticeType res = NoticeType.Invited;

            string lotusNoticeType = LotusHelper.GetItemValue<string>(doc, "NoticeType", true)[0];
            if (lotusNoticeType == "C" ||
                lotusNoticeType == "R")
            {
                res = NoticeType.Declined;
            }
            else if (lotusNoticeType == "A")
            {
                if (isDbOwner)
                {
                    // Tentative needs both items, with BookFreeTime "1" and $BusyPriority "2". If
                    // either is missing or differs, the result is Accepted.
                    var bookFreeTime = LotusHelper.GetItemValue<string>(doc, "BookFreeTime", false);
                    var busyPriority = LotusHelper.GetItemValue<string>(doc, "$BusyPriority", false);
                    if (bookFreeTime != null && bookFreeTime.Count >= 1 && bookFreeTime[0] == "1" &&
                        busyPriority != null && busyPriority.Count >= 1 && busyPriority[0] == "2")
                        res = NoticeType.Tentative;
                    else
                        res = NoticeType.Accepted;
                }
                else
                    res = NoticeType.Accepted;
            }
            else if (lotusNoticeType == "P")
                res = NoticeType.Tentative;
            return res;
        }
    }
}
