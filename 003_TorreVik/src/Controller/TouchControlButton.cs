/*
 * Sends a command to the MCU and returns its reply, reshaping the reply when exactly 10 command
 * bytes were sent. In that case the byte two places after the length byte is cut out, later bytes
 * shift left by one, and the length byte is set to 1.
 */
using System;
using System.IO.Ports;

namespace TorreVik.Controller
{
    public class TouchControlButton : AbstractOSDOperation
    {
        public TouchControlButton(SerialPort serialPort, Byte[] sendCmd, int sendCmdLen)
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
            Serial.DiscardInBuffer();
            Serial.DiscardOutBuffer();
            SendCommandToMCU();
            System.Threading.Thread.Sleep(100); // 阻塞0.1秒 等待對方通訊

            byte[] mcuResponseData = ReceiveResponseDataFromMCU();

            // 如果是查詢指令
            if (SendCmdLen == 10)
            {
                // Worked case: if _lenPosition were 1, the byte at index 3 is skipped, so r0 r1 r2
                // r3 r4 becomes r0 01 r2 r4, with index 1 then overwritten by 1.
                int extDataStartPosition = UARTCommand._lenPosition + 2;
                Byte[] modifiedQueryData = new Byte[256];//給256新建空間出來做緩衝區**請根據需求調整大小

                // Ex: FE 05 43 54 42 00 0D 00 FF FF 00 => 寫入4字節+遮蓋1個Byte
                // Ex: FE 05 43 54 42 0D FE 05 43 54 42 0D 00 00 0F 00 FF FF 00

                int mybufcnt = 0;
                // Because one source byte is skipped, at most 255 bytes are filled and the last
                // element stays zero.
                for (int i = 0; i < mcuResponseData.Length; i++)
                {
                    if (i == extDataStartPosition)  //指針curpos跳到需要遮蓋到的字節上，故這個字節不會被寫入緩衝區
                    {
                        i++;  //遮蓋的字節需向後移動
                        modifiedQueryData[mybufcnt++] = mcuResponseData[i]; //根據索引將uart返回的數據中的第一個字節寫入緩衝區
                    }
                    else
                    {
                        modifiedQueryData[mybufcnt++] = mcuResponseData[i]; //第一個字節以後的所有字節按索引順序寫入緩衝區
                    }
                }

                modifiedQueryData[UARTCommand._lenPosition] = 0x01; // 仿照針取数据的位数，將DATA的長度改為1
                return modifiedQueryData;
            }
            else
            {
                return mcuResponseData;
            }
        }
        private void SendCommandToMCU()
        {
            Serial.Write(SendCmd, 0, SendCmdLen);
        }
        private byte[] ReceiveResponseDataFromMCU()
        {
            Byte[] recvbuf = new Byte[256];//給256新建空間出來做緩衝區**請根據需求調整大小
            // A single Read call fills only what it returns, unlike the ReceiveReply used by the
            // other operations, so the remaining bytes stay zero.
            Serial.Read(recvbuf, 0, 256);//從SerialPort讀取內容
            return recvbuf;
        }
    }
}
