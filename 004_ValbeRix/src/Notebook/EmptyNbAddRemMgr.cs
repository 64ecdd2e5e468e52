/*
 * Add/remove manager whose Add and Remove ignore the entry, so no notebook entries get added or
 * removed.
 */
namespace ValbeRix.Notebook
{
    internal class EmptyNbAddRemMgr : BaseNbAddRemMgr 
    {
        public EmptyNbAddRemMgr(NotebookIndex index, Settings settings)
            : base(index, settings) { }

        public override void Add(BaseNbEntry doc) { }
        public override void Remove(BaseNbEntry doc) { }
    }
}
