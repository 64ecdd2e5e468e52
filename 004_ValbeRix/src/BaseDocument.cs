/*
 * Defines the content, location, notification and subject parts of a calendar document. Each part
 * is a visitable node that holds one value and a link to its parent. Each Accept passes the part
 * to the visitor overload for its type. Each CompareTo returns 0 only when both the value and the
 * sync flag match, and 1 otherwise.
 */
using System;
using log4net;

namespace ValbeRix
{
	#region Content
	internal class BaseDocumentContent : BaseVisitable, IComparable<BaseDocumentContent>
	{
        protected string _text;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

		/// <summary>
		/// The parent goes into the inherited field, and the text stays null until it is set
		/// through Text.
		/// </summary>
		public BaseDocumentContent(BaseVisitable parent)
		{
			_parent = parent;
		}

		public virtual void Clear()
		{
		}
		
		#region BaseVisitable Members
		internal override void Accept(BaseVisitor visitor)
		{
			visitor.Visit(this);
		}

		public int CompareTo(BaseDocumentContent other)
		{
			// Only 0 or 1 is returned, so this works as an equality test rather than an ordering.
			// Text is compared ignoring case, so "Room A" and "room a" with equal sync flags give
			// 0, and two null texts also compare equal.
			return string.Compare(_text, other._text, true) == 0 && _canSync == other._canSync ? 0 : 1;
		}
		#endregion
	}
	#endregion

	#region Location
	internal class BaseDocumentLocation : BaseVisitable, IComparable<BaseDocumentLocation>
	{
        protected string _text;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

		public BaseDocumentLocation(BaseVisitable parent)
		{
			_parent = parent;
		}

		public virtual void Clear()
		{
		}
		
		#region BaseVisitable Members
		internal override void Accept(BaseVisitor visitor)
		{
			visitor.Visit(this);
		}

		public int CompareTo(BaseDocumentLocation other)
		{
			return string.Compare(_text, other._text, true) == 0 && _canSync == other._canSync ? 0 : 1;
		}
		#endregion
	}
	#endregion

	#region Notification
	internal class BaseDocumentNotification : BaseVisitable, IComparable<BaseDocumentNotification>
	{
        protected int _minutes;
        internal int Minutes
        {
            get { return _minutes; }
            set { _minutes = value; }
        }

		public BaseDocumentNotification(BaseVisitable parent)
		{
			_parent = parent;
		}

		internal virtual void Clear()
		{
		}

		#region BaseVisitable Members
		internal override void Accept(BaseVisitor visitor)
		{
			visitor.Visit(this);
		}

		public int CompareTo(BaseDocumentNotification other)
		{
			// Equal minutes are not enough on their own: 15 against 15 with different sync flags
			// gives 1.
			return _minutes == other._minutes && _canSync == other._canSync ? 0 : 1;
		}
		#endregion
	}
	#endregion

	#region Subject
	internal class BaseDocumentSubject : BaseVisitable, IComparable<BaseDocumentSubject>
	{
        protected string _text;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

		public BaseDocumentSubject(BaseVisitable parent)
		{
			_parent = parent;
		}

		public virtual void Clear()
		{
		}
		
		#region BaseVisitable Members
		internal override void Accept(BaseVisitor visitor)
		{
			visitor.Visit(this);
		}

		public int CompareTo(BaseDocumentSubject item)
		{
			// Unlike content and location, the subject comparison is case-sensitive, so "Lunch"
			// against "lunch" gives 1.
			return string.Compare(_text, item.Text, false) == 0 && _canSync == item._canSync ? 0 : 1;
		}
		#endregion
	}
    #endregion
}
