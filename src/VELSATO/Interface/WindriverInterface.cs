/*
 * Drives a printer through a GDI device context and the session calls imported from
 * dralefen-uapi.dll. OpenPort treats the port name as a printer name. It creates the DC, checks
 * with an ExtEscape query that the driver answers ESC_IS_API_CAPABLE, and opens a session whose
 * handle all sends and reads use. Send writes data only. SendWithReceive writes, then starts a
 * one-shot thread timer that runs the read loop on a pool thread. Receive runs the same loop on
 * the caller's thread. The loop buffers bytes in RingBuffer and reports each complete reply or
 * error through DoDataReceived. _WaitBusy marks a background read in progress, and ClosePort waits
 * for it before releasing the handles.
 */
using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Timers;
using System.Collections.Generic;
using System.Threading;

namespace VELSATO.Interface
{
  public class WindriverInterface : BasicInterface
  {
    [DllImport("gdi32.dll")]
    private static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);

    [DllImport("gdi32.dll")]
    private static extern bool DeleteDC(IntPtr hdc);

    /// <summary>
    /// Used with QUERYESCSUPPORT, the driver returns a positive value when it supports the escape
    /// passed in InData. The code treats zero or less as unsupported.
    /// </summary>
    [DllImport("gdi32.dll")]
    private static extern int ExtEscape(IntPtr hdc, int nEscape, int cbInput,
                                        ref int InData, int cbOutput, IntPtr lpszOutData);

    /// <summary>
    /// Writes a session handle through Session. SendData and ReadData take it, and
    /// DisableCommunications releases it; the code treats a return of 0 as success.
    /// </summary>
    [DllImport("dralefen-uapi.dll")]
    private static extern int EnableCommunications(IntPtr hdc, ref IntPtr Session);

    [DllImport("dralefen-uapi.dll")]
    private static extern int DisableCommunications(IntPtr Session);

    [DllImport("dralefen-uapi.dll")]
    private static extern int SendData(IntPtr Session, byte[] Data, int DataLen);

    /// <summary>
    /// Waits for at least MinDataLen bytes, writes up to DataLen into Data and reports the count in
    /// DataReadLen. A non-zero return ends the read loop as an error.
    /// </summary>
    [DllImport("dralefen-uapi.dll")]
    private static extern int ReadData(IntPtr Session, byte[] Data, int MinDataLen, int DataLen, ref int DataReadLen);

    private const int QUERYESCSUPPORT = 8;
    /// <summary>
    /// Escape code sent with the QUERYESCSUPPORT query; a positive answer is what makes a printer
    /// usable here and listable by GetInstalledPrinters.
    /// </summary>
    private const int ESC_IS_API_CAPABLE = 9001;

    private const int ERROR_SUCCESS = 0;
    // device driver or general error
    private const int VELSATO_TIMEOUT    = -1;
    private const int VELSATO_ERROR      = -2;
    private const int VELSATO_PRINTER_ERROR = -3;
    private const int VELSATO_DRIVER_NOTCOMPLIANT = -4;
    private const int VELSATO_OPENPRINTER_ERROR = -5;
    private const int VELSATO_REMOTECOMM_ERROR = -6;
    private const int VELSATO_LOCALCOMM_ERROR = -7;
    private const int VELSATO_SPOOLER_NOT_EMPTY = -8;
    // session error codes
    private const int VELSATO_REMOTECOMM_IN_USE = -9;
    private const int VELSATO_LOCALCOMM_IN_USE  = -10;
    /// <summary>
    /// Added to a non-zero EnableCommunications result so it stays apart from the small local
    /// codes; an API result of -3 is returned as -2003.
    /// </summary>
    private const int API_ERROR_OFFSET       = -2000;

    // instance vars
    private bool _IsOpen;
    private IntPtr _hPrinterDC;
    private IntPtr _hPrinterSession;
    // Timer Objects
    private System.Threading.Timer _timerReceive;
    /// <summary>
    /// True from StartReceive until ReceiveDataFromWinDriver returns. ClosePort polls it, so the
    /// handles are not released under a running background read.
    /// </summary>
    private bool _WaitBusy;


    public WindriverInterface()
    {
      InitializeData();
    }

    public WindriverInterface(Object MyParent)
    {
      InitializeData();
      Parent = MyParent;
    }

    /// <summary>
    /// Routes to Dispose(false), which ends in ClosePort, so handles are released even without an
    /// explicit Dispose.
    /// </summary>
    ~WindriverInterface()
    {
      Dispose(false);
    }

    #region helpfunction

    private void InitializeData()
    {
      _IsOpen = false;
      _portName = "";
      _hPrinterDC = IntPtr.Zero;
      _hPrinterSession = IntPtr.Zero;

      _timerReceive = null;
    }

    /// <summary>
    /// ClosePort zeroes each handle after releasing it, so repeated calls release nothing twice.
    /// </summary>
    protected override void Dispose(bool fDisposing)
    {
      base.Dispose(fDisposing);
      ClosePort();
    }
    #endregion

    #region open and close port

    /// <summary>
    /// An empty name returns -1 without touching the driver. Otherwise the name goes to
    /// InitializePrinterDriver as a printer name, and only on success is the port marked open with
    /// its byte counters reset. An exception closes whatever was opened and returns VELSATO_ERROR.
    /// </summary>
    public override int OpenPort()
    {
      int iError = ERROR_SUCCESS;
      try
      {
        if (_portName == "")
        {
          DoLogging("Port not found! (" + _portName + ")");
          iError = -1;
        }
        if (iError == ERROR_SUCCESS)
        {
          iError = InitializePrinterDriver(_portName);
          if (iError == ERROR_SUCCESS)
          {
            _IsOpen = true;
            _mBytesToReceive = 0;
            _mBytesReceivedUntilNow = 0;
            DoLogging("Port opend! (" + _portName + ")");
          }
        }
      }
      catch
      {
        ClosePort();
        iError = VELSATO_ERROR;
      }
      return iError;
    }

    /// <summary>
    /// Blocks in 250 ms steps until a background read has finished. The session is disabled before
    /// the DC is deleted, because the session was opened on that DC.
    /// </summary>
    public override void ClosePort()
    {
      while (_WaitBusy) Thread.Sleep(250);
      _IsOpen = false;
      if (_hPrinterSession != IntPtr.Zero)
      {
        DisableCommunications(_hPrinterSession);
        _hPrinterSession = IntPtr.Zero;
      }
      if (_hPrinterDC != IntPtr.Zero)
      {
        DeleteDC(_hPrinterDC);
        _hPrinterDC = IntPtr.Zero;
      }
    }
    #endregion

    /// <summary>
    /// Returns -1 when the port is closed. A result of 0 only means the data went out; the reply
    /// arrives later, on a pool thread, through DoDataReceived. An expected count of -1 makes the
    /// read loop collect until a carriage return. The buffer copy runs before the try, so a count
    /// larger than bDataToSend throws to the caller.
    /// </summary>
    public override int SendWithReceive(byte[] bDataToSend, int iBytesToSend, int iBytesToRecv)
    {
      int iErrorValue = -1;
      if (_IsOpen)
      {
        // set number of bytes to read ccTalk has 
        // an variable response-length (only sometimes the type and lenght is known)
        _mBytesToReceive = iBytesToRecv;
        _mBytesReceivedUntilNow = 0;
        mTimeout = false;
        // copy data to local buffer
        byte[] SendBuffer = new byte[iBytesToSend];
        Buffer.BlockCopy(bDataToSend, 0, SendBuffer, 0, iBytesToSend);
        try
        {
          DoLogging("----------------------- UDP SEND ------------------------");
          DoLogging("SEND Recv of " + iBytesToSend.ToString() + " Bytes Started!");
          DoLogging("SEND Recv Hex: " + StringUtils.ConvertDataToHexString(bDataToSend, iBytesToSend));
          DoLogging("SEND Recv Asc: " + StringUtils.ConvertDataToString(bDataToSend, iBytesToSend, true));
          iErrorValue = SendDataPacket(ref SendBuffer, iBytesToSend);
          if (iErrorValue == ERROR_SUCCESS) StartReceive();
          DoLogging("SEND Recv Ended!");
          DoLogging("---------------------------------------------------------");
        }
        catch (Exception e)
        {
          DoLogging("SEND Recv ended with an exception!");
          DoLogging("ExceptionMsg: " + e.Message);
          DoLogging("---------------------------------------------------------");
          iErrorValue = -1;
        }
      }
      return iErrorValue;
    }

    /// <summary>
    /// iTimeout is not used; this forwards to the three-argument overload.
    /// </summary>
    public override int SendWithReceive(byte[] bDataToSend, int iBytesToSend, int iBytesToRecv, int iTimeout)
    {
      int iErrorValue = -1;
      iErrorValue = SendWithReceive(bDataToSend, iBytesToSend, iBytesToRecv);
      return iErrorValue;
    }

    /// <summary>
    /// Clears the expected receive count first, even when the port is closed, and starts no read
    /// afterwards.
    /// </summary>
    public override int Send(byte[] bDataToSend, int iBytesToSend)
    {
      int iErrorValue = -1;
      _mBytesToReceive = 0;
      _mBytesReceivedUntilNow = 0;
      if (_IsOpen)
      {
        byte[] SendBuffer = new byte[iBytesToSend];
        Buffer.BlockCopy(bDataToSend, 0, SendBuffer, 0, iBytesToSend);
        try
        {
          DoLogging("----------------------- UDP SEND ------------------------");
          DoLogging("SEND of " + iBytesToSend.ToString() + " Bytes Started!");
          DoLogging("SEND Hex: " + StringUtils.ConvertDataToHexString(bDataToSend, iBytesToSend));
          DoLogging("SEND Asc: " + StringUtils.ConvertDataToString(bDataToSend, iBytesToSend, true));
          iErrorValue = SendDataPacket(ref SendBuffer, iBytesToSend);
          DoLogging("SEND ended!");
          DoLogging("---------------------------------------------------------");
        }
        catch (Exception e)
        {
          DoLogging("SEND ended with an exception!");
          DoLogging("ExceptionMsg: " + e.Message);
          DoLogging("---------------------------------------------------------");
          iErrorValue = -1;
        }
        if (iErrorValue == iBytesToSend) iErrorValue = ERROR_SUCCESS;
      }
      return iErrorValue;
    }

    /// <summary>
    /// Sends the whole buffer in one SendData call; any non-zero result or exception becomes -5.
    /// </summary>
    private int SendDataPacket(ref byte[] SendBuffer, int iBytesToSend)
    {
      int iRetVal = 0;
      try
      {
        iRetVal = SendData(_hPrinterSession, SendBuffer, iBytesToSend);

        if (iRetVal != 0)
        {
          iRetVal = -5;
          DoLogging("Fehler beim senden: " + iRetVal.ToString());
        }
      }
      catch (Exception e)
      {
        iRetVal = -5;
        DoLogging("SEND ended with an exception!");
        DoLogging("ExceptionMsg: " + e.Message);
        DoLogging("---------------------------------------------------------");
      }
      return iRetVal;
    }

    /// <summary>
    /// Sends in chunks of at most 250 bytes with a 1 ms pause between them. For 600 bytes it sends
    /// 250, 250 and then 100, and the remaining count of -150 ends the loop. Each chunk overwrites
    /// iRetVal, so only the last chunk's status is returned.
    /// </summary>
    private int SendDataPacketParts(ref byte[] SendBuffer, int iBytesToSend)
    {
      int iRetVal = 0;
      int iBytesRemaining = iBytesToSend;
      int iStartPos = 0;
      byte[] PartBuffer = new byte[250];
      while (true)
      {
        // Exactly 250 remaining bytes take the else branch and leave 0, which ends the loop. A
        // length of 0 sends one empty chunk.
        if (iBytesRemaining < 250)
        {
          try
          {
            Buffer.BlockCopy(SendBuffer, iStartPos, PartBuffer, 0, iBytesRemaining);
            iRetVal = SendData(_hPrinterSession, PartBuffer, iBytesRemaining);
            

            if (iRetVal != 0)
            {
              iRetVal = -5;
              DoLogging("Fehler beim senden: " + iRetVal.ToString());
            }
          }
          catch (Exception e)
          {
            iRetVal = -5;
            DoLogging("SEND ended with an exception!");
            DoLogging("ExceptionMsg: " + e.Message);
            DoLogging("---------------------------------------------------------");
          }
        }
        else
        {
          try
          {
            Buffer.BlockCopy(SendBuffer, iStartPos, PartBuffer, 0, 250);
            iRetVal = SendData(_hPrinterSession, PartBuffer, 250);

            if (iRetVal != 0)
            {
              iRetVal = -5;
              DoLogging("Fehler beim senden: " + iRetVal.ToString());
            }
          }
          catch (Exception e)
          {
            iRetVal = -5;
            DoLogging("SEND ended with an exception!");
            DoLogging("ExceptionMsg: " + e.Message);
            DoLogging("---------------------------------------------------------");
          }
        }
        iStartPos += 250;
        iBytesRemaining -= 250;
        if (iBytesRemaining <= 0) break;
        Thread.Sleep(1);
      }
      PartBuffer = null;
      return iRetVal;
    }

    protected override bool GetComOpen()
    {
      return _IsOpen;
    }

    #region Printer functions

    /// <summary>
    /// Creates the DC, checks driver support and enables the session, in that order, each step
    /// running only if the previous one succeeded. On any failure both handle fields are set to
    /// zero, so ClosePort later skips them.
    /// </summary>
    private int InitializePrinterDriver(string PrinterName)
    {
      int iError = ERROR_SUCCESS;

      // create our device
      // Create a DC from the printer name
      _hPrinterDC = CreateDC(null, PrinterName, null, IntPtr.Zero);

      // Call ExtEscape() to check for ESC/POS support
      int Escape = ESC_IS_API_CAPABLE;
      // The input size is Marshal.SizeOf of an int, 4 bytes, matching the single int passed by
      // reference.
      int Result = ExtEscape(_hPrinterDC, QUERYESCSUPPORT,
                             Marshal.SizeOf(Escape.GetType()), ref Escape,
                             0, IntPtr.Zero);
      // If ExtEscape() returns a value <= 0, we know the printer is not supported
      if (Result <= 0)
      {
        DoLogging("No compatible driver found! (" + _portName + ")");
        iError = VELSATO_LOCALCOMM_ERROR;
      }

      // Enable I/O communications
      if (iError == ERROR_SUCCESS)
      {
        _hPrinterSession = IntPtr.Zero;
        // The field is zeroed first so that a failed call does not leave an earlier handle in
        // place.
        Result = EnableCommunications(_hPrinterDC, ref _hPrinterSession);
        DoLogging("API Result: " + Result.ToString());
        if (Result != ERROR_SUCCESS)
        {
          iError = API_ERROR_OFFSET + Result; // API error is minus number
        }
      }

      if (iError != ERROR_SUCCESS)
      {
        _hPrinterDC = IntPtr.Zero;
        _hPrinterSession = IntPtr.Zero;
      }

      return iError;
    }

    #endregion

    #region ReceiveThread
    /// <summary>
    /// _WaitBusy is set before the timer exists, so ClosePort already waits while the callback is
    /// pending. A due time of 1 ms and a period of -1 fire the callback once on a pool thread.
    /// </summary>
    private void StartReceive()
    {
      _WaitBusy = true;
      _timerReceive = new System.Threading.Timer(new TimerCallback(ReceiveFunc), null, 1, -1);
    }

    /// <summary>
    /// The timer only fires once, so it is disposed and cleared before the read loop starts.
    /// </summary>
    private void ReceiveFunc(Object state)
    {
      if (_timerReceive != null)
      {
        _timerReceive.Dispose();
        _timerReceive = null;
      }
      ReceiveDataFromWinDriver();
    }

    /// <summary>
    /// Loops until a complete reply is handed to DoDataReceived or a read or buffer error occurs,
    /// and returns the last status (0 on success). With an expected count of -1 it reads whatever
    /// arrives and checks after each read for data ending at a carriage return. With a fixed count
    /// it reads until RingBuffer holds that many bytes. If 5 bytes are expected and 2 are buffered,
    /// ReadData is still asked for at least 5. Once 5 or more are held, exactly 5 are taken and
    /// reported; any extra bytes stay buffered for the next reply.
    /// </summary>
    private int ReceiveDataFromWinDriver()
    {
      int iRetVal = -1;
      int iRc = 0;
      bool bEnd = true;
      while ((iRc == 0) && (bEnd != false))
      {
        if (_mBytesToReceive == -1)
        {
          // read all available data
          byte[] RecvDataBuffer = new byte[4096];

          iRc = ReadData(_hPrinterSession, RecvDataBuffer, 1, 4096, ref iRetVal);
          DebugLog(RecvDataBuffer);
          if (iRc == 0)
          {
            iRc = RingBuffer.AddData(RecvDataBuffer, iRetVal);
          }

          // we have received some data
          if (iRc == 0)
          {
            // readout data until carriage return
            byte[] TestData = new byte[4096];
            // 13 is the carriage return separator; a positive result is passed on as the length of
            // the extracted reply.
            int iVal = RingBuffer.ReadDataUntilSeperator(ref TestData, 13);
            if (iVal > 0)
            {
              DoDataReceived(-1, iVal, TestData, false);
              bEnd = false;
            }
          }
          else
          {
            // Error report for this mode: count 0, null data and the error flag set; the expected
            // count is reset to 0.
            _mBytesToReceive = 0;
            DoDataReceived(-1, 0, null, true);
            bEnd = false;
            break;
          }
        }
        else
        {
          if (RingBuffer.DataCount < _mBytesToReceive)
          {
            byte[] RecvDataBuffer = new byte[4096];

            iRc = ReadData(_hPrinterSession, RecvDataBuffer, _mBytesToReceive, 4096, ref iRetVal);
            DebugLog(RecvDataBuffer);
            if (iRc == 0)
            {
              iRc = RingBuffer.AddData(RecvDataBuffer, iRetVal);
            }
          }

          if (iRc == 0)
          {
            if (RingBuffer.DataCount >= _mBytesToReceive)
            {
              byte[] TestData = new byte[_mBytesToReceive];
              int iVal = RingBuffer.ReadData(ref TestData, _mBytesToReceive);
              if (iVal == 0)
              {
                DoDataReceived(_mBytesToReceive, _mBytesToReceive, TestData, false);
                bEnd = false;
              }
            }
          }
          else
          {
            // The fixed-count error report passes a 1-byte array instead of null, with count 0 and
            // the error flag set.
            byte[] TestData = new byte[1];
            _mBytesToReceive = 0;
            DoDataReceived(-1, 0, TestData, true);
            bEnd = false;
            break;
          }
        }
      }
      // Cleared on both the success and the break paths, which lets a waiting ClosePort continue.
      _WaitBusy = false;
      return iRc;
    }

    private static void DebugLog(byte[] bData)
    {
    }
    #endregion // ReceiveThread

    #region static functions

    /// <summary>
    /// Lists every installed printer and keeps those whose driver answers the support query. Any
    /// exception yields an empty list.
    /// </summary>
    public static List<string> GetInstalledPrinters()
    {
      List<string> PrinterNames = new List<string>();
      List<string> EscPrinterNames = new List<string>();
      try
      {
        foreach (string Printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
        {
          PrinterNames.Add(Printer);
        }
        // check if velsato compliant
        for (int i = 0; i < PrinterNames.Count; i++)
        {
          if (CheckIsEscPrinter(PrinterNames[i])) EscPrinterNames.Add(PrinterNames[i]);
        }
      }
      catch
      {
        PrinterNames.Clear();
        EscPrinterNames.Clear();
      }

      return EscPrinterNames;
    }

    /// <summary>
    /// Runs the same support query as InitializePrinterDriver on a temporary DC and deletes it
    /// afterwards, without opening a session.
    /// </summary>
    private static bool CheckIsEscPrinter(string PrinterName)
    {
      bool bRetVal = false;
      IntPtr hPrinterDC = CreateDC(null, PrinterName, null, IntPtr.Zero);

      // Call ExtEscape() to check for ESC/POS support
      int Escape = ESC_IS_API_CAPABLE;
      int Result = ExtEscape(hPrinterDC, QUERYESCSUPPORT,
                             Marshal.SizeOf(Escape.GetType()), ref Escape,
                             0, IntPtr.Zero);

      // If ExtEscape() returns a value <= 0, we know the printer is not supported
      if (Result <= 0)
      {
        bRetVal = false;
      }
      else
      {
        bRetVal = true;
      }
      DeleteDC(hPrinterDC);
      hPrinterDC = IntPtr.Zero;
      return bRetVal;
    }
    #endregion

    /// <summary>
    /// Runs the read loop synchronously on the caller's thread and returns its status, or -1 when
    /// the port is closed. iTimeout is not used, and _WaitBusy is never set here, so ClosePort does
    /// not wait for this read.
    /// </summary>
    public override int Receive(int iBytesToRecv, int iTimeout = 0)
    {
      int iErrorValue = -1;
      if (_IsOpen)
      {
        // set number of bytes to read ccTalk has 
        // an variable response-length (only sometimes the type and lenght is known)
        _mBytesToReceive = iBytesToRecv;
        _mBytesReceivedUntilNow = 0;
        mTimeout = false;
        iErrorValue = ReceiveDataFromWinDriver();
      }
      return iErrorValue;
    }
  }
}
