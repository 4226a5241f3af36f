using TorreVik;
using TorreVik.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Text;

namespace TorreVik.Controller
{
    /// <summary>
    /// Builds outgoing packets as attn, addr, the ASCII command, a length byte, a header checksum,
    /// then any data bytes and a data checksum.
    /// </summary>
    public class UARTCommand
    {
        /* COM port number for UART EEPROM emulation */
        public static int _com;
        /* EEPROM emulator uart command start attn byte */
        private byte _attn;
        /* EEPROM emulator uart command start address byte, same as attn byte */
        private byte _addr;
        /* Indicator to trace the maximum bytes a command could receive */
        public static int _lenPosition;
        /* List of uart command (constructed from the board profile file). */
        public static List<string> _supportUARTCommand = null;

        public UARTCommand()
        {
            /* Initial the UART Command configuration */
            ReadConfig();
        }

        /// <summary>
        /// Returns null for a command string with no case below. sendCmdLen receives the number of
        /// bytes used in the fixed 256-byte buffer. value must hold at least one entry for every
        /// case that reads value[0].
        /// </summary>
        public byte[] PrepareUARTCommand(string cmdString, List<int> value, ref int sendCmdLen)
        {
            byte[] sendCmd = new byte[256];
            byte[] cmdByte = Encoding.ASCII.GetBytes(cmdString);

            sendCmdLen = 0;
            byte datalen;
            byte bLen;
            byte[] datavalue = new byte[value.Count];

            for (int i = 0; i < datavalue.Length; i++)
            {
                // Each value is truncated to its low byte, so 0x1FF is sent as 0xFF.
                datavalue[i] = (byte)value[i];
            }

            /* Construct Uart Command based on command type */
            sendCmd[sendCmdLen++] = _attn;
            sendCmd[sendCmdLen++] = _addr;

            foreach (byte charValue in cmdByte)
            {
                sendCmd[sendCmdLen++] = charValue;
            }

            NamedPipeServer.logger.LogEvent("cmdString =" + cmdString);

            switch (cmdString)
            {
                case "BLI":
                    // A first value equal to the code of '?' (63) turns BLI into a read with zero
                    // data length instead of a one-byte write.
                    if(value[0] != Convert.ToInt32('?')) {
                        datalen = (byte)value[0];
                        bLen = 1;
                        sendCmd[sendCmdLen++] = bLen;
                        // The header checksum covers every byte written so far, including the
                        // length byte, so it must come right after the length.
                        sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                        sendCmd[sendCmdLen++] = datalen;
                        // The data checksum reads only the first bLen bytes of datavalue, so any
                        // extra values are ignored.
                        sendCmd[sendCmdLen++] = CalculateIDCHK(datavalue, bLen);
                    } else {
                        bLen = 0;
                        sendCmd[sendCmdLen++] = 0; // Read command has '0' data length
                        sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    }
                    break;
                case "LSC":
                    bLen = 1;
                    sendCmd[sendCmdLen++] = bLen;
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    sendCmd[sendCmdLen++] = (byte)value[0];
                    sendCmd[sendCmdLen++] = CalculateIDCHK(datavalue, bLen);
                    break;
                case "TOB":     // One byte data without space between commands
                case "PIS":     // One byte data without space between commands
                case "EMS":     // One byte data without space between commands
                case "BZZ":     // One byte data without space between commands
                case "DLN":     // One byte data without space between commands
                    datalen = (byte)value[0];
                    bLen = 1;
                    sendCmd[sendCmdLen++] = bLen;
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    sendCmd[sendCmdLen++] = datalen;
                    sendCmd[sendCmdLen++] = CalculateIDCHK(datavalue, bLen);
                    break;
                case "SWI":     // Read only command without space between commands
                case "SNB":     // Read only command without space between commands
                case "CNB":     // Read only command without space between commands
                case "SWK":     // Read only command without space between commands
                case "TYP":     // Read only command without space between commands
                case "MAN":     // Read only command without space between commands
                    bLen = 0;
                    sendCmd[sendCmdLen++] = 0; // Read command has '0' data length
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    break;
                case "DL?":     // Read only command, without space between commands
                    bLen = 0;
                    sendCmd[sendCmdLen++] = 0; // Read command has '0' data length
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    break;
                // Any count other than one is treated as two bytes, so fewer than two values
                // throws on value[1] and more than two puts a length and checksum in the header
                // that do not match the two bytes sent.
                case "TCB":     // Special test only command can have one or two bytes data input, without space between commands
                    datalen = (byte)datavalue.Length;
                    NamedPipeServer.logger.LogEvent("datalen =" + datalen.ToString());

                    if(datavalue.Length == 1)
                    {
                        sendCmd[sendCmdLen++] = datalen;
                        sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                        sendCmd[sendCmdLen++] = (byte)value[0];
                        sendCmd[sendCmdLen++] = CalculateIDCHK(datavalue, datalen);
                    }
                    else
                    {
                        sendCmd[sendCmdLen++] = datalen;
                        sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                        sendCmd[sendCmdLen++] = (byte)value[0];
                        sendCmd[sendCmdLen++] = (byte)value[1];
                        sendCmd[sendCmdLen++] = CalculateIDCHK(datavalue, datalen);
                    }
                    break;
                case "FUC":     // Special manufacture only command with one byte data, without space between commands
                    bLen = 1;
                    sendCmd[sendCmdLen++] = bLen;
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    sendCmd[sendCmdLen++] = (byte)value[0];
                    sendCmd[sendCmdLen++] = CalculateIDCHK(datavalue, bLen);
                    break;
                case "PTC":     // Special manufacture only command with one byte data, without space between commands
                    bLen = 1;
                    sendCmd[sendCmdLen++] = bLen;
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    sendCmd[sendCmdLen++] = (byte)value[0];
                    sendCmd[sendCmdLen++] = CalculateIDCHK(datavalue, bLen);
                    break;
                case "OSD":     // Special manufacture only command with one byte data, without space between commands
                    bLen = 1;
                    sendCmd[sendCmdLen++] = bLen;
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    sendCmd[sendCmdLen++] = (byte)value[0];
                    sendCmd[sendCmdLen++] = CalculateIDCHK(datavalue, bLen);
                    break;
                default:
                    sendCmd = null;
                    break;
            }

            return sendCmd;
        }

        /// <summary>
        /// The reply's length byte sits at _lenPosition and its data starts two bytes later,
        /// skipping the header checksum. With _lenPosition 5 and a length of 2, bytes 7 and 8 are
        /// returned.
        /// </summary>
        public byte[] ExtractDataFromUARTCommand(byte[] command)
        {
            byte[] dataBuf;
            int iCommand = _lenPosition;
            int dataLen = command[iCommand];
            dataBuf = new byte[dataLen];

            iCommand += 2;
            for(int i=0; i<dataLen; i++)
            {
                dataBuf[i] = command[iCommand++];
                NamedPipeServer.logger.LogEvent("data " + i.ToString() + " = " + dataBuf[i].ToString("X2"));
            }

            return dataBuf;
        }

        /// <summary>
        /// Subtracts each byte from 0xFF, then adds 0xFF and 1, which is a net add of 0 modulo 256.
        /// The result is 0xFF minus the byte sum, so the bytes plus the checksum total 0xFF. For
        /// bytes summing to 0x10, the result is 0xEF.
        /// </summary>
        private byte CalculateIHCHK(byte[] sendCmd, int sendCmdLen)
        {
            byte HCHK = 0xFF;

            for (int i = 0; i < sendCmdLen; i++)
            {
                HCHK -= sendCmd[i];
            }
            HCHK += 0xFF;
            HCHK += 1;

            return HCHK;
        }

        /// <summary>
        /// Unlike the header checksum, there is no final adjustment: 0xFF minus the data sum. For a
        /// single byte 0x01, the result is 0xFE.
        /// </summary>
        private byte CalculateIDCHK(byte[] data, byte datalen)
        {
            byte DCHK = 0xFF;

            for (int i = 0; i < datalen; i++)
            {
                DCHK -= data[i];
            }

            return DCHK;
        }

        /* Initial the UART Command configuration */
        private void ReadConfig()
        {
            PacketFormat packetFormatJson;
            // The profile path depends on the process working directory, not on the assembly's
            // location.
            string controlFilePath = Directory.GetCurrentDirectory();
            string jsonResult = string.Empty;
            
            string modelName = GetBaseBoardModelName();

            // For a model name such as ABCDEFGHIJ, this reads
            // SeltaDorProfile\SeltaDorProfile[ABCDEFGHIJ].json.
            string jFilePath = controlFilePath + "\\SeltaDorProfile\\SeltaDorProfile[" + modelName + "].json";
            try
            {
                jsonResult = File.ReadAllText(jFilePath);
            } 
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // Rethrows after logging, so construction fails when the profile is missing.
                throw;
            }

            packetFormatJson = JsonConvert.DeserializeObject<PacketFormat>(jsonResult);
            /* COM port number for UART EEPROM emulation */
            _com = packetFormatJson.Com;
            /* EEPROM emulator uart command start attn byte */
            _attn = (byte)packetFormatJson.Attn;
            /* EEPROM emulator uart command start address byte, same as attn byte */
            _addr = (byte)packetFormatJson.Addr;
            /* Indicator to trace the maximum bytes a command could receive */
            _lenPosition = packetFormatJson.LenIndex;
            /* List of uart command (constructed from the board profile file). */
            _supportUARTCommand = new List<string>();
            foreach (string cmd in packetFormatJson.Command)
            {
                _supportUARTCommand.Add(cmd);
            }

            return;
        }

        /// <summary>
        /// Takes the first ten characters of the second ConfigOptions entry, or of the first entry
        /// when the second is shorter than five characters. With several baseboards the last one
        /// wins. A shorter string, or fewer entries than the code indexes, throws.
        /// </summary>
        public string GetBaseBoardModelName()
        {
            string modelName = string.Empty;

            ManagementObjectSearcher searcher;

            searcher = new ManagementObjectSearcher("Select * from Win32_BaseBoard");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                string[] modelNameStr = (string[])queryObj["ConfigOptions"];
                int modelIndex = 1;
                if (modelNameStr[1].Length < 5) //The array could be smaller depends on target, if less then 5, use [0] index for Model string.
                {
                    modelIndex = 0;
                }
                modelName = modelNameStr[modelIndex].Substring(0,10);
            }

            return modelName;
        }
    }
}
