/*
 * Pairs one RFID chip field (ValidationDataField) with one web service request field
 * (CardByIDRequestType), linking a place in card memory to a database field. The default
 * constructor sets the chip side to NOT_SET and the database side to rfIDField; the two-argument
 * constructor stores both values as given, without checks.
 */
using VELSATO.RFID;
using VELSATO.WebService;

namespace VELSATO.Files
{
    public class ValidationDataLinkEntry
    {
        private VELSATO.RFID.ValidationDataField _CardMemory;
        private VELSATO.WebService.CardByIDRequestType _DatabaseField;

        public VELSATO.RFID.ValidationDataField CardMemory
        {
            get { return _CardMemory; }
            set { _CardMemory = value; }
        }

        public VELSATO.WebService.CardByIDRequestType DatabaseField
        {
            get { return _DatabaseField; }
            set { _DatabaseField = value; }
        }

        public ValidationDataLinkEntry()
        {
            _CardMemory = VELSATO.RFID.ValidationDataField.NOT_SET;
            _DatabaseField = VELSATO.WebService.CardByIDRequestType.rfIDField;
        }

        public ValidationDataLinkEntry(VELSATO.RFID.ValidationDataField ChipField, VELSATO.WebService.CardByIDRequestType WsField)
        {
            _CardMemory = ChipField;
            _DatabaseField = WsField;
        }

        
    }
}
