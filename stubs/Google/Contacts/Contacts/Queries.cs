// Stand-in for the GData contacts client (Google.GData.Contacts) and Google's contacts server: the
// contacts and groups queries. Their parameters travel in the URI, which the in-process server reads.
using System;
using System.Collections.Generic;
using Google.GData.Client;

namespace Google.GData.Contacts
{
    public class GroupsQuery : FeedQuery
    {
        internal const string FeedsBase = "https://www.google.com/m8/feeds/";

        public GroupsQuery()
        {
        }

        public GroupsQuery(string queryUri) : base(queryUri)
        {
        }

        /// <summary>showdeleted=true: deleted entries (30 days) come back with Deleted set.</summary>
        public bool ShowDeleted { get; set; }

        /// <summary>orderby ("lastmodified").</summary>
        public string OrderBy { get; set; }

        /// <summary>sortorder ("ascending" or "descending").</summary>
        public string SortOrder { get; set; }

        /// <summary>The groups feed of a user ("default" = the signed-in account).</summary>
        public static string CreateGroupsUri(string userID)
        {
            return FeedsBase + "groups/" + Uri.EscapeDataString(userID ?? "default") + "/full";
        }

        protected override void AddParameters(IList<KeyValuePair<string, string>> parameters)
        {
            base.AddParameters(parameters);
            if (ShowDeleted)
                parameters.Add(new KeyValuePair<string, string>("showdeleted", "true"));
            if (!string.IsNullOrEmpty(OrderBy))
                parameters.Add(new KeyValuePair<string, string>("orderby", OrderBy));
            if (!string.IsNullOrEmpty(SortOrder))
                parameters.Add(new KeyValuePair<string, string>("sortorder", SortOrder));
        }

        protected override void ParseParameters(IDictionary<string, string> parameters)
        {
            base.ParseParameters(parameters);
            string v;
            ShowDeleted = parameters.TryGetValue("showdeleted", out v) && string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
            OrderBy = parameters.TryGetValue("orderby", out v) ? v : null;
            SortOrder = parameters.TryGetValue("sortorder", out v) ? v : null;
        }
    }

    public class ContactsQuery : GroupsQuery
    {
        public ContactsQuery()
        {
        }

        public ContactsQuery(string queryUri) : base(queryUri)
        {
        }

        /// <summary>group=ID: only contacts that are members of this group.</summary>
        public string Group { get; set; }

        /// <summary>The contacts feed of a user ("default" = the signed-in account).</summary>
        public static string CreateContactsUri(string userID)
        {
            return FeedsBase + "contacts/" + Uri.EscapeDataString(userID ?? "default") + "/full";
        }

        protected override void AddParameters(IList<KeyValuePair<string, string>> parameters)
        {
            base.AddParameters(parameters);
            if (!string.IsNullOrEmpty(Group))
                parameters.Add(new KeyValuePair<string, string>("group", Group));
        }

        protected override void ParseParameters(IDictionary<string, string> parameters)
        {
            base.ParseParameters(parameters);
            string v;
            Group = parameters.TryGetValue("group", out v) ? v : null;
        }
    }
}
