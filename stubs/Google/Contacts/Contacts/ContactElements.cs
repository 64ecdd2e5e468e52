// Stand-in for the GData contacts client (Google.GData.Contacts) and Google's contacts server: the
// gContact: elements of a contact (groupMembershipInfo, userDefinedField, event, relation, website).
using Google.GData.Extensions;

namespace Google.GData.Contacts
{
    /// <summary>gContact:groupMembershipInfo. HRef is the group's id; Deleted is "true" or "false".</summary>
    public class GroupMembership
    {
        public string HRef { get; set; }
        public string Deleted { get; set; }
    }

    /// <summary>gContact:userDefinedField.</summary>
    public class UserDefinedField
    {
        public UserDefinedField()
        {
        }

        public UserDefinedField(string value, string key)
        {
            Value = value;
            Key = key;
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>gContact:event (anniversary, other, or a label) with its gd:when.</summary>
    public class Event
    {
        public string Relation { get; set; }
        public string Label { get; set; }
        public When When { get; set; }
    }

    /// <summary>gContact:relation; the related person's name is Value.</summary>
    public class Relation
    {
        public string Rel { get; set; }
        public string Label { get; set; }
        public string Value { get; set; }
    }

    /// <summary>gContact:website.</summary>
    public class Website
    {
        public string Href { get; set; }
        public string Rel { get; set; }
        public string Label { get; set; }
        public bool Primary { get; set; }
    }
}
