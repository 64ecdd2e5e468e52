using System;
using System.Globalization;
using log4net;
using ValbeRix.Domino;

namespace ValbeRix
{
    /// <summary>
    /// The lock that keeps other users and machines out of a Notes database's index while one of
    /// them syncs: a profile document of the database, one per Google account, naming the holder
    /// (Notes user and machine) and when the holder last renewed it.
    /// </summary>
    public partial class BaseIndex
    {
        private static readonly ILog _lockLog = LogManager.GetLogger(typeof(BaseIndex));

        internal const string LockForm = "AldeMexIndexLock";
        internal const string LockHolderItem = "LockHolder";
        internal const string LockTimeItem = "LockTime";

        /// <summary>A lock not renewed for this long is taken as left behind.</summary>
        internal static readonly TimeSpan LockTimeout = TimeSpan.FromMinutes(30);

        /// <summary>A lock of our own is written again only when it is older than this.</summary>
        private static readonly TimeSpan LockRenewal = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Takes or renews the lock of the index of the calendar (<paramref name="isCalendar"/>),
        /// or of the other parts' index, in the database. Throws IndexLockedException while another
        /// holder's lock is fresh.
        /// </summary>
        internal static void LockIndex(NotesDatabase db, Settings settings, bool isCalendar = true)
        {
            if (db == null)
                return;
            string me = LockHolder(settings);
            using (NotesDocument lockDoc = db.GetProfileDocument(LockForm, LockKey(settings, isCalendar)))
            {
                string holder;
                DateTime time;
                ReadLock(lockDoc, out holder, out time);
                DateTime now = DateTime.UtcNow;
                bool fresh = now - time < LockTimeout;
                if (!string.IsNullOrEmpty(holder) && holder != me && fresh)
                {
                    _lockLog.WarnFormat("The index is locked by {0} since {1:u}.", holder, time);
                    throw new IndexLockedException();
                }
                if (holder == me && now - time < LockRenewal && now >= time)
                    return;
                LotusHelper.ReplaceItemValue(lockDoc, LockHolderItem, me);
                LotusHelper.ReplaceItemValue(lockDoc, LockTimeItem, now.ToString("o", CultureInfo.InvariantCulture));
                lockDoc.Save(true, false, true);
            }
        }

        /// <summary>Releases our own lock of the index; another holder's lock stays.</summary>
        internal static void UnlockIndex(NotesDatabase db, Settings settings, bool isCalendar = true)
        {
            ReleaseLock(db, settings, isCalendar, false);
        }

        /// <summary>Drops the lock whoever holds it (the user asked to reset a locked index).</summary>
        internal static void ResetIndexLock(NotesDatabase db, Settings settings, bool isCalendar = true)
        {
            ReleaseLock(db, settings, isCalendar, true);
        }

        private static void ReleaseLock(NotesDatabase db, Settings settings, bool isCalendar, bool anyHolder)
        {
            if (db == null)
                return;
            using (NotesDocument lockDoc = db.GetProfileDocument(LockForm, LockKey(settings, isCalendar)))
            {
                string holder;
                DateTime time;
                ReadLock(lockDoc, out holder, out time);
                if (string.IsNullOrEmpty(holder) || (!anyHolder && holder != LockHolder(settings)))
                    return;
                if (anyHolder)
                    _lockLog.InfoFormat("The index lock of {0} is reset.", holder);
                LotusHelper.ReplaceItemValue(lockDoc, LockHolderItem, "");
                LotusHelper.ReplaceItemValue(lockDoc, LockTimeItem, "");
                lockDoc.Save(true, false, true);
            }
        }

        private static void ReadLock(NotesDocument lockDoc, out string holder, out DateTime time)
        {
            holder = LotusHelper.GetItemValue<string>(lockDoc, LockHolderItem, true)[0];
            string stamp = LotusHelper.GetItemValue<string>(lockDoc, LockTimeItem, true)[0];
            if (!DateTime.TryParse(stamp, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
                time = DateTime.MinValue;
        }

        private static string LockKey(Settings settings, bool isCalendar)
        {
            return settings.GoogleAccount + (isCalendar ? "" : "|other");
        }

        /// <summary>Who we are: the Notes user and this machine.</summary>
        private static string LockHolder(Settings settings)
        {
            string user = settings.NotesUser;
            if (string.IsNullOrEmpty(user) && NotesSession.Current != null)
                user = NotesSession.Current.UserName;
            return (user ?? "") + " @ " + Environment.MachineName;
        }
    }
}
