// Stands in for Google's OAuth 2.0 token server (oauth2.googleapis.com/token and /revoke). The
// flow's HTTP requests are answered in-process: an authorization code from ApprovingCodeReceiver
// is exchanged for an access token, a refresh token and an id token naming the account; a refresh
// token gives a new access token. No network is used.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GoogleSignIn
{
    /// <summary>The core's HTTP client factory with the token server as innermost handler.</summary>
    internal sealed class TokenServerHttpClientFactory : HttpClientFactory
    {
        protected override HttpMessageHandler CreateHandler(CreateHttpClientArgs args)
        {
            return new TokenServerHandler();
        }
    }

    /// <summary>Answers token and revoke requests like Google's token server.</summary>
    internal sealed class TokenServerHandler : HttpMessageHandler
    {
        /// <summary>Lifetime of an access token, in seconds.</summary>
        internal const int AccessTokenLifetime = 3599;

        /// <summary>Authorization codes already exchanged in this process (a code is good once).</summary>
        private static readonly HashSet<string> UsedCodes = new HashSet<string>();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var path = request.RequestUri.AbsolutePath.TrimEnd('/');
            if (path.EndsWith("/token", StringComparison.Ordinal) && request.Method == HttpMethod.Post)
            {
                var body = request.Content == null ? "" : await request.Content.ReadAsStringAsync().ConfigureAwait(false);
                return Token(ApprovingCodeReceiver.ParseQuery(body));
            }
            // Revocation is only acknowledged, on any method: unlike Google, which invalidates the
            // token, nothing is recorded here, so a revoked refresh token still decodes and is
            // exchanged in the refresh_token case of Token.
            if (path.EndsWith("/revoke", StringComparison.Ordinal))
                return Reply(HttpStatusCode.OK, new JObject());
            return Error(HttpStatusCode.NotFound, "not_found", "Unknown address " + request.RequestUri.AbsolutePath);
        }

        private static HttpResponseMessage Token(Dictionary<string, string> form)
        {
            var clientId = Get(form, "client_id");
            if (clientId.Length == 0)
                return Error(HttpStatusCode.Unauthorized, "invalid_client", "The OAuth client was not found.");
            // Only checks that some client secret is present: any non-empty secret is accepted
            // here, unlike Google's token server, which rejects a secret that does not match the
            // client.
            if (Get(form, "client_secret").Length == 0)
                return Error(HttpStatusCode.Unauthorized, "invalid_client", "Unauthorized");

            switch (Get(form, "grant_type"))
            {
                case "authorization_code":
                    return ExchangeCode(form, clientId);
                case "refresh_token":
                    var refresh = Grant.Decode(Get(form, "refresh_token"), Grant.RefreshPrefix);
                    if (refresh == null)
                        return Error(HttpStatusCode.BadRequest, "invalid_grant", "Bad Request");
                    if (refresh.ClientId != clientId)
                        return Error(HttpStatusCode.BadRequest, "unauthorized_client", "Unauthorized");
                    return Reply(HttpStatusCode.OK, Tokens(refresh, false));
                default:
                    return Error(HttpStatusCode.BadRequest, "unsupported_grant_type", "Invalid grant_type: " + Get(form, "grant_type"));
            }
        }

        private static HttpResponseMessage ExchangeCode(Dictionary<string, string> form, string clientId)
        {
            var code = Get(form, "code");
            var grant = Grant.Decode(code, Grant.CodePrefix);
            if (grant == null)
                return Error(HttpStatusCode.BadRequest, "invalid_grant", "Malformed auth code.");
            if (grant.IsExpired)
                return Error(HttpStatusCode.BadRequest, "invalid_grant", "Bad Request");
            if (grant.ClientId != clientId)
                return Error(HttpStatusCode.BadRequest, "invalid_grant", "Unauthorized");
            if ((grant.RedirectUri ?? "") != Get(form, "redirect_uri"))
                return Error(HttpStatusCode.BadRequest, "redirect_uri_mismatch", "Bad Request");
            if (grant.CodeChallenge != null)
            {
                var verifier = Get(form, "code_verifier");
                if (verifier.Length == 0)
                    return Error(HttpStatusCode.BadRequest, "invalid_grant", "Missing code verifier.");
                if (Challenge(verifier, grant.CodeChallengeMethod) != grant.CodeChallenge)
                    return Error(HttpStatusCode.BadRequest, "invalid_grant", "Invalid code verifier.");
            }
            lock (UsedCodes)
            {
                if (!UsedCodes.Add(code))
                    return Error(HttpStatusCode.BadRequest, "invalid_grant", "Bad Request");
            }
            return Reply(HttpStatusCode.OK, Tokens(grant, true));
        }

        /// <summary>Token response for the grant's account; with a refresh token after a code exchange.</summary>
        private static JObject Tokens(Grant grant, bool withRefreshToken)
        {
            var now = Grant.Now;
            var access = new Grant { Email = grant.Email, ClientId = grant.ClientId, Scope = grant.Scope, Expires = now + AccessTokenLifetime };
            var result = new JObject
            {
                ["access_token"] = access.Encode(Grant.AccessPrefix),
                ["expires_in"] = AccessTokenLifetime,
                ["scope"] = grant.Scope ?? "",
                ["token_type"] = "Bearer",
                ["id_token"] = IdToken(grant, now),
            };
            if (withRefreshToken)
                result["refresh_token"] = new Grant { Email = grant.Email, ClientId = grant.ClientId, Scope = grant.Scope }.Encode(Grant.RefreshPrefix);
            return result;
        }

        /// <summary>An unsecured JWT (RFC 7519 6) with the account's e-mail, as an OpenID id token.</summary>
        private static string IdToken(Grant grant, long now)
        {
            // Unlike Google, which signs id tokens with RS256, this stub emits an unsigned token
            // with alg none and an empty third part, so it carries no signature to verify.
            var header = new JObject { ["alg"] = "none", ["typ"] = "JWT" };
            var payload = new JObject
            {
                ["iss"] = "https://accounts.google.com",
                ["azp"] = grant.ClientId,
                ["aud"] = grant.ClientId,
                ["sub"] = Grant.Subject(grant.Email),
                ["email"] = grant.Email,
                ["email_verified"] = true,
                ["iat"] = now,
                ["exp"] = now + AccessTokenLifetime,
            };
            return Part(header) + "." + Part(payload) + ".";
        }

        private static string Part(JObject json)
        {
            return Grant.Base64Url(Encoding.UTF8.GetBytes(json.ToString(Formatting.None)));
        }

        private static string Challenge(string verifier, string method)
        {
            if (method != "S256")
                return verifier;
            using (var sha = SHA256.Create())
                return Grant.Base64Url(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier)));
        }

        private static string Get(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value : "";
        }

        private static HttpResponseMessage Error(HttpStatusCode status, string error, string description)
        {
            return Reply(status, new JObject { ["error"] = error, ["error_description"] = description });
        }

        private static HttpResponseMessage Reply(HttpStatusCode status, JObject json)
        {
            return new HttpResponseMessage(status)
            {
                Content = new StringContent(json.ToString(Formatting.None), Encoding.UTF8, "application/json"),
            };
        }
    }
}
