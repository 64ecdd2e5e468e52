using System;
using System.Collections.Generic;
using System.Threading;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;
using ValbeRix;
using System.Diagnostics;
using log4net.Appender;
using log4net.Core;

namespace AldeMex
{
    /// <summary>
    /// Entry point: enforces one copy per user and version agreement with ValbeRix.
    /// </summary>
    static class Program
    {
        // Win APIs
        [DllImport( "user32" )]
        static extern IntPtr SetForegroundWindow( IntPtr hwnd );
        [DllImport( "user32" )]
        static extern IntPtr ShowWindow( IntPtr hwnd, int nCmdShow );

        /// <summary>
        /// Главная процедура
        /// </summary>
        /// <param name="args">"hide" свернуть в трей при старте</param>
        [STAThread]
        static void Main( string[] args )
        {
            try
            {
                // A version mismatch stops the program before logging or the mutex is set up.
                if( !IsAssemblyVersionValid() )
                {
                    MessageBox.Show( Lang.F1_Main_MsgVersionsAreNotTheSame, 
                        Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Stop );
                    return;
                }

                ILog log = LogManager.GetLogger(typeof(Program));
                // Stays null if creating the mutex throws, so the finally block checks for null
                // before closing it.
                Mutex mutex = null;
                try
                {
                    // Returning here still runs the finally block, which releases this process's
                    // handle to the mutex.
                    if( FindAnotherInstance( args, out mutex ) )
                        return;
                    // The match is exact and case-sensitive, so only the literal "/hide" starts
                    // the program hidden.
                    bool startHided = new List<String>( args ).Contains( "/hide" );
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault( false );
                    MainForm main = new MainForm( startHided );
                    // The form can mark itself as exiting while it is being constructed; in that
                    // case no message loop starts.
                    if( !main.IsExit )
                        try
                        {
                            Application.Run( main );
                        }
                        catch( InvalidOperationException ) //excetion may ocurred after reinstallation
                        {
                            // If Run throws InvalidOperationException, the same form is shown
                            // modally so the user still gets a window.
                            main.ShowDialog();
                        }
                }
                catch( SettingsNotSavedException )
                {
                    // пользователю уже сообщили
                }
                catch( Exception ex )
                {
                    // Any other startup failure is shown to the user with the full exception text.
                    MessageBox.Show( String.Format( "Unhandled exception: {0}", ex ), 
                        Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Stop );
                }
                finally
                {
                    if( mutex != null )
                        mutex.Close();
                }
            }
            catch( Exception )
            {
            }
        }

        /// <summary>
        /// Check main project and ValbeRix version compatibility
        /// </summary>
        /// <returns>true - versions are OK and equal</returns>
        private static bool IsAssemblyVersionValid()
        {
            // If the versions cannot be read, the check counts as passed rather than stopping the
            // program.
            try
            {
                System.Version version = Assembly.GetExecutingAssembly().GetName().Version;
                System.Version libVersion = Assembly.GetAssembly( typeof( ValbeRix.AldeMexMain ) ).GetName().Version;

                // All four parts of the version (major, minor, build, revision) must match
                // exactly.
                if( version.CompareTo( libVersion ) != 0 )
                    return false;
            }
            catch( Exception )
            {
            }

            return true;
        }

        /// <summary>
        /// Looks for an already running instance and brings it to the front.
        /// </summary>
        /// <param name="mutex"></param>
        /// <returns></returns>
        private static bool FindAnotherInstance( string[] args, out Mutex mutex )
        {
            bool wasCreatedNew;
            string mutexId = Settings.GetMutexId();

            // wasCreatedNew is false when another process already holds a mutex with the same id
            // from Settings.GetMutexId.
            mutex = new Mutex( false, mutexId, out wasCreatedNew );

            string[] processParentNames = { "AldeMex", "AldeMexCmd" };

            // Every running AldeMex or AldeMexCmd process other than this one is handled, not just
            // the first one found.
            if( !wasCreatedNew )
            {
                // Ищем запущенный процесс, чтобы забрать из него сообщение для передачи в текущий
                bool processExists = false;
                bool consoleInstanceFound = false;
                foreach( String processName in processParentNames )
                {
                    Process[] founds = Process.GetProcessesByName( processName );
                    Process thisProc = Process.GetCurrentProcess(); // чтобы не совпасть с текущим процессом

                    foreach( Process found in founds )
                    {
                        if( found.Id != thisProc.Id )
                        {
                            IntPtr handle = found.MainWindowHandle;
                            Process proc = found;

                            // Если окна нет, то ждём 
                            if( handle == IntPtr.Zero )
                            {
                                // Waits up to 2 seconds for the other copy to signal
                                // "RestoreAldeMex", then reads the process again to get a fresh
                                // window handle.
                                EventWaitHandle waitForRestore = new EventWaitHandle( false, EventResetMode.AutoReset, "RestoreAldeMex" );
                                try
                                {
                                    waitForRestore.WaitOne( 2000, false );
                                }
                                catch( Exception )
                                {
                                }
                                // Перечитываем процесс
                                try
                                {
                                    proc = Process.GetProcessById( found.Id );
                                    handle = proc.MainWindowHandle;
                                }
                                catch
                                {
                                    // Процесс может за время ожидания исчезнуть
                                }
                            }

                            // The "exit" argument is compared exactly and only as the first
                            // argument; it closes the other copy instead of showing it.
                            if( args.Length > 0 && args[ 0 ] == "exit" )
                                proc.CloseMainWindow();
                            else if( processName == processParentNames[ 0 ] )
                            {
                                // handle holds the window handle read again from proc after the
                                // wait, when that was needed.
                                ShowWindow( handle, 9 ); // SW_RESTORE 
                                SetForegroundWindow( handle );
                            }
                            else
                                // processName == processParentNames[ 1 ] Console processes can't be restored
                                consoleInstanceFound = true;
                            processExists = true;
                        }
                    }
                }
                // Only an AldeMexCmd copy triggers this warning, because a console window cannot
                // be brought to the front.
                if( consoleInstanceFound )
                {
                    MessageBox.Show( Lang.Log_ProgAnothInstRunning,
                        Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                }
                // If the mutex exists but no matching process is found, startup continues
                // normally.
                if( processExists )
                {
                    return true;
                }
            }

            return false;
        }
    }
}
