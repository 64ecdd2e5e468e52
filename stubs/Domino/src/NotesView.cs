// Stand-in for the Lotus Notes COM interop (Domino6 / Domino8): NotesView,
// NotesViewEntryCollection and NotesDocumentCollection, plus the definitions of the views the
// stand-in knows. Views list documents in a stable order (the order of their first save) and
// work on a snapshot taken at Refresh / first use.
using System;
using System.Collections.Generic;

#if DOMINO6
namespace Domino6
#else
namespace Domino8
#endif
{
    /// <summary>A view the stand-in knows: its name, its selection and the item its first (sorted) column shows.</summary>
    internal sealed class ViewDef
    {
        public string Name;
        public string[] Forms;       // null: every document
        public string KeyItem;       // item GetDocumentByKey compares with
        public bool PersonKey;       // keys also match the abbreviated form of a hierarchical name

        private static readonly string[] Calendar = { "Appointment", "Notice" };
        private static readonly string[] ToDo = { "Task" };
        private static readonly string[] Journal = { "JournalEntry", "CleanSheet" };
        private static readonly string[] Person = { "Person" };
        private static readonly string[] Group = { "Group" };

        private static readonly ViewDef[] All =
        {
            new ViewDef { Name = "($Calendar)", Forms = Calendar, KeyItem = "CalendarDateTime" },
            new ViewDef { Name = "($ToDo)", Forms = ToDo, KeyItem = "Subject" },
            new ViewDef { Name = "($Journal)", Forms = Journal, KeyItem = "Subject" },
            new ViewDef { Name = "($All)", Forms = null, KeyItem = "Subject" },
            new ViewDef { Name = "($People)", Forms = Person, KeyItem = "FullName", PersonKey = true },
            new ViewDef { Name = "People", Forms = Person, KeyItem = "FullName", PersonKey = true },
            new ViewDef { Name = "($Users)", Forms = Person, KeyItem = "FullName", PersonKey = true },
            new ViewDef { Name = "Groups", Forms = Group, KeyItem = "ListName", PersonKey = true },
            new ViewDef { Name = "($Mail_Groups)", Forms = Group, KeyItem = "ListName", PersonKey = true },
        };

        public static ViewDef Find(string name)
        {
            if (name == null) return null;
            foreach (var d in All)
                if (string.Equals(d.Name, name.Trim(), StringComparison.OrdinalIgnoreCase)) return d;
            return null;
        }

        public bool Selects(DocRecord r)
        {
            if (Forms == null) return true;
            var form = r.TextValues("Form");
            if (form == null) return false;
            foreach (var f in form)
                foreach (var want in Forms)
                    if (string.Equals(f, want, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
    }

    /// <summary>Stand-in for the Notes COM NotesView.</summary>
    public class NotesView
    {
        private readonly NotesDatabase _db;
        private readonly ViewDef _def;
        private List<string> _unids;

        internal NotesView(NotesDatabase db, ViewDef def)
        {
            _db = db;
            _def = def;
            AutoUpdate = true;
        }

        /// <summary>True (the default): the view is re-read at GetFirstDocument, AllEntries and EntryCount.</summary>
        public bool AutoUpdate { get; set; }

        public void Refresh()
        {
            _unids = _db.Select(_def.Selects);
        }

        private List<string> Entries(bool allowUpdate)
        {
            if (_unids == null || (allowUpdate && AutoUpdate)) Refresh();
            return _unids;
        }

        public NotesDocument GetFirstDocument()
        {
            return NextFrom(Entries(true), 0);
        }

        /// <summary>The document after <paramref name="doc"/> (found by UNID, so it works after doc was saved or removed).</summary>
        public NotesDocument GetNextDocument(NotesDocument doc)
        {
            if (doc == null) return null;
            var list = Entries(false);
            int i = list.FindIndex(u => string.Equals(u, doc.UniversalID, StringComparison.OrdinalIgnoreCase));
            return i < 0 ? null : NextFrom(list, i + 1);
        }

        private NotesDocument NextFrom(List<string> list, int start)
        {
            for (int i = start; i < list.Count; i++)
            {
                var d = _db.Load(list[i]);
                if (d != null) return d;
            }
            return null;
        }

        /// <summary>
        /// The first document whose key item (FullName in person views, ListName in group views,
        /// any of its values) equals the key, case-insensitive; with exact false, starts with it.
        /// </summary>
        public NotesDocument GetDocumentByKey(object key, bool exact = false)
        {
            object k = key;
            var arr = key as Array;
            if (arr != null && !(key is string)) k = arr.Length > 0 ? arr.GetValue(0) : null;
            string want = k == null ? string.Empty : Convert.ToString(k, System.Globalization.CultureInfo.CurrentCulture);
            var wanted = new List<string> { want };
            if (_def.PersonKey)
            {
                string abbr = NameUtil.Abbreviate(want);
                if (!string.Equals(abbr, want, StringComparison.OrdinalIgnoreCase)) wanted.Add(abbr);
            }
            string found = null;
            lock (DbStore.Gate)
            {
                var s = _db.Store();
                foreach (var unid in Entries(true))
                {
                    var r = s.Find(unid);
                    if (r == null) continue;
                    var vals = r.TextValues(_def.KeyItem);
                    if (vals == null) continue;
                    foreach (var v in vals)
                    {
                        var forms = new List<string> { v };
                        if (_def.PersonKey) forms.Add(NameUtil.Abbreviate(v));
                        foreach (var f in forms)
                            foreach (var w in wanted)
                                if (exact ? string.Equals(f, w, StringComparison.OrdinalIgnoreCase)
                                          : f.StartsWith(w, StringComparison.OrdinalIgnoreCase))
                                    found = r.Unid;
                        if (found != null) break;
                    }
                    if (found != null) break;
                }
            }
            return found == null ? null : _db.Load(found);
        }

        public NotesViewEntryCollection AllEntries
        {
            get { return new NotesViewEntryCollection(_db, new List<string>(Entries(true))); }
        }

        public int EntryCount
        {
            get { return Entries(true).Count; }
        }
    }

    /// <summary>Stand-in for the Notes COM NotesViewEntryCollection (Count and RemoveAll only).</summary>
    public class NotesViewEntryCollection
    {
        private readonly NotesDatabase _db;
        private readonly List<string> _unids;

        internal NotesViewEntryCollection(NotesDatabase db, List<string> unids)
        {
            _db = db;
            _unids = unids;
        }

        public int Count { get { return _unids.Count; } }

        /// <summary>Deletes every document of the collection (one write of the database file).</summary>
        public void RemoveAll(bool force)
        {
            lock (DbStore.Gate)
            {
                var s = _db.Store();
                bool any = false;
                foreach (var u in _unids) any |= s.Delete(u);
                if (any) s.Write();
            }
            _unids.Clear();
        }
    }

    /// <summary>Stand-in for the Notes COM NotesDocumentCollection: a fixed list of documents.</summary>
    public class NotesDocumentCollection
    {
        private readonly NotesDatabase _db;
        private readonly List<string> _unids;

        internal NotesDocumentCollection(NotesDatabase db, List<string> unids)
        {
            _db = db;
            _unids = unids;
        }

        public int Count { get { return _unids.Count; } }

        public NotesDocument GetFirstDocument()
        {
            return From(0);
        }

        public NotesDocument GetNextDocument(NotesDocument doc)
        {
            if (doc == null) return null;
            int i = _unids.FindIndex(u => string.Equals(u, doc.UniversalID, StringComparison.OrdinalIgnoreCase));
            return i < 0 ? null : From(i + 1);
        }

        /// <summary>1-based; null past the end (or for a document removed since).</summary>
        public NotesDocument GetNthDocument(int n)
        {
            if (n < 1 || n > _unids.Count) return null;
            return _db.Load(_unids[n - 1]);
        }

        private NotesDocument From(int start)
        {
            for (int i = start; i < _unids.Count; i++)
            {
                var d = _db.Load(_unids[i]);
                if (d != null) return d;
            }
            return null;
        }
    }
}
