using System.IO.Ports;

namespace TorreVik.Controller
{
    public abstract class AbstractOSDOperation : IMCUData
    {
        protected SerialPort Serial;

        protected byte[] SendCmd;

        protected int SendCmdLen;

        protected string CmdString;

        public abstract byte[] QueryDataFromMCU();

        public abstract void ProccessDataFromMCU();
    }
}
