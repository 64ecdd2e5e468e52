// Stands in for the Google Drive v2 servers (and, with the rest of this project, for the client
// library Google.Apis.Drive.v2): the account's Drive kept on disk.
//
// Layout: %GOOGLE_DATA%/<account e-mail, lower case>/drive/
//   about.json       {"kind":"drive#about","rootFolderId":"...","user":{...}}
//   <fileId>.json    the file's metadata, with Drive v2 field names
//   <fileId>.content the file's content, as uploaded (Google Docs: HTML)
// GOOGLE_DATA is read at each use; unset, it is %USERPROFILE%/GoogleData.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Google.Apis.Drive.v2.Server
{
    internal static class DriveAccount
    {
        /// <summary>The account folder name: the e-mail in lower case, "default" when there is none.</summary>
        public static string Normalize(string account)
        {
            if (string.IsNullOrWhiteSpace(account)) return "default";
            var name = account.Trim().ToLowerInvariant();
            foreach (var c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            return name;
        }

        public static string DriveFolder(string account) => Path.Combine(GoogleStandIns.GoogleData.Root(), account, "drive");
    }

    /// <summary>A file's metadata as stored (and, with computed fields added, as served).</summary>
    internal sealed class StoredFile
    {
        [JsonProperty("kind")] public string Kind = "drive#file";
        [JsonProperty("id")] public string Id;
        [JsonProperty("title")] public string Title;
        [JsonProperty("mimeType")] public string MimeType;
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)] public string Description;
        [JsonProperty("createdDate")] public string CreatedDate;
        [JsonProperty("modifiedDate")] public string ModifiedDate;
        [JsonProperty("modifiedByMeDate")] public string ModifiedByMeDate;
        [JsonProperty("lastViewedByMeDate", NullValueHandling = NullValueHandling.Ignore)] public string LastViewedByMeDate;
        [JsonProperty("labels")] public StoredLabels Labels = new StoredLabels();
        [JsonProperty("parents")] public List<StoredParent> Parents = new List<StoredParent>();
        [JsonProperty("version")] public long Version = 1;
        [JsonProperty("fileSize", NullValueHandling = NullValueHandling.Ignore)] public long? FileSize;
        [JsonProperty("md5Checksum", NullValueHandling = NullValueHandling.Ignore)] public string Md5Checksum;

        [JsonIgnore] public bool IsFolder => MimeType == DriveStore.FolderMimeType;
        [JsonIgnore] public bool IsGoogleDoc => MimeType == DriveStore.DocumentMimeType;
        [JsonIgnore] public bool IsGoogleApps => MimeType != null && MimeType.StartsWith("application/vnd.google-apps.", StringComparison.Ordinal);
        public bool HasParent(string id) => Parents.Any(p => p.Id == id);

        [JsonIgnore]
        public string ETag
        {
            get
            {
                using (var md5 = MD5.Create())
                {
                    var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Id + "/" + Version + "/" + ModifiedDate));
                    return "\"" + Convert.ToBase64String(hash).TrimEnd('=').Replace('+', '-').Replace('/', '_') + "\"";
                }
            }
        }
    }

    internal sealed class StoredLabels
    {
        [JsonProperty("starred")] public bool Starred;
        [JsonProperty("hidden")] public bool Hidden;
        [JsonProperty("trashed")] public bool Trashed;
        [JsonProperty("restricted")] public bool Restricted;
        [JsonProperty("viewed")] public bool Viewed;
    }

    internal sealed class StoredParent
    {
        [JsonProperty("id")] public string Id;
    }

    internal sealed class StoredAbout
    {
        [JsonProperty("kind")] public string Kind = "drive#about";
        [JsonProperty("rootFolderId")] public string RootFolderId;
        [JsonProperty("emailAddress")] public string EmailAddress;
    }

    /// <summary>
    /// One account's Drive on disk. Callers hold <see cref="Lock"/> around each whole request, so a
    /// request sees and leaves a consistent state; files are written through a temporary file.
    /// </summary>
    internal sealed class DriveStore
    {
        public const string FolderMimeType = "application/vnd.google-apps.folder";
        public const string DocumentMimeType = "application/vnd.google-apps.document";

        private static readonly ConcurrentDictionary<string, object> Locks =
            new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            DateParseHandling = DateParseHandling.None,
        };
        private static readonly char[] IdChars =
            "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_".ToCharArray();
        private static readonly RandomNumberGenerator Rng = RandomNumberGenerator.Create();

        public string Account { get; }
        public string Folder { get; }
        public object Lock { get; }

        public DriveStore(string account)
        {
            Account = account;
            Folder = DriveAccount.DriveFolder(account);
            Lock = Locks.GetOrAdd(Path.GetFullPath(Folder), _ => new object());
        }

        /// <summary>The id of the account's root folder ("My Drive"), created on first use.</summary>
        public string RootId
        {
            get
            {
                var aboutPath = Path.Combine(Folder, "about.json");
                if (System.IO.File.Exists(aboutPath))
                {
                    var about = JsonConvert.DeserializeObject<StoredAbout>(System.IO.File.ReadAllText(aboutPath), JsonSettings);
                    if (about != null && IsValidId(about.RootFolderId) && System.IO.File.Exists(MetadataPath(about.RootFolderId)))
                        return about.RootFolderId;
                }
                Directory.CreateDirectory(Folder);
                var now = Now();
                var root = new StoredFile
                {
                    Id = NewId(),
                    Title = "My Drive",
                    MimeType = FolderMimeType,
                    CreatedDate = now,
                    ModifiedDate = now,
                    ModifiedByMeDate = now,
                };
                Save(root);
                WriteAtomically(aboutPath, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(
                    new StoredAbout { RootFolderId = root.Id, EmailAddress = Account == "default" ? null : Account }, JsonSettings)));
                return root.Id;
            }
        }

        /// <summary>Resolves the alias "root"; other ids are returned as they are.</summary>
        public string Resolve(string id) => string.Equals(id, "root", StringComparison.OrdinalIgnoreCase) ? RootId : id;

        /// <summary>The file, or null when there is none with that id.</summary>
        public StoredFile Get(string id)
        {
            id = Resolve(id);
            if (!IsValidId(id)) return null;
            var path = MetadataPath(id);
            if (!System.IO.File.Exists(path)) return null;
            return JsonConvert.DeserializeObject<StoredFile>(System.IO.File.ReadAllText(path), JsonSettings);
        }

        /// <summary>Every file of the account, the root folder included.</summary>
        public List<StoredFile> All()
        {
            var result = new List<StoredFile>();
            if (!Directory.Exists(Folder)) return result;
            foreach (var path in Directory.GetFiles(Folder, "*.json"))
            {
                var name = Path.GetFileNameWithoutExtension(path);
                if (name == "about" || !IsValidId(name)) continue;
                var file = JsonConvert.DeserializeObject<StoredFile>(System.IO.File.ReadAllText(path), JsonSettings);
                if (file != null && file.Id == name) result.Add(file);
            }
            return result;
        }

        public void Save(StoredFile file)
        {
            Directory.CreateDirectory(Folder);
            WriteAtomically(MetadataPath(file.Id), Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(file, JsonSettings)));
        }

        /// <summary>
        /// Removes only this id's metadata and content files, so the children of a folder stay on
        /// disk, whereas Drive's delete of a folder also removes the descendants the user owns.
        /// </summary>
        public void Delete(string id)
        {
            System.IO.File.Delete(MetadataPath(id));
            System.IO.File.Delete(ContentPath(id));
        }

        public byte[] ReadContent(string id)
        {
            var path = ContentPath(id);
            return System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : new byte[0];
        }

        /// <summary>
        /// Sets fileSize and md5Checksum whatever the file's MIME type, so a Google Doc given
        /// content here gets both fields, whereas Drive itself leaves both out for Google Docs and
        /// other Google Apps files.
        /// </summary>
        public void WriteContent(StoredFile file, byte[] content)
        {
            Directory.CreateDirectory(Folder);
            WriteAtomically(ContentPath(file.Id), content);
            file.FileSize = content.LongLength;
            using (var md5 = MD5.Create())
                file.Md5Checksum = string.Concat(md5.ComputeHash(content).Select(b => b.ToString("x2")));
        }

        public static bool IsValidId(string id) =>
            !string.IsNullOrEmpty(id) && id.Length <= 128 && id.All(c => Array.IndexOf(IdChars, c) >= 0);

        /// <summary>A new random id, 28 url-safe characters.</summary>
        public static string NewId()
        {
            var bytes = new byte[28];
            lock (Rng) Rng.GetBytes(bytes);
            var chars = new char[28];
            for (int i = 0; i < chars.Length; i++) chars[i] = IdChars[bytes[i] % IdChars.Length];
            return new string(chars);
        }

        /// <summary>Now, UTC, to the millisecond, in RFC 3339 form.</summary>
        public static string Now() => Format(DateTime.UtcNow);

        public static string Format(DateTime utc) =>
            new DateTime(utc.Ticks - utc.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc)
                .ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);

        /// <summary>Parses an RFC 3339 date-time; null when it is not one.</summary>
        public static DateTime? ParseDate(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return null;
            DateTimeOffset dto;
            if (DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AllowWhiteSpaces, out dto))
                return dto.UtcDateTime;
            return null;
        }

        private string MetadataPath(string id) => Path.Combine(Folder, id + ".json");
        private string ContentPath(string id) => Path.Combine(Folder, id + ".content");

        private static void WriteAtomically(string path, byte[] bytes)
        {
            var temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            System.IO.File.WriteAllBytes(temp, bytes);
            if (System.IO.File.Exists(path)) System.IO.File.Replace(temp, path, null);
            else System.IO.File.Move(temp, path);
        }
    }
}
