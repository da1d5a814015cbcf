/*
 * Drives a PC/SC contactless reader through a CardBase object. SelectICard creates that object and
 * attaches the insert and remove handlers, and Open picks a reader name and starts card events for
 * it. The insert handler connects, sends two reader setup commands, reads the UID and matches the
 * ATR against known prefixes to set CardType. _CardInReader, _CardNrId, _CardType and _ErrorState
 * are written by the handlers and by Close. _CardInReader becomes true only in the insert handler,
 * so ReadChipCardNumber, GetATR and GetATS report no card until a card has been connected there.
 */
using System;

using Core.Smartcard;

namespace VELSATO.RFID
{
    public class BasicPCSCReader : BasicChipReader
    {
        /// <summary>
        /// Set true only after Connect succeeds in the insert handler. It is cleared on removal, on
        /// an unknown ATR and by Close, and GetCardInReader returns it.
        /// </summary>
        protected bool _CardInReader;

        protected bool _bfInCardEvent;

        protected bool _ReaderStarted;

        /// <summary>
        /// Written by CheckAtr when a prefix matches; reset to Unknown on removal and by Close.
        /// </summary>
        protected RfidCardType _CardType;

        public RfidCardType CardType { get { return _CardType; } }

        protected bool _BuzzerEnable;

        /// <summary>
        /// Created by SelectICard, and every APDU in this class is sent through it; the null checks
        /// cover the case where creating it threw.
        /// </summary>
        protected Core.Smartcard.CardBase iCard;

        public bool BuzzerEnable
        {
            get
            {
                return _BuzzerEnable;
            }
            // The command goes out only when a card object exists. BuzzerControl reports failure
            // through its return value, which is ignored here, so the stored flag changes even if
            // the reader rejected the command.
            set
            {
                try
                {
                    System.Diagnostics.Trace.WriteLine("BuzzerControl: " + value);
                    if (iCard != null)
                    {
                        BuzzerControl(value);
                    }
                    _BuzzerEnable = value;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("Exception BuzzerControl: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Any existing card object is disconnected with eject before the new one replaces it. If
        /// anything throws before the assignment, iCard keeps its old value and ErrorState becomes
        /// UNKNOWN_CARD.
        /// </summary>
        protected void SelectICard()
        {
            try
            {
                if (iCard != null)
                {
                    iCard.Disconnect(DISCONNECT.Eject);
                }

                iCard = new Core.Smartcard.CardNative();

                iCard.OnCardInserted += new Core.Smartcard.CardInsertedEventHandler(iCard_OnCardInserted);
                iCard.OnCardRemoved += new Core.Smartcard.CardRemovedEventHandler(iCard_OnCardRemoved);
            }
            catch
            {
                _ErrorState = ChipcardErrors.UNKNOWN_CARD;
            }
        }

        /// <summary>
        /// The steps run in a fixed order: connect in shared mode with T0 or T1, send the two setup
        /// commands, read the UID, then check the ATR. Each later step runs only while iRet is
        /// still NO_ERROR. The local codes -1, -2 and -3 only record which step failed and are not
        /// returned.
        /// </summary>
        protected void iCard_OnCardInserted(object sender, String reader)
        {
            int iRet = (int)ChipcardErrors.NO_ERROR;
            Core.Smartcard.SHARE share = Core.Smartcard.SHARE.Shared;
            Core.Smartcard.PROTOCOL protocol;
            protocol = Core.Smartcard.PROTOCOL.T0orT1;

            // Without a card object the handler does nothing, and all state stays as it was.
            if (iCard != null)
            {
                try
                {
                    System.Diagnostics.Trace.WriteLine("iCard.Connect()");
                    iCard.Connect(reader, share, protocol);

                    _CardInReader = true;
                    System.Diagnostics.Trace.WriteLine("iCard.Connect() done");
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("Exception at iCard.Connect(): " + ex.Message);
                    iRet = -1;
                    _ErrorState = ChipcardErrors.DEFECTIVE_CARD;
                }

                // These two run even when Connect failed; both catch their own exceptions, so they
                // cannot stop the handler.
                ACS_GetFirmwareVersion();

                ACS_AutoATSGenerationOff();

                if (iRet == (int)ChipcardErrors.NO_ERROR)
                {
                    try
                    {
                        System.Diagnostics.Trace.WriteLine("ReadUID()");
                        // ReadUID already retries three times, so a non-zero result here means all
                        // three attempts failed.
                        int iRetUID = ReadUID();
                        System.Diagnostics.Trace.WriteLine("ReadUID() DONE");
                        if (iRetUID != (int)ChipcardErrors.NO_ERROR)
                        {
                            System.Diagnostics.Trace.WriteLine("ReadERROR()");
                            iRet = -3;
                            _ErrorState = ChipcardErrors.READ_ERROR;
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine("Exception at ReadUID(): " + ex.Message);
                        iRet = -2;
                        _ErrorState = ChipcardErrors.READ_ERROR;
                    }
                }
                if (iRet == (int)ChipcardErrors.NO_ERROR)
                {
                    try
                    {
                        System.Diagnostics.Trace.WriteLine("GetATR()");
                        // GetATR returns null if the attribute read throws. A null ATR then throws
                        // inside CheckAtrKnown and lands in the catch below, leaving ErrorState
                        // and CardType unchanged.
                        byte[] bAtr = GetATR();
                        // A match also sets _CardType inside CheckAtr, and this is the only path
                        // in the handler that sets ErrorState to NO_ERROR.
                        if (CheckAtrKnown(bAtr))
                        {
                            System.Diagnostics.Trace.WriteLine("ATR OK");
                            _ErrorState = ChipcardErrors.NO_ERROR;
                        }
                        else
                        {
                            // An unrecognised card is ejected and treated as absent: the UID just
                            // read is dropped, and ReadChipCardNumber then reports NO_CARD.
                            System.Diagnostics.Trace.WriteLine("ATR ERROR");
                            iCard.Disconnect(DISCONNECT.Eject);
                            _CardInReader = false;
                            _CardNrId = string.Empty;
                            _ErrorState = ChipcardErrors.UNKNOWN_CARD;
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine("Exception at ReadUID(): " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Resets all per-card state, so CardInReader, CardNrId and CardType describe no card until
        /// the next insert.
        /// </summary>
        protected void iCard_OnCardRemoved(object sender, String reader)
        {
            _CardNrId = string.Empty;
            _CardInReader = false;
            _CardType = RfidCardType.Unknown;
            System.Diagnostics.Trace.WriteLine("CARD REMOVED");
            _bfInCardEvent = false;
            _ErrorState = ChipcardErrors.NO_CARD;
        }

        protected override bool GetCardInReader()
        {
            return _CardInReader;
        }

        /// <summary>
        /// Reference ATR prefixes. CheckAtr compares only as many leading bytes as each array
        /// holds, so a card ATR longer than the array can still match.
        /// </summary>
        protected byte[] C_MifareAtrPlus = new byte[] { 0x3B, 0x87, 0x80, 0x01, 0xC1, 0x05, 0x2F, 0x2F, 0x00, 0x35, 0xC7, 0x30 };

        //http://www.smartcardbasics.com/mifare-sak-atqa.html
        //3B 88 80 01 80 4F 0C A0 00 00 03 06 03 00 01 00 00 00 00 6A


        protected byte[] C_MifareAtr1K = new byte[] { 0x3B, 0x8F, 0x80, 0x01, 0x80, 0x4F, 0x0C, 0xA0, 0x00, 0x00, 0x03, 0x06, 0x03, 0x00, 0x01 };
        protected byte[] C_MifareAtr4K = new byte[] { 0x3B, 0x8F, 0x80, 0x01, 0x80, 0x4F, 0x0C, 0xA0, 0x00, 0x00, 0x03, 0x06, 0x03, 0x00, 0x02 };
        protected byte[] C_MifareAtr1K_Infineon = new byte[] { 0x3B, 0x8F, 0x80, 0x01, 0x80, 0x4F, 0x0C, 0xA0, 0x00, 0x00, 0x03, 0x06, 0x03, 0xFF, 0x88 };
        protected byte[] C_DesfireEV1Atr = new byte[] { 0x3B, 0x81, 0x80, 0x01, 0x80, 0x80 };
        protected byte[] C_DesfireEV1Atr1 = new byte[] { 0x3B, 0x8F, 0x80, 0x01, 0x80, 0x4F, 0x0C, 0xA0, 0x00, 0x00, 0x03, 0x06, 0x03, 0xFF, 0x20, 0x00, 0x00, 0x00, 0x00, 0xB4 };
        /// <summary>
        /// These 13 bytes are also the first 13 of the 1K, 4K, Infineon and second DesfireEV1
        /// arrays, so this prefix matches those cards too.
        /// </summary>
        protected byte[] C_ISO14443A_Part3_Atr_General = new byte[] { 0x3B, 0x8F, 0x80, 0x01, 0x80, 0x4F, 0x0C, 0xA0, 0x00, 0x00, 0x03, 0x06, 0x03 };
        /// <summary>
        /// CardIdNrLen starts at 8 here instead of the base 0; for the base FormatCardIdNr this
        /// means keeping the last 8 characters or left-padding with zeros, e.g. "1A2B3" becomes
        /// "0001A2B3". The card object and its handlers are set up before Open can be called.
        /// </summary>
        public BasicPCSCReader()
        {
            _ReaderStarted = false;
            _ErrorState = ChipcardErrors.NO_ERROR;
            _CardIdNrLen = 8;
            _bfInCardEvent = false;
            _BuzzerEnable = true;
            _CardInReader = false;

            SelectICard();
        }

        public string ATR
        {
            get
            {
                string strRet = "";

                return strRet;
            }
        }

        /// <summary>
        /// Close also runs from the finalizer, so an object collected without an explicit Close
        /// still disconnects the card and stops events, with any exception swallowed inside Close.
        /// </summary>
        ~BasicPCSCReader()
        {
            Close();
        }

        /// <summary>
        /// Each ATR byte is traced in hex before matching. A null bAtr throws at the first Length
        /// access.
        /// </summary>
        protected bool CheckAtrKnown(byte[] bAtr)
        {
            bool bRet = false;

            System.Diagnostics.Trace.WriteLine("::::::ATR START::::::");
            for (int i = 0; i < bAtr.Length; i++)
            {
                System.Diagnostics.Trace.WriteLine("ATR[" + i.ToString() + "]: " + bAtr[i].ToString("X2"));
            }
            System.Diagnostics.Trace.WriteLine("::::::ATR ENDE::::::");

            // || stops at the first match, so only that entry's type is written to _CardType. The
            // general prefix comes last so that the more specific types win; e.g. an ATR carrying
            // all 15 bytes of C_MifareAtr1K is recorded as Mifare1K, not ISO14443APART3_GENERAL.
            bRet = CheckAtr(bAtr, C_MifareAtr1K, RfidCardType.Mifare1K) ||
                CheckAtr(bAtr, C_MifareAtr4K, RfidCardType.Mifare4K) ||
                CheckAtr(bAtr, C_MifareAtr1K_Infineon, RfidCardType.Mifare1K) ||
                CheckAtr(bAtr, C_MifareAtrPlus, RfidCardType.PlusS) ||
                CheckAtr(bAtr, C_DesfireEV1Atr, RfidCardType.DesfireEV1) ||
                CheckAtr(bAtr, C_DesfireEV1Atr1, RfidCardType.DesfireEV1) ||
                CheckAtr(bAtr, C_ISO14443A_Part3_Atr_General, RfidCardType.ISO14443APART3_GENERAL);

            return bRet;
        }

        /// <summary>
        /// Methode oeffnet den Comport zur Kommunikation mit dem Kartenleser.
        /// </summary>
        /// <param name="PortNumber">Comport zu dem die Verbindung aufgebaut werden soll.</param>
        /// <returns>0 = NO_ERROR</returns>
        public override int Open(string strPortName)
        {
            // Every path returns NO_ERROR, and failures show only in ErrorState, so callers must
            // read ErrorState after Open.
            int iRet = (int)ChipcardErrors.NO_ERROR;

            try
            {
                // The first listed reader is the default, and the loop replaces it with the first
                // name that contains strPortName. Example: with readers "Reader A 0" and "Reader B
                // PICC 0", strPortName "PICC" selects the second, and an empty strPortName keeps
                // the first. A null list or a null strPortName throws and sets CANT_STARTUP.
                String[] MyReaderNames = iCard.ListReaders();
                string MyReaderName = "";
                if (MyReaderNames != null && MyReaderNames.Length > 0)
                {
                    MyReaderName = MyReaderNames[0];
                }

                foreach (String _readerName in MyReaderNames)
                {
                    if (_readerName.Contains(strPortName))
                    {
                        MyReaderName = _readerName;
                        break;
                    }
                }

                if (iCard != null)
                {
                    // Events are started for the one chosen reader only.
                    iCard.StartCardEvents(MyReaderName);
                }
                else
                    _ErrorState = ChipcardErrors.READER_NOT_OPEN;
            }
            catch
            {
                _ErrorState = ChipcardErrors.CANT_STARTUP;
            }
            System.Diagnostics.Trace.WriteLine("Open ended: " + iRet.ToString());
            return iRet;
        }

        /// <summary>
        /// Methode schliesst den Comport.
        /// </summary>
        /// <returns>0 = NO_ERROR</returns>
        public override int Close()
        {
            // Card state is cleared before the reader is contacted, so it is reset even if
            // Disconnect or StopCardEvents throws. Close always returns 0 and leaves ErrorState at
            // NO_ERROR.
            _CardNrId = string.Empty;
            _CardInReader = false;
            _CardType = RfidCardType.Unknown;
            System.Diagnostics.Trace.WriteLine("CHIPREADER >> Close() ");
            try
            {
                if (iCard != null)
                {
                    iCard.Disconnect(DISCONNECT.Eject);

                    iCard.StopCardEvents();
                }
                System.Diagnostics.Trace.WriteLine("CardTerminalManager.Singleton.Shutdown();");
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("CHIPREADER >> Exception ");
            }

            _ErrorState = ChipcardErrors.NO_ERROR;
            _ReaderStarted = false;
            // Every Close forces a full collection and waits for pending finalizers, so the call
            // can block until those finalizers finish.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            System.Diagnostics.Trace.WriteLine("Close() >> END");

            return 0;
        }

        /// <summary>
        /// Needs a connected card; otherwise it returns the NO_CARD code without sending anything.
        /// On success the UID is read again, so CardNrId holds a fresh value from the card and not
        /// only the one read at insert.
        /// </summary>
        public override int ReadChipCardNumber()
        {
            int iRet = (int)ChipcardErrors.NO_ERROR;

            if (iCard == null || !_CardInReader)
            {
                System.Diagnostics.Trace.WriteLine("Keine Karte im Leser!!!");
                _ErrorState = ChipcardErrors.NO_CARD;
                iRet = (int)_ErrorState;
            }

            if (iRet == (int)ChipcardErrors.NO_ERROR)
            {
                System.Diagnostics.Trace.WriteLine("iRet = ReadUID();");
                iRet = ReadUID();
            }

            return iRet;
        }

        /// <summary>
        /// Sends the Get UID command up to three times and stops at the first 90 00 status. The
        /// outcome is that of the last attempt: a failed attempt clears CardNrId and sets
        /// READ_ERROR, and a later success overwrites both. The UID bytes become uppercase hex with
        /// no separators, e.g. bytes 04 A1 B2 C3 give "04A1B2C3".
        /// </summary>
        protected int ReadUID()
        {
            int iRet = (int)ChipcardErrors.NO_ERROR;

            APDUCommand cmd = new APDUCommand(0xFF, 0xCA, 0x00, 0x00, null, 0x00);
            /* ACS Get UID [FF CA 00 00 00] */

            /*retry three times*/
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    APDUResponse resp = iCard.Transmit(cmd);

                    if (resp.SW1 != 0x90 || resp.SW2 != 0x00)
                    {
                        _CardNrId = string.Empty;
                        _ErrorState = ChipcardErrors.READ_ERROR;
                        iRet = (int)_ErrorState;
                    }
                    else
                    {
                        byte[] bUIDData;
                        bUIDData = resp.Data;

                        _CardNrId = BitConverter.ToString(bUIDData).Replace("-", "");

                        if (_UseReverseUID)
                        {
                            string strtmpCardNrId = _CardNrId;

                            // Reverses byte by byte, not character by character: "04A1B2C3"
                            // becomes "C3B2A104", and so any other length.
                            if (strtmpCardNrId.Length == 8)
                            {
                                _CardNrId = strtmpCardNrId.Substring(6, 2) + strtmpCardNrId.Substring(4, 2) +
                                    strtmpCardNrId.Substring(2, 2) + strtmpCardNrId.Substring(0, 2);
                            }
                            else
                            {
                                _CardNrId = "";
                                // j + 1 < Length keeps Substring in range; e.g. a 7-byte UID gives
                                // 14 characters, which the loop turns into seven pairs, prepending
                                // each one.
                                for (int j = 0; j + 1 < strtmpCardNrId.Length; j += 2)
                                {
                                    _CardNrId = strtmpCardNrId.Substring(j, 2) + _CardNrId;
                                }
                            }
                        }
                        _ErrorState = ChipcardErrors.NO_ERROR;
                        iRet = (int)_ErrorState;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("ReadUID Exception: " + ex.Message);
                    _CardNrId = string.Empty;
                    _ErrorState = ChipcardErrors.READ_ERROR;
                    iRet = (int)_ErrorState;
                }
            }
            return iRet;
        }

        /// <summary>
        /// Same procedure as ReadUID, except that the last APDUCommand argument is 4 instead of 0
        /// and exceptions are not traced.
        /// </summary>
        protected int Read4ByteUID()
        {
            int iRet = (int)ChipcardErrors.NO_ERROR;

            APDUCommand cmd = new APDUCommand(0xFF, 0xCA, 0x00, 0x00, null, 4);
            /* ACS Get UID [FF CA 00 00 00] */

            /*retry three times*/
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    APDUResponse resp = iCard.Transmit(cmd);

                    if (resp.SW1 != 0x90 || resp.SW2 != 0x00)
                    {
                        _CardNrId = string.Empty;
                        _ErrorState = ChipcardErrors.READ_ERROR;
                        iRet = (int)_ErrorState;
                    }
                    else
                    {
                        byte[] bUIDData;
                        bUIDData = resp.Data;

                        _CardNrId = BitConverter.ToString(bUIDData).Replace("-", "");

                        if (_UseReverseUID)
                        {
                            string strtmpCardNrId = _CardNrId;

                            if (strtmpCardNrId.Length == 8)
                            {
                                _CardNrId = strtmpCardNrId.Substring(6, 2) + strtmpCardNrId.Substring(4, 2) +
                                    strtmpCardNrId.Substring(2, 2) + strtmpCardNrId.Substring(0, 2);
                            }
                            else
                            {
                                _CardNrId = "";
                                for (int j = 0; j + 1 < strtmpCardNrId.Length; j += 2)
                                {
                                    _CardNrId = strtmpCardNrId.Substring(j, 2) + _CardNrId;
                                }
                            }
                        }
                        _ErrorState = ChipcardErrors.NO_ERROR;
                        iRet = (int)_ErrorState;
                        break;
                    }
                }
                catch
                {
                    _CardNrId = string.Empty;
                    _ErrorState = ChipcardErrors.READ_ERROR;
                    iRet = (int)_ErrorState;
                }
            }
            return iRet;
        }

        /// <summary>
        /// Same as Read4ByteUID except that the last APDUCommand argument is 7; for any UID string
        /// other than 8 characters the reversal uses the pair loop.
        /// </summary>
        protected int Read7ByteUID()
        {
            int iRet = (int)ChipcardErrors.NO_ERROR;

            APDUCommand cmd = new APDUCommand(0xFF, 0xCA, 0x00, 0x00, null, 7);
            /* ACS Get UID [FF CA 00 00 00] */

            /*retry three times*/
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    APDUResponse resp = iCard.Transmit(cmd);

                    if (resp.SW1 != 0x90 || resp.SW2 != 0x00)
                    {
                        _CardNrId = string.Empty;
                        _ErrorState = ChipcardErrors.READ_ERROR;
                        iRet = (int)_ErrorState;
                    }
                    else
                    {
                        byte[] bUIDData;
                        bUIDData = resp.Data;

                        _CardNrId = BitConverter.ToString(bUIDData).Replace("-", "");

                        if (_UseReverseUID)
                        {
                            string strtmpCardNrId = _CardNrId;

                            if (strtmpCardNrId.Length == 8)
                            {
                                _CardNrId = strtmpCardNrId.Substring(6, 2) + strtmpCardNrId.Substring(4, 2) +
                                    strtmpCardNrId.Substring(2, 2) + strtmpCardNrId.Substring(0, 2);
                            }
                            else
                            {
                                _CardNrId = "";
                                for (int j = 0; j + 1 < strtmpCardNrId.Length; j += 2)
                                {
                                    _CardNrId = strtmpCardNrId.Substring(j, 2) + _CardNrId;
                                }
                            }
                        }
                        _ErrorState = ChipcardErrors.NO_ERROR;
                        iRet = (int)_ErrorState;
                        break;
                    }
                }
                catch
                {
                    _CardNrId = string.Empty;
                    _ErrorState = ChipcardErrors.READ_ERROR;
                    iRet = (int)_ErrorState;
                }
            }
            return iRet;
        }

        /// <summary>
        /// Methode liefert die verfuegbaren COM Ports zurueck
        /// </summary>
        /// <returns>String Array, das die Comports enthaelt.</returns>
        public override string[] GetReaders()
        {
            // Never returns null or an empty array. With no card object, a throwing listing or an
            // empty result, it returns one placeholder entry, so a length of 1 does not prove that
            // a real reader exists.
            string[] SmartReader = null;

            if (iCard != null)
            {
                try
                {
                    SmartReader = iCard.ListReaders();
                }
                catch
                {
                    SmartReader = null;
                }
                if (SmartReader == null || SmartReader.Length == 0)
                {
                    SmartReader = new string[1];
                    SmartReader[0] = "No Reader found!";
                }
            }
            else
            {
                SmartReader = new string[1];
                SmartReader[0] = "No Reader found!";
            }
            return SmartReader;
        }

        /// <summary>
        /// Methode liefert die ATR der Karte.
        /// </summary>
        /// <returns>Das ATR der Karte als byte Array.</returns>
        public byte[] GetATR()
        {
            // Returns null unless a card is connected, and also when the attribute read throws.
            byte[] bATR = null;

            if (iCard != null && _CardInReader)
            {
                try
                {
                    bATR = iCard.GetAttribute(SCARD_ATTR_VALUE.ATR_STRING);
                }
                catch
                {
                    bATR = null;
                }
            }

            return bATR;
        }

        /// <summary>
        /// bData must already hold at least 4 bytes, because the reply is copied into the existing
        /// array, and a reply shorter than 4 bytes makes BlockCopy throw. Transmit is not wrapped
        /// in try, so its exceptions reach the caller. ErrorState is left as it was on success.
        /// </summary>
        public int GetATS(ref byte[] bData)
        {
            int iRet = (int)ChipcardErrors.NO_ERROR;

            if (iCard == null || !_CardInReader)
            {
                _ErrorState = ChipcardErrors.NO_CARD;
                iRet = (int)_ErrorState;
            }

            if (iRet == (int)ChipcardErrors.NO_ERROR)
            {
                APDUCommand cmd = new APDUCommand(0xFF, 0xCA, 0x01, 0x00, null, 4);

                APDUResponse resp = iCard.Transmit(cmd);

                if (resp.SW1 != 0x90 || resp.SW2 != 0x00)
                {
                    _ErrorState = ChipcardErrors.READ_ERROR;
                    iRet = (int)_ErrorState;
                }
                else
                {
                    byte[] tmp = resp.Data;
                    Buffer.BlockCopy(tmp, 0, bData, 0, 4);
                }
            }
            return iRet;
        }

        /// <summary>
        /// Methode schaltet den Beeper vom Kartenleser ein oder aus.
        /// </summary>
        /// <param name="Enable">Ist der Parameter = TRUE wird der Beeper eingeschaltet, bei FALSE ausgeschaltet.</param>
        /// <returns>0 nicht definiert.</returns>
        private int BuzzerControl(bool Enable)
        {
            // Tries up to three times and stops at 90 00. The result is that of the last attempt:
            // 0 on success, -2 for any other status word and -1 if Transmit threw.
            int iRet = (int)ChipcardErrors.NO_ERROR;

            APDUCommand cmd;


            if (Enable)
            {
                cmd = new APDUCommand(0xFF, 0x00, 0x52, 0xFF, null, 0); /* ACS Set Buzzer On [FF 00 52 FF 00] */
            }
            else
            {
                cmd = new APDUCommand(0xFF, 0x00, 0x52, 0x00, null, 0); /* ACS Set Buzzer Off [FF 00 52 00 00] */
            }

            System.Diagnostics.Trace.WriteLine("APDU No Buzzer: " + cmd.ToString());

            for (int i = 0; i < 3; i++)
            {
                try
                {
                    APDUResponse resp = iCard.Transmit(cmd);

                    if (resp.SW1 != 0x90 || resp.SW2 != 0x00)
                    {
                        iRet = -2;
                    }
                    else
                    {
                        iRet = (int)ChipcardErrors.NO_ERROR;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("Buzzer: " + ex.Message);
                    iRet = -1;
                }
            }
            return iRet;
        }

        /// <summary>
        /// Compares prefixes: the card ATR may be longer than the reference but not shorter. On a
        /// match _CardType becomes Type, which is why the call order in CheckAtrKnown decides the
        /// recorded type; e.g. a 20-byte ATR that begins with all 15 bytes of C_MifareAtr4K matches
        /// and sets Mifare4K.
        /// </summary>
        protected virtual bool CheckAtr(byte[] bAtr, byte[] MifareAtr, RfidCardType Type = RfidCardType.Mifare1K)
        {
            bool bRet = true;

            if (bAtr.Length < MifareAtr.Length)
            {
                return false;
            }

            for (int i = 0; i < MifareAtr.Length; i++)
            {
                if (bAtr[i] != MifareAtr[i])
                {
                    bRet = false;
                    break;
                }
            }
            if (bRet)
            {
                _CardType = Type;
            }
            return bRet;
        }

        /* getting the firmware version of the acr120 reader */
        protected void ACS_GetFirmwareVersion()
        {
            // The reply is not stored, so FirmwareVersion is not changed by this call. Any
            // exception is only traced, so the insert handler carries on.
            try
            {
                System.Diagnostics.Trace.WriteLine("Sending ACS_GetFirmwareVersion()");
                APDUCommand MyCommand = new APDUCommand(0xFF, 0x00, 0x48, 0x00, null, 0);
                iCard.Transmit(MyCommand);
                System.Diagnostics.Trace.WriteLine("Sended ACS_GetFirmwareVersion()");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception at ACS_GetFirmwareVersion(): " + ex.Message);
            }
        }

        protected void ACS_AutoATSGenerationOff()
        {
            // Sends a fixed reader command and ignores the reply; exceptions are only traced.
            try
            {
                System.Diagnostics.Trace.WriteLine("Sending ACS_AutoATSGenerationOff()");
                APDUCommand MyCommand = new APDUCommand(0xFF, 0x00, 0x51, 0x83, null, 0);
                iCard.Transmit(MyCommand);
                System.Diagnostics.Trace.WriteLine("Sended ACS_AutoATSGenerationOff()");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception at ACS_AutoATSGenerationOff(): " + ex.Message);
            }
        }

        protected void ACS_AntennaOff()
        {
            // Off and on differ only in the last data byte, 0x00 here and 0x01 in ACS_AntennaOn.
            // Neither checks the status word.
            try
            {
                System.Diagnostics.Trace.WriteLine("Sending ACS_AntennaOff()");
                APDUCommand MyCommand = new APDUCommand(0xFF, 0x00, 0x00, 0x00, new byte[] { 0xd4, 0x32, 0x01, 0x00 }, 0);
                iCard.Transmit(MyCommand);
                System.Diagnostics.Trace.WriteLine("Sended ACS_AntennaOff()");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception at ACS_AntennaOff(): " + ex.Message);
            }
        }

        protected void ACS_AntennaOn()
        {
            try
            {
                System.Diagnostics.Trace.WriteLine("Sending ACS_AntennaOn()");
                APDUCommand MyCommand = new APDUCommand(0xFF, 0x00, 0x00, 0x00, new byte[] { 0xd4, 0x32, 0x01, 0x01 }, 0);
                iCard.Transmit(MyCommand);
                System.Diagnostics.Trace.WriteLine("Sended ACS_AntennaOn()");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception at ACS_AntennaOn(): " + ex.Message);
            }
        }

    }
}
