/*
 * Small static conversions for the task sync. Converter maps Unix millisecond timestamps to and
 * from DateTime and rewrites text through URL encoding into backslash escapes. TasksLotusHelper
 * picks the earliest or latest date in a list and moves dates to a fixed time of day.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace ValbeRix.Tasks
{
    internal static class Converter
    {
        static DateTime _dtInit = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Counts milliseconds from the Unix epoch in UTC, so 86400000 gives one day after it.
        /// </summary>
        public static DateTime FromUnixDate(long unixDate)
        {
            return _dtInit.AddMilliseconds(unixDate);
        }

        /// <summary>
        /// The subtraction uses ticks only, so the argument's Kind is not considered, and the cast
        /// truncates fractional milliseconds.
        /// </summary>
        public static long ToUnixDate(DateTime winDate)
        {
            return (long)(winDate - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        public static string ConvertToBase64String(string text)
        {
            var re = HttpUtility.UrlEncode(text);

            if (string.IsNullOrEmpty(re))
                return text;

            int index = -1;

            StringBuilder str = new StringBuilder();

            while (++index < re.Length)
            {
                string s = re.Substring(index, 1);

                if (s == "%")
                {
                    var s1 = re.Substring(index + 1, 1);
                    if (s1 == "u")
                    {
                        str.Append("\\u" + re.Substring(index + 2, 4));
                        index += 5;
                    }
                    else
                    {
                        var s2 = re.Substring(index + 1, 2);

                        if (string.Compare(s2, "0D", true) == 0)
                        {
                            // nothing
                        }
                        else if (string.Compare(s2, "0A", true) == 0)
                            str.Append("\\n");
                        else if (string.Compare(s2, "22", true) == 0)
                            str.Append("\\\"");
                        else if (string.Compare(s2, "26", true) == 0)
                            str.Append("\\u0026");
                        else
                        {
                            var enc = s + s2;
                            while (index + 5 < re.Length && re[index + 3] == '%' && re[index + 4] != 'u'
                                && Convert.ToInt32(re.Substring(index + 4, 2), 16) >= 0x80)
                            {
                                enc += re.Substring(index + 3, 3);
                                index += 3;
                            }
                            str.Append(HttpUtility.UrlDecode(enc));
                        }
                        index += 2;
                    }
                }
                else if (s == "+")
                    str.Append(" ");
                else
                {
                    str.Append(s);
                }
            }
            return str.ToString();
        }
    }

    internal static class TasksLotusHelper
    {
        internal static DateTime GetMinDate(List<DateTime> dateTimes)
        {
            var min = DateTime.MaxValue;
            foreach (var dateTime in dateTimes)
            {
                if (dateTime < min)
                    min = dateTime;
            }
            // An empty list gives MinValue.
            return (min == DateTime.MaxValue) ? DateTime.MinValue : min;
        }

        internal static DateTime GetMaxDate(List<DateTime> dateTimes)
        {
            var max = DateTime.MinValue;
            foreach (var dateTime in dateTimes)
            {
                if (dateTime > max)
                    max = dateTime;
            }
            // An empty list gives MaxValue, the opposite of GetMinDate's result.
            return (max == DateTime.MinValue) ? DateTime.MaxValue : max;
        }

        /// <summary>
        /// Keeps each date and replaces its time of day: 14:20 with a nine-hour span becomes 09:00
        /// on the same day.
        /// </summary>
        public static List<DateTime> SetTime(List<DateTime> times, TimeSpan span)
        {
            var res = new List<DateTime>();
            foreach (DateTime t in times)
                res.Add(t.Date + span);
            return res;
        }
    }
}
