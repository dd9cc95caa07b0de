using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace RENDARIO.PortForwarder {
    /// <summary>
    /// Found by InstallUtil and ManagedInstallerClass.InstallHelper, which only take public
    /// classes; registers the service to start with Windows under the local system account.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer {
        public ProjectInstaller() {
            this.Installers.Add(new ServiceProcessInstaller {
                Account = ServiceAccount.LocalSystem
            });
            this.Installers.Add(new ServiceInstaller {
                ServiceName = PortForwarderService.Name,
                DisplayName = PortForwarderService.Name,
                StartType = ServiceStartMode.Automatic
            });
        }
    }
}
