/*
 * Entry point that builds the sySanService instance and hands it to ServiceBase.Run, which
 * registers it with the Service Control Manager and blocks until the service ends.
 */
using System.ServiceProcess;

namespace VELSATO.Application
{
    static class Program
    {

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        static void Main(string[] args)
        {
            ServiceBase[] ServicesToRun;


            sySanService service= new sySanService();
           
            ServicesToRun = new ServiceBase[] { 
                                              service
                                            };
            ServiceBase.Run(ServicesToRun);
          
         
        }

    }
}
