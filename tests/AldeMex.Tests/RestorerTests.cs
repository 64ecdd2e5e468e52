/*
 * Exercises the contacts restorer end to end. Each test gets a new data home, with GOOGLE_DATA
 * pointing into it and saved settings that name the account, and writes JSON backup files under
 * ContactBackups. The main test fills the account through both the GData contacts feed and the
 * People API. It then loads a backup into a Restorer hosted on a throwaway form, checks which rows
 * are flagged as absent from the account, restores those, and reads the account back through
 * People. The Restorer's static helpers list the backup files and turn their names into display
 * labels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Google.Apis.PeopleService.v1;
using Google.Apis.PeopleService.v1.Data;
using Google.Contacts;
using Google.GData.Contacts;
using EMail = Google.GData.Extensions.EMail;
using IxleVio;
using ValbeRix;
using ValbeRix.Google.Service;
using Xunit;

namespace AldeMex.Tests
{
    /// <summary>
    /// The contacts restorer (002) through its Restorer: a People JSON backup in the data folder's
    /// ContactBackups, the account on the GData and People stand-ins. Needs a display (xvfb-run).
    /// </summary>
    public class RestorerTests : IDisposable
    {
        /// <summary>
        /// Saved as GoogleUser; it also names the per-account backup subfolder and is part of the
        /// backup file names that GetViewFiles turns into labels.
        /// </summary>
        private const string Account = "jane.doe@example.com";
        private readonly string _backups;

        /// <summary>
        /// Each test starts from a new home from TestData.NewDataHome. GOOGLE_DATA is set before
        /// the settings are saved, and _backups is taken from Settings.GetDataFolder() afterwards.
        /// </summary>
        public RestorerTests()
        {
            var home = TestData.NewDataHome();
            Environment.SetEnvironmentVariable("GOOGLE_DATA", Path.Combine(home, "GoogleData"));
            var settings = new Settings(true);
            settings.GoogleUser = Account;
            settings.Save();
            _backups = Path.Combine(Settings.GetDataFolder(), "ContactBackups");
        }

        /// <summary>
        /// Clears GOOGLE_DATA so the next test's constructor sets its own folder.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GOOGLE_DATA", null);
        }

        /// <summary>
        /// Builds a new People client on each call, from a freshly constructed Settings(false) and
        /// no cancellation token.
        /// </summary>
        private static PeopleServiceService People()
        {
            var initializer = GoogleAuthHelper.CreateServiceInitiator(new Settings(false), false, false, CancellationToken.None, null, null, null);
            return new PeopleServiceService(initializer);
        }

        /// <summary>
        /// Creates the folder if needed, overwrites the file with the given text and returns its
        /// full path. That path is later passed to ChangeContacts and expected back from
        /// GetBackupFiles.
        /// </summary>
        private static string Backup(string folder, string name, string text)
        {
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, name);
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>
        /// Loads one backup into a Restorer on a form that is disposed on return. ToList copies the
        /// rows first, so the caller's list outlives the form.
        /// </summary>
        private static List<GridContact> Grid(string file)
        {
            using (var form = new Form())
            {
                var restorer = new Restorer(form);
                restorer.ChangeContacts(file);
                return restorer.GridContacts.ToList();
            }
        }

        /// <summary>
        /// The backup holds six people: one already in the account through GData, one already there
        /// through People, one with only an email and no name, one with an organization, and two
        /// sharing a display name but with different emails. The named five become rows, and only
        /// the three not in the account are flagged.
        /// </summary>
        [Fact]
        public void Restorer_MarksContactsMissingFromAccount_RestoresThem_UnreadableBackupListsNone()
        {
            // In the account: Ann put there by the contacts sync (GData), Bob and a phone-only contact through People.
            var initializer = GoogleAuthHelper.CreateServiceInitiator(new Settings(false), false, false, CancellationToken.None, null, null, null);
            var ann = new Contact();
            ann.Name.GivenName = "Ann";
            ann.Name.FamilyName = "Lee";
            ann.Name.FullName = "Ann Lee";
            ann.Emails.Add(new EMail("ann.lee@example.com") { Rel = "http://schemas.google.com/g/2005#home", Primary = true });
            // Inserted through the GData contacts feed of the default user, so the restorer has to
            // recognise a contact that was not created through People.
            GoogleAuthHelper.GetContactsRequest(new Settings(false), initializer).Insert(new Uri(ContactsQuery.CreateContactsUri("default")), ann);
            People().People.CreateContact(new Person { Names = new List<Name> { new Name { GivenName = "Bob", FamilyName = "Stone" } } }).Execute();
            People().People.CreateContact(new Person { PhoneNumbers = new List<PhoneNumber> { new PhoneNumber { Value = "+1-555-0111" } } }).Execute();

            // The good backup sits in a subfolder named after the account and the broken one
            // directly in ContactBackups; GetBackupFiles is expected to return both.
            var good = Backup(Path.Combine(_backups, Account), "contacts_" + Account + "_2026-12-01T10-00-00.json", @"[
 {""resourceName"":""people/c1"",""metadata"":{""sources"":[{""type"":""CONTACT"",""id"":""1""}]},""names"":[{""metadata"":{""primary"":true},""displayName"":""Ann Lee"",""givenName"":""Ann"",""familyName"":""Lee""}]},
 {""resourceName"":""people/c0"",""emailAddresses"":[{""value"":""nameless@example.net""}]},
 {""resourceName"":""people/c2"",""names"":[{""displayName"":""Bob Stone"",""givenName"":""Bob"",""familyName"":""Stone""}]},
 {""resourceName"":""people/c3"",""names"":[{""displayName"":""Cid Moss"",""givenName"":""Cid"",""familyName"":""Moss""}],""organizations"":[{""name"":""Acme""}]},
 {""resourceName"":""people/c4"",""names"":[{""displayName"":""Dee Park"",""givenName"":""Dee"",""familyName"":""Park""}],""emailAddresses"":[{""value"":""dee@example.net""}]},
 {""resourceName"":""people/c5"",""names"":[{""displayName"":""Dee Park""}],""emailAddresses"":[{""value"":""dee@example.org""}]}]");
            var broken = Backup(_backups, "broken_" + Account + "_2026-11-01T09-00-00.json", "not json {");

            var files = Restorer.GetBackupFiles();
            // Both sides are compared by file name after sorting, so the order GetBackupFiles
            // returns doesn't matter.
            Assert.Equal(new[] { broken, good }.Select(Path.GetFileName).OrderBy(f => f), files.Select(Path.GetFileName).OrderBy(f => f));
            // The label is the account, a space, and the date part of the file name's time stamp
            // before the T.
            Assert.Contains(Account + " 2026-12-01", Restorer.GetViewFiles(files));

            var missing = new List<string>();
            using (var form = new Form())
            {
                var restorer = new Restorer(form);
                restorer.ChangeContacts(good);
                // Each row reads display name, colon, flag. The email-only entry with no name
                // gives no row, and the two same-named rows are both flagged and kept separate.
                Assert.Equal(new[] { "Ann Lee:False", "Bob Stone:False", "Cid Moss:True", "Dee Park:True", "Dee Park:True" },
                    restorer.GridContacts.Select(c => c.ContactColumn + ":" + c.CbColumn).OrderBy(s => s));
                missing = restorer.GridContacts.Where(c => c.CbColumn).Select(c => c.Path).ToList();
                var steps = 0;
                // The callback adds up the increments it is given and returns true; the three
                // flagged paths give a total of 3.
                Assert.True(restorer.RestoreContacts(missing, false, x => { steps += x; return true; }));
                Assert.Equal(3, steps);
            }

            var request = People().People.Connections.List("people/me");
            request.PersonFields = "names,emailAddresses,organizations";
            var people = request.Execute().Connections;
            Assert.Equal("Acme", people.Single(p => p.Names?[0].DisplayName == "Cid Moss").Organizations.Single().Name);
            Assert.Equal(new[] { "dee@example.net", "dee@example.org" }, people.Where(p => p.Names?[0].DisplayName == "Dee Park").Select(p => p.EmailAddresses.Single().Value).OrderBy(v => v));
            // Six connections: the two present by name, the phone-only contact and the three
            // restored.
            Assert.Equal(6, people.Count);

            // The next start finds all five in the account; a backup that can't be read lists nothing.
            Assert.All(Grid(good), c => Assert.False(c.CbColumn));
            // The unreadable file yields an empty row list instead of an exception reaching the
            // test.
            Assert.Empty(Grid(broken));
        }

        /// <summary>
        /// With no ContactBackups folder yet, GetBackupFiles returns nothing but creates the
        /// folder. GetViewFiles labels a name without underscores as a space followed by the stem.
        /// Otherwise it uses the second underscore-separated part, a space, and the date up to the
        /// T.
        /// </summary>
        [Fact]
        public void GetBackupFiles_FirstStartHasNoFolder_ListsNone_NamesWithoutUserStillShow()
        {
            Assert.Empty(Restorer.GetBackupFiles());
            Assert.True(Directory.Exists(_backups));

            Assert.Equal(new[] { " backup", "bob 2020-01-02" }, Restorer.GetViewFiles(new List<string> { "backup.json", "x_bob_2020-01-02T10.json" }));
        }
    }
}
