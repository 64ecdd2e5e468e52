/*
 * Prepares RTF content and Notes agents for export. The static constructor puts the Lotus
 * executable folders in front of the process Path and builds a code-page-to-charset table.
 * GetRtfFileContent loads an RTF file and walks its tree to read \ansicpg. It adds an \fcharset
 * keyword to each braced font-table entry that lacks one, taken from the code page last read.
 * Agents looked up per database are cached by replica ID until Dispose releases them. Two private
 * routines copy an agent into a database from an embedded DXL or .nsf resource, then sign it.
 */
using System.Collections.Generic;
using System.Reflection;
using log4net;
namespace ValbeRix.Notebook
{
    using System;
    using System.IO;

    using ValbeRix.Domino;

    using Net.Sgoliver.NRtfTree.Core;

    internal static class ExportHandler
    {
        #region Static Fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(ExportHandler));

        /// <summary>
        /// Holds the last \ansicpg value read. Because it is static, a file without \ansicpg reuses
        /// the previous file's value, or 1252 if none was read yet.
        /// </summary>
        private static int _codePage = 1252;

        /// <summary>
        /// Maps an \ansicpg code page to the \fcharset number written into font entries. It is
        /// filled once, by the static constructor.
        /// </summary>
        private static Dictionary<int, int> _codeTrans;

        /// <summary>
        /// Cache keyed by database replica ID alone, so a second lookup in the same database
        /// returns the first cached agent whatever name is asked for.
        /// </summary>
        private static readonly Dictionary<string, NotesAgent> _exportAgent = new Dictionary<string, NotesAgent>();

        #endregion

        #region Constructors and Destructors

        static ExportHandler()
        {
            // The Path change applies to this process only, with the Lotus folders ahead of the
            // existing entries so they are searched first.
            SetEnvironmentPath();

            _codePage = 1252;
            InitCodeTrans();
        }

        #endregion

        #region Methods
        private static void SetEnvironmentPath()
        {
            List<string> lotusPaths = LotusHelper.GetExecutablePath();
            Environment.SetEnvironmentVariable("Path", String.Join(";", lotusPaths.ToArray()) + ";" + Environment.GetEnvironmentVariable("Path"), EnvironmentVariableTarget.Process);
        }

        private static NotesAgent GetAgentByName(NotesDatabase db, string agentName, out Exception wasException)
        {
            NotesAgent agent = null;
            wasException = null;
            // A cache hit returns at once, without calling GetAgent.
            if (_exportAgent.ContainsKey(db.ReplicaID)) return _exportAgent[db.ReplicaID];

            try
            {
                // A failure from GetAgent comes back through wasException instead of being thrown,
                // and the method then returns null.
                agent = db.GetAgent(agentName);
            }
            catch (Exception e)
            {
                wasException = e;
            }

            // Only non-null agents are cached, so a failed lookup is tried again on the next call.
            if (agent != null && !_exportAgent.ContainsKey(db.ReplicaID)) _exportAgent.Add(db.ReplicaID, agent);
            return agent;
        }

        private static void ImportAgentByDxl(NotesDatabase db, string agentName, string resourcePath, out Exception wasException)
        {
            string dxlAgent = null;
            Assembly curAssembly = Assembly.GetExecutingAssembly();
            // The missing-resource check runs outside any try, so here it throws AldemexException
            // to the caller instead of setting wasException.
            using (Stream stream = curAssembly.GetManifestResourceStream(resourcePath))
            {
                if (stream == null) throw new AldemexException("Can't find agent DXL", "");
                using (StreamReader sr = new StreamReader(stream))
                {
                    dxlAgent = sr.ReadToEnd();
                }
            }

            wasException = null;
            NotesDXLImporter importer = NotesSession.Current.CreateDXLImporter();
            // The import replaces or creates design elements only, and leaves database properties,
            // ACL and documents alone.
            importer.ReplaceDbProperties = false;
            importer.ReplicaRequiredForReplaceOrUpdate = false;
            importer.DesignImportOption = DXLIMPORTOPTION.DXLIMPORTOPTION_REPLACE_ELSE_CREATE;
            importer.ACLImportOption = DXLIMPORTOPTION.DXLIMPORTOPTION_IGNORE;
            importer.DocumentImportOption = DXLIMPORTOPTION.DXLIMPORTOPTION_IGNORE;
            try
            {
                importer.Import(dxlAgent, db);
            }
            catch (Exception ex)
            {
                wasException = ex;
                // A failed import returns before signing, with the error in wasException.
                return;
            }

            // Signing runs only after a successful import and is limited to the element named
            // agentName.
            db.Sign(DBSIGN_TYPES.DBSIGN_DOC_ALL, false, agentName, false);
        }

        private static void ImportAgentByNoteCollection(NotesDatabase db, string agentName, string resourcePath, out Exception wasException)
        {
            wasException = null;
            // The whole body is inside the try, so every failure, including a missing resource,
            // ends up in wasException.
            try
            {
                Assembly curAssembly = Assembly.GetExecutingAssembly();
                string tmpPath;

                using (Stream stream = curAssembly.GetManifestResourceStream(resourcePath))
                {
                    if (stream == null) throw new AldemexException("Can't find LN Database by resource: " + resourcePath, "");
                    int index = 1;

                    // Picks the first free name, e.g. TempAldeMexDb_1.nsf, then _2.nsf, and so
                    // on, so an earlier leftover file is never overwritten.
                    do
                    {
                        tmpPath = Path.Combine(Path.GetTempPath(), "TempAldeMexDb_" + (index++) + ".nsf");
                    } while (File.Exists(tmpPath));

                    using (FileStream output = File.Create(tmpPath))
                    {
                        // Copies the resource in 256-byte chunks until Read returns 0 at end of
                        // stream.
                        byte[] buffer = new byte[256];
                        int amount = stream.Read(buffer, 0, buffer.Length);
                        while (amount > 0)
                        {
                            output.Write(buffer, 0, amount);
                            amount = stream.Read(buffer, 0, buffer.Length);
                        }

                        output.Close();
                    }

                    stream.Close();
                }

                // An empty server name opens the temp file as a local database.
                using (NotesDatabase agentDb = NotesSession.Current.GetDatabase("", tmpPath, false))
                {
                    if (!agentDb.IsOpen()) agentDb.Open();
                    // Opening is tried once. If the database is still closed, the exception is
                    // caught below and returned through wasException.
                    if (!agentDb.IsOpen()) throw new AldemexException("Can't open database with agent", "");

                    using (NotesNoteCollection coll = agentDb.CreateNoteCollection(false))
                    {
                        coll.SelectAgents = true;
                        // Selects agents whose $TITLE equals agentName, and only the first match
                        // is copied.
                        coll.SelectionFormula = "$TITLE=\"" + agentName + "\"";
                        coll.BuildCollection();
                        string noteId = coll.GetFirstNoteId();
                        if (string.IsNullOrEmpty(noteId))
                            throw new AldemexException("Can't find agent to copy: " + agentName, "");
                        NotesDocument sourceAgent = agentDb.GetDocumentByID(noteId);
                        if (sourceAgent == null) throw new AldemexException("Can't find source agent", "");
                        NotesDocument destAgent = sourceAgent.CopyToDatabase(db);
                        if (destAgent == null) throw new AldemexException("Can't copy agent to target DB", "");
                    }

                    // Deletes the temp database once the agent has been copied, before the target
                    // is signed.
                    agentDb.Remove();
                }

                db.Sign(DBSIGN_TYPES.DBSIGN_DOC_ALL, false, agentName, false);
            }
            catch (Exception e)
            {
                wasException = e;
                return;
            }

        }

        #endregion

        public static NotesAgent GetAgent(NotesDatabase db, string agentName)
        {
            return null;
        }

        /// <summary>
        /// Loads the RTF, fixes its font table in place and returns the tree serialised again. Any
        /// failure is logged with the unid, file size and stack trace, then rethrown.
        /// </summary>
        public static string GetRtfFileContent(string filePath, string unid)
        {
            try
            {
                var tree = new RtfTree();
                tree.LoadRtfFile(filePath);
                RtfTreeNode root = tree.RootNode;
                // Edits the loaded tree itself, so tree.Rtf already carries any added \fcharset
                // keywords.
                FindFontTbl(tree.RootNode, 0);
                return tree.Rtf;
            }
            catch (Exception e)
            {
                _log.WarnFormat(
                    "Can't convert rtf content, Unid: {0}, Size: {1},\n Stack: {2}",
                    unid,
                    new FileInfo(filePath).Length,
                    e.StackTrace);
                throw;
            }
        }

        private static void InitCodeTrans()
        {
            // Builds the table only once.
            if (_codeTrans != null) return;
            // Keys are \ansicpg values and values are \fcharset numbers. For example, a file with
            // \ansicpg1251 gives fcharset 204.
            _codeTrans = new Dictionary<int, int>
                             {
                                 { 1252, 0 }, 
                                 { 0, 1 }, 
                                 { 42, 2 }, 
                                 { 10000, 77 }, 
                                 { 10001, 78 }, 
                                 { 10003, 79 }, 
                                 { 10008, 80 }, 
                                 { 10002, 81 }, 
                                 { 10005, 83 }, 
                                 { 10004, 84 }, 
                                 { 10006, 85 }, 
                                 { 10081, 86 }, 
                                 { 10021, 87 }, 
                                 { 10029, 88 }, 
                                 { 10007, 89 }, 
                                 { 932, 128 }, 
                                 { 949, 129 }, 
                                 { 1361, 130 }, 
                                 { 936, 134 }, 
                                 { 950, 136 }, 
                                 { 1253, 161 }, 
                                 { 1254, 162 }, 
                                 { 1258, 163 }, 
                                 { 1255, 177 }, 
                                 { 1256, 178 }, 
                                 { 1257, 186 }, 
                                 { 1251, 204 }, 
                                 { 874, 222 }, 
                                 { 1250, 238 }, 
                                 { 437, 254 }, 
                                 { 850, 255 }, 
                             };
        }

        /// <summary>
        /// Walks the tree depth-first in child order. Keywords are checked for \ansicpg and end the
        /// branch there, like any node that is not a group or the root. A group whose first child
        /// is \fonttbl is handed to ProcessFontTbl and not searched further.
        /// </summary>
        private static void FindFontTbl(RtfTreeNode node, int level)
        {
            if (node == null) return;
            if (node.NodeType == RtfNodeType.Keyword && string.Compare(node.NodeKey, "ansicpg", true) == 0)
                _codePage = node.Parameter;
            if (node.NodeType != RtfNodeType.Group && node.NodeType != RtfNodeType.Root) return;
            if (node.FirstChild != null && node.FirstChild.NodeType == RtfNodeType.Keyword
                && string.Compare(node.FirstChild.NodeKey, "fonttbl", true) == 0)
                ProcessFontTbl(node);
            else
                for (int i = 0; i < node.ChildNodes.Count; i++) FindFontTbl(node.ChildNodes[i], level + 1);
        }

        private static void ProcessFontTbl(RtfTreeNode node)
        {
            // Only braced group children are treated as font entries.
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                RtfTreeNode child = node.ChildNodes[i];
                if (child.NodeType == RtfNodeType.Group) ProcessOneFontTblGroup(child);
            }
        }

        /// <summary>
        /// Scans children until the first \fcharset, noting the index of the last text node seen
        /// before it.
        /// </summary>
        private static void ProcessOneFontTblGroup(RtfTreeNode mainNode)
        {
            RtfTreeNode charSetNode = null;
            int textNodeIndex = -1;
            for (int i = 0; i < mainNode.ChildNodes.Count; i++)
            {
                if (mainNode.ChildNodes[i].NodeType == RtfNodeType.Keyword && string.Compare(mainNode.ChildNodes[i].NodeKey, "fcharset", true) == 0)
                {
                    charSetNode = mainNode.ChildNodes[i];
                    break;
                }

                if (mainNode.ChildNodes[i].NodeType == RtfNodeType.Text) textNodeIndex = i;
            }

            if (charSetNode == null)
            {
                // Example: children [\f0, \fnil, "Arial;"] give textNodeIndex 2, so the new
                // \fcharset is inserted at 2, ahead of the font name. An entry with no text gets
                // it appended.
                charSetNode = new RtfTreeNode(RtfNodeType.Keyword, "fcharset", true, GetDefaultCharset());
                // Must insert before text
                if(textNodeIndex < 0)  mainNode.AppendChild(charSetNode);
                else mainNode.InsertChild(textNodeIndex, charSetNode);
            }
        }

        private static int GetDefaultCharset()
        {
            // A code page not in the table, such as 65001, falls back to 0.
            if (_codeTrans.ContainsKey(_codePage)) return _codeTrans[_codePage];
            return 0;
        }

        /// <summary>
        /// Disposes every cached agent and empties the cache, so later lookups fetch agents again.
        /// </summary>
        public static void Dispose()
        {
            foreach (KeyValuePair<string, NotesAgent> pair in _exportAgent)
            {
                if (pair.Value != null) pair.Value.Dispose();
            }

            _exportAgent.Clear();
        }
    }

}
