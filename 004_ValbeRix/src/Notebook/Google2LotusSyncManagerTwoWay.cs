/*
 * Two-way sync that picks the newer entry by comparing each side's ModifiedTime with that side's
 * recorded sync time, then calls base Sync with the newer entry first and the older second.
 * Ambiguous cases favour dest as newer. The editable entry is always placed second, and if neither
 * entry is editable only a warning is logged.
 */
using System;

namespace ValbeRix.Notebook
{
    internal class Google2LotusSyncManagerTwoWay : BaseNbSyncManager
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(Google2LotusSyncManagerTwoWay));

        public Google2LotusSyncManagerTwoWay(NotebookIndex index, Settings settings, ProgressInfo notebookInfo)
            : base(index, settings, notebookInfo) { }

        public override void Sync(BaseNbEntry src, BaseNbEntry dest)
        {
            BaseNbEntry newEntry, oldEntry;

            // A side with no recorded sync time gets DateTime.MinValue, so nearly any modification
            // time counts as after it.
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

            // Src wins only if dest predates its side's sync time and src postdates its own; with
            // both sync times at 10:00, src at 11:00 and dest at 09:00 makes src newer, but dest
            // at 10:30 makes dest newer.
            if (dest.ModifiedTime < destRecent && src.ModifiedTime > srcRecent)
            {
                oldEntry = dest;
                newEntry = src;
            }
            else
            {
                oldEntry = src;
                newEntry = dest;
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
