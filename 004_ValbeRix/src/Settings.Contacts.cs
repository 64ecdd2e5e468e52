using ValbeRix.Contacs;

namespace ValbeRix
{
    /// <summary>
    /// The contacts settings that need the contacts area's types.
    /// </summary>
    public partial class Settings
    {
        /// <summary>How Google groups appear in Notes: as categories, as group documents, or both.</summary>
        public ContactsGroupType ContGroupType { get; set; } = ContactsGroupType.Categories;
    }
}
