/*
 * Visitor with one empty virtual Visit per entry part type, so derived visitors override only the
 * parts they handle.
 */
namespace ValbeRix.Notebook
{
    internal class BaseVisitorNbEntries
    {
        public virtual void Visit(BaseNbEntry acceptor)
        {
        }
        public virtual void Visit(BaseNbEntryTitle acceptor)
        {
        }
        public virtual void Visit(BaseNbEntryContent acceptor)
        {
        }
        public virtual void Visit(BaseNbEntryFolders acceptor)
        {
        }
    }
}
