/*
 * Maps a three-character message type to the operation object that talks to the MCU for it. The
 * factory holds one serial port and one command buffer and hands the same ones to every object it
 * creates, so each result sends that command. Each call builds a new instance.
 */
using System;
using System.IO.Ports;

namespace TorreVik.Controller
{
    public class OSDOperationFactory
    {
        private SerialPort _serial;

        private byte[] _sendCmd;

        private int _sendCmdLen;

        public OSDOperationFactory(SerialPort serial, byte[] sendCmd, int sendCmdLen)
        {
            _serial = serial;
            _sendCmd = sendCmd;
            _sendCmdLen = sendCmdLen;
        }

        public IMCUData GenerateOSDOperation(String messageType)
        {
            // Matching is exact and case-sensitive, and several types share one class: "TOB"
            // yields a BrightnessSetting just as "BLI" does.
            switch (messageType)
            {
                case "BLI":
                case "TOB":
                case "BZZ":
                    return new BrightnessSetting(_serial, _sendCmd, _sendCmdLen);

                case "LSC":
                    return new LightSensorModeSetting(_serial, _sendCmd, _sendCmdLen);

                case "PIS":
                case "SWI":
                case "SNB":
                case "CNB":
                case "SWK":
                case "TYP":
                case "MAN":
                    return new PanelInformation(_serial, _sendCmd, _sendCmdLen);

                case "EMS":
                case "DLN":
                case "DL?":
                    // Only this branch also passes messageType to the constructor.
                    return new ECDISPackageDownload(_serial, _sendCmd, _sendCmdLen, messageType);

                case "TCB":
                    return new TouchControlButton(_serial, _sendCmd, _sendCmdLen);

                case "FUN":
                    return new TouchKeyFunction(_serial, _sendCmd, _sendCmdLen);
                
                case "FUC":
                    return new FunctionButton(_serial, _sendCmd, _sendCmdLen);

                case "PTC":
                    return new PanelTouchControl(_serial, _sendCmd, _sendCmdLen);

                case "OSD":   //OSD整合指令
                    return new OSDConfig(_serial, _sendCmd, _sendCmdLen);
            }
            // Any other type, including null, falls out of the switch and throws a bare Exception
            // with no message.
            throw new Exception();
        }

    }
}
