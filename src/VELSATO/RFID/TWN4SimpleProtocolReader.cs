/*
 * Talks to a reader through TWN4ReaderComm using commands written as strings of hex digits and
 * replies that are parsed as hex strings. ReadData is the shared request path for
 * ReadChipCardNumber and SetActiveTagType: it sends via DataToSend, collects the reply through
 * GetReceivedData, checks for a leading 00 status and a trailing CR, and returns only the payload.
 * GetCardInReader sends its own fixed command in byte form and parses that reply directly into
 * _CardNrId. GetReceivedData decodes the base class buffer bRetData according to _PrinterCommMode,
 * and ReadData zeroes that buffer before each request.
 */
namespace VELSATO.RFID
{
    public class TWN4SimpleProtocolReader : TWN4ReaderComm
    {
        public int RW_TIMEOUT = 500;

        public int COM_SCAN_TIME = 100;

        public TWN4SimpleProtocolReader()
        {
        }


        ~TWN4SimpleProtocolReader()
        {
        }


        /// <summary>
        /// Sends one fixed command and, on a reply that begins with 00 01, takes the card ID into
        /// _CardNrId, byte-reverses it when _UseReverseUID is set, and formats it. Returns true
        /// only when an ID was stored; a closed connection, a failed send, a short reply or any
        /// exception gives false.
        /// </summary>
        protected override bool GetCardInReader()
        {
            // NO_CARD_IDx = 0,
            // FELICA_ID8  = 0 self defined,
            // NFC_ID3     = 0 i18 NFC peer to peer id,
            // NFC_ID4     = 1 i14 NFC card id,
            // ISO14443_3_A_CARD_ID4 = 1 A14 TagIt, Desfire, Ultralight, SLE66R, S50, S70, ICode1, HitagS, MifareProX
            // ISO14443_3_A_CARD_ID7 = 2 A15 Ultralight-C, Desfire, DesfireEV1, MifareProX, DesfireEV2, Plus internal select
            // ISO14443_3_A_CARD_ID10= 3 A6  Ultralight-C, Desfire, DesfireEV1, MifareProX, DesfireEV2.....
            // TAG_IT_ID8  = 4,
            // ICODE_1_ID8 = 5,
            // TAG_IT_HF_I_ID8 = 6
            // ICODE_SLIX_ID8 = 7, B14
            // ICODE_SLIX_S_ID8 = 8,
            // ISO15693_HF_TAG_UID8 = 9
            // ISO_1569_GENERAL = 10; 
            // TI_DOMINUS_UID8 = 11, 
            // ICODE_SLIX_L_ID8 = 12,
            // LAST_CARD_ID = 14
            // DESFIRE_ONLY_PARENT_ID7 = 15,
            bool bReturn = false;
            if (IsCommOpen())
            {
                try
                {
                    byte[] vSend = StringUtils.HexStringToByte("3035303032300d"); // 050020 + CR

                    FlushBuffer();
                    string szResponse;
                    int iRetVal = DataToSend(vSend, vSend.Length, 4 /* L3Ready */, 600 );
                    
                    int iAnswerLen = 0;

                    if (iRetVal == 0)
                    {
                        iAnswerLen = GetReceivedData( out szResponse);

                        // Only four characters are checked here, but the fields below read from
                        // character 8 onward, so a shorter reply throws and ends in the catch as
                        // false.
                        if (iAnswerLen >= 4)
                        {
                            // Okay:
                            // 00   01   010200    0a     data
                            // Kennung, Kennung, Flags, Datenlänge, Answer Data Object
                            if (System.Convert.ToInt32(szResponse.Substring(0, 2), 16) == 0x00 &&
                                System.Convert.ToInt32(szResponse.Substring(2, 2), 16) == 0x01)  // 01 vor jedem Tag
                            {
                                // Control byte Flags
                                System.Convert.ToInt32(szResponse.Substring(6, 2), 16);

                                // Length response data
                                int iResponseLength = System.Convert.ToInt32(szResponse.Substring(8, 2), 16);
                            
                                if (iRetVal == 0)
                                {
                                    // Characters 8-9 give the ID length in bytes as hex, so the ID
                                    // is twice that many hex characters starting at character 10.
                                    // Example: length 04 takes the 8 characters that follow, such
                                    // as A1B2C3D4.
                                    _CardNrId = szResponse.Substring(10, iResponseLength * 2);
                                    if (_UseReverseUID)
                                    {
                                        string szHelp = _CardNrId;
                                        // An 8-character ID such as A1B2C3D4 becomes D4C3B2A1.
                                        if (szHelp.Length == 8)
                                        {
                                            _CardNrId = szHelp.Substring(6, 2) + szHelp.Substring(4, 2) + szHelp.Substring(2, 2) + szHelp.Substring(0, 2);
                                        }
                                        else
                                        {
                                            // Any other length is reversed byte by byte over the
                                            // whole ID.
                                            _CardNrId = "";
                                            // The loop needs a full pair, so an odd-length ID
                                            // loses its last character. Example: the 14 characters
                                            // 04112233445566 become 66554433221104.
                                            for (int i = 0; i + 1 < szHelp.Length; i += 2)
                                            {
                                                _CardNrId = szHelp.Substring(i, 2) + _CardNrId;
                                            }
                                        }
                                    }
                                    
                                    FormatCardIdNr();

                                    bReturn = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        szResponse = "000";
                    }
                }
                catch
                {
                    bReturn = false;
                }
            }

            return bReturn;
        }


        /// <summary>
        /// Asks up to three times with ReadData("050020"), stops at the first success and then
        /// parses the last reply. Unlike GetCardInReader, the ID is stored as read, with no byte
        /// reversal and no FormatCardIdNr call.
        /// </summary>
        public override int ReadChipCardNumber()
        {
            // Read Card Serial Number
            string szHelpData = "";

            // we deal with Desfire only, so we need a test a little bit longer 
            string szIdBitLength = "";

            // we need more retries for Desfire
            int iRetries = 3;
            int iRetVal = 1;
            string szData = "";
            int iDataLength = 0;

            while ((iRetries > 0) && (iRetVal != 0))
            {
                szData = "";
                iDataLength = 0;

                // 0500 20   0800 0000
                // HEADER  Anz=0x20

                // ED 02   0A    00
                // .. = CRC
                // EVEN_WAITING_LIKE_ISO14443_3A                    0x20 enables anticollision (iso14443 level 3 anticollision) 
                // WAKEUP_DURING_FIELD_REINIT_LIKE_ISO14443_3A      0x08 2nd chance selection - 
                // INIT_PART_1_LIKE_ISO14443_3A                     0x06 TAG types A/B/B2
                // INIT_PART_2                                      0x05 TAG types E/F/Mifare Pro
                iRetVal = ReadData("050020", ref szData, ref iDataLength);
            
                // szData: 02000A 00 JMF 12 54 00 00 57 
                // FlagsBytes   Kennung-Index    T-Lenght                   Serialnumber - length depends on card type
                // (02-NFC, 00-normal)
                iRetries--;
            }
            if (szData.Length > 6)
            {
                szData.Substring(0, 2);
                szData.Substring(2, 2);
                szIdBitLength = szData.Substring(4, 2); // 2 Byte IDnr.T-Lenght
                szData.Substring(6, 2);
                //this is the length in bit -> /8 for byte
                int iIdBitLength = System.Convert.ToInt16("0x" + szIdBitLength, 16);
                // Characters 4-5 give the ID length in bits as hex, and dividing by 4 gives the
                // number of hex characters. Example: the payload 0100 20 00 A1B2C3D4 has 0x20 = 32
                // bits, so the 8 characters A1B2C3D4 are taken from character 8.
                szHelpData = szData.Substring(8, iIdBitLength / 4);
            }

            // Cleared before the checks, so every read that returns -1 leaves _CardNrId empty.
            _CardNrId = "";
            if (iRetVal == 0 && szData != "00" && szHelpData != "")
            {
                _CardNrId = szHelpData;

                return 0;
            }
            return -1;
        }


        /// <summary>
        /// Sends 0502 followed by both masks, each as eight lowercase hex digits, retrying up to
        /// three times; the reply payload is discarded. Example: TagMaskLF 0x1F and TagMaskHF 0
        /// give 05020000001f00000000. Returns 0 on success, otherwise -1.
        /// </summary>
        public int SetActiveTagType(uint TagMaskLF, uint TagMaskHF)
        {
            int iRetries = 3;
            int iRetVal = 1;
            string szHelpData = "";
            int iHelpDataLen = 0;
            while ((iRetries > 0) && (iRetVal != 0))
            {
                szHelpData = "";
                iHelpDataLen = 0;

                string szMaskLF = System.Convert.ToString(TagMaskLF, 16);
                while (szMaskLF.Length < 8)
                {
                    szMaskLF = "0" + szMaskLF;
                }

                string szMaskHF = System.Convert.ToString(TagMaskHF, 16);
                while (szMaskHF.Length < 8)
                {
                    szMaskHF = "0" + szMaskHF;
                }

                iRetVal = ReadData("0502" + szMaskLF + szMaskHF, ref szHelpData, ref iHelpDataLen);
                iRetries--;
            }

            if (iRetVal == 0)
            {
                return 0;
            }
            return -1;
        }


        /// <summary>
        /// Appends CR if it is missing, sends the command, fetches the reply and checks it. A valid
        /// reply starts with the status 00 and ends in CR, and answer then holds only what lies
        /// between. Codes: -1000 when sending or receiving throws, -1001 for a negative reply
        /// length or a throw while checking, -1002 when the reply is too short or has no CR, -1003
        /// for a status other than 00. On any non-zero result, answer is empty and answerLength is
        /// 0.
        /// </summary>
        public int ReadData(string command, ref string answer, ref int answerLength)
        {
            int iReturn = -1;

            _ErrorState = ChipcardErrors.NO_ERROR;

            string szResponse = "";
            int iAnswerLen = 0;
            // bRetData is the base class buffer that GetReceivedData decodes; zeroing it clears
            // bytes from an earlier exchange before this request.
            for (int i = 0; i < bRetData.Length; i++)
            {
                bRetData[i] = 0x00;
            }

            // With the connection closed, nothing is sent and -1 is returned while _ErrorState
            // stays NO_ERROR.
            if (IsCommOpen())
            {
                try
                {
                    answerLength = 0;
                    answer = "";

                    if (!(command.EndsWith("\r")))
                    {
                        command += "\r";
                    }

                    iReturn = DataToSend(command, command.Length, 4 /*L3Ready*/, 600);
                    // A non-zero result from DataToSend is passed through unchanged and leaves
                    // _ErrorState at NO_ERROR.
                    if (iReturn == 0)
                    {
                        iAnswerLen = GetReceivedData(out szResponse);
                        iReturn = (iAnswerLen >= 0) ? 0 : -1001;
                    }

                    if (iReturn == 0)
                    {
                        answer += szResponse;
                        answerLength += szResponse.Length;
                    }
                }
                catch
                {
                    iReturn = -1000;
                    _ErrorState = ChipcardErrors.WRITE_ERROR;
                }

                if (iReturn == 0)
                {
                    try
                    {
                        bool bDataAvailable = false;
                        if (answerLength >= 3)
                        {
                            //ok -> 00 mic 0x0d
                            if (answer.EndsWith("\r")) bDataAvailable = true;
                        }
                        if (bDataAvailable)
                        {
                            iReturn = 0;
                            _ErrorState = ChipcardErrors.NO_ERROR;

                            if (answer.StartsWith("00"))
                            {
                                // Example: 0001A2 plus CR, 7 characters, becomes 01A2, because the
                                // two status characters and the trailing CR are cut off.
                                answer = answer.Substring(2, answerLength - 3);
                                answerLength = answer.Length;
                            }
                            else
                            {
                                iReturn = -1003;
                                _ErrorState = ChipcardErrors.READ_ERROR;
                            }
                        }
                        else
                        {
                            iReturn = -1002;
                            _ErrorState = ChipcardErrors.READ_ERROR;
                        }
                    }
                    catch
                    {
                        iReturn = -1001;
                        _ErrorState = ChipcardErrors.READ_ERROR;
                    }
                }
            }

            if (iReturn != 0)
            {
                answerLength = 0;
                answer = "";
            }

            return iReturn;
        }


        /// <summary>
        /// amount of data received, -1 no data available, -2 answer was a error, no data to read
        /// </summary>
        private int GetReceivedData(out string Data)
        {
            Data = "0000";

            int iRetVal = 0;
            int iAnswerLen = 0;

            try
            {
                // In MODE_PRINTER the reply is read in two steps: a two-byte length header, then
                // that many bytes, each taken from bRetData after a ReceiveData call.
                if (_PrinterCommMode == PrinterCommModeEnum.MODE_PRINTER)
                {
                    iRetVal = ReceiveData(2);
                    // The hex string made from the two header bytes is parsed base 16 as an Int16,
                    // so a string 000C gives 12 bytes to fetch. Strings from 8000 to FFFF parse as
                    // negative and, like 0, count as no data (-1).
                    int iBytesRead = System.Convert.ToInt16(StringUtils.ConvertDataToHexStringWo0x(bRetData, 2), 16);

                    if (iRetVal == 0 && iBytesRead > 0)
                    {
                        iRetVal = ReceiveData(iBytesRead);
                        if (iRetVal == 0)
                        {
                            Data = StringUtils.ConvertDataToString(bRetData, iBytesRead, false);
                            iAnswerLen = Data.Length;
                        }
                        else
                        {
                            Data = "";
                            //nack received -2
                            iAnswerLen = -2;
                        }
                    }
                    else
                    {
                        // no data to read, no answer
                        iAnswerLen = -1;
                    }
                }
                else
                {
                    // In the other modes the first four buffer bytes, as text, are both the
                    // returned Data and, parsed as a decimal number, the returned length.
                    Data = StringUtils.ConvertDataToString(bRetData, 4, false);
                    iAnswerLen = System.Convert.ToInt16(Data);
                }
            }
            catch
            {
                // Any failure returns length 0 with Data 0000, which ReadData then rejects with
                // -1002 because the reply has no CR.
                Data = "0000";
                iAnswerLen = 0;
            }

            return iAnswerLen;
        }


    }
}
