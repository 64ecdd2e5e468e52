/*
 * Writes Lotus-side documents into Google calendars as queued batch inserts, pending exception
 * entries for recurring events, and removals. Each operation first resolves the target Google
 * calendar by id and continues only when it is active and the account is an editor; otherwise it
 * logs and gives up. Document fields are copied into a Google Event by a GoogleDocCreator passed
 * to Accept. New events go into the calendar's BatchData. Exceptions are checked against the main
 * event's instance list, converted with TimeZoneHelper and recorded through
 * _index.AddPendingException. Removals go through the base class, and each insert or removal is
 * counted in _info.
 */
using System;
using Google.Apis.Calendar.v3.Data;
using ValbeRix.CommonTypes;
using log4net;
using ValbeRix.Calendar;
using ValbeRix.Calendar.Google;
using ValbeRix.Calendar.Google.Batch;
using ValbeRix.Calendar.Google.Utils;

namespace ValbeRix
{
    internal class GoogleAddRemoveManager : BaseAddRemoveManager
    {
        private static readonly ILog _log;
        /// <summary>
        /// Separate logger named "EventsStat" that records one line for each event added to or
        /// deleted from Google.
        /// </summary>
        private static readonly ILog _logStat;
        /// <summary>
        /// Upper bound on an exception's position in the main event's instance list;
        /// IsExceptionValid rejects position 730 and above.
        /// </summary>
        private const int _maxEventInstances = 730;
        private readonly Settings _settings;
        private readonly AldeMexMain _aldeMexMain;
        private readonly CalendarSynchronize _calendarSynchronize;

        public GoogleAddRemoveManager(DocumentsIndex index, UnprocessedCalDocsIndex unprIndex, ProgressInfo info,
                                      GoogleCalendars googleCalendars, Settings settings, AldeMexMain aldeMexMain,
                                      CalendarSynchronize calendarSynchronize)
            : base(index, unprIndex, info, googleCalendars)
        {
            _settings = settings;
            _aldeMexMain = aldeMexMain;
            _calendarSynchronize = calendarSynchronize;
        }

        static GoogleAddRemoveManager()
        {
            _log = LogManager.GetLogger(typeof(GoogleAddRemoveManager));
            _logStat = LogManager.GetLogger("EventsStat");
        }

        /// <summary>
        /// Returns after a debug log, queuing nothing, when the calendar is missing, inactive or
        /// not editable.
        /// </summary>
        public override void Add(BaseDocument doc, string lotusDestCalId)
        {
            BaseCalendarOne calendar = _googleCalendars.GetCalById(lotusDestCalId);
            if (calendar == null)
            {
                _log.DebugFormat(Lang.Log_GoogleAddRemGoogleCalNotFound, lotusDestCalId);
                return;
            }
            
            if (calendar.IsActiveCal && calendar.IsEditor)
            {
                Event entry = new Event();
                var creator = new GoogleDocCreator(entry, doc, this, false, true, _settings, _aldeMexMain, _calendarSynchronize, lotusDestCalId);
                doc.Accept(creator);
                
                BatchData batch = calendar.CalBatch;
                // The last count argument is the number of instances: 1 when there are no times or
                // no instance dates, otherwise the array length, so 5 instance dates give 5.
                batch.Add(entry, BatchOperationType.Insert, doc.Unid, null, null, 
                    (doc.Times == null || doc.Times.InstanceDates == null || doc.Times.InstanceDates.Length == 0) ? 1 : doc.Times.InstanceDates.Length, _calendarSynchronize.BatchSyncStats); 
                // The counter rises as soon as the insert is queued in the batch.
                _info.GoogleNew++;
                _logStat.InfoFormat(Lang.Log_GoogleContAddRemAdded, GetDocInfo(doc));
            }
            else
                _log.DebugFormat(Lang.Log_GoogleAddRemInvGoogleCal,
                                 (!calendar.IsActiveCal)
                                     ? Lang.Log_BatchDataNotActive
                                     : (Lang.Log_BatchDataNotEditable + " (" + calendar.AccessLevel + ")"));
        }

        /// <summary>
        /// Returns null, after logging why, for a missing, inactive or non-editable calendar;
        /// SyncGoogleException relies on this single check.
        /// </summary>
        private BaseCalendarOne GetCalendarById(string lotusDestCalId)
        {
            BaseCalendarOne calendar = _googleCalendars.GetCalById(lotusDestCalId);
            if (calendar == null)
            {
                _log.DebugFormat(Lang.Log_GoogleAddRemExcGoogleCalNotFound, lotusDestCalId);
                return null;
            }
            
            if (!calendar.IsActiveCal || !calendar.IsEditor)
            {
                _log.DebugFormat(Lang.Log_GoogleAddRemExcInvGoogleCal,
                                 (!calendar.IsActiveCal)
                                     ? Lang.Log_BatchDataNotActive
                                     : Lang.Log_BatchDataNotEditable);
                return null;
            }
            return calendar;
        }

        /// <summary>
        /// Returns false when the instance date fails IsExceptionValid or the calendar is unusable.
        /// Otherwise it fills an exception Event from docLotus, reusing exceptEntry when given, and
        /// records it as pending under docLotus.Unid.
        /// </summary>
        public bool SyncGoogleException(BaseDocument mainGoogleDoc, Event exceptEntry, BaseDocument docLotus,
            string lotusDestCalId, DateTime instanceDate, DateTime startDate, DateTime endDate, bool? isHole = null)
        {
            if (!IsExceptionValid(mainGoogleDoc, instanceDate)) return false;
            
            BaseCalendarOne calendar = GetCalendarById(lotusDestCalId);
            if (calendar == null) return false;

            bool newEntryCreated = false;
            if (exceptEntry == null)
            {
                exceptEntry = new Event();

                // Only a GoogleDocument main event gives the new entry its iCalUID, private-copy
                // flag and sequence; for other types the new Event stays blank.
                if (mainGoogleDoc is GoogleDocument)
                {
                    Event mainDoc = ((GoogleDocument)mainGoogleDoc).RealGoogleDoc;
                    exceptEntry.ICalUID = mainDoc.ICalUID;
                    exceptEntry.PrivateCopy = true;
                    // A missing sequence counts as 1, so the entry gets 2; a main sequence of 3
                    // gives 4.
                    exceptEntry.Sequence = (mainDoc.Sequence ?? 1) + 1;
                }
                
                newEntryCreated = true;
            }
                        

            var creator = new GoogleDocCreator(exceptEntry, mainGoogleDoc, this, true, true, _settings, _aldeMexMain, _calendarSynchronize, docLotus.Calendars.MainCalendarId);
            
            // Times may be null, so an empty BaseDocumentTimes is attached before the exception
            // fields are set.
            if (docLotus.Times == null)
                docLotus.Times = new BaseDocumentTimes(docLotus);
            docLotus.Times.IsException = true;
            docLotus.Times.StartTime = startDate;
            docLotus.Times.EndTime = endDate;
            docLotus.Times.AllDay = docLotus.Times.AllDay;


            // Without an explicit isHole, the flag comes from docLotus when it is a
            // BaseDocumentChildOneDomain; if it is still null, IsTimeHole keeps its current value.
            if (!isHole.HasValue)
            {
                var childDom = docLotus as BaseDocumentChildOneDomain;
                if (childDom != null) isHole = childDom.IsHole;
            }
            if (isHole != null) docLotus.Times.IsTimeHole = isHole.Value;

            docLotus.Accept(creator);
            // The instance date is converted using the main event's time zone before being stored
            // with the pending exception.
            DateTime fixedInstDate = TimeZoneHelper.ConvertZone(instanceDate, mainGoogleDoc.EventTimeZone, null, false, "Inst time");
            _index.AddPendingException(docLotus.Unid, lotusDestCalId, exceptEntry, fixedInstDate, newEntryCreated, mainGoogleDoc.Times.AllDay);
            return true;
        }

        /// <summary>
        /// Looks up instanceDate by exact DateTime equality. Example: dates [Jan 1, Jan 8, Jan 15]
        /// with Jan 8 give index 1 and pass, while Jan 9 gives -1 and logs a warning. A null list
        /// returns false with no log.
        /// </summary>
        private static bool IsExceptionValid(BaseDocument mainDoc, DateTime instanceDate)
        {
            if (mainDoc.Times.InstanceDates == null) return false;
            var dates = new System.Collections.Generic.List<DateTime>(mainDoc.Times.InstanceDates);
            int index = dates.IndexOf(instanceDate);
            if (index < 0)
            {
                String msgAddInfo = String.Empty;
                // Start time, until time and recurrence are added to the warning only when a
                // recurrence exists.
                if (mainDoc.Recurrence != null)
                {
                    msgAddInfo = String.Format(Lang.Log_GoogleAddRemStartUntilRecur, mainDoc.Times.StartTime, mainDoc.Recurrence.UntilTime, mainDoc.Recurrence);
                }
                _log.WarnFormat(Lang.Log_GoogleAddRemInvInstDate, instanceDate, msgAddInfo);
                return false;
            }

            // Positions past the cap are rejected without any log.
            if (index >= _maxEventInstances) return false;

            return true;
        }

        /// <summary>
        /// Works like SyncGoogleException but fills the exception from a child domain document and
        /// always copies the child's IsHole into the time-hole flag. Returns false for an invalid
        /// date, an unusable calendar or a cancelled existing entry.
        /// </summary>
        public bool AddGoogleCustomException(Event mainEntry, Event exceptEntry, BaseDocument mainGDoc, BaseDocumentChildOneDomain childDom,
            string lotusDestCalId, DateTime timeFrom)
        {
            if (!IsExceptionValid(mainGDoc, timeFrom)) return false;
            
            BaseCalendarOne calendar = _googleCalendars.GetCalById(lotusDestCalId);
            if (calendar == null)
            {
                _log.DebugFormat(Lang.Log_GoogleAddRemExcCalNotFound, lotusDestCalId);
                return false;
            }
            
            if (!calendar.IsActiveCal || !calendar.IsEditor)
            {
                _log.DebugFormat(Lang.Log_GoogleAddRemExcInvGoogleCal,
                                 (!calendar.IsActiveCal)
                                     ? Lang.Log_BatchDataNotActive
                                     : Lang.Log_BatchDataNotEditable);
                return false;
            }

            var newEntryCreated = false;
            // An existing entry whose status is cancelled stops the exception. Any other non-null
            // status discards the entry so that a new Event is built below.
            if (exceptEntry != null && exceptEntry.Status != null)
            {
                if (exceptEntry.Status == GoogleHelper.GetEnumAttribute(GoogleCalendarHelper.EventStatus.cancelled)) return false;
                exceptEntry = null;
            }
            
            // A fresh Event is also built when the calendar's batch already contains the given
            // entry, instead of reusing that object.
            if (exceptEntry == null || calendar.CalBatch.ContainsEvent(exceptEntry))
            {
                exceptEntry = new Event();
                exceptEntry.ICalUID = mainEntry.ICalUID;
                exceptEntry.PrivateCopy = true;
                // Here a missing sequence counts as 0, so the entry gets 1; a main sequence of 4
                // gives 5.
                exceptEntry.Sequence = (mainEntry.Sequence ?? 0) + 1;
                newEntryCreated = true;
            }


            // newEntryCreated is passed through here, where SyncGoogleException always passes
            // true.
            var creator = new GoogleDocCreator(exceptEntry, childDom, this, true, newEntryCreated, _settings, _aldeMexMain, _calendarSynchronize, lotusDestCalId);
            childDom.Times.IsException = true;
            childDom.Times.IsTimeHole = childDom.IsHole;
            childDom.Accept(creator);

            // timeFrom is converted using the child document's event time zone before the pending
            // exception is recorded.
            DateTime fixedTimeFrom = TimeZoneHelper.ConvertZone(timeFrom, childDom.EventTimeZone, null, false, "Time from");
            _index.AddPendingException(childDom.Unid, lotusDestCalId, exceptEntry, fixedTimeFrom, newEntryCreated,childDom.Times.AllDay);
            return true;
        }


        /// <summary>
        /// A missing calendar returns with no further log; an inactive or non-editable one logs the
        /// reason and returns. Only a successful pass through base.Remove is counted and logged as
        /// a deletion.
        /// </summary>
        public override void Remove(BaseDocument doc)
        {
            _log.Debug(Lang.Log_GoogleAddRemRemovGDoc);


            BaseCalendarOne calendar = _googleCalendars.GetCalById(doc.Calendars.MainCalendarId);
            if (calendar == null) return;

            if (!calendar.IsActiveCal || !calendar.IsEditor)
            {
                _log.DebugFormat(Lang.Log_GoogleAddRemNotRemGCal,
                                 (!calendar.IsActiveCal)
                                     ? Lang.Log_BatchDataNotActive
                                     : Lang.Log_BatchDataNotEditable);
                return;
            }

            base.Remove(doc);
            _info.GoogleDel++;

            _logStat.InfoFormat(Lang.Log_GoogleAddRemDelFromGoogle, GetDocInfo(doc));
        }

     }
}
