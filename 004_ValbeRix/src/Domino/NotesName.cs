/*
 * Wraps a Domino6 or Domino8 name object and exposes its abbreviated and canonical forms and an
 * organization value. It also offers a static helper that converts any name string to canonical
 * form through the current session.
 */
using log4net;

using System;
namespace ValbeRix.Domino
{
    internal class NotesName : System.IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(NotesName));
        protected Domino6.NotesName nn6;
        protected Domino8.NotesName nn8;

        public NotesName(Domino6.NotesName nn)
        {
            this.nn6 = nn;
        }
        public NotesName(Domino8.NotesName nn)
        {
            this.nn8 = nn;
        }
        /// <summary>
        /// Both wrappers then share the same COM objects, so Dispose on either releases them for
        /// the other as well.
        /// </summary>
        public NotesName(NotesName nn)
        {
            this.nn6 = nn.nn6;
            this.nn8 = nn.nn8;
        }
        public void Dispose()
        {
            if (null != nn6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(nn6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(nn6);
            nn6 = null;
            if (null != nn8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(nn8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(nn8);
            nn8 = null;

        }
        /// <summary>
        /// Domino6 wins when both are set; with neither set it throws NullReferenceException.
        /// </summary>
        public string Abbreviated
        {
            get
            {
                if (null != nn6)
                    return nn6.Abbreviated;
                else if (null != nn8)
                    return nn8.Abbreviated;
                else
                    throw new System.NullReferenceException();
            }
        }
        public string Canonical
        {
            get
            {
                if (null != nn6)
                    return nn6.Canonical;
                else if (null != nn8)
                    return nn8.Canonical;
                else
                    throw new System.NullReferenceException();
            }
        }
        /// <summary>
        /// Unlike Abbreviated, the Domino8 value overrides the Domino6 one here when both are set.
        /// </summary>
        public string Organization
        {
            get
            {
                string org = "";
                if (null != nn6)
                    org = nn6.Organization;
                if (null != nn8)
                    org = nn8.Organization;
                // Fallback takes everything after the first slash of the abbreviated name. For
                // example, "User/Dept/Org" has its slash at index 4 and yields "Dept/Org". A slash
                // at index 0, or no slash at all, leaves org as it was.
                if (string.IsNullOrEmpty(org))
                {
                    string s1 = Abbreviated;
                    int pos;
                    if ((pos = s1.IndexOf("/")) > 0)
                    {
                        s1 = s1.Substring(pos + 1);
                        org = s1;
                    }
                }
                return org;
            }
        }

        /// <summary>
        /// Any failure, including creating the name, is logged as a warning and the input string is
        /// returned unchanged.
        /// </summary>
        public static string GetCanonicalName(string name)
        {
            string ret;
            try
            {
                NotesName nameCanon = ValbeRix.Domino.NotesSession.Current.CreateName(name, null);
                ret = nameCanon.Canonical;
            }
            catch (Exception e)
            {
                _log.WarnFormat(Lang.Log_NotesNameCantConvToCanon, name, e.Message, e.StackTrace);
                ret = name;
            }
            return ret;
        }
    }
}
