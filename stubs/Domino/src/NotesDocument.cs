// Stand-in for the Lotus Notes COM interop (Domino6 / Domino8): NotesDocument. Each object holds a
// working copy of the document's items, as a Notes document object does; Save writes it to the
// database file, after which every other object fetched from the database sees it.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

#if DOMINO6
namespace Domino6
#else
namespace Domino8
#endif
{
    /// <summary>Stand-in for the Notes COM NotesDocument.</summary>
    public class NotesDocument
    {
        private readonly NotesDatabase _db;
        private string _unid;
        private int _noteId;
        private DateTime _created;
        private DateTime _modified;
        private bool _isNew;
        private bool _removed;
        internal string ProfileName;
        internal string ProfileKey;
        internal readonly List<NotesItem> ItemList = new List<NotesItem>();

        /// <summary>A new, unsaved document.</summary>
        internal NotesDocument(NotesDatabase db, string unid)
        {
            _db = db;
            _unid = unid ?? NewUnid();
            _created = DateTime.Now;
            _modified = _created;
            _isNew = true;
        }

        /// <summary>A working copy of a saved document.</summary>
        internal NotesDocument(NotesDatabase db, DocRecord r)
        {
            _db = db;
            _unid = r.Unid;
            _noteId = r.NoteId;
            _created = r.Created;
            _modified = r.Modified;
            ProfileName = r.ProfileName;
            ProfileKey = r.ProfileKey;
            ItemList.AddRange(NotesItem.ParseItems(r.ItemsXml, this));
        }

        internal static string NewUnid()
        {
            return Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        /// <summary>The fixed UNID of the profile document (name, key), so every object of it saves to one note.</summary>
        internal static string ProfileUnid(string name, string key)
        {
            using (var md5 = MD5.Create())
            {
                var h = md5.ComputeHash(Encoding.UTF8.GetBytes("$profile|" + (name ?? "").ToLowerInvariant() + "|" + (key ?? "").ToLowerInvariant()));
                return BitConverter.ToString(h).Replace("-", "");
            }
        }

        internal NotesDatabase Database { get { return _db; } }

        // ---- identity and state ----

        public string UniversalID { get { return _unid; } }

        /// <summary>Hex note id ("0" until the first save).</summary>
        public string NoteID { get { return _isNew ? "0" : _noteId.ToString("X"); } }

        /// <summary>Creation time; for a new document the moment it was created.</summary>
        public DateTime Created { get { return DateTime.SpecifyKind(_created, DateTimeKind.Unspecified); } }

        /// <summary>Time of the last save (for a new document its creation time).</summary>
        public DateTime LastModified { get { return DateTime.SpecifyKind(_modified, DateTimeKind.Unspecified); } }

        public bool IsNewNote { get { return _isNew; } }

        /// <summary>True once removed, through this object or any other, or by another process.</summary>
        public bool IsDeleted
        {
            get
            {
                if (_removed) return true;
                if (_isNew) return false;
                lock (DbStore.Gate)
                {
                    var s = DbStore.Get(_db.FullPath);
                    return s == null || s.Find(_unid) == null;
                }
            }
        }

        public bool IsValid { get { return !IsDeleted; } }

        internal bool IsProfileDoc { get { return ProfileName != null; } }

        public bool IsResponse { get { return ParentDocumentUNID.Length > 0; } }

        /// <summary>The UNID in $Ref ("" for a main document).</summary>
        public string ParentDocumentUNID
        {
            get
            {
                var it = FindItem("$Ref");
                if (it == null) return string.Empty;
                var v = it.TextValues();
                return v.Count == 0 ? string.Empty : v[0];
            }
        }

        /// <summary>The saved documents whose $Ref is this document's UNID.</summary>
        public NotesDocumentCollection Responses
        {
            get
            {
                var unids = new List<string>();
                lock (DbStore.Gate)
                {
                    var s = _db.Store();
                    foreach (var r in s.Docs)
                        if (string.Equals(r.Ref, _unid, StringComparison.OrdinalIgnoreCase))
                            unids.Add(r.Unid);
                }
                return new NotesDocumentCollection(_db, unids);
            }
        }

        // ---- items ----

        internal NotesItem FindItem(string name)
        {
            if (name == null) return null;
            foreach (var it in ItemList)
                if (string.Equals(it.ItemName, name, StringComparison.OrdinalIgnoreCase))
                    return it;
            return null;
        }

        private IEnumerable<NotesEmbeddedObject> Attachments()
        {
            foreach (var it in ItemList)
            {
                var rt = it as NotesRichTextItem;
                if (rt != null)
                    foreach (var eo in rt.Embedded) yield return eo;
            }
        }

        private static bool IsFileItem(string name)
        {
            return string.Equals(name, "$FILE", StringComparison.OrdinalIgnoreCase);
        }

        private NotesItem FileItem(NotesEmbeddedObject eo)
        {
            var it = new NotesItem(this, "$FILE", ItemKind.Attachment) { SyntheticFile = eo };
            it.Summary = false;
            return it;
        }

        /// <summary>A NotesItem[] of every item ($FILE items for the attachments included); null once the document is deleted.</summary>
        public object Items
        {
            get
            {
                if (IsDeleted) return null;
                var all = new List<NotesItem>(ItemList);
                foreach (var eo in Attachments()) all.Add(FileItem(eo));
                return all.ToArray();
            }
        }

        public bool HasItem(string name)
        {
            if (IsFileItem(name))
                foreach (var eo in Attachments()) return true;
            return FindItem(name) != null;
        }

        /// <summary>The item (a NotesRichTextItem for rich text), or null.</summary>
        public NotesItem GetFirstItem(string name)
        {
            if (IsFileItem(name))
            {
                foreach (var eo in Attachments()) return FileItem(eo);
                return null;
            }
            return FindItem(name);
        }

        /// <summary>An object[] of the values (string, double or DateTime); an empty array when the item is absent.</summary>
        public object GetItemValue(string name)
        {
            var it = GetFirstItem(name);
            return it == null ? new object[0] : it.ValueArray();
        }

        /// <summary>
        /// Sets the item to a string, number, DateTime or NotesDateTime, or an array or list of
        /// these (a multi-value item); an existing item of that name is replaced in place.
        /// </summary>
        public NotesItem ReplaceItemValue(string name, object value)
        {
            if (string.IsNullOrEmpty(name)) throw NotesError.Make("An item needs a name");
            ItemKind kind;
            var values = ValueConv.ToValues(value, out kind);
            if (string.Equals(name, "$Ref", StringComparison.OrdinalIgnoreCase) && kind == ItemKind.Text) kind = ItemKind.NoteRef;
            var it = new NotesItem(this, name, kind) { RawValues = values };
            var old = FindItem(name);
            if (old != null)
            {
                // As in Notes, the new item is plain: Names/Authors/Readers flags must be set again.
                ItemList[ItemList.IndexOf(old)] = it;
                old.Parent = null;
            }
            else
                ItemList.Add(it);
            return it;
        }

        public void RemoveItem(string name)
        {
            if (IsFileItem(name))
            {
                foreach (var eo in new List<NotesEmbeddedObject>(Attachments())) eo.Remove();
                return;
            }
            NotesItem it;
            while ((it = FindItem(name)) != null) DropItem(it);
        }

        internal void DropItem(NotesItem it)
        {
            ItemList.Remove(it);
            it.Parent = null;
        }

        internal void RemoveAttachmentsNamed(string fileName)
        {
            foreach (var eo in new List<NotesEmbeddedObject>(Attachments()))
                if (string.Equals(eo.Name, fileName, StringComparison.OrdinalIgnoreCase))
                    eo.Remove();
        }

        /// <summary>A new rich text item (an existing item of that name is replaced).</summary>
        public NotesRichTextItem CreateRichTextItem(string name)
        {
            if (string.IsNullOrEmpty(name)) throw NotesError.Make("An item needs a name");
            var rt = new NotesRichTextItem(this, name);
            var old = FindItem(name);
            if (old != null) { ItemList[ItemList.IndexOf(old)] = rt; old.Parent = null; }
            else ItemList.Add(rt);
            return rt;
        }

        /// <summary>The attachment of that file name, or null.</summary>
        public NotesEmbeddedObject GetAttachment(string fileName)
        {
            foreach (var eo in Attachments())
                if (string.Equals(eo.Name, fileName, StringComparison.OrdinalIgnoreCase))
                    return eo;
            return null;
        }

        /// <summary>The root MIME entity of the item, or null when the item is absent or not MIME.</summary>
        public NotesMIMEEntity GetMIMEEntity(string itemName = "Body")
        {
            var it = FindItem(itemName ?? "Body");
            return it != null && it.Kind == ItemKind.Mime ? it.MimeRoot : null;
        }

        /// <summary>A new MIME_PART item with an empty root entity (an existing item of that name is replaced).</summary>
        public NotesMIMEEntity CreateMIMEEntity(string itemName = "Body")
        {
            itemName = itemName ?? "Body";
            var it = new NotesItem(this, itemName, ItemKind.Mime);
            it.MimeRoot = new NotesMIMEEntity(it, null);
            it.MimeRoot.CreateHeader("MIME-Version").SetHeaderVal("1.0");
            var old = FindItem(itemName);
            if (old != null) { ItemList[ItemList.IndexOf(old)] = it; old.Parent = null; }
            else ItemList.Add(it);
            return it.MimeRoot;
        }

        // ---- form, copy, responses ----

        /// <summary>The stand-in has no forms: nothing is computed and the document always validates.</summary>
        public bool ComputeWithForm(bool doDataTypes, bool raiseError)
        {
            return true;
        }

        internal XElement ItemsToXml()
        {
            var e = new XElement("Items");
            foreach (var it in ItemList) e.Add(it.ToXml());
            return e;
        }

        /// <summary>Copies every item into <paramref name="target"/>; with replace false, items the target already has are kept.</summary>
        public void CopyAllItems(NotesDocument target, bool replace = false)
        {
            if (target == null) throw NotesError.Make("CopyAllItems needs a target document");
            foreach (var copy in NotesItem.ParseItems(ItemsToXml(), target))
            {
                var old = target.FindItem(copy.ItemName);
                if (old == null) target.ItemList.Add(copy);
                else if (replace) { target.ItemList[target.ItemList.IndexOf(old)] = copy; old.Parent = null; }
            }
        }

        /// <summary>Saves a copy in <paramref name="db"/> (same UNID unless that database already has it) and returns it.</summary>
        public NotesDocument CopyToDatabase(NotesDatabase db)
        {
            if (db == null) throw NotesError.Make("CopyToDatabase needs a database");
            NotesDocument copy;
            lock (DbStore.Gate)
            {
                var target = db.Store();
                copy = new NotesDocument(db, target.Find(_unid) == null ? _unid : null);
            }
            copy._created = _created;
            CopyAllItems(copy, true);
            copy.Save(true, false, false);
            return copy;
        }

        /// <summary>Makes this document a response to <paramref name="parent"/> ($Ref); takes effect on Save.</summary>
        public void MakeResponse(NotesDocument parent)
        {
            if (parent == null) throw NotesError.Make("MakeResponse needs a document");
            var it = ReplaceItemValue("$Ref", parent.UniversalID);
            it.Kind = ItemKind.NoteRef;
            it.Summary = true;
        }

        // ---- save and remove ----

        /// <summary>Writes the document to its database (always: the stand-in has no save conflicts).</summary>
        public bool Save(bool force, bool makeResponse = false, bool markRead = false)
        {
            if (_removed) throw NotesError.Make("Document has been deleted");
            lock (DbStore.Gate)
            {
                var s = _db.Store();
                var existing = s.Find(_unid);
                if (!_isNew && existing == null)
                    throw NotesError.Make("Document has been deleted (UNID " + _unid + ")");
                int noteId = existing != null ? existing.NoteId : s.TakeNoteId();
                DateTime now = DateTime.Now;
                if (existing != null && now <= existing.Modified) now = existing.Modified.AddTicks(1);
                var r = new DocRecord
                {
                    Unid = _unid,
                    NoteId = noteId,
                    Created = existing != null ? existing.Created : _created,
                    Modified = now,
                    ProfileName = ProfileName,
                    ProfileKey = ProfileKey,
                    ItemsXml = ItemsToXml(),
                };
                s.Put(r);
                s.Write();
                _noteId = noteId;
                _created = r.Created;
                _modified = now;
                _isNew = false;
            }
            return true;
        }

        /// <summary>Deletes the document from its database.</summary>
        public bool Remove(bool force)
        {
            if (!_isNew && !_removed)
            {
                lock (DbStore.Gate)
                {
                    var s = DbStore.Get(_db.FullPath);
                    if (s != null && s.Delete(_unid))
                        s.Write();
                }
            }
            _removed = true;
            return true;
        }
    }
}
