/*
 * Checks at construction that this machine holds a valid license. It derives a hardware code from
 * the system drive's identity and the computer name reported for drive C:, then verifies an RSA
 * signature read from the registry against that code. Subclasses supply the public key and the
 * application name through virtual hooks, and these hooks drive both the registry lookup and the
 * verification. When the signature fails, the caller gets an InvalidLicenseException whose message
 * carries the hardware code, so a user can request activation for this machine.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Security.AccessControl;
using VELSATO.Crypto;

using Microsoft.Win32;

namespace VELSATO.License
{
    [Serializable]
    public class InvalidLicenseException : Exception
    {
        public InvalidLicenseException()
        {
        }

        public InvalidLicenseException(string message)
            : base(message)
        {
        }

        protected InvalidLicenseException(System.Runtime.Serialization.SerializationInfo info,
                                          System.Runtime.Serialization.StreamingContext context)
        {

        }

        /// <summary>
        /// Returns only the message, without the type name or stack trace, so the text can be shown
        /// to a user as it is.
        /// </summary>
        public override string ToString()
        {
            return Message;
        }
    }
    public class BasicLicense
    {

        #region internal classes

        // Class to collect the Hard drive Model# and serial number 
        private class HardDrive
        {
            private string model;
            public string Model
            {
                get { return model; }
                set { model = value; }
            }


            private string type;
            public string Type
            {
                get { return type; }
                set { type = value; }
            }


            private string serialNo;
            public string SerialNo
            {
                get { return serialNo; }
                set { serialNo = value; }
            }

        }

        #endregion


        public BasicLicense()
        {
            StartUp(true);
        }

        public BasicLicense(bool Check)
        {
            StartUp(Check);
        }

        /// <summary>
        /// Walks HKLM\SOFTWARE\VELSATO\License one key at a time and stops at the first key that is
        /// missing. In every case where Check is true it still calls CheckLicense, passing null
        /// when no key or value was found, so a missing license takes the same failure path as a
        /// wrong one.
        /// </summary>
        protected virtual void StartUp(bool Check)
        {
            RegistryKey key1 = null;
            RegistryKey key2 = null;
            RegistryKey key3 = null;

            if (Check)
            {
                key1 = Registry.LocalMachine.OpenSubKey("SOFTWARE", RegistryKeyPermissionCheck.Default, RegistryRights.FullControl);
                if (key1 != null)
                {
                    key2 = key1.OpenSubKey("VELSATO", RegistryKeyPermissionCheck.Default, RegistryRights.FullControl);
                }
                if (key2 != null)
                {
                    key3 = key2.OpenSubKey("License");
                }

                string LicStr = null;
                if (key3 != null)
                {
                    // The registry value name is the subclass's application name, so several
                    // products can keep separate licenses under one key.
                    LicStr = (string)key3.GetValue(GetLicenseApplicationName());
                }
                CheckLicense(LicStr);
            }
        }

        /// <summary>
        /// Override to supply the RSA public key string that CheckLicense uses to verify the stored
        /// license.
        /// </summary>
        protected virtual string GetPublicLicenseKey()
        {
            return "";
        }

        protected virtual string GetLicenseApplicationName()
        {
            return "";
        }

        /// <summary>
        /// Builds the machine fingerprint as "systemName;driveSerial;", shifts each character by
        /// its position plus 2, prefixes "XXX", and returns the result as hex through StringUtils.
        /// The same machine gives the same code, and that code is what a license must be signed
        /// over.
        /// </summary>
        public virtual string GetHardwareCode()
        {
            string s = "111";
            string l = "XXX";
            string s1 = "";
            string s2 = "";
            OperatingSystem OpSys;

            try
            {
                OpSys = Environment.OSVersion;
                // On a version string containing NT 5.1, the drive identity is built from model,
                // manufacturer, signature and head count instead of the disk serial number.
                if (OpSys.VersionString.Contains("Microsoft Windows NT 5.1"))
                {
                    s1 = SystemDriveSerialVer2();
                }
                else
                {
                    s1 = SystemDriveSerial();
                }
            }
            catch
            {
                // Any WMI failure falls back to a constant, so the fingerprint still forms but no
                // longer tells drives apart.
                s1 = "LocalDriveC";
            }

            ConnectionOptions q = new ConnectionOptions();
            ManagementScope oms = new ManagementScope("\\\\localhost\\root\\cimv2", q);

            SelectQuery oq = new SelectQuery("Select * from Win32_LogicalDisk");

            ManagementObjectSearcher omos = new ManagementObjectSearcher(oms, oq);
            ManagementObjectCollection moc = omos.Get();

            try
            {
                foreach (ManagementObject mo in moc)
                {
                    if (mo["Name"].ToString().ToUpper().Contains("C:"))
                    {
                        s2 = mo["SystemName"].ToString();
                        break;
                    }
                }
            }
            catch
            {
                // A failure while enumerating, or a null SystemName, falls back to a constant
                // name. If no drive matches C:, s2 stays empty.
                s2 = "LocalMachine";
            }

            s = s2 + ";" + s1 + ";";

            for (int i = 0; i < s.Length; i++)
            {
                // Example: for s = "PC;AB;", index 0 'P' (80) becomes 82 'R' and index 1 'C' (67)
                // becomes 70 'F'. Each later character moves one more step than the one before.
                l = l + (char)((int)s[i] + (int)(i + 2));
            }
            byte[] sb2 = new byte[l.Length];
            StringUtils.StringToByteArray(l, ref sb2);
            l = StringUtils.ConvertDataToHexStringWo0x(sb2, sb2.Length);
            return l;
        }

        /// <summary>
        /// Follows each physical disk to its partitions and then to their logical disks, and
        /// returns the SerialNumber of the first disk that holds a volume whose name contains "C:".
        /// It returns "" if there is none, and any exception goes to the caller.
        /// </summary>
        public static string SystemDriveSerial()
        {
            string driveSerial = "";
            bool found = false;
            ManagementClass oDiskDrives = new ManagementClass("Win32_DiskDrive");
            ManagementObjectCollection oDisks = oDiskDrives.GetInstances();

            foreach (ManagementObject oDisk in oDisks)
            {
                foreach (ManagementObject oPartition in oDisk.GetRelated("Win32_DiskPartition"))
                {
                    foreach (ManagementBaseObject oDrive in oPartition.GetRelated("Win32_LogicalDisk"))
                    {
                        if (oDrive["Name"].ToString().ToUpper().Contains("C:"))
                        {
                            driveSerial = oDisk["SerialNumber"].ToString();
                            found = true;
                        }

                        if (found) 
                            break;
                    }
                    if (found) 
                        break;
                }
                if (found) 
                    break;
            }

            return driveSerial;
        }

        private static string SystemDriveSerialVer2()
        {
            string driveSerial = "";
            try
            {

                string model = identifier("Win32_DiskDrive", "Model");
                string manufacturer = identifier("Win32_DiskDrive", "Manufacturer");
                string signature = identifier("Win32_DiskDrive", "Signature");
                string totalHeads = identifier("Win32_DiskDrive", "TotalHeads");
                driveSerial = model + manufacturer + signature + totalHeads;

            }
            catch
            {
                driveSerial = "NoHddSerialnumberAvailable";
            }
            return driveSerial;
        }

        /// <summary>
        /// Returns the property from the first instance whose value converts to a string without
        /// throwing. Instances where the lookup throws, for example on a null value, are skipped.
        /// The result is "" if no instance gives a value.
        /// </summary>
        private static String identifier(String wmiClass, String wmiProperty)
        {
            String result = "";
            System.Management.ManagementClass mc = new System.Management.ManagementClass(wmiClass);
            System.Management.ManagementObjectCollection moc = mc.GetInstances();
            foreach (System.Management.ManagementObject mo in moc)
            {
                if (result == "")
                {
                    try
                    {
                        result = mo[wmiProperty].ToString();
                        break;
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }


        public virtual string BuildUserLicenseHash()
        {
            string BuildHash = "";
            
            BuildHash = GetHardwareCode();

            return BuildHash;
        }

        /// <summary>
        /// Appends each user ID after a slash, so IDs {"a","b"} give "&lt;hardware code&gt;/a/b".
        /// </summary>
        public virtual string BuildUserLicenseHash(string[] sUserID)
        {
            string BuildHash = "";

            BuildHash = GetHardwareCode();
            foreach(string s in sUserID)
                BuildHash = BuildHash + "/"+s;

            return BuildHash;
        }

        public virtual string BuildMachineLicenseHash()
        {
            return GetHardwareCode();
        }


        /// <summary>
        /// Succeeds only if CryptLicCode is a valid RSA signature over this machine's hardware code
        /// under the subclass's public key. Otherwise it throws.
        /// </summary>
        public virtual void CheckLicense(string CryptLicCode)
        {
            string CryptHash;
            CryptHash = GetHardwareCode();
            bool bCorrect = VELSATO.Crypto.RsaCrypto.VerifyDataFromRsaString(GetPublicLicenseKey(), CryptHash, CryptLicCode);

            if (bCorrect)
                return;

            string errmsg;
            // The message repeats the hardware code as the activation code, so the user can send
            // it in to get a license signed for this machine.
            errmsg = "No license for " + GetLicenseApplicationName() + " found!" + Environment.NewLine + "Contact VELSATO Gmbh for activation!" +
                     Environment.NewLine + Environment.NewLine + "Activation Code: " + GetHardwareCode();
            InvalidLicenseException ex1 = new InvalidLicenseException(errmsg);
            ex1.Source = "";
            ex1.HelpLink = "";
            throw ex1;
        }

    }
}
