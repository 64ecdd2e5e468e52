/*
 * Adapts a Notes document collection from either of two COM interop versions to one API. Each
 * member checks the Domino8 field first, then the Domino6 field, and forwards the call. Documents
 * come back as new NotesDocument wrappers of the same version, and a null from the interop stays
 * null, which is how callers detect an empty collection or the end of a walk. Dispose releases the
 * COM object and clears both fields, after which every member throws ArgumentNullException.
 */
using log4net;

namespace ValbeRix.Domino
{
    /// <summary>
    /// Wraps a document collection of either interface version; the newer one is used first.
    /// Callers walk it through LotusHelper.GetNextDocument.
    /// </summary>
    internal class NotesDocumentCollection : System.IDisposable
    {
        /// <summary>
        /// Each constructor sets one of these two fields and leaves the other null.
        /// </summary>
        private Domino6.NotesDocumentCollection _coll6;
        private Domino8.NotesDocumentCollection _coll8;

        public NotesDocumentCollection(Domino6.NotesDocumentCollection coll)
        {
            _coll6 = coll;
        }

        public NotesDocumentCollection(Domino8.NotesDocumentCollection coll)
        {
            _coll8 = coll;
        }

        public int Count
        {
            get
            {
                if (null != _coll8)
                    return _coll8.Count;
                else if (null != _coll6)
                    return _coll6.Count;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// Null when the collection is empty.
        /// </summary>
        public NotesDocument GetFirstDocument()
        {
            if (null != _coll8)
            {
                Domino8.NotesDocument doc = _coll8.GetFirstDocument();
                return null == doc ? null : new NotesDocument(doc);
            }
            else if (null != _coll6)
            {
                Domino6.NotesDocument doc = _coll6.GetFirstDocument();
                return null == doc ? null : new NotesDocument(doc);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// The document after doc; null at the end.
        /// </summary>
        internal NotesDocument GetNextDocument(NotesDocument doc)
        {
            // doc must wrap the same interface version as this collection, since only its Doc8 or
            // Doc6 member is passed on; a null doc throws NullReferenceException here.
            if (null != _coll8)
            {
                Domino8.NotesDocument next = _coll8.GetNextDocument(doc.Doc8);
                return null == next ? null : new NotesDocument(next);
            }
            else if (null != _coll6)
            {
                Domino6.NotesDocument next = _coll6.GetNextDocument(doc.Doc6);
                return null == next ? null : new NotesDocument(next);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// 1-based; null past the end.
        /// </summary>
        internal NotesDocument GetNthDocument(int n)
        {
            if (null != _coll8)
            {
                Domino8.NotesDocument doc = _coll8.GetNthDocument(n);
                return null == doc ? null : new NotesDocument(doc);
            }
            else if (null != _coll6)
            {
                Domino6.NotesDocument doc = _coll6.GetNthDocument(n);
                return null == doc ? null : new NotesDocument(doc);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// The IsComObject check keeps ReleaseComObject from throwing ArgumentException on a
        /// non-COM object, and nulling each field makes a second Dispose skip the release.
        /// Documents handed out earlier are separate wrappers and are not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (null != _coll8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_coll8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_coll8);
            _coll8 = null;
            if (null != _coll6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_coll6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_coll6);
            _coll6 = null;
        }
    }
}
