/*
 * Wraps a note collection from the Domino6 or Domino8 interop library behind one type. Callers set
 * what to select, call BuildCollection, then read Count or walk note IDs with GetFirstNoteId and
 * GetNextNoteId. Each GetNextNoteId call passes the ID the previous call returned. Every member
 * prefers the Domino8 object and throws ArgumentNullException when neither is set, which is the
 * state after Dispose.
 */
using log4net;
using System;
namespace ValbeRix.Domino
{
    internal class NotesNoteCollection : System.IDisposable
    {
        /// <summary>
        /// Each constructor sets exactly one of these two; the other stays null.
        /// </summary>
        private Domino6.NotesNoteCollection _ncoll6;
        private Domino8.NotesNoteCollection _ncoll8;

        public NotesNoteCollection(Domino6.NotesNoteCollection ncoll)
        {
            _ncoll6 = ncoll;
        }
        public NotesNoteCollection(Domino8.NotesNoteCollection ncoll)
        {
            _ncoll8 = ncoll;
        }

        public int Count
        {
            get
            {
                if (null != _ncoll8)
                    return _ncoll8.Count;
                else if (null != _ncoll6)
                    return _ncoll6.Count;
                else
                    throw new System.ArgumentNullException();
            }
        }

        internal string GetFirstNoteId()
        {
            if (null != _ncoll8)
                return _ncoll8.GetFirstNoteId();
            else if (null != _ncoll6)
                return _ncoll6.GetFirstNoteId();
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Needs the ID last returned by GetFirstNoteId or GetNextNoteId; the wrapper keeps no
        /// position of its own.
        /// </summary>
        internal string GetNextNoteId(string prevNoteId)
        {
            if (null != _ncoll8)
                return _ncoll8.GetNextNoteId(prevNoteId);
            else if (null != _ncoll6)
                return _ncoll6.GetNextNoteId(prevNoteId);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Read and written on the wrapped object each time; the wrapper keeps no copy.
        /// </summary>
        internal bool SelectAgents
        {
            get
            {
                if (null != _ncoll8)
                    return _ncoll8.SelectAgents;
                else if (null != _ncoll6)
                    return _ncoll6.SelectAgents;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _ncoll8)
                    _ncoll8.SelectAgents = value;
                else if (null != _ncoll6)
                    _ncoll6.SelectAgents = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// Kept only in the wrapped collection; reading it after Dispose throws like every other
        /// member.
        /// </summary>
        internal string SelectionFormula
        {
            get
            {
                if (null != _ncoll8)
                    return _ncoll8.SelectionFormula;
                else if (null != _ncoll6)
                    return _ncoll6.SelectionFormula;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _ncoll8)
                    _ncoll8.SelectionFormula = value;
                else if (null != _ncoll6)
                    _ncoll6.SelectionFormula = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// Fills the collection from the current selection settings; Count and the ID walk reflect
        /// the result.
        /// </summary>
        public void BuildCollection()
        {
            if (null != _ncoll8)
                _ncoll8.BuildCollection();
            else if (null != _ncoll6)
                _ncoll6.BuildCollection();
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Both fields are nulled after release, so further calls throw and a repeated Dispose does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (null != _ncoll8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_ncoll8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_ncoll8);
            if (null != _ncoll6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_ncoll6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_ncoll6);
            _ncoll6 = null;
            _ncoll8 = null;
        }
    }
}
