/*
 * Entry point that loads the log4net settings from the application configuration, turns on visual
 * styles and runs MainForm on a single-threaded apartment thread.
 */
using System;
using System.Windows.Forms;
using log4net;
using log4net.Config;

namespace ContactsRestorer
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            XmlConfigurator.Configure();
            ILog log = LogManager.GetLogger(typeof (Program));
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
