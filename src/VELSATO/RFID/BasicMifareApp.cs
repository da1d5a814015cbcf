/*
 * Serves as an abstract base for Mifare card applications that read and write named card areas
 * through a MifarePCSCReader. Construction fills a MifareChipReaderData with six named definitions
 * and, when a reader is given, loads transport keys and hands the set to the reader. Each key
 * change clears the set and passes it to the reader again, so the reader's authentication data is
 * state shared by all calls. ResetCardToTransportKeys builds one block from the key strings and
 * writes it to two places.
 */
using System.Collections.Generic;
using System.IO;
using Core.Crypto;
using Core.Utilities;


namespace VELSATO.RFID
{
    /// <summary>
    /// basic implementation of a mifare applications
    /// </summary>
    public abstract class BasicMifareApp
    {
        protected MifareChipReaderData _MfSysData;
        /// <summary>
        /// Null after the parameterless constructor; ReadCardData and ResetCardToTransportKeys then
        /// throw NullReferenceException, while the key methods and EncodeCard check for null.
        /// </summary>
        protected MifarePCSCReader _Reader;
        protected List<BasicTypeEntry> _DataFields;
        /// <summary>
        /// krypto keys
        /// </summary>
        protected string _TransportKeyA = "FFFFFFFFFFFF";
        protected string _TransportKeyB = "FFFFFFFFFFFF";
        protected string _TransportAccessBits = "FF078069";
        protected string _AccessBits0 = "787788C2";
        protected string _AccessBits1 = "787788C2";
        protected string _MAD = "FFFFFFFF";

        /// <summary>
        /// A new value reaches _MfSysData only on the next SetToTransportKeys call;
        /// ResetCardToTransportKeys reads the field directly.
        /// </summary>
        public string TransportKeyA
        {
            set { _TransportKeyA = value; }
        }
        public string TransportKeyB
        {
            set { _TransportKeyB = value; }
        }

        /// <summary>
        /// contains read or written data
        /// </summary>
        public List<BasicTypeEntry> DataFields
        {
            get { return _DataFields; }
        }
        /// <summary>
        /// logging system
        /// </summary>
        protected Logger _Log;

        public BasicMifareApp()
        {
            this._Reader = null;
            this.InitializeSysData();
        }

        /// <summary>
        /// _Reader is set before InitializeSysData so that SetToTransportKeys finds it and loads
        /// keys; a null Reader skips that step and throws on the last line.
        /// </summary>
        public BasicMifareApp(MifarePCSCReader Reader)
        {
            this._Reader = Reader;
            this.InitializeSysData();
            this._Reader.SetAuthentificationData(this._MfSysData);
        }

        public virtual KeyValuePair<string, byte[]> ReadCardData(string DataField)
        {
            // On a nonzero return the pair carries null data but keeps the field name, so callers
            // can tell which read failed.
            byte[] data = new byte[16];
            this.SetToCustomerKeys();
            int ret = this._Reader.ReadData(DataField, ref data);
            if (ret != 0)
                data = null;
            KeyValuePair<string, byte[]> kdPair = new KeyValuePair<string, byte[]>(DataField, data);
            return kdPair;
        }
        public virtual int DecodeCard()
        {
            int nRet = -1;
            return nRet;
        }
        /// <summary>
        /// Returns -2 when a reader is set but reports no card, otherwise -1; DecodeCard always
        /// returns -1.
        /// </summary>
        public virtual int EncodeCard()
        {
            int nRet = -1;
            if ((_Reader != null) && (!_Reader.CardInReader)) nRet = -2;
            return nRet;
        }
        protected virtual int SetCardToCustomerKeys()
        {
            int ret = -1;
            return ret;
        }
        /// <summary>
        /// Builds a 16-byte block from a 6-byte key, 4 access bytes and a 6-byte key at offsets 0,
        /// 6 and 10. The key fields come from _TransportKeyA and _TransportKeyB.
        /// </summary>
        public virtual int ResetCardToTransportKeys()
        {
            int nRet = -1;
            // With the default strings of 12, 8 and 12 hex digits, the 6-, 4- and 6-byte arrays
            // fill all 16 bytes of acb.
            this.SetToCustomerKeys();
            byte[] acb = new byte[16];
            byte[] Ta = new byte[6];
            byte[] Tc = new byte[4];
            byte[] Td = new byte[6];
            StringUtils.ConvertAsciiHexString2ByteArray(ref Ta, this._TransportKeyA);
            StringUtils.ConvertAsciiHexString2ByteArray(ref Tc, this._TransportAccessBits);
            StringUtils.ConvertAsciiHexString2ByteArray(ref Td, this._TransportKeyB);
            System.Buffer.BlockCopy(Ta, 0, acb, 0, Ta.Length);
            System.Buffer.BlockCopy(Tc, 0, acb, Ta.Length, Tc.Length);
            System.Buffer.BlockCopy(Td, 0, acb, Ta.Length + Tc.Length, Td.Length);
            // The second location is written only when this returns 0, and the first nonzero code
            // is the one returned.
            nRet = _Reader.WriteData("C_ACB", acb);
            if (nRet == 0)
            {
                // Rebuilt from the same fields, so the second block equals the first.
                StringUtils.ConvertAsciiHexString2ByteArray(ref Ta, this._TransportKeyA);
                StringUtils.ConvertAsciiHexString2ByteArray(ref Tc, this._TransportAccessBits);
                StringUtils.ConvertAsciiHexString2ByteArray(ref Td, this._TransportKeyB);
                System.Buffer.BlockCopy(Ta, 0, acb, 0, Ta.Length);
                System.Buffer.BlockCopy(Tc, 0, acb, Ta.Length, Tc.Length);
                System.Buffer.BlockCopy(Td, 0, acb, Ta.Length + Tc.Length, Td.Length);
                nRet = _Reader.WriteData("C_ACB_S1", acb);
            }
            return nRet;
        }

        /// <summary>
        /// The T_ and C_ names cover the same numbers 1, 3 and 7, the T_ set with "A" and the C_
        /// set with "B".
        /// </summary>
        protected virtual void InitializeSysData()
        {
            this._MfSysData = new MifareChipReaderData();
            this._MfSysData.AddDataDef("T_MAD", "A", 1, 0, 4);
            this._MfSysData.AddDataDef("T_ACB", "A", 3, 0, 16);
            this._MfSysData.AddDataDef("T_ACB_S1", "A", 7, 0, 16);
            this._MfSysData.AddDataDef("C_MAD", "B", 1, 0, 4);
            this._MfSysData.AddDataDef("C_ACB", "B", 3, 0, 16);
            this._MfSysData.AddDataDef("C_ACB_S1", "B", 7, 0, 16);
            this.SetToTransportKeys();
            this._DataFields = new List<BasicTypeEntry>();
        }

        protected virtual void SetToCustomerKeys()
        {
            // Clears all keys and adds none before passing the set on; with no reader this does
            // nothing.
            if ((this._Reader != null) && (this._MfSysData != null))
            {
                this._MfSysData.ClearKeys();
                this._Reader.SetAuthentificationData(this._MfSysData);
            }
        }

        protected virtual void SetToTransportKeys()
        {
            if ((this._Reader != null) && (this._MfSysData != null))
            {
                this._MfSysData.ClearKeys();
                this._MfSysData.AddKey('A', 0, this._TransportKeyA);
                // _TransportKeyA is registered for key type B as well, at key numbers 0 and 1.
                this._MfSysData.AddKey('B', 0, this._TransportKeyA);
                this._MfSysData.AddKey('A', 1, this._TransportKeyA);
                this._MfSysData.AddKey('B', 1, this._TransportKeyA);
                this._Reader.SetAuthentificationData(this._MfSysData);
            }
        }

        /// <summary>
        /// Logs only if a Logs folder exists one level above the current directory, into a file
        /// named after the runtime type; the logger is stopped and dropped after each message, so
        /// every call reopens the file and appends.
        /// </summary>
        protected void Logg(string Data, bool bfLogToDebugView = true)
        {
            if (_Log == null)
            {
                if (Directory.Exists(@"..\Logs"))
                {
                    _Log = new Logger();
                    _Log.FileName = @"..\Logs\" + this.GetType().FullName + ".log";
                    _Log.KeepLogFileOpen = false;
                    _Log.AppendToLogFile = true;
                }
            }
            if (_Log != null)
            {
                _Log.LogToFile_Date(Data);
                _Log.StopLogging();
            }
            _Log = null;
        }
    }
}
