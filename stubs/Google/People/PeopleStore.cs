// Stand-in for the Google People API v1 client library (Google.Apis.PeopleService.v1) and servers:
// the People server's data. Each account keeps its contacts on disk:
//   $GOOGLE_DATA/<account e-mail, lower-cased>/people/
//       c<digits>.json    one contact (a Person in the People API's JSON, with its metadata)
//       c<digits>.photo   the contact's photo bytes, when one was set with updateContactPhoto
//       .lock             held while a request reads or writes the folder (program and restorer)
// GOOGLE_DATA is read at each use; its default is ~/GoogleData. connections.list, get and the
// photo host also read, without writing, the contacts that the GData contacts stand-in keeps for
// the same account ($GOOGLE_DATA/<account>/contacts/entries/<hex>.xml, Atom entries, and
// contacts/photos/<hex>.bin), as people/c<decimal of hex>: one account, one set of contacts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Google.Apis.PeopleService.v1.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Google.Apis.PeopleService.v1
{
    internal sealed class PeopleStore
    {
        private const int DefaultPageSize = 100;
        private const int MaxPageSize = 1000;
        private const int MaxBatchContacts = 200;
        private const string FieldsDoc = "Valid paths are documented at https://developers.google.com/people/api/rest/v1/people/get.";

        /// <summary>Every field a personFields / readMask may name.</summary>
        internal static readonly string[] PersonFieldNames =
        {
            "addresses", "ageRanges", "biographies", "birthdays", "braggingRights", "calendarUrls", "clientData",
            "coverPhotos", "emailAddresses", "events", "externalIds", "fileAses", "genders", "imClients",
            "interests", "locales", "locations", "memberships", "metadata", "miscKeywords", "names", "nicknames",
            "occupations", "organizations", "phoneNumbers", "photos", "relations", "relationshipInterests",
            "relationshipStatuses", "residences", "sipAddresses", "skills", "taglines", "urls", "userDefined",
        };

        /// <summary>Fields a contact has at most one of.</summary>
        private static readonly string[] SingletonFields = { "names", "biographies", "birthdays", "genders" };

        /// <summary>System contact groups of the GData store: id -> People contact group id.</summary>
        private static readonly Dictionary<string, string> SystemGroups = new Dictionary<string, string>
        {
            { "6", "myContacts" }, { "d", "friends" }, { "e", "family" }, { "f", "coworkers" },
        };

        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace Gd = "http://schemas.google.com/g/2005";
        private static readonly XNamespace GContact = "http://schemas.google.com/contact/2008";
        private const string ContactKind = "http://schemas.google.com/contact/2008#contact";

        private static readonly object Gate = new object();
        private static readonly RandomNumberGenerator Rng = RandomNumberGenerator.Create();
        private static DateTime _lastStamp = DateTime.MinValue;

        private static readonly JsonSerializer Writer = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
        });

        private static readonly JsonSerializer StrictReader = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            MissingMemberHandling = MissingMemberHandling.Error,
        });

        private readonly string _account;

        internal PeopleStore(string account)
        {
            _account = account;
        }

        private string AccountDir => Path.Combine(GoogleStandIns.GoogleData.Root(), _account);
        private string PeopleDir => Path.Combine(AccountDir, "people");
        private string GDataDir => Path.Combine(AccountDir, "contacts");
        private string GDataEntriesDir => Path.Combine(GDataDir, "entries");

        // ================================================================ methods of the API

        /// <summary>people.connections.list</summary>
        internal JObject ListConnections(string resourceName, Dictionary<string, string> query)
        {
            if (resourceName != "people/me")
                throw PeopleApiError.Invalid("Resource name \"" + resourceName + "\" is not supported: connections are listed for people/me only.");
            HashSet<string> mask = ParseMask(Value(query, "personFields"), "personFields", true);

            int pageSize = DefaultPageSize;
            string v = Value(query, "pageSize");
            if (v != null)
            {
                if (!int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out pageSize) || pageSize < 0)
                    throw PeopleApiError.Invalid("Invalid value at 'page_size' (TYPE_INT32), \"" + v + "\"");
                if (pageSize > MaxPageSize)
                    throw PeopleApiError.Invalid("Page size must be less than or equal to " + MaxPageSize + ".");
                if (pageSize == 0) pageSize = DefaultPageSize;
            }

            string sortOrder = Value(query, "sortOrder") ?? "LAST_MODIFIED_ASCENDING";
            if (sortOrder != "LAST_MODIFIED_ASCENDING" && sortOrder != "LAST_MODIFIED_DESCENDING"
                && sortOrder != "FIRST_NAME_ASCENDING" && sortOrder != "LAST_NAME_ASCENDING")
                throw PeopleApiError.Invalid("Invalid value at 'sort_order' (type.googleapis.com/google.people.v1.ListConnectionsRequest.SortOrder), \"" + sortOrder + "\"");

            int offset = 0;
            string pageToken = Value(query, "pageToken");
            if (pageToken != null)
                offset = ReadPageToken(pageToken, sortOrder);

            List<Person> all = Locked(() =>
            {
                var people = LoadPeople();
                people.AddRange(LoadGDataPeople());
                return people;
            });
            List<Person> sorted = Sort(all, sortOrder);

            var result = new JObject();
            var page = sorted.Skip(offset).Take(pageSize).ToList();
            if (page.Count > 0)
                result["connections"] = new JArray(page.Select(p => Masked(p, mask)));
            if (offset + page.Count < sorted.Count)
                result["nextPageToken"] = MakePageToken(offset + page.Count, sortOrder);
            result["totalPeople"] = sorted.Count;
            result["totalItems"] = sorted.Count;
            return result;
        }

        /// <summary>people.batchCreateContacts</summary>
        internal JObject BatchCreateContacts(JObject body)
        {
            var request = FromJson<BatchCreateContactsRequest>(body);
            HashSet<string> mask = ParseMask(MaskText(request.ReadMask), "readMask", true);
            if (request.Contacts == null || request.Contacts.Count == 0)
                throw PeopleApiError.Invalid("Request must contain at least one contact in 'contacts'.");
            if (request.Contacts.Count > MaxBatchContacts)
                throw PeopleApiError.Invalid("Too many contacts in the request: " + request.Contacts.Count + ". At most " + MaxBatchContacts + " contacts can be created in one request.");
            var problems = new List<string>();
            for (int i = 0; i < request.Contacts.Count; i++)
            {
                string problem = request.Contacts[i] == null || request.Contacts[i].ContactPerson == null
                    ? "contact_person is required."
                    : ValidateNewContact(request.Contacts[i].ContactPerson);
                if (problem != null) problems.Add("contacts[" + i + "]: " + problem);
            }
            if (problems.Count > 0)
                throw PeopleApiError.Invalid("Invalid contacts in the request. " + string.Join(" ", problems));

            List<Person> created = Locked(() => request.Contacts.Select(c => Create(c.ContactPerson)).ToList());
            return new JObject
            {
                ["createdPeople"] = new JArray(created.Select(p => new JObject
                {
                    ["httpStatusCode"] = 200,
                    ["person"] = Masked(p, mask),
                    ["status"] = new JObject(),
                })),
            };
        }

        /// <summary>people.createContact</summary>
        internal JObject CreateContact(JObject body, string personFields)
        {
            var person = FromJson<Person>(body);
            HashSet<string> mask = ParseMask(personFields, "personFields", false);
            string problem = ValidateNewContact(person);
            if (problem != null) throw PeopleApiError.Invalid(problem);
            Person created = Locked(() => Create(person));
            return Masked(created, mask);
        }

        /// <summary>people.get</summary>
        internal JObject Get(string resourceName, string personFields)
        {
            HashSet<string> mask = ParseMask(personFields, "personFields", true);
            string id = ContactId(resourceName);
            Person p = Locked(() => Find(id));
            if (p == null) throw PeopleApiError.NotFound("Requested entity was not found.");
            return Masked(p, mask);
        }

        /// <summary>people.deleteContact</summary>
        internal void DeleteContact(string resourceName)
        {
            string id = ContactId(resourceName);
            Locked(() =>
            {
                string json = Path.Combine(PeopleDir, id + ".json");
                if (File.Exists(json))
                {
                    File.Delete(json);
                    string photo = Path.Combine(PeopleDir, id + ".photo");
                    if (File.Exists(photo)) File.Delete(photo);
                    return 0;
                }
                // Contacts read from the GData store cannot be deleted here: the call fails with a
                // failed-precondition error and the entry file stays. The real service deletes any
                // contact of the account. A contact in neither store gives 404, as on the real
                // service.
                if (FindGData(id) != null)
                    throw ReadOnlyGData(resourceName);
                throw PeopleApiError.NotFound("Requested entity was not found.");
            });
        }

        /// <summary>people.updateContactPhoto</summary>
        internal JObject UpdateContactPhoto(string resourceName, JObject body)
        {
            var request = FromJson<UpdateContactPhotoRequest>(body);
            string id = ContactId(resourceName);
            string fields = MaskText(request.PersonFields);
            HashSet<string> mask = string.IsNullOrEmpty(fields) ? null : ParseMask(fields, "personFields", true);
            if (string.IsNullOrEmpty(request.PhotoBytes))
                throw PeopleApiError.Invalid("photo_bytes is required.");
            byte[] photo;
            try
            {
                string b64 = request.PhotoBytes.Replace('-', '+').Replace('_', '/');
                b64 += new string('=', (4 - b64.Length % 4) % 4);
                photo = Convert.FromBase64String(b64);
            }
            catch (FormatException)
            {
                throw PeopleApiError.Invalid("Invalid value at 'photo_bytes' (TYPE_BYTES), Base64 decoding failed for \"" + Shorten(request.PhotoBytes) + "\"");
            }
            if (ImageType(photo) == null)
                throw PeopleApiError.Invalid("Invalid photo: the bytes are not a JPEG, PNG, GIF, BMP or WebP image.");

            Person updated = Locked(() =>
            {
                Person p = LoadPerson(id);
                if (p == null)
                {
                    // As with deleteContact, a GData-store contact cannot be changed here: it
                    // gives a failed precondition, where the real service would set the photo.
                    // Only contacts kept as c<digits>.json in people/ take a new photo.
                    if (FindGData(id) != null) throw ReadOnlyGData(resourceName);
                    throw PeopleApiError.NotFound("Requested entity was not found.");
                }
                WriteAtomically(Path.Combine(PeopleDir, id + ".photo"), photo);
                Source source = ContactSource(p);
                p.Photos = new List<Photo>
                {
                    new Photo { Url = PhotoServer.UrlOf(_account, id), Metadata = new FieldMetadata { Primary = true, Source = SourceRef(source) } },
                };
                Touch(p);
                Save(id, p);
                return p;
            });
            var result = new JObject();
            if (mask != null) result["person"] = Masked(updated, mask);
            return result;
        }

        /// <summary>The photo bytes of contact id (people/ or GData store), or null.</summary>
        internal byte[] ReadPhoto(string id, out string contentType)
        {
            contentType = null;
            if (!IsContactId(id)) return null;
            byte[] bytes = Locked(() =>
            {
                string path = Path.Combine(PeopleDir, id + ".photo");
                if (File.Exists(path)) return File.ReadAllBytes(path);
                string hex = GDataHexOf(id);
                if (hex == null) return null;
                return WithGDataLock(() =>
                {
                    string gphoto = Path.Combine(GDataDir, "photos", hex + ".bin");
                    return File.Exists(gphoto) ? File.ReadAllBytes(gphoto) : null;
                });
            });
            if (bytes != null) contentType = ImageType(bytes) ?? "application/octet-stream";
            return bytes;
        }

        // ================================================================ creating

        /// <summary>Why a person cannot be created as a contact, or null.</summary>
        private static string ValidateNewContact(Person p)
        {
            if ((p.Photos?.Count ?? 0) > 0)
                return "Invalid person: photos are read only. Use people.updateContactPhoto to set a contact's photo.";
            if ((p.CoverPhotos?.Count ?? 0) > 0)
                return "Invalid person: coverPhotos are read only.";
            JObject json = JObject.FromObject(p, Writer);
            foreach (string field in SingletonFields)
            {
                var list = json[field] as JArray;
                if (list != null && list.Count > 1)
                    return "Invalid person." + field + ": a contact can have at most one " + field.TrimEnd('s') + " (the field is a singleton).";
            }
            bool any = PersonFieldNames.Any(f => f != "metadata" && f != "photos" && f != "coverPhotos" && json[f] is JArray a && a.Count > 0);
            if (!any)
                return "Invalid person: a new contact needs at least one field.";
            return null;
        }

        /// <summary>Stores a new contact (under the lock) and returns it as stored.</summary>
        private Person Create(Person given)
        {
            // A detached copy, so the caller's object is not changed.
            Person p = JObject.FromObject(given, Writer).ToObject<Person>(Writer);
            string id = NewContactId();
            var source = new Source { Type = "CONTACT", Id = HexOf(id) };
            p.ResourceName = "people/" + id;
            p.Metadata = new PersonMetadata { ObjectType = "PERSON", Sources = new List<Source> { source } };
            // Output-only fields are not taken from the request.
            p.Photos = null;
            p.CoverPhotos = null;
            p.AgeRange = null;
            p.AgeRanges = null;
            p.RelationshipInterests = null;
            p.RelationshipStatuses = null;
            p.Taglines = null;
            if (p.Memberships != null)
                foreach (Membership m in p.Memberships.Where(m => m != null))
                    m.DomainMembership = null;
            if (p.Memberships == null || !p.Memberships.Any(m => m?.ContactGroupMembership != null))
                p.Memberships = new List<Membership>
                {
                    new Membership { ContactGroupMembership = new ContactGroupMembership { ContactGroupResourceName = "contactGroups/myContacts" } },
                };
            Normalize(p, source);
            Touch(p);
            Save(id, p);
            return p;
        }

        /// <summary>Works out the server-computed values: names' display forms, formatted types, field metadata.</summary>
        private static void Normalize(Person p, Source source)
        {
            if (p.Names != null)
                foreach (Name n in p.Names.Where(n => n != null))
                    ComputeName(n);
            foreach (Address a in Items(p.Addresses))
            {
                a.FormattedType = FormatType(a.Type);
                if (string.IsNullOrEmpty(a.FormattedValue))
                    a.FormattedValue = Join("\n", a.StreetAddress, a.ExtendedAddress, a.PoBox,
                        Join(" ", a.City, a.Region, a.PostalCode), a.Country);
            }
            foreach (EmailAddress e in Items(p.EmailAddresses)) e.FormattedType = FormatType(e.Type);
            foreach (PhoneNumber n in Items(p.PhoneNumbers))
            {
                n.FormattedType = FormatType(n.Type);
                n.CanonicalForm = CanonicalPhone(n.Value);
            }
            foreach (Organization o in Items(p.Organizations)) o.FormattedType = FormatType(o.Type);
            foreach (Url u in Items(p.Urls)) u.FormattedType = FormatType(u.Type);
            foreach (Event e in Items(p.Events)) e.FormattedType = FormatType(e.Type);
            foreach (Relation r in Items(p.Relations)) r.FormattedType = FormatType(r.Type);
            foreach (ImClient im in Items(p.ImClients))
            {
                im.FormattedType = FormatType(im.Type);
                im.FormattedProtocol = FormatType(im.Protocol);
            }
            foreach (CalendarUrl c in Items(p.CalendarUrls)) c.FormattedType = FormatType(c.Type);
            foreach (ExternalId x in Items(p.ExternalIds)) x.FormattedType = FormatType(x.Type);
            foreach (MiscKeyword k in Items(p.MiscKeywords)) k.FormattedType = FormatType(k.Type);
            foreach (SipAddress s in Items(p.SipAddresses)) s.FormattedType = FormatType(s.Type);
            foreach (Gender g in Items(p.Genders)) g.FormattedValue = FormatType(g.Value);
            foreach (Biography b in Items(p.Biographies)) b.ContentType = b.ContentType ?? "TEXT_PLAIN";
            foreach (Membership m in Items(p.Memberships))
            {
                var cg = m.ContactGroupMembership;
                if (cg?.ContactGroupResourceName != null && cg.ContactGroupResourceName.StartsWith("contactGroups/", StringComparison.Ordinal))
                    cg.ContactGroupId = cg.ContactGroupResourceName.Substring("contactGroups/".Length);
            }
            SetFieldMetadata(p, source);
        }

        /// <summary>displayName, displayNameLastFirst and unstructuredName from the name's parts.</summary>
        private static void ComputeName(Name n)
        {
            bool hasParts = !string.IsNullOrWhiteSpace(Join(" ", n.HonorificPrefix, n.GivenName, n.MiddleName, n.FamilyName, n.HonorificSuffix));
            if (!hasParts)
            {
                // Only a free-form name (or, from old backups, only a display name): split it.
                string free = !string.IsNullOrWhiteSpace(n.UnstructuredName) ? n.UnstructuredName.Trim() : n.DisplayName?.Trim();
                if (string.IsNullOrEmpty(free))
                {
                    n.DisplayName = n.DisplayNameLastFirst = null;
                    return;
                }
                string[] words = free.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 1)
                    n.GivenName = words[0];
                else
                {
                    n.GivenName = string.Join(" ", words.Take(words.Length - 1));
                    n.FamilyName = words[words.Length - 1];
                }
                n.UnstructuredName = free;
            }
            n.DisplayName = Join(" ", n.HonorificPrefix, n.GivenName, n.MiddleName, n.FamilyName, n.HonorificSuffix);
            string first = Join(" ", n.HonorificPrefix, n.GivenName, n.MiddleName);
            n.DisplayNameLastFirst = string.IsNullOrEmpty(n.FamilyName)
                ? Join(", ", first, n.HonorificSuffix)
                : Join(", ", n.FamilyName, first, n.HonorificSuffix);
            if (string.IsNullOrWhiteSpace(n.UnstructuredName))
                n.UnstructuredName = n.DisplayName;
        }

        /// <summary>Every field item gets metadata naming the contact source; the first of each field is primary.</summary>
        private static void SetFieldMetadata(Person p, Source source)
        {
            foreach (var prop in typeof(Person).GetProperties())
            {
                if (!typeof(System.Collections.IEnumerable).IsAssignableFrom(prop.PropertyType) || prop.PropertyType == typeof(string))
                    continue;
                var list = prop.GetValue(p) as System.Collections.IList;
                if (list == null) continue;
                for (int i = list.Count - 1; i >= 0; i--)
                    if (list[i] == null) list.RemoveAt(i);
                if (list.Count == 0)
                {
                    prop.SetValue(p, null);
                    continue;
                }
                for (int i = 0; i < list.Count; i++)
                {
                    var metaProp = list[i].GetType().GetProperty("Metadata");
                    if (metaProp == null || metaProp.PropertyType != typeof(FieldMetadata)) continue;
                    metaProp.SetValue(list[i], new FieldMetadata
                    {
                        Primary = i == 0 ? true : (bool?)null,
                        SourcePrimary = i == 0 ? true : (bool?)null,
                        Source = SourceRef(source),
                    });
                }
            }
        }

        private static Source SourceRef(Source s) => new Source { Type = s.Type, Id = s.Id };

        /// <summary>A new etag and update time for the person and its contact source.</summary>
        private static void Touch(Person p)
        {
            Source source = ContactSource(p);
            string stamp = FormatTime(NextStamp());
            source.UpdateTimeRaw = stamp;
            source.ETag = "#" + RandomToken(9);
            p.ETag = "%" + RandomToken(24);
        }

        private static Source ContactSource(Person p)
        {
            if (p.Metadata == null) p.Metadata = new PersonMetadata { ObjectType = "PERSON" };
            if (p.Metadata.Sources == null) p.Metadata.Sources = new List<Source>();
            Source s = p.Metadata.Sources.FirstOrDefault(x => x?.Type == "CONTACT");
            if (s == null)
            {
                s = new Source { Type = "CONTACT", Id = HexOf(p.ResourceName?.Substring("people/".Length) ?? "c0") };
                p.Metadata.Sources.Add(s);
            }
            return s;
        }

        // ================================================================ reading, masks, pages

        /// <summary>The person as JSON with only resourceName, etag and the masked fields.</summary>
        private static JObject Masked(Person p, HashSet<string> mask)
        {
            JObject full = JObject.FromObject(p, Writer);
            var result = new JObject();
            if (full["resourceName"] != null) result["resourceName"] = full["resourceName"];
            if (full["etag"] != null) result["etag"] = full["etag"];
            foreach (var prop in full.Properties())
            {
                if (prop.Name == "resourceName" || prop.Name == "etag") continue;
                if (mask == null || mask.Contains(prop.Name))
                {
                    if (prop.Value is JArray a && a.Count == 0) continue;
                    result[prop.Name] = prop.Value;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads a field mask ("names,emailAddresses", "person.names" also accepted). A missing mask is
        /// an error when required, else means every field (null).
        /// </summary>
        private static HashSet<string> ParseMask(string text, string parameter, bool required)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                if (required)
                    throw PeopleApiError.Invalid(parameter + " mask is required. Please specify one or more valid paths. " + FieldsDoc);
                return null;
            }
            var result = new HashSet<string>(StringComparer.Ordinal);
            foreach (string raw in text.Split(','))
            {
                string path = raw.Trim();
                if (path.StartsWith("person.", StringComparison.Ordinal)) path = path.Substring("person.".Length);
                if (path.Length == 0) continue;
                if (!PersonFieldNames.Contains(path))
                    throw PeopleApiError.Invalid("Invalid " + parameter + " mask path: \"" + raw.Trim() + "\". " + FieldsDoc);
                result.Add(path);
            }
            if (result.Count == 0)
                throw PeopleApiError.Invalid(parameter + " mask is required. Please specify one or more valid paths. " + FieldsDoc);
            return result;
        }

        private static string MaskText(object mask)
        {
            if (mask == null) return null;
            if (mask is JValue v) return v.Value?.ToString();
            if (mask is JObject o && o["paths"] is JArray paths) return string.Join(",", paths.Select(x => (string)x));
            return mask.ToString();
        }

        private static List<Person> Sort(List<Person> people, string sortOrder)
        {
            Func<Person, string> updated = p => p.Metadata?.Sources?.FirstOrDefault()?.UpdateTimeRaw ?? "";
            switch (sortOrder)
            {
                case "LAST_MODIFIED_DESCENDING":
                    return people.OrderByDescending(updated, StringComparer.Ordinal).ThenBy(p => p.ResourceName, StringComparer.Ordinal).ToList();
                case "FIRST_NAME_ASCENDING":
                    return people.OrderBy(p => NameKey(p, n => n.GivenName) == null ? 1 : 0)
                        .ThenBy(p => NameKey(p, n => n.GivenName), StringComparer.CurrentCultureIgnoreCase)
                        .ThenBy(p => p.ResourceName, StringComparer.Ordinal).ToList();
                case "LAST_NAME_ASCENDING":
                    return people.OrderBy(p => NameKey(p, n => n.FamilyName) == null ? 1 : 0)
                        .ThenBy(p => NameKey(p, n => n.FamilyName), StringComparer.CurrentCultureIgnoreCase)
                        .ThenBy(p => p.ResourceName, StringComparer.Ordinal).ToList();
                default:
                    return people.OrderBy(updated, StringComparer.Ordinal).ThenBy(p => p.ResourceName, StringComparer.Ordinal).ToList();
            }
        }

        private static string NameKey(Person p, Func<Name, string> part)
        {
            Name n = p.Names?.FirstOrDefault(x => x != null);
            if (n == null) return null;
            string key = part(n);
            return string.IsNullOrEmpty(key) ? (string.IsNullOrEmpty(n.DisplayName) ? null : n.DisplayName) : key;
        }

        private static string MakePageToken(int offset, string sortOrder)
        {
            byte[] raw = Encoding.UTF8.GetBytes("connections|" + sortOrder + "|" + offset.ToString(CultureInfo.InvariantCulture));
            return Convert.ToBase64String(raw).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static int ReadPageToken(string token, string sortOrder)
        {
            try
            {
                string b64 = token.Replace('-', '+').Replace('_', '/');
                b64 += new string('=', (4 - b64.Length % 4) % 4);
                string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(b64)).Split('|');
                int offset;
                if (parts.Length == 3 && parts[0] == "connections"
                    && int.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out offset))
                {
                    if (parts[1] != sortOrder)
                        throw PeopleApiError.Invalid("Parameters provided to connections.list must match the call that provided the page token (sortOrder differs).");
                    return offset;
                }
            }
            catch (FormatException)
            {
            }
            throw PeopleApiError.Invalid("Invalid page token: \"" + Shorten(token) + "\".");
        }

        // ================================================================ the people/ folder

        private static bool IsContactId(string id)
        {
            return id != null && id.Length > 1 && id.Length <= 40 && id[0] == 'c' && id.Skip(1).All(ch => ch >= '0' && ch <= '9');
        }

        /// <summary>people/c&lt;digits&gt; -> c&lt;digits&gt;.</summary>
        private static string ContactId(string resourceName)
        {
            string id = resourceName != null && resourceName.StartsWith("people/", StringComparison.Ordinal)
                ? resourceName.Substring("people/".Length) : null;
            if (id == "me")
                throw PeopleApiError.NotFound("Requested entity was not found: the signed-in user's own profile (people/me) is not kept by this server.");
            if (!IsContactId(id))
                throw PeopleApiError.Invalid("Resource name \"" + resourceName + "\" is not a valid contact person resource name (people/c followed by digits).");
            return id;
        }

        /// <summary>The contact id as a source id: its number in hex.</summary>
        private static string HexOf(string id)
        {
            BigInteger n;
            return BigInteger.TryParse(id.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out n)
                ? n.ToString("x").TrimStart('0').PadLeft(1, '0') : id;
        }

        private string NewContactId()
        {
            var bytes = new byte[8];
            HashSet<string> gdata = null;
            while (true)
            {
                lock (Gate) Rng.GetBytes(bytes);
                bytes[7] &= 0x7f;
                ulong n = BitConverter.ToUInt64(bytes, 0);
                if (n < 0x1000000000000000UL) continue;
                string id = "c" + n.ToString(CultureInfo.InvariantCulture);
                if (File.Exists(Path.Combine(PeopleDir, id + ".json"))) continue;
                if (gdata == null) gdata = new HashSet<string>(GDataHexes().Select(h => GDataIdOf(h)));
                if (!gdata.Contains(id)) return id;
            }
        }

        private Person LoadPerson(string id)
        {
            string path = Path.Combine(PeopleDir, id + ".json");
            if (!File.Exists(path)) return null;
            return JObject.Parse(File.ReadAllText(path, Encoding.UTF8)).ToObject<Person>(Writer);
        }

        private List<Person> LoadPeople()
        {
            var result = new List<Person>();
            if (!Directory.Exists(PeopleDir)) return result;
            foreach (string path in Directory.GetFiles(PeopleDir, "c*.json"))
            {
                try
                {
                    using (var reader = new JsonTextReader(new StreamReader(path, Encoding.UTF8)) { DateParseHandling = DateParseHandling.None })
                    {
                        Person p = Writer.Deserialize<Person>(reader);
                        if (p?.ResourceName != null) result.Add(p);
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("People stand-in: unreadable contact " + path + ": " + e.Message);
                }
            }
            return result;
        }

        private Person Find(string id)
        {
            return LoadPerson(id) ?? FindGData(id);
        }

        private void Save(string id, Person p)
        {
            Directory.CreateDirectory(PeopleDir);
            var json = JObject.FromObject(p, Writer);
            WriteAtomically(Path.Combine(PeopleDir, id + ".json"), new UTF8Encoding(false).GetBytes(json.ToString(Formatting.Indented)));
        }

        private static void WriteAtomically(string path, byte[] data)
        {
            string tmp = path + ".tmp";
            File.WriteAllBytes(tmp, data);
            if (File.Exists(path)) File.Delete(path);
            File.Move(tmp, path);
        }

        /// <summary>Runs work holding the process lock and the people/ folder's lock file.</summary>
        private T Locked<T>(Func<T> work)
        {
            lock (Gate)
            {
                Directory.CreateDirectory(PeopleDir);
                using (AcquireFileLock(Path.Combine(PeopleDir, ".lock")))
                    return work();
            }
        }

        private static FileStream AcquireFileLock(string path)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    // A lock held elsewhere is retried every 50 ms for 400 attempts, about 20
                    // seconds. After that the request fails with 503 backendError, an error that
                    // comes only from this local lock file and has no counterpart on the real
                    // service.
                    if (attempt >= 400)
                        throw new PeopleApiError(System.Net.HttpStatusCode.ServiceUnavailable, "backendError",
                            "The service is currently unavailable: the account's data folder is locked (" + path + ").");
                    Thread.Sleep(50);
                }
            }
        }

        // ================================================================ the GData store (read-only)

        /// <summary>Reads the GData store holding its lock file (when the store exists).</summary>
        private T WithGDataLock<T>(Func<T> work)
        {
            if (!Directory.Exists(GDataDir)) return work();
            using (AcquireFileLock(Path.Combine(GDataDir, ".lock")))
                return work();
        }

        private static string GDataIdOf(string hex)
        {
            return "c" + BigInteger.Parse("0" + hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        private static bool IsHex(string s)
        {
            return s.Length > 0 && s.Length <= 32 && s.All(ch => (ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'f'));
        }

        private IEnumerable<string> GDataHexes()
        {
            if (!Directory.Exists(GDataEntriesDir)) return new string[0];
            return Directory.GetFiles(GDataEntriesDir, "*.xml").Select(Path.GetFileNameWithoutExtension).Where(IsHex).ToList();
        }

        private string GDataHexOf(string id)
        {
            return GDataHexes().FirstOrDefault(h => GDataIdOf(h) == id);
        }

        private Person FindGData(string id)
        {
            return WithGDataLock(() =>
            {
                string hex = GDataHexOf(id);
                return hex == null ? null : ReadGData(hex);
            });
        }

        private List<Person> LoadGDataPeople()
        {
            return WithGDataLock(() => GDataHexes().Select(ReadGData).Where(p => p != null).ToList());
        }

        private static PeopleApiError ReadOnlyGData(string resourceName)
        {
            return PeopleApiError.Precondition("Contact " + resourceName + " is kept by the contacts (GData) store and is read-only through the People API here.");
        }

        /// <summary>One live contact of the GData store as a Person, or null (deleted, not a contact, unreadable).</summary>
        private Person ReadGData(string hex)
        {
            XElement x;
            try
            {
                x = XElement.Load(Path.Combine(GDataEntriesDir, hex + ".xml"));
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("People stand-in: unreadable GData entry " + hex + ": " + e.Message);
                return null;
            }
            if (x.Name != Atom + "entry" || x.Element(Gd + "deleted") != null) return null;
            string kind = x.Elements(Atom + "category").Select(c => (string)c.Attribute("term")).FirstOrDefault(t => t != null && t.Contains("#"));
            if (kind != null && kind != ContactKind) return null;

            string id = GDataIdOf(hex);
            string gEtag = (string)x.Attribute(Gd + "etag") ?? "";
            string updated = (string)x.Element(Atom + "updated");
            var source = new Source
            {
                Type = "CONTACT",
                Id = hex,
                ETag = "#" + Convert.ToBase64String(Encoding.UTF8.GetBytes(gEtag.Trim('"'))).TrimEnd('='),
                UpdateTimeRaw = NormalizeTime(updated),
            };
            var p = new Person
            {
                ResourceName = "people/" + id,
                ETag = "%" + Convert.ToBase64String(SHA1Of(hex + "|" + gEtag)),
                Metadata = new PersonMetadata { ObjectType = "PERSON", Sources = new List<Source> { source } },
            };

            XElement name = x.Element(Gd + "name");
            string title = (string)x.Element(Atom + "title");
            if (name != null || !string.IsNullOrWhiteSpace(title))
            {
                var n = new Name
                {
                    HonorificPrefix = Text(name, Gd + "namePrefix"),
                    GivenName = Text(name, Gd + "givenName"),
                    MiddleName = Text(name, Gd + "additionalName"),
                    FamilyName = Text(name, Gd + "familyName"),
                    HonorificSuffix = Text(name, Gd + "nameSuffix"),
                    UnstructuredName = Text(name, Gd + "fullName") ?? (string.IsNullOrWhiteSpace(title) ? null : title),
                };
                ComputeName(n);
                if (n.DisplayName != null) p.Names = new List<Name> { n };
            }
            p.EmailAddresses = List(x.Elements(Gd + "email"), e => new EmailAddress
            {
                Value = (string)e.Attribute("address"),
                Type = GDataType(e),
            }, e => e.Value != null);
            p.PhoneNumbers = List(x.Elements(Gd + "phoneNumber"), e => new PhoneNumber
            {
                Value = e.Value.Trim(),
                Type = GDataType(e, PhoneTypes),
            }, e => e.Value.Length > 0);
            p.Addresses = List(x.Elements(Gd + "structuredPostalAddress"), e => new Address
            {
                StreetAddress = Text(e, Gd + "street"),
                PoBox = Text(e, Gd + "pobox"),
                ExtendedAddress = Text(e, Gd + "neighborhood"),
                City = Text(e, Gd + "city"),
                Region = Text(e, Gd + "region"),
                PostalCode = Text(e, Gd + "postcode"),
                Country = Text(e, Gd + "country"),
                FormattedValue = Text(e, Gd + "formattedAddress"),
                Type = GDataType(e),
            });
            p.Organizations = List(x.Elements(Gd + "organization"), e => new Organization
            {
                Name = Text(e, Gd + "orgName"),
                Title = Text(e, Gd + "orgTitle"),
                Department = Text(e, Gd + "orgDepartment"),
                JobDescription = Text(e, Gd + "orgJobDescription"),
                Symbol = Text(e, Gd + "orgSymbol"),
                Location = (string)e.Element(Gd + "where")?.Attribute("valueString"),
                Type = GDataType(e),
            });
            XElement birthday = x.Element(GContact + "birthday");
            Date bday = ParseDate((string)birthday?.Attribute("when"));
            if (bday != null) p.Birthdays = new List<Birthday> { new Birthday { Date = bday } };
            p.Events = List(x.Elements(GContact + "event"), e => new Event
            {
                Type = (string)e.Attribute("label") ?? CamelCase((string)e.Attribute("rel")),
                Date = ParseDate((string)e.Element(Gd + "when")?.Attribute("startTime")),
            }, e => e.Date != null);
            p.Relations = List(x.Elements(GContact + "relation"), e => new Relation
            {
                Person = e.Value,
                Type = (string)e.Attribute("label") ?? CamelCase((string)e.Attribute("rel")),
            }, e => e.Person.Length > 0);
            p.Urls = List(x.Elements(GContact + "website"), e => new Url
            {
                Value = (string)e.Attribute("href"),
                Type = (string)e.Attribute("label") ?? CamelCase((string)e.Attribute("rel")),
            }, e => e.Value != null);
            p.ImClients = List(x.Elements(Gd + "im"), e => new ImClient
            {
                Username = (string)e.Attribute("address"),
                Protocol = CamelCase(Fragment((string)e.Attribute("protocol"))?.ToLowerInvariant()),
                Type = GDataType(e),
            }, e => e.Username != null);
            p.UserDefined = List(x.Elements(GContact + "userDefinedField"), e => new UserDefined
            {
                Key = (string)e.Attribute("key"),
                Value = (string)e.Attribute("value"),
            });
            p.ClientData = List(x.Elements(Gd + "extendedProperty"), e => new ClientData
            {
                Key = (string)e.Attribute("name"),
                Value = (string)e.Attribute("value"),
            }, e => e.Key != null);
            string content = (string)x.Element(Atom + "content");
            if (!string.IsNullOrEmpty(content))
                p.Biographies = new List<Biography> { new Biography { Value = content, ContentType = "TEXT_PLAIN" } };
            string shortName = (string)x.Element(GContact + "shortName");
            if (!string.IsNullOrEmpty(shortName))
                p.Nicknames = new List<Nickname> { new Nickname { Value = shortName, Type = "SHORT_NAME" } };
            p.Memberships = List(x.Elements(GContact + "groupMembershipInfo"), e =>
            {
                string href = (string)e.Attribute("href") ?? "";
                string groupHex = href.Substring(href.LastIndexOf('/') + 1);
                string group;
                if (!SystemGroups.TryGetValue(groupHex, out group)) group = groupHex;
                return new Membership
                {
                    ContactGroupMembership = new ContactGroupMembership
                    {
                        ContactGroupId = group,
                        ContactGroupResourceName = "contactGroups/" + group,
                    },
                };
            }, m => m.ContactGroupMembership.ContactGroupId.Length > 0, e => (string)e.Attribute("deleted") != "true");
            if (File.Exists(Path.Combine(GDataDir, "photos", hex + ".bin")))
                p.Photos = new List<Photo> { new Photo { Url = PhotoServer.UrlOf(_account, id) } };

            Normalize(p, source);
            return p;
        }

        private static readonly Dictionary<string, string> PhoneTypes = new Dictionary<string, string>
        {
            { "home_fax", "homeFax" }, { "work_fax", "workFax" }, { "fax", "otherFax" }, { "work_mobile", "workMobile" },
            { "work_pager", "workPager" }, { "company_main", "main" },
        };

        /// <summary>The People type of a GData element: its label, else its rel's fragment.</summary>
        private static string GDataType(XElement e, Dictionary<string, string> special = null)
        {
            string label = (string)e.Attribute("label");
            if (!string.IsNullOrEmpty(label)) return label;
            string fragment = Fragment((string)e.Attribute("rel"));
            if (fragment == null) return null;
            string mapped;
            if (special != null && special.TryGetValue(fragment, out mapped)) return mapped;
            return CamelCase(fragment);
        }

        private static string Fragment(string rel)
        {
            if (string.IsNullOrEmpty(rel)) return null;
            int hash = rel.LastIndexOf('#');
            return hash >= 0 ? rel.Substring(hash + 1) : rel;
        }

        /// <summary>"home-page" / "work_fax" / "google_talk" -> "homePage" / "workFax" / "googleTalk".</summary>
        private static string CamelCase(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            var sb = new StringBuilder();
            bool upper = false;
            foreach (char ch in s)
            {
                if (ch == '-' || ch == '_') { upper = sb.Length > 0; continue; }
                sb.Append(upper ? char.ToUpperInvariant(ch) : ch);
                upper = false;
            }
            return sb.ToString();
        }

        private static IList<T> List<T>(IEnumerable<XElement> elements, Func<XElement, T> map, Func<T, bool> keep = null, Func<XElement, bool> take = null) where T : class
        {
            var list = elements.Where(e => take == null || take(e)).Select(map).Where(t => t != null && (keep == null || keep(t))).ToList();
            return list.Count == 0 ? null : list;
        }

        private static string Text(XElement parent, XName name)
        {
            string s = (string)parent?.Element(name);
            return string.IsNullOrEmpty(s) ? null : s;
        }

        /// <summary>"YYYY-MM-DD", "--MM-DD" (no year) or an RFC 3339 time -> Date.</summary>
        private static Date ParseDate(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            int y = 0, m, d;
            if (s.StartsWith("--", StringComparison.Ordinal) && s.Length >= 7
                && int.TryParse(s.Substring(2, 2), out m) && int.TryParse(s.Substring(5, 2), out d))
                return new Date { Month = m, Day = d };
            if (s.Length >= 10 && int.TryParse(s.Substring(0, 4), out y) && int.TryParse(s.Substring(5, 2), out m) && int.TryParse(s.Substring(8, 2), out d))
                return new Date { Year = y, Month = m, Day = d };
            return null;
        }

        // ================================================================ small helpers

        private static IEnumerable<T> Items<T>(IList<T> list) where T : class
        {
            return list == null ? Enumerable.Empty<T>() : list.Where(i => i != null);
        }

        private static string Join(string separator, params string[] parts)
        {
            string s = string.Join(separator, parts.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()));
            return s.Length == 0 ? null : s;
        }

        /// <summary>"homeFax" -> "Home Fax", "work" -> "Work"; a custom type stays as it is.</summary>
        private static string FormatType(string type)
        {
            if (string.IsNullOrEmpty(type)) return null;
            if (type.Any(ch => !char.IsLetter(ch)) || char.IsUpper(type[0])) return type;
            var sb = new StringBuilder();
            sb.Append(char.ToUpperInvariant(type[0]));
            for (int i = 1; i < type.Length; i++)
            {
                if (char.IsUpper(type[i])) sb.Append(' ');
                sb.Append(type[i]);
            }
            return sb.ToString();
        }

        /// <summary>E.164 form of a number written in international form (+...), else null.</summary>
        private static string CanonicalPhone(string value)
        {
            if (string.IsNullOrWhiteSpace(value) || !value.TrimStart().StartsWith("+", StringComparison.Ordinal)) return null;
            string digits = new string(value.Where(char.IsDigit).ToArray());
            return digits.Length >= 6 && digits.Length <= 15 ? "+" + digits : null;
        }

        private static string ImageType(byte[] b)
        {
            if (b == null || b.Length < 4) return null;
            if (b[0] == 0xFF && b[1] == 0xD8 && b[2] == 0xFF) return "image/jpeg";
            if (b[0] == 0x89 && b[1] == 0x50 && b[2] == 0x4E && b[3] == 0x47) return "image/png";
            if (b[0] == 'G' && b[1] == 'I' && b[2] == 'F' && b[3] == '8') return "image/gif";
            if (b[0] == 'B' && b[1] == 'M') return "image/bmp";
            if (b.Length >= 12 && b[0] == 'R' && b[1] == 'I' && b[2] == 'F' && b[3] == 'F' && b[8] == 'W' && b[9] == 'E' && b[10] == 'B' && b[11] == 'P') return "image/webp";
            return null;
        }

        private static T FromJson<T>(JObject body)
        {
            try
            {
                return body.ToObject<T>(StrictReader);
            }
            catch (JsonException e)
            {
                throw PeopleApiError.Invalid("Invalid JSON payload received. " + e.Message);
            }
        }

        private static string Value(Dictionary<string, string> query, string name)
        {
            string value;
            return query.TryGetValue(name, out value) && value.Length > 0 ? value : null;
        }

        private static string Shorten(string s) => s.Length <= 40 ? s : s.Substring(0, 40) + "...";

        private static string RandomToken(int bytes)
        {
            var b = new byte[bytes];
            lock (Gate) Rng.GetBytes(b);
            return Convert.ToBase64String(b);
        }

        private static byte[] SHA1Of(string s)
        {
            using (var sha = SHA1.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(s));
        }

        /// <summary>The next change time: UTC, whole milliseconds, always later than the previous one.</summary>
        private static DateTime NextStamp()
        {
            lock (Gate)
            {
                DateTime now = DateTime.UtcNow;
                now = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
                if (now <= _lastStamp) now = _lastStamp.AddMilliseconds(1);
                _lastStamp = now;
                return now;
            }
        }

        private static string FormatTime(DateTime utc)
        {
            return utc.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'", CultureInfo.InvariantCulture);
        }

        /// <summary>A GData time ("2024-01-02T03:04:05.678Z") in the same fixed form as People times, so both sort together.</summary>
        private static string NormalizeTime(string s)
        {
            DateTime t;
            if (!string.IsNullOrEmpty(s) && DateTime.TryParse(s, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out t))
                return FormatTime(DateTime.SpecifyKind(t, DateTimeKind.Utc));
            return null;
        }
    }
}
