/*
 * Converts between byte arrays and uppercase hex text, joins two arrays and reverses one; every
 * method builds a new result and leaves its input as it was.
 */
using System;
using System.Globalization;
using System.Text;

namespace Core.Utility
{
  public static class ByteArray
  {
    /// <summary>
    /// Null gives an empty string; {0x0A, 0xFF} gives "0AFF".
    /// </summary>
    public static string ToString(byte[] data)
    {
      StringBuilder sb = new StringBuilder();
      if (data != null)
      {
        sb = new StringBuilder(data.Length * 2);
        for (int i = 0; i < data.Length; i++)
        {
          sb.AppendFormat("{0:X02}", data[i]);
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Takes two hex digits per byte, in either case. A trailing odd character is ignored, so "0aF"
    /// gives {0x0A}, and fewer than two characters give an empty array.
    /// </summary>
    public static byte[] Parse(string data)
    {
      byte[] result = new byte[0];
      int count = data.Length / 2;
      if (count != 0)
      {
        result = new byte[count];
        for (int i = 0; i < count; i++)
        {
          result[i] = byte.Parse(data.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier);
        }
      }
      return result;
    }

    public static byte[] Concatenate(byte[] dataA, byte[] dataB)
    {
      byte[] result = new byte[dataA.Length + dataB.Length];
      Buffer.BlockCopy(dataA, 0, result, 0, dataA.Length);
      Buffer.BlockCopy(dataB, 0, result, dataA.Length, dataB.Length);
      return result;
    }

    public static byte[] ReverseBuffer(byte[] data)
    {
      byte[] result = new byte[data.Length];
      for (int i = 0; i < data.Length; i++)
      {
        result[data.Length - i - 1] = data[i];
      }
      return result;
    }
  }
}
