/*
 * Two-way sync step that decides which of a paired pair of documents is the source and which is
 * the target, then hands them to the base sync with a fresh update policy. The choice compares
 * each document's modified time with the last finish-sync time stored on its main calendar, looked
 * up in the shared GoogleCalendars, for that document's own side.
 */
using System;
using log4net;

namespace ValbeRix
{
    class Lotus2GoogleSyncManagerTwoWay : BaseSyncManager
    {
        private GoogleCalendars _calendars;
        private static readonly ILog _log = LogManager.GetLogger(typeof(Google2LotusSyncManager));

        public Lotus2GoogleSyncManagerTwoWay(DocumentsIndex index, ProgressInfo info, GoogleCalendars calendars, BaseAddRemoveManager googleAddRemMgr)
            : base(index, info, googleAddRemMgr)
        {
            _calendars = calendars;
        }

        public override void Sync(BaseDocument dest, BaseDocument src)
        {
            BaseDocument sourceDoc;
            BaseDocument destDoc;

            DateTime destLotusFinishSyncT = _calendars.GetCalById(dest.Calendars.MainCalendarId).SyncTimeLotusFinish;
            DateTime destGoogleFinishSyncT = _calendars.GetCalById(dest.Calendars.MainCalendarId).SyncTimeGoogleFinish;

            DateTime srcLotusFinishSyncT = _calendars.GetCalById(src.Calendars.MainCalendarId).SyncTimeLotusFinish;
            DateTime srcGoogleFinishSyncT = _calendars.GetCalById(src.Calendars.MainCalendarId).SyncTimeGoogleFinish;

            DateTime srcFinishSyncT;
            DateTime destFinishSyncT;

            // The src time is taken for src's own system and the dest time for the other system;
            // e.g. a Lotus src uses its calendar's Lotus finish time while dest uses its
            // calendar's Google finish time.
            if (src.DocType == DocType.Lotus)
            {
                srcFinishSyncT = srcLotusFinishSyncT;
                destFinishSyncT = destGoogleFinishSyncT;
            }
            else
            {
                srcFinishSyncT = srcGoogleFinishSyncT;
                destFinishSyncT = destLotusFinishSyncT;

            }

            // src becomes the source only when dest is unchanged since its last sync and src
            // changed after its own; every other case, including both changed, makes dest the
            // source.
            if (dest.ModifiedTime < destFinishSyncT
                && src.ModifiedTime > srcFinishSyncT)
            {
                sourceDoc = src;
                destDoc = dest;
            }
            else
            {
                // When ChangeGoogleCalendar returns true the pair is not synced any further in
                // this call.
                if (ChangeGoogleCalendar(dest, src))
                    return;
                sourceDoc = dest;
                destDoc = src;
            }
      

            // _policy is a base-class field; it must be set before base.Sync and is built from the
            // document passed first to it.
            _policy = new BaseUpdatePolicy(destDoc);
            base.Sync(destDoc, sourceDoc);
        }
   }
}
