/*
 * Base for managers that add documents to a target calendar store and remove them from it, while
 * keeping the shared DocumentsIndex in step. Subclasses supply Add. Remove calls the document's
 * own Remove first and only then drops its Unid from the index. The injected index,
 * unprocessed-document index, progress counters and Google calendar set are held for subclasses. A
 * static helper builds a quoted subject plus a time label for log lines, trying child-domain times
 * first, then the document's own times, then the Google event start.
 */
using System;
using ValbeRix.Utils;
using log4net;
namespace ValbeRix
{
    internal abstract class BaseAddRemoveManager
    {
        protected DocumentsIndex _index;
        protected UnprocessedCalDocsIndex _unprIndex;
        protected ProgressInfo _info;
        protected GoogleCalendars _googleCalendars;
        private static readonly ILog _log = LogManager.GetLogger(typeof(BaseAddRemoveManager));

        public BaseAddRemoveManager(DocumentsIndex index, UnprocessedCalDocsIndex unprIndex, ProgressInfo info, GoogleCalendars googleCalendars)
        {
            _index = index;
            _unprIndex = unprIndex;
            _info = info;
            _googleCalendars = googleCalendars;
        }

        public abstract void Add(BaseDocument doc, string calId);

        /// <summary>
        /// Order matters: the index entry is dropped only after doc.Remove returns, so if that call
        /// throws, the index still lists the document.
        /// </summary>
        public virtual void Remove(BaseDocument doc)
        {
            doc.Remove();
            RemoveFromIndex(doc);
        }

        protected internal DocumentsIndex Index
        {
            get { return _index; }
        }

        private void RemoveFromIndex(BaseDocument doc)
        {
            _index.RemoveByValue(doc.Unid);
        }

        public GoogleCalendars GoogleCalendars
        {
            get { return _googleCalendars; }
        }

        /// <summary>
        /// Returns the quoted subject followed by a time in parentheses, or "-not found-" if
        /// anything throws. Such exceptions are logged as warnings and never rethrown.
        /// </summary>
        internal static string GetDocInfo(BaseDocument doc)
        {
            try
            {
                string docInfo = "\"" + (doc.Subject.Text ?? Lang.Log_BaseAddRemNoSubject) + "\"";

                bool haveDate = false;

                // The guard only requires the first child domain to have a start time, but
                // GetStartEndTimes then scans every domain for the earliest and latest list
                // entries.
                if (doc.ChildDomains != null && doc.ChildDomains.ChildDoms != null && doc.ChildDomains.ChildDoms.Count > 0 && doc.ChildDomains.ChildDoms[0].ChildTimes.StartDateTimes.Count > 0)
                {
                    haveDate = true;
                    var childDomains = doc.ChildDomains.ChildDoms;
                    DateTime startTime = GetStartEndTimes(doc.ChildDomains.ChildDoms, true);
                    DateTime endTime = GetStartEndTimes(doc.ChildDomains.ChildDoms, false);

                    // Example: a start of 10:00 and an end of 11:00 on the same day print the end
                    // in short time format only, while different days print the full end date too.
                    // A MinValue end means no end was found, so only the start is shown.
                    if (startTime == endTime || endTime == DateTime.MinValue)
                        docInfo += string.Format(" ({0})", startTime.ToString("g"));
                    else if (startTime.Date == endTime.Date)
                        docInfo += string.Format(" ({0} - {1})", startTime.ToString("g"), endTime.ToString("t"));
                    else
                        docInfo += string.Format(" ({0} - {1})", startTime.ToString("g"), endTime.ToString("g"));
                }

                // haveDate makes each fallback run only when no earlier source produced a time, so
                // at most one time is appended.
                if (!haveDate && doc.Times != null)
                {
                    docInfo += string.Format(" ({0})", doc.Times.StartTime.ToString("g"));
                    haveDate = true;
                }

                if (!haveDate && doc is GoogleDocument)
                {
                    GoogleDocument gd = (GoogleDocument)doc;
                    if (gd.RealGoogleDoc != null && gd.RealGoogleDoc.Start != null)
                        docInfo += string.Format(" ({0})", ValbeRix.Calendar.Google.Utils.GoogleCalendarHelper.GetEventTime(gd.RealGoogleDoc.Start).ToString("g"));
                }

                return docInfo;
            }
            catch (Exception ex)
            {
                _log.WarnFormat(Lang.Log_BaseAddRemCantGetDocInfo, ex.Message, ex.StackTrace);
            }
            return "-not found-";
        }

        /// <summary>
        /// With isFirst, returns the first start time of the first domain that has any. Otherwise
        /// it walks backwards and returns the last start time of the last such domain. Returns
        /// DateTime.MinValue when every list is empty.
        /// </summary>
        private static DateTime GetStartEndTimes(System.Collections.Generic.List<BaseDocumentChildOneDomain> doms, bool isFirst)
        {
            if (isFirst)
            {
                foreach (var child in doms)
                {
                    if (child.ChildTimes.StartDateTimes.Count > 0)
                        return child.ChildTimes.StartDateTimes[0];
                }
            }
            else
            {
                for (int i = doms.Count - 1; i >= 0; i--)
                {
                    var list = doms[i].ChildTimes.StartDateTimes;
                    if (list.Count > 0)
                        return list[list.Count - 1];
                }
            }

            return DateTime.MinValue;
        }
    }
}
