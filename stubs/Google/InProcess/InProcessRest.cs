// Part of the stand-ins for Google's servers: the plumbing of an in-process REST server. A stand-in
// service hands the Google.Apis core an HttpClientFactory whose innermost handler is its server
// instead of the network, so the core's pipeline (the user credential's Authorization header, gzip
// bodies, back-off, GoogleApiException from the error body) runs unchanged.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Discovery;
using Google.Apis.Http;
using Google.Apis.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GoogleStandIns
{
    /// <summary>
    /// The HttpClientFactory given to the core: it builds the usual ConfigurableHttpClient (so the
    /// initializer's credential is applied) around an in-process server.
    /// </summary>
    public sealed class InProcessServerFactory : HttpClientFactory
    {
        private readonly Func<HttpMessageHandler> _server;

        private InProcessServerFactory(Func<HttpMessageHandler> server)
        {
            _server = server;
        }

        /// <summary>
        /// Returns a copy of the caller's initializer (which may be shared with other services)
        /// whose HttpClientFactory is the in-process server made for the credential's user id.
        /// </summary>
        public static BaseClientService.Initializer Attach(BaseClientService.Initializer given, Func<string, HttpMessageHandler> serverFor)
        {
            if (given == null) throw new ArgumentNullException("initializer");
            string user = (given.HttpClientInitializer as UserCredential)?.UserId;
            var copy = new BaseClientService.Initializer
            {
                HttpClientInitializer = given.HttpClientInitializer,
                HttpClientFactory = new InProcessServerFactory(() => serverFor(user)),
                DefaultExponentialBackOffPolicy = given.DefaultExponentialBackOffPolicy,
                GZipEnabled = given.GZipEnabled,
                ApiKey = given.ApiKey,
                ApplicationName = given.ApplicationName,
                MaxUrlLength = given.MaxUrlLength,
                BaseUri = given.BaseUri,
                UniverseDomain = given.UniverseDomain,
                HttpClientTimeout = given.HttpClientTimeout,
                ValidateParameters = given.ValidateParameters,
            };
            if (given.Serializer != null) copy.Serializer = given.Serializer;
            return copy;
        }

        protected override HttpMessageHandler CreateHandler(CreateHttpClientArgs args)
        {
            return _server();
        }
    }

    /// <summary>An error as a Google server reports it: status, reason and message.</summary>
    public class RestApiError : Exception
    {
        public readonly HttpStatusCode Status;
        public readonly string Reason;

        public RestApiError(HttpStatusCode status, string reason, string message) : base(message)
        {
            Status = status;
            Reason = reason;
        }
    }

    /// <summary>Reading requests and writing responses the way Google's REST servers do.</summary>
    public static class Rest
    {
        /// <summary>Declares one request parameter, as the generated InitParameters do.</summary>
        public static Parameter DeclareParameter(string name, string parameterType, bool isRequired, string pattern = null) =>
            new Parameter { Name = name, IsRequired = isRequired, ParameterType = parameterType, DefaultValue = null, Pattern = pattern };

        public static string Get(Dictionary<string, string> query, string name)
        {
            string value;
            return query.TryGetValue(name, out value) && value.Length > 0 ? value : null;
        }

        public static Dictionary<string, string> ParseQuery(string queryString)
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

        /// <summary>The request body as text; a gzip body (the core's default) is unpacked.</summary>
        public static async Task<string> ReadBodyAsync(HttpContent content)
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

        /// <summary>
        /// Parses a request body; an absent body is an empty object, a body that is no JSON object
        /// is a 400 with the given reason.
        /// </summary>
        public static JObject ParseBody(string body, string invalidReason)
        {
            if (string.IsNullOrWhiteSpace(body)) return new JObject();
            try
            {
                using (var reader = new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None })
                {
                    var obj = JToken.ReadFrom(reader) as JObject;
                    if (obj == null) throw new RestApiError(HttpStatusCode.BadRequest, invalidReason, "Invalid JSON payload received. Expected an object.");
                    return obj;
                }
            }
            catch (JsonException e)
            {
                throw new RestApiError(HttpStatusCode.BadRequest, invalidReason, "Invalid JSON payload received. " + e.Message);
            }
        }

        public static HttpResponseMessage Json(JToken payload)
        {
            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(payload.ToString(Formatting.None), Encoding.UTF8, "application/json"),
            };
        }

        public static HttpResponseMessage NoContent()
        {
            return new HttpResponseMessage(HttpStatusCode.NoContent) { Content = new ByteArrayContent(new byte[0]) };
        }

        public static HttpResponseMessage ErrorResponse(HttpStatusCode status, string reason, string message)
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
                    ["status"] = StatusName(status, reason),
                },
            };
            return new HttpResponseMessage(status)
            {
                Content = new StringContent(error.ToString(Formatting.None), Encoding.UTF8, "application/json"),
            };
        }

        private static string StatusName(HttpStatusCode status, string reason)
        {
            switch (status)
            {
                case HttpStatusCode.BadRequest: return reason == "failedPrecondition" ? "FAILED_PRECONDITION" : "INVALID_ARGUMENT";
                case HttpStatusCode.Unauthorized: return "UNAUTHENTICATED";
                case HttpStatusCode.Forbidden: return "PERMISSION_DENIED";
                case HttpStatusCode.NotFound: return "NOT_FOUND";
                case HttpStatusCode.MethodNotAllowed: return "UNIMPLEMENTED";
                case (HttpStatusCode)429: return "RESOURCE_EXHAUSTED";
                case HttpStatusCode.ServiceUnavailable: return "UNAVAILABLE";
                default: return "INTERNAL";
            }
        }
    }
}
