/*
 * Adapts a Notes MIME entity from either of two COM interop versions so callers can read and build
 * a MIME tree. Each member tries the Domino8 field, then the Domino6 field, and forwards the call,
 * throwing ArgumentNullException when neither is set. Navigation and creation methods return new
 * wrappers of the same version, or null where the interop gives null. A tree walk is therefore
 * GetFirstChildEntity followed by GetNextSibling until null. Content is set from a NotesStream
 * whose matching-version object is passed through, and the wrapper encoding enum converts by
 * number.
 */
using System.Collections;
using System.Collections.Generic;
using log4net;

namespace ValbeRix.Domino
{
    /// <summary>
    /// Wraps a MIME entity (COM NotesMIMEEntity) of either interface version; the newer one is
    /// used first.
    /// </summary>
    internal class NotesMimeEntity : System.IDisposable
    {
        /// <summary>
        /// A constructor sets one of the two, and Me6 and Me8 expose them so other wrappers can
        /// hand the raw interop object back to interop calls.
        /// </summary>
        private Domino6.NotesMIMEEntity _me6;
        private Domino8.NotesMIMEEntity _me8;

        public NotesMimeEntity(Domino6.NotesMIMEEntity me)
        {
            _me6 = me;
        }

        public NotesMimeEntity(Domino8.NotesMIMEEntity me)
        {
            _me8 = me;
        }

        /// <summary>
        /// Null when this entity wraps the Domino8 version; CreateChildEntity reads it from its
        /// nextSibling argument.
        /// </summary>
        internal Domino6.NotesMIMEEntity Me6
        {
            get { return _me6; }
        }

        internal Domino8.NotesMIMEEntity Me8
        {
            get { return _me8; }
        }

        /// <summary>
        /// "text" of "text/html".
        /// </summary>
        public string ContentType
        {
            get
            {
                if (null != _me8)
                    return _me8.ContentType;
                else if (null != _me6)
                    return _me6.ContentType;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// "html" of "text/html".
        /// </summary>
        public string ContentSubType
        {
            get
            {
                if (null != _me8)
                    return _me8.ContentSubType;
                else if (null != _me6)
                    return _me6.ContentSubType;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// Read-only here; content is written only through the two SetContentFrom methods below.
        /// </summary>
        public string ContentAsText
        {
            get
            {
                if (null != _me8)
                    return _me8.ContentAsText;
                else if (null != _me6)
                    return _me6.ContentAsText;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// The boundary line before this entity in its multipart parent, with the leading "--".
        /// </summary>
        public string BoundaryStart
        {
            get
            {
                if (null != _me8)
                    return _me8.BoundaryStart;
                else if (null != _me6)
                    return _me6.BoundaryStart;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public string Preamble
        {
            get
            {
                if (null != _me8)
                    return _me8.Preamble;
                else if (null != _me6)
                    return _me6.Preamble;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _me8)
                    _me8.Preamble = value;
                else if (null != _me6)
                    _me6.Preamble = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// The entity's headers, each wrapped.
        /// </summary>
        public NotesMimeHeader[] HeaderObjects
        {
            get
            {
                // The interop returns the header list as an untyped object. Anything that is not
                // enumerable, including null, yields an empty array, and elements of neither
                // header type are skipped. Domino8 is tested first, so each element is wrapped
                // once. Each call builds new wrappers that this entity does not dispose.
                object raw;
                if (null != _me8)
                    raw = _me8.HeaderObjects;
                else if (null != _me6)
                    raw = _me6.HeaderObjects;
                else
                    throw new System.ArgumentNullException();

                List<NotesMimeHeader> headers = new List<NotesMimeHeader>();
                IEnumerable all = raw as IEnumerable;
                if (null != all)
                {
                    foreach (object o in all)
                    {
                        if (o is Domino8.NotesMIMEHeader)
                            headers.Add(new NotesMimeHeader((Domino8.NotesMIMEHeader)o));
                        else if (o is Domino6.NotesMIMEHeader)
                            headers.Add(new NotesMimeHeader((Domino6.NotesMIMEHeader)o));
                    }
                }
                return headers.ToArray();
            }
        }

        /// <summary>
        /// A new child, before nextSibling when given (else last).
        /// </summary>
        public NotesMimeEntity CreateChildEntity(NotesMimeEntity nextSibling)
        {
            // nextSibling must wrap the same version as this entity, because its Me8 or Me6 is
            // what gets passed. That member is null when it wraps the other version, so the
            // interop then gets null just as when no sibling is given.
            if (null != _me8)
            {
                Domino8.NotesMIMEEntity child = _me8.CreateChildEntity(null == nextSibling ? null : nextSibling.Me8);
                return null == child ? null : new NotesMimeEntity(child);
            }
            else if (null != _me6)
            {
                Domino6.NotesMIMEEntity child = _me6.CreateChildEntity(null == nextSibling ? null : nextSibling.Me6);
                return null == child ? null : new NotesMimeEntity(child);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// The returned wrapper is how the header's value is set, through SetHeaderVal or
        /// SetHeaderValAndParams on NotesMimeHeader.
        /// </summary>
        public NotesMimeHeader CreateHeader(string name)
        {
            if (null != _me8)
            {
                Domino8.NotesMIMEHeader header = _me8.CreateHeader(name);
                return null == header ? null : new NotesMimeHeader(header);
            }
            else if (null != _me6)
            {
                Domino6.NotesMIMEHeader header = _me6.CreateHeader(name);
                return null == header ? null : new NotesMimeHeader(header);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Null when the entity has no children.
        /// </summary>
        public NotesMimeEntity GetFirstChildEntity()
        {
            if (null != _me8)
            {
                Domino8.NotesMIMEEntity child = _me8.GetFirstChildEntity();
                return null == child ? null : new NotesMimeEntity(child);
            }
            else if (null != _me6)
            {
                Domino6.NotesMIMEEntity child = _me6.GetFirstChildEntity();
                return null == child ? null : new NotesMimeEntity(child);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Null for the last child (and for the root).
        /// </summary>
        public NotesMimeEntity GetNextSibling()
        {
            // Each call returns a fresh wrapper, so a loop that moves from child to sibling leaves
            // every previous wrapper for the caller to dispose.
            if (null != _me8)
            {
                Domino8.NotesMIMEEntity next = _me8.GetNextSibling();
                return null == next ? null : new NotesMimeEntity(next);
            }
            else if (null != _me6)
            {
                Domino6.NotesMIMEEntity next = _me6.GetNextSibling();
                return null == next ? null : new NotesMimeEntity(next);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Removes this entity and its children.
        /// </summary>
        public void Remove()
        {
            // The wrapper keeps its interop reference after removal, and Dispose is still needed
            // to release it.
            if (null != _me8)
                _me8.Remove();
            else if (null != _me6)
                _me6.Remove();
            else
                throw new System.ArgumentNullException();
        }

        public void SetContentFromText(NotesStream stream, string contentType, MIME_ENCODING encoding)
        {
            // The encoding converts by number: MIME_ENCODING.ENC_BASE64 is 1727, cast to int and
            // then to the interop enum of this entity's version. The stream must be of the same
            // version, as only its Stream8 or Stream6 is passed.
            if (null != _me8)
                _me8.SetContentFromText(stream.Stream8, contentType, (Domino8.MIME_ENCODING)(int)encoding);
            else if (null != _me6)
                _me6.SetContentFromText(stream.Stream6, contentType, (Domino6.MIME_ENCODING)(int)encoding);
            else
                throw new System.ArgumentNullException();
        }

        public void SetContentFromBytes(NotesStream stream, string contentType, MIME_ENCODING encoding)
        {
            // Uses the same encoding conversion and stream version rule as SetContentFromText;
            // only the interop method receiving the stream differs.
            if (null != _me8)
                _me8.SetContentFromBytes(stream.Stream8, contentType, (Domino8.MIME_ENCODING)(int)encoding);
            else if (null != _me6)
                _me6.SetContentFromBytes(stream.Stream6, contentType, (Domino6.MIME_ENCODING)(int)encoding);
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Clears both fields after the release, so a second Dispose does nothing. Wrappers
        /// returned by the navigation and creation methods are not released here.
        /// </summary>
        public void Dispose()
        {
            if (null != _me8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_me8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_me8);
            _me8 = null;
            if (null != _me6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_me6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_me6);
            _me6 = null;
        }
    }
}
