// Stand-in for the Lotus Notes COM interop (Domino6 / Domino8): the on-disk store behind it.
// A database is one XML file under the folder named by NOTES_DATA (local databases) or under
// NOTES_DATA/servers/<server>/ (databases "on a server"). One in-memory copy per file is shared by
// every NotesDatabase object of the process; it is written back on every save or removal and read
// again when another process (or the other interop assembly) changed the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

#if DOMINO6
namespace Domino6
#else
namespace Domino8
#endif
{
    /// <summary>The Notes errors: every one is a COMException with the Notes HRESULT.</summary>
    internal static class NotesError
    {
        /// <summary>0x80040FA0, the HRESULT the Notes COM classes use for every Notes error.</summary>
        public const int HResult = -2147217504;

        public static COMException Make(string message)
        {
            return new COMException("Notes error: " + message, HResult);
        }
    }

    /// <summary>Where the data lives: NOTES_DATA, read at each use.</summary>
    internal static class NotesData
    {
        public static string Folder
        {
            get
            {
                string v = Environment.GetEnvironmentVariable("NOTES_DATA");
                if (string.IsNullOrEmpty(v))
                    v = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "NotesData");
                return Path.GetFullPath(v);
            }
        }

        public static string NormaliseFile(string file)
        {
            if (file == null) return string.Empty;
            return file.Trim().Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>Full path of the file of database <paramref name="file"/> on <paramref name="server"/> ("" = local).</summary>
        public static string DatabasePath(string server, string file)
        {
            string f = NormaliseFile(file);
            if (f.Length == 0) return null;
            if (string.IsNullOrWhiteSpace(server))
                return Path.IsPathRooted(f) ? Path.GetFullPath(f) : Path.GetFullPath(Path.Combine(Folder, f));
            f = f.TrimStart(Path.DirectorySeparatorChar);
            return Path.GetFullPath(Path.Combine(Folder, "servers", ServerFolder(server), f));
        }

        /// <summary>"CN=Mail01/O=Acme" and "Mail01/Acme" both give the folder "Mail01_Acme".</summary>
        public static string ServerFolder(string server)
        {
            string abbreviated = NameUtil.Abbreviate(server.Trim());
            var sb = new StringBuilder();
            foreach (char c in abbreviated)
                sb.Append(char.IsLetterOrDigit(c) || c == ' ' || c == '-' || c == '_' || c == '.' ? c : '_');
            string s = sb.ToString().Trim().Trim('.');
            return s.Length == 0 ? "_" : s;
        }

        public static StringComparer PathComparer
        {
            get { return Path.DirectorySeparatorChar == '\\' ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal; }
        }
    }

    /// <summary>Notes name forms: canonical "CN=Ann Lee/OU=Sales/O=Org" and abbreviated "Ann Lee/Sales/Org".</summary>
    internal static class NameUtil
    {
        private static string[] Parts(string name)
        {
            return name.Split('/');
        }

        private static bool HasKey(string part, out string key, out string value)
        {
            int eq = part.IndexOf('=');
            key = value = null;
            if (eq <= 0) return false;
            key = part.Substring(0, eq).Trim();
            if (key.Length > 2 || key.Length == 0) return false;
            foreach (char c in key) if (!char.IsLetter(c)) return false;
            value = part.Substring(eq + 1).Trim();
            return true;
        }

        public static bool IsCanonical(string name)
        {
            string k, v;
            return name != null && name.Contains("/") && HasKey(Parts(name)[0], out k, out v);
        }

        public static string Abbreviate(string name)
        {
            if (string.IsNullOrEmpty(name)) return name ?? string.Empty;
            if (!name.Contains("/"))
            {
                string k, v;
                return HasKey(name, out k, out v) && k.Equals("CN", StringComparison.OrdinalIgnoreCase) ? v : name;
            }
            var parts = Parts(name);
            for (int i = 0; i < parts.Length; i++)
            {
                string k, v;
                parts[i] = HasKey(parts[i], out k, out v) ? v : parts[i].Trim();
            }
            return string.Join("/", parts);
        }

        public static string Canonicalize(string name)
        {
            if (string.IsNullOrEmpty(name) || !name.Contains("/")) return name ?? string.Empty;
            if (IsCanonical(name))
            {
                var cp = Parts(name);
                for (int i = 0; i < cp.Length; i++) cp[i] = cp[i].Trim();
                return string.Join("/", cp);
            }
            var parts = Parts(name);
            int n = parts.Length;
            bool country = n >= 3 && parts[n - 1].Trim().Length == 2;
            int org = country ? n - 2 : n - 1;
            var sb = new StringBuilder();
            for (int i = 0; i < n; i++)
            {
                string p = parts[i].Trim();
                string k, v;
                if (HasKey(p, out k, out v)) { p = v; }
                string key = i == 0 ? "CN" : i == org ? "O" : (country && i == n - 1) ? "C" : "OU";
                if (i > 0) sb.Append('/');
                sb.Append(key).Append('=').Append(p);
            }
            return sb.ToString();
        }

        public static string Component(string name, string key)
        {
            if (string.IsNullOrEmpty(name)) return string.Empty;
            string canonical = Canonicalize(name);
            if (!canonical.Contains("/"))
                return key == "CN" ? Abbreviate(canonical) : string.Empty;
            foreach (var p in Parts(canonical))
            {
                string k, v;
                if (HasKey(p, out k, out v) && k.Equals(key, StringComparison.OrdinalIgnoreCase))
                    return v;
            }
            return string.Empty;
        }
    }

    /// <summary>Strings in XML: characters XML can't hold are kept through base64.</summary>
    internal static class XmlText
    {
        public static XElement Element(string name, string text)
        {
            var e = new XElement(name);
            Set(e, text);
            return e;
        }

        public static void Set(XElement e, string text)
        {
            text = text ?? string.Empty;
            bool ok = true;
            for (int i = 0; i < text.Length && ok; i++)
            {
                char c = text[i];
                if (char.IsHighSurrogate(c) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1])) { i++; continue; }
                ok = c == '\t' || c == '\n' || c == '\r' || (c >= 0x20 && c <= 0xD7FF) || (c >= 0xE000 && c <= 0xFFFD);
            }
            if (ok)
                e.Value = text;
            else
            {
                e.SetAttributeValue("b64", "1");
                e.Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
            }
        }

        public static string Get(XElement e)
        {
            if (e == null) return string.Empty;
            if ((string)e.Attribute("b64") == "1")
                return Encoding.UTF8.GetString(Convert.FromBase64String(e.Value));
            return e.Value;
        }

        public static string Date(DateTime d)
        {
            return d.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>Reads a stored instant back as local time.</summary>
        public static DateTime ParseDate(string s)
        {
            var d = DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (d.Kind == DateTimeKind.Utc) d = d.ToLocalTime();
            return DateTime.SpecifyKind(d, DateTimeKind.Local);
        }

        public static bool Bool(XElement e, string attr)
        {
            return (string)e.Attribute(attr) == "1";
        }
    }

    /// <summary>One saved document of a database: its header and its items as XML.</summary>
    internal sealed class DocRecord
    {
        public string Unid;
        public int NoteId;
        public DateTime Created;   // local time
        public DateTime Modified;  // local time
        public string ProfileName; // null for an ordinary document
        public string ProfileKey;
        public XElement ItemsXml;  // <Items>
        private List<NotesItem> _parsed;

        public bool IsProfile { get { return ProfileName != null; } }

        /// <summary>The items, parsed once for views and formulas; not handed out to callers.</summary>
        public List<NotesItem> Items
        {
            get { return _parsed ?? (_parsed = NotesItem.ParseItems(ItemsXml, null)); }
        }

        public NotesItem FindItem(string name)
        {
            foreach (var it in Items)
                if (string.Equals(it.Name, name, StringComparison.OrdinalIgnoreCase))
                    return it;
            return null;
        }

        /// <summary>Values as text for formulas and view keys; null when the item is absent.</summary>
        public List<string> TextValues(string name)
        {
            var it = FindItem(name);
            return it == null ? null : it.TextValues();
        }

        public string Ref
        {
            get
            {
                var v = TextValues("$Ref");
                return v == null || v.Count == 0 ? string.Empty : v[0];
            }
        }

        public XElement ToXml()
        {
            var e = new XElement("Document",
                new XAttribute("unid", Unid),
                new XAttribute("noteId", NoteId.ToString("X", CultureInfo.InvariantCulture)),
                new XAttribute("created", XmlText.Date(Created)),
                new XAttribute("modified", XmlText.Date(Modified)));
            if (ProfileName != null)
            {
                e.SetAttributeValue("profile", ProfileName);
                e.SetAttributeValue("profileKey", ProfileKey ?? string.Empty);
            }
            e.Add(new XElement(ItemsXml));
            return e;
        }

        public static DocRecord FromXml(XElement e)
        {
            return new DocRecord
            {
                Unid = ((string)e.Attribute("unid")).ToUpperInvariant(),
                NoteId = int.Parse((string)e.Attribute("noteId"), NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                Created = XmlText.ParseDate((string)e.Attribute("created")),
                Modified = XmlText.ParseDate((string)e.Attribute("modified")),
                ProfileName = (string)e.Attribute("profile"),
                ProfileKey = (string)e.Attribute("profileKey"),
                ItemsXml = e.Element("Items") ?? new XElement("Items"),
            };
        }
    }

    /// <summary>The in-memory copy of one database file.</summary>
    internal sealed class DbStore
    {
        /// <summary>One lock for every store of the process: simple, and fast enough for a stand-in.</summary>
        public static readonly object Gate = new object();
        private static readonly Dictionary<string, DbStore> Cache = new Dictionary<string, DbStore>(NotesData.PathComparer);

        public readonly string FullPath;
        public string ReplicaId;
        public string Title;
        public int NextNoteId = 0x8F6;
        public bool UniformAccess;
        public DateTime Created;
        public readonly List<DocRecord> Docs = new List<DocRecord>();
        private readonly Dictionary<string, DocRecord> _byUnid = new Dictionary<string, DocRecord>(StringComparer.OrdinalIgnoreCase);
        private DateTime _stampTime;
        private long _stampLength = -1;
        private string _writeId;

        private DbStore(string fullPath)
        {
            FullPath = fullPath;
        }

        /// <summary>The store of an existing file (null when the file does not exist); call under Gate.</summary>
        public static DbStore Get(string fullPath)
        {
            if (fullPath == null) return null;
            var fi = new FileInfo(fullPath);
            if (!fi.Exists)
            {
                Cache.Remove(fullPath);
                return null;
            }
            DbStore s;
            if (Cache.TryGetValue(fullPath, out s) && s._stampLength == fi.Length && s._stampTime == fi.LastWriteTimeUtc
                && (DateTime.UtcNow - s._stampTime > TimeSpan.FromSeconds(2) || s.HeadMatches()))
                return s;
            s = Load(fullPath, fi);
            Cache[fullPath] = s;
            return s;
        }

        /// <summary>Creates the database file when it does not exist; call under Gate.</summary>
        public static DbStore Create(string fullPath)
        {
            var s = Get(fullPath);
            if (s != null) return s;
            string dir = Path.GetDirectoryName(fullPath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            s = NewStore(fullPath);
            s.Write();
            Cache[fullPath] = s;
            return s;
        }

        public static void Forget(string fullPath)
        {
            if (fullPath != null) Cache.Remove(fullPath);
        }

        private static DbStore NewStore(string fullPath)
        {
            var s = new DbStore(fullPath);
            var bytes = new byte[8];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            s.ReplicaId = BitConverter.ToString(bytes).Replace("-", "");
            s.Title = Path.GetFileNameWithoutExtension(fullPath);
            s.Created = DateTime.Now;
            return s;
        }

        private static DbStore Load(string fullPath, FileInfo fi)
        {
            if (fi.Length == 0)
            {
                // An empty file is an empty database: it gets its identity now and keeps it.
                var fresh = NewStore(fullPath);
                try
                {
                    fresh.Write();
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    // Read-only: derive a stable replica id from the path instead.
                    using (var md5 = MD5.Create())
                        fresh.ReplicaId = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(fullPath)), 0, 8).Replace("-", "");
                    fresh._stampLength = 0;
                    fresh._stampTime = fi.LastWriteTimeUtc;
                }
                return fresh;
            }

            XDocument xd;
            try
            {
                using (var fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    xd = XDocument.Load(fs, LoadOptions.None);
            }
            catch (XmlException e)
            {
                throw NotesError.Make("Database " + fullPath + " is not a valid stand-in database file (" + e.Message + ")");
            }
            var root = xd.Root;
            if (root == null || root.Name.LocalName != "NotesDatabase")
                throw NotesError.Make("Database " + fullPath + " is not a valid stand-in database file (root element NotesDatabase expected)");
            var s = new DbStore(fullPath)
            {
                _writeId = (string)root.Attribute("writeId"),
                ReplicaId = (string)root.Attribute("replicaId"),
                Title = (string)root.Attribute("title") ?? Path.GetFileNameWithoutExtension(fullPath),
                UniformAccess = XmlText.Bool(root, "uniformAccess"),
            };
            string created = (string)root.Attribute("created");
            s.Created = created != null ? XmlText.ParseDate(created) : fi.CreationTime;
            string next = (string)root.Attribute("nextNoteId");
            if (next != null) s.NextNoteId = int.Parse(next, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(s.ReplicaId))
                throw NotesError.Make("Database " + fullPath + " has no replicaId");
            foreach (var de in root.Elements("Document"))
            {
                var r = DocRecord.FromXml(de);
                s.Docs.Add(r);
                s._byUnid[r.Unid] = r;
                if (r.NoteId >= s.NextNoteId) s.NextNoteId = r.NoteId + 4;
            }
            // Stamp taken after reading: a write in between is seen on the next access.
            fi.Refresh();
            s._stampLength = fi.Length;
            s._stampTime = fi.LastWriteTimeUtc;
            return s;
        }

        /// <summary>
        /// For a file written in the last moments, where the clock of the file system may not
        /// tell two writes apart: is the write id at the head of the file still ours?
        /// </summary>
        private bool HeadMatches()
        {
            try
            {
                var buf = new byte[512];
                int n;
                using (var fs = new FileStream(FullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    n = fs.Read(buf, 0, buf.Length);
                return _writeId != null && Encoding.UTF8.GetString(buf, 0, n).Contains("writeId=\"" + _writeId + "\"");
            }
            catch (IOException)
            {
                return false;
            }
        }

        public DocRecord Find(string unid)
        {
            DocRecord r;
            return unid != null && _byUnid.TryGetValue(unid.Trim(), out r) ? r : null;
        }

        public DocRecord FindByNoteId(int noteId)
        {
            foreach (var r in Docs) if (r.NoteId == noteId) return r;
            return null;
        }

        public DocRecord FindProfile(string name, string key)
        {
            foreach (var r in Docs)
                if (r.IsProfile && string.Equals(r.ProfileName, name, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(r.ProfileKey ?? "", key ?? "", StringComparison.OrdinalIgnoreCase))
                    return r;
            return null;
        }

        public int TakeNoteId()
        {
            int id = NextNoteId;
            NextNoteId += 4;
            return id;
        }

        /// <summary>Adds the record, or replaces the one with the same UNID in place (order is kept).</summary>
        public void Put(DocRecord r)
        {
            DocRecord old;
            if (_byUnid.TryGetValue(r.Unid, out old))
                Docs[Docs.IndexOf(old)] = r;
            else
                Docs.Add(r);
            _byUnid[r.Unid] = r;
        }

        public bool Delete(string unid)
        {
            var r = Find(unid);
            if (r == null) return false;
            Docs.Remove(r);
            _byUnid.Remove(r.Unid);
            return true;
        }

        /// <summary>Rewrites the whole file (through a temporary file, so a reader never sees half of it).</summary>
        public void Write()
        {
            _writeId = Guid.NewGuid().ToString("N");
            var root = new XElement("NotesDatabase",
                new XAttribute("version", "1"),
                new XAttribute("writeId", _writeId),
                new XAttribute("replicaId", ReplicaId),
                new XAttribute("title", Title ?? string.Empty),
                new XAttribute("created", XmlText.Date(Created)),
                new XAttribute("nextNoteId", NextNoteId.ToString("X", CultureInfo.InvariantCulture)),
                new XAttribute("uniformAccess", UniformAccess ? "1" : "0"));
            foreach (var r in Docs) root.Add(r.ToXml());
            var settings = new XmlWriterSettings
            {
                Indent = true,
                Encoding = new UTF8Encoding(false),
                NewLineHandling = NewLineHandling.Entitize,
            };
            string tmp = FullPath + ".tmp" + System.Diagnostics.Process.GetCurrentProcess().Id;
            using (var w = XmlWriter.Create(tmp, settings))
                new XDocument(root).Save(w);
            try
            {
                if (File.Exists(FullPath))
                    File.Replace(tmp, FullPath, null);
                else
                    File.Move(tmp, FullPath);
            }
            catch (Exception e) when (e is IOException || e is PlatformNotSupportedException || e is UnauthorizedAccessException)
            {
                File.Copy(tmp, FullPath, true);
                File.Delete(tmp);
            }
            var fi = new FileInfo(FullPath);
            _stampLength = fi.Length;
            _stampTime = fi.LastWriteTimeUtc;
        }
    }
}
