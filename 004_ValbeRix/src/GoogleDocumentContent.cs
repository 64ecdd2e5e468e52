/*
 * Takes a Google event's description as the document body, passing it through
 * GoogleHelper.CleanTrialText, and marks the body unsyncable when the privacy policy disables
 * Google body sync.
 */
using Google.Apis.Calendar.v3.Data;
using log4net;
using ValbeRix.Calendar.Google.Utils;

namespace ValbeRix
{
    internal class GoogleDocumentContent : BaseDocumentContent
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleDocumentContent));

        public GoogleDocumentContent(BaseVisitable parent, Event doc, Settings settings) : base(parent)
        {
            if (!settings.Policy.PrivEnabled(settings.SyncGoogleBody, SettingsPolicy.PrivType.Body, false))
                _canSync = false;
            _text = doc.Description;
            GoogleHelper.CleanTrialText(ref _text);
        }
    }
}
