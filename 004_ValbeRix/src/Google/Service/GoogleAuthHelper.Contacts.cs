using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Contacts;
using Google.GData.Client;

namespace ValbeRix.Google.Service
{
    /// <summary>
    /// The contacts client of the signed-in account.
    /// </summary>
    public static partial class GoogleAuthHelper
    {
        /// <summary>
        /// A GData contacts request for the account signed in by CreateServiceInitiator; its feeds
        /// follow their next pages by themselves.
        /// </summary>
        public static ContactsRequest GetContactsRequest(Settings settings, BaseClientService.Initializer initializer)
        {
            string applicationName = string.IsNullOrEmpty(initializer.ApplicationName) ? ApplicationName : initializer.ApplicationName;
            return new ContactsRequest(new RequestSettings(applicationName, initializer.HttpClientInitializer as UserCredential) { AutoPaging = true });
        }
    }
}
