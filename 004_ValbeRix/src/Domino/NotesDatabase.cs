using System;
using System.Runtime.InteropServices;
using log4net;

namespace ValbeRix.Domino
{
    /// <summary>
    /// Wraps a database of either interface version; the newer one is used first. Public because
    /// public members of other classes take it; its members that take or give internal wrappers
    /// are internal.
    /// </summary>
    public class NotesDatabase : System.IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(NotesDatabase));

        private Domino6.NotesDatabase _db6;
        private Domino8.NotesDatabase _db8;

        internal NotesDatabase(Domino6.NotesDatabase db)
        {
            _db6 = db;
        }

        internal NotesDatabase(Domino8.NotesDatabase db)
        {
            _db8 = db;
        }

        internal Domino6.NotesDatabase Db6
        {
            get { return _db6; }
        }

        internal Domino8.NotesDatabase Db8
        {
            get { return _db8; }
        }

        public bool IsOpen()
        {
            if (null != _db8)
                return _db8.IsOpen;
            else if (null != _db6)
                return _db6.IsOpen;
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Throws the interop's COMException when the database can't be opened.
        /// </summary>
        public void Open()
        {
            if (null != _db8)
                _db8.Open();
            else if (null != _db6)
                _db6.Open();
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// "" for a local database.
        /// </summary>
        public string Server
        {
            get
            {
                if (null != _db8)
                    return _db8.Server;
                else if (null != _db6)
                    return _db6.Server;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public string FilePath
        {
            get
            {
                if (null != _db8)
                    return _db8.FilePath;
                else if (null != _db6)
                    return _db6.FilePath;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// Stable per database and different between databases; used as its identity.
        /// </summary>
        public string ReplicaID
        {
            get
            {
                if (null != _db8)
                    return _db8.ReplicaID;
                else if (null != _db6)
                    return _db6.ReplicaID;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// The Notes access level: 0 no access, 1 depositor, 2 reader, 3 author, 4 editor, 5
        /// designer, 6 manager.
        /// </summary>
        public int CurrentAccessLevel
        {
            get
            {
                if (null != _db8)
                    return _db8.CurrentAccessLevel;
                else if (null != _db6)
                    return _db6.CurrentAccessLevel;
                else
                    throw new System.ArgumentNullException();
            }
        }

        internal NotesDocument CreateDocument()
        {
            if (null != _db8)
                return new NotesDocument(_db8.CreateDocument());
            else if (null != _db6)
                return new NotesDocument(_db6.CreateDocument());
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Null for an unknown or deleted UNID (Notes itself throws "Invalid universal id").
        /// </summary>
        internal NotesDocument GetDocumentByUNID(string unid)
        {
            if (string.IsNullOrEmpty(unid))
                return null;
            try
            {
                if (null != _db8)
                {
                    Domino8.NotesDocument doc = _db8.GetDocumentByUNID(unid);
                    return null == doc ? null : new NotesDocument(doc);
                }
                else if (null != _db6)
                {
                    Domino6.NotesDocument doc = _db6.GetDocumentByUNID(unid);
                    return null == doc ? null : new NotesDocument(doc);
                }
                else
                    throw new System.ArgumentNullException();
            }
            catch (COMException e)
            {
                _log.DebugFormat("No document with UNID {0}: {1}", unid, e.Message);
                return null;
            }
        }

        /// <summary>
        /// As GetDocumentByUNID(string); the flag's meaning is not known from the callers, so it is
        /// not used.
        /// </summary>
        internal NotesDocument GetDocumentByUNID(string unid, bool flag)
        {
            return GetDocumentByUNID(unid);
        }

        /// <summary>
        /// By hex note id; null for an unknown one.
        /// </summary>
        internal NotesDocument GetDocumentByID(string noteId)
        {
            try
            {
                if (null != _db8)
                {
                    Domino8.NotesDocument doc = _db8.GetDocumentByID(noteId);
                    return null == doc ? null : new NotesDocument(doc);
                }
                else if (null != _db6)
                {
                    Domino6.NotesDocument doc = _db6.GetDocumentByID(noteId);
                    return null == doc ? null : new NotesDocument(doc);
                }
                else
                    throw new System.ArgumentNullException();
            }
            catch (COMException e)
            {
                _log.DebugFormat("No document with note id {0}: {1}", noteId, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Gets the profile document (form, key), or a new unsaved one when there is none.
        /// </summary>
        internal NotesDocument GetProfileDocument(string form, string key)
        {
            if (null != _db8)
            {
                Domino8.NotesDocument doc = _db8.GetProfileDocument(form, key);
                return null == doc ? null : new NotesDocument(doc);
            }
            else if (null != _db6)
            {
                Domino6.NotesDocument doc = _db6.GetProfileDocument(form, key);
                return null == doc ? null : new NotesDocument(doc);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Null when the database has no view of that name. The flag's meaning is not known from
        /// the callers, so it is not used.
        /// </summary>
        internal NotesView GetView(string name, bool flag)
        {
            if (null != _db8)
            {
                Domino8.NotesView view = _db8.GetView(name);
                return null == view ? null : new NotesView(view);
            }
            else if (null != _db6)
            {
                Domino6.NotesView view = _db6.GetView(name);
                return null == view ? null : new NotesView(view);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// The documents the formula selects that were modified after the cutoff (null: all);
        /// max 0 means no limit.
        /// </summary>
        internal NotesDocumentCollection Search(string formula, NotesDateTime cutoff, int max)
        {
            if (null != _db8)
            {
                Domino8.NotesDocumentCollection coll = _db8.Search(formula, null == cutoff ? null : cutoff.Dt8, max);
                return null == coll ? null : new NotesDocumentCollection(coll);
            }
            else if (null != _db6)
            {
                Domino6.NotesDocumentCollection coll = _db6.Search(formula, null == cutoff ? null : cutoff.Dt6, max);
                return null == coll ? null : new NotesDocumentCollection(coll);
            }
            else
                throw new System.ArgumentNullException();
        }

        internal NotesNoteCollection CreateNoteCollection(bool selectAll)
        {
            if (null != _db8)
            {
                Domino8.NotesNoteCollection coll = _db8.CreateNoteCollection(selectAll);
                return null == coll ? null : new NotesNoteCollection(coll);
            }
            else if (null != _db6)
            {
                Domino6.NotesNoteCollection coll = _db6.CreateNoteCollection(selectAll);
                return null == coll ? null : new NotesNoteCollection(coll);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Null when the database has no agent of that name.
        /// </summary>
        internal NotesAgent GetAgent(string name)
        {
            if (null != _db8)
            {
                Domino8.NotesAgent agent = _db8.GetAgent(name);
                return null == agent ? null : new NotesAgent(agent);
            }
            else if (null != _db6)
            {
                Domino6.NotesAgent agent = _db6.GetAgent(name);
                return null == agent ? null : new NotesAgent(agent);
            }
            else
                throw new System.ArgumentNullException();
        }

        internal void Sign(DBSIGN_TYPES documentType, bool existingSigsOnly, string name, bool nameIsNoteId)
        {
            if (null != _db8)
                _db8.Sign((Domino8.DBSIGN_TYPES)(int)documentType, existingSigsOnly, name, nameIsNoteId);
            else if (null != _db6)
                _db6.Sign((Domino6.DBSIGN_TYPES)(int)documentType, existingSigsOnly, name, nameIsNoteId);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Deletes the database.
        /// </summary>
        public void Remove()
        {
            if (null != _db8)
                _db8.Remove();
            else if (null != _db6)
                _db6.Remove();
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Releases both COM references and clears them, so a second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (null != _db8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_db8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_db8);
            _db8 = null;
            if (null != _db6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_db6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_db6);
            _db6 = null;
        }
    }
}
