/*
 * Builds a tree of Google Drive folders and matches it against backslash-separated category paths.
 * Each NotebookFolder wraps one Drive folder and keeps the ids of its non-root parents.
 * AddParentFolders, run over a dictionary of all folders, then links parents and children in both
 * directions. GetFolder walks down the children to find the chains that match a path.
 * CreateSubFolder adds any missing levels through the Drive API. GetLotusCategories walks up the
 * parents to rebuild category paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using log4net;
// ReSharper disable InconsistentNaming

namespace ValbeRix.Notebook
{
    internal class NotebookFolder
    {
        #region Properties

        public global::Google.Apis.Drive.v2.Data.File Folder
        {
            get { return _folder; }
        }

        public string Title
        {
            get { return _title; }
        }

        public string Id
        {
            get { return _id; }
        }

        public List<String> ParentFolderIds
        {
            get { return _parentFolderIds; }
        }

        public Dictionary<string, NotebookFolder> ChildFolders
        {
            get { return _childFolders; }
        }
        #endregion
        #region Private

        private readonly global::Google.Apis.Drive.v2.Data.File _folder;
        private readonly FoldersEngine _foldersEngine;
        private readonly DriveService _driveService;
        private readonly string _title;
        private readonly DateTime _updated = DateTime.MinValue;
        private readonly string _id;
        private readonly List<String> _parentFolderIds = new List<String>();
        private readonly Dictionary<string, NotebookFolder> _parentFolders = new Dictionary<string, NotebookFolder>();
        private readonly Dictionary<string, NotebookFolder> _childFolders = new Dictionary<string, NotebookFolder>();
        private static readonly ILog _log = LogManager.GetLogger(typeof(NotebookFolder));
        private readonly Settings _settings;
        #endregion

        /// <summary>
        /// With a null folder, only the settings and service are stored, so the title, id and
        /// folders engine stay null.
        /// </summary>
        public NotebookFolder(global::Google.Apis.Drive.v2.Data.File folder, FoldersEngine foldersEngine, DriveService driveService, Settings settings)
        {
            _settings = settings;
            _driveService = driveService;
            if (folder != null)
            {
                _folder = folder;
                _foldersEngine = foldersEngine;
                _title = folder.Title;
                _id = folder.Id;
                _updated = folder.ModifiedDate.HasValue ? folder.ModifiedDate.Value : DateTime.MinValue;
                foreach (var parent in _folder.Parents)
                {
                    // Root parents are skipped, so a top-level folder has no parent ids and later
                    // has no parent links.
                    if (parent.IsRoot == null || !(bool)parent.IsRoot)
                        _parentFolderIds.Add(parent.Id);
                }
            }
        }

        /// <summary>
        /// Parent ids that are not in allFolders are skipped. Call this once per folder, because a
        /// second call adds the same keys to _parentFolders again and Dictionary.Add throws.
        /// </summary>
        public void AddParentFolders(Dictionary<string, NotebookFolder> allFolders)
        {
            foreach (var parentId in _parentFolderIds)
            {
                if (!allFolders.ContainsKey(parentId)) continue;
                _parentFolders.Add(parentId, allFolders[parentId]);
                allFolders[parentId].AppendChild(this);
            }
        }

        public void AppendChild(NotebookFolder childFolder)
        {
            // Children are keyed by id, so linking the same child twice keeps a single entry.
            if (!_childFolders.ContainsKey(childFolder._id))
                _childFolders.Add(childFolder._id, childFolder);
        }

        /// <summary>
        /// Returns every chain that starts with this folder and follows child folders matching
        /// foldersArr from index subCatNum onward. If nothing deeper matches, the result is the
        /// single chain [this]. For example, with ["Root","X","Y"], subCatNum 1 and a child X that
        /// has a child Y, the result is [[this, X, Y]].
        /// </summary>
        public List<List<NotebookFolder>> GetFolder(ref string[] foldersArr, int subCatNum)
        {
            var res = new List<List<NotebookFolder>>() { new List<NotebookFolder>() { this } };
            if (subCatNum > foldersArr.Length - 1 || string.IsNullOrEmpty(foldersArr[subCatNum])) 
                return res;
            
            // The length check runs first, so this depth limit only applies while segments remain.
            if (subCatNum > 100) 
                throw new AldemexException(Lang.Log_NotebookFolderTooManyIter, "");

            var childList = new List<List<NotebookFolder>>();
            // проходим по каждой подпапке в текущей папке
            foreach (var folder in _childFolders)
            {
                // если имя Category Lots (foldersArr[subCatNum]) совпадает с именем подпапки (возможно, составным типа "cat1\\cat2\\")
                if (!CompareFolder(folder.Value.Title, ref foldersArr, subCatNum)) continue;
                // то ищем соответствия подпапок папки с именем Notebook (folder - имя папки соответствующией подкатегории Category Lots) по подкатегориям Category Lots
                var childChains = folder.Value.GetFolder(ref foldersArr, subCatNum + 1);
                // Each child chain already begins with the child; this folder is put in front of
                // it below.
                if (childChains != null)
                    childList.AddRange(childChains);
            }

            // если ничего не нашлось
            if (childList.Count <= 0) return res;
            res = new List<List<NotebookFolder>>();
            foreach (var childArr in childList)
            {
                var curList = new List<NotebookFolder>() { this };
                curList.AddRange(childArr);
                res.Add(curList);
            }
            return res;
        }

        /// <summary>
        /// A Drive title may contain backslashes and so span several segments. It matches when it
        /// equals those segments joined with a backslash, ignoring case. For example, the title
        /// "cat1\cat2" with ["a","cat1","cat2","d"] at subCatNum 1 gives titleLevels 2 and a match.
        /// The array then becomes ["a","cat1\cat2","d"], so the next level, index 2, reads "d".
        /// Because the array is passed by ref, the later sibling comparisons and the caller see the
        /// shortened array.
        /// </summary>
        private static bool CompareFolder(string googleFolder, ref string[] lotuFoldersArr, int subCatNum)
        {
            var titleLevels = googleFolder.Split(new[] { "\\" }, StringSplitOptions.None).Length;
            if (subCatNum + titleLevels > lotuFoldersArr.Length) return false;
            var matchedSegments = new List<string>();
            for (var i = subCatNum; i < subCatNum + titleLevels; i++)
                matchedSegments.Add(lotuFoldersArr[i]);
            if (string.Compare(googleFolder, string.Join("\\", matchedSegments.ToArray()), true) != 0) return false;
            if (titleLevels > 1)
            {
                var mergedSegments = new List<string>();
                for (var i = 0; i < subCatNum; i++)
                    mergedSegments.Add(lotuFoldersArr[i]);
                mergedSegments.Add(googleFolder);
                for (var i = subCatNum + titleLevels; i < lotuFoldersArr.Length; i++)
                    mergedSegments.Add(lotuFoldersArr[i]);
                lotuFoldersArr = mergedSegments.ToArray();
            }
            return true;
        }

        /// <summary>
        /// Creates one Drive folder for each segment from subCatNum to the end, each inside the
        /// previous one, and returns the deepest. When no segment remains, it returns this folder.
        /// </summary>
        internal NotebookFolder CreateSubFolder(string[] foldersArr, int subCatNum)
        {
            var res = this;
            if (subCatNum <= foldersArr.Length - 1)
            {
                var newDocFolder = new global::Google.Apis.Drive.v2.Data.File { Title = foldersArr[subCatNum], MimeType = "application/vnd.google-apps.folder" };
                if (newDocFolder.Parents == null)
                    newDocFolder.Parents = new List<ParentReference>();
                newDocFolder.Parents.Add(new ParentReference { Id = _id });

                newDocFolder = CreateDocument(newDocFolder);
                res = new NotebookFolder(newDocFolder, _foldersEngine, _driveService, _settings);
                // Links the new folder locally so that later GetFolder calls find it without a
                // reload.
                AppendChild(res);
                res = res.CreateSubFolder(foldersArr, subCatNum + 1);
            }
            return res;
        }

        internal global::Google.Apis.Drive.v2.Data.File CreateDocument(global::Google.Apis.Drive.v2.Data.File newDocFolder)
        {
            try
            {
                var folderRequest = _driveService.Files.Insert(newDocFolder);
                // Blocks on the async call. A failure is rethrown after a warning is logged with
                // this folder's title.
                return folderRequest.ExecuteAsync().Result;
            }
            catch (Exception ex)
            {
                _log.WarnFormat("Can't insert file to folder \"{0}\": {1}", _folder.Title, ex.Message, ex);
                throw;
            }
        }

        internal global::Google.Apis.Drive.v2.Data.File MoveToThisFolder(global::Google.Apis.Drive.v2.Data.File doc)
        {
            try
            {
                var parent = new ParentReference { Id = _folder.Id };
                    // Adds this folder as a further parent and does not remove the file's existing
                    // parents.
                    var request = _driveService.Parents.Insert(parent, doc.Id);
                request.ExecuteAsync().Wait();
                // Fetches the file again so that the returned metadata includes the new parent.
                var getFileRequest = _driveService.Files.Get(doc.Id);
                return getFileRequest.ExecuteAsync().Result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds category paths by going up through the parents. Each parent category gets this
        /// folder's title appended, and the newer of the two modified dates is kept. For Main→A→B,
        /// A's parent is the main folder, which returns nothing, so A yields "A" and B yields
        /// "A\B". A folder with several parents yields one category per parent path.
        /// </summary>
        public List<FolderCategory> GetLotusCategories()
        {
            var res = new List<FolderCategory>();
            var parentCategories = new List<FolderCategory>();
            foreach (var parent in _parentFolders)
                parentCategories.AddRange(parent.Value.GetLotusCategories());
            var curUpdate = _folder.ModifiedDate.HasValue ? _folder.ModifiedDate.Value : DateTime.MinValue;
            foreach (var category in parentCategories)
            {
                res.Add(new FolderCategory(this, category.Category + "\\" + _title, category.Updated > curUpdate ? category.Updated : curUpdate));
            }

            // A folder with no parent category gets its own title alone, except the main folder,
            // which stays out of every path.
            if (res.Count <= 0 && this != _foldersEngine.MainFolder)
                res.Add(new FolderCategory(this, _title, curUpdate));
            return res;
        }

        #region Get All Subfolders
        /// <summary>
        /// Collects this folder and all its descendants, depth first, into the dictionary. The id
        /// check stops repeat visits when a folder is reached through more than one parent.
        /// </summary>
        public void GetAllSubFolders(Dictionary<string, NotebookFolder> mainSubfoldersById)
        {
            if (mainSubfoldersById.ContainsKey(_id)) return;
            mainSubfoldersById.Add(_id, this);
            foreach (var child in _childFolders)
                child.Value.GetAllSubFolders(mainSubfoldersById);
        }

        #endregion
    }
}
