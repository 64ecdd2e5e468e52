/*
 * Tests Google sign-in through GoogleAuthHelper.CreateServiceInitiator. A first call signs in,
 * stores one token file named after the account in lower case without spaces, and reports its own
 * thread to the IThreadHelper it is given. The initializer it returns is then used for a working
 * calendar service. A second call must reuse the stored refresh token, and a call with an already
 * cancelled token must throw and store nothing. AccountSettings gives each test a new data home
 * and saves the account with spaces and capitals, which the first test expects to come back
 * normalized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using ValbeRix;
using ValbeRix.Google.Service;
using Xunit;

namespace AldeMex.Tests
{
    /// <summary>Google sign-in (GoogleAuthHelper on the sign-in stand-in) and the calendar it opens.</summary>
    public class GoogleSignInTests
    {
        /// <summary>
        /// Records each register as "+id" and each unregister as "-id", so the test can check that
        /// the calling thread was enrolled and then released, in that order; aborting records
        /// nothing.
        /// </summary>
        private class ThreadRecorder : IThreadHelper
        {
            public readonly List<string> Calls = new List<string>();

            public void AppendCurrentThread(Thread thread) { Calls.Add("+" + thread.ManagedThreadId); }
            public void RemoveCurrentThread(Thread thread) { Calls.Add("-" + thread.ManagedThreadId); }
            public void AbortCurrentThreads() { }
        }

        /// <summary>
        /// Points GOOGLE_DATA at a new home and saves, so a later sign-in that reads the stored
        /// settings finds this account.
        /// </summary>
        private static Settings AccountSettings()
        {
            var home = TestData.NewDataHome();
            Environment.SetEnvironmentVariable("GOOGLE_DATA", Path.Combine(home, "GoogleData"));
            var settings = new Settings(true);
            // Surrounding spaces and capitals; the credential's user id and the token file name
            // are compared below with the trimmed, lower-case form.
            settings.GoogleUser = " Jane.Doe@Example.com ";
            settings.Save();
            return settings;
        }

        /// <summary>
        /// Returns an empty array when the token folder was never created, as after a cancelled
        /// sign-in.
        /// </summary>
        private static string[] StoredTokens()
        {
            var folder = Path.Combine(Settings.GetDataFolder(), GoogleAuthHelper.TokenFolderName);
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        }

        [Fact]
        public void CreateServiceInitiator_SignsInStoresTokenAndCalendarKeepsEvents()
        {
            var settings = AccountSettings();
            var threads = new ThreadRecorder();

            var initializer = GoogleAuthHelper.CreateServiceInitiator(settings, false, false, CancellationToken.None, threads, null, null);

            var credential = Assert.IsType<UserCredential>(initializer.HttpClientInitializer);
            Assert.Equal("jane.doe@example.com", credential.UserId);
            Assert.Equal("AldeMex", initializer.ApplicationName);
            // A non-empty access token shows that the sign-in actually completed.
            Assert.False(string.IsNullOrEmpty(credential.Token.AccessToken));
            var token = Assert.Single(StoredTokens());
            Assert.EndsWith("jane.doe@example.com", token);
            var id = Thread.CurrentThread.ManagedThreadId;
            // The sign-in registered the test thread and unregistered it when done: exactly one
            // add, then one remove.
            Assert.Equal(new[] { "+" + id, "-" + id }, threads.Calls);

            var inserted = new CalendarService(initializer).Events.Insert(new Event
            {
                Summary = "Project meeting",
                Location = "Room 4",
                Start = new EventDateTime { DateTime = new DateTime(2030, 5, 6, 10, 0, 0, DateTimeKind.Utc) },
                End = new EventDateTime { DateTime = new DateTime(2030, 5, 6, 11, 0, 0, DateTimeKind.Utc) },
            }, "primary").Execute();

            // A second sign-in (as in the next run) takes the stored token: no new consent.
            var again = GoogleAuthHelper.CreateServiceInitiator(new Settings(false), false, false, CancellationToken.None, null, null, null);
            Assert.Equal(credential.Token.RefreshToken, ((UserCredential)again.HttpClientInitializer).Token.RefreshToken);
            // Listed by the account's calendar id, while the event was inserted through "primary";
            // finding it shows both name the same calendar.
            var listed = new CalendarService(again).Events.List("jane.doe@example.com").Execute();
            var read = Assert.Single(listed.Items);
            Assert.Equal(inserted.Id, read.Id);
            Assert.Equal("Project meeting", read.Summary);
            // ToUniversalTime makes the comparison hold whatever offset the returned time carries.
            Assert.Equal(new DateTime(2030, 5, 6, 10, 0, 0, DateTimeKind.Utc), read.Start.DateTime.Value.ToUniversalTime());
            // A complete list ends with a sync token for later incremental reads.
            Assert.NotNull(listed.NextSyncToken);
        }

        [Fact]
        public void CreateServiceInitiator_Cancelled_ThrowsAndStoresNothing()
        {
            var settings = AccountSettings();
            var cancel = new CancellationTokenSource();
            // Cancelled before the call, so the sign-in must stop before it writes any token.
            cancel.Cancel();

            Assert.ThrowsAny<OperationCanceledException>(() =>
                GoogleAuthHelper.CreateServiceInitiator(settings, true, true, cancel.Token, null, null, null));
            Assert.Empty(StoredTokens());
        }
    }
}
