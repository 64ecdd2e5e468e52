/*
 * Wraps an agent from the Domino6 or Domino8 interop library, forwards Run to whichever one is
 * set, and releases it on Dispose.
 */
using log4net;
namespace ValbeRix.Domino
{
    internal class NotesAgent : System.IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(NotesAgent));
        protected Domino6.NotesAgent _agent6;
        protected Domino8.NotesAgent _agent8;

        public NotesAgent(Domino6.NotesAgent agent)
        {
            _agent6 = agent;
        }
        public NotesAgent(Domino8.NotesAgent agent)
        {
            _agent8 = agent;
        }

        /// <summary>
        /// Checks the Domino6 agent first; with neither set, as after Dispose, it throws
        /// NullReferenceException.
        /// </summary>
        public void Run(string noteId)
        {
            if (null != _agent6)
                _agent6.Run(noteId);
            else if (null != _agent8)
                _agent8.Run(noteId);
            else
                throw new System.NullReferenceException();
        }

        /// <summary>
        /// Fields are nulled even when the object is not a COM object, so a repeated Dispose is
        /// harmless.
        /// </summary>
        public void Dispose()
        {
            if (null != _agent6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_agent6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_agent6);
            _agent6 = null;
            if (null != _agent8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_agent8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_agent8);
            _agent8 = null;

        }
    }
}
