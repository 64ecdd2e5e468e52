using log4net;

namespace ValbeRix.Domino
{
    /// <summary>
    /// Wraps an embedded object (an attachment) of either interface version; the newer one is used
    /// first.
    /// </summary>
    internal class NotesEmbeddedObject : System.IDisposable
    {
        private Domino6.NotesEmbeddedObject _eo6;
        private Domino8.NotesEmbeddedObject _eo8;

        public NotesEmbeddedObject(Domino6.NotesEmbeddedObject eo)
        {
            _eo6 = eo;
        }

        public NotesEmbeddedObject(Domino8.NotesEmbeddedObject eo)
        {
            _eo8 = eo;
        }

        /// <summary>
        /// The attachment's file name.
        /// </summary>
        internal string Name
        {
            get
            {
                if (null != _eo8)
                    return _eo8.Name;
                else if (null != _eo6)
                    return _eo6.Name;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// Writes the attachment to the file (an existing file is overwritten).
        /// </summary>
        public void ExtractFile(string path)
        {
            if (null != _eo8)
                _eo8.ExtractFile(path);
            else if (null != _eo6)
                _eo6.ExtractFile(path);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Releases both COM references and clears them, so a second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (null != _eo8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_eo8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_eo8);
            _eo8 = null;
            if (null != _eo6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_eo6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_eo6);
            _eo6 = null;
        }
    }
}
