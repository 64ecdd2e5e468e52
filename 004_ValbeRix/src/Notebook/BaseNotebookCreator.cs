/*
 * Visitor base holding a protected IsNewDoc flag, which is true until a derived class changes it.
 */
namespace ValbeRix.Notebook
{
    internal class BaseNotebookCreator : BaseVisitorNbEntries
    {
        protected bool IsNewDoc
        {
            get { return _isNewDoc; }
            set { _isNewDoc = value; }
        }

        protected bool _isNewDoc = true;
    }
}
