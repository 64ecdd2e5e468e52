using System.Collections.Generic;
using System.Drawing;

namespace ValbeRix.Notebook
{
    /// <summary>
    /// The body of a notebook entry: its text, the MIME type of that text ("text/html",
    /// "text/plain" or "application/rtf") and the images it refers to by id. ContentPrev keeps the
    /// body the entry had before an update wrote a new one.
    /// </summary>
    internal class BaseNbEntryContent : BaseVisitableNbEntries
    {
        protected string _content;
        protected string _contentType;
        protected Dictionary<string, Image> _images = new Dictionary<string, Image>();
        private string _contentPrev;

        public BaseNbEntryContent(BaseVisitableNbEntries parent)
            : base(parent)
        {
        }

        public string Content
        {
            get { return _content; }
            set { _content = value; }
        }

        public string ContentPrev
        {
            get { return _contentPrev; }
            set { _contentPrev = value; }
        }

        public string ContentType
        {
            get { return _contentType; }
            set { _contentType = value; }
        }

        public Dictionary<string, Image> Images
        {
            get { return _images; }
            set { _images = value; }
        }

        internal override void Accept(BaseVisitorNbEntries visitor)
        {
            visitor.Visit(this);
        }
    }
}
