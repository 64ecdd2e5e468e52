/*
 * Adds rich-text operations to a NotesItem. Each method casts the base class's Domino8 or Domino6
 * item to that version's rich-text interface and forwards the call. Domino8 is preferred, and
 * ArgumentNullException is thrown when neither item is set.
 */
using System;
using log4net;
namespace ValbeRix.Domino
{
    internal class NotesRichTextItem : NotesItem
    {
        /// <summary>
        /// Builds on an existing NotesItem through the base constructor; the item underneath must
        /// be rich text for the casts below to succeed.
        /// </summary>
        public NotesRichTextItem(NotesItem it)
            : base(it)
        { }
        internal string GetUnformattedText()
        {
            if (null != _it8)
                return ((Domino8.NotesRichTextItem)_it8).GetUnformattedText();
            else if (null != _it6)
                return ((Domino6.NotesRichTextItem)_it6).GetUnformattedText();
            else
                throw new ArgumentNullException();
        }

        internal void AppendText(string buff)
        {
            if (null != _it8)
                ((Domino8.NotesRichTextItem)_it8).AppendText(buff);
            else if (null != _it6)
                ((Domino6.NotesRichTextItem)_it6).AppendText(buff);
            else
                throw new ArgumentNullException();
        }

        /// <summary>
        /// count is how many line breaks to add; newParagraph asks for a paragraph break instead of
        /// a plain line break.
        /// </summary>
        internal void AddNewLine(int count, bool newParagraph)
        {
            if (null != _it8)
                ((Domino8.NotesRichTextItem)_it8).AddNewLine(count, newParagraph);
            else if (null != _it6)
                ((Domino6.NotesRichTextItem)_it6).AddNewLine(count, newParagraph);
            else
                throw new ArgumentNullException();
        }

        internal void Compact()
        {
            if (null != _it8)
                ((Domino8.NotesRichTextItem)_it8).Compact();
            else if (null != _it6)
                ((Domino6.NotesRichTextItem)_it6).Compact();
            else
                throw new ArgumentNullException();
        }

        /// <summary>
        /// isAttach picks EMBED_ATTACHMENT when true and EMBED_OBJECT when false; the result comes
        /// back in a new NotesEmbeddedObject wrapper.
        /// </summary>
        internal NotesEmbeddedObject EmbedObject(bool isAttach, string className, string fileName, string dispName)
        {
            if (null != _it8)
            {
                return new NotesEmbeddedObject(((Domino8.NotesRichTextItem)_it8).EmbedObject(isAttach ? Domino8.EMBED_TYPE.EMBED_ATTACHMENT : Domino8.EMBED_TYPE.EMBED_OBJECT, className, fileName, dispName));
            }
            else if (null != _it6)
            {
                return new NotesEmbeddedObject(((Domino6.NotesRichTextItem)_it6).EmbedObject(isAttach ? Domino6.EMBED_TYPE.EMBED_ATTACHMENT : Domino6.EMBED_TYPE.EMBED_OBJECT, className, fileName, dispName));
            }
            else
                throw new ArgumentNullException();
        }

        /// <summary>
        /// Shortcut for attaching a file with an empty class name. For example,
        /// EmbedObject("a.txt", "a.txt") becomes EmbedObject(true, "", "a.txt", "a.txt").
        /// </summary>
        internal NotesEmbeddedObject EmbedObject(string fileName, string dispName)
        {
            return EmbedObject(true, "", fileName, dispName);
        }

        /// <summary>
        /// Returns the raw value from the interop library, not wrapped in NotesEmbeddedObject like
        /// EmbedObject's result.
        /// </summary>
        internal object EmbeddedObjects
        {
            get
            {
                if (null != _it8)
                    return ((Domino8.NotesRichTextItem)_it8).EmbeddedObjects;
                else if (null != _it6)
                    return ((Domino6.NotesRichTextItem)_it6).EmbeddedObjects;
                else
                    throw new ArgumentNullException();
            }
        }

        internal void Update()
        {
            if (null != _it8)
                ((Domino8.NotesRichTextItem)_it8).Update();
            else if (null != _it6)
                ((Domino6.NotesRichTextItem)_it6).Update();
            else
                throw new ArgumentNullException();
        }
    }
}
