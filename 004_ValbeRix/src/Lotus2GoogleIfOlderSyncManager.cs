/*
 * Copies the second argument's content into the first (the Google document) only when that
 * document is the older one. The copy happens when its modified time is before the other's, or
 * when it has not been modified since its last sync. Otherwise nothing happens. A true result from
 * ChangeGoogleCalendar also ends the call before any copy.
 */
using ValbeRix.Calendar.Google;
using log4net;

namespace ValbeRix
{
    internal class Lotus2GoogleIfOlderSyncManager : BaseSyncManager
    {
        private GoogleCalendars _calendars;
        private static readonly ILog _log;

        static Lotus2GoogleIfOlderSyncManager()
        {
            _log = LogManager.GetLogger(typeof(Lotus2GoogleIfOlderSyncManager));
        }

        public Lotus2GoogleIfOlderSyncManager(DocumentsIndex index, ProgressInfo info, GoogleCalendars calendars, BaseAddRemoveManager googleAddRemMgr)
            : base(index, info, googleAddRemMgr)
        {
            _calendars = calendars;
        }

        public override void Sync(BaseDocument destLotus, BaseDocument srcGoogle)
        {
            // Example: Google modified 09:00 and Lotus 10:00 takes this branch, and so does Google
            // with modified time equal to last sync time.
            if (srcGoogle.ModifiedTime < destLotus.ModifiedTime
                || DatesEqual(srcGoogle.ModifiedTime, srcGoogle.LastSyncTime))  
            {
                if (ChangeGoogleCalendar(destLotus, srcGoogle)) return;
                // The policy is built from srcGoogle because it is passed first to base.Sync and
                // receives the changes.
                _policy = new BaseUpdatePolicy(srcGoogle);
                base.Sync(srcGoogle, destLotus);
            }
        }
    }
}
