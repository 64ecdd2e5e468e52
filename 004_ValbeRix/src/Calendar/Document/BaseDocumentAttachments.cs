/*
 * Base attachment node of the visitable document tree: it keeps its parent, passes a visitor to
 * itself, and compares equal to every other instance.
 */
using System;
using log4net;
using Google.Apis.Calendar.v3.Data;
using ValbeRix;

namespace ValbeRix.Calendar.Document {
    internal class BaseDocumentAttachments : BaseVisitable, IComparable<BaseDocumentAttachments> {

        public BaseDocumentAttachments(BaseVisitable parent) {
            _parent = parent;
        }

        internal override void Accept(BaseVisitor visitor) {
            visitor.Visit(this);
        }

        public int CompareTo(BaseDocumentAttachments other) {
            return 0;
        }

        /// <summary>
        /// Does nothing here; it is virtual so a subclass can override it.
        /// </summary>
        public virtual void Clear() {
        }
    }
}
