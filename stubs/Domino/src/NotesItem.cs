// Stand-in for the Lotus Notes COM interop (Domino6 / Domino8): NotesItem, NotesRichTextItem and
// NotesEmbeddedObject. An item belongs to the working copy of one NotesDocument object; Save stores
// a copy of it in the database.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

#if DOMINO6
namespace Domino6
#else
namespace Domino8
#endif
{
    internal enum ItemKind { Text, Number, DateTime, RichText, Mime, NoteRef, Attachment }

    /// <summary>A date/time value of an item: an instant in local time, or a date only, or a time only.</summary>
    internal sealed class NDate
    {
        public DateTime Local;   // Kind Local
        public bool DateOnly;    // SetAnyTime
        public bool TimeOnly;    // SetAnyDate

        public static NDate From(DateTime d)
        {
            if (d.Kind == DateTimeKind.Utc) d = d.ToLocalTime();
            return new NDate { Local = DateTime.SpecifyKind(d, DateTimeKind.Local) };
        }

        /// <summary>The value as the COM interop hands it out: local clock time, Kind Unspecified.</summary>
        public DateTime Value
        {
            get
            {
                if (DateOnly) return DateTime.SpecifyKind(Local.Date, DateTimeKind.Unspecified);
                if (TimeOnly) return new DateTime(1899, 12, 30, 0, 0, 0, DateTimeKind.Unspecified).Add(Local.TimeOfDay);
                return DateTime.SpecifyKind(Local, DateTimeKind.Unspecified);
            }
        }

        public string Display(CultureInfo c)
        {
            if (DateOnly) return Local.ToString("d", c);
            if (TimeOnly) return Local.ToString("T", c);
            return Local.ToString("G", c);
        }

        public NDate Clone() { return (NDate)MemberwiseClone(); }

        public XElement ToXml()
        {
            if (DateOnly) return new XElement("V", new XAttribute("k", "date"), Local.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            if (TimeOnly) return new XElement("V", new XAttribute("k", "time"), Local.TimeOfDay.ToString("c", CultureInfo.InvariantCulture));
            return new XElement("V", XmlText.Date(Local));
        }

        public static NDate FromXml(XElement v)
        {
            string k = (string)v.Attribute("k");
            if (k == "date")
                return new NDate { DateOnly = true, Local = DateTime.SpecifyKind(DateTime.ParseExact(v.Value, "yyyy-MM-dd", CultureInfo.InvariantCulture), DateTimeKind.Local) };
            if (k == "time")
                return new NDate { TimeOnly = true, Local = DateTime.SpecifyKind(new DateTime(1899, 12, 30).Add(TimeSpan.ParseExact(v.Value, "c", CultureInfo.InvariantCulture)), DateTimeKind.Local) };
            return new NDate { Local = XmlText.ParseDate(v.Value) };
        }
    }

    /// <summary>Turns what ReplaceItemValue gets into item values (numbers are kept as double, as Notes does).</summary>
    internal static class ValueConv
    {
        public static List<object> ToValues(object value, out ItemKind kind)
        {
            var list = new List<object>();
            kind = ItemKind.Text;
            if (value == null) { list.Add(string.Empty); return list; }
            var item = value as NotesItem;
            if (item != null)
            {
                if (item.Kind == ItemKind.Text || item.Kind == ItemKind.Number || item.Kind == ItemKind.DateTime || item.Kind == ItemKind.NoteRef)
                {
                    kind = item.Kind == ItemKind.NoteRef ? ItemKind.Text : item.Kind;
                    foreach (var v in item.RawValues) list.Add(v is NDate ? ((NDate)v).Clone() : v);
                }
                else
                    list.Add(item.Text);
                return list;
            }
            ItemKind k;
            object single;
            if (One(value, out single, out k))
            {
                kind = k;
                list.Add(single);
                return list;
            }
            var seq = value as IEnumerable;
            if (seq == null)
                throw NotesError.Make("Type mismatch: a " + value.GetType().FullName + " can't be stored in an item");
            bool first = true;
            foreach (object o in seq)
            {
                if (!One(o, out single, out k))
                    throw NotesError.Make("Type mismatch: a list of " + (o == null ? "null" : o.GetType().FullName) + " can't be stored in an item");
                if (first) { kind = k; first = false; }
                else if (k != kind)
                    throw NotesError.Make("Type mismatch: the values of one item must all be text, all numbers or all dates");
                list.Add(single);
            }
            if (list.Count == 0) list.Add(string.Empty);
            return list;
        }

        private static bool One(object o, out object v, out ItemKind kind)
        {
            kind = ItemKind.Text;
            v = null;
            if (o == null) { v = string.Empty; return true; }
            if (o is string) { v = o; return true; }
            if (o is char) { v = o.ToString(); return true; }
            if (o is DateTime) { kind = ItemKind.DateTime; v = NDate.From((DateTime)o); return true; }
            var nd = o as NotesDateTime;
            if (nd != null)
            {
                if (nd.Value == null) { v = string.Empty; return true; }
                kind = ItemKind.DateTime;
                v = nd.Value.Clone();
                return true;
            }
            if (o is int || o is long || o is short || o is byte || o is sbyte || o is uint || o is ulong || o is ushort
                || o is float || o is double || o is decimal)
            {
                kind = ItemKind.Number;
                v = Convert.ToDouble(o, CultureInfo.InvariantCulture);
                return true;
            }
            return false;
        }
    }

    /// <summary>Stand-in for the Notes COM NotesItem.</summary>
    public class NotesItem
    {
        internal NotesDocument Parent;
        internal string ItemName;
        internal ItemKind Kind;
        internal List<object> RawValues = new List<object>();
        internal bool Summary = true, NamesFlag, AuthorsFlag, ReadersFlag;
        internal NotesMIMEEntity MimeRoot;
        internal NotesEmbeddedObject SyntheticFile; // set only on the "$FILE" items Items makes for attachments

        internal NotesItem(NotesDocument parent, string name, ItemKind kind)
        {
            Parent = parent;
            ItemName = name;
            Kind = kind;
            if (kind == ItemKind.RichText || kind == ItemKind.Mime) Summary = false;
        }

        public string Name { get { return ItemName; } }

        public IT_TYPE Type
        {
            get
            {
                switch (Kind)
                {
                    case ItemKind.RichText: return IT_TYPE.RICHTEXT;
                    case ItemKind.Mime: return IT_TYPE.MIME_PART;
                    case ItemKind.Number: return IT_TYPE.NUMBERS;
                    case ItemKind.DateTime: return IT_TYPE.DATETIMES;
                    case ItemKind.NoteRef: return IT_TYPE.NOTEREFS;
                    case ItemKind.Attachment: return IT_TYPE.ATTACHMENT;
                }
                if (ReadersFlag) return IT_TYPE.READERS;
                if (AuthorsFlag) return IT_TYPE.AUTHORS;
                if (NamesFlag) return IT_TYPE.NAMES;
                return IT_TYPE.TEXT;
            }
        }

        /// <summary>The values joined with ";" (rich text: its plain text).</summary>
        public string Text
        {
            get { return string.Join(";", DisplayValues(CultureInfo.CurrentCulture).ToArray()); }
        }

        /// <summary>An object[] of string, double or DateTime, as GetItemValue gives.</summary>
        public object Values
        {
            get { return ValueArray(); }
        }

        public bool IsSummary { get { return Summary; } set { Summary = value; } }
        public bool IsNames { get { return NamesFlag; } set { NamesFlag = value; } }
        public bool IsAuthors { get { return AuthorsFlag; } set { AuthorsFlag = value; } }
        public bool IsReaders { get { return ReadersFlag; } set { ReadersFlag = value; } }

        /// <summary>The root MIME entity of a MIME_PART item; null for other items.</summary>
        public NotesMIMEEntity GetMIMEEntity()
        {
            return Kind == ItemKind.Mime ? MimeRoot : null;
        }

        internal virtual string PlainText()
        {
            if (Kind == ItemKind.Mime) return MimeRoot == null ? string.Empty : MimeRoot.FirstText();
            return Text;
        }

        internal object[] ValueArray()
        {
            switch (Kind)
            {
                case ItemKind.RichText:
                case ItemKind.Mime:
                    return new object[] { PlainText() };
                case ItemKind.Attachment:
                    return new object[] { SyntheticFile.Name };
            }
            var a = new object[RawValues.Count];
            for (int i = 0; i < a.Length; i++)
            {
                var d = RawValues[i] as NDate;
                a[i] = d != null ? (object)d.Value : RawValues[i];
            }
            return a;
        }

        internal List<string> DisplayValues(CultureInfo c)
        {
            var l = new List<string>();
            switch (Kind)
            {
                case ItemKind.RichText:
                case ItemKind.Mime:
                    l.Add(PlainText());
                    return l;
                case ItemKind.Attachment:
                    l.Add(SyntheticFile.Name);
                    return l;
            }
            foreach (var v in RawValues)
            {
                if (v is double) l.Add(((double)v).ToString(c));
                else if (v is NDate) l.Add(((NDate)v).Display(c));
                else l.Add(v as string ?? string.Empty);
            }
            return l;
        }

        /// <summary>Values as text for formulas and view keys.</summary>
        internal List<string> TextValues()
        {
            var l = new List<string>();
            if (Kind != ItemKind.Text && Kind != ItemKind.NoteRef)
                return DisplayValues(CultureInfo.CurrentCulture);
            foreach (var v in RawValues) l.Add(v as string ?? string.Empty);
            return l;
        }

        // ---- persistence ----

        internal virtual XElement ToXml()
        {
            var e = new XElement("Item", new XAttribute("name", ItemName), new XAttribute("kind", Kind.ToString().ToLowerInvariant()));
            if (Summary) e.SetAttributeValue("summary", "1");
            if (NamesFlag) e.SetAttributeValue("names", "1");
            if (AuthorsFlag) e.SetAttributeValue("authors", "1");
            if (ReadersFlag) e.SetAttributeValue("readers", "1");
            if (Kind == ItemKind.Mime)
            {
                if (MimeRoot != null) e.Add(MimeRoot.ToXml());
                return e;
            }
            foreach (var v in RawValues)
            {
                if (v is NDate) e.Add(((NDate)v).ToXml());
                else if (v is double) e.Add(new XElement("V", ((double)v).ToString("R", CultureInfo.InvariantCulture)));
                else e.Add(XmlText.Element("V", v as string));
            }
            return e;
        }

        internal static List<NotesItem> ParseItems(XElement itemsXml, NotesDocument parent)
        {
            var list = new List<NotesItem>();
            if (itemsXml == null) return list;
            foreach (var ie in itemsXml.Elements("Item"))
                list.Add(FromXml(ie, parent));
            return list;
        }

        internal static NotesItem FromXml(XElement e, NotesDocument parent)
        {
            string name = (string)e.Attribute("name");
            ItemKind kind;
            if (!Enum.TryParse((string)e.Attribute("kind"), true, out kind) || kind == ItemKind.Attachment)
                kind = ItemKind.Text;
            NotesItem it;
            if (kind == ItemKind.RichText)
            {
                var rt = new NotesRichTextItem(parent, name);
                rt.Content.Append(XmlText.Get(e.Element("Text")));
                foreach (var ae in e.Elements("Attachment"))
                    rt.Embedded.Add(new NotesEmbeddedObject(rt, (string)ae.Attribute("name"), (string)ae.Attribute("source"), Convert.FromBase64String(ae.Value)));
                it = rt;
            }
            else
            {
                it = new NotesItem(parent, name, kind);
                if (kind == ItemKind.Mime)
                {
                    var me = e.Element("Entity");
                    it.MimeRoot = me != null ? NotesMIMEEntity.FromXml(me, it, null) : new NotesMIMEEntity(it, null);
                }
                else
                {
                    foreach (var v in e.Elements("V"))
                    {
                        if (kind == ItemKind.DateTime) it.RawValues.Add(NDate.FromXml(v));
                        else if (kind == ItemKind.Number) it.RawValues.Add(double.Parse(v.Value, NumberStyles.Float, CultureInfo.InvariantCulture));
                        else it.RawValues.Add(XmlText.Get(v));
                    }
                }
            }
            it.Summary = XmlText.Bool(e, "summary");
            it.NamesFlag = XmlText.Bool(e, "names");
            it.AuthorsFlag = XmlText.Bool(e, "authors");
            it.ReadersFlag = XmlText.Bool(e, "readers");
            return it;
        }
    }

    /// <summary>Stand-in for the Notes COM NotesRichTextItem: plain text with line breaks, and attachments.</summary>
    public class NotesRichTextItem : NotesItem
    {
        internal readonly StringBuilder Content = new StringBuilder();
        internal readonly List<NotesEmbeddedObject> Embedded = new List<NotesEmbeddedObject>();

        internal NotesRichTextItem(NotesDocument parent, string name)
            : base(parent, name, ItemKind.RichText)
        {
        }

        public void AppendText(string text)
        {
            Content.Append(text ?? string.Empty);
        }

        public void AddNewLine(int count = 1, bool newParagraph = true)
        {
            for (int i = 0; i < count; i++) Content.Append("\r\n");
        }

        /// <summary>Appended content is live at once in the stand-in, so there is nothing to flush.</summary>
        public void Update()
        {
        }

        public void Compact()
        {
        }

        /// <summary>The text, line breaks as "\r\n".</summary>
        public string GetUnformattedText()
        {
            return Content.ToString();
        }

        internal override string PlainText()
        {
            return Content.ToString();
        }

        /// <summary>
        /// EMBED_ATTACHMENT copies the file <paramref name="source"/> into the document; the
        /// attachment is named after the file's base name (an attachment of the same name in the
        /// document is replaced). OLE objects (EMBED_OBJECT, EMBED_OBJECTLINK) can't be made here.
        /// </summary>
        public NotesEmbeddedObject EmbedObject(EMBED_TYPE type, string className, string source, string name)
        {
            if (type != EMBED_TYPE.EMBED_ATTACHMENT)
                throw NotesError.Make("OLE objects can't be embedded: the Notes stand-in only supports file attachments (EMBED_ATTACHMENT)");
            if (string.IsNullOrEmpty(source) || !File.Exists(source))
                throw NotesError.Make("File not found or not readable: " + source);
            byte[] data = File.ReadAllBytes(source);
            string fileName = Path.GetFileName(source);
            if (Parent != null) Parent.RemoveAttachmentsNamed(fileName);
            var eo = new NotesEmbeddedObject(this, fileName, fileName, data);
            Embedded.Add(eo);
            return eo;
        }

        /// <summary>A NotesEmbeddedObject[] (empty when there are none).</summary>
        public object EmbeddedObjects
        {
            get { return Embedded.ToArray(); }
        }

        internal override XElement ToXml()
        {
            var e = base.ToXml();
            e.Add(XmlText.Element("Text", Content.ToString()));
            foreach (var eo in Embedded)
                e.Add(new XElement("Attachment", new XAttribute("name", eo.Name), new XAttribute("source", eo.Source ?? string.Empty),
                    Convert.ToBase64String(eo.Data)));
            return e;
        }
    }

    /// <summary>Stand-in for the Notes COM NotesEmbeddedObject (file attachments only).</summary>
    public class NotesEmbeddedObject
    {
        internal NotesRichTextItem Host;
        internal readonly byte[] Data;
        private readonly string _name;
        private readonly string _source;

        internal NotesEmbeddedObject(NotesRichTextItem host, string name, string source, byte[] data)
        {
            Host = host;
            _name = name;
            _source = source;
            Data = data ?? new byte[0];
        }

        public string Name { get { return _name; } }

        public string Source { get { return _source; } }

        public void ExtractFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw NotesError.Make("ExtractFile needs a file path");
            File.WriteAllBytes(path, Data);
        }

        /// <summary>Removes the attachment from its document (kept once the document is saved).</summary>
        public void Remove()
        {
            if (Host != null) Host.Embedded.Remove(this);
            Host = null;
        }
    }
}
