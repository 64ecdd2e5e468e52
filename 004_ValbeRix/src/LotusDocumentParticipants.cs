/*
 * Collects the attendees of a Lotus document into _users, keyed by e-mail. The presence of
 * PostedDate on the first child decides whether meeting attendee fields or mail addressing fields
 * are read. Each name is resolved through LotusHelper.GetParticipant, and the organizer is
 * detected from the results, with the chair used as a fallback. FixMailAddresses then rewrites
 * keys that are not valid addresses. For invitee events, ChangeLotusPrincipalToGoogle swaps the
 * database owner's Lotus entry for the Google calendar account.
 */
namespace ValbeRix
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Domino;
	using log4net;
	using ValbeRix.Calendar.Lotus.Sync;
	using ValbeRix.Calendar.Google.Utils;
	using System.Net.Mail;

    internal class LotusDocumentParticipants : BaseDocumentParticipants
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocumentNotification));
        private readonly NotesDocument _doc;
        private readonly Settings _settings;
        private readonly DocumentsIndex _index;

        public LotusDocumentParticipants(BaseVisitable parent, NotesDocument doc, List<NotesDocument> childs, 
            Settings settings, DocumentsIndex index,
            Dictionary<string, List<LotusNotice>> notices, List<DateTime> instanceDates)
            : base(parent)
        {
            _settings = settings;
            _index = index;
            // A disabled policy only sets _canSync to false; the users are still collected below.
            if (!settings.Policy.PrivEnabled(settings.SyncLnParticipants, SettingsPolicy.PrivType.Users, true))
                _canSync = false;

            #region Users

            _doc = doc;
            NotesDocument firstChild = childs != null && childs.Count > 0 ? childs[0] : _doc;
            // nuNames and iNames are parallel, so index _i pairs each name field with its
            // internet-address field.
            string[] nuNames = firstChild.HasItem("PostedDate") ?
                new string[] { "RequiredAttendees", "OptionalAttendees", "FYIAttendees" } :
                new string[] { "SendTo", "CopyTo", "BlindCopyTo" };
            string[] iNames = firstChild.HasItem("PostedDate") ?
                new string[] { "INetRequiredNames", "INetOptionalNames", "INetFYINames" } :
                new string[] { "InetSendTo", "InetCopyTo", "InetBlindCopyTo" };

            var _chairName = LotusHelper.GetChairName(doc);

            bool organizerFound = false;
            for (int _i = 0; _i < nuNames.Length; _i++)
            {
                var _vals = LotusHelper.GetItemValue<string>(firstChild, nuNames[_i], false);
                if (_vals != null)
                    for (int _k = 0; _k < _vals.Count; _k++)
                    {
                        if (!string.IsNullOrEmpty(_vals[_k]))
                        {
                            _vals[_k] = _vals[_k].Trim();
                            BaseParticipant user = null;
                            // A name that cannot be resolved is skipped, and an Invitees privacy
                            // mark is recorded for the parent's UNID; any exception is swallowed
                            // here.
                            try
                            {
                                LotusNotice notice;
                                user = LotusHelper.GetParticipant(_vals[_k], _k, firstChild, iNames[_i], notices, instanceDates, out notice, _chairName, index, settings);
                            }
                            catch
                            {
                                if (parent != null && parent is BaseDocument)
                                    index.AddPrivacyByUnid(((BaseDocument)parent).Unid, DocType.Google, PrivacyContentTypes.Invitees);
                            }
                            if (user != null)
                                if (!_users.ContainsKey(user.Email))
                                {
                                    _users.Add(user.Email, user);
                                    if (user.Rel == GoogleCalendarHelper.EventUserReleation.Organizer)
                                    {
                                        organizerFound = true;
                                        // An organizer other than the database owner (compared
                                        // case-insensitively) means the owner was invited.
                                        if (string.Compare(user.Name, index.DbOwner, true) != 0)
                                            _isEventInvitee = true;
                                    }
                                }
                        }
                    }
            }

            // Without an organizer among the attendees, the chair decides the invitee status, and
            // it replaces any existing entry with the same e-mail.
            if (!organizerFound)
            {
                var _chair = LotusHelper.GetLotusChair(firstChild, settings);
                if (_chair != null && string.Compare(_chair.Name, index.DbOwner, true) != 0)
                {
                    _isEventInvitee = true;
                    if (!_users.ContainsKey(_chair.Email))
                        _users.Add(_chair.Email, _chair);
                    else
                        _users[_chair.Email] = _chair;
                }
            }

            FixMailAddresses();

            if (_isEventInvitee)
                ChangeLotusPrincipalToGoogle();

            #endregion
        }

        /// <summary>
        /// A key is invalid if MailAddress rejects it, if it has no "@", if its domain (after the
        /// last "@") has no dot, or if its local part contains a bad symbol. For example, "x@y"
        /// fails the dot check. Invalid keys are cleaned, given "@" plus the internet domain, and
        /// lowercased; for each new address the first participant wins.
        /// </summary>
        private void FixMailAddresses()
        {
            var _fixedUsers = new Dictionary<string, BaseParticipant>();
            foreach (var _u in _users)
            {
                bool addrError = false;
                try
                {
                    var _mAddr = new System.Net.Mail.MailAddress(_u.Key);
                }
                catch (Exception)
                {
                    addrError = true;
                }

                if (!addrError)
                {
                    if (!_u.Key.Contains("@"))
                        addrError = true;
                    else
                    {
                        var atIndex = _u.Key.LastIndexOf("@");
                        string username = _u.Key.Substring(0, atIndex);
                        string doamin = _u.Key.Substring(atIndex + 1);
                        if (!doamin.Contains("."))
                            addrError = true;
                        else if (LotusHelper.ContainsBadSymbol(username))
                            addrError = true;
                    }
                }

                if (addrError)
                {
                    string newAddr = LotusHelper.ReplaceBadSymbols(_u.Key);

                    string internet = LotusHelper.GetInternetDomain();
                    if (string.IsNullOrEmpty(internet))
                        internet = "test.com";  // ugly cheat only for validity check
                    newAddr = (newAddr + "@" + internet).ToLower();
                    
                    if (!_fixedUsers.ContainsKey(newAddr))
                        _fixedUsers.Add(newAddr, _u.Value);
                }
            }

            foreach (var _u in _fixedUsers)
            {
                // The old entry is found through the participant's Email, and the participant's
                // Email is then set to the new key.
                if (_users.ContainsKey(_u.Value.Email))
                {
                    _users.Remove(_u.Value.Email);
                }
                if (!_users.ContainsKey(_u.Key))
                {
                    _users.Add(_u.Key, _u.Value);
                    _users[_u.Key].Email = _u.Key;
                }
            }
        }

        /// <summary>
        /// Reads the Google calendar UID and name from the parent's calendars and looks for a
        /// Lotus-address entry whose name, taken before any "@", matches the database owner; if
        /// several match, the last one found is used. If the Google UID is not already a key, that
        /// entry is removed and the Google account is added as an accepted attendee. Nothing
        /// changes when no Google UID is known.
        /// </summary>
        private void ChangeLotusPrincipalToGoogle()
        {
            string toRemove = null;
            bool googleFound = false;
            string gmail = "";
            string gname = "";
            if (_parent != null && _parent is BaseDocument)
            {
                var _cals = ((BaseDocument)_parent).Calendars;
                gmail = _cals.GoogleCalUid;
                gname = _cals.GoogleCalName;
            }
            foreach (var _u in _users)
            {
                string name = _u.Value.Name;
                if (name.Contains("@"))
                    name = name.Substring(0, name.IndexOf("@"));
                if (_u.Value.IsLotusAddress && string.Compare(name, _index.DbOwner, true) == 0)
                    toRemove = _u.Key;

                if (!string.IsNullOrEmpty(gmail) && _u.Key == gmail)
                    googleFound = true;
            }
            if (!googleFound && !string.IsNullOrEmpty(gmail))
            {
                var _user = new BaseParticipant(gmail, gname, NoticeType.Accepted, false, true, GoogleCalendarHelper.EventUserReleation.Attendee);
                if (!string.IsNullOrEmpty(toRemove) && _users.ContainsKey(toRemove))
                    _users.Remove(toRemove);
                _users[_user.Email] = _user;
            }
        }

        internal override void Clear()
        {
        }
    }
}
