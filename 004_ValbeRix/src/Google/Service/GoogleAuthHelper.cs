using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using GoogleSignIn;
using log4net;
using Newtonsoft.Json.Linq;

namespace ValbeRix.Google.Service
{
    /// <summary>
    /// Called after a sign-in with the e-mail of the account that was authorized and the
    /// initializer for it; returns true when the caller takes the account.
    /// </summary>
    public delegate bool DelegateUserCredentialAction(string newEmail, BaseClientService.Initializer initializer);

    /// <summary>
    /// Signs the configured Google account in (OAuth 2.0 for installed applications) and hands out
    /// the initializer every Google service of the program is built from.
    /// </summary>
    public static partial class GoogleAuthHelper
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleAuthHelper));

        public const string ApplicationName = "AldeMex";

        /// <summary>Built-in OAuth client of the program (Settings.GoogleOAuthUseDefault).</summary>
        internal const string DefaultClientId = "aldemex-desktop-client.apps.googleusercontent.com";
        internal const string DefaultClientSecret = "aldemex-desktop-client-secret";

        /// <summary>Folder of the data folder that keeps the tokens, one file per account.</summary>
        public const string TokenFolderName = "GoogleAuth";

        public const string CalendarScope = "https://www.googleapis.com/auth/calendar";
        public const string ContactsScope = "https://www.googleapis.com/auth/contacts";
        public const string TasksScope = "https://www.googleapis.com/auth/tasks";
        public const string DriveScope = "https://www.googleapis.com/auth/drive";

        /// <summary>
        /// Everything the program syncs, plus "openid email" so that the token names the account
        /// that was authorized.
        /// </summary>
        public static readonly string[] Scopes = { "openid", "email", CalendarScope, ContactsScope, TasksScope, DriveScope };

        /// <summary>Folder of the token store (in Settings.GetDataFolder()).</summary>
        public static string GetTokenFolder()
        {
            return Path.Combine(Settings.GetDataFolder(), TokenFolderName);
        }

        /// <summary>
        /// Signs in the account of <paramref name="settings"/> (GoogleUser) and returns the
        /// initializer for Google services. A token stored for the account is used (and refreshed
        /// when stale); without one the user signs in and the token is stored.
        /// </summary>
        /// <param name="setAuthState">Ask for the account anew and take the result over: the user
        /// signs in again (the stored token is replaced once that succeeds), and settings.GoogleUser
        /// becomes the account that was authorized when it differs. False: use the stored sign-in,
        /// leave the settings as they are.</param>
        /// <param name="verify">Check the sign-in with the token server right away (a refresh), so
        /// that a revoked sign-in is noticed now and signed in again; used by the credential checks
        /// of the wizard and the settings. False: the token is refreshed when a request needs it.</param>
        /// <param name="cancel">Ends the wait for the sign-in with OperationCanceledException.</param>
        /// <param name="threadHelper">Told about the waiting thread, so that its window can abort
        /// it; may be null.</param>
        /// <param name="callback">Called after the sign-in with the authorized account's e-mail and
        /// the initializer, on the calling thread, unless its control has been disposed meanwhile;
        /// may be null.</param>
        /// <param name="parent">Owner window of the sign-in; may be null.</param>
        public static BaseClientService.Initializer CreateServiceInitiator(Settings settings, bool setAuthState, bool verify,
            CancellationToken cancel, IThreadHelper threadHelper, KeyValuePair<Control, DelegateUserCredentialAction>? callback, Form parent)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");
            cancel.ThrowIfCancellationRequested();
            string user = settings.GoogleAccount;
            if (user.Length == 0)
                throw new InvalidOperationException("No Google account is set.");

            UserCredential credential;
            var thread = Thread.CurrentThread;
            if (threadHelper != null)
                threadHelper.AppendCurrentThread(thread);
            try
            {
                // Run off the caller's synchronization context (the GUI thread), wait cancellably.
                var task = Task.Run(() => AuthorizeAsync(settings, user, setAuthState, verify, cancel), cancel);
                Task.WaitAny(new Task[] { task }, cancel);
                credential = task.GetAwaiter().GetResult();
            }
            finally
            {
                if (threadHelper != null)
                    threadHelper.RemoveCurrentThread(thread);
            }

            string email = credential.UserId;
            if (setAuthState && string.Compare(settings.GoogleAccount, email, StringComparison.OrdinalIgnoreCase) != 0)
            {
                _log.InfoFormat("Google account {0} was signed in instead of {1}.", email, settings.GoogleUser);
                settings.GoogleUser = email;
            }

            var initializer = new BaseClientService.Initializer
            {
                HttpClientInitializer = credential,
                ApplicationName = ApplicationName,
            };

            if (callback.HasValue && callback.Value.Value != null)
            {
                var control = callback.Value.Key;
                if (control != null && control.IsDisposed)
                    _log.Debug("Sign-in callback skipped: its window is closed.");
                else if (!callback.Value.Value(email, initializer))
                    _log.InfoFormat("Google account {0} was not taken by the caller.", email);
            }
            return initializer;
        }

        private static async Task<UserCredential> AuthorizeAsync(Settings settings, string user, bool askAgain, bool verify, CancellationToken cancel)
        {
            var store = new FileDataStore(GetTokenFolder(), true);
            // Asking again signs in without the stored token; that one stays until the new
            // sign-in has succeeded.
            var flow = CreateFlow(settings, user, askAgain ? (IDataStore)new NullDataStore() : store);
            var app = new AuthorizationCodeInstalledApp(flow, GoogleSignInServer.CreateCodeReceiver());
            var credential = await app.AuthorizeAsync(user, cancel).ConfigureAwait(false);
            if (verify)
            {
                try
                {
                    await credential.RefreshTokenAsync(cancel).ConfigureAwait(false);
                }
                catch (TokenResponseException ex)
                {
                    // The flow has dropped the refused token; sign in again.
                    _log.InfoFormat("Stored Google sign-in of {0} refused ({1}), signing in again.", user, ex.Error != null ? ex.Error.Error : ex.Message);
                    credential = await app.AuthorizeAsync(user, cancel).ConfigureAwait(false);
                }
            }

            // The credential's user is the authorized account (its e-mail, lower case); the token
            // is kept under that account.
            string email = GetEmail(credential.Token) ?? user;
            if (!askAgain && email == user)
                return credential;
            await store.StoreAsync(email, credential.Token).ConfigureAwait(false);
            if (!askAgain)
                await store.DeleteAsync<TokenResponse>(user).ConfigureAwait(false);
            return new UserCredential(askAgain ? CreateFlow(settings, email, store) : flow, email, credential.Token);
        }

        private static GoogleAuthorizationCodeFlow CreateFlow(Settings settings, string user, IDataStore store)
        {
            var secrets = settings.GoogleOAuthUseDefault
                ? new ClientSecrets { ClientId = DefaultClientId, ClientSecret = DefaultClientSecret }
                : new ClientSecrets { ClientId = (settings.GoogleClientId ?? "").Trim(), ClientSecret = (settings.GoogleClientSecret ?? "").Trim() };
            return new GoogleAuthorizationCodeFlow(new GoogleAuthorizationCodeFlow.Initializer
            {
                ClientSecrets = secrets,
                Scopes = Scopes,
                DataStore = store,
                LoginHint = user,
                // Google's sign-in servers are reached through the sign-in stand-in (stubs/GoogleSignIn).
                HttpClientFactory = GoogleSignInServer.CreateHttpClientFactory(),
            });
        }

        /// <summary>The lower-case "email" claim of the token's id token; null without one.</summary>
        private static string GetEmail(TokenResponse token)
        {
            var parts = token == null || token.IdToken == null ? new string[0] : token.IdToken.Split('.');
            if (parts.Length < 2)
                return null;
            try
            {
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload += new string('=', (4 - payload.Length % 4) % 4);
                var email = (string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["email"];
                return string.IsNullOrEmpty(email) ? null : email.Trim().ToLowerInvariant();
            }
            catch (Exception ex)
            {
                _log.Warn("Google id token can't be read: " + ex.Message);
                return null;
            }
        }
    }
}
