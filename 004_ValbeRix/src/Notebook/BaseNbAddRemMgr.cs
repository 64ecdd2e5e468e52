/*
 * Abstract base for the managers that add or remove a notebook entry on one side of a sync and
 * keep the shared NotebookIndex in step. Subclasses supply Add. Remove first deletes the entry
 * itself and then drops its key from the index. The static helper turns an entry into a title for
 * logging, and uses a placeholder when the title can't be read.
 */
namespace ValbeRix.Notebook
{
    using log4net;

    internal abstract class BaseNbAddRemMgr
    {
        #region Static Fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(BaseNbAddRemMgr));

        #endregion

        #region Fields

        protected NotebookIndex _index;
        protected Settings _settings;

        #endregion

        #region Constructors and Destructors

        protected BaseNbAddRemMgr(NotebookIndex index, Settings settings)
        {
            _index = index;
            _settings = settings;
        }

        #endregion

        #region Public Methods and Operators

        public abstract void Add(BaseNbEntry doc);

        public virtual void Remove(BaseNbEntry doc)
        {
            // The entry is removed before its index key, so the index still holds the key if the
            // entry's own Remove throws.
            doc.Remove();
            RemoveFromIndex(doc);
        }

        #endregion

        #region Methods

        private void RemoveFromIndex(BaseNbEntry doc)
        {
            // Id takes precedence over Unid, so an entry with both loses only its Id key. An entry
            // with neither leaves the index untouched.
            if (!string.IsNullOrEmpty(doc.Id)) _index.RemoveId(doc.Id);
            else if (!string.IsNullOrEmpty(doc.Unid)) _index.RemoveUnid(doc.Unid);
        }

        public static object GetNbEntryInfo(BaseNbEntry doc)
        {
            // The placeholder is returned when reading doc.Title or its Title throws. The failure
            // is logged as a warning and never passed on.
            string nbInfo = "-no title-";
            try
            {
                nbInfo = doc.Title.Title;
            }
            catch (System.Exception e)
            {
                _log.WarnFormat(Lang.Log_BaseNbAddRemMgrCantGetNbInfo, e.Message);
            }

            return nbInfo;
        }

        #endregion
    }
}
