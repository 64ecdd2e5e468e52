/*
 * Copies one notebook entry onto its counterpart and counts the update by target side. Sync runs a
 * NotebookUpdater visitor over the source and then has the destination save itself. It then logs
 * the change and increments the ProgressInfo counter that matches the destination's DocType.
 * DatesEqual gives subclasses a tolerance for comparing sync times.
 */
namespace ValbeRix.Notebook
{
    using System;

    using log4net;

    internal class BaseNbSyncManager
    {
        #region Static Fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(BaseNbSyncManager));

        private static readonly ILog _logStat = LogManager.GetLogger("NotebookStat");

        #endregion

        #region Fields

        protected readonly NotebookIndex _index;

        protected readonly Settings _settings;

        private readonly ProgressInfo _notebookInfo;
        #endregion

        #region Constructors and Destructors

        public BaseNbSyncManager(NotebookIndex index, Settings settings, ProgressInfo notebookInfo)
        {
            _index = index;
            _settings = settings;
            _notebookInfo = notebookInfo;
        }

        #endregion

        #region Public Methods and Operators

        public virtual void Sync(BaseNbEntry src, BaseNbEntry dest)
        {
            var google = src as GoogleNbEntry;
            // Google sources fetch their content before being visited, so the updater copies the
            // fetched data.
            if (google != null) google.RetrieveGoogleContent(false);
            // update dest from src
            var visitor = new NotebookUpdater(dest);
            src.Accept(visitor);
            // Update runs after the whole visit, so the destination is saved once with every part
            // already copied.
            dest.Update();
            _logStat.InfoFormat(Lang.Log_BaseContSyncManUpdated, dest.DocType, BaseNbAddRemMgr.GetNbEntryInfo(dest));
            // A destination of any other DocType only logs a warning with the source Unid, and no
            // counter changes.
            if (dest.DocType == DocType.Google) _notebookInfo.UpdatedToGoogle++;
            else if (dest.DocType == DocType.Lotus) _notebookInfo.UpdatedToLotus++;
            else _log.WarnFormat(Lang.Log_BaseContSyncManUndefDocType, src.Unid);
        }

        #endregion

        #region Methods

        protected internal static bool DatesEqual(DateTime dt1, DateTime dt2)
        {
            // The result is false only when dt1 is more than 5 seconds later than dt2. For
            // example, dt1 12:00:06 against dt2 12:00:00 gives 6s, which is false. A dt1 earlier
            // than dt2 by any amount gives a negative span, which is true.
            return (dt1 - dt2) <= new TimeSpan(0, 0, 5);
        }

        #endregion
    }
}
