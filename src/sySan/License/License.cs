/*
 * Checks the license stored in two registry values under a fixed service Parameters key: a license
 * string ("Value") and a device count ("Count"). A full license is an RSA signature, checked with
 * the embedded public key, over the hardware code joined with the device indices "0" to "Count-1".
 * When that check fails, a count of 999 marks a trial string with its expiry date woven in, which
 * CheckTrial extracts. Both CheckLicense overloads apply the same decision, one to the given
 * values and one to the registry values, and report the device IDs, a trial flag and a message.
 * StartTrial writes a fresh trial string.
 */
using System;
using VELSATO.Application.AppIntf;
using VELSATO.Crypto;
using VELSATO.Network;
using Microsoft.Win32;
using VELSATO.Hardware;

namespace VELSATO.License
{
    public class License : BasicLicense
    {

        /// <summary>
        /// Does nothing for either value of Check.
        /// </summary>
        protected override void StartUp(bool Check)
        {
        }

        protected override string GetPublicLicenseKey()
        {
            // Only verifies signatures; any other key makes every signature issued for this one
            // fail verification.
            return "<RSAKeyValue><Modulus>okQyqTce641x9a/rRPuxgnnZCbvXKKgiJZWFSkbl6NFAx+rVf4YDptCJb76HLoTwD1F5WgZ2Ji9ckafrxXbSqfwLqyNkD5+oeZCG2Qad9j6ATjnN1Gdq6QxpcPlqcJKGjePZ5n/QyVx8FAG6DrSQHeiRRfQAtri+VmIx+VNvAn8=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        }

        protected override string GetLicenseApplicationName()
        {
            return "VELSATO sySan";
        }

        /// <summary>
        /// Returns the same array it was given when the signature verifies, and null on a mismatch
        /// or any exception, such as a malformed signature string.
        /// </summary>
        public string[] GetLicendsedUserIDs(string LicenseDataHash, string[] strIds)
        {
            try
            {
                // generate hash from license content
                string LicenseInfoHash = BuildLicenseInfoHash(strIds);

                // verify if license data matches hash
                if (!VELSATO.Crypto.RsaCrypto.VerifyDataFromRsaString(
                       GetPublicLicenseKey(), LicenseInfoHash, LicenseDataHash))
                {
                   strIds = null;
                }
            }
            catch
            {
                strIds = null;
            }
            return strIds;
        }

        /// <summary>
        /// For hardware code H and IDs "0" and "1", the result is "H/0/1"; an empty array yields H
        /// alone.
        /// </summary>
        public string BuildLicenseInfoHash(string[] sUserID)
        {
            string strReturn = "";

            strReturn = GetHardwareCode();

            foreach (string s in sUserID)
            {
                strReturn += "/" + s;
            }

            return strReturn;
        }

      /// <summary>
      /// Random bytes encoded as Base64 give 80 characters. Each pass inserts one date digit at
      /// (current length / 8) * x, which works out to positions 10, 20, … 80 as the string grows to
      /// 88. The loop needs at least eight characters in strDate, as a dd.MM.yyyy short date gives
      /// once the dots are removed.
      /// </summary>
      public static void StartTrial()
      {
         Random rnd = new Random();
         byte[] bts = new byte[60];
         rnd.NextBytes(bts);
         String strLic = Convert.ToBase64String(bts);

         string strDate;
         var tmp = DateTime.Now;
         tmp = tmp.AddDays(30);
         strDate = tmp.ToShortDateString().Replace(".", "");

         for (int x = 1; x <= 8; x++)
         {
            strLic = strLic.Insert((strLic.Length / 8) * x, strDate.Substring(x - 1, 1));
         }
         // 999 is the count CheckTrial and CheckLicense treat as a trial marker.
         SetRegistryLicenseKey(strLic, 999);
      }

      public static String CheckTrial()
      {
         string strDate = "";

         try
         {
            var ServerLicense = GetRegistryLicenseKey();
            var UserCount = GetRegistryLicensedUserCount();

            if (UserCount == 999)
            {
               // For an 88-character trial string, the offset is (88-8)/8 = 10, so characters 10,
               // 20, … 80 are read back, matching where StartTrial inserted them.
               var offset = (ServerLicense.Length - 8) / 8;
               var tmp = "";

               for (int x = 1; x <= 8; x++)
               {
                  tmp += ServerLicense.Substring(offset * x, 1);
               }
               if (tmp.Length == 8)
               {
                  // Turns ddMMyyyy into dd.MM.yyyy, the format the CheckLicense overloads parse.
                  tmp = tmp.Insert(2, ".");
                  tmp = tmp.Insert(5, ".");
                  strDate = tmp;
               }
            }
         }
         catch
         {
            strDate = "";
         }
         return strDate;
      }

      /// <summary>
      /// Works like the registry overload, but on the license string and count supplied by the
      /// caller.
      /// </summary>
      public static void CheckLicense(String regLic, Int32 regCount, out string[] userIDs,
                                       out bool bTrial, out string LicenseMessage)
      {
         userIDs = null;
         bTrial = false;
         LicenseMessage = "No License found!";

         try
         {
            // The registry readers return "2704" and 2704 when the values are absent, so this
            // equality detects an unset registry and reports a trial state.
            if (regLic == regCount.ToString())
            {
               LicenseMessage = "No License found!";
               bTrial = true;
            }
            else
            {
               License l = new License();
               // The device IDs are "0" to "regCount-1"; a negative count throws here and ends in
               // the catch block.
               var sIDs = new string[regCount];

               for (int x = 0; x < regCount; x++)
               {
                  sIDs[x] = x.ToString();
               }

               userIDs = l.GetLicendsedUserIDs(regLic, sIDs);
               if (userIDs != null)
               {
                  LicenseMessage = "Licensed Devices: " + userIDs.Length;
                  bTrial = false;
               }
               else
               {
                  string strDate = License.CheckTrial();

                  if(strDate != "")
                  {
                     // ParseExact yields midnight of the expiry day, so the trial counts as
                     // expired from the start of that day.
                     DateTime dtLic = DateTime.ParseExact(strDate, "dd.MM.yyyy",null);
                     if ((dtLic < DateTime.Now) || (dtLic < DateTime.Now.AddDays(-30)))
                     {
                        LicenseMessage = "TRIAL-license found! Expired on: " + strDate;
                        bTrial = false;
                     }
                     else
                     {
                        LicenseMessage = "TRIAL-license found! Valid until: " + strDate;
                        bTrial = true;
                     }
                  }
                  else
                  {
                     LicenseMessage = "No valid license found!";
                     bTrial = false;
                  }
               }
            }
         }
         catch
         {
            LicenseMessage = "Error: No License found!";
            bTrial = false;
            userIDs = null;
         }
      }

      public static void CheckLicense(out string[] userIDs,
                                      out bool bTrial, out string LicenseMessage)
      {
         userIDs = null;
         bTrial = false;
         try
         {
            // Assigned inside try; the catch block also sets it, so every path assigns the out
            // value.
            LicenseMessage = "No License found!";
            string regLic = License.GetRegistryLicenseKey();
            var regCount = License.GetRegistryLicensedUserCount();
            if (regLic == regCount.ToString())
            {
               LicenseMessage = "No License found!";
               bTrial = true;
            }
            else
            {
               License l = new License();
               var sIDs = new string[regCount];

               for (int x = 0; x < regCount; x++)
               {
                  sIDs[x] = x.ToString();
               }

               userIDs = l.GetLicendsedUserIDs(regLic, sIDs);
               if (userIDs != null)
               {
                  LicenseMessage = "Licensed Devices: " + userIDs.Length;
                  bTrial = false;
               }
               else
               {
                  string strDate = License.CheckTrial();

                  if (strDate != "")
                  {
                     DateTime dtLic = DateTime.ParseExact(strDate, "dd.MM.yyyy", null);
                     if ((dtLic < DateTime.Now) || (dtLic < DateTime.Now.AddDays(-30)))
                     {
                        LicenseMessage = "TRIAL-license found! Expired on: " + strDate;
                        bTrial = false;
                     }
                     else
                     {
                        LicenseMessage = "TRIAL-license found! Valid until: " + strDate;
                        bTrial = true;
                     }
                  }
                  else
                  {
                     LicenseMessage = "No valid license found!";
                     bTrial = false;
                  }
               }
            }
         }
         catch
         {
            LicenseMessage = "Error: No License found!";
            bTrial = false;
            userIDs = null;
         }
      }

      private static String GUID()
      {
         // A fixed key that forms the registry subkey name; it must match wherever licenses are
         // written.
         return "{6E1D9D76-DE95-4013-BD9D-7B9EBB08AC65}";
      }

      public static void SetRegistryLicenseKey(String ServerLicense, int UserCount)
      {
         try
         {
            String registryLocation = GetRegistryKeyName();
            Registry.SetValue(registryLocation, "Value", ServerLicense);
            // If either write fails, a SystemException with a fixed message replaces the original
            // exception.
            Registry.SetValue(registryLocation, "Count", UserCount);
         }
         catch
         {
            throw new SystemException("Error: Unable to write license information!");
         }
      }

      private static string GetRegistryKeyName()
      {
         return @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\\" + GUID() + @"\Parameters";
      }

      public static String GetRegistryLicenseKey()
      {
         String strReturn = "";
         try
         {
            // If the stored value is not a string, the cast throws and "" is returned instead.
            strReturn = (string)Registry.GetValue(GetRegistryKeyName(), "Value", "2704");
         }
         catch
         {
            strReturn = "";
         }
         return strReturn;
      }

      public static Int32 GetRegistryLicensedUserCount()
      {
         Int32 iReturn = 0;
         try
         {
            // If the stored value is not an int, for example when the key itself is missing, the
            // cast throws and 0 is returned.
            iReturn = (int)Registry.GetValue(GetRegistryKeyName(), "Count", 2704);
         }
         catch
         {
            iReturn = 0;
         }
         return iReturn;
      }

   }
}
