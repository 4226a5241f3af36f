/*
 * Runs one request and reply with the MCU over the shared serial port: it clears both port
 * buffers, writes the first SendCmdLen bytes of SendCmd, waits, then reads the reply into a fresh
 * 256-byte buffer.
 */
using System;
using System.IO.Ports;

namespace TorreVik.Controller
{
    public class BrightnessSetting : AbstractOSDOperation
    {
        public BrightnessSetting(SerialPort serialPort, Byte[] sendCmd, int sendCmdLen)
        {
            Serial = serialPort;
            SendCmd = sendCmd;
            SendCmdLen = sendCmdLen;
        }

        public override void ProccessDataFromMCU()
        {
        }

        public override byte[] QueryDataFromMCU()
        {
            // Clearing stale input first keeps bytes left from an earlier exchange from being read
            // as the start of this reply.
            Serial.DiscardInBuffer();
            Serial.DiscardOutBuffer();
            SendCommandToMCU();
            System.Threading.Thread.Sleep(100); // 阻塞0.1秒 等待對方通訊
            return ReceiveResponseDataFromMCU();
        }
        private void SendCommandToMCU()
        {
            Serial.Write(SendCmd, 0, SendCmdLen);
        }
        private byte[] ReceiveResponseDataFromMCU()
        {
            Byte[] recvbuf = new Byte[256];//給256新建空間出來做緩衝區**請根據需求調整大小
            ReceiveReply(recvbuf);//從SerialPort讀取內容
            return recvbuf;
        }
    }
}
