/*
 * Holds one meeting participant's address, display name, response status and relation. It also
 * translates response statuses between Google Calendar attendee strings and the NoticeType enum.
 */
using System;
using ValbeRix.Calendar.Google.Utils;
using ValbeRix.Lotus.Notes.Run;
using ValbeRix.Calendar.Google.Run.Calendar.Change;

namespace ValbeRix {
    internal class BaseParticipant : IComparable<BaseParticipant> {
        public string Email;
        public string Name;
        /// <summary>
        /// Matches case-insensitively, under the current culture, against each status's attribute
        /// text. Null, empty or unrecognised text, including needsAction, maps to Invited.
        /// </summary>
        internal static NoticeType FromGoogleStatus(string googleStatus) {
            if (!string.IsNullOrEmpty(googleStatus)) {
                if (googleStatus.Equals(GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventAttendeeStatus.accepted), StringComparison.CurrentCultureIgnoreCase))
                    return NoticeType.Accepted;
                if (googleStatus.Equals(GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventAttendeeStatus.declined), StringComparison.CurrentCultureIgnoreCase))
                    return NoticeType.Declined;
                if (googleStatus.Equals(GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventAttendeeStatus.tentative), StringComparison.CurrentCultureIgnoreCase))
                    return NoticeType.Tentative;

            }
            return NoticeType.Invited;
        }

        /// <summary>
        /// Invited and any unlisted value map to needsAction, so needsAction round-trips through
        /// Invited and back.
        /// </summary>
        internal static GoogleCalendarHelper.EventAttendeeStatus ToGoogleStatus(NoticeType status) {
            switch (status) {
                case NoticeType.Accepted: return GoogleCalendarHelper.EventAttendeeStatus.accepted;
                case NoticeType.Declined: return GoogleCalendarHelper.EventAttendeeStatus.declined;
                case NoticeType.Tentative: return GoogleCalendarHelper.EventAttendeeStatus.tentative;
                default: return GoogleCalendarHelper.EventAttendeeStatus.needsAction;
            }
            
        }

        public NoticeType NoticeType = NoticeType.Invited;
        public bool IsLotusAddress, IsValidEmail;
        public GoogleCalendarHelper.EventUserReleation Rel;

        public BaseParticipant(string email, string name,
            NoticeType noticeType, bool isLotusAddress,
            bool isValidEmail, GoogleCalendarHelper.EventUserReleation rel) {

            this.Email = LotusHelper.RemoveUnnecessartDots(email);
            this.Name = name;
            this.NoticeType = noticeType;
            // Неизвестные юзеры делаются фейковыми
            if (email.EndsWith("fake.company.com")) {
                this.IsLotusAddress = true;
                IsValidEmail = false;
            }
            else {
                this.IsLotusAddress = isLotusAddress;
                this.IsValidEmail = isValidEmail;
            }
            this.Rel = rel;
        }

        #region IComparable<BaseParticipant> Members
        /// <summary>
        /// Compare two participants
        /// </summary>
        /// <param name="other">Participant for comparison</param>
        /// <returns>0 - if equels </returns>
        public int CompareTo(BaseParticipant other) {
            // Returns 0 only when email, name and notice type are all equal, comparing strings
            // ordinally. IsLotusAddress, IsValidEmail and Rel are ignored. It never returns a
            // negative value, so it works as an equality test rather than an ordering.
            if (Email != other.Email || Name != other.Name || NoticeType != other.NoticeType)
                return 1;
            return 0;
        }

        #endregion
    }
}
