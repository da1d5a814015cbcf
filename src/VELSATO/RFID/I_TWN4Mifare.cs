using System;
namespace VELSATO.RFID
{
    /// <summary>
    /// This interface defines the functions that are available for Mifare cards.
    /// </summary>
    public interface I_TWN4Mifare
    {
        /// <summary>
        /// authenticate with key by module 
        /// </summary>
        /// <param name="BlockNr">block nr to authenticate</param>
        /// <param name="KeyType">type A or B</param>
        /// <param name="Key"> the crypted key information</param>
        int Authenticate(byte BlockNr, MifareKeyType KeyType, byte[] Key);

        /// <summary>
        ///  read a block of memory
        /// </summary>
        /// <param name="BlockNr">block number 0-63</param>
        /// <param name="Data">address of buffer to store data</param>
        int ReadBlock(byte BlockNr, ref Byte[] Data);

        /// <summary>
        /// write a block of memory
        /// </summary>
        /// <param name="BlockNr">block number 0-63</param>
        /// <param name="Data">address of buffer with data to write</param>
        int WriteBlock(byte BlockNr, Byte[] Data);

        /// <summary>
        /// Reads the card UID.
        /// </summary>
        int ReadUID(ref string UID);
    }
}
