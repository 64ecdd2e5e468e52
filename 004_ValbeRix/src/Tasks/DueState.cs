namespace ValbeRix.Tasks
{
    /// <summary>
    /// Values of the DueState item of a Notes to-do: not started yet, in progress, overdue, or
    /// completed ("9", as LotusTaskOther reads it).
    /// </summary>
    internal enum DueState
    {
        WillHappen = 0,
        Happening = 1,
        Happened = 2,
        Completed = 9,
    }
}
