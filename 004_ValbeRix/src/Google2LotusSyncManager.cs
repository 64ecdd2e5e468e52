using log4net;

namespace ValbeRix {
    internal class Google2LotusSyncManager : BaseSyncManager {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Google2LotusSyncManager));

        public Google2LotusSyncManager(DocumentsIndex index, ProgressInfo info, BaseAddRemoveManager googleAddRemMgr) : base(index, info, googleAddRemMgr) {
        }

        //b/c the default sync manager does update-if-older, we need to
        //override that behavior
        public override void Sync(BaseDocument dest, BaseDocument src) {
            // No modified-time check here, unlike the if-older manager; a new policy is built for
            // each destination before delegating to base.Sync.
            _policy = new BaseUpdatePolicy(dest);
            base.Sync(dest, src);
        }
    }
}
