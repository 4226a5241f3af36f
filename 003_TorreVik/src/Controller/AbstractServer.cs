/*
 * Declares the steps a concrete server must supply, from creating and accepting connections to
 * converting between text messages and command bytes, and holds the serial port and MCU operation
 * that those steps share.
 */
using TorreVik.Entity;

using System;
using System.IO.Ports;

namespace TorreVik.Controller
{
    public abstract class AbstractServer
    {
        public SerialPort Serial { get; set; }

        public IMCUData MCUData { get; set; }

        protected abstract void CreateServer();

        protected abstract void WaitForConnection(); 

        protected abstract void AcceptConnection(IAsyncResult result); 

        protected abstract void ConvertMsgToCommand(string message);

        protected abstract void ConvertCommandToMsg(byte[] command); 

        protected abstract void SendMsgToUtility();
    }
}
