using System;
using System.Configuration.Install;
using System.ServiceProcess;

using VELSATO.Service;
using System.IO;

namespace DbWinServiceHost
{
    #region NAMESPACES

    #endregion
    /// <summary>
    /// Projekt Installer setzt Servicenamen auf SubTyp, muss aber für 
    /// die ServiceKonsole immer unter dem fixen Namen registiert sein
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller process;
        private ServiceInstaller service;


        public ProjectInstaller()
        {
            this.process = new ServiceProcessInstaller();
            // herkommen muss mit der Kofiguration abgeglichen werden



            this.process.Account = ServiceAccount.LocalSystem;

            service = new ServiceInstaller();
            // The name must already be set when the installers are added and installation runs.
            SetServiceName(ref service);

            this.Installers.Add(process);
            this.Installers.Add(service);
        }


        private void SetServiceName(ref ServiceInstaller service )
        {
            string instanceName = string.Empty;
            try
            {
                // Das ist Abhängig davon ob es ein Kind oder ein Parent Service ist. 
                // Direkt nach Installation oder Update ist die mit installierte Datei "Service.cfg" im InstallDir des Parent Services
                // Das führt dazu dass der Parent ein Kind ist wenn er eigene Parameters hereinlädt!!!!!!!!!!!!!
                // 1. Ermittele den ganzen Commandstring
                string[] arr = Environment.GetCommandLineArgs();

                // Stays empty when no argument matches.
                string strPath = string.Empty;
                if (arr != null && arr.Length > 0)
                {
                    foreach (string strArg in arr)
                    {
                        // The first element of GetCommandLineArgs is the executable's own path, so
                        // its directory is also tested here. Only the first matching argument is
                        // used.
                        if (ServiceInstanceHandler.IsOverloadConfigFile(strArg))
                        {
                            // Irgend ein Argument ist vielleicht Der Pfad zum Installationsverzeichnis angegeben!!!
                            // Auf Grund des Updates oder einer Neuinstallation (manuell) wird der Service Informiert 
                            // das im Installationverzeichniss die Serviceconfig nicht die aktuelle ist
                            strPath = strArg;
                            break;
                        }
                        else if (ServiceInstanceHandler.IsOverloadConfigFile(Path.GetDirectoryName(strArg)))
                        {
                            // Irgend ein Argument ist der Pfad zur Datei "Service.cfg"
                            // Auf Grund des Updates oder einer Neuinstallation (manuell) wird der Service Informiert 
                            // das im Installationverzeichniss die Serviceconfig nicht die aktuelle ist
                            strPath = Path.GetDirectoryName(strArg);
                            break;
                        }
                    }
                }

                if (ServiceInstanceHandler.CheckForOverloadConfigFile(strPath))
                {
                    instanceName = ServiceInstanceHandler.GetInstanceNameFromCollectedConfig(strPath);
                }
            }
            catch
            {
                // Any failure while reading the configuration leaves the standard name rather than
                // aborting the installer.
                instanceName = string.Empty;
            }

            if (instanceName == string.Empty)
            {
                // Standardname
                service.ServiceName = "VELSATO Validation Service";
            }
            else
            {
                // The instance suffix lets several instances be registered side by side under
                // distinct names.
                service.ServiceName = "VELSATO Validation Service - " + instanceName;

            }
        }
    }
}
