/*
 * Reads the Body item of a Lotus document as plain text for the task content. Rich text gives its
 * unformatted text and sets HasEmbedded when it holds at least one embedded object; other item
 * types give their text. If reading fails, the trimmed first value of Body is used instead. A
 * document without Body keeps the content empty.
 */
using System;
using ValbeRix.Domino;
using log4net;

namespace ValbeRix.Tasks
{
    internal class LotusTaskContent : BaseTaskContent
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusTaskContent));

        public bool HasEmbedded = false;

        public LotusTaskContent(BaseVisitableTasks parent, NotesDocument doc)
            :base(parent)
        {
            _content = string.Empty;
            if (doc.HasItem("Body"))
            {
                using (NotesItem item = doc.GetFirstItem("Body"))
                {
                    if (item != null)
                    {
                        try
                        {
                            if (item.Type == IT_TYPE.RICHTEXT)
                            {
                                using (NotesRichTextItem richItem = new NotesRichTextItem(item))
                                {
                                    _content = richItem.GetUnformattedText();
                                    HasEmbedded = richItem.EmbeddedObjects != null && richItem.EmbeddedObjects is Array
                                        && ((Array)richItem.EmbeddedObjects).Length > 0;
                                }
                            }
                            else
                                _content = item.Text;
                        }
                        catch
                        {
                            _content = LotusHelper.GetItemValue<string>(doc, "Body", true)[0].Trim();
                        }
                    }
                }
            }
        }
    }
}
