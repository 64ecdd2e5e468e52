/*
 * Two visitors that fill a new item from the parts of a notebook entry. The Google creator copies
 * only the title onto a Drive File, and its other visits do nothing. The Lotus creator writes
 * Form, ExcludeFromView, Subject and Categories. It also rebuilds Body as multipart/related MIME,
 * with the content as the main part and each image as an inline child carrying a Content-ID. The
 * session's ConvertMime setting is turned off during MIME work and then restored.
 */
using System.Collections.Generic;
using System.Drawing;
using ValbeRix.Domino;
using Google.Apis.Drive.v2.Data;
using log4net;
using Net.Sgoliver.NRtfTree.Core;
using File = Google.Apis.Drive.v2.Data.File;
namespace ValbeRix.Notebook
{
    internal class GoogleNotebookCreator : BaseNotebookCreator
    {
        #region Static Fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleNotebookCreator));

        #endregion

        #region Fields

        private readonly File _googleEntry;
        private readonly FoldersEngine _foldersEngine;
        #endregion

        #region Constructors and Destructors

        public GoogleNotebookCreator(File googleEntry, FoldersEngine foldersEngine)
        {
            _googleEntry = googleEntry;
            _foldersEngine = foldersEngine;
        }

        #endregion

        #region Public Methods and Operators

        public override void Visit(BaseNbEntry acceptor)
        {
        }

        public override void Visit(BaseNbEntryTitle acceptor)
        {
            _googleEntry.Title = acceptor.Title;
        }

        public override void Visit(BaseNbEntryContent acceptor)
        {
        }

        public override void Visit(BaseNbEntryFolders acceptor)
        {
        }
        #endregion
    }

    internal class LotusNotebookCreator : BaseNotebookCreator
    {
        #region Static Fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusNotebookCreator));

        #endregion

        #region Fields

        private readonly NotesDocument _lotusDoc;
        private readonly NotebookIndex _index;
        private NotesDatabase _db;
        #endregion

        #region Constructors and Destructors

        public LotusNotebookCreator(NotesDocument lotusDoc, NotesDatabase db, bool isNewDoc, NotebookIndex index)
        {
            _lotusDoc = lotusDoc;
            _isNewDoc = isNewDoc;
            _index = index;
            _db = db;
        }

        #endregion

        #region Public Methods and Operators

        public override void Visit(BaseNbEntry acceptor)
        {
            // Check if new doc is not deleted or created in runtime
            if (!_lotusDoc.IsValid || _lotusDoc.IsDeleted) _log.Warn(Lang.Log_LotusNotebookCreatorBadDoc);
            //Fix form
            List<string> forms = LotusHelper.GetItemValue<string>(_lotusDoc, "Form", true);
            // Form becomes JournalEntry only when it is missing or its first value is empty. An
            // existing form is kept.
            if (!(forms != null && forms.Count > 0 && forms[0].Length > 0)) _lotusDoc.ReplaceItemValue("Form", "JournalEntry");
            // Always overwritten with the same two-value list.
            _lotusDoc.ReplaceItemValue("ExcludeFromView", new List<string> { "A", "D" }.ToArray());
        }

        public override void Visit(BaseNbEntryTitle acceptor)
        {
            // A null title is stored as an empty string.
            _lotusDoc.ReplaceItemValue("Subject", acceptor.Title ?? "");
        }

        public override void Visit(BaseNbEntryContent acceptor)
        {
            NotesDocument doc = _lotusDoc;
            bool convertMimeSession = NotesSession.Current.ConvertMime;
            // MIME is read and written raw while ConvertMime is off. The saved value is put back
            // at the end of this method.
            NotesSession.Current.ConvertMime = false;

            NotesMimeEntity bodyMime;
            string bound;
            using (NotesMimeEntity mime = GetDocMime(doc, "Body", out bodyMime, out bound))
            {
                // With no boundary in the existing MIME, one is built from "==" and the document's
                // UNID.
                if (string.IsNullOrEmpty(bound)) bound = "==" + doc.UniversalID;
                bound = bound.Replace("\n", "").Replace("\r", "").Replace("\t", "").Trim();
                // Control characters and a leading "--" are dropped. For example, "--==ABC\r\n"
                // becomes "==ABC".
                if (bound.Substring(0, 2) == "--") bound = bound.Substring(2);
                using (NotesMimeHeader contentType = mime.CreateHeader("Content-type"))
                {
                    // The multipart/related type lets the body refer to the image parts by their
                    // Content-ID.
                    contentType.SetHeaderValAndParams("multipart/related; boundary=\"" + bound + "\"");
                    NotesStream bodyStream =
                        NotesSession.Current.CreateStream();
                    bodyStream.WriteText(acceptor.Content, EOL_TYPE.EOL_NONE);
                    // The stream is rewound after writing so the whole text is read into the body
                    // part.
                    bodyStream.Position = 0;
                    // The body part gets the entry's content type with a UTF-8 charset, and no
                    // transfer encoding.
                    bodyMime.SetContentFromText(bodyStream, acceptor.ContentType + "; charset=UTF-8", MIME_ENCODING.ENC_NONE);

                    bodyStream.Close();
                }

                bodyMime.Dispose();
                // parse all images inside content
                foreach (KeyValuePair<string, Image> pair in acceptor.Images)
                {
                    NotesMimeEntity childMime = mime.CreateChildEntity(null);
                    var imageStream = new System.IO.MemoryStream();
                    // Each image is saved in its own format. The extension and MIME type are
                    // detected from the bytes, falling back to jpg and image/jpeg. For example,
                    // key "img1" with unrecognised bytes gives "Image.img1.jpg".
                    pair.Value.Save(imageStream, pair.Value.RawFormat);
                    string extension = "." + (LotusHelper.GetImageFormat(imageStream, false, false) ?? "jpg");
                    string name = "Image." + pair.Key + extension;
                    NotesStream imageNotesStream = NotesSession.Current.CreateStream();
                    imageNotesStream.Position = 0;
                    imageNotesStream.Write(imageStream.ToArray());
                    childMime.SetContentFromBytes(imageNotesStream, (LotusHelper.GetImageFormat(imageStream, false, true) ?? "image/jpeg") + ";name=\"" + name + "\"",
                                                  MIME_ENCODING.ENC_IDENTITY_BINARY);
                    imageNotesStream.Close();
                    NotesMimeHeader cid = childMime.CreateHeader("Content-ID");
                    // The Content-ID is "<key>", so the body can reference the image as cid:key.
                    cid.SetHeaderVal("<" + pair.Key + ">");

                    NotesMimeHeader dispositionHeader = childMime.CreateHeader("Content-Disposition");
                    dispositionHeader.SetHeaderValAndParams("inline; filename=\"" + name + "\"");
                }

                mime.Preamble = "This is a multipart message in MIME format.\r\n";
            }

            NotesSession.Current.ConvertMime = convertMimeSession;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the root MIME entity of the item, reduced to a single child for the body. Every
        /// other child and all root headers are removed, so the caller writes a fresh Content-type
        /// and image set. The boundary comes from the first entity that has a BoundaryStart up to
        /// where the search stops, or is null if none does. ConvertMime is restored even when an
        /// exception occurs.
        /// </summary>
        private static NotesMimeEntity GetDocMime(NotesDocument doc, string mimeName, out NotesMimeEntity bodyMime, out string boundary)
        {
            bool convertMimeSession = NotesSession.Current.ConvertMime;
            NotesSession.Current.ConvertMime = false;
            NotesMimeEntity outMime = null;
            boundary = null;
            try
            {
                outMime = doc.GetMimeEntity(mimeName);
                if (outMime == null)
                {
                    // An item of the same name that isn't MIME is removed first so a MIME entity
                    // can be created in its place.
                    doc.RemoveItem(mimeName);
                    outMime = doc.CreateMimeEntity(mimeName);
                }

                // Root headers are captured before the children change and are removed at the end.
                NotesMimeHeader[] headers = outMime.HeaderObjects;
                bodyMime = null;
                List<NotesMimeEntity> allMimes = LotusNbEntryContent.GetAllMimes(outMime);
                foreach (NotesMimeEntity mimeEntry in allMimes)
                {
                    if (string.IsNullOrEmpty(boundary) && !string.IsNullOrEmpty(mimeEntry.BoundaryStart))
                        boundary = mimeEntry.BoundaryStart;
                    // The loop stops at the first entity other than the root, and that entity
                    // becomes the body part.
                    if (mimeEntry != outMime && (bodyMime == null || ((mimeEntry.ContentType == "text") && (mimeEntry.ContentSubType == "html"))))
                    {
                        bodyMime = mimeEntry;
                        break;
                    }
                }

                // With no child at all, a new empty body part is created.
                if (bodyMime == null) bodyMime = outMime.CreateChildEntity(null);
                foreach (NotesMimeEntity mimeEntry in allMimes)
                {
                    // Old children such as earlier images are removed, so repeated visits don't
                    // accumulate parts.
                    if (mimeEntry != null && mimeEntry != outMime && mimeEntry != bodyMime) mimeEntry.Remove();
                }

                foreach (NotesMimeHeader header in headers) header.Remove();
            }
            finally
            {
                NotesSession.Current.ConvertMime = convertMimeSession;
            }

            return outMime;
        }

        public override void Visit(BaseNbEntryFolders acceptor)
        {
            // The folder names are stored as the Categories item.
            _lotusDoc.ReplaceItemValue("Categories", acceptor.Folders.ToArray());
        }

        #endregion
    }
}
