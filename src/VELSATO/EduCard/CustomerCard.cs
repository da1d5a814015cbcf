/*
 * Drives a customer smart card over PC/SC: Activate connects to a card in a reader and keeps the
 * handle plus an 8-byte card number from the ATR, and Deactivate disconnects. Every command is an
 * APDU byte array sent by PCSCRequest, which wraps the exchange in a PC/SC transaction, stores the
 * status word in SW1SW2 and throws AcosErrorException unless it equals SW1SW2_NORMAL. Files are
 * reached with SelectFile, and data moves in chunks of at most MAXBYTES. Protected writes, reads
 * and lock changes first run Authenticate, which opens a TerminalCard on the reader stored by the
 * two-argument Activate and relays challenge and cryptogram between both cards.
 */
using System;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Security.Policy;

namespace EduCardLibrary{
    /// <summary>
    /// SCardReaderState and SW1SW2 are static members of SCard, since Info reads them through the
    /// class name, so every instance shares the reader states and the last status word.
    /// </summary>
    internal class CustomerCard : SCard{

        /// <summary>
        /// PC/SC handle of the open connection that every APDU here goes through; IntPtr.Zero means
        /// not connected, which Deactivate and the finalizer check before disconnecting.
        /// </summary>
        IntPtr CardHandle = IntPtr.Zero;
        /// <summary>
        /// Filled by Activate from bytes 11 to 18 of the reader's ATR buffer and handed to the
        /// terminal card in Authenticate.
        /// </summary>
        byte[] CardNumber = new byte[8];
        /// <summary>
        /// Largest piece sent in one read or write command; it stays below 255 so the single length
        /// byte of UpdateBinary and ReadBinary never overflows, and a 100-byte read plus two status
        /// bytes fits the 128-byte read buffers.
        /// </summary>
        const int MAXBYTES = 100;
        /// <summary>
        /// Set by SCardConnect; PCSCRequest sends with the T=1 header regardless.
        /// </summary>
        uint AP; //Selected Aktive Protocol

        /// <summary>
        /// Reader index of the terminal card used by the authenticated operations; the one-argument
        /// Activate sets it to -1 and only the two-argument overload stores a real reader.
        /// </summary>
        int TcReaderNumber;

        /// <summary>
        /// Connects to the card in the given reader and returns false; connection failures throw
        /// Win32Exception. It first polls the reader's in-use flag, then retries the connect, each
        /// stage getting up to ten tries 500 ms apart.
        /// </summary>
        internal bool Activate (int ReaderNumber) {

            int c;
            int d;
            int rc;

            Debug.WriteLine(Convert.ToString(DateTime.Now) + "." + String.Format("{0:d3}", DateTime.Now.Millisecond) + " Activate Status 1: " + String.Format("{0:x8}", SCardReaderState[ReaderNumber].dwEventState));

            // If the in-use flag is still set after the tenth check, the code goes on to connect
            // anyway.
            for (c = 0; c < 10; c++)
            {
                if (0 == (SCard.SCARD_STATE_INUSE & SCardReaderState[ReaderNumber].dwEventState)) break;
                Debug.WriteLine("I am sleeping");
                Thread.Sleep(500);
            }

            Debug.WriteLine(Convert.ToString(DateTime.Now) + "." + String.Format("{0:d3}", DateTime.Now.Millisecond) + " Activate Status 2: " + String.Format("{0:x8}", SCardReaderState[ReaderNumber].dwEventState));

            for(d = 0; d < 10; d++){

                // Requests shared access and only the T=1 protocol, matching the T=1 header
                // PCSCRequest sends.
                rc = SCardConnect(hContext, SCardReaderState[ReaderNumber].szReader, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T1, out CardHandle, out AP);

                if (0 == rc) break;
                // On the tenth failure the last PC/SC code is thrown as a Win32Exception; earlier
                // failures sleep 500 ms and retry.
                if (d == 9) throw new Win32Exception(rc);
                Debug.WriteLine("I am sleeping in SCardConnect");
                Thread.Sleep(500);
            }

            // -1 marks that no terminal card reader is known; the two-argument overload overwrites
            // it after this call returns.
            TcReaderNumber = -1;

            // Copies from the rgbAtr array whatever the actual ATR length is; BlockCopy throws if
            // that array holds fewer than 19 bytes.
            Buffer.BlockCopy(SCardReaderState[ReaderNumber].rgbAtr, 11, CardNumber, 0, 8);

            return false;
        }

        /// <summary>
        /// Calls the one-argument Activate first because that resets TcReaderNumber to -1; storing
        /// the terminal reader afterwards keeps it for WriteFile, ReadFileWithKeys and LockFile.
        /// </summary>
        internal bool Activate(int CcReaderNumber, int TcReaderNumber){
            Activate(CcReaderNumber);
            this.TcReaderNumber = TcReaderNumber;
            Debug.WriteLine(Convert.ToString(DateTime.Now) + "." +  String.Format("{0:d3}", DateTime.Now.Millisecond) + " KK activated");

            return false;
        }

        /// <summary>
        /// Disconnects a connection left open; a Win32Exception from SCardDisconnect is swallowed
        /// because an exception escaping a finalizer ends the process.
        /// </summary>
        ~CustomerCard(){
            try {
                Deactivate();
            }
            catch (Win32Exception) {
            }
        }

        /// <summary>
        /// Can be called repeatedly: after a successful disconnect the handle is zeroed and later
        /// calls do nothing. If SCardDisconnect fails it throws and leaves the handle set, so the
        /// finalizer tries again.
        /// </summary>
        internal bool Deactivate () {
                    
            if(CardHandle != IntPtr.Zero) {
                Debug.WriteLine(Convert.ToString(DateTime.Now) + "." +  String.Format("{0:d3}", DateTime.Now.Millisecond) + " KK deactivated");
                int rc = SCardDisconnect (CardHandle, SCARD_LEAVE_CARD);
                if(0 != rc) {
                    throw new Win32Exception(rc);
                }
                CardHandle = IntPtr.Zero;
            }
            return false;
        }

        /// <summary>
        /// Sends READ RECORD for record 1 of the currently selected file with Count as the expected
        /// length byte; Count above 255 makes Convert.ToByte throw OverflowException. The data
        /// lands in the caller's Response array.
        /// </summary>
        private bool ReadRecord (byte[] Response, out int ResponseLength, int Count) {

            byte[] Request = {0x00, 0xB2, 0x01, 0x04, 0x00};
            int RequestLength = 5;

            Request[4] = Convert.ToByte(Count);
            PCSCRequest(Request, RequestLength, ref Response, out ResponseLength);
            return false;
        }

        /// <summary>
        /// Reads one of eight 24-bit counters into Balance and returns false; a Counter outside 1
        /// to 8 returns true with Balance 0. Counters 1 to 6 are EFs 1 to 6 under DF 0xDF82,
        /// counters 7 and 8 are EFs 3 and 4 under DF 0xDF90. Example: Counter 7 selects the master
        /// file, 0xDF90, then EF 0x0003, and record bytes 00 01 2C give Balance 300.
        /// </summary>
        internal bool GetCounter(out uint Balance, uint Counter) {

            byte[] Response = new byte[6];
            int ResponseLength = Response.Length;
            Balance = 0;

            if (Counter < 1 || Counter > 8) { return true; }

            SelectFile(KEYS.MASTERFILE);

            if (Counter > 6) {
                SelectFile(0xDF90);
                Counter -= 4;
            }
            else {
                SelectFile(0xDF82);
            }
      
            // The counter number itself is the EF ID, so this must come after the DF selection.
            SelectFile(Counter);                
            ReadRecord(Response, out ResponseLength, 3);
            
            // The six-byte buffer holds the three data bytes and the two status bytes.
            Balance = Convert.ToUInt32((Response[0] << 16) + (Response[1] << 8) + (Response[2]));
            
            return false;
        }

        /// <summary>
        /// Writes DataLength bytes of Data from Position onward, in pieces of at most MAXBYTES.
        /// EfId 0 skips the selection and writes to whatever file is currently selected. Example:
        /// DataLength 250 and Position 0 send 100 bytes at 0, 100 at 100 and 50 at 200; DataLength
        /// 0 or less sends nothing.
        /// </summary>
        internal bool WritePreselectedFile (uint EfId, byte[] Data, int DataLength, int Position) {

            if(EfId != 0) {
                SelectFile(EfId);
            }

            int RemainingDataLength = DataLength;
            int WritingDataLength;
            int BufferIndex = 0;
            // Reused for every piece; UpdateBinary copies only the first WritingDataLength bytes,
            // so leftovers from a longer earlier piece are never sent.
            byte[] TempData = new byte[MAXBYTES];

            while(RemainingDataLength > 0){
                if(RemainingDataLength > MAXBYTES) {
                    WritingDataLength = MAXBYTES;
                    RemainingDataLength -= MAXBYTES;
                }
                else {
                    WritingDataLength = RemainingDataLength;
                    RemainingDataLength = 0;
                }
                Buffer.BlockCopy(Data, BufferIndex, TempData, 0, WritingDataLength);
                UpdateBinary(EfId, TempData, Position, WritingDataLength);
                Position += WritingDataLength;
                BufferIndex += WritingDataLength;
            }
            return false;
        }

        /// <summary>
        /// Like WritePreselectedFile but requires mutual authentication with the given key IDs
        /// first. A TerminalCard is opened on TcReaderNumber only for the authentication and is
        /// deactivated in finally even if Authenticate throws; a true result throws
        /// TransactionErrorException before anything is written. The data goes to the file
        /// Authenticate left selected.
        /// </summary>
        internal bool WriteFileWithKeys (int MfId, uint DfId, uint EfId, byte KkKeyId, byte TkKeyId, byte[] Data, int DataLength, int Position) {

            bool AuthError = true;

            // Only the master file is chosen here; the DF and EF are selected inside Authenticate.
            if (MfId != 0) {
                SelectFile(KEYS.MASTERFILE);
            }

            TerminalCard Tk = new TerminalCard();
            try {
                Tk.Activate(TcReaderNumber);
                AuthError = Authenticate(Tk, KkKeyId, TkKeyId, DfId, EfId);
            }
            finally {
                Tk.Deactivate();
            }

            if (AuthError) {
                throw new TransactionErrorException("Die gegenseitige Authentisierung ist fehlgeschlagen!");
            }

            int RemainingDataLength = DataLength;
            int WritingDataLength;
            int BufferIndex = 0;
            byte[] TempData = new byte[MAXBYTES];

            while (RemainingDataLength > 0) {
                if (RemainingDataLength > MAXBYTES) {
                    WritingDataLength = MAXBYTES;
                    RemainingDataLength -= MAXBYTES;
                }
                else {
                    WritingDataLength = RemainingDataLength;
                    RemainingDataLength = 0;
                }
                Buffer.BlockCopy(Data, BufferIndex, TempData, 0, WritingDataLength);
                UpdateBinary(EfId, TempData, Position, WritingDataLength);
                Position += WritingDataLength;
                BufferIndex += WritingDataLength;
            }
            return false;
        }

        /// <summary>
        /// Same flow as WriteFileWithKeys, but the key pair comes from DfId and EfId: DF_AUSWEIS
        /// with EF_ID or EF_GUELT picks the matching terminal and card keys. Any other combination,
        /// 0xDF81 included, leaves both key IDs at 0 and authenticates with those.
        /// </summary>
        internal bool WriteFile(int MfId, uint DfId, uint EfId, byte[] Data, int DataLength, int Position) {

            bool Error = true;
            byte TkKeyId = 0;
            byte KkKeyId = 0;

            if (MfId != 0) {
                SelectFile(KEYS.MASTERFILE);
            }

            switch (DfId) {
                case KEYS.DF_AUSWEIS:
                    switch (EfId) {
                        case KEYS.EF_ID:
                            TkKeyId = KEYS.KM_W_ID;
                            KkKeyId = KEYS.KID_KD_W_ID;
                            break;
                        case KEYS.EF_GUELT:
                            TkKeyId = KEYS.KM_W_GUELT;
                            KkKeyId = KEYS.KID_KD_W_GUELT;
                            break;
                    }
                    break;
                case 0xDF81:
                    break;
            }

            TerminalCard Tk = new TerminalCard();
            try {
                Tk.Activate(TcReaderNumber);
                Error = Authenticate(Tk, KkKeyId, TkKeyId, DfId, EfId);
            }
            finally {
                Tk.Deactivate();
            }

            if (Error) {
                throw new TransactionErrorException("Die gegenseitige Authentisierung ist fehlgeschlagen!");
            }

            int RemainingDataLength = DataLength;
            int WritingDataLength;
            int BufferIndex = 0;
            byte[] TempData = new byte[MAXBYTES];

            while (RemainingDataLength > 0) {
                if (RemainingDataLength > MAXBYTES) {
                    WritingDataLength = MAXBYTES;
                    RemainingDataLength -= MAXBYTES;
                }
                else {
                    WritingDataLength = RemainingDataLength;
                    RemainingDataLength = 0;
                }
                Buffer.BlockCopy(Data, BufferIndex, TempData, 0, WritingDataLength);
                UpdateBinary(EfId, TempData, Position, WritingDataLength);
                Position += WritingDataLength;
                BufferIndex += WritingDataLength;
            }
            return false;
        }

        /// <summary>
        /// Sends SELECT with a two-byte file ID, high byte first, replacing the 3F 00 in the
        /// template; example 0xDF81 gives the bytes DF 81. IDs above 0xFFFF make Convert.ToByte
        /// throw. It returns false; a card refusal arrives as AcosErrorException from PCSCRequest.
        /// </summary>
        private bool SelectFile (uint File_ID) {

            byte[] Request= {0x00, 0xA4, 0x00, 0x00, 0x02, 0x3F, 0x00};
            int RequestLength = Request.Length;
            byte[] Response = new byte[16];
            int ResponseLength = Response.Length;

            Request[5] = Convert.ToByte(File_ID >> 8);
            Request[6] = Convert.ToByte(File_ID & 0xFF);

            PCSCRequest(Request, RequestLength, ref Response, out ResponseLength);
            return false;
        }

        /// <summary>
        /// Sends one APDU and checks its status word. Begin and end transaction bracket the
        /// exchange so no other PC/SC client interleaves commands; the transaction is ended before
        /// the transmit result is checked, so a failed transmit does not leave it open. Response
        /// must be large enough for the reply, whose last two received bytes are taken as the
        /// status word.
        /// </summary>
        private bool PCSCRequest(byte[] Request, int RequestLength, ref byte[] Response, out int ResponseLength){

            int rc = SCardBeginTransaction(CardHandle);
            if (0 != rc) {
                throw new Win32Exception(rc);
            }

            SCARD_IO_REQUEST ioRequest = new SCARD_IO_REQUEST();
            ioRequest.dwProtocol = SCARD_PROTOCOL_T1;
            // Size in bytes of SCARD_IO_REQUEST, two 32-bit fields.
            ioRequest.cbPciLength = 8;
            uint RecvLength = 0;

            String TempString = Convert.ToString(DateTime.Now) + "." + String.Format("{0:d3}", DateTime.Now.Millisecond) + " KK PCSC Request: ";
            // Logs the whole Request array in hex, which for the oversized buffers some callers
            // pass includes zero bytes after RequestLength.
            for(int b = 0; b < Request.Length; b++) {
                TempString += String.Format("{0:X2}", Request[b]);
            }
            Debug.WriteLine(TempString);

            // -----------------------------------------------------------------------------------------------------
            // Transmit (Request -> Card)
            // -----------------------------------------------------------------------------------------------------
            rc = SCardTransmit(CardHandle, ref ioRequest, Request, RequestLength, RecvLength, Response, out ResponseLength);
            // Only the bytes actually received are logged.
            TempString = Convert.ToString(DateTime.Now) + "." + String.Format("{0:d3}", DateTime.Now.Millisecond) + " KK PCSC Response: ";
            for (int b = 0; b < ResponseLength; b++) {
                TempString += String.Format("{0:X2}", Response[b]);
            }
            Debug.WriteLine(TempString);

            SCardEndTransaction(CardHandle, SCARD_LEAVE_CARD);

            // PInvoke-Return Error Handling
            if (0 != rc) {
                throw new Win32Exception(rc);
            }

            // Antwortbytes sw1, sw2 dekodieren
            SW1SW2 = Convert.ToUInt16((Response[ResponseLength - 2] << 8) + (Response[ResponseLength - 1]));

            // A response shorter than two bytes makes the status-word indexing above throw
            // IndexOutOfRangeException. Any other status than SW1SW2_NORMAL, such as 62 84 which
            // becomes 0x6284, is thrown as AcosErrorException after SW1SW2 has been stored.
            if (SW1SW2 != SW1SW2_NORMAL) {
                throw new AcosErrorException("PCSCRequest meldet ACOS Fehler ", SW1SW2);
            }

            return false;
        }

        /// <summary>
        /// Builds the write command for one piece: a five-byte header with the offset in P1/P2 and
        /// the length in the fifth byte, followed by the data. Example: Position 300 with 50 bytes
        /// gives P1 0x01, P2 0x2C, length 0x32 and a 55-byte request. A Position of 65536 or more,
        /// or DataLength above 255, makes Convert.ToByte throw.
        /// </summary>
        private bool UpdateBinary (uint EfId, byte[] Data, int Position, int DataLength) {

            int Response_Length = 32;
            byte[] Response = new byte[32];

            byte[] TempRequest = {0x00, 0xD6, 0x00, 0x00, 0x00};
            int Request_Length = TempRequest.Length;
            byte[] Request = new Byte[DataLength + Request_Length];
            // TempRequest only supplies the header length of 5; the header bytes are set one by
            // one below.
            for (int i = 0; i < DataLength; i++) Request[Request_Length + i] = Data[i];

            Request[0] = 0x00;
            Request[1] = 0xD0;

            // Das MSB des Arrays Request bennennt die Positionaddresse
            Request[2] = Convert.ToByte(Position / 256);
            Request[3] = Convert.ToByte(Position % 256);

            // Das LSB des Arrays Request bennennt die Anzahl der zu schreibenden Bytes
            Request[4] = Convert.ToByte(DataLength);

            // Total length sent is the header plus the data.
            Request_Length += DataLength;

            PCSCRequest(Request, Request_Length, ref Response, out Response_Length);

            return false;
        }

        /// <summary>
        /// Runs mutual authentication between this card and Tk; returns false on success, true when
        /// the card's answer does not match. GetAuflage runs first because it selects 0xDF81 and EF
        /// 0x02 itself; only then are DfId and EfID selected, staying selected for the caller's
        /// following read or write. The card's 8-byte data and challenge go to Tk, whose answer is
        /// 16 expected bytes plus a 24-byte key cryptogram; the cryptogram goes back to this card,
        /// whose 16-byte reply must equal the expected bytes.
        /// </summary>
        internal bool Authenticate(TerminalCard Tk, byte KkKeyId, byte TkKeyId, uint DfId, uint EfID) {

            byte[] ServiceSector = new byte[8];
            byte[] TerminalChallange = new byte[8];
            byte[] TerminalResponse = new byte[16];
            byte[] KeyCryptogram = new byte[24];
            byte[] CardResponse = new byte[256];
            int CardResponseLength = CardResponse.Length;

            bool Ret;
            uint IntTkDfId;
            uint Auflage;

            int Counter;
            int CardCounter;

            //   Get Auflage
            GetAuflage(out Auflage);

            SelectFile(DfId);
            try{
                SelectFile(EfID);
            }
            catch(AcosErrorException ae) {
                // Status 0x6284 from selecting the EF is accepted and the flow goes on; any other
                // card status is thrown again with the same message and status word.
                if (ae.SW1SW2 != 0x6284) {
                    throw new AcosErrorException(ae.Message, ae.SW1SW2);
                }
            }

            CardResponseLength = CardResponse.Length;
            GetCardDataRequest(CardResponse, out CardResponseLength);

            Buffer.BlockCopy(CardResponse, 0, ServiceSector, 0, 8);
            CardResponseLength = CardResponse.Length;

            GetChallangeRequest(CardResponse, out CardResponseLength);

            Buffer.BlockCopy(CardResponse, 0, TerminalChallange, 0, 8);
         
            // Tk turns the Auflage into the ID of its own DF, which is then selected under its
            // master file before the request.
            Tk.GetAuflage(Auflage, out IntTkDfId);
            Tk.SelectFile(KEYS.MASTERFILE);
            Ret = Tk.SelectFile(IntTkDfId);
            CardResponseLength = CardResponse.Length;
            Tk.MutAuthRequest(CardNumber, IntTkDfId, TkKeyId, ServiceSector, TerminalChallange, CardResponse, out CardResponseLength);

            Counter = 0;
            CardCounter = 0;

            // Response bytes 0 to 15 become TerminalResponse and 16 to 39 KeyCryptogram;
            // CardCounter carries on across both loops.
            for (; Counter < 16; Counter++, CardCounter++) TerminalResponse[Counter] = CardResponse[CardCounter];
            for (Counter = 0; Counter < 24; Counter++, CardCounter++) KeyCryptogram[Counter] = CardResponse[CardCounter];
            
            CardResponseLength = CardResponse.Length;
            // Reuses CardResponse for this card's answer, overwriting Tk's reply, which is why
            // both parts were copied out first.
            MutualAuthenticateRequest(KkKeyId, KeyCryptogram, KeyCryptogram.Length, ref CardResponse, out CardResponseLength);

            // Any differing byte among the first 16 means failure and returns true.
            for (Counter = 0; Counter < 16; Counter++) if (TerminalResponse[Counter] != CardResponse[Counter]) return true;
            
            return false;
        }

        /// <summary>
        /// Builds the card's mutual-authentication command: header 80 8A 45 with KkKeyId in P2 and
        /// length 0x18, the Data bytes, then an expected length of 0x10. With the 24-byte
        /// cryptogram the request is 30 bytes; the 64-byte buffer limits DataLength to 58.
        /// </summary>
        private bool MutualAuthenticateRequest(byte KkKeyId, byte[] Data, int DataLength, ref byte[] Response, out int ResponseLength) {

            byte[] Request = new byte[64];
            byte[] StaticRequest = {0x80, 0x8A, 0x45, 0x00, 0x18};

            int RequestLength = 5;
            StaticRequest[3] = KkKeyId; 

            Buffer.BlockCopy(StaticRequest, 0, Request, 0, StaticRequest.Length);
     
            for (int i = 0; i < DataLength; i++, RequestLength++) Request[RequestLength] = Data[i];
            Request[RequestLength++] = 0x10;
    
            PCSCRequest(Request, RequestLength, ref Response, out ResponseLength);

            return false;
        }

        /// <summary>
        /// Reads three bytes at offset 0 of EF 0x02 under DF 0xDF81, starting from the master file,
        /// and returns them as a 24-bit big-endian number through TkDfId; example 00 01 F4 gives
        /// 500. EF 0x02 stays selected afterwards.
        /// </summary>
        private bool GetAuflage(out uint TkDfId) {

            byte[] Response = new byte[5];
            int ResponseLength = Response.Length;

            ReadFile(0x3F00, 0xDF81, 0x02, Response, out ResponseLength, 3, 0);

            TkDfId = ((uint)Response[0] << 16) + ((uint)Response[1] << 8) + ((uint)Response[2]);
            return false;
        }

        /// <summary>
        /// Sends 80 F6 expecting 8 bytes; Authenticate takes the first 8 response bytes as
        /// ServiceSector.
        /// </summary>
        private bool GetCardDataRequest(byte[] Response, out int ResponseLength) {

            byte[] Request = {0x80, 0xF6, 0x00, 0x00, 0x08};

            PCSCRequest(Request, Request.Length, ref Response, out ResponseLength);
            return false;
        }

        /// <summary>
        /// Sends GET CHALLENGE for 8 bytes, which Authenticate forwards to the terminal card.
        /// </summary>
        internal bool GetChallangeRequest(byte[] Response, out int ResponseLength) {

            byte[] Request = {0x00, 0x84, 0x00, 0x00, 0x08};

            PCSCRequest(Request, Request.Length, ref Response, out ResponseLength);
            return false;
        }

        /// <summary>
        /// Authenticates like WriteFileWithKeys, then reads DataLength bytes from the file
        /// Authenticate selected, at most MAXBYTES per ReadBinary call. DataLength is clamped to
        /// Data.Length; if it is 0 or less no read happens and the method returns true, otherwise
        /// false.
        /// </summary>
        internal bool ReadFileWithKeys(uint MfId, uint DfId, uint EfId, byte KkKeyId, byte TkKeyId, byte[] Data, out int ResponseLength, int DataLength, int Position) {

            bool Ret = true;
            bool AuthError = true;

            if (MfId != 0) {
                SelectFile(KEYS.MASTERFILE);
            }

            TerminalCard Tk = new TerminalCard();
            try {
                Tk.Activate(TcReaderNumber);
                AuthError = Authenticate(Tk, KkKeyId, TkKeyId, DfId, EfId);
            }
            finally {
                Tk.Deactivate();
            }

            if (AuthError) {
                throw new TransactionErrorException("Die gegenseitige Authentisierung ist fehlgeschlagen!");
            }

            if (DataLength > Data.Length) DataLength = Data.Length;
            int RemainingDataLength = DataLength;
            int BufferIndex = 0;
            int CopyLength;

            int TempDataSize = Data.Length;
            ResponseLength = 0;
            while (RemainingDataLength > 0) {
                if (RemainingDataLength > MAXBYTES) {
                    CopyLength = MAXBYTES;
                    RemainingDataLength -= MAXBYTES;
                }
                else {
                    CopyLength = RemainingDataLength;
                    RemainingDataLength = 0;
                }
                // 128 bytes hold a 100-byte piece plus its two status bytes.
                byte[] TempData = new byte[128];
                int TempResponseLength = TempData.Length;
                Ret = ReadBinary(TempData, out TempResponseLength, Position, CopyLength);
                if (Ret) {
                    break;
                }
                // ResponseLength counts data bytes only for pieces before the last; the last piece
                // adds its status bytes too. Example: DataLength 150 gives 100 then 50 + 2, so
                // ResponseLength is 152 while 150 bytes are copied.
                if (RemainingDataLength > 0) {
                    ResponseLength += TempResponseLength - 2;
                }
                else {
                    ResponseLength += TempResponseLength;
                }
                for (int i = 0; i < (TempResponseLength - 2); i++) {
                    Data[i + BufferIndex] = TempData[i];
                }
                // Position and BufferIndex advance by the bytes actually returned, not by
                // CopyLength.
                Position += TempResponseLength - 2;
                BufferIndex += TempResponseLength - 2;
            }
            return Ret;
        }

        /// <summary>
        /// Selects the master file, DF and EF in that order, skipping any level whose ID is 0, then
        /// reads like ReadFileWithKeys without authentication; IEPNummer passes MfId 0 so its DF is
        /// selected from the current position. With all three IDs 0 and DataLength 0 or less it
        /// returns true, otherwise false, since SelectFile and ReadBinary report card errors by
        /// throwing.
        /// </summary>
        internal bool ReadFile(uint MfId, uint DfId, uint EfId, byte[] Data, out int ResponseLength, int DataLength, int Position) {

            bool Ret = true;

            if (MfId != 0) {
                Ret = SelectFile(KEYS.MASTERFILE);
                if (Ret) {
                    ResponseLength = 0;
                    return Ret;
                }
            }

			if (DfId != 0) {
                Ret = SelectFile(DfId);
                if (Ret) {
                    ResponseLength = 0;
                    return Ret;
                }
            }

			if (EfId != 0) {
                Ret = SelectFile(EfId);
                if (Ret) {
                    ResponseLength = 0;
                    return Ret;
                }
            }

            if (DataLength > Data.Length) DataLength = Data.Length;
            int RemainingDataLength = DataLength;
            int BufferIndex = 0;
            int CopyLength;
            int TempDataSize = Data.Length;
            ResponseLength = 0;

            while (RemainingDataLength > 0) {
                if (RemainingDataLength > MAXBYTES) {
                    CopyLength = MAXBYTES;
                    RemainingDataLength -= MAXBYTES;
                }
                else {
                    CopyLength = RemainingDataLength;
                    RemainingDataLength = 0;
                }
                byte[] TempData = new byte[128];
                int TempResponseLength = TempData.Length;
                Ret = ReadBinary(TempData, out TempResponseLength, Position, CopyLength);

                if(Ret){
                    break;
                }

                if (RemainingDataLength > 0) {
                    ResponseLength += TempResponseLength - 2;
                }
                else {
                    ResponseLength += TempResponseLength;
                }

                for (int i = 0; i < (TempResponseLength - 2); i++) {
                    Data[i+BufferIndex] = TempData[i];
                }
                Position += TempResponseLength - 2;
                BufferIndex += TempResponseLength - 2;
            }
            return Ret;
        }

        /// <summary>
        /// Sends READ BINARY with the offset in P1/P2 and Count as expected length; example Start
        /// 300, Count 100 gives P1 0x01, P2 0x2C, Le 0x64. Start from 65536 or Count above 255
        /// makes Convert.ToByte throw.
        /// </summary>
        private bool ReadBinary(byte[] Response, out int ResponseLength, int Start, int Count) {

            byte[] Request = {0x00, 0xB0, 0x00, 0x00, 0x00};
            int RequestLength = Request.Length;
     
            Request[2] = Convert.ToByte(Start / 256);
            Request[3] = Convert.ToByte(Start % 256);
            Request[4] = Convert.ToByte(Count);

            PCSCRequest(Request, RequestLength, ref Response, out ResponseLength);
            return false;
        }

        /// <summary>
        /// Builds a 21-byte command: header 80 36 with KkKeyID in P2 and length 0x0F, then 3 amount
        /// bytes, 4 MAC bytes, 8 RIfd bytes (15 in all) and a trailing 00. Shorter Amount, MacIfd
        /// or RIfd arrays throw IndexOutOfRangeException. No file is selected here, and the card's
        /// reply is left in Response.
        /// </summary>
        internal bool SecureIncrease(byte KkKeyID, byte[] Amount, byte[] MacIfd, byte[] RIfd, ref byte[] Response, out int ResponseLength) {

            byte[] Request = new byte[32];

            //Increase CLA & INS & P1 & P2 & LIDat
            byte[] StaticRequest = {0x80, 0x36, 0x00, 0x00, 0x0F};
            StaticRequest[3] = KkKeyID; //KkKeyID

            int RequestLength = 0;
            int HeaderIndex = 0;
            int AmountLength = 0;
            int MacIndex = 0;
            int RifdIndex = 0;

            for (HeaderIndex = 0; HeaderIndex < 5; HeaderIndex++) Request[RequestLength++] = StaticRequest[HeaderIndex];
            for (AmountLength = 0; AmountLength < 3; AmountLength++) Request[RequestLength++] = Amount[AmountLength];
            for (MacIndex = 0; MacIndex < 4; MacIndex++) Request[RequestLength++] = MacIfd[MacIndex];
            for (RifdIndex = 0; RifdIndex < 8; RifdIndex++) Request[RequestLength++] = RIfd[RifdIndex];

            Request[RequestLength++] = 0x00;

            PCSCRequest(Request, RequestLength, ref Response, out ResponseLength);
            return false;
        }

        /// <summary>
        /// Same layout and length as SecureIncrease with instruction byte 0x34.
        /// </summary>
        internal bool SecureDecrease(byte KkKeyID, byte[] Amount, byte[] MacIfd, byte[] RIfd, ref byte[] Response, out int ResponseLength) {

            byte[] Request = new byte[32];

            //Decrease CLA & INS & P1 & P2 & LIDat
            byte[] StaticRequest = {0x80, 0x34, 0x00, 0x00, 0x0F};
            StaticRequest[3] = KkKeyID; //KkKeyID

            int RequestLength = 0;

            int HeaderIndex = 0;
            int AmountLength = 0;
            int MacIndex = 0;
            int RifdIndex = 0;

            for (HeaderIndex = 0; HeaderIndex < 5; HeaderIndex++) Request[RequestLength++] = StaticRequest[HeaderIndex];
            for (AmountLength = 0; AmountLength < 3; AmountLength++) Request[RequestLength++] = Amount[AmountLength];
            for (MacIndex = 0; MacIndex < 4; MacIndex++) Request[RequestLength++] = MacIfd[MacIndex];
            for (RifdIndex = 0; RifdIndex < 8; RifdIndex++) Request[RequestLength++] = RIfd[RifdIndex];

            Request[RequestLength++] = 0x00;

            PCSCRequest(Request, RequestLength, ref Response, out ResponseLength);
            return false;
        }

        /// <summary>
        /// Selects the master file, DF_ID and EF_ID, then sends a 9-byte command: header 80 30 00
        /// 00 03, the 3 amount bytes and a trailing 00; no key ID or MAC is part of it.
        /// </summary>
        internal bool UnsecureDecrease(ushort DF_ID, ushort EF_ID, byte[] Amount, ref byte[] Response, out int ResponseLength) {

            SelectFile(KEYS.MASTERFILE);
            bool Ret = SelectFile(DF_ID);
            Ret = SelectFile(EF_ID);

            byte[] Request = new byte[32];

            byte[] StaticRequest = {0x80, 0x30, 0x00, 0x00, 0x03}; //DecreaseUnsecure mit Transaktionmac

            int RequestLength = 0;
            int TempBuffLength = 0;
            int AmountLength = 0;

            for (TempBuffLength = 0; TempBuffLength < StaticRequest.Length; TempBuffLength++)
                Request[RequestLength++] = StaticRequest[TempBuffLength];
            for (AmountLength = 0; AmountLength < 3; AmountLength++) Request[RequestLength++] = Amount[AmountLength];
            Request[RequestLength++] = 0x00;

            PCSCRequest(Request, RequestLength, ref Response, out ResponseLength);
            return false;
        }

        /// <summary>
        /// Packs the PIN into 8 bytes, selects DfId under the master file and sends VerifyRequest
        /// with Kid. Each output byte takes the low four bits of two characters, the first as high
        /// half: '1' (0x31) and '2' (0x32) give 0x12. Only 16 characters are packed; shorter PINs
        /// leave zero bytes that pack as 0, and a PIN over 16 ASCII bytes makes BlockCopy throw.
        /// </summary>
        internal bool VerfyPin(string Pin, ushort DfId, byte Kid) {

            // Packt die Pin auf insgesamt 8 Bytes

            byte[] UnPackedPin = new byte[16];
            ASCIIEncoding AE = new ASCIIEncoding();
            Buffer.BlockCopy(AE.GetBytes(Pin), 0, UnPackedPin, 0, AE.GetBytes(Pin).Length);

            byte[] PackedPin = new byte[8];

            int k = 0;
            for (int i = 0; i < 8; i++) {
                PackedPin[i] = Convert.ToByte(Convert.ToByte(UnPackedPin[k] << 4 & 0xF0) + Convert.ToByte(UnPackedPin[k + 1] & 0x0F));
                k += 2;
            }

            //   Sucht die Datei mit der Pin

            SelectFile(KEYS.MASTERFILE);
            SelectFile(DfId);

            //   Pruefung der Pin

            VerifyRequest(Kid, PackedPin);
            return false;
        }

        /// <summary>
        /// Packs the PIN as in the other overload, then picks DF and key by PinNumber: 1 and 2 use
        /// 0xDF81, 3 and 4 use 0xDFA2, with key 0x0D for odd and 0x1D for even numbers. Any other
        /// PinNumber leaves DfId and Kid at 0 and still selects file 0x0000 and sends the verify
        /// command.
        /// </summary>
        internal bool VerfyPin(string Pin, int PinNumber) {

            // Packt die Pin auf insgesamt 8 Bytes

            byte[] UnPackedPin = new byte[16];
            ushort DfId = 0;
            byte Kid = 0;

            ASCIIEncoding AE = new ASCIIEncoding();
            Buffer.BlockCopy(AE.GetBytes(Pin), 0, UnPackedPin, 0, AE.GetBytes(Pin).Length);

            byte[] PackedPin = new byte[8];

            int k = 0;
            for (int i = 0; i < 8; i++) {
                PackedPin[i] = Convert.ToByte(Convert.ToByte(UnPackedPin[k] << 4 & 0xF0) + Convert.ToByte(UnPackedPin[k + 1] & 0x0F));
                k += 2;
            }

            switch (PinNumber) {
                case 1:
                    DfId = 0xDF81;
                    Kid = 0x0D;
                    break;
                case 2:
                    DfId = 0xDF81;
                    Kid = 0x1D;
                    break;
                case 3:
                    DfId = 0xDFA2;
                    Kid = 0x0D;
                    break;
                case 4:
                    DfId = 0xDFA2;
                    Kid = 0x1D;
                    break;
            }

            //   Sucht die Datei mit der Pin
            SelectFile(KEYS.MASTERFILE);
            SelectFile(DfId);

            //   Pruefung der Pin
            VerifyRequest(Kid, PackedPin);
            return false;
        }

        /// <summary>
        /// Sends a 13-byte verify command: header 00 20 20 with Kid in P2 and length 08, then the 8
        /// packed bytes. A rejected PIN arrives as AcosErrorException from PCSCRequest.
        /// </summary>
        private bool VerifyRequest (byte Kid, byte[] PackedPin) {

            int ResponseLength = 32;
            byte[] Response = new byte[32];

            //    Pruefung der Pin
            byte[] StaticRequest = {0x00, 0x20, 0x20, 0x00, 0x08};
            StaticRequest[3] = Kid;

            int RequestLength = 0;
            byte[] Request = new byte[32];

            for (int i = 0; i < StaticRequest.Length; i++) Request[RequestLength++] = StaticRequest[i];
            for (int i = 0; i < 8; i++) Request[RequestLength++] = PackedPin[i];

            PCSCRequest(Request, RequestLength, ref Response, out ResponseLength);
            return false;
        }

        /// <summary>
        /// Packs old and new PIN the same way as VerfyPin, picks DF and key from PinNumber with the
        /// same table, and sends both in one change command after selecting the DF.
        /// </summary>
        internal bool VerfyChangePin(string OldPin, string NewPin, int PinNumber) {

            // Packt die Pin auf insgesamt 8 Bytes

            byte[] OldUnPackedPin = new byte[16];
            byte[] NewUnPackedPin = new byte[16];
            ushort DfId = 0;
            byte Kid = 0;

            ASCIIEncoding AE = new ASCIIEncoding();
            Buffer.BlockCopy(AE.GetBytes(OldPin), 0, OldUnPackedPin, 0, AE.GetBytes(OldPin).Length);
            Buffer.BlockCopy(AE.GetBytes(NewPin), 0, NewUnPackedPin, 0, AE.GetBytes(NewPin).Length);

            byte[] OldPackedPin = new byte[8];
            byte[] NewPackedPin = new byte[8];

            int k = 0;
            for (int i = 0; i < 8; i++) {
                OldPackedPin[i] = Convert.ToByte(Convert.ToByte(OldUnPackedPin[k] << 4 & 0xF0) + Convert.ToByte(OldUnPackedPin[k + 1] & 0x0F));
                k += 2;
            }
            k = 0;
            for (int i = 0; i < 8; i++) {
                NewPackedPin[i] = Convert.ToByte(Convert.ToByte(NewUnPackedPin[k] << 4 & 0xF0) + Convert.ToByte(NewUnPackedPin[k + 1] & 0x0F));
                k += 2;
            }

            switch (PinNumber) {
                case 1:
                    DfId = 0xDF81;
                    Kid = 0x0D;
                    break;
                case 2:
                    DfId = 0xDF81;
                    Kid = 0x1D;
                    break;
                case 3:
                    DfId = 0xDFA2;
                    Kid = 0x0D;
                    break;
                case 4:
                    DfId = 0xDFA2;
                    Kid = 0x1D;
                    break;
            }

            //   Sucht die Datei mit der Pin
            SelectFile(KEYS.MASTERFILE);
            SelectFile(DfId);

            //   Pruefung der Pin
            VerifyChangeRequest(Kid, OldPackedPin, NewPackedPin);
            return false;
        }

        /// <summary>
        /// Sends 21 bytes: header 80 24 20 with Kid in P2 and length 0x10, then 8 bytes of old PIN
        /// and 8 of new.
        /// </summary>
        private bool VerifyChangeRequest(byte Kid, byte[] OldPackedPin, byte[] NewPackedPin) {

            int ResponseLength = 32;
            byte[] Response = new byte[32];

            // Pruefung der Pin
            byte[] StaticRequest = {0x80, 0x24, 0x20, 0x00, 0x10};
            StaticRequest[3] = Kid;

            int RequestLength = 0;
            byte[] Request = new byte[32];

            for (int i = 0; i < StaticRequest.Length; i++) Request[RequestLength++] = StaticRequest[i];
            for (int i = 0; i < 8; i++) Request[RequestLength++] = OldPackedPin[i];
            for (int i = 0; i < 8; i++) Request[RequestLength++] = NewPackedPin[i];

            PCSCRequest(Request, RequestLength, ref Response, out ResponseLength);
            return false;
        }

        /// <summary>
        /// Authenticates with the fixed unlock key pair against DfId and EfId, closing the terminal
        /// card in finally, and only then sends the lock or unlock command; failed authentication
        /// throws TransactionErrorException.
        /// </summary>
        internal bool LockFile(uint DfId, uint EfId, byte Action) {

            bool AuthError = true;

            TerminalCard Tk = new TerminalCard();
            try {
                Tk.Activate(TcReaderNumber);
                AuthError = Authenticate(Tk, KEYS.KID_KD_UNLOCK, KEYS.KM_UNLOCK, DfId, EfId);
            }
            finally {
                Tk.Deactivate();
            }

            if (AuthError) {
                throw new TransactionErrorException("Die gegenseitige Authentisierung ist fehlgeschlagen!");
            }
            return LockFileRequest(EfId, Action);
        }
        
        /// <summary>
        /// Sends 80 76 03 with Action as P2, length 02 and the EF ID high byte first; the card's
        /// status is checked by PCSCRequest.
        /// </summary>
        private bool LockFileRequest(uint EfId, byte Action) {

            int ResponseLength = 32;
            byte[] Response = new byte[32];

            byte[] Request = {0x80, 0x76, 0x03, 0x00, 0x02, 0x00, 0x00};

            Request[3] = Action;
            Request[5] = Convert.ToByte((EfId) >> 8);
            Request[6] = Convert.ToByte((EfId) & 0xFF);

            int RequestLength = Request.Length;

            PCSCRequest(Request, RequestLength, ref Response, out ResponseLength);
            return false;
        }
    }
}
