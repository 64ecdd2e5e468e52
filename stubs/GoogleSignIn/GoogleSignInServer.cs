// Stands in for Google's sign-in servers: the consent page the browser would show
// (accounts.google.com) and the OAuth 2.0 token endpoint (oauth2.googleapis.com/token). Nothing
// here reaches a browser or the network. The program's own sign-in code (GoogleAuthHelper with the
// served Google.Apis.Auth flow) takes from here only the code receiver and the HTTP client factory.
using System;
using System.Security.Cryptography;
using System.Text;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Http;
using Newtonsoft.Json;

namespace GoogleSignIn
{
    /// <summary>
    /// The parts of a sign-in that would reach Google: the code receiver (browser sign-in) and the
    /// HTTP clients the flow talks to the token server with.
    /// </summary>
    public static class GoogleSignInServer
    {
        /// <summary>
        /// Receives the authorization code as the browser sign-in would; it approves the account
        /// the request asks for (its login_hint).
        /// </summary>
        public static ICodeReceiver CreateCodeReceiver()
        {
            return new ApprovingCodeReceiver();
        }

        /// <summary>HTTP clients whose requests are answered by the in-process token server.</summary>
        public static HttpClientFactory CreateHttpClientFactory()
        {
            return new TokenServerHttpClientFactory();
        }
    }

    /// <summary>
    /// What an authorization code, refresh token or access token stands for. The tokens carry it
    /// themselves (base64url JSON after a prefix), so they stay valid across processes.
    /// </summary>
    internal sealed class Grant
    {
        [JsonProperty("email")] public string Email;
        [JsonProperty("client_id")] public string ClientId;
        [JsonProperty("scope")] public string Scope;
        [JsonProperty("redirect_uri", NullValueHandling = NullValueHandling.Ignore)] public string RedirectUri;
        [JsonProperty("code_challenge", NullValueHandling = NullValueHandling.Ignore)] public string CodeChallenge;
        [JsonProperty("code_challenge_method", NullValueHandling = NullValueHandling.Ignore)] public string CodeChallengeMethod;
        /// <summary>Unix seconds; 0 = does not expire.</summary>
        [JsonProperty("exp")] public long Expires;
        [JsonProperty("nonce")] public string Nonce = RandomText(12);

        public const string CodePrefix = "4/";
        public const string RefreshPrefix = "1//";
        public const string AccessPrefix = "ya29.";

        public string Encode(string prefix)
        {
            return prefix + Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this)));
        }

        /// <summary>The grant of a token with the given prefix; null when it is not one.</summary>
        public static Grant Decode(string token, string prefix)
        {
            if (string.IsNullOrEmpty(token) || !token.StartsWith(prefix, StringComparison.Ordinal))
                return null;
            try
            {
                var grant = JsonConvert.DeserializeObject<Grant>(Encoding.UTF8.GetString(FromBase64Url(token.Substring(prefix.Length))));
                return grant != null && !string.IsNullOrEmpty(grant.Email) ? grant : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool IsExpired
        {
            get { return Expires != 0 && Expires < Now; }
        }

        public static long Now
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        public static string Base64Url(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static byte[] FromBase64Url(string text)
        {
            text = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(text + new string('=', (4 - text.Length % 4) % 4));
        }

        public static string RandomText(int bytes)
        {
            var data = new byte[bytes];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(data);
            return Base64Url(data);
        }

        /// <summary>Stable numeric account id ("sub") for an e-mail.</summary>
        public static string Subject(string email)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(email));
                return "1" + (BitConverter.ToUInt64(hash, 0) % 10000000000000000000UL).ToString("D19");
            }
        }
    }
}
