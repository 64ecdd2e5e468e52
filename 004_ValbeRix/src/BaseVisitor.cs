/*
 * Visitor base with one empty virtual Visit per document part, so a subclass overrides only the
 * parts it handles and every other part is ignored. IsChild is a plain flag for callers and
 * subclasses; nothing here reads it.
 */
namespace ValbeRix
{
    internal class BaseVisitor
    {
        protected bool _isChild = false;
        internal bool IsChild
        {
            get { return _isChild; }
            set { _isChild = value; }
        }

        /// <summary>
        /// The overload that runs is chosen at compile time from the static type of the argument
        /// passed in.
        /// </summary>
        public virtual void Visit(BaseDocument acceptor)
        {
        }

        public virtual void Visit(BaseDocumentSubject acceptor)
        {
        }

        public virtual void Visit(BaseDocumentContent acceptor)
        {
        }

        public virtual void Visit(BaseDocumentCalendars acceptor)
        {
        }

        public virtual void Visit(BaseDocumentTimes acceptor)
        {
        }

        public virtual void Visit(BaseDocumentRecurrence acceptor)
        {
        }

        public virtual void Visit(BaseDocumentLocation acceptor)
        {
        }

        public virtual void Visit(BaseDocumentNotification acceptor)
        {
        }

        public virtual void Visit(BaseDocumentVisibility acceptor)
        {
        }

        public virtual void Visit(BaseDocumentParticipants acceptor)
        {
        }

        public virtual void Visit(BaseDocumentChildDomains acceptor)
        {
        }

        public virtual void Visit(ValbeRix.Calendar.Document.BaseDocumentAttachments acceptor)
        {
        }
    }
}
