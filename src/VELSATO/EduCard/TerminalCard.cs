/*
 * Drives a terminal card in its own PC/SC reader, using the reader state and P/Invoke wrappers
 * inherited from SCard. Activate picks or checks a reader tagged 'T', waits for it to leave the
 * in-use state and connects; Deactivate disconnects and resets the card. Every command method
 * builds an APDU byte array and sends it through TkPCSCRequest. That method wraps the exchange in
 * a PC/SC transaction and throws unless the status word is the normal one. The card handle is the
 * only state kept between calls, so Activate must come first, and every command runs over that
 * single connection.
 */
namespace EduCardLibrary
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;



    class TerminalCard : SCard
    {
        // Constructor/Destructor
        public TerminalCard()
        {
        }

        /// <summary>
        /// The finalizer disconnects a card left active and swallows Win32Exception, because an
        /// exception escaping a finalizer would end the process.
        /// </summary>
        ~TerminalCard()
        {
            try
            {
                Deactivate();
            }
            catch (Win32Exception)
            {
            }
        }


        // Constants
        const ushort MASTERFILE = 0x3F00;
        const ushort EF_ATR = 0x0001;
        const ushort EF_KEY_INFO = 0x0002;


        // Attributes 
        IntPtr CardHandle;
        uint AP;


        // Methods
        /// <summary>
        /// Verbindung zur Terminalkarte aufbauen.
        /// </summary>
        /// <returns>The Number of the TerminalReader in case of success</returns>
        internal int Activate()
        {
            // Scans reader slots 0 to 9 and uses the first one tagged 'T'. For that slot it waits
            // up to ten times 500 ms for SCARD_STATE_INUSE to clear in the stored state, then
            // tries SCardConnect up to ten times with 500 ms pauses. In the worst case that is
            // about 5 s of waiting plus 4.5 s between connect attempts. The tenth failed connect
            // throws with the PC/SC code cast to ushort.
            Debug.WriteLine(DateTime.Now.ToString() + "." + (DateTime.Now.Millisecond).ToString("d3") + " TK activated");
            int Ret;
            for (Ret = 0; Ret < 10; Ret++)
            {
                if (SCardReaderState[Ret].pvUserData == 0x54) /* 'T' */ // -> Terminalkarten-Reader
                {
                    Debug.WriteLine(DateTime.Now.ToString() + "." + (DateTime.Now.Millisecond).ToString("d3") + " TK Status : " + Ret.ToString() + "  " + (SCardReaderState[Ret].dwEventState).ToString("x8"));
                    // Warten, solange CC Leser belegt sind 
                    for (int j2 = 0; j2 < 10; j2++)
                    {
                        if (0 == (SCARD_STATE_INUSE & SCardReaderState[Ret].dwEventState))
                            break;
                        Debug.WriteLine("1: TK I am sleeping");
                        System.Threading.Thread.Sleep(500);
                    }

                    for (int i = 0; i < 10; i++)
                    {
                        Debug.WriteLine(DateTime.Now.ToString() + "." + (DateTime.Now.Millisecond).ToString("d3") + " TK Status : " + Ret.ToString() + "  " + (SCardReaderState[i].dwEventState).ToString("x8"));
                        int lRet = SCardConnect(hContext, SCardReaderState[Ret].szReader, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T1, out CardHandle, out AP);
                        if (0 == lRet)
                            break;
                        if (i == 9)
                            throw new AcosErrorException("Terminalkarte meldet Fehler bei SCardConnect  ", (ushort)(lRet));
                        System.Threading.Thread.Sleep(500);
                    }
                    break;
                }
            }

            // Ret only reaches 10 when no slot was tagged, because a found reader breaks out of
            // the loop early; that case throws with 0xFFFF.
            if (Ret >= 10)
            {
                throw new AcosErrorException("Keine Terminalkarte gefunden ", 0xFFFF);
            }

            return Ret;
        }

        /// <summary>
        /// Verbindung zur Terminalkarte aufbauen
        /// </summary>
        /// <param name="ReaderNumber" type="int">ReaderNumber returned by Activate() of CustomerCard Intance</param>
        /// <return type="int">Number of the TerminalReader in case of success</return> 
        internal int Activate(int ReaderNumber)
        {

            // A negative number, as EF_Punkte passes when no terminal reader was given, falls back
            // to the scan. Otherwise the given slot must carry the 'T' tag or the method throws
            // with 0xFFFF, and the same wait and connect retries as in the scan apply.
            if (ReaderNumber < 0)
            {
                return Activate();
            }

            Debug.WriteLine(DateTime.Now.ToString() + "." + (DateTime.Now.Millisecond).ToString("d3") + " TK activated");

            if (ReaderNumber < 10)
            {
                if (SCardReaderState[ReaderNumber].pvUserData == 0x54 /* 'T' */ ) // -> Terminalkarten-Reader
                {
                    Debug.WriteLine(DateTime.Now.ToString() + "." + (DateTime.Now.Millisecond).ToString("d3") + " TK Status : " + ReaderNumber.ToString() + "  " + (SCardReaderState[ReaderNumber].dwEventState).ToString("x8"));
                    // Warten, solange CC Leser belegt sind 
                    for (int j2 = 0; j2 < 10; j2++)
                    {
                        if (0 == (SCARD_STATE_INUSE & SCardReaderState[ReaderNumber].dwEventState))
                            break;
                        Debug.WriteLine("2: TK I am sleeping");
                        System.Threading.Thread.Sleep(500);
                    }

                    Debug.WriteLine("TK Status : " + ReaderNumber.ToString() + "  " + (SCardReaderState[ReaderNumber].dwEventState).ToString("x8"));
                    for (int j = 0; j < 10; j++)
                    {
                        int lRet = SCardConnect(hContext, SCardReaderState[ReaderNumber].szReader, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T1, out CardHandle, out AP);
                        if (0 == lRet)
                            break;
                        Debug.WriteLine(j + " 3: TK I am sleeping " + lRet.ToString("x8"));
                        if (j == 9)
                            throw new AcosErrorException("Terminalkarte meldet Fehler bei SCardConnect  ", (ushort)(lRet));
                        System.Threading.Thread.Sleep(500);
                    }

                }
                else
                {
                    throw new AcosErrorException("Im angegebenen Leser keine Terminalkarte gefunden ", 0xFFFF);
                }
            }
            return ReaderNumber;

        }

        /// <summary>
        /// Verbindung zur Terminalkarte abbauen
        /// </summary>
        /// <returns>Always false</returns>
        internal bool Deactivate()
        {

            // CardHandle is zeroed before the result check, so a failed disconnect still counts as
            // closed, and a later call, including one from the finalizer, does nothing.
            // SCARD_RESET_CARD resets the card on disconnect, so its state from this connection
            // does not carry over.
            if (CardHandle != IntPtr.Zero)
            {
                int Ret = SCardDisconnect(CardHandle, SCARD_RESET_CARD);

                CardHandle = IntPtr.Zero;
                if (0 != Ret)
                {
                    throw new Win32Exception(Ret);
                }
                Debug.WriteLine(DateTime.Now.ToString() + "." + (DateTime.Now.Millisecond).ToString("d3") + " TK deactivated");
            }

            return false;
        }


        /// <summary> 
        ///  Sendet ein ACOS-Kommando an die Terminalkarte.
        /// </summary>
        /// <returns>Always false, if no exception</returns>
        private bool TkPCSCRequest(byte[] Request, int RequestLength, ref byte[] Response, out int ResponseLength)
        {

            // Begin and end transaction bracket the transmit so no other PC/SC context can
            // interleave commands on this card; SCardEndTransaction runs in finally and leaves the
            // card as it is.
            int Ret = SCardBeginTransaction(CardHandle);
            if (0 != Ret)
            {
                throw new Win32Exception(Ret);
            }
            try
            {

            SCARD_IO_REQUEST IO_Request = new SCARD_IO_REQUEST();
            IO_Request.dwProtocol = SCARD_PROTOCOL_T1;
            IO_Request.cbPciLength = 8;

            uint IO_Response = 0;

            string Debugger = (DateTime.Now.ToString() + "." + (DateTime.Now.Millisecond).ToString("d3") + " TK PCSC Request: ");
            for (int i = 0; i < Request.Length; i++) { Debugger += Request[i].ToString("X2"); }
            Debug.WriteLine(Debugger);
            Ret = SCardTransmit(CardHandle, ref IO_Request, Request, RequestLength, IO_Response, Response, out ResponseLength);
            Debugger = (DateTime.Now.ToString() + "." + (DateTime.Now.Millisecond).ToString("d3") + " TK PCSC Response: ");
            for (int i = 0; i < ResponseLength; i++) { Debugger += Response[i].ToString("X2"); }
            Debug.WriteLine(Debugger);

            if (0 != Ret)
            {
                throw new Win32Exception(Ret);
            }
            // The status word is the last two reply bytes, high byte first; for example, a reply
            // ending 6A 82 gives 0x6A82. Any value other than SW1SW2_NORMAL throws an
            // AcosErrorException carrying it, and the value also stays in SW1SW2.
            SW1SW2 = Convert.ToUInt16((Response[ResponseLength - 2] << 8)
                                 + Response[ResponseLength - 1]);
            if (SW1SW2 != SW1SW2_NORMAL)
            {
                throw new AcosErrorException("TkPCSCRequest meldet ACOS Fehler ", SW1SW2);
            }
            }
            finally
            {
                SCardEndTransaction(CardHandle, SCARD_LEAVE_CARD);
            }

            return false;
        }


        /// <summary>
        /// Transparente Datei auswählen
        /// </summary>
        /// <param name="File_ID" type="uint">ID of the transparent file to be selected</param>
        /// <returns>Always false</returns>
        internal bool SelectFile(uint File_ID)
        {
            // Bytes 5 and 6 are overwritten with the file id, high byte then low byte; for
            // example, 0xDF82 gives DF 82. Ids above 0xFFFF make Convert.ToByte throw
            // OverflowException.
            byte[] SelFile = new byte[] { 0x00, 0xA4, 0x00, 0x0C, 0x02, 0x3F, 0x00 };
            int SelFileLength = SelFile.Length;
            byte[] RBuf = new byte[16];
            int RBufLength = RBuf.Length;

            SelFile[5] = Convert.ToByte(File_ID >> 8);
            SelFile[6] = Convert.ToByte(File_ID & 0xFF);

            return TkPCSCRequest(SelFile, SelFile.Length, ref RBuf, out RBufLength);
        }


        /// <summary>
        /// Wert aus dem Speicher der Terminalkarte lesen
        /// </summary>
        /// <param name="Response" type="byte []">Response Bytestream returned by the Cardreader</param>
        /// <param name="ResponseLength" type="int">Bytestream Length returned by the Cardreader</param>
        /// <param name="Start">Start-Position used</param>
        /// <param name="Count">To-Count-Position used</param>
        /// <returns>Always false</returns>
        private bool TkReadBinary(byte[] Response, ref int ResponseLength, int Start, int Count)
        {
            // Start is split into two bytes (10 gives 00 0A) and Count goes into the last byte.
            // Start must therefore stay below 65536 and Count below 256, or Convert.ToByte throws.
            // The data lands at the start of Response, followed by the status word.
            byte[] Request = new byte[5];

            Request[0] = 0x00;
            Request[1] = 0xB0;
            Request[2] = Convert.ToByte(Start / 256);
            Request[3] = Convert.ToByte(Start % 256);
            Request[4] = Convert.ToByte(Count);
            int RequestLength = Request.Length;

            return TkPCSCRequest(Request, RequestLength, ref Response, out ResponseLength);
        }


        /// <summary>
        /// Read the card data of the terminal card
        /// </summary>
        /// <returns>Always false</returns>
        public bool GetCardData(ref byte[] Response)
        {

            // Sends a fixed 5-byte command; the reply fills Response from index 0, and its length
            // is not passed back to the caller.
            int ResponseLength = Response.Length;
            byte[] ByteData = new byte[] { 0x80, 0xf6, 0x00, 0x00, 0x08 };

            return TkPCSCRequest(ByteData, ByteData.Length, ref Response, out ResponseLength);
        }
        /// <summary>
        /// Find out terminal key for auflage
        /// </summary>
        /// <param name="Auflage" type="uint">Auflage values</param>
        /// <param name="DfId" type="uint">Df values</param>
        /// <returns>Always false, if no exception</returns>	
        internal bool GetAuflage(uint Auflage, out uint DfId)
        {

            // Selects the master file, then EF_KEY_INFO, and reads 40 bytes from offset 10 as
            // eight 5-byte records: a 3-byte big-endian Auflage followed by a 2-byte DF id. For
            // example, the record 00 00 03 DF 90 gives Auflage 3 and DfId 0xDF90. The first match
            // wins, and no match throws TransactionErrorException.
            byte[] Response = new byte[128];
            int ResponseLength = Response.Length;
            DfId = 0;

            SelectFile(MASTERFILE);
            SelectFile(EF_KEY_INFO);

            TkReadBinary(Response, ref ResponseLength, 10, 40);

            for (int i = 0; i < 40; i += 5)
            {
                uint Current_Auflage = Convert.ToUInt32(Response[i] << 16)
                                     + Convert.ToUInt32(Response[i + 1] << 8)
                                     + Convert.ToUInt32(Response[i + 2]);

                if (Current_Auflage == Auflage)
                {
                    DfId = Convert.ToUInt32(Response[i + 3] << 8)
                         + Convert.ToUInt32(Response[i + 4]);

                    return false;
                }
            }

            throw new TransactionErrorException("Die Auflage der Kundenkarte wird von der Terminalkarte nicht unterstützt!");
        }



        /// <summary>
        /// Erzeugt MAC_TK für die Authentifizierung
        /// </summary>
        /// <param name="CardNumber" type="byte []">Cardnum as byte stream</param>
        /// <param name="TkAuflageId" type="uint">Auflageid</param> 
        /// <param name="TkKeyId" type="uint">Terminal card key id</param> 
        /// <param name="CardData" type="byte []">CardData as byte stream</param> 
        /// <param name="RIcc" type="byte []">RIcc data as byte stream</param> 
        /// <param name="Response" type="byte []">Response returned as byte stream</param>
        /// <param name="ResponseLength" type="int">Length of the Response returned</param> 
        /// <returns>Always false, if no exception</returns>
        internal bool MutAuthRequest(byte[] CardNumber, uint TkAuflageId, uint TkKeyId, byte[] CardData, byte[] RIcc, byte[] Response, out int ResponseLength)
        {

            // The request is the 5-byte header with TkKeyId in byte 3, then 8 bytes each of card
            // number, card data and RIcc, then a final 0x28. The header's length byte 0x18 equals
            // those 24 data bytes, j ends at 30, which is the count sent, and a TkKeyId above 255
            // makes Convert.ToByte throw.
            byte[] Request = new byte[64];
            byte[] MutAuthPrefix = new byte[] { 0xB0, 0x72, 0x00, 0x00, 0x18 };
            int j = 0;

            MutAuthPrefix[3] = Convert.ToByte(TkKeyId);

            for (int i = 0; i < 5; i++, j++) Request[j] = MutAuthPrefix[i];
            for (int i = 0; i < 8; i++, j++) Request[j] = CardNumber[i];
            for (int i = 0; i < 8; i++, j++) Request[j] = CardData[i];
            for (int i = 0; i < 8; i++, j++) Request[j] = RIcc[i];
            Request[j++] = 0x28;

            return TkPCSCRequest(Request, j, ref Response, out ResponseLength);
        }


        /// <summary>
        /// The request is the header with TkKeyID in byte 3, then card number (8 bytes), KkKeyID
        /// (1), current value (3), amount (3) and R_Icc (8), then 0x10. The data adds up to the 23
        /// bytes given as 0x17 in the header, and 29 bytes are sent. EF_Punkte reads the first 16
        /// reply bytes as two 4-byte MACs followed by 8 data bytes.
        /// </summary>
        internal bool SecureIncrease(byte TkKeyID, byte[] CardNo, byte KkKeyID, byte[] CurrentValue,
                                     byte[] Amount, byte[] R_Icc, byte[] Response, out int ResponseLength)
        {
            byte[] Request = new byte[64];
            byte[] ByteData = new byte[] { 0xB0, 0x76, 0x00, 0x00, 0x17 };
            ByteData[3] = TkKeyID;

            int j = 0;

            for (int i = 0; i < 5; i++, j++) Request[j] = ByteData[i];
            for (int i = 0; i < 8; i++, j++) Request[j] = CardNo[i];
            Request[j++] = KkKeyID;
            for (int i = 0; i < 3; i++, j++) Request[j] = CurrentValue[i];
            for (int i = 0; i < 3; i++, j++) Request[j] = Amount[i];
            for (int i = 0; i < 8; i++, j++) Request[j] = R_Icc[i];
            Request[j++] = 0x10;

            return TkPCSCRequest(Request, j, ref Response, out ResponseLength);
        }


        /// <summary>
        /// Same layout and lengths as SecureIncrease; only the instruction byte in the header
        /// differs.
        /// </summary>
        internal bool SecureDecrease(byte TkKeyID, byte[] CardNo, byte KkKeyID, byte[] CurrentValue,
                             byte[] Amount, byte[] R_Icc, byte[] Response, out int ResponseLength)
        {
            byte[] Request = new byte[64];
            byte[] ByteData = new byte[] { 0xB0, 0x74, 0x00, 0x00, 0x17 };
            ByteData[3] = TkKeyID;

            int j = 0;

            for (int i = 0; i < 5; i++, j++) Request[j] = ByteData[i];
            for (int i = 0; i < 8; i++, j++) Request[j] = CardNo[i];
            Request[j++] = KkKeyID;
            for (int i = 0; i < 3; i++, j++) Request[j] = CurrentValue[i];
            for (int i = 0; i < 3; i++, j++) Request[j] = Amount[i];
            for (int i = 0; i < 8; i++, j++) Request[j] = R_Icc[i];
            Request[j++] = 0x10;

            return TkPCSCRequest(Request, j, ref Response, out ResponseLength);
        }
    }
}
