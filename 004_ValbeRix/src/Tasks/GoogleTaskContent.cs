/*
 * Takes a Google task's comments as content: null or empty gives an empty string, otherwise the
 * text is trimmed and then cleaned in place by GoogleHelper.CleanTrialText.
 */
using System;
using log4net;

using ATask = ValbeRix.Tasks.API;

namespace ValbeRix.Tasks
{
    class GoogleTaskContent : BaseTaskContent
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleTaskContent));

        public GoogleTaskContent(BaseVisitableTasks parent, ATask.GTask googleTask): base(parent)
        {
            _content = String.Empty;
            if (!String.IsNullOrEmpty(googleTask.Comments))
            {
                _content = googleTask.Comments.Trim();
                GoogleHelper.CleanTrialText(ref _content);
            }

        }
    }
}
