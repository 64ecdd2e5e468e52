// Stands in for the browser part of Google's sign-in (the consent page on accounts.google.com and
// the redirect back to the program). No browser is opened: the sign-in of the account the request
// asks for (login_hint) is approved at once and an authorization code for it is returned.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Requests;
using Google.Apis.Auth.OAuth2.Responses;

namespace GoogleSignIn
{
    /// <summary>
    /// Code receiver that approves the asked-for account. Refuses like the consent page would when
    /// the request has no client id, no account or another response type than "code".
    /// </summary>
    internal sealed class ApprovingCodeReceiver : ICodeReceiver
    {
        /// <summary>Loopback address a desktop sign-in redirects to (nothing listens here).</summary>
        public string RedirectUri
        {
            get { return "http://127.0.0.1/authorize/"; }
        }

        public Task<AuthorizationCodeResponseUrl> ReceiveCodeAsync(AuthorizationCodeRequestUrl url, CancellationToken taskCancellationToken)
        {
            taskCancellationToken.ThrowIfCancellationRequested();
            var query = ParseQuery(url.Build().Query);
            var state = Get(query, "state");
            var account = Get(query, "login_hint").Trim().ToLowerInvariant();

            if (Get(query, "client_id").Length == 0)
                return Refuse("invalid_client", "The OAuth client was not found.", state);
            if (Get(query, "response_type") != "code")
                return Refuse("unsupported_response_type", "Only the code flow is supported.", state);
            int at = account.IndexOf('@');
            if (at <= 0 || at == account.Length - 1)
                return Refuse("access_denied", "No account was chosen for the sign-in.", state);

            var grant = new Grant
            {
                Email = account,
                ClientId = Get(query, "client_id"),
                Scope = Get(query, "scope"),
                RedirectUri = Get(query, "redirect_uri"),
                CodeChallenge = Get(query, "code_challenge").Length > 0 ? Get(query, "code_challenge") : null,
                CodeChallengeMethod = Get(query, "code_challenge_method").Length > 0 ? Get(query, "code_challenge_method") : null,
                Expires = Grant.Now + 600,
            };
            return Task.FromResult(new AuthorizationCodeResponseUrl { Code = grant.Encode(Grant.CodePrefix), State = state });
        }

        private static Task<AuthorizationCodeResponseUrl> Refuse(string error, string description, string state)
        {
            return Task.FromResult(new AuthorizationCodeResponseUrl { Error = error, ErrorDescription = description, State = state });
        }

        private static string Get(Dictionary<string, string> query, string name)
        {
            string value;
            return query.TryGetValue(name, out value) ? value : "";
        }

        internal static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var part in (query ?? "").TrimStart('?').Split('&'))
            {
                if (part.Length == 0)
                    continue;
                int eq = part.IndexOf('=');
                var name = Uri.UnescapeDataString((eq < 0 ? part : part.Substring(0, eq)).Replace('+', ' '));
                var value = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '));
                result[name] = value;
            }
            return result;
        }
    }
}
