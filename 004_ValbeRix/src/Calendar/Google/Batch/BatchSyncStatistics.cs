using System;
using System.Collections.Generic;
using Google.Apis.Calendar.v3.Data;

namespace ValbeRix.Calendar.Google.Batch
{
    /// <summary>What a batch sends to Google.</summary>
    internal enum BatchOperationType
    {
        Insert,
        Update,
        Delete,
    }

    public class OneStatOperationType
    {
        public long Instances;
        public long SimpleEvents;
        public long RecurrEvents;
        public long ExcepEvents;
        public long Participants;
    }

    /// <summary>
    /// Counts of the events a calendar sync sends to Google, by operation: single events, series
    /// (with their instances), exceptions and guests. Logged at the end of the sync.
    /// </summary>
    internal class BatchSyncStatistics
    {
        public Dictionary<BatchOperationType, OneStatOperationType> Stat = new Dictionary<BatchOperationType, OneStatOperationType>();

        public void AddStatistics(Event eventEntry, BatchOperationType type, long instancesNum)
        {
            if (!Stat.ContainsKey(type))
                Stat.Add(type, new OneStatOperationType());

            var stat = Stat[type];
            // An instance of a series counts as an exception even if it carries a rule.
            if (eventEntry.RecurringEventId != null)
                stat.ExcepEvents++;
            else if (eventEntry.Recurrence == null)
                stat.SimpleEvents++;
            else
            {
                stat.RecurrEvents++;
                stat.Instances += instancesNum;
            }

            if (eventEntry.Attendees != null)
                stat.Participants += eventEntry.Attendees.Count;
        }

        public override string ToString()
        {
            var texts = new List<string>();
            foreach (var type in new[] { BatchOperationType.Insert, BatchOperationType.Update, BatchOperationType.Delete })
            {
                if (Stat.ContainsKey(type))
                    texts.Add(type + String.Format("(S:{0}, R:{1}, i:{2}, E:{3} P: {4})", Stat[type].SimpleEvents, Stat[type].RecurrEvents, Stat[type].Instances, Stat[type].ExcepEvents, Stat[type].Participants));
            }
            return String.Join(", ", texts.ToArray());
        }
    }
}
