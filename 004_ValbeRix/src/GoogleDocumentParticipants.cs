/*
 * Fills the participant list of a Google event. The account's GetAttendees splits the event's
 * attendees, sets _isEventInvitee, and returns a map keyed by user key. Each entry in that map
 * becomes a BaseParticipant.
 */
using Google.Apis.Calendar.v3.Data;
using System.Collections.Generic;
using ValbeRix.Calendar.Google.Utils;
using log4net;

namespace ValbeRix
{
    internal class GoogleDocumentParticipants : BaseDocumentParticipants
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleDocumentNotification));

        internal GoogleDocumentParticipants(BaseVisitable parent, Event doc, Settings settings, string mainCalUid)
            : base(parent)
        {
            // Sync is turned off when the policy denies the user privilege, but the participant
            // list is still built below.
            if (!settings.Policy.PrivEnabled(settings.SyncGoogleParticipants, SettingsPolicy.PrivType.Users, false))
                _canSync = false;

            Dictionary<string, EventAttendee> organizers = null;
            var attendees = settings.GoogleAccount.GetAttendees(doc.Attendees, out _isEventInvitee, out organizers,
                                                                mainCalUid);

            foreach (var current in attendees)
            {
                var notice = NoticeType.None;
                var releation = current.Value.GetEventUserReleation();
                // Only attendees carry a reply status; organizers and any other relation keep
                // NoticeType.None.
                if (releation == GoogleCalendarHelper.EventUserReleation.Attendee)
                    notice = BaseParticipant.FromGoogleStatus(current.Value.ResponseStatus);

                _users.Add(current.Key,
                           new BaseParticipant(current.Key, current.Value.DisplayName, 
                           notice, false, true, current.Value.GetEventUserReleation()));
            }
        }

        /// <summary>
        /// Clear does nothing here, so the collected participants stay in place.
        /// </summary>
        internal override void Clear()
        {
        }
    }
}
