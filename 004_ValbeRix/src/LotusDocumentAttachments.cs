using log4net;
using ValbeRix;
using ValbeRix.Calendar.Document;
using ValbeRix.Domino;
using System.Collections.Generic;

namespace ValbeRix {
    /// <summary>
    /// Docs properties implementation for Lotus
    /// </summary>
    internal class LotusDocumentAttachments : BaseDocumentAttachments {

        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocumentContent));

        /// <summary>
        /// Build a LotusDocumentAttachments instance
        /// </summary>
        /// <param name="parent">Parent visitable</param>
        /// <param name="doc">A document from the Lotus calendar</param>
        /// <param name="childs">Nested documents (useful only for meetings)</param>
        /// <param name="settings">Settings</param>
        public LotusDocumentAttachments(BaseVisitable parent, NotesDocument doc, List<NotesDocument> childs, Settings settings) : base(parent) {
            
            // The policy check here uses the Lotus attachment setting and passes true as its last
            // argument, where the Google side passes false. If the check fails, sync is switched
            // off for this entry's attachments.
            if (!settings.Policy.PrivEnabled(settings.SyncLnAttach, SettingsPolicy.PrivType.Attach, true)) 
                _canSync = false;
        }
    }
}
