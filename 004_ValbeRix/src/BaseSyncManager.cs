/*
 * Copies one document's parts into another and records the outcome. Sync runs a DocsUpdater
 * visitor over the source, filtered by the protected _policy, which the constructor leaves unset.
 * It then copies the time zone, saves the destination, logs it, lets the source mark itself
 * against the destination, and bumps the Google or Lotus counter. ChangeGoogleCalendar moves a
 * Google event to the Lotus document's main calendar by removing it and re-adding it through the
 * Google add/remove manager.
 */
using System;
using ValbeRix.Utils;
using log4net;
namespace ValbeRix
{
    internal class BaseSyncManager
    {
        protected BaseUpdatePolicy _policy;
        protected DocumentsIndex _index;
        private ProgressInfo _info;
        private BaseAddRemoveManager _googleAddRemMgr;
        private static readonly ILog _log = LogManager.GetLogger(typeof(BaseSyncManager));
        private static readonly ILog _logStat = LogManager.GetLogger("EventsStat");

        public BaseSyncManager(DocumentsIndex index, ProgressInfo info, BaseAddRemoveManager googleAddRemMgr)
        {
            _index = index;
            _info = info;
            _googleAddRemMgr = googleAddRemMgr;
        }

        public virtual void Sync(BaseDocument dest, BaseDocument src)
        {
            DocsUpdater du = new DocsUpdater(dest, _policy);
            src.Accept(du);
            // The time zone is copied outside the visitor, before Update, so the saved destination
            // carries the source's zone.
            dest.EventTimeZone = src.EventTimeZone;
            dest.Update();

            _logStat.InfoFormat(Lang.Log_BaseSyncManUpdated, dest.DocType, BaseAddRemoveManager.GetDocInfo(dest));

            src.UpdateAsSource(dest);
            if (dest.DocType == DocType.Google) _info.UpdatedToGoogle++;
            else if (dest.DocType == DocType.Lotus) _info.UpdatedToLotus++;
            else
                _log.WarnFormat(Lang.Log_BaseSyncManUndefDocType, src.Unid);
        }

        /// <summary>
        /// Returns false when the Lotus calendar is unknown or the IDs already match. Returns true
        /// when the event was moved, or when the target calendar is inactive or not editable, in
        /// which case nothing is changed.
        /// </summary>
        public bool ChangeGoogleCalendar(BaseDocument lotusDoc, BaseDocument googleDoc)
        {
            var cal = _googleAddRemMgr.GoogleCalendars.GetCalById(lotusDoc.Calendars.MainCalendarId);

            if (cal == null)
                return false;

            if (!cal.IsActiveCal || !cal.IsEditor) return true;
            if (googleDoc.Calendars.MainCalendarId != lotusDoc.Calendars.MainCalendarId)
            {
                _googleAddRemMgr.Remove(googleDoc);
                _googleAddRemMgr.Add(lotusDoc, lotusDoc.Calendars.MainCalendarId);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Times up to five seconds apart in UTC count as equal: 10:00:00 and 10:00:04 match,
        /// 10:00:00 and 10:00:06 do not.
        /// </summary>
        protected internal static bool DatesEqual(DateTime dt1, DateTime dt2)
        {
            return (dt1.ToUniversalTime() - dt2.ToUniversalTime()).Duration() <= new TimeSpan(0, 0, 5);
        }
    }
}
