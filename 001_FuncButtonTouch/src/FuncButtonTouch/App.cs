namespace FuncButtonTouch
{
    using System.IO.Pipes;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Application that allows only a single running instance
    /// </summary>
    public class App : System.Windows.Application
    {
        private Mutex mutex;

        public App() : base()
        {
            this.Startup += new StartupEventHandler(this.AppStartup);
        }

        /// <summary>
        /// application startup event
        /// </summary>
        private void AppStartup(object sender, StartupEventArgs e)
        {
            bool createdNew = false;
            // Requests ownership of the named mutex; createdNew comes back false when another process
            // already created it under this name, so this second instance exits at once.
            mutex = new Mutex(true, "Function Button Touch Application", out createdNew);
            if (!createdNew)
            {
                // program is alreay executed
                System.Environment.Exit(0);                
            }
        }
    }
}
