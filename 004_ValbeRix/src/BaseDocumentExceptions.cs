/*
 * Holds a replaceable list of exception documents under a parent visitable node, whose reference
 * is stored in the inherited _parent field.
 */
using System.Collections.Generic;
using ValbeRix.Calendar.Google.Grouping;
using ValbeRix.Calendar.Domino.Grouping;
namespace ValbeRix
{
    internal class BaseDocumentExceptions : BaseVisitable
    {
        protected List<BaseDocument> _exceptions = new List<BaseDocument>();

        public List<BaseDocument> Exceptions
        {
            get { return _exceptions; }
            set { _exceptions = value; }
        }

        public BaseDocumentExceptions(BaseVisitable parent) {_parent = parent;}

        public virtual void Clear()
        {
            _exceptions.Clear();
        }
    }
}
