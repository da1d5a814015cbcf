/*
 * Receives UDP datagrams on a bound local address and port and appends each one's bytes to a
 * DataRingBuffer that callers read through Data. BindIP and UdpPort have to be set before
 * OpenPort. OpenPort starts a chain of asynchronous receives in which each completed callback arms
 * the next one. ClosePort stops the chain through the shared _IsOpen flag.
 */
using System;
using System.Net.Sockets;
using System.Net;

namespace VELSATO.Network
{
  public class UdpServer
  {
    private Socket _uc;
    private IPEndPoint _ep;
    private bool _IsOpen;
    private DataRingBuffer _Data;
    private string _BindIP;

    public DataRingBuffer Data
    {
      get { return _Data; }
      set { _Data = value; }
    }

    public string BindIP
    {
      get { return _BindIP; }
      set { _BindIP = value; }
    }

    private int _UdpPort = 58020;
    public int UdpPort
    {
      get { return _UdpPort; }
      set { _UdpPort = value; }
    }

    public UdpServer()
    {
      _IsOpen = false;
      // The buffer exists from construction, so Data is never null unless a caller assigns null.
      _Data = new DataRingBuffer();
    }

    public void OpenPort()
    {
      // IPAddress.Parse throws when BindIP is unset or not a literal address, so BindIP must be
      // assigned first.
      _ep = new IPEndPoint(IPAddress.Parse(_BindIP), _UdpPort);
      _uc = new Socket(_ep.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
      _uc.Bind(_ep);

      _IsOpen = true;

      byte[] data = new byte[1024];

      _uc.BeginReceive(data, 0, data.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), data);
    }

    public void ClosePort()
    {
      // The flag is cleared before Close so that the callback triggered by closing exits at its
      // first check.
      _IsOpen = false;
      _uc.Close();
    }

    private void ReceiveCallback(IAsyncResult result)
    {
      if (!_IsOpen)
        return;

      byte[] actbuff = (byte[])result.AsyncState;
      int iReceived;
      try
      {
        iReceived = _uc.EndReceive(result);
      }
      catch (ObjectDisposedException)
      {
        return;
      }
      catch (SocketException)
      {
        // Re-arms with the same buffer so a failed receive does not end the receive chain.
        if (_IsOpen)
          _uc.BeginReceive(actbuff, 0, actbuff.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), actbuff);
        return;
      }
      // A fresh buffer is used for the next receive so that it cannot overwrite actbuff before
      // AddData has taken its bytes.
      byte[] nxtbuff = new byte[1024]; 

      _uc.BeginReceive(nxtbuff, 0, nxtbuff.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), nxtbuff);
      _Data.AddData(actbuff, iReceived);
    }
  }
}
