// Stand-in for the Google Tasks v1 client library (Google.Apis.Tasks.v1) and servers: the data
// classes of the Tasks API, shaped as in the library's older versions (Completed, Due and Updated
// are DateTime? rather than RFC 3339 strings). They are (de)serialized by the Google.Apis core.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.Tasks.v1.Data
{
    /// <summary>One task.</summary>
    public class Task : Google.Apis.Requests.IDirectResponseSchema
    {
        /// <summary>Completion date of the task; absent when the task is not completed.</summary>
        [JsonProperty("completed")]
        public virtual DateTime? Completed { get; set; }

        /// <summary>True when the task has been deleted.</summary>
        [JsonProperty("deleted")]
        public virtual bool? Deleted { get; set; }

        /// <summary>Due date of the task. Only the date is kept; the server drops the time of day.</summary>
        [JsonProperty("due")]
        public virtual DateTime? Due { get; set; }

        [JsonProperty("etag")]
        public virtual string ETag { get; set; }

        /// <summary>True when the task was completed when its list was last cleared. Read-only.</summary>
        [JsonProperty("hidden")]
        public virtual bool? Hidden { get; set; }

        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>Always "tasks#task".</summary>
        [JsonProperty("kind")]
        public virtual string Kind { get; set; }

        [JsonProperty("notes")]
        public virtual string Notes { get; set; }

        /// <summary>Id of the parent task; absent for a top-level task. Read-only (use Move).</summary>
        [JsonProperty("parent")]
        public virtual string Parent { get; set; }

        /// <summary>Sort key among the siblings. Read-only (use Move).</summary>
        [JsonProperty("position")]
        public virtual string Position { get; set; }

        [JsonProperty("selfLink")]
        public virtual string SelfLink { get; set; }

        /// <summary>"needsAction" or "completed".</summary>
        [JsonProperty("status")]
        public virtual string Status { get; set; }

        [JsonProperty("title")]
        public virtual string Title { get; set; }

        /// <summary>Last modification time (UTC).</summary>
        [JsonProperty("updated")]
        public virtual DateTime? Updated { get; set; }
    }

    /// <summary>One task list.</summary>
    public class TaskList : Google.Apis.Requests.IDirectResponseSchema
    {
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }

        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>Always "tasks#taskList".</summary>
        [JsonProperty("kind")]
        public virtual string Kind { get; set; }

        [JsonProperty("selfLink")]
        public virtual string SelfLink { get; set; }

        [JsonProperty("title")]
        public virtual string Title { get; set; }

        /// <summary>Last modification time of the list or of one of its tasks (UTC).</summary>
        [JsonProperty("updated")]
        public virtual DateTime? Updated { get; set; }
    }

    /// <summary>One page of task lists. Items is null when the page is empty.</summary>
    public class TaskLists : Google.Apis.Requests.IDirectResponseSchema
    {
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }

        [JsonProperty("items")]
        public virtual IList<TaskList> Items { get; set; }

        /// <summary>Always "tasks#taskLists".</summary>
        [JsonProperty("kind")]
        public virtual string Kind { get; set; }

        /// <summary>Token of the next page; null on the last page.</summary>
        [JsonProperty("nextPageToken")]
        public virtual string NextPageToken { get; set; }
    }

    /// <summary>One page of tasks. Items is null when the page is empty.</summary>
    public class Tasks : Google.Apis.Requests.IDirectResponseSchema
    {
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }

        [JsonProperty("items")]
        public virtual IList<Task> Items { get; set; }

        /// <summary>Always "tasks#tasks".</summary>
        [JsonProperty("kind")]
        public virtual string Kind { get; set; }

        /// <summary>Token of the next page; null on the last page.</summary>
        [JsonProperty("nextPageToken")]
        public virtual string NextPageToken { get; set; }
    }
}
