/*
 * Drives the WinForms program's forms in-process. Gui.Run runs each test body on an STA thread and
 * answers every message box with OK while keeping its text, so tests can check both the saved
 * settings and the messages shown. Controls and handlers are reached by their field and method
 * names through reflection, so renaming one in a form breaks these tests. The constructor gives
 * every test a fresh data home with a Notes id, a notes.ini and an empty address book, and saves
 * settings with the calendar off. The tests cover the settings form's and the auto-sync options'
 * save rules, the auto-sync time rule, the licence refusal, the wizard, running and stopping a
 * sync, the viewers and the update check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using log4net.Config;
using ValbeRix;
using ValbeRix.Domino;
using Xunit;

namespace AldeMex.Tests
{
    /// <summary>
    /// The WinForms program's jobs, driven in-process: the settings form's and the auto-sync
    /// options' save rules, the licence panel, the main window's run and stop and its timer rule.
    /// Needs a display (the README's test command runs under xvfb-run).
    /// </summary>
    public class GuiTests : IDisposable
    {
        private const string User = "CN=Jane Doe/O=Example";
        private const string Password = "Secret-1";
        private const string Account = "jane.doe@example.com";
        /// <summary>
        /// A second calendar id; the settings test checks that it becomes checked only once the
        /// form's save succeeds.
        /// </summary>
        private const string Team = "team@group.calendar.example";

        /// <summary>
        /// Fresh data home; its NotesData and GoogleData folders are reached through the
        /// environment variables, and RunConsole and the log checks use it directly.
        /// </summary>
        private readonly string _home;

        public GuiTests()
        {
            _home = TestData.NewDataHome();
            var notesData = Path.Combine(_home, "NotesData");
            Directory.CreateDirectory(notesData);
            File.WriteAllText(Path.Combine(notesData, "user.id"), User + "\n" + Password + "\n");
            // notes.ini names the key file and the mail file; the wizard test expects that mail
            // path to end up in LotusDatabase.
            File.WriteAllText(Path.Combine(notesData, "notes.ini"), "[Notes]\nKeyFileName=user.id\nMailFile=mail\\jdoe.nsf\n");
            File.WriteAllText(Path.Combine(notesData, "names.nsf"), "");
            Environment.SetEnvironmentVariable("NOTES_DATA", notesData);
            Environment.SetEnvironmentVariable("GOOGLE_DATA", Path.Combine(_home, "GoogleData"));
            NotesSession.CloseCurrent();

            // Calendar is off, so a sync started from the main window runs only what a test turns
            // on.
            var settings = new Settings(true) { GoogleUser = Account, LotusPasswd = Password, CalendarEnabledComp = false };
            settings.Save();
        }

        public void Dispose()
        {
            NotesSession.CloseCurrent();
            Environment.SetEnvironmentVariable("NOTES_DATA", null);
            Environment.SetEnvironmentVariable("GOOGLE_DATA", null);
        }

        [Fact]
        public void SettingsForm_RefusesManualProxyWithoutPort_ThenSavesTheChangedValues()
        {
            // Two known calendars with only the account's own checked, so checking index 1 in the
            // form is the only way the team calendar can become checked.
            var stored = new Settings(true) { CalendarEnabledComp = true, GoogleCalendarEmail = Account, GoogleDefCalendar = Account };
            stored.GoogleCalendarsAll.Add(new AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>>(Account,
                new AldeMexKeyValuePair<string, DateTime>("Jane", DateTime.MinValue)));
            stored.GoogleCalendarsAll.Add(new AldeMexKeyValuePair<string, AldeMexKeyValuePair<string, DateTime>>(Team,
                new AldeMexKeyValuePair<string, DateTime>("Team", DateTime.MinValue)));
            stored.GoogleCalendarsChecked.Add(Account);
            stored.Save();

            var messages = Gui.Run(() =>
            {
                var settings = new Settings(true);
                using (var form = new SettingsForm("network", settings))
                {
                    form.ApplySettings(settings);
                    // A manual proxy with a server but no port, which the OK handler must refuse.
                    Gui.Get<RadioButton>(form, "rbProxyTypeManual").Checked = true;
                    Gui.Get<TextBox>(form, "tbProxyServer").Text = "proxy.example";
                    Gui.Get<TextBox>(form, "tbProxyPort").Text = "";
                    Gui.Get<NumericUpDown>(form, "numSyncInterval").Value = 15;
                    Gui.Get<CheckedListBox>(form, "lstCalendars").SetItemChecked(1, true);
                    // Gui.Click calls the handler directly with a null sender, as if OK had been
                    // clicked.
                    Gui.Click(form, "btnOK_Click");
                    // Refused: nothing of the form reaches the file the next start reads.
                    var unchanged = new Settings(true);
                    Assert.Equal(ProxyGoogleSettings.ProxyTypes.SystemDefault, unchanged.Proxy.ProxyType);
                    Assert.Equal(60, unchanged.AutoSyncInterval);
                    Assert.Equal(new[] { Account }, unchanged.GoogleCalendarsChecked);

                    // With a port, the same OK saves every value set earlier, including the
                    // interval and the calendar checked before the refusal.
                    Gui.Get<TextBox>(form, "tbProxyPort").Text = "3128";
                    Gui.Get<RadioButton>(form, "rbOneWay").Checked = true;
                    // The one-way direction chosen here is saved as SyncMode.
                    Gui.Get<RadioButton>(form, "rbOneWayLotus2Google").Checked = true;
                    Gui.Click(form, "btnOK_Click");
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
            });

            // Only the port message was shown, so the second OK raised no message box.
            Assert.Equal(new[] { Lang.F4_Sett_1Gen2Nw_settProxyPort }, messages);
            var saved = new Settings(true);
            Assert.Equal(ProxyGoogleSettings.ProxyTypes.Manual, saved.Proxy.ProxyType);
            Assert.Equal(3128, saved.Proxy.ProxyPort);
            Assert.Equal(15, saved.AutoSyncInterval);
            Assert.Equal(SyncMode.OneWayLotusToGoogle, saved.SyncMode);
            Assert.Equal(new[] { Account, Team }, saved.GoogleCalendarsChecked);
        }

        [Fact]
        public void AutosyncOptions_RefusesWindowEndingBeforeItStarts_ThenWritesDaysAndWindow()
        {
            var settings = new Settings(true);
            var messages = Gui.Run(() =>
            {
                using (var form = new AutosyncOptions(settings))
                {
                    // Turning cbAll off leaves Monday as the only chosen day.
                    Gui.Get<CheckBox>(form, "cbAll").Checked = false;
                    Gui.Get<CheckBox>(form, "cbMon").Checked = true;
                    Gui.Get<CheckBox>(form, "cbLimitByTime").Checked = true;
                    Gui.Get<DateTimePicker>(form, "dtLimitFrom").Value = new DateTime(2000, 1, 1, 18, 0, 0);
                    // A window from 18:00 to 08:00 ends before it starts. The first OK must refuse
                    // it and write nothing into settings, which the default seven days and the
                    // unlimited time confirm.
                    Gui.Get<DateTimePicker>(form, "dtLimitTo").Value = new DateTime(2000, 1, 1, 8, 0, 0);
                    Gui.Click(form, "btnOk_Click");
                    Assert.Equal(7, settings.AutoSyncDays.Length);
                    Assert.False(settings.AutoSyncLimitByTime);

                    // A start of 07:30 makes the window valid, so the second OK writes Monday and
                    // the window.
                    Gui.Get<DateTimePicker>(form, "dtLimitFrom").Value = new DateTime(2000, 1, 1, 7, 30, 0);
                    Gui.Click(form, "btnOk_Click");
                }
            });

            Assert.Equal(new[] { Lang.F10_AutoRunMsgValidDates }, messages);
            Assert.Equal(new[] { (int)DayOfWeek.Monday }, settings.AutoSyncDays);
            Assert.True(settings.AutoSyncLimitByTime);
            Assert.Equal(new TimeSpan(7, 30, 0), settings.AutoSyncFrom.TimeOfDay);
        }

        [Fact]
        public void AutoSyncTimer_RunsOnlyOnChosenDaysInsideTheWindow()
        {
            // Only Monday and Friday, with no time limit yet, so any hour on those days counts.
            var settings = new Settings(true) { AutoSyncDays = new[] { (int)DayOfWeek.Monday, (int)DayOfWeek.Friday } };
            var monday = new DateTime(2024, 6, 3, 12, 0, 0);
            Assert.True(MainForm.IsAutoSyncTime(settings, monday));
            // One day later is a Tuesday, which is not a chosen day.
            Assert.False(MainForm.IsAutoSyncTime(settings, monday.AddDays(1)));

            settings.AutoSyncLimitByTime = true;
            settings.AutoSyncFrom = new DateTime(2000, 1, 1, 8, 0, 0);
            settings.AutoSyncTo = new DateTime(2000, 1, 1, 18, 0, 0);
            // Both ends of the window count: 08:00 and 18:00 run, while 18:01 and 07:59 do not.
            // The date part of AutoSyncFrom and AutoSyncTo plays no part, since only the time of
            // day is compared here.
            Assert.True(MainForm.IsAutoSyncTime(settings, monday.Date.AddHours(8)));
            Assert.True(MainForm.IsAutoSyncTime(settings, monday.Date.AddHours(18)));
            Assert.False(MainForm.IsAutoSyncTime(settings, monday.Date.AddHours(18).AddMinutes(1)));
            Assert.False(MainForm.IsAutoSyncTime(settings, monday.Date.AddHours(7).AddMinutes(59)));
        }

        [Fact]
        public void Registration_ActivateShowsTheServersRefusal_PastedKeyIsRefused()
        {
            // A stored serial key and Notes user give Activate something to send.
            var stored = new Settings(true) { NotesUser = User, SerialKey = "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY" };
            stored.Save();
            List<string> messages;
            // A local HTTP server that refuses every licence request; Requests counts how many
            // arrived.
            using (var server = new LicenseServer.RefusingLicenseServer("http://localhost:8745/"))
            {
                server.Start();
                messages = Gui.Run(() =>
                {
                    var settings = new Settings(true);
                    using (var form = new SettingsForm("registration", settings))
                    {
                        form.ApplySettings(settings);
                        Gui.Click(form, "btnActivate_Click");
                        // A pasted licence key that the licence button must reject.
                        Gui.Get<TextBox>(form, "txtLicKey").Text = "bm90IGEga2V5";
                        Gui.Click(form, "btnLicense_Click");
                    }
                });
                // At least one request reached the server, so the refusal came from it and not
                // from a check made before sending.
                Assert.True(server.Requests > 0);
            }

            // The stand-in has no https: the form asks to go on without it, then shows the refusal.
            Assert.Equal(new[] { Lang.F4_Sett_1Gen6Act_actSslError, Lang.F4_Sett_1Gen6Act_actBadKey, Lang.F4_Sett_1Gen6Act_MsgLicKeyInvalid }, messages);
            // The saved settings stay in trial and the stored serial key is cleared.
            var saved = new Settings(true);
            Assert.True(saved.IsTrial);
            Assert.Equal("", saved.SerialKey);
        }

        [Fact]
        public void Wizard_FromFirstStepToFinish_LeavesSettingsWithWhichTheConsoleSyncsEvents()
        {
            // No settings file, as on a first start.
            File.Delete(TestData.SettingsFile(_home));
            var settings = new Settings(true);
            var notesData = Environment.GetEnvironmentVariable("NOTES_DATA");
            // Creates the mail file that notes.ini names, so the wizard's Notes step can find it.
            Directory.CreateDirectory(Path.Combine(notesData, "mail"));
            File.WriteAllText(Path.Combine(notesData, "mail", "jdoe.nsf"), "");

            var result = DialogResult.None;
            var messages = Gui.Run(() =>
            {
                // A MainForm made without running its constructor, only to fill WizardForm's
                // parameter; no window is built for it.
                var main = (MainForm)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MainForm));
                using (var wizard = new WizardForm(main, settings, "welcome"))
                using (var next = new System.Windows.Forms.Timer { Interval = 200 })
                {
                    // Next, step after step, as the user clicks it in the modal wizard.
                    int clicks = 0;
                    bool busy = false;
                    // busy stops a tick from running while an earlier tick is still inside a
                    // step's handler, for example one showing a message box whose modal loop keeps
                    // the timer ticking.
                    next.Tick += (s, e) =>
                    {
                        if (busy)
                            return;
                        busy = true;
                        // Each tick fills whichever step is showing before it clicks Next, so the
                        // values are in place when that step is left.
                        if (Gui.Get<Panel>(wizard, "pnl3Google").Visible)
                            Gui.Get<TextBox>(wizard, "tbGoogleEmail").Text = Account;
                        if (Gui.Get<Panel>(wizard, "pnl1Lotus").Visible)
                            Gui.Get<TextBox>(wizard, "tbLotusPassword").Text = Password;
                        if (Gui.Get<Panel>(wizard, "pnl5SyncMode").Visible)
                            Gui.Get<CheckBox>(wizard, "cbCalendarEnabled").Checked = true;
                        // After 20 ticks the wizard is closed so a stuck step cannot hang the
                        // test; the OK result asserted below shows that it finished by itself.
                        if (++clicks > 20)
                            wizard.Close();
                        else
                            Gui.Get<Button>(wizard, "btnNext").PerformClick();
                        busy = false;
                    };
                    next.Start();
                    result = wizard.ShowDialog();
                }
                // Then Settings, as the main window opens it: OK saves at once.
                var after = new Settings(true);
                using (var form = new SettingsForm("general", after))
                {
                    form.ApplySettings(after);
                    Gui.Get<NumericUpDown>(form, "numSyncInterval").Value = 15;
                    Gui.Click(form, "btnOK_Click");
                }
            });

            // No message box appeared in either the wizard or the settings form.
            Assert.Empty(messages);
            var saved = new Settings(true);
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(15, saved.AutoSyncInterval);
            Assert.Equal(Account, saved.GoogleUser);
            Assert.Equal("mail\\jdoe.nsf", saved.LotusDatabase);
            // The console run reads the saved settings and must complete an events sync; Item2
            // must be empty apart from whitespace.
            var run = TestData.RunConsole(_home, "/events");
            Assert.Contains(Lang.Log_ProgSyncCompleted, run.Item1);
            Assert.Equal("", run.Item2.Trim());
        }

        [Fact]
        public void MainForm_RunsTheEnabledSync_StopEndsItCancelled_WrongPasswordIsReported()
        {
            // Saves settings with contacts on and one person, so the enabled sync has work to do.
            AddPersonWithContactsOn();

            string completed = null, cancelled = null, wrongPassword = null, sessionPassword = null;
            Gui.Run(() =>
            {
                using (var form = new MainForm(false))
                {
                    // Reading Handle forces the window handle to be created before any sync
                    // starts.
                    Assert.NotEqual(IntPtr.Zero, form.Handle);
                    form.StartSync(true);
                    // WaitWhile pumps messages while the sync runs, so the form's status updates
                    // are processed.
                    Gui.WaitWhile(() => form.IsSyncing);
                    completed = form.lblStatus.Text;

                    // Stop as soon as the run reports: it ends with the cancelled status.
                    BasicConfigurator.Configure(new FireEventAppender());
                    bool stopped = false;
                    FireEventAppender.Instance.MessageLoggedEvent += (s, e) =>
                    {
                        // Only the first message logged from the thread named Sync stops the run;
                        // later messages and other threads are ignored.
                        if (!stopped && Thread.CurrentThread.Name == "Sync")
                        {
                            stopped = true;
                            form.StopSync();
                        }
                    };
                    form.StartSync(true);
                    Gui.WaitWhile(() => form.IsSyncing);
                    cancelled = form.lblStatus.Text;
                    // Removes the log4net configuration so the appender does not stay attached for
                    // the next run.
                    log4net.LogManager.ResetConfiguration();

                    // Closing the session makes the next run sign in again, this time with both
                    // passwords wrong.
                    NotesSession.CloseCurrent();
                    form.Settings.LotusPasswd = "wrong";
                    form.Settings.SessionLotusPassword = "also wrong";
                    form.StartSync(true);
                    Gui.WaitWhile(() => form.IsSyncing);
                    wrongPassword = form.lblStatus.Text;
                    sessionPassword = form.Settings.SessionLotusPassword;
                }
            });

            Assert.Contains(Lang.Log_ProgSyncCompleted, completed);
            Assert.Contains(string.Format(Lang.Log_ContEngContacts, ""), completed);
            Assert.Contains(new CancelException().Message, cancelled);
            Assert.Contains("Password", wrongPassword, StringComparison.OrdinalIgnoreCase);
            // After the failed sign-in the session password is emptied, and the stored
            // LastSyncStatus names the password problem too.
            Assert.Equal("", sessionPassword);
            Assert.Contains("Password", new Settings(true).LastSyncStatus, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void Viewers_EachLogShowsItsNewestFile_IndexViewerShowsTheContactsIndex()
        {
            AddPersonWithContactsOn();
            // A console contacts sync first, so the contacts index holds Ann Lee for the index
            // viewer.
            Assert.Contains(Lang.Log_ProgSyncCompleted, TestData.RunConsole(_home, "/contacts").Item1);

            var texts = new Dictionary<string, string>();
            Gui.Run(() =>
            {
                using (var main = new MainForm(false))
                {
                    // The program's own log configuration; an older file beside each log.
                    XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AldeMex.exe.config")));
                    // One line per statistics logger, so each viewer can be checked for its own
                    // newest text.
                    foreach (var logger in new[] { "EventsStat", "ContactsStat", "TasksStat", "NotebookStat" })
                        log4net.LogManager.GetLogger(logger).Info("newest " + logger);
                    // Every log subfolder and the Logs folder itself get a file dated a day
                    // earlier, which the viewers must pass over in favour of the newest.
                    foreach (var folder in Directory.GetDirectories(Path.Combine(_home, "AldeMex", "Logs")).Concat(new[] { Path.Combine(_home, "AldeMex", "Logs") }))
                    {
                        File.WriteAllText(Path.Combine(folder, "old.log"), "old");
                        File.SetLastWriteTime(Path.Combine(folder, "old.log"), DateTime.Now.AddDays(-1));
                    }
                    // Each button is clicked in turn; btnLogFull reads the full log, whose line
                    // layout is checked below.
                    foreach (var button in new[] { "btnLogEvents", "btnLogContacts", "btnLogTasks", "btnLogNotebook", "btnLogFull" })
                        texts[button] = OpenViewer(main, "btnLog_Click", button, f => ((LogViewer)f).tbViewer.Text);
                    texts["index"] = OpenViewer(main, "btnIndexViewer_Click", "btnIndexViewer", f => ((IndexViewer)f).IndexBox.Text);
                    log4net.LogManager.ResetConfiguration();
                }
            });

            Assert.Contains("newest EventsStat", texts["btnLogEvents"]);
            Assert.Contains("newest ContactsStat", texts["btnLogContacts"]);
            Assert.Contains("newest TasksStat", texts["btnLogTasks"]);
            Assert.Contains("newest NotebookStat", texts["btnLogNotebook"]);
            Assert.Contains("INFO  NotebookStat - newest NotebookStat", texts["btnLogFull"]);
            Assert.Contains("<LotusFullNames>Ann Lee</LotusFullNames>", texts["index"]);
        }

        [Fact]
        public void UpdateCheck_NewerVersionShowsTheUpdateForm_SameVersionSaysSo()
        {
            // UpdateUrl points at a local server that answers with whatever version it was started
            // with.
            var settings = new Settings(true) { UpdateUrl = "http://localhost:8746/version.xml" };
            string offered = null;
            List<string> messages;
            using (var server = new UpdateServer.VersionServer("http://localhost:8746/", "5.1.0.0"))
            {
                server.Start();
                Gui.Run(() =>
                {
                    // The update form is modal, so a timer reads its message and closes it with
                    // Cancel.
                    using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                    {
                        timer.Tick += (s, e) =>
                        {
                            foreach (var form in Application.OpenForms.OfType<Forms.Subforms.CheckForUpdateForm>().ToList())
                            {
                                offered = Gui.Get<TextBox>(form, "tbMessage").Text;
                                form.DialogResult = DialogResult.Cancel;
                            }
                        };
                        timer.Start();
                        AutoUpdate.CheckForUpdate(null, true, settings);
                    }
                });
            }
            // This second server reports the program's own assembly version, so the check finds
            // nothing newer and shows a message box instead.
            using (var server = new UpdateServer.VersionServer("http://localhost:8746/", typeof(AutoUpdate).Assembly.GetName().Version.ToString()))
            {
                server.Start();
                messages = Gui.Run(() => AutoUpdate.CheckForUpdate(null, true, settings));
            }

            Assert.Contains("5.1.0.0", offered);
            Assert.Equal(new[] { Lang.F4_Sett_1Gen5Upd_NoNewVersion }, messages);
        }

        /// <summary>A person in the local address book, as the Notes client writes one; contacts sync on.</summary>
        private static void AddPersonWithContactsOn()
        {
            // Contacts turned on and saved, so both the form and the console read it.
            var stored = new Settings(true) { ContEnabledComp = true };
            stored.Save();
            LotusHelper.ConnectLotusNotes(stored);
            using (var db = LotusHelper.GetLocalAddrBook(stored))
            using (var doc = db.CreateDocument())
            {
                // Pairs the flat array by index / 2, so group 0 holds Form and Person; the first
                // value of each group is the item name and the last is its value.
                foreach (var item in new[] { "Form", "Person", "Type", "Person", "FirstName", "Ann", "LastName", "Lee", "FullName", "Ann Lee" }
                    .Select((v, i) => new { v, i }).GroupBy(x => x.i / 2))
                    doc.ReplaceItemValue(item.First().v, item.Last().v);
                doc.Save(true, false, false);
            }
            // Closes the session so the form or the console run opens its own.
            NotesSession.CloseCurrent();
        }

        /// <summary>Clicks a button of the main window and gives what read takes from the viewer it opens, then closes that.</summary>
        private static string OpenViewer(MainForm main, string handler, string button, Func<Form, string> read)
        {
            string text = null;
            // The viewer may be modal, so the timer, not the code after Invoke, reads it and
            // closes it.
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    // Ticks until a viewer is open; the first one found is the one read.
                    var viewer = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is LogViewer || f is IndexViewer);
                    if (viewer == null)
                        return;
                    // Stopped before reading, so a slow read cannot be followed by a second tick
                    // on the same viewer.
                    timer.Stop();
                    text = read(viewer);
                    viewer.Close();
                };
                timer.Start();
                // Invokes the private click handler by name, with the button as sender as a real
                // click would pass, since several buttons share btnLog_Click.
                main.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { Gui.Get<Button>(main, button), EventArgs.Empty });
            }
            return text;
        }
    }

    /// <summary>
    /// Runs form code on a thread of its own and answers the message boxes it shows (OK), keeping
    /// their texts.
    /// </summary>
    static class Gui
    {
        /// <summary>
        /// Runs body on a new STA thread, which WinForms needs, and waits up to 180 s. An exception
        /// in body is rethrown here with its original stack, so asserts inside body fail the test.
        /// </summary>
        public static List<string> Run(Action body)
        {
            var messages = new List<string>();
            Exception error = null;
            var thread = new Thread(() =>
            {
                // The timer belongs to the body's thread, so it ticks only while that thread pumps
                // messages, as a modal dialog or message box does.
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // Message boxes are found by the type name MessageBoxForm and their text is
                    // read from the private msgbox_text field; setting DialogResult closes each
                    // one.
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.DialogResult = DialogResult.OK;
                    }
                };
                timer.Start();
                try
                {
                    body();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    timer.Dispose();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // A body that never ends fails the test after 180000 ms instead of hanging it.
            Assert.True(thread.Join(180000), "the form code did not end");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return messages;
        }

        /// <summary>
        /// Pumps messages every 20 ms while the condition holds, for up to 120 s, then fails if it
        /// still holds.
        /// </summary>
        public static void WaitWhile(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(120);
            while (condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.False(condition(), "timed out");
        }

        public static T Get<T>(object form, string field)
        {
            // Reads a field by name from the form's own type; a wrong name makes GetField return
            // null, and the call throws.
            return (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(form);
        }

        public static void Click(object form, string handler)
        {
            // Invokes a private handler by name with a null sender and empty event args.
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }
    }
}
