using System;
using ValbeRix.Domino;

namespace ValbeRix
{
    /// <summary>
    /// Reads the whole text of an item (the contacts index kept in a rich text item): the
    /// unformatted text of a rich text item, else the item's text. The item stays the caller's.
    /// </summary>
    internal class ItemReader : IDisposable
    {
        private NotesItem _item;

        public ItemReader(NotesItem item)
        {
            if (null == item)
                throw new ArgumentNullException("item");
            _item = item;
        }

        /// <summary>
        /// The item's text.
        /// </summary>
        public string ReadText()
        {
            if (null == _item)
                throw new ObjectDisposedException("ItemReader");
            if (_item.Type == IT_TYPE.RICHTEXT)
                return new NotesRichTextItem(_item).GetUnformattedText();
            return _item.Text;
        }

        public void Dispose()
        {
            _item = null;
        }
    }
}
