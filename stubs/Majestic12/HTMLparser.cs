// Stands in for Majestic12's HTMLparser (namespace Majestic12): the tokenizer the notebook sync
// walks chunk by chunk. Only the members the program calls are here. The markup is parsed by
// HtmlAgilityPack; its tree is then walked depth first and handed out as the chunks Majestic12
// would give: an opening tag, the element's content, its closing tag (none for void elements such
// as img or br), text runs and comments. Text and comments keep their raw markup (entities are not
// decoded); tag and attribute names are lower case.
using System.Collections;
using System.Collections.Generic;
using System.Text;
using HtmlAgilityPack;

namespace Majestic12
{
    /// <summary>Kind of a chunk.</summary>
    public enum HTMLchunkType
    {
        Text = 0,
        OpenTag = 1,
        CloseTag = 2,
        Comment = 3,
    }

    /// <summary>One token of the markup: a tag (with its attributes), a text run or a comment.</summary>
    public class HTMLchunk
    {
        /// <summary>Kind of the chunk.</summary>
        public HTMLchunkType oType;

        /// <summary>Tag name in lower case (empty for text and comments); may be changed.</summary>
        public string sTag = "";

        /// <summary>Attributes of an opening tag: lower-case name to value (string).</summary>
        public Hashtable oParams = new Hashtable();

        /// <summary>Raw markup of a text run or comment.</summary>
        public string oHTML = "";

        /// <summary>Attribute names in the order of the source, so that output is stable.</summary>
        private readonly List<string> _paramOrder = new List<string>();

        internal HTMLchunk(HTMLchunkType type)
        {
            oType = type;
        }

        internal void AddParam(string name, string value)
        {
            if (oParams.ContainsKey(name))
                return;
            oParams.Add(name, value);
            _paramOrder.Add(name);
        }

        /// <summary>
        /// The chunk as markup: a tag with its current name and attributes (those of the source
        /// first, in their order, then added ones sorted by name), or the raw text.
        /// </summary>
        public string GenerateHTML()
        {
            switch (oType)
            {
                case HTMLchunkType.OpenTag:
                    var sb = new StringBuilder("<").Append(sTag);
                    var names = new List<string>();
                    foreach (var name in _paramOrder)
                        if (oParams.ContainsKey(name))
                            names.Add(name);
                    var added = new List<string>();
                    foreach (var key in oParams.Keys)
                        if (!names.Contains((string)key))
                            added.Add((string)key);
                    added.Sort(System.StringComparer.Ordinal);
                    names.AddRange(added);
                    foreach (var name in names)
                    {
                        var value = oParams[name] as string;
                        sb.Append(' ').Append(name);
                        if (value != null)
                            sb.Append("=\"").Append(value.Replace("\"", "&quot;")).Append('"');
                    }
                    return sb.Append('>').ToString();
                case HTMLchunkType.CloseTag:
                    return "</" + sTag + ">";
                default:
                    return oHTML;
            }
        }
    }

    /// <summary>Hands out the chunks of an HTML string one by one.</summary>
    public class HTMLparser
    {
        private readonly List<HTMLchunk> _chunks = new List<HTMLchunk>();
        private int _next;

        public HTMLparser(string html)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html ?? "");
            foreach (var node in doc.DocumentNode.ChildNodes)
                Walk(node);
        }

        /// <summary>The next chunk; null at the end.</summary>
        public HTMLchunk ParseNext()
        {
            return _next < _chunks.Count ? _chunks[_next++] : null;
        }

        private void Walk(HtmlNode node)
        {
            switch (node.NodeType)
            {
                case HtmlNodeType.Text:
                    _chunks.Add(new HTMLchunk(HTMLchunkType.Text) { oHTML = ((HtmlTextNode)node).Text });
                    break;
                case HtmlNodeType.Comment:
                    _chunks.Add(new HTMLchunk(HTMLchunkType.Comment) { oHTML = ((HtmlCommentNode)node).Comment });
                    break;
                case HtmlNodeType.Element:
                    var name = node.Name.ToLowerInvariant();
                    var open = new HTMLchunk(HTMLchunkType.OpenTag) { sTag = name };
                    foreach (var attr in node.Attributes)
                        open.AddParam(attr.Name.ToLowerInvariant(), attr.Value);
                    _chunks.Add(open);
                    foreach (var child in node.ChildNodes)
                        Walk(child);
                    if (!HtmlNode.IsEmptyElement(name))
                        _chunks.Add(new HTMLchunk(HTMLchunkType.CloseTag) { sTag = name });
                    break;
            }
        }
    }
}
