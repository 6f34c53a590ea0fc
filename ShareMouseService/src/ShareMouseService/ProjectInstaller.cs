/*
 * Installer found by installation tools through RunInstaller(true); it registers
 * ShareMousesService to run under the LocalSystem account and start automatically.
 */
using System.Configuration.Install;
using System.ComponentModel;
using System.ServiceProcess;

namespace ShareMouseService
{
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private IContainer components;

        private ServiceProcessInstaller serviceProcessInstaller1;

        private ServiceInstaller serviceInstaller1;

        public ProjectInstaller()
        {
            this.InitializeComponent();
        }

        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ServiceName here must match the name MouseService sets, otherwise the installed
        /// entry would not correspond to the running service.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();

            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1 
            // 
            this.serviceInstaller1.Description = "SOLTARIXNetworkKVMService";
            this.serviceInstaller1.DisplayName = "ShareMousesService";
            this.serviceInstaller1.ServiceName = "ShareMousesService";
            this.serviceInstaller1.StartType = ServiceStartMode.Automatic;
            this.serviceInstaller1.AfterInstall += new InstallEventHandler(this.serviceInstaller1_AfterInstall);
            // 
            // ProjectInstaller 
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] { this.serviceProcessInstaller1, this.serviceInstaller1 });
        }
    }
}
