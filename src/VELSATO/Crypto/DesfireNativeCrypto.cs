using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace VELSATO.Crypto
{
    /// <summary>
    /// The cipher of a DESFire key, as the native (0x0A/0xAA) commands use it. Both methods return
    /// 0 on success and -1 when key, IV or data length do not fit the block size.
    /// </summary>
    public interface IDesfireNativeCrypto : IDisposable
    {
        int BlockSize { get; }

        /// <summary>Data going to the card, in the cipher's send mode, no padding.</summary>
        int EncipherCBC(byte[] Key, byte[] IV, byte[] Data, out byte[] Output);

        /// <summary>Data coming from the card: CBC decryption, no padding.</summary>
        int DecryptData(byte[] Data, out byte[] Output, byte[] Key, byte[] IV);
    }

    /// <summary>
    /// AES-128: plain CBC both ways.
    /// </summary>
    public class AES_DesfireNative : IDesfireNativeCrypto
    {
        private readonly Aes _Aes = Aes.Create();

        public int BlockSize { get { return 16; } }

        public int EncipherCBC(byte[] Key, byte[] IV, byte[] Data, out byte[] Output)
        {
            return Run(true, Key, IV, Data, out Output);
        }

        public int DecryptData(byte[] Data, out byte[] Output, byte[] Key, byte[] IV)
        {
            return Run(false, Key, IV, Data, out Output);
        }

        private int Run(bool Encrypt, byte[] Key, byte[] IV, byte[] Data, out byte[] Output)
        {
            Output = null;
            if (Key == null || Key.Length != 16 || IV == null || IV.Length < 16 || Data == null || Data.Length % 16 != 0)
                return -1;
            byte[] iv = new byte[16];
            Buffer.BlockCopy(IV, 0, iv, 0, 16);
            _Aes.Mode = CipherMode.CBC;
            _Aes.Padding = PaddingMode.None;
            using (ICryptoTransform t = Encrypt ? _Aes.CreateEncryptor(Key, iv) : _Aes.CreateDecryptor(Key, iv))
                Output = t.TransformFinalBlock(Data, 0, Data.Length);
            return 0;
        }

        public void Dispose()
        {
            _Aes.Dispose();
        }
    }

    /// <summary>
    /// DES / 2K3DES (8- or 16-byte key; equal halves are single DES) in DESFire's legacy mode: the
    /// reader only deciphers. Send: y = D(x XOR y-1); receive: x = D(y) XOR y-1.
    /// </summary>
    public class TDES_DesfireNative : IDesfireNativeCrypto
    {
        public int BlockSize { get { return 8; } }

        public int EncipherCBC(byte[] Key, byte[] IV, byte[] Data, out byte[] Output)
        {
            return Run(true, Key, IV, Data, out Output);
        }

        public int DecryptData(byte[] Data, out byte[] Output, byte[] Key, byte[] IV)
        {
            return Run(false, Key, IV, Data, out Output);
        }

        private static int Run(bool Send, byte[] Key, byte[] IV, byte[] Data, out byte[] Output)
        {
            Output = null;
            if (Key == null || (Key.Length != 8 && Key.Length != 16 && Key.Length != 24) || IV == null || IV.Length < 8 || Data == null || Data.Length % 8 != 0)
                return -1;
            byte[] prev = new byte[8];
            Buffer.BlockCopy(IV, 0, prev, 0, 8);
            Output = new byte[Data.Length];
            bool single = Key.Length == 8 || (Key.Length == 16 && SameHalves(Key));
            byte[] k = Key;
            if (single)
            {
                k = new byte[8];
                Buffer.BlockCopy(Key, 0, k, 0, 8);
            }
            // BouncyCastle's engines take every key, the weak ones (the all-zero default key among them)
            // too, as a card does; the framework's DES refuses those.
            IBlockCipher d = single ? (IBlockCipher)new DesEngine() : new DesEdeEngine();
            d.Init(false, new KeyParameter(k));
            byte[] block = new byte[8], x = new byte[8];
            for (int i = 0; i < Data.Length; i += 8)
            {
                Buffer.BlockCopy(Data, i, block, 0, 8);
                if (Send)
                    for (int j = 0; j < 8; j++) block[j] ^= prev[j];
                d.ProcessBlock(block, 0, x, 0);
                if (!Send)
                    for (int j = 0; j < 8; j++) x[j] ^= prev[j];
                Buffer.BlockCopy(x, 0, Output, i, 8);
                Buffer.BlockCopy(Send ? x : Data, Send ? 0 : i, prev, 0, 8);
            }
            return 0;
        }

        private static bool SameHalves(byte[] Key)
        {
            for (int i = 0; i < 8; i++)
                if ((Key[i] & 0xFE) != (Key[i + 8] & 0xFE)) return false;
            return true;
        }

        public void Dispose()
        {
        }
    }
}
