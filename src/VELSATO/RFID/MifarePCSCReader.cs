/*
 * Accesses Mifare blocks through a PC/SC reader, using the inherited iCard object and class 0xFF
 * pseudo-APDUs. SetAuthentificationData copies the key list and the named data definitions into
 * _KeyData. ReadData and WriteData look up a definition by name, choose a key type, load the
 * matching sector key into the reader and authenticate, then read or write the block. Methods
 * return 0 on success or an error code, and card failures also set _ErrorState. Open picks the
 * reader by name and starts card events on it.
 */
using System;


namespace VELSATO.RFID
{
    public class MifarePCSCReader : BasicPCSCReader
    {
        protected MifareChipReaderData _KeyData;

        public MifarePCSCReader() : base()
        {
            _KeyData = new MifareChipReaderData();
        }

        ~MifarePCSCReader()
        {
            _KeyData = null;
        }

        override public int Open(string strPortName)
        {
            int iRet = 0;

            try
            {
                // An empty port name falls back to the one stored by SetAuthentificationData.
                if ((strPortName == "") && (_KeyData.PortName != ""))
                {
                    strPortName = _KeyData.PortName;
                }

                string[] readerNames = iCard.ListReaders();
                string Reader = "";
                if (readerNames != null && readerNames.Length > 0)
                {
                    Reader = readerNames[0];
                }
                // The first reader is the default; otherwise the first reader whose name contains
                // strPortName wins, and an empty strPortName matches the first reader. A null
                // reader list makes this loop throw, which ends in CANT_STARTUP.
                foreach (string sReader in readerNames)
                {
                    if (sReader.Contains(strPortName))
                    {
                        Reader = sReader;
                        break;
                    }
                }

                if (iCard != null)
                {
                    iCard.StartCardEvents(Reader);
                }
                else
                {
                    _ErrorState = ChipcardErrors.READER_NOT_OPEN;
                }
            }
            catch
            {
                _ErrorState = ChipcardErrors.CANT_STARTUP;
            }

            // Returns 0 in every case, so callers find failures only in _ErrorState.
            return iRet;
        }

        override public int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            // Clears the existing lists and refills them with the same MifareKey and
            // MifareDataDefinition objects, so later changes to those objects show up here too. A
            // ChipReaderData of the wrong type makes the cast throw.
            MifareChipReaderData md = (MifareChipReaderData)ChipreaderData;

            _KeyData.ClearKeys();
            _KeyData.DataDef.Clear();

            _KeyData.PortName = md.PortName;

            // Die Daten so kopieren...
            // Keys
            foreach (MifareKey mk in md.Keys)
            {
                _KeyData.Keys.Add(mk);
            }

            // DataDefine
            foreach (MifareDataDefinition dd in md.DataDef)
            {
                _KeyData.DataDef.Add(dd);
            }

            return 0;
        }

        override public int AuthenticateToWrite(byte BlockNr, char KeyType, byte KeyNumber = 0)
        {
            // Loads the sector key into the reader first and authenticates only if that succeeded.
            // AuthenticateToRead does exactly the same.
            int iRet = SendAuthenticationToReader(BlockNr, KeyType, KeyNumber);
            if (iRet == 0)
            {
                iRet = Authenticate(BlockNr, KeyType, KeyNumber);
            }

            return iRet;
        }

        override public int AuthenticateToRead(byte BlockNr, char KeyType, byte KeyNumber = 0)
        {
            int iRet = SendAuthenticationToReader(BlockNr, KeyType, KeyNumber);
            if (iRet == 0)
            {
                iRet = Authenticate(BlockNr, KeyType, KeyNumber);
            }

            return iRet;
        }


        /// <summary>
        /// Read Bytes at the specified Block
        /// </summary>
        /// <param name="iBlockNr">Which block (0..3F)</param>
        /// <param name="NrOfBytes">How many bytes</param>
        /// <param name="bData"></param>
        /// <returns></returns>
        override public int Read(int iBlockNr, int NrOfBytes, ref byte[] bData)
        {
            // Sends Read Binary with the block number as P2 and NrOfBytes as the expected length.
            // Any status other than 90 00 is reported as AUTH_ERROR, and bData must already hold
            // at least NrOfBytes bytes.
            int iRet = 0;

            // The check returns NO_CARD whenever iCard is null; in every other case the transmit
            // is attempted.
            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iRet = (int)_ErrorState;
            }

            if (iRet == 0)
            {
                // E.g., APDU:
                // ReadBinary CLS=0xFF INS=0xB0 P1=0x00 P2=0x04 Lc=none Le=16
                Core.Smartcard.APDUCommand ReadCmd = new Core.Smartcard.APDUCommand(0xFF, 0xB0, 0x00, (byte)iBlockNr, null, (byte)NrOfBytes);

                Core.Smartcard.APDUResponse resp = iCard.Transmit(ReadCmd);
                if ((resp.SW1 != 0x90) || (resp.SW2 != 0x00))
                {
                    _ErrorState = ChipcardErrors.AUTH_ERROR;
                    iRet = (int)_ErrorState;
                }
                else
                {
                    // Read Data.
                    byte[] bBinData = resp.Data;

                    // Copies exactly NrOfBytes from the response; a response shorter than that
                    // makes BlockCopy throw.
                    Buffer.BlockCopy(bBinData, 0, bData, 0, NrOfBytes);
                }
            }

            return iRet;
        }

        override public int Write(int iBlockNr, int NrOfBytes, byte[] bData)
        {
            int iRet = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iRet = (int)_ErrorState;
            }

            if (iRet == 0)
            {
                // E.g., APDU:
                // WriteBinary CLS=0xFF INS=0xd6 P1=0x00 P2=0x04 Lc=0x10 Data=01010101010101010101010101010101
                Core.Smartcard.APDUCommand ReadCmd = new Core.Smartcard.APDUCommand(0xFF, 0xD6, 0x00, (byte)iBlockNr, bData, (byte)NrOfBytes);
                
                // As in Read, any status word other than 90 00 is reported as AUTH_ERROR.
                Core.Smartcard.APDUResponse resp = iCard.Transmit(ReadCmd);
                if ((resp.SW1 != 0x90) || (resp.SW2 != 0x00))
                {
                    _ErrorState = ChipcardErrors.AUTH_ERROR;
                    iRet = (int)_ErrorState;
                }
            }

            return iRet;
        }



        /// <summary>
        /// Finds the keys whose type matches KeyType and whose sector equals BlockNr / 4 (block 9
        /// lies in sector 2). It loads the first 6 key bytes into reader slot KeyNumber with Load
        /// Keys.
        /// </summary>
        private int SendAuthenticationToReader(byte BlockNr, char KeyType, byte KeyNumber)
        {
            int iRet = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iRet = (int)_ErrorState;
            }

            if (iRet == 0)
            {
                Core.Smartcard.APDUCommand LoadKeysCmd;

                Core.Smartcard.APDUResponse KeyLoaderesp;

                bool bKeyFound = false;

                // Get the right key. (Key-Type= KeyType and sector = current block sector
                foreach (MifareKey mk in _KeyData.Keys)
                {
                    // The loop does not stop at a match, so every matching key is loaded into the
                    // same slot and the last one stays; it stops only on a failed load. The char
                    // comparison is case-sensitive.
                    if ((KeyType == mk.KeyType) && ((BlockNr / 4) == mk.SectorNumber))
                    {
                        bKeyFound = true;

                        System.Byte[] bKey = new byte[6];
                        Buffer.BlockCopy(mk.KeyByte, 0, bKey, 0, 6);

                        LoadKeysCmd = new Core.Smartcard.APDUCommand(0xFF, 0x82, 0x00, KeyNumber, bKey, 0);

                        KeyLoaderesp = iCard.Transmit(LoadKeysCmd);
                        if ((KeyLoaderesp.SW1 != 0x90) || (KeyLoaderesp.SW2 != 0x00))
                        {
                            _ErrorState = ChipcardErrors.AUTH_ERROR;
                            iRet = (int)_ErrorState;
                        }
                    }
                    if (iRet != 0)
                    {
                        break;
                    }
                }

                if (!bKeyFound)
                {
                    // -1010 means no key matched this type and sector; _ErrorState is not changed
                    // in that case.
                    iRet = -1010;
                }
            }

            return iRet;
        }

        private int Authenticate(byte BlockNr, char KeyType, byte KeyNumber)
        {
            int iRet = 0;

            if (iCard == null)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iRet = (int)_ErrorState;
            }

            if (iRet == 0)
            {
                Core.Smartcard.APDUCommand AuthCmd;

                Core.Smartcard.APDUResponse Authresp;

                // Builds the General Authenticate data: version 0x01, the block address as a high
                // byte of 0 and a low byte of BlockNr, the key type byte, and the reader key slot
                // that SendAuthenticationToReader loaded.
                System.Byte[] LoadKeysData = new byte[5]; // for Authenticate command

                LoadKeysData[0] = 0x01;
                LoadKeysData[1] = 0x00;
                LoadKeysData[2] = BlockNr; //Block to use
                if ((KeyType == 'A') || (KeyType == 'a'))
                {
                    LoadKeysData[3] = 0x60;
                }
                else
                {
                    LoadKeysData[3] = 0x61;
                }
                LoadKeysData[4] = KeyNumber;

                AuthCmd = new Core.Smartcard.APDUCommand(0xFF, 0x86, 0x00, 0x00, LoadKeysData, 0);

                Authresp = iCard.Transmit(AuthCmd);

                if ((Authresp.SW1 != 0x90) || (Authresp.SW2 != 0x00))
                {
                    _ErrorState = ChipcardErrors.AUTH_ERROR;
                    iRet = (int)_ErrorState;
                }
            }

            return iRet;
        }

        public virtual int ReadData(string DataName, ref byte[] bData)
        {
            int iRet = 0;

            // An unknown DataName returns 0 and leaves bData unchanged, so a 0 result alone does
            // not prove that data was read.
            MifareDataDefinition DataDef = _KeyData.GetDataDef(DataName);
            char chKey = 'A';
            if (DataDef != null)
            {
                // Polling should made outside
                
                try // Key A or B
                {
                    // A one-character KeyToUse is looked up as a stored key for the block's
                    // sector. A longer one gives the key type as its first character, followed by
                    // text that must parse as a decimal byte. A missing key or unparsable text
                    // ends in -100, and the parsed number is not used.
                    if (DataDef.KeyToUse.Length == 1)
                    {
                        // Only Key Sector
                        MifareKey currKey = _KeyData.GetKey(DataDef.KeyToUse[0], (byte)(DataDef.DataBlockNumber / 4));
                        chKey = currKey.KeyType;
                    }
                    else
                    {
                        chKey = Convert.ToChar(DataDef.KeyToUse.Substring(0, 1));
                        Convert.ToByte(DataDef.KeyToUse.Substring(1)); // -> except
                    }
                }
                catch
                {
                    iRet = -100;
                }

                // Authentication always uses reader key slot 0, and the whole 16-byte block is
                // read before the requested part is cut out.
                if (iRet == 0)
                {
                    // Authenticate.

                    iRet = AuthenticateToRead((byte)DataDef.DataBlockNumber, chKey, 0);
                    if (iRet == 0)
                    {
                        byte[] bMarsData = new byte[16];
                        iRet = Read(DataDef.DataBlockNumber, 16, ref bMarsData);
                        if (iRet == 0)
                        {
                            // extract the necessary data.
                            bData = new byte[DataDef.DataLen];
                            // Takes DataLen bytes starting at DataBlockOffset and returns them in
                            // a new bData array: for example, offset 4 and length 8 return bytes 4
                            // to 11 of the block.
                            Buffer.BlockCopy(bMarsData, DataDef.DataBlockOffset, bData, 0, DataDef.DataLen);

                        }
                    }
                }
            }

            return iRet;
        }

        public int WriteData(string DataName, byte[] Data)
        {
            int iRet = 0;
            // Resolves the key type the same way as ReadData, except that only the second
            // character of a longer KeyToUse is checked as a number.
            MifareDataDefinition DataDef = _KeyData.GetDataDef(DataName);
            char chKey = 'A';
            if (DataDef != null)
            {
                // Polling should made outside

                try
                {
                    if (DataDef.KeyToUse.Length == 1)
                    {
                        // Only Key Sector
                        MifareKey currKey = _KeyData.GetKey(DataDef.KeyToUse[0], (byte)(DataDef.DataBlockNumber / 4));
                        chKey = currKey.KeyType;
                    }
                    else
                    {
                        chKey = Convert.ToChar(DataDef.KeyToUse.Substring(0, 1));
                        Convert.ToByte(DataDef.KeyToUse.Substring(1, 1));
                    }
                }
                catch
                {
                    iRet = -100;
                }

                // Writes all 16 bytes of Data to the block without applying DataBlockOffset or
                // DataLen, so Data supplies the complete block contents.
                if (iRet == 0)
                {
                    // Authenticate.

                    iRet = AuthenticateToWrite((byte)DataDef.DataBlockNumber, chKey, 0);
                    if (iRet == 0)
                    {
                        iRet = Write(DataDef.DataBlockNumber, 16, Data);
                    }
                }
            }

            return iRet;

        }

    }
}
