/*
 * Reads and checks contactless and contact chip cards through a reader object chosen by configured
 * reader type, and turns the result into a database key for the validation step. InitReader must
 * run first: it stores the reader settings, builds the reader, checks it can open and
 * authenticate, then closes it again. ReadDatabaseKeyFromChip reopens the reader and gets the key,
 * either from an external encoding plug-in or from the built-in path. The built-in path retries
 * the card-number read, checks Legic segment values and picks the key field. The expiry-date,
 * code-check, validation-report, macro and EduCard encoding methods then work on the same shared
 * reader, settings and key fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using VELSATO;
using VELSATO.Files;
using VELSATO.Macro;
using VELSATO.RFID;
using VELSATO.WebService;
using VELSATO.Validation.PlugIns;

namespace Validation
{
    /// <summary>
    /// Keeps the reader instance, its settings and the EduCard encoder between calls, so the order
    /// of calls into the base class's validation flow matters.
    /// </summary>
    public class CardValidation : BaseCardValidation
    {
        /// <summary>
        /// The expiry value sits in sector 1 and is read and written as one whole 16-byte block.
        /// </summary>
        private const byte SEC_GUELTIG_BIS = 1;
        private const byte SIZ_GUELTIG_BIS = 4 * 1;
        /// <summary>
        /// Absolute block number is sector times four blocks per sector plus two, so sector 1 gives
        /// block 6, the third block of that sector.
        /// </summary>
        private const byte BLK_GUELTIG_BIS = (SEC_GUELTIG_BIS * 4) + 2;
        private const byte OFF_GUELTIG_BIS = 0;
        private const byte LEN_GUELTIG_BIS = 8;

        /// <summary>
        /// Block 4, the first block of sector 1, holds this 10-byte field at bytes 0 to 9.
        /// </summary>
        private const byte SEC_MAT_NR = 1;
        private const byte SIZ_MAT_NR = 4 * 1;
        private const byte BLK_MAT_NR = (SEC_MAT_NR * 4);
        private const byte OFF_MAT_NR = 0;
        private const byte LEN_MAT_NR = 10;

        /// <summary>
        /// A single byte at offset 10 of block 4, read as one ASCII character and compared with the
        /// expected code.
        /// </summary>
        private const byte SEC_UNI_CODE = 1;
        private const byte SIZ_UNI_CODE = 4 * 1;
        private const byte BLK_UNI_CODE = (SEC_UNI_CODE * 4);
        private const byte OFF_UNI_CODE = 10;
        private const byte LEN_UNI_CODE = 1;

        /// <summary>
        /// Three bytes at offsets 13 to 15 of block 4.
        /// </summary>
        private const byte SEC_CARD_TYPE = 1;
        private const byte SIZ_CARD_TYPE = 4 * 1;
        private const byte BLK_CARD_TYPE = (SEC_CARD_TYPE * 4);
        private const byte OFF_CARD_TYPE = 13;
        private const byte LEN_CARD_TYPE = 3;

        /// <summary>
        /// Reader error state that makes the expiry and code methods close and reopen the reader by
        /// name before they authenticate again.
        /// </summary>
        private const ChipcardErrors ERR_NUMBER_AUTHENTIFICATE_FAILED = (ChipcardErrors)(-1013);

        /// <summary>
        /// Chooses the reader class in InitializeDataReaderSelected and decides which
        /// reader-specific methods are allowed. It is rewritten to PCSC when an unknown type falls
        /// back.
        /// </summary>
        protected ChipReaderTypes _ChipReaderType;
        /// <summary>
        /// Set by InitReader. Later methods read its port name or printer interface to reopen the
        /// reader and cast it to LegicChipReaderData or ChipcardReaderData as needed.
        /// </summary>
        protected BasicChipReaderData _ChipReaderData;
        /// <summary>
        /// Created fresh inside CodeEduCardQuickChip and set back to null after each run and on
        /// every reader re-selection.
        /// </summary>
        protected EduCardValidation _QuickChipCoding;
        /// <summary>
        /// Copied into the reader when it is created and into the extra reader built by
        /// HybridReadIep.
        /// </summary>
        protected int _CardIdNrLen;

        public ChipReaderTypes ChipReaderType
        {
            get { return _ChipReaderType; }
            set { _ChipReaderType = value; }
        }

        /// <summary>
        /// Set this before InitReader, because the value only reaches the reader at the moment the
        /// reader is created.
        /// </summary>
        public int CardNrIdLen
        {
            get { return _CardIdNrLen; }
            set { _CardIdNrLen = value; }
        }

        /// <summary>
        /// Defaults to the PC/SC reader type when no type is given.
        /// </summary>
        public CardValidation()
            : base()
        {
            _ChipReaderType = ChipReaderTypes.PCSC;
        }

        /// <summary>
        /// Stores the requested type only; no reader object exists until InitReader runs.
        /// </summary>
        public CardValidation(ChipReaderTypes ChipReaderType)
            : base()
        {
            _ChipReaderType = ChipReaderType;
        }

        /// <summary>
        /// Maps the reader type to a new reader object and drops any plug-in and EduCard encoder
        /// left from an earlier run. ProJet and ACS_ACR122U_PCSC share the same Mifare PC/SC class.
        /// _ChipReaderData must already be set, since the HybridUsbExtension branch reads it.
        /// </summary>
        protected virtual void InitializeDataReaderSelected()
        {
            _QuickChipCoding = null;
            _ExtChipEncoding = null;
            _ExtChipEncodingType = null;

            if (_ChipReaderType == ChipReaderTypes.MarsMifare)
            {
                _ChipReader = new MarsMifareReader();
            }
            else if (_ChipReaderType == ChipReaderTypes.EasyPrinterLegic)
            {
                _ChipReader = new LegicReader();
            }
            else if (_ChipReaderType == ChipReaderTypes.ProJet)
            {
                _ChipReader = new MifarePCSCReader();
            }
            else if (_ChipReaderType == ChipReaderTypes.GIGATEK125kHzEasyPrinter)
            {
                _ChipReader = new GIGATEK125kHzEasyPrinterChipReader();
            }
            else if (_ChipReaderType == ChipReaderTypes.TWN3LegicEasyPrinter)
            {
                _ChipReader = new TWN3LegicEasyPrinterChipReader();
            }
            else if (_ChipReaderType == ChipReaderTypes.TWN3LegicEasyPrinter_v1_4)
            {
                _ChipReader = new TWN3LegicSerialChipReader_v1_4();
            }
            else if (_ChipReaderType == ChipReaderTypes.TWN4LegicEasyPrinterSerial)
            {
                _ChipReader = new TWN4LegicNfcSerialChipReader();
            }
            else if (_ChipReaderType == ChipReaderTypes.TWN4EasyPrinter)
            {
                _ChipReader = new TWN4EasyPrinterChipReader();
            }
            else if (_ChipReaderType == ChipReaderTypes.StrongLink)
            {
                _ChipReader = new StrongLinkSL032PrinterChipReader();
            }
            else if (_ChipReaderType == ChipReaderTypes.ACS_ACR38_U)
            {
                _ChipReader = new ACS_ACR38U_PCSCReader();
            }
            else if (_ChipReaderType == ChipReaderTypes.HybridMifareDecode)
            {
                _ChipReader = new IniFileReader();
            }
            else if (_ChipReaderType == ChipReaderTypes.ACS_ACR122U_PCSC)
            {
                _ChipReader = new MifarePCSCReader();
            }
            else if (_ChipReaderType == ChipReaderTypes.HybridUsbExtension)
            {
                // For HybridUsbExtension, a printer interface always selects the serial DESFire
                // reader. Without one, the port name decides.
                if (_ChipReaderData.PrinterInterface == null)
                {
                    // ToUpper makes the match case-insensitive, so a port named "com3" becomes
                    // "COM3" and selects the serial reader. A null or non-COM name selects the
                    // PC/SC DESFire reader.
                    if ((_ChipReaderData.PortName != null) && (_ChipReaderData.PortName.ToUpper().Contains(@"COM")))
                    {
                        _ChipReader = new TWN4MifareDesfireSerialReader();
                    }
                    else
                    {
                        _ChipReader = new MifareDesfireEV1PCSCReader();
                    }
                }
                else
                {
                    _ChipReader = new TWN4MifareDesfireSerialReader();
                }
            }
            else if (_ChipReaderType == ChipReaderTypes.ExtEncodingUsbHCL)
            {
                _ChipReader = new TWN4SimpleProtocolReader();
            }
            else
            {
                // Unknown types fall back to Mifare over PC/SC. The type is rewritten so later
                // type checks see PCSC, which the expiry and code methods then reject with -1.
                _ChipReader = new MifarePCSCReader();
                _ChipReaderType = ChipReaderTypes.PCSC;
            }
            // Runs for every branch, so each new reader gets the configured card-number length.
            _ChipReader.CardIdNrLen = _CardIdNrLen;
        }

        /// <summary>
        /// Makes sure the reader is closed when the object is collected, even if CloseReader was
        /// never called.
        /// </summary>
        ~CardValidation()
        {
            ClearRessources();
        }

        /// <summary>
        /// Closes the reader and drops the reference, so a second call does nothing.
        /// </summary>
        protected virtual void ClearRessources()
        {
            if (_ChipReader != null)
            {
                _ChipReader.Close();
                _ChipReader = null;
            }
        }

        /// <summary>
        /// Returns 0 only when both opening and setting the authentication data succeed. An open
        /// error code is returned as is and skips authentication.
        /// </summary>
        public override int InitReader(BasicChipReaderData ChipReaderData)
        {
            int ret = 0;
            _ChipReaderData = ChipReaderData;

            InitializeDataReaderSelected();

            // A printer interface takes priority over the port name; the same rule is used again
            // when the key is read.
            if (_ChipReaderData.PrinterInterface == null)
            {
                ret = _ChipReader.Open(ChipReaderData.PortName);
            }
            else
            {
                ret = _ChipReader.Open(ChipReaderData.PrinterInterface);
            }

            // Authentication data is only pushed to a reader that opened, because it goes to the
            // open reader.
            if (ret == 0)
            {
                ret = _ChipReader.SetAuthentificationData(ChipReaderData);
            }
            else
            {
                _log.LogToFile(@"CardValitation - Open Chipreader - Error: " + ret);
            }

            // The reader is closed on every path, so callers must reopen it;
            // ReadDatabaseKeyFromChip does this itself.
            _ChipReader.Close();

            return ret;
        }

        /// <summary>
        /// Opens the reader and fills _DatabaseKey. Return codes: 0 success, -2000 exception while
        /// opening, -1007 selected field not available on this reader, -1009 Legic SC or SSC
        /// mismatch, -1012 when ret is already nonzero before the built-in read. Any other value is
        /// a reader or plug-in error passed through.
        /// </summary>
        public override int ReadDatabaseKeyFromChip()
        {
            bool correct = true;
            int ret = 0;

            try
            {
                _log.LogToFile_Date(@"#### ReadDatabaseKeyFromChip()");

                // Errors from Open are not checked here. They only surface through ret further
                // down.
                if (_ChipReaderData.PrinterInterface == null) { ret = _ChipReader.Open(_ChipReaderData.PortName); }
                else { ret = _ChipReader.Open(_ChipReaderData.PrinterInterface); }
                _log.LogToFile_Date("#### Opened - _ChipReader.ErrorState: " + _ChipReader.ErrorState.ToString());

                // All readers except the listed TWN3/TWN4 and ini-file classes get a three-second
                // pause after opening before the card is touched.
                if (!((_ChipReader is TWN3LegicEasyPrinterChipReader) || (_ChipReader is TWN4EasyPrinterChipReader) || 
                    (_ChipReader is TWN4MifareDesfireSerialReader) || (_ChipReader is IniFileReader)))
                {
                    System.Threading.Thread.Sleep(3000);
                }

            }
            catch (Exception ex)
            {
                // A failed open turns into -2000, which makes the built-in path below report
                // -1012.
                ret = -2000;
                _log.LogToFile_Date("Exception at Chipreader Open: " + ex.Message);
            }

            bool extPlugInused = false;

            // If an external encoding plug-in is found, it may take over the key read, the data
            // list read, or both. Each part that returns NOT_IMPLEMENTED falls back to the
            // built-in code.
            _ExtChipEncoding = CheckForChipEncodeDLL(out _ExtChipEncodingType);
            if (_ExtChipEncoding != null)
            {
                _ChipReader.FirmwareVersion = this._FirmwareVersion;
                string valuestring = "";
                ret = ExtDllReadDatabaseSelector(out valuestring);
                // NOT_IMPLEMENTED from the key selector clears ret so the built-in card-number
                // read still runs.
                if (ret == BasicChipEncodeErrors.Int32ErrorFromName("NOT_IMPLEMENTED"))
                {
                    ret = 0;
                    extPlugInused = false;
                }
                else
                {
                    // The plug-in owns the key from here. A plug-in error leaves the key empty but
                    // keeps its error code.
                    extPlugInused = true;

                    if (ret == 0)
                    {
                        _DatabaseKey = valuestring;
                    }
                    else
                    {
                        _DatabaseKey = "";
                    }
                }

                // The data-list call runs even when the key selector was not implemented, and its
                // result code replaces ret.
                BasicDataList valuesList = new BasicDataList();
                int exdllret = ExtDllReadDataFromChip(ref valuesList);
                // When this call is implemented, a nonzero code from it also stops the built-in
                // read and gives -1012.
                if (exdllret != BasicChipEncodeErrors.Int32ErrorFromName("NOT_IMPLEMENTED"))
                {
                    ret = exdllret;
                    if (ret == 0)
                    {
                        foreach (BasicListEntry valitem in valuesList.Items)
                        {
                            _ChipDataList.Add(valitem.Name, valitem.Value, true);
                        }
                    }
                }
            }

            // Built-in path: it runs only when the plug-in did not supply the key, and only if no
            // earlier step left ret nonzero.
            if (!extPlugInused)
            {
                if (ret == 0)
                {
                    _ChipReader.FirmwareVersion = this._FirmwareVersion;
                    _ChipReader.UseReverseUID = this._UseReverseUID;

                    _log.LogToFile_Date("#### ReadChipCardNumber() - 1TER VERSUCH START");
                    // Up to three read attempts. The third comes after a two-second pause, so a
                    // slow card can cost about two extra seconds.
                    ret = _ChipReader.ReadChipCardNumber();
                    _log.LogToFile_Date("#### ReadChipCardNumber() - 1TER VERSUCH: " + _ChipReader.ErrorState.ToString());
                    // The TWN3 and TWN4 EasyPrinter readers get a single attempt only.
                    if ( !((_ChipReader is TWN3LegicEasyPrinterChipReader) || (_ChipReader is TWN4EasyPrinterChipReader)) )
                    {
                        if (ret != 0)
                        {
                            _log.LogToFile_Date("#### ReadChipCardNumber() - 2TER VERSUCH START");
                            ret = _ChipReader.ReadChipCardNumber();
                            _log.LogToFile_Date("#### ReadChipCardNumber() - 2TER VERSUCH: " + _ChipReader.ErrorState.ToString());
                        }
                        if (ret != 0)
                        {
                            _log.LogToFile_Date("#### ReadChipCardNumber() - 3TER VERSUCH START");
                            System.Threading.Thread.Sleep(2000);
                            ret = _ChipReader.ReadChipCardNumber();
                            _log.LogToFile_Date("#### ReadChipCardNumber() - 3TER VERSUCH: " + _ChipReader.ErrorState.ToString());
                        }
                    }

                    if (ret == 0)
                    {
                        // For Legic settings, a non-empty configured SC or SSC must equal the
                        // value the reader reports. An empty setting skips that check.
                        if (_ChipReaderData is LegicChipReaderData)
                        {
                            if ((((LegicChipReaderData)_ChipReaderData).SC != "") && (((LegicChipReaderData)_ChipReaderData).SC != (_ChipReader as TWN3LegicEasyPrinterChipReader).SC))
                            {
                                correct = false;
                                _log.LogToFile(@"CardValitation - Wrong SC - Error: " + (_ChipReader as TWN3LegicEasyPrinterChipReader).SC);
                            }
                            if ((((LegicChipReaderData)_ChipReaderData).SSC != "") && (((LegicChipReaderData)_ChipReaderData).SSC != (_ChipReader as TWN3LegicEasyPrinterChipReader).SSC))
                            {
                                correct = false;
                                _log.LogToFile(@"CardValitation - Wrong SSC - Error: " + (_ChipReader as TWN3LegicEasyPrinterChipReader).SSC);
                            }
                        }

                        // The key starts as the reader's card number. The switch below replaces it
                        // for the selectors it lists, and any other selector keeps the card
                        // number.
                        if (correct)
                        {
                            LogToFile(@"Carddata used: " + _ValidationDataField.ToString());
                            _DatabaseKey = _ChipReader.CardNrId;
                            LogToFile(@"CardID: " + _DatabaseKey);

                            // EduCard fields can only be read through the ACS ACR38U contact
                            // reader. Any other reader gets an empty key and -1007.
                            switch (_ValidationDataField)
                            {
                                // The ACR38U read methods give back strings, so a failed field
                                // read is not reflected in ret.
                                case ValidationDataField.EduCardIdentificationNumber:
                                    if (_ChipReader is ACS_ACR38U_PCSCReader)
                                    {
                                        _DatabaseKey = (_ChipReader as ACS_ACR38U_PCSCReader).ReadEduCardNummer();
                                        LogToFile(@"EduCard_IDNummer: " + _DatabaseKey);
                                    }
                                    else
                                    {
                                        _DatabaseKey = string.Empty;
                                        ret = -1007;
                                    }
                                    break;

                                case ValidationDataField.EduCardVersion:
                                    if (_ChipReader is ACS_ACR38U_PCSCReader)
                                    {
                                        _DatabaseKey = (_ChipReader as ACS_ACR38U_PCSCReader).ReadEduCardVersion();
                                        LogToFile(@"EduCard_Version: " + _DatabaseKey);
                                    }
                                    else
                                    {
                                        _DatabaseKey = string.Empty;
                                        ret = -1007;
                                    }
                                    break;

                                case ValidationDataField.EduCardIepNumber:
                                    if (_ChipReader is ACS_ACR38U_PCSCReader)
                                    {
                                        _DatabaseKey = (_ChipReader as ACS_ACR38U_PCSCReader).ReadIepNumber();
                                        LogToFile(@"CardIEP: " + _DatabaseKey);
                                    }
                                    else
                                    {
                                        _DatabaseKey = string.Empty;
                                        ret = -1007;
                                    }
                                    break;

                                case ValidationDataField.EduCardMatNr:
                                    if (_ChipReader is ACS_ACR38U_PCSCReader)
                                    {
                                        _DatabaseKey = (_ChipReader as ACS_ACR38U_PCSCReader).ReadMatriculationNumber();
                                        LogToFile(@"CardMATNR: " + _DatabaseKey);
                                    }
                                    else
                                    {
                                        _DatabaseKey = string.Empty;
                                        ret = -1007;
                                    }
                                    break;

                                // This selector is never served here, so it always yields -1007.
                                case ValidationDataField.ChipCardNumberLegic:
                                    _DatabaseKey = string.Empty;
                                    ret = -1007;
                                    break;

                                // The terminal serial number comes only from TWN3 or TWN4
                                // EasyPrinter readers; other readers yield -1007.
                                case ValidationDataField.TerminalId:
                                    if (_ChipReader is TWN3LegicEasyPrinterChipReader)
                                    {
                                        _DatabaseKey = (_ChipReader as TWN3LegicEasyPrinterChipReader).ChipSerialNumber;
                                    }
                                    else if (_ChipReader is TWN4EasyPrinterChipReader)
                                    {
                                        _DatabaseKey = (_ChipReader as TWN4EasyPrinterChipReader).ChipSerialNumber;
                                    }
                                    else
                                    {
                                        _DatabaseKey = string.Empty;
                                        ret = -1007;
                                    }
                                    break;

                                case ValidationDataField.TerminalIdHex:
                                    if (_ChipReader is TWN3LegicEasyPrinterChipReader)
                                    {
                                        _DatabaseKey = (_ChipReader as TWN3LegicEasyPrinterChipReader).ChipSerialNumberHex;
                                    }
                                    else if (_ChipReader is TWN4EasyPrinterChipReader)
                                    {
                                        _DatabaseKey = (_ChipReader as TWN4EasyPrinterChipReader).ChipSerialNumberHex;
                                    }
                                    else
                                    {
                                        _DatabaseKey = string.Empty;
                                        ret = -1007;
                                    }
                                    break;
                            }

                            // Datenbasis für Chip schreiben
                            HandleChipDataList();
                        }
                        else
                        {
                            // An SC or SSC mismatch gives -1009 and no key, and the data list is
                            // not refreshed.
                            _DatabaseKey = string.Empty;
                            ret = -1009;
                        }
                    }
                    else
                    {
                        // After three failed reads the reader's own error code stays in ret and
                        // the key is cleared.
                        _DatabaseKey = string.Empty;
                    }
                }
                else
                {
                    // Reached whenever ret is nonzero before the built-in read, which covers open
                    // exceptions as well as plug-in errors. The expiry date is cleared too.
                    ret = -1012;
                    _ExpireDate = string.Empty;
                    _log.LogToFile_Date("Chipreader could not be opened!" + ret.ToString());
                }
            }
            
            // Logs the final code on every path, including plug-in results.
            _log.LogToFile(@"CardValitation - ReadChipCardNumber - Error: " + ret);
            return ret;
        }

        /// <summary>
        /// Overwrites the value of every entry in the chip data list by its name, using the reader
        /// that just read the card. Names not handled below, including any added from the plug-in's
        /// data list, are blanked.
        /// </summary>
        private void HandleChipDataList()
        {
            foreach (BasicListEntry listitem in _ChipDataList.Items)
            {
                switch (listitem.Name)
                {
                    // The ATR entry receives the reader's card number here, not a separate ATR
                    // read.
                    case "CC_ATR":
                        listitem.Value = _ChipReader.CardNrId;
                        break;
                    // ACR122U readers have no contact chip access, so this entry takes _EduVersion
                    // as set by HybridReadIep. Other non-ACR38U readers leave it empty.
                    case "CC_EDU_CARD_NR":
                        listitem.Value = "";
                        if (_ChipReader is ACS_ACR38U_PCSCReader)
                        {
                            listitem.Value = (_ChipReader as ACS_ACR38U_PCSCReader).ReadEduCardNummer();
                        }
                        else
                        {
                            // ACR122U takes the version found by HybridReadIep. Other readers keep
                            // whatever value the entry already had.
                            if (_ChipReaderType == ChipReaderTypes.ACS_ACR122U_PCSC)
                            {
                                listitem.Value = _EduVersion;
                            }
                        }
                        break;
                    case "CC_EDU_CARD_VERSION":
                        // Same rule as the card version, using the version found by HybridReadIep.
                        if (_ChipReader is ACS_ACR38U_PCSCReader)
                        {
                            listitem.Value = (_ChipReader as ACS_ACR38U_PCSCReader).ReadEduCardVersion();
                        }
                        else
                        {
                            if (_ChipReaderType == ChipReaderTypes.ACS_ACR122U_PCSC)
                            {
                                listitem.Value = _EduVersion;
                            }
                        }
                        break;
                    case "CC_IEP":
                        listitem.Value = (_ChipReader is ACS_ACR38U_PCSCReader) ?
                                          (_ChipReader as ACS_ACR38U_PCSCReader).ReadIepNumber() : "";
                        break;
                    // No else branch: readers other than ACR38U keep the entry's previous value.
                    case "CC_MAT_NR":
                        if (_ChipReader is ACS_ACR38U_PCSCReader)
                        {
                            listitem.Value = (_ChipReader as ACS_ACR38U_PCSCReader).ReadMatriculationNumber();
                        }
                        break;
                    case "RFID_UID":
                        listitem.Value = _ChipReader.CardNrId;
                        break;
                    // Always blanked by this method, whatever reader is in use.
                    case "RFID_MAT_NR":
                        listitem.Value = "";
                        break;
                    // Unknown entry names end up empty, not left as they were.
                    default:
                        listitem.Value = "";
                        break;
                }
            }
        }

        /// <summary>
        /// Only MarsMifare and ProJet support writing the expiry date; every other type returns -1
        /// without touching the card.
        /// </summary>
        public override int SetExpiryDateOnChip(string Date)
        {
            int ret = 0;

            // A previous authentication failure leaves the reader in a state that needs a fresh
            // open before new authentication attempts.
            if (_ChipReader.ErrorState == ERR_NUMBER_AUTHENTIFICATE_FAILED)
            {
                _ChipReader.Close();
                _ChipReader.Open(_ChipReader.ReaderName);
            }

            // Both supported types use the same Mifare block layout.
            if (_ChipReaderType == ChipReaderTypes.MarsMifare)
            {
                ret = SetExpireDateOnMifare(Date);
            }
            else if (_ChipReaderType == ChipReaderTypes.ProJet)
            {
                ret = SetExpireDateOnMifare(Date);
            }
            else
            {
                ret = -1;
            }

            return ret;
        }

        /// <summary>
        /// Writes the whole 16-byte expiry block after authenticating for writing with key B on
        /// sector 1. Returns the authenticate or write error code, or 0.
        /// </summary>
        private int SetExpireDateOnMifare(string Date)
        {
            if (_ChipReader.ErrorState == ERR_NUMBER_AUTHENTIFICATE_FAILED)
            {
                _ChipReader.Close();
                _ChipReader.Open(_ChipReader.ReaderName);
            }

            // The block is built from _DateBuffer, so bytes 8 to 15 keep what the last expiry read
            // left there. Reading first keeps the rest of the block unchanged.
            byte[] buffer = new byte[16];

            Buffer.BlockCopy(this._DateBuffer, 0, buffer, 0, this._DateBuffer.Length);
            // Date must encode to at least eight ASCII bytes, or BlockCopy throws. Only the first
            // eight are written, so "12345678xyz" stores "12345678".
            Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(Date), 0, buffer, 0, 8);

            // Authentication is for block 6 in sector 1 with key type 'B'; the write is attempted
            // only after it succeeds.
            int ret = _ChipReader.AuthenticateToWrite(BLK_GUELTIG_BIS, 'B', SEC_GUELTIG_BIS);

            if (ret == 0)
            {
                ret = _ChipReader.Write(BLK_GUELTIG_BIS, 16, buffer);
            }

            buffer = null;
            return ret;
        }

        /// <summary>
        /// Only MarsMifare and ProJet can read the expiry date; other types return -1 and leave
        /// _ExpireDate as it was.
        /// </summary>
        public override int ReadExpiryDateFromChip()
        {
            int ret = 0;

            if (_ChipReader.ErrorState == ERR_NUMBER_AUTHENTIFICATE_FAILED)
            {
                _ChipReader.Close();
                _ChipReader.Open(_ChipReader.ReaderName);
            }

            if (_ChipReaderType == ChipReaderTypes.MarsMifare)
            {
                ret = ReadExpireDateFromMifare();
            }
            else if (_ChipReaderType == ChipReaderTypes.ProJet)
            {
                ret = ReadExpireDateFromMifare();
            }
            else
            {
                ret = -1;
            }
            return ret;
        }

        /// <summary>
        /// Reads block 6 into _DateBuffer and decodes its first eight bytes as ASCII into
        /// _ExpireDate. Any failure clears _ExpireDate and returns the reader's code.
        /// </summary>
        private int ReadExpireDateFromMifare()
        {
            if (_ChipReader.ErrorState == ERR_NUMBER_AUTHENTIFICATE_FAILED)
            {
                _ChipReader.Close();
                _ChipReader.Open(_ChipReader.ReaderName);
            }

            // Read access to the block also uses key type 'B'.
            int ret = _ChipReader.AuthenticateToRead(BLK_GUELTIG_BIS, 'B', SEC_GUELTIG_BIS);

            if (ret == 0)
            {
                _log.LogToFile("ExpireDate lesen...");
                ret = _ChipReader.Read(BLK_GUELTIG_BIS, 16, ref _DateBuffer);
                if (ret == 0)
                {
                    System.Text.ASCIIEncoding encodedtext = new System.Text.ASCIIEncoding();
                    // Bytes 0 to 7 are decoded; the rest of the buffer is kept for a later expiry
                    // write.
                    _ExpireDate = encodedtext.GetString(_DateBuffer, OFF_GUELTIG_BIS, LEN_GUELTIG_BIS);
                    _log.LogToFile("ExpireDate: " + ExpireDate);
                }
                else
                {
                    _ExpireDate = string.Empty;
                    _log.LogToFile("ExpireDate: " + ExpireDate);
                }
            }
            else
            {
                _ExpireDate = string.Empty;
            }

            return ret;
        }

        /// <summary>
        /// Only MarsMifare and ProJet can check the code; other types return -1.
        /// </summary>
        public override int ReadUniCodeFromChip()
        {
            int ret = 0;

            if (_ChipReader.ErrorState == ERR_NUMBER_AUTHENTIFICATE_FAILED)
            {
                _ChipReader.Close();
                _ChipReader.Open(_ChipReader.ReaderName);
            }

            if (_ChipReaderType == ChipReaderTypes.MarsMifare)
            {
                ret = ReadUniCodeFromMifare();
            }
            else if (_ChipReaderType == ChipReaderTypes.ProJet)
            {
                ret = ReadUniCodeFromMifare();
            }
            else
            {
                ret = -1;
            }
            return ret;
        }

        /// <summary>
        /// Compares the character at byte 10 of block 4 with _UniCode. Returns 0 on a match, -1 on
        /// a mismatch, or the reader's authenticate or read error.
        /// </summary>
        private int ReadUniCodeFromMifare()
        {
            byte[] buffer = new byte[16];
            string uniCodeRead;

            int ret = _ChipReader.AuthenticateToRead(BLK_UNI_CODE, 'B', SEC_UNI_CODE);

            if (ret == 0)
            {
                _log.LogToFile("UNICODE lesen...");
                // The whole 16-byte block is read even though only one byte is compared.
                ret = _ChipReader.Read(BLK_UNI_CODE, 16, ref buffer);
                if (ret == 0)
                {
                    System.Text.ASCIIEncoding encodedtext = new System.Text.ASCIIEncoding();
                    // One byte becomes one ASCII character. Bytes above 127 decode as "?", which
                    // then has to match _UniCode.
                    uniCodeRead = encodedtext.GetString(buffer, OFF_UNI_CODE, LEN_UNI_CODE);
                    _log.LogToFile("UNICODE_N: " + uniCodeRead);

                    // The comparison is exact and case-sensitive.
                    if (uniCodeRead != _UniCode)
                    {
                        ret = -1;
                    }
                }
            }

            buffer = null;
            return ret;
        }

        /// <summary>
        /// Reports a finished validation to the web service. Returns 0 on success, -1 when the
        /// service says no, and -2 on any exception. With ODBC it always returns 0 without any
        /// call.
        /// </summary>
        public override int SetCardValidated()
        {
            int ret = 0;

            // ODBC mode is read through the OdbcConnection settings; in that mode no web service
            // is set up.
            if (!(OdbcConnection.OdbcSettings.UseOdbc))
            {
                InitializeWebService();
                try
                {
                    switch (_WebServiceType)
                    {
                        // Only this service type gets the database key; all others are sent the
                        // reader's card number.
                        case WebServiceTypes.DbWebService:
                            // The database key is sent in SetValidationDone()
                            _log.LogToFile("CardValitation - SetValidationDone: " + _DatabaseKey);
                            if (_DatabaseWebService.SetValidationDone(_DatabaseKey))
                            {
                                _log.LogToFile(@"CardValitation - SetValidationDone: OK");
                                ret = 0;
                            }
                            else
                            {
                                _log.LogToFile(@"CardValitation - SetValidationDone: ERROR");
                                ret = -1;
                            }
                            break;
                        // Needs a reader still held in _ChipReader; its card number is read from
                        // the last card read.
                        default:
                            // The chip UID is sent in SetValidationDone()
                            _log.LogToFile("CardValitation - SetValidationDone: " + _ChipReader.CardNrId.ToString());
                            if (_DatabaseWebService.SetValidationDone(_ChipReader.CardNrId))
                            {
                                _log.LogToFile(@"CardValitation - SetValidationDone: OK");
                                ret = 0;
                            }
                            else
                            {
                                _log.LogToFile(@"CardValitation - SetValidationDone: ERROR");
                                ret = -1;
                            }
                            break;
                    }
                }
                catch
                {
                    // Every exception, including one from InitializeWebService, becomes -2.
                    _log.LogToFile(@"CardValitation - SetValidationDone: EXCEPTION");
                    ret = -2;
                }
            }
            else
            {
                // In ODBC mode this step is treated as done, whether or not a card was read.
                _log.LogToFile(@"CardValitation - SetValidationDone: ODBC always says - OK");
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// Closes the reader but keeps the instance, so later methods can reopen it by name or
        /// port.
        /// </summary>
        public override void CloseReader()
        {
            if (_ChipReader != null)
            {
                _ChipReader.Close();
            }
        }

        /// <summary>
        /// Runs the macro file over the expiry value from the database query. A missing or empty
        /// file returns GueltigBis unchanged, and any exception returns SYSTEMERROR.
        /// </summary>
        protected override string PostDbQuery(string GueltigBis)
        {
            string ret = GueltigBis;

            LogToFile("PostDbQuery: Start!");

            try
            {
            if (File.Exists(C_MACRO_POST_DB_QUERY_FILENAME))
            {
                LogToFile("PostDbQuery: File Exists!");

                List<string> content = TextFile.ReadFromFile(C_MACRO_POST_DB_QUERY_FILENAME);
                if (content.Count > 0)
                {
                    // Created once and reused on later calls; data imported on one call stays in
                    // the same processor object.
                    if (_MacroProc == null)
                    {
                        // TWN4 Mifare readers get a processor bound to the reader, so the macro
                        // can reach the card through it.
                        if (_ChipReader is I_TWN4Mifare)
                        {
                            _MacroProc = new MifareMacroProcessor((I_TWN4Mifare)_ChipReader);
                            LogToFile("PostDbQuery: Create MifareMacroProcessor!");
                        }
                        else
                        {
                            _MacroProc = new MacroProcessor();
                            LogToFile("PostDbQuery: Create MacroProcessor!");
                        }
                        LogToFile("PostDbQuery: Create MacroProc eNDE!");
                    }

                    // With ODBC, only the first record's items are imported, and only when a
                    // record exists.
                    if (this._OdbcCon.OdbcSettings.UseOdbc)
                    {
                        if ((this._OdbcCon != null) && (this._OdbcCon.Records != null) && (this._OdbcCon.Records.Records != null) && (this._OdbcCon.Records.Records.Count > 0))
                        {
                            // An empty ODBC result imports nothing, and the macro still runs with
                            // any data already held.
                            _MacroProc.ImportRecordList(this._OdbcCon.Records.Records[0].RecordItems);
                        }
                    }
                    else
                    {
                        LogToFile("PostDbQuery: Import data!");
                        _MacroProc.ImportRecordList(this._DatabaseWebService.QueryData);
                        LogToFile("PostDbQuery: Import data end!");
                    }

                    // DataList is created here when missing, so the MACRO_RESULT entry below
                    // always has a list to go into.
                    if (_MacroProc.DataList == null)
                    {
                        _MacroProc.DataList = new List<BasicTypeEntry>();
                        _MacroProc.DataList.Clear();
                    }

                    // The macro reads the incoming expiry value under the name MACRO_RESULT;
                    // whatever Process returns becomes the new expiry value.
                    StringEntry macro_result = new StringEntry("MACRO_RESULT");
                    macro_result.Value = GueltigBis;
                    _MacroProc.DataList.Add(macro_result);

                    LogToFile("[MACRO_RESULT] before: " + GueltigBis);
                    // The full file content is processed on each call; the file is read again
                    // every time.
                    ret = _MacroProc.Process(content);
                    LogToFile("[MACRO_RESULT] after: " + ret);

                }
            }

            } catch (Exception ex)
            {
                // Any exception, including from file reading or data import, replaces the result
                // with the fixed string "SYSTEMERROR" instead of the input.
                LogToFile("PostDbQuery Exception: " + ex.Message);
                ret = "SYSTEMERROR";
            }
            return ret;
        }

        // Sonderfall für einen IEP Leser mit abhängigen Anzeigeblöcken
        public override int HybridReadIep()
        {
            // Opens a separate ACR38U reader on the port held in HybridData, reads the IEP number
            // and EduCard version, then closes it. Returns the open result; on failure _HybridData
            // stays empty and _EduVersion stays "V2".
            int ret = 0;
            _HybridData = @"";
            // "V2" is the default when the card cannot be read at all.
            _EduVersion = @"V2";

            ACS_ACR38U_PCSCReader cr = new ACS_ACR38U_PCSCReader();
            // This reader is separate from _ChipReader, so both devices can be in use in the same
            // validation.
            ret = cr.Open(this._ChipReaderData.HybridData);
            if (ret == 0)
            {
                // Waits two seconds after opening before the card is read.
                System.Threading.Thread.Sleep(2000);
                cr.CardIdNrLen = this._CardIdNrLen;
                string iepNumber = cr.ReadIepNumber();
                string ver = cr.ReadEduCardVersion();
                cr.Close();
                _HybridData = iepNumber;
                // An empty version counts as "V2"; any other non-"V2" value maps to "V1".
                if ((ver == @"") || (ver == @"V2"))
                {
                    _EduVersion = @"V2";
                }
                else
                {
                    _EduVersion = @"V1";
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs QuickChip encoding only for the ACR38U reader type and returns 0 for every other
        /// type.
        /// </summary>
        public override int ExtendedCardEncoding()
        {
            int ret = 0;
            if (_ChipReaderType == ChipReaderTypes.ACS_ACR38_U)
            {
                // Empty arguments make CodeEduCardQuickChip take class and dates from the settings
                // or the query result.
                ret = CodeEduCardQuickChip(@"", "", "");
            }
            return ret;
        }

        /// <summary>
        /// Encodes class and validity dates onto an EduCard through a new encoder object. Returns
        /// its result, -2 on exception, or 0 when the reader type is not ACR38U or encoding is
        /// turned off. _ChipReaderData must be a ChipcardReaderData here.
        /// </summary>
        public override int CodeEduCardQuickChip(string Klasse, string ValidFromDate, string ValidToDate)
        {
            int ret = 0;

            // Other reader types skip encoding and still return 0.
            if (_ChipReaderType == ChipReaderTypes.ACS_ACR38_U)
            {
                if (((ChipcardReaderData)_ChipReaderData).CodeEduCardChip)
                {
                    try
                    {
                        // Only empty strings get replaced by the configured validity dates.
                        if (ValidFromDate == string.Empty) { ValidFromDate = ((ChipcardReaderData)_ChipReaderData).EduCardValidFrom; }
                        if (ValidToDate == string.Empty) { ValidToDate = ((ChipcardReaderData)_ChipReaderData).EduCardValidTo; }
                        // With a database, an empty class stays empty; otherwise it comes from the
                        // web-service query.
                        if (Klasse == string.Empty)
                        {
                            if (this._OdbcCon.UseDatabase)
                            {
                                Klasse = @"";
                            }
                            else
                            {
                                // The class field named in the settings is looked up in the first
                                // query record; a missing record or field gives an empty class.
                                RecordItem record = null;
                                if (this.DatabaseWebService != null)
                                {
                                    if ((_DatabaseWebService.QueryResults != null) && (_DatabaseWebService.QueryResults.Records != null) && (_DatabaseWebService.QueryResults.Records.Count > 0))
                                    {
                                        // Find goes by exact name, so the configured field name
                                        // must match the record item's name.
                                        record = _DatabaseWebService.QueryResults.Records[0].RecordItems.Find(x => x.Name == ((ChipcardReaderData)_ChipReaderData).EduCardKlasse);
                                    }
                                    Klasse = (record != null) ? record.Value : @"";
                                }
                            }
                        }

                        // Always null on entry, because it is cleared after every run, so a new
                        // encoder is built each time.
                        if (_QuickChipCoding == null)
                        {
                            _QuickChipCoding = new EduCardValidation();

                            _QuickChipCoding.CCReaderName = ((ChipcardReaderData)_ChipReaderData).PortName;
                            _QuickChipCoding.TCReaderName = ((ChipcardReaderData)_ChipReaderData).TkReaderName;
                        }
                        // Waits for at least roughly two seconds, since each Sleep(1) can last
                        // longer than one millisecond.
                        long wait = 0;
                        while (wait++ < 2000) System.Threading.Thread.Sleep(1); //Warten damit der Chipreader Zeit hat um wieder zurückgesetzt zu werden!
                        ret = _QuickChipCoding.ValidateCard(Klasse,                                                                  //<-- ChipCC Class
                                                            ValidFromDate,                                                           //<-- ChipCC Valid From
                                                            ValidToDate);                                                            //<-- ChipCC Valid To
                        // Always called after ValidateCard unless ValidateCard throws; in that
                        // case the encoder is simply dropped.
                        _QuickChipCoding.EndEduCardValidation();
                    }
                    catch (Exception ex)
                    {
                        ret = -2;
                        if (_log != null)
                        {
                            _log.LogToFile_Date("Exception at QuickChipCoding: " + ex.Message);
                        }
                    }
                    // The encoder is dropped on every path, and a garbage collection is forced
                    // right after.
                    _QuickChipCoding = null;
                    System.GC.Collect();

                    if (_log != null)
                    {
                        _log.LogToFile_Date("QuickChipCoding returns: " + ret.ToString());
                    }
                }
                else
                {
                    // Encoding turned off in the settings still returns 0.
                    _log.LogToFile_Date("QuickChipCoding disabled!");
                }
            }
            else
            {
                _log.LogToFile_Date("QuickChipCoding wird nicht ausgeführt!");
            }
            return ret;
        }
    }
}
