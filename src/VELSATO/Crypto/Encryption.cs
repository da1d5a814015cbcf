/*
 * Encrypts and decrypts strings and byte arrays with Rijndael, using a key and IV derived from a
 * password through PasswordDeriveBytes with a fixed salt. Each public method builds a fresh
 * PasswordDeriveBytes and draws 32 key bytes, then 16 IV bytes, from it. The second call continues
 * the same byte stream, so encryption and decryption agree only because all four methods make
 * these two calls in this order. Strings pass through UTF-16 and Base64, while byte arrays go
 * straight to the private stream helpers.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace VELSATO.Crypto
{
    /// <summary>
    /// Ver- und entschlüsseln von Strings nach einem Passwort
    /// </summary>
    public class Encryption
    {
        /// <summary>
        /// Encrypts bytes with a key and IV
        /// </summary>
        private static Byte[] EncryptString(Byte[] clearText, Byte[] Key, Byte[] IV)
        {

            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            // The CryptoStream writes ciphertext into ms, and Close flushes the final padded
            // block, so ToArray must run after Close or the last block is missing from the result.
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearText, 0, clearText.Length);
            cs.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// Encrypts a string with a password
        /// </summary>
        public static string EncryptString(string clearText, string Password)
        {
            // Encoding.Unicode is UTF-16, so "AB" becomes 4 bytes; DecryptString must decode with
            // the same encoding to get the text back.
            Byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new Byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            // Key first, then IV: swapping these two calls would derive a different pair and break
            // decryption of everything already encrypted.
            Byte[] encryptedData = EncryptString(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            return Convert.ToBase64String(encryptedData);
        }

        private static byte[] DecryptString(Byte[] cipherData, Byte[] Key, Byte[] IV)
        {

            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;            
            // Decryption also runs in write mode; Close removes the padding and can throw
            // CryptographicException when the key, IV or data do not match.
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();
            byte[] decryptedData = ms.ToArray();

            return decryptedData;
        }

        public static string DecryptString(string cipherText, string Password)
        {
            // Throws FormatException when cipherText is not valid Base64.
            Byte[] cipherBytes = Convert.FromBase64String(cipherText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new Byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            Byte[] decryptedData = DecryptString(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            return System.Text.Encoding.Unicode.GetString(decryptedData);
        }

        /// <summary>
        /// Encrypts a byte array with a password
        /// </summary>
        public static byte[] EncryptByteArray(byte[] clearData, string Password)
        {
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new Byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            return EncryptString(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        public static byte[] DecryptByteArray(byte[] cipherData, string Password)
        {
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new Byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            return DecryptString(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
        }
    }
}
