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
            : base(ConnectToServer(initializer))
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

        /// <summary>
        /// A copy of the caller's initializer (which is shared with other services and stays
        /// untouched) whose HTTP client factory hands out the in-process Drive server of the
        /// account named by the credential.
        /// </summary>
        private static Initializer ConnectToServer(Initializer initializer)
        {
            if (initializer == null) throw new ArgumentNullException(nameof(initializer));
            var account = (initializer.HttpClientInitializer as UserCredential)?.UserId;
            var copy = new Initializer
            {
                HttpClientFactory = new DriveServerHttpClientFactory(DriveAccount.Normalize(account)),
                HttpClientInitializer = initializer.HttpClientInitializer,
                DefaultExponentialBackOffPolicy = initializer.DefaultExponentialBackOffPolicy,
                GZipEnabled = initializer.GZipEnabled,
                ApiKey = initializer.ApiKey,
                ApplicationName = initializer.ApplicationName,
                MaxUrlLength = initializer.MaxUrlLength,
                BaseUri = initializer.BaseUri,
                UniverseDomain = initializer.UniverseDomain,
                HttpClientTimeout = initializer.HttpClientTimeout,
                ValidateParameters = initializer.ValidateParameters,
            };
            if (initializer.Serializer != null) copy.Serializer = initializer.Serializer;
            return copy;
        }
    }

    /// <summary>
    /// The core's HttpClientFactory (message handler wrapped in a ConfigurableMessageHandler, the
    /// initializers such as the user credential applied) with the Drive server as innermost
    /// handler.
    /// </summary>
    internal sealed class DriveServerHttpClientFactory : HttpClientFactory
    {
        private readonly string _account;

        public DriveServerHttpClientFactory(string account)
        {
            _account = account;
        }

        protected override HttpMessageHandler CreateHandler(CreateHttpClientArgs args)
        {
            return new DriveServerHandler(_account);
        }
    }
}
