namespace VELSATO.RFID
{
  /// <summary>
  /// Holds XML element names and access key strings for campus Mifare cards. The constructor fills
  /// every field, so no property starts out null.
  /// </summary>
  public class UniMifare_Configuration
  {
    private string _LfNrElementName;
    private string _CardNrElementName;
    private string _PersCodeElementName;
    private string _CardTypeElementName;
    private string _MatriculationNumber;
    private string _BirthDate;
    private string _UniCode;
    private string _CardVersion;


    private string _KeyTA;
    private string _KeyTB;
    private string _KeyA0;
    private string _KeyA1;
    private string _KeyB0;
    private string _KeyB1;

    /// <summary>
    /// Name des folgenden XML Elements, aus dem die Laufnummer eingelesen wird
    /// </summary>
    public string LfNrElementName { get { return _LfNrElementName; } set { _LfNrElementName = value; } }
    /// <summary>
    /// Name des folgenden XML Elements, aus dem die Chipkartennummer eingelesen wird
    /// </summary>
    public string CardNrElementName { get { return _CardNrElementName; } set { _CardNrElementName = value; } }
    /// <summary>
    ///  Name des folgenden XML Elements, aus dem der Personalcode eingelesen wird
    /// </summary>
    public string PersCodeElementName { get { return _PersCodeElementName; } set { _PersCodeElementName = value; } }
    /// <summary>
    ///  Name des folgenden XML Elements, aus dem der Kartentyp eingelesen wird
    /// </summary>
    public string CardTypeElementName { get { return _CardTypeElementName; } set { _CardTypeElementName = value; } }
    /// <summary>
    /// Like the properties above, these hold XML element names, not card values. The defaults are
    /// names such as "dateOfBirth".
    /// </summary>
    public string MatriculationNumber { get { return _MatriculationNumber; } set { _MatriculationNumber = value; } }
    public string BirthDate { get { return _BirthDate; } set { _BirthDate = value; } }
    public string UniCode { get { return _UniCode; } set { _UniCode = value; } }
    public string CardVersion { get { return _CardVersion; } set { _CardVersion = value; } }

    public string KeyTA { get { return _KeyTA; } set { _KeyTA = value; } }
    public string KeyTB { get { return _KeyTB; } set { _KeyTB = value; } }
    public string KeyA0 { get { return _KeyA0; } set { _KeyA0 = value; } }
    public string KeyA1 { get { return _KeyA1; } set { _KeyA1 = value; } }
    public string KeyB0 { get { return _KeyB0; } set { _KeyB0 = value; } }
    public string KeyB1 { get { return _KeyB1; } set { _KeyB1 = value; } }

    /// <summary>
    /// Initialisiert die Klasse mit den Defaultwerten
    /// </summary>
    public UniMifare_Configuration()
    {
      // Defaultwerte für die Elemente setzen
      _CardNrElementName = "rfID";
      _LfNrElementName = "activeCardSequenceNumber";
      _PersCodeElementName = "personCode";
      _CardTypeElementName = "cardType1";
      _MatriculationNumber = "matriculationNumber";
      _BirthDate = "dateOfBirth";
      _UniCode = "uniCode";
      _CardVersion = "cardVersion";

      // All six keys start with the same 12-character value. A card whose sectors use different
      // keys needs each property set on its own.
      _KeyTA = "FFFFFFFFFFFF";
      _KeyTB = "FFFFFFFFFFFF";
      _KeyA0 = "FFFFFFFFFFFF";
      _KeyA1 = "FFFFFFFFFFFF";
      _KeyB0 = "FFFFFFFFFFFF";
      _KeyB1 = "FFFFFFFFFFFF";
    }
  }
}
