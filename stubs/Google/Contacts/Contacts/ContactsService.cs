// Stand-in for the GData contacts client (Google.GData.Contacts) and Google's contacts server: the
// contacts service. Instead of Google it talks to the in-process server of the account named by the
// request settings' credential (UserId = the account e-mail).
using Google.GData.Client;
using Google.GData.Contacts.StandIn;

namespace Google.GData.Contacts
{
    public class ContactsService : Service
    {
        private readonly RequestSettings _settings;

        internal ContactsService(string applicationName, RequestSettings settings) : base(applicationName)
        {
            _settings = settings;
        }

        internal override ContactsServer OpenServer()
        {
            var credential = _settings == null ? null : _settings.Credential;
            if (credential == null || string.IsNullOrEmpty(credential.UserId))
                throw new InvalidCredentialsException("Invalid credentials: no signed-in account.");
            var token = credential.Token;
            if (token == null || (string.IsNullOrEmpty(token.AccessToken) && string.IsNullOrEmpty(token.RefreshToken)))
                throw new InvalidCredentialsException("Invalid credentials: the account " + credential.UserId + " has no token.");
            // Opened for each call, so GOOGLE_DATA is read at each use.
            return new ContactsServer(credential.UserId);
        }
    }
}
