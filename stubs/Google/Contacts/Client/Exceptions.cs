// Stand-in for the GData contacts client (Google.GData.Client) and Google's contacts server: the
// exceptions a request throws. A GDataRequestException carries, like the real one, the server's
// answer as a System.Net.HttpWebResponse (StatusCode, headers, body) and its body as ResponseString.
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Text;

namespace Google.GData.Client
{
    public class LoggedException : Exception
    {
        public LoggedException()
        {
        }

        public LoggedException(string msg) : base(msg)
        {
        }

        public LoggedException(string msg, Exception innerException) : base(msg, innerException)
        {
        }
    }

    /// <summary>A request the server refused: Response is the HTTP answer (an HttpWebResponse).</summary>
    public class GDataRequestException : LoggedException
    {
        private readonly WebResponse _response;
        private string _responseString;

        public GDataRequestException()
        {
        }

        public GDataRequestException(string msg) : base(msg)
        {
        }

        public GDataRequestException(string msg, Exception innerException) : base(msg, innerException)
        {
        }

        public GDataRequestException(string msg, WebResponse response) : base(msg)
        {
            _response = response;
        }

        /// <summary>The server's answer; an HttpWebResponse whose StatusCode is the HTTP status.</summary>
        public WebResponse Response
        {
            get { return _response; }
        }

        /// <summary>The body of the server's answer.</summary>
        public string ResponseString
        {
            get
            {
                if (_responseString == null && _response != null)
                {
                    using (var reader = new StreamReader(_response.GetResponseStream(), Encoding.UTF8))
                        _responseString = reader.ReadToEnd();
                }
                return _responseString;
            }
        }

        /// <summary>HTTP status of the refusal (0 when there is no response).</summary>
        internal int StatusCode
        {
            get
            {
                var http = _response as HttpWebResponse;
                return http == null ? 0 : (int)http.StatusCode;
            }
        }

        /// <summary>Short reason, as the server put it in a batch status.</summary>
        internal string Reason { get; private set; }

        internal static GDataRequestException Create(int code, string reason, Uri target)
        {
            var response = StandInHttpWebResponse.Create(code, reason, target);
            string msg = string.Format("Execution of request failed: {0} ({1} {2}: {3})",
                target == null ? "" : target.AbsoluteUri, code, StandInHttpWebResponse.Describe(code), reason);
            GDataRequestException ex = code == 304
                ? new GDataNotModifiedException(msg, response)
                : new GDataRequestException(msg, response);
            ex.Reason = reason;
            return ex;
        }
    }

    /// <summary>304: the resource did not change since If-Modified-Since / If-None-Match.</summary>
    public class GDataNotModifiedException : GDataRequestException
    {
        public GDataNotModifiedException(string msg, WebResponse response) : base(msg, response)
        {
        }
    }

    public class AuthenticationException : LoggedException
    {
        public AuthenticationException()
        {
        }

        public AuthenticationException(string msg) : base(msg)
        {
        }

        public AuthenticationException(string msg, Exception innerException) : base(msg, innerException)
        {
        }
    }

    /// <summary>Thrown by a request whose settings hold no usable credential.</summary>
    public class InvalidCredentialsException : AuthenticationException
    {
        public InvalidCredentialsException()
        {
        }

        public InvalidCredentialsException(string msg) : base(msg)
        {
        }

        public InvalidCredentialsException(string msg, Exception innerException) : base(msg, innerException)
        {
        }
    }

    /// <summary>
    /// The HTTP answer of the in-process server. HttpWebResponse has no usable constructor, so the
    /// object is made without one (FormatterServices) and every member the callers read is
    /// overridden.
    /// </summary>
    internal sealed class StandInHttpWebResponse : HttpWebResponse
    {
        private int _code;
        private string _body;
        private Uri _uri;
        private WebHeaderCollection _headers;

#pragma warning disable 618
        // Never run: instances come from Create.
        private StandInHttpWebResponse() : base(null, default(StreamingContext))
        {
        }
#pragma warning restore 618

        internal static StandInHttpWebResponse Create(int code, string body, Uri uri)
        {
            var r = (StandInHttpWebResponse)FormatterServices.GetUninitializedObject(typeof(StandInHttpWebResponse));
            r._code = code;
            r._body = body ?? "";
            r._uri = uri;
            r._headers = new WebHeaderCollection();
            r._headers["Content-Type"] = "text/plain; charset=UTF-8";
            r._headers["Content-Length"] = Encoding.UTF8.GetByteCount(r._body).ToString();
            return r;
        }

        internal static string Describe(int code)
        {
            switch (code)
            {
                case 200: return "OK";
                case 201: return "Created";
                case 304: return "Not Modified";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 409: return "Conflict";
                case 412: return "Precondition Failed";
                case 413: return "Request Entity Too Large";
                case 503: return "Service Unavailable";
                default: return ((HttpStatusCode)code).ToString();
            }
        }

        public override HttpStatusCode StatusCode { get { return (HttpStatusCode)_code; } }
        public override string StatusDescription { get { return Describe(_code); } }
        public override WebHeaderCollection Headers { get { return _headers; } }
        public override string ContentType { get { return _headers["Content-Type"]; } }
        public override long ContentLength { get { return Encoding.UTF8.GetByteCount(_body); } }
        public override Uri ResponseUri { get { return _uri; } }
        public override string Method { get { return "GET"; } }
        public override CookieCollection Cookies { get { return new CookieCollection(); } set { } }

        public override Stream GetResponseStream()
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(_body), false);
        }

        public override void Close()
        {
        }

        protected override void Dispose(bool disposing)
        {
        }

        public override string ToString()
        {
            return string.Format("{0} {1}: {2}", _code, Describe(_code), _body);
        }
    }
}
