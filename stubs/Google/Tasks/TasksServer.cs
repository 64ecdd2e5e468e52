// Stand-in for the Google Tasks v1 client library (Google.Apis.Tasks.v1) and servers: the
// in-process Tasks server. TasksService hands the Google.Apis core an HttpClientFactory whose
// innermost handler is this server instead of the network, so the core's pipeline (the user
// credential's Authorization header, gzip bodies, back-off, GoogleApiException from the error
// body) runs unchanged. The server answers the REST calls of the Tasks API v1 against the
// account's data on disk (TasksStore.cs), with Google's status codes and JSON error bodies.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GoogleStandIns;

namespace Google.Apis.Tasks.v1
{
    /// <summary>An error as the Tasks server reports it.</summary>
    internal sealed class TasksApiError : RestApiError
    {
        public TasksApiError(HttpStatusCode status, string reason, string message) : base(status, reason, message)
        {
        }

        public static TasksApiError NotFound(string message) => new TasksApiError(HttpStatusCode.NotFound, "notFound", message);
        public static TasksApiError Invalid(string message) => new TasksApiError(HttpStatusCode.BadRequest, "invalid", message);
    }

    /// <summary>The server: routes each REST call of the Tasks API to the store.</summary>
    internal sealed class TasksHttpHandler : HttpMessageHandler
    {
        private readonly TasksStore _store;

        public TasksHttpHandler(TasksStore store)
        {
            _store = store;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            HttpResponseMessage response;
            try
            {
                string body = await Rest.ReadBodyAsync(request.Content).ConfigureAwait(false);
                response = Dispatch(request, body);
            }
            catch (RestApiError e)
            {
                response = Rest.ErrorResponse(e.Status, e.Reason, e.Message);
            }
            catch (Exception e)
            {
                response = Rest.ErrorResponse(HttpStatusCode.InternalServerError, "backendError", "Backend Error: " + e.Message);
            }
            response.RequestMessage = request;
            return response;
        }

        private HttpResponseMessage Dispatch(HttpRequestMessage request, string body)
        {
            if (request.Headers.Authorization == null)
                throw new TasksApiError(HttpStatusCode.Unauthorized, "required",
                    "Request is missing required authentication credential. Expected OAuth 2 access token.");

            string[] raw = request.RequestUri.AbsolutePath.Trim('/').Split('/');
            var seg = new string[raw.Length];
            for (int i = 0; i < raw.Length; i++) seg[i] = Uri.UnescapeDataString(raw[i]);
            var query = Rest.ParseQuery(request.RequestUri.Query);
            string method = request.Method.Method.ToUpperInvariant();
            int n = seg.Length;

            if (n >= 2 && seg[0] == "tasks" && seg[1] == "v1")
            {
                if (n >= 5 && seg[2] == "users" && seg[3] == "@me" && seg[4] == "lists")
                {
                    if (n == 5 && method == "GET") return Rest.Json(_store.ListTaskLists(query));
                    if (n == 5 && method == "POST") return Rest.Json(_store.InsertTaskList(Rest.ParseBody(body, "parseError")));
                    if (n == 6 && method == "GET") return Rest.Json(_store.GetTaskList(seg[5]));
                    if (n == 6 && method == "PUT") return Rest.Json(_store.UpdateTaskList(seg[5], Rest.ParseBody(body, "parseError")));
                    if (n == 6 && method == "DELETE") { _store.DeleteTaskList(seg[5]); return Rest.NoContent(); }
                }
                else if (n >= 5 && seg[2] == "lists")
                {
                    string list = seg[3];
                    if (n == 5 && seg[4] == "tasks" && method == "GET") return Rest.Json(_store.ListTasks(list, query));
                    if (n == 5 && seg[4] == "tasks" && method == "POST")
                        return Rest.Json(_store.InsertTask(list, Rest.ParseBody(body, "parseError"), Rest.Get(query, "parent"), Rest.Get(query, "previous")));
                    if (n == 5 && seg[4] == "clear" && method == "POST") { _store.Clear(list); return Rest.NoContent(); }
                    if (n == 6 && seg[4] == "tasks" && method == "GET") return Rest.Json(_store.GetTask(list, seg[5]));
                    if (n == 6 && seg[4] == "tasks" && method == "PUT") return Rest.Json(_store.UpdateTask(list, seg[5], Rest.ParseBody(body, "parseError")));
                    if (n == 6 && seg[4] == "tasks" && method == "DELETE") { _store.DeleteTask(list, seg[5]); return Rest.NoContent(); }
                    if (n == 7 && seg[4] == "tasks" && seg[6] == "move" && method == "POST")
                        return Rest.Json(_store.MoveTask(list, seg[5], Rest.Get(query, "parent"), Rest.Get(query, "previous")));
                }
            }
            throw TasksApiError.NotFound("Not Found");
        }
    }
}
