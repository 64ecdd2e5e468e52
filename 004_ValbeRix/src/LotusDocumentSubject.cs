/*
 * Reads the Subject item of a Lotus document, from the first child if any, and normalizes it for
 * Google with the string fixer and CRLF-to-LF conversion.
 */
using System;
using System.Collections.Generic;
using ValbeRix.Domino;
using log4net;

namespace ValbeRix
{
    class LotusDocumentSubject : BaseDocumentSubject
    {
        private readonly NotesDocument _doc;
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocumentSubject));

        public LotusDocumentSubject(BaseVisitable parent, NotesDocument doc, List<NotesDocument> childs, Settings settings)
            : base(parent)
        {
            // This return happens before the CanSync check, so _canSync keeps its default and
            // _text its base value.
            if (doc == null && childs == null)
                return;
            if (!settings.Policy.PrivEnabled(settings.SyncLnSubject, SettingsPolicy.PrivType.Subj, true))
                _canSync = false;
            _doc = doc;
            NotesDocument defDoc = childs != null && childs.Count > 0 ? childs[0] : _doc;

            _text = LotusHelper.GetItemValue(defDoc, "Subject").ToString();

            // Windows line breaks become a single '\n' after the fixer runs.
            _text = StringUtils.FixStringBeforeGoogle(_text, " ").Replace("\r\n", "\n");
        }

        public override void Clear()
        {
            if (_doc == null)
                return;
        }

    }
}
