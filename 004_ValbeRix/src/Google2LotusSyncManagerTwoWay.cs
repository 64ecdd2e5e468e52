/*
 * Decides which document of a Lotus/Google pair wins in a two-way sync, then hands the copy to the
 * base sync manager. Sync looks up the main calendar of each document and reads its Lotus and
 * Google finish-sync times, taking the time that matches each document's own side. When the source
 * is unchanged since its finish time but the destination changed after its own, the roles swap.
 * ChangeGoogleCalendar is asked first, and a true result ends the call. _policy is then built from
 * the receiving document before base.Sync runs.
 */
using System;
using ValbeRix.CommonTypes;
using ValbeRix.Calendar.Google;
using log4net;

namespace ValbeRix
{
    internal class Google2LotusSyncManagerTwoWay : BaseSyncManager
    {
        private GoogleCalendars _calendars;
        private static readonly ILog _log;

        static Google2LotusSyncManagerTwoWay()
        {
            _log = LogManager.GetLogger(typeof(Google2LotusSyncManager));
        }

        public Google2LotusSyncManagerTwoWay(DocumentsIndex index, ProgressInfo info, GoogleCalendars calendars, BaseAddRemoveManager googleAddRemMgr)
            : base(index, info, googleAddRemMgr)
        {
            _calendars = calendars;
        }

        public override void Sync(BaseDocument dest, BaseDocument src)
        {
            DateTime destLotusFinishSyncT = 
                _calendars.GetCalById(dest.Calendars.MainCalendarId).SyncTimeLotusFinish; 

            DateTime destGoogleFinishSyncT = 
                _calendars.GetCalById(dest.Calendars.MainCalendarId).SyncTimeGoogleFinish; 

            DateTime srcLotusFinishSyncT = 
                _calendars.GetCalById(src.Calendars.MainCalendarId).SyncTimeLotusFinish; 

            DateTime srcGoogleFinishSyncT = 
                _calendars.GetCalById(src.Calendars.MainCalendarId).SyncTimeGoogleFinish; 

            DateTime srcFinishSyncT, destFinishSyncT;
            // A Lotus source is paired with its Lotus finish time and the destination with its
            // Google finish time; any other source type takes the opposite pair.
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


            BaseDocument destDoc, sourceDoc;
            
            // Example: source modified 10:00 with finish 11:00, destination modified 12:00 with
            // finish 11:30, so the destination's edits are newer and flow back into the source.
            if ((src.ModifiedTime < srcFinishSyncT) 
                && (dest.ModifiedTime > destFinishSyncT))
            {
                if (ChangeGoogleCalendar(dest, src)) return;

                destDoc = src;
                sourceDoc = dest;

            }
            else
            {
                destDoc = dest;
                sourceDoc = src;
            }

            // The update policy is built from the document that receives the changes, which is
            // base.Sync's first argument.
            _policy = new BaseUpdatePolicy(destDoc);
            base.Sync(destDoc, sourceDoc);
        }
    }
}
