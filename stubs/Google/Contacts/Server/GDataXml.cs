// Stand-in for the GData contacts client and Google's contacts server: the GData Atom XML of
// entries and feeds. SaveToXml writes it, and the in-process server keeps each contact and group
// on disk as one such <entry> file and reads it back from there.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Google.GData.Client;
using Google.GData.Extensions;

namespace Google.GData.Contacts.StandIn
{
    internal static class GDataXml
    {
        internal static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        internal static readonly XNamespace Gd = "http://schemas.google.com/g/2005";
        internal static readonly XNamespace GContact = "http://schemas.google.com/contact/2008";
        internal static readonly XNamespace BatchNs = "http://schemas.google.com/gdata/batch";
        internal static readonly XNamespace OpenSearch = "http://a9.com/-/spec/opensearch/1.1/";

        internal const string KindScheme = "http://schemas.google.com/g/2005#kind";
        internal const string ContactKind = "http://schemas.google.com/contact/2008#contact";
        internal const string GroupKind = "http://schemas.google.com/contact/2008#group";
        internal const string PhotoRel = "http://schemas.google.com/contacts/2008/rel#photo";
        private const string FeedRel = "http://schemas.google.com/g/2005#feed";
        private const string PostRel = "http://schemas.google.com/g/2005#post";
        private const string BatchRel = "http://schemas.google.com/g/2005#batch";
        private const string AtomType = "application/atom+xml";

        // ---------------------------------------------------------------- writing

        internal static XElement EntryToXml(AtomEntry e)
        {
            return EntryToXml(e, true);
        }

        private static XElement EntryToXml(AtomEntry e, bool declareNamespaces)
        {
            var x = new XElement(Atom + "entry");
            if (declareNamespaces)
                DeclareNamespaces(x);
            x.Add(Attr(Gd + "etag", e.Etag));
            if (e.IdUri != null) x.Add(new XElement(Atom + "id", Clean(e.IdUri)));
            if (e.Updated != DateTime.MinValue) x.Add(new XElement(Atom + "updated", QueryString.FormatTime(e.Updated)));
            string kind = e is ContactEntry ? ContactKind : e is GroupEntry ? GroupKind : null;
            if (kind != null)
                x.Add(new XElement(Atom + "category", new XAttribute("scheme", KindScheme), new XAttribute("term", kind)));
            if (e.TitleText != null) x.Add(new XElement(Atom + "title", new XAttribute("type", "text"), Clean(e.TitleText)));
            if (e.ContentText != null) x.Add(new XElement(Atom + "content", new XAttribute("type", "text"), Clean(e.ContentText)));

            var ce = e as ContactEntry;
            if (ce != null && ce.PhotoLink != null)
                x.Add(Link(PhotoRel, ce.PhotoContentType ?? "image/*", ce.PhotoLink, ce.PhotoEtag));
            if (e.SelfLink != null) x.Add(Link("self", AtomType, e.SelfLink, null));
            if (e.EditLink != null) x.Add(Link("edit", AtomType, e.EditLink, null));

            if (e.BatchData != null)
            {
                if (e.BatchData.Id != null) x.Add(new XElement(BatchNs + "id", Clean(e.BatchData.Id)));
                if (e.BatchData.Type != GDataBatchOperationType.Default)
                    x.Add(new XElement(BatchNs + "operation", new XAttribute("type", e.BatchData.Type.ToString())));
                if (e.BatchData.Status != null)
                    x.Add(new XElement(BatchNs + "status",
                        new XAttribute("code", e.BatchData.Status.Code.ToString(CultureInfo.InvariantCulture)),
                        Attr("reason", e.BatchData.Status.Reason)));
                if (e.BatchData.Interrupt != null)
                    x.Add(new XElement(BatchNs + "interrupted", Attr("reason", e.BatchData.Interrupt.Reason)));
            }

            var be = e as BaseContactEntry;
            if (be != null && be.Deleted) x.Add(new XElement(Gd + "deleted"));
            if (ce != null) WriteContact(x, ce);
            var ge = e as GroupEntry;
            if (ge != null && ge.SystemGroup != null)
                x.Add(new XElement(GContact + "systemGroup", new XAttribute("id", ge.SystemGroup)));
            if (be != null)
            {
                foreach (ExtendedProperty p in be.ExtendedProperties.Where(p => p != null))
                    x.Add(new XElement(Gd + "extendedProperty", Attr("name", p.Name), Attr("value", p.Value)));
            }
            return x;
        }

        private static void WriteContact(XElement x, ContactEntry c)
        {
            if (c.Name != null)
            {
                x.Add(new XElement(Gd + "name",
                    Child(Gd + "namePrefix", c.Name.NamePrefix),
                    Child(Gd + "givenName", c.Name.GivenName),
                    Child(Gd + "additionalName", c.Name.AdditionalName),
                    Child(Gd + "familyName", c.Name.FamilyName),
                    Child(Gd + "nameSuffix", c.Name.NameSuffix),
                    Child(Gd + "fullName", c.Name.FullName)));
            }
            foreach (EMail m in c.Emails.Where(i => i != null))
                x.Add(new XElement(Gd + "email", Attr("rel", m.Rel), Attr("label", m.Label), Attr("address", m.Address), Flag("primary", m.Primary)));
            foreach (PhoneNumber p in c.Phonenumbers.Where(i => i != null))
                x.Add(new XElement(Gd + "phoneNumber", Attr("rel", p.Rel), Attr("label", p.Label), Flag("primary", p.Primary), Clean(p.Value ?? "")));
            foreach (IMAddress im in c.IMs.Where(i => i != null))
                x.Add(new XElement(Gd + "im", Attr("address", im.Address), Attr("protocol", im.Protocol), Attr("rel", im.Rel), Attr("label", im.Label), Flag("primary", im.Primary)));
            foreach (StructuredPostalAddress a in c.PostalAddresses.Where(i => i != null))
            {
                x.Add(new XElement(Gd + "structuredPostalAddress", Attr("rel", a.Rel), Attr("label", a.Label), Flag("primary", a.Primary),
                    Child(Gd + "street", a.Street),
                    Child(Gd + "pobox", a.Pobox),
                    Child(Gd + "neighborhood", a.Neighborhood),
                    Child(Gd + "city", a.City),
                    Child(Gd + "region", a.Region),
                    Child(Gd + "postcode", a.Postcode),
                    Child(Gd + "country", a.Country),
                    Child(Gd + "formattedAddress", a.FormattedAddress)));
            }
            foreach (Organization o in c.Organizations.Where(i => i != null))
            {
                x.Add(new XElement(Gd + "organization", Attr("rel", o.Rel), Attr("label", o.Label), Flag("primary", o.Primary),
                    Child(Gd + "orgName", o.Name),
                    Child(Gd + "orgTitle", o.Title),
                    Child(Gd + "orgDepartment", o.Department),
                    Child(Gd + "orgJobDescription", o.JobDescription),
                    Child(Gd + "orgSymbol", o.Symbol),
                    o.Location == null ? null : new XElement(Gd + "where", Attr("valueString", o.Location))));
            }
            if (c.Birthday != null) x.Add(new XElement(GContact + "birthday", Attr("when", c.Birthday)));
            if (c.ShortName != null) x.Add(new XElement(GContact + "shortName", Clean(c.ShortName)));
            foreach (Event ev in c.Events.Where(i => i != null))
                x.Add(new XElement(GContact + "event", Attr("rel", ev.Relation), Attr("label", ev.Label), WhenToXml(ev.When)));
            foreach (Relation r in c.Relations.Where(i => i != null))
                x.Add(new XElement(GContact + "relation", Attr("rel", r.Rel), Attr("label", r.Label), Clean(r.Value ?? "")));
            foreach (Website w in c.Websites.Where(i => i != null))
                x.Add(new XElement(GContact + "website", Attr("href", w.Href), Attr("rel", w.Rel), Attr("label", w.Label), Flag("primary", w.Primary)));
            foreach (UserDefinedField f in c.UserDefinedFields.Where(i => i != null))
                x.Add(new XElement(GContact + "userDefinedField", Attr("key", f.Key), Attr("value", f.Value)));
            foreach (GroupMembership g in c.GroupMembership.Where(i => i != null))
                x.Add(new XElement(GContact + "groupMembershipInfo", Attr("deleted", g.Deleted), Attr("href", g.HRef)));
        }

        private static XElement WhenToXml(When w)
        {
            if (w == null) return null;
            return new XElement(Gd + "when",
                new XAttribute("startTime", WhenTime(w.StartTime, w.AllDay)),
                w.EndTime == DateTime.MinValue ? null : new XAttribute("endTime", WhenTime(w.EndTime, w.AllDay)),
                Attr("valueString", w.ValueString));
        }

        private static string WhenTime(DateTime t, bool allDay)
        {
            return allDay ? t.ToString("yyyy'-'MM'-'dd", CultureInfo.InvariantCulture) : QueryString.FormatTime(t);
        }

        internal static XElement FeedToXml(AtomFeed f)
        {
            var x = new XElement(Atom + "feed");
            DeclareNamespaces(x);
            x.Add(new XAttribute(XNamespace.Xmlns + "openSearch", OpenSearch));
            if (f.IdUri != null) x.Add(new XElement(Atom + "id", f.IdUri));
            x.Add(new XElement(Atom + "updated", QueryString.FormatTime(f.Updated)));
            if (f.TitleText != null) x.Add(new XElement(Atom + "title", new XAttribute("type", "text"), Clean(f.TitleText)));
            if (f.Feed != null) x.Add(Link(FeedRel, AtomType, f.Feed, null));
            if (f.Post != null) x.Add(Link(PostRel, AtomType, f.Post, null));
            if (f.Batch != null) x.Add(Link(BatchRel, AtomType, f.Batch, null));
            if (f.Self != null) x.Add(Link("self", AtomType, f.Self, null));
            if (f.NextChunk != null) x.Add(Link("next", AtomType, f.NextChunk, null));
            if (f.AuthorEmail != null)
                x.Add(new XElement(Atom + "author", new XElement(Atom + "name", f.AuthorEmail), new XElement(Atom + "email", f.AuthorEmail)));
            x.Add(new XElement(Atom + "generator", new XAttribute("version", "1.0"), new XAttribute("uri", "http://www.google.com/m8/feeds"), "Contacts"));
            x.Add(new XElement(OpenSearch + "totalResults", f.TotalResults));
            x.Add(new XElement(OpenSearch + "startIndex", f.StartIndex));
            x.Add(new XElement(OpenSearch + "itemsPerPage", f.ItemsPerPage));
            foreach (AtomEntry e in f.Entries)
                x.Add(EntryToXml(e, false));
            return x;
        }

        private static void DeclareNamespaces(XElement x)
        {
            x.Add(new XAttribute("xmlns", Atom.NamespaceName));
            x.Add(new XAttribute(XNamespace.Xmlns + "gd", Gd));
            x.Add(new XAttribute(XNamespace.Xmlns + "gContact", GContact));
            x.Add(new XAttribute(XNamespace.Xmlns + "batch", BatchNs));
        }

        private static XElement Link(string rel, string type, string href, string etag)
        {
            return new XElement(Atom + "link", new XAttribute("rel", rel), new XAttribute("type", type),
                new XAttribute("href", Clean(href)), Attr(Gd + "etag", etag));
        }

        private static XAttribute Attr(XName name, string value)
        {
            return value == null ? null : new XAttribute(name, Clean(value));
        }

        private static XAttribute Flag(XName name, bool value)
        {
            return value ? new XAttribute(name, "true") : null;
        }

        private static XElement Child(XName name, string value)
        {
            return value == null ? null : new XElement(name, Clean(value));
        }

        /// <summary>Drops characters XML cannot carry (control characters from old data).</summary>
        private static string Clean(string s)
        {
            if (s == null) return null;
            StringBuilder sb = null;
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                bool ok;
                if (char.IsHighSurrogate(ch) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
                {
                    if (sb != null) sb.Append(ch).Append(s[i + 1]);
                    i++;
                    continue;
                }
                ok = XmlConvert.IsXmlChar(ch);
                if (!ok && sb == null)
                    sb = new StringBuilder(s, 0, i, s.Length);
                if (ok && sb != null)
                    sb.Append(ch);
            }
            return sb == null ? s : sb.ToString();
        }

        // ---------------------------------------------------------------- reading

        internal static AtomEntry EntryFromXml(XElement x)
        {
            if (x.Name != Atom + "entry")
                throw new FormatException("Not an Atom entry: " + x.Name);
            string kind = x.Elements(Atom + "category")
                .Where(c => (string)c.Attribute("scheme") == KindScheme)
                .Select(c => (string)c.Attribute("term")).FirstOrDefault();
            AtomEntry e = kind == ContactKind ? new ContactEntry() : kind == GroupKind ? (AtomEntry)new GroupEntry() : new AtomEntry();

            e.Etag = (string)x.Attribute(Gd + "etag");
            e.IdUri = (string)x.Element(Atom + "id");
            string updated = (string)x.Element(Atom + "updated");
            e.Updated = string.IsNullOrEmpty(updated) ? DateTime.MinValue : QueryString.ParseTime(updated);
            e.TitleText = (string)x.Element(Atom + "title");
            e.ContentText = (string)x.Element(Atom + "content");
            foreach (XElement link in x.Elements(Atom + "link"))
            {
                string rel = (string)link.Attribute("rel");
                string href = (string)link.Attribute("href");
                if (rel == "self") e.SelfLink = href;
                else if (rel == "edit") e.EditLink = href;
                else if (rel == PhotoRel && e is ContactEntry)
                {
                    var contact = (ContactEntry)e;
                    contact.PhotoLink = href;
                    contact.PhotoEtag = (string)link.Attribute(Gd + "etag");
                    contact.PhotoContentType = (string)link.Attribute("type");
                }
            }

            XElement batchId = x.Element(BatchNs + "id"), batchOp = x.Element(BatchNs + "operation"), batchStatus = x.Element(BatchNs + "status");
            XElement batchInterrupt = x.Element(BatchNs + "interrupted");
            if (batchId != null || batchOp != null || batchStatus != null || batchInterrupt != null)
            {
                var bd = new GDataBatchEntryData { Id = batchId == null ? null : batchId.Value };
                GDataBatchOperationType op;
                if (batchOp != null && Enum.TryParse((string)batchOp.Attribute("type"), out op))
                    bd.Type = op;
                if (batchStatus != null)
                    bd.Status = new GDataBatchStatus { Code = (int?)batchStatus.Attribute("code") ?? 0, Reason = (string)batchStatus.Attribute("reason") };
                if (batchInterrupt != null)
                    bd.Interrupt = new GDataBatchInterrupt { Reason = (string)batchInterrupt.Attribute("reason") };
                e.BatchData = bd;
            }

            var be = e as BaseContactEntry;
            if (be != null)
            {
                be.Deleted = x.Element(Gd + "deleted") != null;
                foreach (XElement p in x.Elements(Gd + "extendedProperty"))
                    be.ExtendedProperties.Add(new ExtendedProperty((string)p.Attribute("value"), (string)p.Attribute("name")));
            }
            var ge = e as GroupEntry;
            if (ge != null)
            {
                XElement sg = x.Element(GContact + "systemGroup");
                ge.SystemGroup = sg == null ? null : (string)sg.Attribute("id");
            }
            var ce = e as ContactEntry;
            if (ce != null)
                ReadContact(x, ce);
            return e;
        }

        private static void ReadContact(XElement x, ContactEntry c)
        {
            XElement n = x.Element(Gd + "name");
            if (n != null)
            {
                c.Name = new Name
                {
                    NamePrefix = (string)n.Element(Gd + "namePrefix"),
                    GivenName = (string)n.Element(Gd + "givenName"),
                    AdditionalName = (string)n.Element(Gd + "additionalName"),
                    FamilyName = (string)n.Element(Gd + "familyName"),
                    NameSuffix = (string)n.Element(Gd + "nameSuffix"),
                    FullName = (string)n.Element(Gd + "fullName"),
                };
            }
            foreach (XElement m in x.Elements(Gd + "email"))
                c.Emails.Add(new EMail { Address = (string)m.Attribute("address"), Rel = (string)m.Attribute("rel"), Label = (string)m.Attribute("label"), Primary = IsTrue(m, "primary") });
            foreach (XElement p in x.Elements(Gd + "phoneNumber"))
                c.Phonenumbers.Add(new PhoneNumber { Value = p.Value, Rel = (string)p.Attribute("rel"), Label = (string)p.Attribute("label"), Primary = IsTrue(p, "primary") });
            foreach (XElement im in x.Elements(Gd + "im"))
                c.IMs.Add(new IMAddress { Address = (string)im.Attribute("address"), Protocol = (string)im.Attribute("protocol"), Rel = (string)im.Attribute("rel"), Label = (string)im.Attribute("label"), Primary = IsTrue(im, "primary") });
            foreach (XElement a in x.Elements(Gd + "structuredPostalAddress"))
            {
                c.PostalAddresses.Add(new StructuredPostalAddress
                {
                    Rel = (string)a.Attribute("rel"),
                    Label = (string)a.Attribute("label"),
                    Primary = IsTrue(a, "primary"),
                    Street = (string)a.Element(Gd + "street"),
                    Pobox = (string)a.Element(Gd + "pobox"),
                    Neighborhood = (string)a.Element(Gd + "neighborhood"),
                    City = (string)a.Element(Gd + "city"),
                    Region = (string)a.Element(Gd + "region"),
                    Postcode = (string)a.Element(Gd + "postcode"),
                    Country = (string)a.Element(Gd + "country"),
                    FormattedAddress = (string)a.Element(Gd + "formattedAddress"),
                });
            }
            foreach (XElement o in x.Elements(Gd + "organization"))
            {
                XElement where = o.Element(Gd + "where");
                c.Organizations.Add(new Organization
                {
                    Rel = (string)o.Attribute("rel"),
                    Label = (string)o.Attribute("label"),
                    Primary = IsTrue(o, "primary"),
                    Name = (string)o.Element(Gd + "orgName"),
                    Title = (string)o.Element(Gd + "orgTitle"),
                    Department = (string)o.Element(Gd + "orgDepartment"),
                    JobDescription = (string)o.Element(Gd + "orgJobDescription"),
                    Symbol = (string)o.Element(Gd + "orgSymbol"),
                    Location = where == null ? null : (string)where.Attribute("valueString"),
                });
            }
            XElement birthday = x.Element(GContact + "birthday");
            c.Birthday = birthday == null ? null : (string)birthday.Attribute("when");
            c.ShortName = (string)x.Element(GContact + "shortName");
            foreach (XElement ev in x.Elements(GContact + "event"))
                c.Events.Add(new Event { Relation = (string)ev.Attribute("rel"), Label = (string)ev.Attribute("label"), When = WhenFromXml(ev.Element(Gd + "when")) });
            foreach (XElement r in x.Elements(GContact + "relation"))
                c.Relations.Add(new Relation { Rel = (string)r.Attribute("rel"), Label = (string)r.Attribute("label"), Value = r.Value });
            foreach (XElement w in x.Elements(GContact + "website"))
                c.Websites.Add(new Website { Href = (string)w.Attribute("href"), Rel = (string)w.Attribute("rel"), Label = (string)w.Attribute("label"), Primary = IsTrue(w, "primary") });
            foreach (XElement f in x.Elements(GContact + "userDefinedField"))
                c.UserDefinedFields.Add(new UserDefinedField((string)f.Attribute("value"), (string)f.Attribute("key")));
            foreach (XElement g in x.Elements(GContact + "groupMembershipInfo"))
                c.GroupMembership.Add(new GroupMembership { HRef = (string)g.Attribute("href"), Deleted = (string)g.Attribute("deleted") });
        }

        private static When WhenFromXml(XElement x)
        {
            if (x == null) return null;
            string start = (string)x.Attribute("startTime");
            string end = (string)x.Attribute("endTime");
            bool allDay = start != null && start.Length == 10;
            return new When
            {
                StartTime = WhenTimeFromXml(start),
                EndTime = WhenTimeFromXml(end),
                AllDay = allDay,
                ValueString = (string)x.Attribute("valueString"),
            };
        }

        private static DateTime WhenTimeFromXml(string s)
        {
            if (string.IsNullOrEmpty(s)) return DateTime.MinValue;
            if (s.Length == 10)
                return DateTime.ParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            return QueryString.ParseTime(s);
        }

        private static bool IsTrue(XElement x, string attribute)
        {
            return string.Equals((string)x.Attribute(attribute), "true", StringComparison.OrdinalIgnoreCase);
        }

        // ---------------------------------------------------------------- helpers

        /// <summary>A detached copy (through the XML, so it is exactly what the server keeps).</summary>
        internal static AtomEntry Clone(AtomEntry e)
        {
            return EntryFromXml(EntryToXml(e));
        }

        internal static byte[] ToBytes(XElement x)
        {
            using (var ms = new MemoryStream())
            {
                Write(x, ms);
                return ms.ToArray();
            }
        }

        internal static void Write(XElement x, Stream s)
        {
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), CloseOutput = false, Indent = true, NewLineHandling = NewLineHandling.Entitize };
            using (var w = XmlWriter.Create(s, settings))
                x.WriteTo(w);
        }

        internal static AtomEntry EntryFromBytes(byte[] data)
        {
            using (var ms = new MemoryStream(data))
                return EntryFromXml(XElement.Load(ms));
        }
    }
}
