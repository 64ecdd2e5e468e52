// Stand-in for the Google Tasks v1 client library (Google.Apis.Tasks.v1) and servers: the
// in-process Tasks server. TasksService hands the Google.Apis core an HttpClientFactory whose
// innermost handler is this server instead of the network, so the core's pipeline (the user
// credential's Authorization header, gzip bodies, back-off, GoogleApiException from the error
// body) runs unchanged. The server answers the REST calls of the Tasks API v1 against the
// account's data on disk (TasksStore.cs), with Google's status codes and JSON error bodies.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Http;
using Google.Apis.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Google.Apis.Tasks.v1
{
    /// <summary>
    /// The HttpClientFactory given to the core: it builds the usual ConfigurableHttpClient (so the
    /// initializer's credential is applied) around the in-process server of one account.
    /// </summary>
    internal sealed class InProcessTasksServer : HttpClientFactory
    {
        private readonly string _account;

        private InProcessTasksServer(string account)
        {
            _account = account;
        }

        /// <summary>
        /// Returns a copy of the caller's initializer (which may be shared with other services)
        /// whose HttpClientFactory is the in-process server of the credential's account.
        /// </summary>
        internal static BaseClientService.Initializer Attach(BaseClientService.Initializer given)
        {
            if (given == null) throw new ArgumentNullException("initializer");
            return new BaseClientService.Initializer
            {
                HttpClientInitializer = given.HttpClientInitializer,
                HttpClientFactory = new InProcessTasksServer(AccountOf(given.HttpClientInitializer)),
                DefaultExponentialBackOffPolicy = given.DefaultExponentialBackOffPolicy,
                GZipEnabled = given.GZipEnabled,
                Serializer = given.Serializer,
                ApiKey = given.ApiKey,
                ApplicationName = given.ApplicationName,
                MaxUrlLength = given.MaxUrlLength,
                BaseUri = given.BaseUri,
                UniverseDomain = given.UniverseDomain,
                HttpClientTimeout = given.HttpClientTimeout,
                ValidateParameters = given.ValidateParameters,
            };
        }

        /// <summary>The account folder name: the user credential's id, lower-cased, else "default".</summary>
        internal static string AccountOf(IConfigurableHttpClientInitializer httpClientInitializer)
        {
            string user = (httpClientInitializer as UserCredential)?.UserId;
            if (string.IsNullOrWhiteSpace(user)) return "default";
            var name = new StringBuilder();
            foreach (char c in user.Trim().ToLowerInvariant())
                name.Append(Array.IndexOf(Path.GetInvalidFileNameChars(), c) >= 0 || c == '/' || c == '\\' ? '_' : c);
            string folder = name.ToString();
            return folder.Trim('.').Length == 0 ? "default" : folder;
        }

        protected override HttpMessageHandler CreateHandler(CreateHttpClientArgs args)
        {
            return new TasksHttpHandler(new TasksStore(_account));
        }
    }

    /// <summary>An error as the Tasks server reports it.</summary>
    internal sealed class TasksApiError : Exception
    {
        public readonly HttpStatusCode Status;
        public readonly string Reason;

        public TasksApiError(HttpStatusCode status, string reason, string message) : base(message)
        {
            Status = status;
            Reason = reason;
        }

        public static TasksApiError NotFound(string message) => new TasksApiError(HttpStatusCode.NotFound, "notFound", message);
        public static TasksApiError Invalid(string message) => new TasksApiError(HttpStatusCode.BadRequest, "invalid", message);
    }

    /// <summary>The server: routes each REST call of the Tasks API to the store.</summary>
    internal sealed class TasksHttpHandler : HttpMessageHandler
    {
        private readonly TasksStore _store;

        public TasksHttpHandler(TasksStore store)
        {
            _store = store;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            HttpResponseMessage response;
            try
            {
                string body = await ReadBodyAsync(request.Content).ConfigureAwait(false);
                response = Dispatch(request, body);
            }
            catch (TasksApiError e)
            {
                response = ErrorResponse(e.Status, e.Reason, e.Message);
            }
            catch (Exception e)
            {
                response = ErrorResponse(HttpStatusCode.InternalServerError, "backendError", "Backend Error: " + e.Message);
            }
            response.RequestMessage = request;
            return response;
        }

        private HttpResponseMessage Dispatch(HttpRequestMessage request, string body)
        {
            if (request.Headers.Authorization == null)
                throw new TasksApiError(HttpStatusCode.Unauthorized, "required",
                    "Request is missing required authentication credential. Expected OAuth 2 access token.");

            string[] raw = request.RequestUri.AbsolutePath.Trim('/').Split('/');
            var seg = new string[raw.Length];
            for (int i = 0; i < raw.Length; i++) seg[i] = Uri.UnescapeDataString(raw[i]);
            var query = ParseQuery(request.RequestUri.Query);
            string method = request.Method.Method.ToUpperInvariant();
            int n = seg.Length;

            if (n >= 2 && seg[0] == "tasks" && seg[1] == "v1")
            {
                if (n >= 5 && seg[2] == "users" && seg[3] == "@me" && seg[4] == "lists")
                {
                    if (n == 5 && method == "GET") return Json(_store.ListTaskLists(query));
                    if (n == 5 && method == "POST") return Json(_store.InsertTaskList(ParseBody(body)));
                    if (n == 6 && method == "GET") return Json(_store.GetTaskList(seg[5]));
                    if (n == 6 && method == "PUT") return Json(_store.UpdateTaskList(seg[5], ParseBody(body)));
                    if (n == 6 && method == "DELETE") { _store.DeleteTaskList(seg[5]); return NoContent(); }
                }
                else if (n >= 5 && seg[2] == "lists")
                {
                    string list = seg[3];
                    if (n == 5 && seg[4] == "tasks" && method == "GET") return Json(_store.ListTasks(list, query));
                    if (n == 5 && seg[4] == "tasks" && method == "POST")
                        return Json(_store.InsertTask(list, ParseBody(body), Get(query, "parent"), Get(query, "previous")));
                    if (n == 5 && seg[4] == "clear" && method == "POST") { _store.Clear(list); return NoContent(); }
                    if (n == 6 && seg[4] == "tasks" && method == "GET") return Json(_store.GetTask(list, seg[5]));
                    if (n == 6 && seg[4] == "tasks" && method == "PUT") return Json(_store.UpdateTask(list, seg[5], ParseBody(body)));
                    if (n == 6 && seg[4] == "tasks" && method == "DELETE") { _store.DeleteTask(list, seg[5]); return NoContent(); }
                    if (n == 7 && seg[4] == "tasks" && seg[6] == "move" && method == "POST")
                        return Json(_store.MoveTask(list, seg[5], Get(query, "parent"), Get(query, "previous")));
                }
            }
            throw TasksApiError.NotFound("Not Found");
        }

        private static string Get(Dictionary<string, string> query, string name)
        {
            string value;
            return query.TryGetValue(name, out value) && value.Length > 0 ? value : null;
        }

        private static Dictionary<string, string> ParseQuery(string queryString)
        {
            var result = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (string pair in queryString.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
                string value = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                result[name] = value;
            }
            return result;
        }

        private static async Task<string> ReadBodyAsync(HttpContent content)
        {
            if (content == null) return null;
            byte[] bytes = await content.ReadAsByteArrayAsync().ConfigureAwait(false);
            if (content.Headers.ContentEncoding.Contains("gzip"))
            {
                using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
                using (var plain = new MemoryStream())
                {
                    gzip.CopyTo(plain);
                    bytes = plain.ToArray();
                }
            }
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>Parses a request body; an absent body is an empty resource.</summary>
        private static JObject ParseBody(string body)
        {
            if (string.IsNullOrWhiteSpace(body)) return new JObject();
            try
            {
                using (var reader = new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None })
                {
                    var token = JToken.ReadFrom(reader);
                    var obj = token as JObject;
                    if (obj == null) throw new TasksApiError(HttpStatusCode.BadRequest, "parseError", "Invalid JSON payload received. Expected an object.");
                    return obj;
                }
            }
            catch (JsonException e)
            {
                throw new TasksApiError(HttpStatusCode.BadRequest, "parseError", "Invalid JSON payload received. " + e.Message);
            }
        }

        private static HttpResponseMessage Json(JToken payload)
        {
            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(payload.ToString(Formatting.None), Encoding.UTF8, "application/json"),
            };
        }

        private static HttpResponseMessage NoContent()
        {
            return new HttpResponseMessage(HttpStatusCode.NoContent) { Content = new ByteArrayContent(new byte[0]) };
        }

        private static HttpResponseMessage ErrorResponse(HttpStatusCode status, string reason, string message)
        {
            var error = new JObject
            {
                ["error"] = new JObject
                {
                    ["code"] = (int)status,
                    ["message"] = message,
                    ["errors"] = new JArray(new JObject
                    {
                        ["message"] = message,
                        ["domain"] = "global",
                        ["reason"] = reason,
                    }),
                    ["status"] = StatusName(status),
                },
            };
            return new HttpResponseMessage(status)
            {
                Content = new StringContent(error.ToString(Formatting.None), Encoding.UTF8, "application/json"),
            };
        }

        private static string StatusName(HttpStatusCode status)
        {
            switch (status)
            {
                case HttpStatusCode.BadRequest: return "INVALID_ARGUMENT";
                case HttpStatusCode.Unauthorized: return "UNAUTHENTICATED";
                case HttpStatusCode.NotFound: return "NOT_FOUND";
                default: return "INTERNAL";
            }
        }
    }
}
