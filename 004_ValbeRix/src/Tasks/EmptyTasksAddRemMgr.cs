/*
 * Implements the add and remove operations as no-ops, so nothing is stored or changed.
 */
using System;
using System.Collections.Generic;

namespace ValbeRix.Tasks
{
	class EmptyTasksAddRemMgr: BaseTasksAddRemMgr
	{
		public EmptyTasksAddRemMgr(TasksIndex index, Settings settings, ProgressInfo tasksInfo, TasksEngine tasksEngine) : base(index, settings, tasksInfo, tasksEngine){}
		
		public override List<BaseTask> Add(BaseTask doc, List<DateTime> instDates) {
			// Returns a fresh empty list on each call, so callers can modify it without side
			// effects.
			return new List<BaseTask>();
		}
		
		public override void Remove(BaseTask doc) {}
	}
}
