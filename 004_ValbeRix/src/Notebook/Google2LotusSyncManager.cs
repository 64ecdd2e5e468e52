/*
 * Passes the Google entry first and the Lotus entry second to base Sync whenever the Lotus entry
 * is editable, regardless of timestamps.
 */
namespace ValbeRix.Notebook
{
    internal class Google2LotusSyncManager : BaseNbSyncManager 
    {
        public Google2LotusSyncManager(NotebookIndex index, Settings settings, ProgressInfo notebookInfo)
            :base(index, settings, notebookInfo) { }

        public override void Sync(BaseNbEntry lotusDoc, BaseNbEntry googleDoc)
        {
            if (lotusDoc.IsDocumentEditable)
                base.Sync(googleDoc, lotusDoc);
        }
    }
}
