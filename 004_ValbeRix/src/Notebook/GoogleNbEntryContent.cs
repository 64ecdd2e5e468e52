/*
 * Loads a Drive document's body for the notebook sync and records whether it changed.
 * RetrieveGoogleContent picks an export link for HTML or plain text according to settings, falling
 * back to the download URL. It fetches the link through the Drive service's HTTP client and keeps
 * the media type the server returns. HTML is rewritten by ParseHtmlToMime, which folds stylesheet
 * rules into inline style attributes and keeps only the markup inside body, with
 * ParserOneStyleSheet building the selector map. A content hash compared against the index decides
 * whether the entry's modified time advances to its edited time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using log4net;
using Majestic12;
using File = Google.Apis.Drive.v2.Data.File;

namespace ValbeRix.Notebook
{
    internal class GoogleNbEntryContent : BaseNbEntryContent
    {
        private readonly GoogleNbEntry _googleNbEntry;
        private readonly File _doc;
        private readonly DriveService _driveService;
        private readonly NotebookIndex _index;
        private readonly Settings _settings;

        public GoogleNbEntryContent(GoogleNbEntry googleNbEntry, File doc, DriveService driveService, NotebookIndex index, GoogleNbEntry parent, Settings settings)
            : base(parent)
        {
            _googleNbEntry = googleNbEntry;
            _doc = doc;
            _driveService = driveService;
            _index = index;
            _settings = settings;
        }

        public void RetrieveGoogleContent()
        {
            // This is the requested type only; it is replaced below by the type the server
            // actually returned.
            _contentType = _settings.NbContentAsHtml ? "text/html" : "text/plain";

            string url;
            // The export link for the wanted type is preferred and DownloadUrl comes next; with
            // neither, content stays unset and the method returns without touching the index.
            if ((_doc.ExportLinks != null) && _doc.ExportLinks.ContainsKey(_contentType))
                url = _doc.ExportLinks[_contentType];
            else if (!string.IsNullOrWhiteSpace(_doc.DownloadUrl))
                url = _doc.DownloadUrl;
            else
                return;

            var response = _driveService.HttpClient.GetAsync(url).Result;
            if (!response.IsSuccessStatusCode)
                throw new Exception(String.Concat("Can't read document content (", _doc.Id, "). Status: ",
                                                  response.StatusCode, " ", response.ReasonPhrase));

            // The media type from the response header decides how the text is handled below.
            _contentType = response.Content.Headers.ContentType.MediaType;

            var content = response.Content.ReadAsStringAsync().Result;
            // Any media type containing "html" goes through the inliner, which hands back an empty
            // dictionary as _images.
            if (_contentType.ToLower().Contains("html"))
                _content = ParseHtmlToMime(content, out _images);
            else
                _content = content;

            // When the stored hash differs and EditedTime is later than ModifiedTime, ModifiedTime
            // is raised to a copy of EditedTime; the new hash is stored either way.
            string hash = StringUtils.GetHashStr(_content, false);
            if (_index.GetContentHash(_doc.Id) != hash)
            {
                if (_googleNbEntry.EditedTime > _googleNbEntry.ModifiedTime)
                    _googleNbEntry.ModifiedTime = new DateTime(_googleNbEntry.EditedTime.Ticks);
            }
            _index.SetContentHash(_doc.Id, hash);
        }

        /// <summary>
        /// Streams chunks from the HTML parser. Text inside style tags feeds the selector map, so
        /// only rules whose style block comes before an element can apply to it. Chunks inside
        /// body, but not the body tags, are re-emitted. Each opening tag gathers its style
        /// attribute, the rules for its tag name and the rules for each lowercased class as
        /// ".name". The pieces are split on semicolons, trimmed, stripped of empties, sorted and
        /// written back as one style attribute, and the class attribute is dropped. Example: &lt;p
        /// class="c1" style="color:red"&gt; with .c1{font-weight:bold} gives
        /// style="color:red;font-weight:bold".
        /// </summary>
        private static string ParseHtmlToMime(string content, out Dictionary<string, Image> images)
        {
            images = new Dictionary<string, Image>();

            var parserMain = new HTMLparser(content);
            HTMLchunk curChunk;
            var classes = new Dictionary<string, List<string>>();
            bool isStyle = false;
            bool isBody = false;
            var documentStream = new MemoryStream();

            while ((curChunk = parserMain.ParseNext()) != null)
            {
                if (curChunk.sTag == "style")
                    isStyle = curChunk.oType == HTMLchunkType.OpenTag;
                bool isBodyTag = curChunk.sTag == "body";
                if (isBodyTag)
                    isBody = curChunk.oType == HTMLchunkType.OpenTag;
                // Only text chunks between an opening and a closing style tag are read as
                // stylesheet text.
                if (isStyle && curChunk.oType == HTMLchunkType.Text)
                    ParserOneStyleSheet(curChunk.oHTML, classes);

                if (!isBodyTag && isBody)
                {
                    if (curChunk.oType == HTMLchunkType.OpenTag)
                    {
                        string classAttr = null;
                        string styleAttr = "";

                        if (curChunk.oParams.ContainsKey("class"))
                        {
                            classAttr = (string)curChunk.oParams["class"];
                            curChunk.oParams.Remove("class");
                        }
                        if (curChunk.oParams.ContainsKey("style"))
                        {
                            styleAttr = (string)curChunk.oParams["style"];
                            curChunk.oParams.Remove("style");
                        }

                        var style = new List<string>();

                        if (!string.IsNullOrEmpty(styleAttr))
                            style.AddRange(new List<string>(styleAttr.Split(';')));
                        if (classes.ContainsKey(curChunk.sTag))
                            style.Add(string.Join(";", classes[curChunk.sTag].ToArray()));

                        if (!string.IsNullOrEmpty(classAttr))
                        {
                            string[] cls = classAttr.ToLower().Split(' ');
                            foreach (var coClass in cls)
                            {
                                string classKey = "." + coClass.Trim();
                                if (classes.ContainsKey(classKey))
                                    style.Add(string.Join(";", classes[classKey].ToArray()));
                            }
                        }

                        if (style.Count > 0)
                        {
                            var styleCleaned = new List<string>();
                            foreach (var styl in style)
                            {
                                if (!string.IsNullOrEmpty(styl))
                                {
                                    string[] st = styl.Split(';');
                                    for (int i = 0; i < st.Length; i++)
                                    {
                                        string trim = st[i].Trim();
                                        if (!string.IsNullOrEmpty(trim))
                                            styleCleaned.Add(trim);
                                    }
                                }
                            }
                            // Sorting gives a stable order regardless of where each declaration
                            // came from; duplicate declarations are kept.
                            styleCleaned.Sort();
                            curChunk.oParams.Add("style", string.Join(";", styleCleaned.ToArray()));
                        }

                        if ((curChunk.sTag == "img") && curChunk.oParams.ContainsKey("src"))
                        {
                            // Images that have a src are renamed to the tag imgtmp in the output.
                            curChunk.sTag = "imgtmp";
                        }
                    }

                    WriteText(curChunk.GenerateHTML(), documentStream);
                }
            }

            return Encoding.UTF8.GetString(documentStream.ToArray());
        }

        private static void WriteText(string txt, MemoryStream stream)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(txt);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Scans one character at a time. Text before "{" is the selector, with line breaks
        /// dropped, and text up to "}" is the declaration block. At "}" the selector is trimmed and
        /// lowercased, and its block is appended to that selector's list. Example: "p {a:1} .x{b:2}
        /// p{c:3}" gives p -&gt; [a:1, c:3] and .x -&gt; [b:2].
        /// </summary>
        private static void ParserOneStyleSheet(string styleSheet, Dictionary<string, List<string>> classes)
        {
            bool isDefinition = false;

            int i = -1;
            string selector = string.Empty;
            string declarations = string.Empty;

            // i starts at -1 and is incremented before use, so the loop visits indexes 0 through
            // Length-1.
            while (i++ < styleSheet.Length - 1)
            {
                string cur = styleSheet.Substring(i, 1);
                if (cur == "}")
                {
                    isDefinition = false;
                    selector = selector.Trim().ToLower();
                    if (!classes.ContainsKey(selector))
                        classes.Add(selector, new List<string> { declarations });
                    else
                    {
                        // An existing selector gets the new block appended after its earlier ones.
                        List<string> oldStyles = classes[selector];
                        oldStyles.Add(declarations);
                        classes.Remove(selector);
                        classes.Add(selector, oldStyles);
                    }
                    selector = string.Empty;
                    declarations = string.Empty;
                    continue;
                }
                if (cur == "{")
                {
                    isDefinition = true;
                    continue;
                }
                if (!isDefinition)
                {
                    if ((cur != "\n") && (cur != "\r"))
                        selector += cur;
                    continue;
                }
                declarations += cur;
            }
        }

        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleNbEntryContent));
    }
}
