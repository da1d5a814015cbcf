/*
 * Holds the settings a chip reader is opened with, either a port name or a printer, plus a
 * free-form HybridData string. For Mifare cards it also keeps in-memory lists of keys and named
 * data areas. Keys are looked up by type and number, and data definitions by name. Both lookups
 * scan the list in order, and neither Add method checks for duplicates.
 */
using VELSATO.Printer;

namespace VELSATO.RFID
{
    /// <summary>
    /// Every string starts empty and the printer starts null, so unset values are never null
    /// strings.
    /// </summary>
    public class BasicChipReaderData
    {
        private string _PortName;
        private BasicPrinter _PrinterInterface;

        private string _HybridData;

        public string PortName { get { return _PortName; } set { _PortName = value; } }

        public BasicPrinter PrinterInterface { get { return _PrinterInterface; } set { _PrinterInterface = value; } }

        public BasicChipReaderData()
        {
            _PortName = "";
            _HybridData = "";
            _PrinterInterface = null;
        }

        public string HybridData { get { return _HybridData; } set { _HybridData = value; } }
    }

    public class MifareChipReaderData : BasicChipReaderData
    {
        private System.Collections.Generic.List<MifareKey> _Keys;
        private System.Collections.Generic.List<MifareDataDefinition> _DataDef;

        public System.Collections.Generic.List<MifareKey> Keys { get { return _Keys; } set { _Keys = value; } }
        public System.Collections.Generic.List<MifareDataDefinition> DataDef { get { return _DataDef; } set { _DataDef = value; } }

        public MifareChipReaderData()
        {
            _Keys = new System.Collections.Generic.List<MifareKey>();
            _DataDef = new System.Collections.Generic.List<MifareDataDefinition>();
        }

        /// <summary>
        /// Only drops the two list references; nothing else is released.
        /// </summary>
        ~MifareChipReaderData()
        {
            _Keys = null;
            _DataDef = null;
        }

        /// <summary>
        /// Appends without looking for an existing entry, so adding the same type and number twice
        /// keeps both and GetKey returns the first. KeyNumber is stored in SectorNumber, the field
        /// GetKey matches on.
        /// </summary>
        public void AddKey(
            char KeyType,
            byte KeyNumber,
            string Key)
        {
            MifareKey mk = new MifareKey();

            mk.KeyType = KeyType;
            mk.SectorNumber = KeyNumber;
            mk.Key = Key;

            _Keys.Add(mk);
        }

        /// <summary>
        /// Returns the first key whose type and number both match, or null when none does; e.g.
        /// after AddKey('A', 1, ...) a call to GetKey('B', 1) returns null.
        /// </summary>
        public MifareKey GetKey(
            char KeyType,
            byte KeyNumber)
        {
            MifareKey retKey = null;

            foreach (MifareKey MyKey in _Keys)
            {
                if (MyKey.KeyType == KeyType && MyKey.SectorNumber == KeyNumber)
                {
                    retKey = MyKey;
                    break;
                }
            }
            return retKey;
        }

        /// <summary>
        /// Goes through the Keys property, so it throws if Keys has been set to null.
        /// </summary>
        public void ClearKeys()
        {
            for (int i = 0; i < Keys.Count; i++)
            {
                Keys[i] = null;
            }
            Keys.Clear();
        }

        /// <summary>
        /// Private, so only code inside this class can empty both lists at once.
        /// </summary>
        void Clear()
        {
            ClearKeys();
            ClearDataDef();
        }

        /// <summary>
        /// Does nothing when DataDef has been set to null; otherwise appends even if the name is
        /// already present.
        /// </summary>
        public void AddDataDef(
          string name,
          string keyToUse,
            int dataBlockNumber,
            int dataBlockOffset,
            int dataLen)
        {
            if (_DataDef != null)
            {
                MifareDataDefinition dataDef = new MifareDataDefinition(name);

                dataDef.DataBlockNumber = dataBlockNumber;
                dataDef.DataBlockOffset = dataBlockOffset;
                dataDef.KeyToUse = keyToUse;
                dataDef.DataLen = dataLen;

                _DataDef.Add(dataDef);
            }
        }

        /// <summary>
        /// The loop does not stop at a match, so when several definitions share a name the last one
        /// added wins. The == comparison is ordinal and case-sensitive, and null is returned if
        /// nothing matches.
        /// </summary>
        public MifareDataDefinition GetDataDef(
          string name)
        {
            MifareDataDefinition retData = null;

            foreach (MifareDataDefinition MyDataDef in _DataDef)
            {
                if (MyDataDef.Name == name)
                {
                    retData = MyDataDef;
                }
            }
            return retData;
        }

        public void ClearDataDef()
        {
            for (int i = 0; i < _DataDef.Count; i++)
            {
                _DataDef[i] = null;
            }
            _DataDef.Clear();
        }
    }
}
