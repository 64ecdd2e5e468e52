using System;

namespace ValbeRix
{
    /// <summary>
    /// Settings only the WinForms program uses: the update server's address and the outcome of
    /// the last synchronisation shown in the main window.
    /// </summary>
    public partial class Settings
    {
        /// <summary>Address of the update information (version.xml) read by the update check.</summary>
        public string UpdateUrl { get; set; } = "http://updates.example/version.xml";

        /// <summary>End of the last synchronisation started from the main window; MinValue: none yet.</summary>
        public DateTime LastSyncTime { get; set; } = DateTime.MinValue;

        /// <summary>Status text of the last synchronisation started from the main window.</summary>
        public string LastSyncStatus { get; set; } = "";
    }
}
