using System.Collections.Generic;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Persons.
    /// </summary>
    class BaseContactPersons : BaseVisitableContacts
    {
        /// <summary>
        /// Manager
        /// </summary>
        protected List<string> _manager = new List<string>();

        /// <summary>
        /// Assistant
        /// </summary>
        protected List<string> _assistant = new List<string>();

        /// <summary>
        /// Spouse
        /// </summary>
        protected string _spouse;

        /// <summary>
        /// Children
        /// </summary>
        protected List<string> _children = new List<string>();

        /// <summary>
        /// Others
        /// </summary>
        protected List<string> _others = new List<string>();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="parent"></param>
        public BaseContactPersons(BaseContact parent)
        {
            // Keeps the owning contact so a visitor reaching this part can get back to the whole
            // record.
            _parent = parent;
        }

        /// <summary>
        /// Manager
        /// </summary>
        public List<string> Manager { get => _manager; set => _manager = value; }

        /// <summary>
        /// Assistant
        /// </summary>
        public List<string> Assistant { get => _assistant; set => _assistant = value; }

        /// <summary>
        /// Spouse
        /// </summary>
        public string Spouse { get => _spouse; set => _spouse = value; }

        /// <summary>
        /// Children
        /// </summary>
        public List<string> Children { get => _children; set => _children = value; }

        /// <summary>
        /// Others
        /// </summary>
        public List<string> Others { get => _others; set => _others = value; }

        /// <summary>
        /// Double dispatch: the visitor's overload for BaseContactPersons is picked here, so a
        /// subclass that does not override still reaches the same Visit.
        /// </summary>
        internal override void Accept(BaseVisitorContacts visitor)
        {
            visitor.Visit(this);
        }
    }
}
