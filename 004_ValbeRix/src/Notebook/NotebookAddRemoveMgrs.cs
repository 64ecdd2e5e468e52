/*
 * Adds and removes notebook entries on each side of the sync. The Google manager builds a Drive
 * file from a Lotus entry: a visitor sets the title and each mapped folder becomes a parent. The
 * file is created in the first folder and its content uploaded. The file is then registered in the
 * shared entry dictionary and the index, with a sync time and a pair. The Lotus manager builds a
 * Notes document from a Google entry, stores the Google ID, saves it and records it the same way.
 * Removal goes through the base and is counted, except that the Google manager skips entries it
 * can't edit.
 */
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using ValbeRix.Domino;
namespace ValbeRix.Notebook
{
    using System.Collections.Generic;

    using log4net;
    using File = global::Google.Apis.Drive.v2.Data.File;
    internal class GoogleNotebookAddRemMgr : BaseNbAddRemMgr
    {
        #region Static Fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleNotebookAddRemMgr));

        private static readonly ILog _logStat = LogManager.GetLogger("NotebookStat");

        #endregion

        #region Fields

        private readonly ProgressInfo _nbInfo;
        private readonly DriveService _driveService;
        private readonly FoldersEngine _foldersEngine;
        /// <summary>
        /// Shared with the caller and keyed by Drive ID. Dictionary.Add throws if an ID is already
        /// present.
        /// </summary>
        private readonly Dictionary<string, GoogleNbEntry> _allGoogleDocs;
        #endregion

        #region Constructors and Destructors

        public GoogleNotebookAddRemMgr(
            NotebookIndex index, Settings settings, ProgressInfo nbInfo, DriveService driveService, FoldersEngine foldersEngine, Dictionary<string, GoogleNbEntry> allGoogleDocs)
            : base(index, settings)
        {
            _nbInfo = nbInfo;
            _driveService = driveService;
            _foldersEngine = foldersEngine;
            _allGoogleDocs = allGoogleDocs;
        }

        #endregion

        #region Public Methods and Operators

        public override void Add(BaseNbEntry lotusDoc)
        {
            // Create
            var googleEntry = new File();
            var visitor = new GoogleNotebookCreator(googleEntry, _foldersEngine);
            lotusDoc.Accept(visitor);
            // The Lotus entry's folder names are mapped to Drive folders. At least one is
            // required, because folders[0] is used below.
            List<NotebookFolder> folders = _foldersEngine.GetFolders(lotusDoc.Folders.Folders);
            if (googleEntry.Parents == null) googleEntry.Parents = new List<ParentReference>();
            // Every mapped folder becomes a parent, so the file is listed in each of them.
            for (int i = 0; i < folders.Count; i++) googleEntry.Parents.Add(new ParentReference { Id = folders[i].Id });
            // The returned file replaces the local one so later steps use its server Id.
            googleEntry = folders[0].CreateDocument(googleEntry);
            var googleFolders = new GoogleNbEntryFolders(googleEntry, _foldersEngine, _index, null);
            // Content is uploaded after creation. Its result is kept, so the stored ModifiedDate
            // reflects the upload.
            googleEntry = _foldersEngine.UpdateContent(googleEntry, lotusDoc.Content.ContentType, lotusDoc.Content.Content);

            _allGoogleDocs.Add(googleEntry.Id, new GoogleNbEntry(googleEntry, _index, _settings, _foldersEngine, _driveService, false));
            _index.ReplaceGoogleSyncTime(
                googleEntry.Id, googleEntry.ModifiedDate.HasValue ? googleEntry.ModifiedDate.Value : System.DateTime.MinValue, true);
            // The pair is tagged with the type of the entry copied from. The Lotus manager passes
            // DocType.Google for the reverse direction.
            _index.AddPair(googleEntry.Id, lotusDoc.Unid, DocType.Lotus);
            _logStat.InfoFormat(Lang.Log_GoogleContAddRemAdded, BaseNbAddRemMgr.GetNbEntryInfo(lotusDoc));
            _nbInfo.GoogleNew++;
        }

        public override void Remove(BaseNbEntry doc)
        {
            var googleEntry = (GoogleNbEntry)doc;
            // A non-editable entry is only logged as a warning, leaving the index, the entry and
            // the counters unchanged.
            if (!googleEntry.IsDocumentEditable)
            {
                // Not editable - skip
                _log.WarnFormat("Can't delete since is not editable: {0}", googleEntry.Title.Title);
                return;
            }

            base.Remove(googleEntry);
            _logStat.InfoFormat(Lang.Log_GoogleContAddRemFromGoogle, BaseNbAddRemMgr.GetNbEntryInfo(googleEntry));
            _nbInfo.GoogleDel++;
        }

        #endregion
    }

    internal class LotusNbAddRemMgr : BaseNbAddRemMgr
    {
        #region Static Fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusNbAddRemMgr));

        private static readonly ILog _logStat = LogManager.GetLogger("NotebookStat");

        #endregion

        #region Fields

        private readonly NotesDatabase _db;

        private readonly ProgressInfo _nbInfo;

        /// <summary>
        /// UNID list shared with the caller. Add appends each new document to it.
        /// </summary>
        private List<string> _allLotusDocs;

        #endregion

        #region Constructors and Destructors

        public LotusNbAddRemMgr(
            NotebookIndex index, Settings settings, NotesDatabase db, ProgressInfo nbInfo, List<string> allLotusDocs)
            : base(index, settings)
        {
            _db = db;
            _nbInfo = nbInfo;
            _allLotusDocs = allLotusDocs;
        }

        #endregion

        #region Public Methods and Operators

        public override void Add(BaseNbEntry googleDoc)
        {
            // Create
            using (NotesDocument lotusDoc = _db.CreateDocument())
            {
                var visitor = new LotusNotebookCreator(lotusDoc, _db, true, _index);
                googleDoc.Accept(visitor);
                // The Google ID is written before Save, so it is stored with the new document.
                LotusHelper.SaveGoogleIdToLotus(_settings, lotusDoc, googleDoc.Id, "");
                // Save(true, false, true) forces the save, does not make a response document and
                // marks the document read.
                lotusDoc.Save(true, false, true);
                _allLotusDocs.Add(lotusDoc.UniversalID);
                // UniversalID and LastModified are read after Save, so they reflect the stored
                // document.
                _index.ReplaceLotusSyncTime(lotusDoc.UniversalID, lotusDoc.LastModified, true);
                _index.AddPair(googleDoc.Id, lotusDoc.UniversalID, DocType.Google);
                _logStat.InfoFormat(Lang.Log_LotusContAddRemAdded, BaseNbAddRemMgr.GetNbEntryInfo(googleDoc));
                _nbInfo.LotusNew++;
            }
        }

        public override void Remove(BaseNbEntry doc)
        {
            base.Remove(doc);
            _logStat.InfoFormat(Lang.Log_LotusContAddRemFromLotus, BaseNbAddRemMgr.GetNbEntryInfo(doc));
            _nbInfo.LotusDel++;
        }

        #endregion
    }
}
