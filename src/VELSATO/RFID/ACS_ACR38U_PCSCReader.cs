/*
 * Drives a PC/SC reader through a Core.Smartcard.CardBase agent. Open starts card events on the
 * chosen reader, and the insert and remove handlers keep _aCardSlot, _ChipATR and _ErrorState up
 * to date. On insertion the card's ATR is compared by prefix with the known ATR tables; an
 * accepted card gets its reader recorded and an ID built from its ATR bytes. Each Read method acts
 * only while _ErrorState is NO_ERROR and a slot is recorded. It then sends a chain of SELECT
 * (0xA4) commands and one READ BINARY (0xB0), and each step runs only if the previous one left
 * _ErrorState at NO_ERROR. A failure stays in _ErrorState, so later reads return empty until an
 * insertion or Close resets it.
 */
using System;
using System.Linq;

namespace VELSATO.RFID
{
  public class ACS_ACR38U_PCSCReader : BasicChipReader
  {
    /// <summary>
    /// Name of the reader holding an accepted card; an empty string means no accepted card, and
    /// every Read method checks for that before sending commands.
    /// </summary>
    private string _aCardSlot;
    private bool _ReaderStarted;
    private ChipcardReaderData _KeyData;

    protected Core.Smartcard.CardBase iCard;
    protected Core.Smartcard.CardBase iTKCard;
    protected bool _CardInReader;

    #region ATR for checking Quick-ATR cards

    /// <summary>
    /// ATR of the accepted card, kept so ReadChipCardNumber can rebuild the ID later; cleared on
    /// removal and Close.
    /// </summary>
    private byte[] _ChipATR;

    /// <summary>
    /// Known ATR prefixes; CheckAtr compares only as many leading bytes as each table has, so
    /// longer card ATRs still match.
    /// </summary>
    private byte[] _C_QuickAtr = new byte[] { 0x3B, 0xBF, 0x11, 0x00, 0x81, 0x31, 0xFE, 0x45, 0x45, 0x50, 0x41 };

    private byte[] _C_SchoolCustomerATR = new byte[] { 0x3B, 0xBF, 0x11, 0x00, 0x81, 0x00, 0x00, 0x45, 0x45, 0x50, 0x41 };

    private byte[] _C_SchoolTerminalATR = new byte[] { 0x3B, 0xBF, 0x11, 0x00, 0x81, 0x31, 0x70, 0x55, 0x45, 0x50, 0x41, 0x20, 0x54, 0x4B, 0x20, 0x41,
        0x46, 0x46, 0x20, 0x56, 0x31, 0x30, 0x20, 0x66};

    private byte[] _C_SchoolTerminalATR1 = new byte[] { 0x3B, 0xBF, 0x11, 0x00, 0x81, 0x31, 0xFE, 0x45, 0x45, 0x50, 0x41, 0x20, 0x54, 0x4B, 0x20, 0x41, 0x46, 0x46,
      0x20, 0x56, 0x31, 0x31, 0x20, 0xF9};

    #endregion

    #region constructor and destructor
    public ACS_ACR38U_PCSCReader()
    {
      _aCardSlot = "";
      _ChipATR = null;
      _ReaderStarted = false;
      _ErrorState = ChipcardErrors.NO_ERROR;
      _KeyData = new ChipcardReaderData();
      // Default target length for the number normalization in ReadEduCardNummer and ReadIepNumber;
      // with 8, longer numbers keep their last 8 characters and shorter ones are left-padded with
      // zeros.
      _CardIdNrLen = 8;
      _CardInReader = false;

      // The agent must exist before Open, because Open calls ListReaders on it without creating
      // one.
      SelectICard();
    }

    /// <summary>
    /// Runs on the finalizer thread, so the card is unpowered and events stopped even if Close was
    /// never called.
    /// </summary>
    ~ACS_ACR38U_PCSCReader()
    {
      Close();
      _KeyData = null;
    }
    #endregion

    #region select card agent
    /// <summary>
    /// Replaces the card agent with a fresh CardNative, unpowering any previous card first, and
    /// wires the insert and remove handlers that feed this reader's state; a failure is only
    /// reported as UNKNOWN_CARD in _ErrorState.
    /// </summary>
    protected void SelectICard()
    {
      try
      {
        if (iCard != null)
        {
          iCard.Disconnect(Core.Smartcard.DISCONNECT.Unpower);
        }
        iCard = new Core.Smartcard.CardNative();
        iCard.OnCardInserted += iCard_OnCardInserted;
        iCard.OnCardRemoved += iCard_OnCardRemoved;
      }
      catch
      {
        _ErrorState = ChipcardErrors.UNKNOWN_CARD;
      }
    }
    #endregion

    #region base ChipCardReader class methods
    /// <summary>
    /// Returns 0 in every case, so callers must read the error state to learn whether startup
    /// worked. A second call while started only updates ReaderName.
    /// </summary>
    public override int Open(string strPortName)
    {
      int I = 0;

      ReaderName = strPortName;
      if (!_ReaderStarted)
      {
        try
        {
          string[] Readers = iCard.ListReaders();
          string UseableReader = "";

          // The first listed reader is the fallback when no reader name contains strPortName; for
          // example, a port name of "ACR38" picks the first reader whose name contains that text.
          // A null list makes the foreach throw, which ends as CANT_STARTUP.
          if (Readers != null && Readers.Length > 0)
          {
            UseableReader = Readers[0];
          }
          foreach (string ACRReader in Readers)
          {
            if (ACRReader.Contains(strPortName))
            {
              UseableReader = ACRReader;
              break;
            }
          }
          if (iCard != null)
          {
            // Card insertion and removal from here on arrive through iCard_OnCardInserted and
            // iCard_OnCardRemoved.
            iCard.StartCardEvents(UseableReader);
            _ReaderStarted = true;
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
      }
      return I;
    }

    /// <summary>
    /// Errors from disconnecting or stopping events are swallowed. The state is then reset so a
    /// later Open starts the reader again; the method always returns 0.
    /// </summary>
    public override int Close()
    {
      try
      {
        if (iCard != null)
        {
          iCard.Disconnect(Core.Smartcard.DISCONNECT.Unpower);
          iCard.StopCardEvents();
        }
      }
      catch
      {

      }
      _ErrorState = ChipcardErrors.NO_ERROR;
      _ReaderStarted = false;
      _aCardSlot = "";
      _ChipATR = null;
      return 0;
    }

    /// <summary>
    /// Connects to the newly inserted card and decides by ATR whether it is accepted. Only an
    /// accepted card sets _aCardSlot, which unlocks the Read methods.
    /// </summary>
    protected void iCard_OnCardInserted(object sender, string reader)
    {
      int I = 0;
      if (iCard != null)
      {
        try
        {
          // Shared mode with either T=0 or T=1; a failed connect marks the card DEFECTIVE_CARD and
          // skips the ATR checks.
          iCard.Connect(reader, Core.Smartcard.SHARE.Shared, Core.Smartcard.PROTOCOL.T0orT1);
        }
        catch
        {
          I = -1;
          _ErrorState = ChipcardErrors.DEFECTIVE_CARD;
        }

        if (I == 0)
        {
          try
          {
            byte[] bATR = iCard.GetAttribute(Core.Smartcard.SCARD_ATTR_VALUE.ATR_STRING);
            // _C_SchoolTerminalATR1 begins with the same 11 bytes as _C_QuickAtr, so the terminal
            // tests must come first or such a card would be accepted. A card matching either
            // terminal table stays connected but leaves _aCardSlot unchanged.
            _ErrorState = ChipcardErrors.NO_ERROR;

            // compare the card ATR with the ATRs of the known cards
            if (!CheckAtr(bATR, _C_SchoolTerminalATR) && !CheckAtr(bATR, _C_SchoolTerminalATR1))
            {
              if (CheckAtr(bATR, _C_QuickAtr))
              {
                _aCardSlot = reader;
                _ChipATR = bATR;
                // The ID is taken from the ATR at insertion; GetChipIdFromAtr returns an empty
                // string for ATRs shorter than 24 bytes.
                _CardNrId = GetChipIdFromAtr(bATR);
              }
              else
              {
                // Any other card is unpowered and refused, so the Read methods will not send
                // commands to it.
                iCard.Disconnect(Core.Smartcard.DISCONNECT.Unpower);
                _CardInReader = false;
                _ErrorState = ChipcardErrors.UNKNOWN_CARD;
              }
            }
          }
          catch (Exception ex)
          {
            _CardInReader = false;
            _ErrorState = ChipcardErrors.DEFECTIVE_CARD;
          }
        }
      }

    }

    /// <summary>
    /// Clears the card data so every Read method reports NO_CARD until a new card is accepted.
    /// </summary>
    protected void iCard_OnCardRemoved(object sender, string reader)
    {
      _CardInReader = false;
      _ErrorState = ChipcardErrors.NO_CARD;
      _ChipATR = null;
      _aCardSlot = "";
    }

    /// <summary>
    /// Selects 3F00, DF80 and 0001 in turn, then reads 10 bytes from offset 0x0D and decodes them
    /// as ASCII with surrounding whitespace trimmed. Returns an empty string on any failure, with
    /// the cause in _ErrorState.
    /// </summary>
    public string ReadMatriculationNumber()
    {
      string matNo = string.Empty;
      if (_ErrorState == ChipcardErrors.NO_ERROR)
      {
        if (_aCardSlot == "")
        {
          _ErrorState = ChipcardErrors.NO_CARD;
        }
        else
        {
          try
          {
            Core.Smartcard.APDUCommand apduCmd;
            Core.Smartcard.APDUResponse apduResp;

            // The same two-byte array is rewritten for each later SELECT, so the file IDs are sent
            // in this order.
            Byte[] playload = { 0x3F, 0x00 };
            apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xA4, 0x00, 0x00, playload, 0);
            apduResp = iCard.Transmit(apduCmd);

            if (apduResp.IsSuccessful)
            {
              _ErrorState = ChipcardErrors.NO_ERROR;
            }
            else
            {
              _ErrorState = ChipcardErrors.READ_ERROR;
            }

            if (_ErrorState == ChipcardErrors.NO_ERROR)
            {
              playload[0] = 0xDF;
              playload[1] = 0x80;
              apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xA4, 0x00, 0x00, playload, 0);
              apduResp = iCard.Transmit(apduCmd);

              if (apduResp.IsSuccessful)
              {
                _ErrorState = ChipcardErrors.NO_ERROR;
              }
              else
              {
                _ErrorState = ChipcardErrors.READ_ERROR;
              }
            }

            if (_ErrorState == ChipcardErrors.NO_ERROR)
            {
              playload[0] = 0x00;
              playload[1] = 0x01;
              apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xA4, 0x00, 0x00, playload, 0);
              apduResp = iCard.Transmit(apduCmd);

              if (apduResp.IsSuccessful)
              {
                _ErrorState = ChipcardErrors.NO_ERROR;
              }
              else
              {
                _ErrorState = ChipcardErrors.READ_ERROR;
              }
            }

            if (_ErrorState == ChipcardErrors.NO_ERROR)
            {
              // Expects a data field of 10 bytes; a shorter successful answer simply yields a
              // shorter string.
              apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xB0, 0x00, 0x0D, null, 10);
              apduResp = iCard.Transmit(apduCmd);

              if (apduResp.IsSuccessful)
              {
                _ErrorState = ChipcardErrors.NO_ERROR;

                matNo = System.Text.Encoding.ASCII.GetString(apduResp.Data);
                matNo = matNo.Trim();
              }
              else
              {
                _ErrorState = ChipcardErrors.READ_ERROR;
              }
            }
          }
          catch (Exception ex)
          {
            _ErrorState = ChipcardErrors.READ_ERROR;
          }
        }
      }

      return matNo;
    }

    /// <summary>
    /// Follows the same SELECT chain as ReadMatriculationNumber and then tells the card layout
    /// apart by read length: a 0xE5 (229) byte read that succeeds gives "V2". Otherwise a 0xC7
    /// (199) byte read that succeeds gives "V1", and if both fail it returns an empty string with
    /// READ_ERROR.
    /// </summary>
    public string ReadEduCardVersion()
    {
      string strEduCardVersion = string.Empty;
      if (_ErrorState == ChipcardErrors.NO_ERROR)
      {
        if (_aCardSlot == "")
        {
          _ErrorState = ChipcardErrors.NO_CARD;
        }
        else
        {
          try
          {
            Core.Smartcard.APDUCommand apduCmd;
            Core.Smartcard.APDUResponse apduResp;

            Byte[] playload = { 0x3F, 0x00 };
            apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xA4, 0x00, 0x00, playload, 0);
            apduResp = iCard.Transmit(apduCmd);

            if (apduResp.IsSuccessful)
            {
              _ErrorState = ChipcardErrors.NO_ERROR;
            }
            else
            {
              _ErrorState = ChipcardErrors.READ_ERROR;
            }

            if (_ErrorState == ChipcardErrors.NO_ERROR)
            {
              playload[0] = 0xDF;
              playload[1] = 0x80;
              apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xA4, 0x00, 0x00, playload, 0);
              apduResp = iCard.Transmit(apduCmd);

              if (apduResp.IsSuccessful)
              {
                _ErrorState = ChipcardErrors.NO_ERROR;
              }
              else
              {
                _ErrorState = ChipcardErrors.READ_ERROR;
              }
            }

            if (_ErrorState == ChipcardErrors.NO_ERROR)
            {
              playload[0] = 0x00;
              playload[1] = 0x01;
              apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xA4, 0x00, 0x00, playload, 0);
              apduResp = iCard.Transmit(apduCmd);

              if (apduResp.IsSuccessful)
              {
                _ErrorState = ChipcardErrors.NO_ERROR;
              }
              else
              {
                _ErrorState = ChipcardErrors.READ_ERROR;
              }
            }

            if (_ErrorState == ChipcardErrors.NO_ERROR)
            {

              apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xB0, 0x00, 0x00, null, 0xE5);
              apduResp = iCard.Transmit(apduCmd);

              if (apduResp.IsSuccessful)
              {
                _ErrorState = ChipcardErrors.NO_ERROR;

                strEduCardVersion = "V2";
              }
              else
              {
                apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xB0, 0x00, 0x00, null, 0xC7);
                apduResp = iCard.Transmit(apduCmd);

                if (apduResp.IsSuccessful)
                {
                  _ErrorState = ChipcardErrors.NO_ERROR;
                  strEduCardVersion = "V1";
                }
                else
                {
                  strEduCardVersion = "";
                  _ErrorState = ChipcardErrors.READ_ERROR;
                }
              }

            }
          }
          catch (Exception ex)
          {
            _ErrorState = ChipcardErrors.READ_ERROR;
          }
        }
      }

      return strEduCardVersion;
    }

    /// <summary>
    /// Uses the same SELECT chain and the same V2/V1 read-length test as ReadEduCardVersion, then
    /// cuts a 16-byte number field whose offset depends on the layout, strips trailing NULs and
    /// whitespace, and normalizes its length by _CardIdNrLen.
    /// </summary>
    public string ReadEduCardNummer()
    {
      string strIepNo = string.Empty;
      if (_ErrorState == ChipcardErrors.NO_ERROR)
      {
        if (_aCardSlot == "")
        {
          _ErrorState = ChipcardErrors.NO_CARD;
        }
        else
        {
          try
          {
            Core.Smartcard.APDUCommand apduCmd;
            Core.Smartcard.APDUResponse apduResp;

            Byte[] playload = { 0x3F, 0x00 };
            apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xA4, 0x00, 0x00, playload, 0);
            apduResp = iCard.Transmit(apduCmd);

            if (apduResp.IsSuccessful)
            {
              _ErrorState = ChipcardErrors.NO_ERROR;
            }
            else
            {
              _ErrorState = ChipcardErrors.READ_ERROR;
            }

            if (_ErrorState == ChipcardErrors.NO_ERROR)
            {
              playload[0] = 0xDF;
              playload[1] = 0x80;
              apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xA4, 0x00, 0x00, playload, 0);
              apduResp = iCard.Transmit(apduCmd);

              if (apduResp.IsSuccessful)
              {
                _ErrorState = ChipcardErrors.NO_ERROR;
              }
              else
              {
                _ErrorState = ChipcardErrors.READ_ERROR;
              }
            }

            if (_ErrorState == ChipcardErrors.NO_ERROR)
            {
              playload[0] = 0x00;
              playload[1] = 0x01;
              apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xA4, 0x00, 0x00, playload, 0);
              apduResp = iCard.Transmit(apduCmd);

              if (apduResp.IsSuccessful)
              {
                _ErrorState = ChipcardErrors.NO_ERROR;
              }
              else
              {
                _ErrorState = ChipcardErrors.READ_ERROR;
              }
            }

            if (_ErrorState == ChipcardErrors.NO_ERROR)
            {
              apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xB0, 0x00, 0x00, null, 0xE5);
              apduResp = iCard.Transmit(apduCmd);

              if (apduResp.IsSuccessful)
              {
                _ErrorState = ChipcardErrors.NO_ERROR;

                strIepNo = "";
                byte[] pData = apduResp.Data;

                Byte[] b_IepNo = new byte[16];
                // V2 layout: bytes 11 to 26 of the response; a response shorter than 27 bytes
                // makes BlockCopy throw, and the catch returns an empty string.
                System.Buffer.BlockCopy(pData, 11, b_IepNo, 0, 16);

                strIepNo = StringUtils.ByteArrayToString(b_IepNo).TrimEnd('\0');
                strIepNo = strIepNo.Trim();

              }
              else
              {
                // EDU cardV1
                apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xB0, 0x00, 0x00, null, 0xC7);
                apduResp = iCard.Transmit(apduCmd);

                if (apduResp.IsSuccessful)
                {
                  _ErrorState = ChipcardErrors.NO_ERROR;

                  strIepNo = "";
                  byte[] pData = apduResp.Data;

                  Byte[] b_IepNo = new byte[16];
                  // V1 layout: the same 16-byte field sits at bytes 16 to 31.
                  System.Buffer.BlockCopy(pData, 16, b_IepNo, 0, 16);

                  strIepNo = StringUtils.ByteArrayToString(b_IepNo).TrimEnd('\0');
                  strIepNo = strIepNo.Trim();
                }
                else
                {
                  strIepNo = "";
                  _ErrorState = ChipcardErrors.READ_ERROR;
                }
              }

              // Normalization runs even when both reads failed, so an empty result becomes
              // "00000000" when _CardIdNrLen is 8; callers must check the error state. Example
              // with 8: "1234567890" becomes "34567890" and "12345" becomes "00012345".
              if (_CardIdNrLen > 0)
              {
                if (strIepNo.Length > _CardIdNrLen)
                {
                  while (strIepNo.Length > _CardIdNrLen)
                  {
                    strIepNo = strIepNo.Substring(1);
                  }
                }
                else
                {
                  while (strIepNo.Length < _CardIdNrLen)
                  {
                    strIepNo = "0" + strIepNo;
                  }
                }
              }
              else
              {
                // A length of -2 strips all leading zeros, for example "00012345" becomes "12345".
                // Any other length of zero or less leaves the number unchanged.
                if (_CardIdNrLen == -2)
                {
                  while (strIepNo.Length > 0 && strIepNo.Substring(0, 1) == "0")
                  {
                    strIepNo = strIepNo.Substring(1);
                  }
                }
              }
            }
          }
          catch (Exception ex)
          {
            strIepNo = "";
            _ErrorState = ChipcardErrors.READ_ERROR;
          }
        }
      }

      return strIepNo;
    }

    /// <summary>
    /// Selects DF01 then 0101, reads 0x1E (30) bytes from offset 3, and turns the first five bytes
    /// into a decimal number that is then normalized by _CardIdNrLen like the EDU card number.
    /// </summary>
    public string ReadIepNumber()
    {
      string strIepNo = string.Empty;
      if (_ErrorState == ChipcardErrors.NO_ERROR)
      {
        if (_aCardSlot == "")
        {
          _ErrorState = ChipcardErrors.NO_CARD;
        }
        else
        {
          try
          {
            Core.Smartcard.APDUCommand apduCmd;
            Core.Smartcard.APDUResponse apduResp;

            Byte[] playload = { 0xDF, 0x01 };
            apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xA4, 0x00, 0x00, playload, 0);
            apduResp = iCard.Transmit(apduCmd);

            if (apduResp.IsSuccessful)
            {
              _ErrorState = ChipcardErrors.NO_ERROR;
            }
            else
            {
              _ErrorState = ChipcardErrors.READ_ERROR;
            }

            if (_ErrorState == ChipcardErrors.NO_ERROR)
            {
              playload[0] = 0x01;
              playload[1] = 0x01;
              apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xA4, 0x00, 0x00, playload, 0);
              apduResp = iCard.Transmit(apduCmd);

              if (apduResp.IsSuccessful)
              {
                _ErrorState = ChipcardErrors.NO_ERROR;
              }
              else
              {
                _ErrorState = ChipcardErrors.READ_ERROR;
              }
            }

            if (_ErrorState == ChipcardErrors.NO_ERROR)
            {
              apduCmd = new Core.Smartcard.APDUCommand(0x00, 0xB0, 0x00, 0x03, null, 0x1E);
              apduResp = iCard.Transmit(apduCmd);

              if (apduResp.IsSuccessful)
              {
                _ErrorState = ChipcardErrors.NO_ERROR;

                UInt64 ClientID = 0;

                byte[] pData = apduResp.Data;

                // Fewer than five bytes is treated as a read error and gives an empty result.
                if (pData.Length >= 5)
                {
                  for (int i = 0; i < 5; i++)
                  {
                    UInt64 n = pData[i];
                    // Combines five bytes big-endian into a UInt64, so the first byte lands in
                    // bits 32 to 39.
                    ClientID |= n << ((4 - i) * 8);
                  }

                  // Example: bytes 00 00 00 01 00 give 256 and "000000000256". Five bytes can
                  // reach 1099511627775, which is 13 digits, so D12 only sets a minimum width.
                  strIepNo = ClientID.ToString("D12");

                  // Continuing the example with a length of 8, "000000000256" becomes "00000256";
                  // with -2 it becomes "256".
                  if (_CardIdNrLen > 0)
                  {
                    if (strIepNo.Length > _CardIdNrLen)
                    {
                      while (strIepNo.Length > _CardIdNrLen)
                      {
                        strIepNo = strIepNo.Substring(1);
                      }
                    }
                    else
                    {
                      while (strIepNo.Length < _CardIdNrLen)
                      {
                        strIepNo = "0" + strIepNo;
                      }
                    }
                  }
                  else
                  {
                    if (_CardIdNrLen == -2)
                    {
                      while (strIepNo.Length > 0 && strIepNo.Substring(0, 1) == "0")
                      {
                        strIepNo = strIepNo.Substring(1);
                      }
                    }
                  }
                }
                else
                {
                  _ErrorState = ChipcardErrors.READ_ERROR;
                  strIepNo = string.Empty;
                }
                strIepNo = strIepNo.Trim();
              }
              else
              {
                _ErrorState = ChipcardErrors.READ_ERROR;
              }
            }
          }
          catch (Exception ex)
          {
            _ErrorState = ChipcardErrors.READ_ERROR;
          }
        }
      }
      return strIepNo;
    }

    /// <summary>
    /// Rebuilds _CardNrId from the ATR saved at insertion instead of talking to the card, then
    /// applies the base class formatting. Returns the error state as an int, where NO_ERROR means a
    /// card was present.
    /// </summary>
    public override int ReadChipCardNumber()
    {
      _CardNrId = string.Empty;
      if (_ErrorState == ChipcardErrors.NO_ERROR)
      {
        if (_aCardSlot == "")
        {
          _ErrorState = ChipcardErrors.NO_CARD;
        }
        else
        {
          _ErrorState = ChipcardErrors.NO_ERROR;
          _CardNrId = GetChipIdFromAtr(_ChipATR);
          FormatCardIdNr();
        }
      }
      return (int)_ErrorState;
    }

    public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
    {
      return 0;
    }

    /// <summary>
    /// If listing fails, returns a single message string in place of reader names, so a caller
    /// cannot tell the two results apart by array length alone.
    /// </summary>
    public override string[] GetReaders()
    {
      string[] Readers;
      try
      {
        Readers = iCard.ListReaders();
      }
      catch
      {
        Readers = new string[1];
        Readers[0] = "No PC/SC Mifare Reader found!";
      }
      return Readers;
    }
    #endregion

    /// <summary>
    /// Returns true only when bAtr is at least as long as QuickAtr and matches it byte for byte
    /// over QuickAtr's length; extra trailing ATR bytes are ignored.
    /// </summary>
    private bool CheckAtr(byte[] bAtr, byte[] QuickAtr)
    {
      bool I = true;

      if (bAtr.Length < QuickAtr.Length)
      {
        return false;
      }

      for (int j = 0; j < QuickAtr.Length; j++)
      {
        if (bAtr[j] != QuickAtr[j])
        {
          I = false;
          break;
        }
      }
      return I;
    }

    /// <summary>
    /// Builds a 16-character ID from ATR bytes 11 to 18, one character per nibble, and returns an
    /// empty string for ATRs shorter than 24 bytes.
    /// </summary>
    private string GetChipIdFromAtr(byte[] bATR)
    {
      string strChipID = string.Empty;
      //0 3B BF 11 00 81 31 FE 45 45 50 41
      //12 80 21 20 00 11 70 61 12 02 3E | Infineon SLE66CLX80P/160 (MCOS4) | Infineon
      if (bATR.Length >= 24)
      {
        strChipID = "";
        for (int i = 11; i < 19; i++)
        {
          // Each nibble is offset from '0' without hex mapping, so 0x12 gives "12" but 0x3E gives
          // "3>", since nibbles above 9 map to the characters after '9'.
          strChipID += (char)(((bATR[i] >> 4) & 0x0F) + '0');
          strChipID += (char)((bATR[i] & 0x0F) + '0');
        }
      }
      return strChipID;
    }
  }
}
