/*
 * Reads instance, due and start dates from a Lotus task, keeping only the date part. A missing
 * field becomes one MinValue entry, meaning no repeat rule. A document with no instance dates
 * whose Repeats item is 1 is marked incorrect. The instance and start lists must be the same
 * length, or an exception listing both is thrown; due dates are not checked against them.
 */
using System;
using ValbeRix.Domino;
using log4net;
using System.Collections.Generic;

namespace ValbeRix.Tasks
{
    internal class LotusTaskTimes : BaseTaskTimes
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusTaskTimes));

        public LotusTaskTimes(BaseVisitableTasks parent, NotesDocument doc)
            :base(parent)
        {
            List<DateTime> instDatesArr = LotusHelper.GetDatesField(doc, "RepeatInstanceDates", false);
            if (instDatesArr == null)
            {
                // MinValue means task without repeat rule
                instDatesArr = new List<DateTime>();
                instDatesArr.Add(DateTime.MinValue);
            }
            foreach (DateTime dt in instDatesArr)
                _instDates.Add(dt.Date);
            // Checking only index 0 is enough, since a missing field yields exactly one MinValue
            // entry.
            if (_instDates[0] == DateTime.MinValue && LotusHelper.GetItemValue<string>(doc, "Repeats", true)[0] == "1")
                ((BaseTask)parent).IsCorrectTask = false;

            List<DateTime> dueDatesArr = LotusHelper.GetDatesField(doc, "DueDateTime", false);
            if (dueDatesArr == null)
            {
                // MinValue means task without repeat rule
                dueDatesArr = new List<DateTime>();
                dueDatesArr.Add(DateTime.MinValue);
            }
            foreach (DateTime dt in dueDatesArr)
                _dueDates.Add(dt.Date);

            List<DateTime> startDatesArr = LotusHelper.GetDatesField(doc, "StartDateTime", false);
            if (startDatesArr == null)
            {
                // MinValue means task without repeat rule
                startDatesArr = new List<DateTime>();
                startDatesArr.Add(DateTime.MinValue);
            }
            foreach (DateTime dt in startDatesArr)
                _startDates.Add(dt.Date);

            // Example: three instance dates with two start dates throw. One instance with no start
            // field passes, because both lists then hold one entry.
            if (_instDates.Count != _startDates.Count)
                throw new AldemexException(string.Format(Lang.Log_LotusTasksInvalidFields,
                    doc.UniversalID, ((BaseTask)parent).Subject.Subject, GetDates(_instDates), GetDates(_startDates)), 
                    "http://www.sync-help.example/error/bad_tasks_times");
        }

        private static string GetDates(IEnumerable<DateTime> dates)
        {
            List<string> str = new List<string>();
            foreach(DateTime dt in dates)
                str.Add(dt.ToString("g"));
            return string.Join(", ", str.ToArray());

        }
    }
}
