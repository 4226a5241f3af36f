/*
 * Helpers that find the built programs, run them and host a panel service for the tests. Programs
 * finds each build output from the assembly's Root and Configuration metadata and runs a process
 * with its output captured. PanelService copies the service's files into a new temporary folder
 * and starts it with stubs/service.sh. It then waits for the pipe's socket file and stops and
 * deletes the copy on Dispose. Parallel runs are turned off because every service uses the same
 * socket path, and tests change process-wide state such as environment variables and the current
 * directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PanelConfigSuite.Tests
{
    /// <summary>
    /// Where the built programs are, and how a user runs them here.
    /// </summary>
    public static class Programs
    {
        /// <summary>
        /// Comes from the assembly's AssemblyMetadata entry "Root"; a missing key makes Metadata
        /// throw through First.
        /// </summary>
        public static string Root => Metadata("Root");

        /// <summary>
        /// For example, OutputOf("003_TorreVik") with Configuration "Debug" gives
        /// Root/003_TorreVik/src/bin/Debug/net48.
        /// </summary>
        public static string OutputOf(string projectFolder) =>
            Path.Combine(Root, projectFolder, "src", "bin", Metadata("Configuration"), "net48");

        public static string NewFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call gets its own
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "panel-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Runs a program to its end; returns its exit code, standard output and error.</summary>
        public static (int Code, string Output, string Error) Run(string file, string arguments, string workingFolder)
        {
            var start = new ProcessStartInfo(file, arguments)
            {
                WorkingDirectory = workingFolder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(start))
            {
                // Standard error is read asynchronously while standard output is read to its end,
                // so a child that fills the error pipe cannot block while only output is drained.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output, error.Result);
            }
        }

        private static string Metadata(string key) =>
            typeof(Programs).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;
    }

    /// <summary>
    /// The panel service started as the README starts it (stubs/service.sh), from a copy of its
    /// build output, so that each instance has its own Log.txt and RGB file.
    /// </summary>
    public sealed class PanelService : IDisposable
    {
        /// <summary>
        /// The pipe "SeltaDor" shows up as this socket file once the service listens; the path is
        /// fixed, so only one service can run at a time.
        /// </summary>
        public const string PipeSocket = "/tmp/CoreFxPipe_SeltaDor";

        public string Folder { get; }

        public PanelService()
        {
            Folder = Programs.NewFolder();
            string output = Programs.OutputOf("003_TorreVik");
            foreach (string file in new[] { "*.exe", "*.dll", "*.config", "*.so", "SeltaDorProfile/*.json" }
                .SelectMany(pattern => Directory.GetFiles(Path.Combine(output, Path.GetDirectoryName(pattern)), Path.GetFileName(pattern))))
            {
                // The output prefix and its separator are cut off, so
                // output/SeltaDorProfile/x.json is copied to Folder/SeltaDorProfile/x.json.
                string copy = Path.Combine(Folder, file.Substring(output.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Script("start");
            // Polls up to 100 times at 100 ms, about 10 seconds, for the socket to appear.
            for (int i = 0; i < 100 && !File.Exists(PipeSocket); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(PipeSocket), "the service did not open its pipe: " + LogText);
        }

        /// <summary>
        /// Empty when the service has written no log yet.
        /// </summary>
        public string LogText => File.Exists(Path.Combine(Folder, "Log.txt")) ? File.ReadAllText(Path.Combine(Folder, "Log.txt")) : "";

        /// <summary>The pid of the running service, from mono-service's lock file.</summary>
        public int ProcessId => int.Parse(File.ReadAllText(Path.Combine(Folder, "service.lock")).Trim());

        /// <summary>
        /// Both a test and Dispose may call this; the script runs only while mony-service's lock
        /// file is present.
        /// </summary>
        public void Stop()
        {
            if (File.Exists(Path.Combine(Folder, "service.lock")))
            {
                Script("stop");
            }
        }

        public void Dispose()
        {
            Stop();
            Directory.Delete(Folder, true);
        }

        private void Script(string verb)
        {
            // Paths are quoted so that folders with spaces reach the script as one argument each.
            var result = Programs.Run("bash", "\"" + Path.Combine(Programs.Root, "stubs", "service.sh") + "\" " + verb + " \"" + Folder + "\"", Folder);
            Assert.True(result.Code == 0, "service.sh " + verb + ": " + result.Error);
        }
    }
}
