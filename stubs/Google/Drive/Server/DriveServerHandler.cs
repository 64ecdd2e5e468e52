// Stands in for the Google Drive v2 servers (and, with the rest of this project, for the client
// library Google.Apis.Drive.v2): the HTTP side. DriveService's ConfigurableHttpClient sends its
// requests here instead of to www.googleapis.com; this handler answers them as Google does:
// JSON resources, JSON errors with their status codes, multipart/mixed batches, the resumable
// upload protocol (initiation answered with a Location, content PUT in one or more chunks, 308
// with a Range header until complete) and file content downloads and Google Docs exports.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Google.Apis.Drive.v2.Server
{
    /// <summary>A request as the server sees it (also the parts of a batch).</summary>
    internal sealed class ServerRequest
    {
        public string Method;
        public Uri Uri;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string Header(string name) => Headers.TryGetValue(name, out var v) ? v : null;

        private Dictionary<string, string> _query;
        public Dictionary<string, string> Query
        {
            get
            {
                if (_query != null) return _query;
                _query = new Dictionary<string, string>(StringComparer.Ordinal);
                var q = Uri.Query.TrimStart('?');
                foreach (var pair in q.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var eq = pair.IndexOf('=');
                    var key = Unescape(eq < 0 ? pair : pair.Substring(0, eq));
                    var value = eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
                    _query[key] = value;
                }
                return _query;
            }
        }

        public string Param(string name) => Query.TryGetValue(name, out var v) ? v : null;

        private static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        /// <summary>The body as JSON (null when empty); 400 "Parse Error" when it is no JSON object.</summary>
        public JObject JsonBody()
        {
            var text = Encoding.UTF8.GetString(Body).Trim();
            if (text.Length == 0) return null;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                    return JObject.Load(reader);
            }
            catch (JsonException)
            {
                throw new DriveError(400, "parseError", "Parse Error");
            }
        }

        public static async Task<ServerRequest> FromAsync(HttpRequestMessage message)
        {
            var request = new ServerRequest { Method = message.Method.Method.ToUpperInvariant(), Uri = message.RequestUri };
            foreach (var h in message.Headers) request.Headers[h.Key] = string.Join(", ", h.Value);
            if (message.Content != null)
            {
                foreach (var h in message.Content.Headers) request.Headers[h.Key] = string.Join(", ", h.Value);
                var bytes = await message.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (message.Content.Headers.ContentEncoding.Any(e => string.Equals(e, "gzip", StringComparison.OrdinalIgnoreCase)))
                {
                    using (var zip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
                    using (var plain = new MemoryStream())
                    {
                        zip.CopyTo(plain);
                        bytes = plain.ToArray();
                    }
                }
                request.Body = bytes;
            }
            return request;
        }
    }

    /// <summary>An answer as the server builds it.</summary>
    internal sealed class ServerResponse
    {
        public int Status = 200;
        public string ContentType;
        public byte[] Body = new byte[0];
        public List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();

        public static ServerResponse Json(int status, JToken json)
        {
            return new ServerResponse
            {
                Status = status,
                ContentType = "application/json; charset=UTF-8",
                Body = Encoding.UTF8.GetBytes(json.ToString(Formatting.Indented)),
            };
        }

        public static ServerResponse Empty(int status) => new ServerResponse { Status = status };

        public static string ReasonPhrase(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 204: return "No Content";
                case 304: return "Not Modified";
                case 308: return "Resume Incomplete";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 405: return "Method Not Allowed";
                case 412: return "Precondition Failed";
                default: return ((HttpStatusCode)status).ToString();
            }
        }

        public HttpResponseMessage ToMessage(HttpRequestMessage request)
        {
            var message = new HttpResponseMessage((HttpStatusCode)Status)
            {
                ReasonPhrase = ReasonPhrase(Status),
                RequestMessage = request,
                Content = new ByteArrayContent(Body),
            };
            if (ContentType != null) message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(ContentType);
            foreach (var h in Headers)
            {
                if (h.Key == "Location") message.Headers.Location = new Uri(h.Value);
                else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return message;
        }
    }

    /// <summary>The in-process Drive server of one account, at the bottom of DriveService's HTTP client.</summary>
    internal sealed class DriveServerHandler : HttpMessageHandler
    {
        private const string ApiBase = "https://www.googleapis.com/drive/v2/";
        private const string UploadBase = "https://www.googleapis.com/upload/drive/v2/";
        private const string ExportPath = "/feeds/download/documents/export/Export";
        private const string ExportBase = "https://docs.google.com" + ExportPath;

        // Open resumable upload sessions (upload_id -> session), shared by the services of the process.
        private static readonly ConcurrentDictionary<string, UploadSession> Uploads = new ConcurrentDictionary<string, UploadSession>();

        private readonly string _account;

        public DriveServerHandler(string account)
        {
            _account = account;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var serverRequest = await ServerRequest.FromAsync(request).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            var path = serverRequest.Uri.AbsolutePath;
            var response = serverRequest.Method == "POST" && (path.EndsWith("/batch/drive/v2", StringComparison.Ordinal) || path == "/batch")
                ? HandleBatch(serverRequest)
                : Handle(serverRequest);
            return response.ToMessage(request);
        }

        /// <summary>One request, under the account's lock; DriveErrors become Google's JSON errors.</summary>
        private ServerResponse Handle(ServerRequest request)
        {
            // The Authorization header is never checked here, so requests without credentials are
            // answered as well. Drive answers them with 401.
            var store = new DriveStore(_account);
            lock (store.Lock)
            {
                try
                {
                    return new DriveApi(store, request).Dispatch();
                }
                catch (DriveError e)
                {
                    return ServerResponse.Json(e.Code, e.ToJson());
                }
            }
        }

        #region Batch

        /// <summary>
        /// multipart/mixed: every part an application/http request; each is run in order and the
        /// answer is multipart/mixed with each part's HTTP response, in the same order.
        /// </summary>
        private ServerResponse HandleBatch(ServerRequest request)
        {
            MediaTypeHeaderValue contentType;
            var boundary = MediaTypeHeaderValue.TryParse(request.Header("Content-Type") ?? "", out contentType)
                && contentType.MediaType == "multipart/mixed"
                ? contentType.Parameters.FirstOrDefault(p => string.Equals(p.Name, "boundary", StringComparison.OrdinalIgnoreCase))?.Value?.Trim('"')
                : null;
            if (string.IsNullOrEmpty(boundary))
                return ServerResponse.Json(400, new DriveError(400, "badRequest", "Invalid multipart request with 0 mime parts.").ToJson());

            var text = Encoding.UTF8.GetString(request.Body);
            var delimiter = "--" + boundary;
            var segments = text.Split(new[] { delimiter }, StringSplitOptions.None);
            var parts = new List<string>();
            for (int i = 1; i < segments.Length; i++)
            {
                if (segments[i].StartsWith("--", StringComparison.Ordinal)) break; // closing delimiter
                parts.Add(segments[i]);
            }
            if (parts.Count == 0)
                return ServerResponse.Json(400, new DriveError(400, "badRequest", "Invalid multipart request with 0 mime parts.").ToJson());

            var outBoundary = "batch_" + DriveStore.NewId().Replace("-", "").Replace("_", "");
            var sb = new StringBuilder();
            int n = 0;
            foreach (var part in parts)
            {
                n++;
                SplitHead(TrimLeadingNewline(part), out var partHead, out var partBody);
                var partHeaders = ParseHeaders(partHead);
                partHeaders.TryGetValue("Content-ID", out var contentId);

                var innerRequest = ParseEmbeddedRequest(StripTrailingNewline(partBody), request);
                var inner = innerRequest == null
                    ? ServerResponse.Json(400, new DriveError(400, "badRequest", "Bad Request").ToJson())
                    : Handle(innerRequest);

                var responseId = string.IsNullOrEmpty(contentId)
                    ? "<response-" + n + ">"
                    : "<response-" + contentId.Trim().TrimStart('<').TrimEnd('>') + ">";
                sb.Append("--").Append(outBoundary).Append("\r\n");
                sb.Append("Content-Type: application/http\r\n");
                sb.Append("Content-ID: ").Append(responseId).Append("\r\n\r\n");
                sb.Append("HTTP/1.1 ").Append(inner.Status).Append(' ').Append(ServerResponse.ReasonPhrase(inner.Status)).Append("\r\n");
                if (inner.ContentType != null) sb.Append("Content-Type: ").Append(inner.ContentType).Append("\r\n");
                foreach (var h in inner.Headers) sb.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
                sb.Append("Content-Length: ").Append(inner.Body.Length).Append("\r\n\r\n");
                sb.Append(Encoding.UTF8.GetString(inner.Body)).Append("\r\n");
            }
            sb.Append("--").Append(outBoundary).Append("--\r\n");
            return new ServerResponse
            {
                Status = 200,
                ContentType = "multipart/mixed; boundary=" + outBoundary,
                Body = Encoding.UTF8.GetBytes(sb.ToString()),
            };
        }

        /// <summary>"GET https://... HTTP/1.1", headers, blank line, body. Outer Authorization carries over.</summary>
        private static ServerRequest ParseEmbeddedRequest(string text, ServerRequest outer)
        {
            SplitHead(text, out var head, out var body);
            if (head.Count == 0) return null;
            var requestLine = head[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (requestLine.Length < 2) return null;
            Uri uri;
            if (!Uri.TryCreate(requestLine[1], UriKind.Absolute, out uri)
                && !Uri.TryCreate(new Uri("https://www.googleapis.com"), requestLine[1], out uri))
                return null;
            var request = new ServerRequest { Method = requestLine[0].ToUpperInvariant(), Uri = uri };
            request.Headers = ParseHeaders(head.Skip(1));
            var auth = outer.Header("Authorization");
            if (auth != null && !request.Headers.ContainsKey("Authorization")) request.Headers["Authorization"] = auth;
            if (request.Headers.TryGetValue("Content-Length", out var lengthText)
                && int.TryParse(lengthText, NumberStyles.Integer, CultureInfo.InvariantCulture, out var length)
                && length >= 0 && length < body.Length)
                body = body.Substring(0, length);
            request.Body = Encoding.UTF8.GetBytes(body);
            return request;
        }

        private static Dictionary<string, string> ParseHeaders(IEnumerable<string> lines)
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in lines)
            {
                var colon = line.IndexOf(':');
                if (colon <= 0) continue;
                var key = line.Substring(0, colon).Trim();
                var value = line.Substring(colon + 1).Trim();
                headers[key] = headers.TryGetValue(key, out var old) ? old + ", " + value : value;
            }
            return headers;
        }

        /// <summary>Splits at the first empty line (CRLF or LF line ends).</summary>
        private static void SplitHead(string text, out List<string> head, out string body)
        {
            head = new List<string>();
            int pos = 0;
            while (pos < text.Length)
            {
                int end = text.IndexOf('\n', pos);
                string line = end < 0 ? text.Substring(pos) : text.Substring(pos, end - pos);
                pos = end < 0 ? text.Length : end + 1;
                line = line.TrimEnd('\r');
                if (line.Length == 0) break;
                head.Add(line);
            }
            body = pos < text.Length ? text.Substring(pos) : "";
        }

        private static string TrimLeadingNewline(string s)
        {
            if (s.StartsWith("\r\n", StringComparison.Ordinal)) return s.Substring(2);
            if (s.StartsWith("\n", StringComparison.Ordinal)) return s.Substring(1);
            return s;
        }

        private static string StripTrailingNewline(string s)
        {
            if (s.EndsWith("\r\n", StringComparison.Ordinal)) return s.Substring(0, s.Length - 2);
            if (s.EndsWith("\n", StringComparison.Ordinal)) return s.Substring(0, s.Length - 1);
            return s;
        }

        #endregion

        /// <summary>A resumable upload between its initiation and its last byte.</summary>
        internal sealed class UploadSession
        {
            public string Account;
            public string FileId;
            public JObject Metadata;
            public string ContentType;
            public long? DeclaredLength;
            public Dictionary<string, string> Query;
            public MemoryStream Received = new MemoryStream();
            public ServerResponse Completed;
        }

        /// <summary>The Drive v2 methods, run for one request against one account's store.</summary>
        private sealed class DriveApi
        {
            private readonly DriveStore _store;
            private readonly ServerRequest _request;

            public DriveApi(DriveStore store, ServerRequest request)
            {
                _store = store;
                _request = request;
            }

            public ServerResponse Dispatch()
            {
                var path = _request.Uri.AbsolutePath;
                var method = _request.Method;

                if (path == ExportPath && method == "GET") return Export();

                bool upload = false;
                string rest;
                int at = path.IndexOf("/drive/v2/", StringComparison.Ordinal);
                if (path.StartsWith("/upload/drive/v2/", StringComparison.Ordinal)) { upload = true; rest = path.Substring("/upload/drive/v2/".Length); }
                else if (at >= 0) rest = path.Substring(at + "/drive/v2/".Length);
                else throw DriveError.NotFound();

                var seg = rest.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
                if (seg.Length == 0 || seg[0] != "files") throw DriveError.NotFound();

                if (upload)
                {
                    // Only resumable uploads that replace an existing file's content are served
                    // here. Drive v2 also takes uploadType=media and uploadType=multipart, and
                    // POST to the files collection to upload while inserting.
                    if (seg.Length == 2 && (method == "PUT" || method == "PATCH" || method == "POST" && _request.Param("upload_id") != null))
                        return _request.Param("upload_id") == null ? StartUpload(seg[1]) : ContinueUpload(seg[1]);
                    throw DriveError.NotFound();
                }

                if (seg.Length == 1)
                {
                    if (method == "GET") return ListFiles();
                    if (method == "POST") return InsertFile();
                }
                else if (seg.Length == 2)
                {
                    if (method == "GET") return _request.Param("alt") == "media" ? Download(seg[1]) : GetFile(seg[1]);
                    if (method == "PUT" || method == "PATCH") return UpdateFile(seg[1]);
                    if (method == "DELETE") return DeleteFile(seg[1]);
                }
                else if (seg.Length == 3 && seg[2] == "children" && method == "GET") return ListChildren(seg[1]);
                else if (seg.Length == 4 && seg[2] == "children" && method == "DELETE") return DeleteChild(seg[1], seg[3]);
                else if (seg.Length == 3 && seg[2] == "parents" && method == "POST") return InsertParent(seg[1]);
                throw DriveError.NotFound();
            }

            #region files

            private ServerResponse GetFile(string fileId)
            {
                var file = Require(fileId);
                return Resource(file);
            }

            private ServerResponse ListFiles()
            {
                var rootId = _store.RootId;
                var query = DriveQuery.Parse(_request.Param("q"), _store.Resolve);
                var files = _store.All().Where(f => f.Id != rootId && query.Matches(f));
                return Page(files, "drive#fileList", ApiBase + "files", f => FileJson(f, rootId));
            }

            private ServerResponse InsertFile()
            {
                var body = _request.JsonBody();
                var now = DriveStore.Now();
                var file = new StoredFile
                {
                    Id = DriveStore.NewId(),
                    Title = "Untitled",
                    MimeType = "application/octet-stream",
                    CreatedDate = now,
                    ModifiedDate = now,
                    ModifiedByMeDate = now,
                    LastViewedByMeDate = now,
                };
                file.Labels.Viewed = true;
                if (body != null)
                {
                    var mimeType = StringField(body, "mimeType");
                    if (!string.IsNullOrEmpty(mimeType)) file.MimeType = mimeType;
                    ApplyMetadata(file, body);
                    var modified = DateField(body, "modifiedDate");
                    if (modified != null) file.ModifiedDate = modified;
                }
                if (file.Parents.Count == 0) file.Parents.Add(new StoredParent { Id = _store.RootId });
                _store.Save(file);
                return Resource(file);
            }

            private ServerResponse UpdateFile(string fileId)
            {
                var file = Require(fileId);
                CheckIfMatch(file);
                var body = _request.JsonBody();
                if (body != null) ApplyMetadata(file, body);
                Touch(file, body);
                _store.Save(file);
                return Resource(file);
            }

            private ServerResponse DeleteFile(string fileId)
            {
                var file = Require(fileId);
                CheckIfMatch(file);
                if (file.Id == _store.RootId)
                    throw new DriveError(403, "insufficientFilePermissions", "The user does not have sufficient permissions for this file.");
                // A folder takes its descendants with it.
                var all = _store.All();
                var doomed = new HashSet<string> { file.Id };
                bool grown = true;
                while (grown)
                {
                    grown = false;
                    foreach (var f in all)
                        if (!doomed.Contains(f.Id) && f.Parents.Any(p => doomed.Contains(p.Id)))
                            grown |= doomed.Add(f.Id);
                }
                foreach (var id in doomed) _store.Delete(id);
                return ServerResponse.Empty(204);
            }

            private ServerResponse Download(string fileId)
            {
                var file = Require(fileId);
                if (file.IsFolder || file.IsGoogleApps)
                    throw new DriveError(403, "fileNotDownloadable",
                        "Only files with binary content can be downloaded. Use Export with Docs Editors files.", "parameter", "alt");
                return new ServerResponse { Status = 200, ContentType = ContentTypeOf(file.MimeType), Body = _store.ReadContent(file.Id) };
            }

            private ServerResponse Export()
            {
                var id = _request.Param("id");
                var file = id == null ? null : _store.Get(id);
                if (file == null) throw DriveError.FileNotFound(id ?? "");
                if (!file.IsGoogleDoc)
                    throw new DriveError(400, "badRequest", "Export only supports Docs Editors files.");
                var html = Encoding.UTF8.GetString(_store.ReadContent(file.Id));
                // Only html and txt are exported here. Drive also exports Docs to other formats,
                // such as PDF, DOCX, ODT and RTF.
                switch (_request.Param("exportFormat"))
                {
                    case "html":
                        return new ServerResponse { Status = 200, ContentType = "text/html; charset=UTF-8", Body = Encoding.UTF8.GetBytes(html) };
                    case "txt":
                        return new ServerResponse { Status = 200, ContentType = "text/plain; charset=UTF-8", Body = Encoding.UTF8.GetBytes(HtmlText.ToText(html)) };
                    default:
                        throw DriveError.InvalidParameter("exportFormat");
                }
            }

            #endregion

            #region children, parents

            private ServerResponse ListChildren(string folderId)
            {
                var folder = _store.Get(folderId);
                if (folder == null) throw new DriveError(404, "notFound", "File not found: " + folderId, "parameter", "folderId");
                var query = DriveQuery.Parse(_request.Param("q"), _store.Resolve);
                var children = _store.All().Where(f => f.HasParent(folder.Id) && query.Matches(f));
                return Page(children, "drive#childList", ApiBase + "files/" + folder.Id + "/children", f => new JObject
                {
                    ["kind"] = "drive#childReference",
                    ["id"] = f.Id,
                    ["selfLink"] = ApiBase + "files/" + folder.Id + "/children/" + f.Id,
                    ["childLink"] = ApiBase + "files/" + f.Id,
                });
            }

            private ServerResponse DeleteChild(string folderId, string childId)
            {
                var folder = _store.Get(folderId);
                if (folder == null) throw new DriveError(404, "notFound", "File not found: " + folderId, "parameter", "folderId");
                var child = _store.Get(childId);
                if (child == null || !child.HasParent(folder.Id))
                    throw new DriveError(404, "notFound", "File not found: " + childId, "parameter", "childId");
                child.Parents.RemoveAll(p => p.Id == folder.Id);
                child.Version++;
                _store.Save(child);
                return ServerResponse.Empty(204);
            }

            private ServerResponse InsertParent(string fileId)
            {
                var file = Require(fileId);
                var body = _request.JsonBody();
                var parentId = body == null ? null : StringField(body, "id");
                if (string.IsNullOrEmpty(parentId)) throw new DriveError(400, "required", "Required", "other", "id");
                var parent = RequireFolder(parentId, file);
                if (!file.HasParent(parent.Id))
                {
                    file.Parents.Add(new StoredParent { Id = parent.Id });
                    file.Version++;
                    _store.Save(file);
                }
                return Respond(ParentJson(file.Id, parent.Id, _store.RootId));
            }

            #endregion

            #region uploads

            /// <summary>Initiation: metadata in the body, the content's type and length in X-Upload-Content-*.</summary>
            private ServerResponse StartUpload(string fileId)
            {
                var uploadType = _request.Param("uploadType");
                if (uploadType != "resumable") throw DriveError.InvalidParameter("uploadType");
                var file = Require(fileId);
                CheckIfMatch(file);
                if (file.IsFolder || (file.IsGoogleApps && !file.IsGoogleDoc))
                    throw new DriveError(400, "badRequest", "The file's type does not accept content.");
                long declared;
                var session = new UploadSession
                {
                    Account = _store.Account,
                    FileId = file.Id,
                    Metadata = _request.JsonBody(),
                    ContentType = _request.Header("X-Upload-Content-Type") ?? "application/octet-stream",
                    DeclaredLength = long.TryParse(_request.Header("X-Upload-Content-Length"), NumberStyles.Integer, CultureInfo.InvariantCulture, out declared)
                        ? declared : (long?)null,
                    Query = new Dictionary<string, string>(_request.Query),
                };
                var uploadId = DriveStore.NewId() + DriveStore.NewId();
                Uploads[uploadId] = session;
                var response = ServerResponse.Empty(200);
                response.Headers.Add(new KeyValuePair<string, string>("Location",
                    UploadBase + "files/" + file.Id + "?uploadType=resumable&upload_id=" + uploadId));
                return response;
            }

            /// <summary>A chunk, "Content-Range: bytes first-last/total" (total may be *), or a status query "bytes */total".</summary>
            private ServerResponse ContinueUpload(string fileId)
            {
                UploadSession session;
                if (!Uploads.TryGetValue(_request.Param("upload_id"), out session) || session.Account != _store.Account || session.FileId != _store.Resolve(fileId))
                    throw DriveError.NotFound();
                if (session.Completed != null) return session.Completed;

                long? first = null, total = null;
                var range = _request.Header("Content-Range");
                if (range != null)
                {
                    var m = Regex.Match(range.Trim(), @"^bytes\s+(?:(\d+)-(\d+)|\*)/(\d+|\*)$");
                    if (!m.Success) throw new DriveError(400, "badRequest", "Failed to parse Content-Range header.");
                    if (m.Groups[1].Success) first = long.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                    if (m.Groups[3].Value != "*") total = long.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
                }
                else
                {
                    first = 0;
                    total = _request.Body.LongLength;
                }

                var received = session.Received.Length;
                if (first.HasValue)
                {
                    if (first.Value > received)
                        throw new DriveError(400, "badRequest", "Invalid request. The bytes must be sent in order.");
                    var skip = received - first.Value; // bytes sent again after a lost answer
                    if (skip < _request.Body.LongLength)
                        session.Received.Write(_request.Body, (int)skip, (int)(_request.Body.LongLength - skip));
                }
                received = session.Received.Length;

                if (total.HasValue && received >= total.Value)
                {
                    var content = session.Received.ToArray();
                    if (content.LongLength > total.Value) Array.Resize(ref content, (int)total.Value);
                    session.Completed = FinishUpload(session, content);
                    // The session ends with its last byte; its buffer goes with it.
                    Uploads.TryRemove(_request.Param("upload_id"), out _);
                    return session.Completed;
                }

                var incomplete = ServerResponse.Empty(308);
                if (received > 0)
                    incomplete.Headers.Add(new KeyValuePair<string, string>("Range", "bytes=0-" + (received - 1).ToString(CultureInfo.InvariantCulture)));
                return incomplete;
            }

            private ServerResponse FinishUpload(UploadSession session, byte[] content)
            {
                var file = _store.Get(session.FileId);
                if (file == null)
                {
                    Uploads.TryRemove(_request.Param("upload_id"), out _);
                    throw DriveError.FileNotFound(session.FileId);
                }
                var body = session.Metadata;
                if (body != null) ApplyMetadata(file, body);

                var uploadedType = MediaTypeOf(session.ContentType);
                if (file.IsGoogleDoc)
                {
                    // A Google Doc takes new content by conversion; it is kept as HTML.
                    if (uploadedType != "text/html")
                        content = Encoding.UTF8.GetBytes(HtmlText.FromText(Encoding.UTF8.GetString(content)));
                }
                else
                {
                    // The type is the uploaded content's, unless the metadata asks for another one.
                    var asked = body == null ? null : StringField(body, "mimeType");
                    file.MimeType = !string.IsNullOrEmpty(asked) && asked != file.MimeType ? asked : uploadedType;
                }
                _store.WriteContent(file, content);
                Touch(file, body, session.Query);
                _store.Save(file);
                var fields = FieldSelector.Parse(session.Query.TryGetValue("fields", out var f) ? f : null);
                var json = FileJson(file, _store.RootId);
                return ServerResponse.Json(200, fields == null ? json : fields.Apply(json));
            }

            #endregion

            #region helpers

            private StoredFile Require(string fileId)
            {
                var file = _store.Get(fileId);
                if (file == null) throw DriveError.FileNotFound(fileId);
                return file;
            }

            /// <summary>A folder that can be a parent of <paramref name="child"/> (no cycles).</summary>
            private StoredFile RequireFolder(string id, StoredFile child)
            {
                var parent = _store.Get(id);
                if (parent == null) throw DriveError.FileNotFound(id);
                if (!parent.IsFolder) throw new DriveError(400, "badRequest", "The specified parent is not a folder.");
                if (child != null && child.IsFolder)
                {
                    // the new parent must not be the folder itself or lie below it
                    var seen = new HashSet<string>();
                    var pending = new Queue<string>();
                    pending.Enqueue(parent.Id);
                    while (pending.Count > 0)
                    {
                        var current = pending.Dequeue();
                        if (current == child.Id)
                            throw new DriveError(400, "badRequest", "The folder cannot be moved into itself or one of its descendants.");
                        if (!seen.Add(current)) continue;
                        var f = _store.Get(current);
                        if (f != null) foreach (var p in f.Parents) pending.Enqueue(p.Id);
                    }
                }
                return parent;
            }

            private void CheckIfMatch(StoredFile file)
            {
                var ifMatch = _request.Header("If-Match");
                if (string.IsNullOrEmpty(ifMatch) || ifMatch.Trim() == "*") return;
                var tags = ifMatch.Split(',').Select(t => t.Trim());
                if (!tags.Contains(file.ETag))
                    throw new DriveError(412, "conditionNotMet", "Precondition Failed", "header", "If-Match");
            }

            /// <summary>The writable metadata of Drive v2 present in the body: title, description, labels, parents, lastViewedByMeDate.</summary>
            private void ApplyMetadata(StoredFile file, JObject body)
            {
                var title = StringField(body, "title");
                if (title != null && file.Id != _store.RootId) file.Title = title;
                if (body["description"] != null) file.Description = StringField(body, "description");

                if (body["labels"] is JObject labels)
                {
                    file.Labels.Starred = BoolField(labels, "starred") ?? file.Labels.Starred;
                    file.Labels.Hidden = BoolField(labels, "hidden") ?? file.Labels.Hidden;
                    file.Labels.Trashed = BoolField(labels, "trashed") ?? file.Labels.Trashed;
                    file.Labels.Restricted = BoolField(labels, "restricted") ?? file.Labels.Restricted;
                    file.Labels.Viewed = BoolField(labels, "viewed") ?? file.Labels.Viewed;
                }

                if (body["parents"] is JArray parents && file.Id != _store.RootId)
                {
                    var ids = new List<string>();
                    foreach (var item in parents)
                    {
                        var id = item is JObject o ? StringField(o, "id") : null;
                        if (string.IsNullOrEmpty(id)) throw new DriveError(400, "required", "Required", "other", "parents.id");
                        var parent = RequireFolder(id, file);
                        if (!ids.Contains(parent.Id)) ids.Add(parent.Id);
                    }
                    if (ids.Count > 0 || file.Parents.Count > 0)
                        file.Parents = ids.Select(id => new StoredParent { Id = id }).ToList();
                }

                var viewed = DateField(body, "lastViewedByMeDate");
                if (viewed != null) file.LastViewedByMeDate = viewed;
            }

            /// <summary>
            /// What files.update does to the dates: modifiedDate becomes now (or, with
            /// setModifiedDate=true, the body's value), lastViewedByMeDate now unless
            /// updateViewedDate=false; a new version.
            /// </summary>
            private void Touch(StoredFile file, JObject body, Dictionary<string, string> query = null)
            {
                query = query ?? _request.Query;
                var now = DriveStore.Now();
                string asked = null;
                if (query.TryGetValue("setModifiedDate", out var set) && set == "true" && body != null)
                    asked = DateField(body, "modifiedDate");
                file.ModifiedDate = asked ?? now;
                file.ModifiedByMeDate = now;
                if (!(query.TryGetValue("updateViewedDate", out var upd) && upd == "false"))
                {
                    file.LastViewedByMeDate = now;
                    file.Labels.Viewed = true;
                }
                file.Version++;
            }

            private ServerResponse Resource(StoredFile file) => Respond(FileJson(file, _store.RootId));

            /// <summary>200 with the JSON, cut down to the request's "fields" when given.</summary>
            private ServerResponse Respond(JObject json)
            {
                var fields = FieldSelector.Parse(_request.Param("fields"));
                return ServerResponse.Json(200, fields == null ? json : fields.Apply(json));
            }

            /// <summary>One page of a list: maxResults (default 100, at most 1000) from pageToken on.</summary>
            private ServerResponse Page(IEnumerable<StoredFile> files, string kind, string selfLink, Func<StoredFile, JObject> item)
            {
                int max = 100;
                var maxText = _request.Param("maxResults");
                if (!string.IsNullOrEmpty(maxText))
                {
                    if (!int.TryParse(maxText, NumberStyles.Integer, CultureInfo.InvariantCulture, out max) || max < 0)
                        throw DriveError.InvalidParameter("maxResults");
                    if (max == 0) max = 100;
                    if (max > 1000) max = 1000;
                }
                int offset = 0;
                var token = _request.Param("pageToken");
                if (!string.IsNullOrEmpty(token) && !TryReadPageToken(token, out offset))
                    throw DriveError.InvalidParameter("pageToken");

                var ordered = files.OrderBy(f => f.CreatedDate, StringComparer.Ordinal).ThenBy(f => f.Id, StringComparer.Ordinal).ToList();
                var page = ordered.Skip(offset).Take(max).ToList();
                var json = new JObject
                {
                    ["kind"] = kind,
                    ["etag"] = "\"" + DriveStore.NewId() + "\"",
                    ["selfLink"] = selfLink,
                };
                if (offset + page.Count < ordered.Count)
                {
                    var next = MakePageToken(offset + page.Count);
                    json["nextPageToken"] = next;
                    json["nextLink"] = selfLink + "?pageToken=" + Uri.EscapeDataString(next);
                }
                json["items"] = new JArray(page.Select(item));
                return Respond(json);
            }

            private static string MakePageToken(int offset) =>
                Convert.ToBase64String(Encoding.UTF8.GetBytes("offset:" + offset.ToString(CultureInfo.InvariantCulture)))
                    .TrimEnd('=').Replace('+', '-').Replace('/', '_');

            private static bool TryReadPageToken(string token, out int offset)
            {
                offset = 0;
                try
                {
                    var b64 = token.Replace('-', '+').Replace('_', '/');
                    b64 += new string('=', (4 - b64.Length % 4) % 4);
                    var text = Encoding.UTF8.GetString(Convert.FromBase64String(b64));
                    return text.StartsWith("offset:", StringComparison.Ordinal)
                        && int.TryParse(text.Substring(7), NumberStyles.None, CultureInfo.InvariantCulture, out offset);
                }
                catch (FormatException)
                {
                    return false;
                }
            }

            /// <summary>The file resource as Drive v2 serves it.</summary>
            private JObject FileJson(StoredFile f, string rootId)
            {
                var email = _store.Account == "default" ? "me@localhost" : _store.Account;
                var name = email.Split('@')[0];
                var etag = f.ETag;
                var json = new JObject
                {
                    ["kind"] = "drive#file",
                    ["id"] = f.Id,
                    ["etag"] = etag,
                    ["selfLink"] = ApiBase + "files/" + f.Id,
                    ["alternateLink"] = f.IsFolder ? "https://drive.google.com/drive/folders/" + f.Id
                        : f.IsGoogleDoc ? "https://docs.google.com/document/d/" + f.Id + "/edit?usp=drivesdk"
                        : "https://drive.google.com/file/d/" + f.Id + "/view?usp=drivesdk",
                    ["title"] = f.Title,
                    ["mimeType"] = f.MimeType,
                };
                if (f.Description != null) json["description"] = f.Description;
                json["labels"] = new JObject
                {
                    ["starred"] = f.Labels.Starred,
                    ["hidden"] = f.Labels.Hidden,
                    ["trashed"] = f.Labels.Trashed,
                    ["restricted"] = f.Labels.Restricted,
                    ["viewed"] = f.Labels.Viewed,
                };
                if (f.Labels.Trashed) json["explicitlyTrashed"] = true;
                json["createdDate"] = f.CreatedDate;
                json["modifiedDate"] = f.ModifiedDate;
                json["modifiedByMeDate"] = f.ModifiedByMeDate;
                if (f.LastViewedByMeDate != null) json["lastViewedByMeDate"] = f.LastViewedByMeDate;
                json["version"] = f.Version.ToString(CultureInfo.InvariantCulture);
                json["parents"] = new JArray(f.Parents.Select(p => ParentJson(f.Id, p.Id, rootId)));
                if (f.IsGoogleDoc)
                {
                    json["exportLinks"] = new JObject
                    {
                        ["text/html"] = ExportBase + "?id=" + f.Id + "&exportFormat=html",
                        ["text/plain"] = ExportBase + "?id=" + f.Id + "&exportFormat=txt",
                    };
                }
                else if (!f.IsGoogleApps)
                {
                    json["downloadUrl"] = ApiBase + "files/" + f.Id + "?alt=media";
                    json["fileSize"] = (f.FileSize ?? 0).ToString(CultureInfo.InvariantCulture);
                    json["md5Checksum"] = f.Md5Checksum ?? "d41d8cd98f00b204e9800998ecf8427e";
                }
                json["ownerNames"] = new JArray(name);
                json["owners"] = new JArray(UserJson(name, email));
                json["lastModifyingUserName"] = name;
                json["lastModifyingUser"] = UserJson(name, email);
                // These values are the same for every file here: always editable, never shared,
                // and the caller always the owner. Drive reports them from each file's actual
                // sharing and the caller's permissions.
                json["editable"] = true;
                json["copyable"] = !f.IsFolder;
                json["writersCanShare"] = true;
                json["shared"] = false;
                json["appDataContents"] = false;
                json["userPermission"] = new JObject
                {
                    ["kind"] = "drive#permission",
                    ["etag"] = etag,
                    ["id"] = "me",
                    ["selfLink"] = ApiBase + "files/" + f.Id + "/permissions/me",
                    ["role"] = "owner",
                    ["type"] = "user",
                };
                json["spaces"] = new JArray("drive");
                return json;
            }

            private static JObject UserJson(string name, string email) => new JObject
            {
                ["kind"] = "drive#user",
                ["displayName"] = name,
                ["isAuthenticatedUser"] = true,
                ["permissionId"] = "me",
                ["emailAddress"] = email,
            };

            private static JObject ParentJson(string fileId, string parentId, string rootId) => new JObject
            {
                ["kind"] = "drive#parentReference",
                ["id"] = parentId,
                ["selfLink"] = ApiBase + "files/" + fileId + "/parents/" + parentId,
                ["parentLink"] = ApiBase + "files/" + parentId,
                ["isRoot"] = parentId == rootId,
            };

            private static string StringField(JObject o, string name)
            {
                var token = o[name];
                if (token == null || token.Type == JTokenType.Null) return null;
                if (token.Type != JTokenType.String) throw DriveError.InvalidParameter(name);
                return (string)token;
            }

            private static bool? BoolField(JObject o, string name)
            {
                var token = o[name];
                if (token == null || token.Type == JTokenType.Null) return null;
                if (token.Type != JTokenType.Boolean) throw DriveError.InvalidParameter(name);
                return (bool)token;
            }

            /// <summary>An RFC 3339 date of the body, normalised to UTC with milliseconds.</summary>
            private static string DateField(JObject o, string name)
            {
                var text = StringField(o, name);
                if (text == null) return null;
                var date = DriveStore.ParseDate(text);
                if (date == null) throw DriveError.InvalidParameter(name);
                return DriveStore.Format(date.Value);
            }

            private static string MediaTypeOf(string contentType)
            {
                MediaTypeHeaderValue parsed;
                return MediaTypeHeaderValue.TryParse(contentType, out parsed) ? parsed.MediaType : "application/octet-stream";
            }

            private static string ContentTypeOf(string mimeType)
            {
                MediaTypeHeaderValue parsed;
                return MediaTypeHeaderValue.TryParse(mimeType ?? "", out parsed) ? mimeType : "application/octet-stream";
            }

            #endregion
        }
    }

    /// <summary>The plain text of a Google Doc kept as HTML, and plain text made into one.</summary>
    internal static class HtmlText
    {
        public static string ToText(string html)
        {
            var s = Regex.Replace(html, @"<(head|style|script)\b[^>]*>.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"</(p|div|li|h[1-6]|tr|table)\s*>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<[^>]*>", "");
            s = WebUtility.HtmlDecode(s);
            return s.Replace("\r\n", "\n").Trim('\n').Replace("\n", "\r\n");
        }

        public static string FromText(string text)
        {
            var sb = new StringBuilder("<html><head><meta content=\"text/html; charset=UTF-8\" http-equiv=\"content-type\"></head><body>");
            foreach (var line in text.Replace("\r\n", "\n").Split('\n'))
                sb.Append("<p>").Append(line.Length == 0 ? "<br>" : WebUtility.HtmlEncode(line)).Append("</p>");
            return sb.Append("</body></html>").ToString();
        }
    }
}
