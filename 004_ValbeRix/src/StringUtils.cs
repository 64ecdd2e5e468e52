using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ValbeRix
{
    /// <summary>
    /// Text helpers shared by the synchronizers and the windows.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// True when both times are the same to the second.
        /// </summary>
        public static bool SameToTheSecond(DateTime a, DateTime b)
        {
            return Math.Abs((a - b).TotalSeconds) < 1.0;
        }

        /// <summary>
        /// A hash of the text that can stand in a file name.
        /// </summary>
        public static string GetHashStr(string text, bool upperCase)
        {
            return new MD5Tmp.MD5 { Value = text ?? "" }.FingerPrint(upperCase);
        }

        /// <summary>
        /// Removes control characters that Google refuses, and trims the text.
        /// </summary>
        public static string FixStringBeforeGoogle(string text, bool keepNewLines = false)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            var sb = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if (!char.IsControl(c) || (keepNewLines && (c == '\r' || c == '\n' || c == '\t')))
                    sb.Append(c);
                else if (c == '\n' || c == '\t')
                    sb.Append(' ');
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Each text fixed as FixStringBeforeGoogle(string) does; texts left empty are dropped.
        /// </summary>
        public static List<string> FixStringBeforeGoogle(List<string> texts)
        {
            var fixedTexts = new List<string>();
            foreach (var text in texts ?? new List<string>())
            {
                var fixedText = FixStringBeforeGoogle(text);
                if (!string.IsNullOrEmpty(fixedText))
                    fixedTexts.Add(fixedText);
            }
            return fixedTexts;
        }

        /// <summary>
        /// The text with the control characters Google refuses (all but line breaks and tabs)
        /// replaced by <paramref name="replacement"/>, and trimmed.
        /// </summary>
        public static string FixStringBeforeGoogle(string text, string replacement)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            var sb = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if (!char.IsControl(c) || c == '\r' || c == '\n' || c == '\t')
                    sb.Append(c);
                else
                    sb.Append(replacement);
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Trims the text and, when asked, folds runs of white space into one blank.
        /// </summary>
        public static string FullTrim(string text, bool collapseSpaces)
        {
            if (text == null)
                return null;
            text = text.Trim();
            return collapseSpaces ? Regex.Replace(text, @"\s+", " ") : text;
        }

        /// <summary>
        /// Text in the form used to compare the two sides: line ends unified, trimmed.
        /// </summary>
        public static string TransString(string text)
        {
            if (text == null)
                return "";
            return text.Replace("\r\n", "\n").Replace('\r', '\n').Trim();
        }

        public static string GetExceptionMessage(Exception ex)
        {
            if (ex == null)
                return "";
            return ex.Message + GetInnerException(ex);
        }

        public static string GetInnerException(Exception ex)
        {
            var sb = new StringBuilder();
            for (var inner = ex == null ? null : ex.InnerException; inner != null; inner = inner.InnerException)
                sb.Append(" (").Append(inner.Message).Append(")");
            return sb.ToString();
        }

        public static int ParseInt(string text)
        {
            int val;
            return int.TryParse((text ?? "").Trim(), out val) ? val : 0;
        }

        /// <summary>
        /// Sorts the dictionary by key in place: its entries are put back in key order.
        /// </summary>
        public static void SortStringDictionaryByKey(Dictionary<string, string> dict)
        {
            var sorted = dict.OrderBy(p => p.Key, StringComparer.Ordinal).ToList();
            dict.Clear();
            foreach (var pair in sorted)
                dict.Add(pair.Key, pair.Value);
        }
    }
}
