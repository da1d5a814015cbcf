/*
 * Drives a Mars RFID reader through functions imported from RIC250R_API.dll. The device handle is
 * supplied by the caller as a decimal string, and this class never creates or frees it.
 * MifareMarsChipReaderData carries the two hex key strings and the data sector that
 * SetAuthentificationData loads into the reader. Calls go in this order: Open,
 * SetAuthentificationData, AuthenticateToRead or AuthenticateToWrite to pick key set A or B, then
 * ReadChipCardNumber, Read or Write, and finally Close. Native calls report success as 1, and
 * failures come back as 10000 plus the native result.
 */
using System;
using System.Runtime.InteropServices;

namespace VELSATO.RFID
{
    /*! <summary> Class for special MIFARE Mars chip </summary>
     */
    public class MifareMarsChipReaderData : MifareChipReaderData
    {
        private string _MifareKeyB1;
        private string _MifareKeyA4;

        #region property section
        public string MifareKeyB1
        {
            get { return _MifareKeyB1; }
            set { _MifareKeyB1 = value; }
        }

        public string MifareKeyA4
        {
            get { return _MifareKeyA4; }
            set { _MifareKeyA4 = value; }
        }
        #endregion

        public MifareMarsChipReaderData() : base()
        {
        }

    } // Class MifareMarsChipReaderData

    /*! <summary> Class to use the Mars chip reader </summary>
     */
    public class MarsMifareReader : BasicChipReader
    {
        /// <summary>
        /// Loaded as key A of the data sector by SetKeyB1. The array is shared by every call and is
        /// never modified.
        /// </summary>
        private byte[] _KeyA1 = new byte[6] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Zero until Open succeeds and again after Close; the native functions receive it without
        /// any check.
        /// </summary>
        private IntPtr _hChipReaderPort;

        /*! <summary> Const enum value to define read and write key set </summary>
        */
        public enum KeySet : uint
        {
            /// <summary>
            /// The numeric values of these members are passed unchanged to rf_use_key_ab_set.
            /// </summary>
            UseSetA = 0x00, // Use only Key A
            UseSetB = 0x62  // Use only Key B
        } // enum Keyset

        #region native CHIP-Reader DLL functions
        /*! <summary> Import of native RFID reader library </summary> */

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_start")]
        static extern int rf_start(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_reset")]
        static extern int rf_reset(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_stop")]
        static extern int rf_stop(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_read")]
        static extern int rf_read(IntPtr hDevice, UInt32 dwRecord, byte[] pbData);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_sec_read")]
        static extern int  rf_sec_read(IntPtr hDevice, UInt32 dwSector, byte[] pbData);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_write")]
        static extern int rf_write(IntPtr hDevice, UInt32 dwRecord, byte[] pbData);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_card_no_get")]
        static extern int rf_card_no_get(IntPtr hDevice, byte[] pbSerialNumber);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_asic_key_load")]
        static extern int rf_asic_key_load(IntPtr hDevice, UInt32 dwSector, byte[] pbKeyA, byte[] pbKeyB);

        [DllImport("RIC250R_API.dll", EntryPoint = "rf_use_key_ab_set")]
        static extern int rf_use_key_ab_set(IntPtr hDevice, UInt32 dwUseKey);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_imgbuf_180deg")]
        static extern int prn_imgbuf_180deg(IntPtr hDevice);

        [DllImport("RIC250R_API.dll", EntryPoint = "prn_imgbuf_clr")]
        static extern int prn_imgbuf_clr(IntPtr hDevice);

        #endregion

        public MarsMifareReader()
        {
            _hChipReaderPort = IntPtr.Zero;
        }

        ~MarsMifareReader()
        {
            _hChipReaderPort = IntPtr.Zero;            
        }

        public override int Open(string ChipReaderPortHandleAsString)
        {
            int ret = 0;

            try
            {
                // Parses a decimal number, so "1234" becomes handle 1234. Non-numeric text throws
                // FormatException, which is reported as -1 and keeps the previous handle.
                _hChipReaderPort = (IntPtr)Convert.ToInt64(ChipReaderPortHandleAsString);
            }
            catch
            {
                ret = -1; // chip reader handle invalid
            }

            return ret;
        }

        public override int Close()
        {
            _hChipReaderPort = IntPtr.Zero;
            return 0;
        }

        public override int ReadChipCardNumber()
        {
            int ret = 0;
            byte[] SerialNumberByte = new byte[4];

            // rf_start must succeed before the card number is read. If it fails, _CardNrId keeps
            // whatever the last read left in it.
            int cmd_res = rf_start(_hChipReaderPort);
            if (cmd_res == 1) //EPS_COM_OK
            {
                cmd_res = rf_card_no_get(_hChipReaderPort, SerialNumberByte);
                if (cmd_res == 1) //EPS_COM_OK
                {
                    // BitConverter gives text such as "0A-1B-2C-3D" for the four serial bytes in
                    // array order; removing the dashes stores 0A1B2C3D.
                    _CardNrId = BitConverter.ToString(SerialNumberByte).Replace("-", "");
                    ret = 0;
                }
                else
                {
                    _CardNrId = string.Empty;
                    // A native result of 0, for example, becomes 10000, which keeps reader errors
                    // apart from the -1 that Open returns.
                    ret = 10000 + cmd_res;
                } // if (cmd_res == 1) //EPS_COM_OK
            }
            else
            {
                ret = 10000 + cmd_res;
            } // if (cmd_res == 1) //EPS_COM_OK

            SerialNumberByte = null;
            return ret;
        }

        public override int Write(int iBlockNr, int NrOfBytes, byte[] bData)
        {
            int ret = 0;

            // One block number in every four is dropped from the count. Blocks 0-2 map to records
            // 0-2, blocks 4-6 to records 3-5, and block 9 to 9 - 2 = 7. NrOfBytes is not used;
            // bData is passed on as it is.
            uint wFlash = (uint)(iBlockNr - (iBlockNr / 4)); //Mars chip uses wFalsh to write data

            int cmdRet = rf_write(_hChipReaderPort, wFlash, bData);
            if (cmdRet != 1) //EPS_COM_OK
            {
                ret = 10000 + cmdRet;
            }

            return ret;
        }

        public override int Read(int iBlockNr, int NrOfBytes, byte[] bData)
        {
            int ret = 0;

            // Uses the same block-to-record mapping as Write, and the native call fills the
            // caller's bData array in place.
            uint wFlash = (uint)(iBlockNr - (iBlockNr / 4)); //Mars chip uses wFalsh to read data

            int cmdRet = rf_read(_hChipReaderPort, wFlash, bData);
            if (cmdRet != 1) //EPS_COM_OK
            {
                ret = 10000 + cmdRet;
            }

            return ret;
        }

        public override int AuthenticateToWrite(byte BlockNr, char KeyType, byte KeyNumber)
        {
            int ret = 0;
            KeySet UseKey = KeySet.UseSetA;
            // Only an uppercase 'A' selects key set A; every other character, including 'a',
            // selects set B. BlockNr and KeyNumber are not used, so this call only switches the
            // key set for later reads and writes.
            if (KeyType == 'A')
            {
                UseKey = KeySet.UseSetA;
            }
            else
            {
                UseKey = KeySet.UseSetB;
            }

            int cmdRet = rf_use_key_ab_set(_hChipReaderPort, (uint)UseKey);
            if (cmdRet != 1) //EPS_COM_OK
            {
                ret = 10000 + cmdRet;
            }

            return ret;
        }

        public override int AuthenticateToRead(byte BlockNr, char KeyType, byte KeyNumber)
        {
            int ret = 0;
            KeySet UseKey = KeySet.UseSetA;
            // Same selection as AuthenticateToWrite: 'A' picks set A, anything else picks set B,
            // and the block and key number are ignored.
            if (KeyType == 'A')
            {
                UseKey = KeySet.UseSetA;
            }
            else
            {
                UseKey = KeySet.UseSetB;
            }

            int cmdRet = rf_use_key_ab_set(_hChipReaderPort, (uint)UseKey);
            if (cmdRet != 1) //EPS_COM_OK
            {
                ret = 10000 + cmdRet;
            }

            return ret;
        }

        #region private methods
        public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            int ret = 0;
            // The cast throws InvalidCastException for any other reader data type, so callers must
            // pass MifareMarsChipReaderData.
            MifareMarsChipReaderData ReaderData = (MifareMarsChipReaderData)ChipreaderData;

            ret = SetKeyB1(ReaderData.MifareKeyB1, (UInt32)ReaderData.DataSector);
            if (ret == 0)
            {
                // Runs only after the data sector key has loaded; sector 4 is fixed here and does
                // not depend on DataSector.
                ret = SetKeyA4(ReaderData.MifareKeyA4, 4);
            }

            return ret;
        }

        private int SetKeyA4(string strKey, UInt32 iDataInSector)
        {
            int ret = 0;
            byte[] key_B;
            int i = 0;
            int cmdRet = 0;

            key_B = new byte[6];
            // Each pair of hex characters becomes one byte, so "0102030405FF" gives 01 02 03 04 05
            // FF. More than twelve characters overflow the six-byte array, an odd length makes
            // Substring throw, and a null key throws; none of these is caught.
            for (i = 0; i < strKey.Length; i = i + 2)
            {
                key_B[i / 2] = Byte.Parse(strKey.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            // The same six parsed bytes are loaded as both key A and key B of the given sector.
            cmdRet = rf_asic_key_load(_hChipReaderPort, iDataInSector, key_B, key_B);
            if (cmdRet != 1) //EPS_COM_OK
            {
                ret = 10000 + cmdRet;
            }

            key_B = null;
            return ret;
        }

        private int SetKeyB1(string strKey, UInt32 iDataInSector)
        {
            int ret = 0;
            byte[] key_B;
            int i = 0;
            int cmdRet = 0;

            key_B = new byte[6];
            for (i = 0; i < strKey.Length; i = i + 2)
            {
                key_B[i / 2] = Byte.Parse(strKey.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            }

            // Key A of the sector comes from _KeyA1 and key B from the parsed string.
            cmdRet = rf_asic_key_load(_hChipReaderPort, iDataInSector, _KeyA1, key_B);
            if (cmdRet != 1) //EPS_COM_OK
            {
                ret = 10000 + cmdRet;
            }

            if (ret == 0)
            {
                // From here the reader uses key set B until an Authenticate call selects another
                // set.
                cmdRet = rf_use_key_ab_set(_hChipReaderPort, (uint)KeySet.UseSetB);
                if (cmdRet != 1) //EPS_COM_OK
                {
                    ret = 10000 + cmdRet;
                }
            }

            key_B = null;
            return ret;
        }
        #endregion

    } // Class MarsMifareReader
}
