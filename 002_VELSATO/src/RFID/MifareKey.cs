/*
 * Holds one key both as the hex text it was set from and as parsed bytes, plus a key type
 * character and a key number. Setting Key is the only way KeyByte gets filled; KeyType and
 * KeyNumber are stored as given.
 */
namespace VELSATO.RFID
{
  public class MifareKey
  {
    private byte[] _KeyByte;
    private string _Key;
    private char _KeyType;
    private byte _KeyNumber;

    public byte[] KeyByte
    {
      get { return _KeyByte; }
    }

    public string Key
    {
      get { return _Key; }
      // Parses the text two hex digits at a time into a fresh 6-byte array: "0A1B2C3D4E5F" gives
      // 0x0A, 0x1B, 0x2C, 0x3D, 0x4E, 0x5F. A shorter even-length string leaves the remaining
      // bytes zero. More than 12 characters overruns the array, and an odd length makes Substring
      // throw. Null throws at _Key.Length. _Key is assigned before parsing, so after a throw Key
      // holds the new text while KeyByte is a partly filled new array.
      set
      {
        _Key = value;
        _KeyByte = new byte[6];
        for (int i = 0; i < _Key.Length; i += 2)
        {
          _KeyByte[i / 2] = byte.Parse(_Key.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
        }
      }
    }

    public char KeyType
    {
      get { return _KeyType; }
      set { _KeyType = value; }
    }

    public byte KeyNumber
    {
      get { return _KeyNumber; }
      set { _KeyNumber = value; }
    }
  }
}
