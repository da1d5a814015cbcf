/*
 * Reads RFID card data through a printer connection of type EasyPrinterComm. Open stores and opens
 * that connection. Each read method then turns off the printer's event forwarding, waits two
 * seconds, sends one request and restores the flags. The reply is parsed into the public result
 * fields. Results are 0 on success, -1011 when no printer is attached, -1002 when the printer call
 * fails and -1007 when the reply is malformed.
 */
using System;
using VELSATO.Printer;

namespace VELSATO.RFID
{
  public class TWN3LegicEasyPrinterChipReader : BasicChipReader
  {
    /// <summary>
    /// Set by Open and cleared by Close; every read checks it first and returns -1011 while it is
    /// null.
    /// </summary>
    private EasyPrinterComm _Printer;

    // TWN3-Legic reader result
    private string _LibraryNumber;
    private string _SSC;
    private string _SC;
    private string _ExtendedInfo;
    private string _CardType;

    #region Properties
    public string LibraryNumber
    {
      get { return _LibraryNumber; }
      set { _LibraryNumber = value; }
    }

    public string SSC
    {
      get { return _SSC; }
      set { _SSC = value; }
    }
    public string SC
    {
      get { return _SC; }
      set { _SC = value; }
    }

    public string ExtendedInfo
    {
      get { return _ExtendedInfo; }
      set { _ExtendedInfo = value; }
    }

    public string CardType
    {
      get { return _CardType; }
      set { _CardType = value; }
    }

    #endregion

    #region Constructors
    public TWN3LegicEasyPrinterChipReader()
      : base()
    {
      _Printer = null;
      _LibraryNumber = string.Empty;
      _SSC = string.Empty;
      _SC = string.Empty;
      _ExtendedInfo = string.Empty;
      _CardType = string.Empty;
    }

    /// <summary>
    /// Close only drops the reference, so finalization does not close the printer connection
    /// itself.
    /// </summary>
    ~TWN3LegicEasyPrinterChipReader()
    {
      Close();
    }
    #endregion // Constructors

    #region MyFunctions
    /// <summary>
    /// Returns 0 on success and -2 for a null printer. It returns -1 when the cast fails, because
    /// the printer is not an EasyPrinterComm, or when Open throws. If the cast works but Open
    /// throws, _Printer stays assigned although -1 is returned.
    /// </summary>
    public override int Open(Printer.BasicPrinter Printer)
    {
      int iRetVal = 0;
      try
      {
        if (Printer != null)
        {
          _Printer = (EasyPrinterComm)Printer;
          _Printer.Open();
        }
        else
        {
          iRetVal = -2;
        }
      }
      catch
      {
        iRetVal = -1;
      }
      return iRetVal;
    }

    public override int Close()
    {
      _Printer = null;
      return 0;
    }
    #endregion //MyFunctions

    #region CardReading

    public override int ReadChipCardNumber()
    {
      int iErrorValue = 0;
      string Response = "";
      if (_Printer != null)
      {
        _Printer.WaitForAnswer = true; // important -> don't send events to outherspace
        _Printer.MessageToStateHandler = false;
        // Fixed two-second pause before each request; it blocks the calling thread.
        System.Threading.Thread.Sleep(2000);
        int iRetVal = _Printer.ReadRfidCardData(ref Response);
        _Printer.WaitForAnswer = false;
        _Printer.MessageToStateHandler = true;
        if (iRetVal == 0)
        {
          // [CardType] <cr> [A-Num] <cr> [L-NUM] <cr> ExtendedInformation <cr> [SSC] <cr> [SC]
          if (Response.Length >= 68)
          {
            try
            {
              // The reply carries literal "<cr>" markers. Turning them into real carriage returns
              // lets a single Split separate the fields. After the 68-character minimum, index 0
              // is the card type, 1 the card number, 2 the library number, 3 the extended info, 4
              // SSC and 5 SC. Any fields after the sixth are ignored.
              string SearchString = Response.Replace("<cr>", "\r");
              string[] MetaStrings = SearchString.Split('\r');
              if (MetaStrings.Length >= 6)
              {
                _CardNrId = MetaStrings[1];
                _LibraryNumber = MetaStrings[2];
                _SSC = MetaStrings[4];
                _SC = MetaStrings[5];
                _ExtendedInfo = MetaStrings[3];
                _CardType = MetaStrings[0];
              }
              else
              {
                // Fewer than six fields, a reply shorter than 68 characters and any exception
                // while parsing all end as -1007.
                ClearResult();
                iErrorValue = -1007;
              }
            }
            catch
            {
              ClearResult();
              iErrorValue = -1007;
            }
          }
          else
          {
            ClearResult();
            iErrorValue = -1007;
          }
        }
        else
        {
          ClearResult();
          iErrorValue = -1002;
        }
      }
      else
      {
        ClearResult();
        iErrorValue = -1011;
      }
      return iErrorValue;
    }

    /// <summary>
    /// Every failure path in ReadChipCardNumber calls this, so no field keeps a value from an
    /// earlier card.
    /// </summary>
    private void ClearResult()
    {
      _CardNrId = string.Empty;
      _LibraryNumber = string.Empty;
      _SSC = string.Empty;
      _SC = string.Empty;
      _ExtendedInfo = string.Empty;
      _CardType = string.Empty;
    }

    /// <summary>
    /// Uses the same flag handling and pause but calls ReadRfidCardNumber, and it updates only
    /// _CardNrId. The other result fields keep whatever the last full read left.
    /// </summary>
    public virtual int ReadChipCardNumberOnly()
    {
      int iErrorValue = 0;
      string Response = "";
      if (_Printer != null)
      {
        _Printer.WaitForAnswer = true; // important -> don't send events to outherspace
        _Printer.MessageToStateHandler = false;
        System.Threading.Thread.Sleep(2000);
        int iRetVal = _Printer.ReadRfidCardNumber(ref Response);
        _Printer.WaitForAnswer = false;
        _Printer.MessageToStateHandler = true;
        if (iRetVal == 0)
        {
          if (Response.Length >= 10)
          {
            // Takes characters 4 to 9. A reply "abcd123456" yields "123456"; anything after index
            // 9 is dropped.
            _CardNrId = Response.Substring(4, 6);
          }
          else
          {
            _CardNrId = string.Empty;
            iErrorValue = -1007;
          }
        }
        else
        {
          _CardNrId = string.Empty;
          iErrorValue = -1002;
        }
      }
      else
      {
        _CardNrId = string.Empty;
        iErrorValue = -1011;
      }
      return iErrorValue;
    }
    #endregion // CardReading

    #region Setting Data

    /// <summary>
    /// Ignores its argument and always reports success.
    /// </summary>
    public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
    {
      return 0;
    }

    #endregion // Setting Data
  }
}
