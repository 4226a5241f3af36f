/*
 * Appends timestamped entries to a text file at LogPath, or at a dated file under the
 * application's base directory when LogPath is empty. A static lock serialises writes from all
 * Logger instances, and each entry is an ISO 8601 UTC timestamp, a space and the message.
 */
using System;
using System.IO;

namespace TorreVik.Controller
{
    public class Logger
    {
        private static readonly object LockFile = new object(); //定義靜態鎖

        private int logSize;

        public string FilePath { get; set; }

        public string FileName { get; set; }

        public string LogPath { get; set; }

        public Logger() { }
        public Logger(string logPath)
        {
            LogPath = logPath;
        }

        public void LogEvent(string format,params object[] arg)
        {
            LogEvent(string.Format(format, arg));
        }

        public void LogEvent(string message)
        {
            string path = LogPath;
            if (string.IsNullOrEmpty(path))
            {
                // For a given local day the path becomes base\year\month\year-month-day.txt, so a
                // new file starts each day and the folders group the files by month.
                path = string.Format("{0}\\{1:yyyy}\\{1:MM}\\{1:yyyy-MM-dd}.txt", AppDomain.CurrentDomain.BaseDirectory, DateTime.Now);
            }

            FileInfo fi = new FileInfo(path);

            if (!fi.Directory.Exists)
            {
                fi.Directory.Create();
            }

            lock (LockFile)
            {
                // 開啟文字檔
                using (FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        string log = string.Format("{0} {1}", DateTime.UtcNow.ToString("o"), message) + Environment.NewLine;
                        // The formatted string already ends in a newline and WriteLine adds
                        // another, so entries are separated by a blank line.
                        sw.WriteLine(log);
                    }

                    fs.Close();
                }
            }
        }

        public void SetLogPath(string logPath)
        {
            Console.Write("Logger : SetLogPath");
            LogPath = logPath;
        }

        public void SetLogSize(int logSize)
        {
            Console.Write("Logger : SetLogSize");
            this.logSize = logSize;
        }
    }
}
