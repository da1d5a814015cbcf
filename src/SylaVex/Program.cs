using System;
using System.IO;
using System.Windows.Forms;

namespace SylaVex
{
    static class Program
    {
        /// <summary>
        /// Opens the device wizard on the sySan folder given as argument (default: the current
        /// folder), where sySanCfg.xml and the clients folder are read and saved.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            WizardHandler.BasePath = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
            WizardHandler.ReadData();
            Application.Run(new DefineDevices());
        }
    }
}
