/*
 * Calls base Sync with the Lotus entry first only when Google is editable and either older than
 * Lotus or has a ModifiedTime equal to its LastSyncTime per DatesEqual.
 */
namespace ValbeRix.Notebook
{
    internal class Lotus2GoogleIfOlderSyncManager : BaseNbSyncManager
    {
        public Lotus2GoogleIfOlderSyncManager(NotebookIndex index, Settings settings, ProgressInfo notebookInfo)
            : base(index, settings, notebookInfo) { }

        public override void Sync(BaseNbEntry lotusDoc, BaseNbEntry googleDoc)
        {
            if ((googleDoc.ModifiedTime < lotusDoc.ModifiedTime || DatesEqual(googleDoc.ModifiedTime, googleDoc.LastSyncTime)) && googleDoc.IsDocumentEditable)
                base.Sync(lotusDoc, googleDoc);
        }
    }
}
