/*
 * Expands a recurrence rule into concrete occurrence dates, bounded either by an end date or by an
 * occurrence count. Both overloads walk forward from the start date. Year adds interval years, and
 * Day, Custom and other units add interval days; each date reached is kept. Week and Month step
 * one day at a time and keep only days CheckDate matches. On crossing into a new week or month,
 * they skip interval−1 further weeks or months. Weeks are numbered Sunday-based from the start
 * date by GetWeekNumber.
 */
using System;
using System.Collections.Generic;

namespace ValbeRix
{
    internal static class RepeatsComputing
    {
        /// <summary>
        /// Caps the count-based overload at 365 × 300 days past the start, so a rule that rarely or
        /// never matches still ends.
        /// </summary>
        const int MaxYears = 300;

        public static DateTime[] GetRepeatDates(DateTime startDate, RepeatUnit unit, int interval, List<WeekDay> weeksDays, List<int> daysOfMonth, DateTime untilDate)
        {
            List<DateTime> res = new List<DateTime>();

            DateTime cur = startDate;
            int curWeekNum = GetWeekNumber(startDate, startDate);
            int curMonth = startDate.Month;
            // The bound is inclusive: a date equal to untilDate is kept.
            while (untilDate >= cur)
            {
                // For Week and Month, the start date is kept even when it fails CheckDate.
                if (unit == RepeatUnit.Day || unit == RepeatUnit.Custom || unit == RepeatUnit.Year) res.Add(cur);
                else if (CheckDate(cur, weeksDays, daysOfMonth, unit)) res.Add(cur);
                else if (cur == startDate) res.Add(cur);

                switch (unit)
                {
                    case RepeatUnit.Year:
                        cur = cur.AddYears(interval);
                        break;
                    case RepeatUnit.Week:
                        cur = cur.AddDays(1);
                        // Example: Week, interval 2, starting on a Wednesday. Thursday to Saturday
                        // stay in week 1. Reaching Sunday starts week 2, so 7 more days are added,
                        // landing on the following Sunday, which becomes week 3.
                        if (curWeekNum != GetWeekNumber(startDate, cur))
                        {
                            if (interval > 1) cur = cur.AddDays(7 * (interval - 1));
                            curWeekNum = GetWeekNumber(startDate, cur);
                        }

                        break;
                    case RepeatUnit.Month:
                        cur = cur.AddDays(1);
                        // Example: Month, interval 3, starting in January. Stepping onto 1
                        // February adds 2 months to land on 1 April, and April's days are then
                        // checked.
                        if (curMonth != cur.Month)
                        {
                            if (interval > 1) cur = cur.AddMonths(interval - 1);
                            curMonth = cur.Month;
                        }
                        break;
                    default:
                        cur = cur.AddDays(interval);
                        break;
                }
            }

            return res.ToArray();
        }

        public static DateTime[] GetRepeatDates(DateTime startDate, RepeatUnit unit, int interval, List<WeekDay> weeksDays, List<int> daysOfMonth, int count)
        {
            List<DateTime> res = new List<DateTime>();

            DateTime cur = startDate;
            int curWeekNum = GetWeekNumber(startDate, startDate);
            int curMonth = startDate.Month;
            int i = 0;
            while (i < count && (cur - startDate).TotalDays < 365 * MaxYears)
            {
                // Uses the same stepping as the date-bounded overload. i counts only kept dates,
                // so count results are returned unless the cap is reached first.
                if (unit == RepeatUnit.Day || unit == RepeatUnit.Custom || unit == RepeatUnit.Year ||
                    CheckDate(cur, weeksDays, daysOfMonth, unit) || cur == startDate)
                {
                    res.Add(cur);
                    i++;
                }

                switch (unit)
                {
                    case RepeatUnit.Year:
                        cur = cur.AddYears(interval);
                        break;
                    case RepeatUnit.Week:
                        cur = cur.AddDays(1);
                        if (curWeekNum != GetWeekNumber(startDate, cur))
                        {
                            if (interval > 1)
                                cur = cur.AddDays(7 * (interval - 1));
                            curWeekNum = GetWeekNumber(startDate, cur);
                        }

                        break;
                    case RepeatUnit.Month:
                        cur = cur.AddDays(1);
                        if (curMonth != cur.Month)
                        {
                            if (interval > 1) cur = cur.AddMonths(interval - 1);
                            curMonth = cur.Month;
                        }
                        break;
                    default:
                        cur = cur.AddDays(interval);
                        break;
                }
            }

            return res.ToArray();
        }

        /// <summary>
        /// With no weekdays and no month days, every date matches. A listed day of month matches
        /// for any unit. Weekdays match on day of week for Week, and on the nth weekday of the
        /// month for Month; other units ignore them.
        /// </summary>
        private static bool CheckDate(DateTime date, List<WeekDay> weeksDays, List<int> daysOfMonth, RepeatUnit unit)
        {
            if (weeksDays.Count == 0 && daysOfMonth.Count == 0) return true;
            if (daysOfMonth.Contains(date.Day)) return true;

            foreach (var wd in weeksDays)
            {
                if ((unit == RepeatUnit.Week && date.DayOfWeek == wd.DayOfWeek) ||
                    (unit == RepeatUnit.Month && IsAppropriateWeekDay(date, wd))) return true;
            }

            return false;
        }

        /// <summary>
        /// Counts occurrences of the weekday from the 1st up to the date, and returns true only
        /// when the date itself is the WeekNumber-th one. Example: WeekNumber 2 on Tuesdays matches
        /// the 8th when the 1st is a Tuesday.
        /// </summary>
        private static bool IsAppropriateWeekDay(DateTime time, WeekDay weekDay)
        {
            int weekNumber = 0;
            for (int i = 1; i <= time.Day; i++)
            {
                var curDate = new DateTime(time.Year, time.Month, i);
                if (curDate.DayOfWeek == weekDay.DayOfWeek)
                {
                    weekNumber++;
                    if (weekNumber == weekDay.WeekNumber && curDate.Date == time.Date)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts at 1 and adds one for each Sunday reached after startDate up to dateTo, so weeks
        /// begin on Sunday. Throws if dateTo is earlier. It walks day by day, so the cost grows
        /// with the distance between the dates.
        /// </summary>
        private static int GetWeekNumber(DateTime startDate, DateTime dateTo)
        {
            int weekNumber = 1;

            if (startDate > dateTo) throw new ArgumentOutOfRangeException("startDate", Lang.Log_RepeatCompStartDateIncorr);
            if (startDate == dateTo)
                return weekNumber;

            DateTime cur = startDate;
            while (cur < dateTo)
            {
                cur = cur.AddDays(1);
                if (cur.DayOfWeek == DayOfWeek.Sunday)
                    weekNumber++;
            }

            return weekNumber;
        }

        /// <summary>
        /// Gets max days when events repeats in the neverEnd case.
        /// </summary>
        public static int NeverEndDaysNum(DateTime startDate)
        {
            // Yields 730 or 731 days, depending on whether a 29 February falls within the two
            // years.
            return (int)(startDate.AddYears(2) - startDate).TotalDays;
        }
    }
}
