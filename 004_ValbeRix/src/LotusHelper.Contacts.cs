using System;
using System.Collections.Generic;
using ValbeRix.Domino;

namespace ValbeRix
{
    /// <summary>
    /// The Lotus Notes members only the contacts sync uses.
    /// </summary>
    public static partial class LotusHelper
    {
        /// <summary>
        /// The values of a category item as a list: each text value is split at commas and
        /// semicolons (a list typed into one field), the parts trimmed, empty parts left out.
        /// With notNull a missing or empty item gives a list of one empty value, as GetItemValue.
        /// </summary>
        internal static List<T> GetContactCategoryList<T>(NotesDocument doc, string item, bool notNull)
        {
            List<T> values = GetItemValue<T>(doc, item, false);
            if (null != values && typeof(T) == typeof(string))
            {
                var parts = new List<T>();
                foreach (T value in values)
                {
                    foreach (string part in ((string)(object)value ?? string.Empty).Split(',', ';'))
                    {
                        if (part.Trim().Length > 0)
                            parts.Add((T)(object)part.Trim());
                    }
                }
                values = parts;
            }
            if (notNull && (null == values || values.Count == 0))
                values = new List<T> { EmptyValue<T>() };
            return values;
        }

        /// <summary>
        /// Saves a document the sync keeps for itself (the contacts index profile document). The
        /// index argument is not used by this caller (it passes null).
        /// </summary>
        internal static void SaveIndexDoc(NotesDocument doc, bool force, BaseIndex index)
        {
            doc.Save(force, false, true);
        }

        /// <summary>
        /// Stores the Google id (item GoogleId) and the self link (item GoogleIdNoid) of the
        /// settings' Google account in the document. Each item's first value is the UNID of the
        /// document it was written to, so that a copy of the document (another UNID) is not taken
        /// for the paired one; the other values are "account|value", one per Google account. The
        /// caller saves the document.
        /// </summary>
        internal static void SaveGoogleIdToLotus(Settings settings, NotesDocument doc, string googleId, string selfUri)
        {
            SetAccountValue(settings, doc, GoogleIdItem, googleId);
            SetAccountValue(settings, doc, GoogleIdNoidItem, selfUri);
        }

        /// <summary>
        /// The value SaveGoogleIdToLotus stored in the item (GoogleId or GoogleIdNoid) for the
        /// settings' Google account; "" when there is none.
        /// </summary>
        internal static string GetGoogleIdFromLotus(Settings settings, NotesDocument doc, string item)
        {
            string prefix = settings.GoogleAccount + AccountSeparator;
            List<string> values = GetItemValue<string>(doc, item, false);
            if (null == values)
                return string.Empty;
            for (int i = 1; i < values.Count; i++)
            {
                if (values[i].StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return values[i].Substring(prefix.Length);
            }
            return string.Empty;
        }

        private const string GoogleIdItem = "GoogleId";
        private const string GoogleIdNoidItem = "GoogleIdNoid";
        private const string AccountSeparator = "|";

        private static void SetAccountValue(Settings settings, NotesDocument doc, string item, string value)
        {
            string prefix = settings.GoogleAccount + AccountSeparator;
            var values = new List<string> { doc.UniversalID };
            List<string> old = GetItemValue<string>(doc, item, false);
            if (null != old && old.Count > 0 && old[0] == doc.UniversalID)
            {
                for (int i = 1; i < old.Count; i++)
                {
                    if (!old[i].StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                        values.Add(old[i]);
                }
            }
            if (!string.IsNullOrEmpty(value))
                values.Add(prefix + value);
            ReplaceItemValue(doc, item, values.ToArray());
        }
    }
}
