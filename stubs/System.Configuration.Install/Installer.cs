// Stand-in for the .NET Framework installer classes (System.Configuration.Install and the service
// installers of System.ServiceProcess), which have no .NET 10 package: they hold what a project
// installer sets, for InstallUtil-style tools to read. Nothing here installs anything.
using System.ComponentModel;

namespace System.Configuration.Install
{
    public class InstallEventArgs : EventArgs
    {
    }

    public delegate void InstallEventHandler(object sender, InstallEventArgs e);

    public class Installer : Component
    {
        public InstallerCollection Installers { get; } = new InstallerCollection();
    }

    public class InstallerCollection : Collections.ObjectModel.Collection<Installer>
    {
        public void AddRange(Installer[] value)
        {
            foreach (var installer in value) Add(installer);
        }
    }
}

namespace System.ServiceProcess
{
    public enum ServiceAccount
    {
        LocalService,
        NetworkService,
        LocalSystem,
        User,
    }

    public class ServiceProcessInstaller : Configuration.Install.Installer
    {
        public ServiceAccount Account { get; set; } = ServiceAccount.User;
        public string Username { get; set; }
    }

    public class ServiceInstaller : Configuration.Install.Installer
    {
        public string Description { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public string ServiceName { get; set; } = string.Empty;
        public ServiceStartMode StartType { get; set; } = ServiceStartMode.Manual;
        public event Configuration.Install.InstallEventHandler AfterInstall;
    }
}
