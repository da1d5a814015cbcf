/*
 * Holds settings for a PC/SC Mifare reader: the reader name, the element name for the card number,
 * and whether the UID is reversed. The constructor fills in defaults.
 */
namespace VELSATO.RFID
{
    public class MifarePcSc_Configuration
    {
        string _ReaderName;
        string _CardNrElementName;
        bool _ReverseUID;

        public string ReaderName { get { return _ReaderName; } set { _ReaderName = value; } }

        public string CardNrElementName { get { return _CardNrElementName; } set { _CardNrElementName = value; } }

        public bool ReverseUID { get { return _ReverseUID; } set { _ReverseUID = value; } }


        public MifarePcSc_Configuration()
        {
            _ReaderName = "ACS";
            _CardNrElementName = "CardNr";
            _ReverseUID = false;
        }
    }
}
