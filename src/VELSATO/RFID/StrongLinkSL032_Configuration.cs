/*
 * Holds the StrongLink reader settings: port number, baud rate and the name of the element that
 * carries the card number. They default to COM1, 9600 baud and "CardNr", and the properties only
 * store values, with no checks.
 */
namespace VELSATO.RFID
{
  public class StrongLinkSL032_Configuration
  {
    private int _PortNr;
    public int PortNr
    {
      get { return _PortNr; }
      set { _PortNr = value; }
    }
    private int _Baudrate;
    public int Baudrate
    {
      get { return _Baudrate; }
      set { _Baudrate = value; }
    }
    private string _CardNrElementName;
    public string CardNrElementName
    {
      get { return _CardNrElementName; }
      set { _CardNrElementName = value; }
    }
    public StrongLinkSL032_Configuration()
    {
      _PortNr = 1;  // COM1
      _Baudrate = 9600;
      _CardNrElementName = "CardNr";
    }
  }
}
