/*
 * Drives a Mifare reader through the native RIC250R_API library, using a device handle that
 * another component opens and passes in as a decimal string. Open stores that handle and Close
 * only forgets it; neither one starts or stops the device. Each native call counts as successful
 * only when it returns 1, and each method maps any other result r to 10000 + r, returning 0 on
 * success. SetAuthentificationData loads the keys into the reader, the authenticate methods pick
 * key set A or B, and Read and Write move data by block.
 */
using System;
using System.Runtime.InteropServices;

namespace VELSATO.RFID
{
    public class MarsMifareReader : BasicChipReader
    {
        // The handle to the SerialPort comm
        private IntPtr _hChipReaderPort;

        /// <summary>
        /// Fixed key A bytes that SetKeyB1 loads together with the configured key B.
        /// </summary>
        byte[] _KeyA1 = new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

        /// <summary>
        /// Values passed to rf_use_key_ab_set. SetKeyB1 passes the UseSetB value as a literal.
        /// </summary>
        public enum KeySet : uint { UseSetA = 0x00, UseSetB = 0x62};

        #region API-Wrapper

        [DllImport("RIC250R_API.dll")]
        static extern int rf_start(IntPtr hDevice);

        [DllImport("RIC250R_API.dll")]
        static extern int rf_reset(IntPtr hDevice);

        [DllImport("RIC250R_API.dll")]
        static extern int rf_stop(IntPtr hDevice);

        [DllImport("RIC250R_API.dll")]
        static extern int rf_read(IntPtr hDevice, uint dwRecord, byte[] pbData);

        [DllImport("RIC250R_API.dll")]
        static extern int rf_sec_read(IntPtr hDevice, uint dwSector, byte[] pbData);

        [DllImport("RIC250R_API.dll")]
        static extern int rf_write(IntPtr hDevice, uint dwRecord, byte[] pbData);

        [DllImport("RIC250R_API.dll")]
        static extern int rf_card_no_get(IntPtr hDevice, byte[] pbSerialNumber);

        [DllImport("RIC250R_API.dll")]
        static extern int rf_asic_key_load(IntPtr hDevice, uint dwSector, byte[] pbKeyA, byte[] pbKeyB);

        [DllImport("RIC250R_API.dll")]
        static extern int rf_use_key_ab_set(IntPtr hDevice, uint dwUseKey);

        [DllImport("RIC250R_API.dll")]
        static extern int prn_imgbuf_180deg(IntPtr hDevice);

        [DllImport("RIC250R_API.dll")]
        static extern int prn_imgbuf_clr(IntPtr hDevice);


        #endregion

        public MarsMifareReader()
        {
            _hChipReaderPort = System.IntPtr.Zero;
        }

        ~MarsMifareReader()
        {
            _hChipReaderPort = System.IntPtr.Zero;
        }

        override public int Open(string ChipReaderPortHandleAsString)
        {
            int iRet = 0;

            // Convert.ToInt64 throws on text that is not a decimal integer. That gives -1 and
            // leaves the previous handle in place.
            try
            {
                // Port-Handle als Candidate speichern
                _hChipReaderPort = (IntPtr)(Convert.ToInt64(ChipReaderPortHandleAsString));
            }
            catch
            {
                iRet = -1; // Fehler im Open
            }


            return iRet;
        }


        override public int Close()
        {
            _hChipReaderPort = System.IntPtr.Zero;
            return 0;
        }

        override public int ReadChipCardNumber()
        {
            int iRet = 0;


            byte[] pbSerialNumber = new byte[4];
            string Result = "";

            // rf_start must return 1 before the card number is fetched. If it fails, _CardNrId
            // keeps whatever value it held before.
            int iResult = rf_start(_hChipReaderPort);
            if (iResult == 1)
            {
                iResult = rf_card_no_get(_hChipReaderPort, pbSerialNumber);
                if (iResult == 1)
                {
                    // The 4 serial bytes become uppercase hex without separators: for example,
                    // 1A-2B-3C-4D from BitConverter becomes 1A2B3C4D.
                    Result = BitConverter.ToString(pbSerialNumber);
                    Result = Result.Replace("-", "");
                    _CardNrId = Result;
                    iRet = 0;

                }
                else
                {
                    // A failed card number read clears the id and returns the error code.
                    _CardNrId = string.Empty;
                    iRet = 10000 + iResult;
                }
            }
            else
            {
                iRet = 10000 + iResult;
            }

            pbSerialNumber = null;

            return iRet;
        }

        override public int Write(int iBlockNr, int NrOfBytes, byte[] bData)
        {
            int iRet = 0;

            // Converts the block number by subtracting one for every completed group of four,
            // using integer division: block 5 gives 5 - 1 = 4, and block 10 gives 10 - 2 = 8.
            // NrOfBytes is not passed on, and the native call receives bData as given.
            uint BlockForSector = (uint)(iBlockNr - (iBlockNr / 4));
            int iResult = rf_write(_hChipReaderPort, BlockForSector, bData);
            if (iResult != 1)
            {
                iRet = 10000 + iResult;
            }

            return iRet;
        }


        override public int Read(int iBlockNr, int NrOfBytes, ref byte[] bData)
        {
            int iRet = 0;

            // Uses the same block conversion as Write. The library writes into the caller's
            // existing bData array rather than replacing it.
            uint BlockForSector = (uint)(iBlockNr - (iBlockNr / 4));
            int iResult = rf_read(_hChipReaderPort, BlockForSector, bData);
            if (iResult != 1)
            {
                iRet = 10000 + iResult;
            }

            return iRet;
        }

        override public int AuthenticateToWrite(byte BlockNr, char KeyType, byte KeyNumber = 0)
        {
            int iRet = 0;
            KeySet ks;
            // Only uppercase 'A' selects key set A; any other character, including 'a', selects
            // set B. BlockNr and KeyNumber are not used, because the native call only switches the
            // active key set.
            if (KeyType == 'A')
            {
                ks = KeySet.UseSetA;
            }
            else
            {
                ks = KeySet.UseSetB;
            }

            int iResult = rf_use_key_ab_set(_hChipReaderPort, (uint)ks);
            if (iResult != 1)
            {
                iRet = 10000 + iResult;
            }

            return iRet;
        }

        override public int AuthenticateToRead(byte BlockNr, char KeyType, byte KeyNumber = 0)
        {
            int iRet = 0;
            KeySet ks;
            // Identical to AuthenticateToWrite: choosing the key set is its only effect.
            if (KeyType == 'A')
            {
                ks = KeySet.UseSetA;
            }
            else
            {
                ks = KeySet.UseSetB;
            }

            int iResult = rf_use_key_ab_set(_hChipReaderPort, (uint)ks);
            if (iResult != 1)
            {
                iRet = 10000 + iResult;
            }

            return iRet;
        }


        override public int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            int iRet = 0;

            // A ChipReaderData of any other type makes this cast throw InvalidCastException.
            MifareMarsChipReaderData mmd = (MifareMarsChipReaderData)ChipreaderData;

            // Key B goes into the configured data sector first. The sector 4 key A is loaded only
            // if that succeeded, and the first error code is returned.
            iRet = SetKeyB1(mmd.MifareKeyB1, (uint)mmd.DataSector);
            if (iRet == 0)
            {
                iRet = SetKeyA4(mmd.MifareKeyA4, 4);
            }

            return iRet;
        }
        
        private int SetKeyA4(string strKey, uint iDataInSector)
        {
            byte[] bDefaultA = new byte[6];
            int iRet = 0;

            // Each pair of hex characters fills one byte, so a 12-character key fills all 6 bytes.
            // A longer string overruns the array and throws, a shorter one leaves the trailing
            // bytes at their default, and an odd length makes Substring throw.
            for (int i = 0; i < strKey.Length; i = i + 2)
            {
                bDefaultA[i / 2] = byte.Parse(strKey.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            // The same 6 bytes are loaded as both key A and key B of the given sector.
            int iResult = rf_asic_key_load(_hChipReaderPort, (uint)iDataInSector, bDefaultA, bDefaultA);
            if (iResult != 1)
            {
                iRet = 10000 + iResult;
            }

            bDefaultA = null;

            return iRet;


        }


        // Der KeyA ist hier fest vorgegeben und kann nicht verwendet werden
        private int SetKeyB1(string strKey, uint iDataInSector)
        {
            // Loads the fixed _KeyA1 together with the parsed key B for the sector, then switches
            // the reader to key set B so that later reads and writes use it. The hex parsing
            // follows the same rules as SetKeyA4.
            byte[] bDefaultB = new byte[6];
            int iRet = 0;

            for (int i = 0; i < strKey.Length; i = i + 2)
            {
                bDefaultB[i / 2] = byte.Parse(strKey.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            int iResult = rf_asic_key_load(_hChipReaderPort, (uint)iDataInSector, _KeyA1, bDefaultB);
            if (iResult != 1)
            {
                iRet = 10000 + iResult;
            }

            if (iRet == 0)
            {
                // Select the key B for authentication
                iResult = rf_use_key_ab_set(_hChipReaderPort, 0x62); // B
                if (iResult != 1)
                {
                    iRet = 10000 + iResult;
                }
            }
            
            bDefaultB = null;

            return iRet;
        }
    }
}
