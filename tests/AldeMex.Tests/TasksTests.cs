using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Google.Apis.Tasks.v1;
using Google.Apis.Tasks.v1.Data;
using ValbeRix;
using ValbeRix.Domino;
using ValbeRix.Google.Service;
using ValbeRix.Tasks;
using Xunit;

namespace AldeMex.Tests
{
    /// <summary>
    /// The tasks sync (/tasks) between the to-dos of the Notes mail database and the default
    /// Google task list, on the Notes and Google Tasks stand-ins.
    /// </summary>
    public class TasksTests : IDisposable
    {
        /// <summary>
        /// Written as the second line of the ID file and saved as LotusPasswd, so the two must
        /// match.
        /// </summary>
        private const string Password = "Secret-1";
        /// <summary>
        /// Id of the list file the constructor writes; that list is marked isDefault and used as
        /// both the default and a checked list.
        /// </summary>
        private const string ListId = "mytasks";

        private readonly string _home;
        private readonly Settings _settings;
        /// <summary>
        /// Result text of the most recent Sync, from GetSyncResultText.
        /// </summary>
        private string _lastResult;

        public TasksTests()
        {
            _home = TestData.NewDataHome();
            var notesData = Path.Combine(_home, "NotesData");
            Directory.CreateDirectory(Path.Combine(notesData, "mail"));
            // The ID file holds a distinguished-name line followed by the password line.
            File.WriteAllText(Path.Combine(notesData, "user.id"), "CN=Jane Doe/O=Example\n" + Password + "\n");
            File.WriteAllText(Path.Combine(notesData, "mail", "jdoe.nsf"), "");
            Environment.SetEnvironmentVariable("NOTES_DATA", notesData);
            var lists = Path.Combine(_home, "GoogleData", "jane.doe@example.com", "tasks");
            Directory.CreateDirectory(lists);
            // A list is a JSON file under the account's tasks folder, and its file name is the
            // list id.
            File.WriteAllText(Path.Combine(lists, ListId + ".json"), "{\"id\":\"" + ListId + "\",\"title\":\"My Tasks\",\"isDefault\":true}");
            Environment.SetEnvironmentVariable("GOOGLE_DATA", Path.Combine(_home, "GoogleData"));
            // Drops any Notes session still current before this test's settings are used; Dispose
            // does the same at the end.
            NotesSession.CloseCurrent();

            _settings = new Settings(true);
            _settings.GoogleUser = "jane.doe@example.com";
            // This relative path matches the empty database file created under the mail folder
            // above.
            _settings.LotusDatabase = @"mail\jdoe.nsf";
            _settings.IsLocalDb = true;
            _settings.LotusPasswd = Password;
            _settings.TskEnabledComp = true;
            _settings.TskGoogleGroupDef2 = ListId;
            // The default list is also checked; MissingDefaultList changes only the default id,
            // not this set.
            _settings.TskGoogleGroupChecked2.Add(ListId);
            _settings.Save();
        }

        public void Dispose()
        {
            NotesSession.CloseCurrent();
            Environment.SetEnvironmentVariable("NOTES_DATA", null);
            Environment.SetEnvironmentVariable("GOOGLE_DATA", null);
        }

        /// <summary>
        /// Runs only the Tasks sync type through AldeMexMain.Process, stores the result text, frees
        /// the instance and returns the status. It uses the shared _settings object itself, so
        /// fields a test changes between calls take effect on the next call without a Save.
        /// </summary>
        private AldeMexMain.Status Sync()
        {
            var main = new AldeMexMain { Settings = _settings };
            var syncType = new SyncType();
            syncType.SetType(SyncType.Types.Tasks, false);
            var status = main.Process(null, syncType, true, false);
            _lastResult = main.GetSyncResultText(syncType, false);
            main.Free();
            return status;
        }

        private static string Summary(int gNew, int gUpd, int gDel, int lNew, int lUpd, int lDel)
        {
            // Builds the line the sync writes for its counts. For example, Summary(3, 0, 0, 0, 0,
            // 0) puts "Google: 3 new, 0 updated, 0 deleted; Notes: 0 new, 0 updated, 0 deleted"
            // into Lang.Log_TasksEngineResInfo.
            return string.Format(Lang.Log_TasksEngineResInfo, string.Format("Google: {0} new, {1} updated, {2} deleted; Notes: {3} new, {4} updated, {5} deleted", gNew, gUpd, gDel, lNew, lUpd, lDel));
        }

        /// <summary>A to-do as a Notes client writes it (the items LotusTasksCreator writes too).</summary>
        private string AddToDo(string subject, string body = null, DateTime? due = null, bool completed = false)
        {
            using (var db = LotusHelper.OpenMailDatabase(_settings))
            using (var doc = db.CreateDocument())
            {
                // All start items get 12:01 today. With a due date, the due items get 12:01 of
                // that day while EndDate keeps the bare date.
                var start = DateTime.Today.AddHours(12).AddMinutes(1);
                LotusHelper.ReplaceItemValue(doc, "Form", "Task");
                LotusHelper.ReplaceItemValue(doc, "Subject", subject);
                LotusHelper.ReplaceItemValue(doc, "TaskType", "1");
                LotusHelper.ReplaceItemValue(doc, "StartDate", start);
                LotusHelper.ReplaceItemValue(doc, "StartDateTime", start);
                LotusHelper.ReplaceItemValue(doc, "CalendarDateTime", start);
                if (due.HasValue)
                {
                    LotusHelper.ReplaceItemValue(doc, "DueDate", due.Value.AddHours(12).AddMinutes(1));
                    LotusHelper.ReplaceItemValue(doc, "DueDateTime", due.Value.AddHours(12).AddMinutes(1));
                    LotusHelper.ReplaceItemValue(doc, "EndDate", due.Value);
                }
                // Completed to-dos also get a completion time an hour back and NoticeType F.
                LotusHelper.ReplaceItemValue(doc, "DueState", completed ? (int)DueState.Completed : (int)DueState.Happening);
                if (completed)
                {
                    LotusHelper.ReplaceItemValue(doc, "CompletedDateTime", DateTime.Now.AddHours(-1));
                    LotusHelper.ReplaceItemValue(doc, "NoticeType", "F");
                }
                if (body != null)
                    using (var rtf = doc.CreateRichTextItem("Body"))
                        LotusHelper.WriteStringToRtf(body, rtf);
                // Save must succeed, and the UNID returned is what ChangeToDo uses to look the
                // document up.
                Assert.True(doc.Save(true, false, true));
                return doc.UniversalID;
            }
        }

        /// <summary>A repeating to-do: one document with the dates of its instances.</summary>
        private void AddRepeatingToDo(string subject, params DateTime[] days)
        {
            using (var db = LotusHelper.OpenMailDatabase(_settings))
            using (var doc = db.CreateDocument())
            {
                // One list of dates, each at 12:01 of its day, feeds the instance dates and the
                // start, due and calendar items alike.
                var dates = days.Select(d => d.AddHours(12).AddMinutes(1)).ToArray();
                LotusHelper.ReplaceItemValue(doc, "Form", "Task");
                LotusHelper.ReplaceItemValue(doc, "Subject", subject);
                LotusHelper.ReplaceItemValue(doc, "Repeats", "1");
                foreach (var item in new[] { "RepeatInstanceDates", "StartDateTime", "DueDateTime", "CalendarDateTime" })
                    LotusHelper.ReplaceItemValue(doc, item, dates);
                LotusHelper.ReplaceItemValue(doc, "DueState", (int)DueState.Happening);
                Assert.True(doc.Save(true, false, true));
            }
        }

        /// <summary>Runs the change on the to-do and saves it (unless it removed it).</summary>
        private void ChangeToDo(string unid, Action<NotesDocument> change)
        {
            using (var db = LotusHelper.OpenMailDatabase(_settings))
            using (var doc = db.GetDocumentByUNID(unid))
            {
                change(doc);
                // After Remove the document counts as deleted, so the save is skipped.
                if (!doc.IsDeleted)
                    doc.Save(true, false, true);
            }
        }

        /// <summary>The to-dos of the mail database: subject -> DueState.</summary>
        private Dictionary<string, string> ToDos()
        {
            var todos = new Dictionary<string, string>();
            using (var db = LotusHelper.OpenMailDatabase(_settings))
            using (var view = db.GetView("($ToDo)", true))
            {
                // Subjects are the dictionary keys, so two to-dos with the same subject would make
                // Add throw; the tests keep subjects unique. Each value is the first DueState
                // value as text.
                for (var doc = view.GetFirstDocument(); doc != null; doc = view.GetNextDocument(doc))
                    todos.Add(LotusHelper.GetItemValue<string>(doc, "Subject")[0], LotusHelper.GetItemValue<string>(doc, "DueState")[0]);
            }
            return todos;
        }

        private TasksService Google()
        {
            return new TasksService(GoogleAuthHelper.CreateServiceInitiator(_settings, false, false, CancellationToken.None, null, null, null));
        }

        private List<Task> GoogleTasks()
        {
            var request = Google().Tasks.List(ListId);
            // ShowHidden makes completed tasks appear too, and a list with no items gives an empty
            // list instead of null.
            request.ShowHidden = true;
            return (request.Execute().Items ?? new List<Task>()).ToList();
        }

        private Task GoogleTask(string titleStart)
        {
            // Matches on the start of the title, since the tests elsewhere cut titles at '[';
            // Single throws when nothing or more than one task matches.
            return GoogleTasks().Single(t => t.Title.StartsWith(titleStart));
        }

        private string AddGoogleTask(string title, string notes = null)
        {
            return Google().Tasks.Insert(new Task { Title = title, Notes = notes }, ListId).Execute().Id;
        }

        private void ChangeGoogleTask(string titleStart, Action<Task> change)
        {
            var task = GoogleTask(titleStart);
            change(task);
            // Looks the task up again, applies the change, and writes the whole task back with
            // Update.
            Google().Tasks.Update(task, ListId, task.Id).Execute();
        }

        /// <summary>Changes count only when made more than the sync's 5 seconds after the last sync.</summary>
        private static void WaitPastSyncMargin()
        {
            // Six seconds, one more than the five-second margin.
            Thread.Sleep(6000);
        }

        /// <summary>
        /// The first console run creates three tasks: one with a due date, one completed and one
        /// with a body. The second run must count nothing and leave every task's Updated time
        /// alone, and Notes still has three to-dos.
        /// </summary>
        [Fact]
        public void Console_ThreeNotesToDosBecomeGoogleTasks_SecondRunChangesNothing()
        {
            AddToDo("Pay the rent", due: new DateTime(2030, 1, 5));
            AddToDo("Send the report", completed: true);
            AddToDo("Plan the trip", body: "Book flights\nand a hotel");
            // Closes this process's Notes session before the console run opens the same database.
            NotesSession.CloseCurrent();

            var first = TestData.RunConsole(_home, "/tasks");

            Assert.Contains(Lang.Log_ProgSyncCompleted, first.Item1);
            Assert.Contains(Summary(3, 0, 0, 0, 0, 0), first.Item1);
            var tasks = GoogleTasks();
            Assert.Equal(3, tasks.Count);
            Assert.Equal(new DateTime(2030, 1, 5), GoogleTask("Pay the rent").Due.Value.ToUniversalTime().Date);
            Assert.Equal("needsAction", GoogleTask("Pay the rent").Status);
            Assert.Equal("completed", GoogleTask("Send the report").Status);
            // The notes may hold more than the body, so only the start is checked, after line
            // breaks are normalised to \n.
            Assert.StartsWith("Book flights\nand a hotel", GoogleTask("Plan the trip").Notes.Replace("\r\n", "\n"));

            var second = TestData.RunConsole(_home, "/tasks");

            Assert.Contains(Summary(0, 0, 0, 0, 0, 0), second.Item1);
            // Each task's id plus Updated ticks must match the first run's, so no task was
            // rewritten.
            Assert.Equal(tasks.Select(t => t.Id + t.Updated.Value.Ticks).OrderBy(s => s), GoogleTasks().Select(t => t.Id + t.Updated.Value.Ticks).OrderBy(s => s));
            Assert.Equal(3, ToDos().Count);
        }

        /// <summary>
        /// The first sync copies three to-dos up and three tasks down, giving six to-dos. After the
        /// margin, every kind of change is then made on both sides.
        /// </summary>
        [Fact]
        public void DefaultMode_CarriesAddsEditsCompletionsAndDeletionsBothWays()
        {
            var edited = AddToDo("Notes edits me");
            var completed = AddToDo("Notes completes me");
            var deleted = AddToDo("Notes deletes me");
            AddGoogleTask("Google edits me", "first notes");
            AddGoogleTask("Google completes me");
            AddGoogleTask("Google deletes me");
            // A second list without isDefault, added to the checked lists.
            File.WriteAllText(Path.Combine(_home, "GoogleData", "jane.doe@example.com", "tasks", "work.json"), "{\"id\":\"work\",\"title\":\"Work\"}");
            _settings.TskGoogleGroupChecked2.Add("work");
            Assert.Equal(AldeMexMain.Status.Ok, Sync());
            Assert.Equal(Summary(3, 0, 0, 3, 0, 0), _lastResult);
            Assert.Equal(6, ToDos().Count);
            WaitPastSyncMargin();
            // A second checked list whose window starts later doesn't hide the Notes changes.
            _settings.TskGoogleGroups2["work"].LotusTimeStart = DateTime.Now.AddDays(1);

            ChangeToDo(edited, d => LotusHelper.ReplaceItemValue(d, "Subject", "Notes edited me"));
            ChangeToDo(completed, d => { LotusHelper.ReplaceItemValue(d, "DueState", (int)DueState.Completed); LotusHelper.ReplaceItemValue(d, "CompletedDateTime", DateTime.Now); });
            ChangeToDo(deleted, d => d.Remove(true));
            AddToDo("Notes adds me");
            ChangeGoogleTask("Google edits me", t => { t.Title = "Google edited me"; t.Notes = "second notes"; });
            ChangeGoogleTask("Google completes me", t => t.Status = "completed");
            Google().Tasks.Delete(ListId, GoogleTask("Google deletes me").Id).Execute();
            AddGoogleTask("Google adds me");

            Assert.Equal(AldeMexMain.Status.Ok, Sync());

            // On each side: one add, an edit and a completion counted as updates, and one
            // deletion.
            Assert.Equal(Summary(1, 2, 1, 1, 2, 1), _lastResult);
            // Titles are compared by their text before any '['.
            var titles = GoogleTasks().Select(t => t.Title.Split('[')[0].Trim()).OrderBy(s => s);
            Assert.Equal(new[] { "Google adds me", "Google completes me", "Google edited me", "Notes adds me", "Notes completes me", "Notes edited me" }, titles);
            Assert.Equal("completed", GoogleTask("Notes completes me").Status);
            var todos = ToDos();
            Assert.Equal(titles, todos.Keys.OrderBy(s => s));
            // The to-do for the task completed online holds DueState 9, and the one only edited
            // online does not.
            Assert.Equal("9", todos["Google completes me"]);
            Assert.NotEqual("9", todos["Google edited me"]);

            // A further run finds nothing left to carry.
            Assert.Equal(AldeMexMain.Status.Ok, Sync());
            Assert.Equal(Summary(0, 0, 0, 0, 0, 0), _lastResult);
        }

        [Fact]
        public void OneWayModes_CarryOnlyTheirDirection()
        {
            // Lotus to Google first: the to-do goes up, but the Google task is not brought down.
            _settings.TskSyncMode = SyncMode.OneWayLotusToGoogle;
            AddToDo("From Notes");
            AddGoogleTask("From Google");

            Assert.Equal(AldeMexMain.Status.Ok, Sync());

            Assert.Equal(new[] { "From Google", "From Notes" }, GoogleTasks().Select(t => t.Title.Split('[')[0].Trim()).OrderBy(s => s));
            Assert.Equal(new[] { "From Notes" }, ToDos().Keys);

            // Google to Lotus next: the new task comes down and the new to-do stays in Notes only.
            // The earlier Google-only task is not expected in Notes, and Google keeps three tasks.
            _settings.TskSyncMode = SyncMode.OneWayGoogleToLotus;
            AddToDo("Again from Notes");
            AddGoogleTask("Again from Google");

            Assert.Equal(AldeMexMain.Status.Ok, Sync());

            Assert.Equal(new[] { "Again from Google", "Again from Notes", "From Notes" }, ToDos().Keys.OrderBy(s => s));
            Assert.Equal(3, GoogleTasks().Count);
        }

        /// <summary>
        /// Three to-dos are uploaded first. A deletion online is not carried to Notes while
        /// TskSyncRemovedTasks is off. With TskOneWayRestore on, a task deleted online under Lotus
        /// to Google comes back online, and a to-do removed in Notes under Google to Lotus comes
        /// back in Notes.
        /// </summary>
        [Fact]
        public void Deletions_FollowSyncRemovedTasksAndOneWayRestore()
        {
            AddToDo("Kept in Notes");
            var restored = AddToDo("Restored in Notes");
            AddToDo("Restored online");
            Assert.Equal(AldeMexMain.Status.Ok, Sync());

            // Removals are not carried when TskSyncRemovedTasks is off.
            _settings.TskSyncRemovedTasks = false;
            Google().Tasks.Delete(ListId, GoogleTask("Kept in Notes").Id).Execute();
            Assert.Equal(AldeMexMain.Status.Ok, Sync());
            Assert.Contains("Kept in Notes", ToDos().Keys);

            // One-way restore brings back what the side that is not written to lost.
            _settings.TskSyncRemovedTasks = true;
            _settings.TskOneWayRestore = true;
            _settings.TskSyncMode = SyncMode.OneWayLotusToGoogle;
            Google().Tasks.Delete(ListId, GoogleTask("Restored online").Id).Execute();
            Assert.Equal(AldeMexMain.Status.Ok, Sync());
            // Exactly one task for it, so the restore created no duplicate.
            Assert.Single(GoogleTasks(), t => t.Title.StartsWith("Restored online"));

            _settings.TskSyncMode = SyncMode.OneWayGoogleToLotus;
            ChangeToDo(restored, d => d.Remove(true));
            Assert.Equal(AldeMexMain.Status.Ok, Sync());
            Assert.Contains("Restored in Notes", ToDos().Keys);
            // The restored to-do did not add a second task online.
            Assert.Single(GoogleTasks(), t => t.Title.StartsWith("Restored in Notes"));
        }

        [Fact]
        public void RepeatingToDo_OneTaskPerInstance_AnInstanceChangedOnlineIsCutIntoItsOwnToDo()
        {
            // Three weekly instances in one document become three tasks, told apart by their due
            // day.
            AddRepeatingToDo("Water the plants", new DateTime(2030, 1, 4), new DateTime(2030, 1, 11), new DateTime(2030, 1, 18));
            Assert.Equal(AldeMexMain.Status.Ok, Sync());
            Assert.Equal(new[] { 4, 11, 18 }, GoogleTasks().Select(t => t.Due.Value.ToUniversalTime().Day).OrderBy(d => d));
            WaitPastSyncMargin();

            // One instance is completed online, after the margin, so the change counts.
            var second = GoogleTasks().Single(t => t.Due.Value.ToUniversalTime().Day == 11);
            second.Status = "completed";
            Google().Tasks.Update(second, ListId, second.Id).Execute();
            Assert.Equal(AldeMexMain.Status.Ok, Sync());

            Assert.Equal(3, GoogleTasks().Count);
            using (var db = LotusHelper.OpenMailDatabase(_settings))
            using (var view = db.GetView("($ToDo)", true))
            {
                var instances = new List<int>();
                for (var doc = view.GetFirstDocument(); doc != null; doc = view.GetNextDocument(doc))
                    instances.Add(LotusHelper.GetDatesField(doc, "RepeatInstanceDates").Count);
                // Notes ends with two documents, one holding the single changed instance and one
                // the remaining two dates, while Google still has three tasks.
                Assert.Equal(new[] { 1, 2 }, instances.OrderBy(n => n));
            }
            Assert.Equal(AldeMexMain.Status.Ok, Sync());
            Assert.Equal(Summary(0, 0, 0, 0, 0, 0), _lastResult);
        }

        /// <summary>
        /// An empty default id and an id with no list file both stop the sync with WrongDefaultTask
        /// before anything reaches Google.
        /// </summary>
        [Fact]
        public void MissingDefaultList_EndsWithWrongDefaultTask()
        {
            AddToDo("Waits for a list");
            // Used only for GetTextBySyncResult.
            var main = new AldeMexMain { Settings = _settings };

            _settings.TskGoogleGroupDef2 = "";
            Assert.Equal(AldeMexMain.Status.WrongDefaultTask, Sync());

            _settings.TskGoogleGroupDef2 = "removedlist";
            Assert.Equal(AldeMexMain.Status.WrongDefaultTask, Sync());

            Assert.Equal(Lang.F4_Sett_4Tsk3Goo_msgDefTasksListNotSelected, main.GetTextBySyncResult(AldeMexMain.Status.WrongDefaultTask));
            Assert.Empty(GoogleTasks());
        }

        [Fact]
        public void TrialStartKeptInMailDatabase_EndsAnExpiredTrial()
        {
            // The first sync records the trial start in a profile document of the mail database,
            // keyed by the Google account; it must equal Settings.TrialStartedAt within a second.
            Assert.Equal(AldeMexMain.Status.Ok, Sync());
            using (var db = LotusHelper.OpenMailDatabase(_settings))
            using (var index = db.GetProfileDocument("AldeMexTasksIndex", _settings.GoogleAccount))
            {
                Assert.Equal(_settings.TrialStartedAt, LotusHelper.GetDatesField(index, "TrialStartedAtLNTasks")[0], TimeSpan.FromSeconds(1));
                // Moving it 40 days back makes the next sync end with a status other than Ok, the
                // trial count as expired, and the new to-do stay off Google.
                LotusHelper.ReplaceItemValue(index, "TrialStartedAtLNTasks", DateTime.Now.AddDays(-40));
                index.Save(true, false, true);
            }
            AddToDo("Not synced after the trial");

            Assert.NotEqual(AldeMexMain.Status.Ok, Sync());

            Assert.True(Trial.IsExpired(_settings));
            Assert.Empty(GoogleTasks());
        }
    }
}
