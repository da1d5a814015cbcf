using System;
using System.Collections.Generic;

using VELSATO.Files;

using Services.RFIDChipReader;
using Services.RFIDChipReader.Configuration;
using Services.RFIDChipReader.Enums;

namespace VELSATO.RFID
{
  /// <summary>
  /// Ermöglicht das Gerät so einzustellen, dass es als Mifare Desfire
  /// Chipreader fungiert.
  /// </summary>
  public class MifareDesfire_Configuration : XMLConfig
  {
    public bool ReverseUID;
    public MifareDesfireEV1ChipReaderData ChipreaderConfig;
    public List<MifareDesfireDataDefinitionMakro> Data;

    /// <summary>
    /// Konstruktor
    /// </summary>
    public MifareDesfire_Configuration()
    {
      ReverseUID = false;
      // CopyData copies into this existing reader object rather than replacing it, so it must
      // never be null.
      ChipreaderConfig = new MifareDesfireEV1ChipReaderData();
      Data = new List<MifareDesfireDataDefinitionMakro>();
    }
    /// <summary>
    /// Kopiert die Daten aus dem übergebenen Konfigurationsobjekt
    /// in das aktuelle Obj
    /// </summary>
    /// <param name="c"></param>
    public override void CopyData(XMLConfig c)
    {
      // Leite an die Vererbung weiter
      base.CopyData(c);
      // Convertiere nun sinnvoll um
      MifareDesfire_Configuration Config = (MifareDesfire_Configuration)c;
      // The cast above throws InvalidCastException for any other XMLConfig type, after the base
      // part has already been copied.
      ReverseUID = Config.ReverseUID;
      // ChipReader Initialisierung
      Config.ChipreaderConfig.CopyTo(ChipreaderConfig);
      // kopiere die Liste der Daten
      Data.Clear();
      // The list is cleared before each entry is copied. This leaves no stale entries, and later
      // edits to either list's entries leave the other untouched.
      foreach (MifareDesfireDataDefinitionMakro d in Config.Data)
      {
        Data.Add(new MifareDesfireDataDefinitionMakro(d));
      }
    }
  }
}
