/*
 * Wraps one Lotus Notes group document: it reads the group's name, id, last-modified time and its
 * trimmed, non-empty members. Members keeps the original spelling, and MembersUpper holds the same
 * names uppercased for case-insensitive checks. AddMembers and RemoveMember change both lists and
 * write the Members item back to the document, saving it. Dispose releases the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeRix.Domino;

namespace ValbeRix.Contacs
{
    internal class LotusGroupOne : IDisposable
    {
        private readonly string _unid;
        public readonly string Name;
        public readonly string GroupId;
        public readonly DateTime LastModified;
        internal readonly NotesDocument GroupDoc;
        public readonly List<string> Members = new List<string>();
        public readonly List<string> MembersUpper = new List<string>();

        public LotusGroupOne(NotesDocument groupDoc)
        {
            GroupDoc = groupDoc;
            _unid = groupDoc.UniversalID;
            // Takes the first value of each item, trimmed.
            Name = LotusHelper.GetItemValue<string>(groupDoc, "ListName", true)[0].Trim();
            GroupId = LotusHelper.GetItemValue<string>(groupDoc, "ListNameId", true)[0].Trim();
            LastModified = groupDoc.LastModified;

            List<string> members = LotusHelper.GetItemValue<string>(groupDoc, "Members", true);
            if (members != null)
            {
                foreach (string member in members)
                {
                    var trimmed = member.Trim();
                    if (string.IsNullOrEmpty(trimmed)) continue;

                    Members.Add(trimmed);
                    MembersUpper.Add(trimmed.ToUpper());
                }
            }
        }

        /// <summary>
        /// Adds names that are not already present, ignoring case. The document is saved only if
        /// something was added, and updatedTime is raised to the document's new LastModified time
        /// when that is later.
        /// </summary>
        internal void AddMembers(List<string> userFullNames, ref DateTime updatedTime)
        {
            var docsChaned = false;
            foreach (string userFullName in userFullNames)
            {
                string fullNameUper = userFullName.ToUpper();
                if (MembersUpper.Contains(fullNameUper))
                    continue;

                Members.Add(userFullName);
                MembersUpper.Add(fullNameUper);
                docsChaned = true;
            }

            if (docsChaned)
            {
                GroupDoc.ReplaceItemValue("Members", Members.ToArray());
                GroupDoc.Save(true, false, true);
                if (GroupDoc.LastModified > updatedTime)
                    updatedTime = GroupDoc.LastModified;
            }

            return;
        }

        /// <summary>
        /// The uppercase entry is removed whatever the case of the name, but Members changes, and
        /// the document is saved, only when the exact spelling is present.
        /// </summary>
        internal void RemoveMember(string userFullName)
        {
            string fullNameUper = userFullName.ToUpper();
            if (MembersUpper.Contains(fullNameUper))
                MembersUpper.Remove(fullNameUper);

            if (!Members.Contains(userFullName))
                return;

            Members.Remove(userFullName);
            GroupDoc.ReplaceItemValue("Members", Members.ToArray());
            GroupDoc.Save(true, false, true);
        }

        public void Dispose()
        {
            if (GroupDoc != null)
                GroupDoc.Dispose();
        }
    }
}
