/*
 * Drives an RFID reader over a serial port using a hex text protocol in which every message ends
 * in CR. Open takes a "PORT:BAUD" string and configures the port for 8 data bits, no parity and
 * one stop bit. ReadData performs every exchange: it empties the buffers, sends the command, polls
 * until a reply ending in CR arrives, then strips the "00" status and the terminator.
 * GetCardInReader, ReadChipCardNumber and SetActiveTagType each call ReadData up to three times
 * until it reports NO_ERROR, then interpret the payload it returns. All of them share _SerialPort,
 * and ReadData records the outcome in _ErrorState.
 */
using System;
using System.IO.Ports;

namespace VELSATO.RFID
{
  /// <summary>
  /// Speaks a text protocol ending in CR: the command and the reply are hex strings, and a reply
  /// that starts with "00" is success.
  /// </summary>
  public class TWN4SimpleProtocolSerialReader : BasicChipReader
  {
    protected SerialPort _SerialPort;
    /// <summary>
    /// RW_TIMEOUT sets the port's read and write timeouts when Open runs, and it is also ReadData's
    /// polling budget in milliseconds. With 5000 and a COM_SCAN_TIME of 10, ReadData polls about
    /// 500 times.
    /// </summary>
    public int RW_TIMEOUT = 5000;
    public int COM_SCAN_TIME = 10;

    public TWN4SimpleProtocolSerialReader()
    {
      _SerialPort = new SerialPort();
    }

    ~TWN4SimpleProtocolSerialReader()
    {
      if (_SerialPort != null)
      {
        _SerialPort.Close();
        _SerialPort.Dispose();
      }
      _SerialPort = null;
    }

    public override int Open(string strPortName)
    {
      string strCom;
      int nBaudrate = 9600;
      int eRet = 0;
      // An already open port returns 0 and keeps its earlier settings.
      if (_SerialPort.IsOpen == false)
      {
        try
        {
          // The port name is the text before the last colon, so "COM3:115200" gives "COM3". With
          // no colon, LastIndexOf returns -1, Substring throws and COM1 is used.
          strCom = strPortName.Substring(0, strPortName.LastIndexOf(":"));
        }
        catch
        {
          strCom = "COM1";
        }
        try
        {
          // For "COM3" with no colon, this takes the whole string, the conversion fails and the
          // baud rate falls back to 9600.
          String strBaudrate = strPortName.Substring(strPortName.LastIndexOf(":") + 1, strPortName.Length - strPortName.LastIndexOf(":") - 1);
          nBaudrate = Convert.ToInt32(strBaudrate);
        }
        catch { nBaudrate = 9600; }

        try
        {
          _SerialPort.PortName = strCom;
          _SerialPort.BaudRate = nBaudrate;
          _SerialPort.DataBits =  8;
          _SerialPort.Parity = Parity.None;
          _SerialPort.StopBits = StopBits.One;
          _SerialPort.Handshake = Handshake.None;
          _SerialPort.ReadTimeout= RW_TIMEOUT;
          _SerialPort.WriteTimeout = RW_TIMEOUT;
          _SerialPort.ReadBufferSize = 1024;
          _SerialPort.WriteBufferSize = 1024;
          _SerialPort.DtrEnable = true;
          try { _SerialPort.ReceivedBytesThreshold = 1; } catch (NotImplementedException) { } // 1 is the default; Mono does not implement it
          _SerialPort.RtsEnable = false;

          // Any exception while configuring or opening the port is swallowed; success is judged
          // only by IsOpen below.
          _SerialPort.Open();

        }
        catch { }
        

        if (_SerialPort.IsOpen == false)
        {
          eRet = -1;
        }

      }
      return eRet;
    }

    /// <summary>
    /// Returns 0 when the port was closed, -1 when it was not open and -2 when there is no port
    /// object.
    /// </summary>
    public override int Close()
    {
      if (_SerialPort != null)
      {
        if (_SerialPort.IsOpen)
        {
          _SerialPort.Close();
          return 0;
        }
        else
          return -1;
      }
      else
        return -2;
    }

    /// <summary>
    /// Command "050020" is sent up to three times; a reply of "00" after the status means no card
    /// was found.
    /// </summary>
    protected override bool GetCardInReader()
    {
      int tries = 3;
      int iRes = 1;
      String data = "";
      int length = 0;

      // The loop ends at the first NO_ERROR result or after three attempts, and data keeps only
      // the last attempt's payload.
      while ((tries > 0) && (iRes != (int)ChipcardErrors.NO_ERROR))
      {
        data = "";
        length = 0;
        iRes = ReadData("05" + "0020", ref data, ref length);
        tries--;
      }

      // ReadData has already removed the status, so a payload of exactly "00" means no card, and
      // any other successful payload counts as a card present.
      if ((iRes == (int)ChipcardErrors.NO_ERROR) && (data != "00"))
        return true;
      else
        return false;
    }

    public override int ReadChipCardNumber()
    {
      String sTemp="";
      String sData = "";

      int tries = 3;
      int iRes = 1;
      String data = "";
      int length = 0;
      
      while ((tries > 0) && (iRes != (int)ChipcardErrors.NO_ERROR))
      {
        data = "";
        length = 0;
        iRes = ReadData("05" + "0020", ref data, ref length);
        tries--; 
      }

      // The reply holds two hex bytes, then the UID length in bits, then the UID. For example, 32
      // bits gives 8 hex characters from offset 6.
      if (data.Length > 6)
      {
        String bL=data.Substring(0, 2);
        String tL= data.Substring(2, 2);                                  
        sTemp = data.Substring(4, 2);
        // The "0x" prefix is accepted by base-16 conversion. A value of "20" is 32 bits, and 32 /
        // 4 gives 8 hex characters.
        Int16 cardBits=Convert.ToInt16("0x" + sTemp, 16);
        sData = data.Substring(6, (cardBits / 4));
      }

      // The id is cleared before the check, so a failed read leaves it empty.
      _CardNrId = "";

      if ((iRes == (int)ChipcardErrors.NO_ERROR) && (data != "00") && (sData != ""))
      {
        _CardNrId = sData;
        return 0;
      }
      else
        return -1;
    }

    public int SetActiveTagType(UInt32 TagMaskLF, UInt32 TagMaskHF)
    {
      int tries = 3;
      int iRes = 1;
      String data = "";
      int length = 0;

      while ((tries > 0) && (iRes != (int)ChipcardErrors.NO_ERROR))
      {
        data = "";
        length = 0;
        // Each mask is padded to eight hex digits, so the command is "0502" followed by 16 hex
        // digits.
        string StrTagMaskLF = Convert.ToString(TagMaskLF, 16);
        while (StrTagMaskLF.Length < 8)
        {
          StrTagMaskLF = "0" + StrTagMaskLF;
        }

        string StrTagMaskHF = Convert.ToString(TagMaskHF, 16);
        while (StrTagMaskHF.Length < 8)
        {
          StrTagMaskHF = "0" + StrTagMaskHF;
        }

        iRes = ReadData("05" + "02" + StrTagMaskLF + StrTagMaskHF, ref data, ref length);
        tries--;
      }

      if (iRes == (int)ChipcardErrors.NO_ERROR)
        return 0;
      else
        return -1;
    }

    /// <summary>
    /// Returns 0 on success and stores the payload in answer. Failures return -1000 for a closed
    /// port or a failed write, -1001 for a read exception, -1002 for a timeout and -1003 for a
    /// reply that does not start with "00".
    /// </summary>
    public int ReadData(String command, ref String answer, ref int answerLength)
    {
      int eReturn = 0;

      _ErrorState = ChipcardErrors.NO_ERROR;

      if (_SerialPort.IsOpen==true)
      {
        // write to comport
        try
        {
          // Old input is dropped so that the reply read below belongs to this command.
          _SerialPort.DiscardInBuffer();
          _SerialPort.DiscardOutBuffer();

          answerLength = 0;
          answer = "";

          // CR is added only when the command does not already end with it.
          if (command.EndsWith("\r") == false) command += "\r";
          _SerialPort.Write(command);

          // The method waits until all output has gone out before it starts polling for the reply.
          while (_SerialPort.BytesToWrite > 0)
          {
            System.Threading.Thread.Sleep(10);
          }
        }
        catch
        {
          eReturn = -1000;
          _ErrorState = ChipcardErrors.WRITE_ERROR;
        }
        // End WRITE ******

        if (eReturn == 0)
        {
          // Start Read RS232: Go:
          try
          {
            char newReadChar;
            bool readingDataFinished = false;


            // The time limit is approximate: each pass subtracts COM_SCAN_TIME ms and then sleeps,
            // no matter how long the read took.
            int scanCount = RW_TIMEOUT; // Millisec
            while ((scanCount > 0) && (readingDataFinished == false))
            {

              while (_SerialPort.BytesToRead > 0)
              {
                newReadChar = (char)_SerialPort.ReadChar();

                answer += newReadChar;
                answerLength += 1;
              }


              // The shortest complete reply is "00" plus CR, so the terminator is checked only
              // after at least three characters have arrived.
              if (answerLength >= 3)
              {
                if (answer.EndsWith("\r"))
                  readingDataFinished = true;
              }

              scanCount -= COM_SCAN_TIME;
              System.Threading.Thread.Sleep(COM_SCAN_TIME);
            }

            if ((scanCount > 0) && (readingDataFinished))
            {
              eReturn = (int)ChipcardErrors.NO_ERROR;
              _ErrorState = ChipcardErrors.NO_ERROR;

              if (answer.StartsWith("00") == true)
              {
                // Daten "wegschneiden"
                answer = answer.Substring(2, answerLength - 3);
                answerLength = answer.Length;
              }
              else
              {
                eReturn = -1003;
                _ErrorState = ChipcardErrors.READ_ERROR;
              }
            }
            else if ((scanCount == 0) && (readingDataFinished == false))
            {
              eReturn = -1002;
              _ErrorState = ChipcardErrors.READ_ERROR;
            }

          }
          catch
          {
            eReturn = -1001;
            _ErrorState = ChipcardErrors.READ_ERROR;
          }
          // Ende Read

        }

      }
      else
      {
        eReturn = -1000;
        _ErrorState = ChipcardErrors.WRITE_ERROR;
      }

      // error? then reset all
      if (eReturn != (int)ChipcardErrors.NO_ERROR)
      {
        // On any error, answer and answerLength are reset, so callers never see a partial reply.
        answerLength = 0;
        answer = "";
      }

      return eReturn;
    }
  }

}
