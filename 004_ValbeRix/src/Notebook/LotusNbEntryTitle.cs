/*
 * Uses the first value of the document's Subject item as the entry title.
 */
using ValbeRix.Domino;
using log4net;

namespace ValbeRix.Notebook
{
    internal class LotusNbEntryTitle : BaseNbEntryTitle
    {
        public LotusNbEntryTitle(NotesDocument lotusDoc, LotusNbEntry parent)
            : base(parent)
        {
            _title = LotusHelper.GetItemValue<string>(lotusDoc, "Subject", true)[0];
        }

        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusNbEntryTitle));
    }
}
