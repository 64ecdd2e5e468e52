/*
 * Wraps a Domino ACL object from either the Domino6 or Domino8 interop library behind one class,
 * so callers use a single type for both, and releases the COM object on Dispose.
 */
using log4net;

namespace ValbeRix.Domino
{
    internal class NotesACL : System.IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(NotesDatabase));

        private Domino6.NotesACL _acl6;
        private Domino8.NotesACL _acl8;

        public NotesACL(Domino6.NotesACL acl6)
        {
            _acl6 = acl6;
        }

        public NotesACL(Domino8.NotesACL acl8)
        {
            _acl8 = acl8;
        }

        /// <summary>
        /// Prefers the Domino8 object when set; with neither set, as after Dispose, it throws
        /// ArgumentNullException.
        /// </summary>
        public bool IsUniformAccess
        {
            get
            {
                if (null != _acl8)
                    return _acl8.UniformAccess;
                else if (null != _acl6)
                    return _acl6.UniformAccess;
                else
                    throw new System.ArgumentNullException();

            }
            set
            {
                if (null != _acl8)
                    _acl8.UniformAccess = value;
                else if (null != _acl6)
                    _acl6.UniformAccess = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// Releases each COM reference once and nulls the field, so a second Dispose does nothing
        /// and later property use throws.
        /// </summary>
        public void Dispose()
        {

            if (null != _acl8)
            {
                if (System.Runtime.InteropServices.Marshal.IsComObject(_acl8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_acl8);
                _acl8 = null;
            }

            if (null != _acl6)
            {
                if (System.Runtime.InteropServices.Marshal.IsComObject(_acl6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_acl6);
                _acl6 = null;
            }
        }
    }
}
