using System;
using System.Collections.Generic;
using ValbeRix.Domino;
using ValbeRix.Tasks.API;

namespace ValbeRix.Tasks
{
    /// <summary>
    /// One online task, or (after Append) the online tasks of several instances of one repeating
    /// Notes task: each instance is its own Google task. The instance date of a task comes from
    /// the index (MinValue for a task that doesn't repeat).
    /// </summary>
    internal class GoogleTask : BaseTask
    {
        private readonly TasksIndex _index;
        private readonly Settings _settings;
        private readonly List<GTask> _gTasks = new List<GTask>();
        /// <summary>The instance date of each task of _gTasks, as the index knows it.</summary>
        private readonly List<DateTime> _gTaskInstDates = new List<DateTime>();

        internal List<GTask> GTasks
        {
            get { return _gTasks; }
        }

        public GoogleTask(GTask gTask, TasksIndex index, Settings settings, ProgressInfo info, NotesDocument mainDoc)
        {
            _index = index;
            _settings = settings;
            _docType = DocType.Google;
            _gTasks.Add(gTask);
            _taskIds = new List<string> { gTask.Id };
            _taskHashs = new List<string> { TasksEngine.ComputeTaskHash(gTask) };
            _groupId = gTask.GroupId;
            _modifiedTime = gTask.Modified;
            _lastSyncTime = index.GetLastSyncTime(DocType.Google, gTask.Id);
            _mainDoc = mainDoc;
            _mainUnid = mainDoc != null ? mainDoc.UniversalID : index.GetMainUnidByTaskId(gTask.Id);
            _unid = index.GetUnidByTaskId(gTask.Id);

            _subject = new GoogleTaskSubject(this, gTask, settings);
            _content = new GoogleTaskContent(this, gTask);
            _times = new GoogleTaskTimes(this, gTask, index);
            _other = new GoogleTaskOther(this, gTask, settings);
            _gTaskInstDates.Add(_times.InstDates[0]);
        }

        /// <summary>
        /// Takes the other task's online task in as one more instance of this task. The latest
        /// change gives the modification and last sync times.
        /// </summary>
        internal void Append(GoogleTask other)
        {
            _gTasks.AddRange(other._gTasks);
            _gTaskInstDates.AddRange(other._gTaskInstDates);
            _taskIds.AddRange(other._taskIds);
            _taskHashs.AddRange(other._taskHashs);
            _times.AppendTime(other._times);
            if (other._modifiedTime > _modifiedTime)
            {
                _modifiedTime = other._modifiedTime;
                _lastSyncTime = other._lastSyncTime;
            }
            _skipEmptyTask |= other._skipEmptyTask;
            _skipTaskCompletedAgo |= other._skipTaskCompletedAgo;
        }

        /// <summary>Visits the task itself first (the creators and the updater need it), then its parts.</summary>
        internal override void Accept(BaseVisitorTasks visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
        }

        public override void Remove()
        {
            foreach (GTask gTask in _gTasks)
                gTask.Remove();
        }

        /// <summary>
        /// Writes the parts into each online task, with the start and due dates of its instance,
        /// and records it in the index.
        /// </summary>
        public override void Update()
        {
            for (int k = 0; k < _gTasks.Count; k++)
            {
                GTask gTask = _gTasks[k];
                DateTime instDate = _gTaskInstDates[k];
                int i = _times.InstDates.IndexOf(instDate);
                if (i < 0)
                    i = k;
                var creator = new GoogleTasksCreator(gTask, DateAt(_times.StartDates, i), DateAt(_times.DueDates, i), _settings);
                base.Accept(creator);
                gTask.Update();
                // The index may have moved the task to a Notes task cut from its first one.
                _index.AddEntry(DocType.Google, _index.GetMainUnidByTaskId(gTask.Id) ?? _mainUnid, _index.GetUnidByTaskId(gTask.Id) ?? _unid,
                    new List<string> { gTask.Id }, new List<DateTime> { instDate }, new List<string> { TasksEngine.ComputeTaskHash(gTask) },
                    _groupId, gTask.Modified);
            }
        }

        private static DateTime DateAt(List<DateTime> dates, int i)
        {
            return i < dates.Count ? dates[i] : DateTime.MinValue;
        }
    }
}
