using System.Collections.Generic;
using ValbeRix.Domino;

namespace ValbeRix
{
    public static partial class LotusHelper
    {
        /// <summary>Item of a document made from a Google entry that names the entry's id.</summary>
        internal const string GoogleIdItem = "GoogleId";

        /// <summary>Item of a document made from a Google entry that names the entry's address (selfUri).</summary>
        internal const string GoogleIdNoidItem = "GoogleIdNoid";

        /// <summary>
        /// Writes into the document which Google entry it was made from, before it is saved: the
        /// items GoogleId and GoogleIdNoid hold the document's UNID first (a copy of the document
        /// gets another UNID, so it can be told from the original), then one value
        /// "account|value" per Google account: the id and the selfUri. Values of other accounts
        /// stay; an empty value drops the account's.
        /// </summary>
        internal static void SaveGoogleIdToLotus(Settings settings, NotesDocument doc, string googleId, string selfUri)
        {
            WriteAccountValue(settings, doc, GoogleIdItem, googleId);
            WriteAccountValue(settings, doc, GoogleIdNoidItem, selfUri);
        }

        private static void WriteAccountValue(Settings settings, NotesDocument doc, string item, string value)
        {
            string prefix = settings.GoogleAccount + "|";
            var values = new List<string> { doc.UniversalID };
            List<string> old = GetItemValue<string>(doc, item, false);
            if (old != null)
            {
                for (int i = 1; i < old.Count; i++)
                {
                    if (!string.IsNullOrEmpty(old[i]) && !old[i].StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase))
                        values.Add(old[i]);
                }
            }
            if (!string.IsNullOrEmpty(value))
                values.Add(prefix + value);
            ReplaceItemValue(doc, item, values.ToArray());
        }
    }
}
