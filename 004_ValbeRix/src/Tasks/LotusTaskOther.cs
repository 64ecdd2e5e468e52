/*
 * Reads completion from a Lotus task. A DueState of 9 means completed, and CompletedDateTime then
 * supplies the date. When skipping is enabled, a task completed at least the configured number of
 * days ago sets SkipTaskCompletedAgo on its parent. With a 30-day setting, a task completed 40
 * days ago is skipped.
 */
using System;
using ValbeRix.Domino;
using log4net;
using System.Collections.Generic;

namespace ValbeRix.Tasks
{
    internal class LotusTaskOther : BaseTaskOther
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusTaskOther));

        public LotusTaskOther(BaseVisitableTasks parent, NotesDocument doc, Settings settings)
            :base(parent)
        {
            List<string> lastDS = LotusHelper.GetItemValue<string>(doc, "DueState", true);
            _completed = (lastDS != null && lastDS.Count > 0 && lastDS[0].Trim() == "9");
            if (_completed)
            {
                List<DateTime> compDT = LotusHelper.GetItemValue<DateTime>(doc, "CompletedDateTime", false);
                if (compDT != null && compDT.Count > 0)
                    _completedDate = compDT[0];
            }

            if (_completed && _completedDate != DateTime.MinValue && settings.TskTskSkipComplAgo)
            {
                if ((DateTime.Now - _completedDate).TotalDays >= settings.TskTskSkipComplAgoDays)
                    ((BaseTask)parent).SkipTaskCompletedAgo = true;
            }
        }
    }
}
