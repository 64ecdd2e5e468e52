using System;

namespace ValbeRix.Notebook
{
    /// <summary>
    /// One notebook entry of either side (a Notes journal document or a Drive file) with its title,
    /// content and folders. The subclasses fill the fields; an entry is editable unless a subclass
    /// finds otherwise.
    /// </summary>
    internal abstract class BaseNbEntry : BaseVisitableNbEntries
    {
        protected DocType _docType = DocType.NotSet;
        protected string _id;
        protected string _unid;
        protected DateTime _createdTime = DateTime.MinValue;
        protected DateTime _modifiedTime = DateTime.MinValue;
        protected DateTime _editedTime = DateTime.MinValue;
        protected DateTime _lastSyncTime = DateTime.MinValue;
        protected BaseNbEntryTitle _title;
        protected BaseNbEntryContent _content;
        protected BaseNbEntryFolders _folders;
        protected bool _isDocumentEditable = true;

        protected BaseNbEntry()
            : base(null)
        {
        }

        public DocType DocType
        {
            get { return _docType; }
        }

        /// <summary>Drive file id (null for a Notes document never synced).</summary>
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>Notes UNID (null for a Drive file never synced).</summary>
        public string Unid
        {
            get { return _unid; }
            set { _unid = value; }
        }

        public DateTime CreatedTime
        {
            get { return _createdTime; }
        }

        public DateTime ModifiedTime
        {
            get { return _modifiedTime; }
            set { _modifiedTime = value; }
        }

        public DateTime EditedTime
        {
            get { return _editedTime; }
        }

        /// <summary>When this side was last written by a sync (MinValue when never).</summary>
        public DateTime LastSyncTime
        {
            get { return _lastSyncTime; }
        }

        public BaseNbEntryTitle Title
        {
            get { return _title; }
        }

        /// <summary>Null for a Drive file until its content is fetched.</summary>
        public BaseNbEntryContent Content
        {
            get { return _content; }
            set { _content = value; }
        }

        public BaseNbEntryFolders Folders
        {
            get { return _folders; }
        }

        public abstract void Remove();

        public abstract void Update();

        public abstract bool IsDocumentEditable { get; }

        /// <summary>
        /// Visits the entry, then the parts (title, content, folders) that are there. A Drive
        /// entry is visited as a whole too: the creator of a Notes document from it sets the form
        /// there, and the updater takes its id (LotusNbEntry visits itself once more: harmless).
        /// </summary>
        internal override void Accept(BaseVisitorNbEntries visitor)
        {
            visitor.Visit(this);
            if (_title != null) _title.Accept(visitor);
            if (_content != null) _content.Accept(visitor);
            if (_folders != null) _folders.Accept(visitor);
        }
    }
}
