/*
 * Tests that drive the running panel service through MCUSetting.Exchange, the same call the client
 * windows use. Expected values come from stubs/panel.json. PanelServiceTests shares one service
 * through IClassFixture, so values written by one test stay for later ones. Each test therefore
 * writes a value before reading it back. PanelServiceLifecycleTests creates a service inside each
 * test, so each run starts with a fresh folder, log and RGB file, and the service is stopped at
 * the end.
 */
using MCUInterface;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace PanelConfigSuite.Tests
{
    /// <summary>
    /// The service's jobs through its pipe, as a client sends them, on the MCU stand-in with the
    /// panel values of stubs/panel.json.
    /// </summary>
    public class PanelServiceTests : IClassFixture<PanelService>
    {
        /// <summary>
        /// Keys are request types with the panel's starting answers; "RGB" holds the list of RGB
        /// groups.
        /// </summary>
        private static readonly JObject Panel = JObject.Parse(File.ReadAllText(Path.Combine(Programs.Root, "stubs", "panel.json")));

        private readonly PanelService service;

        public PanelServiceTests(PanelService service)
        {
            this.service = service;
        }

        /// <summary>
        /// Any status other than success fails the test here, so callers get only real answers.
        /// </summary>
        private static byte[] Request(string type, params int[] value)
        {
            byte[] answer;
            Assert.Equal((int)DefStatus.SELMERIA_SUCCESS, MCUSetting.Exchange(type, value.ToList(), out answer));
            return answer;
        }

        /// <summary>
        /// A numeric answer must be exactly 4 bytes, one int; internal so the lifecycle tests can
        /// use it too.
        /// </summary>
        internal static int Number(string type, params int[] value)
        {
            byte[] answer = Request(type, value);
            Assert.Equal(4, answer.Length);
            return BitConverter.ToInt32(answer, 0);
        }

        [Fact]
        public void BrightnessBacklightAndBuzzer_AreWrittenAndReadBack()
        {
            // A write answers with the value now set, and a '?' (63) reads it back; BLI 4 gives 4
            // both times.
            Assert.Equal(4, Number("BLI", 4));
            Assert.Equal(4, Number("BLI", '?'));
            Assert.Equal(0, Number("TOB", 0));
            Assert.Equal(0, Number("TOB", '?'));
            Assert.Equal(1, Number("BZZ", 1));
            Assert.Equal(1, Number("BZZ", '?'));
        }

        [Fact]
        public void LightSensorMode_IsWrittenAndReadBack()
        {
            Assert.Equal(2, Number("LSC", 2));
            Assert.Equal(2, Number("LSC", '?'));
        }

        [Fact]
        public void PanelInformation_AnswersThePanelsText()
        {
            // Text answers are compared as ASCII with the panel's string for the same type.
            foreach (string type in new[] { "SWI", "SNB", "CNB", "SWK", "TYP", "MAN", "PIS" })
            {
                Assert.Equal((string)Panel[type], Encoding.ASCII.GetString(Request(type, '?')));
            }
        }

        [Fact]
        public void Keypad_IsWrittenAndQueriedWithTwoBytes()
        {
            // A write sends one data item and a query sends two '?' items.
            Assert.Equal(0, Number("TCB", 0));
            Assert.Equal(0, Number("TCB", '?', '?'));
            Assert.Equal(1, Number("TCB", 1));
            Assert.Equal(1, Number("TCB", '?', '?'));
        }

        [Fact]
        public void FunctionButtonPanelTouchAndOSD_AreWrittenAndReadBack()
        {
            foreach (string type in new[] { "FUC", "PTC", "OSD" })
            {
                // The value written is 2 minus the panel's start value; a start value of 0 writes
                // 2, so reading back 2 shows that the write took effect.
                int value = 2 - (int)Panel[type];
                Assert.Equal(value, Number(type, value));
                Assert.Equal(value, Number(type, '?'));
            }
        }

        [Fact]
        public void Ecdis_SelectsModeCountsAndDownloadsTheRGBGroups()
        {
            var groups = Panel["RGB"].Select(g => (string)g).ToList();
            Assert.Equal(1, Number("EMS", 1));
            Assert.Equal(1, Number("EMS", '?'));
            // DL? answers the number of RGB groups.
            Assert.Equal(groups.Count, Number("DL?", 0));

            Assert.Equal(groups.Count, Number("DLN", 0));
            // DLN downloads the groups and writes them end to end into this file, in the service's
            // folder, since the service works from its exe folder.
            Assert.Equal(string.Concat(groups), File.ReadAllText(Path.Combine(service.Folder, "PANELPC-01_RGB_FILE.txt")));
        }
    }

    /// <summary>
    /// Each test here starts and stops its own service, or runs with none.
    /// </summary>
    public class PanelServiceLifecycleTests
    {
        [Fact]
        public async Task Stopping_ClosesTouchUIAndEndsTheService()
        {
            // The touchKeyUI server must exist before Stop, because stopping the service connects
            // to it to send the close request.
            using (var service = new PanelService())
            using (var touchUI = new NamedPipeServerStream("touchKeyUI"))
            {
                int pid = service.ProcessId;
                // Takes one line from the service and answers "OK" so that the service's close
                // request can finish.
                Task<string> received = Task.Run(() =>
                {
                    touchUI.WaitForConnection();
                    var reader = new StreamReader(touchUI);
                    string line = reader.ReadLine();
                    var writer = new StreamWriter(touchUI);
                    writer.WriteLine("OK");
                    writer.Flush();
                    return line;
                });

                service.Stop();

                Assert.True(await Task.WhenAny(received, Task.Delay(10000)) == received, "nothing came on touchKeyUI");
                Assert.Equal("Close", await received);
                // Relies on Linux's /proc: the folder of an ended process is gone.
                Assert.False(Directory.Exists("/proc/" + pid), "the service is still running");
            }
        }

        [Fact]
        public void UnknownRequestType_IsLoggedAndTheNextRequestIsServed()
        {
            using (var service = new PanelService())
            {
                byte[] answer;
                // XYZ has no packet, so the request fails and the service records the exception in
                // its log.
                Assert.NotEqual((int)DefStatus.SELMERIA_SUCCESS, MCUSetting.Exchange("XYZ", new[] { 1 }.ToList(), out answer));
                Assert.Contains("Exception of type 'System.Exception' was thrown.", service.LogText);
                // The same service still answers, which shows that a failed request does not end
                // the pipe loop.
                Assert.Equal((int)DefStatus.SELMERIA_SUCCESS, MCUSetting.Exchange("BLI", new[] { 4 }.ToList(), out answer));
                Assert.Equal(4, BitConverter.ToInt32(answer, 0));
            }
        }

        [Fact]
        public void RepliesThatComeInPieces_AreReadWhole()
        {
            // The MCU sends each reply's data 0.7 s after its header: later than the service's
            // first read for BLI (0.1 s) and DL? (0.5 s).
            Environment.SetEnvironmentVariable("MCU_REPLY_PAUSE", "0.7");
            try
            {
                // The variable is set before the service starts, since a child process takes its
                // environment at start.
                using (new PanelService())
                {
                    Assert.Equal(4, PanelServiceTests.Number("BLI", 4));
                    Assert.Equal(3, PanelServiceTests.Number("DL?", 0)); // the RGB groups of stubs/panel.json
                }
            }
            finally
            {
                // Cleared so that services started by later tests reply without the pause.
                Environment.SetEnvironmentVariable("MCU_REPLY_PAUSE", null);
            }
        }
    }
}
