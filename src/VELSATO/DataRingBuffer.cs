using System;
using System.Threading;

namespace VELSATO
{
  /// <summary>
  /// Read and Write Byte-Values in a class and seperate the Buffer by Delimiter...
  /// </summary>
  public class DataRingBuffer
  {
    private int _BufferSize = 0;
    private byte[] Data;
    private int _Count = 0;
    private int _InIdx = 0;
    private int _OutIdx = 0;

    /// <summary>
    /// Flag bsy
    /// </summary>
    private bool _Busy;
    private readonly object _BusyLock = new object();
    /// <summary>
    /// Count of Input Bytes to count
    /// </summary>
    public int DataCount
    {
      get { return _Count; }
    }

    /// <summary>
    /// Exports the Internal Data to Byte-Array
    /// </summary>
    public byte[] InternalDataBuffer
    {
      get
      {
        // Returns the unread bytes in read order without consuming them; null when empty.
        byte[] BackUpData = new byte[_Count];
        if (_Count > 0)
        {
          BackUpData = new byte[_Count];
          int n = _OutIdx;
          for (int i = 0; i < _Count; i++)
          {
            // n wraps to 0 so data stored across the array end comes out in order, for example
            // OutIdx 4094 with 4 bytes in a 4096 buffer reads slots 4094, 4095, 0 and 1.
            BackUpData[i] = Data[n++];
            if (n >= _BufferSize) n = 0;
          }
        }
        else BackUpData = null;
        return BackUpData;
      }
    }

    /// <summary>
    /// Constr. set 4096 Data-Bytes and setup the RingBuffer
    /// </summary>
    public DataRingBuffer()
    {
      InitBuffer(4096);
      _Busy = false;
    }

    /// <summary>
    /// Supply the Buffer-Size you want in Bytes and set up the RingBuffer
    /// </summary>
    /// <param name="SizeInBytes">Buffer size in Bytes</param>
    public DataRingBuffer(int SizeInBytes)
    {
      InitBuffer(SizeInBytes);
      _Busy = false;
    }

    ~DataRingBuffer()
    {
      Data = null;
    }

    private void InitBuffer(int SizeInBytes)
    {
      _Count = 0;
      _InIdx = 0;
      _OutIdx = 0;
      _BufferSize = SizeInBytes;
      Data = new byte[_BufferSize];
    }

    private void EnterBusy()
    {
      while (true)
      {
        lock (_BusyLock)
        {
          if (!_Busy) { _Busy = true; return; }
        }
        Thread.Sleep(5);
      }
    }

    /// <summary>
    /// Delete all Data in Ring-Buffer
    /// </summary>
    public void FlushBuffer()
    {
      while (_Busy)
      {
        Thread.Sleep(5);
      }
      EnterBusy();
      _Count = 0;
      _InIdx = 0;
      _OutIdx = 0;
      _Busy = false;
    }

    /// <summary>
    /// Add a Databyte to Buffer
    /// </summary>
    /// <param name="InData">Byte to add</param>
    /// <returns>-1: on Fail, 0: OK</returns>
    public int AddData(byte InData)
    {
      while (_Busy)
      {
        Thread.Sleep(5);
      }
      EnterBusy();
      // A full buffer rejects the byte instead of overwriting the oldest data.
      if (_Count < _BufferSize)
      {
        Data[_InIdx++] = InData;
        _Count++;
        if (_InIdx >= _BufferSize) _InIdx = 0;
      }
      else
      {
        _Busy = false;
        return -1;
      }
      _Busy = false;
      return 0;
    }

    /// <summary>
    /// Add a Data-Array to Buffer
    /// </summary>
    /// <param name="InData">Byte-Array contains Data to add</param>
    /// <param name="Count">Count how much byte's to add</param>
    /// <returns>-1: Buffer-Overflow!!,  0: OK</returns>
    public int AddData(byte[] InData, int Count)
    {
      while (_Busy)
      {
        Thread.Sleep(5);
      }
      EnterBusy();
      for (int i = 0; i < Count; i++)
      {
        // On overflow the bytes already copied stay in the buffer, so a -1 result can leave a
        // partial message stored.
        if (_Count < _BufferSize)
        {
          Data[_InIdx++] = InData[i];
          _Count++;
          if (_InIdx >= _BufferSize) _InIdx = 0;
        }
        else
        {
          _Busy = false;
          return -1;
        }
      }
      _Busy = false;
      return 0;
    }

    /// <summary>
    /// Reads Data from Buffer until a specified Delimiter ahead is found.
    /// </summary>
    /// <param name="OutData">Byte-Buffer to store the received data</param>
    /// <param name="Seperator">Byte Value as serarator</param>
    /// <returns>-1: on Delimiter not found, -2: Read Error, >0: Count of read Bytes</returns>
    public int ReadDataUntilSeperator(ref byte[] OutData, byte Seperator)
    {
      int _retVal = 0;

      while (_Busy)
      {
        Thread.Sleep(5);
      }

      int Ptr = 0;
      // Scans from the read position without setting _Busy, so writes may go on during the scan.
      int N = _OutIdx;

      for (Ptr = 0; Ptr < _Count; Ptr++)
      {
        if (Data[N++] == Seperator) break;
        if (N >= _BufferSize) N = 0;
      }

      if (Ptr < _Count)
      {
        // The delimiter is included in what is read, so the returned count is its position plus
        // one: data "AB\n" with '\n' returns 3.
        if (ReadData(ref OutData, Ptr + 1) == 0)
          _retVal = (Ptr + 1);
        else
          _retVal = -2;
      }
      else
      {
        _retVal = -1;
      }
      return _retVal;
    }

    /// <summary>
    /// Read Data until an Delimiter-Byte-Array is found.
    /// </summary>
    /// <param name="OutData">Byte-Buffer to store Received Data</param>
    /// <param name="Seperator">Delimiter Byte-Array</param>
    /// <returns>-1: on Delimiter not found, -2: Read Error, >0: Position of Delimiter + 1</returns>
    public int ReadDataUntilSeperator(ref byte[] OutData, byte[] Seperator)
    {
      int _retVal = 0;

      while (_Busy)
      {
        Thread.Sleep(5);
      }

      int Ptr = 0;
      int k = 0;
      int N = _OutIdx;
      int j = 0;
      bool bFound = false;

      for (Ptr = 0; Ptr < _Count; Ptr++)
      {
        for (k = 0; k < Seperator.Length; k++)
        {
          if (Ptr + k >= _Count) break;
          j = N + k;
          // The index wraps by hand because a multi-byte delimiter can straddle the array end.
          if (j >= _BufferSize) j = N + k - _BufferSize;
          if (Data[j] != Seperator[k]) break;
          if (k == Seperator.Length-1 && Data[j] == Seperator[k])
          {
            bFound = true;
            break;
          }
        }
        if (bFound) break;
        N++;
        if (N >= _BufferSize) N = 0;
      }

      if (Ptr < _Count)
      {
        // Reads the data plus the whole delimiter, but the return value is only Ptr + 1, not the
        // number of bytes read.
        if (ReadData(ref OutData, Ptr + Seperator.Length) == 0)
          _retVal = (Ptr + 1);
        else
          _retVal = -2;
      }
      else
      {
        _retVal = -1;
      }
      return _retVal;
    }

    /// <summary>
    /// Reads Data from internal Buffer into Buffer and make them "Read"
    /// </summary>
    /// <param name="OutData">Byte-Buffer to store the received data</param>
    /// <param name="Count">Count of Bytes to Read</param>
    /// <returns>-2: too less Bytes read,  -1: Buffer OVerflow, 0: Success</returns>
    public int ReadData(ref byte[] OutData, int Count)
    {
      while (_Busy)
      {
        Thread.Sleep(5);
      }
      EnterBusy();
      // Nothing is consumed when fewer than Count bytes are present, so the read is all or none.
      if (_Count < Count)
      {
        _Busy = false;
        return -2;
      }
      for (int i = 0; i < Count; i++)
      {
        if (_Count > 0)
        {
          OutData[i] = Data[_OutIdx++];
          _Count--;
          if (_OutIdx >= _BufferSize) _OutIdx = 0;
        }
        else
        {
          _Busy = false;
          return -1;
        }
      }
      _Busy = false;
      return 0;
    }

    /// <summary>
    /// Read Ex ... Function
    /// </summary>
    /// <param name="OutData">Byte-Buffer to store the received data</param>
    /// <param name="Count">Count of bytes to read</param>
    /// <returns>-2: not enougth data, -1: Buffer-Overflow, >0: Count of bytes Readed</returns>
    public int ReadDataEx(ref byte[] OutData, int Count)
    {
      while (_Busy)
      {
        Thread.Sleep(5);
      }
      EnterBusy();
      if (_Count < Count)
      {
        _Busy = false;
        return -2;
      }
      for (int i = 0; i < Count; i++)
      {
        if (_Count > 0)
        {
          OutData[i] = Data[_OutIdx++];
          _Count--;
          if (_OutIdx >= _BufferSize) _OutIdx = 0;
        }
        else
        {
          _Busy = false;
          return -1;
        }
      }
      _Busy = false;
      return Count;
    }

    /// <summary>
    /// Reads Data from internal Buffer into Buffer and make them "Read"
    /// 
    /// Blocks Function until enought data or Buffeer-Overflow has happend
    /// </summary>
    /// <param name="OutData">Byte-Buffer to store the received data</param>
    /// <param name="Count">Count of Bytes to Read</param>
    /// <returns>-1: Buffer OVerflow, 0: Success</returns>
    public int ReadDataBlocking(ref byte[] OutData, int Count)
    {
      while (_Busy)
      {
        Thread.Sleep(5);
      }
      // Waits without limit; the count check is outside _Busy, so only one reader should use this.
      while (_Count < Count)
      {
        Thread.Sleep(10);
      }
      EnterBusy();
      for (int i = 0; i < Count; i++)
      {
        if (_Count > 0)
        {
          OutData[i] = Data[_OutIdx++];
          _Count--;
          if (_OutIdx >= _BufferSize) _OutIdx = 0;
        }
        else
        {
          _Busy = false;
          return -1;
        }
      }
      _Busy = false;
      return 0;
    }

    /// <summary>
    /// Reads Data from internal Buffer into Buffer and make them "Read"
    /// 
    /// Blocks Function until enought data or Buffeer-Overflow has happend or specified Timeout is over.
    /// </summary>
    /// <param name="OutData">Byte-Buffer to store the received data</param>
    /// <param name="Count">Count of Bytes to Read</param>
    /// <param name="Timeout">Timeout [ms] to wait for data</param>
    /// <returns>-1: Buffer OVerflow, 0: Success</returns>
    public int ReadDataBlocking(ref byte[] OutData, int Count, int Timeout)
    {
      while (_Busy)
      {
        Thread.Sleep(5);
      }
      // The timeout counts down in 10 ms steps, so it is only approximate; when it runs out with
      // too little data, the bytes available are consumed before -1 is returned.
      while (_Count < Count && Timeout > 0)
      {
        Thread.Sleep(10);
        Timeout -= 10;
      }
      EnterBusy();
      for (int i = 0; i < Count; i++)
      {
        if (_Count > 0)
        {
          OutData[i] = Data[_OutIdx++];
          _Count--;
          if (_OutIdx >= _BufferSize) _OutIdx = 0;
        }
        else
        {
          _Busy = false;
          return -1;
        }
      }
      _Busy = false;
      return 0;
    }


    /// <summary>
    /// Read 1 Byte from internal Buffer
    /// </summary>
    /// <param name="OutData">Byte-Value to store the read Byte</param>
    /// <returns>255: set to 255 on too less Data, -2: too less Data, 0: Ok</returns>
    public int ReadByte(ref byte OutData)
    {
      while (_Busy)
      {
        Thread.Sleep(5);
      }
      EnterBusy();
      if (_Count > 0)
      {
        OutData = Data[_OutIdx++];
        _Count--;
        if (_OutIdx >= _BufferSize) _OutIdx = 0;
      }
      else
      {
        // 255 is only a filler on an empty buffer; the -2 result is what marks the failure.
        OutData = 255;
        _Busy = false;
        return -2;
      }
      _Busy = false;
      return 0;
    }


    /// <summary>
    /// Read 1 Byte from internal Buffer
    /// 
    /// Blocks Function until enought data 
    /// </summary>
    /// <param name="OutData">Byte-Value to store the read Byte</param>
    /// <returns>255: Set to 255 on Buffer-Error, 0: Ok</returns>
    public int ReadByteBlocking(ref byte OutData)
    {
      while (_Busy)
      {
        Thread.Sleep(10);
      }
      // Waits with no timeout until a byte arrives, so it never returns anything but 0.
      while (_Count == 0)
      {
        Thread.Sleep(10);
      }
      EnterBusy();
      OutData = Data[_OutIdx++];
      _Count--;
      if (_OutIdx >= _BufferSize) _OutIdx = 0;
      _Busy = false;
      return 0;
    }
  }
}
