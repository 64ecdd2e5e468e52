/*
 * Holds the participants of an event (a chair, users keyed by string, and an invitee flag) and
 * compares two such sets. CompareTo is an equality test: it returns 0 for a match and 1 for any
 * difference, never -1.
 */
using System;
using System.Collections.Generic;
using ValbeRix.Domino;
using ValbeRix.Calendar;

namespace ValbeRix {
    /// <summary>
    /// To manage Lotus and Google documents participants
    /// </summary>
    internal class BaseDocumentParticipants : BaseVisitable, IComparable<BaseDocumentParticipants> {

        protected BaseParticipant _chair;
        internal BaseParticipant Chair {
            set {
                _chair = value;
            }
            get {
                return _chair;
            }
        }
        /// <summary>
        /// CompareTo pairs users across the two objects by this key.
        /// </summary>
        protected Dictionary<String, BaseParticipant> _users = new Dictionary<String, BaseParticipant>();
        internal Dictionary<String, BaseParticipant> Users {
            set {
                _users = value;
            }
            get {
                return _users;
            }
        }

        protected bool _isEventInvitee = false;
        public bool IsEventInvitee {
            set {
                _isEventInvitee = value;
            }
            get {
                return _isEventInvitee;
            }
        }

        public BaseDocumentParticipants(BaseVisitable parent) {
            _parent = parent;
        }

        internal override void Accept(BaseVisitor visitor) {
            visitor.Visit(this);
        }

        internal virtual void Clear() {
        }

        #region IComparable<BaseDocumentParticipants> implementation
        /// <summary>
        /// Chair emails are compared only when both sides have a chair, so a chair on just one side
        /// does not count as a difference. Next, the user counts and _canSync must match, and every
        /// user key must exist on the other side with a user that compares equal.
        /// </summary>
        public int CompareTo(BaseDocumentParticipants other) {
            if(_chair != null      && other._chair != null && _chair.Email != other._chair.Email) return 1;
            else if (_users.Count  != other._users.Count   || _canSync != other._canSync) return 1;
            else {
                foreach (KeyValuePair<String, BaseParticipant> kv in _users) {
                    if (!other._users.ContainsKey(kv.Key) || kv.Value.CompareTo(other._users[kv.Key]) != 0) return 1;
                }
            }
            return 0;
        }
        #endregion
    }
}
