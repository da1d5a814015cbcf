/*
 * Reads and writes Mifare cards through a PC/SC reader using the Subsembly SmartCard library. Open
 * registers card insert and remove handlers and starts the process-wide CardTerminalManager,
 * optionally limited to readers whose name contains a filter text. An inserted card is acquired,
 * its ATR is checked against a fixed prefix and its number is read; removal clears the card
 * handle. Block access needs keys from SetAuthentificationData, then AuthenticateToRead or
 * AuthenticateToWrite, then Read or Write. Results are 0 on success, otherwise mostly the int
 * value of the MifareErrors state kept in _ErrorState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Subsembly.SmartCard;

namespace VELSATO.RFID
{
    public class MifarePCSCReader : BasicChipReader
    {

        /// <summary>
        /// Holds the card from the last insertion that passed the ATR check. It is null when no
        /// card is present or after removal, and every card command checks it first.
        /// </summary>
        private CardHandle _aCard;
        private Boolean _ReaderStarted;
        /// <summary>
        /// Last error seen, updated by insertion handling and by each card command.
        /// </summary>
        private MifareErrors _ErrorState;
        /// <summary>
        /// Own copy of the keys. SetAuthentificationData replaces its contents and
        /// SendAuthenticationToReader searches it.
        /// </summary>
        MifareChipReaderData _KeyData;

        public MifarePCSCReader()
        {
            _aCard = null;
            _ReaderStarted = false;
            _ErrorState = MifareErrors.NO_ERROR;
            _KeyData = new MifareChipReaderData();
        }

        public bool CardInReader { get { return _aCard != null; } }
        /// <summary>
        /// Calls Close, which shuts down the shared CardTerminalManager if it is running.
        /// </summary>
        ~MifarePCSCReader()
        {
            this.Close();
            this._KeyData = null;
        }

        /// <summary>
        /// An empty filter keeps every registered reader. The result is true only when Startup
        /// returns more than zero; otherwise the manager is shut down again. Any exception gives
        /// false.
        /// </summary>
        Boolean StartupCardTerminalManager(String strFilterReader = "")
        {
            Boolean bfSuccess = false;
            try
            {
                CardTerminalRegistry oRegistry = new CardTerminalRegistry(false);
                oRegistry.LoadRegistry();
                oRegistry.AutoRegisterPcSc();
                // Readers whose assigned name does not contain the filter are collected first and
                // revoked in a second loop. This keeps the registry from changing while it is
                // being enumerated.
                if (strFilterReader != "")
                {
                    List<CardTerminalConfig> lstConfig = new List<CardTerminalConfig>();
                    lstConfig.Clear();
                    foreach (CardTerminalConfig termConfig in oRegistry) 
                    {
                        if (!termConfig.AssignedName.Contains(strFilterReader))
                        {
                            lstConfig.Add(termConfig);
                        }
                    }
                    foreach (CardTerminalConfig termConfig in lstConfig) 
                    {
                        oRegistry.Revoke(termConfig);
                    }
                    lstConfig.Clear();
                    lstConfig = null;
                }
                // Saving writes the filtered set back, so revoked readers are also missing from
                // the saved registry.
                oRegistry.SaveRegistry();
                int iStartupReturn = CardTerminalManager.Singleton.Startup(false);
                String[] strPortNames = CardTerminalManager.Singleton.GetSlotNames();
                if (iStartupReturn > 0)
                { bfSuccess = true;  }
                else 
                { CardTerminalManager.Singleton.Shutdown();}
            }

            catch
            {
                bfSuccess = false;
            }
            return bfSuccess;

        }

        void Singleton_CardRemovedEvent(object aSender, CardTerminalEventArgs aEventArgs)
        {
            _aCard = null;
        }

        void Singleton_CardInsertedEvent(object aSender, CardTerminalEventArgs aEventArgs)
        {
            this.HandleInsertedCard(aEventArgs.Slot);
        }

        /// <summary>
        /// A card that cannot be acquired leaves _aCard as it was and only records the error in
        /// _ErrorState.
        /// </summary>
        private void HandleInsertedCard(CardTerminalSlot aCardSlot)
        {
            byte[] MifareAtr = new byte[] {0x3B, 0x8F, 0x80, 0x01, 0x80, 0x4F, 0x0C, 0xA0, 0x00, 0x00, 0x03, 0x06, 0x03};
            CardActivationResult aResult;
            CardHandle NewCard = aCardSlot.AcquireCard(CardTypes.MEMORY_CARD, out aResult);
            if (aResult != CardActivationResult.OK)
            {
                // Without a card handle there is nothing to inspect, whatever the result code
                // says.
                if (NewCard == null)
                {
                    _ErrorState = MifareErrors.NO_CARD;
                    return;
                }

                switch (aResult)
                {
                    case CardActivationResult.UNPOWERED:
                        {
                            _ErrorState = MifareErrors.NO_CARD;
                            break;
                        }

                    case CardActivationResult.DEFECTIVE:
                        {
                            _ErrorState = MifareErrors.DEFECTIVE_CARD;
                            break;
                        }

                    case CardActivationResult.IN_USE:
                        {
                            _ErrorState = MifareErrors.READER_IN_USE;
                            break;
                        }
                    default:
                        {
                            _ErrorState = MifareErrors.NO_CARD_POWER;
                            break;
                        }
                }
                return;
            }
            
            byte[] bAtr = NewCard.GetATR();
            // Only cards whose ATR starts with MifareAtr are kept, and their number is read at
            // once into _CardNrId. A failed read still keeps the card but records READ_ERROR.
            if (CheckAtr(bAtr, MifareAtr))
            {
                _aCard = NewCard;
                if (ReadChipCardNumber() == 0)
                {
                    _ErrorState = MifareErrors.NO_ERROR;
                }
                else
                {
                    _ErrorState = MifareErrors.READ_ERROR;
                }
            }
            else
            {
                _aCard = null;
                _ErrorState = MifareErrors.UNKNOWN_CARD;
            }
        }

        

        /// <summary>
        /// Lists the names of all PC/SC readers in the registry without starting the manager. On
        /// any exception the array holds one message entry instead.
        /// </summary>
        public override string[] GetReaders()
        {

            String[] strPortNames;
            try
            {
                CardTerminalRegistry oRegistry = new CardTerminalRegistry(false);
                oRegistry.LoadRegistry();
                oRegistry.AutoRegisterPcSc();

                strPortNames = new string[oRegistry.Count];
                int iCnt = 0;
                foreach (CardTerminalConfig termConfig in oRegistry)
                {
                    strPortNames[iCnt] = termConfig.AssignedName;
                    iCnt++;
                }
            }

            catch
            {
                strPortNames = new String[1];
                strPortNames[0] = "No PC/SC Mifare Reader found!";
            }

            return strPortNames;

        }

        /// <summary>
        /// strPortName is the reader-name filter for StartupCardTerminalManager, not a serial port.
        /// After a successful start further calls do nothing and return 0. A failed start leaves
        /// _ReaderStarted false, so Open can be retried.
        /// </summary>
        public override int Open(string strPortName)
        {
            int iRetValue = 0;
            if (!_ReaderStarted)
            {
                // Removing the handlers before adding them keeps one of each when Open is retried.
                CardTerminalManager.Singleton.CardInsertedEvent -= new CardTerminalEventHandler(Singleton_CardInsertedEvent);
                CardTerminalManager.Singleton.CardRemovedEvent -= new CardTerminalEventHandler(Singleton_CardRemovedEvent);
                CardTerminalManager.Singleton.CardInsertedEvent += new CardTerminalEventHandler(Singleton_CardInsertedEvent);
                CardTerminalManager.Singleton.CardRemovedEvent += new CardTerminalEventHandler(Singleton_CardRemovedEvent);

                if (!StartupCardTerminalManager(strPortName))
                {
                    iRetValue = -1;
                }
                else
                {
                    
                    _ReaderStarted = true;
                }
            }
            return iRetValue;
        }
        /// <summary>
        /// Always returns 0. Exceptions while detaching or shutting down are ignored, and
        /// _ReaderStarted is reset so the next Open starts the manager again.
        /// </summary>
        public override int Close()
        {
            try
            {
                CardTerminalManager.Singleton.CardInsertedEvent -= new CardTerminalEventHandler(Singleton_CardInsertedEvent);
                CardTerminalManager.Singleton.CardRemovedEvent -= new CardTerminalEventHandler(Singleton_CardRemovedEvent);
                if (CardTerminalManager.Singleton.StartedUp)
                {
                    CardTerminalManager.Singleton.Shutdown();
                }
            }
            catch
            {
            }
            _ReaderStarted = false;
            return 0;
        }
        /// <summary>
        /// Makes up to three attempts, and a response without data counts as a failure. The first
        /// success stores the bytes as uppercase hex without separators; for example, 04 A2 1B FF
        /// becomes "04A21BFF". After three failures the result is (int)MifareErrors.READ_ERROR and
        /// _CardNrId is empty.
        /// </summary>
        public override int ReadChipCardNumber()
        {
            int iRetValue = 0;
            if (_aCard == null)
            {
                _ErrorState = MifareErrors.NO_CARD;
                iRetValue = (int)_ErrorState;
            }

            if (iRetValue == 0)
            {
                CardCommandAPDU Command = new CardCommandAPDU(0xFF, 0xCA, 0x00, 0x00, 4);

                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        CardResponseAPDU Response = _aCard.SendCommand(Command);
                        if (!Response.IsSuccessful || Response.Lr == 0)
                        {
                            _CardNrId = String.Empty;
                            _ErrorState = MifareErrors.READ_ERROR;
                            iRetValue = (int)_ErrorState;
                        }
                        else
                        {
                            byte[] baData = Response.GetData();
                            _CardNrId = BitConverter.ToString(baData).Replace("-", "");

                            _ErrorState = MifareErrors.NO_ERROR;
                            iRetValue = 0;
                            break;
                        }
                    }
                    catch
                    {
                        _CardNrId = String.Empty;
                        _ErrorState = MifareErrors.READ_ERROR;
                        iRetValue = (int)_ErrorState;

                    }
                }
            }
            return iRetValue;


        }
        /// <summary>
        /// The argument must be a MifareChipReaderData, or the cast throws. Existing keys are
        /// cleared first, so the call replaces rather than adds, and the key objects themselves are
        /// shared with the caller's list.
        /// </summary>
        public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            MifareChipReaderData MifareKeyData = (MifareChipReaderData)ChipreaderData;

            _KeyData.ClearKeys();
            _KeyData.PortName = MifareKeyData.PortName;
            foreach (MifareKey MK in MifareKeyData.Keys)
            {
                _KeyData.Keys.Add(MK);
            }
            return 0;
        }
        /// <summary>
        /// The matching key is first loaded into the reader and then used to authenticate the
        /// block. The second step runs only if the first returns 0.
        /// </summary>
        public override int AuthenticateToWrite(byte BlockNr, char KeyType, byte KeyNumber)
        {
            int iRetValue = 0;
            iRetValue = SendAuthenticationToReader(KeyType, KeyNumber);
            if (iRetValue == 0)
            {
                iRetValue = Authenticate(BlockNr, KeyType, KeyNumber);
            }
            return iRetValue;
        }
        /// <summary>
        /// Uses the same two steps, in the same order, as AuthenticateToWrite.
        /// </summary>
        public override int AuthenticateToRead(byte BlockNr, char KeyType, byte KeyNumber)
        {
            int iRetValue = 0;
            iRetValue = SendAuthenticationToReader(KeyType, KeyNumber);
            if (iRetValue == 0)
            {
                iRetValue = Authenticate(BlockNr, KeyType, KeyNumber);
            }
            return iRetValue;

        }
        /// <summary>
        /// Meant to follow a successful authentication of the block. NrOfBytes is cut to a byte for
        /// the request, and exactly NrOfBytes bytes are then copied from the response into bData,
        /// which must be at least that long. Exceptions from SendCommand are not caught here. A
        /// failed or empty response is reported as AUTH_ERROR.
        /// </summary>
        public override int Read(int iBlockNr, int NrOfBytes, byte[] bData)
        {
            int iRetValue = 0;
            if (_aCard == null)
            {
                _ErrorState = MifareErrors.NO_CARD;
                iRetValue = (int)_ErrorState;
            }
            if (iRetValue == 0)
            {
                CardCommandAPDU Command = new CardCommandAPDU(0xFF, 0xB0, 0x00, (byte)iBlockNr, (int)((byte)NrOfBytes));

                CardResponseAPDU Response = _aCard.SendCommand(Command);
                if (!Response.IsSuccessful || Response.Lr == 0)
                {
                    _ErrorState = MifareErrors.AUTH_ERROR;
                    iRetValue = (int)_ErrorState;
                }
                else
                {
                    byte[] baData = Response.GetData();
                    Buffer.BlockCopy(baData, 0, bData, 0, NrOfBytes);
                }
            }
            return iRetValue;
        }
        public override int Write(int iBlockNr, int NrOfBytes, byte[] bData)
        {
            int iRetValue = 0;
            if (_aCard == null)
            {
                _ErrorState = MifareErrors.NO_CARD;
                iRetValue = (int)_ErrorState;
            }
            if (iRetValue == 0)
            {
                // The block number takes the fourth APDU byte, and the byte count, truncated to a
                // byte, is passed together with the data.
                CardCommandAPDU Command = new CardCommandAPDU(0xFF, 0xD6, 0x00, (byte)iBlockNr, bData, (int)((byte)NrOfBytes));

                CardResponseAPDU Response = _aCard.SendCommand(Command);
                // Any unsuccessful status is reported as AUTH_ERROR, as in Read.
                if (!Response.IsSuccessful)
                {
                    _ErrorState = MifareErrors.AUTH_ERROR;
                    iRetValue = (int)_ErrorState;
                }
            }
            return iRetValue;
        }

        /// <summary>
        /// Searches _KeyData for entries with exactly this KeyType and KeyNumber; the char
        /// comparison here is case-sensitive, unlike in Authenticate. Each match sends the first
        /// six key bytes with the key number, stopping at the first rejected one. If nothing
        /// matches, the result is -1010.
        /// </summary>
        private int SendAuthenticationToReader(char KeyType, byte KeyNumber)
        {
            CardCommandAPDU Command;
            CardResponseAPDU Response;
            Byte[] Key = new Byte[6];
            Boolean bfKeyNumberNotFound = false;
            int iRetValue = 0;
            if (_aCard == null)
            {
                _ErrorState = MifareErrors.NO_CARD;
                iRetValue = (int)_ErrorState;
            }
            if (iRetValue == 0)
            {
                foreach (MifareKey MK in _KeyData.Keys)
                {
                    if ((KeyType == MK.KeyType) && (KeyNumber == MK.KeyNumber))
                    {
                        // Set true once any key matches; checked after the loop.
                        bfKeyNumberNotFound = true;
                        Key = new byte[6];
                        Buffer.BlockCopy(MK.KeyByte, 0, Key, 0, 6);
                        Command = new CardCommandAPDU(0xFF, 0x82, 0x00, MK.KeyNumber, Key);
                        Response = _aCard.SendCommand(Command);
                        if (!Response.IsSuccessful)
                        {
                            _ErrorState = MifareErrors.AUTH_ERROR;
                            iRetValue = (int)_ErrorState;
                        }
                        if (iRetValue != 0)
                        {
                            break;
                        }
                    }

                }
                if (!bfKeyNumberNotFound)
                {
                    iRetValue = -1010;
                }
            }
            return iRetValue;

        }

        /// <summary>
        /// Sends the block number, a key-type byte and the key number already loaded by
        /// SendAuthenticationToReader. 'A' or 'a' gives 0x60; any other character, not only 'B',
        /// gives 0x61.
        /// </summary>
        private int Authenticate(byte BlockNr, char KeyType, byte KeyNumber)
        {
            CardCommandAPDU Command;
            CardResponseAPDU Response;
            Byte[] Key = new Byte[5];
            int iRetValue = 0;
            if (_aCard == null)
            {
                _ErrorState = MifareErrors.NO_CARD;
                iRetValue = (int)_ErrorState;
            }

            if (iRetValue == 0)
            {
                Key[0] = 0x01;
                Key[1] = 0x00;
                Key[2] = BlockNr;
                if ((KeyType == 'A') || (KeyType == 'a'))
                {
                    Key[3] = 0x60;
                }
                else
                {
                    Key[3] = 0x61;
                }
                Key[4] = KeyNumber;
                Command = new CardCommandAPDU(0xFF, 0x86, 0x00, 0x00, Key);
                Response = _aCard.SendCommand(Command);
                if (!Response.IsSuccessful)
                {
                    _ErrorState = MifareErrors.AUTH_ERROR;
                    iRetValue = (int)_ErrorState;
                }

            }
            return iRetValue;



        }
        /// <summary>
        /// Compares only a prefix. A shorter ATR fails, while a longer one passes when its first
        /// MifareAtr.Length bytes match, so the 13 reference bytes followed by more bytes still
        /// match.
        /// </summary>
        private bool CheckAtr(Byte[] bAtr, Byte[] MifareAtr)
        {
            Boolean bfAtrFound = true;
            if (bAtr.Length < MifareAtr.Length)
            {
                return false;
            }
            for (int i = 0; i < MifareAtr.Length; i++)
            {
                if (bAtr[i] != MifareAtr[i])
                {
                    bfAtrFound = false;
                    break;
                }
            }
            return bfAtrFound;
        }
    }
}
