/*
 * Checks that the running machine is licensed. A hardware code is built from drive C:'s system
 * name and volume serial number, and it must equal the string recovered by RSA-decrypting a
 * license code. When the constructor is asked to check, the license code is read from the local
 * machine's registry value EPS3_NET_COMP under SOFTWARE\VELSATO\License; it can also be passed
 * straight to CheckLicense. GetHwCodeFromLicenseCode and GetHardwareCode each produce one side of
 * the comparison. A mismatch raises InvalidLicenseException carrying this machine's code.
 */
using System;
using System.Management;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace VELSATO.License
{
    /*! <summary>Class to handle license checking</summary>*/
    public class BasicLicense
    {
        // Member variables
        protected string _LicensePublicKey =
            "<RSAKeyValue>" +
                "<Modulus>" +
                    "0iCSXVDAPhjaeMjXAwV2/eiyVkPTCuKOgVKHDYNv2ElzDegAh3mSbcUezLXZ+YaVmO2+Nzh6wWR3DSaTwTTfVZTP" +
                    "s3Cuce46E3Ycyo2OLL0C3OjL58g1J4/vmLqO1nZ6YuC7usHvP6RZz/cCKC/UtQ2c6hR1YcrkHAibwhdE3Uc=" +
                "</Modulus>" +
                "<Exponent>AQAB</Exponent>" +
            "</RSAKeyValue>";


        // public Methods
        public BasicLicense()
        {
        }

        /*! 
         * <param name="Check">true  = Check Registry for valid License</param>
         * <param name="Check">false = Not Check Registry for valid License</param>
         */
        public BasicLicense(bool Check)
        {
            RegistryKey L0 = null;
            RegistryKey L1 = null;
            RegistryKey L2 = null;

            if (Check)
            {
                // Each level is opened only if its parent opened, because OpenSubKey returns null
                // for a missing key.
                L0 = Registry.LocalMachine.OpenSubKey("SOFTWARE", RegistryKeyPermissionCheck.Default, RegistryRights.FullControl);
                if (L0 != null)
                {
                    L1 = L0.OpenSubKey("VELSATO", RegistryKeyPermissionCheck.Default, RegistryRights.FullControl);
                }
                if (L1 != null)
                {
                    L2 = L1.OpenSubKey("License");
                }
                if (L2 != null)
                {
                    // The value is cast directly to string, so a registry value of another type
                    // raises InvalidCastException here.
                    string CryptLicCode = (string)L2.GetValue("EPS3_NET_COMP");
                    CheckLicense(CryptLicCode);
                }
            }
        }

        public virtual string GetHardwareCode()
        {
            string Below8Char = "111"; // 3 Character
            string HashHardwareCode = "XXX"; // 3 Character


            ConnectionOptions oConn = new ConnectionOptions();
            ManagementScope oMs = new ManagementScope(@"\\localhost\root\cimv2", oConn);
            oMs.Connect();
            SelectQuery oQuery = new SelectQuery("Select * from Win32_LogicalDisk");
            ManagementObjectSearcher oSearcher = new ManagementObjectSearcher(oMs, oQuery);
            ManagementObjectCollection oReturnCollection = oSearcher.Get();

            #region get data from drive list
            foreach (ManagementObject oReturn in oReturnCollection)
            {
                // Only the logical disk named C: contributes, so on a machine without one the
                // result stays the bare prefix XXX.
                if (oReturn["Name"].ToString() == "C:")
                {
                    Below8Char = oReturn["SystemName"] + ";" +
                                 oReturn["VolumeSerialNumber"] + ";";
                    for (int i = 0; i < Below8Char.Length; i++)
                    {
                        // Each character is shifted up by its index plus two and appended after
                        // the prefix. For the text "AB;" this gives 'C' (A+2), 'E' (B+3) and '?'
                        // (;+4), so the result is XXXCE?.
                        HashHardwareCode += (char)(Below8Char[i] + (i + 2));
                    } // for (int i = 0; i < Below8Char.Length; i++)
                } // if (oReturn["Name"].ToString() == "C:")
            } // foreach (ManagementObject oReturn in oReturnCollection)
            #endregion

            return HashHardwareCode;
        }


        public virtual string GetHwCodeFromLicenseCode(string InCryptLicCode)
        {
            string HashHardwareCode = "VVV";      // 3 Character

            // A null or empty license code yields VVV. That cannot equal the base hardware code,
            // which starts with XXX, so CheckLicense then throws.
            if (InCryptLicCode != null)
            {
                if (InCryptLicCode.Length > 0)
                {
                    // The license code is handed over as hex text together with the embedded key
                    // XML. Exceptions from parsing or decryption are not caught and reach the
                    // caller.
                    HashHardwareCode = Crypto.AsymKeyGen.DecryptDataFromRsaString(_LicensePublicKey, InCryptLicCode);
                } // if (InCryptLicCode.Length > 0)
            } // if (InCryptLicCode != null)

            return HashHardwareCode;
        }

        /*! 
         * <param name="CryptLicCode">String with license key</param>
         * <exception cref="InvalidLicenseException">license not ok</exception> 
         */
        public virtual void CheckLicense(string CryptLicCode)
        {
            string HWCode1 = GetHwCodeFromLicenseCode(CryptLicCode);
            string HWCode2 = GetHardwareCode();
            // String != compares ordinally, so any difference, including letter case, counts as a
            // mismatch.
            if (HWCode1 != HWCode2)
            {
                // GetHardwareCode runs a second WMI query here, so the message shows the code to
                // send for activation.
                string Txt = "No license for \"VELSATO EasyPrinter .Net Component\" found!" + Environment.NewLine +
                             "Contact VELSATO Gmbh for activation!" + Environment.NewLine + 
                              Environment.NewLine + "Activation Code: " + GetHardwareCode();
                throw new InvalidLicenseException(Txt)
                {
                    Source = "",
                    HelpLink = "",
                };
            }

            return;
        }


    } // Class License

} // namespace VELSATO.LICENSE
