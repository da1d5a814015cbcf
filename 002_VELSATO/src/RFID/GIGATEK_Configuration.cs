/*
 * Holds serial reader settings as plain get/set properties with no validation. The constructor
 * seeds the defaults: port 1, 9600 baud and the element name "CardNr".
 */
namespace VELSATO.RFID
{
  public class GIGATEK_Configuration
  {
    private int _PortNr;
    private int _Baudrate;
    private string _CardNrElementName;

    public int PortNr
    {
      set { _PortNr = value; }
      get { return _PortNr; }
    }

    public int Baudrate
    {
      set { _Baudrate = value; }
      get { return _Baudrate; }
    }

    public string CardNrElementName
    {
      set { _CardNrElementName = value; }
      get { return _CardNrElementName; }
    }

    public GIGATEK_Configuration()
    {
      _PortNr = 1;
      _Baudrate = 9600;
      _CardNrElementName = "CardNr";
    }
  }
}
