/*
 * Checks the packets UARTCommand builds and takes apart, using the PANELPC-01 board profile from
 * the build output. The constructor reads the board name from the baseboard's ConfigOptions and
 * loads the matching profile. The environment variable is therefore set before each instance, and
 * the current directory is set to the folder with the profiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorreVik.Controller;
using Xunit;

namespace PanelConfigSuite.Tests
{
    /// <summary>
    /// The packet rules the service's jobs rest on, with the board profile shipped for PANELPC-01
    /// (ATTN 0xFE, ADDR 0x05, LEN_INDEX 5).
    /// </summary>
    public class UARTCommandTests : IDisposable
    {
        private const string BoardOptions = "BASEBOARD_CONFIG_OPTIONS";

        private readonly UARTCommand uart;

        public UARTCommandTests()
        {
            // The profile is read from a path relative to the current directory, so this must
            // point at the build output.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // The baseboard query's ConfigOptions are this variable split at ';'.
            Environment.SetEnvironmentVariable(BoardOptions, "Board rev 1.0;PANELPC-01 15IN");
            uart = new UARTCommand();
        }

        public void Dispose()
        {
            // Cleared so that other tests see no baseboard; it is safe only because tests do not
            // run in parallel.
            Environment.SetEnvironmentVariable(BoardOptions, null);
        }

        private byte[] Packet(string command, params int[] value)
        {
            int len = 0;
            byte[] packet = uart.PrepareUARTCommand(command, value.ToList(), ref len);
            // The returned buffer can be longer than the packet, so only len bytes count; null
            // means the command is unknown.
            return packet == null ? null : packet.Take(len).ToArray();
        }

        [Fact]
        public void Checksums_MakeHeaderAndDataEachTotal0xFF()
        {
            // Header: 0xFE+0x05+'L'0x4C+'S'0x53+'C'0x43+length 1+0x19 = 0x1FF, low byte 0xFF;
            // data: 2+0xFD = 0xFF.
            Assert.Equal(new byte[] { 0xFE, 0x05, (byte)'L', (byte)'S', (byte)'C', 1, 0x19, 2, 0xFD }, Packet("LSC", 2));
            Assert.Equal(new byte[] { 0xFE, 0x05, (byte)'T', (byte)'C', (byte)'B', 2, 0x21, 63, 63, 0x81 }, Packet("TCB", '?', '?'));
        }

        [Fact]
        public void Brightness_WithQuestionMarkIsARead()
        {
            // A single '?' becomes length 0 with no data bytes; a real value 5 gives length 1, a
            // header checksum one lower (0x24) and data checksum 0xFA.
            Assert.Equal(new byte[] { 0xFE, 0x05, (byte)'B', (byte)'L', (byte)'I', 0, 0x25 }, Packet("BLI", '?'));
            Assert.Equal(new byte[] { 1, 0x24, 5, 0xFA }, Packet("BLI", 5).Skip(5));
        }

        [Fact]
        public void TouchControl_TakesOneOrTwoDataBytes()
        {
            Assert.Equal(new byte[] { 1, 0x22, 1, 0xFE }, Packet("TCB", 1).Skip(5));
            Assert.Equal(10, Packet("TCB", '?', '?').Length);
        }

        [Fact]
        public void UnknownCommand_GivesNoPacket()
        {
            Assert.Null(Packet("XYZ", 1));
        }

        [Fact]
        public void ExtractData_TakesLengthBytesAfterTheHeaderChecksum()
        {
            byte[] reply = { 0xFE, 0x05, (byte)'D', (byte)'L', (byte)'N', 2, 0x00, 0x41, 0x42, 0x43 };
            // Length byte 2 at LEN_INDEX 5 takes the two bytes after the checksum byte; 0x43 is
            // left out.
            Assert.Equal(new byte[] { 0x41, 0x42 }, uart.ExtractDataFromUARTCommand(reply));
        }

        [Fact]
        public void BaseBoardModelName_IsTheSecondOptionUnlessItIsShort()
        {
            Assert.Equal("PANELPC-01", uart.GetBaseBoardModelName());
            // The second option "v1" is too short, so the first word of the first option is used.
            Environment.SetEnvironmentVariable(BoardOptions, "PANELPC-02 15IN;v1");
            Assert.Equal("PANELPC-02", uart.GetBaseBoardModelName());
        }

        [Fact]
        public void MissingProfile_Throws()
        {
            Environment.SetEnvironmentVariable(BoardOptions, "Board rev 1.0;OTHERBOARD 10IN");
            // No profile exists for OTHERBOARD, so the constructor fails with an IOException.
            Assert.ThrowsAny<IOException>(() => new UARTCommand());
        }
    }
}
