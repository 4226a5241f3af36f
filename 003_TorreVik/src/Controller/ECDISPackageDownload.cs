/*
 * Runs one of three serial request/response exchanges with the MCU, chosen by the command string:
 * mode select, a count query, or a full download loop. Each exchange writes SendCmd, sleeps a
 * fixed delay so the device can answer, then reads into a 256-byte buffer through ReceiveReply.
 * The download path rewrites SendCmd and SendCmdLen before each exchange, so those fields must be
 * set before SendCommandToMCU runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace TorreVik.Controller
{
    public class ECDISPackageDownload : AbstractOSDOperation
    {
        public ECDISPackageDownload(SerialPort serial, byte[] sendCmd, int sendCmdLen, string cmdString)
        {
            Serial = serial;
            SendCmd = sendCmd;
            SendCmdLen = sendCmdLen;
            CmdString = cmdString;
        }
        /// <summary>
        /// Left empty, but AcceptConnection still calls it after QueryDataFromMCU, so it must not
        /// throw.
        /// </summary>
        public override void ProccessDataFromMCU()
        {
        }

        private byte[] QueryECDISRGBCount()
        {
            SendCommandToMCU();
            System.Threading.Thread.Sleep(500); // 阻塞0.5秒 等待對方通訊
            return ReceiveResponseDataFromMCU();
        }

        /// <summary>
        /// Mode selection waits 1 s before reading, twice the delay of the query exchange.
        /// </summary>
        private byte[] SelectECDISMode()
        {
            SendCommandToMCU();
            System.Threading.Thread.Sleep(1000); // 阻塞1秒 等待對方通訊
            return ReceiveResponseDataFromMCU();
        }

        private byte[] DownloadECDISPackage()
        {
            UARTCommand uartCommand = new UARTCommand();

            int len = 0;
            // The count query is sent with a single zero value.
            List<int> sendData = new List<int> { 0x00 };
            SendCmd = uartCommand.PrepareUARTCommand("DL?", sendData, ref len);
            SendCmdLen = len;

            //此時會回傳RGB Group的個數
            var queryECDISRGBCountResult = QueryECDISRGBCount();
            var extractData = uartCommand.ExtractDataFromUARTCommand(queryECDISRGBCountResult);
            // Only the first extracted byte is used as the count, so it ranges from 0 to 255. With
            // 0 the loop never runs and an empty payload is written if the file is absent.
            var rgbCount = extractData[0];
            var fileName = uartCommand.GetBaseBoardModelName() + "_RGB_FILE.txt";
            ASCIIEncoding enc = new ASCIIEncoding();
            var payload = string.Empty;
            for (int i = 0; i < rgbCount; i++)
            {
                // Each chunk request carries its index. For example, a count of 3 sends DLN with
                // 0, 1 and 2 in turn, and the chunks are joined in that order.
                sendData = new List<int> { i };
                SendCmd = uartCommand.PrepareUARTCommand("DLN", sendData, ref len);
                SendCmdLen = len;
                var queryResult = QueryECDISRGBCount();
                var data = uartCommand.ExtractDataFromUARTCommand(queryResult);
                // The first two characters of each decoded chunk are dropped before it is
                // appended. A chunk shorter than two characters makes Substring throw.
                payload += enc.GetString(data, 0, data.Length).Substring(2);
            }
            NamedPipeServer.logger.LogEvent("path =" + fileName);
            // An existing file is never overwritten, so a later download leaves the first file in
            // place.
            if (!File.Exists(fileName))
            {
                System.IO.File.WriteAllText(fileName, payload);
            }
            // Returns the count response, not the chunk data.
            return queryECDISRGBCountResult;
        }

        public override byte[] QueryDataFromMCU()
        {
            switch (CmdString)
            {
                case "EMS":
                    return SelectECDISMode();

                case "DLN":
                    return DownloadECDISPackage();

                case "DL?":
                    return QueryECDISRGBCount();

                default:
                    return null;
            }
        }

        private void SendCommandToMCU()
        {
            Serial.Write(SendCmd, 0, SendCmdLen);
        }
        private byte[] ReceiveResponseDataFromMCU()
        {
            // The buffer is always 256 bytes whatever the reply length, and any unread tail stays
            // zero.
            Byte[] recvbuf = new Byte[256];//給256新建空間出來做緩衝區**請根據需求調整大小
            ReceiveReply(recvbuf);//從SerialPort讀取內容
            return recvbuf;
        }
    }
}
