using System;
using log4net;

namespace ValbeRix.Domino
{
    /// <summary>
    /// Wraps a date/time of either interface version; the newer one is used first. Made by
    /// NotesSession.CreateDateTime; passed to NotesDatabase.Search as the cutoff, or written into
    /// an item.
    /// </summary>
    internal class NotesDateTime : System.IDisposable
    {
        private Domino6.NotesDateTime _dt6;
        private Domino8.NotesDateTime _dt8;

        public NotesDateTime(Domino6.NotesDateTime dt)
        {
            _dt6 = dt;
        }

        public NotesDateTime(Domino8.NotesDateTime dt)
        {
            _dt8 = dt;
        }

        internal Domino6.NotesDateTime Dt6
        {
            get { return _dt6; }
        }

        internal Domino8.NotesDateTime Dt8
        {
            get { return _dt8; }
        }

        /// <summary>
        /// Local time; DateTime.MinValue when the value holds no date (made from "").
        /// </summary>
        public DateTime LSLocalTime
        {
            get
            {
                object value;
                if (null != _dt8)
                    value = _dt8.LSLocalTime;
                else if (null != _dt6)
                    value = _dt6.LSLocalTime;
                else
                    throw new System.ArgumentNullException();
                return value is DateTime ? (DateTime)value : DateTime.MinValue;
            }
            set
            {
                if (null != _dt8)
                    _dt8.LSLocalTime = value;
                else if (null != _dt6)
                    _dt6.LSLocalTime = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// Keeps the date only.
        /// </summary>
        internal void SetAnyTime()
        {
            if (null != _dt8)
                _dt8.SetAnyTime();
            else if (null != _dt6)
                _dt6.SetAnyTime();
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Keeps the time only.
        /// </summary>
        internal void SetAnyDate()
        {
            if (null != _dt8)
                _dt8.SetAnyDate();
            else if (null != _dt6)
                _dt6.SetAnyDate();
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Releases both COM references and clears them, so a second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (null != _dt8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_dt8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_dt8);
            _dt8 = null;
            if (null != _dt6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_dt6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_dt6);
            _dt6 = null;
        }
    }
}
