using System;

namespace AldeMex.Utils
{
    /// <summary>Where the autostart shortcut (a .url file) of the program goes.</summary>
    public static class AutoStartByShortcut
    {
        /// <summary>
        /// The user's Startup folder; empty when the system has none (then no shortcut is made).
        /// </summary>
        public static string GetStartupPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Startup);
        }
    }
}
