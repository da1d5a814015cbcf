/*
 * Runs as a Windows service that starts one MainApplication for each start argument, with its name
 * supplied by ServiceInstanceHandler for the program directory. With no start parameters, the
 * arguments come from the rest of the process command line. Failing that, the executable's folder
 * is used, or a GlobalConfig.xml path in the Windows folder. OnStart stops applications left from
 * an earlier start before creating new ones, and OnStop stops them all.
 */
namespace ValidationService
{
    using System;
    using System.Diagnostics;
    using System.ServiceProcess;
    using System.Configuration.Install;
    using System.IO;
    using VELSATO.Service;
    using Validation;

    internal class ValidationSvc : System.ServiceProcess.ServiceBase
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// One running application per start argument; null before the first OnStart.
        /// </summary>
        private MainApplication[] _ApplicationSvc = null;

        #region NOTHING_EXTRA_TO_CHANGE
        /// <summary> 
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.ServiceName = "Service";
		}
        #endregion
        #region DO_NOT_CHANGE_ANYTHING_FOR_SERVICEINSTALL
        public ValidationSvc()
        {
            InitializeComponent();
            // Replaces the fixed name set in InitializeComponent with the name found for the
            // program directory.
            ServiceName = ServiceInstanceHandler.GetInstanceNameFromCollectedConfig(AppDomain.CurrentDomain.BaseDirectory);
            _ApplicationSvc = null;
            Trace.WriteLine("$$$  ValidationSvc() $$$");
        }

        protected override void OnStart(string[] args)
        {
            Trace.WriteLine("$$$ ONSTART() $$$");
            Trace.WriteLine("args-len:" + args.Length);
            for (int i = 0; i < args.Length; i++)
            {
                Trace.WriteLine("Parameter args[" + i + "]: " + args[i]);
            }
            // Fallback arguments: for example, a command line of svc.exe C:\cfg gives one
            // argument, C:\cfg. With only the executable path, its folder is used, or the path
            // itself if it names a directory.
            if (args == null || args.Length <= 0)
            {
                String[] argsxx = Environment.GetCommandLineArgs();
                for (int i = 0; i < argsxx.Length; i++)
                {
                    Trace.WriteLine("GetCommandLineArgs[" + i + "]: " + argsxx[i]);
                }

                if (argsxx.Length > 1)
                {
                    args = new String[argsxx.Length - 1];
                    for (int i = 0; i < argsxx.Length - 1; i++)
                    {
                        args[i] = argsxx[i + 1];
                    }
                }
                else if (argsxx.Length == 1)
                {
                    String buf = Path.GetDirectoryName(argsxx[0]);
                    if (Directory.Exists(argsxx[0]))
                        buf = argsxx[0];
                    args = new String[1];
                    args[0] = buf;

                }
                else
                {
                    // Reached only when the command line array is empty.
                    args = new String[1];
                    args[0] = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\GlobalConfig.xml";

                }
            }
            for (int i = 0; i < args.Length; i++)
            {
                Trace.WriteLine("args[" + i + "]: " + args[i]);
            }

            // A repeated OnStart stops the earlier applications first, so they are not left
            // running beside the new ones.
            if (_ApplicationSvc != null)
            {
                for (int i = 0; i < _ApplicationSvc.Length; i++)
                {
                    _ApplicationSvc[i].Stop();
                    _ApplicationSvc[i] = null;
                }
            }

            _ApplicationSvc = new MainApplication[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                _ApplicationSvc[i] = new MainApplication(args[i]);
                Trace.WriteLine("$$$ app.Start(); $$$");
                // Each application is started right after it is created, in argument order; an
                // exception here ends OnStart before later arguments are started.
                _ApplicationSvc[i].Start();
                Trace.WriteLine("$$$ app.Start(); ende $$$");
            }
            Trace.WriteLine("$$$ app.Start(); DONE $$$");
        }

        protected override void OnStop()
        {
            // Does nothing if OnStart never ran.
            if (_ApplicationSvc != null)
            {
                for (int i = 0; i < _ApplicationSvc.Length; i++)
                {
                    _ApplicationSvc[i].Stop();
                    _ApplicationSvc[i] = null;
                }
            }
        }
        #endregion
    }
}
