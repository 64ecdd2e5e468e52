// Stand-in for the GData contacts client (Google.Contacts) and Google's contacts server: the
// contacts request of the "RequestSettings" API. Everything goes to the in-process server of the
// account of the settings' credential; data lives under $GOOGLE_DATA/<account>/contacts/.
using System;
using System.IO;
using Google.GData.Client;
using Google.GData.Contacts;

namespace Google.Contacts
{
    public class ContactsRequest : FeedRequest<ContactsService>
    {
        /// <summary>A request for the account of settings.Credential (its UserId is the e-mail).</summary>
        public ContactsRequest(RequestSettings settings) : base(settings)
        {
            Service = new ContactsService(settings.Application, settings);
        }

        /// <summary>The signed-in account's contacts (deleted ones left out).</summary>
        public Feed<Contact> GetContacts()
        {
            return Get<Contact>(new ContactsQuery(ContactsQuery.CreateContactsUri("default")));
        }

        /// <summary>The signed-in account's groups, system groups included.</summary>
        public Feed<Group> GetGroups()
        {
            return Get<Group>(new GroupsQuery(GroupsQuery.CreateGroupsUri("default")));
        }

        /// <summary>
        /// The contact's photo. The contact's PhotoEtag is sent as If-None-Match: when it is the
        /// current photo ETag the server answers 304 (GDataNotModifiedException). A contact without
        /// photo gives 404 (GDataRequestException).
        /// </summary>
        public Stream GetPhoto(Contact c)
        {
            if (c == null) throw new ArgumentNullException(nameof(c));
            if (c.PhotoUri == null)
                throw new ArgumentException("The contact has no photo link (it is not on the server).", nameof(c));
            return Service.OpenServer().Get(c.PhotoUri, DateTime.MinValue, c.PhotoEtag);
        }
    }
}
