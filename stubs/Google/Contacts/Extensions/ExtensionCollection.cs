// Stand-in for the GData contacts client (Google.GData.Extensions) and Google's contacts server:
// the list type of every repeated extension of an entry (e-mails, phones, memberships, …).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Google.GData.Extensions
{
    /// <summary>An IList of extension elements of one kind, owned by its entry.</summary>
    public class ExtensionCollection<T> : Collection<T> where T : class
    {
        public ExtensionCollection()
        {
        }

        internal ExtensionCollection(IEnumerable<T> items)
        {
            foreach (T item in items)
                Add(item);
        }
    }
}
