/*
 * Sorts a Google contact's relations into manager, assistant, spouse, children and others.
 */
using Google.GData.Extensions;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Google contact persons.
    /// </summary>
    class GoogleContactPersons : BaseContactPersons
    {
        private readonly global::Google.Contacts.Contact _googleDoc;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="googleDoc"></param>
        /// <param name="parent"></param>
        public GoogleContactPersons(global::Google.Contacts.Contact googleDoc, GoogleContact parent)
            : base(parent)
        {
            _googleDoc = googleDoc;

            foreach (global::Google.GData.Contacts.Relation relation in _googleDoc.ContactEntry.Relations)
            {
                // Rel values are matched exactly. An unrecognised rel goes to others as rel,
                // separator, value, so rel friend with value Ann gives friend~|~Ann. A relation
                // with no rel is stored as LABEL: plus its label, then the separator and the
                // value.
                if (!string.IsNullOrEmpty(relation.Rel))
                {
                    switch (relation.Rel)
                    {
                        case "manager":
                            _manager.Add(relation.Value);
                            break;
                        case "assistant":
                            _assistant.Add(relation.Value);
                            break;
                        case "spouse":
                            // Only the first spouse is kept; later spouse relations are dropped.
                            if (string.IsNullOrEmpty(_spouse))
                                _spouse = relation.Value;
                            break;
                        case "child":
                            _children.Add(relation.Value);
                            break;
                        default:
                            _others.Add(relation.Rel + "~|~" + relation.Value);
                            break;
                    }
                }
                else
                    _others.Add("LABEL:" + relation.Label + "~|~" + relation.Value);
            }
        }
    }
}
