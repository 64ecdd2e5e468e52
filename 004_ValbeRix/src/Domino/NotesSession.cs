using System;
using System.Collections;
using System.Collections.Generic;
using log4net;

namespace ValbeRix.Domino
{
    /// <summary>
    /// Wraps a session of either interface version; the newer one is used first. There is one
    /// shared session, Current, made by LotusHelper.ConnectLotusNotes; every wrapper obtained
    /// through it keeps the session's interface version.
    /// </summary>
    public class NotesSession : System.IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(NotesSession));
        private static readonly object _currentLock = new object();
        private static NotesSession _current;

        private Domino6.NotesSession _session6;
        private Domino8.NotesSession _session8;

        internal NotesSession(Domino6.NotesSession session)
        {
            _session6 = session;
        }

        internal NotesSession(Domino8.NotesSession session)
        {
            _session8 = session;
        }

        /// <summary>
        /// The shared session; null until LotusHelper.ConnectLotusNotes has signed in, and again
        /// after CloseCurrent.
        /// </summary>
        public static NotesSession Current
        {
            get
            {
                lock (_currentLock)
                    return _current;
            }
            internal set
            {
                lock (_currentLock)
                {
                    if (null != _current && !ReferenceEquals(_current, value))
                        _current.Dispose();
                    _current = value;
                }
            }
        }

        public static bool IsInitialized
        {
            get { return null != Current; }
        }

        /// <summary>
        /// Drops the shared session, so the next connection signs in again (with new credentials).
        /// </summary>
        public static void CloseCurrent()
        {
            Current = null;
        }

        /// <summary>
        /// The user's canonical name, e.g. "CN=Ann Lee/O=Org".
        /// </summary>
        internal string UserName
        {
            get
            {
                if (null != _session8)
                    return _session8.UserName;
                else if (null != _session6)
                    return _session6.UserName;
                else
                    throw new System.ArgumentNullException();
            }
        }

        internal string NotesVersion
        {
            get
            {
                if (null != _session8)
                    return _session8.NotesVersion;
                else if (null != _session6)
                    return _session6.NotesVersion;
                else
                    throw new System.ArgumentNullException();
            }
        }

        internal int NotesBuildVersion
        {
            get
            {
                if (null != _session8)
                    return _session8.NotesBuildVersion;
                else if (null != _session6)
                    return _session6.NotesBuildVersion;
                else
                    throw new System.ArgumentNullException();
            }
        }

        internal bool ConvertMime
        {
            get
            {
                if (null != _session8)
                    return _session8.ConvertMime;
                else if (null != _session6)
                    return _session6.ConvertMime;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _session8)
                    _session8.ConvertMime = value;
                else if (null != _session6)
                    _session6.ConvertMime = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// The second argument is the COM "language" argument; callers pass null.
        /// </summary>
        internal NotesName CreateName(string name, object lang)
        {
            if (null != _session8)
                return new NotesName(_session8.CreateName(name, lang));
            else if (null != _session6)
                return new NotesName(_session6.CreateName(name, lang));
            else
                throw new System.ArgumentNullException();
        }

        internal NotesDateTime CreateDateTime(string dateTime)
        {
            if (null != _session8)
                return new NotesDateTime(_session8.CreateDateTime(dateTime));
            else if (null != _session6)
                return new NotesDateTime(_session6.CreateDateTime(dateTime));
            else
                throw new System.ArgumentNullException();
        }

        internal NotesDXLImporter CreateDXLImporter()
        {
            if (null != _session8)
                return new NotesDXLImporter(_session8.CreateDXLImporter());
            else if (null != _session6)
                return new NotesDXLImporter(_session6.CreateDXLImporter());
            else
                throw new System.ArgumentNullException();
        }

        internal NotesStream CreateStream()
        {
            if (null != _session8)
                return new NotesStream(_session8.CreateStream());
            else if (null != _session6)
                return new NotesStream(_session6.CreateStream());
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// The database file on the server ("" = local); null when Notes gives none. Whether it
        /// could be opened is told by IsOpen().
        /// </summary>
        public NotesDatabase GetDatabase(string server, string file, bool createOnFail)
        {
            if (null != _session8)
            {
                Domino8.NotesDatabase db = _session8.GetDatabase(server, file, createOnFail);
                return null == db ? null : new NotesDatabase(db);
            }
            else if (null != _session6)
            {
                Domino6.NotesDatabase db = _session6.GetDatabase(server, file, createOnFail);
                return null == db ? null : new NotesDatabase(db);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// The address books Notes knows (the local ones and those of the user's servers). With
        /// openEach, each one is opened first and those that can't be opened are left out (the
        /// meaning of the callers' flag is an assumption).
        /// </summary>
        internal List<NotesDatabase> AddressBooks(bool openEach)
        {
            List<NotesDatabase> books = new List<NotesDatabase>();
            object raw;
            if (null != _session8)
                raw = _session8.AddressBooks;
            else if (null != _session6)
                raw = _session6.AddressBooks;
            else
                throw new System.ArgumentNullException();

            IEnumerable all = raw as IEnumerable;
            if (null == all)
                return books;
            foreach (object o in all)
            {
                NotesDatabase db;
                if (o is Domino8.NotesDatabase)
                    db = new NotesDatabase((Domino8.NotesDatabase)o);
                else if (o is Domino6.NotesDatabase)
                    db = new NotesDatabase((Domino6.NotesDatabase)o);
                else
                    continue;
                if (openEach)
                {
                    try
                    {
                        if (!db.IsOpen())
                            db.Open();
                    }
                    catch (Exception e)
                    {
                        _log.DebugFormat("Address book {0} can't be opened: {1}", db.FilePath, e.Message);
                        db.Dispose();
                        continue;
                    }
                }
                books.Add(db);
            }
            return books;
        }

        internal object Evaluate(string formula, NotesDocument doc)
        {
            if (null != _session8)
                return _session8.Evaluate(formula, null == doc ? null : doc.Doc8);
            else if (null != _session6)
                return _session6.Evaluate(formula, null == doc ? null : doc.Doc6);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Sets a notes.ini variable (COM SetEnvironmentVar).
        /// </summary>
        internal void SetEnvironmentString(string name, string value, bool isSystem)
        {
            if (null != _session8)
                _session8.SetEnvironmentVar(name, value, isSystem);
            else if (null != _session6)
                _session6.SetEnvironmentVar(name, value, isSystem);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Releases the COM session and clears it, so a second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (null != _session8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_session8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_session8);
            _session8 = null;
            if (null != _session6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_session6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_session6);
            _session6 = null;
        }
    }
}
