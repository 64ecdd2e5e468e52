/*
 * Builds an in-memory map of the Drive account's folders and uses it to place documents into
 * folders named by backslash category paths. The constructor pages through every non-trashed
 * folder and wraps each in a NotebookFolder keyed by id. It then links each folder to its parents,
 * attaches root-level folders to the root, and picks the main folder whose title matches the
 * configured name, collecting that folder's subtree into MainSubFoldersById. GetFolders and
 * UpdateFolders later resolve paths under that main folder and adjust a document's parent
 * references. CheckCancellation runs throughout, so a stop request aborts the work with
 * CancelException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using Google.Apis.Upload;
using Google.Apis.Util;
using Google.GData.Client;
using log4net;
using File = Google.Apis.Drive.v2.Data.File;

namespace ValbeRix.Notebook
{
    internal class FoldersEngine
    {
        private readonly AldeMexMain _aldeMexMain;
        private readonly DriveService _driveService;
        private readonly Settings _settings;

        /// <summary>
        /// Set lazily by GetRootFolder from the Drive "root" alias; it is null until the
        /// constructor reaches GetFoldersInRoot.
        /// </summary>
        private NotebookFolder _rootFolder;
        /// <summary>
        /// The first root-level folder whose title equals the configured name, ignoring case; if
        /// there is none, GetMainFolder sets it through CreateSubFolder on the first GetFolders
        /// call.
        /// </summary>
        internal NotebookFolder MainFolder;
        private readonly string _mainFolderTitle;
        internal const string FolderMimeType = "application/vnd.google-apps.folder";

        /// <summary>
        /// Holds every non-trashed folder from the listing, keyed by Drive id; a later duplicate id
        /// replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<string, NotebookFolder> _allFoldersById = new Dictionary<string, NotebookFolder>();
        /// <summary>
        /// The main folder's subtree as filled by GetAllSubFolders; only these folders map to
        /// categories, and parent folders outside it are kept rather than removed in UpdateFolders.
        /// </summary>
        internal Dictionary<string, NotebookFolder> MainSubFoldersById = new Dictionary<string, NotebookFolder>();

        public FoldersEngine(AldeMexMain aldeMexMain, DriveService driveService, Settings settings)
        {
            _aldeMexMain = aldeMexMain;
            _driveService = driveService;
            _settings = settings;

            _mainFolderTitle = _settings.NbGoogleFolderName;
            try
            {
                var driveListReq = _driveService.Files.List();
                // The query limits the listing to the folder MIME type and excludes trashed items;
                // paging continues while a response carries a NextPageToken.
                driveListReq.Q = "mimeType='" + FolderMimeType + "' and trashed!=true";
                string nextPageToken = null;
                do
                {
                    // The first pass sends a null token, which asks for page one.
                    driveListReq.PageToken = nextPageToken;
                    _log.DebugFormat("Finding folders: {0}", driveListReq.RestPath);

                    var docs = ExecuteRequest(driveListReq);
                    _log.DebugFormat("Found folders: {0}", docs.Items.Count);

                    foreach (File fld in docs.Items)
                        AddExistingFolder(fld);

                    nextPageToken = docs.NextPageToken;
                    Thread.Sleep(100);
                }
                while (nextPageToken != null);
            }
            catch (Exception ex)
            {
                // Logs the GData response body when there is one, then rethrows, so construction
                // fails.
                var gdataEx = ex as GDataRequestException;
                if (gdataEx != null)
                    _log.WarnFormat("Error response (GDataRequestException): {0}", gdataEx.ResponseString);
                else
                    _log.WarnFormat(ex.Message, ex);
                throw;
            }

            // Parent links are resolved only after all pages have loaded, so every parent id can
            // be looked up in the full map.
            foreach (var folderKvp in _allFoldersById)
            {
                CheckCancellation();
                folderKvp.Value.AddParentFolders(_allFoldersById);
            }

            GetFoldersInRoot();
        }

        /// <summary>
        /// Gets one page of the folder listing. It first makes up to three tries of the normal
        /// client call, then up to three tries that fetch the same request URI as a raw string and
        /// deserialize it through the service. After failed tries it waits 1, 2 and 3 seconds. If
        /// the raw fetch never yields text, it throws the exception that ProcessException left in
        /// lastEx. It returns at the first success.
        /// </summary>
        private FileList ExecuteRequest(FilesResource.ListRequest driveListReq)
        {
            Exception lastEx = null;
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    return driveListReq.ExecuteAsync().Result;
                }
                catch (Exception ex)
                {
                    GoogleCalendars.ProcessException(ex,
                        "Can't get folders list (attempt: {0}).", i, ref lastEx);
                    Thread.Sleep((i + 1) * 1000);
                }
            }

            string content = null;
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    // Builds the absolute URL that the list request would call, so the fallback
                    // asks for the same listing.
                    var absoluteFileReq = driveListReq.CreateRequest().RequestUri.AbsoluteUri;
                    content = driveListReq.Service.HttpClient.GetStringAsync(absoluteFileReq).Result;
                    break;
                }
                catch (Exception ex)
                {
                    GoogleCalendars.ProcessException(ex,
                        "Can't get folders list by url (attempt: {0}).", i, ref lastEx);
                    Thread.Sleep((i + 1) * 1000);
                }
            }

            if (string.IsNullOrEmpty(content))
                throw lastEx;

            // Wraps the raw text in a synthetic 200 response, so the service's own deserializer
            // can turn it into a FileList.
            var response = new HttpResponseMessage(HttpStatusCode.OK);
            response.Content = new StringContent(content);

            FileList fileList;
            try
            {
                fileList = driveListReq.Service.DeserializeResponse<FileList>(response).Result;
            }
            catch (Exception)
            {
                _log.DebugFormat("Can't deserialize response: {0}", response.Content.ReadAsStringAsync().Result);
                throw;
            }
            return fileList;
        }

        private void AddExistingFolder(File folder)
        {
            var newFolder = new NotebookFolder(folder, this, _driveService, _settings);
            AddExistingFolder(newFolder);
            CheckCancellation();
        }

        /// <summary>
        /// Removing an existing id first keeps the newest wrapper; Dictionary.Add alone would throw
        /// on a duplicate key.
        /// </summary>
        private void AddExistingFolder(NotebookFolder folder)
        {
            if (_allFoldersById.ContainsKey(folder.Id))
                _allFoldersById.Remove(folder.Id);
            _allFoldersById.Add(folder.Id, folder);
            CheckCancellation();
        }

        /// <summary>
        /// Throws CancelException once the main object reports IsStopped; it is called between
        /// folders so long listings can stop early.
        /// </summary>
        private void CheckCancellation()
        {
            if (_aldeMexMain.IsStopped)
                throw new CancelException();
        }

        /// <summary>
        /// Fetched once and cached, so later calls make no Drive request.
        /// </summary>
        private NotebookFolder GetRootFolder()
        {
            if (_rootFolder == null)
            {
                var rootFile = _driveService.Files.Get("root").ExecuteAsync().Result;
                _rootFolder = new NotebookFolder(rootFile, this, _driveService, _settings);
            }

            return _rootFolder;
        }

        /// <summary>
        /// Attaches each folder whose parents include the root to the root folder. The first such
        /// folder whose title matches the configured name, ignoring case, becomes MainFolder. The
        /// method then fills MainSubFoldersById from that folder's subtree; with no match, the map
        /// stays empty.
        /// </summary>
        private void GetFoldersInRoot()
        {
            GetRootFolder();
            foreach (var folderKvp in _allFoldersById)
            {
                if (IsChildOfRootFolder(folderKvp.Value.Folder))
                {
                    _rootFolder.AppendChild(folderKvp.Value);
                    if ((MainFolder == null) && (string.Compare(folderKvp.Value.Title, _mainFolderTitle, true) == 0))
                        MainFolder = folderKvp.Value;
                }
            }
            if (MainFolder != null)
                MainFolder.GetAllSubFolders(MainSubFoldersById);
        }

        /// <summary>
        /// True if any parent reference is flagged IsRoot; a null IsRoot counts as false, and a
        /// folder with no parents is not in the root.
        /// </summary>
        private static bool IsChildOfRootFolder(File folder)
        {
            if (folder.Parents == null)
                return false;

            foreach (ParentReference parentFolder in folder.Parents)
            {
                if (parentFolder.IsRoot != null && parentFolder.IsRoot.Value)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Resolves each backslash path, for example A\B\C, under the main folder. GetFolder
        /// returns candidate lists of existing folders, and the longest one wins. CreateSubFolder
        /// then continues from that list's last folder. For example, if the longest list has 3
        /// folders, the third is called with start index 2. Results are deduplicated by id. With no
        /// names, the result holds only MainFolder; otherwise MainFolder itself is removed from the
        /// result.
        /// </summary>
        public List<NotebookFolder> GetFolders(List<string> folderNames)
        {
            var folders = new List<NotebookFolder>();
            var ids = new List<string>();
            GetMainFolder();

            foreach (string s in folderNames)
            {
                string[] parts = s.Split('\\');
                List<List<NotebookFolder>> existFolders = MainFolder.GetFolder(ref parts, 0);
                List<NotebookFolder> maxFolders = null;
                foreach (List<NotebookFolder> li in existFolders)
                {
                    if ((maxFolders == null) || (maxFolders.Count < li.Count))
                        maxFolders = li;
                }
                // An empty candidate list is treated as an error instead of falling back to
                // MainFolder.
                if (maxFolders == null)
                    throw new AldemexException(Lang.Log_FoldersEngineUnexpFolderMax, "");
                var folder = maxFolders[maxFolders.Count - 1].CreateSubFolder(parts, maxFolders.Count - 1);
                if (!ids.Contains(folder.Id))
                {
                    ids.Add(folder.Id);
                    folders.Add(folder);
                }
            }

            if (folders.Count <= 0)
                folders.Add(MainFolder);
            else if (folders.Contains(MainFolder))
                folders.Remove(MainFolder);
            return folders;
        }

        /// <summary>
        /// Relies on _rootFolder being set, which the constructor ensures through GetFoldersInRoot.
        /// </summary>
        private void GetMainFolder()
        {
            if (MainFolder != null)
                return;
            MainFolder = _rootFolder.CreateSubFolder(new[] { _mainFolderTitle }, 0);
        }

        /// <summary>
        /// Aligns a document's Drive parents with the folders resolved from targetFolderNames. An
        /// existing parent that is not a target is kept if it is a known folder outside the main
        /// subtree; otherwise the document is removed from it. Example: with parents X (outside
        /// main) and S (inside main) and target T, X is kept, S is removed and T receives the
        /// document. The file returned by MoveToThisFolder replaces googleDoc.
        /// </summary>
        public File UpdateFolders(IList<ParentReference> existingParentFolders, List<string> targetFolderNames, File googleDoc)
        {
            List<NotebookFolder> targetFolders = GetFolders(targetFolderNames);
            var targetFolderIds = new List<string>();
            var existingFoldersId = new List<string>();

            // The root folder never counts as a target id.
            foreach (NotebookFolder folder in targetFolders)
                if (folder != _rootFolder)
                    targetFolderIds.Add(folder.Id);

            foreach (ParentReference parentFolder in existingParentFolders)
            {
                existingFoldersId.Add(parentFolder.Id);
                if (!targetFolderIds.Contains(parentFolder.Id))
                {
                    if (!MainSubFoldersById.ContainsKey(parentFolder.Id) && _allFoldersById.ContainsKey(parentFolder.Id))
                    {
                        NotebookFolder existsFolder = _allFoldersById[parentFolder.Id];
                        if (!targetFolders.Contains(existsFolder))
                            targetFolders.Add(existsFolder);
                        if (!targetFolderIds.Contains(parentFolder.Id))
                            targetFolderIds.Add(parentFolder.Id);
                    }
                    else
                        RemoveFromFolder(parentFolder.Id, googleDoc);
                }
            }

            // Only folders that are not already among the existing parents are added, so kept
            // folders such as X are skipped, and the root is skipped too.
            foreach (NotebookFolder folder in targetFolders)
                if (!existingFoldersId.Contains(folder.Id) && folder != _rootFolder)
                    googleDoc = folder.MoveToThisFolder(googleDoc);

            return googleDoc;
        }

        /// <summary>
        /// Removes the document from one folder by deleting its child reference there, leaving its
        /// other parents untouched.
        /// </summary>
        private void RemoveFromFolder(string folderUid, File googleDoc)
        {
            _driveService.Children.Delete(folderUid, googleDoc.Id).ExecuteAsync();
        }

        /// <summary>
        /// Uploads the content as UTF-8, with null treated as empty, together with the file's
        /// metadata, and blocks until the upload finishes; it returns the server's updated file.
        /// </summary>
        public File UpdateContent(File googleDoc, string contentType, string content)
        {
            var stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(content ?? string.Empty));
            var updateRequest = _driveService.Files.Update(googleDoc, googleDoc.Id, stream, contentType);
            updateRequest.UploadAsync().Wait();
            return updateRequest.ResponseBody;
        }

        /// <summary>
        /// Collects categories only from parents inside the main folder's subtree; any other parent
        /// contributes nothing.
        /// </summary>
        internal List<FolderCategory> GetLotusCategories(IList<ParentReference> parentFolders)
        {
            var categories = new List<FolderCategory>();
            foreach (var parentFolder in parentFolders)
            {
                if (MainSubFoldersById.ContainsKey(parentFolder.Id))
                    categories.AddRange(MainSubFoldersById[parentFolder.Id].GetLotusCategories());
            }
            return categories;
        }

        /// <summary>
        /// True when any given parent id lies in the main folder's subtree; false for an empty
        /// list.
        /// </summary>
        public bool IsInMainFolders(List<string> parentFolders)
        {
            foreach (var folder in parentFolders)
            {
                if (MainSubFoldersById.ContainsKey(folder))
                    return true;
            }
            return false;
        }

        private static readonly ILog _log = LogManager.GetLogger(typeof(FoldersEngine));
    }

    /// <summary>
    /// Pairs a folder with a category string and an update time; GoogleNbEntryFolders uses the time
    /// to move a document's modified date forward.
    /// </summary>
    internal class FolderCategory
    {
        public readonly NotebookFolder Folder;
        public string Category;
        public DateTime Updated;

        public FolderCategory(NotebookFolder folder, string category, DateTime updated)
        {
            Folder = folder;
            Category = category;
            Updated = updated;
        }
    }
}
