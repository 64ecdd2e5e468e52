using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using log4net;

namespace ValbeRix
{
    /// <summary>
    /// Helpers for the Google side shared by the parts (calendar, contacts, tasks, notebook).
    /// </summary>
    public static partial class GoogleHelper
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleHelper));

        /// <summary>The line a trial copy adds to the text it writes to Google.</summary>
        internal const string TrialText = "Synchronized by an unregistered trial copy of AldeMex.";

        /// <summary>Folder of diagnostic files in the data folder, emptied before each download.</summary>
        internal const string TestFolderName = "Test";

        /// <summary>
        /// The API string of an enum value: its [Description] when it has one (for members whose
        /// name differs from the string, e.g. Cancelled = "cancelled"), else its name.
        /// </summary>
        public static string GetEnumAttribute(Enum value)
        {
            if (value == null)
                return null;
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name);
            if (field != null)
            {
                var attrs = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs.Length > 0)
                    return attrs[0].Description;
            }
            return name;
        }

        /// <summary>
        /// The text with the trial line appended (on a line of its own) when running as a trial;
        /// the text as it is otherwise.
        /// </summary>
        public static string InsertTrialText(string text, bool isTrial)
        {
            if (!isTrial)
                return text;
            CleanTrialText(ref text);
            return string.IsNullOrEmpty(text) ? TrialText : text + Environment.NewLine + Environment.NewLine + TrialText;
        }

        /// <summary>
        /// Removes the trial line (and the blank lines before it) from the text; true when there
        /// was one.
        /// </summary>
        public static bool CleanTrialText(ref string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            int pos = text.LastIndexOf(TrialText, StringComparison.Ordinal);
            if (pos < 0)
                return false;
            text = (text.Substring(0, pos) + text.Substring(pos + TrialText.Length)).TrimEnd('\r', '\n');
            return true;
        }

        /// <summary>Empties the diagnostic folder of the data folder, when there is one.</summary>
        public static void CleanTestFolder()
        {
            string folder = Path.Combine(Settings.GetDataFolder(), TestFolderName);
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException e)
                {
                    _log.DebugFormat("Can't delete {0}: {1}", file, e.Message);
                }
                catch (UnauthorizedAccessException e)
                {
                    _log.DebugFormat("Can't delete {0}: {1}", file, e.Message);
                }
            }
        }
    }
}
