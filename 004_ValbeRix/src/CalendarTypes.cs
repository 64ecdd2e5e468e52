using System;
using System.Globalization;

namespace ValbeRix
{
    /// <summary>
    /// A day of a repeat rule: the day of the week, and for monthly rules its position in the month
    /// (1 = first ... 5; -1 = last; 0 = every such day).
    /// </summary>
    internal class WeekDay
    {
        public WeekDay(DayOfWeek dayOfWeek, int weekNumber = 0)
        {
            DayOfWeek = dayOfWeek;
            WeekNumber = weekNumber;
        }

        public DayOfWeek DayOfWeek { get; set; }

        public int WeekNumber { get; set; }

        public override string ToString()
        {
            return (WeekNumber != 0 ? WeekNumber.ToString(CultureInfo.InvariantCulture) : "") + DayOfWeek.ToString().Substring(0, 2).ToUpperInvariant();
        }
    }

    /// <summary>
    /// Parts of an event whose content could not be read on one side; the index remembers them so
    /// that the other side's content is not overwritten with the gap.
    /// </summary>
    internal enum PrivacyContentTypes
    {
        Invitees,
    }

    /// <summary>How a participant takes part, by the names of the Notes attendee lists.</summary>
    internal static class ParticipantRelType
    {
        /// <summary>A required attendee (not the organizer).</summary>
        public const ValbeRix.Calendar.Google.Utils.GoogleCalendarHelper.EventUserReleation Required = ValbeRix.Calendar.Google.Utils.GoogleCalendarHelper.EventUserReleation.Attendee;
    }

    /// <summary>
    /// A date that belongs to no part of the event (an instance date without its tied document).
    /// </summary>
    public class DateException : Exception
    {
        public DateException(string msg)
            : base(msg)
        {
        }
    }

    /// <summary>
    /// An event whose start or end lies outside the dates the program handles (years 1000-2800).
    /// </summary>
    public class InvalidEventDateException : Exception
    {
        public InvalidEventDateException(string msg)
            : base(msg)
        {
        }
    }
}
