// Stand-in for the Lotus Notes COM interop (Domino6 / Domino8): NotesDatabase, NotesACL,
// NotesAgent, NotesNoteCollection and NotesDbDirectory. A database is one file under NOTES_DATA
// (see Store.cs); it exists when its file exists, and an empty file is an empty database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

#if DOMINO6
namespace Domino6
#else
namespace Domino8
#endif
{
    /// <summary>Stand-in for the Notes COM NotesDatabase.</summary>
    public class NotesDatabase
    {
        private readonly string _server;
        private readonly string _file;
        internal readonly string FullPath;
        private bool _isOpen;

        internal NotesDatabase(string server, string file, bool createOnFail)
        {
            _server = server ?? string.Empty;
            _file = file ?? string.Empty;
            FullPath = NotesData.DatabasePath(_server, _file);
            if (FullPath == null) return;
            lock (DbStore.Gate)
            {
                var s = createOnFail ? DbStore.Create(FullPath) : DbStore.Get(FullPath);
                _isOpen = s != null;
            }
        }

        /// <summary>The store of the file; opens the database implicitly, as Notes does, when its file exists. Call under DbStore.Gate.</summary>
        internal DbStore Store()
        {
            var s = DbStore.Get(FullPath);
            if (s == null)
            {
                _isOpen = false;
                throw NotesError.Make("File does not exist (" + (FullPath ?? "no file name given") + ")");
            }
            _isOpen = true;
            return s;
        }

        public bool IsOpen { get { return _isOpen; } }

        /// <summary>Opens the database; throws a COMException "File does not exist" when its file is missing.</summary>
        public bool Open()
        {
            lock (DbStore.Gate)
                Store();
            return true;
        }

        public string Server { get { return _server; } }

        /// <summary>The full path for a local database, the path relative to the data folder for one on a server.</summary>
        public string FilePath
        {
            get { return string.IsNullOrWhiteSpace(_server) ? (FullPath ?? string.Empty) : NotesData.NormaliseFile(_file); }
        }

        public string Title
        {
            get { lock (DbStore.Gate) return Store().Title; }
            set
            {
                lock (DbStore.Gate)
                {
                    var s = Store();
                    s.Title = value ?? string.Empty;
                    s.Write();
                }
            }
        }

        /// <summary>16 hex digits, made with the database and kept in its file.</summary>
        public string ReplicaID
        {
            get { lock (DbStore.Gate) return Store().ReplicaId; }
        }

        /// <summary>6 = manager: the user owns the stand-in's data.</summary>
        public int CurrentAccessLevel
        {
            get { lock (DbStore.Gate) Store(); return 6; }
        }

        public bool IsPrivateAddressBook
        {
            get { return string.IsNullOrWhiteSpace(_server) && IsNamesFile; }
        }

        public bool IsPublicAddressBook
        {
            get { return !string.IsNullOrWhiteSpace(_server) && IsNamesFile; }
        }

        private bool IsNamesFile
        {
            get { return string.Equals(Path.GetFileName(NotesData.NormaliseFile(_file)), "names.nsf", StringComparison.OrdinalIgnoreCase); }
        }

        public NotesACL ACL
        {
            get { lock (DbStore.Gate) Store(); return new NotesACL(this); }
        }

        public NotesDocument CreateDocument()
        {
            lock (DbStore.Gate) Store();
            return new NotesDocument(this, (string)null);
        }

        /// <summary>Throws a COMException "Invalid universal id" for an unknown or deleted UNID, as Notes does.</summary>
        public NotesDocument GetDocumentByUNID(string unid)
        {
            lock (DbStore.Gate)
            {
                var r = Store().Find(unid);
                if (r == null) throw NotesError.Make("Invalid universal id");
                return new NotesDocument(this, r);
            }
        }

        /// <summary>By hex note id; throws a COMException for an unknown one.</summary>
        public NotesDocument GetDocumentByID(string noteId)
        {
            lock (DbStore.Gate)
            {
                var s = Store();
                int id;
                DocRecord r = null;
                if (noteId != null && int.TryParse(noteId.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out id))
                    r = s.FindByNoteId(id);
                if (r == null) throw NotesError.Make("Invalid or nonexistent document (note id " + noteId + ")");
                return new NotesDocument(this, r);
            }
        }

        /// <summary>Gets, or makes (unsaved), the profile document of (name, key).</summary>
        public NotesDocument GetProfileDocument(string profileName, string uniqueKey = null)
        {
            if (string.IsNullOrEmpty(profileName)) throw NotesError.Make("A profile document needs a name");
            lock (DbStore.Gate)
            {
                var r = Store().FindProfile(profileName, uniqueKey ?? string.Empty);
                if (r != null) return new NotesDocument(this, r);
                var d = new NotesDocument(this, NotesDocument.ProfileUnid(profileName, uniqueKey ?? string.Empty));
                d.ProfileName = profileName;
                d.ProfileKey = uniqueKey ?? string.Empty;
                return d;
            }
        }

        /// <summary>The view of that name (case-insensitive), or null; see ViewDef for the known views.</summary>
        public NotesView GetView(string name)
        {
            lock (DbStore.Gate) Store();
            var def = ViewDef.Find(name);
            return def == null ? null : new NotesView(this, def);
        }

        /// <summary>
        /// The documents (not profile documents) saved after <paramref name="cutoff"/> (null: all)
        /// that the formula selects; <paramref name="maxDocs"/> 0 means no limit.
        /// </summary>
        public NotesDocumentCollection Search(string formula, NotesDateTime cutoff, int maxDocs)
        {
            var f = Formula.Parse(formula);
            DateTime? after = cutoff == null || cutoff.Value == null ? (DateTime?)null : cutoff.Value.Local;
            var unids = new List<string>();
            lock (DbStore.Gate)
            {
                foreach (var r in Store().Docs)
                {
                    if (r.IsProfile) continue;
                    if (after.HasValue && r.Modified <= after.Value) continue;
                    if (!f.Matches(r.TextValues)) continue;
                    unids.Add(r.Unid);
                    if (maxDocs > 0 && unids.Count >= maxDocs) break;
                }
            }
            return new NotesDocumentCollection(this, unids);
        }

        internal List<string> Select(Func<DocRecord, bool> which)
        {
            var unids = new List<string>();
            lock (DbStore.Gate)
                foreach (var r in Store().Docs)
                    if (!r.IsProfile && which(r)) unids.Add(r.Unid);
            return unids;
        }

        /// <summary>Loads a document of the store for a collection or view; null when it is gone.</summary>
        internal NotesDocument Load(string unid)
        {
            lock (DbStore.Gate)
            {
                var r = Store().Find(unid);
                return r == null ? null : new NotesDocument(this, r);
            }
        }

        internal bool Exists(string unid)
        {
            lock (DbStore.Gate) return Store().Find(unid) != null;
        }

        public NotesNoteCollection CreateNoteCollection(bool selectAllFlag)
        {
            lock (DbStore.Gate) Store();
            return new NotesNoteCollection(this, selectAllFlag);
        }

        /// <summary>The stand-in holds no agents: always null.</summary>
        public NotesAgent GetAgent(string name)
        {
            lock (DbStore.Gate) Store();
            return null;
        }

        /// <summary>Nothing to sign in the stand-in.</summary>
        public void Sign(DBSIGN_TYPES documentType = DBSIGN_TYPES.DBSIGN_DOC_ALL, bool existingSigsOnly = false, string name = null, bool nameIsNoteid = false)
        {
            lock (DbStore.Gate) Store();
        }

        /// <summary>Deletes the database file.</summary>
        public void Remove()
        {
            lock (DbStore.Gate)
            {
                Store();
                File.Delete(FullPath);
                DbStore.Forget(FullPath);
                _isOpen = false;
            }
        }
    }

    /// <summary>Stand-in for the Notes COM NotesACL (only UniformAccess, kept in the database file).</summary>
    public class NotesACL
    {
        private readonly NotesDatabase _db;

        internal NotesACL(NotesDatabase db)
        {
            _db = db;
        }

        public bool UniformAccess
        {
            get { lock (DbStore.Gate) return _db.Store().UniformAccess; }
            set
            {
                lock (DbStore.Gate)
                {
                    var s = _db.Store();
                    s.UniformAccess = value;
                    s.Write();
                }
            }
        }
    }

    /// <summary>Stand-in for the Notes COM NotesAgent; the stand-in runs no agents.</summary>
    public class NotesAgent
    {
        internal NotesAgent()
        {
        }

        public void Run(string noteId = null)
        {
            throw NotesError.Make("Agents can't be run: the Notes stand-in holds no agents");
        }
    }

    /// <summary>
    /// Stand-in for the Notes COM NotesNoteCollection. The stand-in has no design notes (agents,
    /// forms, views), so only documents can be selected: with selectAllFlag true, BuildCollection
    /// collects the documents that SelectionFormula (when set) selects.
    /// </summary>
    public class NotesNoteCollection
    {
        private readonly NotesDatabase _db;
        private readonly bool _selectDocuments;
        private string _formula = string.Empty;
        private readonly List<string> _ids = new List<string>();

        internal NotesNoteCollection(NotesDatabase db, bool selectAllFlag)
        {
            _db = db;
            _selectDocuments = selectAllFlag;
        }

        public bool SelectAgents { get; set; }

        public string SelectionFormula
        {
            get { return _formula; }
            set { _formula = value ?? string.Empty; }
        }

        public void BuildCollection()
        {
            _ids.Clear();
            if (!_selectDocuments) return; // agents: none in the stand-in
            var f = string.IsNullOrWhiteSpace(_formula) ? null : Formula.Parse(_formula);
            lock (DbStore.Gate)
                foreach (var r in _db.Store().Docs)
                    if (!r.IsProfile && (f == null || f.Matches(r.TextValues)))
                        _ids.Add(r.NoteId.ToString("X"));
        }

        public int Count { get { return _ids.Count; } }

        /// <summary>"" when the collection is empty.</summary>
        public string GetFirstNoteId()
        {
            return _ids.Count > 0 ? _ids[0] : string.Empty;
        }

        /// <summary>"" after the last one.</summary>
        public string GetNextNoteId(string noteId)
        {
            int i = _ids.FindIndex(x => string.Equals(x, (noteId ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            return i >= 0 && i + 1 < _ids.Count ? _ids[i + 1] : string.Empty;
        }
    }

    /// <summary>Stand-in for the Notes COM NotesDbDirectory: finds the user's mail database.</summary>
    public class NotesDbDirectory
    {
        private readonly string _server;

        internal NotesDbDirectory(string server)
        {
            _server = server ?? string.Empty;
        }

        public string Name { get { return _server; } }

        /// <summary>
        /// Opens the mail database named by MailFile= (and MailServer=, empty or absent = local) in
        /// NOTES_DATA/notes.ini, as the Notes client takes it from its notes.ini.
        /// </summary>
        public NotesDatabase OpenMailDatabase()
        {
            string ini = Path.Combine(NotesData.Folder, "notes.ini");
            string mailFile = null, mailServer = string.Empty;
            if (File.Exists(ini))
            {
                foreach (var raw in File.ReadAllLines(ini))
                {
                    string line = raw.Trim();
                    int eq = line.IndexOf('=');
                    if (eq <= 0) continue;
                    string key = line.Substring(0, eq).Trim();
                    string val = line.Substring(eq + 1).Trim();
                    if (key.Equals("MailFile", StringComparison.OrdinalIgnoreCase)) mailFile = val;
                    else if (key.Equals("MailServer", StringComparison.OrdinalIgnoreCase)) mailServer = val;
                }
            }
            if (string.IsNullOrEmpty(mailFile))
                throw NotesError.Make("Your mail file can't be found: no MailFile= line in " + ini);
            var db = new NotesDatabase(mailServer, mailFile, false);
            db.Open();
            return db;
        }
    }
}
