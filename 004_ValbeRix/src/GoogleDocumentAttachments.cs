using log4net;
using Google.Apis.Calendar.v3.Data;
using ValbeRix;
using ValbeRix.Calendar.Document;

namespace ValbeRix
{
	/// <summary>
	/// Docs properties implementation for Google
	/// </summary>
	internal class GoogleDocumentAttachments : BaseDocumentAttachments
	{
		private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleDocumentSubject));

		/// <summary>
		/// Build an instance
		/// </summary>
		/// <param name="parent">Parent visitable</param>
		/// <param name="doc">A Google calendar document</param>
		/// <param name="settings">Settings</param>
		public GoogleDocumentAttachments(BaseVisitable parent, Event doc, Settings settings) : base(parent)
		{
            // Attachments are synchronised only when the policy allows the user's Google
            // attachment setting. Otherwise sync is switched off, and this constructor never
            // switches it back on.
            if (!settings.Policy.PrivEnabled(settings.SyncGoogleAttachments, SettingsPolicy.PrivType.Attach, false))
                _canSync = false;
        }

	}
}
