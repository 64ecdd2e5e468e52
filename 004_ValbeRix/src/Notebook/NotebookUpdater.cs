/*
 * A visitor that copies the visited notebook entry's id, title, content and folders onto the entry
 * given to the constructor.
 */
using System.Collections.Generic;
namespace ValbeRix.Notebook
{
    internal class NotebookUpdater : BaseVisitorNbEntries
    {
        private BaseNbEntry _doc;

        public NotebookUpdater(BaseNbEntry doc)
        {
            _doc = doc;
        }

        public override void Visit(BaseNbEntry acceptor)
        {
            base.Visit(acceptor);

            // A Lotus entry supplies its Unid, any other its Id; the other key on _doc is left
            // alone.
            if (DocType.Lotus == acceptor.DocType)
                _doc.Unid = acceptor.Unid;
            else
                _doc.Id = acceptor.Id;
        }

        public override void Visit(BaseNbEntryTitle acceptor)
        {
            _doc.Title.Title = acceptor.Title;
        }

        public override void Visit(BaseNbEntryContent acceptor)
        {
            if (null == _doc.Content)
                _doc.Content = new BaseNbEntryContent(_doc);

            // The old content moves to ContentPrev before it is overwritten.
            _doc.Content.ContentPrev = _doc.Content.Content;
            _doc.Content.Content = acceptor.Content;
            _doc.Content.ContentType = acceptor.ContentType;

            // New dictionary, same Image objects: later changes to the acceptor's dictionary do
            // not reach _doc, but the images themselves are shared.
            _doc.Content.Images = new Dictionary<string, System.Drawing.Image>(acceptor.Images);
        }

        public override void Visit(BaseNbEntryFolders acceptor)
        {
            _doc.Folders.Folders = new List<string>(acceptor.Folders);
        }
    }
}
