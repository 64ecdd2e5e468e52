namespace AldeMex
{
    /// <summary>Receives the log events FireEventAppender passes on.</summary>
    public delegate void MessageLoggedEventHandler(object sender, MessageLoggedEventArgs e);
}
