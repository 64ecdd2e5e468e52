/*
 * Routes each notebook change between a local Domino database and Google Drive to one of three
 * strategy objects chosen by the sync mode. Init must run first: it fills the Lotus and Google
 * add/remove managers and the sync manager, and every later method calls through them. Two-way
 * modes get real managers on both sides; one-way modes put an EmptyNbAddRemMgr on the side data is
 * copied from. Methods given a Lotus entry first reject disposed, invalid or deleted documents,
 * logging a capped number of warnings per dispose track.
 */
using System;
using System.Collections.Generic;
using log4net;
using ValbeRix;
using ValbeRix.Domino;

namespace ValbeRix.Notebook
{
    class NotebookSynchronizer
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(NotebookSynchronizer));
        private readonly NotebookIndex _index;
        private readonly ValbeRix.Domino.NotesDatabase _localDb;
        private readonly Settings _settings;
        private readonly ProgressInfo _nbInfo;
        private readonly NotebookEngine _notebookEngine;
        private readonly global::Google.Apis.Drive.v2.DriveService _docService;
        private readonly FoldersEngine _foldersEngine;
        private readonly List<string> _allLotusDocs;
        private readonly Dictionary<string, GoogleNbEntry> _allGoogleDocs;
        private BaseNbAddRemMgr _lotusManager;
        private BaseNbAddRemMgr _googleManager;
        private BaseNbSyncManager _syncManager;
        /// <summary>
        /// True only after Init, in a one-way mode with NbOneWayRestore also on.
        /// </summary>
        private bool _oneWayRestore;
        /// <summary>
        /// Invalid-document hits per DisposeTrack value; counts keep rising for the synchronizer's
        /// lifetime.
        /// </summary>
        private readonly Dictionary<string, int> _invalidDocCnt = new Dictionary<string, int>();
        private const int MaxInvalidDocsLog = 5;

        public NotebookSynchronizer(NotebookIndex index, ValbeRix.Domino.NotesDatabase localDb, Settings settings,
            ProgressInfo nbInfo,
            NotebookEngine notebookEngine, global::Google.Apis.Drive.v2.DriveService docService, FoldersEngine foldersEngine,
            List<string> allLotusDocs, Dictionary<string, GoogleNbEntry> allGoogleDocs)
        {
            _index = index;
            _localDb = localDb;
            _settings = settings;
            _nbInfo = nbInfo;
            _notebookEngine = notebookEngine;
            _docService = docService;
            _foldersEngine = foldersEngine;
            _allLotusDocs = allLotusDocs;
            _allGoogleDocs = allGoogleDocs;
        }

        /// <summary>
        /// Must run before any other method, since each one calls through the managers set here.
        /// </summary>
        internal void Init()
        {
            switch (_settings.NbSyncMode)
            {
                case SyncMode.TwoWaySelectNewer:
                    _lotusManager = new LotusNbAddRemMgr(_index, _settings, _localDb, _nbInfo, _allLotusDocs);
                    _googleManager = new GoogleNotebookAddRemMgr(_index, _settings, _nbInfo, _docService, _foldersEngine, _allGoogleDocs);
                    _syncManager = new UpdateNewerSyncManager(_index, _settings, _nbInfo);
                    break;
                case SyncMode.TwoWayGoogleToLotus:
                    _lotusManager = new LotusNbAddRemMgr(_index, _settings, _localDb, _nbInfo, _allLotusDocs);
                    _googleManager = new GoogleNotebookAddRemMgr(_index, _settings, _nbInfo, _docService, _foldersEngine, _allGoogleDocs);
                    _syncManager = new Google2LotusSyncManagerTwoWay(_index, _settings, _nbInfo);
                    break;
                case SyncMode.TwoWayLotusToGoogle:
                    _lotusManager = new LotusNbAddRemMgr(_index, _settings, _localDb, _nbInfo, _allLotusDocs);
                    _googleManager = new GoogleNotebookAddRemMgr(_index, _settings, _nbInfo, _docService, _foldersEngine, _allGoogleDocs);
                    _syncManager = new Lotus2GoogleSyncManagerTwoWay(_index, _settings, _nbInfo);
                    break;
                // In both Google-to-Lotus one-way modes only the Lotus side can add or remove;
                // Google's manager is the empty stub.
                case SyncMode.OneWayGoogleToLotus:
                    _oneWayRestore = true;
                    _lotusManager = new LotusNbAddRemMgr(_index, _settings, _localDb, _nbInfo, _allLotusDocs);
                    _googleManager = new EmptyNbAddRemMgr(_index, _settings);
                    _syncManager = new Google2LotusSyncManager(_index, _settings, _nbInfo);
                    break;
                // The Lotus-to-Google one-way modes mirror this: the Lotus manager is the stub.
                case SyncMode.OneWayLotusToGoogle:
                    _oneWayRestore = true;
                    _lotusManager = new EmptyNbAddRemMgr(_index, _settings);
                    _googleManager = new GoogleNotebookAddRemMgr(_index, _settings, _nbInfo, _docService, _foldersEngine, _allGoogleDocs);
                    _syncManager = new Lotus2GoogleSyncManager(_index, _settings, _nbInfo);
                    break;
                case SyncMode.OneWayGoogleToLotusIfOlder:
                    _oneWayRestore = true;
                    _lotusManager = new LotusNbAddRemMgr(_index, _settings, _localDb, _nbInfo, _allLotusDocs);
                    _googleManager = new EmptyNbAddRemMgr(_index, _settings);
                    _syncManager = new Google2LotusIfOlderSyncManager(_index, _settings, _nbInfo);
                    break;
                case SyncMode.OneWayLotusToGoogleIfOlder:
                    _oneWayRestore = true;
                    _lotusManager = new EmptyNbAddRemMgr(_index, _settings);
                    _googleManager = new GoogleNotebookAddRemMgr(_index, _settings, _nbInfo, _docService, _foldersEngine, _allGoogleDocs);
                    _syncManager = new Lotus2GoogleIfOlderSyncManager(_index, _settings, _nbInfo);
                    break;
                // Any other mode value stops the sync with an AldemexException naming the mode.
                default:
                    throw new AldemexException(string.Format(Lang.Log_ContSyncrUnexpSyncType, _settings.NbSyncMode), String.Format("http://www.sync-help.example/error/bad_syncmode"));
            }
            // Example: OneWayLotusToGoogle with NbOneWayRestore false gives false, so removals go
            // through the managers under NbSyncRemovedDocs, as in the two-way modes.
            _oneWayRestore = _oneWayRestore && _settings.NbOneWayRestore;
        }

        /// <summary>
        /// Returns without adding, apart from the log warning, when the Lotus document fails
        /// IsLotusDocValid.
        /// </summary>
        internal void CreateNewGoogleDoc(LotusNbEntry lotusNbEntry)
        {
            if (!IsLotusDocValid("NotebookSynchronizer.CreateNewGoogleDoc", lotusNbEntry.LotusDoc, lotusNbEntry.Unid))
                return;
            _googleManager.Add(lotusNbEntry);
        }

        internal void CreateNewLotusDoc(GoogleNbEntry googleNbEntry)
        {
            // Retrieves the Google content onto the entry before handing it to the Lotus manager's
            // Add.
            googleNbEntry.RetrieveGoogleContent(false);
            _lotusManager.Add(googleNbEntry);
        }

        /// <summary>
        /// There are three outcomes. With one-way restore in a Google-to-Lotus mode, the entry is
        /// unlinked from the index by Id and recreated in Lotus. Otherwise it is passed to the
        /// Google manager's Remove only if NbSyncRemovedDocs is set. If neither applies, nothing
        /// happens.
        /// </summary>
        internal void RemoveGoogleDoc(GoogleNbEntry googleNbEntry)
        {
            if (_oneWayRestore && _googleManager is EmptyNbAddRemMgr)
            {
                if (_index.ContainsKey(googleNbEntry.Id))
                    _index.RemoveId(googleNbEntry.Id);
                CreateNewLotusDoc(googleNbEntry);
            }
            else if (_settings.NbSyncRemovedDocs)
                _googleManager.Remove(googleNbEntry);
        }

        /// <summary>
        /// Mirror of RemoveGoogleDoc for a Lotus entry, except the document is validated first. In
        /// a Lotus-to-Google one-way restore, the entry is unlinked by Unid and recreated in Google
        /// via CreateNewGoogleDoc, which validates again.
        /// </summary>
        internal void RemoveLotusDoc(LotusNbEntry lotusNbEntry)
        {
            if (!IsLotusDocValid("NotebookSynchronizer.RemoveLotusDoc", lotusNbEntry.LotusDoc, lotusNbEntry.Unid))
                return;

            if (_oneWayRestore && _lotusManager is EmptyNbAddRemMgr)
            {
                if (_index.ContainsValue(lotusNbEntry.Unid))
                    _index.RemoveUnid(lotusNbEntry.Unid);
                CreateNewGoogleDoc(lotusNbEntry);
            }
            else if (_settings.NbSyncRemovedDocs)
                _lotusManager.Remove(lotusNbEntry);
        }

        internal void SyncLotusAndGoogle(LotusNbEntry lotusNbEntry, GoogleNbEntry googleNbEntry)
        {
            if (!IsLotusDocValid("NotebookSynchronizer.SyncLotusAndGoogle", lotusNbEntry.LotusDoc, lotusNbEntry.Unid))
                return;

            _syncManager.Sync(lotusNbEntry, googleNbEntry);
        }

        /// <summary>
        /// Dispatches on which side exists. With both, they are synced; with Lotus only, a Google
        /// document is created; with Google only, a Lotus document is created. Both null throws
        /// AldemexException.
        /// </summary>
        internal void SyncLotusAndGoogle(NotesDocument lotusDoc, GoogleNbEntry googleNbEntry)
        {
            LotusNbEntry syncLotusEntry = null != lotusDoc ? new LotusNbEntry(lotusDoc, _localDb, _index, _settings) : null;
            if (null != syncLotusEntry && null != googleNbEntry)
                SyncLotusAndGoogle(syncLotusEntry, googleNbEntry);
            else if (null != syncLotusEntry)
                CreateNewGoogleDoc(syncLotusEntry);
            else if (null != googleNbEntry)
                CreateNewLotusDoc(googleNbEntry);
            else
                throw new AldemexException(Lang.Log_NotebookSynchronizerDocsNull, String.Empty);
        }

        /// <summary>
        /// Returns false for a disposed document, detected by a DisposeTime other than
        /// DateTime.MinValue, or for one that is invalid or deleted. Each case logs a warning
        /// naming the caller's context and the Unid.
        /// </summary>
        private bool IsLotusDocValid(string context, NotesDocument doc, string unid)
        {
            if (DateTime.MinValue != doc.DisposeTime)
            {
                int cnt = 0;
                // Remove then Add stores the incremented count; e.g. a track seen twice before
                // moves from 2 to 3.
                if (_invalidDocCnt.ContainsKey(doc.DisposeTrack))
                {
                    cnt = _invalidDocCnt[doc.DisposeTrack];
                    _invalidDocCnt.Remove(doc.DisposeTrack);
                }
                _invalidDocCnt.Add(doc.DisposeTrack, ++cnt);
                // With MaxInvalidDocsLog at 5, hits 1 to 5 on a track are logged and hit 6 onward
                // is only counted. The logged time is the general date format followed by a dot
                // and microseconds.
                if (cnt <= MaxInvalidDocsLog)
                    _log.WarnFormat(Lang.Log_NotebookSynchronizerDocsDisp, context, unid, doc.DisposeTime.ToString("G") + "." + doc.DisposeTime.ToString("ffffff"), doc.DisposeTrack, doc.DisposeStack);
                return false;
            }
            else if (!doc.IsValid || doc.IsDeleted)
            {
                _log.WarnFormat(Lang.Log_NotebookSynchronizerDocInv, context, unid);
                return false;
            }
            return true;
        }
    }
}
