/*
 * Rolling log4net file appender that places whatever relative file name the configuration assigns
 * under the folder from Settings.GetDataFolder.
 */
using System.IO;
using ValbeRix;
using log4net.Appender;

namespace AldeMexCmd
{
    class AldemexRollingFileAppender : RollingFileAppender
    {
        public override string File
        {
            set
            {
                base.File = Path.Combine(Settings.GetDataFolder(), value);
            }
            get
            {
                return base.File;
            }
        }
    }
}
