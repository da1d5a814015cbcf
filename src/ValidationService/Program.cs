/*
 * Entry point: it hands one ValidationSvc instance to ServiceBase.Run, which blocks while the
 * Windows service control manager runs it.
 */
using System.ServiceProcess;

namespace ValidationService
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für das Programm.
        /// </summary>
        static void Main(string[] args)
        {
            System.ServiceProcess.ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[] 
			{ 
				new ValidationSvc()
			};

            ServiceBase.Run(ServicesToRun);
        }
    }
}
