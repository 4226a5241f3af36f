using System.IO.Ports;

namespace TorreVik.Controller
{
    /// <summary>
    /// Base for every MCU operation. Subclasses set Serial, SendCmd and SendCmdLen in their
    /// constructors, and QueryDataFromMCU then writes and reads with them.
    /// </summary>
    public abstract class AbstractOSDOperation : IMCUData
    {
        protected SerialPort Serial;

        protected byte[] SendCmd;

        protected int SendCmdLen;

        protected string CmdString;

        public abstract byte[] QueryDataFromMCU();

        public abstract void ProccessDataFromMCU();

        /// <summary>
        /// Reads the MCU's reply into recvbuf until its header and the data bytes that its length
        /// byte announces are in, however many reads the reply takes.
        /// </summary>
        protected void ReceiveReply(byte[] recvbuf)
        {
            // Reads continue while the buffer has room and either the length byte has not arrived
            // or fewer than lenIndex + 2 + length bytes are in. For example, lenIndex 1 with
            // length 3 stops at 6 bytes.
            int lenIndex = UARTCommand._lenPosition;
            int count = 0;
            do
            {
                count += Serial.Read(recvbuf, count, recvbuf.Length - count);
            } while (count < recvbuf.Length && (count <= lenIndex || count < lenIndex + 2 + recvbuf[lenIndex]));
        }
    }
}
