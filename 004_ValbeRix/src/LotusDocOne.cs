/*
 * Groups one Lotus Notes calendar entry: its top-level Appointment or Notice document, the
 * response documents that carry a CalendarDateTime, and Notice documents without that date, which
 * are filed per attendee. The constructor passes the first document to AddOneDoc, FindChilds walks
 * the main document's responses through the same method, and DisposeNotesDocs releases what the
 * object holds. AddOneDoc's result decides ownership: true means the document is now held here.
 */
using System;
using System.Collections.Generic;
using ValbeRix.Calendar.Lotus.Sync;
using log4net;

namespace ValbeRix {
    internal class LotusDocOne {
        #region Private fields

        // ReSharper disable once InconsistentNaming
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocOne));
        private readonly string _mainUnid = String.Empty;
        private readonly string _noteId = String.Empty;
        private readonly Domino.NotesDatabase _lotusDb;
        /// <summary>
        /// Response documents keyed by UniversalID, so the same response is held only once.
        /// </summary>
        private readonly Dictionary<string, Domino.NotesDocument> _childs = new Dictionary<string, Domino.NotesDocument>();
        /// <summary>
        /// Parsed notices grouped by attendee, each attendee with its own list.
        /// </summary>
        private readonly Dictionary<string, List<LotusNotice>> _notices = new Dictionary<string, List<LotusNotice>>();
        private Domino.NotesDocument _mainDoc;
        private bool _isSyncronized = false;
        private bool _isValidDocument = true;
        private readonly Settings _settings;

        #endregion Private fields
        #region Public properties

        public Domino.NotesDocument MainDoc {
            // ReSharper disable once ConvertToAutoProperty
            get { return _mainDoc; }
            set { _mainDoc = value; }
        }

        public string MainUnid {
            // ReSharper disable once ConvertToAutoProperty
            get { return _mainUnid; }
        }

        public string NoteId {
            // ReSharper disable once ConvertToAutoProperty
            get { return _noteId; }
        }

        public Dictionary<String, List<LotusNotice>> Notices {
            // ReSharper disable once ConvertToAutoProperty
            get { return _notices; }
        }

        public bool IsSyncronized {
            // ReSharper disable once ConvertToAutoProperty
            get { return _isSyncronized; }
            set { _isSyncronized = value; }
        }

        public bool IsValidDocument {
            // ReSharper disable once ConvertToAutoProperty
            get { return _isValidDocument; }
            set { _isValidDocument = value; }
        }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Adds the main document's responses as children or notices. A document that AddOneDoc
        /// does not keep is disposed, but only after GetNextDocument has used it to advance.
        /// </summary>
        internal void FindChilds(DocumentsIndex index) {
            int childCount = 0;
            int allchildCount = 1;
            try {
                using (Domino.NotesDocumentCollection retCol = LotusHelper.GetResponses(_lotusDb, MainDoc, MainUnid)) {
                    // The scan is skipped when the object already has at least as many children as
                    // the collection holds.
                    if (retCol!=null && ChildsList.Count < retCol.Count) {
                        Domino.NotesDocument doc = retCol.GetFirstDocument();
                        while (doc != null) {
                            Domino.NotesDocument tmpDoc = null;
                            if (!AddOneDoc(doc, index))
                                tmpDoc = doc;
                            childCount++;
                            doc = LotusHelper.GetNextDocument(retCol, doc, ref allchildCount);
                            if (tmpDoc != null) tmpDoc.Dispose();
                        }
                    }
                }
            } catch (Exception e) {
                // Errors are logged, not rethrown, and the children added so far are kept.
                _log.WarnFormat("{0}. UNID: {1}. Docs count: {2}. Added docs: {3}",
                    e.Message, MainDoc != null? MainDoc.UniversalID : "(MainDoc is nothing)", allchildCount, childCount);
            }
        }

        /// <summary>
        /// Builds a new list on each call, so changing it does not affect _childs.
        /// </summary>
        public List<Domino.NotesDocument> ChildsList {
            get {
                List<Domino.NotesDocument> lstRet = new List<Domino.NotesDocument>();
                foreach (KeyValuePair<string, Domino.NotesDocument> child in _childs) lstRet.Add(child.Value);
                return lstRet;
            }
        }

        /// <summary>
        /// Accepts a valid, undeleted document with a UNID, items and a Form of Appointment or
        /// Notice. A Notice without CalendarDateTime becomes a notice and returns false.
        /// </summary>
        internal bool AddOneDoc(Domino.NotesDocument doc, DocumentsIndex index) {
            if (doc == null || !doc.IsValid || doc.IsDeleted || String.IsNullOrEmpty(doc.UniversalID) || doc.Items(false)==null) return false;

            var form = LotusHelper.GetItemValue<String>(doc, "Form", false);
            if (form == null || (form.Count <= 0)) return false;

            var calDate = LotusHelper.GetDatesField(doc, "CalendarDateTime", false);

            if (form[0] == "Notice" && calDate == null) {
                AddNotice(doc);
                return false;
            } else if (form[0] != "Appointment" && form[0] != "Notice")
                return false;

            // The first top-level document becomes the main document and is marked processed in
            // the index; any later top-level document is rejected.
            if (!doc.IsResponse) {
                if (_mainDoc == null) {
                    _mainDoc = doc;
                    index.SetLotusDocProcessed(doc.UniversalID);
                }
                else
                    return false;
            } else {
                // A response is kept only when it has a calendar date and its UNID is not already
                // held.
                if (calDate != null) {
                    if (doc.IsResponse && !_childs.ContainsKey(doc.UniversalID))
                        _childs.Add(doc.UniversalID, doc);
                    else
                        return false;
                } else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A notice that fails to parse is logged and skipped; otherwise it is appended to its
        /// attendee's list.
        /// </summary>
        private void AddNotice(Domino.NotesDocument doc) {
            LotusNotice lotusNotice;
            try {
                lotusNotice = new LotusNotice(doc, _settings);
            } catch (Exception e) {
                _log.WarnFormat(Lang.Log_AslCantParseNotic, e.Message, e);
                return;
            }
            List<LotusNotice> notices = new List<LotusNotice>();
            if (_notices.ContainsKey(lotusNotice.Attendee))
                notices = _notices[lotusNotice.Attendee];
            notices.Add(lotusNotice);
            _notices[lotusNotice.Attendee] = notices;
        }

        /// <summary>
        /// Disposes the main and child documents without clearing the references to them.
        /// </summary>
        public void DisposeNotesDocs() {
            if (_mainDoc != null) _mainDoc.Dispose();
            if (_childs != null) {
                foreach (var child in _childs) {
                    if (child.Value != null) child.Value.Dispose();
                }
            }
        }

        #endregion Public methods

        #region Constructor
        public LotusDocOne(Domino.NotesDatabase lotusDb, Domino.NotesDocument doc, string mainUnid, string noteId, DocumentsIndex index, Settings settings) {
            _lotusDb = lotusDb;
            _mainUnid = mainUnid;
            _noteId = noteId;
            _settings = settings;
            // The result is ignored, so MainDoc stays null when the initial document is rejected.
            AddOneDoc(doc, index);
        }

        #endregion Constructor
    }
}
