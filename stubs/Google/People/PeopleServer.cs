// Stand-in for the Google People API v1 client library (Google.Apis.PeopleService.v1) and servers:
// the in-process People server. PeopleServiceService hands the Google.Apis core an
// HttpClientFactory whose innermost handler is this server instead of the network, so the core's
// pipeline (the user credential's Authorization header, gzip bodies, back-off, GoogleApiException
// from the error body) runs unchanged. The server answers the REST calls of the People API v1
// against the account's data on disk (PeopleStore.cs), with Google's status codes and JSON error
// bodies, and also serves the photo URLs it hands out (https://lh3.googleusercontent.com/contacts/...),
// both through the service's HttpClient and, registered as a WebRequest prefix, to WebClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Http;
using Google.Apis.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GoogleStandIns;

namespace Google.Apis.PeopleService.v1
{
    /// <summary>An error as the People server reports it.</summary>
    internal sealed class PeopleApiError : RestApiError
    {
        public PeopleApiError(HttpStatusCode status, string reason, string message) : base(status, reason, message)
        {
        }

        public static PeopleApiError NotFound(string message) => new PeopleApiError(HttpStatusCode.NotFound, "notFound", message);
        public static PeopleApiError Invalid(string message) => new PeopleApiError(HttpStatusCode.BadRequest, "badRequest", message);
        public static PeopleApiError Precondition(string message) => new PeopleApiError(HttpStatusCode.BadRequest, "failedPrecondition", message);
    }

    /// <summary>The server: routes each REST call of the People API to the account's store.</summary>
    internal sealed class PeopleHttpHandler : HttpMessageHandler
    {
        private readonly string _account;

        public PeopleHttpHandler(string account)
        {
            _account = account;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            HttpResponseMessage response;
            try
            {
                string body = await Rest.ReadBodyAsync(request.Content).ConfigureAwait(false);
                response = Dispatch(request, body);
            }
            catch (RestApiError e)
            {
                response = Rest.ErrorResponse(e.Status, e.Reason, e.Message);
            }
            catch (Exception e)
            {
                response = Rest.ErrorResponse(HttpStatusCode.InternalServerError, "backendError", "Internal error encountered. " + e.Message);
            }
            response.RequestMessage = request;
            return response;
        }

        private HttpResponseMessage Dispatch(HttpRequestMessage request, string body)
        {
            Uri uri = request.RequestUri;
            string method = request.Method.Method.ToUpperInvariant();

            // The photo host: no credential needed, as for Google's photo URLs.
            if (PhotoServer.IsPhotoUrl(uri))
            {
                if (method != "GET" && method != "HEAD")
                    throw new PeopleApiError(HttpStatusCode.MethodNotAllowed, "methodNotAllowed", "Method not allowed.");
                string contentType;
                byte[] bytes = PhotoServer.Serve(uri, out contentType);
                if (bytes == null) throw PeopleApiError.NotFound("Requested entity was not found.");
                // A HEAD answer here has an empty body, so its Content-Length is 0, whereas a real
                // server's HEAD reports the length the GET body would have.
                var content = new ByteArrayContent(method == "HEAD" ? new byte[0] : bytes);
                content.Headers.ContentType = new MediaTypeHeaderValue(contentType);
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = content };
            }

            // Any Authorization header passes and the token in it is never checked, while the real
            // People API also answers 401 for an invalid or expired token.
            if (request.Headers.Authorization == null)
                throw new PeopleApiError(HttpStatusCode.Unauthorized, "unauthorized",
                    "Request is missing required authentication credential. Expected OAuth 2 access token, login cookie or other valid authentication credential.");

            // v1/people/me/connections, v1/people:verb, v1/people/<id>, v1/people/<id>:verb
            string path = Uri.UnescapeDataString(uri.AbsolutePath).Trim('/');
            var query = Rest.ParseQuery(uri.Query);
            var store = new PeopleStore(_account);
            if (path.StartsWith("v1/", StringComparison.Ordinal))
            {
                string rest = path.Substring(3);
                if (rest.EndsWith("/connections", StringComparison.Ordinal))
                {
                    if (method == "GET")
                        return Rest.Json(store.ListConnections(rest.Substring(0, rest.Length - "/connections".Length), query));
                }
                else if (rest == "people:batchCreateContacts")
                {
                    if (method == "POST") return Rest.Json(store.BatchCreateContacts(Rest.ParseBody(body, "badRequest")));
                }
                else if (rest == "people:createContact")
                {
                    if (method == "POST") return Rest.Json(store.CreateContact(Rest.ParseBody(body, "badRequest"), Rest.Get(query, "personFields")));
                }
                else if (rest.StartsWith("people/", StringComparison.Ordinal))
                {
                    string resourceName = rest, verb = null;
                    int colon = rest.IndexOf(':');
                    if (colon >= 0)
                    {
                        resourceName = rest.Substring(0, colon);
                        verb = rest.Substring(colon + 1);
                    }
                    if (verb == null && method == "GET")
                        return Rest.Json(store.Get(resourceName, Rest.Get(query, "personFields")));
                    if (verb == "updateContactPhoto" && method == "PATCH")
                        return Rest.Json(store.UpdateContactPhoto(resourceName, Rest.ParseBody(body, "badRequest")));
                    if (verb == "deleteContact" && method == "DELETE")
                    {
                        store.DeleteContact(resourceName);
                        return Rest.Json(new JObject());
                    }
                }
            }
            throw PeopleApiError.NotFound("The requested URL /" + path + " was not found on this server.");
        }
    }

    /// <summary>
    /// Google's photo host as far as contact photos go: URLs of the form
    /// https://lh3.googleusercontent.com/contacts/&lt;token&gt; (an optional "=s100"-style size suffix
    /// is ignored), where the token names the account and the contact.
    /// </summary>
    internal static class PhotoServer
    {
        internal const string UrlPrefix = "https://lh3.googleusercontent.com/contacts/";

        internal static string UrlOf(string account, string contactId)
        {
            byte[] raw = Encoding.UTF8.GetBytes(account + "/" + contactId);
            return UrlPrefix + Convert.ToBase64String(raw).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        internal static bool IsPhotoUrl(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri
                && string.Equals(uri.Host, "lh3.googleusercontent.com", StringComparison.OrdinalIgnoreCase)
                && uri.AbsolutePath.StartsWith("/contacts/", StringComparison.Ordinal);
        }

        /// <summary>The photo's bytes and content type, or null when the URL names no stored photo.</summary>
        internal static byte[] Serve(Uri uri, out string contentType)
        {
            contentType = null;
            if (!IsPhotoUrl(uri)) return null;
            string token = uri.AbsolutePath.Substring("/contacts/".Length);
            // The size suffix is dropped and the stored bytes come back as they are, while
            // Google's photo host scales the image to the requested size.
            int eq = token.IndexOf('=');
            if (eq >= 0) token = token.Substring(0, eq);
            string decoded;
            try
            {
                string b64 = token.Replace('-', '+').Replace('_', '/');
                b64 += new string('=', (4 - b64.Length % 4) % 4);
                decoded = Encoding.UTF8.GetString(Convert.FromBase64String(b64));
            }
            catch (FormatException)
            {
                return null;
            }
            int slash = decoded.LastIndexOf('/');
            if (slash <= 0) return null;
            string account = decoded.Substring(0, slash), id = decoded.Substring(slash + 1);
            if (GoogleData.AccountFolderName(account) != account)
                return null;
            return new PeopleStore(account).ReadPhoto(id, out contentType);
        }
    }

    /// <summary>
    /// Lets WebRequest.Create (and so WebClient.DownloadData) reach the in-process photo host: the
    /// prefix https://lh3.googleusercontent.com/contacts/ is registered once for the process when the
    /// People service is first used.
    /// </summary>
    internal sealed class PhotoWebRequest : WebRequest
    {
        private static int _registered;

        private readonly Uri _uri;
        private WebHeaderCollection _headers = new WebHeaderCollection();
        private string _method = "GET";

        private PhotoWebRequest(Uri uri)
        {
            _uri = uri;
        }

        internal static void Register()
        {
            if (Interlocked.Exchange(ref _registered, 1) == 0)
                RegisterPrefix(PhotoServer.UrlPrefix, new Creator());
        }

        private sealed class Creator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri) => new PhotoWebRequest(uri);
        }

        public override Uri RequestUri => _uri;
        public override string Method { get => _method; set => _method = value ?? "GET"; }
        public override WebHeaderCollection Headers { get => _headers; set => _headers = value ?? new WebHeaderCollection(); }
        public override string ContentType { get; set; }
        public override long ContentLength { get; set; }
        public override ICredentials Credentials { get; set; }
        public override bool UseDefaultCredentials { get; set; }
        public override bool PreAuthenticate { get; set; }
        public override IWebProxy Proxy { get; set; }
        public override int Timeout { get; set; } = 100000;
        public override string ConnectionGroupName { get; set; }

        public override Stream GetRequestStream()
        {
            // Throws for every method, unlike HttpWebRequest, which gives a request stream for
            // verbs that may carry a body, such as POST.
            throw new ProtocolViolationException("Cannot send a content-body with this verb-type.");
        }

        public override WebResponse GetResponse()
        {
            string method = (_method ?? "GET").ToUpperInvariant();
            if (method != "GET" && method != "HEAD")
                throw new WebException("The remote server returned an error: (405) Method Not Allowed.", null, WebExceptionStatus.ProtocolError, null);
            string contentType;
            byte[] bytes = PhotoServer.Serve(_uri, out contentType);
            if (bytes == null)
                throw new WebException("The remote server returned an error: (404) Not Found.", null, WebExceptionStatus.ProtocolError, null);
            // As in Dispatch, HEAD yields an empty body and so a Content-Length header of 0 rather
            // than the photo's length.
            return new PhotoWebResponse(_uri, method == "HEAD" ? new byte[0] : bytes, contentType);
        }

        public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
        {
            var task = Task.Run(() => GetResponse());
            var tcs = new TaskCompletionSource<WebResponse>(state);
            task.ContinueWith(t =>
            {
                if (t.IsFaulted) tcs.TrySetException(t.Exception.InnerExceptions);
                else tcs.TrySetResult(t.Result);
                callback?.Invoke(tcs.Task);
            });
            return tcs.Task;
        }

        public override WebResponse EndGetResponse(IAsyncResult asyncResult)
        {
            try
            {
                return ((Task<WebResponse>)asyncResult).Result;
            }
            catch (AggregateException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Does nothing, unlike HttpWebRequest, whose Abort cancels a pending request so that it
        /// fails with a WebException of status RequestCanceled.
        /// </summary>
        public override void Abort() { }

        private sealed class PhotoWebResponse : WebResponse
        {
            private readonly Uri _uri;
            private readonly byte[] _bytes;
            private readonly WebHeaderCollection _headers = new WebHeaderCollection();
            private readonly string _contentType;

            public PhotoWebResponse(Uri uri, byte[] bytes, string contentType)
            {
                _uri = uri;
                _bytes = bytes;
                _contentType = contentType;
                _headers["Content-Type"] = contentType;
                _headers["Content-Length"] = bytes.Length.ToString();
            }

            public override Stream GetResponseStream() => new MemoryStream(_bytes, false);
            public override long ContentLength { get => _bytes.Length; set { } }
            public override string ContentType { get => _contentType; set { } }
            public override Uri ResponseUri => _uri;
            public override WebHeaderCollection Headers => _headers;
            public override void Close() { }
        }
    }
}
