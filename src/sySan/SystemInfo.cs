/*
 * Mutable status snapshot of one device: its identity, connection, online and printer state, last
 * validation and error texts, firmware, last contact time and card counters. Both constructors run
 * InitializeVars to set defaults. Every counter starts at -1, which no real count reaches, and
 * LastContact starts at DateTime.MinValue. The order in which each constructor calls
 * InitializeVars decides which Location value survives.
 */
using System;
namespace VELSATO.Application
{
  public class SystemInfo
  {
    private string _Name;
    private string _Location;
    private bool _Online;
    private string _Connection;
    private SystemType _Type;
    private byte _PrinterState;
    private string _ValidationState;
    private string _ErrorMessage;
    private DateTime _LastContact;
    private string _Firmware;
    private bool _CanReset;
    private int _CardsProcessed24h;
    private int _CardsProcessed7d;
    private int _CardsProcessed30d;
    private int _CardsProcessedAll;
    private int _CleaningCounter;
    private int _CardsProcessedXMinutes;
    private string _WsResult;

    /// <summary>
    /// Unknown is the type both the default constructor and ConnectionMap start with.
    /// </summary>
    public enum SystemType { TerminalT1, TerminalT2, EasyPrinterS3, RFxx, Unknown };

    #region Auto generated properties
    public string Name
    {
      get { return _Name; }
      set { _Name = value; }
    }

    public string Location
    {
      get { return _Location; }
      set { _Location = value; }
    }

    public bool Online
    {
      get { return _Online; }
      set { _Online = value; }
    }

    public string Connection
    {
      get { return _Connection; }
      set { _Connection = value; }
    }

    public SystemType Type
    {
      get { return _Type; }
      set { _Type = value; }
    }

    public byte PrinterState
    {
      get { return _PrinterState; }
      set { _PrinterState = value; }
    }

    public string ValidationState
    {
      get { return _ValidationState; }
      set { _ValidationState = value; }
    }

    public string ErrorMessage
    {
      get { return _ErrorMessage; }
      set { _ErrorMessage = value; }
    }

    public DateTime LastContact
    {
      get { return _LastContact; }
      set { _LastContact = value; }
    }

    public string Firmware
    {
      get { return _Firmware; }
      set { _Firmware = value; }
    }

    public bool CanReset
    {
      get { return _CanReset; }
      set { _CanReset = value; }
    }

    public int CardsProcessed24h
    {
      get { return _CardsProcessed24h; }
      set { _CardsProcessed24h = value; }
    }

    public int CardsProcessed7d
    {
      get { return _CardsProcessed7d; }
      set { _CardsProcessed7d = value; }
    }

    public int CardsProcessed30d
    {
      get { return _CardsProcessed30d; }
      set { _CardsProcessed30d = value; }
    }

    public int CardsProcessedAll
    {
      get { return _CardsProcessedAll; }
      set { _CardsProcessedAll = value; }
    }

    public int CleaningCounter
    {
      get { return _CleaningCounter; }
      set { _CleaningCounter = value; }
    }

    public int CardsProcessedXMinutes
    {
      get { return _CardsProcessedXMinutes; }
      set { _CardsProcessedXMinutes = value; }
    }

    public string WsResult
    {
      get { return _WsResult; }
      set { _WsResult = value; }
    }
    #endregion

    public SystemInfo()
    {
      // A fresh GUID gives each instance built without a name a distinct Name.
      _Name = System.Guid.NewGuid().ToString();
      _Connection = "127.0.0.1";
      _Type = SystemType.Unknown;
      _WsResult = "";
      // InitializeVars runs last here, so Location ends up as "unknown".
      InitializeVars();
    }

    public SystemInfo(string name, string location, string connection, SystemType type)
    {
      // InitializeVars runs first here, so the location argument overwrites the "unknown" default
      // instead of being replaced by it.
      InitializeVars();
      _Name = name;
      _Connection = connection;
      _Type = type;
      _Location = location;
      _WsResult = "";
    }

    /// <summary>
    /// Resets every field except Name, Connection and Type, including Location, which becomes
    /// "unknown".
    /// </summary>
    private void InitializeVars()
    {
      _CanReset = false;
      _PrinterState = 0;
      _Online = false;
      _ValidationState = "";
      _ErrorMessage = "";
      _LastContact = DateTime.MinValue;
      _Firmware = "";
      _Location = "unknown";
      // -1 marks a counter that has not been filled yet; the database queries never return a
      // negative count.
      _CardsProcessed24h = -1;
      _CardsProcessed7d = -1;
      _CardsProcessed30d = -1;
      _CardsProcessedAll = -1;
      _CleaningCounter = -1;
      _CardsProcessedXMinutes = -1;
      _WsResult = "";
    }
  }
}
