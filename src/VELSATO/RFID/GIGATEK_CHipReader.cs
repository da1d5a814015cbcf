/*
 * Reads a card number from a serial reader that sends payload bytes between a start byte 2 and an
 * end byte 3. ReadChipCardNumber arms a one-shot timer and then blocks, polling _WaitingForAnswer.
 * Each timer tick runs ReceiveDataToBuffer on a timer thread; it assembles the frame, clears that
 * flag once a usable payload has arrived, and the tick rearms the timer while the flag stays set.
 * The result passes from the tick to the caller through _CardNumber and _ReadCardNrError.
 * DecodeBuffer reads the same port in one pass without the timer, and both consume port bytes, so
 * a frame taken by one is lost to the other.
 */
using System;
using System.IO.Ports;
using System.Diagnostics;
using Core.Utility;

namespace VELSATO.RFID
{
  public class GIGATEK125kHzSerialChipReaderData : MifareChipReaderData
  {

  }	

  //*****************************************************************************************************
  //*****************************************************************************************************
  public class GIGATEK125kHzSerialChipReader : BasicChipReader
  {
    /// <summary>
    /// Sleep step of ReadChipCardNumber's wait loop in milliseconds; the loop's limit is
    /// _ReceiveTimeout divided by this value.
    /// </summary>
    private const int ReceiveIntervall = 10;  // update every 10 mseconds

    private SerialPort _SerialPort;
    /// <summary>
    /// Set by StartReceiving and cleared by ReceiveDataToBuffer once a payload is ready, or by
    /// StopReceiving. The caller's wait loop and the timer restart both test it, from different
    /// threads.
    /// </summary>
    private bool _WaitingForAnswer;
    private String _CardNumber;
    
    /// <summary>
    /// Set by every receive pass that ends without a complete payload and cleared only by a pass
    /// that completes one, so it reflects the latest pass.
    /// </summary>
    private bool _ReadCardNrError;
    /// <summary>
    /// Next free slot in _bCardData. It keeps its value between ticks, so a frame split across
    /// ticks is assembled whole.
    /// </summary>
    private int _PayloadDataCount;
    private bool _PayloadDataReady;
    /// <summary>
    /// True between a start byte and the next end byte; bytes that arrive while it is false are
    /// dropped.
    /// </summary>
    private bool _StartReceived;
    /// <summary>
    /// One-byte read buffer; only index 0 is used.
    /// </summary>
    private byte[] _acData;
    /// <summary>
    /// Payload store; a frame with more than 255 payload bytes runs past its end.
    /// </summary>
    private byte[] _bCardData;
    private System.Timers.Timer _RecvTimer;
    
    /// <summary>
    /// Longest wait for a frame in milliseconds; any negative value disables the limit, so the read
    /// waits until a frame arrives.
    /// </summary>
    public long ReceiveTimeout
    {
      get { return _ReceiveTimeout; }
      set { _ReceiveTimeout = value; }
    }

    private long _ReceiveTimeout=10000;

		public GIGATEK125kHzSerialChipReader()
		{
		  _SerialPort = new SerialPort();

      _WaitingForAnswer = false;
      _CardNumber = "";
      
      _ReadCardNrError = false;
      _PayloadDataCount = 0;
      _PayloadDataReady = false;
      _acData = new byte[2];
      _bCardData = new byte[255];

      // DecodeBuffer expects exactly this many payload bytes between the start and end bytes.
      _CardIdNrLen = 12;

      _RecvTimer = new System.Timers.Timer();
      // The handler is attached once here; the timer stays idle until StartReceiving.
      _RecvTimer.Elapsed += new System.Timers.ElapsedEventHandler(_RecvTimer_Elapsed);
    }
	
		~GIGATEK125kHzSerialChipReader()
		{
			if(_SerialPort.IsOpen)
				_SerialPort.Close();
			_SerialPort=null;

      _acData = null;
      _bCardData = null;
		}

		/// <summary>
		/// Expects "PORT:BAUD" split at the last colon, e.g. "COM3:115200" gives COM3 at 115200
		/// baud. With no colon, Substring(0, -1) throws and the port falls back to COM1; the whole
		/// string must then parse as the baud rate, else 9600 is used. An already open port is left
		/// as it is and 0 is returned; a failed open gives -1.
		/// </summary>
		public override int Open( string strPortName)
		{
			string COM;
			int iBaudRate=115200;
      int eReturn = 0;

			if( _SerialPort.IsOpen == false)
			{
				try
				{
					COM = strPortName.Substring(0, strPortName.LastIndexOf(":"));
				}
				catch
				{ 
					COM="COM1";
				}
				try
				{
					String strBaudrate=strPortName.Substring(strPortName.LastIndexOf(":")+1,strPortName.Length-strPortName.LastIndexOf(":")-1);
					iBaudRate=Convert.ToInt32(strBaudrate);
				}
				catch
				{
					iBaudRate = 9600;
				}

				_SerialPort.PortName  = COM;
				_SerialPort.BaudRate  = iBaudRate;
				_SerialPort.DataBits  = 8;
				_SerialPort.Parity    = Parity.None;
				_SerialPort.StopBits  = StopBits.One;
				_SerialPort.Handshake = Handshake.None;
				_SerialPort.ReadBufferSize=128; 
				_SerialPort.WriteBufferSize=128;

				try
				{
					_SerialPort.Open();  // open com port for read and write
				}
				catch
				{
					Trace.WriteLine("_SerialPort(): -1");
					return -1;
				}

  			// Drops bytes left over from before the open, so the first read starts with an empty
  			// buffer.
  			_SerialPort.DiscardInBuffer();
        _SerialPort.DiscardOutBuffer();
				if( _SerialPort.IsOpen == false)
				{
          eReturn = -1; 
				}
        
			}
      Trace.WriteLine("_SerialPort(): " + eReturn);
      return eReturn;
		}	

    private void _SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
    }

		/// <summary>
		/// Returns 0 when it closed the port, -1 when the port was already closed, and -2 after the
		/// finalizer has released it.
		/// </summary>
		public override int Close()
		{
			if(_SerialPort != null)
			{
				if(_SerialPort.IsOpen)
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
    /// Blocks the calling thread until a frame arrives or the timeout passes. Returns 0 on success,
    /// -1 for a closed port or a timeout, -2 on an exception and -3 when the last receive pass
    /// failed.
    /// </summary>
    public override int ReadChipCardNumber()
    {
      int eReturn = 0;
      _ReadCardNrError = false;

      // A closed port returns -1 and clears _CardNrId without reading anything.
      if(_SerialPort.IsOpen)
      {
        try
        {
          StartReceiving();
          
          int scanCount = 0;

          // wait for answer from reader
          while (_WaitingForAnswer)
          {
            System.Threading.Thread.Sleep(ReceiveIntervall);

            scanCount++;
            // Integer division sets the limit: 10000 / 10 = 1000, so the loop gives up after 1001
            // sleeps, a little over 10 seconds.
            if (_ReceiveTimeout >= 0 && scanCount > _ReceiveTimeout / ReceiveIntervall)
            {
              eReturn = -1; // _ReceiveTimeout
              break;
            }
          }
          // Stops the timer so no later tick overwrites _CardNumber or the error flag after the
          // result is taken.
          StopReceiving();

          if (eReturn == 0)
          {
            _CardNrId = _CardNumber;
            FormatCardIdNr();
          }
          else
            _CardNrId = string.Empty;

          // When the wait ended because a payload arrived, this flag is already clear; after a
          // timeout the last pass normally left it set, so -1 becomes -3.
          if (_ReadCardNrError)
          {
            eReturn = -3;
          }
        }
        catch (Exception)
        {
          _CardNrId = string.Empty;
          eReturn = -2;
        }
      }
      else
      {
        _CardNrId = string.Empty;
        eReturn = -1;
      }

      return eReturn;
    }

    //*****************************************************************************************************
    // Data handling

    private void StartReceiving()
    {
      // Resets the frame state before the first tick. The timer fires once after 100 ms and its
      // handler rearms it, so ticks never overlap and come about every 100 ms plus the reading
      // time.
      _WaitingForAnswer = true;    
      _PayloadDataCount = 0;
      _PayloadDataReady = false;

      _acData[0] = 0;
      _StartReceived = false;

      //set timer to receive data and make sure that plugin will not be blocked if no
      //reader is connected or an error occurs due to bad connection or reader
      _RecvTimer.AutoReset = false;
      _RecvTimer.Interval = 100;
      _RecvTimer.Start();
    }
    private void StopReceiving()
    {
      _WaitingForAnswer = false;
      _RecvTimer.Stop();
    }
    
    /// <summary>
    /// Reads only the bytes already waiting. A start byte restarts the payload and an end byte
    /// closes it. A payload made only of 0 or 0x30 bytes is dropped and reading waits for another
    /// frame, e.g. 02 30 30 03 is ignored while 02 30 41 03 is accepted. After any end byte the
    /// loop stops, leaving later bytes in the port for the next tick.
    /// </summary>
    private void ReceiveDataToBuffer()
		{
			// Exceptions from the port, or from running past _bCardData, are discarded here, so
			// waiting goes on until the caller's timeout.
			try
			{
        int dataBytesToRead = _SerialPort.BytesToRead;

        while (dataBytesToRead > 0 && !_PayloadDataReady)
        {
          _SerialPort.Read(_acData, 0, 1);    // lese ein Byte               
          dataBytesToRead--;

          if (_acData[0] == 2)
          {
            // Start char
            _PayloadDataReady = false;
            _PayloadDataCount = 0;
            _StartReceived = true;
          }
          else if (_acData[0] == 3)
          {
            // Ende char
            _StartReceived = false;   // set inactive: we don't want to receive any more chars
            
            bool validData = false;
            for (int i = 0; i < _PayloadDataCount; i++)
            {
              if ((_bCardData[i] != 0) && (_bCardData[i] != 0x30))
              {
                validData = true;
              }
            }
            if (validData)
            {
              //We have received something and set the state
              _PayloadDataReady = true;
              break;
            }
            else
            {
              _PayloadDataReady = false;
              _PayloadDataCount = 0;
              _acData[0] = 0;
              break;
            }
          }
          else
          {
            if (_StartReceived)
            {
              _bCardData[_PayloadDataCount] = _acData[0];
              _PayloadDataCount++;
            }          
          }
        }
      
        // can we pass on the card number?
  			if(_PayloadDataReady == true)
        {
          // Passes the stored payload and its count for conversion. Clearing _WaitingForAnswer
          // then releases the caller's wait loop and stops the timer from being rearmed.
          _CardNumber = StringUtils.ConvertDataToString(_bCardData, _PayloadDataCount, false);

          _WaitingForAnswer = false;
          _ReadCardNrError = false;
        }
			  else
        {
          // Every pass without a complete payload, including one that found no bytes at all, marks
          // an error and clears the number.
          _ReadCardNrError = true;
          _CardNumber = "";
        }
			}
			catch(Exception)
			{
			}
		}
    
    /// <summary>
    /// Runs on a timer thread; rearming only while _WaitingForAnswer is set ends the cycle once a
    /// payload is taken or StopReceiving runs.
    /// </summary>
    void _RecvTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      _RecvTimer.Stop();

      ReceiveDataToBuffer();

      if (_WaitingForAnswer)
      {
        _RecvTimer.Start();
      }
    }
    
    //*****************************************************************************************************
    //*****************************************************************************************************
    public int DecodeBuffer()
    {
      // DecodeBuffer reads every waiting byte at once and takes the first start byte 2 that has an
      // end byte 3 exactly _CardIdNrLen + 1 bytes later; with 12 that means buf[i] = 2 and buf[i +
      // 13] = 3, with the payload in buf[i + 1] to buf[i + 12]. A frame cut off at the end of the
      // buffer is not found. Returns 0 on success, -1 for a closed port and -2 when nothing is
      // waiting or no frame matches; the bytes read are consumed either way.
      int eRet = 0;  // Return OK

      if ((_SerialPort != null) && (_SerialPort.IsOpen))
      {
        int cntByte = _SerialPort.BytesToRead;

        if (cntByte > 0)
        {
          byte[] buf = new byte[cntByte];
          _SerialPort.Read(buf, 0, cntByte);

          byte[] dat = new byte[_CardIdNrLen];
          int stx = -1;

          //look for start
          int i = 0;
          for (i = 0; i < cntByte; i++)
          {
            if (buf[i] == 2)                       // Start char found
              if (i + _CardIdNrLen + 1 < cntByte && buf[i + _CardIdNrLen + 1] == 3)     // Stop char found
              {
                stx = 0;
                // Steps past the start byte so the copy below begins at the first payload byte.
                i++;
                break;
              }
          }

          if (stx >= 0)
          {
            for (int j = 0; j < _CardIdNrLen; j++)
            {
              dat[j] = buf[i++];
            }

            _CardNumber = StringUtils.ConvertDataToString(dat, _CardIdNrLen, false);
            _CardNrId = _CardNumber;
            FormatCardIdNr();
          }
          else
          {
            eRet = -2;
            _CardNumber = "";
            _CardNrId = "";
          }
        }
        else
        {
          eRet = -2;
          _CardNumber = "";
          _CardNrId = "";
        }
      }
      else
      {
        eRet = -1;
        _CardNumber = "";
        _CardNrId = "";
      }


      return eRet;
    }
    
	}
}
