namespace ValbeRix.Notebook
{
    /// <summary>
    /// The title of a notebook entry (Notes Subject, Drive file title).
    /// </summary>
    internal class BaseNbEntryTitle : BaseVisitableNbEntries
    {
        protected string _title;

        public BaseNbEntryTitle(BaseVisitableNbEntries parent)
            : base(parent)
        {
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        internal override void Accept(BaseVisitorNbEntries visitor)
        {
            visitor.Visit(this);
        }
    }
}
