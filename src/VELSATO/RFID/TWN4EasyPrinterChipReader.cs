/*
 * Reads Legic and Mifare RFID cards through a reader reached over an EasyPrinterComm printer
 * connection, and exposes the parsed card fields as properties. Open stores and opens the printer,
 * and SetAuthentificationData supplies the TWN4ChipReaderData whose Mifare flag and ReaderMode low
 * byte choose the read path. ReadChipCardNumber then either fetches one Mifare UID or retries the
 * Legic text read up to three times. Each card command sets WaitForAnswer true and
 * MessageToStateHandler false, sleeps so the card can be read, calls one printer method and maps a
 * nonzero result to -1007; a missing printer gives -1011. Parsed values live in instance fields
 * shared by the read methods and ClearResult, together with _CardNrId, which is inherited. The
 * older Legic segment and CRC methods build ASCII commands by hand and use raw flush, send and
 * read calls.
 */
using System;
using System.Threading;
using VELSATO.Printer;
using VELSATO.IOPorts;

namespace VELSATO.RFID
{
    public class TWN4EasyPrinterChipReader : BasicChipReader , I_TWN4Mifare
    {
        /// <summary>
        /// Null until Open(BasicPrinter) succeeds, and null again after Close. The card methods
        /// test it and return -1011 when it is null. The segment methods instead skip the exchange
        /// entirely.
        /// </summary>
        EasyPrinterComm _Printer;
        /// <summary>
        /// Set only by SetAuthentificationData. ReadChipCardNumber and ReadChipCardNumberIntern
        /// dereference it without a null check, so that call must come before any card read.
        /// </summary>
        TWN4ChipReaderData _Config;
        char[] _TrimChars;
        #region Data-Access functions
        /// <summary>
        /// The card fields below are filled by ReadChipCardNumberIntern from the split reader
        /// reply, and the reader mode decides which of them get values. ClearResult empties all of
        /// them except the two chip serial number fields.
        /// </summary>
        string _LibraryNumber;
        public string LibraryNumber
        {
            get { return _LibraryNumber; }
            set { _LibraryNumber = value; }
        }
        string _SSC;
        public string SSC
        {
            get { return _SSC; }
            set { _SSC = value; }
        }
        string _SC;
        public string SC
        {
            get { return _SC; }
            set { _SC = value; }
        }
        string _ExtendedInfo;
        public string ExtendedInfo
        {
            get { return _ExtendedInfo; }
            set { _ExtendedInfo = value; }
        }
        /// <summary>
        /// Decimal form of _ChipSerialNumberHex, left-padded with zeros to at least ten digits.
        /// Only the mode 1 read path writes it.
        /// </summary>
        string _ChipSerialNumber;
        public string ChipSerialNumber
        {
            get { return _ChipSerialNumber; }
            set { _ChipSerialNumber = value; }
        }
        string _ChipSerialNumberHex;
        public string ChipSerialNumberHex
        {
            get { return _ChipSerialNumberHex; }
            set { _ChipSerialNumberHex = value; }
        }
        string _CardType;
        public string CardType
        {
            get { return _CardType; }
            set { _CardType = value; }
        }
        /// <summary>
        /// Read-only, so the printer can be changed only through Open and Close.
        /// </summary>
        public EasyPrinterComm Printer
        {
            get { return _Printer; }

        }
        #endregion Data-Access functions
        /// <summary>
        /// Constructor for TWN4EasyPrinterChipReader.
        /// Fills the Trimbuffer and inits all buffers to clear state.
        /// </summary>
        public TWN4EasyPrinterChipReader()
        {
            // Holds char codes 0 through 32: the ASCII control characters plus the space.
            _TrimChars = new char[33];
            for(int i = 0; i < 33; i++)
            {
                _TrimChars[i] = (char)i;
            }
            _Printer = null;
            _LibraryNumber = string.Empty;
            _SSC = string.Empty;
            _SC = string.Empty;
            _ExtendedInfo = string.Empty;
            _ChipSerialNumber = string.Empty;
            _ChipSerialNumberHex = string.Empty;
            _CardType = string.Empty;

        }
        /// <summary>
        /// destructor for TWN4EasyPrinterChipReader
        /// </summary>
        ~TWN4EasyPrinterChipReader()
        {
            // Close only clears _Printer, so finalization drops the reference and sends nothing to
            // the printer.
            Close();
        }
        /// <summary>
        /// Sets the Printerinterface to use and opens the printer.
        /// </summary>
        /// <param name="Printer">: Printerinterface to use</param>
        /// <returns>0 or errorcode</returns>
        public override int Open(BasicPrinter Printer)
        {
            int iReturn = 0;
            try
            {
                if (Printer != null)
                {
                    // An object that is not an EasyPrinterComm throws InvalidCastException here,
                    // and the catch turns it into -1. _Printer is assigned before Open is called,
                    // so if the printer's Open throws, _Printer still refers to that printer.
                    _Printer = (EasyPrinterComm)Printer;
                    // open printer
                    _Printer.Open();
                }
                else
                {
                    // -2 marks a null printer. -1 covers any exception from the cast or from
                    // opening the printer.
                    iReturn = -2;
                }
            }
            catch
            {
                iReturn = -1;
            }
            return iReturn;
        }
        /// <summary>
        /// Don't use this function. 
        /// It's only for Compatibility reason
        /// </summary>
        /// <param name="strPortName">not used</param>
        /// <returns>0 or Errorcode</returns>
        public override int Open(string strPortName)
        {
            // Ignores the port name and reports success without touching _Printer. A printer must
            // still be supplied through the BasicPrinter overload.
            return 0;
        }

        /// <summary>
        /// Closes the TWN4EasyPrinterChipReader. 
        /// Sets _Printer to null
        /// </summary>
        /// <returns>0 or Errorcode</returns>
        public override int Close()
        {
            // Only the reference is dropped; the printer's own Close is not called here.
            _Printer = null;

            return 0;
        }
        #region Helperfunctions Legic
        /// <summary>
        /// Fire Function for ReadCard. Loops max 3 times until success.
        /// </summary>
        /// <returns>0 or ChipErrorcode</returns>
        public override int ReadChipCardNumber()
        {
            int iRc = -1;

            // The Mifare flag overrides ReaderMode. With it set, the Legic parser is bypassed and
            // one UID read fills _CardNrId, and the local uid copy is discarded.
            if (_Config.Mifare) //Mifare
            {
                string uid = "";
                iRc = ReadUID(ref uid);
            }
            else // Legic
            {
                // Makes up to three attempts and stops at the first 0. The result is the last
                // attempt's code, so a failing card yields -1007 or -1011 from the third try. Each
                // attempt sleeps 500 or 2000 ms first, so a failing read takes at least 1.5 or 6
                // seconds.
                for (int i = 0; i < 3; i++)
                {
                    iRc = ReadChipCardNumberIntern();
                    if (iRc == 0)
                        break;
                }
            }

            return iRc;
        }
        /// <summary>
        /// Readfunction for Legic.
        /// </summary>
        /// <returns>0 or ChipErrorcode</returns>
        private int ReadChipCardNumberIntern()
        {
            // Starts as success, and only the error branches below change it.
            int iRc = 0;
            string buffer = "";
            if (_Printer != null)
            {
                // The printer waits for the reply and holds back state messages for the duration
                // of the RFID command. Both flags are restored right after the call, whatever it
                // returns.
                _Printer.WaitForAnswer = true;
                _Printer.MessageToStateHandler = false;
                // wait for card placement
                if ((_Config.ReaderMode & 0x00FF) == 2)
                {
                    // Only the low byte of ReaderMode selects the mode. Mode 2 waits 500 ms and
                    // every other mode 2000 ms; for example, ReaderMode 0x0102 is mode 2.
                    System.Threading.Thread.Sleep(500);
                }
                else
	            {
                    System.Threading.Thread.Sleep(2000);
                }
                // The full ReaderMode, high byte included, goes to the printer, and the reply
                // comes back as text in buffer.
                int iPrinterRetCode = _Printer.ReadRfidCardData(ref buffer, _Config.ReaderMode);
                _Printer.WaitForAnswer = false;
                _Printer.MessageToStateHandler = true;
                if (iPrinterRetCode == 0)
                {
                    // Modes 2 to 255 take the short reply of card type and card id. Replies under
                    // 12 characters are rejected before any parsing.
                    if ((_Config.ReaderMode & 0x00FF) >= 2)
                    {
                        // Mifare Cards (Ultralight EV1: 14 StellenAntwort ; DESFire EV1: 16 Stellen Antwort)
                        if (buffer.Length >= 12)
                        {
                            try
                            {
                                // The reply marks line ends with the literal text "<cr>".
                                // Replacing it with a real carriage return lets one Split handle
                                // both forms, so "X<cr>04A1B2C3" becomes ["X", "04A1B2C3"].
                                string anwser = buffer.Replace("<cr>", "\r");
                                string[] split = anwser.Split('\r');
                                if (split.Length >= 2)
                                {
                                    // Only type and id are taken. The Legic-only fields are
                                    // blanked so values from an earlier card do not linger, but
                                    // _ChipSerialNumber keeps its previous value.
                                    _CardType = split[0];
                                    _CardNrId = split[1];
                                    _LibraryNumber = "";
                                    _ExtendedInfo = "";
                                    _SSC = "";
                                    _SC = "";
                                    _ChipSerialNumberHex = "";
                                }
                                else
                                {
                                    // Split returns a single element when the text has no carriage
                                    // return, and that case counts as a failed read.
                                    ClearResult();
                                    iRc = -1007;
                                }
                            }
                            catch
                            {
                                ClearResult();
                                iRc = -1007;
                            }
                        }
                        else
                        {
                            ClearResult();
                            iRc = -1007;
                        }
                    }
                    else if ((_Config.ReaderMode & 0x00FF) == 1)
                    {
                        // Mode 1 needs at least 77 characters and seven fields: type, id, library
                        // number, extended info, SSC, SC and the chip serial in hex.
                        if (buffer.Length >= 77)
                        {
                            try
                            {
                                string anwser = buffer.Replace("<cr>", "\r");
                                string[] split = anwser.Split('\r');
                                if (split.Length >= 7)
                                {
                                    _CardType = split[0];
                                    _CardNrId = split[1];
                                    _LibraryNumber = split[2];
                                    _ExtendedInfo = split[3];
                                    _SSC = split[4];
                                    _SC = split[5];
                                    _ChipSerialNumberHex = split[6];
                                    // A serial field of exactly "E" is replaced by "0". It then
                                    // converts to "0000000000" instead of 14 ("0000000014").
                                    if (_ChipSerialNumberHex == "E")
                                    {
                                        _ChipSerialNumberHex = "0";
                                    }
                                    try
                                    {
                                        // Converts hex to decimal, then left-pads with zeros to
                                        // ten digits: "1A2B" gives 6699 and then "0000006699".
                                        // Longer values stay unpadded. A field that is not hex
                                        // throws, clears the result and fails the whole read with
                                        // -1007.
                                        _ChipSerialNumber = (Convert.ToInt64(_ChipSerialNumberHex, 16)).ToString();
                                        while (_ChipSerialNumber.Length < 10)
                                        {
                                            _ChipSerialNumber = "0" + _ChipSerialNumber;
                                        }
                                    }
                                    catch
                                    {
                                        _ChipSerialNumber = string.Empty;
                                        ClearResult();
                                        iRc = -1007;
                                    }
                                }
                                else
                                {
                                    ClearResult();
                                    iRc = -1007;
                                }
                            }
                            catch
                            {
                                ClearResult();
                                iRc = -1007;
                            }
                        }
                        else
                        {
                            ClearResult();
                            iRc = -1007;
                        }
                    }
                    else
                    {
                        // Mode 0 needs at least 68 characters and six fields, in the same order as
                        // mode 1 but without the chip serial. Neither serial field is written on
                        // this path.
                        if (buffer.Length >= 68)
                        {
                            try
                            {
                                string anwser = buffer.Replace("<cr>", "\r");
                                string[] split = anwser.Split('\r');
                                if (split.Length >= 6)
                                {
                                    _CardNrId = split[1];
                                    _LibraryNumber = split[2];
                                    _SSC = split[4];
                                    _SC = split[5];
                                    _ExtendedInfo = split[3];
                                    _CardType = split[0];
                                }
                                else
                                {
                                    ClearResult();
                                    iRc = -1007;
                                }
                            }
                            catch
                            {
                                ClearResult();
                                iRc = -1007;
                            }

                        }
                        else
                        {
                            ClearResult();
                            iRc = -1007;
                        }
                    }
                }
                else
                {
                    // Any nonzero printer result is reported as -1007, whatever its value.
                    ClearResult();
                    iRc = -1007;
                }
            }
            else
            {
                ClearResult();
                // -1011 means no printer has been opened or it was closed.
                iRc = -1011;
            }
            // These log lines run on every outcome, so after a failure they show the cleared,
            // empty fields. SSC and SC are logged by label only, without their values.
            Logg(String.Format("_CardType: {0}", _CardType), true);
            Logg(String.Format("_CardNrId: {0}", _CardNrId), true);
            Logg(String.Format("_LibraryNumber: {0}", _LibraryNumber), true);
            Logg(String.Format("_ExtendedInfo: {0}", _ExtendedInfo), true);
            Logg("_SSC: ", true);
            Logg("_SC: ", true);
            Logg(String.Format("_ChipSerialNumberHex: {0}", _ChipSerialNumberHex), true);
                      
            // A reply that parsed correctly can still be rejected here if it carries no usable
            // number.
            if (iRc == 0)
            {
                // For Legic modes, the read counts as empty only if both the card id and the chip
                // serial convert to 0 or fail to convert. Mode 0 never writes _ChipSerialNumber,
                // so in that mode the check uses whatever the constructor or an earlier mode 1
                // read left there.
                if ((_Config.ReaderMode & 0x00FF) < 2)
                {
                    Logg(String.Format("(_Config.ReaderMode & 0x00FF) < 2"), true);
                    if (_CardNrId != null)
                    {
                        Int64 iCardNr = 0;
                        try
                        {
                            iCardNr = Convert.ToInt64(_CardNrId);
                        }
                        catch
                        {
                            iCardNr = 0;
                        }
                        Int64 iCardSn = 0;
                        try
                        {
                            iCardSn = Convert.ToInt64(_ChipSerialNumber);
                        }
                        catch
                        {
                            iCardSn = 0;
                        }
                        Logg(String.Format("iCardNr: {0}", iCardNr), true);
                        Logg(String.Format("iCardSn: {0}", iCardSn), true);
                        if (iCardNr == 0 && iCardSn == 0)
                        {
                            ClearResult();
                            iRc = -1007;
                        }
                    }
                }
                else
                {
                    Logg(String.Format("(_Config.ReaderMode & 0x00FF) >= 2"), true);
                    // Mifare style ids are tried as decimal first and hex second. "12345678" is
                    // taken as decimal 12345678, while "04A1" fails as decimal and becomes 0x04A1
                    // = 1185. The number only decides whether the id counts as zero; _CardNrId
                    // keeps its text.
                    Int64 iCardNr = 0;
                    try
                    {
                        iCardNr = Convert.ToInt64(_CardNrId);
                    }
                    catch
                    {
                        try
                        {
                            iCardNr = Convert.ToInt64(_CardNrId, 16);
                        }
                        catch
                        {
                            iCardNr = 0;
                        }
                        
                    }
                    Logg(String.Format("iCardNr: {0}", iCardNr), true);
                    // An empty id, or one that is zero under both readings such as "0000", fails
                    // the read with -1007.
                    if (_CardNrId == String.Empty || iCardNr == 0)
                    {
                        ClearResult();
                        iRc = -1007;
                    }
                }
            }
            Logg(_CardNrId, true);
            
            return iRc;
        }
        /// <summary>
        /// Resets the Readerdata.
        /// </summary>
        private void ClearResult()
        {
            // Leaves _ChipSerialNumber and _ChipSerialNumberHex untouched, so after a failed read
            // they can still hold the previous card's serial.
            _CardNrId = String.Empty;
            _LibraryNumber = String.Empty;
            _SSC = String.Empty;
            _SC = String.Empty;
            _ExtendedInfo = String.Empty;
            _CardType = String.Empty;
        }
        #endregion Helperfunctions Legic
        #region Helperfunctions Mifare
        /// <summary>
        /// Fire function for Mifareread.
        /// </summary>
        /// <param name="UID">UID -> Out parameter</param>
        /// <returns>0 or Chiperrorcode</returns>
        public virtual int ReadUID(ref string UID)
        {
            int iRc = 0;
            string MifareResult = "";
            // UID is emptied up front, so on a failure the caller gets an empty string rather than
            // its old value.
            UID = string.Empty;
            if (_Printer != null)
            {
                _Printer.WaitForAnswer = true;
                _Printer.MessageToStateHandler = false;
                // mehr Zeit geben, die Mifare Karte auszulesen
                System.Threading.Thread.Sleep(200);
                // The UID request follows a 200 ms pause, much shorter than the 2000 ms used
                // before block access.
                int iPrinterRetCode = _Printer.MifareUid(ref MifareResult);
                _Printer.WaitForAnswer = false;
                _Printer.MessageToStateHandler = true;
                if (iPrinterRetCode == 0)
                {
                    // On success the raw UID text is stored in both _CardNrId and UID.
                    _CardNrId = MifareResult;
                    UID = MifareResult;
                    iRc = 0;
                }
                else
                {
                    _CardNrId = string.Empty;
                    UID = string.Empty;
                    iRc = -1007;
                }
            }
            else
            {
                _CardNrId = string.Empty;
                UID = string.Empty;
                iRc = -1011;
            }

            // With _UseReverseUID set, only _CardNrId is reordered and UID keeps the reader's
            // order. Two-character groups swap end to end, so "11223344" becomes "44332211", and a
            // 14-character, seven-group UID is reversed the same way. Any other length, including
            // the empty string left after a failure, stays as it is.
            if (_UseReverseUID)
            {
                string temp = _CardNrId;
                if (temp.Length == 8)
                {
                    _CardNrId = temp.Substring(6, 2) + temp.Substring(4, 2) + temp.Substring(2, 2) + temp.Substring(0, 2);
                }
                else if (temp.Length == 14)
                {
                    _CardNrId = temp.Substring(12, 2) + temp.Substring(10, 2) + temp.Substring(8, 2) + temp.Substring(6, 2) +
                               temp.Substring(4, 2) + temp.Substring(2, 2) + temp.Substring(0, 2);
                }
                else
                {
                    _CardNrId = _CardNrId;
                }
            }

            return iRc;
        }
        /// <summary>
        /// Fire function for Readblock on Mifarecard
        /// </summary>
        /// <param name="BlockNr">Number of Block to read (0-15)</param>
        /// <param name="Data">Data of Block -> Out parameter</param>
        /// <returns>0 or Chiperrorcode</returns>
        public virtual int ReadBlock(byte BlockNr, ref byte[] Data)
        {
            int iRc = 0;
            if (_Printer != null)
            {
                _Printer.WaitForAnswer = true;
                _Printer.MessageToStateHandler = false;
                // mehr Zeit geben, die Mifare Karte auszulesen
                System.Threading.Thread.Sleep(2000);
                // Data goes straight to MifareRead. This method does not check BlockNr against a
                // range or look at Data's size or content; it only maps the result code to 0 or
                // -1007.
                int iPrinterRetCode = _Printer.MifareRead(BlockNr, ref Data);
                _Printer.WaitForAnswer = false;
                _Printer.MessageToStateHandler = true;
                if (iPrinterRetCode == 0)
                {
                    iRc = 0;
                }
                else
                {
                    iRc = -1007;
                }
            }
            else
            {
                iRc = -1011;
            }
            
            return iRc;
        }
        /// <summary>
        /// Fire function for Writeblock on Mifarecard
        /// </summary>
        /// <param name="BlockNr">Number of Block to Write</param>
        /// <param name="Data">Data of Block to Write</param>
        /// <returns>0 or Chiperrorcode</returns>
        public virtual int WriteBlock(byte BlockNr, byte[] Data)
        {
            int iRc = 0;
            if (_Printer != null)
            {
                _Printer.WaitForAnswer = true;
                _Printer.MessageToStateHandler = false;
                // mehr Zeit geben, die Mifare Karte auszulesen
                System.Threading.Thread.Sleep(2000);
                // Data is handed to MifareWrite unchanged, with no length or block-number check
                // here.
                int iPrinterRetCode = _Printer.MifareWrite(BlockNr, Data);
                _Printer.WaitForAnswer = false;
                _Printer.MessageToStateHandler = true;
                if (iPrinterRetCode == 0)
                {
                    iRc = 0;
                }
                else
                {
                    iRc = -1007;
                }
            }
            else
            {
                iRc = -1011;
            }
            return iRc;
        }
        /// <summary>
        /// Fire function for Authenticating the Mifarecard
        /// </summary>
        /// <param name="BlockNr">Block to authenticate (0-15)</param>
        /// <param name="KeyType"> typ of Key enum MifarekeyType</param>
        /// <param name="Key">Authentificationkey to use</param>
        /// <returns>0 or Chiperrorcode</returns>
        public virtual int Authenticate(byte BlockNr, MifareKeyType KeyType, byte[] Key)
        {
            int iRc = 0;
            if (_Printer != null)
            {
                _Printer.WaitForAnswer = true;
                _Printer.MessageToStateHandler = false;
                // mehr Zeit geben, die Mifare Karte auszulesen
                System.Threading.Thread.Sleep(2000);
                // Only KeyB maps to 1; KeyA and any other value send 0 to MifareAuthenticate.
                byte KeyBytectype =0;
                if (KeyType == MifareKeyType.KeyB)
                {
                    KeyBytectype = 1;
                }
                int iPrinterRetCode = _Printer.MifareAuthenticate(BlockNr, KeyBytectype, Key);
                _Printer.WaitForAnswer = false;
                _Printer.MessageToStateHandler = true;
                if (iPrinterRetCode == 0)
                {
                    iRc = 0;
                }
                else
                {
                    iRc = -1007;
                }
            }
            else
            {
                iRc = -1011;
            }
            return iRc;
        }
        #endregion Helperfunctions Mifare
        #region legacyfunctions of Legic
        /// <summary>
        /// Fire function for selecting a segment. NOT USED anymore
        /// </summary>
        /// <param name="Segment">Segmentnr. to select</param>
        /// <param name="Stamp">Stamp to use if new Segment (not used at the moment)</param>
        /// <returns>0 or Chiperrorcode</returns>
        public int SelectSegment(byte Segment, byte[] Stamp)
        {
            // With no printer the method returns 0 without sending anything.
            int iReturn = 0;
            if (_Printer != null)
            {
                // Unlike the Mifare methods, the segment and CRC methods set these two flags for
                // the exchange but do not reset them before returning.
                _Printer.WaitForAnswer = true;
                _Printer.MessageToStateHandler = false;
                int iRead = 3; // SELECT response: ChipTyp (1Byte-Hex) + TimInfo(1Byte-Hex)
                int iRc = -1;
                Logg("SelectSegment startet", true);
                String strCommand = "";
                // The D command is built first but sent second. It is 'D', then the segment
                // number, stamp length and stamp bytes as hex text, then a carriage return. Stamp
                // must not be null, because its Length is read while the command is built.
                strCommand += 'D';
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { Segment }, 1);
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Stamp.Length & 0xFF) }, 1);
                strCommand += StringUtils.ConvertDataToHexStringWo0x(Stamp, Stamp.Length);
                strCommand += '\r';

                // One buffer, sized to the D command, serves the T send and both replies. It
                // therefore has to hold at least the three bytes of the first reply.
                byte[] buffer = new byte[strCommand.Length];
                // First exchange: the two bytes "T\r" are sent, and the three-byte reply is
                // checked before D goes out.
                buffer[0] = (byte)'T';
                buffer[1] = (byte)'\r';
                iReturn = _Printer.FlushReceiveBuffer();
                // SELECT send and read
                if (iReturn == 0)
                {
                    // send data
                    iReturn = _Printer.SendPrinterData(ref buffer, 2);
                }
                if (iReturn == 0)
                {
                    // empty buffer
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        buffer[i] = 0;
                    }
                    // read data
                    iReturn = _Printer.ReadPrinterData(ref buffer, iRead, ref iRc);
                }
                String strRc = "";
                if (iReturn == 0)
                {
                    strRc = StringUtils.ByteArrayToString(buffer);
                    Logg("Select TAG ReadData: " + strRc, true);
                    // The select step fails with -6 if fewer than two bytes came back or the reply
                    // starts with "E" or "01".
                    if ((iRc < 2) || (strRc.StartsWith("E")) || (strRc.StartsWith("01")))
                    {
                        iReturn = -6;
                    }
                }
                // D - command DELETE+CREATE NEW SEGMENT
                if (iReturn == 0)
                {
                    iRead = 2; // DELETE+CREATE NEW SEGMENT response: STE (1Byte) + 0 (1Byte)
                    for (int i = 0; i < strCommand.Length; i++)
                    {
                        buffer[i] = (byte)strCommand[i];
                    }
                    // The flush result is overwritten by the send result, so only the send decides
                    // whether the read follows.
                    iReturn = _Printer.FlushReceiveBuffer();
                    // Sends the whole buffer, which is exactly as long as the D command, so every
                    // byte sent is command text.
                    iReturn = _Printer.SendPrinterData(ref buffer, buffer.Length);
                }
                if (iReturn == 0)
                {
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        buffer[i] = 0;
                    }
                    iReturn = _Printer.ReadPrinterData(ref buffer, iRead, ref iRc);
                }
                strRc = "";
                if (iReturn == 0)
                {
                    strRc = StringUtils.ByteArrayToString(buffer);
                    Logg("Select SEGMENT ReadData: " + strRc, true);
                    // The D reply must report at least one byte and begin with 'S'; any other
                    // reply gives -6.
                    if ((iRc <= 0) || (strRc[0] != 'S'))
                    {
                        iReturn = -6;
                    }
                }                
            }
            return iReturn;
        }
        /// <summary>
        /// Fire function for readinf a segment. NOT Used anymore
        /// </summary>
        /// <param name="Offset">Offset of data to read</param>
        /// <param name="Length">Length of data to read (max 128)</param>
        /// <param name="Data">Data of read -> Out parameter</param>
        /// <returns>0 or Chiperrorcode</returns>
        public int ReadSegment(ushort Offset, ushort Length, ref byte[] Data)
        {
            int iReturn = 0;
            // -99 is set for lengths over 128 or offsets over 255, but the command is only skipped when iReturn is
            // nonzero, which the check below does.
            if (Length > 128 || Offset > 0xFF)
            {
                iReturn = -99;
            }
            if (_Printer != null)
            {
                _Printer.WaitForAnswer = true;
                _Printer.MessageToStateHandler = false;
                // The reply is expected to be twice Length bytes, so Length 16 gives iRead 32.
                int iRead = 2 * Length;
                int iRc = -1;
                Logg("ReadSegment startet", true);
                String strCommand = "";
                // write header first
                strCommand += 'R';
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Offset & 0xFF) }, 1);
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Length & 0xFF) }, 1);
                // The third header field is 2*Length cut to one byte: 16 gives 0x20, but 128 gives
                // 256 & 0xFF = 0.
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((2 * Length) & 0xFF) }, 1);
                strCommand += '\r';

                byte[] buffer = new byte[strCommand.Length];
                if (iReturn == 0)
                {
                    for (int i = 0; i < strCommand.Length; i++)
                    {
                        buffer[i] = (byte)strCommand[i];
                    }
                    iReturn = _Printer.FlushReceiveBuffer();
                    iReturn = _Printer.SendPrinterData(ref buffer, buffer.Length);
                }
                if (iReturn == 0)
                {
                    // A fresh array of iRead bytes replaces the command buffer to receive the
                    // reply.
                    buffer = new byte[iRead];
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        buffer[i] = 0;
                    }
                    iReturn = _Printer.ReadPrinterData(ref buffer, iRead, ref iRc);
                }
                String strRc = "";
                if (iReturn == 0)
                {
                    strRc = StringUtils.ByteArrayToString(buffer);
                    Logg("Read SEGMENT ReadData: " + strRc, true);
                    if (iRc <= 0)
                    {
                        iReturn = -6;
                    }
                    else
                    {
                        // Data receives the reply buffer itself, as raw received bytes, and only
                        // when iRc is positive. On every other outcome Data stays as the caller
                        // passed it.
                        Data = buffer;
                    }
                }                
            }
            return iReturn;
        }
        /// <summary>
        /// Fire function for Writing a segment. NOT Used anymore
        /// </summary>
        /// <param name="Offset">Offset to startwriting</param>
        /// <param name="Length">Length of data to write (max 128)</param>
        /// <param name="Data">Buffer of Data to write</param>
        /// <returns>0 or Chiperrorcode</returns>
        public int WriteSegment(ushort Offset, ushort Length, byte[] Data)
        {
            int iReturn = 0;
            // As in ReadSegment, -99 only skips the send, while the flags are still set. Length
            // appears only in the header and the payload is all of Data, so the two are never
            // compared.
            if (Length > 128 || Offset > 0xFF)
            {
                iReturn = -99;
            }
            if (_Printer != null)
            {
                _Printer.WaitForAnswer = true;
                _Printer.MessageToStateHandler = false;
                int iRead = 2; // Write response: STE (1Byte) + 0 (1Byte)
                int iRc = -1;
                Logg("WriteSegment startet", true);
                String strCommand = "";
                // write header first
                strCommand += 'W';
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Offset & 0xFF) }, 1);
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Length & 0xFF) }, 1);
                // Data must not be null. Its whole length is encoded as hex, whatever Length says.
                strCommand += StringUtils.ConvertDataToHexStringWo0x(Data, Data.Length);
                strCommand += '\r';

                byte[] buffer = new byte[strCommand.Length];
                if (iReturn == 0)
                {
                    for (int i = 0; i < strCommand.Length; i++)
                    {
                        buffer[i] = (byte)strCommand[i];
                    }
                    iReturn = _Printer.FlushReceiveBuffer();
                    iReturn = _Printer.SendPrinterData(ref buffer, buffer.Length);
                }
                if (iReturn == 0)
                {
                    buffer = new byte[iRead];
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        buffer[i] = 0;
                    }
                    iReturn = _Printer.ReadPrinterData(ref buffer, iRead, ref iRc);
                }
                String strRc = "";
                if (iReturn == 0)
                {
                    strRc = StringUtils.ByteArrayToString(buffer);
                    Logg("Write SEGMENT ReadData: " + strRc, true);
                    // Only a reply with at least one byte that starts with 'S' counts as a
                    // successful write.
                    if ((iRc <= 0) || (strRc[0] != 'S'))
                    {
                        iReturn = -6;
                    }
                }                
            }
            return iReturn;
        }
        /// <summary>
        /// Fire function for Checking the Crc of a segment. NOT Used anymore
        /// </summary>
        /// <param name="StartAddress">startaddress to start crccheck</param>
        /// <param name="Length">Length to check</param>
        /// <param name="CrcAddress">address where crc stands</param>
        /// <param name="CrcOK">result-> out parameter</param>
        /// <returns>0 or Chiperrorcode</returns>
        public int CheckCrc(uint StartAddress, uint Length, uint CrcAddress, out bool CrcOK)
        {
            int iReturn = 0;
            CrcOK = false;
            // Only Length is range-checked here; addresses are cut to 16 bits when encoded below.
            if (Length > 128)
            {
                iReturn = -99;
            }
            if (_Printer != null)
            {
                _Printer.WaitForAnswer = true;
                _Printer.MessageToStateHandler = false;
                int iRead = 2; // Write response: STE (1Byte) + 0 (1Byte)
                int iRc = -1;
                Logg("CheckCrc startet", true);
                String strCommand = "";
                // write header first
                strCommand += 'P';
                // The header is 'P', the CrcAddress high and low bytes, the StartAddress high and
                // low bytes, then Length's low byte. CrcAddress 0x0123 is sent as 0x01 then 0x23,
                // and 0x12345 is sent as 0x2345.
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((CrcAddress & 0xFF00) >> 8) }, 1);
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(CrcAddress & 0xFF) }, 1);
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((StartAddress & 0xFF00) >> 8) }, 1);
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(StartAddress & 0xFF) }, 1);
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Length & 0xFF) }, 1);
                strCommand += '\r';

                byte[] buffer = new byte[strCommand.Length];
                if (iReturn == 0)
                {
                    for (int i = 0; i < strCommand.Length; i++)
                    {
                        buffer[i] = (byte)strCommand[i];
                    }
                    iReturn = _Printer.FlushReceiveBuffer();
                    iReturn = _Printer.SendPrinterData(ref buffer, buffer.Length);
                }
                if (iReturn == 0)
                {
                    buffer = new byte[iRead];
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        buffer[i] = 0;
                    }
                    iReturn = _Printer.ReadPrinterData(ref buffer, iRead, ref iRc);
                }
                String strRc = "";
                if (iReturn == 0)
                {
                    strRc = StringUtils.ByteArrayToString(buffer);
                    Logg("CheckCrc SEGMENT ReadData: " + strRc, true);
                    if ((iRc <= 0) || (strRc[0] != 'S'))
                    {
                        iReturn = -6;
                    }
                    else
                    {
                        // CrcOK becomes true only when the reply starts with 'S'. Every other
                        // outcome leaves it false, including a null printer, where the method
                        // still returns 0.
                        CrcOK = true;
                    }
                }                
            }
            return iReturn;
        }
        /// <summary>
        /// Fire function for calculating Crc. NOT Used anymore
        /// </summary>
        /// <param name="StartAddress">start address to start calculating Crc</param>
        /// <param name="Length">Length to calculate</param>
        /// <param name="CrcAddress">Address to store calculated crc to</param>
        /// <returns>0 or Chiperrorcode</returns>
        public int CalculateCrc(uint StartAddress, uint Length, uint CrcAddress)
        {
            int iReturn = 0;
            if (Length > 128)
            {
                iReturn = -99;
            }
            if (_Printer != null)
            {
                _Printer.WaitForAnswer = true;
                _Printer.MessageToStateHandler = false;
                int iRead = 2; // Write response: STE (1Byte) + 0 (1Byte)
                int iRc = -1;
                Logg("CalculateCrc startet", true);
                String strCommand = "";
                // write header first
                strCommand += 'M';
                // Uses the same header layout as CheckCrc under the letter 'M'. Success is again a
                // reply starting with 'S', and no value is returned to the caller.
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((CrcAddress & 0xFF00) >> 8) }, 1);
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(CrcAddress & 0xFF) }, 1);
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((StartAddress & 0xFF00) >> 8) }, 1);
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(StartAddress & 0xFF) }, 1);
                strCommand += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Length & 0xFF) }, 1);
                strCommand += '\r';

                byte[] buffer = new byte[strCommand.Length];
                if (iReturn == 0)
                {
                    for (int i = 0; i < strCommand.Length; i++)
                    {
                        buffer[i] = (byte)strCommand[i];
                    }
                    iReturn = _Printer.FlushReceiveBuffer();
                    iReturn = _Printer.SendPrinterData(ref buffer, buffer.Length);
                }
                if (iReturn == 0)
                {
                    buffer = new byte[iRead];
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        buffer[i] = 0;
                    }
                    iReturn = _Printer.ReadPrinterData(ref buffer, iRead, ref iRc);
                }
                String strRc = "";
                if (iReturn == 0)
                {
                    strRc = StringUtils.ByteArrayToString(buffer);
                    Logg("CalculateCrc SEGMENT ReadData: " + strRc, true);
                    if ((iRc <= 0) || (strRc[0] != 'S'))
                    {
                        iReturn = -6;
                    }
                }                
            }
            return iReturn;
        }
        #endregion legacyfunctions of Legic
        #region not implemented functions
        /// <summary>
        /// Is not Implemented. Only for Compatibility reasons. Dont CALL!
        /// </summary>
        /// <param name="Stamp"></param>
        /// <param name="Encryption"></param>
        /// <param name="WRC"></param>
        /// <param name="ReadOnlyAreaSize"></param>
        /// <param name="ReadProtected"></param>
        /// <param name="DataAreaSize"></param>
        /// <param name="SegmentNumber"></param>
        /// <returns>Inv</returns>
        public int AddSegment(byte[] Stamp, EncryptionType Encryption, byte WRC, ushort ReadOnlyAreaSize, bool ReadProtected, ushort DataAreaSize, byte SegmentNumber = 0xFF)
        {
            // int.MinValue is the stub result, and callers that compare with 0 see it as a
            // failure.
            return int.MinValue;
        }
        /// <summary>
        /// Is not Implemented. Only for Compatibility reasons. Dont CALL!
        /// </summary>
        /// <param name="SegmentNumber"></param>
        /// <returns>Inv</returns>
        public int DeleteSegment(byte SegmentNumber)
        {
            return int.MinValue;
        }
        /// <summary>
        /// Is not Implemented. Only for Compatibility reasons. Dont CALL!
        /// </summary>
        /// <param name="UID"></param>
        /// <returns>Inv</returns>
        public int ReadCardSerialNumber(ref string UID)
        {
            // Unlike ReadUID, UID is left exactly as the caller passed it.
            return int.MinValue;
        }
        #endregion not implemented functions
        /// <summary>
        /// Sets the Authentificationdata/Config of the ChipReader.
        /// </summary>
        /// <param name="ChipreaderData"></param>
        /// <returns>0 or Errorcode</returns>
        public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            // Any argument that is not a TWN4ChipReaderData throws InvalidCastException to the
            // caller, since nothing here catches it. A null argument passes the cast and leaves
            // _Config null, which the next card read dereferences.
            _Config = (TWN4ChipReaderData)ChipreaderData;
            return 0;
        }
    }
}
