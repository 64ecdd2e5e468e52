namespace ValbeRix
{
    /// <summary>
    /// Counters of one synchronisation run of one part.
    /// </summary>
    public class ProgressInfo
    {
        public int GoogleNew { get; set; }
        public int GoogleDel { get; set; }
        public int UpdatedToGoogle { get; set; }
        public int LotusNew { get; set; }
        public int LotusDel { get; set; }
        public int UpdatedToLotus { get; set; }

        public string GetSummary()
        {
            return string.Format("Google: {0} new, {1} updated, {2} deleted; Notes: {3} new, {4} updated, {5} deleted",
                GoogleNew, UpdatedToGoogle, GoogleDel, LotusNew, UpdatedToLotus, LotusDel);
        }
    }

    /// <summary>
    /// Progress callback; the calendar passes only its own counters, the other parts pass theirs
    /// in their own position.
    /// </summary>
    public delegate void UpdateStatusFunc(OperationType type, float progress, ProgressInfo infoCalendar,
        ProgressInfo infoContacts = null, ProgressInfo infoTasks = null, ProgressInfo infoNotebook = null);

    /// <summary>
    /// A window that runs work on other threads and can abort them.
    /// </summary>
    public interface IThreadHelper
    {
        void AppendCurrentThread(System.Threading.Thread thread);
        void RemoveCurrentThread(System.Threading.Thread thread);
        void AbortCurrentThreads();
    }
}
