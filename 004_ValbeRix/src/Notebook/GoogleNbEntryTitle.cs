/*
 * Takes the entry title directly from the Drive file's Title.
 */
using Google.Apis.Drive.v2.Data;

namespace ValbeRix.Notebook
{
    internal class GoogleNbEntryTitle : BaseNbEntryTitle
    {
        public GoogleNbEntryTitle(File googleDoc, GoogleNbEntry parent)
            : base(parent)
        {
            _title = googleDoc.Title;
        }
    }
}
