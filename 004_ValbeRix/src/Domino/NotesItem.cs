/*
 * Adapts a Notes item from either of two COM interop versions. Each property and method tries the
 * Domino8 field, then the Domino6 field, and forwards to it, throwing ArgumentNullException when
 * neither is set, as after Dispose. The fields are protected so a derived wrapper can reach the
 * same interop objects. Type converts the interop type to the wrapper enum by number, and
 * GetMimeEntity hands back a new NotesMimeEntity of the same version as the entry point into the
 * MIME tree.
 */
using log4net;

namespace ValbeRix.Domino
{
    /// <summary>
    /// Wraps an item of either interface version; the newer one is used first. Base of
    /// NotesRichTextItem, which casts the same fields to the interop's rich text item.
    /// </summary>
    internal class NotesItem : System.IDisposable
    {
        protected Domino6.NotesItem _it6;
        protected Domino8.NotesItem _it8;

        public NotesItem(Domino6.NotesItem it)
        {
            _it6 = it;
        }

        public NotesItem(Domino8.NotesItem it)
        {
            _it8 = it;
        }

        /// <summary>
        /// The copy shares the same interop objects rather than getting new ones, so disposing
        /// either wrapper calls ReleaseComObject on objects the other still holds.
        /// </summary>
        public NotesItem(NotesItem it)
        {
            _it6 = it._it6;
            _it8 = it._it8;
        }

        internal string Name
        {
            get
            {
                if (null != _it8)
                    return _it8.Name;
                else if (null != _it6)
                    return _it6.Name;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// The item's type as the wrapper enum (same numeric values as the interop's).
        /// </summary>
        public IT_TYPE Type
        {
            get
            {
                // The double cast goes through int because the two enum types are distinct. An
                // interop type of 1280 becomes IT_TYPE.Text and 25 becomes MIME_PART. A number
                // with no wrapper name still converts, to an unnamed IT_TYPE value, since C# enum
                // casts do no range check.
                if (null != _it8)
                    return (IT_TYPE)(int)_it8.Type;
                else if (null != _it6)
                    return (IT_TYPE)(int)_it6.Type;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// The values as text (joined by ";"); the plain text of a rich text item.
        /// </summary>
        public string Text
        {
            get
            {
                if (null != _it8)
                    return _it8.Text;
                else if (null != _it6)
                    return _it6.Text;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// This and the other flag properties below pass reads and writes straight to the interop
        /// item with no caching, so each access is a COM call on whichever version is set.
        /// </summary>
        public bool IsAuthors
        {
            get
            {
                if (null != _it8)
                    return _it8.IsAuthors;
                else if (null != _it6)
                    return _it6.IsAuthors;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _it8)
                    _it8.IsAuthors = value;
                else if (null != _it6)
                    _it6.IsAuthors = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public bool IsNames
        {
            get
            {
                if (null != _it8)
                    return _it8.IsNames;
                else if (null != _it6)
                    return _it6.IsNames;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _it8)
                    _it8.IsNames = value;
                else if (null != _it6)
                    _it6.IsNames = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        internal bool IsReaders
        {
            get
            {
                if (null != _it8)
                    return _it8.IsReaders;
                else if (null != _it6)
                    return _it6.IsReaders;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _it8)
                    _it8.IsReaders = value;
                else if (null != _it6)
                    _it6.IsReaders = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        public bool IsSummary
        {
            get
            {
                if (null != _it8)
                    return _it8.IsSummary;
                else if (null != _it6)
                    return _it6.IsSummary;
                else
                    throw new System.ArgumentNullException();
            }
            set
            {
                if (null != _it8)
                    _it8.IsSummary = value;
                else if (null != _it6)
                    _it6.IsSummary = value;
                else
                    throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// The root MIME entity of a MIME_PART item; null for other items.
        /// </summary>
        public NotesMimeEntity GetMimeEntity()
        {
            // A null from the interop is returned as null rather than wrapped, so callers must
            // check before walking children. A non-null result is a new wrapper that disposing
            // this item does not release.
            if (null != _it8)
            {
                Domino8.NotesMIMEEntity me = _it8.GetMIMEEntity();
                return null == me ? null : new NotesMimeEntity(me);
            }
            else if (null != _it6)
            {
                Domino6.NotesMIMEEntity me = _it6.GetMIMEEntity();
                return null == me ? null : new NotesMimeEntity(me);
            }
            else
                throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Releases whichever interop object is set and clears both fields, so a second call does
        /// nothing and any later member access throws ArgumentNullException.
        /// </summary>
        public void Dispose()
        {
            if (null != _it8)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_it8)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_it8);
            _it8 = null;
            if (null != _it6)
                if (System.Runtime.InteropServices.Marshal.IsComObject(_it6)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_it6);
            _it6 = null;
        }
    }
}
