/*
 * Task node carrying a subject string, sortable by that subject, which hands itself to a visitor's
 * Visit overload.
 */
using System;

namespace ValbeRix.Tasks
{
	internal class BaseTaskSubject : BaseVisitableTasks, IComparable<BaseTaskSubject>
	{
		protected string _subject;
		public string Subject
		{
			get { return _subject; }
			set { _subject = value; }
		}


		public BaseTaskSubject(BaseVisitableTasks parent) : base(parent) { }

		/// <summary>
		/// Uses string.CompareTo, so ordering follows current-culture rules.
		/// </summary>
		public int CompareTo(BaseTaskSubject other) { return _subject.CompareTo(other._subject); }

		internal override void Accept(BaseVisitorTasks visitor) { visitor.Visit(this); }	// Subject

		public virtual void Clear() { }
	}
}
