/*
 * Runs the /notebook console end to end and checks both stores afterwards. Tests write journal
 * entries into the Notes notebook and files or folders into Drive, run the console one or more
 * times, then read both sides back and compare the logged summary counts. The constructor saves
 * settings with only the notebook component enabled, against a local manual database. Each helper
 * that reads Notes closes the current session first, so it starts a new one after the console run.
 * Categories map to folders under a top-level "Lotus Notebook" folder, and backslash-separated
 * categories map to nested folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using ValbeRix;
using ValbeRix.Domino;
using ValbeRix.Google.Service;
using Xunit;
using File = Google.Apis.Drive.v2.Data.File;

namespace AldeMex.Tests
{
    /// <summary>
    /// The notebook sync (AldeMexCmd /notebook): journal entries of a Notes notebook database and
    /// files of a Drive folder tree, on the Notes and Drive stand-ins. Each test gets its own
    /// NOTES_DATA (user.id, empty notebook.nsf) and GOOGLE_DATA.
    /// </summary>
    public class NotebookTests : IDisposable
    {
        /// <summary>
        /// The same password is written into user.id and saved as LotusPasswd, so the console can
        /// log in without prompting.
        /// </summary>
        private const string User = "CN=Jane Doe/O=Example";
        private const string Password = "Secret-1";
        private const string Account = "jane.doe@example.com";
        private const string FolderMime = "application/vnd.google-apps.folder";

        private readonly string _home;

        /// <summary>
        /// user.id holds the user name and the password on two lines, and notebook.nsf starts
        /// empty; the saved settings are what the console process loads in RunNotebook.
        /// </summary>
        public NotebookTests()
        {
            _home = TestData.NewDataHome();
            var notesData = Path.Combine(_home, "NotesData");
            Directory.CreateDirectory(notesData);
            System.IO.File.WriteAllText(Path.Combine(notesData, "user.id"), User + "\n" + Password + "\n");
            System.IO.File.WriteAllText(Path.Combine(notesData, "notebook.nsf"), "");
            Environment.SetEnvironmentVariable("NOTES_DATA", notesData);
            Environment.SetEnvironmentVariable("GOOGLE_DATA", Path.Combine(_home, "GoogleData"));
            NotesSession.CloseCurrent();

            var settings = new Settings(true);
            settings.GoogleUser = Account;
            settings.LotusPasswd = Password;
            settings.CalendarEnabledComp = false;
            settings.NbEnabledComp = true;
            settings.NbLotusDbType = AddrBookType.ManualDatabase;
            settings.NbLotusIsLocalDb = true;
            settings.NbLotusDatabase = "notebook.nsf";
            settings.Save();
        }

        /// <summary>
        /// The session is closed before the environment variables are cleared, so no database stays
        /// open while the next test sets its own paths.
        /// </summary>
        public void Dispose()
        {
            NotesSession.CloseCurrent();
            Environment.SetEnvironmentVariable("NOTES_DATA", null);
            Environment.SetEnvironmentVariable("GOOGLE_DATA", null);
        }

        #region Notes side

        /// <summary>
        /// Each call closes the current session and resolves the notebook from freshly loaded
        /// settings.
        /// </summary>
        private static NotesDatabase OpenNotebook()
        {
            NotesSession.CloseCurrent();
            return LotusHelper.GetNotebookDatabase(new Settings(false));
        }

        /// <summary>A journal entry as the Notes client makes one; html != null gives a MIME body, else rich text.</summary>
        private static string AddJournalEntry(string subject, string text, string html, params string[] categories)
        {
            using (var db = OpenNotebook())
            using (var doc = db.CreateDocument())
            {
                // Form JournalEntry is what puts the document into the ($Journal) view that
                // JournalEntries reads.
                LotusHelper.ReplaceItemValue(doc, "Form", "JournalEntry");
                LotusHelper.ReplaceItemValue(doc, "Subject", subject);
                if (categories.Length > 0)
                    LotusHelper.ReplaceItemValue(doc, "Categories", categories);
                if (html == null)
                {
                    using (var rt = doc.CreateRichTextItem("Body"))
                        LotusHelper.WriteStringToRtf(text, rt);
                }
                else
                {
                    // With ConvertMime off the body is stored as MIME instead of being converted
                    // to rich text, so the HTML stays as written.
                    NotesSession.Current.ConvertMime = false;
                    using (var mime = doc.CreateMimeEntity("Body"))
                    {
                        var stream = NotesSession.Current.CreateStream();
                        stream.WriteText(html, EOL_TYPE.EOL_NONE);
                        // The stream is rewound to 0 after writing; otherwise SetContentFromText
                        // would start reading at its end.
                        stream.Position = 0;
                        mime.SetContentFromText(stream, "text/html; charset=UTF-8", MIME_ENCODING.ENC_NONE);
                        stream.Close();
                    }
                }
                Assert.True(doc.Save(true, false, true));
                // The UNID is what EditJournalEntry and DeleteJournalEntry take to find the entry
                // again.
                return doc.UniversalID;
            }
        }

        /// <summary>Subject to (categories, body) of every journal entry.</summary>
        private static Dictionary<string, Tuple<string, string>> JournalEntries()
        {
            var entries = new Dictionary<string, Tuple<string, string>>();
            using (var db = OpenNotebook())
            using (var view = db.GetView("($Journal)", false))
            {
                // The next document is fetched before the current one is disposed, because
                // GetNextDocument works relative to it.
                var doc = view.GetFirstDocument();
                while (doc != null)
                {
                    NotesSession.Current.ConvertMime = false;
                    string body;
                    using (var item = doc.GetFirstItem("Body"))
                    {
                        // Gives null with no Body item. A MIME body gives the concatenated text
                        // parts, and rich text gives the item's Text.
                        body = item == null ? null
                            : item.Type == IT_TYPE.MIME_PART ? string.Concat(AllMimeTexts(item.GetMimeEntity()))
                            : item.Text;
                    }
                    // Keyed by the first Subject value, so two entries with the same subject keep
                    // only the later one; several categories are joined with ";", e.g. Work and
                    // Home give "Work;Home".
                    entries[LotusHelper.GetItemValue<string>(doc, "Subject", true)[0]] = Tuple.Create(
                        string.Join(";", LotusHelper.GetItemValue<string>(doc, "Categories", true)), body);
                    var next = view.GetNextDocument(doc);
                    doc.Dispose();
                    doc = next;
                }
            }
            return entries;
        }

        /// <summary>
        /// Depth first: each sibling yields its own content if its type is text, then everything
        /// under its first child, before moving on to the next sibling.
        /// </summary>
        private static IEnumerable<string> AllMimeTexts(NotesMimeEntity mime)
        {
            for (; mime != null; mime = mime.GetNextSibling())
            {
                if (mime.ContentType == "text")
                    yield return mime.ContentAsText;
                foreach (var t in AllMimeTexts(mime.GetFirstChildEntity()))
                    yield return t;
            }
        }

        private static void EditJournalEntry(string unid, string subject)
        {
            using (var db = OpenNotebook())
            using (var doc = db.GetDocumentByUNID(unid))
            {
                LotusHelper.ReplaceItemValue(doc, "Subject", subject);
                Assert.True(doc.Save(true, false, true));
            }
        }

        private static void DeleteJournalEntry(string unid)
        {
            using (var db = OpenNotebook())
            using (var doc = db.GetDocumentByUNID(unid))
                Assert.True(doc.Remove(true));
        }

        #endregion

        #region Drive side

        /// <summary>
        /// Built from the saved settings, so it talks to the same account as the console.
        /// </summary>
        private static DriveService Drive()
        {
            var initializer = GoogleAuthHelper.CreateServiceInitiator(new Settings(false), false, false, CancellationToken.None, null, null, null);
            return new DriveService(initializer);
        }

        /// <summary>
        /// Children.List returns only ids, so each child is fetched again for title, type and
        /// labels; trashed files are dropped, so files deleted by the sync no longer count.
        /// </summary>
        private static List<File> Children(DriveService drive, string folderId)
        {
            var list = drive.Children.List(folderId).Execute();
            return list.Items.Select(c => drive.Files.Get(c.Id).Execute()).Where(f => f.Labels.Trashed != true).ToList();
        }

        private static File Child(DriveService drive, string folderId, string title)
        {
            // Fails unless exactly one non-trashed child has this title.
            return Assert.Single(Children(drive, folderId), f => f.Title == title);
        }

        private static string Content(DriveService drive, File file)
        {
            // Native Google documents come with export links, so their HTML export is read; other
            // files are read from DownloadUrl. The result is awaited with .Result.
            var url = file.ExportLinks != null && file.ExportLinks.ContainsKey("text/html") ? file.ExportLinks["text/html"] : file.DownloadUrl;
            return drive.HttpClient.GetStringAsync(url).Result;
        }

        /// <summary>A file made in Drive as a user would: metadata, then its content (none for a folder).</summary>
        private static File AddDriveFile(DriveService drive, string folderId, string title, string mimeType, string content, string contentType)
        {
            var file = drive.Files.Insert(new File { Title = title, MimeType = mimeType, Parents = new List<ParentReference> { new ParentReference { Id = folderId } } }).Execute();
            // A folder gets no upload; for a file the upload's ResponseBody gives the metadata
            // after the content was written.
            if (content == null)
                return file;
            var upload = drive.Files.Update(new File(), file.Id, new MemoryStream(Encoding.UTF8.GetBytes(content)), contentType);
            upload.Upload();
            return upload.ResponseBody;
        }

        #endregion

        /// <summary>
        /// The session is closed so the console process can open the notebook. A run passes only if
        /// the second output is empty and the first contains the completion message; that first
        /// output is returned.
        /// </summary>
        private static string RunNotebook()
        {
            NotesSession.CloseCurrent();
            var output = TestData.RunConsole(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "/notebook");
            Assert.Equal("", output.Item2);
            Assert.Contains(Lang.Log_ProgSyncCompleted, output.Item1);
            return output.Item1;
        }

        /// <summary>
        /// Builds the expected summary line the same way the log does. Argument order is Drive new,
        /// updated to Drive, Drive deleted, Notes new, updated to Notes, Notes deleted. So
        /// Summary(3, 0, 0, 0, 0, 0) means three files created in Drive.
        /// </summary>
        private static string Summary(int googleNew, int toGoogle, int googleDel, int lotusNew, int toLotus, int lotusDel)
        {
            var info = new ProgressInfo { GoogleNew = googleNew, UpdatedToGoogle = toGoogle, GoogleDel = googleDel, LotusNew = lotusNew, UpdatedToLotus = toLotus, LotusDel = lotusDel };
            return string.Format(Lang.Log_NbEngContacts, info.GetSummary());
        }

        [Fact]
        public void Console_JournalEntriesBecomeDriveFilesWithCategoryFolders_SecondRunChangesNothing()
        {
            AddJournalEntry("Kickoff", "Agenda\nPeople", null, "Work");
            AddJournalEntry("Budget", null, "<p>Total: <b>120</b> EUR</p>", "Work");
            AddJournalEntry("Groceries", "Milk", null);

            var output = RunNotebook();

            // Category Work becomes a folder holding Kickoff and Budget, while uncategorised
            // Groceries sits directly in the main folder.
            Assert.Contains(Summary(3, 0, 0, 0, 0, 0), output);
            var drive = Drive();
            var main = Child(drive, "root", "Lotus Notebook");
            Assert.Equal(FolderMime, main.MimeType);
            var inMain = Children(drive, main.Id);
            Assert.Equal(new[] { "Groceries", "Work" }, inMain.Select(f => f.Title).OrderBy(t => t));
            var work = Child(drive, main.Id, "Work");
            Assert.Equal(FolderMime, work.MimeType);
            Assert.Equal(new[] { "Budget", "Kickoff" }, Children(drive, work.Id).Select(f => f.Title).OrderBy(t => t));
            var budget = Child(drive, work.Id, "Budget");
            Assert.Equal("text/html", budget.MimeType);
            // The MIME body arrives verbatim as a text/html file, and rich text arrives as plain
            // text, compared after Trim.
            Assert.Equal("<p>Total: <b>120</b> EUR</p>", Content(drive, budget));
            Assert.Equal("Milk", Content(drive, Child(drive, main.Id, "Groceries")).Trim());
            Assert.Contains("Agenda", Content(drive, Child(drive, work.Id, "Kickoff")));
            // Modification dates from the first run; an equal dictionary after the second run
            // shows that no file was rewritten.
            var modified = inMain.Concat(Children(drive, work.Id)).ToDictionary(f => f.Id, f => f.ModifiedDate);

            output = RunNotebook();

            Assert.Contains(Summary(0, 0, 0, 0, 0, 0), output);
            var after = Children(drive, main.Id).Concat(Children(drive, work.Id)).ToDictionary(f => f.Id, f => f.ModifiedDate);
            Assert.Equal(modified, after);
            Assert.Equal(3, JournalEntries().Count);
        }

        [Fact]
        public void Console_DefaultMode_CarriesAddedEditedAndDeletedEntriesBothWays()
        {
            var kickoff = AddJournalEntry("Kickoff", "Agenda", null, "Work");
            var budget = AddJournalEntry("Budget", "120 EUR", null, "Work");
            AddJournalEntry("Groceries", "Milk", null);
            AddJournalEntry("Holidays", "Rome", null);
            var plans = AddJournalEntry("Plans", "Draft", null);
            RunNotebook();
            var drive = Drive();
            var main = Child(drive, "root", "Lotus Notebook");
            var work = Child(drive, main.Id, "Work");
            // Changes within five seconds of a sync's own writes count as that write.
            Thread.Sleep(6000);

            AddJournalEntry("Travel", "Train at 9", null, "Work");
            EditJournalEntry(kickoff, "Kickoff meeting");
            DeleteJournalEntry(budget);
            AddDriveFile(drive, work.Id, "Ideas", "text/plain", "More tests", "text/plain");
            var groceries = Child(drive, main.Id, "Groceries");
            var upload = drive.Files.Update(new File(), groceries.Id, new MemoryStream(Encoding.UTF8.GetBytes("Milk, eggs")), "text/plain");
            upload.Upload();
            Assert.Null(upload.GetProgress().Exception);
            drive.Files.Delete(Child(drive, main.Id, "Holidays").Id).Execute();
            // Changed on both sides: the later change wins.
            EditJournalEntry(plans, "Plans (Notes)");
            // This short pause makes the Drive rename later than the Notes edit, so the Drive
            // title has to win.
            Thread.Sleep(100);
            var plansFile = Child(drive, main.Id, "Plans");
            drive.Files.Update(new File { Title = "Plans (Drive)" }, plansFile.Id).Execute();

            var output = RunNotebook();

            // Travel is new in Drive, and the Kickoff rename goes to Drive. Budget is deleted in
            // Drive. Ideas is new in Notes, the Groceries content and the Plans title go to Notes
            // (two updates), and Holidays is deleted in Notes.
            Assert.Contains(Summary(1, 1, 1, 1, 2, 1), output);
            Assert.Equal("Plans (Drive)", drive.Files.Get(plansFile.Id).Execute().Title);
            Assert.Equal(new[] { "Ideas", "Kickoff meeting", "Travel" }, Children(drive, work.Id).Select(f => f.Title).OrderBy(t => t));
            Assert.Equal(new[] { "Groceries", "Plans (Drive)", "Work" }, Children(drive, main.Id).Select(f => f.Title).OrderBy(t => t));
            var entries = JournalEntries();
            Assert.Equal(new[] { "Groceries", "Ideas", "Kickoff meeting", "Plans (Drive)", "Travel" }, entries.Keys.OrderBy(k => k));
            // A file added in the Work folder becomes an entry with category Work and the file
            // content as its body.
            Assert.Equal(Tuple.Create("Work", "More tests"), entries["Ideas"]);
            Assert.Equal("Milk, eggs", entries["Groceries"].Item2);

            // A third run with nothing changed must count nothing.
            Assert.Contains(Summary(0, 0, 0, 0, 0, 0), RunNotebook());
        }

        [Fact]
        public void Console_NestedFoldersAreCategoriesAndGoogleDocStylesAreInlined()
        {
            var drive = Drive();
            // The main folder is made beforehand in Drive, so the sync has to use it rather than
            // make a second one; the last assert checks it ends up with one child.
            var main = drive.Files.Insert(new File { Title = "Lotus Notebook", MimeType = FolderMime }).Execute();
            var projects = AddDriveFile(drive, main.Id, "Projects", FolderMime, null, null);
            var alpha = AddDriveFile(drive, projects.Id, "Alpha", FolderMime, null, null);
            AddDriveFile(drive, alpha.Id, "Spec", "application/vnd.google-apps.document",
                "<html><head><style>.c1{font-weight:bold} p{color:red}</style></head>"
                + "<body><p class=\"c1\">Hello <img src=\"x.png\"></p></body></html>", "text/html");
            // The spaces around the backslash are dropped, so this entry lands in a folder Beta
            // beside Alpha under Projects.
            AddJournalEntry("Notes", "Beta notes", null, @" Projects \ Beta ");

            Assert.Contains(Summary(1, 0, 0, 1, 0, 0), RunNotebook());

            var entry = JournalEntries()["Spec"];
            // The nested folders give the category Projects\Alpha.
            Assert.Equal(@"Projects\Alpha", entry.Item1);
            // In the Google Doc body, the p rule and the c1 class rule are merged into one style
            // attribute, the head is gone, and img comes back as imgtmp.
            Assert.Equal("<p style=\"color:red;font-weight:bold\">Hello <imgtmp src=\"x.png\"></p>", entry.Item2);
            Assert.Equal(new[] { "Alpha", "Beta" }, Children(drive, projects.Id).Select(f => f.Title).OrderBy(t => t));
            Assert.Equal("Notes", Assert.Single(Children(drive, Child(drive, projects.Id, "Beta").Id)).Title);
            Assert.Single(Children(drive, main.Id));
        }

        [Fact]
        public void Console_OneWayToDriveWithRestore_RecreatesDeletedFileOnceAndTakesNothingFromDrive()
        {
            // One way from Notes to Drive, with restore, is saved before the first run so the
            // console loads it.
            var settings = new Settings(false);
            settings.NbSyncMode = SyncMode.OneWayLotusToGoogle;
            settings.NbOneWayRestore = true;
            settings.Save();
            AddJournalEntry("Kickoff", "Agenda", null);
            RunNotebook();
            var drive = Drive();
            var main = Child(drive, "root", "Lotus Notebook");
            drive.Files.Delete(Child(drive, main.Id, "Kickoff").Id).Execute();
            AddDriveFile(drive, main.Id, "Stray", "text/plain", "Not for Notes", "text/plain");

            // The first run recreates the deleted Kickoff file and ignores Stray; the second run
            // counts nothing, so the restore happens only once.
            Assert.Contains(Summary(1, 0, 0, 0, 0, 0), RunNotebook());
            Assert.Contains(Summary(0, 0, 0, 0, 0, 0), RunNotebook());

            Assert.Equal(new[] { "Kickoff", "Stray" }, Children(drive, main.Id).Select(f => f.Title).OrderBy(t => t));
            Assert.Equal("Agenda", Content(drive, Child(drive, main.Id, "Kickoff")).Trim());
            // Stray never reaches Notes in this mode.
            Assert.Equal(new[] { "Kickoff" }, JournalEntries().Keys);
        }

        [Fact]
        public void Console_TrialStartKeptInTheNotebookDatabase_EndsTheTrialBeforeAnySync()
        {
            AddJournalEntry("Kickoff", "Agenda", null);
            using (var db = OpenNotebook())
            using (var profile = db.GetProfileDocument("AldeMexNotebookIndex", Account))
            {
                LotusHelper.ReplaceItemValue(profile, "TrialStartedAtLNNotebook", DateTime.Now.AddDays(-40));
                Assert.True(profile.Save(true, false, true));
            }
            NotesSession.CloseCurrent();

            // Runs the console directly rather than through RunNotebook, because this run has to
            // fail.
            var output = TestData.RunConsole(_home, "/notebook");

            Assert.Contains(Lang.F1_Main_Msg_TrialExpired, output.Item2);
            Assert.DoesNotContain(Lang.Log_ProgSyncCompleted, output.Item1);
            // No main folder exists in Drive, so the sync never started.
            Assert.DoesNotContain(Children(Drive(), "root"), f => f.Title == "Lotus Notebook");
        }
    }
}
