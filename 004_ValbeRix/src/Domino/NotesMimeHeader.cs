/*
 * Adapts a Notes MIME header from either of two COM interop versions. Each method tries the
 * Domino8 field, then the Domino6 field, and forwards the call, throwing ArgumentNullException
 * when neither is set, as after Dispose. Instances come from NotesMimeEntity.CreateHeader or
 * HeaderObjects.
 */
using log4net;

namespace ValbeRix.Domino
{
    /// <summary>
    /// Wraps a MIME header (COM NotesMIMEHeader) of either interface version; the newer one is
    /// used first.
    /// </summary>
    internal class NotesMimeHeader : System.IDisposable
    {
        private Domino6.NotesMIMEHeader _mh6;
        private Domino8.NotesMIMEHeader _mh8;

        public NotesMimeHeader(Domino6.NotesMIMEHeader mh)
        {
            _mh6 = mh;
        }

        public NotesMimeHeader(Domino8.NotesMIMEHeader mh)
        {
            _mh8 = mh;
        }

        /// <summary>
        /// Returns the interop's own success flag unchanged, and no exception is raised here when
        /// it is false, so callers must check it.
        /// </summary>
        public bool SetHeaderVal(string headerValue)
        {
            if (null != _mh8)
                return _mh8.SetHeaderVal(headerValue);
            else if (null != _mh6)
                return _mh6.SetHeaderVal(headerValue);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// A value with parameters, e.g. "multipart/related; boundary=\"xyz\"".
        /// </summary>
        public bool SetHeaderValAndParams(string headerParamValue)
        {
            if (null != _mh8)
                return _mh8.SetHeaderValAndParams(headerParamValue);
            else if (null != _mh6)
                return _mh6.SetHeaderValAndParams(headerParamValue);
            else
                throw new System.ArgumentNullException();
        }

        public void Remove()
        {
            if (null != _mh8)
                _mh8.Remove();
            else if (null != _mh6)
                _mh6.Remove();
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Needed even after Remove, which does not touch this wrapper's fields; the release and
        /// clearing happen only here.
        /// </summary>
        public void Dispose()
        {
            if (null != _mh8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_mh8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_mh8);
            _mh8 = null;
            if (null != _mh6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_mh6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_mh6);
            _mh6 = null;
        }
    }
}
