using TorreVik.Controller;
using System;
using System.IO;
using System.ServiceProcess;

namespace TorreVik
{
    /// <summary>
    /// The panel service: serves the pipe "SeltaDor" and talks to the panel's MCU on the COM port
    /// of the board profile.
    /// </summary>
    public class MxPanelConfigService : ServiceBase
    {
        private NamedPipeServer _namedPipeServer;

        public MxPanelConfigService()
        {
            ServiceName = "MxPanelConfigService";
        }

        static void Main()
        {
            ServiceBase.Run(new MxPanelConfigService());
        }

        protected override void OnStart(string[] args)
        {
            // A service starts in the system folder; the board profile and Log.txt are read and
            // written relative to the exe's folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            _namedPipeServer = new NamedPipeServer("SeltaDor");
            _namedPipeServer.BeginCommunication();
        }

        protected override void OnStop()
        {
            _namedPipeServer.CloseTouchUI();
        }
    }
}
