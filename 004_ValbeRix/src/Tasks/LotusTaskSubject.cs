/*
 * Reads the trimmed Subject of a Lotus task. When empty tasks are to be skipped and the subject is
 * empty, it flags the parent task.
 */
using System;
using ValbeRix.Domino;
using log4net;

namespace ValbeRix.Tasks
{
    internal class LotusTaskSubject : BaseTaskSubject
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusTaskSubject));

        public LotusTaskSubject(BaseVisitableTasks parent, NotesDocument doc, Settings settings)
            :base(parent)
        {
            _subject = LotusHelper.GetItemValue<string>(doc, "Subject", true)[0].Trim();

            if (settings.TskSkipEmpty && string.IsNullOrEmpty(_subject))
                ((BaseTask)parent).SkipEmptyTask = true;
        }
    }
}
