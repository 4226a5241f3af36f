/*
 * Runs a hidden window whose background worker serves the named pipe "touchKeyUI" and launches a
 * configured program whenever a client sends "FUN". The program path and arguments live in two
 * registry values; the pipe loop rereads them on each "FUN", and the settings window writes them
 * and also copies them into the static fields. A "Close" line ends the pipe loop, and the worker's
 * completion handler then closes the window.
 */
namespace FuncButtonTouch
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Shapes;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.IO.Pipes;
    using System.IO;
    using System.Runtime;
    using Microsoft.Win32;

    public partial class MainWindow : Window
    {

        /// <summary>
        /// Because the logger is given an explicit path, every entry goes to this single file
        /// beside the executable instead of the logger's dated fallback.
        /// </summary>
        public static Logger eventlogger = new Logger(AppDomain.CurrentDomain.BaseDirectory + @"\FuncButtonTouchLog.txt");

        public static bool close = false;

        public static string executableFile;

        public static string argumentsString;

        public MainWindow()
        {
            this.InitializeComponent();
            // The window starts hidden; the constructor does not call Show.
            this.Hide();
            BackgroundWorker namePipeWaiting = new BackgroundWorker();
            namePipeWaiting.DoWork += this.NamePipeWaiting_DoWork;
            namePipeWaiting.WorkerReportsProgress = true;
            // RunWorkerCompleted fires once the pipe loop breaks out after a "Close" command.
            namePipeWaiting.RunWorkerCompleted += this.NamePipeWaitingCompleted;
            namePipeWaiting.RunWorkerAsync();

        }

        private void NamePipeWaitingCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            eventlogger.LogEvent("NamePipeWaitingCompleted");
            this.Close();
        }
        private void NamePipeWaiting_DoWork(object sender, DoWorkEventArgs e)
        {
            Console.WriteLine("NamePipeWaiting_DoWork");
            // Reset before looping so that only a "Close" received in this run ends the loop.
            close = false;
            while (true)
            {
                try
                {                    
                    // Each pass builds a fresh server; after a client disconnects or an error
                    // occurs, the next pass waits for a new client on the same pipe name.
                    using (NamedPipeServerStream pipeServer = new NamedPipeServerStream("touchKeyUI"))
                    {          
                        // Blocks the worker thread, not the UI thread, until a client connects.
                        pipeServer.WaitForConnection();
                        var sr = new StreamReader(pipeServer);
                        var sw = new StreamWriter(pipeServer);
                        string line;
                        // ReadLine returns null when the client disconnects, which ends this
                        // connection and disposes the pipe.
                        while ((line = sr.ReadLine()) != null)
                        {
                            Console.WriteLine("NamedPipeServerStream receive : " + line);
                            eventlogger.LogEvent("NamedPipeServerStream receive : " + line);
                            // Every line, known command or not, is acknowledged with "OK" before
                            // it is acted on, so the reply says nothing about whether a launch
                            // succeeded.
                            sw.WriteLine("OK");
                            sw.Flush();
                            if (line.Equals("Close"))
                            {

                                close = true;
                                break;
                            }
                            if (line.Equals("FUN"))                         
                            {                                
                                // Registry.GetValue returns null when the key itself is missing
                                // and the "" default when only the value is missing; the ?? covers
                                // the first case.
                                executableFile = (Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\SELMERIA\PanelConfig\FunctionButton", "ExecutableFile", "") ?? "").ToString();
                                argumentsString = (Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\SELMERIA\PanelConfig\FunctionButton", "ArgumentsString", "") ?? "").ToString();
                                Console.WriteLine("executableFile : " + executableFile);
                                Console.WriteLine("argumentsString : " + argumentsString);

                                // The return code is ignored; a failed launch is only logged
                                // inside ExecuteProgram.
                                ExecuteProgram(executableFile, argumentsString, false);                                
                            }
                        }
                    }
                    if (close) break;
                }
                catch(Exception ex)
                {
                    // Errors are logged and the loop continues with a new pipe server.
                    eventlogger.LogEvent(ex.Message);
                }


            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {

            try
            {
                // DragMove throws when the left button is not down, for example on a right click,
                // so the exception is swallowed.
                DragMove();
            }
            catch
            {

            }
        }

        private void CloseButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }


        private void CloseButton_MouseEnter(object sender, MouseEventArgs e)
        {
            CloseButton.Fill = (Brush)this.FindResource("Close_2");
        }

        private void CloseButton_MouseLeave(object sender, MouseEventArgs e)
        {
            CloseButton.Fill = (Brush)this.FindResource("Close_1");
        }

        private void MinimizeButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        private void MinimizeButton_MouseEnter(object sender, MouseEventArgs e)
        {
            MinimizeButton.Fill = (Brush)this.FindResource("Minimize_2");
        }

        private void MinimizeButton_MouseLeave(object sender, MouseEventArgs e)
        {
            MinimizeButton.Fill = (Brush)this.FindResource("Minimize_1");
        }

        private void BrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select file";
            openFileDialog.Filter = "exe files (*.exe)|*.exe|txt files (*.txt)|*.txt|All files (*.*)|*.*";

            if (openFileDialog.ShowDialog() == true)
            {      
                // Only the text box changes here; nothing is stored until Apply is pressed.
                FileText.Text = System.IO.Path.GetFullPath(openFileDialog.FileName);
            }
        }

        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {        

           // Writing under HKEY_LOCAL_MACHINE needs administrative rights. Without them the failure
           // is logged and shown, and the window stays open with the cached fields unchanged.
           try
           {
               Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\SELMERIA\PanelConfig\FunctionButton", "ExecutableFile", FileText.Text);
               Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\SELMERIA\PanelConfig\FunctionButton", "ArgumentsString", ArgumentsText.Text);;
           }
           catch (Exception error) when (error is UnauthorizedAccessException || error is System.Security.SecurityException)
           {
               eventlogger.LogEvent("Apply Fail:" + error.Message);
               MessageBox.Show(error.Message, "Error", MessageBoxButton.OK);
               return;
           }
           
            // The cached fields change only after both registry writes succeed; the "FUN" command
            // rereads the registry anyway.
            executableFile = FileText.Text;
            argumentsString = ArgumentsText.Text;

            MessageBox.Show("Changes has been applied", "Info", MessageBoxButton.OK);
            // Hiding keeps the window object and the pipe worker alive.
            this.Hide();
  
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Discards nothing: edited text stays in the boxes for the next time the window is
            // shown.
            this.Hide();        
        }

        private void FunctionKeyTouch()
        {
            eventlogger.LogEvent("ucController_FunctionKeyTouch");

            // Uses the cached static fields rather than reading the registry.
            ExecuteProgram(executableFile, argumentsString, false);
         
        }

        /// <summary>
        /// Returns 0 once the process starts and -1 if starting throws, for example when fileName
        /// is empty or the file cannot be found.
        /// </summary>
        public int ExecuteProgram(string fileName, string arguments, bool createNoWindow)
        {

            int iReturn = 0;
       
            eventlogger.LogEvent("ucController_FunctionButtonTouch");
            Console.WriteLine("ExecuteProgram: {0} Arg: {1}", fileName, arguments);
            try
            {
                Process process = new Process();

                // With shell execution a non-executable file such as a .txt from the browse dialog
                // opens in its associated program.
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = fileName,
                    Arguments = arguments,
                    // UseShellExecute is false then FileName must point to an executable file.
                    UseShellExecute = true,
                    // hide/show window
                    CreateNoWindow = createNoWindow,

                    RedirectStandardOutput = false,

                    WindowStyle = ProcessWindowStyle.Normal,

                };
                process.Start();
                process.Dispose(); // the program runs on; only its handle is released
                iReturn = 0;
             }
            catch (Exception error)
            {
                Console.WriteLine(error.Message);
                eventlogger.LogEvent("Execute Program Fail:" + error.Message);
                iReturn = -1;
            }

            return iReturn;
        }
    }
}
