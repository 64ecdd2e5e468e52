/*
 * Syncs a pair in one fixed direction. The arguments are passed to base.Sync in reverse order, so
 * src receives the content of dest. _policy is built from src first. A true result from
 * ChangeGoogleCalendar ends the call before any copy.
 */
using Google.Apis.Calendar.v3.Data;
using log4net;
using ValbeRix.Calendar.Google;

namespace ValbeRix
{
    internal class Lotus2GoogleSyncManager : BaseSyncManager
    {
        private GoogleCalendars _calendars;
        private static readonly ILog _log;

        static Lotus2GoogleSyncManager()
        {
            _log = LogManager.GetLogger(typeof(Lotus2GoogleSyncManager));
        }

        public Lotus2GoogleSyncManager(DocumentsIndex index, ProgressInfo info, GoogleCalendars calendars, BaseAddRemoveManager googleAddRemMgr)
            : base(index, info, googleAddRemMgr)
        {
            _calendars = calendars;
        }

        public override void Sync(BaseDocument dest, BaseDocument src)
        {
            if (ChangeGoogleCalendar(dest, src)) return;
            _policy = new BaseUpdatePolicy(src);
            base.Sync(src, dest);
        }
    }
}
