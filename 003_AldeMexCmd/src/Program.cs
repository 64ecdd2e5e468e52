/*
 * Command-line entry point that runs one synchronization pass and reports its outcome on the
 * console. Main loads settings, applies the UI culture and hands the arguments to Synchronize.
 * Synchronize checks that this assembly and the one holding AldeMexMain share a version,
 * configures log4net, turns the arguments into a SyncType, and uses a named mutex plus a process
 * scan to stop if another instance runs. SyncOnce then calls AldeMexMain.Process and maps each
 * failure type to console and log messages, clearing stored secrets where one was rejected. It
 * then saves settings and replaces the shared AldeMexMain. Usage is printed only when Synchronize
 * returns false.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using ValbeRix;
using log4net;
using log4net.Appender;

namespace AldeMexCmd
{
    class Program
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Program));
        /// <summary>
        /// Shared engine instance; SyncOnce frees it and replaces it with a fresh one after every
        /// pass, so results must be read inside the try block before that finally runs.
        /// </summary>
        private static AldeMexMain _aldeMex = new AldeMexMain();
        private static Settings _settings;

        static void Main(string[] args)
        {
            // Load settings
            _settings = new Settings(true);
            // The engine works on the same Settings object that SyncOnce later changes and saves.
            _aldeMex.Settings = _settings; // global settings
            
            // set culture
            var culture = string.IsNullOrEmpty(_settings.Language)?
                "en-US":
                _settings.Language;
            // The culture falls back to en-US when no language is stored, and the UI culture is
            // set only when it differs from the current one.
            if (Thread.CurrentThread.CurrentUICulture.Name != culture)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            }

            // False from Synchronize means the arguments asked for help or held an unknown switch;
            // every other outcome, errors included, has already written its own message.
            if (!Synchronize(args))
            {
                PrintUsage();
            }
        }

        /// <summary>
        /// Returns true whenever it handled the run itself, even on a version mismatch, a running
        /// instance or an exception, so only argument problems lead to usage.
        /// </summary>
        static bool Synchronize(string[] args)
        {
            // if main aldemex service is unaccessible by any reason
            // or has a different version -- exit
            if (!IsAssemblyVersionValid())
            {
                Console.Error.WriteLine(Lang.F1_Main_MsgVersionsAreNotTheSame);
                return true;
            }

            // Logging is configured only after the version check passes, so a mismatch is reported
            // on standard error alone.
            log4net.Config.XmlConfigurator.Configure();

            // prepare synchronization
            Mutex mutex = null;
            // The mutex is declared outside the try so the finally block can close it on every
            // exit path, including the early returns.
            try
            {
                // Arguments are parsed before the instance check, so help or a bad switch returns
                // before any mutex is created.
                var syncType = GetSyncType(args);
                if(syncType == null)
                    return false;

                // check if program already runs
                if (FindAnotherInstance(args, out mutex))
                    return true;

                SyncOnce(syncType);
            }
            catch (Exception x)
            {
                // Any exception from parsing, the instance check or SyncOnce is written to
                // standard error, and the method still returns true.
                Console.Error.WriteLine(string.Format(Lang.Log_ProgUnhandExcept, x));
            }
            finally
            {
                if (mutex != null)
                    mutex.Close();
            }
            return true;
        }

        // check if main aldemex service is unaccessible by any reason
        static bool IsAssemblyVersionValid()
        {
            // If reading either version throws, the exception is swallowed and the check passes.
            try
            {
                System.Version aldemex = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                System.Version valberix = System.Reflection.Assembly.GetAssembly(typeof(AldeMexMain)).GetName().Version;
                if (aldemex.CompareTo(valberix) != 0)
                    return false;
            }
            catch (Exception)
            {}
            return true;
        }

        /// <summary>
        /// Returns true when the named mutex already existed and at least one other process named
        /// AldeMex or AldeMexCmd is found; an existing mutex with no such process counts as a first
        /// instance. The mutex goes back through the out parameter so the caller can close it after
        /// syncing.
        /// </summary>
        static bool FindAnotherInstance(string[] args, out Mutex mutex)
        {
            // check if an aldemex instance is already running
            bool createdNew;
            var mutexId = Settings.GetMutexId();
            // With initiallyOwned false the mutex never blocks; createdNew only tells whether it
            // existed before.
            mutex = new Mutex(false, mutexId, out createdNew);

            var names = new[]
                {
                    "AldeMex",
                    "AldeMexCmd",
                };

            // if the mutex already exists we check in a non blocking way
            // for User Interface instance
            if (!createdNew)
            {
                bool doesExist = false;
                bool isUi = false, isNonUi = false;

                foreach (var name in names)
                {
                    // get all the processes with a specific name
                    Process[] procs = Process.GetProcessesByName(name);
                    var me = Process.GetCurrentProcess();
                    foreach (Process pr in procs)
                    {
                        // check to see that we are not checking our process
                        if (pr.Id == me.Id)
                            continue;

                        // A process without a main window handle gets up to two seconds (2000 ms)
                        // on the named auto-reset event before being fetched again by id; a
                        // timeout or failed lookup keeps the original Process object.
                        IntPtr hWnd = pr.MainWindowHandle;
                        // get the real instance.  
                        Process runningInstance = pr;
                        // if it is iconic, it is in the tray, so wait on the tray event
                        if (hWnd == IntPtr.Zero) {
                            EventWaitHandle another_window_event = new EventWaitHandle(false, EventResetMode.AutoReset, "RestoreAldeMex");
                            try {
                                another_window_event.WaitOne(2000, false);
                            } catch (Exception) {
                            }
                            try {
                                runningInstance = Process.GetProcessById(pr.Id);
                            } catch {}
                        }

                        // if we have an argument like "exit" (maybe in the future other commands)
                        if (args.Length > 0 && args[0] == "exit")
                        {
                            // With "exit" as the first argument each other instance is asked to
                            // close its main window and is not counted as UI or non-UI, yet it
                            // still makes the method return true.
                            runningInstance.CloseMainWindow();
                        }
                        else
                        {
                            // The first name marks a UI instance and the second a command-line
                            // one; when both are found the UI message wins.
                            if(name == names[0])
                                isUi = true;
                            else
                                isNonUi = true;
                        }
                        doesExist = true;
                    }
                }

                if(isUi)
                    Console.Error.WriteLine(Lang.Log_ProgAnothUiInstRunning);
                else if (isNonUi)
                    Console.Error.WriteLine(Lang.Log_ProgAnothNonUiInstRunning);

                if (doesExist)
                    return true;
            }

            // we are first instance
            return false;
        }

        /// <summary>
        /// Runs one pass of AldeMexMain.Process for the chosen types and prints either the result
        /// summary or the text for the returned status. Each known exception type gets its own
        /// message, and several blank a stored key or password in settings before the finally block
        /// saves them.
        /// </summary>
        private static void SyncOnce(SyncType syncType)
        {
            Console.WriteLine(Lang.Log_ProgSyncStarted);
            try
            {
                // ReSharper disable AccessToModifiedClosure
                var processResult = _aldeMex.Process(null, syncType, true, false);
            // ReSharper restore AccessToModifiedClosure
                if (processResult == AldeMexMain.Status.Ok)
                {
                    ShowSyncResult(syncType);
                }
                else
                {
                    Console.Error.WriteLine(_aldeMex.GetTextBySyncResult(processResult));
                }
            }
            catch (ActivationException)
            {
                // The blanked license key is persisted by the Save call in finally.
                _settings.LicenseKey = "";
                Console.Error.WriteLine(Lang.F1_Main_Stat_ActBadLicense);
                _log.ErrorFormat(Lang.F1_Main_Msg_CantProcess, Lang.F1_Main_Msg_ActBadLicenseDetailed);
            }
            catch (TrialException)
            {
                Console.Error.WriteLine(Lang.F1_Main_Msg_TrialExpired);
                _log.ErrorFormat(Lang.F1_Main_Msg_CantProcess, Lang.F1_Main_Msg_TrialExpired);
            }
            catch (CancelException x)
            {
                Console.Error.WriteLine(x.Message);
                _log.Info(x.Message);
            }
            catch (COMException x)
            {
                // Only a COM error with this code whose message contains "passw" in any case
                // clears the saved Lotus session password, and it is printed but not logged; other
                // COM errors are logged, with the full exception at debug level.
                if (x.ErrorCode == -2147217504 && x.Message.ToLower().Contains("passw"))
                {
                    _settings.SessionLotusPassword = "";
                    Console.Error.WriteLine(x.Message);
                }
                else
                {
                    Console.Error.WriteLine(x.Message);
                    _log.ErrorFormat(Lang.F1_Main_Msg_CantProcess, x.Message);
                    _log.Debug(x.ToString());
                }
            }
            catch (InvalidCredentialsException x)
            {
                // The stored Google session password is cleared and later saved; the message is
                // printed but not logged.
                _settings.SessionGooglePassword = "";
                Console.Error.WriteLine(x.Message);
            }
            catch (NoNetworkException x)
            {
                Console.Error.WriteLine(x.Message);
                _log.ErrorFormat(Lang.F1_Main_Msg_CantProcess, x.Message);
            }
            catch (NotesDatabaseException x)
            {
                Console.Error.WriteLine(x.Message);
                _log.ErrorFormat(Lang.F1_Main_Msg_CantProcess, x.Message);
            }
            catch (IndexLockedException)
            {
                Console.Error.WriteLine(Lang.F1_Main_Msg_IndexIsLocked);
                _log.ErrorFormat(Lang.F1_Main_Msg_IndexIsLocked);
            }
            catch (ProxyAuthException x)
            {
                // The stored proxy error text comes from the inner exception; without one, an
                // existing stored text is kept and "bad proxy" is used only if none was stored,
                // while the log line shows "-" instead.
                if (x.InnerException != null)
                    _settings.ProxyMisconfig = x.InnerException.Message;
                else
                {
                    if(string.IsNullOrEmpty(_settings.ProxyMisconfig))
                        _settings.ProxyMisconfig = "bad proxy";
                }
                Console.Error.WriteLine(string.Format(Lang.F1_Main_Stat_ProxyAuthError,
                    _settings.ProxyMisconfig));
                _log.ErrorFormat(string.Format(Lang.F1_Main_Stat_ProxyAuthError,
                    x.InnerException==null? "-": x.InnerException.Message));

                _log.Debug(x.ToString());
            }
            catch (Exception x)
            {
                Console.Error.WriteLine(x.Message);
                _log.ErrorFormat(Lang.F1_Main_Msg_CantProcess, x.Message);
                _log.Debug(x.ToString());
            }
            finally
            {
                // Settings are saved on every path so cleared passwords or keys persist, then the
                // engine is freed and replaced so a later pass starts from a new instance.
                _settings.Save();
                _aldeMex.Free();
                _aldeMex = new AldeMexMain();
            }
        }

        /// <summary>
        /// Builds the set by OR-ing one flag per recognized switch, case-insensitively; /help or
        /// any other argument stops parsing and returns null, which leads to usage. E.g. "/Events
        /// /tasks" gives Events|Tasks.
        /// </summary>
        private static SyncType GetSyncType(string[] args)
        {
            var syncTypes = SyncType.Types.Disable;
            foreach (var arg in args)
            {
                switch (arg.ToLower())
                {
                    case "/events":
                        syncTypes |= SyncType.Types.Events;
                        break;
                    case "/contacts":
                        syncTypes |= SyncType.Types.Contacts;
                        break;
                    case "/tasks":
                        syncTypes |= SyncType.Types.Tasks;
                        break;
                    case "/notebook":
                        syncTypes |= SyncType.Types.Notebook;
                        break;
                    case "/help":
                        return null;
                    default:
                        Console.Error.WriteLine(string.Format(Lang.Log_ProgUnexArgument, arg));
                        return null;
                }
            }
            // When no switch added a flag, such as with no arguments, the set is still at or below
            // Disable and Everything is added.
            if(syncTypes <= SyncType.Types.Disable)
                syncTypes |= SyncType.Types.Everything;
            var syncType = new SyncType();
            syncType.SetType(syncTypes, false);
            return syncType;
        }

        static void PrintUsage()
        {
            Console.WriteLine("");
            Console.WriteLine(Lang.Log_ProgUsageArgs);
            Console.WriteLine("");
            Console.WriteLine(Lang.Log_ProgUsageExamples);
        }

        static void ShowSyncResult(SyncType syncType)
        {
            // if synchronization has no error - check if there is something
            // to show to the user
            if (_aldeMex == null)
                return;

            // The result text is fetched before the completion line is printed, and it is shown
            // only when non-empty.
            var result = _aldeMex.GetSyncResultText(syncType, false);

            Console.WriteLine(Lang.Log_ProgSyncCompleted);
            if (!string.IsNullOrEmpty(result))
            {
                Console.WriteLine(result);
            }
        }

    }
}
