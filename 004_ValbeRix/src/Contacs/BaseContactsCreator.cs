namespace ValbeRix.Contacs
{
    /// <summary>
    /// Base for visitors that create contacts. IsNewDoc starts as true.
    /// </summary>
    internal class BaseContactsCreator : BaseVisitorContacts
    {
        protected bool _isNewDoc = true;
        /// <summary>
        /// Новый документ-лицензия, или его нужно обновлять
        /// </summary>
        protected bool IsNewDoc
        {
            get { return _isNewDoc; }
            set { _isNewDoc = value; }
        }
    }
}
