// Stands in for the NRtfTree library (namespace Net.Sgoliver.NRtfTree.Core): only the members the
// program calls. An RTF file is read into a tree of groups, control words (keywords), control
// symbols and text runs, which can be changed and written back as RTF.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Net.Sgoliver.NRtfTree.Core
{
    /// <summary>Kind of a node of the tree.</summary>
    public enum RtfNodeType
    {
        Root = 0,
        Keyword = 1,
        Control = 2,
        Text = 3,
        Group = 4,
        None = 5,
    }

    /// <summary>The children of a node.</summary>
    public class RtfNodeCollection : List<RtfTreeNode>
    {
    }

    /// <summary>
    /// A node: a group "{...}" or the root, a keyword "\name" with an optional numeric parameter,
    /// a control symbol such as "\'e9" or "\~", or a text run (kept unescaped).
    /// </summary>
    public class RtfTreeNode
    {
        public RtfTreeNode(RtfNodeType type, string key, bool hasParameter, int parameter)
        {
            NodeType = type;
            NodeKey = key;
            HasParameter = hasParameter;
            Parameter = parameter;
            ChildNodes = new RtfNodeCollection();
        }

        public RtfNodeType NodeType { get; private set; }

        /// <summary>Keyword name without the backslash, control symbol, or text.</summary>
        public string NodeKey { get; set; }

        public bool HasParameter { get; set; }

        public int Parameter { get; set; }

        public RtfNodeCollection ChildNodes { get; private set; }

        public RtfTreeNode FirstChild
        {
            get { return ChildNodes.Count > 0 ? ChildNodes[0] : null; }
        }

        public void AppendChild(RtfTreeNode node)
        {
            ChildNodes.Add(node);
        }

        public void InsertChild(int index, RtfTreeNode node)
        {
            ChildNodes.Insert(index, node);
        }

        /// <summary>The node written as RTF.</summary>
        public string Rtf
        {
            get
            {
                var sb = new StringBuilder();
                Write(sb);
                return sb.ToString();
            }
        }

        internal void Write(StringBuilder sb)
        {
            switch (NodeType)
            {
                case RtfNodeType.Root:
                    WriteChildren(sb);
                    break;
                case RtfNodeType.Group:
                    sb.Append('{');
                    WriteChildren(sb);
                    sb.Append('}');
                    break;
                case RtfNodeType.Keyword:
                    sb.Append('\\').Append(NodeKey);
                    if (HasParameter)
                        sb.Append(Parameter);
                    break;
                case RtfNodeType.Control:
                    sb.Append('\\').Append(NodeKey);
                    if (NodeKey == "'")
                        sb.Append(Parameter.ToString("x2"));
                    break;
                case RtfNodeType.Text:
                    foreach (var c in NodeKey)
                    {
                        if (c == '\\' || c == '{' || c == '}')
                            sb.Append('\\');
                        sb.Append(c);
                    }
                    break;
            }
        }

        private void WriteChildren(StringBuilder sb)
        {
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                ChildNodes[i].Write(sb);
                // A keyword ends at a space, which belongs to it; text after it needs one.
                if (ChildNodes[i].NodeType == RtfNodeType.Keyword && i + 1 < ChildNodes.Count
                    && ChildNodes[i + 1].NodeType == RtfNodeType.Text)
                    sb.Append(' ');
            }
        }
    }

    /// <summary>An RTF document as a tree.</summary>
    public class RtfTree
    {
        public RtfTree()
        {
            RootNode = new RtfTreeNode(RtfNodeType.Root, "ROOT", false, 0);
        }

        public RtfTreeNode RootNode { get; private set; }

        /// <summary>The whole tree written as RTF.</summary>
        public string Rtf
        {
            get { return RootNode.Rtf; }
        }

        /// <summary>Reads the file (RTF is 7-bit; bytes are taken as Latin-1). 0 when read, -1 when the file can't be read or its groups don't match.</summary>
        public int LoadRtfFile(string path)
        {
            string text;
            try
            {
                text = File.ReadAllText(path, Encoding.GetEncoding(28591));
            }
            catch (IOException)
            {
                return -1;
            }
            RootNode = new RtfTreeNode(RtfNodeType.Root, "ROOT", false, 0);
            return Parse(text, RootNode) ? 0 : -1;
        }

        private static bool Parse(string rtf, RtfTreeNode root)
        {
            var stack = new Stack<RtfTreeNode>();
            var current = root;
            var textRun = new StringBuilder();
            int i = 0;
            while (i < rtf.Length)
            {
                char c = rtf[i];
                if (c == '{' || c == '}' || c == '\\')
                {
                    if (textRun.Length > 0)
                    {
                        current.AppendChild(new RtfTreeNode(RtfNodeType.Text, textRun.ToString(), false, 0));
                        textRun.Clear();
                    }
                }
                if (c == '{')
                {
                    var group = new RtfTreeNode(RtfNodeType.Group, "GROUP", false, 0);
                    current.AppendChild(group);
                    stack.Push(current);
                    current = group;
                    i++;
                }
                else if (c == '}')
                {
                    if (stack.Count == 0)
                        return false;
                    current = stack.Pop();
                    i++;
                }
                else if (c == '\\')
                {
                    i++;
                    if (i >= rtf.Length)
                        break;
                    char s = rtf[i];
                    if (char.IsLetter(s))
                    {
                        int start = i;
                        while (i < rtf.Length && char.IsLetter(rtf[i]))
                            i++;
                        string key = rtf.Substring(start, i - start);
                        int pstart = i;
                        if (i < rtf.Length && rtf[i] == '-')
                            i++;
                        while (i < rtf.Length && char.IsDigit(rtf[i]))
                            i++;
                        int parameter;
                        bool hasParameter = int.TryParse(rtf.Substring(pstart, i - pstart), out parameter);
                        if (!hasParameter)
                            i = pstart;
                        // The space after a keyword only ends it.
                        if (i < rtf.Length && rtf[i] == ' ')
                            i++;
                        current.AppendChild(new RtfTreeNode(RtfNodeType.Keyword, key, hasParameter, parameter));
                    }
                    else if (s == '\\' || s == '{' || s == '}')
                    {
                        textRun.Append(s);
                        i++;
                    }
                    else if (s == '\'' && i + 2 < rtf.Length)
                    {
                        int value = System.Convert.ToInt32(rtf.Substring(i + 1, 2), 16);
                        current.AppendChild(new RtfTreeNode(RtfNodeType.Control, "'", true, value));
                        i += 3;
                    }
                    else
                    {
                        current.AppendChild(new RtfTreeNode(RtfNodeType.Control, s.ToString(), false, 0));
                        i++;
                    }
                }
                else if (c == '\r' || c == '\n')
                {
                    // Line breaks in RTF source carry no content.
                    i++;
                }
                else
                {
                    textRun.Append(c);
                    i++;
                }
            }
            if (textRun.Length > 0)
                current.AppendChild(new RtfTreeNode(RtfNodeType.Text, textRun.ToString(), false, 0));
            return stack.Count == 0;
        }
    }
}
