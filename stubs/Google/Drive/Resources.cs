// Stands in for the Google Drive v2 client library (Google.Apis.Drive.v2) and the Drive servers:
// the resources and requests the program calls, built like the generated ones on the Google.Apis
// core (ClientServiceRequest<T> with method name, HTTP method, REST path and registered
// parameters; ResumableUpload<File, File> for the media upload), so executing, batching and
// uploading all go through HTTP exactly as with the real library.
using System.IO;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Util;

namespace Google.Apis.Drive.v2
{
    /// <summary>A Drive base service request (the standard query parameters the program uses).</summary>
    public abstract class DriveBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        /// <summary>Constructs a new DriveBaseServiceRequest instance.</summary>
        protected DriveBaseServiceRequest(IClientService service) : base(service)
        {
        }

        /// <summary>Selector specifying which fields to include in a partial response.</summary>
        [RequestParameter("fields", RequestParameterType.Query)]
        public virtual string Fields { get; set; }

        /// <summary>Initializes Drive parameter list.</summary>
        protected override void InitParameters()
        {
            base.InitParameters();
            RequestParameters.Add("fields", Query("fields"));
        }

        internal static Parameter Query(string name) => GoogleStandIns.Rest.DeclareParameter(name, "query", false);

        internal static Parameter Path(string name) => GoogleStandIns.Rest.DeclareParameter(name, "path", true);
    }

    /// <summary>The "files" collection of methods.</summary>
    public class FilesResource
    {
        private readonly IClientService service;

        /// <summary>Constructs a new resource.</summary>
        public FilesResource(IClientService service)
        {
            this.service = service;
        }

        /// <summary>Permanently deletes a file by ID, skipping the trash.</summary>
        public virtual DeleteRequest Delete(string fileId) => new DeleteRequest(service, fileId);

        /// <summary>Gets a file's metadata by ID ("root" names the root folder).</summary>
        public virtual GetRequest Get(string fileId) => new GetRequest(service, fileId);

        /// <summary>Inserts a new file (metadata only).</summary>
        public virtual InsertRequest Insert(Data.File body) => new InsertRequest(service, body);

        /// <summary>Lists the user's files.</summary>
        public virtual ListRequest List() => new ListRequest(service);

        /// <summary>Updates a file's metadata.</summary>
        public virtual UpdateRequest Update(Data.File body, string fileId) => new UpdateRequest(service, body, fileId);

        /// <summary>Updates a file's metadata and content (resumable media upload).</summary>
        public virtual UpdateMediaUpload Update(Data.File body, string fileId, Stream stream, string contentType) =>
            new UpdateMediaUpload(service, body, fileId, stream, contentType);

        /// <summary>Permanently deletes a file by ID.</summary>
        public class DeleteRequest : DriveBaseServiceRequest<string>
        {
            /// <summary>Constructs a new Delete request.</summary>
            public DeleteRequest(IClientService service, string fileId) : base(service)
            {
                FileId = fileId;
                InitParameters();
            }

            /// <summary>The ID of the file to delete.</summary>
            [RequestParameter("fileId", RequestParameterType.Path)]
            public virtual string FileId { get; private set; }

            /// <summary>Gets the method name.</summary>
            public override string MethodName => "delete";
            /// <summary>Gets the HTTP method.</summary>
            public override string HttpMethod => "DELETE";
            /// <summary>Gets the REST path.</summary>
            public override string RestPath => "files/{fileId}";

            /// <summary>Initializes Delete parameter list.</summary>
            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("fileId", Path("fileId"));
            }
        }

        /// <summary>Gets a file's metadata by ID.</summary>
        public class GetRequest : DriveBaseServiceRequest<Data.File>
        {
            /// <summary>Constructs a new Get request.</summary>
            public GetRequest(IClientService service, string fileId) : base(service)
            {
                FileId = fileId;
                InitParameters();
            }

            /// <summary>The ID for the file in question.</summary>
            [RequestParameter("fileId", RequestParameterType.Path)]
            public virtual string FileId { get; private set; }

            /// <summary>Gets the method name.</summary>
            public override string MethodName => "get";
            /// <summary>Gets the HTTP method.</summary>
            public override string HttpMethod => "GET";
            /// <summary>Gets the REST path.</summary>
            public override string RestPath => "files/{fileId}";

            /// <summary>Initializes Get parameter list.</summary>
            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("fileId", Path("fileId"));
            }
        }

        /// <summary>Inserts a new file.</summary>
        public class InsertRequest : DriveBaseServiceRequest<Data.File>
        {
            /// <summary>Constructs a new Insert request.</summary>
            public InsertRequest(IClientService service, Data.File body) : base(service)
            {
                Body = body;
                InitParameters();
            }

            private Data.File Body { get; set; }

            /// <summary>Returns the body of the request.</summary>
            protected override object GetBody() => Body;

            /// <summary>Gets the method name.</summary>
            public override string MethodName => "insert";
            /// <summary>Gets the HTTP method.</summary>
            public override string HttpMethod => "POST";
            /// <summary>Gets the REST path.</summary>
            public override string RestPath => "files";
        }

        /// <summary>Lists the user's files.</summary>
        public class ListRequest : DriveBaseServiceRequest<Data.FileList>
        {
            /// <summary>Constructs a new List request.</summary>
            public ListRequest(IClientService service) : base(service)
            {
                InitParameters();
            }

            /// <summary>The maximum number of files to return per page (default 100, at most 1000).</summary>
            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual int? MaxResults { get; set; }

            /// <summary>Page token for files.</summary>
            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }

            /// <summary>Query string for searching files.</summary>
            [RequestParameter("q", RequestParameterType.Query)]
            public virtual string Q { get; set; }

            /// <summary>Gets the method name.</summary>
            public override string MethodName => "list";
            /// <summary>Gets the HTTP method.</summary>
            public override string HttpMethod => "GET";
            /// <summary>Gets the REST path.</summary>
            public override string RestPath => "files";

            /// <summary>Initializes List parameter list.</summary>
            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("maxResults", Query("maxResults"));
                RequestParameters.Add("pageToken", Query("pageToken"));
                RequestParameters.Add("q", Query("q"));
            }
        }

        /// <summary>Updates a file's metadata.</summary>
        public class UpdateRequest : DriveBaseServiceRequest<Data.File>
        {
            /// <summary>Constructs a new Update request.</summary>
            public UpdateRequest(IClientService service, Data.File body, string fileId) : base(service)
            {
                FileId = fileId;
                Body = body;
                InitParameters();
            }

            /// <summary>The ID of the file to update.</summary>
            [RequestParameter("fileId", RequestParameterType.Path)]
            public virtual string FileId { get; private set; }

            private Data.File Body { get; set; }

            /// <summary>Returns the body of the request.</summary>
            protected override object GetBody() => Body;

            /// <summary>Gets the method name.</summary>
            public override string MethodName => "update";
            /// <summary>Gets the HTTP method.</summary>
            public override string HttpMethod => "PUT";
            /// <summary>Gets the REST path.</summary>
            public override string RestPath => "files/{fileId}";

            /// <summary>Initializes Update parameter list.</summary>
            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("fileId", Path("fileId"));
            }
        }

        /// <summary>Updates a file's metadata and content through Google's resumable upload protocol.</summary>
        public class UpdateMediaUpload : ResumableUpload<Data.File, Data.File>
        {
            /// <summary>The ID of the file to update.</summary>
            [RequestParameter("fileId", RequestParameterType.Path)]
            public virtual string FileId { get; private set; }

            /// <summary>Constructs a new Update media upload instance.</summary>
            public UpdateMediaUpload(IClientService service, Data.File body, string fileId, Stream stream, string contentType)
                : base(service, string.Format("/{0}/{1}{2}", "upload", service.BasePath, "files/{fileId}"), "PUT", stream, contentType)
            {
                FileId = fileId;
                Body = body;
            }
        }
    }

    /// <summary>The "children" collection of methods.</summary>
    public class ChildrenResource
    {
        private readonly IClientService service;

        /// <summary>Constructs a new resource.</summary>
        public ChildrenResource(IClientService service)
        {
            this.service = service;
        }

        /// <summary>Removes a child from a folder.</summary>
        public virtual DeleteRequest Delete(string folderId, string childId) => new DeleteRequest(service, folderId, childId);

        /// <summary>Lists a folder's children.</summary>
        public virtual ListRequest List(string folderId) => new ListRequest(service, folderId);

        /// <summary>Removes a child from a folder.</summary>
        public class DeleteRequest : DriveBaseServiceRequest<string>
        {
            /// <summary>Constructs a new Delete request.</summary>
            public DeleteRequest(IClientService service, string folderId, string childId) : base(service)
            {
                FolderId = folderId;
                ChildId = childId;
                InitParameters();
            }

            /// <summary>The ID of the folder.</summary>
            [RequestParameter("folderId", RequestParameterType.Path)]
            public virtual string FolderId { get; private set; }

            /// <summary>The ID of the child.</summary>
            [RequestParameter("childId", RequestParameterType.Path)]
            public virtual string ChildId { get; private set; }

            /// <summary>Gets the method name.</summary>
            public override string MethodName => "delete";
            /// <summary>Gets the HTTP method.</summary>
            public override string HttpMethod => "DELETE";
            /// <summary>Gets the REST path.</summary>
            public override string RestPath => "files/{folderId}/children/{childId}";

            /// <summary>Initializes Delete parameter list.</summary>
            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("folderId", Path("folderId"));
                RequestParameters.Add("childId", Path("childId"));
            }
        }

        /// <summary>Lists a folder's children.</summary>
        public class ListRequest : DriveBaseServiceRequest<Data.ChildList>
        {
            /// <summary>Constructs a new List request.</summary>
            public ListRequest(IClientService service, string folderId) : base(service)
            {
                FolderId = folderId;
                InitParameters();
            }

            /// <summary>The ID of the folder.</summary>
            [RequestParameter("folderId", RequestParameterType.Path)]
            public virtual string FolderId { get; private set; }

            /// <summary>Page token for children.</summary>
            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }

            /// <summary>Query string for searching children.</summary>
            [RequestParameter("q", RequestParameterType.Query)]
            public virtual string Q { get; set; }

            /// <summary>Gets the method name.</summary>
            public override string MethodName => "list";
            /// <summary>Gets the HTTP method.</summary>
            public override string HttpMethod => "GET";
            /// <summary>Gets the REST path.</summary>
            public override string RestPath => "files/{folderId}/children";

            /// <summary>Initializes List parameter list.</summary>
            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("folderId", Path("folderId"));
                RequestParameters.Add("pageToken", Query("pageToken"));
                RequestParameters.Add("q", Query("q"));
            }
        }
    }

    /// <summary>The "parents" collection of methods.</summary>
    public class ParentsResource
    {
        private readonly IClientService service;

        /// <summary>Constructs a new resource.</summary>
        public ParentsResource(IClientService service)
        {
            this.service = service;
        }

        /// <summary>Adds a parent folder for a file.</summary>
        public virtual InsertRequest Insert(Data.ParentReference body, string fileId) => new InsertRequest(service, body, fileId);

        /// <summary>Adds a parent folder for a file.</summary>
        public class InsertRequest : DriveBaseServiceRequest<Data.ParentReference>
        {
            /// <summary>Constructs a new Insert request.</summary>
            public InsertRequest(IClientService service, Data.ParentReference body, string fileId) : base(service)
            {
                FileId = fileId;
                Body = body;
                InitParameters();
            }

            /// <summary>The ID of the file.</summary>
            [RequestParameter("fileId", RequestParameterType.Path)]
            public virtual string FileId { get; private set; }

            private Data.ParentReference Body { get; set; }

            /// <summary>Returns the body of the request.</summary>
            protected override object GetBody() => Body;

            /// <summary>Gets the method name.</summary>
            public override string MethodName => "insert";
            /// <summary>Gets the HTTP method.</summary>
            public override string HttpMethod => "POST";
            /// <summary>Gets the REST path.</summary>
            public override string RestPath => "files/{fileId}/parents";

            /// <summary>Initializes Insert parameter list.</summary>
            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("fileId", Path("fileId"));
            }
        }
    }
}
