/*
 * Passes the Lotus entry first and the Google entry second to base Sync whenever the Google entry
 * is editable, regardless of timestamps.
 */
namespace ValbeRix.Notebook
{
    internal class Lotus2GoogleSyncManager : BaseNbSyncManager 
    {
        public Lotus2GoogleSyncManager(NotebookIndex index, Settings settings, ProgressInfo notebookInfo)
            :base(index, settings, notebookInfo) { }

        public override void Sync(BaseNbEntry lotusDoc, BaseNbEntry googleDoc)
        {
            if (googleDoc.IsDocumentEditable)
                base.Sync(lotusDoc, googleDoc);
        }
    }
}
