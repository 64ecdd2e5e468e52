/*
 * Signs a user into Google by driving the web login form over HttpWebRequest, then makes Tasks
 * requests with the session cookies. GetTaskGroupsText follows the redirect chain from the Tasks
 * canvas page by hand to collect cookies, including GALX. It then posts the login form and follows
 * its redirects. If the final page asks for a second factor, it shows an SMS code dialog and posts
 * the code. GetTasksByJson sends request bodies with the same cookies, retrying timeouts and
 * replies that are not JavaScript. Every step shares the cookie container and the referer, and
 * cookies are saved after each successful response.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using log4net;

namespace ValbeRix.Tasks.APIv4 {
    internal class GoogleConnector {
		private readonly GoogleTasksApi _api;
		private readonly string _username;
		private readonly string _password;
		private readonly string _tskPassword;
		/// <summary>
		/// One cookie jar is shared by the login and task requests. It is loaded for the user at
		/// construction and saved after every successful response.
		/// </summary>
		private CookieContainer _cookie;
		private string _initUrl = "";
		/// <summary>
		/// Sent as the Referer of each request and set to the final URI of the last response, so
		/// each step follows on from the page before it.
		/// </summary>
		private string _referer = "";

		private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleConnector));

		internal GoogleConnector(GoogleTasksApi api, string username, string password, string tskPassword) {
			_api = api;
			_username = username;
			_password = password;
			_tskPassword = tskPassword;
			_cookie = CookieHandler.LoadCookies(_username);
		}

        /// <summary>
        /// Holds the headers and body of the last response in a login chain. RespHeaders stays null
        /// and RespBody stays empty until a response is read.
        /// </summary>
        internal class HttpResponse {
            public WebHeaderCollection RespHeaders = null;
            public string RespBody = "";
        }

        internal HttpResponse GetTaskGroupsText() {
            // _initUrl is kept in a field because both the login form and the SMS form send it as
            // the continue URL.
            _initUrl = "https://" + GoogleTasksApi.TasksHost + "/tasks/canvas";

            // The redirect walk has to come first, since it fills the cookie container with the
            // GALX cookie that GetLoginBody reads.
            GetLoginPage(_initUrl, 0, new StringBuilder());

            var uri = new Uri("https://accounts.google.com/ServiceLoginAuth");
            return SendLoginPost(uri.AbsoluteUri, GetLoginBody(uri), true, 0);
		}

        private void GetLoginPage(string url, int level, StringBuilder debugger) {
            // Redirect depth is capped at 15 hops; debugger collects every visited URL, one per
            // line, for the error message.
            if (level > 15)
                throw new AldemexException(String.Format(
                    "Can't get Google login page: too many attempts to login. Debug: \n{0}", debugger), "");
            debugger.Append((debugger.Length > 0 ? "\n" : "") + "\t" + url);

            var req = (HttpWebRequest) WebRequest.Create(new Uri(url));
            req.ProtocolVersion = HttpVersion.Version11;
            req.Method = "GET";
            // Redirects are followed by hand so that the cookies set on each hop are captured and
            // saved.
            req.AllowAutoRedirect = false;
            req.Referer = _referer;
            req.Headers.Add("DNT", "1");
            
            _api.SetProxy(new Uri(url).AbsoluteUri);
            BugFixCookieDomain(_cookie);
            req.CookieContainer = _cookie;
            req.UserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.1; Trident/6.0)";

            HttpWebResponse resp;
            WebHeaderCollection respHeaders;
            try {
                resp = (HttpWebResponse)req.GetResponse();
                if (resp.StatusCode != HttpStatusCode.OK && 
                    resp.StatusCode != HttpStatusCode.Found &&
                    resp.StatusCode != HttpStatusCode.MovedPermanently && 
                    resp.StatusCode != HttpStatusCode.MovedPermanently)
                    throw new WebException(String.Format("Response is not successful: {0}", resp.StatusCode));
                respHeaders = resp.Headers;
                _referer = resp.ResponseUri.AbsoluteUri;
                ProxyGoogleSettings.WasConnected();
            } catch (WebException ex) {
                // If ProxyGoogleSettings reports a changed connection, the error is swallowed and
                // the walk ends here without following any redirect.
                if (ProxyGoogleSettings.IsCiscoVpnChanged(null, true)) return;
                // Otherwise the error response's headers and body are logged at debug level and
                // the exception is rethrown.
                HttpWebResponse webResponse = ex.Response as HttpWebResponse;
                if (webResponse != null) {
                    string headers = "";
                    foreach (string header in webResponse.Headers.AllKeys) headers += "\t" + header + ": " + webResponse.Headers.Get(header) + "\r\n";
                    _log.DebugFormat("Headers: {0}", headers);
                }
                if (ex.Response != null) {
                    Stream responseStream = ex.Response.GetResponseStream();
                    if (responseStream != null) {
                        StreamReader sr = new StreamReader(responseStream);
                        string content = sr.ReadToEnd();
                        if (!string.IsNullOrEmpty(content))
                            _log.DebugFormat("Response: {0}", content);
                    }
                }
                throw;
            }
            CookieHandler.SaveCookies(_username, _cookie);
            resp.Close();
            // A Location header means another hop. The walk recurses with level + 1 until it gets
            // a response without one.
            var locations = respHeaders.GetValues("Location");
            if (locations != null && locations.Length > 0 && !String.IsNullOrEmpty(locations[0]))
                GetLoginPage(locations[0], level + 1, debugger);
        }

        private string GetLoginBody(Uri uri) {
            var cookiesColl = _cookie.GetCookies(uri);
            // GALX is read from the cookies for the ServiceLoginAuth URI; if the cookie is
            // missing, an empty value is sent.
            string galxCookie = GetCookie(cookiesColl, "GALX");
            // After encoding, %40 is turned back into @ in the email. The password is the tasks
            // password when one is set, otherwise the account password, otherwise empty.
            return String.Format("GALX={0}&continue={1}&followup={2}&service=goanna_mobile&_utf8=%E2%98%83&bgresponse=js_disabled&pstMsg=0&dnConn=&checkConnection=&checkedDomains=&Email={3}&Passwd={4}&signIn={5}&PersistentCookie=yes&rmShown=1",
                              StringUtils.UrlEncode(galxCookie, true),
                              StringUtils.UrlEncode(_initUrl, true),
                              StringUtils.UrlEncode(_initUrl, true),
                              StringUtils.UrlEncode(_username, true).Replace("%40", "@"),
                              StringUtils.UrlEncode(String.IsNullOrEmpty(_tskPassword) ? (_password ?? string.Empty) : _tskPassword, true),
                              StringUtils.UrlEncode("Sign in", true)
                );
        }

        /// <summary>
        /// Sends one request of the login chain and follows Location headers recursively, up to 15
        /// hops. Recursive calls pass sendPost as false, so only the first request can be a POST
        /// and the redirect targets are fetched with GET.
        /// </summary>
        private HttpResponse SendLoginPost(string reqUrl, string reqBody, bool sendPost, int level) {
            if (level > 15) throw new AldemexException("Can't send login post to get Google tasks: too many attempts to login.", "");
            Uri uri = new Uri(reqUrl);
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);

            req.ProtocolVersion = HttpVersion.Version11;
            req.AllowAutoRedirect = false;
            req.Referer = _referer;
            req.Headers.Add("DNT", "1");

            _api.SetProxy(uri.AbsoluteUri);
            BugFixCookieDomain(_cookie);
            req.CookieContainer = _cookie;
            req.Accept = "text/html, application/xhtml+xml, */*";
            req.Headers.Add("Accept-Language", "en");
            req.Headers.Add("Accept-Encoding", "gzip, deflate");
            req.Headers.Add("Cache-Control", "no-cache");
            req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            // Without a body the request stays a GET, which is the HttpWebRequest default.
            if (sendPost && !String.IsNullOrEmpty(reqBody)) {
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                byte[] loginPostBytes = Encoding.UTF8.GetBytes(reqBody);
                Stream loginPostStream = req.GetRequestStream();
                loginPostStream.Write(loginPostBytes, 0, loginPostBytes.Length);
                loginPostStream.Close();
            }

            HttpResponse response = new HttpResponse();
            HttpWebResponse httpResponse;
            try {
                httpResponse = (HttpWebResponse)req.GetResponse();
                if (httpResponse.StatusCode != HttpStatusCode.OK && 
                    httpResponse.StatusCode != HttpStatusCode.Found &&
                    httpResponse.StatusCode != HttpStatusCode.MovedPermanently &&
                    httpResponse.StatusCode != HttpStatusCode.MovedPermanently)
                    throw new WebException(String.Format("Response is not successful: {0}", httpResponse.StatusCode));

                response.RespHeaders = httpResponse.Headers;
                _referer = httpResponse.ResponseUri.AbsoluteUri;
                Stream respStream = httpResponse.GetResponseStream();
                if (respStream != null) {
                    StreamReader respReader = new StreamReader(respStream);
                    response.RespBody = respReader.ReadToEnd();
                }
            } catch (WebException ex) {
                HttpWebResponse webResponse = ex.Response as HttpWebResponse;
                if (webResponse != null) {
                    string headers = "";
                    foreach (string header in webResponse.Headers.AllKeys) headers += "\t" + header + ": " + webResponse.Headers.Get(header) + "\r\n";
                    _log.DebugFormat("Headers: {0}", headers);
                }
                if (ex.Response != null) {
                    Stream responseStream = ex.Response.GetResponseStream();
                    if (responseStream != null) {
                        StreamReader sr = new StreamReader(responseStream);
                        string content = sr.ReadToEnd();
                        if (!string.IsNullOrEmpty(content))
                            _log.DebugFormat("Response: {0}", content);
                    }
                }
                throw;
            }
            CookieHandler.SaveCookies(_username, _cookie);
            httpResponse.Close();

            // A redirect returns whatever the final hop returns; only the last page, the one with
            // no Location, is checked for an SMS challenge.
            var locations = response.RespHeaders.GetValues("Location");
            if (locations != null && locations.Length > 0 && !String.IsNullOrEmpty(locations[0]))
                return SendLoginPost(locations[0], reqBody, false, level + 1);
            else {
                response = ProcessSmsIfRequired(response);
                return response;
            }
        }

        private HttpResponse ProcessSmsIfRequired(HttpResponse httpResponse) {
            // A page that contains a secTok form item is treated as a second-factor challenge;
            // without one, the response is returned unchanged.
            if (httpResponse == null) return httpResponse;
            HtmlParser htmlParser = new HtmlParser(httpResponse.RespBody);
            string secTok = htmlParser.GetItemValue("secTok");
            if (secTok == null) return httpResponse;

            // The dialog shows the error text extracted from the page; cancelling it throws, so
            // the login fails.
            var askSmsForm = new AldeMex.Forms.AskSmsForm(GoogleTasksApi.ExtractErrorFromHtml(httpResponse.RespBody)) {
                StartPosition = FormStartPosition.CenterScreen
            };
            DialogResult showResult = askSmsForm.ShowDialog();
            if (showResult != DialogResult.OK) throw new Exception("SMS code is not entered.");
            string usrSms = askSmsForm.GetUserSms();
            // The SMS form sends back timeStmp and secTok from the challenge page; a missing
            // timeStmp is sent as empty.
            string data = String.Format("continue={0}&service=goanna_mobile&checkedDomains=&checkConnection=&pstMsg=1&timeStmp={1}&secTok={2}&smsToken=&smsUserPin={3}&smsVerifyPin=Verify&PersistentOptionSelection=1",
                StringUtils.UrlEncode(_initUrl, true),
                StringUtils.UrlEncode(htmlParser.GetItemValue("timeStmp") ?? "", false),
                StringUtils.UrlEncode(secTok, false),
                StringUtils.UrlEncode(usrSms, false)
            );
            // The verification post starts a new chain at level 0. Its redirects get their own
            // 15-hop allowance, and its final page is checked for a challenge again.
            return SendLoginPost("https://accounts.google.com/SecondFactor", data, true, 0);
        }

		/// <summary>
		/// Matches the name without regard to case and returns the first match's value, or an empty
		/// string when none matches.
		/// </summary>
		private static string GetCookie(CookieCollection cookiesColl, string cookieName) {
			foreach (Cookie cookie in cookiesColl) {
				if (String.Compare(cookie.Name, cookieName, true) == 0) return cookie.Value;
			}
			return "";
		}

        private static void BugFixCookieDomain(CookieContainer cookieContainer) {
        }

        /// <summary>
        /// Sends reqJsonText as a form POST, or as a GET when it is empty, and returns the response
        /// body. Each URL gets up to 10 attempts: a timeout, or a 200 reply whose content type
        /// lacks application/x-javascript, waits one second and tries again. Other web errors are
        /// logged and rethrown. A redirect recurses on its target with level + 1, which gets a
        /// fresh 10 attempts, up to 15 levels deep.
        /// </summary>
        internal string GetTasksByJson(string url, string reqJsonText, int level) {
			if (level > 15) throw new AldemexException("Can't get tasks by JSON: too many attempts to login.", "");
			// The body bytes are computed once, so every retry sends the same content.
			byte[] postBytes = string.IsNullOrEmpty(reqJsonText) ? new byte[0] : Encoding.UTF8.GetBytes(reqJsonText);
			Uri uri = new Uri(url);

			string responseStr = null;
			Exception lastEx = null;
			const int MaxAttempts = 10;
			for (int i = 0; i < MaxAttempts; i++) {
				HttpWebRequest req = (HttpWebRequest) WebRequest.Create(uri);
				req.ProtocolVersion = HttpVersion.Version11;
				req.AllowAutoRedirect = false;
				req.Referer = _referer;
				req.Headers.Add("DNT", "1");
				req.Headers.Add("AT", "1");
				
				BugFixCookieDomain(_cookie);
				req.CookieContainer = _cookie;
				req.Accept = "text/html, application/xhtml+xml, */*";
				req.Headers.Add("Accept-Language", "en");
				req.Headers.Add("Accept-Encoding", "gzip, deflate");
				req.Headers.Add("Cache-Control", "no-cache");
				req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

				if (postBytes.Length != 0) {
					req.Method = "POST";
					req.ContentType = "application/x-www-form-urlencoded";
					Stream postStream = req.GetRequestStream();
					postStream.Write(postBytes, 0, postBytes.Length);
					postStream.Close();
				}

				HttpWebResponse response;
				WebHeaderCollection respHeaders;
				try {
					response = (HttpWebResponse)req.GetResponse();
					if (response.StatusCode != HttpStatusCode.OK && 
					    response.StatusCode != HttpStatusCode.Found &&
					    response.StatusCode != HttpStatusCode.MovedPermanently &&
					    response.StatusCode != HttpStatusCode.MovedPermanently)
						throw new WebException(String.Format("Response is not successful: {0}", response.StatusCode));
					string contentType = response.Headers.Get("content-type");
					// A non-redirect reply that is not JavaScript is taken as a failed attempt, for
					// example an HTML login page, and is retried after a second.
					if (response.StatusCode == HttpStatusCode.OK &&
					    (string.IsNullOrEmpty(contentType) || !contentType.Contains("application/x-javascript"))) {
						lastEx = new AldemexException(String.Format("Unexpected Content-Type: {0}", contentType), "");
						response.Close();
						System.Threading.Thread.Sleep(1000);
						continue;
					}
					// A good reply clears any error left by an earlier attempt, so that error is
					// not thrown after the loop.
					lastEx = null;
					respHeaders = response.Headers;
					_referer = response.ResponseUri.AbsoluteUri;

					Stream respStream = response.GetResponseStream();
					if (respStream != null) {
						StreamReader respReader = new StreamReader(respStream);
						responseStr = respReader.ReadToEnd();
					}
				} catch (WebException ex) {
					// Timeouts are retried the same way as bad content types, and lastEx keeps the
					// error to throw if every attempt fails.
					if (ex.Status == WebExceptionStatus.Timeout) {
						lastEx = ex;
						System.Threading.Thread.Sleep(1000);
						continue;
					}
					HttpWebResponse webResponse = ex.Response as HttpWebResponse;
					if (webResponse != null) {
						string headers = "";
						foreach (string header in webResponse.Headers.AllKeys) headers += "\t" + header + ": " + webResponse.Headers.Get(header) + "\r\n";
						_log.DebugFormat("SentUri: {0}, Data: {1}, attempt: {2}, RespHeaders: {3}", url, reqJsonText, i, headers);
					}
					if (ex.Response != null) {
						Stream responseStream = ex.Response.GetResponseStream();
						if (responseStream != null) {
							StreamReader sr = new StreamReader(responseStream);
							string content = sr.ReadToEnd();
							if (!string.IsNullOrEmpty(content))
								_log.DebugFormat("Response: {0}", content);
						}
					}
					throw;
				}
				CookieHandler.SaveCookies(_username, _cookie);
				response.Close();

				// The content-type check applies only to 200 replies, so redirects reach this
				// point. They are followed by recursion, and its result is returned directly.
				var locations = respHeaders.GetValues("Location");
                if (locations != null && locations.Length > 0 && !String.IsNullOrEmpty(locations[0]))
                    return GetTasksByJson(locations[0], reqJsonText, level + 1);
				// A good reply without a redirect ends the loop at once.
				break;
			}
			// After 10 failed attempts the last error is thrown; for example, ten timeouts throw
			// the tenth WebException. responseStr stays null if a good reply had no response
			// stream.
			if (lastEx != null) throw lastEx;
			return responseStr;
		}
	}
}
