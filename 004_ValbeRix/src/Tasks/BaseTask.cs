/*
 * Abstract task model for Lotus/Google task sync, split into subject, content, times and other
 * components that subclasses create with this task as parent. Accept walks the four components in
 * a fixed order, and CompareTo only reports equal (0) or different (1) across all of them. Flags
 * such as IsCorrectTask, SkipEmptyTask and SkipTaskCompletedAgo are set by components or callers
 * to steer later processing.
 */
using System;
using System.Collections.Generic;
using ValbeRix.Domino;

namespace ValbeRix.Tasks
{
    /// <summary>
    /// Структура класса Task:
    /// Task
    ///     Subject
    ///     Content
    ///     Due
    ///     Start
    ///         Other 
    /// </summary>
    abstract class BaseTask : BaseVisitableTasks, IComparable<BaseTask>
    {
        // позволяет явно указать удалять задачу или нет
        protected bool _isCorrectTask = true;
        // используется в случае, если несколько документов имеют уникальный UID
        // но мы из всего потока документов формируем единую задачу
        protected string _mainUnid;
        // в Google нужно указывать соответствие с уником паретна
        protected ValbeRix.Domino.NotesDocument _mainDoc = null;
        // если задачоа строо из двух иили более документов, то
        // все таски здесь
        protected string _unid;
        /// <summary>
        /// Starts empty and can be replaced through TaskIds; the setter stores the given list
        /// itself.
        /// </summary>
        protected List<string> _taskIds = new List<string>();
        protected string _groupId;
        /// <summary>
        /// DocType.NotSet until a subclass assigns its side.
        /// </summary>
        protected DocType _docType = DocType.NotSet;
        /// <summary>
        /// Both skip flags default to false; components set them during construction, e.g. an empty
        /// Google subject with TskSkipEmpty on.
        /// </summary>
        protected bool _skipEmptyTask = false;
        protected bool _skipTaskCompletedAgo = false;
        /// <summary>
        /// _modifiedTime and _lastSyncTime have only getters here, so only subclasses set them.
        /// </summary>
        protected DateTime _modifiedTime;
        protected DateTime _lastSyncTime;
        protected BaseTaskSubject _subject;
        protected BaseTaskContent _content;
        protected BaseTaskTimes _times;
        protected BaseTaskOther _other;
        // набор хешей каждого компонента задачи
        protected List<string> _taskHashs = new List<string>();

        public abstract void Remove();

        public abstract void Update();

        public bool IsCorrectTask
        {
            get { return _isCorrectTask; }
            set { _isCorrectTask = value; }
        }

        public string MainUnid
        {
            get { return _mainUnid; }
        }

        public NotesDocument MainDoc
        {
            get { return _mainDoc; }
        }

        public string Unid
        {
            get { return _unid; }
            set { _unid = value; }
        }

        public string GroupId
        {
            get { return _groupId; }
        }

        public List<string> TaskIds
        {
            get { return _taskIds; }
            set { _taskIds = value; }
        }

        public DocType DocType
        {
            get { return _docType; }
        }

        /// <summary>
        /// Пропускать пустые задачи при синхронизации
        /// </summary>
        public bool SkipEmptyTask
        {
            get { return _skipEmptyTask; }
            set {_skipEmptyTask = value;}
        }

        /// <summary>
        /// Пропускать таски в заданный период времени
        /// </summary>
        public bool SkipTaskCompletedAgo
        {
            get { return _skipTaskCompletedAgo; }
            set { _skipTaskCompletedAgo = value; }
        }

        public DateTime ModifiedTime
        {
            get { return _modifiedTime; }
        }

        public DateTime LastSyncTime
        {
            get { return _lastSyncTime; }
        }

        public BaseTaskSubject Subject
        {
            get { return _subject; }
            set {_subject = value;}
        }

        public BaseTaskContent Content
        {
            get { return _content; }
            set { _content = value; }
        }

        public BaseTaskTimes Times
        {
            get { return _times; }
            set {_times = value;}
        }

        public BaseTaskOther Other
        {
            get { return _other; }
            set { _other = value; }
        }

        public List<string> TaskHashs
        {
            get { return _taskHashs; }
            set { _taskHashs = value; }
        }

        /// <summary>
        /// A task is a root node, so it has no parent.
        /// </summary>
        protected BaseTask(): base(null)
        {
        }

        /// <summary>
        /// All four components must be set before Accept or CompareTo, since both use them without
        /// null checks.
        /// </summary>
        internal override void Accept(BaseVisitorTasks visitor)
        {
            _subject.Accept(visitor);
            _content.Accept(visitor);
            _times.Accept(visitor);
            _other.Accept(visitor);
        }

        /// <summary>
        /// Reports difference, not order: it never returns -1.
        /// </summary>
        public int CompareTo(BaseTask other)
        {
            // Evaluation stops at the first differing component.
            if(_subject.CompareTo(other._subject) != 0
                || _content.CompareTo(other._content) != 0
                || _times.CompareTo(other._times) != 0
                || _other.CompareTo(other._other) != 0)
                return 1;
            return 0;
        }
    }
}
