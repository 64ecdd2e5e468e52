/*
 * Runs the console as a separate process on a fresh data home and checks its two outputs for the
 * help text, argument errors, the first run and an expired trial.
 */
using System;
using ValbeRix;
using Xunit;

namespace AldeMex.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void Help_PrintsUsage()
        {
            // Help goes to the first output; the second stays empty.
            var output = TestData.RunConsole(TestData.NewDataHome(), "/help");

            Assert.Contains(Lang.Log_ProgUsageArgs, output.Item1);
            Assert.Contains(Lang.Log_ProgUsageExamples, output.Item1);
            Assert.Equal("", output.Item2);
        }

        [Fact]
        public void UnknownSwitch_PrintsErrorAndUsage()
        {
            // An unknown switch fails the run even after a valid /events, so no sync starts.
            var output = TestData.RunConsole(TestData.NewDataHome(), "/events", "/nosuch");

            Assert.Contains(string.Format(Lang.Log_ProgUnexArgument, "/nosuch"), output.Item2);
            Assert.Contains(Lang.Log_ProgUsageArgs, output.Item1);
            Assert.DoesNotContain(Lang.Log_ProgSyncStarted, output.Item1);
        }

        [Fact]
        public void FirstRun_CreatesSettingsWithTrialStarted()
        {
            var home = TestData.NewDataHome();

            // A data home with no settings file still syncs and leaves a settings file behind.
            var output = TestData.RunConsole(home, "/events");

            Assert.Contains(Lang.Log_ProgSyncStarted, output.Item1);
            Assert.Contains(Lang.Log_ProgSyncCompleted, output.Item1);
            Assert.True(System.IO.File.Exists(TestData.SettingsFile(home)));
            var settings = new Settings(false);
            // The trial start is set during this run, so it lies within the last five minutes.
            Assert.InRange(settings.TrialStartedAt, DateTime.Now.AddMinutes(-5), DateTime.Now);
        }

        [Fact]
        public void ExpiredTrial_PrintsTrialMessageAndSyncsNothing()
        {
            var home = TestData.NewDataHome();
            var settings = new Settings(true);
            // A trial start 40 days back in the saved settings makes the run stop with the expiry
            // message.
            settings.TrialStartedAt = DateTime.Now.AddDays(-40);
            settings.Save();

            var output = TestData.RunConsole(home, "/events");

            Assert.Contains(Lang.F1_Main_Msg_TrialExpired, output.Item2);
            Assert.DoesNotContain(Lang.Log_ProgSyncCompleted, output.Item1);
        }
    }
}
