namespace FuncButtonTouch
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>Logger.</summary>
    public class Logger
    {
        private int logSize;

        /// <summary>
        /// File path to log
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// File name ot log
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// File log path
        /// </summary>
        public string LogPath { get; set; }

        /// <summary>
        /// Initializes a new instance class.
        /// </summary>
        public Logger()
        {
        }

        /// <summary>
        /// Initializes a new instance class.
        /// </summary>
        /// <param name="logPath">Path of log.</param>
        public Logger(string logPath)
        {
            this.LogPath = logPath;
        }

        /// <summary>
        /// log message.
        /// </summary>
        /// <param name="format">the message format.</param>
        /// <param name="arg">arguments</param>
        public void LogEvent(string format, params object[] arg)
        {
            // The arguments are applied with string.Format, so literal braces in format must be
            // written as {{ and }}.
            this.LogEvent(string.Format(format, arg));
        }

        /// <summary>
        /// log message.
        /// </summary>
        /// <param name="message">log message.</param>
        public void LogEvent(string message)
        {
            // Without a configured path, falls back to a dated file under the current directory,
            // shaped <cwd>\yyyy\MM\yyyy-MM-dd.txt, taken anew at each call.
            string path = this.LogPath;
            if (string.IsNullOrEmpty(path))
            {
                path = string.Format("{0}\\{1:yyyy}\\{1:MM}\\{1:yyyy-MM-dd}.txt", Directory.GetCurrentDirectory(), DateTime.Now);                
            }

            // write log file
            FileInfo fileInfo = new FileInfo(path);
            // File.AppendAllText does not create folders, so the year and month directories must
            // exist before writing.
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            string allmessage = string.Format("{0:yyyy/MM/dd HH:mm:ss} {1}", DateTime.Now, message) + System.Environment.NewLine;
            // Each call opens, appends and closes the file in UTF-16, and a byte-order mark is
            // written only when the file is new.
            File.AppendAllText(path, allmessage, Encoding.Unicode);
        }

        /// <summary>
        /// Set log path
        /// </summary>
        /// <param name="logPath">Path of log.</param>
        public void SetLogPath(string logPath)
        {
            Console.Write("Logger : SetLogPath");
            this.LogPath = logPath;
        }

        /// <summary>
        /// Set log size
        /// </summary>
        /// <param name="logSize">Size of log.</param>
        public void SetLogSize(int logSize)
        {
            Console.Write("Logger : SetLogSize");
            this.logSize = logSize;
        }
    }
}
