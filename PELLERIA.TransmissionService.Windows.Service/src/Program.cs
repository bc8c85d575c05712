using System.ServiceProcess;

namespace PELLERIA.TransmissionService.Windows.Service
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[] 
            { 
                new ServiceMain() 
            };
            
            // Blocks until every listed service stops; it must be launched by the service control
            // manager.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
