using log4net;

namespace ValbeRix.Domino
{
    /// <summary>
    /// Wraps a view of either interface version; the newer one is used first. Walk it with
    /// GetFirstDocument and GetNextDocument, taking the next document before the current one is
    /// disposed, saved or removed.
    /// </summary>
    internal class NotesView : System.IDisposable
    {
        private Domino6.NotesView _view6;
        private Domino8.NotesView _view8;

        public NotesView(Domino6.NotesView view)
        {
            _view6 = view;
        }

        public NotesView(Domino8.NotesView view)
        {
            _view8 = view;
        }

        /// <summary>
        /// Switched off while walking, so the view does not change under the walk.
        /// </summary>
        public bool AutoUpdate
        {
            get
            {
                if (null != _view8)
                    return _view8.AutoUpdate;
                else if (null != _view6)
                    return _view6.AutoUpdate;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _view8)
                    _view8.AutoUpdate = value;
                else if (null != _view6)
                    _view6.AutoUpdate = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public void Refresh()
        {
            if (null != _view8)
                _view8.Refresh();
            else if (null != _view6)
                _view6.Refresh();
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// The number of entries (COM AllEntries.Count).
        /// </summary>
        public long AllEntriesCount
        {
            get
            {
                if (null != _view8)
                    return _view8.AllEntries.Count;
                else if (null != _view6)
                    return _view6.AllEntries.Count;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// Deletes every document of the view; gives how many there were.
        /// </summary>
        public int RemoveAllEntries()
        {
            if (null != _view8)
            {
                Domino8.NotesViewEntryCollection entries = _view8.AllEntries;
                int count = entries.Count;
                entries.RemoveAll(true);
                return count;
            }
            else if (null != _view6)
            {
                Domino6.NotesViewEntryCollection entries = _view6.AllEntries;
                int count = entries.Count;
                entries.RemoveAll(true);
                return count;
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Null when the view is empty.
        /// </summary>
        public NotesDocument GetFirstDocument()
        {
            if (null != _view8)
            {
                Domino8.NotesDocument doc = _view8.GetFirstDocument();
                return null == doc ? null : new NotesDocument(doc);
            }
            else if (null != _view6)
            {
                Domino6.NotesDocument doc = _view6.GetFirstDocument();
                return null == doc ? null : new NotesDocument(doc);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// The document after doc; null at the end.
        /// </summary>
        public NotesDocument GetNextDocument(NotesDocument doc)
        {
            if (null != _view8)
            {
                Domino8.NotesDocument next = _view8.GetNextDocument(doc.Doc8);
                return null == next ? null : new NotesDocument(next);
            }
            else if (null != _view6)
            {
                Domino6.NotesDocument next = _view6.GetNextDocument(doc.Doc6);
                return null == next ? null : new NotesDocument(next);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// The first document whose sorted column equals the key (exact) or starts with it; null
        /// when none.
        /// </summary>
        public NotesDocument GetDocumentByKey(string key, bool exact)
        {
            if (null != _view8)
            {
                Domino8.NotesDocument doc = _view8.GetDocumentByKey(key, exact);
                return null == doc ? null : new NotesDocument(doc);
            }
            else if (null != _view6)
            {
                Domino6.NotesDocument doc = _view6.GetDocumentByKey(key, exact);
                return null == doc ? null : new NotesDocument(doc);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Releases both COM references and clears them, so a second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (null != _view8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_view8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_view8);
            _view8 = null;
            if (null != _view6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_view6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_view6);
            _view6 = null;
        }
    }
}
