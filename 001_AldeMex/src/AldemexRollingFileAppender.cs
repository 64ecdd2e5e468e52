/*
 * Puts the log4net rolling log file under Settings.GetDataFolder() by combining that folder with
 * every file name assigned.
 */
using System.IO;
using ValbeRix;

namespace AldeMex
{
    internal class AldemexRollingFileAppender : log4net.Appender.RollingFileAppender
    {
        public override string File
        {
            get
            {
                return base.File;
            }
            set
            {
                base.File = Path.Combine(Settings.GetDataFolder(), value);
            }
        }
    }
}
