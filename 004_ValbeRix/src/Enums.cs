namespace ValbeRix
{
    /// <summary>
    /// Step reported to the progress callback.
    /// </summary>
    public enum OperationType
    {
        CalPreparing,
        CalGetLotusDocs,
        CalGetGoogleDocs,
        CalSync,
        CalRemoveDeleted,
        ContSyncContacts,
        SyncTasks,
        NotebookSync,
    }

    /// <summary>
    /// Side a document or a sync time belongs to.
    /// </summary>
    public enum DocType
    {
        NotSet,
        Lotus,
        Google,
    }

    /// <summary>
    /// What happens to the Notes entries of a Google calendar or task list that was removed.
    /// </summary>
    public enum ActionWhenGoogleCalRemoved
    {
        DoNothing,
        MoveToOtherCalendar,
        Remove,
    }

    /// <summary>
    /// Which Notes database holds the contacts (or the notebook).
    /// </summary>
    public enum AddrBookType
    {
        MailDatabase,
        LocalMainAddressBook,
        ManualDatabase,
    }

    /// <summary>
    /// How the first contacts synchronisation joins the two sides.
    /// </summary>
    public enum ContactsFirstTimeMode
    {
        Merge,
        GoogleOverwrites,
        LotusOverwrites,
    }

    /// <summary>
    /// Privacy given to documents created in Notes.
    /// </summary>
    public enum LotusPrivPrivateType
    {
        Default,
        Dont,
        Private,
        Public,
    }
}
