/*
 * Configuration read by MarsMifareReader.SetAuthentificationData: key B goes into sector
 * DataSector and key A into sector 4, both as hex strings of up to 12 characters.
 */
namespace VELSATO.RFID
{
    public class MifareMarsChipReaderData : MifareChipReaderData
    {
        // Data in a sector
        private int _DataSector;

        private string _MifareKeyB1;

        private string _MifareKeyA4; 

        public int DataSector
        {
            get { return _DataSector; }
            set { _DataSector = value; }
        }

        public string MifareKeyB1
        {
            get { return _MifareKeyB1; }
            set { _MifareKeyB1 = value; }
        }
        public string MifareKeyA4
        {
            get { return _MifareKeyA4; }
            set { _MifareKeyA4 = value; }
        }

        public MifareMarsChipReaderData()
        {

        }
		
    }
}
