/*
 * Static helpers convert between raw bytes, single-byte text, hex strings and RGB colours, and
 * split delimited name-value strings. Text conversion maps each byte to the char with the same
 * code and back, truncating to 8 bits. The colour helpers rely on the hex helpers, so a colour is
 * written and read as six hex digits. Most methods take an explicit length or a caller-provided
 * array that must be large enough, and they throw when it is not.
 */
using System;
using System.Text;
using System.Drawing;

namespace VELSATO
{
  /*
   * Static Utilty Class for String and Byte Converting
   */ 
  public static class StringUtils
  {
    // data decoding
    public static string ConvertDataToString(byte[] decode, int Len, bool cControlCharsReadable = false)
    {
      // Bytes from 32 upward are appended as the char with the same code, so 0xE4 becomes U+00E4.
      // Bytes below 32 are dropped, or written as a readable tag when cControlCharsReadable is
      // true. Len must not exceed decode.Length.
      StringBuilder d_Addr = new StringBuilder();
      for (int i = 0; i < Len; i++)
      {
        if (decode[i] >= 32)
        {
          d_Addr.Append((char)decode[i]);
        }
        else if (cControlCharsReadable == false)
        {
          //nothing
        }
        else
        {
					// Every value from 0 to 31 has a case, so in readable mode no control byte is
					// lost.
					switch (decode[i])
					{
						case 0: 
							d_Addr.Append("<nul>"); 
							break;
						case 1: 
							d_Addr.Append("<soh>"); 
							break;
						case 2: 
							d_Addr.Append("<stx>"); 
							break;
						case 3: 
							d_Addr.Append("<etx>"); 
							break;
						case 4: 
							d_Addr.Append("<eot>"); 
							break;
						case 5: 
							d_Addr.Append("<enq>"); 
							break;
						case 6: 
							d_Addr.Append("<ack>"); 
							break;
						case 7: 
							d_Addr.Append("<bel>"); 
							break;
						case 8: 
							d_Addr.Append("<bs>"); 
							break;
						case 9: 
							d_Addr.Append("<tab>"); 
							break;
						case 10: 
							d_Addr.Append("<lf>"); 
							break;
						case 11: 
							d_Addr.Append("<vt>"); 
							break;
						case 12: 
							d_Addr.Append("<ff>"); 
							break;
						case 13: 
							d_Addr.Append("<cr>"); 
							break;
						case 14: 
							d_Addr.Append("<so>"); 
							break;
						case 15: 
							d_Addr.Append("<si>"); 
							break;
						case 16: 
							d_Addr.Append("<dle>"); 
							break;
						case 17: 
							d_Addr.Append("<dc1>"); 
							break;
						case 18: 
							d_Addr.Append("<dc2>"); 
							break;
						case 19: 
							d_Addr.Append("<dc3>"); 
							break;
						case 20: 
							d_Addr.Append("<dc4>"); 
							break;
						case 21: 
							d_Addr.Append("<nak>"); 
							break;
						case 22: 
							d_Addr.Append("<syn>"); 
							break;
						case 23: 
							d_Addr.Append("<etb>"); 
							break;
						case 24: 
							d_Addr.Append("<can>"); 
							break;
						case 25: 
							d_Addr.Append("<em>"); 
							break;
						case 26: 
							d_Addr.Append("<sub>"); 
							break;
						case 27: 
							d_Addr.Append("<esc>"); 
							break;
						case 28: 
							d_Addr.Append("<fs>"); 
							break;
						case 29: 
							d_Addr.Append("<gs>"); 
							break;
						case 30: 
							d_Addr.Append("<rs>"); 
							break;
						case 31: 
							d_Addr.Append("<us>"); 
							break;
					}
				}
      }
      return d_Addr.ToString();

    }
    
    // data decoding
    public static string ConvertDataToString(byte decode)
    {
      string d_Addr = "";
      
      // Uses the same rule as the array version: a control byte gives an empty string.
      if (decode >= 32)
      {
        d_Addr += (char)decode;
      }
      return d_Addr;
    }

    public static string ConvertDataToHexString(byte[] decode, int Len)
    {
      StringBuilder d_Addr = new StringBuilder();
      for (int i = 0; i < Len; i++)
      {
        // Lowercase with a separating space only between bytes. For example, {0x0A, 0xFF} with Len
        // 2 gives "0x0a 0xff".
        d_Addr.Append("0x" + decode[i].ToString("x2"));
        if (i < (Len - 1))
          d_Addr.Append(" ");
      }
      return d_Addr.ToString();
    }

    public static string ConvertDataToHexStringWo0x(byte[] decode, int Len)
    {
      string d_Addr = "";
      for (int i = 0; i < Len; i++)
      {
        // No prefix or separators. For example, {0x0A, 0xFF} gives "0aff". ByteArrayToHexString
        // uppercases this to "0AFF".
        d_Addr += decode[i].ToString("x2");
      }
      return d_Addr;
    }


    public static string ConvertDataToHexString(byte decode)
    {
      string d_Addr = "";
      d_Addr += "0x" + decode.ToString("x2");
      return d_Addr;
    }


    public static Int32 StringToByteArray(string str, ref Byte[] bCmdData)
    {
      for (int i = 0; i < str.Length; i++)
      {
        // Keeps only the low 8 bits of each char. bCmdData must hold at least str.Length bytes,
        // and the return value is the number written.
        bCmdData[i] = (byte)str[i];
      }
      return str.Length;
    }


    public static Byte[] StringToByteArray(string str)
    {
      Byte[] bData = new Byte[str.Length];
      StringToByteArray(str, ref bData);
      return bData;
    }

    public static Byte[] HexStringToByte(string HexString)
    {
      // An odd length drops the last character, so "ABC" gives one byte, 0xAB. A non-hex pair
      // throws FormatException.
      Byte[] bData = new Byte[HexString.Length / 2];
      for (int i = 0; i < bData.Length; i++)
      {
        bData[i] = Convert.ToByte(HexString.Substring(i * 2, 2), 16);
      }
      return bData;
    }

    public static string ByteArrayToHexString(Byte[] bData)
    {
      return ConvertDataToHexStringWo0x(bData, bData.Length).ToUpper();
    }

    public static Int32 ConvertAsciiHexString2ByteArray(ref Byte[] bData, String DataString)
    {
      try
      {
        // bData must hold DataString.Length / 2 bytes. Any failure, including an odd length or a
        // bad digit, returns -1, and bytes written before the failure stay in bData.
        for (int i = 0; i < DataString.Length; i += 2)
        {
          bData[i / 2] = Convert.ToByte(DataString.Substring(i, 2), 16);	// .Substring(startIndex, Length) .ToByte(, fromBase)
        }
        return 0;
      }
      catch
      {
        return -1;
      }
    }

    public static String ByteArrayToString(Byte[] arr)
    {
      System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
      // ASCIIEncoding replaces each byte above 127 with '?', unlike ConvertDataToString, which
      // keeps it as a Latin-1 char.
      String result = enc.GetString(arr);
      enc = null;
      return result;
    }

    public static Color ConvertStringToColor(String sColor)
    {
      // Any length other than six gives black. With bad digits, the -1 result is not checked, so
      // the unconverted bytes stay 0. For example, "FF00ZZ" yields R 255, G 0, B 0.
      if (sColor.Length != 6)
      {
        return Color.Black;
      }

      Byte[] colorArray = new Byte[3];
      StringUtils.ConvertAsciiHexString2ByteArray(ref colorArray, sColor);

      return Color.FromArgb(colorArray[0], colorArray[1], colorArray[2]);
    }

    public static String ConvertColorToString(Color cColor)
    {
      // Writes lowercase rrggbb, which ConvertStringToColor reads back to the same colour.
      return StringUtils.ConvertDataToHexStringWo0x(new byte[] { cColor.R, cColor.G, cColor.B }, 3);
    }


    public static string ReplaceKommaInHyphenString(String strDaten)
    { 
       //die Daten sollen so aussehen wie z.B. "160,00",2,"31,01",3
       //es sollten also alle Kommas, die zwischen den " liegen mit ESC (0x1b) ersetzt werden
       //damit sie Excel besser interpretieren kann!

      bool bMore = false;
      Int32 Start = -1;
      Int32 Ende = -1;
      string temp;
      string result = strDaten;

      do
      { 
        bMore = false;
        // Each pass takes the next pair of quotes. Start = Ende moves the search past the closing
        // quote just used. In the example above, the first pass covers positions 0 to 7 and the
        // second covers 10 to 16. The third pass finds no further quote and ends.
        Start = result.IndexOf('"', Start + 1);
        Ende = result.IndexOf('"', Start + 1 );

        if (Start >= 0 & Ende >= 0) 
        {
          bMore = true;
          temp = result.Substring(Start, Ende - Start);//das Zeichen zwischen der " und dem nächsten "einschliesslich der "
          temp = temp.Replace(',',(char)27); //das gefundene Komma durch ESC ersetzen. 
          // String.Replace swaps every occurrence of this segment in the whole string, not only
          // the one at Start.
          result = result.Replace(result.Substring(Start, Ende - Start), temp);
        }
        Start=Ende;//der Anfang ist das aktuelle Ende, wieder von vorn losgehen

      } while (bMore);

      return result;
    }


       public static string GetNameFromNameValuePair(string NameValuePair, string Delimiter)
    {
    	string result = string.Empty;
    	try{
      	// Empty entries are removed, so a leading delimiter shifts the parts. With "=",
      	// "key=value" gives "key", while "=a" gives "a". Null input or no part is caught and gives
      	// "".
      	result = NameValuePair.Split(new string[] {Delimiter}, StringSplitOptions.RemoveEmptyEntries)[0];
    	}
      catch {
      	result = string.Empty;
      }
      return result;
    }
    
    
    public static string GetValueFromNameValuePair(string NameValuePair, string Delimiter)
    {
    	string result = string.Empty;
    	try{
      	// Takes the second non-empty part. For example, "key=a=b" with "=" gives "a". A missing
      	// part gives "".
      	result = NameValuePair.Split(new string[] {Delimiter}, StringSplitOptions.RemoveEmptyEntries)[1];
    	}
      catch {
      	result = string.Empty;
      }
      return result;
    }

    public static string GetNameFromNameValuePair(string NameValuePair, string[] Delimiter)
    {
      return GetPartOfNameValuePair(NameValuePair, Delimiter, 0);
    }

    public static string GetValueFromNameValuePair(string NameValuePair, string[] Delimiter)
    {
      return GetPartOfNameValuePair(NameValuePair, Delimiter, 1);
    }

    public static string GetElseValueFromNameValuePair(string NameValuePair, string[] Delimiter)
    {
      return GetPartOfNameValuePair(NameValuePair, Delimiter, 2);
    }

    private static string GetPartOfNameValuePair(string NameValuePair, string[] Delimiter, int Index)
    {
      // Null input is treated as empty, and an index past the last part returns "" without
      // throwing.
      string[] parts = (NameValuePair ?? string.Empty).Split(Delimiter, StringSplitOptions.RemoveEmptyEntries);
      return Index < parts.Length ? parts[Index] : string.Empty;
    }
  }
}
