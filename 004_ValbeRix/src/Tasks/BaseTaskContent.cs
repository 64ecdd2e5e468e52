/*
 * Content component of a task: holds the comment text, compares it as a string and dispatches
 * itself to a task visitor.
 */
using System;
using ValbeRix.Domino;

using ATask = ValbeRix.Tasks.API;

namespace ValbeRix.Tasks
{
    class BaseTaskContent : BaseVisitableTasks, IComparable<BaseTaskContent>
    {
        protected string _content;

        public string Content
        {
            get { return _content; }
            set { _content = value; }
        }

        public BaseTaskContent(BaseVisitableTasks parent) : base(parent)
        {

        }

        public int CompareTo(BaseTaskContent other)
        {
            // Uses string.CompareTo, which is culture-sensitive and needs this side's _content to
            // be non-null.
            return _content.CompareTo(other._content);
        }

        internal override void Accept(BaseVisitorTasks visitor)
        {
            visitor.Visit(this);
        }

        public virtual void Clear()
        {
        }
    }
}
