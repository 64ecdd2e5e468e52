/*
 * Builds the sorted list of per-instance child domains for one Lotus calendar entry and reports
 * the latest modification time and the sync time found on it. When there are no response documents
 * the main document becomes the only domain; otherwise each child yields a domain when the
 * recurrence has repeat dates, and needChangeToCustom is raised if a child's instance dates leave
 * the repeat pattern. For a repeating entry AppendHoleDomains then adds placeholder domains for
 * repeat dates that no domain covers. The list is sorted and stored in _childDoms.
 */
namespace ValbeRix
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Domino;
	using System.Windows.Forms;
	using log4net;
	using System.Net.Mail;
	using System.Xml.Serialization;
	using System.Collections;
	using ValbeRix.Calendar;
	using ValbeRix.Calendar.Lotus.Sync;
	using ValbeRix.Calendar.Google.Utils;

    internal class LotusDocumentChildDomains : BaseDocumentChildDomains
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusDocumentChildDomains));

        public LotusDocumentChildDomains(BaseVisitable parent, string mainUnid, NotesDocument mainDoc, 
            bool isNewDoc, GoogleCalendars googleCalendars, 
            out DateTime modifiedTime, out DateTime lastSyncTime, 
            ICollection<NotesDocument> childs, LotusDocumentRecurrence recurrence, 
            string eventTimeZone, out bool needChangeToCustom, DocumentsIndex index, Settings settings, 
            Dictionary<string, List<LotusNotice>> notices, AldeMexMain aldeMexMain, CalendarSynchronize calendarSynchronize)
            : base(parent)
        {
            // Collected domains; they reach _childDoms only after holes are added and sorting is
            // done, so an exception leaves the field unassigned.
            var doms = new List<BaseDocumentChildOneDomain>();
            needChangeToCustom = false;
            // Step markers "#0" to "#12" are appended as the constructor advances, so the warning
            // log shows how far it got before a failure.
            AldemexDebugger debug = new AldemexDebugger(SyncType.Types.Events, "LotusDocumentChildDomains.ctr");
            try
            {
                // With no response documents the main document is its own single instance; the
                // repeat time part is the first repeat date's time of day, or zero when there are
                // no repeat dates.
                if (childs.Count < 1)
                {
                    debug += "#0";
                    var oneChild = new LotusDocumentChildOneDomain(mainUnid, mainDoc, mainDoc, isNewDoc, index, googleCalendars,
                        eventTimeZone, DateTime.MinValue, recurrence == null || recurrence.RepeatDates == null || recurrence.RepeatDates.Count < 1 ?
                        TimeSpan.Zero : recurrence.RepeatDates[0].TimeOfDay, settings, notices, aldeMexMain, calendarSynchronize);
                    // A lone invalid domain would leave the entry with nothing to sync, so
                    // construction is aborted.
                    if (!oneChild.IsValidDomain)
                        throw new AldemexException("Can't process document since it's not valid", "http://www.calendar-sync.example/error/inv_lotus_single_doc");

                    doms.Add(oneChild);
                }
                debug += "#1";
                // Both start at MinValue so that any real timestamp found below replaces them.
                modifiedTime = DateTime.MinValue;
                lastSyncTime = DateTime.MinValue;
                if (mainDoc != null)
                {
                    // Only the first GoogleLotusSyncTime value is used, and its ticks are
                    // relabelled as UTC without any time conversion.
                    List<DateTime> _dateTimes = LotusHelper.GetDatesField(mainDoc, "GoogleLotusSyncTime", false);
                    if (_dateTimes != null && _dateTimes.Count > 0)
                        lastSyncTime = new DateTime(_dateTimes[0].Ticks, DateTimeKind.Utc);
                }
                debug += "#2";
                // modifiedTime is first raised to the newest LastModified among all notices; null
                // lists and null notices are skipped.
                foreach (var _noticesEntry in notices)
                {
                    var _notices = _noticesEntry.Value;
                    if (_notices == null)
                        continue;

                    foreach (var _n in _notices)
                        if (_n != null && _n.LastModified > modifiedTime)
                            modifiedTime = _n.LastModified;
                }
                debug += "#3";
                foreach (NotesDocument child in childs)
                {
                    debug += "#4";
                    if (child != null)
                    {
                        debug += "#5";
                        // The sync time is taken from a child only when that child is newer than
                        // everything seen so far, so lastSyncTime follows the most recently
                        // modified child; a child without the field keeps the earlier value.
                        if (child.LastModified > modifiedTime)
                        {
                            modifiedTime = child.LastModified;
                            List<DateTime> _dateTimes = LotusHelper.GetDatesField(child, "GoogleLotusSyncTime", false);
                            if (_dateTimes != null && _dateTimes.Count > 0)
                                lastSyncTime = new DateTime(_dateTimes[0].Ticks, DateTimeKind.Utc);
                        }
                        debug += "#6";
                        modifiedTime = child.LastModified > modifiedTime ? child.LastModified : modifiedTime;
                        // Child domains are built only when the recurrence has repeat dates;
                        // otherwise children only feed modifiedTime, and doms can end up empty.
                        if (recurrence != null && recurrence.RepeatDates != null && recurrence.RepeatDates.Count > 0)
                        {
                            var oneChild = new LotusDocumentChildOneDomain(mainUnid, mainDoc, child, isNewDoc, index,
                                googleCalendars, eventTimeZone, DateTime.MinValue, 
                                recurrence.RepeatDates[0].TimeOfDay,
                                settings, notices, aldeMexMain, calendarSynchronize);
                            if (oneChild.IsValidDomain)
                            {
                                debug += "#7";
                                doms.Add(oneChild);
                                // One instance date outside RepeatDates is enough to mark the
                                // series for conversion to custom dates; break leaves only this
                                // inner loop.
                                foreach (DateTime date in oneChild.ChildTimes.InstanceDates)
                                    if (!recurrence.RepeatDates.Contains(date))
                                    {
                                        needChangeToCustom = true;
                                        break;
                                    }
                            }
                        }
                        debug += "#8";
                    }
                }
                debug += "#9";
                // The main document's time counts only when there are no children, or when the
                // index recorded a different response count for this UNID. For example, a recorded
                // count of 3 against 2 current children means a response changed, so the main
                // document's time is used. With no recorded count it is ignored.
                if (mainDoc != null && mainDoc.LastModified > modifiedTime)
                {
                    if (childs.Count <= 0)
                        modifiedTime = mainDoc.LastModified;
                    else if (index.LotusRespCount.ContainsKey(mainUnid))
                    {
                        if (childs.Count != index.LotusRespCount[mainUnid])
                            modifiedTime = mainDoc.LastModified;
                    }
                }
                debug += "#10";
                // Because && binds tighter than ||, holes are appended for a repeating entry that
                // is either non-custom with no deviating child, or that has custom dates. For
                // example, Weekly with needChangeToCustom false gets holes, while Weekly with a
                // deviation and no custom dates does not.
                if (recurrence != null && recurrence.Unit != RepeatUnit.None && (!needChangeToCustom && recurrence.Unit != RepeatUnit.Custom || recurrence.CustomDates.Count > 0))
                    LotusDocumentChildDomains.AppendHoleDomains(mainUnid, mainDoc, 
                        isNewDoc, googleCalendars, 
                        recurrence.RepeatDates,
                        ref doms, eventTimeZone, index, settings, aldeMexMain, calendarSynchronize);

                LotusDocumentChildDomains.SplitChildDomains(doms);
                debug += "#11";
                doms.Sort(new ChildDocmainsComparier(false));
                _childDoms = doms;
                debug += "#12";
            }
            catch (Exception ex)
            {
                // The bare throw rethrows after logging, keeping the original stack trace.
                _log.WarnFormat("Error while parsing child domains: {0} \n Debug: {1}",
                    ex.Message, debug);
                throw;
            }
        }

        /// <summary>
        /// Adds a hole domain for each repeat date that no existing domain lists in its
        /// InstanceDates. Matching is exact DateTime equality, so the time of day must agree too.
        /// Holes are appended to the same list as they are created, so a repeated date in
        /// repeatTimes gets only one hole.
        /// </summary>
        private static void AppendHoleDomains(string mainUnid, NotesDocument mainDoc, bool isNewDoc, 
            GoogleCalendars googleCalendars, IList<DateTime> repeatTimes,
            ref List<BaseDocumentChildOneDomain> childDomains, string eventTimeZone, DocumentsIndex index, Settings settings, 
            AldeMexMain aldeMexMain, CalendarSynchronize calendarSynchronize)
        {
            // Null inputs make this a silent no-op; an empty repeatTimes never reaches
            // repeatTimes[0] because the loop does not run.
            if (mainDoc == null || repeatTimes == null || childDomains == null)
                return;

            AldemexDebugger debug = new AldemexDebugger();
            try
            {
                debug += "#1";
                foreach (DateTime date in repeatTimes)
                {
                    debug += "#2";
                    bool found = false;
                    foreach (BaseDocumentChildOneDomain child in childDomains)
                    {
                        debug += "#3";
                        if (child.ChildTimes != null && child.ChildTimes.InstanceDates != null && child.ChildTimes.InstanceDates.Contains(date))
                        {
                            debug += "#4";
                            found = true;
                            break;
                        }
                    }
                    debug += "#5";
                    if (!found)
                    {
                        debug += "#6";
                        // A hole is built from the main document, with the missing date as its
                        // instance time and an empty notice map, so no notice data is attached to
                        // it.
                        var hole = new LotusDocumentChildOneDomain(mainUnid, mainDoc, mainDoc, 
                            isNewDoc, index, googleCalendars,
                            eventTimeZone, date, repeatTimes[0].TimeOfDay,
                            settings, new Dictionary<string, List<LotusNotice>>(), aldeMexMain, calendarSynchronize);
                        debug += "#7";
                        hole.IsHole = true;
                        hole.IsMainEvent = false;
                        debug += "#8";
                        // The duration comes from the hole's first computed start and end. For
                        // example, 09:00 to 10:30 gives 1:30, so a repeat date at 14:00 ends at
                        // 15:30.
                        TimeSpan duration = hole.ChildTimes.EndDateTimes[0] - hole.ChildTimes.StartDateTimes[0];
                        debug += "#9";
                        // The computed times are replaced so that the hole covers exactly the
                        // missing repeat date.
                        hole.ChildTimes.InstanceDates = new List<DateTime> { date };
                        hole.ChildTimes.StartDateTimes = new List<DateTime> { date };
                        hole.ChildTimes.EndDateTimes = new List<DateTime> { date + duration };
                        debug += "#10";
                        childDomains.Add(hole);
                        debug += "#11";
                    }
                }
            }
            catch (Exception ex)
            {
                _log.WarnFormat("Error while AppendHoleDomains: {0} \n Debug: {1}",
                    ex.Message, debug);
                throw;
            }

        }

        private static void SplitChildDomains(List<BaseDocumentChildOneDomain> childDoms)
        {
        }
    }
}
