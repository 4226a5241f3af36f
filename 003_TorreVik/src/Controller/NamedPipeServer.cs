/*
 * Bridges a local named pipe to the MCU on a serial port. Each pipe connection is read once as
 * JSON, turned into a UART command, and run through an operation built by OSDOperationFactory; the
 * reply is written back, then the pipe is closed and the listen cycle starts again. When the
 * supported command list contains "FUN", serial DataReceived events are also handled between pipe
 * requests. A "FUN" reply from the MCU starts a scheduled task and notifies another pipe. Both
 * paths share Serial and MCUData.
 */
using TorreVik.Entity;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using static TorreVik.Entity.Message;

namespace TorreVik.Controller
{
    public class NamedPipeServer : AbstractServer
    {
        private const string _pipeName = "SeltaDor";

        private NamedPipeServerStream _npServer;

        private Message _recvMessage;

        private UARTCommand _uartCommand;

        private string _requestMsgType;

        /// <summary>
        /// Static and public so other classes, such as ECDISPackageDownload, log through the same
        /// file.
        /// </summary>
        public static Logger logger = new Logger("Log.txt");   // 定義靜態屬性

        /// <summary>
        /// Holds the format chosen by ConvertCommandToMsg for the current reply.
        /// </summary>
        private int recvFormate;

        public NamedPipeServer(string pipeName)
        {
            _uartCommand = new UARTCommand();
            // The port number comes from UARTCommand._com, with fixed 9600 8N1 settings. The port
            // is opened at once, so construction throws if it cannot be opened.
            this.Serial = new System.IO.Ports.SerialPort("COM" + UARTCommand._com.ToString(), 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
            this.Serial.Open();
        }

        public void BeginCommunication()
        {
            logger.LogEvent("BeginCommunication");
            if (UARTCommand._supportUARTCommand.Contains("FUN"))//如果配置文件支持FunctionButton
            {
                logger.LogEvent("UARTCommand._supportUARTCommand.Contains(FUN)");
                // Subscribes on the current Serial object. AcceptConnection replaces that object
                // first, so each port object gets the handler once.
                this.Serial.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(Serial_DataReceived);
            }

            CreateServer();

            // CreateServer must run first, because WaitForConnection uses _npServer.
            WaitForConnection();
        }

        /// <summary>
        /// Runs when the asynchronous wait completes and handles exactly one request per
        /// connection.
        /// </summary>
        protected override void AcceptConnection(IAsyncResult result)
        {
            if (UARTCommand._supportUARTCommand.Contains("FUN"))//如果配置文件支持FunctionButton
            {
                // Swaps in a fresh port that has no DataReceived handler, so the FUN handler
                // cannot consume the MCU's reply to this request.
                CloseSerialDataReceived();//关闭串口
            }

            var messageString = string.Empty;
            try
            {
                _npServer = (NamedPipeServerStream)result.AsyncState;
                _npServer.EndWaitForConnection(result);
                Byte[] recvbuf = new Byte[512];//給512新建空間出來做緩衝區**請根據需求調整大小
                // Makes a single read of up to 512 bytes. A longer message is cut off, JSON
                // parsing then fails, and the catch logs it.
                _npServer.Read(recvbuf, 0, 512);//從NamedPipeSever讀取內容
                // The whole buffer is decoded, so the zero padding after the message becomes NUL
                // characters, which the next line strips before parsing.
                messageString = System.Text.Encoding.UTF8.GetString(recvbuf, 0, recvbuf.Length);
                ConvertMsgToCommand(messageString.Replace(Convert.ToChar(0).ToString(), ""));

                // Order matters: ConvertMsgToCommand has set MCUData and _requestMsgType, which
                // these calls use.
                var recvData = MCUData.QueryDataFromMCU();
                ConvertCommandToMsg(recvData);
                MCUData.ProccessDataFromMCU();

                SendMsgToUtility();
            }
            catch (Exception e)
            {
                logger.LogEvent(e.Message);
            }
            finally
            {
                // Runs even after an exception. It closes the pipe and calls BeginCommunication to
                // listen again, which also resubscribes the serial handler.
                _npServer.Close();
                _npServer = null;
                BeginCommunication();
            }
        }

        protected override void ConvertCommandToMsg(byte[] command)
        {
            var msgData = _uartCommand.ExtractDataFromUARTCommand(command);
            _recvMessage = new Message();
            _recvMessage.Direction = MSG_DIRECTION.TO_CLIENT;
            _recvMessage.Type = _requestMsgType;
            _recvMessage.Data = msgData;

            // A one-byte payload goes back as an integer, and any other length as a string. For
            // example, [0x05] gives INTEGER, while "AB" gives STRING.
            if (msgData.Length == 1)
            {
                recvFormate = (int)MSG_Formate.INTEGER;
            }
            else
            {
                recvFormate = (int)MSG_Formate.STRING;
            }
            _recvMessage.Formate = recvFormate;
        }

        protected override void ConvertMsgToCommand(string message)
        {
            int cmdLen = 0;
            Message requestMsg = JsonConvert.DeserializeObject<Message>(message);
            _requestMsgType = requestMsg.Type;
            var sendCmd = _uartCommand.PrepareUARTCommand(requestMsg.Type, requestMsg.Value, ref cmdLen);
            // The factory receives the shared port and the prepared bytes, and the request type
            // selects the concrete operation.
            OSDOperationFactory osdOperationFactory = new OSDOperationFactory(Serial, sendCmd, cmdLen);
            MCUData = osdOperationFactory.GenerateOSDOperation(requestMsg.Type);
        }

        protected override void CreateServer()
        {
            // Allows a single server instance. The asynchronous option is needed for
            // BeginWaitForConnection.
            _npServer = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        protected override void SendMsgToUtility()
        {
            byte[] sendData;
            if (_recvMessage.Formate == (int)MSG_Formate.INTEGER)
            {
                // Widens the single byte to a four-byte int. For example, 5 becomes 05 00 00 00 on
                // a little-endian machine.
                sendData = BitConverter.GetBytes((int)_recvMessage.Data[0]);
            }
            else
            {
                sendData = _recvMessage.Data;
            }
            sendData.Reverse();
            var result = _npServer.BeginWrite(sendData, 0, sendData.Length, null, null);
            // Polls every 1 ms until the write completes, so the reply is fully written before
            // finally closes the pipe.
            while (!result.IsCompleted)
            {
                Thread.Sleep(1);
            }
        }

        protected override void WaitForConnection()
        {
            // Passes the stream as state, and AcceptConnection reads it back from AsyncState.
            _npServer.BeginWaitForConnection(AcceptConnection, _npServer);
        }

        public void Serial_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)     // 訂閱串口接收事件
        {
            logger.LogEvent("Serial_DataReceived Start");
            // No command bytes are given, so the FUN operation only reads what the MCU sent.
            OSDOperationFactory osdOperationFactory = new OSDOperationFactory(Serial, null, 0);
            MCUData = osdOperationFactory.GenerateOSDOperation("FUN");
            Byte[] recvData = MCUData.QueryDataFromMCU();
            // Takes three ASCII characters starting at offset 2 of the reply and compares them
            // with "FUN".
            var stringData = System.Text.Encoding.ASCII.GetString(recvData, 2, 3);
            logger.LogEvent("recvData  = " + stringData);
            if (stringData.Equals("FUN"))   // 是FUN，按下了FunctionButton
            {
                StartFuncButtonTouchUtility();
                // Runs the pipe notification on a background worker, so the serial event returns
                // without waiting up to 3 s for the connect.
                BackgroundWorker BW_NamedPipeDoWork = new BackgroundWorker();
                BW_NamedPipeDoWork.DoWork += NamePipeWaiting_DoWork;
                BW_NamedPipeDoWork.WorkerReportsProgress = true;
                BW_NamedPipeDoWork.RunWorkerAsync();
            }
            logger.LogEvent("Serial_DataReceived End");
        }

        private void NamePipeWaiting_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) 
        {
            //將輸入的字串傳送到指定的 NamedPipe伺服器
            using (NamedPipeClientStream npClient = new NamedPipeClientStream("touchKeyUI"))
            {
                bool attemptConnect = false;
                try
                {
                    // Waits at most 3000 ms, and on timeout nothing is sent.
                    npClient.Connect(3000);
                    attemptConnect = true;
                }
                catch (TimeoutException)
                {
                }
                if (attemptConnect)
                {
                    StreamReader sr = new StreamReader(npClient);
                    StreamWriter sw = new StreamWriter(npClient);

                    sw.WriteLine("FUN");
                    sw.Flush();
                    // Blocks until the other side answers with a line.
                    var response = sr.ReadLine();
                    logger.LogEvent("Response: " + response);
                }

                npClient.Close();
            }
        }

        /// <summary>
        /// Discards pending bytes, closes the port and opens a new one with the same settings. The
        /// new object has no DataReceived handler.
        /// </summary>
        private void CloseSerialDataReceived()//关闭串口
        {
            this.Serial.DiscardInBuffer();
            this.Serial.DiscardOutBuffer();
            this.Serial.Close();
            this.Serial = new System.IO.Ports.SerialPort("COM" + UARTCommand._com.ToString(), 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
            this.Serial.Open();
        }

        /// <summary>
        /// Closes the serial port without reopening it, then sends "Close" over the touchKeyUI pipe
        /// the same way NamePipeWaiting_DoWork sends "FUN".
        /// </summary>
        public void CloseTouchUI()//关闭FuncButtonTouch.exe
        {
            this.Serial.DiscardInBuffer();
            this.Serial.DiscardOutBuffer();
            this.Serial.Close();

            //将输入的字符串传送到指定的 NamedPipe服务器
            using (NamedPipeClientStream npClient = new NamedPipeClientStream("touchKeyUI"))
            {
                bool attemptConnect = false;
                try
                {
                    npClient.Connect(3000);
                    attemptConnect = true;
                }
                catch (TimeoutException)
                {
                }

                if (attemptConnect)
                {
                    StreamReader sr = new StreamReader(npClient);
                    StreamWriter sw = new StreamWriter(npClient);
                    sw.WriteLine("Close");//发送一些指示关闭客户端的初始字符串
                    sw.Flush();
                    var response = sr.ReadLine();
                    logger.LogEvent("Response: " + response);
                }

                npClient.Close();
            }
        }

        private void StartFuncButtonTouchUtility()
        {
            // Yields "FuncButtonTouch", the name used for the process lookup.
            string processName = Path.GetFileNameWithoutExtension(@".\FuncButtonTouch.exe");
            int attempts = 0; // the task is run at most 5 times
            // Makes up to 5 passes and stops as soon as a process with that name exists. Each pass
            // that finds none runs the FuncButtonTouch scheduled task through schtasks. For
            // example, if the process is found on the third check, the task was run twice.
            do
            {
                if (Process.GetProcessesByName(processName).Length == 0)
                {
                    logger.LogEvent("Process [FuncButtonTouch] Not Found");
                    logger.LogEvent("Start [FuncButtonTouch]");
                    //creates instance of process
                    Process p = new Process()
                    {
                        StartInfo = new ProcessStartInfo()
                        {
                            RedirectStandardOutput = true,
                            FileName = "schtasks.exe",
                            Arguments = "/Run /TN FuncButtonTouch",
                            RedirectStandardInput = true,
                            // 是否使用作業系統shell啟動
                            UseShellExecute = false,//获取或设置指示进程是否在新窗口中启动的值。//不启动新窗口
                            CreateNoWindow = true,//是指示是否在新窗口中启动进程。//创建没有窗口的进程
                            WindowStyle = ProcessWindowStyle.Hidden//窗口状态为隐藏
                        }
                    };
                    try
                    {
                        p.Start();
                        // Gives the task a second to start before the next process check.
                        Thread.Sleep(1000);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        logger.LogEvent("Fail to start FuncButtonTouch.exe");
                    }
                    finally
                    {
                        p.Dispose();
                    }
                }
                else
                {
                    break;
                }
            } while (++attempts < 5);
        }
    }
}
