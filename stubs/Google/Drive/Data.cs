// Stands in for the Google Drive v2 client library (Google.Apis.Drive.v2) and the Drive servers:
// the resource classes of the library's Data namespace, members the program uses only, shaped like
// the generated ones (JSON names of the Drive v2 REST API, ETag through IDirectResponseSchema).
using System;
using System.Collections.Generic;
using Google.Apis.Requests;
using Newtonsoft.Json;

namespace Google.Apis.Drive.v2.Data
{
    /// <summary>The metadata for a file (drive#file).</summary>
    public class File : IDirectResponseSchema
    {
        /// <summary>The ID of the file.</summary>
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>The title of this file.</summary>
        [JsonProperty("title")]
        public virtual string Title { get; set; }

        /// <summary>The MIME type of the file.</summary>
        [JsonProperty("mimeType")]
        public virtual string MimeType { get; set; }

        /// <summary>Create time for this file.</summary>
        [JsonProperty("createdDate")]
        public virtual DateTime? CreatedDate { get; set; }

        /// <summary>Last time this file was modified by anyone.</summary>
        [JsonProperty("modifiedDate")]
        public virtual DateTime? ModifiedDate { get; set; }

        /// <summary>Last time this file was viewed by the user.</summary>
        [JsonProperty("lastViewedByMeDate")]
        public virtual DateTime? LastViewedByMeDate { get; set; }

        /// <summary>A group of labels for the file.</summary>
        [JsonProperty("labels")]
        public virtual LabelsData Labels { get; set; }

        /// <summary>Collection of parent folders which contain this file.</summary>
        [JsonProperty("parents")]
        public virtual IList<ParentReference> Parents { get; set; }

        /// <summary>Links for exporting Docs Editors files to specific formats.</summary>
        [JsonProperty("exportLinks")]
        public virtual IDictionary<string, string> ExportLinks { get; set; }

        /// <summary>Short lived download URL for the file (files with binary content only).</summary>
        [JsonProperty("downloadUrl")]
        public virtual string DownloadUrl { get; set; }

        /// <summary>The permissions for the authenticated user on this file.</summary>
        [JsonProperty("userPermission")]
        public virtual Permission UserPermission { get; set; }

        /// <summary>ETag of the file.</summary>
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }

        /// <summary>A group of labels for the file.</summary>
        public class LabelsData
        {
            /// <summary>Whether this file has been trashed.</summary>
            [JsonProperty("trashed")]
            public virtual bool? Trashed { get; set; }
        }
    }

    /// <summary>A list of files (drive#fileList).</summary>
    public class FileList : IDirectResponseSchema
    {
        /// <summary>The list of files.</summary>
        [JsonProperty("items")]
        public virtual IList<File> Items { get; set; }

        /// <summary>The page token for the next page of files; absent on the last page.</summary>
        [JsonProperty("nextPageToken")]
        public virtual string NextPageToken { get; set; }

        /// <summary>The ETag of the list.</summary>
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }

    /// <summary>A list of children of a file (drive#childList).</summary>
    public class ChildList : IDirectResponseSchema
    {
        /// <summary>The list of children.</summary>
        [JsonProperty("items")]
        public virtual IList<ChildReference> Items { get; set; }

        /// <summary>The page token for the next page of children; absent on the last page.</summary>
        [JsonProperty("nextPageToken")]
        public virtual string NextPageToken { get; set; }

        /// <summary>The ETag of the list.</summary>
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }

    /// <summary>A reference to a folder's child (drive#childReference).</summary>
    public class ChildReference : IDirectResponseSchema
    {
        /// <summary>The ID of the child.</summary>
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A reference to a file's parent (drive#parentReference).</summary>
    public class ParentReference : IDirectResponseSchema
    {
        /// <summary>The ID of the parent.</summary>
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>Whether or not the parent is the root folder.</summary>
        [JsonProperty("isRoot")]
        public virtual bool? IsRoot { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A permission for a file (drive#permission).</summary>
    public class Permission : IDirectResponseSchema
    {
        /// <summary>The ID of the user this permission refers to ("me" for the signed-in user).</summary>
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>The primary role for this user: owner, organizer, fileOrganizer, writer or reader.</summary>
        [JsonProperty("role")]
        public virtual string Role { get; set; }

        /// <summary>The ETag of the permission.</summary>
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }
}
