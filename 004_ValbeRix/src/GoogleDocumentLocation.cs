/*
 * Takes a Google event's location as document text and strips bracketed room and resource lists
 * out of it; the text is marked unsyncable when the privacy policy disables Google location sync.
 * Clear does nothing.
 */
using System;
using Google.Apis.Calendar.v3.Data;
using log4net;
using ValbeRix.Calendar.Google.Utils;

namespace ValbeRix
{
    internal class GoogleDocumentLocation : BaseDocumentLocation
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleDocumentLocation));
        private Event _doc;

        public GoogleDocumentLocation(BaseVisitable parent, Event doc, Settings settings)
            : base(parent)
        {
            if (!settings.Policy.PrivEnabled(settings.SyncGoogleWhere, SettingsPolicy.PrivType.Where, false))
                _canSync = false;
            _doc = doc;
            if (!String.IsNullOrEmpty(doc.Location))
            {
                _text = doc.Location;
                _text = ClearIncludedRes(_text, "Rooms");
                _text = ClearIncludedRes(_text, "Resources");
            }
        }

        /// <summary>
        /// Removes the first "[Rooms: " style block up to the next "]" and trims both ends. "Room 5
        /// [Rooms: A1] lobby" becomes "Room 5  lobby", keeping the double space inside. With no
        /// start token or no closing bracket the text comes back unchanged.
        /// </summary>
        private static string ClearIncludedRes(string text, string resType)
        {
            if (string.IsNullOrEmpty(text)) return text;

            var startToken = "[" + resType + ": ";
            var findIndex = text.IndexOf(startToken);
            if (findIndex < 0) return text;
            
            var findEndIndex = text.IndexOf("]", findIndex + 1);
            if (findEndIndex < 0) return text;

            return (text.Substring(0, findIndex) + text.Substring(findEndIndex + 1)).Trim();
        }

        public override void Clear()
        {
            //GLocation is always editable
        }
    }
}
