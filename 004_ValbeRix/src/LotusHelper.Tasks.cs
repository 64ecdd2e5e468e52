using System;
using System.Collections;
using System.Collections.Generic;
using ValbeRix.Domino;

namespace ValbeRix
{
    /// <summary>
    /// The LotusHelper members the tasks sync adds.
    /// </summary>
    public static partial class LotusHelper
    {
        /// <summary>Name prefix of the program's own temporary items (e.g. Tmp_LastModified).</summary>
        private const string TmpItemPrefix = "Tmp_";

        /// <summary>
        /// Removes the program's temporary items (names starting with "Tmp_"), which pass values
        /// between steps of one run and must not be saved with the document.
        /// </summary>
        internal static void RemoveTmpFields(NotesDocument doc)
        {
            var names = new List<string>();
            var items = doc.Items(false) as IEnumerable;
            if (null == items)
                return;
            foreach (object raw in items)
            {
                string name = raw is Domino8.NotesItem ? new NotesItem((Domino8.NotesItem)raw).Name
                    : raw is Domino6.NotesItem ? new NotesItem((Domino6.NotesItem)raw).Name : null;
                if (null != name && name.StartsWith(TmpItemPrefix, StringComparison.OrdinalIgnoreCase) && !names.Contains(name))
                    names.Add(name);
            }
            foreach (string name in names)
                doc.RemoveItem(name);
        }
    }
}
