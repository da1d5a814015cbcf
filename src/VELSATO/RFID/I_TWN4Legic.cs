using System;

namespace VELSATO.RFID
{
    /// <summary>
    /// This interface defines the functions that are available for Legic cards.
    /// </summary>
    public interface I_TWN4Legic
    {
        /// <summary>
        ///  select the segment in which the read/write takes place
        /// </summary>
        int SelectSegment(byte Segment, byte[] Stamp);
        /// <summary>
        /// read data from a segment starting at offset
        /// </summary>
        int ReadSegment(UInt16 Offset, UInt16 Length, ref byte[] Data);
        /// <summary>
        /// write data to a segment starting at offset
        /// </summary>
        int WriteSegment(UInt16 Offset, UInt16 Length, byte[] Data);
        /// <summary>
        /// check a crc checksum
        /// </summary>
        int CheckCrc(uint StartAddress, uint Length, uint CrcAddress, out bool CrcOK);
        /// <summary>
        /// calculate a crc checksum
        /// </summary>
        int CalculateCrc(uint StartAddress, uint Length, uint CrcAddress);
        /// <summary>
        ///  add a new segment 
        /// </summary>
        /// <param name="Stamp">stamp of the new segment</param>
        /// <param name="Encryption">encryption mode: read only, mutual authentication/read only, read/write, read/write with key rotation</param>
        /// <param name="WRC">write right counter: 1-7</param>
        /// <param name="ReadOnlyAreaSize">read only area size, multiple of  16 bytes</param>
        /// <param name="ReadProtected">True: read access after WRC authentication, false: read access always possible</param>
        /// <param name="DataAreaSize">data area size, multiple of 16 bytes </param>
        int AddSegment(byte[] Stamp, EncryptionType Encryption, byte WRC, UInt16 ReadOnlyAreaSize, bool ReadProtected, UInt16 DataAreaSize, byte SegmentNumber = 0xFF);
        /// <summary>
        /// deletes a segment on the card with the given segment number
        /// </summary>
        /// <param name="SegmentNumber">number of the segment to delete (0-15)</param>
        int DeleteSegment(byte SegmentNumber);
        /// <summary>
        /// Reads the UID of the card.
        /// </summary>
        /// <param name="UID">Card UID</param>
        int ReadCardSerialNumber(ref string UID);
    };
}
