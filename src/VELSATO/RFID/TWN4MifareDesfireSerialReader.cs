/*
 * Runs DESFire card operations through a TWN4 reader by exchanging lines of ASCII hex commands
 * over the reader's communication port. Each public operation does the same steps: it builds a
 * text command of hex fields ending in a carriage return, flushes the port, sends the command with
 * DataToSend, and reads the reader's status through IntGetFncSuccess. Where the command returns
 * data, it then reads a hex count or length and the payload into the shared bRetData buffer with
 * ReceiveData. Multi-byte fields travel least-significant byte first, so
 * ChangeStringNumberEndianness reverses hex byte pairs both when commands are built and when
 * replies are parsed. Results are integer codes: NO_ERROR on success, PROCEDURE_ERROR when the
 * port is closed or an exception is caught, and -160 when the reader reports a failing status.
 * Reads and writes through the byte-mode overloads above 125 bytes are split into chunks, and the
 * protected Intern125Cnt methods handle each chunk.
 */
using System;
using System.Linq;
using System.IO.Ports;
using VELSATO.Printer;
using VELSATO.Utils;
using _Types = VELSATO.Types;
using VELSATO.Types;
using VELSATO.Crypto;

namespace VELSATO.RFID
{
    /// <summary>
    /// Leser für Chipkarten die über den RFID-Reader TWN4 kommunizieren
    /// und zur Speicherung von Berechtigungen genutzt werden können
    /// Unterstützt werden folgende Kartentypen:
    ///     - Mifare DESFire (EV0 und EV1)
    ///     - Mifare DESFire Native (EV0 und EV1)
    ///     - Mifare DESFire AES Native (EV0 und EV1)
    /// </summary>
    public class TWN4MifareDesfireSerialReader : TWN4ReaderComm, I_MifareDesfire, I_Logging, I_BasicChipReader
    {
        #region Constants

        #region  MifareDesfire_File-TypeConstants

        /// <summary>
        /// File-type codes of a DESFire file. CreateStdFile and CreateBackupFile write the matching
        /// values 00 and 01 as literal text inside their command strings rather than through these
        /// constants.
        /// </summary>
        private const Byte DESF_FILETYPE_STDDATAFILE = 0;
        private const Byte DESF_FILETYPE_BACKUPDATAFILE = 1;
        private const Byte DESF_FILETYPE_VALUEFILE = 2;
        private const Byte DESF_FILETYPE_LINEARRECORDFILE = 3;
        private const Byte DESF_FILETYPE_CYCLICRECORDFILE = 4;

        #endregion

        #region  MifareDesfire_Communication-Mode-Constants
        /// <summary>
        /// Values for the CommSettings byte that is appended to read and write commands.
        /// WriteFileData(bool) chooses between PLAIN and FULLY_ENC. ReadFileData(bool) only ever
        /// passes PLAIN.
        /// </summary>
        private const Byte DESF_COMMSET_PLAIN = 0;
        private const Byte DESF_COMMSET_PLAIN_MACED = 1;
        private const Byte DESF_COMMSET_FULLY_ENC = 3;
        #endregion

        #region  MifareDesfire_AUTH-Mode-Constants
        /// <summary>
        /// Authentication-mode codes sent as the last two hex digits of the authenticate command.
        /// AuthenticateDesFire sends DESF_AUTHMODE_EV1 in both of its key-type branches.
        /// </summary>
        private const Byte DESF_AUTHMODE_COMPATIBLE = 0;
        private const Byte DESF_AUTHMODE_EV1 = 1;
        #endregion

        #region  MifareDesfire_kEY-TYPE-Constants
        /// <summary>
        /// Key-type codes. AuthenticateDesFire sends them as two hex digits. CreateApplication
        /// sends them as a 32-bit little-endian field chosen from the high nibble of KeySettingExt,
        /// so 2 goes out as 02000000.
        /// </summary>
        private const Byte DESF_KEYTYPE_3DES = 0;
        private const Byte DESF_KEYTYPE_3K3DES = 1;
        private const Byte DESF_KEYTYPE_AES = 2;
        #endregion

        #region  MifareDesfire_kEY-LENGTH-Constants
        private const Byte DESF_KEYLEN_3DES = 16;
        private const Byte DESF_KEYLEN_3K3DES = 24;
        private const Byte DESF_KEYLEN_AES = 16;
        #endregion
        #region Cryptographie Modi
        private const byte CRYPTO_ENV0 = 0;
        private const byte CRYPTO_ENV1 = 1;
        private const byte CRYPTO_ENV2 = 2;
        private const byte CRYPTO_ENV3 = 3;
        private const byte CRYPTO_ENV_CNT = 4;

        private const byte CRYPTOMODE_AES128 = 0;
        private const byte CRYPTOMODE_AES192 = 1;
        private const byte CRYPTOMODE_AES256 = 2;
        private const byte CRYPTOMODE_3DES = 3;
        private const byte CRYPTOMODE_3K3DES = 4;

        private const byte CRYPTOMODE_CBC_DES = 5;
        private const byte CRYPTOMODE_CBC_DFN_DES = 6;
        private const byte CRYPTOMODE_CBC_3DES = 7;
        private const byte CRYPTOMODE_CBC_DFN_3DES = 8;
        private const byte CRYPTOMODE_CBC_3K3DES = 9;
        private const byte CRYPTOMODE_CBC_AES128 = 10;
        #endregion

        #endregion
        #region Attributes

        /// <summary>
        /// Only the runtime type of this object is inspected in this class. An AES_DesfireNative
        /// instance switches authentication to the AES key type and lets WriteFileData(bool) pick
        /// full encryption. Null, the constructor default, or any other implementation keeps the
        /// 3DES key type and plain writes.
        /// </summary>
        private IDesfireNativeCrypto _Crypto;

        public IDesfireNativeCrypto Crypto
        {
            get { return _Crypto; }
            set { _Crypto = value; }
        }

        #endregion

        #region Consructors 

        /// <summary>
        /// Timeout passed to DataToSend by most commands. Card detection and FormatPICC pass 600
        /// instead.
        /// </summary>
        protected const int STD_TIMEOUT = 80;

        public TWN4MifareDesfireSerialReader() : base()
        {
            // Until a caller assigns Crypto, authentication uses the 3DES key type and deciphered
            // writes fall back to plain mode.
            _Crypto = null;
        }

        #endregion

        #region Properties


        #endregion


        /// <summary>
        /// Liest die CardUID aus und prüft ob die Karte gültig ist (CardType-Check)
        /// </summary>
        /// <returns>true wenn Karte lesbar ist oder false falls ein Fehler aufgetreten ist</returns>
        protected override bool GetCardInReader()
        {
            // Becomes true only after the whole UID has been received and FormatCardIdNr has
            // returned. A closed port, any failed step before that, or an exception leaves it
            // false.
            Boolean Success = false;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    byte[] bSend = StringUtils.HexStringToByte("3035303032300d");
                    // Discards any input left over from earlier exchanges, so the status read next
                    // belongs to this command. Every command method flushes at this point for the
                    // same reason.
                    this.FlushBuffer();


                    string sRet;
                    int iRet = DataToSend(bSend, bSend.Length, 4, 600);
                    int iLen = 0;
                    if (iRet == 0)
                    {
                        // A positive status means a card answered and a header follows. Zero, or
                        // the -1 that IntGetFncSuccess returns when no status arrives, skips the
                        // rest and returns false.
                        iLen = this.IntGetFncSuccess(out sRet);
                        if (iLen > 0)
                        {
                            // The six-character header carries the UID length in bytes as hex at
                            // characters 4 and 5. For example, a header ending in 07 gives 7
                            // bytes, so 14 hex characters are read next.
                            iRet = this.ReceiveData(6);
                            if (iRet == 0)
                            {
                                string sHex = StringUtils.ConvertDataToString(bRetData, 6);
                                int Flags = Convert.ToInt32(sHex.Substring(2, 2), 16);
                                int CardIdLen = Convert.ToInt32(sHex.Substring(4, 2), 16);
                                iRet = this.ReceiveData(CardIdLen * 2);
                                if (iRet == 0)
                                {
                                    // The UID is stored as hex text in _CardNrId, two characters
                                    // per byte, before the optional byte reversal below.
                                    this._CardNrId = StringUtils.ConvertDataToString(bRetData, CardIdLen * 2);
                                    // Reverses the UID byte order. An 8-character (4-byte) UID is
                                    // fully reversed, and so is any other length, byte by byte.
                                    if (this._UseReverseUID == true)
                                    {
                                        string strSnr = this._CardNrId;
                                        if (strSnr.Length == 8)
                                        {
                                            this._CardNrId = strSnr.Substring(6, 2) + strSnr.Substring(4, 2) + strSnr.Substring(2, 2) + strSnr.Substring(0, 2);
                                        }
                                        else
                                        {
                                            this._CardNrId = ChangeStringNumberEndianness(strSnr);
                                        }
                                    }

                                    // FormatCardIdNr runs on the UID as stored, reversed or not.
                                    // Only after it returns is the card reported as present, and
                                    // an exception in it lands in the catch with Success still
                                    // false.
                                    this.FormatCardIdNr();
                                    Success = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        sRet = "000";
                    }
                }
                catch
                {
                    Success = false;
                }
            }
            return Success;
        }

        /// <summary>
        /// Reads the reader's four-character status, returns it parsed as a decimal number and
        /// passes the text out in Data. Some callers test the number for being above zero, and
        /// others compare the text with 0001.
        /// </summary>
        private int IntGetFncSuccess(out string Data)
        {
            Data = "0000";
            int ReadILen = 0;
            int Success = 0;
            try
            {
                // In RS-232 mode a two-character hex length comes before the status and has to be
                // read first. In any other mode the status is parsed directly from the characters
                // already in bRetData, without a further read.
                if (this._PrinterCommMode == PrinterCommModeEnum.MODE_232)
                {
                    ReadILen = this.ReceiveData(2);
                    // For example, a prefix of 04 parses to 4, and the four status characters are
                    // then read. A prefix of 00 or a failed read returns -1 and leaves Data at
                    // 0000. A prefix that is not hex throws, and the catch returns 0.
                    int iRetLen = Convert.ToInt16(StringUtils.ConvertDataToHexStringWo0x(bRetData, 2), 16);
                    if ((ReadILen == 0) && (iRetLen > 0))
                    {
                        ReadILen = this.ReceiveData(4);
                        Data = StringUtils.ConvertDataToString(bRetData, 4);
                        // The status is parsed as decimal, so 0001 gives 1. Text that is not a
                        // decimal number throws, and the catch resets Data to 0000 and returns 0,
                        // which callers treat as failure.
                        Success = Convert.ToInt16(Data);
                    }
                    else
                    {
                        Success = -1;
                    }
                }
                else
                {
                    Data = StringUtils.ConvertDataToString(bRetData, 4);
                    Success = Convert.ToInt16(Data);
                }
            }
            catch
            {
                Data = "0000";
                Success = 0;
            }
        return Success;
        }


        #region I_MifareDesfire Member

        /// <summary>
        /// Ermittelt Versionsdaten zu der aktuellen Karte im Feld
        /// </summary>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int GetVersionInfo(out ushort MemSizeB, out string HW_Version, out string SW_Version, out string UID, out string BatchNr, out string ProdWWYY)
        {
            // Clears every output and returns PROCEDURE_ERROR without sending any command to the
            // reader, so callers never receive version data from this class.
            MemSizeB = 0;
            HW_Version = string.Empty;
            SW_Version = string.Empty;
            UID = string.Empty;
            BatchNr = string.Empty;
            ProdWWYY = string.Empty;

            return (int)ErrorCodes.PROCEDURE_ERROR;
        }

        /// <summary>
        /// Liest die AppIDs der SmartCard aus (3 Byte für die AID)
        /// </summary>
        /// <param name="AppIDs"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int GetApplicationIDs(out string[] AppIDs)
        {
            // Stays PROCEDURE_ERROR when the port is closed, when a payload read fails, or when an
            // exception occurs. It changes to -160 only when the status is not positive.
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;
            AppIDs = null;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    // The command text is converted to bytes and ends with a carriage return, like
                    // every text command in this class.
                    byte[] bSend = StringUtils.StringToByteArray("0F00001C\r");

                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    int iLen = 0;
                    if (iRet == 0)
                    {
                        iLen = this.IntGetFncSuccess(out sRet);
                        // A status of zero or below, including the -1 for a missing status, skips
                        // the payload and gives -160.
                        if (iLen > 0)
                        {
                            // Two hex characters give the number of application IDs that follow.
                            // For example, 03 announces three entries, or 24 characters.
                            iRet = this.ReceiveData(2);
                            if (iRet == 0)
                            {
                                string strReadedData = StringUtils.ConvertDataToString(bRetData, 2);
                                int uNoApps = Convert.ToInt32(strReadedData, 16);
                                // A card without applications returns a null array, not an empty
                                // one, together with NO_ERROR, so callers have to check for null.
                                if (0 == uNoApps)
                                {
                                    AppIDs = null;
                                    Err = (int)ErrorCodes.NO_ERROR;
                                }
                                else
                                {
                                    // Each AID arrives as 8 hex characters, a 32-bit value with
                                    // the least-significant byte first.
                                    int iNoBytesRead = uNoApps * 8;
                                    iRet = this.ReceiveData(iNoBytesRead);
                                    if (iRet == 0)
                                    {
                                        string strReaderData = StringUtils.ConvertDataToString(bRetData, iNoBytesRead);
                                        AppIDs = new string[uNoApps];
                                        for (int i = 0; i < uNoApps; i++)
                                        {
                                            // Reversing the byte pairs and dropping the top byte
                                            // leaves the 3-byte AID. For example, 56341200 becomes
                                            // 00123456 and then 123456.
                                            AppIDs[i] = this.ChangeStringNumberEndianness(strReaderData.Substring(i * 8, 8)).Substring(2);
                                        }
                                        Err = (int)ErrorCodes.NO_ERROR;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Err = -160;
                        }
                    }
                    else
                    {
                        sRet = "000";
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Auswahl einer Anwendung anhand Ihrer AppID (3 Byte für die AID)
        /// </summary>
        /// <param name="AppID_3Byte"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int SelectApplication(string AppID_3Byte)
        {
            // Stays PROCEDURE_ERROR when the port is closed or an exception is thrown. The status
            // of the reply decides between NO_ERROR and -160.
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    // Left-pads the AID to 8 hex characters, so the reversal yields a full 32-bit
                    // little-endian field. For example, 123456 becomes 00123456 and is sent as
                    // 56341200. A string longer than 8 characters is sent reversed at its full
                    // length.
                    while (AppID_3Byte.Length < 8)
                    {
                        AppID_3Byte = "0" + AppID_3Byte;
                    }

                    byte[] bSend = StringUtils.StringToByteArray("0F0300" + this.ChangeStringNumberEndianness(AppID_3Byte) + "\r");
                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    if (iRet == 0)
                    {
                        try
                        {
                            this.IntGetFncSuccess(out sRet);
                            // Success requires the exact status text 0001. Any other status,
                            // including other positive numbers and the 0000 left when no status
                            // arrives, gives -160.
                            if (sRet == "0001")
                            {
                                Err = (int)ErrorCodes.NO_ERROR;
                            }
                            else
                            {
                                Err = -160;
                            }
                        }
                        catch
                        {
                            Err = (int)ErrorCodes.PROCEDURE_ERROR;
                        }
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Ermittelt welche File-IDs in der aktuellen Applikation enthalten sind
        /// </summary>
        /// <param name="FIDs"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int GetFileIDs(out byte[] FIDs)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;
            FIDs = null;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    // The command has a fixed parameter and is sent as it stands.
                    byte[] bSend = StringUtils.StringToByteArray("0F0600FF\r");

                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    int iLen = 0;
                    if (iRet == 0)
                    {
                        iLen = this.IntGetFncSuccess(out sRet);
                        if (iLen > 0)
                        {
                            // Two hex characters give the number of file IDs that follow.
                            iRet = this.ReceiveData(2);
                            if (iRet == 0)
                            {
                                string strReadedData = StringUtils.ConvertDataToString(bRetData, 2);
                                int NoFids = Convert.ToInt32(strReadedData, 16);
                                // Each file number takes two hex characters, so five files mean
                                // ten characters.
                                int iNoBytes2Read = NoFids * 2;
                                if (NoFids > 0)
                                {
                                    iRet = this.ReceiveData(iNoBytes2Read);
                                    if (iRet == 0)
                                    {
                                        string strReaderData = StringUtils.ConvertDataToString(bRetData, iNoBytes2Read);
                                        FIDs = new byte[NoFids];
                                        for (int i = 0; i < NoFids; i++)
                                        {
                                            // Reversing a single byte pair leaves it unchanged, so
                                            // each pair is in effect parsed directly as a hex file
                                            // number. For example, 0A gives 10.
                                            FIDs[i] = Convert.ToByte(this.ChangeStringNumberEndianness(strReaderData.Substring(i * 2, 2)), 16);
                                        }
                                        Err = (int)ErrorCodes.NO_ERROR;
                                    }
                                }
                                else
                                {
                                    FIDs = null; // keine Einträge 
                                    Err = (int)ErrorCodes.NO_ERROR;
                                }
                            }
                        }
                        else
                        {
                            Err = -160;
                        }
                    }
                    else
                    {
                        sRet = "000";
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Anzeige der Keysettings der aktuellen Applikation
        /// </summary>
        /// <param name="KeySettings"></param>
        /// <param name="MaxNrOfKeys"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int GetKeySettings(out byte KeySettings, out byte MaxNrOfKeys)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;
            KeySettings = 0;
            MaxNrOfKeys = 0;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    byte[] bSend = StringUtils.StringToByteArray("0F0500\r");

                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    int iLen = 0;
                    if (iRet == 0)
                    {
                        iLen = this.IntGetFncSuccess(out sRet);
                        if (iLen > 0)
                        {
                            // The reply has a fixed length of 18 characters: the key-settings byte
                            // in characters 0 and 1, followed by two 32-bit little-endian hex
                            // fields.
                            iRet = this.ReceiveData(18);
                            if (iRet == 0)
                            {
                                string strReadedData = StringUtils.ConvertDataToString(bRetData, 18);
                                // The settings byte is a single pair, so the reversal changes
                                // nothing. For example, 0F gives 15.
                                KeySettings = Convert.ToByte(this.ChangeStringNumberEndianness(strReadedData.Substring(0, 2)), 16);
                                // The key count is read as a 32-bit value and cast to byte, which
                                // keeps only its low 8 bits. For example, 0E000000 reverses to
                                // 0000000E and gives 14.
                                MaxNrOfKeys = (byte)Convert.ToUInt32(this.ChangeStringNumberEndianness(strReadedData.Substring(2, 8)), 16);
                                uint dummy2 = Convert.ToUInt32(this.ChangeStringNumberEndianness(strReadedData.Substring(10, 8)), 16);
                                Err = (int)ErrorCodes.NO_ERROR;
                            }
                        }
                        else
                        {
                            Err = -160;
                        }
                    }
                    else
                    {
                        sRet = "000";
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Änderung der Keysettings der aktuellen Applikation
        /// </summary>
        /// <param name="KeySetting"></param>
        /// <param name="KeySettingExt"></param>
        /// <param name="SessionKey"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int ChangeKeySettings(byte KeySetting, byte KeySettingExt, byte[] SessionKey)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;
            SessionKey = null;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    // The low nibble of KeySettingExt becomes the key count and the high nibble
                    // selects the key type. For example, 0x83 sends 3 keys with type 2.
                    int KeyLen = (KeySettingExt & 0x0F);
                    string KeyType;
                    // Only a high nibble of 8 selects type 2, the code of DESF_KEYTYPE_AES. Every
                    // other nibble, 1 included, sends 0, the 3DES code.
                    if ((KeySettingExt & 0xF0) == 0x80)
                    {
                        // X08 formats the type as eight hex digits, and the reversal turns
                        // 00000002 into 02000000 to fit the little-endian field.
                        KeyType = this.ChangeStringNumberEndianness((0x02).ToString("X08"));
                    }
                    else
                    {
                        KeyType = this.ChangeStringNumberEndianness((0x00).ToString("X08"));
                    }
                    // Field order is the command prefix, the key-settings byte, and then the key
                    // count and key type as 32-bit little-endian fields. The result follows the
                    // 0001 status rule.
                    byte[] bSend = StringUtils.StringToByteArray("0F1800" + KeySetting.ToString("X02")
                                                            + this.ChangeStringNumberEndianness(KeyLen.ToString("X08"))
                                                            + KeyType + "\r");

                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    if (iRet == 0)
                    {
                        try
                        {
                            this.IntGetFncSuccess(out sRet);
                            if (sRet == "0001")
                            {
                                Err = (int)ErrorCodes.NO_ERROR;
                            }
                            else
                            {
                                Err = -160;
                            }
                        }
                        catch
                        {
                            Err = (int)ErrorCodes.PROCEDURE_ERROR;
                        }
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Änderung eines Schlüssels in einer gewählten Anwendung
        /// </summary>
        /// <param name="KeyNr"></param>
        /// <param name="OldKey"></param>
        /// <param name="NewKey"></param>
        /// <param name="KeySetting"></param>
        /// <param name="KeySettingExt"></param>
        /// <param name="Method"></param>
        /// <param name="SessionKey"></param>
        /// <param name="KeyVersion"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int ChangeKey(byte KeyNr, byte[] OldKey, byte[] NewKey, byte KeySetting, byte KeySettingExt, MifareDesfireChangeKeyMethod Method, byte[] SessionKey, Byte KeyVersion = 0x00)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;
            SessionKey = null;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    // Key count and key type come from KeySettingExt with the same nibble rule as
                    // in ChangeKeySettings, so only a high nibble of 8 gives type 2.
                    int KeyLen = (KeySettingExt & 0x0F);
                    string KeyType;
                    if ((KeySettingExt & 0xF0) == 0x80)
                    {
                        KeyType = this.ChangeStringNumberEndianness((0x02).ToString("X08"));
                    }
                    else
                    {
                        KeyType = this.ChangeStringNumberEndianness((0x00).ToString("X08"));
                    }
                    // Field order is the key number, the old key length and bytes, the new key
                    // length and bytes, the key version, the key settings, and then the key count
                    // and type as 32-bit little-endian fields. Each length is two hex digits
                    // counting bytes, so a 16-byte key goes out as 10 followed by 32 hex
                    // characters.
                    byte[] bSend = StringUtils.StringToByteArray("0F1900" + KeyNr.ToString("X02")
                                                            + OldKey.Length.ToString("X02")
                                                            + StringUtils.ConvertDataToHexStringWo0x(OldKey, OldKey.Length)
                                                            + NewKey.Length.ToString("X02")
                                                            + StringUtils.ConvertDataToHexStringWo0x(NewKey, NewKey.Length)
                                                            + KeyVersion.ToString("X02") + KeySetting.ToString("X02")
                                                            + this.ChangeStringNumberEndianness(KeyLen.ToString("X08"))
                                                            + KeyType + "\r");

                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    if (iRet == 0)
                    {
                        try
                        {
                            this.IntGetFncSuccess(out sRet);
                            if (sRet == "0001")
                            {
                                Err = (int)ErrorCodes.NO_ERROR;
                            }
                            else
                            {
                                Err = -160;
                            }
                        }
                        catch
                        {
                            Err = (int)ErrorCodes.PROCEDURE_ERROR;
                        }
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Authentifizieren des Readers anhand eines Keys für eine bestimmte SessionKey
        /// </summary>
        /// <param name="KeyNr"></param>
        /// <param name="Key"></param>
        /// <param name="SessionKey"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int AuthenticateDesFire(byte KeyNr, byte[] Key, out byte[] SessionKey)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;
            // SessionKey is null on every return path, including success, because nothing assigns
            // it later.
            SessionKey = null;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    string sKeyType, sAuthMode;
                    // The key type depends only on the runtime type of Crypto: AES for an
                    // AES_DesfireNative and 3DES otherwise. The EV1 auth mode is sent in both
                    // branches.
                    if (this._Crypto is AES_DesfireNative)
                    {
                        sKeyType = ((byte)DESF_KEYTYPE_AES).ToString("X02");
                        sAuthMode = ((byte)DESF_AUTHMODE_EV1).ToString("X02");
                    }
                    else
                    {
                        sKeyType = ((byte)DESF_KEYTYPE_3DES).ToString("X02");
                        sAuthMode = ((byte)DESF_AUTHMODE_EV1).ToString("X02");
                    }
                    // Field order is the key number, the key length, the key bytes as hex, the key
                    // type and the auth mode. For example, key 0 with a 16-byte AES key gives 00,
                    // 10, 32 key characters, then 02 and 01.
                    byte[] bSend = StringUtils.StringToByteArray("0F0400" + KeyNr.ToString("X02")
                                                            + Key.Length.ToString("X02")
                                                            + StringUtils.ConvertDataToHexStringWo0x(Key, Key.Length)
                                                            + sKeyType + sAuthMode + "\r");

                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    if (iRet == 0)
                    {
                        try
                        {
                            this.IntGetFncSuccess(out sRet);
                            if (sRet == "0001")
                            {
                                Err = (int)ErrorCodes.NO_ERROR;
                            }
                            else
                            {
                                Err = -160;
                            }
                        }
                        catch
                        {
                            Err = (int)ErrorCodes.PROCEDURE_ERROR;
                        }
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Erzeugung einer neuen Application für Desfire Chip
        /// </summary>
        /// <param name="AID_3Byte"></param>
        /// <param name="KeySetting"></param>
        /// <param name="KeySettingExt"></param>
        /// <param name="IsoFileID"></param>
        /// <param name="IsoDfName"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int CreateApplication(string AID_3Byte, byte KeySetting, byte KeySettingExt, byte[] IsoFileID = null, byte[] IsoDfName = null)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    byte ISOFileID = 0x00;
                    ISOFileID.ToString("X02");

                    // The low nibble of KeySettingExt holds the key count and the high nibble
                    // selects the key type. For example, 0x82 means two AES keys, 0x15 five 3K3DES
                    // keys, and 0x03 three 3DES keys.
                    int KeyLen = (KeySettingExt & 0x0F);
                    int KeyType;
                    // Here a high nibble of 1 selects 3K3DES and 8 selects AES, and every other
                    // value falls back to 3DES. The ChangeKeySettings and ChangeKey methods map
                    // only the nibble 8.
                    switch ((KeySettingExt & 0xF0) >> 4)
                    {
                        case 1:
                            KeyType = (int)DESF_KEYTYPE_3K3DES;
                            break;
                        case 8:
                            KeyType = (int)DESF_KEYTYPE_AES;
                            break;
                        default:
                            KeyType = (int)DESF_KEYTYPE_3DES;
                            break;
                    }
                    // Same padding as in SelectApplication, so that after reversal the AID fills a
                    // 32-bit little-endian field.
                    while (AID_3Byte.Length < 8)
                    {
                        AID_3Byte = "0" + AID_3Byte;
                    }

                    // Field order is the AID, the key-settings byte, and then the key count and
                    // key type, both as 32-bit little-endian hex.
                    byte[] bSend = StringUtils.StringToByteArray("0F0100" + this.ChangeStringNumberEndianness(AID_3Byte)
                                                            + KeySetting.ToString("X02")
                                                            + this.ChangeStringNumberEndianness(KeyLen.ToString("X08"))
                                                            + this.ChangeStringNumberEndianness(KeyType.ToString("X08"))
                                                            + "\r");

                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    if (iRet == 0)
                    {
                        try
                        {
                            this.IntGetFncSuccess(out sRet);
                            if (sRet == "0001")
                            {
                                Err = (int)ErrorCodes.NO_ERROR;
                            }
                            else
                            {
                                Err = -160;
                            }
                        }
                        catch
                        {
                            Err = (int)ErrorCodes.PROCEDURE_ERROR;
                        }
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Löschen einer Anwendung anhand ihrer AppID (3 Byte für die AID)
        /// </summary>
        /// <param name="AID_3Byte"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int DeleteApplication(string AID_3Byte)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    // Pads and reverses the AID exactly as SelectApplication does before sending
                    // it. The result follows the 0001 status rule.
                    while (AID_3Byte.Length < 8)
                    {
                        AID_3Byte = "0" + AID_3Byte;
                    }

                    byte[] bSend = StringUtils.StringToByteArray("0F0200" + this.ChangeStringNumberEndianness(AID_3Byte) + "\r");
                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    if (iRet == 0)
                    {
                        try
                        {
                            this.IntGetFncSuccess(out sRet);
                            if (sRet == "0001")
                            {
                                Err = (int)ErrorCodes.NO_ERROR;
                            }
                            else
                            {
                                Err = -160;
                            }
                        }
                        catch
                        {
                            Err = (int)ErrorCodes.PROCEDURE_ERROR;
                        }
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Kompletter Formatierung der Karte entfernt alle Applicationen
        /// </summary>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int FormatPICC()
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    byte[] bSend = StringUtils.StringToByteArray("0F0F00\r");

                    this.FlushBuffer();

                    string sRet;
                    // Uses the longer timeout of 600, as card detection does, instead of
                    // STD_TIMEOUT.
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, 600);
                    if (iRet == 0)
                    {
                        try
                        {
                            this.IntGetFncSuccess(out sRet);
                            if (sRet == "0001")
                            {
                                Err = (int)ErrorCodes.NO_ERROR;
                            }
                            else
                            {
                                Err = -160;
                            }
                        }
                        catch
                        {
                            Err = (int)ErrorCodes.PROCEDURE_ERROR;
                        }
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Anzeige der FileSettings der aktuellen Applikation
        /// </summary>
        /// <param name="FileNumber"></param>
        /// <param name="FS"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int GetFileSettings(byte FileNumber, out MifareDesfireFileSettings FS)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;
            FS = null;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    // Only the file number is sent, as two hex digits.
                    byte[] bSend = StringUtils.StringToByteArray("0F0700" + FileNumber.ToString("X02") + "\r");

                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    int iLen = 0;
                    if (iRet == 0)
                    {
                        try
                        {
                            iLen = this.IntGetFncSuccess(out sRet);
                            // The count is recomputed from the status text, so the -1 for a
                            // missing status becomes 0 because the text is then 0000. Both cases,
                            // and a parse failure caught just below, end in -160.
                            iLen = Convert.ToInt16(sRet);
                        }
                        catch
                        {
                            sRet = "0000";
                            iLen = 0;
                        }
                        if (iLen > 0)
                        {
                            // The reply has a fixed length of 40 characters, and only the first 16
                            // are parsed: file type, comm settings, 16-bit access rights and
                            // 32-bit file size, the last two little-endian.
                            iRet = this.ReceiveData(40);
                            if (iRet == 0)
                            {
                                string strReadedData = StringUtils.ConvertDataToString(bRetData, 40);
                                FS = new MifareDesfireFileSettings();
                                FS.FileType = Convert.ToByte(strReadedData.Substring(0, 2), 16);
                                FS.ComSettings = Convert.ToByte(strReadedData.Substring(2, 2), 16);
                                // Access rights arrive as 4 hex characters. For example, 3412 is
                                // reversed to 1234 and gives 0x1234.
                                FS.AccesRights = Convert.ToUInt16(this.ChangeStringNumberEndianness(strReadedData.Substring(4, 4)), 16);
                                // The 32-bit size is converted to UInt16. A size above 65535
                                // throws, and the outer catch returns PROCEDURE_ERROR even though
                                // FS has already been assigned and partly filled.
                                FS.FileSize = Convert.ToUInt16(this.ChangeStringNumberEndianness(strReadedData.Substring(8, 8)), 16);
                                Err = (int)ErrorCodes.NO_ERROR;
                            }
                        }
                        else
                        {
                            Err = -160;
                        }
                    }
                    else
                    {
                        sRet = "000";
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Änderung der FileSettings der aktuellen Applikation
        /// </summary>
        /// <param name="FileNumber"></param>
        /// <param name="ComSettings"></param>
        /// <param name="AccessRights"></param>
        /// <param name="UseDecipher"></param>
        /// <param name="Key"></param>
        /// <param name="IV"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int ChangeFileSettings(byte FileNumber, byte ComSettings, ushort AccessRights, bool UseDecipher, byte[] Key, byte[] IV)
        {
            MifareDesfireFileSettings FS = new MifareDesfireFileSettings();
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    // Reads the current settings first, because the command sends the old access
                    // rights next to the new ones. If this read fails, its code is returned and
                    // nothing else is sent.
                    Err = this.GetFileSettings(FileNumber, out FS);
                    if (Err == 0)
                    {
                        // Field order is the file number, the new comm settings, the old access
                        // rights and the new access rights, each 16-bit value little-endian. For
                        // example, 0x1234 is sent as 3412.
                        byte[] bSend = StringUtils.StringToByteArray("0F1A00" + FileNumber.ToString("X02")
                                                                + ComSettings.ToString("X02")
                                                                + this.ChangeStringNumberEndianness(FS.AccesRights.ToString("X04"))
                                                                + this.ChangeStringNumberEndianness(AccessRights.ToString("X04"))
                                                                + "\r");

                        this.FlushBuffer();

                        string sRet;
                        int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                        if (iRet == 0)
                        {
                            try
                            {
                                this.IntGetFncSuccess(out sRet);
                                if (sRet == "0001")
                                {
                                    Err = (int)ErrorCodes.NO_ERROR;
                                }
                                else
                                {
                                    Err = -160;
                                }
                            }
                            catch
                            {
                                Err = (int)ErrorCodes.PROCEDURE_ERROR;
                            }
                        }
                    }
                }
                catch
                {
                    // An exception here returns -2 rather than PROCEDURE_ERROR, which sets this
                    // method apart from the others.
                    Err = -2;
                }
            }
            return Err;
        }



        /// <summary>
        /// Anlegen einer neuen StdFile (standard 128 Byte Datenfile) in der aktuellen Applikation
        /// </summary>
        /// <param name="FileNumber"></param>
        /// <param name="ComSettings"></param>
        /// <param name="AccessRights"></param>
        /// <param name="FileSize"></param>
        /// <param name="IsoFileID"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int CreateStdFile(byte FileNumber, byte ComSettings, ushort AccessRights, uint FileSize, byte[] IsoFileID = null)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    // The 00 after the file number is the standard data file type. Access rights
                    // follow as 16-bit and the size as 32-bit little-endian hex, so 128 bytes is
                    // sent as 80000000. A fixed run of 24 zero characters closes the frame.
                    byte[] bSend = StringUtils.StringToByteArray("0F1000" + FileNumber.ToString("X02") + "00"
                                                            + ComSettings.ToString("X02")
                                                            + this.ChangeStringNumberEndianness(AccessRights.ToString("X04"))
                                                            + this.ChangeStringNumberEndianness(FileSize.ToString("X08"))
                                                            + "000000000000000000000000\r");

                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    if (iRet == 0)
                    {
                        try
                        {
                            this.IntGetFncSuccess(out sRet);
                            if (sRet == "0001")
                            {
                                Err = (int)ErrorCodes.NO_ERROR;
                            }
                            else
                            {
                                Err = -160;
                            }
                        }
                        catch
                        {
                            Err = (int)ErrorCodes.PROCEDURE_ERROR;
                        }
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Anlegen einer Backup-Datafile (128Byte Daten mit Backup) in der aktuellen Applikation
        /// </summary>
        /// <param name="FileNumber"></param>
        /// <param name="ComSettings"></param>
        /// <param name="AccessRights"></param>
        /// <param name="FileSize"></param>
        /// <param name="IsoFileID"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int CreateBackupFile(byte FileNumber, byte ComSettings, ushort AccessRights, uint FileSize, byte[] IsoFileID = null)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    // Same frame as in CreateStdFile except for file type 01, the value of
                    // DESF_FILETYPE_BACKUPDATAFILE.
                    byte[] bSend = StringUtils.StringToByteArray("0F1000" + FileNumber.ToString("X02") + "01"
                                                            + ComSettings.ToString("X02")
                                                            + this.ChangeStringNumberEndianness(AccessRights.ToString("X04"))
                                                            + this.ChangeStringNumberEndianness(FileSize.ToString("X08"))
                                                            + "000000000000000000000000\r");

                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    if (iRet == 0)
                    {
                        try
                        {
                            this.IntGetFncSuccess(out sRet);
                            if (sRet == "0001")
                            {
                                Err = (int)ErrorCodes.NO_ERROR;
                            }
                            else
                            {
                                Err = -160;
                            }
                        }
                        catch
                        {
                            Err = (int)ErrorCodes.PROCEDURE_ERROR;
                        }
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Anlegen einer zyklischen Datafile (Max. 31 Records in einer File mit 385 Bytes Daten in jedem Record) in der aktuellen Applikation
        /// </summary>
        /// <param name="FileNumber"></param>
        /// <param name="ComSettings"></param>
        /// <param name="AccessRights"></param>
        /// <param name="RecordSize"></param>
        /// <param name="MaxRecordsNbr"></param>
        /// <param name="IsoFileID"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int CreateCyclicRecordFile(byte FileNumber, byte ComSettings, ushort AccessRights, uint RecordSize, uint MaxRecordsNbr, byte[] IsoFileID = null)
        {
            // Returns PROCEDURE_ERROR whatever the arguments, without sending any command.
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;

            return Err;
        }


        /// <summary>
        /// Löschen einer Datafile in der aktuellen Applikation
        /// </summary>
        /// <param name="FileNumber"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int DeleteFile(byte FileNumber)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    // Only the file number is sent. The result follows the same 0001 status rule
                    // as the other commands without a payload.
                    byte[] bSend = StringUtils.StringToByteArray("0F1300" + FileNumber.ToString("X02") + "\r");

                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    if (iRet == 0)
                    {
                        try
                        {
                            this.IntGetFncSuccess(out sRet);
                            if (sRet == "0001")
                            {
                                Err = (int)ErrorCodes.NO_ERROR;
                            }
                            else
                            {
                                Err = -160;
                            }
                        }
                        catch
                        {
                            Err = (int)ErrorCodes.PROCEDURE_ERROR;
                        }
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Lesen von Daten in einer ausgewählten File
        /// </summary>
        /// <param name="FileNumber"></param>
        /// <param name="Offset"></param>
        /// <param name="Length"></param>
        /// <param name="bFileData"></param>
        /// <param name="UseDecipher"></param>
        /// <param name="Key"></param>
        /// <param name="IV"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int ReadFileData(byte FileNumber, uint Offset, uint Length, out byte[] bFileData, bool UseDecipher, byte[] Key, byte[] IV)
        {
            var CommMode = DESF_COMMSET_PLAIN;
            // A deciphered read is refused at once with PROCEDURE_ERROR and a null buffer,
            // whatever the Crypto setting. Otherwise the read runs in plain mode, and Key and IV
            // are passed on unchanged.
            if (UseDecipher)
            {
                bFileData = null;
                return (int)ErrorCodes.PROCEDURE_ERROR;
            }

            return ReadFileData(FileNumber, Offset, Length, out bFileData, CommMode, Key, IV);
        }
        /// <summary>
        /// Lesen von Daten in einer ausgewählten File
        /// </summary>
        /// <param name="FileNumber"></param>
        /// <param name="Offset"></param>
        /// <param name="Length"></param>
        /// <param name="bFileData"></param>
        /// <param name="CommSettings">defined modes  DESF_COMMSET_PLAIN DESF_COMMSET_PLAIN_MACED DESF_COMMSET_FULLY_ENC</param>
        /// <param name="Key"></param>
        /// <param name="IV"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int ReadFileData(byte FileNumber, uint Offset, uint Length, out byte[] bFileData, byte CommSettings, byte[] Key, byte[] IV)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;
            // Allocated for the chunked path. The single-read path replaces it with the inner
            // method's array, which is null when that read fails.
            bFileData = new byte[Length];

            #region > 125 chars, 2 Blocks

            // Requests above 125 bytes are split into chunks of at most 125, each a separate
            // reader command. For example, 300 bytes become reads of 125 at Offset, 125 at
            // Offset+125 and 50 at Offset+250.
            if (Length > 125)
            {
                uint CCnt = 0;
                uint BlockLength = Length;
                byte[] bFileDataBlock = new byte[125];
                while (CCnt < Length)
                {
                    BlockLength = Length - CCnt;
                    if (BlockLength > 125)
                        BlockLength = 125;
                    // Each chunk reads at Offset plus the bytes already copied, so the file
                    // positions follow on without gaps.
                    Err = this.ReadFileDataIntern125Cnt(FileNumber, Offset + CCnt, BlockLength, out bFileDataBlock, CommSettings, Key, IV);
                    if (Err != (int)ErrorCodes.NO_ERROR)
                    {
                        // Stops at the first failing chunk and returns its code. bFileData then
                        // holds the chunks read so far, with zeros after them.
                        break;
                    }
                    // Copies only BlockLength bytes to position CCnt of the result. CCnt then
                    // advances by the same amount, so destination and file offset stay aligned.
                    Buffer.BlockCopy(bFileDataBlock, 0, bFileData, (int)CCnt, (int)BlockLength);
                    CCnt += BlockLength;
                }
            }
            #endregion
            else
            {
                Err = ReadFileDataIntern125Cnt(FileNumber, Offset, Length, out bFileData, CommSettings, Key, IV);
            }
            return Err;
        }


        /// <summary>
        /// Lesen von Daten in einer ausgewählten File
        /// </summary>
        /// <param name="FileNumber"></param>
        /// <param name="Offset"></param>
        /// <param name="Length"></param>
        /// <param name="bFileData"></param>
        /// <param name="CommSettings"></param>
        /// <param name="Key"></param>
        /// <param name="IV"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        protected int ReadFileDataIntern125Cnt(byte FileNumber, uint Offset, uint Length, out byte[] bFileData, byte CommSettings, byte[] Key, byte[] IV)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;
            bFileData = null;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    // Field order is the file number, the offset as 16-bit little-endian, the
                    // length as two hex digits and the comm settings. For example, offset 0x0102
                    // goes out as 0201 and length 125 as 7D.
                    byte[] bSend = StringUtils.StringToByteArray("0F0800" + FileNumber.ToString("X02")
                                                            + this.ChangeStringNumberEndianness(Offset.ToString("X04"))
                                                            + Length.ToString("X02") + CommSettings.ToString("X02") + "\r");

                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    int iLen = 0;
                    if (iRet == 0)
                    {
                        iLen = this.IntGetFncSuccess(out sRet);
                        // Only a positive status is followed by a payload. Otherwise -160 is
                        // returned and bFileData stays null.
                        if (iLen > 0)
                        {
                            iRet = this.ReceiveData(2);
                            if (iRet == 0)
                            {
                                string strReadedData = StringUtils.ConvertDataToString(bRetData, 2);
                                // The reader first reports how many bytes it returns, as two hex
                                // characters. Twice that number of hex characters is then read.
                                int iNoBytesRead = Convert.ToInt32(strReadedData, 16);
                                int iNoBytesRead2 = 2 * iNoBytesRead;
                                iRet = this.ReceiveData(iNoBytesRead2);
                                if (iRet == 0)
                                {
                                    string strReaderData = StringUtils.ConvertDataToString(bRetData, bRetData.Length);
                                    // The hex text is turned back into bytes, two characters for
                                    // each byte.
                                    bFileData = StringUtils.HexStringToByte(strReaderData);
                                    Err = (int)ErrorCodes.NO_ERROR;
                                }
                            }
                        }
                        else
                        {
                            Err = -160;
                        }
                    }
                    else
                    {
                        sRet = "000";
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Schreiben von Daten in einer ausgewählten File
        /// </summary>
        /// <param name="FileNumber"></param>
        /// <param name="Offset"></param>
        /// <param name="Length"></param>
        /// <param name="bFileData"></param>
        /// <param name="UseDecipher"></param>
        /// <param name="Key"></param>
        /// <param name="IV"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int WriteFileData(byte FileNumber, uint Offset, uint Length, byte[] bFileData, bool UseDecipher, byte[] Key, byte[] IV)
        {
            var CommMode = DESF_COMMSET_PLAIN;
            // Full encryption is chosen only when deciphering is requested and Crypto is an
            // AES_DesfireNative. Any other combination writes in plain mode, and Key and IV are
            // passed on unchanged.
            if (UseDecipher)
            {
                if (this.Crypto is AES_DesfireNative)
                    CommMode = DESF_COMMSET_FULLY_ENC;
            }
            return WriteFileData(FileNumber, Offset, Length, bFileData, CommMode, Key, IV);
        }
        /// <summary>
        /// Schreiben von Daten in einer ausgewählten File
        /// </summary>
        /// <param name="FileNumber"></param>
        /// <param name="Offset"></param>
        /// <param name="Length"></param>
        /// <param name="bFileData"></param>
        /// <param name="CommSettings">defined modes  DESF_COMMSET_PLAIN DESF_COMMSET_PLAIN_MACED DESF_COMMSET_FULLY_ENC</param>
        /// <param name="Key"></param>
        /// <param name="IV"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int WriteFileData(byte FileNumber, uint Offset, uint Length, byte[] bFileData, byte CommSettings, byte[] Key, byte[] IV)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;

            #region > 125 chars, 2 Blocks

            // Writes above 125 bytes go out as consecutive chunks of at most 125. Each chunk is
            // written at Offset plus the bytes already written, so 300 bytes become 125, 125 and
            // 50.
            if (Length > 125)
            {
                uint CCnt = 0;
                uint BlockLength = Length;
                byte[] bFileDataBlock = new byte[125];
                while (CCnt < Length)
                {
                    BlockLength = Length - CCnt;
                    if (BlockLength > 125)
                        BlockLength = 125;

                    // Each chunk is copied to the start of the reused 125-byte buffer. Only its
                    // first BlockLength bytes are hex-encoded, so bytes left from a longer earlier
                    // chunk are never sent.
                    Buffer.BlockCopy(bFileData, (int)CCnt, bFileDataBlock, 0, (int)BlockLength);

                    Err = WriteFileDataIntern125Cnt(FileNumber, Offset + CCnt, BlockLength, bFileDataBlock, CommSettings, Key, IV);
                    if (Err != (int)ErrorCodes.NO_ERROR)
                    {
                        // Chunks written before the failing one stay on the card, and the failing
                        // code is returned.
                        break;
                    }
                    CCnt += BlockLength;
                }
            }
            #endregion
            else
            {
                // A write of 125 bytes or fewer passes the caller's array straight to a single
                // command.
                Err = WriteFileDataIntern125Cnt(FileNumber, Offset, Length, bFileData, CommSettings, Key, IV);
            }


            return Err;
        }

        /// <summary>
        /// Schreiben von Daten in einer ausgewählten File
        /// </summary>
        /// <param name="FileNumber"></param>
        /// <param name="Offset"></param>
        /// <param name="Length"></param>
        /// <param name="bFileData"></param>
        /// <param name="CommSettings"></param>
        /// <param name="Key"></param>
        /// <param name="IV"></param>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        protected int WriteFileDataIntern125Cnt(byte FileNumber, uint Offset, uint Length, byte[] bFileData, byte CommSettings, byte[] Key, byte[] IV)
        {
            int Err = (int)ErrorCodes.PROCEDURE_ERROR;

            if (this.IsCommOpen() == true)
            {
                try
                {
                    // Field order is the file number, the 16-bit little-endian offset, the
                    // two-hex-digit length, the data bytes as hex and then the comm settings.
                    byte[] bSend = StringUtils.StringToByteArray("0F0900" + FileNumber.ToString("X02")
                                                            + this.ChangeStringNumberEndianness(Offset.ToString("X04"))
                                                            + Length.ToString("X02")
                                                            + StringUtils.ConvertDataToHexStringWo0x(bFileData, (int)Length)
                                                            + CommSettings.ToString("X02") + "\r");

                    this.FlushBuffer();

                    string sRet;
                    int iRet = this.DataToSend(bSend, bSend.Length, 4, STD_TIMEOUT);
                    int iLen = 0;
                    if (iRet == 0)
                    {
                        iLen = this.IntGetFncSuccess(out sRet);
                        // Unlike the exact 0001 comparison used by most commands, any positive
                        // status counts as success here.
                        if (iLen > 0)
                        {
                            Err = (int)ErrorCodes.NO_ERROR;
                        }
                        else
                        {
                            Err = -160;
                        }
                    }
                    else
                    {
                        sRet = "000";
                    }
                }
                catch
                {
                    Err = (int)ErrorCodes.PROCEDURE_ERROR;
                }
            }
            return Err;
        }

        /// <summary>
        /// Methode gibt die Klartextbedeutung des aufgetretenen Fehlers zurück
        /// </summary>
        /// <param name="ErrorNumber"></param>
        /// <returns>gibt den Fehlertext des aufgetretenen Fehler zurück</returns>
        public string GetErrorMessage(byte ErrorNumber)
        {
            string txt = "";

            // Maps a DESFire status byte to its text. Any value not listed gives the default
            // message. 0x00 and 0xAF are listed even though their texts describe success and a
            // pending frame.
            switch (ErrorNumber)
            {
                case 0x00:
                    txt = "OPERATION_OK: Successful operation";
                    break;
                case 0x0C:
                    txt = "NO_CHANGES  No  changes  done  to  backup  files,  CommitTransaction  / AbortTransaction not necessary";
                    break;
                case 0x0E:
                    txt = "OUT_OF_EEPROM_ERROR  Insufficient NV-Memory to complete command";
                    break;
                case 0x1C:
                    txt = "ILLEGAL_COMMAND_CODE  Command code not supported";
                    break;
                case 0x1E:
                    txt = "INTEGRITY_ERROR  CRC or MAC does not match data Padding bytes not valid";
                    break;
                case 0x40:
                    txt = "NO_SUCH_KEY  Invalid key number specified";
                    break;
                case 0x7E:
                    txt = "LENGTH_ERROR  Length of command string invalid";
                    break;
                case 0x9D:
                    txt = "PERMISSION_DENIED  Current configuration / status does not allow the requested command";
                    break;
                case 0x9E:
                    txt = "PARAMETER_ERROR  Value of the parameter(s) invalid";
                    break;
                case 0xA0:
                    txt = "APPLICATION_NOT_FOUND  Requested AID not present on PICC";
                    break;
                case 0xA1:
                    txt = "APPL_INTEGRITY_ERROR  Unrecoverable  error  within  application,  application  will  be disabled *";
                    break;
                case 0xAE:
                    txt = "AUTHENTICATION_ERROR  Current authentication status does not allow the requested command";
                    break;
                case 0xAF:
                    txt = "ADDITIONAL_FRAME  Additional data frame is expected to be sent";
                    break;
                case 0xBE:
                    txt = "BOUNDARY_ERROR  Attempt to read/write data from/to beyond the file's/record's limits. Attempt to exceed the limits of a value file";
                    break;
                case 0xC1:
                    txt = "PICC_INTEGRITY_ERROR  Unrecoverable error within PICC, PICC will be disabled *";
                    break;
                case 0xCA:
                    txt = "COMMAND_ABORTED  Previous Command was not fullycompleted Not all Frames were requested or provided by the PCD";
                    break;
                case 0xCD:
                    txt = "PICC_DISABLED_ERROR  PICC was disabled by an unrecoverable error *";
                    break;
                case 0xCE:
                    txt = "COUNT_ERROR  Number  of  Applications  limited  to  28,  no  additional CreateApplication possible";
                    break;
                case 0xDE:
                    txt = "DUPLICATE_ERROR  Creation  of  file/application  failed  because  file/application with same number already exists";
                    break;
                case 0xEE:
                    txt = "EEPROM_ERROR  Could  not  complete  NV-write  operation  due  to  loss  of power, internal backup/rollback mechanism activated*";
                    break;
                case 0xF0:
                    txt = "FILE_NOT_FOUND  Specified file number does not exist";
                    break;
                case 0xF1:
                    txt = "FILE_INTEGRITY_ERROR  Unrecoverable error within file, file will be disabled *";
                    break;

                default:
                    txt = "Unkwon error!";
                    break;
            }

            return txt;
        }

        /// <summary>
        /// Durch die Methode wird der vorher angelegte Backup-Status commited
        /// </summary>
        /// <returns>0 wenn fehlerfrei ausgeführt oder einen Fehler falls ein Fehler aufgetreten ist</returns>
        public int CommitTransaction()
        {
            // Returns PROCEDURE_ERROR without sending any command to the reader.
            int iRetCode = (int)ErrorCodes.PROCEDURE_ERROR;

            return iRetCode;
        }

        /// <summary>
        /// Reverses the order of two-character hex pairs, so 12345678 becomes 78563412. An
        /// odd-length string throws when the loop reaches its last pair, and so does null; in both
        /// cases the catch returns an empty string.
        /// </summary>
        private string ChangeStringNumberEndianness(string Data)
        {
            string DataRet = "";
            try
            {
                for (var i = 0; i < Data.Length; i += 2)
                {
                    DataRet = Data.Substring(i, 2) + DataRet;
                }
            }
            catch
            {
                DataRet = "";
            }
            return DataRet;
        }

        #endregion

        public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            // Ignores the data passed in and reports NO_ERROR, so nothing is stored.
            return (int)ErrorCodes.NO_ERROR;
        }

        /// <summary>
        /// Ließt die Kartennummer (ISO..) der gerade im Reader eingeloggten Karte aus
        /// Wird benötigt bei Umstellungen von Produkten auf andere Typen
        /// </summary>
        /// <returns>0 falls erfolgreich sonst einen Errorcode</returns>
        public override int ReadChipCardNumber()
        {
            int iRetCode = (int)_Types.ErrorCodes.NO_ERROR;
            try
            {
                // Card detection fills _CardNrId. A false result maps to NO_CARD, and the numeric
                // value of NO_CARD is returned as the error code.
                if (this.GetCardInReader() == false)
                {
                    this._ErrorState = ChipcardErrors.NO_CARD;
                    iRetCode = (int)this._ErrorState;
                }
                // Reached with NO_ERROR only after a card was read, and it clears any earlier
                // error state.
                if (iRetCode == (int)_Types.ErrorCodes.NO_ERROR)
                {
                    this._ErrorState = ChipcardErrors.NO_ERROR;
                }
            }
            catch (Exception )
            {
                // On an exception the stored card number is cleared, so no UID from an earlier
                // card stays behind together with READ_ERROR.
                this._CardNrId = string.Empty;
                this._ErrorState = ChipcardErrors.READ_ERROR;
                iRetCode = (int)this._ErrorState;
            }
            return iRetCode;
        }
    }
}
