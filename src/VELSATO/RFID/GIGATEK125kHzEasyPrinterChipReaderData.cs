using VELSATO.Printer;

namespace VELSATO.RFID
{
    /// <summary>
    /// Serie der GIGATEK Chipkartenleser
    /// Die Chipkartenleser Daten fuer die Authentifizierung
    /// </summary>
    public class GIGATEK125kHzEasyPrinterChipReaderData : MifareChipReaderData
    {
        /// <summary>
        /// Adds nothing: keys and data definitions are inherited unchanged from
        /// MifareChipReaderData.
        /// </summary>
        public GIGATEK125kHzEasyPrinterChipReaderData() : base()
        {
        }
    }
}
