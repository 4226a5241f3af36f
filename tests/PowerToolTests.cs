/*
 * Runs mx-5Gpower-ctl.exe under mono as a user would and checks its exact standard output or
 * error. xUnit makes a new instance for each test, so each test gets its own working folder, which
 * Dispose deletes. The tool keeps power state between separate runs, in mx5Gpower.state in the
 * working folder, so one run's setting is seen by the next. Sockets 1 and 2 are accepted; 0 and 3
 * fail.
 */
using System;
using System.IO;
using Xunit;

namespace PanelConfigSuite.Tests
{
    /// <summary>
    /// mx-5Gpower-ctl run as a user runs it, on the stand-in power library.
    /// </summary>
    public class PowerToolTests : IDisposable
    {
        private readonly string folder = Programs.NewFolder();

        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// The test's own folder is the working folder, so state never leaks into another test.
        /// </summary>
        private (int Code, string Output, string Error) Tool(string arguments)
        {
            string exe = Path.Combine(Programs.OutputOf("002_Mx5GPower"), "mx-5Gpower-ctl.exe");
            return Programs.Run("mono", "\"" + exe + "\" " + arguments, folder);
        }

        [Fact]
        public void PowerOnAndOff_AreSeenByTheNextStatus()
        {
            Assert.Equal("Set 5G module power on.\n", Tool("-s 1 -p 1").Output);
            Assert.Equal("5G module status: ON\n", Tool("-s 1").Output);
            // Socket 2 stays OFF after socket 1 is switched on: each socket has its own state.
            Assert.Equal("5G module status: OFF\n", Tool("-s 2").Output);

            Assert.Equal("Set 5G module power off.\n", Tool("-s 1 -p 0").Output);
            Assert.Equal("5G module status: OFF\n", Tool("-s 1").Output);
        }

        [Fact]
        public void Reset_ResetsTheModule()
        {
            Assert.Equal("5G module reset.\n", Tool("-s 1 -r").Output);
        }

        /// <summary>
        /// Each action has its own failure message for a socket that does not exist.
        /// </summary>
        [Theory]
        [InlineData("-s 3", "Failed to get 5G module status\n")]
        [InlineData("-s 0", "Failed to get 5G module status\n")]
        [InlineData("-s 3 -p 1", "Failed to set 5G module status.\n")]
        [InlineData("-s 3 -r", "Failed to reset 5G module.\n")]
        public void SocketThatDoesNotExist_Fails(string arguments, string output)
        {
            Assert.Equal(output, Tool(arguments).Output);
        }

        [Theory]
        [InlineData("-p 1")]
        [InlineData("--help")]
        public void MissingSocketOrHelp_PrintsUsageAndMakesNoCall(string arguments)
        {
            var result = Tool(arguments);

            Assert.Equal("", result.Output);
            Assert.Contains("USAGE:", result.Error);
            Assert.Contains("mx-5Gpower-ctl -p 1 -s 1", result.Error);
            // No state file means the tool stopped at the usage text before touching any socket.
            Assert.False(File.Exists(Path.Combine(folder, "mx5Gpower.state")));
        }
    }
}
