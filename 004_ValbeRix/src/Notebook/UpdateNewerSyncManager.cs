namespace ValbeRix.Notebook
{
    /// <summary>
    /// Two-way sync where the newer side wins: the Notes document when it was changed after the
    /// Drive file and since its last sync, or when only it was changed since the last sync;
    /// otherwise the Drive file. The losing side is written only when it is editable.
    /// </summary>
    internal class UpdateNewerSyncManager : BaseNbSyncManager
    {
        public UpdateNewerSyncManager(NotebookIndex index, Settings settings, ProgressInfo notebookInfo)
            : base(index, settings, notebookInfo) { }

        public override void Sync(BaseNbEntry lotusDoc, BaseNbEntry googleDoc)
        {
            bool lotusNewer = false;
            if (lotusDoc.ModifiedTime > googleDoc.ModifiedTime && !DatesEqual(lotusDoc.ModifiedTime, lotusDoc.LastSyncTime))
                lotusNewer = true;
            else if (lotusDoc.ModifiedTime < googleDoc.ModifiedTime && DatesEqual(googleDoc.ModifiedTime, googleDoc.LastSyncTime)
                && !DatesEqual(lotusDoc.ModifiedTime, lotusDoc.LastSyncTime))
                lotusNewer = true;

            if (lotusNewer)
            {
                if (googleDoc.IsDocumentEditable)
                    base.Sync(lotusDoc, googleDoc);
            }
            else if (lotusDoc.IsDocumentEditable)
                base.Sync(googleDoc, lotusDoc);
        }
    }
}
