/*
 * Response states of a notice. Yet is an alias of Invited.
 */
using ValbeRix.Domino;
using Google.Apis.Services;

namespace ValbeRix
{
    internal enum NoticeType
    {
        Invited = 0,
        Yet = Invited,
        Accepted = 1,
        Tentative = 2,
        Declined = 3,
        None = 4,
    }
}
