/*
 * Builds an entry's category list from the parents of the Drive document that lie inside the main
 * folder's subtree. It stores the folder-to-category map in the index under the document id. A
 * folder that is new for the document, or whose category differs from the stored one, counts as
 * changed. In that case, if the folder's update time is later than the document's modified date,
 * the date moves forward to that time. Only the first category per folder id is stored.
 */
using System;
using System.Collections.Generic;
using Google.Apis.Drive.v2.Data;

namespace ValbeRix.Notebook
{
    internal class GoogleNbEntryFolders : BaseNbEntryFolders
    {
        public GoogleNbEntryFolders(File doc, FoldersEngine foldersEngine, NotebookIndex index, GoogleNbEntry parent)
            : base(parent)
        {
            _folders = new List<string>();

            var oldStore = index.GetDocFolders(doc.Id);
            var newStore = new BaseIndex();

            var folders = foldersEngine.GetLotusCategories(doc.Parents);
            var foldersCollectionById = new Dictionary<string, FolderCategory>();

            foreach (var fld in folders)
            {
                _folders.Add(fld.Category);

                if (!newStore.ContainsKey(fld.Folder.Id))
                    newStore.Add(fld.Folder.Id, fld.Category);
                if (!foldersCollectionById.ContainsKey(fld.Folder.Id))
                    foldersCollectionById.Add(fld.Folder.Id, fld);

                bool notify = false;
                if (!oldStore.ContainsKey(fld.Folder.Id))
                    notify = true;
                else if (oldStore[fld.Folder.Id] != fld.Category)
                    notify = true;

                // A missing ModifiedDate counts as DateTime.MinValue, so any changed folder with a
                // real update time replaces it.
                DateTime docModified = doc.ModifiedDate.HasValue ? doc.ModifiedDate.Value : DateTime.MinValue;
                if (notify && fld.Updated > docModified)
                    doc.ModifiedDate = fld.Updated;
            }

            index.SetDocFolders(doc.Id, newStore);
        }
    }
}
