/*
 * Checks how licence problems stop activation and syncing: a server that refuses activation, an
 * activation with no serial, a licence key that does not verify, and a trial start set in the
 * future. Activation tests run against a RefusingLicenseServer on a free loopback port. The server
 * is started before the call and disposed by the using block before the settings are inspected.
 * Each test first makes a fresh data home, so settings saved by one test are not seen by the next.
 */
using System;
using System.Net;
using System.Net.Sockets;
using LicenseServer;
using ValbeRix;
using Xunit;

namespace AldeMex.Tests
{
    public class LicenseTests
    {
        /// <summary>
        /// Port 0 lets the operating system choose an unused port, which is read back from the
        /// bound endpoint before the listener is stopped.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Points activation at the running server's "activate" path and sets a previous licence
        /// key of "old-key", so tests can tell whether activation cleared it or kept it; the caller
        /// owns the returned server and must dispose it.
        /// </summary>
        private static Settings ActivationSettings(string serial, out RefusingLicenseServer server)
        {
            TestData.NewDataHome();
            var prefix = "http://localhost:" + FreePort() + "/";
            server = new RefusingLicenseServer(prefix);
            server.Start();
            var settings = new Settings(true);
            settings.ActivationUrl = prefix + "activate";
            settings.SerialKey = serial;
            settings.LicenseKey = "old-key";
            return settings;
        }

        [Fact]
        public void Activate_RefusedByServer_ClearsAndSavesKeys()
        {
            RefusingLicenseServer server;
            var settings = ActivationSettings("ABCDE-FGHIJ-KLMNO-PQRST-UVWXY", out server);
            using (server)
            {
                Assert.Throws<BadKeyException>(() => settings.Activate(true, false));
            }

            // After a refusal both keys are emptied in memory, and a new Settings(false) shows no
            // licence key and trial mode, so the cleared state was saved as well.
            Assert.Equal("", settings.LicenseKey);
            Assert.Equal("", settings.SerialKey);
            var saved = new Settings(false);
            Assert.True(string.IsNullOrEmpty(saved.LicenseKey));
            Assert.True(saved.IsTrial);
        }

        [Fact]
        public void Activate_WithoutSerial_AsksServerButChangesNothing()
        {
            RefusingLicenseServer server;
            var settings = ActivationSettings("", out server);
            using (server)
            {
                // An empty serial still sends exactly one request and throws nothing, and the
                // earlier licence key is kept.
                settings.Activate(true, false);
                Assert.Equal(1, server.Requests);
            }

            Assert.Equal("old-key", settings.LicenseKey);
        }

        [Fact]
        public void Process_KeyThatDoesNotVerify_IsClearedWithActivationError()
        {
            TestData.NewDataHome();
            var settings = new Settings(true);
            settings.LicenseKey = "Zm9v";
            settings.NotesUser = "CN=Jane Doe/O=Example";
            var main = new AldeMexMain { Settings = settings };
            var syncType = new SyncType();
            syncType.SetType(SyncType.Types.Events, false);

            // The key must end up null, not empty, after Process throws ActivationException, and
            // the settings fall back to trial.
            Assert.Throws<ActivationException>(() => main.Process(null, syncType, true, false));
            Assert.Null(settings.LicenseKey);
            Assert.True(settings.IsTrial);
        }

        [Fact]
        public void Process_TrialStartInTheFuture_IsRefused()
        {
            TestData.NewDataHome();
            var settings = new Settings(true);
            // A trial start ten days ahead is refused with TrialException instead of counting as
            // extra trial time.
            settings.TrialStartedAt = DateTime.Now.AddDays(10);
            var main = new AldeMexMain { Settings = settings };
            var syncType = new SyncType();
            syncType.SetType(SyncType.Types.Everything, false);

            Assert.Throws<TrialException>(() => main.Process(null, syncType, true, false));
        }
    }
}
