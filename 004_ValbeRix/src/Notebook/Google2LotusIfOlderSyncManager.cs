/*
 * Calls base Sync with the Google entry first only when Lotus is editable and either older than
 * Google or has a ModifiedTime equal to its LastSyncTime per DatesEqual.
 */
namespace ValbeRix.Notebook
{
    internal class Google2LotusIfOlderSyncManager : BaseNbSyncManager
    {
        public Google2LotusIfOlderSyncManager(NotebookIndex index, Settings settings, ProgressInfo notebookInfo)
            : base(index, settings, notebookInfo) { }

        public override void Sync(BaseNbEntry lotusDoc, BaseNbEntry googleDoc)
        {
            if ((lotusDoc.ModifiedTime < googleDoc.ModifiedTime || DatesEqual(lotusDoc.ModifiedTime, lotusDoc.LastSyncTime))
                    && lotusDoc.IsDocumentEditable)
                base.Sync(googleDoc, lotusDoc);
        }
    }
}
