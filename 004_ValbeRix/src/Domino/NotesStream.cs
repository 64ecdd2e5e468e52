/*
 * Puts one COM stream, of either of two interface versions, behind a single API. Each member
 * forwards to whichever field is set, and throws ArgumentNullException when neither is set, which
 * is the state after Dispose. Stream6 and Stream8 hand the raw object to callers that need the
 * typed interface; at least one of them is null.
 */
using log4net;

namespace ValbeRix.Domino
{
    /// <summary>
    /// Wraps a stream of either interface version; the newer one is used first. Made by
    /// NotesSession.CreateStream; the content of MIME entities is set from it.
    /// </summary>
    internal class NotesStream : System.IDisposable
    {
        /// <summary>
        /// Each constructor sets just one of these two fields; the other stays null until Dispose
        /// clears both.
        /// </summary>
        private Domino6.NotesStream _stream6;
        private Domino8.NotesStream _stream8;

        public NotesStream(Domino6.NotesStream stream)
        {
            _stream6 = stream;
        }

        public NotesStream(Domino8.NotesStream stream)
        {
            _stream8 = stream;
        }

        internal Domino6.NotesStream Stream6
        {
            get { return _stream6; }
        }

        internal Domino8.NotesStream Stream8
        {
            get { return _stream8; }
        }

        public int Position
        {
            get
            {
                if (null != _stream8)
                    return _stream8.Position;
                else if (null != _stream6)
                    return _stream6.Position;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _stream8)
                    _stream8.Position = value;
                else if (null != _stream6)
                    _stream6.Position = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// Appends the bytes; gives how many were written.
        /// </summary>
        public int Write(byte[] bytes)
        {
            if (null != _stream8)
                return _stream8.Write(bytes);
            else if (null != _stream6)
                return _stream6.Write(bytes);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Appends the text and the line end; gives how many bytes were written.
        /// </summary>
        public int WriteText(string text, EOL_TYPE eol)
        {
            // The line-end value is passed on by its number, not its name, so the local EOL_TYPE
            // and both versioned enumerations must keep the same numeric value for each member.
            if (null != _stream8)
                return _stream8.WriteText(text, (Domino8.EOL_TYPE)(int)eol);
            else if (null != _stream6)
                return _stream6.WriteText(text, (Domino6.EOL_TYPE)(int)eol);
            else
                throw new System.ArgumentNullException();
        }

        public void Close()
        {
            if (null != _stream8)
                _stream8.Close();
            else if (null != _stream6)
                _stream6.Close();
            else
                throw new System.ArgumentNullException();
        }

        public void Dispose()
        {
            // IsComObject guards ReleaseComObject, which throws ArgumentException for an object
            // that is not a COM wrapper.
            if (null != _stream8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_stream8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_stream8);
            // The field is cleared whether or not it was released, so a second Dispose does
            // nothing, and every other member then throws ArgumentNullException.
            _stream8 = null;
            if (null != _stream6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_stream6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_stream6);
            _stream6 = null;
        }
    }
}
