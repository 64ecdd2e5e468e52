/*
 * Turns each value of the document's Categories item into a backslash path. Each value is split on
 * backslashes, its pieces are trimmed, empty pieces are dropped and the rest are rejoined, so " A
 * \ \B " becomes "A\B". A value with no pieces left is skipped.
 */
using System.Collections.Generic;
using ValbeRix.Domino;

namespace ValbeRix.Notebook
{
    internal class LotusNbEntryFolders : BaseNbEntryFolders
    {
        public LotusNbEntryFolders(NotesDocument lotusDoc, LotusNbEntry parent)
            : base(parent)
        {
            var categories = LotusHelper.GetItemValue<string>(lotusDoc, "Categories", false);
            if (categories != null)
            {
                foreach (string strcategory in categories)
                {
                    string[] parts = strcategory.Split('\\');
                    var lst = new List<string>();
                    foreach (string t in parts)
                    {
                        string st = t.Trim();
                        if (!string.IsNullOrEmpty(st))
                            lst.Add(st);
                    }
                    if (lst.Count > 0)
                        _folders.Add(string.Join("\\", lst.ToArray()));
                }
            }
        }
    }
}
