/*
 * Tallies synced calendar entries per batch operation type and renders the totals as one line of
 * text. Each AddStatistics call finds or creates that type's counter record in the shared Stat
 * dictionary, places the entry in exactly one of three categories and adds its participants.
 * ToString then reads the counters in a fixed type order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.GData.Calendar;
using Google.GData.Client;

namespace ValbeRix
{
    public class OneStatOperationType
    {
        public long Instances;
        public long SimpleEvents;
        public long RecurrEvents;
        public long ExcepEvents;
        public long Participants;
    };

    public class BatchSyncStatistics
    {
        public Dictionary<GDataBatchOperationType, OneStatOperationType> Stat =
            new Dictionary<GDataBatchOperationType, OneStatOperationType>();

        public BatchSyncStatistics() { }

        public void AddStatistics(EventEntry eventEntry, GDataBatchOperationType type, long instancesNum)
        {
            if (!Stat.ContainsKey(type))
            {
                Stat.Add(type, new OneStatOperationType());
            }

            // Order of the checks matters: an entry with an OriginalEvent counts as an exception
            // even if it also has a Recurrence.
            var stat = Stat[type];
            if (eventEntry.OriginalEvent != null)
            {
                stat.ExcepEvents++;
            }
            else if (eventEntry.Recurrence == null)
            {
                stat.SimpleEvents++;
            }
            else
            {
                stat.RecurrEvents++;
                // Only recurring events use instancesNum; for simple or exception entries it is
                // ignored.
                stat.Instances += instancesNum;
            }

            if (eventEntry.Participants != null)
            {
                // Participants are summed across all categories, so two inserted entries with 3
                // and 2 participants give P: 5.
                stat.Participants += eventEntry.Participants.Count;
            }
        }

        public override string ToString()
        {
            // This fixed list keeps the output order stable; types missing from Stat are skipped,
            // so an empty Stat yields an empty string.
            var types = new List<GDataBatchOperationType>() { GDataBatchOperationType.insert, GDataBatchOperationType.update, GDataBatchOperationType.delete, GDataBatchOperationType.query, GDataBatchOperationType.Default };

            var texts = new List<string>();
            foreach (var type in types)
            {
                if (Stat.ContainsKey(type))
                {
                    texts.Add(type + String.Format("(S:{0}, R:{1}, i:{2}, E:{3} P: {4})", Stat[type].SimpleEvents, Stat[type].RecurrEvents, Stat[type].Instances, Stat[type].ExcepEvents, Stat[type].Participants));
                }
            }

            return String.Join(", ", texts.ToArray());
        }
    }
}
