/*
 * Extracts a Notes document's Body into content text plus a content type. MIME bodies are
 * flattened with GetAllMimes, where an HTML part wins over a plain part, and HTML is reduced to
 * text when settings ask for plain content. Text items, or any body when HTML is off, are read as
 * plain text; otherwise an RTF export agent is run and its temp file is read. If no type has been
 * set by then, the item's text serves as the last resort. Session MIME conversion is switched off
 * during the read and restored in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ValbeRix.Domino;
using log4net;
using Majestic12;

namespace ValbeRix.Notebook
{
    internal class LotusNbEntryContent : BaseNbEntryContent
    {
        public LotusNbEntryContent(NotesDocument lotusDoc, NotesDatabase lotusDb, LotusNbEntry parent, Settings settings)
            : base(parent)
        {
            bool oldConvertMime = NotesSession.Current.ConvertMime;
            // With conversion off, MIME bodies come back as MIME parts rather than being
            // converted; the previous value is restored in finally.
            NotesSession.Current.ConvertMime = false;
            try
            {
                using (NotesItem itBody = lotusDoc.GetFirstItem("Body"))
                {
                    if (itBody != null)
                    {
                        if (itBody.Type == IT_TYPE.MIME_PART)
                        {
                            var all = GetAllMimes(itBody.GetMimeEntity());

                            string contentHtml = string.Empty;
                            string contentPlain = string.Empty;
                            foreach (var mime in all)
                            {
                                // Comparisons ignore case; when there are several text/html or
                                // text/plain parts, the last one of each kind in walk order wins.
                                if (string.Compare(mime.ContentType, "text", true) == 0)
                                    if (string.Compare(mime.ContentSubType, "html", true) == 0)
                                        contentHtml = mime.ContentAsText;
                                    else if (string.Compare(mime.ContentSubType, "plain", true) == 0)
                                        contentPlain = mime.ContentAsText;
                            }
                            // Entities are disposed only after their text has been copied out.
                            foreach (var mime in all)
                                mime.Dispose();

                            if (!string.IsNullOrEmpty(contentHtml))
                            {
                                _content = contentHtml;
                                _contentType = "text/html";
                            }
                            else if (!string.IsNullOrEmpty(contentPlain))
                            {
                                _content = contentPlain;
                                _contentType = "text/plain";
                            }

                            // HTML is flattened to its text chunks when settings ask for plain
                            // content.
                            if (_contentType == "text/html" && !settings.NbContentAsHtml)
                            {
                                _content = ConvertHtmlToPlain(_content);
                                _contentType = "text/plain";
                            }
                        }
                        else
                        {
                            // Text items are always read as plain text; rich bodies are read as
                            // plain text only when HTML is off.
                            if ((itBody.Type == IT_TYPE.Text) || (!settings.NbContentAsHtml))
                            {
                                _content = itBody.Text;
                                _contentType = "text/plain";
                            }
                            else
                            {
                                string tempFile = "";
                                try
                                {
                                    string tempDir = Path.GetTempPath();
                                    // The temp path is handed to the agent through a Notes
                                    // environment variable; the agent is expected to write
                                    // AldeMex_<NoteID>.rtf there.
                                    NotesSession.Current.SetEnvironmentString("AldeMex_TempPath", tempDir, false);
                                    tempFile = Path.Combine(tempDir, "AldeMex_" + lotusDoc.NoteID + ".rtf");

                                    // A leftover file from an earlier run is deleted first, so the
                                    // File.Exists check below sees only the agent's output.
                                    if (File.Exists(tempFile))
                                        File.Delete(tempFile);

                                    // If the agent is missing or fails, _contentType stays empty
                                    // and the plain-text fallback below applies.
                                    NotesAgent noteToRtfAgent = ExportHandler.GetAgent(lotusDb, "(SaveBodyToRtf)");
                                    if (noteToRtfAgent != null)
                                    {
                                        bool success = false;
                                        try
                                        {
                                            noteToRtfAgent.Run(lotusDoc.NoteID);
                                            success = true;
                                        }
                                        catch (Exception ex)
                                        {
                                            _log.WarnFormat("Can't run exporting to RTF agent, plain text will be retrieved, message: {0}", ex.Message);
                                        }
                                        if (success && File.Exists(tempFile))
                                        {
                                            _content = ExportHandler.GetRtfFileContent(tempFile, lotusDoc.UniversalID);
                                            _contentType = "application/rtf";
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    _log.WarnFormat("Can't get Body content with Notes Agent. Unid: {0}", lotusDoc.UniversalID);
                                }
                                // Removal of the temp file is attempted even after errors, and its
                                // failures are ignored.
                                try
                                {
                                    File.Delete(tempFile);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }

                        // This is reached when no MIME text part and no RTF result produced a
                        // type.
                        if (string.IsNullOrEmpty(_contentType))
                        {
                            try
                            {
                                _content = itBody.Text;
                                _contentType = "text/plain";
                            }
                            catch (Exception ex)
                            {
                                _log.WarnFormat("Can't get item text value: {0}, Type: {1}", ex.Message, itBody.Type);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Other failures are logged with the document id and rethrown, while finally still
                // restores ConvertMime.
                _log.WarnFormat("Error in LotusNbEntryContent.ctr: {0}, Unid: {1}", ex.Message, lotusDoc.UniversalID);
                throw;
            }
            finally
            {
                NotesSession.Current.ConvertMime = oldConvertMime;
            }
        }

        /// <summary>
        /// Keeps only the text chunks and drops every tag; the chunks are joined with no
        /// separators.
        /// </summary>
        static private string ConvertHtmlToPlain(string html)
        {
            var parserMain = new HTMLparser(html);
            HTMLchunk curChunk;
            var documentStream = new MemoryStream();

            while ((curChunk = parserMain.ParseNext()) != null)
            {
                if (curChunk.oType == HTMLchunkType.Text)
                {
                    WriteText(curChunk.GenerateHTML(), documentStream);
                }
            }

            return Encoding.UTF8.GetString(documentStream.ToArray());
        }

        static private void WriteText(string txt, MemoryStream stream)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(txt);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Walks depth-first in pre-order: each entity is followed by all of its descendants, then
        /// by its next sibling. Example: a root with children A (which has child A1) and B yields
        /// root, A, A1, B. A null argument returns an empty list.
        /// </summary>
        internal static List<NotesMimeEntity> GetAllMimes(NotesMimeEntity parMime)
        {
            var listMimes = new List<NotesMimeEntity>();

            if (parMime == null)
                return listMimes;

            for (NotesMimeEntity mimeChild = parMime; mimeChild != null; mimeChild = mimeChild.GetNextSibling())
            {
                listMimes.Add(mimeChild);
                listMimes.AddRange(GetAllMimes(mimeChild.GetFirstChildEntity()));
            }
            return listMimes;
        }

        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusNbEntryContent));
    }
}
