using VELSATO.Application;
using VELSATO.Files;

namespace SylaVex
{
    /// <summary>
    /// Holds the data the wizard pages edit: the sySanCfg of the sySan folder BasePath with its
    /// device files (clients\GlobalConfigEx_*.xml).
    /// </summary>
    public static class WizardHandler
    {
        public static string BasePath = ".";
        public static XMLConfig WizardData = new sySanCfg();

        /// <summary>
        /// Reads sySanCfg.xml and the device files of BasePath; returns the result of
        /// sySanCfg.ReadDeviceConfigurations.
        /// </summary>
        public static int ReadData()
        {
            sySanCfg cfg = new sySanCfg();
            int ret = cfg.ReadDeviceConfigurations(BasePath);
            WizardData = cfg;
            return ret;
        }

        public static int SaveData()
        {
            return ((sySanCfg)WizardData).SaveDeviceConfigurations(BasePath);
        }
    }
}
