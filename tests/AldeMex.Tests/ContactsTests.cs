/*
 * Tests the contacts sync between the local Notes address book and Google contacts from end to
 * end. Each test fills one or both sides through the helpers below. It then runs the sync, either
 * as a console run with /contacts or in-process through AldeMexMain.Process, and reads both sides
 * back to compare them. The constructor points NOTES_DATA and GOOGLE_DATA at a fresh data home and
 * saves settings with contacts on, so every helper that opens the address book or builds a Google
 * request relies on that setup. NotesSession.CloseCurrent is called around each test and before
 * each console run so that no earlier session is reused. Backups decrypts the files the sync
 * writes when one side overwrites the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using Google.Contacts;
using Google.GData.Contacts;
using Google.GData.Extensions;
using ValbeRix;
using ValbeRix.Domino;
using ValbeRix.Google.Service;
using Xunit;

namespace AldeMex.Tests
{
    /// <summary>
    /// The contacts sync (AldeMexCmd /contacts) between the Notes stand-in's local address book
    /// and the Google contacts stand-in; each test has its own NOTES_DATA, GOOGLE_DATA and data folder.
    /// </summary>
    public class ContactsTests : IDisposable
    {
        /// <summary>
        /// Written with Password into user.id, one per line; the same Password is saved in the
        /// settings so the address book can be opened.
        /// </summary>
        private const string User = "CN=Jane Doe/O=Example";
        private const string Password = "Secret-1";
        /// <summary>
        /// Saved as GoogleUser; every request built by Google() and the console runs use this
        /// account.
        /// </summary>
        private const string Account = "jane.doe@example.com";
        /// <summary>
        /// A tiny image used as the contact photo; the first test checks that Google returns
        /// exactly these bytes.
        /// </summary>
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");

        /// <summary>
        /// Fresh data home holding NotesData and GoogleData; it is also passed to RunConsole so the
        /// console run works on the same folders.
        /// </summary>
        private readonly string _home;
        private readonly Settings _settings;

        public ContactsTests()
        {
            _home = TestData.NewDataHome();
            var notesData = Path.Combine(_home, "NotesData");
            Directory.CreateDirectory(notesData);
            // The user name and password go on separate lines, and names.nsf starts empty, so each
            // test begins with an empty address book.
            File.WriteAllText(Path.Combine(notesData, "user.id"), User + "\n" + Password + "\n");
            File.WriteAllText(Path.Combine(notesData, "names.nsf"), "");
            // These variables are process-wide, so they are set here and cleared in Dispose; the
            // helpers find their data through them.
            Environment.SetEnvironmentVariable("NOTES_DATA", notesData);
            Environment.SetEnvironmentVariable("GOOGLE_DATA", Path.Combine(_home, "GoogleData"));
            // Drops any session still open so the next open uses this test's NOTES_DATA.
            NotesSession.CloseCurrent();

            _settings = new Settings(true);
            _settings.GoogleUser = Account;
            // ContEnabledComp turns the contacts part of the sync on. Save is needed because
            // console runs and new Settings objects read the stored values, not this object.
            _settings.ContEnabledComp = true;
            _settings.LotusPasswd = Password;
            _settings.Save();
        }

        /// <summary>
        /// Closes the session and clears both variables so the next test cannot open this test's
        /// folders.
        /// </summary>
        public void Dispose()
        {
            NotesSession.CloseCurrent();
            Environment.SetEnvironmentVariable("NOTES_DATA", null);
            Environment.SetEnvironmentVariable("GOOGLE_DATA", null);
        }

        /// <summary>
        /// Connects with the test's settings and opens the local address book. Each helper disposes
        /// its handle, so no document stays open across a sync.
        /// </summary>
        private NotesDatabase OpenNames()
        {
            LotusHelper.ConnectLotusNotes(_settings);
            return LotusHelper.GetLocalAddrBook(_settings);
        }

        /// <summary>A Person document as the Notes client makes it; "Photo" attaches the image as ContactPhoto.</summary>
        private string AddPerson(string first, string last, params object[] items)
        {
            // The base items come first and the caller's pairs after, so a caller's FullName
            // overwrites the one built from first and last, as Ann's canonical name does in the
            // first test.
            using (var db = OpenNames())
            using (var doc = db.CreateDocument())
            {
                var all = new object[] { "Form", "Person", "Type", "Person", "FirstName", first, "LastName", last, "FullName", first + " " + last };
                SetItems(doc, all.Concat(items).ToArray());
                // The UNID is the key that EditPerson and DeletePerson take later.
                return doc.UniversalID;
            }
        }

        /// <summary>
        /// Reopens the person by UNID and overwrites only the named items; every other item keeps
        /// its value.
        /// </summary>
        private void EditPerson(string unid, params object[] items)
        {
            using (var db = OpenNames())
            using (var doc = db.GetDocumentByUNID(unid))
                SetItems(doc, items);
        }

        /// <summary>
        /// items alternates names at even indexes and values at odd ones. For example,
        /// {"JobTitle","Director"} writes one item, and "Photo" followed by bytes embeds a file.
        /// </summary>
        private static void SetItems(NotesDocument doc, object[] items)
        {
            for (int i = 0; i < items.Length; i += 2)
            {
                if ((string)items[i] != "Photo")
                {
                    LotusHelper.ReplaceItemValue(doc, (string)items[i], items[i + 1]);
                    continue;
                }
                // Each attachment goes into a new folder under the temp path, so the embedded file
                // is always named ContactPhoto while no two calls share a path.
                var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "ContactPhoto");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, (byte[])items[i + 1]);
                // The image is held as a file embedded in a rich text item named Photo, not as a
                // plain item value.
                using (var rt = doc.CreateRichTextItem("Photo"))
                    rt.EmbedObject(true, "", file, "").Dispose();
            }
            // Saved once after all pairs; the test fails at once if the save is refused.
            Assert.True(doc.Save(true, false, true));
        }

        /// <summary>
        /// Removes the document by UNID and asserts that the removal succeeded, so the next sync
        /// finds it gone from Notes.
        /// </summary>
        private void DeletePerson(string unid)
        {
            using (var db = OpenNames())
            using (var doc = db.GetDocumentByUNID(unid))
                Assert.True(doc.Remove(true));
        }

        /// <summary>The people of the address book by "First Last": item name to values joined by "|".</summary>
        private Dictionary<string, Dictionary<string, string>> People()
        {
            var people = new Dictionary<string, Dictionary<string, string>>();
            using (var db = OpenNames())
            using (var view = db.GetView("People", true))
            {
                // Walks the People view. Each person maps to the seven compared items, and a
                // multi-valued item comes back joined with "|".
                for (var doc = view.GetFirstDocument(); doc != null; doc = view.GetNextDocument(doc))
                {
                    var items = new[] { "FullName", "MailAddress", "MiscPhone1", "OfficePhoneNumber", "CellPhoneNumber", "Categories", "JobTitle" }
                        .ToDictionary(n => n, n => string.Join("|", LotusHelper.GetItemValueString(doc, n)));
                    // Keyed by FirstName and LastName, not by FullName. Two people with the same
                    // name pair would make Add throw and fail the test.
                    people.Add(LotusHelper.GetItemValueString(doc, "FirstName")[0] + " " + LotusHelper.GetItemValueString(doc, "LastName")[0], items);
                }
            }
            return people;
        }

        /// <summary>
        /// Builds a new contacts request from the saved account on every call, so each read sees
        /// the server's current state.
        /// </summary>
        private ContactsRequest Google()
        {
            var initializer = GoogleAuthHelper.CreateServiceInitiator(_settings, false, false, CancellationToken.None, null, null, null);
            return GoogleAuthHelper.GetContactsRequest(_settings, initializer);
        }

        /// <summary>
        /// Keyed by full name; two contacts with the same full name would make ToDictionary throw,
        /// so the tests use distinct names.
        /// </summary>
        private Dictionary<string, Contact> GoogleContacts()
        {
            return Google().GetContacts().Entries.ToDictionary(c => c.Name.FullName);
        }

        private List<string> GroupTitles(Contact contact)
        {
            // Maps group ids to titles; a membership whose HRef matches no listed group makes the
            // lookup throw.
            var titles = Google().GetGroups().Entries.ToDictionary(g => g.Id, g => g.Title);
            return contact.GroupMembership.Select(m => titles[m.HRef]).ToList();
        }

        private Contact AddGoogle(string first, string last, string email, string phone, string group = null)
        {
            var req = Google();
            var contact = new Contact();
            contact.Name.GivenName = first;
            contact.Name.FamilyName = last;
            contact.Name.FullName = first + " " + last;
            // The email is added as the primary home address and the phone as a mobile number; the
            // default-mode test checks which Notes items these land in.
            contact.Emails.Add(new EMail(email) { Rel = "http://schemas.google.com/g/2005#home", Primary = true });
            contact.Phonenumbers.Add(new PhoneNumber(phone) { Rel = "http://schemas.google.com/g/2005#mobile" });
            // Single needs exactly one group with that title, so the group must already exist, for
            // example Golf Club created by an earlier sync.
            if (group != null)
                contact.GroupMembership.Add(new GroupMembership { HRef = req.GetGroups().Entries.Single(g => g.Title == group).Id });
            // Inserted into the default user's contacts feed; the returned entry is the one the
            // server stored.
            return req.Insert(new Uri(ContactsQuery.CreateContactsUri("default")), contact);
        }

        /// <summary>
        /// Runs the sync in-process with the test's own Settings object, so changes made without
        /// Save, such as ContFirstTimeMode or ContSyncMode, still take effect.
        /// </summary>
        private AldeMexMain.Status Sync(bool isWholeSync = false)
        {
            var main = new AldeMexMain { Settings = _settings };
            var syncType = new SyncType();
            // isWholeSync asks for a whole sync, which the lost-index test uses to pair contacts
            // again.
            syncType.SetType(SyncType.Types.Contacts, isWholeSync);
            try
            {
                return main.Process(null, syncType, true, false);
            }
            finally
            {
                // Free runs even when Process throws, so a failed test does not leave the sync's
                // resources held.
                main.Free();
            }
        }

        /// <summary>The text of the contacts backups in Contacts/side of the data folder (gzip, then encryption).</summary>
        private static List<string> Backups(string side)
        {
            var folder = Path.Combine(Settings.GetDataFolder(), "Contacts", side);
            // A missing folder means no backup was written on that side; the empty list lets the
            // count assertions read zero.
            if (!Directory.Exists(folder))
                return new List<string>();
            var flags = BindingFlags.NonPublic | BindingFlags.Static;
            // The key and IV are read from RijndaelHelper's private static fields by reflection,
            // so decryption uses whatever the program encrypted with.
            var key = (byte[])typeof(RijndaelHelper).GetField("_key", flags).GetValue(null);
            var iv = (byte[])typeof(RijndaelHelper).GetField("_iv", flags).GetValue(null);
            // Only *.xmlx files are read. Each one is decrypted first and then ungzipped, the
            // reverse of the order it was written in.
            return Directory.GetFiles(folder, "*.xmlx").Select(file =>
            {
                using (var rijndael = Rijndael.Create())
                using (var crypto = new CryptoStream(File.OpenRead(file), rijndael.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                using (var reader = new StreamReader(new GZipStream(crypto, CompressionMode.Decompress)))
                    return reader.ReadToEnd();
            }).ToList();
        }

        [Fact]
        public void Console_NotesPeopleBecomeGoogleContactsWithGroupsAndPhoto_SecondRunChangesNothing()
        {
            // FullName here is the canonical Notes form, yet Google keys the contact as "Ann Lee",
            // so the Google name is built from FirstName and LastName.
            AddPerson("Ann", "Lee", "FullName", "CN=Ann Lee/O=Example", "MailAddress", "ann.lee@example.com",
                "OfficePhoneNumber", "+1-555-0101", "CellPhoneNumber", "+1-555-0199", "OfficeStreetAddress", "1 Main St",
                "OfficeCity", "Springfield", "OfficeZip", "12345", "OfficeCountry", "USA", "Categories", "Golf Club",
                "CompanyName", "Acme", "Photo", Png);
            AddPerson("Bob", "Stone", "MailAddress", "bob@example.org", "PhoneNumber", "+1-555-0202", "Categories", "Suppliers");
            AddPerson("Cid", "Moss", "MailAddress", "cid@example.net", "Categories", "Golf Club", "JobTitle", "Engineer");
            // Closes this process's session before the console run works on the same address book.
            NotesSession.CloseCurrent();

            // RunConsole returns a tuple whose Item1 is the console output that the summary is
            // searched in.
            var first = TestData.RunConsole(_home, "/contacts");

            // The expected line is built the same way the program builds it, with three new Google
            // contacts in the summary.
            Assert.Contains(string.Format(Lang.Log_ContEngContacts, new ProgressInfo { GoogleNew = 3 }.GetSummary()), first.Item1);
            var contacts = GoogleContacts();
            Assert.Equal(new[] { "Ann Lee", "Bob Stone", "Cid Moss" }, contacts.Keys.OrderBy(k => k));
            var ann = contacts["Ann Lee"];
            Assert.Equal("Ann", ann.Name.GivenName);
            Assert.Equal("ann.lee@example.com", ann.Emails.Single().Address);
            // Both the office and the cell phone arrive; sorting makes the order the server
            // returns them in irrelevant.
            Assert.Equal(new[] { "+1-555-0101", "+1-555-0199" }, ann.Phonenumbers.Select(p => p.Value).OrderBy(p => p));
            var address = ann.PostalAddresses.Single();
            Assert.Equal(new[] { "1 Main St", "Springfield", "12345", "USA" }, new[] { address.Street, address.City, address.Postcode, address.Country });
            Assert.Equal("Acme", ann.Organizations.Single().Name);
            Assert.Contains("Golf Club", GroupTitles(ann));
            Assert.Contains("Suppliers", GroupTitles(contacts["Bob Stone"]));
            Assert.Equal("Engineer", contacts["Cid Moss"].Organizations.Single().Title);
            ann.PhotoEtag = null;
            using (var photo = Google().GetPhoto(ann))
            using (var bytes = new MemoryStream())
            {
                photo.CopyTo(bytes);
                Assert.Equal(Png, bytes.ToArray());
            }

            // A second run with nothing changed must log the empty summary.
            var second = TestData.RunConsole(_home, "/contacts");

            Assert.Contains(string.Format(Lang.Log_ContEngContacts, new ProgressInfo().GetSummary()), second.Item1);
            // Every ETag must be unchanged, which shows that nothing was written to Google.
            Assert.Equal(contacts.OrderBy(c => c.Key).Select(c => c.Value.ETag), GoogleContacts().OrderBy(c => c.Key).Select(c => c.Value.ETag));
            // Notes still holds exactly three people, so nothing came back from Google as a
            // duplicate.
            Assert.Equal(3, People().Count);
        }

        [Fact]
        public void DefaultMode_AddEditDeleteOnEachSide_AreCarriedAcross()
        {
            var ann = AddPerson("Ann", "Lee", "MailAddress", "ann@example.com", "Categories", "Golf Club");
            AddPerson("Bob", "Stone", "MailAddress", "bob@example.org", "OfficePhoneNumber", "+1-555-0202");
            var cid = AddPerson("Cid", "Moss", "MailAddress", "cid@example.net");
            AddPerson("Fay", "Wu", "MailAddress", "fay@example.net", "Categories", "Suppliers");
            // The first sync puts all four people on both sides and creates the Golf Club and
            // Suppliers groups that the changes below use.
            Assert.Equal(AldeMexMain.Status.Ok, Sync());
            // The newer-wins rule takes a change within 5 s of the last sync for that sync's own.
            Thread.Sleep(6000);

            // One add, one edit and one delete in Notes, and the same on Google. Each change
            // touches a different contact, so no two changes compete.
            AddPerson("Dan", "Ray", "MailAddress", "dan@example.com", "Categories", "Suppliers");
            EditPerson(ann, "JobTitle", "Director");
            DeletePerson(cid);
            AddGoogle("Eve", "Hart", "eve@example.com", "+1-555-0505", "Golf Club");
            var req = Google();
            var bob = GoogleContacts()["Bob Stone"];
            bob.Phonenumbers.Single().Value = "+1-555-9999";
            req.Update(bob);
            req.Delete(GoogleContacts()["Fay Wu"]);

            Assert.Equal(AldeMexMain.Status.Ok, Sync());

            var contacts = GoogleContacts();
            // Cid's delete in Notes and Fay's delete on Google were both carried across, leaving
            // the same four names on each side.
            Assert.Equal(new[] { "Ann Lee", "Bob Stone", "Dan Ray", "Eve Hart" }, contacts.Keys.OrderBy(k => k));
            Assert.Equal("Director", contacts["Ann Lee"].Organizations.Single().Title);
            Assert.Contains("Suppliers", GroupTitles(contacts["Dan Ray"]));
            var people = People();
            Assert.Equal(new[] { "Ann Lee", "Bob Stone", "Dan Ray", "Eve Hart" }, people.Keys.OrderBy(k => k));
            Assert.Equal("+1-555-9999", people["Bob Stone"]["OfficePhoneNumber"]);
            // A contact added on Google maps its email to MiscPhone1 and its mobile number to
            // CellPhoneNumber; a single value read through People() has no "|" in it.
            Assert.Equal("eve@example.com", people["Eve Hart"]["MiscPhone1"]);
            Assert.Equal("+1-555-0505", people["Eve Hart"]["CellPhoneNumber"]);
            Assert.Equal("Golf Club", people["Eve Hart"]["Categories"]);
        }

        /// <summary>
        /// Each row gives the mode, the names both sides must hold afterwards, and one name that
        /// exactly one backup on the Google side and on the Notes side must contain. An empty name
        /// expects zero, and because every text contains "", that means no backup file exists on
        /// that side at all.
        /// </summary>
        [Theory]
        [InlineData(ContactsFirstTimeMode.Merge, "Ann Lee,Xena Pol", "", "")]
        [InlineData(ContactsFirstTimeMode.LotusOverwrites, "Ann Lee", "Xena Pol", "")]
        [InlineData(ContactsFirstTimeMode.GoogleOverwrites, "Xena Pol", "", "Ann Lee")]
        public void FirstRunModes_JoinOrOverwriteTheSides_AndBackUpWhatTheyDelete(ContactsFirstTimeMode mode,
            string expected, string googleBackup, string notesBackup)
        {
            AddPerson("Ann", "Lee", "MailAddress", "ann@example.com");
            AddGoogle("Xena", "Pol", "xena@example.com", "+1-555-0001");
            // Set on the object only; Sync passes this object, so the mode reaches the first run.
            _settings.ContFirstTimeMode = mode;

            Assert.Equal(AldeMexMain.Status.Ok, Sync());

            Assert.Equal(expected, string.Join(",", GoogleContacts().Keys.OrderBy(k => k)));
            Assert.Equal(expected, string.Join(",", People().Keys.OrderBy(k => k)));
            // The first run itself marks the contacts sync initialized in the settings.
            Assert.True(_settings.ContInitialized);
            // Worked case: with LotusOverwrites, Xena is removed from Google and one Google backup
            // holds her. With GoogleOverwrites, Ann is removed from Notes and backed up under
            // Lotus.
            Assert.Equal(googleBackup.Length == 0 ? 0 : 1, Backups("Google").Count(b => b.Contains(googleBackup)));
            Assert.Equal(notesBackup.Length == 0 ? 0 : 1, Backups("Lotus").Count(b => b.Contains(notesBackup)));
        }

        /// <summary>With the index emptied, a whole sync pairs each contact again by the ids kept on its sides.</summary>
        [Fact]
        public void LostIndex_PairsAreFoundAgainFromTheIdsKeptOnEachSide()
        {
            var ann = AddPerson("Ann", "Lee", "MailAddress", "ann@example.com");
            AddGoogle("Xena", "Pol", "xena@example.com", "+1-555-0001");
            // This first sync pairs Ann with her Google copy and Xena with her Notes copy.
            Assert.Equal(AldeMexMain.Status.Ok, Sync());
            // Empties the contacts index, so only what each side holds itself can pair the
            // contacts again.
            ValbeRix.Contacs.Lotus.LotusHelper.ResetContIndexText(_settings);
            Thread.Sleep(1500);

            EditPerson(ann, "JobTitle", "Director");
            var req = Google();
            var xena = GoogleContacts()["Xena Pol"];
            xena.Phonenumbers.Single().Value = "+1-555-7777";
            req.Update(xena);
            // A whole sync is asked for, because pairing from the sides' ids is what the summary
            // above describes.
            Assert.Equal(AldeMexMain.Status.Ok, Sync(true));

            var contacts = GoogleContacts();
            // Two entries on each side show that no contact was duplicated, and each side's edit
            // still reached the other.
            Assert.Equal(2, contacts.Count);
            Assert.Equal("Director", contacts["Ann Lee"].Organizations.Single().Title);
            var people = People();
            Assert.Equal(2, people.Count);
            Assert.Equal("+1-555-7777", people["Xena Pol"]["CellPhoneNumber"]);
        }

        [Fact]
        public void OneWayLotusToGoogle_NotesWinsAndGoogleOnlyContactsStayInGoogle()
        {
            // Set without saving; Sync passes this object, so both runs are one-way.
            _settings.ContSyncMode = SyncMode.OneWayLotusToGoogle;
            AddPerson("Ann", "Lee", "MailAddress", "ann@example.com", "OfficePhoneNumber", "+1-555-0101");
            Assert.Equal(AldeMexMain.Status.Ok, Sync());
            Thread.Sleep(1500);

            var req = Google();
            var ann = GoogleContacts()["Ann Lee"];
            ann.Phonenumbers.Single().Value = "+1-555-7777";
            // A Google-side edit to Ann, which the one-way run must overwrite with the Notes
            // value.
            req.Update(ann);
            AddGoogle("Xena", "Pol", "xena@example.com", "+1-555-0001");
            AddPerson("Bob", "Stone", "MailAddress", "bob@example.org");
            Assert.Equal(AldeMexMain.Status.Ok, Sync());

            var contacts = GoogleContacts();
            Assert.Equal(new[] { "Ann Lee", "Bob Stone", "Xena Pol" }, contacts.Keys.OrderBy(k => k));
            // Ann's phone is back to the Notes value, Bob reached Google, and Xena stays on Google
            // but is not copied into Notes.
            Assert.Equal("+1-555-0101", contacts["Ann Lee"].Phonenumbers.Single().Value);
            Assert.Equal(new[] { "Ann Lee", "Bob Stone" }, People().Keys.OrderBy(k => k));
        }
    }
}
