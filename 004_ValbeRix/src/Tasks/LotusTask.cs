/*
 * Wraps a Lotus task document, either a standalone task or one response under a main document, and
 * exposes its subject, content, times and other fields as visitable parts. The constructor reads
 * all parts and registers the task's category with the engine. Update writes the parts back and
 * refreshes the index. Remove deletes the document, and deletes the main document once no task
 * responses remain. CutLotusTask splits chosen instances into a new document, and the static
 * methods build tasks for a main document and its responses.
 */
using System;
using System.Collections.Generic;
using log4net;
using ValbeRix.Domino;

namespace ValbeRix.Tasks
{
    internal class LotusTask : BaseTask
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusTask));
        private static readonly ILog _logStat = LogManager.GetLogger("TasksStat");

        readonly TasksIndex _index;
        readonly Settings _settings;
        /// <summary>
        /// The document this task reads and writes. _mainDoc is its parent, or null when this
        /// document is itself the task.
        /// </summary>
        readonly NotesDocument _doc;
        readonly NotesDatabase _mailDb;
        readonly ProgressInfo _tasksInfo;
        readonly TasksEngine _tasksEngine;

        internal NotesDocument Doc
        {
            get { return _doc; }
        }

        internal bool IsCutted
        {
            get { return _isCutted; }
            set { _isCutted = value; }
        }
        bool _isCutted = false;

        /// <summary>
        /// generateError decides what a parse failure does. When true, the failure is rethrown.
        /// When false, the task is marked incorrect and logged, and the object is left partly
        /// filled. CutLotusTask passes true; the static builders pass false.
        /// </summary>
        public LotusTask(NotesDocument doc, NotesDocument mainDoc, NotesDatabase mailDb,
            TasksIndex index, Settings settings, ProgressInfo tasksInfo, bool generateError, TasksEngine tasksEngine)
        {
            _doc = doc;
            _mainDoc = mainDoc;
            _mailDb = mailDb;
            _index = index;
            _settings = settings;
            _tasksInfo = tasksInfo;
            _tasksEngine = tasksEngine;

            try
            {
                _unid = _doc.UniversalID;
                _mainUnid = _doc.IsResponse ? _doc.ParentDocumentUNID : _unid;

                _docType = DocType.Lotus;

                // set _modifiedTime
                List<DateTime> ltLastModList = LotusHelper.GetDatesField(_doc, "Tmp_LastModified", false);
                // Tmp_LastModified is used only when it is not older than the document's own
                // LastModified. The item is removed from the in-memory document right after it is
                // read.
                _modifiedTime = (ltLastModList != null && ltLastModList.Count > 0 && ltLastModList[0] >= _doc.LastModified)
                    ? ltLastModList[0]
                    : _doc.LastModified;
                _doc.RemoveItem("Tmp_LastModified");

                _lastSyncTime = _index.GetLastSyncTime(DocType.Lotus, _unid);

                // The subject is built before the times because LotusTaskTimes reads
                // Subject.Subject when it throws. Several parts also set skip or validity flags on
                // this task while they are built.
                _subject = new LotusTaskSubject(this, _doc, settings);
                _content = new LotusTaskContent(this, _doc);
                _times = new LotusTaskTimes(this, _doc);
                _other = new LotusTaskOther(this, _doc, settings);

                _groupId = _index.GetGroupIdByUnid(_unid);
                // The only reason to assign DefaultGroup to non-configured group item 
                // is if user remove tasks from gckGroupTasks after it was synced
                if (string.IsNullOrEmpty(_groupId) || !_settings.TskGoogleGroups2.ContainsKey(_groupId))
                    _groupId = _settings.TskGoogleGroupDef2;

                // This runs last because it needs the main unid and the instance dates that _times
                // has just produced.
                tasksEngine.AddLotusTaskCategory(doc, _mainUnid, _times.InstDates);
            }
            catch (Exception ex)
            {
                _isCorrectTask = false;
                if (generateError)
                    throw;
                _log.WarnFormat(Lang.Log_LotusTaskCantParseTask,
                    _unid, ex.Message, ex.StackTrace);
                _logStat.InfoFormat(Lang.Log_LotusTaskSkippedInLotus, doc == null ? "-none-" : LotusHelper.GetItemValue<string>(doc, "Subject", true)[0]);
            }
        }

        public override void Remove()
        {
            // It is important to remove response only
            // Removing rich information should remove main doc
            if (_doc.IsValid && !_doc.IsDeleted && !_doc.IsNull)
                _doc.Remove(true);
            // Remove main doc if necessary
            try
            {
                // Only an instance with a main document can leave an orphaned parent. The parent
                // is deleted once no valid, undeleted response other than a TaskNotice remains.
                if (_mainDoc != null)
                {
                    List<NotesDocument> childDocs = new List<NotesDocument>();
                    using (NotesDocumentCollection respColl = LotusHelper.GetResponses(_mailDb, _mainDoc, null))
                    {
                        int i = 1;
                        NotesDocument respDoc = respColl.GetFirstDocument();
                        while(respDoc != null)
                        {
                            if(respDoc.IsValid && !respDoc.IsDeleted && LotusHelper.GetItemValue<string>(respDoc, "Form", true)[0] != "TaskNotice")
                                childDocs.Add(respDoc);
                            respDoc = LotusHelper.GetNextDocument(respColl, respDoc, ref i);
                        }
                    }

                    if (childDocs.Count <= 0 && _mainDoc.IsValid && !_mainDoc.IsDeleted && !_mainDoc.IsNull)
                        _mainDoc.Remove(true);
                }
            }
            catch (Exception ex)
            {
                // A failure while checking or removing the main document is only logged at debug
                // level; the task document itself was already removed above.
                _log.DebugFormat(Lang.Log_LotusTaskErrRemMainDoc, _mainUnid, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// The visitor writes every part into _doc before the save. The index entry is written
        /// after Save, so it records the document's LastModified as it stands after saving.
        /// </summary>
        public override void Update()
        {
            LotusTasksCreator visitor = new LotusTasksCreator(_doc, _index, _settings, false, _mainDoc, _mailDb);
            Accept(visitor);
            _doc.Save(true, false, true);

            _index.AddEntry(_docType, _mainUnid, _unid, _taskIds, _times.InstDates, _taskHashs, _groupId, _doc.LastModified);
        }

        /// <summary>
        /// Returns true without touching the document when RepeatInstanceDates is missing or holds
        /// one date or none. Returns false in every other case: the setting is off, the instance
        /// was removed, or an error was logged.
        /// </summary>
        public bool RemoveLotusInstDate(DateTime instDate)
        {
            // Process task only if it's available
            if (!_settings.TskSyncRemovedTasks)
                return false;

            try
            {
                List<DateTime> fieldDates = LotusHelper.GetDatesField(_doc, "RepeatInstanceDates", false);
                if(fieldDates == null)
                    return true;
                int fldInd = -1;
                for (int i = 0; i < fieldDates.Count; i++)
                {
                    // Stored dates are compared by their date part only, so an instance date at
                    // midnight matches a stored date with any time of day.
                    if (instDate == fieldDates[i].Date)
                    {
                        fldInd = i;
                        break;
                    }
                }
                // This exception is caught below, so an unknown date ends as a logged warning and
                // a false result.
                if(fldInd < 0)
                    throw new AldemexException(string.Format(Lang.Log_LotusTaskNoInstDate, instDate, _unid), "http://www.sync-help.example/error/instdate_not_found");

                if (fieldDates.Count <= 1)
                    return true;

                // RepeatInstanceDates goes first with doException true, so a failure there stops
                // before the other three fields are touched; failures on those three are only
                // logged. The same position is removed from each field. The document is not saved
                // here.
                RemoveDateFromField("RepeatInstanceDates", fldInd, true);
                RemoveDateFromField("DueDateTime", fldInd, false);
                RemoveDateFromField("CalendarDateTime", fldInd, false);
                RemoveDateFromField("StartDateTime", fldInd, false);
                _index.RemoveInstanceDate(_mainUnid, instDate);

                _tasksInfo.LotusDel++;
                _isCutted = true;
            }
            catch (Exception ex)
            {
                _log.WarnFormat("Error in LotusTask.RemoveLotusInstDate: {0}", ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Reads the field, removes the entry at dateNum and writes the shorter list back. A
        /// missing field or an out-of-range index is logged, and is rethrown only when doException
        /// is set.
        /// </summary>
        private void RemoveDateFromField(string fldName, int dateNum, bool doException)
        {
            try
            {
                List<DateTime> curDates = LotusHelper.GetDatesField(_doc, fldName, false);
                if (curDates == null)
                    throw new AldemexException("Invalid task date field: " + fldName, "");

                curDates.RemoveAt(dateNum);
                _doc.ReplaceItemValue(fldName, curDates.ToArray());
            }
            catch (Exception ex)
            {
                _log.WarnFormat("Error in LotusTask.RemoveDateFromField (fld \"{0}\"): {1}", fldName, ex.Message);
                if (doException)
                    throw;
            }
        }

        /// <summary>
        /// Moves the instances in instDatesArr into a new document copied from this one and
        /// rewrites the date fields of both documents. The new document is appended to both lists
        /// passed by ref. Google tasks for the moved dates are taken out of allGoogleTasks and
        /// returned with the new LotusTask. Neither document is saved here.
        /// </summary>
        public KeyValuePair<LotusTask, List<GoogleTask>> CutLotusTask(DateTime[] instDatesArr,
            List<GoogleTask> allGoogleTasks, ref List<NotesDocument> allChilds, ref List<NotesDocument> childTasks)
        {
            NotesDocument newDoc = _mailDb.CreateDocument();
            allChilds.Add(newDoc);
            childTasks.Add(newDoc);
            _doc.CopyAllItems(newDoc, true);
            // The LotusTask constructor prefers this value over the copy's own LastModified when
            // it is not older, so the copy can report the source's modification time.
            newDoc.ReplaceItemValue("Tmp_LastModified", _doc.LastModified);

            List<DateTime> movedInstDates = new List<DateTime>(instDatesArr);
            List<DateTime> oldDueDates = new List<DateTime>();
            List<DateTime> oldStartDates = new List<DateTime>();
            List<DateTime> fullOldInstDates = new List<DateTime>(_times.InstDates);
            // removed instDates
            List<DateTime> calculatedRemovedInstDates = new List<DateTime>();
            List<DateTime> calculatedRemovedDueDates = new List<DateTime>();
            List<DateTime> calculatedRemovedStartDates = new List<DateTime>();
            // Example: instances A, B, C with instDatesArr [B] leave A and C on this document and
            // move B, together with its due and start dates, to the copy. Due dates are collected
            // only when they are set.
            for (int i = 0; i < fullOldInstDates.Count; i++)
            {
                if(movedInstDates.Contains(fullOldInstDates[i]))
                {
                    if (_times.DueDates.Count > i && _times.DueDates[i] != DateTime.MinValue)
                    {
                        oldDueDates.Add(_times.DueDates[i]);
                        calculatedRemovedDueDates.Add(_times.DueDates[i]);
                    }
                    oldStartDates.Add(_times.StartDates[i]);
                    calculatedRemovedInstDates.Add(_times.InstDates[i]);
                    calculatedRemovedStartDates.Add(_times.StartDates[i]);
                }
            }

            // Removal is by value and happens after the loop, so the indexes used while scanning
            // stay valid.
            foreach (DateTime dt in calculatedRemovedInstDates)
                _times.InstDates.Remove(dt);
            foreach (DateTime dt in calculatedRemovedDueDates)
                _times.DueDates.Remove(dt);
            foreach (DateTime dt in calculatedRemovedStartDates)
                _times.StartDates.Remove(dt);

            _doc.ReplaceItemValue("RepeatInstanceDates", SetTimeForDate(_times.InstDates).ToArray());
            // DueDateTime is removed entirely when the first remaining due date is unset, instead
            // of storing MinValue.
            if(_times.DueDates.Count > 0 && _times.DueDates[0] != DateTime.MinValue)
                _doc.ReplaceItemValue("DueDateTime", SetTimeForDate(_times.DueDates).ToArray());
            else
                _doc.RemoveItem("DueDateTime");
            _doc.ReplaceItemValue("StartDateTime", SetTimeForDate(_times.StartDates).ToArray());
            _doc.ReplaceItemValue("CalendarDateTime", SetTimeForDate(_times.StartDates).ToArray());

            newDoc.ReplaceItemValue("RepeatInstanceDates", SetTimeForDate(movedInstDates).ToArray());
            if (oldDueDates.Count > 0 && oldDueDates[0] != DateTime.MinValue)
                newDoc.ReplaceItemValue("DueDateTime", SetTimeForDate(oldDueDates).ToArray());
            else
                newDoc.RemoveItem("DueDateTime");
            newDoc.ReplaceItemValue("StartDateTime", SetTimeForDate(oldStartDates).ToArray());
            newDoc.ReplaceItemValue("CalendarDateTime", SetTimeForDate(oldStartDates).ToArray());

            // generateError is true, so a copy that fails to parse throws to the caller instead of
            // becoming a partly built task.
            LotusTask newLTask = new LotusTask(newDoc, _mainDoc, _mailDb, _index, _settings, _tasksInfo, true, _tasksEngine);
            newLTask._isCutted = true;
            _isCutted = true;

            List<GoogleTask> gTasks = new List<GoogleTask>();
            // A Google task belongs to the cut when its single instance date at index 0 is one of
            // the moved dates. Matches are removed in a second loop because the list cannot change
            // while it is enumerated.
            foreach (GoogleTask gTask in allGoogleTasks)
            {
                if (movedInstDates.Contains(gTask.Times.InstDates[0]))
                    gTasks.Add(gTask);
            }
            foreach (GoogleTask gTask in gTasks)
                allGoogleTasks.Remove(gTask);

            return new KeyValuePair<LotusTask, List<GoogleTask>>(newLTask, gTasks);
        }

        /// <summary>
        /// Sets each date to 12:01 on its own day, so 08:30 or 23:59 on a day both become 12:01 of
        /// that day. Null is returned unchanged.
        /// </summary>
        private static List<DateTime> SetTimeForDate(List<DateTime> dates)
        {
            if (dates == null)
                return dates;

            TimeSpan ts = new TimeSpan(12, 1, 0);
            List<DateTime> resDates = new List<DateTime>();
            foreach (DateTime dt in dates)
                resDates.Add(dt.Date + ts);

            return resDates;
        }


        /// <summary>
        /// Important: Only rich information (with attachments) and single tasks are configured here.
        /// This routing isn't intended for configuring recurred tasks (if main doc is provided) manually.
        /// </summary>
        /// <param name="mainDoc">Rich information (with attachments)</param>
        /// <param name="childTasks">Tasks that are included into rich information doc</param>
        internal static List<LotusTask> GetLotusTasksObjects(NotesDocument mainDoc, List<NotesDocument> allChilds, out List<NotesDocument> childTasks,
            NotesDatabase mailDb, TasksIndex index, Settings settings,
            ProgressInfo tasksInfo, TasksEngine tasksEngine)
        {
            List<LotusTask> lotusTasks = new List<LotusTask>();
            try
            {
                string mainUnid = mainDoc.UniversalID;
                childTasks = new List<NotesDocument>();
                // Only responses whose Form is Task count as child tasks; any other response in
                // allChilds is skipped.
                foreach (NotesDocument childDoc in allChilds)
                {
                    if (LotusHelper.GetItemValue<string>(childDoc, "Form", true)[0] == "Task")
                    {
                        childTasks.Add(childDoc);
                        if (index.ContainsKey(mainUnid) && !index.Unids.ContainsKey(childDoc.UniversalID))
                        {
                            // if we re-creating task and some task instance was missing in index we miss it in Google 
                            // (if we add "else" and check all instances of task, "else" wouldn't be called)
                            index.AddEntry(DocType.NotSet, mainUnid, childDoc.UniversalID, null, null, null, "",
                                DateTime.MinValue);
                        }
                    }
                }

                // With no task responses, the main document is the task itself. It is built with a
                // null main document, so its Remove never looks for a parent.
                if (childTasks.Count <= 0)
                {
                    // Rich task or task without RepeatRule or...?
                    LotusTask notIndexedTask = new LotusTask(mainDoc, null, mailDb, index, settings, tasksInfo, false, tasksEngine);
                    if (notIndexedTask.IsCorrectTask)
                        lotusTasks.Add(notIndexedTask);
                }
                else
                {
                    // Each task response becomes its own LotusTask linked to the main document.
                    // Tasks that fail to parse are left out of the result instead of throwing.
                    foreach (NotesDocument childDoc in childTasks)
                    {
                        LotusTask ltask = new LotusTask(childDoc, mainDoc, mailDb, index, settings, tasksInfo, false, tasksEngine);
                        if(ltask.IsCorrectTask)
                            lotusTasks.Add(ltask);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.WarnFormat("Error int LotusTask.GetLotusTasksObjects: {0}", ex);
                throw;
            }

            return lotusTasks;
        }

        /// <summary>
        /// Loads the main document by unid, gathers its valid, undeleted responses other than
        /// TaskNotice documents, and passes them to GetLotusTasksObjects. An unknown unid gives an
        /// empty list.
        /// </summary>
        internal static List<LotusTask> GetLotusTasksObjectsByMainUnid(string mainUnid,
            NotesDatabase mailDb, TasksIndex index, Settings settings, ProgressInfo tasksInfo, TasksEngine tasksEngine)
        {
            try
            {
                List<NotesDocument> childTasks = new List<NotesDocument>();
                List<LotusTask> lotusTasks = new List<LotusTask>();

                NotesDocument mainDoc = mailDb.GetDocumentByUNID(mainUnid, false);
                if (mainDoc == null)
                    return lotusTasks;

                List<NotesDocument> allChilds = new List<NotesDocument>();
                using (NotesDocumentCollection respColl = LotusHelper.GetResponses(mailDb, mainDoc, null))
                {
                    int i = 1;
                    NotesDocument respDoc = respColl.GetFirstDocument();
                    while(respDoc != null)
                    {
                        if(respDoc.IsValid && !respDoc.IsDeleted && LotusHelper.GetItemValue<string>(respDoc, "Form", true)[0] != "TaskNotice")
                            allChilds.Add(respDoc);
                        respDoc = LotusHelper.GetNextDocument(respColl, respDoc, ref i);
                    }
                }

                return GetLotusTasksObjects(mainDoc, allChilds, out childTasks,
                    mailDb, index, settings, tasksInfo, tasksEngine);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error in LotusTask.GetLotusTasksObjectsByMainUnid: {0}", ex);
                throw;
            }
        }
    }
}
