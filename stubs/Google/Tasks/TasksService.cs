// Stand-in for the Google Tasks v1 client library (Google.Apis.Tasks.v1) and servers: the service
// and its resources, built like the generated client on the served Google.Apis core. Every request
// is a ClientServiceRequest that goes through the core's HTTP pipeline (credential, back-off,
// error parsing into GoogleApiException); the pipeline ends in the in-process Tasks server
// (TasksServer.cs) instead of the network.
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.Tasks.v1
{
    /// <summary>The Tasks service.</summary>
    public class TasksService : BaseClientService
    {
        /// <summary>The API version.</summary>
        public const string Version = "v1";

        public TasksService() : this(new Initializer()) { }

        /// <summary>
        /// Creates the service. The initializer is copied, not changed; its HttpClientInitializer
        /// (the user's credential) is applied to the service's HTTP client as usual, and the account
        /// whose data is served is the credential's user id.
        /// </summary>
        public TasksService(Initializer initializer) : base(GoogleStandIns.InProcessServerFactory.Attach(initializer,
            user => new TasksHttpHandler(new TasksStore(GoogleStandIns.GoogleData.AccountFolderName(user)))))
        {
            Tasklists = new TasklistsResource(this);
            Tasks = new TasksResource(this);
        }

        public override IList<string> Features => new string[0];

        public override string Name => "tasks";

        public override string BaseUri => GetEffectiveUri(BaseUriOverride, "https://tasks.googleapis.com/");

        public override string BasePath => "";

        public override string BatchUri => "https://tasks.googleapis.com/batch/tasks/v1";

        public override string BatchPath => "batch/tasks/v1";

        /// <summary>OAuth 2.0 scopes of the Tasks API.</summary>
        public class Scope
        {
            /// <summary>Create, edit, organize, and delete all your tasks.</summary>
            public static string Tasks = "https://www.googleapis.com/auth/tasks";

            /// <summary>View your tasks.</summary>
            public static string TasksReadonly = "https://www.googleapis.com/auth/tasks.readonly";
        }

        /// <summary>OAuth 2.0 scopes of the Tasks API, as constants.</summary>
        public static class ScopeConstants
        {
            public const string Tasks = "https://www.googleapis.com/auth/tasks";
            public const string TasksReadonly = "https://www.googleapis.com/auth/tasks.readonly";
        }

        /// <summary>The "tasklists" collection of methods.</summary>
        public virtual TasklistsResource Tasklists { get; }

        /// <summary>The "tasks" collection of methods.</summary>
        public virtual TasksResource Tasks { get; }
    }

    /// <summary>Base of every Tasks request.</summary>
    public abstract class TasksBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        protected TasksBaseServiceRequest(IClientService service) : base(service) { }

        /// <summary>Declares one request parameter, as the generated InitParameters do.</summary>
        protected void AddParameter(string name, string parameterType, bool isRequired)
        {
            RequestParameters.Add(name, GoogleStandIns.Rest.DeclareParameter(name, parameterType, isRequired));
        }
    }

    /// <summary>The "tasklists" collection of methods.</summary>
    public class TasklistsResource
    {
        private readonly IClientService service;

        public TasklistsResource(IClientService service)
        {
            this.service = service;
        }

        /// <summary>Returns all the authenticated user's task lists.</summary>
        public virtual ListRequest List() => new ListRequest(service);

        /// <summary>Returns the authenticated user's specified task list.</summary>
        public virtual GetRequest Get(string tasklist) => new GetRequest(service, tasklist);

        /// <summary>Creates a new task list.</summary>
        public virtual InsertRequest Insert(Data.TaskList body) => new InsertRequest(service, body);

        /// <summary>Updates the authenticated user's specified task list.</summary>
        public virtual UpdateRequest Update(Data.TaskList body, string tasklist) => new UpdateRequest(service, body, tasklist);

        /// <summary>Deletes the authenticated user's specified task list (not the default one).</summary>
        public virtual DeleteRequest Delete(string tasklist) => new DeleteRequest(service, tasklist);

        public class ListRequest : TasksBaseServiceRequest<Data.TaskLists>
        {
            public ListRequest(IClientService service) : base(service)
            {
                InitParameters();
            }

            /// <summary>Maximum number of task lists on one page (default 20, at most 100).</summary>
            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual int? MaxResults { get; set; }

            /// <summary>Token of the page to return.</summary>
            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }

            public override string MethodName => "list";
            public override string HttpMethod => "GET";
            public override string RestPath => "tasks/v1/users/@me/lists";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("maxResults", "query", false);
                AddParameter("pageToken", "query", false);
            }
        }

        public class GetRequest : TasksBaseServiceRequest<Data.TaskList>
        {
            public GetRequest(IClientService service, string tasklist) : base(service)
            {
                Tasklist = tasklist;
                InitParameters();
            }

            [RequestParameter("tasklist", RequestParameterType.Path)]
            public virtual string Tasklist { get; private set; }

            public override string MethodName => "get";
            public override string HttpMethod => "GET";
            public override string RestPath => "tasks/v1/users/@me/lists/{tasklist}";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("tasklist", "path", true);
            }
        }

        public class InsertRequest : TasksBaseServiceRequest<Data.TaskList>
        {
            public InsertRequest(IClientService service, Data.TaskList body) : base(service)
            {
                Body = body;
                InitParameters();
            }

            public Data.TaskList Body { get; set; }

            protected override object GetBody() => Body;

            public override string MethodName => "insert";
            public override string HttpMethod => "POST";
            public override string RestPath => "tasks/v1/users/@me/lists";
        }

        public class UpdateRequest : TasksBaseServiceRequest<Data.TaskList>
        {
            public UpdateRequest(IClientService service, Data.TaskList body, string tasklist) : base(service)
            {
                Body = body;
                Tasklist = tasklist;
                InitParameters();
            }

            [RequestParameter("tasklist", RequestParameterType.Path)]
            public virtual string Tasklist { get; private set; }

            public Data.TaskList Body { get; set; }

            protected override object GetBody() => Body;

            public override string MethodName => "update";
            public override string HttpMethod => "PUT";
            public override string RestPath => "tasks/v1/users/@me/lists/{tasklist}";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("tasklist", "path", true);
            }
        }

        public class DeleteRequest : TasksBaseServiceRequest<string>
        {
            public DeleteRequest(IClientService service, string tasklist) : base(service)
            {
                Tasklist = tasklist;
                InitParameters();
            }

            [RequestParameter("tasklist", RequestParameterType.Path)]
            public virtual string Tasklist { get; private set; }

            public override string MethodName => "delete";
            public override string HttpMethod => "DELETE";
            public override string RestPath => "tasks/v1/users/@me/lists/{tasklist}";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("tasklist", "path", true);
            }
        }
    }

    /// <summary>The "tasks" collection of methods.</summary>
    public class TasksResource
    {
        private readonly IClientService service;

        public TasksResource(IClientService service)
        {
            this.service = service;
        }

        /// <summary>Returns the tasks of the specified task list.</summary>
        public virtual ListRequest List(string tasklist) => new ListRequest(service, tasklist);

        /// <summary>Returns the specified task.</summary>
        public virtual GetRequest Get(string tasklist, string task) => new GetRequest(service, tasklist, task);

        /// <summary>Creates a new task on the specified task list (first among its siblings unless Previous is set).</summary>
        public virtual InsertRequest Insert(Data.Task body, string tasklist) => new InsertRequest(service, body, tasklist);

        /// <summary>Updates the specified task (the body replaces the task's writable fields).</summary>
        public virtual UpdateRequest Update(Data.Task body, string tasklist, string task) => new UpdateRequest(service, body, tasklist, task);

        /// <summary>Deletes the specified task (and its subtasks) from the task list.</summary>
        public virtual DeleteRequest Delete(string tasklist, string task) => new DeleteRequest(service, tasklist, task);

        /// <summary>Hides all completed tasks of the specified task list.</summary>
        public virtual ClearRequest Clear(string tasklist) => new ClearRequest(service, tasklist);

        /// <summary>Moves the specified task under another parent and/or after another sibling.</summary>
        public virtual MoveRequest Move(string tasklist, string task) => new MoveRequest(service, tasklist, task);

        public class ListRequest : TasksBaseServiceRequest<Data.Tasks>
        {
            public ListRequest(IClientService service, string tasklist) : base(service)
            {
                Tasklist = tasklist;
                InitParameters();
            }

            [RequestParameter("tasklist", RequestParameterType.Path)]
            public virtual string Tasklist { get; private set; }

            /// <summary>Maximum number of tasks on one page (default 20, at most 100).</summary>
            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual int? MaxResults { get; set; }

            /// <summary>Token of the page to return.</summary>
            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }

            /// <summary>Whether completed tasks are returned (default true).</summary>
            [RequestParameter("showCompleted", RequestParameterType.Query)]
            public virtual bool? ShowCompleted { get; set; }

            /// <summary>Whether deleted tasks are returned (default false).</summary>
            [RequestParameter("showDeleted", RequestParameterType.Query)]
            public virtual bool? ShowDeleted { get; set; }

            /// <summary>Whether hidden tasks are returned (default false).</summary>
            [RequestParameter("showHidden", RequestParameterType.Query)]
            public virtual bool? ShowHidden { get; set; }

            /// <summary>Lower bound (RFC 3339 timestamp) of the tasks' last modification time.</summary>
            [RequestParameter("updatedMin", RequestParameterType.Query)]
            public virtual string UpdatedMin { get; set; }

            public override string MethodName => "list";
            public override string HttpMethod => "GET";
            public override string RestPath => "tasks/v1/lists/{tasklist}/tasks";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("tasklist", "path", true);
                AddParameter("maxResults", "query", false);
                AddParameter("pageToken", "query", false);
                AddParameter("showCompleted", "query", false);
                AddParameter("showDeleted", "query", false);
                AddParameter("showHidden", "query", false);
                AddParameter("updatedMin", "query", false);
            }
        }

        public class GetRequest : TasksBaseServiceRequest<Data.Task>
        {
            public GetRequest(IClientService service, string tasklist, string task) : base(service)
            {
                Tasklist = tasklist;
                Task = task;
                InitParameters();
            }

            [RequestParameter("tasklist", RequestParameterType.Path)]
            public virtual string Tasklist { get; private set; }

            [RequestParameter("task", RequestParameterType.Path)]
            public virtual string Task { get; private set; }

            public override string MethodName => "get";
            public override string HttpMethod => "GET";
            public override string RestPath => "tasks/v1/lists/{tasklist}/tasks/{task}";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("tasklist", "path", true);
                AddParameter("task", "path", true);
            }
        }

        public class InsertRequest : TasksBaseServiceRequest<Data.Task>
        {
            public InsertRequest(IClientService service, Data.Task body, string tasklist) : base(service)
            {
                Body = body;
                Tasklist = tasklist;
                InitParameters();
            }

            [RequestParameter("tasklist", RequestParameterType.Path)]
            public virtual string Tasklist { get; private set; }

            /// <summary>Parent task id; omitted for a top-level task.</summary>
            [RequestParameter("parent", RequestParameterType.Query)]
            public virtual string Parent { get; set; }

            /// <summary>Previous sibling task id; omitted to make the task the first sibling.</summary>
            [RequestParameter("previous", RequestParameterType.Query)]
            public virtual string Previous { get; set; }

            public Data.Task Body { get; set; }

            protected override object GetBody() => Body;

            public override string MethodName => "insert";
            public override string HttpMethod => "POST";
            public override string RestPath => "tasks/v1/lists/{tasklist}/tasks";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("tasklist", "path", true);
                AddParameter("parent", "query", false);
                AddParameter("previous", "query", false);
            }
        }

        public class UpdateRequest : TasksBaseServiceRequest<Data.Task>
        {
            public UpdateRequest(IClientService service, Data.Task body, string tasklist, string task) : base(service)
            {
                Body = body;
                Tasklist = tasklist;
                Task = task;
                InitParameters();
            }

            [RequestParameter("tasklist", RequestParameterType.Path)]
            public virtual string Tasklist { get; private set; }

            [RequestParameter("task", RequestParameterType.Path)]
            public virtual string Task { get; private set; }

            public Data.Task Body { get; set; }

            protected override object GetBody() => Body;

            public override string MethodName => "update";
            public override string HttpMethod => "PUT";
            public override string RestPath => "tasks/v1/lists/{tasklist}/tasks/{task}";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("tasklist", "path", true);
                AddParameter("task", "path", true);
            }
        }

        public class DeleteRequest : TasksBaseServiceRequest<string>
        {
            public DeleteRequest(IClientService service, string tasklist, string task) : base(service)
            {
                Tasklist = tasklist;
                Task = task;
                InitParameters();
            }

            [RequestParameter("tasklist", RequestParameterType.Path)]
            public virtual string Tasklist { get; private set; }

            [RequestParameter("task", RequestParameterType.Path)]
            public virtual string Task { get; private set; }

            public override string MethodName => "delete";
            public override string HttpMethod => "DELETE";
            public override string RestPath => "tasks/v1/lists/{tasklist}/tasks/{task}";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("tasklist", "path", true);
                AddParameter("task", "path", true);
            }
        }

        public class ClearRequest : TasksBaseServiceRequest<string>
        {
            public ClearRequest(IClientService service, string tasklist) : base(service)
            {
                Tasklist = tasklist;
                InitParameters();
            }

            [RequestParameter("tasklist", RequestParameterType.Path)]
            public virtual string Tasklist { get; private set; }

            public override string MethodName => "clear";
            public override string HttpMethod => "POST";
            public override string RestPath => "tasks/v1/lists/{tasklist}/clear";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("tasklist", "path", true);
            }
        }

        public class MoveRequest : TasksBaseServiceRequest<Data.Task>
        {
            public MoveRequest(IClientService service, string tasklist, string task) : base(service)
            {
                Tasklist = tasklist;
                Task = task;
                InitParameters();
            }

            [RequestParameter("tasklist", RequestParameterType.Path)]
            public virtual string Tasklist { get; private set; }

            [RequestParameter("task", RequestParameterType.Path)]
            public virtual string Task { get; private set; }

            /// <summary>New parent task id; omitted to move the task to the top level.</summary>
            [RequestParameter("parent", RequestParameterType.Query)]
            public virtual string Parent { get; set; }

            /// <summary>New previous sibling task id; omitted to make the task the first sibling.</summary>
            [RequestParameter("previous", RequestParameterType.Query)]
            public virtual string Previous { get; set; }

            public override string MethodName => "move";
            public override string HttpMethod => "POST";
            public override string RestPath => "tasks/v1/lists/{tasklist}/tasks/{task}/move";

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("tasklist", "path", true);
                AddParameter("task", "path", true);
                AddParameter("parent", "query", false);
                AddParameter("previous", "query", false);
            }
        }
    }
}
