/*
 * Exercises the Notes wrappers and LotusHelper against a local mail database in mail\jdoe.nsf. The
 * tests open it with the password from Settings, write items, rich text, attachments and response
 * documents, and read them back through views, search formulas and UNID lookups. The constructor
 * only prepares files and settings, and each test opens the database itself. Dispose closes the
 * session, so every test starts with none. Error cases are fixed here too: a wrong password gives
 * a COMException and leaves no session, and a missing mail database gives null while a missing
 * notebook throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ValbeRix;
using ValbeRix.Domino;
using Xunit;

namespace AldeMex.Tests
{
    /// <summary>
    /// The Lotus Notes side (wrappers and LotusHelper) on the Notes stand-in: each test gets its
    /// own NOTES_DATA with the ID file user.id and an empty mail database.
    /// </summary>
    public class NotesTests : IDisposable
    {
        private const string User = "CN=Jane Doe/O=Example";
        private const string Password = "Secret-1";
        /// <summary>
        /// Selection formulas for calendar and task documents;
        /// SearchFormulas_PickCalendarAndTaskDocuments shows which forms and items each one
        /// matches.
        /// </summary>
        private const string CalendarFormula = "Form=\"Appointment\" | Form=\"Notice\" | @IsAvailable(CalendarDateTime)";
        private const string TaskFormula = "((Form = \"Task\" | DueDateTime != \"\") & !(ExcludeFromView = \"T\") & form != \"Memo\")";

        private readonly string _home;
        private readonly Settings _settings;

        /// <summary>
        /// The mail database file starts empty, and user.id holds the user name and the password on
        /// two lines; nothing is opened until a test calls OpenMailDatabase.
        /// </summary>
        public NotesTests()
        {
            _home = TestData.NewDataHome();
            var notesData = Path.Combine(_home, "NotesData");
            Directory.CreateDirectory(Path.Combine(notesData, "mail"));
            File.WriteAllText(Path.Combine(notesData, "user.id"), User + "\n" + Password + "\n");
            File.WriteAllText(Path.Combine(notesData, "mail", "jdoe.nsf"), "");
            Environment.SetEnvironmentVariable("NOTES_DATA", notesData);
            NotesSession.CloseCurrent();

            _settings = new Settings(true);
            _settings.LotusDatabase = @"mail\jdoe.nsf";
            _settings.IsLocalDb = true;
            _settings.LotusPasswd = Password;
        }

        public void Dispose()
        {
            NotesSession.CloseCurrent();
            Environment.SetEnvironmentVariable("NOTES_DATA", null);
        }

        /// <summary>
        /// Items come as name, value pairs, e.g. ("Form", "Task", "Subject", "Call") sets two
        /// items; an odd count indexes past the end at items[i + 1].
        /// </summary>
        private static string SaveNew(NotesDatabase db, params object[] items)
        {
            using (var doc = db.CreateDocument())
            {
                for (int i = 0; i < items.Length; i += 2)
                    LotusHelper.ReplaceItemValue(doc, (string)items[i], items[i + 1]);
                Assert.True(doc.Save(true, false, true));
                return doc.UniversalID;
            }
        }

        /// <summary>
        /// The UNIDs are sorted so tests can compare them without depending on view order.
        /// </summary>
        private static List<string> ViewUnids(NotesDatabase db, string viewName)
        {
            var unids = new List<string>();
            using (var view = db.GetView(viewName, true))
            {
                var doc = view.GetFirstDocument();
                while (doc != null)
                {
                    unids.Add(doc.UniversalID);
                    var next = view.GetNextDocument(doc);
                    doc.Dispose();
                    doc = next;
                }
            }
            unids.Sort();
            return unids;
        }

        /// <summary>
        /// The NotesDateTime is built from the cutoff's string and then set to the exact DateTime
        /// through LSLocalTime. The search result is walked with LotusHelper.GetNextDocument and a
        /// running index starting at 1.
        /// </summary>
        private static List<string> SearchUnids(NotesDatabase db, string formula, DateTime cutoff)
        {
            var unids = new List<string>();
            using (var since = NotesSession.Current.CreateDateTime(cutoff.ToString()))
            {
                since.LSLocalTime = cutoff;
                using (var found = db.Search(formula, since, 0))
                {
                    int index = 1;
                    var doc = found.GetFirstDocument();
                    while (doc != null)
                    {
                        unids.Add(doc.UniversalID);
                        var next = LotusHelper.GetNextDocument(found, doc, ref index);
                        doc.Dispose();
                        doc = next;
                    }
                }
            }
            unids.Sort();
            return unids;
        }

        private static List<string> Sorted(params string[] unids)
        {
            var list = new List<string>(unids);
            list.Sort();
            return list;
        }

        [Fact]
        public void MailDatabase_DocumentsReadBackInANewSession()
        {
            var start = new DateTime(2030, 5, 6, 10, 30, 0);
            var attachment = Path.Combine(_home, "photo.jpg");
            var photo = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 };
            File.WriteAllBytes(attachment, photo);
            string appointmentUnid, taskUnid;

            using (var db = LotusHelper.OpenMailDatabase(_settings))
            {
                // Opening fills NotesUser from the ID file, and the organisation is the O= part of
                // that name.
                Assert.Equal(User, _settings.NotesUser);
                Assert.Equal("Example", _settings.NotesUserOrganization);
                using (var doc = db.CreateDocument())
                {
                    LotusHelper.ReplaceItemValue(doc, "Form", "Appointment");
                    LotusHelper.ReplaceItemValue(doc, "Subject", "Review");
                    LotusHelper.ReplaceItemValue(doc, "SequenceNum", 3);
                    LotusHelper.ReplaceItemValue(doc, "CalendarDateTime", start);
                    LotusHelper.ReplaceItemValue(doc, "Categories", new[] { "Work", "Project X" });
                    using (var body = doc.CreateRichTextItem("Body"))
                        LotusHelper.WriteStringToRtf("First line\nSecond line", body);
                    using (var files = doc.CreateRichTextItem("Files"))
                    using (files.EmbedObject(true, "", attachment, ""))
                    {
                    }
                    Assert.True(doc.Save(true, false, true));
                    appointmentUnid = doc.UniversalID;
                }
                taskUnid = SaveNew(db, "Form", "Task", "Subject", "Call", "DueDateTime", start.AddDays(1));
            }
            // Closing the session and checking IsInitialized means everything below is read
            // through a new session, from what was saved.
            NotesSession.CloseCurrent();
            Assert.False(NotesSession.IsInitialized);

            using (var db = LotusHelper.OpenMailDatabase(_settings))
            {
                using (var doc = db.GetDocumentByUNID(appointmentUnid))
                {
                    Assert.Equal("Review", LotusHelper.GetItemValue<string>(doc, "Subject")[0]);
                    // The integer 3 comes back as the double 3.0.
                    Assert.Equal(3.0, LotusHelper.GetItemValue<double>(doc, "SequenceNum")[0]);
                    Assert.Equal(new List<DateTime> { start }, LotusHelper.GetDatesField(doc, "CalendarDateTime"));
                    Assert.Equal(new List<string> { "Work", "Project X" }, LotusHelper.GetItemValueString(doc, "Categories"));
                    using (var item = doc.GetFirstItem("Body"))
                    {
                        Assert.Equal(IT_TYPE.RICHTEXT, item.Type);
                        // The line feed written comes back as CR LF.
                        Assert.Equal("First line\r\nSecond line", new NotesRichTextItem(item).GetUnformattedText());
                    }
                    var extracted = Path.Combine(_home, "extracted.jpg");
                    using (var embedded = doc.GetEmbeddedObject("photo.jpg"))
                        embedded.ExtractFile(extracted);
                    Assert.Equal(photo, File.ReadAllBytes(extracted));
                }
                using (var task = db.GetDocumentByUNID(taskUnid))
                    Assert.Equal("Call", LotusHelper.GetItemValue(task, "Subject"));

                Assert.Equal(new List<string> { appointmentUnid }, ViewUnids(db, "($Calendar)"));
                Assert.Equal(new List<string> { taskUnid }, ViewUnids(db, "($ToDo)"));
            }
        }

        [Fact]
        public void SearchFormulas_PickCalendarAndTaskDocuments()
        {
            var date = new DateTime(2030, 1, 2, 9, 0, 0);
            using (var db = LotusHelper.OpenMailDatabase(_settings))
            {
                var appointment = SaveNew(db, "Form", "Appointment", "CalendarDateTime", date);
                var notice = SaveNew(db, "Form", "Notice");
                var otherWithCalendarDate = SaveNew(db, "Form", "Other", "CalendarDateTime", date);
                var task = SaveNew(db, "Form", "Task");
                var otherWithDueDate = SaveNew(db, "Form", "Other", "DueDateTime", date);
                SaveNew(db, "Form", "Memo", "DueDateTime", date);
                SaveNew(db, "Form", "Task", "ExcludeFromView", "T");

                var before = DateTime.Now.AddDays(-1);
                // Notice matches on its form alone, and Other matches because CalendarDateTime
                // exists. For tasks, Other matches on DueDateTime, while Memo and the task with
                // ExcludeFromView "T" are left out.
                Assert.Equal(Sorted(appointment, notice, otherWithCalendarDate), SearchUnids(db, CalendarFormula, before));
                Assert.Equal(Sorted(task, otherWithDueDate), SearchUnids(db, TaskFormula, before));
            }
        }

        [Fact]
        public void Search_CutoffLeavesOutDocumentsSavedBefore()
        {
            using (var db = LotusHelper.OpenMailDatabase(_settings))
            {
                var older = SaveNew(db, "Form", "Task");
                DateTime cutoff;
                using (var doc = db.GetDocumentByUNID(older))
                    cutoff = doc.LastModified;
                var newer = SaveNew(db, "Form", "Task");

                // The cutoff is the older document's own LastModified, so only the document saved
                // after it comes back.
                Assert.Equal(Sorted(newer), SearchUnids(db, TaskFormula, cutoff));
            }
        }

        [Fact]
        public void Remove_ThenLookupByUnidGivesNull()
        {
            using (var db = LotusHelper.OpenMailDatabase(_settings))
            {
                var unid = SaveNew(db, "Form", "Task");
                using (var doc = db.GetDocumentByUNID(unid))
                    Assert.True(doc.Remove(true));

                // After Remove, a lookup by UNID gives null rather than throwing.
                Assert.Null(db.GetDocumentByUNID(unid));
            }
        }

        [Fact]
        public void WrongPassword_RaisesTheComErrorTheConsoleChecks()
        {
            _settings.LotusPasswd = "wrong";

            var e = Assert.Throws<COMException>(() => LotusHelper.OpenMailDatabase(_settings));

            // Both the numeric ErrorCode and a message mentioning a password are checked, and the
            // failed login must not leave a session behind.
            Assert.Equal(-2147217504, e.ErrorCode);
            Assert.Contains("passw", e.Message.ToLower());
            Assert.False(NotesSession.IsInitialized);
        }

        [Fact]
        public void CheckCredentials_ChecksThePasswordAndKeepsTheCurrentSession()
        {
            // CheckCredentials is tried with a wrong and then the right password on a copy of the
            // settings. Across both calls the session opened here stays the same object.
            LotusHelper.ConnectLotusNotes(_settings);
            var current = NotesSession.Current;
            var typed = new Settings(_settings) { LotusPasswd = "wrong" };

            Assert.Throws<COMException>(() => LotusHelper.CheckCredentials(typed));
            typed.LotusPasswd = Password;
            LotusHelper.CheckCredentials(typed);

            Assert.Same(current, NotesSession.Current);
        }

        [Fact]
        public void MissingDatabase_MailGivesNullNotebookThrows()
        {
            _settings.LotusDatabase = @"mail\nosuch.nsf";
            _settings.NbLotusDbType = AddrBookType.ManualDatabase;
            _settings.NbLotusIsLocalDb = true;
            _settings.NbLotusDatabase = "journal.nsf";

            // A missing mail database gives null, but a missing notebook throws
            // NotesDatabaseException; once journal.nsf exists it opens.
            Assert.Null(LotusHelper.OpenMailDatabase(_settings));
            Assert.Throws<NotesDatabaseException>(() => LotusHelper.GetNotebookDatabase(_settings));

            File.WriteAllText(Path.Combine(_home, "NotesData", "journal.nsf"), "");
            using (var db = LotusHelper.GetNotebookDatabase(_settings))
                Assert.True(db.IsOpen());
        }

        [Fact]
        public void GetExecutablePath_FindsTheNotesProgramFolder()
        {
            // Some path is found even without notes.ini. With a NotesProgram entry naming a folder
            // that holds notes.exe, the result contains that folder's full path.
            Assert.NotNull(LotusHelper.GetExecutablePath());

            var program = Path.Combine(_home, "Notes");
            Directory.CreateDirectory(program);
            File.WriteAllText(Path.Combine(program, "notes.exe"), "");
            File.WriteAllText(Path.Combine(_home, "NotesData", "notes.ini"), "[Notes]\nNotesProgram=" + program + "\n");

            Assert.Contains(Path.GetFullPath(program), LotusHelper.GetExecutablePath());
        }

        [Fact]
        public void ItemReaders_MissingItem()
        {
            using (var db = LotusHelper.OpenMailDatabase(_settings))
            using (var doc = db.CreateDocument())
            {
                // Missing items behave differently per reader. Dates give null, and GetItemValue
                // with false gives null. The default gives a list with one empty string, the
                // non-generic one gives "", and GetItemValueArr gives an empty result.
                Assert.Null(LotusHelper.GetDatesField(doc, "StartDateTime"));
                Assert.Null(LotusHelper.GetItemValue<string>(doc, "Subject", false));
                Assert.Equal(new List<string> { "" }, LotusHelper.GetItemValue<string>(doc, "Subject"));
                Assert.Equal("", LotusHelper.GetItemValue(doc, "Subject"));
                Assert.Empty(LotusHelper.GetItemValueArr(doc, "Categories"));
            }
        }

        [Fact]
        public void GetResponses_ByDocumentAndByUnid()
        {
            using (var db = LotusHelper.OpenMailDatabase(_settings))
            {
                var parentUnid = SaveNew(db, "Form", "Task");
                var responses = new List<string>();
                using (var parent = db.GetDocumentByUNID(parentUnid))
                {
                    for (int i = 0; i < 2; i++)
                    {
                        using (var response = db.CreateDocument())
                        {
                            LotusHelper.ReplaceItemValue(response, "Form", "TaskNotice");
                            response.MakeResponse(parent);
                            Assert.True(response.Save(true, false, true));
                            responses.Add(response.UniversalID);
                        }
                    }
                    // Looking up by document gives both responses; the loop below repeats the
                    // lookup by UNID alone.
                    using (var byDocument = LotusHelper.GetResponses(db, parent, null))
                        Assert.Equal(2, byDocument.Count);
                }
                responses.Sort();

                var found = new List<string>();
                using (var byUnid = LotusHelper.GetResponses(db, null, parentUnid))
                {
                    int index = 1;
                    var doc = byUnid.GetFirstDocument();
                    while (doc != null)
                    {
                        Assert.True(doc.IsResponse);
                        Assert.Equal(parentUnid, doc.ParentDocumentUNID);
                        found.Add(doc.UniversalID);
                        var next = LotusHelper.GetNextDocument(byUnid, doc, ref index);
                        doc.Dispose("test");
                        doc = next;
                    }
                }
                found.Sort();
                Assert.Equal(responses, found);
                // A UNID that matches no document gives null instead of an empty collection.
                Assert.Null(LotusHelper.GetResponses(db, null, "0123456789ABCDEF0123456789ABCDEF"));
            }
        }

        [Fact]
        public void InteropVersion6_WorksThroughTheDomino6Interface()
        {
            // Interop version 6 opens through Db6 and leaves Db8 null, while documents and views
            // work as with the default.
            _settings.InteropVersion = 6;

            using (var db = LotusHelper.OpenMailDatabase(_settings))
            {
                Assert.NotNull(db.Db6);
                Assert.Null(db.Db8);
                var unid = SaveNew(db, "Form", "Task", "Subject", "Six");
                using (var doc = db.GetDocumentByUNID(unid))
                    Assert.Equal("Six", LotusHelper.GetItemValue<string>(doc, "Subject")[0]);
                Assert.Equal(new List<string> { unid }, ViewUnids(db, "($ToDo)"));
            }
        }
    }
}
