/*
 * Tests the two-way calendar sync between a Notes mail database and Google Calendar, each on local
 * data folders found through NOTES_DATA and GOOGLE_DATA. The constructor builds a fresh data home
 * with an ID file, an empty mail database and saved settings, and Dispose clears the two variables
 * again. End-to-end tests write Notes documents through the helpers or Google events through a
 * CalendarService. They then sync, either as a separate console process (TestData.RunConsole) or
 * in this process (Sync), and compare the summary line built by Counts. The rest call the time
 * zone, recurrence, index, lock and conflict code directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using ValbeRix;
using ValbeRix.Domino;
using ValbeRix.Google.Service;
using Xunit;

namespace AldeMex.Tests
{
    /// <summary>
    /// The calendar sync (AldeMexCmd /events) on the Notes and Google Calendar stand-ins: each test
    /// has its own data folder, NOTES_DATA with a mail database, and GOOGLE_DATA.
    /// </summary>
    public class CalendarTests : IDisposable
    {
        /// <summary>
        /// Notes user written into user.id; also used as chair, as the sole invitee of the
        /// invitation and as index owner.
        /// </summary>
        private const string User = "CN=Jane Doe/O=Example";
        /// <summary>
        /// Second line of user.id and the saved Notes password; WrongNotesPassword changes only the
        /// saved copy.
        /// </summary>
        private const string Password = "Secret-1";
        /// <summary>
        /// Google account, also the default calendar id and the key of the Notes profile documents
        /// for the index, trial and lock.
        /// </summary>
        private const string Account = "jane.doe@example.com";
        /// <summary>
        /// Notes zone string that GetGoogleTimeZoneByLotus maps to Europe/Berlin, as the time zone
        /// test checks.
        /// </summary>
        private const string BerlinZone = "Z=-1 DO=1 DL=3 -1 1 10 -1 1 ZX=25 ZN=W. Europe";

        private readonly string _home;
        /// <summary>
        /// Relative to today, so every run uses different dates; all test entries start on or after
        /// this day.
        /// </summary>
        private readonly DateTime _day = DateTime.Today.AddDays(3);

        public CalendarTests()
        {
            // A new folder per test, so no Notes database, Google data or settings carry over
            // between tests.
            _home = TestData.NewDataHome();
            var notesData = Path.Combine(_home, "NotesData");
            Directory.CreateDirectory(Path.Combine(notesData, "mail"));
            // The ID file holds the user name and password on two lines.
            File.WriteAllText(Path.Combine(notesData, "user.id"), User + "\n" + Password + "\n");
            // An empty file is enough for the mail database that LotusDatabase points at.
            File.WriteAllText(Path.Combine(notesData, "mail", "jdoe.nsf"), "");
            Environment.SetEnvironmentVariable("NOTES_DATA", notesData);
            Environment.SetEnvironmentVariable("GOOGLE_DATA", Path.Combine(_home, "GoogleData"));
            // Drops any Notes session left from an earlier test, so the next connection sees this
            // test's NOTES_DATA.
            NotesSession.CloseCurrent();

            // Settings saved here are what the helpers load with Settings(false) and what the
            // console runs read.
            var settings = new Settings(true);
            settings.GoogleUser = Account;
            settings.GoogleDefCalendar = Account;
            settings.LotusDatabase = @"mail\jdoe.nsf";
            settings.IsLocalDb = true;
            settings.LotusPasswd = Password;
            settings.CalendarEnabledComp = true;
            settings.Save();
        }

        public void Dispose()
        {
            NotesSession.CloseCurrent();
            Environment.SetEnvironmentVariable("NOTES_DATA", null);
            Environment.SetEnvironmentVariable("GOOGLE_DATA", null);
        }

        #region Helpers

        /// <summary>
        /// Builds the exact summary text a run prints: Google new, updated, deleted, then Notes
        /// new, updated, deleted, put into the Log_AslErrorCalendars template. Counts(2, 0, 0, 2,
        /// 0, 0) means two entries written to Google and two created in Notes.
        /// </summary>
        private static string Counts(int googleNew, int googleUpd, int googleDel, int notesNew, int notesUpd, int notesDel)
        {
            return string.Format(Lang.Log_AslErrorCalendars, string.Format("Google: {0} new, {1} updated, {2} deleted; Notes: {3} new, {4} updated, {5} deleted",
                googleNew, googleUpd, googleDel, notesNew, notesUpd, notesDel));
        }

        /// <summary>One calendar run in this process, as the console starts it; gives the counts.</summary>
        private static string Sync(SyncMode mode = SyncMode.TwoWaySelectNewer)
        {
            // Loads the saved settings and overrides only the sync mode for this run.
            var settings = new Settings(false);
            settings.SyncMode = mode;
            var main = new AldeMexMain { Settings = settings };
            var type = new SyncType();
            type.SetType(SyncType.Types.Events, false);
            // Syncs events only and fails the test unless the run ends with status Ok.
            Assert.Equal(AldeMexMain.Status.Ok, main.Process(null, type, true, false));
            string result = main.GetSyncResultText(type, false);
            // Saving after the run keeps what the run stored in settings for the next
            // Settings(false).
            settings.Save();
            main.Free();
            return result;
        }

        private static CalendarService Google()
        {
            // Built from the saved settings on each call, so it always acts for the configured
            // account.
            return new CalendarService(GoogleAuthHelper.CreateServiceInitiator(new Settings(false), false, false, CancellationToken.None, null, null, null));
        }

        private static List<Event> GoogleEvents()
        {
            // Events with status cancelled are left out, so deleted events don't count as present.
            return Google().Events.List(Account).Execute().Items.Where(e => e.Status != "cancelled").ToList();
        }

        private static NotesDatabase OpenDb()
        {
            var settings = new Settings(false);
            // Connects first; OpenMailDatabase opens the LotusDatabase path from the same
            // settings. Callers dispose the result.
            LotusHelper.ConnectLotusNotes(settings);
            return LotusHelper.OpenMailDatabase(settings);
        }

        /// <summary>
        /// items alternate item name and value, so i steps by two; a parent makes the new document
        /// its response. Returns the UNID of the saved document.
        /// </summary>
        private static string Save(NotesDatabase db, NotesDocument parent, params object[] items)
        {
            using (var doc = db.CreateDocument())
            {
                for (int i = 0; i < items.Length; i += 2)
                    LotusHelper.ReplaceItemValue(doc, (string)items[i], items[i + 1]);
                if (parent != null)
                    doc.MakeResponse(parent);
                doc.Save(true, false, false);
                return doc.UniversalID;
            }
        }

        private string LocalZone()
        {
            // Notes zone string for the machine's local zone, taken at _day so its daylight saving
            // state applies.
            return TimeZoneHelper.GetLotusTimeZone(TimeZoneHelper.LocalTimeZoneLikeGoogle, _day);
        }

        /// <summary>A meeting with two invitees and a location at _day 10:00-11:00, as a Notes client writes it.</summary>
        private string Meeting(NotesDatabase db, string subject)
        {
            // AppointmentType 3 chaired by the user; RequiredAttendees mixes a Notes name and an
            // address, while INetRequiredNames holds the addresses the Google copy is expected to
            // show.
            return Save(db, null, "Form", "Appointment", "AppointmentType", "3", "Subject", subject, "Location", "Room 4",
                "Chair", User, "Principal", User, "PostedDate", DateTime.Now,
                "RequiredAttendees", new[] { "CN=John Smith/O=Acme", "ann@example.com" }, "INetRequiredNames", new[] { "john.smith@acme.com", "ann@example.com" },
                "StartDateTime", _day.AddHours(10), "EndDateTime", _day.AddHours(11), "CalendarDateTime", _day.AddHours(10),
                "StartTimeZone", LocalZone(), "EndTimeZone", LocalZone());
        }

        /// <summary>A weekly meeting of four instances (Berlin zone, times kept local): the parent with the rule and one response with the instances.</summary>
        private string Weekly(NotesDatabase db, DateTime first)
        {
            // Four starts a week apart: a first start on a Monday 09:00 gives four Mondays at
            // 09:00, each ending at 09:30.
            var dates = Enumerable.Range(0, 4).Select(i => first.AddDays(7 * i)).ToArray();
            var ends = dates.Select(d => d.AddMinutes(30)).ToArray();
            // The parent carries the rule: RepeatAdjust is the numeric DayOfWeek of the first
            // start (Sunday 0), RepeatUntil the date of the fourth start.
            string unid = Save(db, null, "Form", "Appointment", "AppointmentType", "0", "Subject", "Weekly sync", "Repeats", "1",
                "RepeatUnit", "W", "RepeatInterval", "1", "RepeatAdjust", new[] { ((int)first.DayOfWeek).ToString(CultureInfo.InvariantCulture) },
                "RepeatUntil", dates[3].Date, "RepeatDates", dates, "RepeatInstanceDates", dates, "RepeatEndDates", ends,
                "StartDateTime", first, "EndDateTime", first.AddMinutes(30), "StartTimeZone", BerlinZone, "EndTimeZone", BerlinZone);
            // The parent is looked up again so the second document can be saved as its response
            // holding the instance date lists.
            using (var parent = db.GetDocumentByUNID(unid))
                Save(db, parent, "Form", "Appointment", "AppointmentType", "0", "Subject", "Weekly sync", "CalendarDateTime", dates,
                    "StartDateTime", dates, "EndDateTime", ends, "RepeatInstanceDates", dates, "StartTimeZone", BerlinZone);
            return unid;
        }

        private static Event Timed(string summary, DateTime start)
        {
            // No TimeZone is set, so the start is given only as a DateTime; the event lasts one
            // hour.
            return new Event { Summary = summary, Start = new EventDateTime { DateTime = start }, End = new EventDateTime { DateTime = start.AddHours(1) } };
        }

        private static string Item(NotesDatabase db, string unid, string item)
        {
            // Returns null when no document has the UNID, otherwise the item value as text.
            using (var doc = db.GetDocumentByUNID(unid))
                return doc == null ? null : LotusHelper.GetItemValue(doc, item).ToString();
        }

        private static List<string> CalendarUnids(NotesDatabase db, string subject)
        {
            var res = new List<string>();
            // Walks every Appointment document and keeps non-response ones whose Subject matches
            // exactly, so instance responses of a repeating entry are not counted.
            using (var coll = db.Search("Form=\"Appointment\"", null, 0))
            {
                var doc = coll.GetFirstDocument();
                while (doc != null)
                {
                    if (LotusHelper.GetItemValue(doc, "Subject").ToString() == subject && !doc.IsResponse)
                        res.Add(doc.UniversalID);
                    // The next document must be fetched before the current one is disposed, since
                    // it is found from the current one.
                    var next = coll.GetNextDocument(doc);
                    doc.Dispose();
                    doc = next;
                }
            }
            return res;
        }

        #endregion

        [Fact]
        public void Events_CreatesTheNotesEntriesInGoogle_SecondRunChangesNothing()
        {
            using (var db = OpenDb())
            {
                // Four Notes entries follow: a meeting, an all-day event (type 2), a weekly series
                // and an invitation chaired by someone else.
                Meeting(db, "Project meeting");
                Save(db, null, "Form", "Appointment", "AppointmentType", "2", "Subject", "Holiday", "StartDateTime", _day.AddDays(1).AddHours(4),
                    "EndDateTime", _day.AddDays(1).AddHours(20), "CalendarDateTime", _day.AddDays(1).AddHours(4), "StartTimeZone", LocalZone());
                Weekly(db, _day.AddDays(2).AddHours(9));
                Save(db, null, "Form", "Appointment", "AppointmentType", "3", "Subject", "Invitation", "Chair", "CN=John Smith/O=Acme",
                    "RequiredAttendees", new[] { User }, "StartDateTime", _day.AddHours(14), "EndDateTime", _day.AddHours(15),
                    "CalendarDateTime", _day.AddHours(14), "StartTimeZone", LocalZone(), "EndTimeZone", LocalZone());
            }
            // Closes this process's Notes session before the console process opens the database.
            NotesSession.CloseCurrent();

            var output = TestData.RunConsole(_home, "/events");

            Assert.Contains(Lang.Log_ProgSyncCompleted, output.Item1);
            // All four entries are new in Google and nothing is written to Notes.
            Assert.Contains(Counts(4, 0, 0, 0, 0, 0), output.Item1);
            var events = GoogleEvents();
            // An invitation: the calendar's own address stands among the attendees.
            Assert.Contains(Account, events.Single(e => e.Summary == "Invitation").Attendees.Select(a => a.Email));
            var meeting = events.Single(e => e.Summary == "Project meeting");
            Assert.Equal("Room 4", meeting.Location);
            Assert.Equal(new[] { "ann@example.com", "john.smith@acme.com" }, meeting.Attendees.Select(a => a.Email).OrderBy(a => a));
            // Compared in UTC so the offset Google returns does not matter.
            Assert.Equal(_day.AddHours(10).ToUniversalTime(), meeting.Start.DateTime.Value.ToUniversalTime());
            Assert.Equal(_day.AddHours(11).ToUniversalTime(), meeting.End.DateTime.Value.ToUniversalTime());
            var holiday = events.Single(e => e.Summary == "Holiday");
            // The all-day entry becomes a date-only event whose end is the following day: written
            // 04:00-20:00 on _day+1, it reads _day+1 to _day+2.
            Assert.Equal(_day.AddDays(1).ToString("yyyy-MM-dd"), holiday.Start.Date);
            Assert.Equal(_day.AddDays(2).ToString("yyyy-MM-dd"), holiday.End.Date);
            var weekly = events.Single(e => e.Summary == "Weekly sync");
            Assert.Equal("Europe/Berlin", weekly.Start.TimeZone);
            // BYDAY takes the first two letters of the English day name in upper case, e.g.
            // Wednesday gives WE.
            Assert.StartsWith("RRULE:FREQ=WEEKLY;BYDAY=" + _day.AddDays(2).DayOfWeek.ToString().Substring(0, 2).ToUpperInvariant(), weekly.Recurrence.Single());
            var instances = Google().Events.Instances(Account, weekly.Id).Execute().Items;
            // The four expanded instances must fall at 09:00 on the same days the Notes series was
            // written with.
            Assert.Equal(Enumerable.Range(0, 4).Select(i => _day.AddDays(2 + 7 * i).AddHours(9).ToUniversalTime()),
                instances.Select(i => i.Start.DateTime.Value.ToUniversalTime()));

            output = TestData.RunConsole(_home, "/events");

            Assert.Contains(Counts(0, 0, 0, 0, 0, 0), output.Item1);
            // Unchanged Updated stamps show the second run rewrote no Google event.
            Assert.Equal(events.Select(e => e.Updated), GoogleEvents().Select(e => e.Updated));
        }

        [Fact]
        public void TwoWay_CarriesNewEditedAndDeletedEntriesOfBothSides()
        {
            string edited, deleted;
            using (var db = OpenDb())
            {
                edited = Meeting(db, "Notes edits me");
                deleted = Meeting(db, "Notes deletes me");
            }
            // Two Google events are added before the first sync, so it counts two new on each
            // side.
            var google = Google();
            google.Events.Insert(Timed("Google edits me", _day.AddHours(14)), Account).Execute();
            google.Events.Insert(Timed("Google deletes me", _day.AddHours(16)), Account).Execute();
            Assert.Equal(Counts(2, 0, 0, 2, 0, 0), Sync());

            // Later than the 5 seconds within which times count as equal.
            Thread.Sleep(6000);
            using (var db = OpenDb())
            {
                using (var doc = db.GetDocumentByUNID(edited))
                {
                    LotusHelper.ReplaceItemValue(doc, "Subject", "Edited in Notes");
                    doc.Save(true, false, false);
                }
                using (var doc = db.GetDocumentByUNID(deleted))
                    doc.Remove(true);
            }
            var events = GoogleEvents();
            var edit = events.Single(e => e.Summary == "Google edits me");
            edit.Location = "Room 7";
            google.Events.Update(edit, Account, edit.Id).Execute();
            google.Events.Delete(Account, events.Single(e => e.Summary == "Google deletes me").Id).Execute();
            google.Events.Insert(Timed("New in Google", _day.AddHours(18)), Account).Execute();

            // Google gets the Notes edit and delete; Notes gets the new Google event, the Room 7
            // edit and the Google delete: Counts(0, 1, 1, 1, 1, 1).
            Assert.Equal(Counts(0, 1, 1, 1, 1, 1), Sync());

            // Ordinal order keeps the expected array fixed; both deleted entries are gone.
            Assert.Equal(new[] { "Edited in Notes", "Google edits me", "New in Google" }, GoogleEvents().Select(e => e.Summary).OrderBy(s => s, StringComparer.Ordinal));
            using (var db = OpenDb())
            {
                Assert.Equal("Room 7", Item(db, CalendarUnids(db, "Google edits me").Single(), "Location"));
                Assert.Single(CalendarUnids(db, "New in Google"));
                Assert.Empty(CalendarUnids(db, "Google deletes me"));
            }
            // A third run finds nothing left to carry.
            Assert.Equal(Counts(0, 0, 0, 0, 0, 0), Sync());
        }

        [Fact]
        public void OneWayLotusToGoogle_CarriesOnlyNotesToGoogle()
        {
            using (var db = OpenDb())
                Meeting(db, "From Notes");
            Google().Events.Insert(Timed("From Google", _day.AddHours(14)), Account).Execute();

            // Only the Notes entry reaches Google; the Google event is not copied to Notes.
            Assert.Equal(Counts(1, 0, 0, 0, 0, 0), Sync(SyncMode.OneWayLotusToGoogle));
            var copy = GoogleEvents().Single(e => e.Summary == "From Notes");
            copy.Summary = "Changed in Google";
            Google().Events.Update(copy, Account, copy.Id).Execute();

            // The Google-side edit counts as one Google update: the Notes version is written over
            // it.
            Assert.Equal(Counts(0, 1, 0, 0, 0, 0), Sync(SyncMode.OneWayLotusToGoogle));

            // The copy keeps its id but has its Notes summary back.
            Assert.Equal("From Notes", GoogleEvents().Single(e => e.Id == copy.Id).Summary);
            using (var db = OpenDb())
            {
                Assert.Empty(CalendarUnids(db, "From Google"));
                Assert.Single(CalendarUnids(db, "From Notes"));
            }
        }

        [Fact]
        public void GoogleSeriesWithExceptions_BecomesNotesEntryWithResponses()
        {
            var google = Google();
            var start = _day.AddHours(16);
            // A four-week series in Berlin time, then the second instance renamed and the third
            // cancelled.
            var series = google.Events.Insert(new Event
            {
                Summary = "Yoga",
                Start = new EventDateTime { DateTime = start, TimeZone = "Europe/Berlin" },
                End = new EventDateTime { DateTime = start.AddHours(1), TimeZone = "Europe/Berlin" },
                Recurrence = new[] { "RRULE:FREQ=WEEKLY;COUNT=4" },
            }, Account).Execute();
            var instances = google.Events.Instances(Account, series.Id).Execute().Items;
            instances[1].Summary = "Yoga special";
            google.Events.Update(instances[1], Account, instances[1].Id).Execute();
            instances[2].Status = "cancelled";
            google.Events.Update(instances[2], Account, instances[2].Id).Execute();

            // The whole series becomes one new Notes entry.
            Assert.Equal(Counts(0, 0, 0, 1, 0, 0), Sync());

            using (var db = OpenDb())
            {
                string unid = CalendarUnids(db, "Yoga").Single();
                Assert.Equal("1", Item(db, unid, "Repeats"));
                using (var main = db.GetDocumentByUNID(unid))
                using (var responses = LotusHelper.GetResponses(db, main, unid))
                {
                    // Responses are grouped by Subject; a later response with the same subject
                    // would replace an earlier one in this map.
                    var byInstance = new Dictionary<string, List<DateTime>>();
                    var resp = responses.GetFirstDocument();
                    while (resp != null)
                    {
                        byInstance[LotusHelper.GetItemValue(resp, "Subject").ToString()] = LotusHelper.GetDatesField(resp, "CalendarDateTime");
                        var next = responses.GetNextDocument(resp);
                        resp.Dispose();
                        resp = next;
                    }
                    Func<int, DateTime> at = i => start.AddDays(7 * i).ToUniversalTime();
                    // The unchanged instances 0 and 3 share one response, the renamed instance 1
                    // has its own, and cancelled instance 2 appears in neither; Count checks there
                    // are just two subjects.
                    Assert.Equal(new[] { at(0), at(3) }, byInstance["Yoga"].Select(d => d.ToUniversalTime()));
                    Assert.Equal(new[] { at(1) }, byInstance["Yoga special"].Select(d => d.ToUniversalTime()));
                    Assert.Equal(2, byInstance.Count);
                }
            }
            // A second run sees the series as already in sync.
            Assert.Equal(Counts(0, 0, 0, 0, 0, 0), Sync());
        }

        [Fact]
        public void WrongNotesPassword_EndsWithThePasswordMessage()
        {
            var settings = new Settings(false);
            // Only the saved password is wrong; user.id still holds the real one.
            settings.LotusPasswd = "not-the-password";
            settings.Save();

            var output = TestData.RunConsole(_home, "/events");

            // The message is checked in the second output of the console run, and the run must not
            // report completion.
            Assert.Contains("Wrong Password", output.Item2);
            Assert.DoesNotContain(Lang.Log_ProgSyncCompleted, output.Item1);
        }

        [Fact]
        public void TrialStartKeptInNotesIndex_ExpiresAFreshInstall()
        {
            using (var db = OpenDb())
            {
                Meeting(db, "Not synced");
                // The trial start is written to the Notes index profile document 40 days back,
                // while the saved settings come from this test's fresh setup.
                using (var index = db.GetProfileDocument(CalendarIndexStore.IndexForm, Account))
                {
                    LotusHelper.ReplaceItemValue(index, CalendarIndexStore.TrialItem, DateTime.Now.AddDays(-40));
                    index.Save(true, false, true);
                }
            }
            NotesSession.CloseCurrent();

            var output = TestData.RunConsole(_home, "/events");

            Assert.Contains(Lang.F1_Main_Msg_TrialExpired, output.Item2);
            // Expiry stops the run before anything reaches Google.
            Assert.Empty(GoogleEvents());
        }

        [Fact]
        public void TimeZones_ConvertAcrossDaylightSavingAndMatchNotesZones()
        {
            // Berlin changes on the last Sunday of March (31 March 2030), New York on 10 March.
            Assert.Equal(new DateTime(2030, 3, 30, 5, 0, 0), TimeZoneHelper.ConvertZone(new DateTime(2030, 3, 30, 10, 0, 0), "Europe/Berlin", "America/New_York"));
            // In July both zones keep daylight time, six hours apart, so 10:00 Berlin is 04:00 New
            // York; on 30 March New York has already changed but Berlin has not, five hours apart,
            // so 10:00 gives 05:00.
            Assert.Equal(new DateTime(2030, 7, 1, 4, 0, 0), TimeZoneHelper.ConvertZone(new DateTime(2030, 7, 1, 10, 0, 0), "Europe/Berlin", "America/New_York"));
            // Converting to UTC yields a Utc-kind value, 10:00 Berlin summer time giving 08:00;
            // the one-argument call back from UTC gives a Local-kind value.
            var utc = TimeZoneHelper.ConvertZone(new DateTime(2030, 7, 1, 10, 0, 0), "Europe/Berlin", "UTC");
            Assert.Equal(DateTimeKind.Utc, utc.Kind);
            Assert.Equal(8, utc.Hour);
            Assert.Equal(DateTimeKind.Local, TimeZoneHelper.ConvertZone(utc, "UTC").Kind);

            // Only the opening fields are compared, not the rest of the zone string.
            Assert.StartsWith("Z=-1 DO=1 DL=3 -1 1 10 -1 1 ", TimeZoneHelper.GetLotusTimeZone("Europe/Berlin", new DateTime(2030, 6, 1)));
            Assert.StartsWith("Z=5 DO=1 DL=3 2 1 11 1 1 ", TimeZoneHelper.GetLotusTimeZone("America/New_York", new DateTime(2030, 6, 1)));
            Assert.Equal("Europe/Berlin", TimeZoneHelper.GetGoogleTimeZoneByLotus(BerlinZone, new DateTime(2030, 6, 1)));
            Assert.Equal("America/New_York", TimeZoneHelper.GetGoogleTimeZoneByLotus("Z=5 DO=1 DL=3 2 1 11 1 1 ZX=15 ZN=Eastern", new DateTime(2030, 6, 1)));
            // A Notes zone string with DO=0 still maps to a single Google zone name.
            Assert.Equal("Asia/Kolkata", TimeZoneHelper.GetGoogleTimeZoneByLotus("Z=-52 DO=0 ZX=23 ZN=India", new DateTime(2030, 6, 1)));
        }

        [Fact]
        public void RepeatRules_ReadAlikeFromGoogleAndFromNotes()
        {
            // Every other week on Tuesday and Thursday, six times from Tuesday 7 May, with 9 May
            // excluded.
            var first = new DateTime(2030, 5, 7, 9, 0, 0);
            var google = new GoogleDocumentRecurrence(null, new Event
            {
                Start = new EventDateTime { DateTime = first, TimeZone = TimeZoneHelper.LocalTimeZoneLikeGoogle },
                End = new EventDateTime { DateTime = first.AddHours(1), TimeZone = TimeZoneHelper.LocalTimeZoneLikeGoogle },
                Recurrence = new[] { "RRULE:FREQ=WEEKLY;BYDAY=TU,TH;INTERVAL=2;COUNT=6", "EXDATE;TZID=" + TimeZoneHelper.LocalTimeZoneLikeGoogle + ":20300509T090000" },
            });
            Assert.Equal(RepeatUnit.Week, google.Unit);
            Assert.Equal(2, google.Interval);
            Assert.Equal(new[] { DayOfWeek.Tuesday, DayOfWeek.Thursday }, google.WeeksDays.Select(d => d.DayOfWeek).ToArray());
            // Six instances, every other week: 7, 9, 21, 23 May, 4, 6 June.
            Assert.Equal(new DateTime(2030, 6, 6, 9, 0, 0), google.UntilTime);
            Assert.Equal(new[] { new DateTime(2030, 5, 9, 9, 0, 0) }, google.ExcludeDates);

            NotesSession.CloseCurrent();
            using (var db = OpenDb())
            {
                // The same six dates as the Google rule, written as a Notes entry; RepeatAdjust 2
                // and 4 are Tuesday and Thursday as DayOfWeek numbers.
                var dates = new[] { 7, 9, 21, 23 }.Select(d => new DateTime(2030, 5, d, 9, 0, 0)).Concat(new[] { 4, 6 }.Select(d => new DateTime(2030, 6, d, 9, 0, 0))).ToArray();
                string unid = Save(db, null, "Form", "Appointment", "AppointmentType", "0", "Repeats", "1", "RepeatUnit", "W", "RepeatInterval", "2",
                    "RepeatAdjust", new[] { "2", "4" }, "RepeatUntil", new DateTime(2030, 6, 6), "RepeatDates", dates, "StartTimeZone", LocalZone());
                using (var doc = db.GetDocumentByUNID(unid))
                {
                    var lotus = new LotusDocumentRecurrence(null, doc, TimeZoneHelper.LocalTimeZoneLikeGoogle);
                    Assert.Equal(dates, lotus.RepeatDates);
                    // The Notes entry has no excluded date and ends on a whole day, so the Google
                    // side is set to match before comparing: no excludes and an end of 23:59:59 on
                    // 6 June.
                    google.ExcludeDates.Clear();
                    google.UntilTime = new DateTime(2030, 6, 6, 23, 59, 59);
                    // Equal text shows both readers produce the same rule.
                    Assert.Equal(google.ToString(), lotus.ToString());
                }
            }
        }

        [Fact]
        public void Index_KeepsPairsExceptionsAndSyncTimes_AndLocksOutOtherHolders()
        {
            var settings = new Settings(false);
            var google = Google();
            var calendars = new GoogleCalendars(null, google, settings, null);
            string file = Path.Combine(Settings.GetDataFolder(), "index.txt");
            var synced = new DateTime(2030, 5, 6, 8, 0, 0, DateTimeKind.Utc);
            using (var db = OpenDb())
            {
                // The owner comes out of User in abbreviated form, without the CN= and O= labels.
                var index = new DocumentsIndex(file, db, settings, calendars, true, false, User);
                Assert.Equal("Jane Doe/Example", index.DbOwner);
                index.Add("event1", "UNID1", Account, null);
                // One cancelled exception of event1 at 08:00 on 6 May.
                index.AddException("event1", Account, "event1_20300506T080000Z", new DateTime(2030, 5, 6, 8, 0, 0), new DateTime(2030, 5, 6, 9, 0, 0), true);
                index.ReplaceGoogleSyncTime("event1", synced, false);
                // The Notes sync time is given in local time but must read back as the same
                // instant in UTC.
                index.ReplaceLotusSyncTime("UNID1", synced.ToLocalTime());
                // Saves to the file and to Notes; deleting the file then forces the next index to
                // load from Notes.
                index.Save(db, null, google, settings, false, null, false);
                File.Delete(file);

                // Without the file the Notes copy has it all.
                var again = new DocumentsIndex(file, db, settings, calendars, true, false, User);
                Assert.Equal("UNID1", again["event1"]);
                Assert.Equal("event1", again.GetKeyByValue("UNID1"));
                Assert.Equal(Account, again.GetCalendByKey("event1", false, false));
                var exception = again.GetExceptionsByMainId("event1").Values.Single();
                Assert.True(exception.IsCanceled);
                Assert.Equal(new DateTime(2030, 5, 6, 8, 0, 0), exception.InstanceTime);
                Assert.Equal(synced, again.GoogleSyncTimes["event1"]);
                Assert.Equal(DateTimeKind.Utc, again.LotusSyncTimes["UNID1"].Kind);
                Assert.Equal(synced, again.LotusSyncTimes["UNID1"]);

                // Removing by UNID drops the pair and its exceptions; GetCalendByKey with its
                // first flag true still returns the account.
                again.RemoveByValue("UNID1");
                Assert.False(again.ContainsKey("event1"));
                Assert.Null(again.GetExceptionsByMainId("event1"));
                Assert.Equal(Account, again.GetCalendByKey("event1", true, false));

                // Another machine's fresh lock keeps us out until it is reset; a stale one does not.
                using (var lockDoc = db.GetProfileDocument(BaseIndex.LockForm, Account))
                {
                    // Sets a lock held by another machine with the current UTC time in round-trip
                    // format.
                    LotusHelper.ReplaceItemValue(lockDoc, BaseIndex.LockHolderItem, User + " @ other-machine");
                    LotusHelper.ReplaceItemValue(lockDoc, BaseIndex.LockTimeItem, DateTime.UtcNow.ToString("o"));
                    lockDoc.Save(true, false, true);
                }
                Assert.Throws<IndexLockedException>(() => BaseIndex.LockIndex(db, settings));
                // UnlockIndex from here does not clear another holder's fresh lock, so the next
                // LockIndex still throws.
                BaseIndex.UnlockIndex(db, settings);
                Assert.Throws<IndexLockedException>(() => BaseIndex.LockIndex(db, settings));
                // Building an index with its sixth argument true resets the lock, after which
                // LockIndex succeeds.
                new DocumentsIndex(file, db, settings, calendars, true, true, User);
                BaseIndex.LockIndex(db, settings);
                using (var lockDoc = db.GetProfileDocument(BaseIndex.LockForm, Account))
                {
                    LotusHelper.ReplaceItemValue(lockDoc, BaseIndex.LockHolderItem, User + " @ other-machine");
                    // A lock an hour old is treated as stale, so LockIndex succeeds.
                    LotusHelper.ReplaceItemValue(lockDoc, BaseIndex.LockTimeItem, DateTime.UtcNow.AddHours(-1).ToString("o"));
                    lockDoc.Save(true, false, true);
                }
                BaseIndex.LockIndex(db, settings);
            }
        }

        /// <summary>
        /// A document with no Notes or Google behind it: the protected fields are set directly, and
        /// Update and UpdateAsSource only count calls, showing which side a manager writes.
        /// </summary>
        private class FakeDoc : BaseDocument
        {
            public int Updates;
            public int Sources;

            public FakeDoc(DocType type, BaseCalendarOne cal, DateTime modified, DateTime synced)
                : base(null, null, false)
            {
                _docType = type;
                _modifiedTime = modified;
                _lastSyncTime = synced;
                _calendars = new GoogleDocumentCalendars(this, cal);
            }

            public override void Update() { Updates++; }

            public override void UpdateAsSource(BaseDocument target) { Sources++; }
        }

        [Fact]
        public void ConflictModes_WriteTheSideTheirRuleNames()
        {
            var settings = new Settings(false);
            var calendars = new GoogleCalendars(null, Google(), settings, null);
            var cal = calendars.GetDefaultCal();
            var manager = new EmptyAddRemoveManager(null, null, new ProgressInfo(), calendars);
            var synced = new DateTime(2030, 5, 6, 8, 0, 0, DateTimeKind.Utc);
            // Both change times fall after the last sync, early ten minutes and late twenty
            // minutes after it.
            var early = synced.AddMinutes(10);
            var late = synced.AddMinutes(20);

            // (mode, Notes modified, Google modified) -> side written: 'G' Google, 'L' Notes, '-' none
            var cases = new List<Tuple<BaseSyncManager, DateTime, DateTime, char>>
            {
                Tuple.Create<BaseSyncManager, DateTime, DateTime, char>(new UpdateNewerSyncManager(null, new ProgressInfo(), calendars, manager), late, synced, 'G'),
                Tuple.Create<BaseSyncManager, DateTime, DateTime, char>(new UpdateNewerSyncManager(null, new ProgressInfo(), calendars, manager), synced, late, 'L'),
                Tuple.Create<BaseSyncManager, DateTime, DateTime, char>(new UpdateNewerSyncManager(null, new ProgressInfo(), calendars, manager), late, early, 'G'),
                Tuple.Create<BaseSyncManager, DateTime, DateTime, char>(new UpdateNewerSyncManager(null, new ProgressInfo(), calendars, manager), early, late, 'L'),
                Tuple.Create<BaseSyncManager, DateTime, DateTime, char>(new Lotus2GoogleSyncManager(null, new ProgressInfo(), calendars, manager), synced, late, 'G'),
                Tuple.Create<BaseSyncManager, DateTime, DateTime, char>(new Google2LotusSyncManager(null, new ProgressInfo(), manager), late, synced, 'L'),
                Tuple.Create<BaseSyncManager, DateTime, DateTime, char>(new Lotus2GoogleIfOlderSyncManager(null, new ProgressInfo(), calendars, manager), early, late, '-'),
                Tuple.Create<BaseSyncManager, DateTime, DateTime, char>(new Lotus2GoogleIfOlderSyncManager(null, new ProgressInfo(), calendars, manager), late, early, 'G'),
                Tuple.Create<BaseSyncManager, DateTime, DateTime, char>(new Google2LotusIfOlderSyncManager(null, new ProgressInfo(), manager), late, early, '-'),
                Tuple.Create<BaseSyncManager, DateTime, DateTime, char>(new Google2LotusIfOlderSyncManager(null, new ProgressInfo(), manager), early, late, 'L'),
            };
            // Each case gets fresh documents, so the counters start at zero.
            foreach (var c in cases)
            {
                var lotus = new FakeDoc(DocType.Lotus, cal, c.Item2, synced);
                var googleDoc = new FakeDoc(DocType.Google, cal, c.Item3, synced);
                c.Item1.Sync(lotus, googleDoc);
                // Google's counter is checked first; neither counter at one means nothing was
                // written.
                char written = googleDoc.Updates == 1 ? 'G' : lotus.Updates == 1 ? 'L' : '-';
                Assert.True(c.Item4 == written, c.Item1.GetType().Name + " " + c.Item2 + "/" + c.Item3 + ": " + written);
                // At most one side is written per case.
                Assert.Equal(written == '-' ? 0 : 1, lotus.Updates + googleDoc.Updates);
                // When Google is written, the Notes document serves as the source exactly once;
                // otherwise it is never a source.
                Assert.Equal(written == 'G' ? 1 : 0, lotus.Sources);
            }
        }
    }
}
