/*
 * Wraps RSACryptoServiceProvider for three jobs: encrypting short strings to hex text, decrypting
 * such hex text with a key from a file or an XML string, and generating new key pairs. New pairs
 * are written as XML either to two files or to two strings. Keys travel in the XML format of
 * ToXmlString and FromXmlString. Every encrypt and decrypt uses PKCS#1 v1.5 padding, because the
 * OAEP flag is false. Conversions between strings, bytes and hex go through StringUtils, and key
 * files are read with TextFile.
 */
using System;
using System.Security.Cryptography;
using System.IO;

using VELSATO.Files;

namespace VELSATO.Crypto
{
    /*! <summary>Class to handle asymmetric crypto functions</summary>
     */
    public class AsymKeyGen
    {
        /*! 
         * <param name="Filename">Path and name of public key file</param>
         * <param name="DataToEncrypt">String to encrypt</param>
         * <returns>Encrypted data as hex string</returns> 
         */
        public static string EncryptData(string Filename, string DataToEncrypt)
        {
            string strPublicKey = "";
            TextFile.ReadFromFile(ref strPublicKey, Filename);

            RSACryptoServiceProvider RSA = null;
            RSA = new RSACryptoServiceProvider();
            RSA.FromXmlString(strPublicKey);

            // The buffer is sized by character count and filled by StringUtils. With PKCS#1 v1.5
            // padding the plaintext may be at most the key size in bytes minus 11, for example 117
            // bytes for a 1024-bit key; longer input makes Encrypt throw CryptographicException.
            byte[] PlainTextBArray = new byte[DataToEncrypt.Length];
            StringUtils.StringToByteArray(DataToEncrypt, ref PlainTextBArray);

            byte[] CipherTextBArray = RSA.Encrypt(PlainTextBArray, false);

            // Writes two hex characters per cipher byte with no 0x prefix, which matches the
            // Length / 2 sizing in the decrypt methods.
            string Result = StringUtils.ConvertDataToHexStringWo0x(CipherTextBArray, CipherTextBArray.Length);

            return Result;
        }

        /*! 
         * <param name="Filename">Path and name of private key file</param>
         * <param name="DataToDecrypt">String to decrypt</param>
         * <returns>Decrypted string</returns> 
         */
        public static string DecryptDataFromRsaFile(string Filename, string DataToDecrypt)
        {
            string strPrivateKey = "";
            TextFile.ReadFromFile(ref strPrivateKey, Filename);

            RSACryptoServiceProvider RSA = null;
            RSA = new RSACryptoServiceProvider();
            RSA.FromXmlString(strPrivateKey);

            // Two hex characters make one cipher byte, so a 256-character string gives 128 bytes;
            // an odd trailing character adds no byte to the size.
            byte[] CipherTextBArray = new byte[DataToDecrypt.Length / 2];
            StringUtils.ConvertAsciiHexString2ByteArray(ref CipherTextBArray, DataToDecrypt);

            // Throws CryptographicException when the data was not encrypted for the loaded key.
            byte[] PlainTextBArray = RSA.Decrypt(CipherTextBArray, false);
            string Result = StringUtils.ByteArrayToString(PlainTextBArray);

            return Result;
        }

        /// <summary>
        /// Works like DecryptDataFromRsaFile, but takes the key XML directly instead of reading it
        /// from a file; BasicLicense calls it with its embedded key.
        /// </summary>
        public static string DecryptDataFromRsaString(string RSAParameter, string DataToDecrypt)
        {
            RSACryptoServiceProvider RSA = null;
            RSA = new RSACryptoServiceProvider();
            RSA.FromXmlString(RSAParameter);

            byte[] CipherTextBArray = new byte[DataToDecrypt.Length / 2];
            StringUtils.ConvertAsciiHexString2ByteArray(ref CipherTextBArray, DataToDecrypt);

            byte[] PlainTextBArray = RSA.Decrypt(CipherTextBArray, false);
            string Result = StringUtils.ByteArrayToString(PlainTextBArray);

            return Result;
        }

        /*! 
         * <param name="PrivateKeyFileName">Path and name of private key file to save</param>
         * <param name="PublicKeyFileName">Path and name of public key file to save</param>
         * <returns>void</returns> 
         */
        public static void KeysToFiles(string publicKeyFileName, string privateKeyFileName)
        {
            CspParameters cspParams = null;
            RSACryptoServiceProvider rsaProvider = null;
            StreamWriter PublicKey = null;
            StreamWriter PrivateKey = null;
            string PublicKeyText = "";
            string PrivateKeyText = "";

            try
            {
                cspParams = new CspParameters();
                // Provider type 1 with an exchange key gives an RSA key usable for encryption.
                // UseArchivableKey allows ToXmlString(true) to export the private half.
                cspParams.ProviderType = 1; //PROV_RSA_FULL 
                cspParams.Flags = CspProviderFlags.UseArchivableKey;
                cspParams.KeyNumber = (int)KeyNumber.Exchange;
                rsaProvider = new RSACryptoServiceProvider(cspParams);

                // ToXmlString(false) exports only the modulus and exponent; the call with true
                // below adds the private parameters, so the second file holds the secret half.
                PublicKeyText = rsaProvider.ToXmlString(false);
                PublicKey = File.CreateText(publicKeyFileName);    // writing public key to file
                PublicKey.Write(PublicKeyText);

                PrivateKeyText = rsaProvider.ToXmlString(true);
                PrivateKey = File.CreateText(privateKeyFileName);  // writing private key to file
                PrivateKey.Write(PrivateKeyText);
            }
            catch (Exception ex)
            {
                // Failures are only written to the console and swallowed, so the caller gets no
                // signal and one file may exist while the other is missing or empty.
                Console.WriteLine("Exception generating a new key pair! More info:");
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // Closes whichever writers were created, which flushes their text to disk.
                if (PublicKey != null)
                {
                    PublicKey.Close();
                }
                if (PrivateKey != null)
                {
                    PrivateKey.Close();
                }
            }
        }

        /*! 
         * <param name="PrivateKeyString">conatins private key as string</param>
         * <param name="PublicKeyString">contains public key as string</param>
         * <returns>void</returns> 
         */
        public static void KeysToStrings(ref string publicKeyString, ref string privateKeyString)
        {
            CspParameters cspParams = null;
            RSACryptoServiceProvider rsaProvider = null;

            try
            {
                cspParams = new CspParameters();
                cspParams.ProviderType = 1; //PROV_RSA_FULL 
                cspParams.Flags = CspProviderFlags.UseArchivableKey;
                cspParams.KeyNumber = (int)KeyNumber.Exchange;
                rsaProvider = new RSACryptoServiceProvider(cspParams);

                publicKeyString = rsaProvider.ToXmlString(false);
                privateKeyString = rsaProvider.ToXmlString(true);
            }
            catch (Exception ex)
            {
                // On failure the ref strings keep the values they came in with, unless only the
                // public string was already set.
                Console.WriteLine("Exception generating a new key pair! More info:");
                Console.WriteLine(ex.Message);
            }

        }

    } // Class AsymKeyGen

} // namespace VELSATO.Crypto
