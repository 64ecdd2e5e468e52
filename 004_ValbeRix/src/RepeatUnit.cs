/*
 * Recurrence units. None is an alias of NotDefined, and Custom follows Year.
 */
using System.Net.Mail;
using ValbeRix.Domino;
using ValbeRix.Calendar.Lotus.Sync;

namespace ValbeRix
{
    internal enum RepeatUnit
    {
        NotDefined = 0,
        None = NotDefined,
        Day = 1,
        Week = 2,
        Month = 3,
        Year = 4,
        Custom = 5,
    }
}
