/*
 * Two-way sync that picks the newer entry by comparing each side's ModifiedTime with that side's
 * recorded sync time, then calls base Sync with the newer entry first and the older second.
 * Ambiguous cases favour src as newer. The editable entry is always placed second, and if neither
 * entry is editable only a warning is logged.
 */
using System;

namespace ValbeRix.Notebook
{
    internal class Lotus2GoogleSyncManagerTwoWay : BaseNbSyncManager
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(Lotus2GoogleSyncManagerTwoWay));

        public Lotus2GoogleSyncManagerTwoWay(NotebookIndex index, Settings settings, ProgressInfo notebookInfo)
            : base(index, settings, notebookInfo) { }

        public override void Sync(BaseNbEntry src, BaseNbEntry dest)
        {
            BaseNbEntry newEntry, oldEntry;

            // Missing sync times become DateTime.MinValue, so nearly every modification time
            // counts as later.
            DateTime lotusSyncTime = _index.SyncTimes.ContainsKey(DocType.Lotus) ? _index.SyncTimes[DocType.Lotus].Value : DateTime.MinValue;
            DateTime googleSyncTime = _index.SyncTimes.ContainsKey(DocType.Google) ? _index.SyncTimes[DocType.Google].Value : DateTime.MinValue;

            DateTime srcRecent, destRecent;

            if (src.DocType == DocType.Lotus)
            {
                srcRecent = lotusSyncTime;
                destRecent = googleSyncTime;
            }
            else
            {
                srcRecent = googleSyncTime;
                destRecent = lotusSyncTime;
            }

            // Dest is newer only if it postdates its side's sync time while src predates its own;
            // with both sync times at 10:00, dest at 11:00 and src at 09:00 pick dest, but src at
            // 10:30 falls back to src.
            if (dest.ModifiedTime > destRecent && src.ModifiedTime < srcRecent) // dest is modified
            {
                newEntry = dest;
                oldEntry = src;
            }
            else // src modified or no changes
            {
                newEntry = src;
                oldEntry = dest;
            }

            if (newEntry.IsDocumentEditable == false &&
                oldEntry.IsDocumentEditable == false)
            {
                _log.WarnFormat(Lang.Log_Google2LotusSyncManagerTwoWayNotEdit, oldEntry.DocType, BaseNbAddRemMgr.GetNbEntryInfo(newEntry));
            }
            else
            {
                if (oldEntry.IsDocumentEditable == false)
                {
                    BaseNbEntry temp = oldEntry;
                    oldEntry = newEntry;
                    newEntry = temp;
                }

                base.Sync(newEntry, oldEntry);
            }
        }
    }
}
