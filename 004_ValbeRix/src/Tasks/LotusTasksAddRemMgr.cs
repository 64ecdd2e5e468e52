/*
 * Applies a Google task to the Lotus mail database by creating a new Notes task document, and
 * counts and logs Lotus-side removals. Add stops early and returns an empty list for empty tasks,
 * tasks completed long ago, and tasks whose Google group is not selected. Otherwise it creates a
 * document and copies Lotus categories from a Lotus task that already matches by Google task hash.
 * LotusTasksCreator then fills the document's fields, and the document is saved and recorded in
 * the shared TasksIndex. Remove applies the same group filter before delegating to the base class.
 */
using System;
using System.Collections.Generic;
using ValbeRix.Domino;
// ReSharper disable SuggestVarOrType_Elsewhere
// ReSharper disable RedundantNameQualifier

namespace ValbeRix.Tasks
{
  internal class LotusTasksAddRemMgr : BaseTasksAddRemMgr
  {
    private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(LotusTasksAddRemMgr));
    /// <summary>
    /// Separate statistics logger: it gets one line for each task added to or deleted from Lotus,
    /// apart from the debug output of _log.
    /// </summary>
    private static readonly log4net.ILog _logStat = log4net.LogManager.GetLogger ("TasksStat");
    /// <summary>
    /// Mail database that new task documents are created in and that existing Lotus tasks are read
    /// from when looking up categories.
    /// </summary>
    readonly NotesDatabase _mailDb;
    public LotusTasksAddRemMgr (TasksIndex index, Settings settings, ProgressInfo tasksInfo, NotesDatabase mailDb, 
      TasksEngine tasksEngine)
      : base(index, settings, tasksInfo, tasksEngine)
    {
      _mailDb = mailDb;
    }

    public override List<BaseTask> Add (BaseTask googleTask, List <DateTime> instDates)
    {
      var lotusTasks = new List<BaseTask>();
      // Both skip checks return the empty list, so callers see that no Lotus task was produced.
      if (googleTask.SkipEmptyTask)
      {
        _log.DebugFormat(Lang.Log_LTasksAddRemEmptySkipped, googleTask.Times.DueDates.Count > 0
          ? googleTask.Times.DueDates[0].ToString()
          : "-no due date-", googleTask.Unid, string.Join(", ", googleTask.TaskIds.ToArray()));
        return lotusTasks;
      }
      if (googleTask.SkipTaskCompletedAgo)
      {
        _log.DebugFormat(Lang.Log_LTasksAddRemSkippedLongAgo,
          googleTask.Times.DueDates.Count > 0 ? googleTask.Times.DueDates[0].ToString() : "-no due date-",
          string.Join(", ", googleTask.TaskIds.ToArray()));
        return lotusTasks;
      }

      // Only tasks in a Google group selected in the settings are created in Lotus; any other
      // group is dropped silently, with no log line.
      if (!_settings.TskGoogleGroupChecked2.Contains(googleTask.GroupId))
        return lotusTasks;

      using (NotesDocument newLotusDoc = _mailDb.CreateDocument())
      {
        // Categories are copied before the creator visitor runs, so the creator's field writes are
        // applied on top of them.
        FindAndCopyExistingLotusDoc(googleTask.TaskIds, newLotusDoc);
        var unidToAdd = newLotusDoc.UniversalID;
        // A child instance becomes a response to its repeating parent, and the index entry is
        // keyed by the parent's UNID, so all instances share one main UNID.
        if (googleTask.MainDoc != null)
        {
          newLotusDoc.MakeResponse (googleTask.MainDoc);
          unidToAdd = googleTask.MainDoc.UniversalID;
        }
        var lotusCreator = new LotusTasksCreator(newLotusDoc, _index, _settings, true, googleTask.MainDoc, _mailDb);
        googleTask.Accept(lotusCreator);

        // The form is computed first and temporary fields are removed afterwards, so the saved
        // document holds no temporary items and the index gets its final UniversalID and
        // LastModified.
        newLotusDoc.ComputeWithForm (false, false);
        LotusHelper.RemoveTmpFields(newLotusDoc);
        newLotusDoc.Save(true, false, true);

        _index.AddEntry(DocType.Lotus, unidToAdd, newLotusDoc.UniversalID, googleTask.TaskIds,
                        googleTask.Times.InstDates, googleTask.TaskHashs,
                        googleTask.GroupId, newLotusDoc.LastModified);
        _logStat.InfoFormat(Lang.Log_LTasksAddRemAddedToLotus, GetTasksInfo(googleTask, -1));
        _taskInfo.LotusNew++;
        return new List<BaseTask> {new LotusTask(newLotusDoc, googleTask.MainDoc, _mailDb, _index, _settings, _taskInfo, true, _tasksEngine)};
      }
    }

    /// <summary>
    /// Looks for a Lotus task that is already synchronised with the same Google content (equal task
    /// hash) and copies its Categories onto newLotusDoc; it does nothing when no match has
    /// categories.
    /// </summary>
    void FindAndCopyExistingLotusDoc(List <string> googleTasksIds, NotesDocument newLotusDoc)
    {
      if (googleTasksIds == null)
        return;

      var matchingTaskIds = new List<string>();
      try
      {
        // Each Google id is turned into its content hash, and every Google id in the index with
        // that hash is collected as a candidate, including ids other than the ones passed in.
        foreach (var googleTaskId in googleTasksIds)
          if (!string.IsNullOrEmpty (googleTaskId) && _tasksEngine.AllGoogleTasksHashs.ContainsKey(googleTaskId))
          {
            var taskHash = _tasksEngine.AllGoogleTasksHashs[googleTaskId];
            foreach (var pair in _index.GoogleIds)
              if (taskHash == pair.Value.TaskHash)
                matchingTaskIds.Add(pair.Key);
          }

        // Try to find Lotus categories and copy it to the new doc
        foreach (var taskId in matchingTaskIds)
        {
          var mainUnid = _index.GetMainUnidByTaskId(taskId);
          var instDate = _index.GetInstDateByGoogleId(taskId);
          if (!string.IsNullOrEmpty(mainUnid))
          {
            var key = new KeyValuePair<string, DateTime>(mainUnid, instDate);
            // When the category cache has no entry for this (main UNID, instance date) pair, the
            // Lotus tasks of that main document are loaded and the lookup is tried again.
            if (!_tasksEngine.AllLotusTasksCategs.ContainsKey(key))
            {
              LotusTask.GetLotusTasksObjectsByMainUnid(mainUnid, _mailDb, _index, _settings, _taskInfo, _tasksEngine);
            }

            if (_tasksEngine.AllLotusTasksCategs.ContainsKey(key))
            {
              var categs = _tasksEngine.AllLotusTasksCategs[key];
              // The first candidate with a non-empty category list wins; the remaining candidates
              // are not checked.
              if (categs != null && categs.Count > 0)
              {
                newLotusDoc.ReplaceItemValue("Categories", categs.ToArray());
                return;
              }
            }
          }
        }
      }
      catch (Exception exc) 
      {
        // Errors are only logged, so Add still creates the document, just without copied
        // categories.
        _log.WarnFormat("Error in LotusTasksAddRemMgr.FindAndCopyExistingLotusDoc: {0}", exc);
      }
    }

    public override void Remove(BaseTask doc)
    {
      // A task with no group id is always removed; one with a group id is removed only when that
      // group is selected.
      if (!string.IsNullOrEmpty(doc.GroupId) && !_settings.TskGoogleGroupChecked2.Contains(doc.GroupId))
        return;
      _log.Debug(Lang.Log_LTasksAddRemDelFromLotus);
      base.Remove(doc);
      _logStat.InfoFormat(Lang.Log_LTasksAddRemDelFromLotus2, GetTasksInfo(doc, -1));
      _taskInfo.LotusDel++;
    }
  }
}
