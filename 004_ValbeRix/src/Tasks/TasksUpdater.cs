/*
 * Copies the synchronised values of one task (the acceptor) onto another BaseTask, _doc, by
 * visiting its parts. Lotus tasks pass their UNID, Google tasks their task ids and hashes, and all
 * tasks pass subject, content, date lists and completion state.
 */
using System;
using System.Collections.Generic;

namespace ValbeRix.Tasks
{
internal class TasksUpdater : BaseVisitorTasks
  {
    readonly BaseTask _doc;

    public TasksUpdater (BaseTask doc)
    {
      _doc = doc;
    }

    public override void Visit(BaseTask acceptor)
    {
      // The base visit runs before the id fields are copied; which ids are taken depends on the
      // acceptor's DocType.
      base.Visit (acceptor);

      if (acceptor.DocType == DocType.Lotus)
        _doc.Unid = acceptor.Unid;
      else
      { // Handle Google task
        _doc.TaskIds = acceptor.TaskIds;
        _doc.TaskHashs = acceptor.TaskHashs;
      }
    }

    public override void Visit(BaseTaskSubject acceptor)
    {
      _doc.Subject.Subject = acceptor.Subject;
    }

    public override void Visit(BaseTaskContent acceptor)
    {
      _doc.Content.Content = acceptor.Content;
    }

    public override void Visit(BaseTaskTimes acceptor)
    {
      // New lists are built from the acceptor's lists, so later changes to the acceptor's lists do
      // not reach _doc.
      _doc.Times.InstDates = new List <DateTime> (acceptor.InstDates);
      _doc.Times.DueDates = new List <DateTime> (acceptor.DueDates);
      _doc.Times.StartDates = new List <DateTime> (acceptor.StartDates);
    }

    public override void Visit(BaseTaskOther acceptor)
    {
      _doc.Other.Completed = acceptor.Completed;
      _doc.Other.CompletedDate = acceptor.CompletedDate;  
    }
  }
}
