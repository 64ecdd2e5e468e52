using System.Collections.Generic;

namespace ValbeRix
{
    /// <summary>
    /// Pairs of ids of the two sides (a Google id to a Notes UNID); the base of the indexes.
    /// </summary>
    public partial class BaseIndex : Dictionary<string, string>
    {
    }
}
