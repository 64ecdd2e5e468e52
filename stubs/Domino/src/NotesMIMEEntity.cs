// Stand-in for the Lotus Notes COM interop (Domino6 / Domino8): NotesMIMEEntity, NotesMIMEHeader
// and NotesStream. A MIME item holds a tree of entities (headers, content, children) that is saved
// with its document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;

#if DOMINO6
namespace Domino6
#else
namespace Domino8
#endif
{
    /// <summary>Stand-in for the Notes COM NotesMIMEEntity.</summary>
    public class NotesMIMEEntity
    {
        internal NotesItem OwnerItem;            // the MIME_PART item holding the tree
        internal NotesMIMEEntity ParentEntity;   // null for the root
        internal readonly List<NotesMIMEEntity> Children = new List<NotesMIMEEntity>();
        internal readonly List<NotesMIMEHeader> Headers = new List<NotesMIMEHeader>();
        internal byte[] Content = new byte[0];
        internal MIME_ENCODING Encoding = MIME_ENCODING.ENC_NONE;
        private string _preamble = string.Empty;

        internal NotesMIMEEntity(NotesItem owner, NotesMIMEEntity parent)
        {
            OwnerItem = owner;
            ParentEntity = parent;
        }

        private NotesMIMEHeader FindHeader(string name)
        {
            foreach (var h in Headers)
                if (string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase)) return h;
            return null;
        }

        private string ContentTypeValue
        {
            get
            {
                var h = FindHeader("Content-Type");
                return h == null ? string.Empty : h.Value;
            }
        }

        private static string Param(string headerValue, string param)
        {
            var parts = headerValue.Split(';');
            for (int i = 1; i < parts.Length; i++)
            {
                int eq = parts[i].IndexOf('=');
                if (eq < 0) continue;
                if (string.Equals(parts[i].Substring(0, eq).Trim(), param, StringComparison.OrdinalIgnoreCase))
                    return parts[i].Substring(eq + 1).Trim().Trim('"');
            }
            return null;
        }

        /// <summary>"text" for "text/html; charset=UTF-8" (lower case; "text" when there is no Content-Type).</summary>
        public string ContentType
        {
            get
            {
                string v = ContentTypeValue.Split(';')[0].Trim();
                if (v.Length == 0) return "text";
                int slash = v.IndexOf('/');
                return (slash < 0 ? v : v.Substring(0, slash)).Trim().ToLowerInvariant();
            }
        }

        /// <summary>"html" for "text/html; charset=UTF-8" (lower case; "plain" when there is no Content-Type).</summary>
        public string ContentSubType
        {
            get
            {
                string v = ContentTypeValue.Split(';')[0].Trim();
                if (v.Length == 0) return "plain";
                int slash = v.IndexOf('/');
                return slash < 0 ? string.Empty : v.Substring(slash + 1).Trim().ToLowerInvariant();
            }
        }

        /// <summary>The content decoded with the charset of its Content-Type (UTF-8 when none is given).</summary>
        public string ContentAsText
        {
            get
            {
                Encoding enc = System.Text.Encoding.UTF8;
                string cs = Param(ContentTypeValue, "charset");
                if (!string.IsNullOrEmpty(cs))
                {
                    try { enc = System.Text.Encoding.GetEncoding(cs); }
                    catch (ArgumentException) { }
                }
                return enc.GetString(Content);
            }
        }

        /// <summary>The boundary line that precedes this entity in its multipart parent ("" for the root).</summary>
        public string BoundaryStart
        {
            get
            {
                if (ParentEntity == null) return string.Empty;
                string b = Param(ParentEntity.ContentTypeValue, "boundary");
                return string.IsNullOrEmpty(b) ? string.Empty : "--" + b;
            }
        }

        public string Preamble
        {
            get { return _preamble; }
            set { _preamble = value ?? string.Empty; }
        }

        /// <summary>A NotesMIMEHeader[] of this entity's headers.</summary>
        public object HeaderObjects
        {
            get { return Headers.ToArray(); }
        }

        /// <summary>
        /// Adds a child (before <paramref name="nextSibling"/> when given, else last). A parent that
        /// is not multipart becomes "multipart/mixed" with a boundary.
        /// </summary>
        public NotesMIMEEntity CreateChildEntity(NotesMIMEEntity nextSibling = null)
        {
            if (!string.Equals(ContentType, "multipart", StringComparison.Ordinal) || Param(ContentTypeValue, "boundary") == null)
            {
                var h = FindHeader("Content-Type") ?? AddHeader("Content-Type");
                h.Value = "multipart/mixed; boundary=\"=_" + Guid.NewGuid().ToString("N").ToUpperInvariant() + "\"";
            }
            var child = new NotesMIMEEntity(OwnerItem, this);
            int at = nextSibling == null ? -1 : Children.IndexOf(nextSibling);
            if (at < 0) Children.Add(child); else Children.Insert(at, child);
            return child;
        }

        private NotesMIMEHeader AddHeader(string name)
        {
            var h = new NotesMIMEHeader(this, name);
            Headers.Add(h);
            return h;
        }

        /// <summary>The header of that name (an existing one of the same name is returned, not doubled).</summary>
        public NotesMIMEHeader CreateHeader(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw NotesError.Make("A MIME header needs a name");
            return FindHeader(name.Trim()) ?? AddHeader(name.Trim());
        }

        public NotesMIMEEntity GetFirstChildEntity()
        {
            return Children.Count > 0 ? Children[0] : null;
        }

        public NotesMIMEEntity GetNextSibling()
        {
            if (ParentEntity == null) return null;
            int i = ParentEntity.Children.IndexOf(this);
            return i >= 0 && i + 1 < ParentEntity.Children.Count ? ParentEntity.Children[i + 1] : null;
        }

        /// <summary>Removes this entity and its children; removing the root removes the MIME item.</summary>
        public void Remove()
        {
            if (ParentEntity != null)
                ParentEntity.Children.Remove(this);
            else if (OwnerItem != null && OwnerItem.Parent != null && ReferenceEquals(OwnerItem.MimeRoot, this))
                OwnerItem.Parent.DropItem(OwnerItem);
            ParentEntity = null;
        }

        public void SetContentFromText(NotesStream stream, string contentType, MIME_ENCODING encoding)
        {
            if (stream == null) throw NotesError.Make("SetContentFromText needs a stream");
            SetTypeHeaders(contentType, encoding);
            string text = System.Text.Encoding.UTF8.GetString(stream.Snapshot());
            Encoding enc = System.Text.Encoding.UTF8;
            string cs = Param(ContentTypeValue, "charset");
            if (!string.IsNullOrEmpty(cs))
            {
                try { enc = System.Text.Encoding.GetEncoding(cs); }
                catch (ArgumentException) { }
            }
            Content = enc.GetBytes(text);
        }

        public void SetContentFromBytes(NotesStream stream, string contentType, MIME_ENCODING encoding)
        {
            if (stream == null) throw NotesError.Make("SetContentFromBytes needs a stream");
            SetTypeHeaders(contentType, encoding);
            Content = stream.Snapshot();
        }

        private void SetTypeHeaders(string contentType, MIME_ENCODING encoding)
        {
            Encoding = encoding;
            if (!string.IsNullOrEmpty(contentType))
                CreateHeader("Content-Type").Value = contentType.Trim();
            string cte = null;
            switch (encoding)
            {
                case MIME_ENCODING.ENC_BASE64: cte = "base64"; break;
                case MIME_ENCODING.ENC_QUOTED_PRINTABLE: cte = "quoted-printable"; break;
                case MIME_ENCODING.ENC_IDENTITY_7BIT: cte = "7bit"; break;
                case MIME_ENCODING.ENC_IDENTITY_8BIT: cte = "8bit"; break;
                case MIME_ENCODING.ENC_IDENTITY_BINARY: cte = "binary"; break;
            }
            var old = FindHeader("Content-Transfer-Encoding");
            if (cte != null) CreateHeader("Content-Transfer-Encoding").Value = cte;
            else if (old != null) Headers.Remove(old);
        }

        /// <summary>Text of the first text/html part, else of the first text/plain part, of the tree.</summary>
        internal string FirstText()
        {
            string html = null, plain = null;
            Walk(this, ref html, ref plain);
            return html ?? plain ?? string.Empty;
        }

        private static void Walk(NotesMIMEEntity e, ref string html, ref string plain)
        {
            if (e.ContentType == "text" && e.Content.Length > 0)
            {
                if (e.ContentSubType == "html" && html == null) html = e.ContentAsText;
                else if (e.ContentSubType == "plain" && plain == null) plain = e.ContentAsText;
            }
            foreach (var c in e.Children) Walk(c, ref html, ref plain);
        }

        internal XElement ToXml()
        {
            var e = new XElement("Entity", new XAttribute("encoding", ((int)Encoding).ToString()));
            if (_preamble.Length > 0) e.Add(XmlText.Element("Preamble", _preamble));
            foreach (var h in Headers)
            {
                var he = XmlText.Element("Header", h.Value);
                he.SetAttributeValue("name", h.Name);
                e.Add(he);
            }
            if (Content.Length > 0) e.Add(new XElement("Content", Convert.ToBase64String(Content)));
            foreach (var c in Children) e.Add(c.ToXml());
            return e;
        }

        internal static NotesMIMEEntity FromXml(XElement e, NotesItem owner, NotesMIMEEntity parent)
        {
            var m = new NotesMIMEEntity(owner, parent);
            int enc;
            if (int.TryParse((string)e.Attribute("encoding"), out enc)) m.Encoding = (MIME_ENCODING)enc;
            m._preamble = XmlText.Get(e.Element("Preamble"));
            foreach (var he in e.Elements("Header"))
                m.Headers.Add(new NotesMIMEHeader(m, (string)he.Attribute("name")) { Value = XmlText.Get(he) });
            var ce = e.Element("Content");
            if (ce != null) m.Content = Convert.FromBase64String(ce.Value);
            foreach (var child in e.Elements("Entity"))
                m.Children.Add(FromXml(child, owner, m));
            return m;
        }
    }

    /// <summary>Stand-in for the Notes COM NotesMIMEHeader.</summary>
    public class NotesMIMEHeader
    {
        internal NotesMIMEEntity Owner;
        internal readonly string Name;
        internal string Value = string.Empty;

        internal NotesMIMEHeader(NotesMIMEEntity owner, string name)
        {
            Owner = owner;
            Name = name;
        }

        public bool SetHeaderVal(string headerValue)
        {
            Value = headerValue ?? string.Empty;
            return true;
        }

        /// <summary>Value with parameters, e.g. "multipart/related; boundary=\"xyz\"".</summary>
        public bool SetHeaderValAndParams(string headerParamValue)
        {
            Value = headerParamValue ?? string.Empty;
            return true;
        }

        public void Remove()
        {
            if (Owner != null) Owner.Headers.Remove(this);
            Owner = null;
        }
    }

    /// <summary>Stand-in for the Notes COM NotesStream (in memory; text is written as UTF-8).</summary>
    public class NotesStream
    {
        private readonly MemoryStream _data = new MemoryStream();
        private bool _closed;

        internal NotesStream()
        {
        }

        /// <summary>Appends the bytes (a byte[]) at the end of the stream; returns how many were written.</summary>
        public int Write(object bytes)
        {
            CheckOpen();
            byte[] b = bytes as byte[];
            if (b == null)
            {
                var arr = bytes as Array;
                if (arr == null) throw NotesError.Make("NotesStream.Write needs an array of bytes");
                b = new byte[arr.Length];
                for (int i = 0; i < b.Length; i++) b[i] = Convert.ToByte(arr.GetValue(i));
            }
            _data.Seek(0, SeekOrigin.End);
            _data.Write(b, 0, b.Length);
            return b.Length;
        }

        /// <summary>Appends the text (UTF-8) and then the line end <paramref name="eol"/>; returns the bytes written.</summary>
        public int WriteText(string text, EOL_TYPE eol = EOL_TYPE.EOL_NONE)
        {
            CheckOpen();
            string end;
            switch (eol)
            {
                case EOL_TYPE.EOL_CRLF: end = "\r\n"; break;
                case EOL_TYPE.EOL_LF: end = "\n"; break;
                case EOL_TYPE.EOL_CR: end = "\r"; break;
                case EOL_TYPE.EOL_PLATFORM: end = Environment.NewLine; break;
                default: end = string.Empty; break;
            }
            byte[] b = System.Text.Encoding.UTF8.GetBytes((text ?? string.Empty) + end);
            _data.Seek(0, SeekOrigin.End);
            _data.Write(b, 0, b.Length);
            return b.Length;
        }

        public int Position
        {
            get { return (int)_data.Position; }
            set
            {
                CheckOpen();
                _data.Position = Math.Max(0, Math.Min(value, (int)_data.Length));
            }
        }

        /// <summary>The size of the stream in bytes.</summary>
        public int Bytes
        {
            get { return (int)_data.Length; }
        }

        public void Close()
        {
            _closed = true;
        }

        private void CheckOpen()
        {
            if (_closed) throw NotesError.Make("The stream is closed");
        }

        internal byte[] Snapshot()
        {
            return _data.ToArray();
        }
    }
}
