/*
 * Kinds of address: home, work or other, numbered from zero.
 */
using Google.GData.Contacts;
using Google.GData.Extensions;
using ValbeRix.Domino;

namespace ValbeRix.Contacs
{
    internal enum AddressType
    {
        Home = 0,
        Work,
        Other
    }
}
