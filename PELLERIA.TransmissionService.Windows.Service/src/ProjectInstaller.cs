/*
 * Registers the service with the install tooling. InitializeComponent sets up a LocalSystem
 * process installer and an automatic-start service installer that depends on the event log, then
 * adds both to Installers. The service is started right after install and stopped just before
 * uninstall. Errors from either step are swallowed, so a start or stop that fails does not abort
 * the install or uninstall.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace PELLERIA.TransmissionService.Windows.Service
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;
        private IContainer components = null;
        #region Standard .NET Code
        public ProjectInstaller()
        {
            InitializeComponent();
        }
        private void ProjectInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            // The controller looks the service up by serviceInstaller1's name, so this relies on
            // InitializeComponent having already run.
            using (ServiceController controller = new ServiceController(serviceInstaller1.ServiceName))
            try
            {
                controller.Start();
            }
            catch {}
        }
        private void ProjectInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
           using (ServiceController controller = new ServiceController(serviceInstaller1.ServiceName))
           try
           {
               controller.Stop();
           }
           catch {}            
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.Description = @"Securely transmits documents";
            this.serviceInstaller1.DisplayName = @"Transmission Service";
            this.serviceInstaller1.ServiceName = @"TransmissionService";
            this.serviceInstaller1.ServicesDependedOn = new string[] {
        "Eventlog"};
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // Mono's installutil raises the events of this installer only, not of the ones it holds.
            this.BeforeUninstall += new System.Configuration.Install.InstallEventHandler(this.ProjectInstaller_BeforeUninstall);
            this.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.ProjectInstaller_AfterInstall);
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

        }
        #endregion
    }
}
