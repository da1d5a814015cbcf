using System;
using System.Security.Cryptography;

namespace VELSATO.Crypto
{
    /// <summary>
    /// AES (CBC) on the encrypted link of the EasyPrinter and of the TWN4 reader behind it.
    /// </summary>
    public class AES_EasyPrinter : IDisposable
    {
        private Aes _Aes = Aes.Create();

        public void EncryptData(byte[] Data, out byte[] Result, byte[] Key, byte[] IV, PaddingMode Padding)
        {
            Result = Transform(Data, Key, IV, Padding, true);
        }

        public void DecryptData(byte[] Data, out byte[] Result, byte[] Key, byte[] IV, PaddingMode Padding)
        {
            Result = Transform(Data, Key, IV, Padding, false);
        }

        private byte[] Transform(byte[] Data, byte[] Key, byte[] IV, PaddingMode Padding, bool Encrypt)
        {
            _Aes.Mode = CipherMode.CBC;
            _Aes.Padding = Padding;
            using (ICryptoTransform t = Encrypt ? _Aes.CreateEncryptor(Key, IV) : _Aes.CreateDecryptor(Key, IV))
            {
                return t.TransformFinalBlock(Data, 0, Data.Length);
            }
        }

        public void Dispose()
        {
            if (_Aes != null) _Aes.Dispose();
            _Aes = null;
        }
    }
}
