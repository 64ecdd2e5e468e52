// Stands in for the Google Drive v2 client library (Google.Apis.Drive.v2) and the Drive servers.
// DriveService is a client service on the served Google.Apis core, built like the generated one;
// only the HTTP handler under its ConfigurableHttpClient differs: it is the in-process Drive server
// (Server/DriveServerHandler.cs) instead of the network. The user credential of the initializer is
// still applied to that client, so requests carry their Authorization header as usual.
using System;
using System.Collections.Generic;
using System.Net.Http;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Drive.v2.Server;
using Google.Apis.Http;
using Google.Apis.Services;

namespace Google.Apis.Drive.v2
{
    /// <summary>The Drive Service.</summary>
    public class DriveService : BaseClientService
    {
        /// <summary>The API version.</summary>
        public const string Version = "v2";

        /// <summary>Constructs a new service.</summary>
        /// <param name="initializer">The service initializer. Its HttpClientFactory is replaced by the
        /// in-process Drive server; everything else (credential, application name, back-off, ...)
        /// is used as given. The account is the credential's user id.</param>
        public DriveService(Initializer initializer)
            : base(GoogleStandIns.InProcessServerFactory.Attach(initializer,
                user => new DriveServerHandler(DriveAccount.Normalize(user))))
        {
            Files = new FilesResource(this);
            Children = new ChildrenResource(this);
            Parents = new ParentsResource(this);
        }

        /// <summary>Gets the service supported features.</summary>
        public override IList<string> Features => new string[0];

        /// <summary>Gets the service name.</summary>
        public override string Name => "drive";

        /// <summary>Gets the service base URI.</summary>
        public override string BaseUri => GetEffectiveUri(BaseUriOverride, "https://www.googleapis.com/drive/v2/");

        /// <summary>Gets the service base path.</summary>
        public override string BasePath => "drive/v2/";

        /// <summary>Gets the batch base URI; <c>null</c> if unspecified.</summary>
        public override string BatchUri => GetEffectiveUri(null, "https://www.googleapis.com/batch/drive/v2");

        /// <summary>Gets the batch base path; <c>null</c> if unspecified.</summary>
        public override string BatchPath => "batch/drive/v2";

        /// <summary>Gets the Files resource.</summary>
        public virtual FilesResource Files { get; }

        /// <summary>Gets the Children resource.</summary>
        public virtual ChildrenResource Children { get; }

        /// <summary>Gets the Parents resource.</summary>
        public virtual ParentsResource Parents { get; }
    }
}
