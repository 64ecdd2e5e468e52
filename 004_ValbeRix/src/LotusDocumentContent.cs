/*
 * Reads the body text of a Lotus calendar document into the inherited _text field, taking the
 * first child document when there is one and the main document otherwise. Rich text is flattened
 * to unformatted text, other item types give their plain text, and any exception falls back to the
 * generic item getter; the result is then passed through the Google string fixer.
 */
using System;
using System.Collections.Generic;
using ValbeRix.Domino;
using log4net;

namespace ValbeRix
{
    /// <summary>
    /// Класс компонента тела Lotus документа.
    /// </summary>
    class LotusDocumentContent : BaseDocumentContent
    {
        private NotesDocument _doc;
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocumentContent));

        public LotusDocumentContent(BaseVisitable parent, NotesDocument doc, List<NotesDocument> childs, Settings settings) : base(parent)
        {
            // Body sync permission comes from the settings policy; the text is still read when
            // sync is turned off.
            if (!settings.Policy.PrivEnabled(settings.SyncLnBody, SettingsPolicy.PrivType.Body, true))
                _canSync = false;
            _parent = parent;
            _doc = doc;

            // With neither a document nor children nothing is read and the string fix-up at the
            // end is skipped.
            if (doc == null && childs == null)
                return;

            // The first child is the data source; the main document is used only when the child
            // list is null or empty.
            NotesDocument defDoc = childs != null && childs.Count > 0 ? childs[0] : _doc;

            if (defDoc.HasItem("Body"))
            {
                using (NotesItem item = defDoc.GetFirstItem("Body"))
                {
                    if (item != null)
                    {
                        try
                        {
                            // Rich text items need the NotesRichTextItem wrapper to yield plain
                            // text; both the item and the wrapper are disposed by their using
                            // blocks.
                            if (item.Type == IT_TYPE.RICHTEXT)
                            {
                                using (NotesRichTextItem richText = new NotesRichTextItem(item))
                                {
                                    _text = richText.GetUnformattedText();
                                }
                            }
                            else
                                _text = item.Text;
                        }
                        catch
                        {
                            // Any exception from the typed read drops to the untyped item read,
                            // cast to string.
                            _text = (string)LotusHelper.GetItemValue(defDoc, "Body");
                        }
                    }
                }
            }
            _text = StringUtils.FixStringBeforeGoogle(_text, " ");
        }

        public override void Clear()
        {
            if (_doc == null)
                return;
        }

    }
}
