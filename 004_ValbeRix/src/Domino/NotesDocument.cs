using System;
using log4net;

namespace ValbeRix.Domino
{
    /// <summary>
    /// Wraps a document of either interface version; the newer one is used first. Dispose records
    /// when, from where and on which track the document was disposed (DisposeTime, DisposeTrack,
    /// DisposeStack), so code that meets a disposed document can say so; UniversalID stays
    /// readable afterwards. Every other member throws once disposed.
    /// </summary>
    internal class NotesDocument : System.IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(NotesDocument));

        private Domino6.NotesDocument _doc6;
        private Domino8.NotesDocument _doc8;
        private string _unid;
        private DateTime _disposeTime = DateTime.MinValue;
        private string _disposeTrack;
        private string _disposeStack;

        public NotesDocument(Domino6.NotesDocument doc)
        {
            _doc6 = doc;
            _unid = doc.UniversalID;
        }

        public NotesDocument(Domino8.NotesDocument doc)
        {
            _doc8 = doc;
            _unid = doc.UniversalID;
        }

        internal Domino6.NotesDocument Doc6
        {
            get { return _doc6; }
        }

        internal Domino8.NotesDocument Doc8
        {
            get { return _doc8; }
        }

        /// <summary>
        /// Read when the wrapper was made, so it is still known after Dispose.
        /// </summary>
        public string UniversalID
        {
            get { return _unid; }
        }

        /// <summary>
        /// DateTime.MinValue while the document is not disposed.
        /// </summary>
        public DateTime DisposeTime
        {
            get { return _disposeTime; }
        }

        /// <summary>
        /// The track given to Dispose(string) ("" for Dispose()); null while not disposed.
        /// </summary>
        public string DisposeTrack
        {
            get { return _disposeTrack; }
        }

        /// <summary>
        /// The stack trace of the Dispose call; null while not disposed.
        /// </summary>
        public string DisposeStack
        {
            get { return _disposeStack; }
        }

        /// <summary>
        /// The inner COM document is gone (disposed).
        /// </summary>
        public bool IsNull
        {
            get { return null == _doc8 && null == _doc6; }
        }

        public string NoteID
        {
            get
            {
                if (null != _doc8)
                    return _doc8.NoteID;
                else if (null != _doc6)
                    return _doc6.NoteID;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// For a new, unsaved document: the moment it was made (the callers use it as the clock of
        /// the Notes side).
        /// </summary>
        public DateTime Created
        {
            get
            {
                if (null != _doc8)
                    return _doc8.Created;
                else if (null != _doc6)
                    return _doc6.Created;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public DateTime LastModified
        {
            get
            {
                if (null != _doc8)
                    return _doc8.LastModified;
                else if (null != _doc6)
                    return _doc6.LastModified;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public bool IsNewNote
        {
            get
            {
                if (null != _doc8)
                    return _doc8.IsNewNote;
                else if (null != _doc6)
                    return _doc6.IsNewNote;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public bool IsDeleted
        {
            get
            {
                if (null != _doc8)
                    return _doc8.IsDeleted;
                else if (null != _doc6)
                    return _doc6.IsDeleted;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public bool IsValid
        {
            get
            {
                if (null != _doc8)
                    return _doc8.IsValid;
                else if (null != _doc6)
                    return _doc6.IsValid;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public bool IsResponse
        {
            get
            {
                if (null != _doc8)
                    return _doc8.IsResponse;
                else if (null != _doc6)
                    return _doc6.IsResponse;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// "" for a main document.
        /// </summary>
        public string ParentDocumentUNID
        {
            get
            {
                if (null != _doc8)
                    return _doc8.ParentDocumentUNID;
                else if (null != _doc6)
                    return _doc6.ParentDocumentUNID;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// The direct responses of this document.
        /// </summary>
        internal NotesDocumentCollection Responses
        {
            get
            {
                if (null != _doc8)
                {
                    Domino8.NotesDocumentCollection coll = _doc8.Responses;
                    return null == coll ? null : new NotesDocumentCollection(coll);
                }
                else if (null != _doc6)
                {
                    Domino6.NotesDocumentCollection coll = _doc6.Responses;
                    return null == coll ? null : new NotesDocumentCollection(coll);
                }
                else
                    throw new System.ArgumentNullException();
            }
        }

        public int ResponsesCount
        {
            get
            {
                using (NotesDocumentCollection coll = Responses)
                    return null == coll ? 0 : coll.Count;
            }
        }

        /// <summary>
        /// The raw COM array of the document's items; null when Notes gives none (a corrupt or
        /// deleted document). The flag's meaning is not known from the callers, so it is not used.
        /// </summary>
        public object Items(bool flag)
        {
            if (null != _doc8)
                return _doc8.Items;
            else if (null != _doc6)
                return _doc6.Items;
            else
                throw new System.ArgumentNullException();
        }

        public bool HasItem(string name)
        {
            if (null != _doc8)
                return _doc8.HasItem(name);
            else if (null != _doc6)
                return _doc6.HasItem(name);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Null when the document has no item of that name.
        /// </summary>
        public NotesItem GetFirstItem(string name)
        {
            if (null != _doc8)
            {
                Domino8.NotesItem it = _doc8.GetFirstItem(name);
                return null == it ? null : new NotesItem(it);
            }
            else if (null != _doc6)
            {
                Domino6.NotesItem it = _doc6.GetFirstItem(name);
                return null == it ? null : new NotesItem(it);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// The raw COM value of the item (an array); read it through LotusHelper.GetItemValue*.
        /// </summary>
        internal object GetItemValue(string name)
        {
            if (null != _doc8)
                return _doc8.GetItemValue(name);
            else if (null != _doc6)
                return _doc6.GetItemValue(name);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Writes the item (a string, number or DateTime, an array of these, or a NotesDateTime)
        /// in place of an existing one of that name.
        /// </summary>
        public NotesItem ReplaceItemValue(string name, object value)
        {
            NotesDateTime dt = value as NotesDateTime;
            if (null != _doc8)
            {
                Domino8.NotesItem it = _doc8.ReplaceItemValue(name, null == dt ? value : dt.Dt8);
                return null == it ? null : new NotesItem(it);
            }
            else if (null != _doc6)
            {
                Domino6.NotesItem it = _doc6.ReplaceItemValue(name, null == dt ? value : dt.Dt6);
                return null == it ? null : new NotesItem(it);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Writes a names item: Names, Authors (also a names item) or Readers.
        /// </summary>
        public NotesItem CreateNamesItem(string name, IT_TYPE type, string value)
        {
            NotesItem it = ReplaceItemValue(name, value);
            if (type == IT_TYPE.Names || type == IT_TYPE.Authors || type == IT_TYPE.Readers)
                it.IsNames = true;
            if (type == IT_TYPE.Authors)
                it.IsAuthors = true;
            if (type == IT_TYPE.Readers)
                it.IsReaders = true;
            return it;
        }

        public void RemoveItem(string name)
        {
            if (null != _doc8)
                _doc8.RemoveItem(name);
            else if (null != _doc6)
                _doc6.RemoveItem(name);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// A new rich text item in place of an existing one of that name.
        /// </summary>
        public NotesRichTextItem CreateRichTextItem(string name)
        {
            if (null != _doc8)
                return new NotesRichTextItem(new NotesItem(_doc8.CreateRichTextItem(name)));
            else if (null != _doc6)
                return new NotesRichTextItem(new NotesItem(_doc6.CreateRichTextItem(name)));
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Same as CreateRichTextItem.
        /// </summary>
        public NotesRichTextItem CreateRTItem(string name)
        {
            return CreateRichTextItem(name);
        }

        /// <summary>
        /// The attachment of that file name (COM GetAttachment); null when there is none.
        /// </summary>
        public NotesEmbeddedObject GetEmbeddedObject(string fileName)
        {
            if (null != _doc8)
            {
                Domino8.NotesEmbeddedObject eo = _doc8.GetAttachment(fileName);
                return null == eo ? null : new NotesEmbeddedObject(eo);
            }
            else if (null != _doc6)
            {
                Domino6.NotesEmbeddedObject eo = _doc6.GetAttachment(fileName);
                return null == eo ? null : new NotesEmbeddedObject(eo);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// The root MIME entity of the item; null when the item is absent or not MIME.
        /// </summary>
        public NotesMimeEntity GetMimeEntity(string itemName)
        {
            if (null != _doc8)
            {
                Domino8.NotesMIMEEntity me = _doc8.GetMIMEEntity(itemName);
                return null == me ? null : new NotesMimeEntity(me);
            }
            else if (null != _doc6)
            {
                Domino6.NotesMIMEEntity me = _doc6.GetMIMEEntity(itemName);
                return null == me ? null : new NotesMimeEntity(me);
            }
            else
                throw new System.ArgumentNullException();
        }

        public NotesMimeEntity CreateMimeEntity(string itemName)
        {
            if (null != _doc8)
            {
                Domino8.NotesMIMEEntity me = _doc8.CreateMIMEEntity(itemName);
                return null == me ? null : new NotesMimeEntity(me);
            }
            else if (null != _doc6)
            {
                Domino6.NotesMIMEEntity me = _doc6.CreateMIMEEntity(itemName);
                return null == me ? null : new NotesMimeEntity(me);
            }
            else
                throw new System.ArgumentNullException();
        }

        public bool ComputeWithForm(bool doDataTypes, bool raiseError)
        {
            if (null != _doc8)
                return _doc8.ComputeWithForm(doDataTypes, raiseError);
            else if (null != _doc6)
                return _doc6.ComputeWithForm(doDataTypes, raiseError);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Copies every item into the target; with replace false, items the target has are kept.
        /// </summary>
        public void CopyAllItems(NotesDocument target, bool replace)
        {
            if (null != _doc8)
                _doc8.CopyAllItems(target.Doc8, replace);
            else if (null != _doc6)
                _doc6.CopyAllItems(target.Doc6, replace);
            else
                throw new System.ArgumentNullException();
        }

        public NotesDocument CopyToDatabase(NotesDatabase db)
        {
            if (null != _doc8)
            {
                Domino8.NotesDocument copy = _doc8.CopyToDatabase(db.Db8);
                return null == copy ? null : new NotesDocument(copy);
            }
            else if (null != _doc6)
            {
                Domino6.NotesDocument copy = _doc6.CopyToDatabase(db.Db6);
                return null == copy ? null : new NotesDocument(copy);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Makes this document a response to the parent; takes effect on Save.
        /// </summary>
        public void MakeResponse(NotesDocument parent)
        {
            if (null != _doc8)
                _doc8.MakeResponse(parent.Doc8);
            else if (null != _doc6)
                _doc6.MakeResponse(parent.Doc6);
            else
                throw new System.ArgumentNullException();
        }

        public bool Save(bool force, bool makeResponse, bool markRead)
        {
            if (null != _doc8)
                return _doc8.Save(force, makeResponse, markRead);
            else if (null != _doc6)
                return _doc6.Save(force, makeResponse, markRead);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Deletes the document from its database; a lookup of its UNID then gives null.
        /// </summary>
        public bool Remove(bool force)
        {
            if (null != _doc8)
                return _doc8.Remove(force);
            else if (null != _doc6)
                return _doc6.Remove(force);
            else
                throw new System.ArgumentNullException();
        }

        public void Dispose()
        {
            Dispose(string.Empty);
        }

        /// <summary>
        /// Releases the COM document and records the first disposal (time, track, stack); a second
        /// Dispose does nothing.
        /// </summary>
        public void Dispose(string track)
        {
            if (IsNull)
                return;
            _disposeTime = DateTime.Now;
            _disposeTrack = track ?? string.Empty;
            _disposeStack = Environment.StackTrace;
            if (null != _doc8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_doc8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_doc8);
            _doc8 = null;
            if (null != _doc6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_doc6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_doc6);
            _doc6 = null;
        }
    }
}
