using System.Collections.Generic;

using VELSATO.Printer;

namespace VELSATO.RFID
{
    /*! <summary> basis class for all special reader settings </summary>
     */
    public class BasicChipReaderData
    {
        /// <summary>
        /// Port name for readers that are opened by port; empty until it is set.
        /// </summary>
        private string _PortName;
        /// <summary>
        /// Printer whose built-in reader is used; null until it is assigned.
        /// </summary>
        private BasicPrinter _PrinterInterface;

        // property section
        public string PortName
        {
            get { return _PortName; }
            set { _PortName = value; }
        }

        public BasicPrinter PrinterInterface
        {
            get { return _PrinterInterface; }
            set { _PrinterInterface = value; }
        }

        public BasicChipReaderData()
        {
            _PortName = "";
            _PrinterInterface = null;
        }

    } // Class BasicReaderData

    /*! <summary> class for special mifare chip data </summary>
     */
    public class MifareChipReaderData : BasicChipReaderData
    {
        private List<MifareKey> _Keys;
        /// <summary>
        /// MarsMifareReader loads key B1 into this sector.
        /// </summary>
        private int _DataSector;

        #region property section
        public List<MifareKey> Keys
        {
            get { return _Keys; }
            set { _Keys = value; }
        }

        public int DataSector
        {
            get { return _DataSector; }
            set { _DataSector = value; }
        }
        #endregion

        public MifareChipReaderData()
        {
            _Keys = new List<MifareKey>();
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread and only drops its reference: the key list
        /// may be shared through Keys, so it is not emptied.
        /// </summary>
        ~MifareChipReaderData()
        {
            _Keys = null;
        }

        /// <summary>
        /// Appends the key without checking for duplicates.
        /// </summary>
        public void AddKey(char KeyType, byte KeyNumber, string Key)
        {
            MifareKey OneKey = new MifareKey();

            OneKey.KeyType = KeyType;
            OneKey.KeyNumber = KeyNumber;
            OneKey.Key = Key;

            _Keys.Add(OneKey);
        }

        public void ClearKeys()
        {
            Clear();
        }

        private void Clear()
        {
            for (int i = 0; i < Keys.Count; ++i)
            {
                Keys[i] = null;
            }
            Keys.Clear();
        }

    } // Class MifareChipReaderData

    /*! <summary> class for special GIGATEK 125 kHz EasyPrinter chip data </summary>
     */
    public class GIGATEK125kHzEasyPrinterChipReaderData : MifareChipReaderData
    {
        /// <summary>
        /// Adds no members; it only gives this reader its own data type.
        /// </summary>
        public GIGATEK125kHzEasyPrinterChipReaderData()
            : base()
        {
        }

    } // Class GIGATEK125kHzEasyPrinterChipReaderData

}
