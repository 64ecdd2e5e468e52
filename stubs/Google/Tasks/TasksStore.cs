// Stand-in for the Google Tasks v1 client library (Google.Apis.Tasks.v1) and servers: the
// server's side of the data. Each account keeps its task lists under
//   %GOOGLE_DATA%/<account e-mail, lower-cased>/tasks/<task list id>.json
// (GOOGLE_DATA read at each use; default <user profile>/GoogleData), one JSON file per task list
// holding the list and all its tasks, so what one run writes the next run reads. An account starts
// with one list, "My Tasks", which is the default list ("@default"). The rules are the Tasks API's:
// the server assigns ids, positions, etags and "updated"; "completed" follows the status; due
// dates keep the date only; deleting marks tasks deleted; clearing hides completed tasks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Google.Apis.Tasks.v1
{
    /// <summary>One stored task, in the server's wire form (timestamps as RFC 3339 strings).</summary>
    internal sealed class StoredTask
    {
        /// <summary>
        /// Where the real client sends each call to Google's servers over HTTP, every public method
        /// of TasksStore here runs in-process through WithData. WithData takes a static lock and a
        /// lock file in the account folder, reloads every task list file, and runs the call on
        /// those objects. A changing call then saves or deletes the list it touched, so nothing is
        /// cached between calls and each call sees what another process wrote before it. StoredTask
        /// is serialized both to the file and into responses. StoredTaskList's IsDefault and
        /// Created stay on disk only, because ListWire picks the response fields by hand.
        /// </summary>
        [JsonProperty("kind")] public string Kind = "tasks#task";
        [JsonProperty("id")] public string Id;
        [JsonProperty("etag")] public string ETag;
        [JsonProperty("title")] public string Title;
        [JsonProperty("updated")] public string Updated;
        [JsonProperty("selfLink")] public string SelfLink;
        [JsonProperty("parent")] public string Parent;
        [JsonProperty("position")] public string Position;
        [JsonProperty("notes")] public string Notes;
        [JsonProperty("status")] public string Status;
        [JsonProperty("due")] public string Due;
        [JsonProperty("completed")] public string Completed;
        [JsonProperty("deleted")] public bool? Deleted;
        [JsonProperty("hidden")] public bool? Hidden;

        [JsonIgnore] public bool IsDeleted => Deleted == true;
        [JsonIgnore] public bool IsHidden => Hidden == true;
        [JsonIgnore] public bool IsCompleted => Status == TasksStore.StatusCompleted;
    }

    /// <summary>One stored task list with its tasks: the content of one file.</summary>
    internal sealed class StoredTaskList
    {
        [JsonProperty("kind")] public string Kind = "tasks#taskList";
        [JsonProperty("id")] public string Id;
        [JsonProperty("etag")] public string ETag;
        [JsonProperty("title")] public string Title;
        [JsonProperty("updated")] public string Updated;
        [JsonProperty("selfLink")] public string SelfLink;
        /// <summary>Server-side only: whether this is the account's default list.</summary>
        [JsonProperty("isDefault")] public bool IsDefault;
        /// <summary>Server-side only: creation time, the order of tasklists.list.</summary>
        [JsonProperty("created")] public string Created;
        [JsonProperty("items")] public List<StoredTask> Items = new List<StoredTask>();
    }

    /// <summary>The task lists and tasks of one account, on disk.</summary>
    internal sealed class TasksStore
    {
        internal const string StatusCompleted = "completed";
        internal const string StatusNeedsAction = "needsAction";
        private const string SelfLinkBase = "https://www.googleapis.com/tasks/v1/";
        private const int DefaultTasksPageSize = 20, MaxTasksPageSize = 100;
        private const int DefaultListsPageSize = 1000, MaxListsPageSize = 1000;

        private static readonly object Gate = new object();
        private static readonly Regex IdPattern = new Regex("^[A-Za-z0-9_-]{1,100}$");
        private static readonly JsonSerializerSettings FileSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Formatting = Formatting.Indented,
        };
        private static readonly JsonSerializer WireSerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
        });

        private readonly string _account;

        public TasksStore(string account)
        {
            _account = account;
        }

        /// <summary>The account's tasks folder; GOOGLE_DATA is read at each use.</summary>
        private string Folder
        {
            get { return Path.Combine(GoogleStandIns.GoogleData.Root(), _account, "tasks"); }
        }

        // ---- tasklists -------------------------------------------------------------------------

        public JObject ListTaskLists(Dictionary<string, string> query)
        {
            return WithData(data =>
            {
                var ordered = data.Lists.OrderByDescending(l => l.IsDefault)
                    .ThenBy(l => l.Created, StringComparer.Ordinal).ThenBy(l => l.Id, StringComparer.Ordinal)
                    .Select(ListWire).ToList();
                return Page("tasks#taskLists", ordered, query, DefaultListsPageSize, MaxListsPageSize);
            });
        }

        public JObject GetTaskList(string tasklist)
        {
            return WithData(data => ListWire(data.Resolve(tasklist)));
        }

        public JObject InsertTaskList(JObject body)
        {
            return WithData(data =>
            {
                string title = RequiredTitle(body);
                string now = Now();
                var list = new StoredTaskList { Id = NewId(24), Title = title, Created = now };
                list.SelfLink = SelfLinkBase + "users/@me/lists/" + list.Id;
                Touch(list, now);
                data.Lists.Add(list);
                data.Save(list);
                return ListWire(list);
            });
        }

        public JObject UpdateTaskList(string tasklist, JObject body)
        {
            return WithData(data =>
            {
                var list = data.Resolve(tasklist);
                list.Title = RequiredTitle(body);
                Touch(list, Now());
                data.Save(list);
                return ListWire(list);
            });
        }

        public void DeleteTaskList(string tasklist)
        {
            WithData<object>(data =>
            {
                var list = data.Resolve(tasklist);
                if (list.IsDefault) throw TasksApiError.Invalid("Invalid Value: the default task list cannot be deleted.");
                data.Delete(list);
                return null;
            });
        }

        // ---- tasks -----------------------------------------------------------------------------

        public JObject ListTasks(string tasklist, Dictionary<string, string> query)
        {
            return WithData(data =>
            {
                var list = data.Resolve(tasklist);
                bool showCompleted = QueryBool(query, "showCompleted") ?? true;
                bool showHidden = QueryBool(query, "showHidden") ?? false;
                bool showDeleted = QueryBool(query, "showDeleted") ?? false;
                string updatedMinText;
                DateTime? updatedMin = null;
                if (query.TryGetValue("updatedMin", out updatedMinText) && updatedMinText.Length > 0)
                    updatedMin = ParseTime(updatedMinText, "updatedMin");

                var items = TreeOrder(list)
                    .Where(t => showDeleted || !t.IsDeleted)
                    .Where(t => showHidden || !t.IsHidden)
                    .Where(t => showCompleted || !t.IsCompleted)
                    .Where(t => updatedMin == null || ParseStored(t.Updated) >= updatedMin.Value)
                    .Select(TaskWire).ToList();
                return Page("tasks#tasks", items, query, DefaultTasksPageSize, MaxTasksPageSize);
            });
        }

        public JObject GetTask(string tasklist, string task)
        {
            return WithData(data => TaskWire(FindTask(data.Resolve(tasklist), task)));
        }

        public JObject InsertTask(string tasklist, JObject body, string parent, string previous)
        {
            return WithData(data =>
            {
                var list = data.Resolve(tasklist);
                CheckPlace(list, null, parent, previous);
                string now = Now();
                var task = new StoredTask { Id = NewId(16), Parent = parent };
                task.SelfLink = SelfLinkBase + "lists/" + list.Id + "/tasks/" + task.Id;
                ApplyWritableFields(task, body, now);
                task.Updated = now;
                list.Items.Add(task);
                Place(list, task, previous);
                Stamp(task);
                Touch(list, now);
                data.Save(list);
                return TaskWire(task);
            });
        }

        public JObject UpdateTask(string tasklist, string taskId, JObject body)
        {
            return WithData(data =>
            {
                var list = data.Resolve(tasklist);
                var task = FindTask(list, taskId);
                string now = Now();
                ApplyWritableFields(task, body, now);
                task.Updated = now;
                Stamp(task);
                Touch(list, now);
                data.Save(list);
                return TaskWire(task);
            });
        }

        public void DeleteTask(string tasklist, string taskId)
        {
            WithData<object>(data =>
            {
                var list = data.Resolve(tasklist);
                var task = FindTask(list, taskId);
                string now = Now();
                foreach (var t in new[] { task }.Concat(Descendants(list, task)))
                {
                    if (t.IsDeleted) continue;
                    t.Deleted = true;
                    t.Updated = now;
                    Stamp(t);
                }
                Touch(list, now);
                data.Save(list);
                return null;
            });
        }

        public void Clear(string tasklist)
        {
            WithData<object>(data =>
            {
                var list = data.Resolve(tasklist);
                string now = Now();
                bool changed = false;
                foreach (var t in list.Items.Where(t => t.IsCompleted && !t.IsDeleted && !t.IsHidden))
                {
                    t.Hidden = true;
                    t.Updated = now;
                    Stamp(t);
                    changed = true;
                }
                if (changed)
                {
                    Touch(list, now);
                    data.Save(list);
                }
                return null;
            });
        }

        public JObject MoveTask(string tasklist, string taskId, string parent, string previous)
        {
            return WithData(data =>
            {
                var list = data.Resolve(tasklist);
                var task = FindTask(list, taskId);
                CheckPlace(list, task, parent, previous);
                string now = Now();
                task.Parent = parent;
                Place(list, task, previous);
                task.Updated = now;
                Stamp(task);
                Touch(list, now);
                data.Save(list);
                return TaskWire(task);
            });
        }

        // ---- rules -----------------------------------------------------------------------------

        /// <summary>
        /// Applies the writable fields of a task resource (insert or full update): title, notes,
        /// status, due (date only), completed (set from the status), deleted (when given).
        /// id, etag, updated, selfLink, parent, position and hidden are the server's.
        /// </summary>
        private static void ApplyWritableFields(StoredTask task, JObject body, string now)
        {
            task.Title = BodyString(body, "title");
            task.Notes = BodyString(body, "notes");

            string status = BodyString(body, "status") ?? StatusNeedsAction;
            if (status != StatusCompleted && status != StatusNeedsAction)
                throw TasksApiError.Invalid("Invalid value for: status: " + status);

            DateTime? due = BodyTime(body, "due");
            task.Due = due.HasValue
                ? Rfc3339(new DateTime(due.Value.Year, due.Value.Month, due.Value.Day, 0, 0, 0, DateTimeKind.Utc))
                : null;

            DateTime? completed = BodyTime(body, "completed");
            if (status == StatusCompleted)
            {
                if (completed.HasValue) task.Completed = Rfc3339(completed.Value);
                else if (!task.IsCompleted || task.Completed == null) task.Completed = now;
            }
            else
            {
                task.Completed = null;
                task.Hidden = null; // only completed tasks are hidden
            }
            task.Status = status;

            JToken deleted;
            if (body.TryGetValue("deleted", out deleted) && deleted.Type != JTokenType.Null)
            {
                if (deleted.Type != JTokenType.Boolean) throw TasksApiError.Invalid("Invalid value for: deleted");
                task.Deleted = (bool)deleted ? true : (bool?)null;
            }
        }

        private static string RequiredTitle(JObject body)
        {
            string title = BodyString(body, "title");
            if (string.IsNullOrEmpty(title)) throw TasksApiError.Invalid("Invalid Value: the task list title is required.");
            return title;
        }

        private static StoredTask FindTask(StoredTaskList list, string taskId)
        {
            var task = taskId == null ? null : list.Items.FirstOrDefault(t => t.Id == taskId);
            if (task == null) throw TasksApiError.NotFound("Task not found.");
            return task;
        }

        /// <summary>Checks a new parent/previous for a task (null task: a task being inserted).</summary>
        private static void CheckPlace(StoredTaskList list, StoredTask task, string parent, string previous)
        {
            if (parent != null)
            {
                var p = list.Items.FirstOrDefault(t => t.Id == parent);
                if (p == null || p.IsDeleted) throw TasksApiError.Invalid("Invalid Value: unknown parent task " + parent);
                if (task != null && (p == task || Descendants(list, task).Contains(p)))
                    throw TasksApiError.Invalid("Invalid Value: a task cannot be moved under itself.");
            }
            if (previous != null)
            {
                var q = list.Items.FirstOrDefault(t => t.Id == previous);
                if (q == null || q.IsDeleted || q == task || q.Parent != parent)
                    throw TasksApiError.Invalid("Invalid Value: previous task " + previous + " is not a sibling.");
            }
        }

        /// <summary>Puts the task first among its siblings or right after previous, renumbering the positions.</summary>
        private static void Place(StoredTaskList list, StoredTask task, string previous)
        {
            var siblings = list.Items.Where(t => t != task && t.Parent == task.Parent)
                .OrderBy(t => t.Position, StringComparer.Ordinal).ToList();
            int index = previous == null ? 0 : siblings.FindIndex(t => t.Id == previous) + 1;
            siblings.Insert(index, task);
            for (int i = 0; i < siblings.Count; i++)
            {
                string position = i.ToString("D20", CultureInfo.InvariantCulture);
                if (siblings[i].Position == position) continue;
                siblings[i].Position = position;
                if (siblings[i] != task) Stamp(siblings[i]);
            }
        }

        private static List<StoredTask> Descendants(StoredTaskList list, StoredTask task)
        {
            var result = new List<StoredTask>();
            var pending = new Queue<StoredTask>();
            pending.Enqueue(task);
            while (pending.Count > 0)
            {
                var current = pending.Dequeue();
                foreach (var child in list.Items.Where(t => t.Parent == current.Id && !result.Contains(t) && t != task))
                {
                    result.Add(child);
                    pending.Enqueue(child);
                }
            }
            return result;
        }

        /// <summary>Tasks in list order: each task by position, followed by its subtasks.</summary>
        private static IEnumerable<StoredTask> TreeOrder(StoredTaskList list)
        {
            var ids = new HashSet<string>(list.Items.Select(t => t.Id));
            var result = new List<StoredTask>();
            var seen = new HashSet<StoredTask>();
            Action<StoredTask> walk = null;
            walk = t =>
            {
                if (!seen.Add(t)) return;
                result.Add(t);
                foreach (var child in list.Items.Where(c => c.Parent == t.Id).OrderBy(c => c.Position, StringComparer.Ordinal))
                    walk(child);
            };
            foreach (var root in list.Items.Where(t => t.Parent == null || !ids.Contains(t.Parent))
                                           .OrderBy(t => t.Position, StringComparer.Ordinal))
                walk(root);
            return result;
        }

        private static JObject Page(string kind, List<JObject> all, Dictionary<string, string> query, int defaultSize, int maxSize)
        {
            int size = defaultSize;
            string text;
            if (query.TryGetValue("maxResults", out text) && text.Length > 0)
            {
                if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out size) || size <= 0)
                    throw TasksApiError.Invalid("Invalid value for: maxResults: " + text);
                size = Math.Min(size, maxSize);
            }
            int offset = 0;
            if (query.TryGetValue("pageToken", out text) && text.Length > 0) offset = DecodePageToken(text);

            var page = all.Skip(offset).Take(size).ToList();
            var result = new JObject
            {
                ["kind"] = kind,
                ["etag"] = Quote(Hash(string.Join(",", all.Select(o => (string)o["etag"])))),
            };
            if (offset + page.Count < all.Count) result["nextPageToken"] = EncodePageToken(offset + page.Count);
            if (page.Count > 0) result["items"] = new JArray(page);
            return result;
        }

        private static string EncodePageToken(int offset)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes("offset:" + offset.ToString(CultureInfo.InvariantCulture)));
        }

        private static int DecodePageToken(string token)
        {
            try
            {
                string text = Encoding.UTF8.GetString(Convert.FromBase64String(token));
                int offset;
                if (text.StartsWith("offset:", StringComparison.Ordinal)
                    && int.TryParse(text.Substring(7), NumberStyles.None, CultureInfo.InvariantCulture, out offset))
                    return offset;
            }
            catch (FormatException) { }
            throw TasksApiError.Invalid("Invalid value for: pageToken");
        }

        // ---- wire forms, stamps, values --------------------------------------------------------

        private static JObject ListWire(StoredTaskList list)
        {
            var wire = new JObject { ["kind"] = list.Kind, ["id"] = list.Id, ["etag"] = list.ETag, ["title"] = list.Title };
            if (list.Updated != null) wire["updated"] = list.Updated;
            wire["selfLink"] = list.SelfLink;
            return wire;
        }

        private static JObject TaskWire(StoredTask task)
        {
            return JObject.FromObject(task, WireSerializer);
        }

        /// <summary>Marks a change of the list or of one of its tasks.</summary>
        private static void Touch(StoredTaskList list, string now)
        {
            list.Updated = now;
            list.ETag = Quote(Hash(list.Id + "|" + list.Title + "|" + now + "|" + string.Join(",", list.Items.Select(t => t.ETag))));
        }

        private static void Stamp(StoredTask task)
        {
            task.ETag = null;
            task.ETag = Quote(Hash(JsonConvert.SerializeObject(task, FileSettings)));
        }

        private static string Quote(string s) => "\"" + s + "\"";

        private static string Hash(string text)
        {
            using (var sha = SHA1.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        private static string NewId(int bytes)
        {
            var data = new byte[bytes];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(data);
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static string Now()
        {
            var now = DateTime.UtcNow;
            return Rfc3339(new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc));
        }

        private static string Rfc3339(DateTime utc)
        {
            return utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
        }

        /// <summary>Parses an RFC 3339 timestamp to UTC; a bad value is a 400.</summary>
        private static DateTime ParseTime(string text, string field)
        {
            DateTimeOffset value;
            if (!DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AllowWhiteSpaces, out value))
                throw TasksApiError.Invalid("Invalid value for: " + field + ": " + text);
            return value.UtcDateTime;
        }

        private static DateTime ParseStored(string text)
        {
            return text == null ? DateTime.MinValue : ParseTime(text, "updated");
        }

        private static string BodyString(JObject body, string field)
        {
            JToken token;
            if (!body.TryGetValue(field, out token) || token.Type == JTokenType.Null) return null;
            if (token.Type != JTokenType.String) throw TasksApiError.Invalid("Invalid value for: " + field);
            return (string)token;
        }

        private static DateTime? BodyTime(JObject body, string field)
        {
            string text = BodyString(body, field);
            if (text == null) return null;
            DateTime utc = ParseTime(text, field);
            return new DateTime(utc.Ticks - utc.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
        }

        private static bool? QueryBool(Dictionary<string, string> query, string name)
        {
            string text;
            if (!query.TryGetValue(name, out text) || text.Length == 0) return null;
            if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase)) return false;
            throw TasksApiError.Invalid("Invalid value for: " + name + ": " + text);
        }

        // ---- disk ------------------------------------------------------------------------------

        /// <summary>Runs one call on the account's data, loaded fresh and locked against other calls and processes.</summary>
        private T WithData<T>(Func<AccountData, T> call) where T : class
        {
            // The folder is worked out before the lock is taken, from GOOGLE_DATA as it is at this
            // moment, so a changed variable affects the next call and not one already waiting.
            string folder = Folder;
            lock (Gate)
            {
                Directory.CreateDirectory(folder);
                using (FolderLock.Take(folder))
                {
                    var data = AccountData.Load(folder);
                    return call(data);
                }
            }
        }

        /// <summary>The task lists of one account as read from its folder.</summary>
        private sealed class AccountData
        {
            private readonly string _folder;
            public readonly List<StoredTaskList> Lists = new List<StoredTaskList>();

            private AccountData(string folder)
            {
                _folder = folder;
            }

            public static AccountData Load(string folder)
            {
                var data = new AccountData(folder);
                // Each call rereads every list file of the account in ordinal file-name order, and
                // a file that parses to nothing or has no id stops the call with
                // InvalidDataException rather than a Tasks API error.
                foreach (string file in Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                {
                    var list = JsonConvert.DeserializeObject<StoredTaskList>(File.ReadAllText(file, Encoding.UTF8), FileSettings);
                    if (list == null || list.Id == null) throw new InvalidDataException("Unreadable task list file " + file);
                    if (list.Items == null) list.Items = new List<StoredTask>();
                    data.Lists.Add(list);
                }
                if (data.Lists.Count == 0)
                {
                    // A new account has its default list.
                    string now = Now();
                    var list = new StoredTaskList { Id = NewId(24), Title = "My Tasks", IsDefault = true, Created = now };
                    list.SelfLink = SelfLinkBase + "users/@me/lists/" + list.Id;
                    Touch(list, now);
                    data.Lists.Add(list);
                    data.Save(list);
                }
                else if (!data.Lists.Any(l => l.IsDefault))
                {
                    var first = data.Lists.OrderBy(l => l.Created, StringComparer.Ordinal).First();
                    first.IsDefault = true;
                    data.Save(first);
                }
                return data;
            }

            /// <summary>The list with that id, or the default list for "@default"; else a 404.</summary>
            public StoredTaskList Resolve(string tasklist)
            {
                StoredTaskList list = null;
                if (tasklist == "@default") list = Lists.FirstOrDefault(l => l.IsDefault);
                else if (tasklist != null && IdPattern.IsMatch(tasklist)) list = Lists.FirstOrDefault(l => l.Id == tasklist);
                if (list == null) throw TasksApiError.NotFound("Task list not found.");
                return list;
            }

            public void Save(StoredTaskList list)
            {
                string path = Path.Combine(_folder, list.Id + ".json");
                string temp = path + ".tmp";
                File.WriteAllText(temp, JsonConvert.SerializeObject(list, FileSettings), new UTF8Encoding(false));
                // The list is written to a .tmp file first and then swapped in, so a process that
                // stops midway leaves the previous file whole.
                if (File.Exists(path)) File.Replace(temp, path, null);
                else File.Move(temp, path);
            }

            public void Delete(StoredTaskList list)
            {
                Lists.Remove(list);
                File.Delete(Path.Combine(_folder, list.Id + ".json"));
            }
        }

        /// <summary>
        /// A lock file held for the duration of one call, so two processes serving the same account
        /// (the program and a second run) do not interleave their reads and writes. A lock left by a
        /// process that died is taken over after a while.
        /// </summary>
        private sealed class FolderLock : IDisposable
        {
            private readonly string _path;
            private FileStream _stream;

            private FolderLock(string path, FileStream stream)
            {
                _path = path;
                _stream = stream;
            }

            /// <summary>
            /// A call can wait here, retrying every 15 ms. A lock file last written more than 30
            /// seconds ago is deleted and taken over, and so is any lock after 10 seconds of
            /// waiting, which restarts the 10-second limit.
            /// </summary>
            public static FolderLock Take(string folder)
            {
                string path = Path.Combine(folder, ".lock");
                DateTime giveUp = DateTime.UtcNow.AddSeconds(10);
                while (true)
                {
                    try
                    {
                        return new FolderLock(path, new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None));
                    }
                    catch (IOException)
                    {
                        bool stale = false;
                        try { stale = File.GetLastWriteTimeUtc(path) < DateTime.UtcNow.AddSeconds(-30); } catch (IOException) { }
                        if (stale || DateTime.UtcNow > giveUp)
                        {
                            try { File.Delete(path); } catch (IOException) { }
                            giveUp = DateTime.UtcNow.AddSeconds(10);
                        }
                        Thread.Sleep(15);
                    }
                }
            }

            public void Dispose()
            {
                if (_stream == null) return;
                _stream.Dispose();
                _stream = null;
                try { File.Delete(_path); } catch (IOException) { }
            }
        }
    }
}
