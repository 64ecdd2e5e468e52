/*
 * Visitor that fills a new Google task from one instance of a Lotus task. It uses the start and
 * due dates passed to its constructor instead of reading them from the times part. Content gets
 * the trial text inserted according to the settings.
 */
using System;
using ValbeRix.Domino;
using log4net;
using ValbeRix.Tasks.API;

namespace ValbeRix.Tasks
{
    internal class GoogleTasksCreator : BaseTasksCreator
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleTasksCreator));

        readonly GTask _gTask;
        readonly DateTime _dueDate;
        readonly DateTime _startDate;
        Settings _settings;

        public GoogleTasksCreator(GTask gTask, DateTime startDate, DateTime dueDate, Settings settings)
        {
            _gTask = gTask;
            _dueDate = dueDate;
            _startDate = startDate;
            _settings = settings;
        }

        public override void Visit(BaseTaskSubject acceptor)
        {
            // The start date is appended only when it is set and differs from the due date. Start
            // S with due D gives "Subject [StartDate: S]"; equal dates leave the subject
            // unchanged.
            _gTask.Name = acceptor.Subject + ((_startDate != DateTime.MinValue && _startDate != _dueDate)
                ? " [StartDate: " + _startDate.ToString("d") + "]"
                : "");
        }

        public override void Visit(BaseTaskContent acceptor)
        {
            _gTask.Comments = GoogleHelper.InsertTrialText(acceptor.Content, _settings.IsTrial);
        }

        public override void Visit(BaseTaskTimes acceptor)
        {
            _gTask.DueDate = _dueDate;
        }

        public override void Visit(BaseTaskOther acceptor)
        {
            _gTask.Completed = acceptor.Completed;
            _gTask.CompletedDate = acceptor.CompletedDate;
        }
    }
}
