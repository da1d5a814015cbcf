/*
 * Reads a card's serial number from a serial reader by command and answer. Open releases any
 * previous port and builds a new one from a "PORT:BAUD" name. ReadChipCardNumber drops pending
 * input, writes a fixed four-byte command and polls every 100 ms, first for a two-byte header and
 * then for the rest of the answer. A 4- or 7-byte number taken from offset 4 of the answer becomes
 * uppercase hex in _CardNrId. All waiting happens on the calling thread.
 */
using System;
using System.IO.Ports;

namespace VELSATO.RFID
{
  public class StrongLinkSL032SerialReader : BasicChipReader
  {
    private SerialPort _comPort;

    public long ReceiveTimeout
    {
      get { return _ReceiveTimeout; }
      set { _ReceiveTimeout = value; }
    }

    /// <summary>
    /// Milliseconds; both wait loops in ReadChipCardNumber add to one counter, so this bounds their
    /// combined wait.
    /// </summary>
    private long _ReceiveTimeout=2000;

    public StrongLinkSL032SerialReader()
    {
      _CardIdNrLen = 10;
    }


    ~StrongLinkSL032SerialReader()
    {
      Close();
    }

		/// <summary>
		/// The name has the form "PORT:BAUD" split at the last colon; if that fails it falls back
		/// to COM1 or 9600 baud. A missing or busy port gives -1.
		/// </summary>
		public override int Open( string strPortName)
		{
      // Releases any earlier port first, so calling Open again with new settings rebuilds the
      // port.
      Close();

      string strCom="";
      int nBaudrate=9600;
      int eRet=0;
      try
      {
        strCom = strPortName.Substring(0, strPortName.LastIndexOf(":"));
      }
      catch { strCom="COM1"; }
      try
      {
        String strBaudrate=strPortName.Substring(strPortName.LastIndexOf(":") + 1, strPortName.Length - strPortName.LastIndexOf(":") - 1);
        nBaudrate = Convert.ToInt32(strBaudrate);
      }
      catch { nBaudrate=9600;}

      _comPort = new SerialPort();

      _comPort.PortName  = strCom;
      _comPort.BaudRate  = nBaudrate;
      _comPort.DataBits  = 8;
      _comPort.Parity    = Parity.None;
      _comPort.StopBits  = StopBits.One;
      try { _comPort.ReceivedBytesThreshold=1; } catch (NotImplementedException) { } // 1 is the default; Mono does not implement it
      // Bounds each ReadByte; a timeout there throws, which ReadChipCardNumber reports as -2.
      _comPort.ReadTimeout=2000;

      _comPort.RtsEnable = true;
      _comPort.DtrEnable = true;
      // A failed open is not rethrown; the IsOpen check below turns it into -1.
      try { _comPort.Open(); } catch { }

      if (!_comPort.IsOpen)
      {
        eRet = -1;
      }
      return eRet;
		}	
		
		/// <summary>
		/// Always returns 0. Dropping the port makes later reads return -1 until Open runs again.
		/// </summary>
		public override int Close()
		{
			if(_comPort != null)
			{
       if (_comPort.IsOpen)
        _comPort.Close();

       _comPort=null;
			}
			
			return 0;
		}

    /// <summary>
    /// Returns 0 on success, -1 without an open port, -2 on any exception, -10 when no header
    /// arrives in time, -11 when the rest of the answer does not, and -20 for an answer length of
    /// 3. Any length other than 8, 11 or 3 also returns 0. Length 3 and the other lengths leave
    /// _CardNrId from the previous read.
    /// </summary>
    public override int ReadChipCardNumber()
    {
      int returnVal = 0;
      byte[] answerBuff = new byte[255];

      try
      {
        if (_comPort != null && _comPort.IsOpen == true)
        {
          if (_comPort.BytesToRead > 0) _comPort.ReadExisting(); // Mono's ReadExisting waits for data when there is none


          byte[] bCmd = new byte[4];
          int j = 0;
          bCmd[j++] = 0xBA;
          bCmd[j++] = 0x02;
          bCmd[j++] = 0x01;
          bCmd[j++] = 0xB9;

          _comPort.Write(bCmd, 0, j);

          int sleepTime = 0;
          // Waits for the header: a first byte and then the length byte.
          while (_comPort.BytesToRead < 2)
          {
            System.Threading.Thread.Sleep(100);

            sleepTime += 100;
            if (sleepTime > _ReceiveTimeout)
            {
              _CardNrId = string.Empty;
              returnVal = -10;
              break;
            }
          }

          int answerLen = 0;
          if (returnVal == 0)
          {
            for (int i = 0; i < 2; i++)
            {
              answerBuff[i] = (byte)(_comPort.ReadByte());
            }

            // The length counts the bytes that follow it, as in the command frame; the loop below
            // reads all but the last two of them.
            answerLen = answerBuff[1];

            while (_comPort.BytesToRead < answerLen)
            {
              System.Threading.Thread.Sleep(100);

              sleepTime += 100;
              if (sleepTime > _ReceiveTimeout)
              {
                _CardNrId = string.Empty;
                returnVal = -11;
                break;
              }
            }
          }
          if (returnVal == 0)
          {
            // Body bytes are stored from index 2 and the number is read from index 4. For length 8
            // that is bytes 4 to 7, e.g. 04 A1 3C FF gives "04A13CFF"; for length 11 it is bytes 4
            // to 10, giving 14 hex digits.
            for (int i = 2; i < answerLen; i++)
            {
              answerBuff[i] = (byte)(_comPort.ReadByte());
            }

            if (answerLen == 8)
            {
              byte[] b = new byte[4];
              System.Buffer.BlockCopy(answerBuff, 4, b, 0, 4);

              char highDigit = ' ', lowDigit = ' ';
              _CardNrId = "";
              for (int i = 0; i < 4; i++)
              {
                ConvertBinToAsciiHex(b[i], out highDigit, out lowDigit);
                _CardNrId += highDigit;
                _CardNrId += lowDigit;
              }
            }
            else if (answerLen == 11)
            {
              byte[] b = new byte[7];
              System.Buffer.BlockCopy(answerBuff, 4, b, 0, 7);

              char highDigit = ' ', lowDigit = ' ';
              _CardNrId = "";
              for (int i = 0; i < 7; i++)
              {
                ConvertBinToAsciiHex(b[i], out highDigit, out lowDigit);
                _CardNrId += highDigit;
                _CardNrId += lowDigit;
              }
            }
            else
              if (answerLen == 3)
              {
                returnVal = -20;
              }
          }
        }
        else
        {
          returnVal = -1;
        }
      }
      catch
      {
        returnVal = -2;
      }

      return returnVal;
    }

    /// <summary>
    /// Turns each nibble into an uppercase hex digit: 0 to 9 map to '0' + n and 10 to 15 map to 'A'
    /// + n - 10, so 0x3C gives '3' and 'C'.
    /// </summary>
    private void ConvertBinToAsciiHex(byte Data, out char A, out char B)
    {
      byte nib;

      nib = (byte)((Data & 0xF0) >> 4);
      if (nib < 10)
      {
        A = (char)(nib + 0x30);
      }
      else
      {
        A = (char)(nib + 0x41 - 10);
      }
      
      if ((Data & 0x0F) < 10)
      {
        B= (char)((Data & 0x0F) + 0x30);
      }
      else
      {
        B= (char)((Data & 0x0F) + 0x41 - 10);
      }
    }

  }
}
