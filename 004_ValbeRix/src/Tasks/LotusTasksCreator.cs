/*
 * Writes the parts of a BaseTask into a Lotus Notes task document by visiting each part in turn. A
 * document with a main (parent) document is handled as one instance of a repeating task; otherwise
 * it is a standalone parent task. Date fields get a fixed 12:01 time of day, and start dates are
 * clamped so they never come after the due dates. The completion part sets DueState, NoticeType
 * and the view icon together, so completed and open tasks show consistently. For new tasks it also
 * sets the owner (chair), the task type and the privacy fields from the settings.
 */
using System;
using System.Collections.Generic;
using ValbeRix.Domino;
using log4net;
// ReSharper disable PossibleMultipleEnumeration

namespace ValbeRix.Tasks
{
  internal class LotusTasksCreator : BaseTasksCreator
  {
    readonly NotesDocument _lotusDoc;
    readonly NotesDocument _mainDoc;
    readonly TasksIndex _index;
    readonly Settings _settings;
    readonly bool _isNewTask;
    readonly NotesDatabase _lotusDb;
    private static readonly ILog _log = LogManager.GetLogger(typeof (LotusTasksCreator));

    public LotusTasksCreator (NotesDocument lotusDoc, TasksIndex index, Settings settings, bool isNewTask, 
      NotesDocument mainDoc, NotesDatabase lotusDb)
    {
      _lotusDoc = lotusDoc;
      _index = index;
      _settings = settings;
      _isNewTask = isNewTask;
      _mainDoc = mainDoc;
      _lotusDb = lotusDb;
    }

    /// <summary>
    /// Marks the document as a task using the Task form with ExcludeFromView set to "D"; this runs
    /// for every task, new or existing.
    /// </summary>
    public override void Visit (BaseTask acceptor)
    {
      _lotusDoc.ReplaceItemValue("Form", "Task");
      _lotusDoc.ReplaceItemValue("ExcludeFromView", "D");
    }

    public override void Visit(BaseTaskSubject acceptor)
    {
      _lotusDoc.ReplaceItemValue("Subject", acceptor.Subject);
    }

    public override void Visit(BaseTaskContent acceptor)
    {
      var content = new LotusTaskContent(null, _lotusDoc);
      // Both bodies are normalised with TransString before comparing, so small formatting
      // differences do not trigger a rewrite. A body holding embedded objects is never replaced,
      // even when the text differs.
      if (StringUtils.TransString(content.Content) != StringUtils.TransString(acceptor.Content) && !content.HasEmbedded)
      {
        LotusHelper.RemoveItemIfExist(_lotusDoc, "Body");
        using (var item = _lotusDoc.CreateRichTextItem("Body"))
        {
          LotusHelper.WriteStringToRtf(acceptor.Content ?? string.Empty, item);
        }
      }
    }

    /// <summary>
    /// The presence of _mainDoc alone decides the path: a repeating child instance keeps its
    /// RepeatInstanceDates and sets the repeat flags, while a parent clears them.
    /// </summary>
    public override void Visit(BaseTaskTimes acceptor)
    {
      List<DateTime> lotusInstDates = null;
      if (_mainDoc != null)
      { // child-task: Repeating

        lotusInstDates = LotusHelper.GetDatesField(_lotusDoc, "RepeatInstanceDates");
        _lotusDoc.ReplaceItemValue("Repeats", "1");
        _lotusDoc.ReplaceItemValue("OrgRepeat", "1");
      }
      else
      { // Parent-task

        _lotusDoc.RemoveItem("Repeats");
        _lotusDoc.RemoveItem("OrgRepeat");
      }
      // Start dates come from the document's existing StartDateTime, corrected against the
      // incoming due dates, not from the Google task; the acceptor's StartDates is overwritten.
      acceptor.StartDates = CorrectStartDates(lotusInstDates, acceptor.DueDates);

      var task = (BaseTask) acceptor.Parent;
      // Dates are stored at 12:01 on their day; for example, a start date at midnight is written
      // as that day at 12:01.
      var timeOffset = new TimeSpan (12, 1, 0);

      // Set time for Due Date in noon
      if (_mainDoc == null)
      { // Parent-task

        DateTime calendarDate = DateTime.MinValue;
        if (acceptor.StartDates[0] == DateTime.MinValue)
        { // No startdate
          _lotusDoc.RemoveItem("StartDate");
          _lotusDoc.RemoveItem("StartDateTime");
          _lotusDoc.RemoveItem("AppendStartTime");
        }
        else
        {
          var startDate = acceptor.StartDates[0] + timeOffset;
          calendarDate = startDate;
          _lotusDoc.ReplaceItemValue("StartDate", startDate);
          _lotusDoc.ReplaceItemValue("StartDateTime", startDate);
          LotusHelper.SaveTimeOnly(_lotusDoc, "AppendStartTime", startDate);
        }

        if (acceptor.DueDates[0] == DateTime.MinValue)
        { // No due date
          _lotusDoc.RemoveItem("EndDate");
          _lotusDoc.RemoveItem("DueDate");
          _lotusDoc.RemoveItem("DueDateTime");
          _lotusDoc.RemoveItem("AppendEndTime");
        }
        else
        {
          var endDate = acceptor.DueDates[0] + timeOffset; 
          _lotusDoc.ReplaceItemValue("EndDate", endDate.Date);
          _lotusDoc.ReplaceItemValue("DueDate", endDate);
          _lotusDoc.ReplaceItemValue("DueDateTime", endDate);
          LotusHelper.SaveTimeOnly(_lotusDoc, "AppendEndTime", endDate);
        }

        // CalendarDateTime is chosen in order: the start date, else the document's old calendar
        // date, then replaced by the first due date when that is earlier or nothing was found, and
        // finally the task's modified day at 12:01.
        if (calendarDate == DateTime.MinValue)
        { // No start and no end date
          var calendarDateOld = LotusHelper.GetDatesField(_lotusDoc, "CalendarDateTime");
          if (calendarDateOld != null)
            calendarDate = calendarDateOld[0];
        }
        if (acceptor.DueDates[0] != DateTime.MinValue)
        {
          // Or first due date
          if (calendarDate == DateTime.MinValue || calendarDate > acceptor.DueDates[0])
            calendarDate = acceptor.DueDates[0];
        }
        if (calendarDate == DateTime.MinValue)
          calendarDate = task.ModifiedTime.Date + timeOffset;
        _lotusDoc.ReplaceItemValue("CalendarDateTime", calendarDate);
      }
      else
      { // Child-task

        // Set up time on instance date and due date
        var instDates = TasksLotusHelper.SetTime (acceptor.InstDates, timeOffset);
        // Don't save new instance dates if inst dates from original lotus doc are not null
        if (!(lotusInstDates != null && lotusInstDates.Count > 0 && lotusInstDates [0] != DateTime.MinValue))
          _lotusDoc.ReplaceItemValue("RepeatInstanceDates", instDates.ToArray());

        // Note, that only one StartDate and one DueDate exist in repeating tasks. 
        // That's why StartDates and DueDates lists must contain exactly only one element 

        // StartDate: for new doc set it to instance date
        var startDates = acceptor.StartDates [0] == DateTime.MinValue ? instDates : TasksLotusHelper.SetTime (acceptor.StartDates, timeOffset);

        // Due date setting
        if (acceptor.DueDates[0] != DateTime.MinValue)
        {
          var endDates = TasksLotusHelper.SetTime(acceptor.DueDates, timeOffset);
          LotusHelper.SaveTimeOnly(_lotusDoc, "AppendEndTime", endDates[0]);
          _lotusDoc.ReplaceItemValue("DueDateTime", endDates.ToArray());
        }
        else
        { // Remove due date
          _lotusDoc.RemoveItem("AppendEndTime");
          _lotusDoc.RemoveItem("DueDateTime");
        }

        LotusHelper.SaveTimeOnly(_lotusDoc, "AppendStartTime", startDates[0]);
        _lotusDoc.ReplaceItemValue("CalendarDateTime", startDates.ToArray());
        // For an instance, CalendarDateTime, StartDate, StartDateTime and EndDate are all derived
        // from the start date, and DueDate is blanked; only DueDateTime and AppendEndTime carry
        // the due time.
        _lotusDoc.ReplaceItemValue("DueDate", "");
        _lotusDoc.ReplaceItemValue("StartDate", startDates[0]);
        _lotusDoc.ReplaceItemValue("StartDateTime", startDates.ToArray());
        _lotusDoc.ReplaceItemValue("EndDate", startDates[0].Date);
      }
    }

    /// <summary>
    /// Sets ownership and privacy for new documents, then sets the completion fields. DueState is
    /// read from the document, and the value TryParse leaves is what the switch below works on.
    /// </summary>
    public override void Visit(BaseTaskOther acceptor)
    {
      var dueStateStr = LotusHelper.GetItemValue<string>(_lotusDoc, "DueState")[0];
      int dueState = 1;
      int.TryParse (dueStateStr, out dueState);
      // Chair, TaskType and the privacy items are set only on creation, so later updates keep
      // whatever the Lotus user changed.
      if (_isNewTask)
      {
        _lotusDoc.ReplaceItemValue("Chair", LotusHelper.GetDbOwner (_lotusDb, NotesSession.Current));
        _lotusDoc.ReplaceItemValue("TaskType", "1");
        if (!_settings.TskMarkLotusTaskPrivate)
        {
          LotusHelper.ReplaceItemValue(_lotusDoc, "$PublicAccess", "1");
          LotusHelper.ReplaceItemValue(_lotusDoc, "OrgConfidential", "");
        }
        else
        {
          LotusHelper.RemoveItemIfExist(_lotusDoc, "$PublicAccess");
          LotusHelper.ReplaceItemValue(_lotusDoc, "OrgConfidential", "1");
        }
      }

      if (!acceptor.Completed)
      {
        var task = (BaseTask) acceptor.Parent;

        var startDate = TasksLotusHelper.GetMinDate (task.Times.StartDates).Date;
        var endDate = TasksLotusHelper.GetMaxDate (task.Times.DueDates).Date;

        // Only the four listed states are recomputed from today's date. Example: today before the
        // earliest start day gives WillHappen, today after the latest due day gives Happened, and
        // any day in between gives Happening. Any other stored value is written back unchanged.
        switch (dueState) // Fix possible mistakes
        {
          case (int) DueState.Completed: // Some invalid predefined value
          case (int) DueState.WillHappen:
          case (int) DueState.Happening:
          case (int) DueState.Happened:
            if (DateTime.Today < startDate)
              dueState = (int) DueState.WillHappen;
            else if (DateTime.Today > endDate)
              dueState = (int) DueState.Happened;
            else
              dueState = (int) DueState.Happening;
            break;
        }
        _lotusDoc.ReplaceItemValue("DueState", dueState);

        _lotusDoc.RemoveItem("CompletedDateTime");
        if (LotusHelper.GetItemValue<string>(_lotusDoc, "NoticeType")[0] == "F")
          _lotusDoc.RemoveItem ("NoticeType");
        var viewIcon = LotusHelper.GetItemValue<string>(_lotusDoc, "_ViewIcon")[0];
        // An empty icon or the completed icon is switched to the open-task icon; any other icon
        // set in Lotus is left as is.
        if (string.IsNullOrEmpty (viewIcon) || viewIcon == "82")
          _lotusDoc.ReplaceItemValue("_ViewIcon", 168);
        //Icon 168 means clock and 82 means checkmark
      }
      else
      {
        // CompletedDateTime is written only when a completion date is known; otherwise any
        // existing value stays.
        if (acceptor.CompletedDate != DateTime.MinValue)
          _lotusDoc.ReplaceItemValue("CompletedDateTime", acceptor.CompletedDate);
        _lotusDoc.ReplaceItemValue("DueState", (int) DueState.Completed);
        _lotusDoc.ReplaceItemValue("NoticeType", "F");
        _lotusDoc.ReplaceItemValue("_ViewIcon", 82);
      }
    }

    /// <summary>
    /// Returns the document's StartDateTime values with the time stripped, clamped so that no start
    /// date falls after its due date. A parent passes prevInstDates as null; a child passes the
    /// document's RepeatInstanceDates, whose contents are not used here.
    /// </summary>
    private List<DateTime> CorrectStartDates (List<DateTime> prevInstDates, List<DateTime> dueDates)
    {
      var startDates = LotusHelper.GetDatesField(_lotusDoc, "StartDateTime");

      // A document without StartDateTime yields a single unset date, so index 0 can always be read
      // below.
      if (startDates == null)
      {
        startDates = new List <DateTime>();
        startDates.Add(DateTime.MinValue);
      }

      var normStartDates = new List <DateTime>();
      // Remove time from start dates
      foreach(var startDate in startDates)
        normStartDates.Add (startDate.Date);

      if (prevInstDates == null) // Only for parent task
      { // Handle one start date and dates list, but only for the case doc already exists in Lotus
        // Parent: only the first start date is checked; it is lowered to the first due date when
        // it is later, and an unset due date leaves it unchanged.
        if (normStartDates[0] > dueDates[0] && dueDates[0] != DateTime.MinValue)
          normStartDates[0] = dueDates[0];
      }
      else // Only for child task
      { // Repeating task - sometimes Google changes the last instance date so that DueDate < StartDate in
        // Lotus, that is allowed only with equal dates
        for (var i = 0; i < dueDates.Count; i++)
        {
          if (normStartDates.Count <= i)
            normStartDates.Add (dueDates[i]);
          else if (normStartDates[i] > dueDates[i] && dueDates[i] != DateTime.MinValue)
            normStartDates[i] = dueDates[i];
        }
      }
      return normStartDates;
    }
  }
}
