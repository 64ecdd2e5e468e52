/*
 * Sets up a separate data folder for each test and runs the console program in it as a mono child
 * process. NewDataHome creates a unique folder under the temp path and points XDG_CONFIG_HOME at
 * it for the test process. RunConsole hands that same folder to the child, so both sides read and
 * write the same settings file, whose path SettingsFile builds. Tests run one at a time because
 * they share this environment variable.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AldeMex.Tests
{
    /// <summary>
    /// Gives each test its own data folder (the per-user application data folder follows
    /// XDG_CONFIG_HOME under Mono) and runs the console program in it.
    /// </summary>
    static class TestData
    {
        public static string NewDataHome()
        {
            // The "N" format gives 32 hex digits without dashes, so every call gets a new folder.
            var home = Path.Combine(Path.GetTempPath(), "aldemex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            return home;
        }

        public static string SettingsFile(string home)
        {
            return Path.Combine(home, "AldeMex", "Settings.xml");
        }

        /// <summary>
        /// Runs AldeMexCmd.exe from its own output folder under mono; returns (stdout, stderr).
        /// </summary>
        public static Tuple<string, string> RunConsole(string home, params string[] args)
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            // The output folder's parent names the build configuration: for example,
            // .../bin/Debug/net48 gives Debug.
            var configuration = Path.GetFileName(Path.GetDirectoryName(baseDir));
            var root = baseDir;
            // Walks up parent folders until it reaches the one holding AldeMex.sln.
            while (!File.Exists(Path.Combine(root, "AldeMex.sln")))
                root = Path.GetDirectoryName(root);
            var exe = Path.Combine(root, "003_AldeMexCmd", "bin", configuration, "net48", "AldeMexCmd.exe");

            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                // Stderr is read asynchronously while stdout is read to its end, so a full stderr
                // pipe cannot stall the child.
                var stderr = process.StandardError.ReadToEndAsync();
                var stdout = process.StandardOutput.ReadToEnd();
                // Allows two minutes, then fails the test if the program is still running.
                Assert.True(process.WaitForExit(120000), "AldeMexCmd did not end");
                return Tuple.Create(stdout, stderr.Result);
            }
        }
    }
}
