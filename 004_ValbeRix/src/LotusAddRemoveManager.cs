/*
 * Copies accepted calendar events into a Lotus Notes database and records each addition and
 * removal in the shared document index and progress counters. Add builds a new Notes document with
 * a visitor and saves it. Once the document has a universal ID, it stores that ID in the document,
 * processes child responses, saves again, and then writes index entries, sync times, response
 * count and recurrence. Remove defers to the base class and only adds counting and logging.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ValbeRix.Domino;
using Google.Apis.Calendar.v3.Data;

namespace ValbeRix
{
    class LotusAddRemoveManager: BaseAddRemoveManager
    {
        /// <summary>
        /// Database in which Add creates its new documents.
        /// </summary>
        NotesDatabase _db;
        readonly Settings _settings;
        readonly AldeMexMain _aldeMexMain;
        readonly Calendar.CalendarSynchronize _calendarSynchronize;

        public LotusAddRemoveManager(DocumentsIndex index, UnprocessedCalDocsIndex unprIndex, ProgressInfo info, NotesDatabase db, GoogleCalendars googleCalendars, Settings settings,
            AldeMexMain aldeMexMain, Calendar.CalendarSynchronize calendarSynchronize)
            : base(index, unprIndex, info, googleCalendars)
        {
            _db = db;
            _settings = settings;
            _aldeMexMain = aldeMexMain;
            _calendarSynchronize = calendarSynchronize;
        }

        /// <summary>
        /// Adds nothing when the event is not accepted. When the saved document gets no universal
        /// ID, only a warning is logged: no index entry is made and the counters stay unchanged.
        /// </summary>
        public override void Add(BaseDocument doc, string googleCalId)
        {
            if (!doc.IsEventAccepted)
            {
                _log.DebugFormat("Event is not added to Lotus because it's not accepted yet: {0}", doc.Subject.Text);
                return;
            }

            NotesDocument notesDoc = _db.CreateDocument();
            // To get correct LastModified, we must do all real job FIRST before SaveDoc
            LotusDocCreator visitor = new LotusDocCreator(notesDoc, notesDoc, null, _db, null, null, true, _settings, _index);
            doc.Accept(visitor);
            if (!String.IsNullOrEmpty(doc.EventId))
                LotusHelper.ReplaceItemValue(notesDoc, "GoogleEventId", doc.EventId);
            // Runs the form's formulas before the temporary fields are stripped and the document
            // is saved.
            notesDoc.ComputeWithForm(false, false);
            LotusHelper.RemoveTmpFields(notesDoc);
            LotusHelper.SaveDoc(notesDoc, true, _index);
            if (String.IsNullOrEmpty(notesDoc.UniversalID))
                _log.WarnFormat(Lang.Log_LotusAddRemUnidEmpty);
            else
            {

                // Stores the document's own universal ID as an item, which is only possible after
                // the first save has assigned one.
                LotusHelper.ReplaceItemValue(notesDoc, "ApptUNID", notesDoc.UniversalID);
                List<NotesDocument> responses = new List<NotesDocument>();
                LotusHelper.ProcessChildren(_db, notesDoc, new List<BaseDocumentChildOneDomain>(), ref responses, new Dictionary<String, List<Calendar.Lotus.Sync.LotusNotice>>(), true, doc, _settings,
                                            _aldeMexMain, _calendarSynchronize, _index);
                // Second save persists ApptUNID and any changes made while processing children, so
                // the LastModified read below reflects the final state.
                LotusHelper.SaveDoc(notesDoc, true, _index);

                LotusHelper.ProcessAlarmFolder(notesDoc);

                // The index entry links the event ID, the Notes universal ID and the Google
                // calendar ID. It must exist before the calls below that look it up by those IDs.
                _index.Add(doc.EventId, notesDoc.UniversalID, googleCalId, doc.ChildDomains.ChildDoms);
                _index.SaveIndexToDisk(false); //We need to save it when the event is added.
                _index.AddPrivacyAfterSave(doc.EventId, DocType.Lotus, _settings);
                _index.ReplaceLotusSyncTime(notesDoc.UniversalID, notesDoc.LastModified);
                _index.ReplaceLotusRespCount(notesDoc.UniversalID, responses.Count);
                _index.SetRecurrence(doc.EventId, notesDoc.UniversalID, doc.Recurrence.ToString());
                _index.SetLotusDocProcessed(notesDoc.UniversalID);

                // Once the event is stored in Lotus, it is dropped from the unprocessed index.
                if (!String.IsNullOrEmpty(doc.EventId) && _unprIndex.ContainsKey(doc.EventId))
                    _unprIndex.Remove(doc.EventId);

                // Disposed only after every read of UniversalID and LastModified above.
                notesDoc.Dispose();
                foreach (NotesDocument response in responses)
                    response.Dispose();


                if (doc is GoogleDocument)
                {
                    GoogleDocument gDoc = (GoogleDocument)doc;

                    if (gDoc.RealGoogleDoc != null)
                    {
                        // When Google gives no Updated time, DateTime.MinValue is converted to UTC
                        // and recorded as the sync time.
                        _index.ReplaceGoogleSyncTime(
                            gDoc.EventId,
                            (gDoc.RealGoogleDoc.Updated.HasValue
                                 ? gDoc.RealGoogleDoc.Updated.Value
                                 : DateTime.MinValue).ToUniversalTime(),
                            false
                            );
                    }
                    // Each initial exception instance gets its own Google sync time, keyed by
                    // pair.Key.Key, using the same MinValue fallback.
                    foreach (var pair in gDoc.InitExceptions)
                    {
                        if (pair.Value.Entry != null)
                        {
                            _index.ReplaceGoogleSyncTime(
                                pair.Key.Key,
                                (pair.Value.Entry.Updated.HasValue
                                     ? pair.Value.Entry.Updated.Value
                                     : DateTime.MinValue).ToUniversalTime(),
                                false
                                );
                        }
                    }
                }
                _info.LotusNew++;
                _logStat.InfoFormat(Lang.Log_LotusAddRemAddedToLotus, GetDocInfo(doc));
            }
        }

        /// <summary>
        /// Relies on base.Remove for the removal itself, then counts and logs the deletion.
        /// </summary>
        public override void Remove(BaseDocument doc)
        {
            base.Remove(doc);
            _info.LotusDel++;
            _logStat.InfoFormat(Lang.Log_LotusAddRemDelFromLotus, GetDocInfo(doc));
        }

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(LotusAddRemoveManager));
        /// <summary>
        /// Separate logger for per-event statistics, distinct from the class logger.
        /// </summary>
        private static readonly log4net.ILog _logStat = log4net.LogManager.GetLogger("EventsStat");
    }
}
