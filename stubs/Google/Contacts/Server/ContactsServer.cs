// Stand-in for the GData contacts client and Google's contacts server: the in-process server. It
// answers the requests of one account the way Google's contacts API (GData 3.0) did, and keeps
// the account's data on disk:
//   $GOOGLE_DATA/<account e-mail, lower-cased>/contacts/
//       entries/<hex>.xml   one contact (a GData Atom <entry>, deleted ones as tombstones for 30 days)
//       groups/<hex>.xml    one group (system groups 6, d, e, f are made when the account is first used)
//       photos/<hex>.bin    the photo of contact <hex>
// GOOGLE_DATA is read at each use; its default is ~/GoogleData.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Google.GData.Client;
using Google.GData.Extensions;

namespace Google.GData.Contacts.StandIn
{
    internal sealed class ContactsServer
    {
        internal const string FeedsBase = "https://www.google.com/m8/feeds/";
        internal const string IdBase = "http://www.google.com/m8/feeds/";
        private const int DefaultMaxResults = 25;
        private const int MaxBatchEntries = 100;
        private const int MaxExtendedProperties = 10;
        private const int MaxExtendedPropertyLength = 1024;
        private static readonly TimeSpan DeletedKeptFor = TimeSpan.FromDays(30);

        /// <summary>Google's system groups: id, systemGroup id, title.</summary>
        private static readonly string[][] SystemGroups =
        {
            new[] { "6", "Contacts", "System Group: My Contacts" },
            new[] { "d", "Friends", "System Group: Friends" },
            new[] { "e", "Family", "System Group: Family" },
            new[] { "f", "Coworkers", "System Group: Coworkers" },
        };

        private static readonly object Gate = new object();
        private static readonly RandomNumberGenerator Rng = RandomNumberGenerator.Create();
        private static DateTime _lastStamp = DateTime.MinValue;
        [ThreadStatic] private static int _lockDepth;

        private enum Kind
        {
            Contacts,
            Groups,
            Photos,
        }

        private sealed class Target
        {
            public Kind Kind;
            public string Hex;
            public bool IsBatch;
            public Uri Uri;
            public Dictionary<string, string> Params;

            public bool IsFeed
            {
                get { return Kind != Kind.Photos && Hex == null && !IsBatch; }
            }
        }

        internal ContactsServer(string account)
        {
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(account.Trim()))
                throw new InvalidCredentialsException("Invalid credentials: empty account.");
            Account = account.Trim().ToLowerInvariant();
            if (Account.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || Account == "." || Account == "..")
                throw new InvalidCredentialsException("Invalid credentials: bad account name '" + account + "'.");
            Folder = Path.Combine(GoogleStandIns.GoogleData.Root(), Account, "contacts");
        }

        internal string Account { get; private set; }

        /// <summary>$GOOGLE_DATA/&lt;account&gt;/contacts</summary>
        internal string Folder { get; private set; }

        private string EscapedAccount
        {
            get { return Uri.EscapeDataString(Account); }
        }

        // ================================================================ requests

        internal AtomFeed QueryFeed(Uri feedUri)
        {
            Target t = Resolve(feedUri);
            return Locked(() => QueryCore(t, DateTime.MinValue));
        }

        internal AtomEntry GetEntry(Uri entryUri)
        {
            Target t = Resolve(entryUri);
            if (t.Kind == Kind.Photos || t.Hex == null)
                throw Error(400, "Not an entry URI", entryUri);
            return Locked(() => GetCore(t.Kind, t.Hex, entryUri));
        }

        /// <summary>GET of a feed, an entry or a photo, as a stream.</summary>
        internal System.IO.Stream Get(Uri uri, DateTime ifModifiedSince, string ifNoneMatch)
        {
            Target t = Resolve(uri);
            return Locked<System.IO.Stream>(() =>
            {
                if (t.Kind == Kind.Photos)
                {
                    string etag;
                    byte[] photo = GetPhotoCore(t.Hex, ifNoneMatch, uri, out etag);
                    return new GDataReturnStream(photo, etag);
                }
                if (t.IsBatch)
                    throw Error(400, "A batch URI cannot be read", uri);
                if (t.Hex == null)
                {
                    AtomFeed feed = QueryCore(t, ifModifiedSince);
                    return new GDataReturnStream(GDataXml.ToBytes(GDataXml.FeedToXml(feed)), null);
                }
                AtomEntry e = GetCore(t.Kind, t.Hex, uri);
                if (ifModifiedSince != DateTime.MinValue && e.Updated <= ToUtc(ifModifiedSince))
                    throw Error(304, "Not modified", uri);
                if (ifNoneMatch != null && ifNoneMatch == e.Etag)
                    throw Error(304, "Not modified", uri);
                return new GDataReturnStream(GDataXml.ToBytes(GDataXml.EntryToXml(e)), e.Etag);
            });
        }

        internal AtomEntry InsertEntry(Uri feedUri, AtomEntry entry)
        {
            Target t = Resolve(feedUri);
            if (!t.IsFeed)
                throw Error(400, "Entries are inserted into a feed URI", feedUri);
            return Locked(() => InsertCore(t.Kind, entry, feedUri));
        }

        internal AtomEntry UpdateEntry(AtomEntry entry, string etag)
        {
            Target t = EntryTarget(entry, null);
            return Locked(() => UpdateCore(t.Kind, t.Hex, entry, etag, t.Uri));
        }

        internal void DeleteEntry(AtomEntry entry, string etag)
        {
            Target t = EntryTarget(entry, null);
            Locked(() => DeleteCore(t.Kind, t.Hex, etag, t.Uri));
        }

        /// <summary>DELETE of an entry (by id, self or edit URI) or of a contact's photo.</summary>
        internal void Delete(Uri uri, string etag)
        {
            Target t = Resolve(uri);
            if (t.Kind == Kind.Photos)
                Locked(() => DeletePhotoCore(t.Hex, etag, uri));
            else if (t.Hex != null)
                Locked(() => DeleteCore(t.Kind, t.Hex, etag, uri));
            else
                throw Error(400, "Only entries and photos can be deleted", uri);
        }

        /// <summary>A request with a body: photo upload/removal, or an Atom entry.</summary>
        internal System.IO.Stream Send(Uri uri, GDataRequestType type, byte[] data, string contentType, string etag)
        {
            Target t = Resolve(uri);
            if (type == GDataRequestType.Query)
                return Get(uri, DateTime.MinValue, null);
            return Locked<System.IO.Stream>(() =>
            {
                if (t.Kind == Kind.Photos)
                {
                    switch (type)
                    {
                        case GDataRequestType.Insert:
                        case GDataRequestType.Update:
                            return new GDataReturnStream(new byte[0], PutPhotoCore(t.Hex, data, contentType, etag, uri));
                        case GDataRequestType.Delete:
                            DeletePhotoCore(t.Hex, etag, uri);
                            return new GDataReturnStream(new byte[0], null);
                        default:
                            throw Error(400, "Unsupported request for a photo: " + type, uri);
                    }
                }
                AtomEntry result;
                switch (type)
                {
                    case GDataRequestType.Insert:
                        if (!t.IsFeed) throw Error(400, "Entries are inserted into a feed URI", uri);
                        result = InsertCore(t.Kind, ParseBody(data, uri), uri);
                        break;
                    case GDataRequestType.Update:
                        if (t.Hex == null) throw Error(400, "Not an entry URI", uri);
                        AtomEntry body = ParseBody(data, uri);
                        result = UpdateCore(t.Kind, t.Hex, body, etag ?? body.Etag, uri);
                        break;
                    case GDataRequestType.Delete:
                        if (t.Hex == null) throw Error(400, "Not an entry URI", uri);
                        DeleteCore(t.Kind, t.Hex, etag, uri);
                        return new GDataReturnStream(new byte[0], null);
                    default:
                        throw Error(400, "Batches are sent with ContactsRequest.Batch", uri);
                }
                return new GDataReturnStream(GDataXml.ToBytes(GDataXml.EntryToXml(result)), result.Etag);
            });
        }

        /// <summary>
        /// Runs each entry's operation (its BatchData.Type, else the feed's default, else insert) and
        /// answers one entry per request entry with BatchData {Id, Type, Status {Code, Reason}}.
        /// </summary>
        internal AtomFeed Batch(Uri batchUri, AtomFeed request)
        {
            Target t = Resolve(batchUri);
            if (!t.IsBatch)
                throw Error(400, "Not a batch URI", batchUri);
            if (request.Entries.Count > MaxBatchEntries)
                throw Error(413, "A batch holds at most " + MaxBatchEntries + " entries (got " + request.Entries.Count + ")", batchUri);
            return Locked(() =>
            {
                AtomFeed result = NewFeed(t.Kind, batchUri);
                result.TitleText = "Batch Feed";
                foreach (AtomEntry req in request.Entries)
                {
                    GDataBatchOperationType op = req.BatchData != null && req.BatchData.Type != GDataBatchOperationType.Default
                        ? req.BatchData.Type
                        : request.BatchDefault;
                    if (op == GDataBatchOperationType.Default)
                        op = GDataBatchOperationType.insert;
                    AtomEntry res;
                    int code;
                    string reason;
                    try
                    {
                        Target et;
                        switch (op)
                        {
                            case GDataBatchOperationType.insert:
                                res = InsertCore(t.Kind, req, batchUri);
                                code = 201;
                                reason = "Created";
                                break;
                            case GDataBatchOperationType.update:
                                et = EntryTarget(req, t.Kind);
                                res = UpdateCore(t.Kind, et.Hex, req, req.Etag, et.Uri);
                                code = 200;
                                reason = "Success";
                                break;
                            case GDataBatchOperationType.delete:
                                et = EntryTarget(req, t.Kind);
                                DeleteCore(t.Kind, et.Hex, req.Etag, et.Uri);
                                res = NewEntry(t.Kind);
                                res.IdUri = IdOf(t.Kind, et.Hex);
                                code = 200;
                                reason = "Success";
                                break;
                            default:
                                et = EntryTarget(req, t.Kind);
                                res = GetCore(t.Kind, et.Hex, et.Uri);
                                code = 200;
                                reason = "Success";
                                break;
                        }
                    }
                    catch (GDataRequestException ex)
                    {
                        res = NewEntry(t.Kind);
                        res.IdUri = req.IdUri;
                        res.TitleText = "Error";
                        res.Updated = Now();
                        code = ex.StatusCode == 0 ? 500 : ex.StatusCode;
                        reason = ex.Reason ?? ex.Message;
                    }
                    res.BatchData = new GDataBatchEntryData(req.BatchData == null ? null : req.BatchData.Id, op)
                    {
                        Status = new GDataBatchStatus { Code = code, Reason = reason },
                    };
                    result.Entries.Add(res);
                }
                result.TotalResults = result.Entries.Count;
                result.ItemsPerPage = result.Entries.Count;
                return result;
            });
        }

        // ================================================================ operations (under the lock)

        private AtomFeed QueryCore(Target t, DateTime ifModifiedSince)
        {
            if (!t.IsFeed)
                throw Error(400, "Not a feed URI", t.Uri);
            var p = t.Params;
            string v;
            bool showDeleted = p.TryGetValue("showdeleted", out v) && string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
            IEnumerable<BaseContactEntry> sel = LoadAll(t.Kind);
            if (!showDeleted)
                sel = sel.Where(e => !e.Deleted);
            if (p.TryGetValue("updated-min", out v) && v.Length > 0)
            {
                DateTime min;
                if (!DateTime.TryParse(v, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out min))
                    throw Error(400, "Invalid updated-min: " + v, t.Uri);
                sel = sel.Where(e => e.Updated >= min);
            }
            if (t.Kind == Kind.Contacts && p.TryGetValue("group", out v) && v.Length > 0)
            {
                string groupHex;
                if (!TryGroupHex(v, out groupHex))
                    throw Error(400, "Invalid group: " + v, t.Uri);
                sel = sel.Where(e => ((ContactEntry)e).GroupMembership.Any(m => m != null && m.Deleted != "true" && GroupHexOrNull(m.HRef) == groupHex));
            }
            // Unlike Google's full-text search, which takes q as separate search terms, the whole
            // q value is matched here as one case-insensitive substring of SearchText. So "Ann
            // Lee" matches only where those words stand together in one of the gathered fields.
            if (p.TryGetValue("q", out v) && v.Length > 0)
            {
                string q = v;
                sel = sel.Where(e => SearchText(e).IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            bool descending = p.TryGetValue("sortorder", out v) && string.Equals(v, "descending", StringComparison.OrdinalIgnoreCase);
            List<BaseContactEntry> list = sel.OrderBy(e => e.Updated).ThenBy(e => e.IdUri, StringComparer.Ordinal).ToList();
            if (descending)
                list.Reverse();

            if (ifModifiedSince != DateTime.MinValue)
            {
                DateTime since = ToUtc(ifModifiedSince);
                if (!list.Any(e => e.Updated > since))
                    throw Error(304, "Not modified", t.Uri);
            }

            int max = DefaultMaxResults, start = 1;
            if (p.TryGetValue("max-results", out v) && (!int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out max) || max < 1))
                throw Error(400, "Invalid max-results: " + v, t.Uri);
            if (p.TryGetValue("start-index", out v) && (!int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out start) || start < 1))
                throw Error(400, "Invalid start-index: " + v, t.Uri);
            List<BaseContactEntry> page = list.Skip(start - 1).Take(max).ToList();

            AtomFeed feed = NewFeed(t.Kind, t.Uri);
            feed.TotalResults = list.Count;
            feed.StartIndex = start;
            feed.ItemsPerPage = max;
            if (start - 1 + page.Count < list.Count)
            {
                var next = new Dictionary<string, string>(p, StringComparer.OrdinalIgnoreCase);
                next["start-index"] = (start + page.Count).ToString(CultureInfo.InvariantCulture);
                next["max-results"] = max.ToString(CultureInfo.InvariantCulture);
                string self = t.Uri.AbsoluteUri;
                int qm = self.IndexOf('?');
                feed.NextChunk = QueryString.Build(qm < 0 ? self : self.Substring(0, qm), next);
            }
            foreach (BaseContactEntry e in page)
                feed.Entries.Add(e);
            return feed;
        }

        private BaseContactEntry GetCore(Kind kind, string hex, Uri uri)
        {
            BaseContactEntry e = Load(kind, hex);
            if (e == null || e.Deleted)
                throw Error(404, NotFound(kind), uri);
            return e;
        }

        private AtomEntry InsertCore(Kind kind, AtomEntry incoming, Uri uri)
        {
            CheckType(kind, incoming, uri);
            if (!string.IsNullOrEmpty(incoming.IdUri))
            {
                Target existing = TryResolve(incoming.IdUri);
                if (existing != null && existing.Hex != null && existing.Kind == kind && Load(kind, existing.Hex) != null)
                    throw Error(409, "Conflict: the entry already exists (" + incoming.IdUri + ")", uri);
            }
            var e = (BaseContactEntry)GDataXml.Clone(incoming);
            string hex = NewHex(kind);
            e.IdUri = IdOf(kind, hex);
            e.SelfLink = e.EditLink = EditOf(kind, hex);
            e.BatchData = null;
            e.Deleted = false;
            var ce = e as ContactEntry;
            if (ce != null)
            {
                ce.PhotoLink = PhotoOf(hex);
                ce.PhotoEtag = null;
                ce.PhotoContentType = null;
            }
            var ge = e as GroupEntry;
            if (ge != null)
                ge.SystemGroup = null;
            Normalize(kind, e, uri);
            e.Updated = NextStamp();
            e.Etag = NewEtag();
            Save(kind, hex, e);
            return Load(kind, hex);
        }

        private AtomEntry UpdateCore(Kind kind, string hex, AtomEntry incoming, string etag, Uri uri)
        {
            CheckType(kind, incoming, uri);
            BaseContactEntry existing = GetCore(kind, hex, uri);
            CheckEtag(existing.Etag, etag, uri);
            var existingGroup = existing as GroupEntry;
            if (existingGroup != null && existingGroup.SystemGroup != null)
                throw Error(403, "System groups cannot be changed", uri);
            var e = (BaseContactEntry)GDataXml.Clone(incoming);
            e.IdUri = existing.IdUri;
            e.SelfLink = existing.SelfLink;
            e.EditLink = existing.EditLink;
            e.BatchData = null;
            e.Deleted = false;
            var ce = e as ContactEntry;
            if (ce != null)
            {
                var old = (ContactEntry)existing;
                ce.PhotoLink = old.PhotoLink;
                ce.PhotoEtag = old.PhotoEtag;
                ce.PhotoContentType = old.PhotoContentType;
            }
            Normalize(kind, e, uri);
            e.Updated = NextStamp();
            e.Etag = NewEtag();
            Save(kind, hex, e);
            return Load(kind, hex);
        }

        /// <summary>Marks the entry deleted (a tombstone kept 30 days); a group also leaves its contacts.</summary>
        private bool DeleteCore(Kind kind, string hex, string etag, Uri uri)
        {
            BaseContactEntry existing = GetCore(kind, hex, uri);
            CheckEtag(existing.Etag, etag, uri);
            var existingGroup = existing as GroupEntry;
            if (existingGroup != null && existingGroup.SystemGroup != null)
                throw Error(403, "System groups cannot be deleted", uri);

            // Google's placeholders for deleted entries hold only the atom:id and gd:deleted. This
            // tombstone also keeps the title and the self and edit links, so these come back on
            // showdeleted queries.
            BaseContactEntry tomb = NewEntry(kind);
            tomb.IdUri = existing.IdUri;
            tomb.SelfLink = existing.SelfLink;
            tomb.EditLink = existing.EditLink;
            tomb.TitleText = existing.TitleText;
            tomb.Deleted = true;
            tomb.Updated = NextStamp();
            tomb.Etag = NewEtag();
            Save(kind, hex, tomb);

            if (kind == Kind.Contacts)
            {
                string photo = PhotoPath(hex);
                if (File.Exists(photo)) File.Delete(photo);
            }
            else
            {
                foreach (ContactEntry c in LoadAll(Kind.Contacts).Cast<ContactEntry>().Where(c => !c.Deleted))
                {
                    var gone = c.GroupMembership.Where(m => m != null && GroupHexOrNull(m.HRef) == hex).ToList();
                    if (gone.Count == 0) continue;
                    foreach (GroupMembership m in gone)
                        c.GroupMembership.Remove(m);
                    c.Updated = NextStamp();
                    c.Etag = NewEtag();
                    Save(Kind.Contacts, HexOf(c.IdUri), c);
                }
            }
            return true;
        }

        private byte[] GetPhotoCore(string hex, string ifNoneMatch, Uri uri, out string etag)
        {
            var c = (ContactEntry)GetCore(Kind.Contacts, hex, uri);
            string path = PhotoPath(hex);
            if (string.IsNullOrEmpty(c.PhotoEtag) || !File.Exists(path))
                throw Error(404, "Photo not found.", uri);
            if (ifNoneMatch != null && ifNoneMatch == c.PhotoEtag)
                throw Error(304, "Not modified", uri);
            etag = c.PhotoEtag;
            return File.ReadAllBytes(path);
        }

        private string PutPhotoCore(string hex, byte[] data, string contentType, string etag, Uri uri)
        {
            var c = (ContactEntry)GetCore(Kind.Contacts, hex, uri);
            if (data == null || data.Length == 0)
                throw Error(400, "The photo is empty", uri);
            if (!string.IsNullOrEmpty(contentType) && !contentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                throw Error(400, "Not an image: " + contentType, uri);
            CheckEtag(c.PhotoEtag, etag, uri);
            Directory.CreateDirectory(PhotosDir);
            WriteAtomically(PhotoPath(hex), data);
            c.PhotoEtag = NewEtag();
            c.PhotoContentType = string.IsNullOrEmpty(contentType) ? "image/*" : contentType;
            c.Updated = NextStamp();
            c.Etag = NewEtag();
            Save(Kind.Contacts, hex, c);
            return c.PhotoEtag;
        }

        private bool DeletePhotoCore(string hex, string etag, Uri uri)
        {
            var c = (ContactEntry)GetCore(Kind.Contacts, hex, uri);
            if (string.IsNullOrEmpty(c.PhotoEtag))
                throw Error(404, "Photo not found.", uri);
            CheckEtag(c.PhotoEtag, etag, uri);
            string path = PhotoPath(hex);
            if (File.Exists(path)) File.Delete(path);
            c.PhotoEtag = null;
            c.PhotoContentType = null;
            c.Updated = NextStamp();
            c.Etag = NewEtag();
            Save(Kind.Contacts, hex, c);
            return true;
        }

        /// <summary>What Google checked or set on every stored entry.</summary>
        private void Normalize(Kind kind, BaseContactEntry e, Uri uri)
        {
            RemoveNulls(e.ExtendedProperties);
            if (e.ExtendedProperties.Count > MaxExtendedProperties)
                throw Error(400, "Too many gd:extendedProperty elements (at most " + MaxExtendedProperties + ")", uri);
            foreach (ExtendedProperty p in e.ExtendedProperties)
            {
                if (string.IsNullOrEmpty(p.Name))
                    throw Error(400, "gd:extendedProperty without a name", uri);
                if (p.Value != null && p.Value.Length > MaxExtendedPropertyLength)
                    throw Error(400, "gd:extendedProperty size limit exceeded: " + p.Name, uri);
            }

            var ge = e as GroupEntry;
            if (ge != null && string.IsNullOrEmpty((ge.TitleText ?? "").Trim()))
                throw Error(400, "A group needs a title", uri);

            var c = e as ContactEntry;
            if (c == null) return;
            RemoveNulls(c.Emails);
            RemoveNulls(c.Phonenumbers);
            RemoveNulls(c.PostalAddresses);
            RemoveNulls(c.Organizations);
            RemoveNulls(c.IMs);
            RemoveNulls(c.Relations);
            RemoveNulls(c.Websites);
            RemoveNulls(c.UserDefinedFields);
            RemoveNulls(c.Events);

            // Memberships: each must name a live group of this account; stored in the id form.
            var memberships = new List<GroupMembership>();
            foreach (GroupMembership m in c.GroupMembership)
            {
                if (m == null || m.Deleted == "true") continue;
                string hex;
                if (!TryGroupHex(m.HRef, out hex))
                    throw Error(400, "Invalid group membership: " + m.HRef, uri);
                BaseContactEntry g = Load(Kind.Groups, hex);
                if (g == null || g.Deleted)
                    throw Error(400, "Group not found: " + m.HRef, uri);
                string canonical = IdOf(Kind.Groups, hex);
                if (memberships.All(x => x.HRef != canonical))
                    memberships.Add(new GroupMembership { HRef = canonical, Deleted = "false" });
            }
            c.GroupMembership.Clear();
            foreach (GroupMembership m in memberships)
                c.GroupMembership.Add(m);

            if (c.Birthday != null && c.Birthday.Length == 0)
                c.Birthday = null;
            DateTime d;
            if (c.Birthday != null
                && !(c.Birthday.Length == 10 && DateTime.TryParseExact(c.Birthday, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                && !(c.Birthday.Length == 7 && c.Birthday.StartsWith("--")
                     && DateTime.TryParseExact("2000" + c.Birthday.Substring(1), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d)))
                throw Error(400, "Invalid birthday (yyyy-MM-dd or --MM-dd): " + c.Birthday, uri);

            // The title of a contact is its name, as Google set it.
            string title = null;
            if (c.Name != null)
            {
                title = c.Name.FullName;
                if (string.IsNullOrEmpty(title))
                    title = ((c.Name.GivenName ?? "") + " " + (c.Name.FamilyName ?? "")).Trim();
            }
            c.TitleText = title ?? "";
        }

        // ================================================================ addresses

        private static string KindName(Kind kind)
        {
            return kind == Kind.Contacts ? "contacts" : kind == Kind.Groups ? "groups" : "photos";
        }

        private string IdOf(Kind kind, string hex)
        {
            return IdBase + KindName(kind) + "/" + EscapedAccount + "/base/" + hex;
        }

        private string EditOf(Kind kind, string hex)
        {
            return FeedsBase + KindName(kind) + "/" + EscapedAccount + "/full/" + hex;
        }

        private string PhotoOf(string hex)
        {
            return FeedsBase + "photos/media/" + EscapedAccount + "/" + hex;
        }

        private string FeedOf(Kind kind)
        {
            return FeedsBase + KindName(kind) + "/" + EscapedAccount + "/full";
        }

        private AtomFeed NewFeed(Kind kind, Uri self)
        {
            return new AtomFeed
            {
                IdUri = IdBase + KindName(kind) + "/" + EscapedAccount + "/base",
                Updated = Now(),
                TitleText = Account + "'s " + (kind == Kind.Contacts ? "Contacts" : "Contact Groups"),
                Feed = FeedOf(kind),
                Post = FeedOf(kind),
                Batch = FeedOf(kind) + "/batch",
                Self = self.AbsoluteUri,
                AuthorEmail = Account,
                StartIndex = 1,
            };
        }

        private static BaseContactEntry NewEntry(Kind kind)
        {
            return kind == Kind.Contacts ? (BaseContactEntry)new ContactEntry() : new GroupEntry();
        }

        /// <summary>
        /// Reads a GData URI: m8/feeds/{contacts|groups}/USER/PROJECTION[/HEX|/batch] or
        /// m8/feeds/photos/media/USER/HEX. USER is "default" or the account (escaped or not).
        /// </summary>
        private Target Resolve(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            if (!uri.IsAbsoluteUri)
                throw Error(400, "Invalid request URI", uri);
            string[] segs = uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToArray();
            if (segs.Length < 4 || segs[0] != "m8" || segs[1] != "feeds")
                throw Error(404, "No such feed: " + uri.AbsolutePath, uri);
            var t = new Target { Uri = uri, Params = QueryString.Parse(uri.Query) };
            switch (segs[2])
            {
                case "photos":
                    if (segs.Length != 6 || segs[3] != "media")
                        throw Error(404, "No such photo: " + uri.AbsolutePath, uri);
                    t.Kind = Kind.Photos;
                    CheckUser(segs[4], uri);
                    t.Hex = CheckHex(segs[5], uri);
                    return t;
                case "contacts":
                    t.Kind = Kind.Contacts;
                    break;
                case "groups":
                    t.Kind = Kind.Groups;
                    break;
                default:
                    throw Error(404, "No such feed: " + uri.AbsolutePath, uri);
            }
            if (segs.Length < 5)
                throw Error(404, "No projection in " + uri.AbsolutePath, uri);
            // The projection segment (segs[4]) is never read. Google's API answered the thin, full
            // and property-KEY projections differently; here every projection gives the same full
            // entries.
            CheckUser(segs[3], uri);
            if (segs.Length >= 6)
            {
                if (segs[5] == "batch" && segs.Length == 6)
                    t.IsBatch = true;
                else
                    t.Hex = CheckHex(segs[5], uri);
            }
            return t;
        }

        private Target TryResolve(string uri)
        {
            Uri u;
            if (string.IsNullOrEmpty(uri) || !Uri.TryCreate(uri, UriKind.Absolute, out u))
                return null;
            try
            {
                return Resolve(u);
            }
            catch (GDataRequestException)
            {
                return null;
            }
        }

        /// <summary>The entry an update/delete/query addresses: edit link, else self link, else id.</summary>
        private Target EntryTarget(AtomEntry entry, Kind? expected)
        {
            if (entry == null) throw new ArgumentNullException(nameof(entry));
            string s = entry.EditLink ?? entry.SelfLink ?? entry.IdUri;
            Uri u;
            if (string.IsNullOrEmpty(s) || !Uri.TryCreate(s, UriKind.Absolute, out u))
                throw Error(400, "The entry has no id or edit link", null);
            Target t = Resolve(u);
            if (t.Kind == Kind.Photos || t.Hex == null || (expected.HasValue && t.Kind != expected.Value))
                throw Error(400, "Not an entry of this feed: " + s, u);
            return t;
        }

        private bool TryGroupHex(string href, out string hex)
        {
            hex = GroupHexOrNull(href);
            return hex != null;
        }

        private string GroupHexOrNull(string href)
        {
            Target t = TryResolve(href);
            return t != null && t.Kind == Kind.Groups && t.Hex != null ? t.Hex : null;
        }

        private static string HexOf(string idUri)
        {
            return idUri.Substring(idUri.LastIndexOf('/') + 1);
        }

        private void CheckUser(string user, Uri uri)
        {
            string u = user.ToLowerInvariant();
            if (u != "default" && u != Account)
                throw Error(403, Account + " cannot access the data of " + user, uri);
        }

        private static string CheckHex(string hex, Uri uri)
        {
            if (hex.Length == 0 || hex.Length > 32 || hex.Any(ch => !((ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'f'))))
                throw Error(404, "No such entry: " + hex, uri);
            return hex;
        }

        private static void CheckType(Kind kind, AtomEntry entry, Uri uri)
        {
            if (entry == null) throw new ArgumentNullException(nameof(entry));
            if (kind == Kind.Contacts && !(entry is ContactEntry))
                throw Error(400, "The contacts feed takes contact entries", uri);
            if (kind == Kind.Groups && !(entry is GroupEntry))
                throw Error(400, "The groups feed takes group entries", uri);
        }

        /// <summary>If-Match: null, empty or "*" match anything; otherwise it must be the current ETag.</summary>
        private static void CheckEtag(string current, string given, Uri uri)
        {
            if (string.IsNullOrEmpty(given) || given == "*")
                return;
            if (given != current)
                throw Error(412, "Etags mismatch (sent " + given + ", current " + (current ?? "none") + ")", uri);
        }

        private static string NotFound(Kind kind)
        {
            return kind == Kind.Groups ? "Group not found." : "Contact not found.";
        }

        private static GDataRequestException Error(int code, string reason, Uri uri)
        {
            return GDataRequestException.Create(code, reason, uri);
        }

        // ================================================================ storage

        private string ContactsDir { get { return Path.Combine(Folder, "entries"); } }
        private string GroupsDir { get { return Path.Combine(Folder, "groups"); } }
        private string PhotosDir { get { return Path.Combine(Folder, "photos"); } }

        private string Dir(Kind kind)
        {
            return kind == Kind.Contacts ? ContactsDir : GroupsDir;
        }

        private string PhotoPath(string hex)
        {
            return Path.Combine(PhotosDir, hex + ".bin");
        }

        private T Locked<T>(Func<T> work)
        {
            lock (Gate)
            {
                if (_lockDepth > 0)
                    return work();
                Directory.CreateDirectory(Folder);
                using (AcquireFileLock())
                {
                    _lockDepth++;
                    try
                    {
                        EnsureAccount();
                        return work();
                    }
                    finally
                    {
                        _lockDepth--;
                    }
                }
            }
        }

        /// <summary>Keeps two processes (program and restorer) from writing the account at once.</summary>
        private FileStream AcquireFileLock()
        {
            string path = Path.Combine(Folder, ".lock");
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    if (attempt >= 400)
                        throw Error(503, "The account's data folder is locked: " + Folder, null);
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>A new account starts with Google's system groups.</summary>
        private void EnsureAccount()
        {
            Directory.CreateDirectory(ContactsDir);
            Directory.CreateDirectory(GroupsDir);
            Directory.CreateDirectory(PhotosDir);
            foreach (string[] sg in SystemGroups)
            {
                if (File.Exists(Path.Combine(GroupsDir, sg[0] + ".xml")))
                    continue;
                var g = new GroupEntry
                {
                    IdUri = IdOf(Kind.Groups, sg[0]),
                    SelfLink = EditOf(Kind.Groups, sg[0]),
                    EditLink = EditOf(Kind.Groups, sg[0]),
                    TitleText = sg[2],
                    ContentText = sg[2],
                    SystemGroup = sg[1],
                    Updated = NextStamp(),
                    Etag = NewEtag(),
                };
                Save(Kind.Groups, sg[0], g);
            }
        }

        private BaseContactEntry Load(Kind kind, string hex)
        {
            string path = Path.Combine(Dir(kind), hex + ".xml");
            if (!File.Exists(path))
                return null;
            return (BaseContactEntry)GDataXml.EntryFromXml(XElement.Load(path));
        }

        /// <summary>Every stored entry of a kind; tombstones older than 30 days are dropped here.</summary>
        private List<BaseContactEntry> LoadAll(Kind kind)
        {
            var result = new List<BaseContactEntry>();
            DateTime purgeBefore = DateTime.UtcNow - DeletedKeptFor;
            foreach (string path in Directory.GetFiles(Dir(kind), "*.xml"))
            {
                BaseContactEntry e;
                try
                {
                    e = GDataXml.EntryFromXml(XElement.Load(path)) as BaseContactEntry;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("GData stand-in: unreadable entry " + path + ": " + ex.Message);
                    continue;
                }
                if (e == null) continue;
                if (e.Deleted && e.Updated < purgeBefore)
                {
                    File.Delete(path);
                    continue;
                }
                result.Add(e);
            }
            return result;
        }

        private void Save(Kind kind, string hex, BaseContactEntry e)
        {
            WriteAtomically(Path.Combine(Dir(kind), hex + ".xml"), GDataXml.ToBytes(GDataXml.EntryToXml(e)));
        }

        private static void WriteAtomically(string path, byte[] data)
        {
            string tmp = path + ".tmp";
            File.WriteAllBytes(tmp, data);
            if (File.Exists(path))
                File.Delete(path);
            File.Move(tmp, path);
        }

        private AtomEntry ParseBody(byte[] data, Uri uri)
        {
            if (data == null || data.Length == 0)
                throw Error(400, "The request has no entry", uri);
            try
            {
                return GDataXml.EntryFromBytes(data);
            }
            catch (Exception ex)
            {
                throw Error(400, "The request body is not an Atom entry: " + ex.Message, uri);
            }
        }

        private static string SearchText(BaseContactEntry e)
        {
            var sb = new StringBuilder();
            sb.Append(e.TitleText).Append('\n').Append(e.ContentText).Append('\n');
            var c = e as ContactEntry;
            if (c != null)
            {
                if (c.Name != null)
                    sb.Append(c.Name.FullName).Append('\n').Append(c.Name.GivenName).Append('\n').Append(c.Name.FamilyName).Append('\n');
                foreach (EMail m in c.Emails) sb.Append(m.Address).Append('\n');
                foreach (PhoneNumber p in c.Phonenumbers) sb.Append(p.Value).Append('\n');
                foreach (Organization o in c.Organizations) sb.Append(o.Name).Append('\n').Append(o.Title).Append('\n');
            }
            return sb.ToString();
        }

        private static void RemoveNulls<T>(ExtensionCollection<T> items) where T : class
        {
            for (int i = items.Count - 1; i >= 0; i--)
                if (items[i] == null) items.RemoveAt(i);
        }

        // ================================================================ ids, ETags, times

        private string NewHex(Kind kind)
        {
            var bytes = new byte[8];
            while (true)
            {
                lock (Gate) Rng.GetBytes(bytes);
                string hex = string.Concat(bytes.Select(b => b.ToString("x2")));
                if (!File.Exists(Path.Combine(Dir(kind), hex + ".xml")))
                    return hex;
            }
        }

        /// <summary>A new ETag in Google's style, e.g. "Qn05eDVSLit7I2A9WhRbGEwKQgY.".</summary>
        private static string NewEtag()
        {
            var bytes = new byte[18];
            lock (Gate) Rng.GetBytes(bytes);
            return "\"" + Convert.ToBase64String(bytes).Replace('/', '_').Replace('+', '-') + ".\"";
        }

        /// <summary>The next change time: UTC, whole milliseconds, always later than the previous one.</summary>
        private static DateTime NextStamp()
        {
            lock (Gate)
            {
                DateTime now = TruncateToMs(DateTime.UtcNow);
                if (now <= _lastStamp)
                    now = _lastStamp.AddMilliseconds(1);
                _lastStamp = now;
                return now;
            }
        }

        /// <summary>The server time of an answer (never before the last change).</summary>
        private static DateTime Now()
        {
            lock (Gate)
            {
                DateTime now = TruncateToMs(DateTime.UtcNow);
                return now < _lastStamp ? _lastStamp : now;
            }
        }

        private static DateTime TruncateToMs(DateTime t)
        {
            return new DateTime(t.Ticks - t.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
        }

        private static DateTime ToUtc(DateTime t)
        {
            return t.Kind == DateTimeKind.Local ? t.ToUniversalTime() : DateTime.SpecifyKind(t, DateTimeKind.Utc);
        }
    }
}
