/*
 * Wraps a Notes document as a notebook entry. The constructor copies its ids and times, looks up
 * the matching Drive id and last sync time in the index, and builds the title, content and folder
 * parts from the document. Update applies a LotusNotebookCreator visitor to the document, saves it
 * and records its new last-modified time in the index. Remove deletes the document only while it
 * is valid and not already deleted.
 */
using System;
using ValbeRix.Domino;
using log4net;

namespace ValbeRix.Notebook
{
    internal class LotusNbEntry : BaseNbEntry
    {
        private readonly NotesDocument _lotusDoc;
        private readonly NotesDatabase _lotusDb;
        private readonly NotebookIndex _index;
        private readonly Settings _settings;

        public NotesDocument LotusDoc { get { return _lotusDoc; } }

        public LotusNbEntry(NotesDocument lotusDoc, NotesDatabase lotusDb, NotebookIndex index, Settings settings)
        {
            _lotusDoc = lotusDoc;
            _lotusDb = lotusDb;
            _index = index;
            _settings = settings;

            _docType = DocType.Lotus;
            _unid = lotusDoc.UniversalID;
            _id = index.GetGoogleIdByUnid(_unid);

            _createdTime = lotusDoc.Created;
            _modifiedTime = lotusDoc.LastModified;
            // EditedTime starts as a separate copy of LastModified.
            _editedTime = new DateTime(_modifiedTime.Ticks);
            if (_index != null && _index.LotusSyncTimes.ContainsKey(_unid))
                _lastSyncTime = _index.LotusSyncTimes[_unid];

            _title = new LotusNbEntryTitle(_lotusDoc, this);
            _content = new LotusNbEntryContent(_lotusDoc, lotusDb, this, settings);
            _folders = new LotusNbEntryFolders(_lotusDoc, this);
        }

        /// <summary>
        /// Visits this entry itself before base.Accept runs.
        /// </summary>
        internal override void Accept(BaseVisitorNbEntries visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
        }

        public override void Remove()
        {
            if (_lotusDoc != null && _lotusDoc.IsValid && !_lotusDoc.IsDeleted)
                _lotusDoc.Remove(true);
        }

        public override void Update()
        {
            var lotusCreator = new LotusNotebookCreator(_lotusDoc, _lotusDb, true, _index);
            Accept(lotusCreator);
            _log.DebugFormat(Lang.Log_LotusNbEntrySaveDoc, _unid);
            _lotusDoc.Save(true, false, true);

            // The sync time is read after Save, so it records the saved document's LastModified.
            _index.ReplaceLotusSyncTime(_lotusDoc.UniversalID, _lotusDoc.LastModified, true);
        }

        public override bool IsDocumentEditable
        {
            get { return _isDocumentEditable; }
        }

        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusNbEntry));
    }
}
