/*
 * Installer found through RunInstaller(true) that registers one Windows service under a fixed
 * name, running as the LocalSystem account.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace DbWinServiceHost
{
  [RunInstaller(true)]
  public class ProjectInstaller : Installer
  {
    private ServiceProcessInstaller process;
    private ServiceInstaller service;

    public ProjectInstaller()
    {
        process = new ServiceProcessInstaller();
        process.Account = ServiceAccount.LocalSystem;
        service = new ServiceInstaller();
        service.ServiceName = "VELSATO sySan Service";
        // The service installer needs the process installer in the same Installers collection, so
        // both are added here.
        Installers.Add(process);
        Installers.Add(service);
    }
  }
}
