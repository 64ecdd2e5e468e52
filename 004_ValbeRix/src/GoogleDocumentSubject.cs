/*
 * Takes a Google event's summary as the subject, using an empty string when it is null, and marks
 * it unsyncable when the privacy policy disables Google subject sync.
 */
using System;
using Google.Apis.Calendar.v3.Data;
using log4net;
using ValbeRix.Calendar.Google.Utils;

namespace ValbeRix
{
    internal class GoogleDocumentSubject : BaseDocumentSubject
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleDocumentSubject));

        public GoogleDocumentSubject(BaseVisitable parent, Event doc, Settings settings)
            : base(parent)
        {
            if (!settings.Policy.PrivEnabled(settings.SyncGoogleSubject, SettingsPolicy.PrivType.Subj, false))
                _canSync = false;
            _text = doc.Summary ?? String.Empty;
        }
    }
}
