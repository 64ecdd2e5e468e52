/*
 * Builds a task subject from a Google task's name, trimmed and with the first bracketed StartDate
 * tag removed, and flags the parent task to be skipped when the result is empty and TskSkipEmpty
 * is on.
 */
using System;
using log4net;

using ATask = ValbeRix.Tasks.API;

namespace ValbeRix.Tasks
{
    class GoogleTaskSubject : BaseTaskSubject
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleTaskSubject));

        /// <summary>
        /// parent must be a BaseTask, since it is cast to one when the subject ends up empty.
        /// </summary>
        public GoogleTaskSubject(BaseVisitableTasks parent, ATask.GTask googleTask, Settings settings) : base(parent)
        {
            _subject = String.Empty;
            if (!String.IsNullOrEmpty(googleTask.Name))
                _subject = googleTask.Name.Trim();

            _subject = ClearIncludedRes(_subject, "StartDate");            

            // если переключен в настройках флаг пропуска пустых документов
            // и вобще весь текст был пустым - значит, нужно пропустить задачу
            if (settings.TskSkipEmpty && String.IsNullOrEmpty(_subject))
                ((BaseTask)parent).SkipEmptyTask = true;
            
        }

        /// <summary>
        /// Removes the first '[resType: ...]' span and trims the result; e.g. 'Call [StartDate: x]
        /// back' gives 'Call  back' with the inner double space kept.
        /// </summary>
        private static string ClearIncludedRes(string text, string resType)
        {
            if (String.IsNullOrEmpty(text))
                return text;
            string startSubstr = "[" + resType + ": ";
            int start = text.IndexOf(startSubstr);
            if (start < 0)
                return text;
            // Without a closing ']' after the tag the text is returned unchanged.
            int end = text.IndexOf("]", start + 1);
            if (end < 0)
                return text;
            return (text.Substring(0, start) + text.Substring(end + 1)).Trim();
        }
    }
}
