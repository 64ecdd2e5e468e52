/*
 * Default update policy that lets every part of a document be overwritten: each CanUpdate overload
 * returns true. A subclass overrides single overloads to block a part, and can consult the
 * document kept in _doc when it decides.
 */
namespace ValbeRix
{
    internal class BaseUpdatePolicy
    {
        protected BaseDocument _doc;

        public BaseUpdatePolicy(BaseDocument doc)
        {
            _doc = doc;
        }

        public virtual bool CanUpdate(BaseDocumentSubject acceptor) { return true; }

        public virtual bool CanUpdate(BaseDocumentContent acceptor) { return true; }

        public virtual bool CanUpdate(BaseDocumentCalendars acceptor) { return true; }

        public virtual bool CanUpdate(BaseDocumentTimes acceptor) { return true; }

        public virtual bool CanUpdate(BaseDocumentRecurrence acceptor) { return true; }

        public virtual bool CanUpdate(BaseDocumentLocation acceptor) { return true; }

        public virtual bool CanUpdate(BaseDocumentVisibility acceptor) { return true; }

        public virtual bool CanUpdate(BaseDocumentNotification acceptor) { return true; }

        public virtual bool CanUpdate(BaseDocumentChildDomains acceptor) { return true; }

        public virtual bool CanUpdate(BaseDocumentParticipants participant) { return true; }
    }
}
