/*
 * Copies src into dest only when dest was modified before src, or when dest's modified time equals
 * its last sync time; otherwise the call leaves dest untouched.
 */
using log4net;

namespace ValbeRix {
    internal class Google2LotusIfOlderSyncManager : BaseSyncManager {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Google2LotusIfOlderSyncManager));

        public Google2LotusIfOlderSyncManager(DocumentsIndex index, ProgressInfo info, BaseAddRemoveManager googleAddRemMgr) : base(index, info, googleAddRemMgr) {
        }

        public override void Sync(BaseDocument dest, BaseDocument src) {
            // For example, dest modified at 9:00, src at 8:00 and dest last synced at 9:00 still
            // syncs through the second test.
            if (dest.ModifiedTime < src.ModifiedTime || DatesEqual(dest.ModifiedTime, dest.LastSyncTime))
            {
                // Replaces the inherited _policy with one built for dest before handing off to the
                // base sync.
                _policy = new BaseUpdatePolicy(dest);
                base.Sync(dest, src);
            }
        }
    }
}
