// Stand-in for the Google People API v1 client library (Google.Apis.PeopleService.v1) and servers:
// the service and its resources, built like the generated client on the served Google.Apis core.
// Every request is a ClientServiceRequest that goes through the core's HTTP pipeline (credential,
// back-off, error parsing into GoogleApiException); the pipeline ends in the in-process People
// server (PeopleServer.cs) instead of the network. Only the methods the restorer calls, plus
// people.get, people.createContact and people.deleteContact, are offered.
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.PeopleService.v1
{
    /// <summary>The PeopleService service.</summary>
    public class PeopleServiceService : BaseClientService
    {
        /// <summary>The API version.</summary>
        public const string Version = "v1";

        /// <summary>The discovery version used to generate this service.</summary>
        public static DiscoveryVersion DiscoveryVersionUsed = DiscoveryVersion.Version_1_0;

        static PeopleServiceService()
        {
            // Photo URLs handed out by the server are answered in-process for plain WebRequest /
            // WebClient downloads too (the restorer fetches photo URLs with WebClient).
            PhotoWebRequest.Register();
        }

        public PeopleServiceService() : this(new Initializer()) { }

        /// <summary>
        /// Creates the service. The initializer is copied, not changed; its HttpClientInitializer
        /// (the user's credential) is applied to the service's HTTP client as usual, and the account
        /// whose data is served is the credential's user id.
        /// </summary>
        public PeopleServiceService(Initializer initializer) : base(GoogleStandIns.InProcessServerFactory.Attach(initializer,
            user => new PeopleHttpHandler(GoogleStandIns.GoogleData.AccountFolderName(user))))
        {
            People = new PeopleResource(this);
        }

        public override IList<string> Features => new string[0];

        public override string Name => "people";

        public override string BaseUri => GetEffectiveUri(BaseUriOverride, "https://people.googleapis.com/");

        public override string BasePath => "";

        public override string BatchUri => "https://people.googleapis.com/batch";

        public override string BatchPath => "batch";

        /// <summary>OAuth 2.0 scopes of the People API.</summary>
        public class Scope
        {
            /// <summary>See, edit, download, and permanently delete your contacts.</summary>
            public static string Contacts = "https://www.googleapis.com/auth/contacts";

            /// <summary>See and download your contacts.</summary>
            public static string ContactsReadonly = "https://www.googleapis.com/auth/contacts.readonly";

            /// <summary>See, edit, download, and permanently delete your "Other contacts".</summary>
            public static string ContactsOtherReadonly = "https://www.googleapis.com/auth/contacts.other.readonly";

            /// <summary>See your primary Google Account email address.</summary>
            public static string UserinfoEmail = "https://www.googleapis.com/auth/userinfo.email";

            /// <summary>See your personal info, including any personal info you've made publicly available.</summary>
            public static string UserinfoProfile = "https://www.googleapis.com/auth/userinfo.profile";
        }

        /// <summary>OAuth 2.0 scopes of the People API, as constants.</summary>
        public static class ScopeConstants
        {
            public const string Contacts = "https://www.googleapis.com/auth/contacts";
            public const string ContactsReadonly = "https://www.googleapis.com/auth/contacts.readonly";
            public const string ContactsOtherReadonly = "https://www.googleapis.com/auth/contacts.other.readonly";
            public const string UserinfoEmail = "https://www.googleapis.com/auth/userinfo.email";
            public const string UserinfoProfile = "https://www.googleapis.com/auth/userinfo.profile";
        }

        /// <summary>The "people" collection of methods.</summary>
        public virtual PeopleResource People { get; }
    }

    /// <summary>Base of every People request.</summary>
    public abstract class PeopleServiceBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        protected PeopleServiceBaseServiceRequest(IClientService service) : base(service) { }

        /// <summary>Declares one request parameter, as the generated InitParameters do.</summary>
        protected void AddParameter(string name, string parameterType, bool isRequired, string pattern = null)
        {
            RequestParameters.Add(name, GoogleStandIns.Rest.DeclareParameter(name, parameterType, isRequired, pattern));
        }
    }

    /// <summary>The "people" collection of methods.</summary>
    public class PeopleResource
    {
        private const string Resource = "people";

        private readonly IClientService service;

        public PeopleResource(IClientService service)
        {
            this.service = service;
            Connections = new ConnectionsResource(service);
        }

        /// <summary>The "connections" collection of methods.</summary>
        public virtual ConnectionsResource Connections { get; }

        /// <summary>The "connections" collection of methods.</summary>
        public class ConnectionsResource
        {
            private const string Resource = "connections";

            private readonly IClientService service;

            public ConnectionsResource(IClientService service)
            {
                this.service = service;
            }

            /// <summary>
            /// Provides a list of the authenticated user's contacts. resourceName must be "people/me";
            /// personFields is required.
            /// </summary>
            public virtual ListRequest List(string resourceName) => new ListRequest(service, resourceName);

            /// <summary>Provides a list of the authenticated user's contacts.</summary>
            public class ListRequest : PeopleServiceBaseServiceRequest<Data.ListConnectionsResponse>
            {
                public ListRequest(IClientService service, string resourceName) : base(service)
                {
                    ResourceName = resourceName;
                    InitParameters();
                }

                /// <summary>Required. The resource name to return connections for. Only "people/me" is valid.</summary>
                [RequestParameter("resourceName", RequestParameterType.Path)]
                public virtual string ResourceName { get; private set; }

                /// <summary>Optional. The number of connections on one page (1-1000, default 100).</summary>
                [RequestParameter("pageSize", RequestParameterType.Query)]
                public virtual int? PageSize { get; set; }

                /// <summary>Optional. A page token, received from a previous response's nextPageToken.</summary>
                [RequestParameter("pageToken", RequestParameterType.Query)]
                public virtual string PageToken { get; set; }

                /// <summary>Required. Comma-separated person fields to return, e.g. "names,emailAddresses".</summary>
                [RequestParameter("personFields", RequestParameterType.Query)]
                public virtual object PersonFields { get; set; }

                /// <summary>Optional. The order in which the connections are sorted (default LAST_MODIFIED_ASCENDING).</summary>
                [RequestParameter("sortOrder", RequestParameterType.Query)]
                public virtual System.Nullable<SortOrderEnum> SortOrder { get; set; }

                /// <summary>The order in which the connections are sorted.</summary>
                public enum SortOrderEnum
                {
                    /// <summary>Sort people by when they were changed; older entries first.</summary>
                    [StringValue("LAST_MODIFIED_ASCENDING")]
                    LASTMODIFIEDASCENDING = 0,

                    /// <summary>Sort people by when they were changed; newer entries first.</summary>
                    [StringValue("LAST_MODIFIED_DESCENDING")]
                    LASTMODIFIEDDESCENDING = 1,

                    /// <summary>Sort people by first name.</summary>
                    [StringValue("FIRST_NAME_ASCENDING")]
                    FIRSTNAMEASCENDING = 2,

                    /// <summary>Sort people by last name.</summary>
                    [StringValue("LAST_NAME_ASCENDING")]
                    LASTNAMEASCENDING = 3,
                }

                public override string MethodName => "list";
                public override string HttpMethod => "GET";
                public override string RestPath => "v1/{+resourceName}/connections";

                protected override void InitParameters()
                {
                    base.InitParameters();
                    AddParameter("resourceName", "path", true, @"^people/[^/]+$");
                    AddParameter("pageSize", "query", false);
                    AddParameter("pageToken", "query", false);
                    AddParameter("personFields", "query", false);
                    AddParameter("sortOrder", "query", false);
                }
            }
        }

        /// <summary>Creates a batch of new contacts (at most 200) and returns them as PersonResponses.</summary>
        public virtual BatchCreateContactsRequest BatchCreateContacts(Data.BatchCreateContactsRequest body) =>
            new BatchCreateContactsRequest(service, body);

        /// <summary>Creates a batch of new contacts and returns them as PersonResponses.</summary>
        public class BatchCreateContactsRequest : PeopleServiceBaseServiceRequest<Data.BatchCreateContactsResponse>
        {
            public BatchCreateContactsRequest(IClientService service, Data.BatchCreateContactsRequest body) : base(service)
            {
                Body = body;
                InitParameters();
            }

            private Data.BatchCreateContactsRequest Body { get; set; }

            protected override object GetBody() => Body;

            public override string MethodName => "batchCreateContacts";
            public override string HttpMethod => "POST";
            public override string RestPath => "v1/people:batchCreateContacts";
        }

        /// <summary>Creates a new contact and returns it.</summary>
        public virtual CreateContactRequest CreateContact(Data.Person body) => new CreateContactRequest(service, body);

        /// <summary>Creates a new contact and returns it.</summary>
        public class CreateContactRequest : PeopleServiceBaseServiceRequest<Data.Person>
        {
            public CreateContactRequest(IClientService service, Data.Person body) : base(service)
            {
                Body = body;
                InitParameters();
            }

            /// <summary>Optional. Fields of the person to return; all fields when not set.</summary>
            [RequestParameter("personFields", RequestParameterType.Query)]
            public virtual object PersonFields { get; set; }

            private Data.Person Body { get; set; }

            protected override object GetBody() => Body;

            public override string MethodName => "createContact";
            public override string HttpMethod => "POST";
            public override string RestPath => "v1/people:createContact";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("personFields", "query", false);
            }
        }

        /// <summary>Deletes a contact person.</summary>
        public virtual DeleteContactRequest DeleteContact(string resourceName) => new DeleteContactRequest(service, resourceName);

        /// <summary>Deletes a contact person.</summary>
        public class DeleteContactRequest : PeopleServiceBaseServiceRequest<Data.Empty>
        {
            public DeleteContactRequest(IClientService service, string resourceName) : base(service)
            {
                ResourceName = resourceName;
                InitParameters();
            }

            /// <summary>Required. The resource name of the contact to delete.</summary>
            [RequestParameter("resourceName", RequestParameterType.Path)]
            public virtual string ResourceName { get; private set; }

            public override string MethodName => "deleteContact";
            public override string HttpMethod => "DELETE";
            public override string RestPath => "v1/{+resourceName}:deleteContact";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("resourceName", "path", true, @"^people/[^/]+$");
            }
        }

        /// <summary>Provides information about a person (a contact of the account).</summary>
        public virtual GetRequest Get(string resourceName) => new GetRequest(service, resourceName);

        /// <summary>Provides information about a person.</summary>
        public class GetRequest : PeopleServiceBaseServiceRequest<Data.Person>
        {
            public GetRequest(IClientService service, string resourceName) : base(service)
            {
                ResourceName = resourceName;
                InitParameters();
            }

            /// <summary>Required. The resource name of the person, people/c&lt;digits&gt;.</summary>
            [RequestParameter("resourceName", RequestParameterType.Path)]
            public virtual string ResourceName { get; private set; }

            /// <summary>Required. Comma-separated person fields to return.</summary>
            [RequestParameter("personFields", RequestParameterType.Query)]
            public virtual object PersonFields { get; set; }

            public override string MethodName => "get";
            public override string HttpMethod => "GET";
            public override string RestPath => "v1/{+resourceName}";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("resourceName", "path", true, @"^people/[^/]+$");
                AddParameter("personFields", "query", false);
            }
        }

        /// <summary>Updates a contact's photo.</summary>
        public virtual UpdateContactPhotoRequest UpdateContactPhoto(Data.UpdateContactPhotoRequest body, string resourceName) =>
            new UpdateContactPhotoRequest(service, body, resourceName);

        /// <summary>Updates a contact's photo.</summary>
        public class UpdateContactPhotoRequest : PeopleServiceBaseServiceRequest<Data.UpdateContactPhotoResponse>
        {
            public UpdateContactPhotoRequest(IClientService service, Data.UpdateContactPhotoRequest body, string resourceName) : base(service)
            {
                ResourceName = resourceName;
                Body = body;
                InitParameters();
            }

            /// <summary>Required. Person resource name.</summary>
            [RequestParameter("resourceName", RequestParameterType.Path)]
            public virtual string ResourceName { get; private set; }

            private Data.UpdateContactPhotoRequest Body { get; set; }

            protected override object GetBody() => Body;

            public override string MethodName => "updateContactPhoto";
            public override string HttpMethod => "PATCH";
            public override string RestPath => "v1/{+resourceName}:updateContactPhoto";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("resourceName", "path", true, @"^people/[^/]+$");
            }
        }
    }
}
