using System;

namespace VELSATO.Printer {
    public class IntelHexFileLine {
        const int DataOffset = 9;
        bool _Is32BitAdress = false;
        public bool Is32BitAddress {
            get { return _Is32BitAdress; }
        } // Is32BitAddress

        int _NumBytes;
        public int NumBytes {
            get { return _NumBytes; }
        } // NumBytes

        IntelHexFile.eRecordType _RecordType;
        public IntelHexFile.eRecordType RecordType {
            get { return _RecordType; }
        } // RecordType

        /// <summary>
        /// Static, so the upper 16 address bits from the last extended linear record carry over to
        /// every later line. They are kept per thread and reset by the end-of-file record.
        /// </summary>
        [ThreadStatic]
        static uint _HAddress = 0;
        uint _Address;
        public uint Address {
            get { return _Address; }
        } // Address

        byte[] _Data;
        public byte[] Data {
            get { return _Data; }
        } // Data

        byte _Checksum;
        public byte Checksum {
            get { return _Checksum; }
        } // Checksum

        /// <summary>
        /// Parses one record: ':' count(2) address(4) type(2) data checksum, all in hex. Data
        /// starts at character 9.
        /// </summary>
        public IntelHexFileLine(string vsLine) {
            if (vsLine.Length < DataOffset) {
                throw new Exception("HexZeile zu kurz");
            } // if
            if (vsLine[0] != ':') {
                throw new Exception("Zeilenbeginn != ':'");
            }
            _NumBytes = Convert.ToByte(vsLine.Substring(1, 2), 16);
            // Full address = 16-bit field + (upper word << 16). For example, upper 0x0001 and
            // field 0x0010 give 0x00010010.
            _Address = Convert.ToUInt32(vsLine.Substring(3, 4), 16) + (_HAddress << 16);
            int i = Convert.ToByte(vsLine.Substring(7, 2), 16);
            // Record types outside 0..5 are rejected.
            if (Enum.IsDefined(_RecordType.GetType(), i)) {
                _RecordType = (IntelHexFile.eRecordType)i;
            } else {
                throw new Exception("Unbekannter Recordtype");
            } // if ... else
            switch (_RecordType) {
                case IntelHexFile.eRecordType.DataRecord:
                    _Data = new byte[_NumBytes];
                    for (i = 0; i < _NumBytes; i++) {
                        // The line must hold NumBytes*2 data characters plus two for the checksum.
                        // A shorter line throws from Substring.
                        _Data[i] = Convert.ToByte(vsLine.Substring(DataOffset + i * 2, 2), 16);
                    } // for
                    _Checksum = Convert.ToByte(vsLine.Substring(DataOffset + _NumBytes * 2, 2), 16);
                    break;
                case IntelHexFile.eRecordType.EndOfFileRecord:
                    _HAddress = 0;
                    break;
                case IntelHexFile.eRecordType.ExtendedSegmentAddressRecord:
                    // The segment base is the 16-bit value times 16, kept as a 20-bit value;
                    // for example, 0x1000 gives 0x10000.
                    _Address = (uint)Convert.ToUInt16(vsLine.Substring(DataOffset, 4), 16) * 16;
                    break;
                case IntelHexFile.eRecordType.StartSegmentAddressRecord:
                    break;
                case IntelHexFile.eRecordType.ExtendedLinearAddressRecord:
                    // Sets the upper 16 bits used by every following line.
                    _HAddress = Convert.ToUInt32(vsLine.Substring(DataOffset, 4), 16);
                    _Is32BitAdress = true;
                    break;
                case IntelHexFile.eRecordType.StartLinearAddressRecord:
                    break;
                default:
                    throw new Exception(String.Format("Recordtype '0X{0:X2}' nicht unterstützt", _RecordType));
            } // switch
        } // IntelHexFileLine

    } // class IntelHexFileLine
} // namespace VELSATO.Printer
