/*
 * Drives a MIFARE DESFire EV1 card through a PC/SC reader. It builds native DESFire commands as
 * APDUs with class byte 0x90 and the DESFire command code as instruction, then reads back 0x91xx
 * status words. Open binds the inherited card object to a reader. AuthenticateDesFire then runs
 * the three-pass challenge with a key and hands back a session key, which ChangeKey and
 * ChangeKeySettings take as an argument. The Crypto property chooses between the AES and DES byte
 * layouts of those calls and of the enciphered reads and writes. The card commands return 0 on
 * success and otherwise a nonzero code, mostly the negated status word, and they continue
 * multi-frame exchanges with 0xAF while the card answers 0x91AF.
 */
using System;
using System.Collections.Generic;

using Core.Smartcard;
using System.IO;
using VELSATO.Crypto;
using System.Security.Cryptography;

namespace VELSATO.RFID
{
	/// <summary>
	/// Adds DESFire commands on top of the PC/SC base reader, from which the card object, error
	/// state and reader-started flag used below come. Crypto must be set to one of the two native
	/// crypto types before authenticating or changing keys, because those methods call it or choose
	/// their command code by its type.
	/// </summary>
	public class MifareDesfireEV1PCSCReader : BasicPCSCReader, I_MifareDesfire
	{
		/// <summary>
		/// AID of the card-level application, in the six-hex-digit, most-significant-first form
		/// that SelectApplication, CreateApplication and DeleteApplication accept.
		/// </summary>
		public const string C_MASTERAPPLICATIONID  = "000000";

        /// <summary>
        /// Reader configuration; Open reads only its ReaderName, and only when it is called with an
        /// empty port name.
        /// </summary>
        private MifareDesfireEV1ChipReaderData _Settings = null;

        public MifareDesfireEV1ChipReaderData Settings
        {
            get { return _Settings; }
            set { _Settings = value; }
        }

        /// <summary>
        /// Cipher object for the current key type; GetAuthMethod builds the matching one from the
        /// second key-settings byte. An AES_DesfireNative switches the methods to 16-byte blocks,
        /// CRC32 checksums and the AES authentication opcode, and most methods treat any other
        /// object as the DES family.
        /// </summary>
        private IDesfireNativeCrypto _Crypto = null;
        public IDesfireNativeCrypto Crypto
        {
            get { return _Crypto; }
            set { _Crypto = value; }
        }

        /// <summary>
        /// Crypto starts null; a caller assigns it, for example from GetAuthMethod, before
        /// authenticating.
        /// </summary>
        public MifareDesfireEV1PCSCReader() : base()
        {
            _Crypto = null;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~MifareDesfireEV1PCSCReader()
        {
        }

        #region Public Methods
        /// <summary>
        /// Opens the reader at most once: when it is already started, Open returns 0 and does
        /// nothing. The port name is matched as a substring of the listed reader names, with the
        /// first listed reader as fallback. Returns 0, -1 when no card object exists, or -2 when
        /// anything throws.
        /// </summary>
        public override int Open(string strPortName)
        {
            int iReturn = 0;
            try
            {
                if (!_ReaderStarted)
                {
                    // An empty argument falls back to the configured reader name; a non-empty
                    // argument always wins over Settings. If both are empty, Contains("") below is
                    // true for every reader, so the first listed reader is picked.
                    if (strPortName == "" && _Settings != null
                        && _Settings.ReaderName != "")
                    {
                        strPortName = _Settings.ReaderName;
                    }

                    string[] readerNames = iCard.ListReaders();
                    string readerName = "";
                    if (readerNames != null && readerNames.Length > 0)
                    {
                        readerName = readerNames[0];
                    }
                    // readerNames is iterated even when null. A null list from ListReaders would throw here
                    // and be reported as -2 through the catch.
                    foreach (string reader in readerNames)
                    {
                        // The first match wins. With port name "USB" and readers "A Contactless 0"
                        // and "B USB 1", the second is chosen; with no match the first listed
                        // reader stays selected.
                        if (reader.Contains(strPortName))
                        {
                            readerName = reader;
                            break;
                        }
                    }

                    if (iCard != null)
                    {
                        // Starts card events on the chosen reader; the flag set next makes later
                        // calls to Open return at once.
                        iCard.StartCardEvents(readerName);
                        _ReaderStarted = true;
                    }
                    else
                    {
                        iReturn = -1;
                        _ErrorState = ChipcardErrors.READER_NOT_OPEN;
                    }
                }    //end: if(!_ReaderStarted)
            }
            catch
            {
                _ErrorState = ChipcardErrors.CANT_STARTUP;
                iReturn = -2;
            }

            return iReturn;
        }

		#region Standard Commands:
        /// <summary>
        /// Reads the three version frames: opcode 0x60 returns the hardware frame, and each
        /// following 0xAF returns the next frame. Returns -1 if the hardware frame is not 7 bytes,
        /// -2 if the software frame is not 7 bytes or the size code is unknown, and -3 if the last
        /// frame is shorter than 14 bytes. Outputs filled before the failing frame keep their
        /// values, and the rest stay empty or zero.
        /// </summary>
        public int GetVersionInfo(out ushort MemSizeB,
                                  out string HW_Version,
                                  out string SW_Version,
                                  out string UID,
                                  out string BatchNr,
                                  out string ProdWWYY)
        {
            int iReturn = 0;
            MemSizeB = 0;
            HW_Version = "";
            SW_Version = "";
            UID = "";
            BatchNr = "";
            ProdWWYY = "";

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD = new APDUCommand(0x90, 0x60, 0, 0,
                                                       null, 0);
                APDUResponse APDU_RSP = iCard.Transmit(APDU_CMD);
                byte[] bVersionInfo = APDU_RSP.Data;
                if (bVersionInfo.Length == 7)
                {
                    // Bytes 3 and 4 form a major.minor string, so values 1 and 0 give "1.0"; the
                    // uint casts make each byte print as a decimal number.
                    HW_Version = ((uint)bVersionInfo[3]).ToString() + "." +
                                 ((uint)bVersionInfo[4]).ToString();

                    // 0xAF asks the card for the next frame of the same command, so these requests
                    // must follow in this order: each call returns the frame after the previous
                    // one.
                    APDU_CMD = new APDUCommand(0x90, 0xAF, 0, 0,
                                               null, 0);
                    APDU_RSP = iCard.Transmit(APDU_CMD);
                    byte[] bSWVersionInfo = APDU_RSP.Data;
                    if (bSWVersionInfo.Length == 7)
                    {
                        SW_Version = ((uint)bSWVersionInfo[3]).ToString() + "." +
                                     ((uint)bSWVersionInfo[4]).ToString();

                        APDU_CMD = new APDUCommand(0x90, 0xAF, 0, 0,
                                           null, 0);
                        APDU_RSP = iCard.Transmit(APDU_CMD);
                        byte[] bSerialInfo = APDU_RSP.Data;
                        if (bSerialInfo != null && bSerialInfo.Length >= 14)
                        {
                            // The size code at byte 5 is used only when the hardware and software
                            // frames report the same value; when they differ, MemSizeB stays 0 and
                            // the return value stays 0.
                            if (bVersionInfo[5] == bSWVersionInfo[5])
                            {
                                // Maps the size code to bytes: 0x14 to 1024, 0x16 to 2048, 0x18 to
                                // 4096 and 0x1A to 8192. Any other code gives 0 and -2, but UID,
                                // batch and date are still filled in below.
                                switch (bVersionInfo[5])
                                {
                                    case 0x14:
                                        MemSizeB = 1024;
                                        break;
                                    case 0x16:
                                        MemSizeB = 2048;
                                        break;
                                    case 0x18:
                                        MemSizeB = 4096;
                                        break;
                                    case 0x1A:
                                        MemSizeB = 8192;
                                        break;
                                    default:
                                        MemSizeB = 0;
                                        iReturn = -2;
                                        break;
                                }
                            }

                            // The UID string is built from the serial frame with a count of 7.
                            // Bytes 7 to 11 follow as the batch number, and bytes 12 and 13 as the
                            // production week and year.
                            UID = StringUtils.ConvertDataToHexStringWo0x(bSerialInfo, 7);
                            BatchNr = "";
                            for (int i = 7; i < 12; i++)
                            {
                                // Each batch byte becomes two uppercase hex digits, so the five
                                // bytes give ten characters.
                                BatchNr = BatchNr + bSerialInfo[i].ToString("X02");
                            }
                            // Week and year each print as a decimal number padded to at least two
                            // digits, joined by "/".
                            ProdWWYY = bSerialInfo[12].ToString("D02") + "/" + 
                                       bSerialInfo[13].ToString("D02");
                        }
                        else
                        {
                            iReturn = -3;
                        }
                    }
                    else
                    {
                        iReturn = -2;
                    }
                }
                else
                {
                    iReturn = -1;
                }
            }

            return iReturn;
        }

		/// <summary>
		/// Lists application IDs with opcode 0x6A. The card sends three bytes per AID, least
		/// significant first, and a 0x91AF status means more IDs follow; one 0xAF continuation
		/// frame is then fetched and appended. Returns 0 with the array, -2 when the first frame
		/// has no data, or a negated status word, with AppIDs null on failure.
		/// </summary>
		public int GetApplicationIDs(out string[] AppIDs)
		{
			int iReturn = 0;
            AppIDs = null;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD = new APDUCommand(0x90, 0x6A, 0, 0,
                                                       null, 0);
                APDUResponse APDU_RSP = iCard.Transmit(APDU_CMD);
                if (APDU_RSP != null)
                {
                    // 0x9100 is plain success, and 0x91AF means the card has another frame
                    // waiting, so both count as a usable first frame.
                    if ((APDU_RSP.SW == 0x9100) || (APDU_RSP.SW == 0x91AF))
                    {
                        byte[] bAdditionalAppIDs = null;
                        byte[] bAppIDs = APDU_RSP.Data;
                        if (APDU_RSP.SW2 == 0xAF)
                        {
                            APDU_CMD = new APDUCommand(0x90, 0xAF, 0, 0,
                                                       null, 0);
                            APDU_RSP = iCard.Transmit(APDU_CMD);
                            if (APDU_RSP != null)
                            {
                                if ((APDU_RSP.SW == 0x9100) || (APDU_RSP.SW == 0x91AF))
                                {
                                    bAdditionalAppIDs = APDU_RSP.Data;
                                }
                                else
                                {
                                    iReturn = (-1) * APDU_RSP.SW;
                                }
                            }
                            else
                            {
                                iReturn = StatusError(APDU_RSP);
                            }
                        }

                        if (bAppIDs != null && bAppIDs.Length > 0)
                        {
                            int iNumberOfApps = 0;
                            // Integer division counts only complete three-byte IDs: 9 bytes give 3
                            // AIDs, and 9 bytes plus 6 continuation bytes give 5.
                            iNumberOfApps = (bAppIDs.Length) / 3;
                            if (bAdditionalAppIDs != null)
                            {
                                iNumberOfApps = iNumberOfApps +
                                               (bAdditionalAppIDs.Length) / 3;
                            }

                            AppIDs = new string[iNumberOfApps];
                            int iDataLength = bAppIDs.Length;
                            if (bAdditionalAppIDs != null)
                            {
                                iDataLength = iDataLength + bAdditionalAppIDs.Length;
                            }
                            // Both frames are joined before conversion, so each AID's digits are
                            // read from one contiguous hex string.
                            byte[] ApplicationIDs = new byte[iDataLength];
                            System.Buffer.BlockCopy(bAppIDs, 0, ApplicationIDs, 0,
                                                    bAppIDs.Length);
                            if (bAdditionalAppIDs != null)
                            {
                                System.Buffer.BlockCopy(bAdditionalAppIDs, 0, ApplicationIDs, bAppIDs.Length,
                                                        bAdditionalAppIDs.Length);
                            }

                            // The Substring calls below take two characters per byte, so AID i
                            // occupies characters 6*i to 6*i+5.
                            string sAppIDs = StringUtils.ByteArrayToHexString(ApplicationIDs);
                            for (int i = 0; i < iNumberOfApps; i++)
                            {
                                string tmpAID = sAppIDs.Substring(i * 6, 6);
                                // Reverses the three byte pairs: card bytes 01 02 03 give the
                                // string "030201", most significant byte first, which is the form
                                // SelectApplication takes back.
                                AppIDs[i] = tmpAID.Substring(4, 2) +
                                            tmpAID.Substring(2, 2) +
                                            tmpAID.Substring(0, 2);
                            }
                            iReturn = 0;
                        }
                        else
                        {
                            iReturn = -2;
                            AppIDs = null;
                        }
                    }
                    else
                    {
                        iReturn = (-1) * APDU_RSP.SW;
                        AppIDs = null;
                    }
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                    AppIDs = null;
                }
            }


			return iReturn;
		}

		/// <summary>
		/// Selects an application with opcode 0x5A. The hex string is left-padded with zeros to six
		/// digits, and its bytes are reversed for the card. Returns 0 on status 0x9100, otherwise
		/// StatusError.
		/// </summary>
		public int SelectApplication(string AppID_3Byte)
		{
			int iReturn = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                // Padding lets short IDs work: "1" becomes "000001". Strings with six or more
                // digits are left as they are.
                while (AppID_3Byte.Length < 6)
                {
                    AppID_3Byte = "0" + AppID_3Byte;
                }

                APDUCommand APDU_CMD;
                APDUResponse APDU_RSP;

                byte[] AppID = new byte[3];
                // Reverses the byte order, so "A1B2C3" is sent as C3 B2 A1; only the first three
                // converted bytes are used.
                AppID[2] = StringUtils.HexStringToByte(AppID_3Byte)[0];
                AppID[1] = StringUtils.HexStringToByte(AppID_3Byte)[1];
                AppID[0] = StringUtils.HexStringToByte(AppID_3Byte)[2];

                APDU_CMD = new APDUCommand(0x90, 0x5A, 0, 0,
                                            AppID, 0);
                APDU_RSP = iCard.Transmit(APDU_CMD);

                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    iReturn = 0;
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                }

            }

			return iReturn;
		}

        /// <summary>
        /// Lists the file numbers of the selected application with opcode 0x6F. FIDs receives the
        /// response data as they arrive, and no continuation frame is requested.
        /// </summary>
        public int GetFileIDs(out byte[] FIDs)
        {
            int iReturn = 0;
            FIDs = null;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD = new APDUCommand(0x90, 0x6F, 0, 0,
                                                       null, 0);
                APDUResponse APDU_RSP = iCard.Transmit(APDU_CMD);
                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    FIDs = APDU_RSP.Data;
                    iReturn = 0;
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                    FIDs = null;
                }
            }

            return iReturn;
        }

        /// <summary>
        /// Reads key settings with opcode 0x45: the first response byte is the key-settings byte
        /// and the second is MaxNrOfKeys. On every failure both outputs are 0xFF, and -2 means the
        /// answer was not exactly two bytes.
        /// </summary>
        public int GetKeySettings(out byte KeySettings,
                                  out byte MaxNrOfKeys)
        {
            int iReturn = 0;
            KeySettings = 0xFF;
            MaxNrOfKeys = 0xFF;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD = new APDUCommand(0x90, 0x45, 0, 0,
                                                       null, 0);
                APDUResponse APDU_RSP = iCard.Transmit(APDU_CMD);
                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    byte[] bData = APDU_RSP.Data;
                    if (bData != null && bData.Length == 2)
                    {
                        KeySettings = bData[0];
                        MaxNrOfKeys = bData[1];
                        iReturn = 0;
                    }
                    else
                    {
                        iReturn = -2;
                        KeySettings = 0xFF;
                        MaxNrOfKeys = 0xFF;
                    }
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                    KeySettings = 0xFF;
                    MaxNrOfKeys = 0xFF;
                }
            }

            return iReturn;
        }

        /// <summary>
        /// Sends the same 0x45 command as the overload above but splits each response byte into
        /// nibbles. Byte 1 gives Read (high) and Write (low), and byte 0 gives RW (high) and
        /// ChangeAccessRights (low). Example: data 0x12, 0x34 give Read 3, Write 4, RW 1,
        /// ChangeAccessRights 2. All four outputs stay 0xFF on failure.
        /// </summary>
        public int GetKeySettings(out byte Read,
                                  out byte Write,
                                  out byte RW,
                                  out byte ChangeAccessRights)
        {
            int iReturn = 0;
            Read = 0xFF;
            Write = 0xFF;
            RW = 0xFF;
            ChangeAccessRights = 0xFF;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD = new APDUCommand(0x90, 0x45, 0, 0,
                                                       null, 0);
                APDUResponse APDU_RSP = iCard.Transmit(APDU_CMD);
                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    byte[] bData = APDU_RSP.Data;
                    if (bData != null && bData.Length == 2)
                    {
                        Read = (byte)((bData[1] & 0xF0) >> 4);
                        Write = (byte)(bData[1] & 0x0F);
                        RW = (byte)((bData[0] & 0xF0) >> 4);
                        ChangeAccessRights = (byte)(bData[0] & 0x0F);

                        iReturn = 0;
                    }
                    else
                    {
                        iReturn = -2;
                        Read = 0xFF;
                        Write = 0xFF;
                        RW = 0xFF;
                        ChangeAccessRights = 0xFF;
                    }
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                    Read = 0xFF;
                    Write = 0xFF;
                    RW = 0xFF;
                    ChangeAccessRights = 0xFF;
                }
            }

            return iReturn;
        }

        /// <summary>
        /// Sends the new key-settings byte followed by its ISO 14443-A CRC16, CBC-encrypted with
        /// the session key and a zero 8-byte IV. With AES, a CRC32 over 0x54 and the settings byte
        /// and a zero 16-byte IV are used instead. A prior authentication is assumed, since
        /// SessionKey is used directly.
        /// </summary>
        public int ChangeKeySettings(byte KeySetting,
                                     byte[] SessionKey)
        {
            int iReturn = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD;
                APDUResponse APDU_RSP;
                
                byte[] EncData = null;
                if (this.Crypto is AES_DesfireNative)
                {
                    // AES: CRC32 over cmd 0x54 and the settings byte, zero-padded to one block.
                    UInt32 crc32 = Crc32.Compute(new byte[] { 0x54, KeySetting });
                    // The AES frame is one 16-byte block: the settings byte, four CRC32 bytes
                    // least significant first, then zeros. A CRC of 0x11223344 lands as 44 33 22
                    // 11 in bytes 1 to 4.
                    byte[] CmdTrans = new byte[16];
                    CmdTrans[0] = KeySetting;
                    CmdTrans[1] = (byte)(crc32 & 0x000000FF);
                    CmdTrans[2] = (byte)((crc32 & 0x0000FF00) >> 8);
                    CmdTrans[3] = (byte)((crc32 & 0x00FF0000) >> 16);
                    CmdTrans[4] = (byte)((crc32 & 0xFF000000) >> 24);
                    this.Crypto.EncipherCBC(SessionKey, new byte[16], CmdTrans, out EncData);
                }
                else
                {
                    // The DES form takes the two-byte ISO 14443-A CRC over the settings byte
                    // alone, without the command code.
                    byte[] CRC16 = CRC16_ISO14443.iso14443a_crc(new byte[]{KeySetting});
                    byte[] CmdTrans = new byte[3];
                    CmdTrans[0] = KeySetting;
                    CmdTrans[1] = CRC16[0];
                    CmdTrans[2] = CRC16[1];

                    // Only the three plain bytes are passed in; no padding to the 8-byte block is
                    // added here.
                    this.Crypto.EncipherCBC(SessionKey, new byte[8], CmdTrans, out EncData);
                }
                                        
                // Only the enciphered block is sent; this command has no plain header bytes.
                APDU_CMD = new APDUCommand(0x90, 0x54, 0, 0,
                                           EncData, 0);
                APDU_RSP = iCard.Transmit(APDU_CMD);

                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    iReturn = 0;
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                }
            }

            return iReturn;
        }

        /// <summary>
        /// change Mifare DesFire key
        /// </summary>
        public int ChangeKey(byte KeyNr,
                             byte[] OldKey,
                             byte[] NewKey,
                             MifareDesfireChangeKeyMethod Method,
                             byte[] SessionKey,
                             byte KeyVersion = 0)
        {
            // Builds the key-change cryptogram, enciphers it with SessionKey, and sends KeyNr
            // followed by the cryptogram under opcode 0xC4. The same-key method carries the new
            // key with one checksum; the other method carries NewKey XOR OldKey, with one checksum
            // over the request and a second over NewKey. The AES paths and both XOR paths read 16
            // bytes from the keys. Returns 0 on status 0x9100, otherwise StatusError.
            int iReturn = 0;
            byte[] EncData = null;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD;
                APDUResponse APDU_RSP;

                byte[] CmdTrans = null;
                
                if (Method == MifareDesfireChangeKeyMethod.KeyNumberSameOrKeyChangeFree)
                {
                    if ((this.Crypto is AES_DesfireNative))
                    {
                        // In the AES same-key form, the CRC32 covers the command code, KeyNr, the
                        // 16-byte new key and KeyVersion, 19 bytes in all. Only the part from the
                        // new key on is enciphered.
                        byte[] CryptoRequest = new byte[19];
                        CryptoRequest[0] = 0xC4;
                        CryptoRequest[1] = KeyNr;
                        System.Buffer.BlockCopy(NewKey, 0, CryptoRequest, 2, 16);
                        CryptoRequest[18] = KeyVersion;
                        UInt32 crc32 = Crc32.Compute(CryptoRequest);

                        // Holds the 19-byte request, the CRC32 at 19 to 22 (least significant
                        // first) and zeros up to 34 bytes. Dropping the two leading bytes then
                        // leaves exactly two AES blocks: key, version, CRC and eleven zeros.
                        CmdTrans = new byte[34];
                        for (int i = 0; i < 34; i++)
                        {
                            CmdTrans[i] = 0x00;
                        }
                        System.Buffer.BlockCopy(CryptoRequest, 0, CmdTrans, 0, CryptoRequest.Length);
                        CmdTrans[19] = (byte)(crc32 & 0x000000FF);
                        CmdTrans[20] = (byte)((crc32 & 0x0000FF00) >> 8);
                        CmdTrans[21] = (byte)((crc32 & 0x00FF0000) >> 16);
                        CmdTrans[22] = (byte)((crc32 & 0xFF000000) >> 24);

                        byte[] EncHere = new byte[32];
                        System.Buffer.BlockCopy(CmdTrans, 2, EncHere, 0, 32);

                        // AES enciphers here with a zero 16-byte IV; the shared DES encipher step
                        // further down is skipped for AES.
                        this.Crypto.EncipherCBC(SessionKey, new byte[16], EncHere, out EncData);
                    }
                    else
                    {
                        // The DES same-key form puts the new key at the start, its CRC16 at bytes
                        // 16 and 17, and zeros up to 24 bytes, which is three DES blocks.
                        CmdTrans = new byte[24];
                        for (int i = 0; i < 24; i++)
                        {
                            CmdTrans[i] = 0x00;
                        }
                        byte[] CRC16 = CRC16_ISO14443.iso14443a_crc(NewKey);

                        System.Buffer.BlockCopy(NewKey, 0, CmdTrans, 0, NewKey.Length);
                        CmdTrans[16] = CRC16[0];
                        CmdTrans[17] = CRC16[1];                        
                    }
                }
                else // For another AID than currently selected or new key
                {
                    if ((this.Crypto is AES_DesfireNative))
                    {
                        // XOR with Old Key ...
                        byte[] Xork = new byte[16];
                        // Example: a new byte 0x5A with an old byte 0x0F gives 0x55; equal keys
                        // give an all-zero block.
                        for (int i = 0; i < 16; i++)
                        {
                            Xork[i] = (byte)(NewKey[i] ^ OldKey[i]);
                        }

                        // create the AES opcode and crc
                        byte[] CryptoRequest = new byte[19];
                        CryptoRequest[0] = 0xC4;
                        CryptoRequest[1] = KeyNr;
                        System.Buffer.BlockCopy(Xork, 0, CryptoRequest, 2, 16);
                        CryptoRequest[18] = KeyVersion;

                        // This first CRC32 covers the command code, KeyNr, the XOR key and
                        // KeyVersion; the second, computed below, covers NewKey alone.
                        UInt32 CRC32 = Crc32.Compute(CryptoRequest);
                        // create the final message
                        CmdTrans = new byte[32];
                        for (int i = 0; i < 32; i++)
                        {
                            CmdTrans[i] = 0x00;
                        }
                        // Layout of the 32-byte block pair: XOR key at 0 to 15, KeyVersion at 16,
                        // first CRC32 at 17 to 20, CRC32 of NewKey at 21 to 24, and zeros at 25 to
                        // 31. Each CRC is stored least significant byte first.
                        System.Buffer.BlockCopy(CryptoRequest, 2, CmdTrans, 0, 17);
                        CmdTrans[17] = (byte)(CRC32 & 0x000000FF);
                        CmdTrans[18] = (byte)((CRC32 & 0x0000FF00) >> 8);
                        CmdTrans[19] = (byte)((CRC32 & 0x00FF0000) >> 16);
                        CmdTrans[20] = (byte)((CRC32 & 0xFF000000) >> 24);

                        CRC32 = Crc32.Compute(NewKey);
                        CmdTrans[21] = (byte)(CRC32 & 0x000000FF);
                        CmdTrans[22] = (byte)((CRC32 & 0x0000FF00) >> 8);
                        CmdTrans[23] = (byte)((CRC32 & 0x00FF0000) >> 16);
                        CmdTrans[24] = (byte)((CRC32 & 0xFF000000) >> 24);
                                        
                        this.Crypto.EncipherCBC(SessionKey, new byte[16], CmdTrans, out EncData);
                    }
                    else
                    {
                        // The DES form lays out key(16), CRC16 of the XOR key, CRC16 of the new
                        // key and zero padding in 24 bytes. Bytes 0–15 take Xork.
                        CmdTrans = new byte[24];
                        byte[] Xork = new byte[16];
                        for (int i = 0; i < 16; i++)
                        {
                            Xork[i] = (byte)(NewKey[i] ^ OldKey[i]);
                        }
                        
                        byte[] CRC16 = CRC16_ISO14443.iso14443a_crc(Xork);
                        byte[] CRC16NewK = CRC16_ISO14443.iso14443a_crc(NewKey);

                        System.Buffer.BlockCopy(Xork, 0, CmdTrans, 0, 16);
                        CmdTrans[16] = CRC16[0];
                        CmdTrans[17] = CRC16[1];

                        CmdTrans[18] = CRC16NewK[0];
                        CmdTrans[19] = CRC16NewK[1];
                    }
                }
                // DES forms are enciphered here with a zero 8-byte IV; the AES forms already
                // produced EncData above.
                if (!(this.Crypto is AES_DesfireNative))
                {
                    this.Crypto.EncipherCBC(SessionKey, new byte[8], CmdTrans, out EncData);
                }

                // KeyNr stays in the clear in front of the cryptogram, so a 32-byte AES cryptogram
                // gives 33 data bytes.
                byte[] Cmd = new byte[EncData.Length + 1];
                Cmd[0] = KeyNr;
                System.Buffer.BlockCopy(EncData, 0, Cmd, 1, EncData.Length);

                APDU_CMD = new APDUCommand(0x90, 0xC4,
                                            0, 0,
                                            Cmd, 0);
                APDU_RSP = iCard.Transmit(APDU_CMD);
                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    iReturn = 0;
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                }
            }

            return iReturn;
        }

		/// <summary>
		/// Runs three-pass authentication. The card sends its random RndB enciphered; the reader
		/// deciphers it, rotates it left by one byte, puts its own random RndA in front, enciphers
		/// both and sends them with 0xAF. The card answers with RndA rotated, which is checked
		/// after deciphering. AES uses opcode 0xAA, 16-byte randoms and chained IVs, while TDES
		/// uses opcode 0x0A, 8-byte randoms and a zero IV. Returns 0 and a 16-byte key, -2 on bad
		/// lengths, -99 on an RndA mismatch, or a status or crypto error.
		/// </summary>
		public int AuthenticateDesFire(byte KeyNr,
			                           byte[] Key,
			                           out byte[] SessionKey)
		{            
			int iReturn = 0;
			SessionKey = null;

			byte[] RndA = new byte[8];
			byte[] RndB = null;
			byte[] RndBEnc = null;
			byte[] RndBStar = null;
			byte[] Challenge = new byte[16];
			byte[] ChallengeEnc = new byte[16];
			byte[] ResponseAuthEnc = new byte[8];
			byte[] ResponseAuth = null;
			byte[] IV = StringUtils.HexStringToByte("0000000000000000");


            // AES widens RndA and the IV to one 16-byte block and the challenge to two blocks;
            // these sizes drive every later length check.
            if (this.Crypto is AES_DesfireNative)
            {
                RndA = new byte[16];
                IV = StringUtils.HexStringToByte("00000000000000000000000000000000");
                Challenge = new byte[32];
            }

            if (iCard == null)
			{
				_ErrorState = ChipcardErrors.NO_CARD;
				iReturn = (int)_ErrorState;
			}

			if (iReturn == 0)
			{
				// Schritt 1:
				APDUCommand APDU_CMD = null;
                // Only the two native crypto types choose an opcode; with any other Crypto value
                // APDU_CMD stays null.
                if (this.Crypto is AES_DesfireNative)
                {
                    APDU_CMD = new APDUCommand(0x90, 0xAA,
                                                       0, 0,
                                                       new byte[] { KeyNr }, 0);
                }
                else if (this.Crypto is TDES_DesfireNative)
                {
                    APDU_CMD = new APDUCommand(0x90, 0x0A,
                                                       0, 0,
                                                       new byte[] { KeyNr }, 0);
                }

				APDUResponse APDU_RSP = iCard.Transmit(APDU_CMD);
                if (APDU_RSP != null && !APDU_RSP.IsError)
				{
					RndBEnc = APDU_RSP.Data;
					// The enciphered RndB must be exactly one block: 8 bytes for DES, 16 for AES.
					if (RndBEnc == null || RndBEnc.Length != RndA.Length)
					{
						iReturn = -2;
						Logg("eRndB: Invalid length received from card!", true);
					}
				}
				else
				{
					iReturn = StatusError(APDU_RSP);
                    Logg("eRndB: Error at receive from card!", true);
				}
			}

			if (iReturn == 0)
			{
				// RndB is deciphered with the all-zero IV in both modes.
				iReturn = _Crypto.DecryptData(RndBEnc, out RndB,
					                       Key, IV);
			}

			if (iReturn == 0 && (RndB == null || RndB.Length < RndA.Length))
			{
				iReturn = -2;
			}

			if (iReturn == 0)
			{
				// Schritt 2:
                RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider();
				// RndA is drawn fresh on each call, and GetNonZeroBytes leaves no zero byte in it.
				rngCsp.GetNonZeroBytes(RndA);

				RndBStar = null;
                if (this.Crypto is AES_DesfireNative)
                {
                    RndBStar = new byte[16];
                    // RndB' is RndB rotated left by one byte, so b0 b1 ... b15 becomes b1 ... b15
                    // b0, and the challenge is RndA followed by RndB'.
                    System.Buffer.BlockCopy(RndB, 1, RndBStar, 0, 15);
                    RndBStar[15] = RndB[0];
                    System.Buffer.BlockCopy(RndA, 0, Challenge, 0, 16);
                    System.Buffer.BlockCopy(RndBStar, 0, Challenge, 16, 16);
                }
                else
                {
                    RndBStar = new byte[8];
                    System.Buffer.BlockCopy(RndB, 1, RndBStar, 0, 7);
                    RndBStar[7] = RndB[0];
                    System.Buffer.BlockCopy(RndA, 0, Challenge, 0, 8);
                    System.Buffer.BlockCopy(RndBStar, 0, Challenge, 8, 8);
                }

                if (this.Crypto is AES_DesfireNative)
                {
                    // For AES, the enciphered RndB from the card serves as IV for the challenge,
                    // so the CBC chain continues across both messages.
                    System.Buffer.BlockCopy(RndBEnc, 0, IV, 0, RndBEnc.Length);
                }

                iReturn = _Crypto.EncipherCBC(Key, IV,
						                       Challenge, out ChallengeEnc);

                if (this.Crypto is AES_DesfireNative)
                {
                    // The last challenge block then becomes the IV for deciphering the card's
                    // answer: ChallengeEnc is 32 bytes, so bytes 16 to 31 are copied.
                    System.Buffer.BlockCopy(ChallengeEnc, RndBEnc.Length, IV, 0, RndBEnc.Length);
                }
            }

			if (iReturn == 0)
			{
				// Schritt 3:
				APDUCommand APDU_CMD = new APDUCommand(0x90, 0xAF, 
													   0, 0, 
													   ChallengeEnc, 0);
				APDUResponse APDU_RSP = iCard.Transmit(APDU_CMD);
                if (APDU_RSP != null && !APDU_RSP.IsError)
				{
					ResponseAuth = APDU_RSP.Data;
                    // An answer of the wrong length gives the negated status word, even when that
                    // status was 0x9100.
                    if (ResponseAuth == null || ResponseAuth.Length != RndA.Length)
                    {
                        iReturn = (-1) * APDU_RSP.SW;
                    }
				}
				else
				{
					iReturn = StatusError(APDU_RSP);
                    Logg("eRndACheck: Error at receive from card!", true);
				}
			}

			if (iReturn == 0)
			{
				// With AES the IV is now the last challenge block; with DES it is still zero.
				iReturn = _Crypto.DecryptData(ResponseAuth, out ResponseAuthEnc,
					                       Key, IV);
			}

            if (iReturn == 0 && (ResponseAuthEnc == null || ResponseAuthEnc.Length < RndA.Length))
            {
                iReturn = -2;
            }

            byte[]	testResponse = null;
            if (iReturn == 0)
            {
                // Rotating right by one byte undoes the card's rotation: in the DES case a1 ... a7
                // a0 becomes a0 a1 ... a7, which must equal RndA.
                if (this.Crypto is AES_DesfireNative)
                {
                    testResponse = new byte[16];
                    System.Buffer.BlockCopy(ResponseAuthEnc, 0, testResponse, 1, 15);
                    testResponse[0] = ResponseAuthEnc[15];
                }
                else
                {
                    testResponse = new byte[8];
                    System.Buffer.BlockCopy(ResponseAuthEnc, 0, testResponse, 1, 7);
                    testResponse[0] = ResponseAuthEnc[7];
                }
            }

			if (iReturn == 0)
			{
				bool Check = true;
				// Every byte is compared even after a mismatch; any difference clears Check and
				// leads to -99.
				for (int i = 0; i < RndA.Length; i++)
				{
					if (testResponse[i] != RndA[i])
					{
						Check = false;
					}
				}

                if (this.Crypto is AES_DesfireNative)
                {
                    if (Check)
                    {
                        // The AES session key is RndA bytes 0 to 3, RndB bytes 0 to 3, RndA bytes
                        // 12 to 15 and RndB bytes 12 to 15, in that order.
                        SessionKey = new byte[16];
                        int j = 0;

                        System.Buffer.BlockCopy(RndA, 0, SessionKey, j, 4);
                        j = j + 4;
                        System.Buffer.BlockCopy(RndB, 0, SessionKey, j, 4);
                        j = j + 4;


                        System.Buffer.BlockCopy(RndA, 12, SessionKey, j, 4);
                        j = j + 4;
                        System.Buffer.BlockCopy(RndB, 12, SessionKey, j, 4);
                        j = j + 4;
                    }
                    else
                    {
                        iReturn = -99;
                        SessionKey = null;
                    }
                }
                else
                {
                    // Equal key halves select the layout below in which the session key repeats
                    // its first eight bytes.
                    bool IsTDes = IsTDesSession(Key);


                    if (Check)
                    {
                        SessionKey = new byte[16];
                        int ii = 0;
                        int jj = 0;
                        int kk = 0;

                        for (int i = 0; i < 4; i++)
                        {
                            SessionKey[kk++] = RndA[ii++]; // A0
                        }

                        for (int i = 0; i < 4; i++)
                        {
                            SessionKey[kk++] = RndB[jj++]; // B0
                        }

                        if (IsTDes)
                        {
                            // Resetting ii and jj repeats RndA 0 to 3 and RndB 0 to 3, so both
                            // 8-byte halves of the session key match, as the halves of Key do.
                            ii = 0;
                            jj = 0;
                            
                            for (int i = 0; i < 4; i++)
                            {
                                SessionKey[kk++] = RndA[ii++]; // A0
                            }

                            for (int i = 0; i < 4; i++)
                            {
                                SessionKey[kk++] = RndB[jj++]; // B0
                            }
                        }
                        else
                        {
                            // Here ii and jj continue from 4, so the second half is RndA bytes 4
                            // to 7 followed by RndB bytes 4 to 7.
                            for (int i = 0; i < 4; i++)
                            {
                                SessionKey[kk++] = RndA[ii++]; // A0
                            }

                            for (int i = 0; i < 4; i++)
                            {
                                SessionKey[kk++] = RndB[jj++]; // B0
                            }
                        }
                    }
                    else
                    {
                        iReturn = -99;
                        SessionKey = null;
                    }                                        
                }
            }

			if ((iReturn != 0) || (SessionKey == null))
			{
				// Any failure, or a path that left SessionKey null, is logged.
				Logg("SessionKey: Error at AUTH!", true);
			}

			if (this.Crypto is AES_DesfireNative)
			{
				IV = StringUtils.HexStringToByte("00000000000000000000000000000000");
			}

			return iReturn;
        }

        private static bool IsTDesSession(byte[] Key)
        {
            // True when the first eight bytes of Key equal the next eight, so Key must hold at
            // least 16 bytes; 0102030405060708 written twice gives true.
            bool res = (Key[0] == Key[8] &&
                        Key[1] == Key[9] &&
                        Key[2] == Key[10] &&
                        Key[3] == Key[11] &&
                        Key[4] == Key[12] &&
                        Key[5] == Key[13] &&
                        Key[6] == Key[14] &&
                        Key[7] == Key[15]);
            return res;
        }

        /// <summary>
        /// Negated status word of a response, or -1 when no response was received.
        /// </summary>
        private static int StatusError(APDUResponse Rsp)
        {
            // Example: a response with SW 0x91AE yields -37294, and a missing response yields -1.
            return (Rsp != null) ? (-1) * Rsp.SW : -1;
        }

        public int CreateApplication(string AID_3Byte,
                                     byte KeySetting,
                                     byte KeySettingExt,
                                     byte[] IsoFileID = null,
                                     byte[] IsoDfName = null)
        {
            // Creates an application with opcode 0xCA. The data are the AID (least significant
            // byte first), KeySetting and KeySettingExt. When both IsoFileID and IsoDfName are
            // given, the ISO file ID follows with its two bytes swapped, then the DF name. Giving
            // only one of the two sends the short form. Returns 0 on status 0x9100, otherwise
            // StatusError.
            int iReturn = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                while (AID_3Byte.Length < 6)
                {
                    AID_3Byte = "0" + AID_3Byte;
                }

                APDUCommand APDU_CMD;
                APDUResponse APDU_RSP;

                byte[] AppID = StringUtils.HexStringToByte(AID_3Byte);
                byte[] Data = null;

                if (IsoFileID == null || IsoDfName == null)
                {
                    Data = new byte[5];
                    Data[0] = AppID[2];
                    Data[1] = AppID[1];
                    Data[2] = AppID[0];
                    Data[3] = KeySetting;
                    Data[4] = KeySettingExt;
                }
                else
                {
                    // The array is sized from both lengths, but only IsoFileID[0] and [1] are
                    // written, so a two-byte file ID fills it exactly and the DF name starts at
                    // byte 7.
                    Data = new byte[5 + IsoFileID.Length + IsoDfName.Length];
                    Data[0] = AppID[2];
                    Data[1] = AppID[1];
                    Data[2] = AppID[0];
                    Data[3] = KeySetting;
                    Data[4] = KeySettingExt;

                    // The ISO file ID goes byte 1 first: 0xE1, 0x10 is sent as 10 E1.
                    Data[5] = IsoFileID[1];
                    Data[6] = IsoFileID[0];

                    for (int i = 0; i < IsoDfName.Length; i++)
                    {
                        Data[7 + i] = IsoDfName[i];
                    }
                }

                APDU_CMD = new APDUCommand(0x90, 0xCA, 0, 0,
                                           Data, 0);
                APDU_RSP = iCard.Transmit(APDU_CMD);

                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    iReturn = 0;
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                }
            }

            return iReturn;
        }

        public int DeleteApplication(string AID_3Byte)
        {
            // Deletes an application with opcode 0xDA, sending the AID in the same reversed byte
            // order; a six-digit string gives exactly three data bytes.
            int iReturn = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                while (AID_3Byte.Length < 6)
                {
                    AID_3Byte = "0" + AID_3Byte;
                }

                APDUCommand APDU_CMD;
                APDUResponse APDU_RSP;

                byte[] AppID = StringUtils.HexStringToByte(AID_3Byte);
                byte[] Data = new byte[AppID.Length];
                Data[0] = AppID[2];
                Data[1] = AppID[1];
                Data[2] = AppID[0];

                APDU_CMD = new APDUCommand(0x90, 0xDA, 0, 0,
                                           Data, 0);
                APDU_RSP = iCard.Transmit(APDU_CMD);
                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    iReturn = 0;
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                }
            }

            return iReturn;
        }

        public int FormatPICC()
        {
            int iReturn = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                // Opcode 0xFC carries no data; the result is 0 only for status 0x9100.
                APDUCommand APDU_CMD = new APDUCommand(0x90, 0xFC, 0, 0, null, 0);

                APDUResponse APDU_RSP = iCard.Transmit(APDU_CMD);

                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    iReturn = 0;
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                }
            }

            return iReturn;
        }

        public int GetFileSettings(byte FileNumber, out MifareDesfireFileSettings FS)
        {
            // Reads a file's settings with opcode 0xF5 and decodes the first seven bytes. They
            // hold the file type, communication settings, access rights as a 16-bit little-endian
            // value, and file size as a 24-bit little-endian value. Returns -1 when fewer than
            // seven bytes arrive and -2 when no data arrive; bytes after the seventh are ignored.
            int iReturn = 0;
            FS = null;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD = new APDUCommand(0x90, 0xF5, 0, 0,
                                                       new byte[] { FileNumber },
                                                       0);
                APDUResponse APDU_RSP = iCard.Transmit(APDU_CMD);
                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    byte[] bResp = APDU_RSP.Data;
                    if (bResp != null)
                    {
                        if (bResp.Length >= 7)
                        {
                            FS = new MifareDesfireFileSettings();
                            FS.FileType = bResp[0];
                            FS.ComSettings = bResp[1];
                            FS.AccesRights = bResp[2];
                            // Example: bytes 2 and 3 equal to 0x10 and 0xE0 give access rights
                            // 0xE010.
                            FS.AccesRights = (UInt16)(FS.AccesRights | (bResp[3] << 8));
                            FS.FileSize = bResp[4];
                            // Example: bytes 4 to 6 equal to 20 01 00 give a file size of
                            // 0x000120, which is 288 bytes.
                            FS.FileSize = FS.FileSize | ((UInt32)bResp[5] << 8);
                            FS.FileSize = FS.FileSize | ((UInt32)bResp[6] << 16);
                            iReturn = 0;
                        }
                        else
                        {
                            FS = null;
                            iReturn = -1;
                        }
                    }
                    else
                    {
                        FS = null;
                        iReturn = -2;
                    }
                }
                else
                {
                    FS = null;
                    iReturn = StatusError(APDU_RSP);
                }
            }

            return iReturn;
        }

        public int ChangeFileSettings(byte FileNumber,
                                      byte ComSettings,
                                      UInt16 AccessRights,
                                      bool UseDecipher,
                                      byte[] Key,
                                      byte[] IV)
        {
            // Changes a file's communication settings and access rights with opcode 0x5F. The
            // plain form sends the file number, the settings byte and the access rights low byte
            // first. The enciphered form pads those three bytes and their CRC16 to one 8-byte
            // block and passes it through DecryptData with Key and IV, keeping the file number in
            // front. Returns 0 on status 0x9100, otherwise StatusError.
            int iReturn = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD;
                APDUResponse APDU_RSP;

                byte[] bData = new byte[3];

                // bData is sized 8 bytes, but the CRC is taken only over the 3 settings bytes.
                bData = new byte[8]; // (6 + 2)
                bData[0] = ComSettings;
                bData[1] = (byte)(AccessRights & 0x00FF);
                bData[2] = (byte)((AccessRights & 0xFF00) >> 8);

                byte[] FinalData = null;
                if (UseDecipher)
                {
                    // Nine bytes, so that after the clear file number exactly one 8-byte block
                    // remains for the cipher step.
                    FinalData = new byte[9];
                    byte[] CRC = CRC16_ISO14443.iso14443a_crc(new byte[] { bData[0], bData[1], bData[2] });
                    FinalData[0] = FileNumber;
                    FinalData[1] = bData[0];
                    FinalData[2] = bData[1];
                    FinalData[3] = bData[2];
                    // The CRC bytes follow low byte first at [4] and [5]. Bytes 6–8 pad the frame
                    // to 9 bytes, and the file number at [0] stays in the clear.
                    FinalData[4] = CRC[0];
                    FinalData[5] = CRC[1];
                    FinalData[6] = 0x00;
                    FinalData[7] = 0x00;
                    FinalData[8] = 0x00;

                    byte[] Block = new byte[8];
                    System.Buffer.BlockCopy(FinalData, 1, Block, 0, 8);
                    byte[] Decrypted = null;
                    // DecryptData is the transformation applied to the block before it is sent.
                    iReturn = this._Crypto.DecryptData(Block, out Decrypted,
                                                       Key, IV);
                    FinalData = Decrypted;
                    if (Decrypted != null)
                    {
                        FinalData = new byte[1 + Decrypted.Length];
                        FinalData[0] = FileNumber;
                        System.Buffer.BlockCopy(Decrypted, 0, FinalData, 1, Decrypted.Length);
                    }
                }
                else
                {
                    FinalData = new byte[4];
                    FinalData[0] = FileNumber;
                    FinalData[1] = bData[0];
                    FinalData[2] = bData[1];
                    FinalData[3] = bData[2];
                }

                APDU_CMD = new APDUCommand(0x90, 0x5F, 0, 0,
                                           FinalData, 0);
                APDU_RSP = iCard.Transmit(APDU_CMD);
                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    iReturn = 0;
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                }
            }

            return iReturn;
        }

        public int CreateStdFile(byte FileNumber,
            byte ComSettings,
            UInt16 AccessRights,
            UInt32 FileSize,
            byte[] IsoFileID = null)
        {
            // Creates a standard data file with opcode 0xCD. The data are the file number, the
            // optional ISO file ID with its two bytes swapped, the communication settings, the
            // access rights low byte first, and the size in three bytes low byte first. Sizes
            // above 0xFFFFFF lose their top byte. Returns 0 on status 0x9100, otherwise
            // StatusError.
            int iReturn = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD;
                APDUResponse APDU_RSP;

                int z = 0;
                byte[] Data = null;
                if (IsoFileID != null)
                {
                    Data = new byte[7 + IsoFileID.Length];
                }
                else
                {
                    Data = new byte[7];
                }
                Data[z++] = FileNumber;

                if (IsoFileID != null)
                {
                    Data[z++] = IsoFileID[1];
                    Data[z++] = IsoFileID[0];
                }

                Data[z++] = ComSettings;
                Data[z++] = (byte)(AccessRights & 0x00FF);
                Data[z++] = (byte)((AccessRights & 0xFF00) >> 8);

                // Example: FileSize 288 (0x120) gives the bytes 20 01 00.
                Data[z++] = (byte)(FileSize & 0x000000FF);
                Data[z++] = (byte)((FileSize & 0x0000FF00) >> 8);
                Data[z++] = (byte)((FileSize & 0x00FF0000) >> 16);

                APDU_CMD = new APDUCommand(0x90, 0xCD, 0, 0,
                                           Data, 0);
                APDU_RSP = iCard.Transmit(APDU_CMD);
                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    iReturn = 0;
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                }
            }

            return iReturn;
        }

        public int CreateBackupFile(byte FileNumber,
                                    byte ComSettings,
                                    UInt16 AccessRights,
                                    UInt32 FileSize,
                                    byte[] IsoFileID = null)
        {
            // Uses the same data layout as CreateStdFile, sent with opcode 0xCB.
            int iReturn = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {

                APDUCommand APDU_CMD;
                APDUResponse APDU_RSP;

                int z = 0;
                byte[] Data = null;
                if (IsoFileID != null)
                {
                    Data = new byte[7 + IsoFileID.Length];
                }
                else
                {
                    Data = new byte[7];
                }
                Data[z++] = FileNumber;

                if (IsoFileID != null)
                {
                    Data[z++] = IsoFileID[1];
                    Data[z++] = IsoFileID[0];
                }

                Data[z++] = ComSettings;
                Data[z++] = (byte)(AccessRights & 0x00FF);
                Data[z++] = (byte)((AccessRights & 0xFF00) >> 8);

                Data[z++] = (byte)(FileSize & 0x000000FF);
                Data[z++] = (byte)((FileSize & 0x0000FF00) >> 8);
                Data[z++] = (byte)((FileSize & 0x00FF0000) >> 16);

                APDU_CMD = new APDUCommand(0x90, 0xCB, 0, 0,
                                           Data, 0);
                APDU_RSP = iCard.Transmit(APDU_CMD);
                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    iReturn = 0;
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                }
            }

            return iReturn;
        }

        public int DeleteFile(byte FileNumber)
        {
            // Deletes file FileNumber in the selected application with opcode 0xDF; the file
            // number is the only data byte.
            int iReturn = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD;
                APDUResponse APDU_RSP;

                int z = 0;

                byte[] Data = new byte[1];
                Data[z++] = FileNumber;

                APDU_CMD = new APDUCommand(0x90, 0xDF, 0, 0,
                                           Data, 0);
                APDU_RSP = iCard.Transmit(APDU_CMD);
                if ((APDU_RSP != null) && (APDU_RSP.SW == 0x9100))
                {
                    iReturn = 0;
                }
                else
                {
                    iReturn = StatusError(APDU_RSP);
                }
            }

            return iReturn;
        }

        /// <summary>
        /// I_MifareDesfire's forms of the calls above (MifareDesfireEncoding wraps this reader): the key
        /// settings the TWN4 reader needs are not sent here, fully enciphered comm settings (0x03) read
        /// with UseDecipher, and a cyclic record file is not supported, as by the TWN4 DESFire reader.
        /// </summary>
        int I_MifareDesfire.ChangeKeySettings(byte KeySetting, byte KeySettingExt, byte[] SessionKey)
        {
            return ChangeKeySettings(KeySetting, SessionKey);
        }

        int I_MifareDesfire.ChangeKey(byte KeyNr, byte[] OldKey, byte[] NewKey, byte KeySetting, byte KeySettingExt, MifareDesfireChangeKeyMethod Method, byte[] SessionKey, byte KeyVersion)
        {
            return ChangeKey(KeyNr, OldKey, NewKey, Method, SessionKey, KeyVersion);
        }

        int I_MifareDesfire.ReadFileData(byte FileNumber, UInt32 Offset, UInt32 Length, out byte[] bFileData, byte CommSettings, byte[] Key, byte[] IV)
        {
            // Example: CommSettings 0x03 or 0x07 read with UseDecipher set, while 0x00 and 0x01
            // read without it.
            return ReadFileData(FileNumber, Offset, Length, out bFileData, (CommSettings & 0x03) == 0x03, Key, IV);
        }

        int I_MifareDesfire.CreateCyclicRecordFile(byte FileNumber, byte ComSettings, UInt16 AccessRights, UInt32 RecordSize, UInt32 MaxRecordsNbr, byte[] IsoFileID)
        {
            // Returns -1 for every argument set, so callers see a failure without any card
            // traffic.
            return -1;
        }

        public int ReadFileData(byte FileNumber,
                                UInt32 Offset,
                                UInt32 Length,
                                out byte[] bFileData,
                                bool UseDecipher,
                                byte[] Key,
                                byte[] IV)
        {
            // Reads Length bytes from Offset with opcode 0xBD and collects 0xAF continuation
            // frames until the card stops answering 0x91AF. Without UseDecipher, or with a DES
            // crypto object, the raw bytes are returned. With AES and UseDecipher, the data are
            // deciphered with Key and an IV computed by AESCMAC over the command bytes, then cut
            // to Length, or returned whole when Length is 0. Returns 0, a negated status word, or
            // -2 when the deciphered data are shorter than Length.
            int iReturn = 0;
            List<byte> ListFileData = new List<byte>();
            ListFileData.Clear();
            bFileData = null;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD;
                APDUResponse APDU_RSP;

                int z = 0;
                byte[] Data = null;

                Data = new byte[7];
                Data[z++] = FileNumber;

                // Offset and Length each travel as three bytes, low byte first: Offset 0x000100
                // becomes 00 01 00, and values above 0xFFFFFF lose their top byte.
                Data[z++] = (byte)(Offset & 0x000000FF);
                Data[z++] = (byte)((Offset & 0x0000FF00) >> 8);
                Data[z++] = (byte)((Offset & 0x00FF0000) >> 16);

                Data[z++] = (byte)(Length & 0x000000FF);
                Data[z++] = (byte)((Length & 0x0000FF00) >> 8);
                Data[z++] = (byte)((Length & 0x00FF0000) >> 16);

                APDU_CMD = new APDUCommand(0x90, 0xBD, 0, 0,
                                           Data, 0);
                APDU_RSP = iCard.Transmit(APDU_CMD);

                if (APDU_RSP != null)
                {
                    if ((APDU_RSP.SW == 0x9100) || (APDU_RSP.SW == 0x91AF))
                    {
                        byte[] AdditionalData = APDU_RSP.Data;
                        ListFileData.AddRange(AdditionalData);

                        // SW2 0xAF means another frame is waiting; each continuation is appended
                        // in order until a frame ends with 0x9100 or an error stops the loop.
                        while (APDU_RSP.SW2 == 0xAF)
                        {
                            //More data available!
                            APDU_CMD = new APDUCommand(0x90, 0xAF, 0, 0,
                                                       null, 0);
                            APDU_RSP = iCard.Transmit(APDU_CMD);
                            if (APDU_RSP != null)
                            {
                                if (APDU_RSP.SW == 0x9100 || APDU_RSP.SW == 0x91AF)
                                {
                                    AdditionalData = APDU_RSP.Data;
                                    ListFileData.AddRange(AdditionalData);
                                    iReturn = 0;
                                }
                                else
                                {
                                    iReturn = (-1) * APDU_RSP.SW;
                                    bFileData = null;
                                    break;
                                }
                            }
                            else
                            {
                                iReturn = StatusError(APDU_RSP);
                                break;
                            }
                        }

                        // The collected bytes are published only when the loop ended without
                        // error; otherwise bFileData stays null.
                        if (iReturn == 0)
                        {
                            bFileData = ListFileData.ToArray();
                            iReturn = 0;
                        }

                        if (UseDecipher && (this._Crypto is AES_DesfireNative))
                        {
                            // The eight bytes are command code 0xBD, file number, offset and
                            // length. They form the CMAC input, and the CMAC result, not IV,
                            // becomes the IV for deciphering the answer.
                            byte[] CMAC = new byte[8];
                            z = 0;
                            CMAC[z++] = 0xBD; //Read Command
                            CMAC[z++] = FileNumber;

                            CMAC[z++] = (byte)(Offset & 0x000000FF);
                            CMAC[z++] = (byte)((Offset & 0x0000FF00) >> 8);
                            CMAC[z++] = (byte)((Offset & 0x00FF0000) >> 16);

                            CMAC[z++] = (byte)(Length & 0x000000FF);
                            CMAC[z++] = (byte)((Length & 0x0000FF00) >> 8);
                            CMAC[z++] = (byte)((Length & 0x00FF0000) >> 16);

                            byte[] Cmac = AESCMAC(Key, CMAC, IV);

                            byte[] bDecFileData = null;
                            iReturn = _Crypto.DecryptData(bFileData, out bDecFileData,
                                                       Key, Cmac);
                            // Example: Length 20 with 32 deciphered bytes returns the first 20,
                            // while Length 0 returns all 32 deciphered bytes.
                            if (iReturn == 0 &&
                                (Length == 0x000000 || (bDecFileData != null && bDecFileData.Length >= Length)))
                            {
                                if (Length == 0x000000)
                                {
                                    bFileData = bDecFileData;
                                }
                                else
                                {
                                    bFileData = new byte[Length];
                                    System.Buffer.BlockCopy(bDecFileData, 0, bFileData, 0, (int)Length);
                                }
                            }
                            else
                            {
                                bFileData = null;
                                if (iReturn == 0)
                                {
                                    iReturn = -2;
                                }
                            }
                        }
                    }
                    else
                    {
                        bFileData = null;
                        iReturn = (-1) * APDU_RSP.SW;
                    }
                }
                else
                {
                    bFileData = null;
                    iReturn = StatusError(APDU_RSP);
                }
            }

            ListFileData.Clear();
            ListFileData = null;

            return iReturn;
        }

        private byte[] AESEncrypt(byte[] key, byte[] iv, byte[] data)
        {
            // Encrypts with AES in CBC mode and no padding, so data must be a whole number of
            // 16-byte blocks and key and iv must have valid AES sizes; the ciphertext is returned
            // after the final block is flushed.
            using (var memoryStream = new MemoryStream())
            {
                AesCryptoServiceProvider tdes = new AesCryptoServiceProvider();
                tdes.Mode = CipherMode.CBC;
                tdes.Padding = PaddingMode.None;
                
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, 
                                     tdes.CreateEncryptor(key, iv), 
                                     CryptoStreamMode.Write))
                {
                    cryptoStream.Write(data, 0, data.Length);
                    cryptoStream.FlushFinalBlock();
                    return memoryStream.ToArray();
                }
            }
        }

        private byte[] Rol(byte[] b)
        {
            // Shifts the whole array left by one bit, with index 0 as the most significant byte.
            // The bit shifted out of each byte is carried into the byte before it, and the top bit
            // of b[0] is dropped. Example: 0x01, 0x80 gives 0x03, 0x00.
            byte[] r = new byte[b.Length];
            byte carry = 0;

            for (int i = b.Length - 1; i >= 0; i--)
            {
                ushort u = (ushort)(b[i] << 1);
                r[i] = (byte)((u & 0xff) + carry);
                carry = (byte)((u & 0xff00) >> 8);
            }

            return r;
        }

        private byte[] AESCMAC(byte[] key, byte[] data, byte[] iv)
        {
            // Computes an AES CMAC. L is the encryption of a zero block; K1 is L shifted left one
            // bit and K2 is K1 shifted the same way, each XORed with 0x87 in its last byte when
            // its source's top bit was set. A non-empty message of whole blocks has its last block
            // XORed with K1 in place; any other message is padded and XORed with K2. The message
            // is CBC-encrypted with iv, and the last 16 ciphertext bytes are returned.
            byte[] l = AESEncrypt(key, new byte[16], new byte[16]);
            byte[] k1 = Rol(l);
            if ((l[0] & 0x80) == 0x80)
                k1[15] ^= 0x87;

            byte[] k2 = Rol(k1);
            if ((k1[0] & 0x80) == 0x80)
                k2[15] ^= 0x87;
            
            if (data.Length != 0 && data.Length % 16 == 0)
            {
                for (int i = 0; i < k1.Length; i++)
                {
                    data[data.Length - 16 + i] ^= k1[i];
                }
            }
            else
            {
                // Example: 8 bytes of data get 8 pad bytes, 0x80 followed by seven zeros, making
                // one 16-byte block; empty data get a full 16-byte pad.
                byte[] pad = new byte[16 - data.Length % 16];
                pad[0] = 0x80;

                byte[] tmp = new byte[data.Length + pad.Length];
                System.Buffer.BlockCopy(data, 0, tmp, 0, data.Length);
                System.Buffer.BlockCopy(pad, 0, tmp, data.Length, pad.Length);
                data = tmp;

                for (int i = 0; i < k2.Length; i++)
                {
                    data[data.Length - 16 + i] ^= k2[i];
                }
            }

            byte[] enc = AESEncrypt(key, iv, data);
            byte[] newIV = new byte[16];
            Array.Copy(enc, enc.Length - newIV.Length, newIV, 0, newIV.Length);

            return newIV;
        }

        /// <summary>
        /// Writes bFileData at Offset. Frames longer than 40 bytes are split: 0x3D then 0xAF
        /// continuations. The AES encrypted form is header + CBC(data || CRC32 over 0x3D, header
        /// and data, zero-padded to 16). The TDES form is header + CBC(data || CRC16 over data,
        /// zero-padded to 8).
        /// </summary>
        public int WriteFileData(byte FileNumber,
                                UInt32 Offset,
                                UInt32 Length,
                                byte[] bFileData,
                                bool UseDecipher,
                                byte[] Key,
                                byte[] IV)
        {
            // Length sets the header and the enciphered amount, while the plain path sends all of
            // bFileData under a header that still says Length. Returns 0 when every frame is
            // accepted, otherwise StatusError of the failing answer.
            int iReturn = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD;
                APDUResponse APDU_RSP;

                int z = 0;
                byte[] Data = null;

                if (UseDecipher)
                {
                    if ((this._Crypto is AES_DesfireNative))
                    {
                        // The CRC32 input is the 8 header bytes plus the data, so Length 20 gives
                        // 28 bytes.
                        byte[] CrcData = new byte[8 + Length];
                        z = 0;
                        CrcData[z++] = 0x3D; //3DCmd.Write.Encrypt
                        CrcData[z++] = FileNumber;

                        CrcData[z++] = (byte)(Offset & 0x000000FF);
                        CrcData[z++] = (byte)((Offset & 0x0000FF00) >> 8);
                        CrcData[z++] = (byte)((Offset & 0x00FF0000) >> 16);

                        CrcData[z++] = (byte)(Length & 0x000000FF);
                        CrcData[z++] = (byte)((Length & 0x0000FF00) >> 8);
                        CrcData[z++] = (byte)((Length & 0x00FF0000) >> 16);

                        for (uint k = 0; k < Length; k++)
                        {
                            CrcData[z++] = bFileData[k];
                        }

                        UInt32 crc32 = Crc32.Compute(CrcData);

                        // Data plus four CRC bytes, rounded up to AES blocks: Length 20 gives 24,
                        // so two blocks of 32 bytes with the last eight zero.
                        int total = (int)Length + 4; 
                        int OutLength = total / 16;
                        if ((total % 16) > 0)
                        {
                            OutLength++;
                        }

                        byte[] Data1 = new byte[OutLength * 16];
                        System.Buffer.BlockCopy(bFileData, 0, Data1, 0, (int)Length);
                        z = (int)Length;
                        Data1[z++] = (byte)(crc32 & 0x000000FF);
                        Data1[z++] = (byte)((crc32 & 0x0000FF00) >> 8);
                        Data1[z++] = (byte)((crc32 & 0x00FF0000) >> 16);
                        Data1[z++] = (byte)((crc32 & 0xFF000000) >> 24);

                        Logg("EncBase: " + Data1.Length.ToString() + " bytes", true);
                        byte[] EncData = null;
                        // Enciphered with the caller's Key and IV, unlike the DES form below,
                        // which always starts from a zero IV.
                        this.Crypto.EncipherCBC(Key, IV, Data1, out EncData);

                        Logg("EncData: " + StringUtils.ByteArrayToHexString(EncData), true);
                           

                        z = 7 + EncData.Length;
                        Data = new byte[z];

                        z = 0;
                        Data[z++] = FileNumber;

                        Data[z++] = (byte)(Offset & 0x000000FF);
                        Data[z++] = (byte)((Offset & 0x0000FF00) >> 8);
                        Data[z++] = (byte)((Offset & 0x00FF0000) >> 16);

                        Data[z++] = (byte)(Length & 0x000000FF);
                        Data[z++] = (byte)((Length & 0x0000FF00) >> 8);
                        Data[z++] = (byte)((Length & 0x00FF0000) >> 16);

                        System.Buffer.BlockCopy(EncData, 0, Data, z, EncData.Length);
                        Logg("AES-Cmd: " + StringUtils.ByteArrayToHexString(Data), true);
                    }
                    else
                    {
                        // Data plus 2 CRC bytes, rounded up to whole DES blocks.
                        byte[] Plain = new byte[Length];
                        System.Buffer.BlockCopy(bFileData, 0, Plain, 0, (int)Length);
                        // Example: Length 10 plus 2 CRC bytes is 12, rounded up to two DES blocks,
                        // 16 bytes.
                        int total = (int)Length + 2;
                        int OutLength = total / 8;
                        if ((total % 8) > 0)
                        {
                            OutLength++;
                        }
                        Data = new byte[OutLength * 8];
                        System.Buffer.BlockCopy(Plain, 0, Data, 0, Plain.Length);
                        z = (int)Length;
                        byte[] CRC = CRC16_ISO14443.iso14443a_crc(Plain);
                        Data[z++] = CRC[0];
                        Data[z++] = CRC[1];

                        byte[] Output = null;
                        // A fresh TDES_DesfireNative does the ciphering here, so this form does
                        // not use the Crypto property or the IV argument.
                        using (TDES_DesfireNative des = new TDES_DesfireNative())
                        {
                            des.EncipherCBC(Key, new byte[8], Data, out Output);
                        }

                        // Header (7 plain bytes) followed by the ciphertext.
                        Data = new byte[7 + Output.Length];
                        z = 0;
                        Data[z++] = FileNumber;

                        Data[z++] = (byte)(Offset & 0x000000FF);
                        Data[z++] = (byte)((Offset & 0x0000FF00) >> 8);
                        Data[z++] = (byte)((Offset & 0x00FF0000) >> 16);

                        Data[z++] = (byte)(Length & 0x000000FF);
                        Data[z++] = (byte)((Length & 0x0000FF00) >> 8);
                        Data[z++] = (byte)((Length & 0x00FF0000) >> 16);

                        System.Buffer.BlockCopy(Output, 0, Data, z, Output.Length);
                    }
                }
                else // normal write
                {
                    Data = new byte[7 + bFileData.Length];
                    Data[z++] = FileNumber;

                    Data[z++] = (byte)(Offset & 0x000000FF);
                    Data[z++] = (byte)((Offset & 0x0000FF00) >> 8);
                    Data[z++] = (byte)((Offset & 0x00FF0000) >> 16);

                    Data[z++] = (byte)(Length & 0x000000FF);
                    Data[z++] = (byte)((Length & 0x0000FF00) >> 8);
                    Data[z++] = (byte)((Length & 0x00FF0000) >> 16);

                    for (int k = 0; k < bFileData.Length; k++)
                    {
                        Data[z++] = bFileData[k];
                    }
                }

                // Frames carry at most 40 data bytes: 100 bytes go as 40 with 0x3D, then 40 and 20
                // with 0xAF. Each continuation is sent only while the card answers 0x91AF.
                int iBytesSent = 0;
                if (Data.Length > 40)
                {
                    byte[] bFrame = new byte[40];
                    System.Buffer.BlockCopy(Data, iBytesSent, bFrame, 0, bFrame.Length);
                    iBytesSent = iBytesSent + bFrame.Length;

                    //Initial WRITE
                    APDU_CMD = new APDUCommand(0x90, 0x3D, 0, 0,
                                               bFrame, 0);
                    APDU_RSP = iCard.Transmit(APDU_CMD);
                    if ((APDU_RSP != null) && ((APDU_RSP.SW == 0x9100) || (APDU_RSP.SW == 0x91AF)))
                    {
                        while ((APDU_RSP != null) && (APDU_RSP.SW == 0x91AF))
                        {
                            if (Data.Length - iBytesSent >= 40)
                            {
                                System.Buffer.BlockCopy(Data, iBytesSent, bFrame, 0, bFrame.Length);
                            }
                            else
                            {
                                bFrame = new byte[Data.Length - iBytesSent];
                                System.Buffer.BlockCopy(Data, iBytesSent, bFrame, 0, Data.Length - iBytesSent);
                            }
                            iBytesSent = iBytesSent + bFrame.Length;

                            //Addition DATA-Command
                            APDU_CMD = new APDUCommand(0x90, 0xAF, 0, 0,
                                                   bFrame, 0);
                            APDU_RSP = iCard.Transmit(APDU_CMD);
                            if ((APDU_RSP != null) && ((APDU_RSP.SW == 0x9100) || (APDU_RSP.SW == 0x91AF)))
                            {
                                // Stops as soon as all of Data has been sent and the last answer
                                // was accepted.
                                if (iBytesSent == Data.Length)
                                {
                                    iReturn = 0;
                                    break;
                                }
                            }
                            else
                            {
                                iReturn = StatusError(APDU_RSP);
                                break;
                            }
                        }
                    }
                    else
                    {
                        iReturn = StatusError(APDU_RSP);
                    }
                }
                else
                {
                    // Up to 40 bytes fit in one frame, and 0x91AF here also counts as success.
                    APDU_CMD = new APDUCommand(0x90, 0x3D, 0, 0,
                                           Data, 0);
                    APDU_RSP = iCard.Transmit(APDU_CMD);
                    if ((APDU_RSP != null) && 
                        ((APDU_RSP.SW == 0x9100) || (APDU_RSP.SW == 0x91AF)))
                    {
                        iReturn = 0;
                    }
                    else
                    {
                        iReturn = StatusError(APDU_RSP);
                    }
                }
            }

            return iReturn;
        }

        public string GetErrorMessage(byte ErrorNumber)
        {
            // Maps a DESFire status byte, such as the low byte of a 0x91xx status word, to text,
            // and unlisted codes get the default message. Example: 0xAE gives the authentication
            // error text.
            string sRet = "";
            switch (ErrorNumber)
            {
                case 0x00:
                    sRet = "OPERATION_OK: Successful operation";
                    break;
                case 0x0C:
                    sRet = "NO_CHANGES  No  changes  done  to  backup  files,  CommitTransaction  / AbortTransaction not necessary";
                    break;
                case 0x0E:
                    sRet = "OUT_OF_EEPROM_ERROR  Insufficient NV-Memory to complete command";
                    break;
                case 0x1C:
                    sRet = "ILLEGAL_COMMAND_CODE  Command code not supported";
                    break;
                case 0x1E:
                    sRet = "INTEGRITY_ERROR  CRC or MAC does not match data Padding bytes not valid";
                    break;
                case 0x40:
                    sRet = "NO_SUCH_KEY  Invalid key number specified";
                    break;
                case 0x7E:
                    sRet = "LENGTH_ERROR  Length of command string invalid";
                    break;
                case 0x9D:
                    sRet = "PERMISSION_DENIED  Current configuration / status does not allow the requested command";
                    break;
                case 0x9E:
                    sRet = "PARAMETER_ERROR  Value of the parameter(s) invalid";
                    break;
                case 0xA0:
                    sRet = "APPLICATION_NOT_FOUND  Requested AID not present on PICC";
                    break;
                case 0xA1:
                    sRet = "APPL_INTEGRITY_ERROR  Unrecoverable  error  within  application,  application  will  be disabled *";
                    break;
                case 0xAE:
                    sRet = "AUTHENTICATION_ERROR  Current authentication status does not allow the requested command";
                    break;
                case 0xAF:
                    sRet = "ADDITIONAL_FRAME  Additional data frame is expected to be sent";
                    break;
                case 0xBE:
                    sRet = "BOUNDARY_ERROR  Attempt to read/write data from/to beyond the file's/record's limits. Attempt to exceed the limits of a value file";
                    break;
                case 0xC1:
                    sRet = "PICC_INTEGRITY_ERROR  Unrecoverable error within PICC, PICC will be disabled *";
                    break;
                case 0xCA:
                    sRet = "COMMAND_ABORTED  Previous Command was not fullycompleted Not all Frames were requested or provided by the PCD";
                    break;
                case 0xCD:
                    sRet = "PICC_DISABLED_ERROR  PICC was disabled by an unrecoverable error *";
                    break;
                case 0xCE:
                    sRet = "COUNT_ERROR  Number  of  Applications  limited  to  28,  no  additional CreateApplication possible";
                    break;
                case 0xDE:
                    sRet = "DUPLICATE_ERROR  Creation  of  file/application  failed  because  file/application with same number already exists";
                    break;
                case 0xEE:
                    sRet = "EEPROM_ERROR  Could  not  complete  NV-write  operation  due  to  loss  of power, internal backup/rollback mechanism activated*";
                    break;
                case 0xF0:
                    sRet = "FILE_NOT_FOUND  Specified file number does not exist";
                    break;
                case 0xF1:
                    sRet = "FILE_INTEGRITY_ERROR  Unrecoverable error within file, file will be disabled *";
                    break;
                default:
                    sRet = "Unkwon error!";
                    break;
            }
            return sRet;
        }

        public static UInt32 ConvertApplicationID(string HexString3Byte)
        {
            // Parses a hex AID in written order, most significant byte first, so "A1B2C3" gives
            // 0xA1B2C3. Unlike SelectApplication it does not pad, and the string must yield at
            // least three bytes.
            byte[] AID = StringUtils.HexStringToByte(HexString3Byte);

            UInt32 OutputAppId = (uint)((AID[0] << 16) | (AID[1] << 8) | AID[2]);
            return OutputAppId;
        }

        public static IDesfireNativeCrypto GetAuthMethod(byte KeySettings2)
        {
            IDesfireNativeCrypto Output = null;

            // Chooses the cipher from bits 7 and 6 of the second key-settings byte: 0 gives
            // TDES_DesfireNative, 2 gives AES_DesfireNative, and 1 and 3 give null. Example: 0x81
            // masks to 0x80 and shifts to 2, which selects AES.
            switch ((KeySettings2 & 0xC0) >> 6)
            {
                case 0:
                    Output = new TDES_DesfireNative(); //3DES 8 Byte Block Cipher
                    break;
                case 1:
                    Output = null;
                    break;
                case 2:
                    Output = new AES_DesfireNative(); // AES 16 Byte Block Cipher
                    break;
                default:
                    Output = null;
                    break;
            }
            return Output;
        }
        #endregion //Commands

        public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            // Accepts any reader data and reports success without using it.
            return 0;
        }

        public int CommitTransaction()
        {
            // Sends opcode 0xC7 with no data. Unlike the other commands, any failure, including a
            // missing response, returns -1 instead of the negated status word.
            int iReturn = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iReturn = (int)_ErrorState;
            }

            if (iReturn == 0)
            {
                APDUCommand APDU_CMD = new APDUCommand(0x90, 0xC7,
                                                       0, 0,
                                                       null, 0);
                APDUResponse APDU_RSP = iCard.Transmit(APDU_CMD);

                if ((APDU_RSP != null) &&
                    ((APDU_RSP.SW == 0x9100) || (APDU_RSP.SW == 0x91AF)))
                {
                    iReturn = 0;
                }
                else
                {
                    iReturn = -1;
                }
            }

            return iReturn;
        }

		#endregion  //Public Methods
    }
}
