/*
 * Serializable per-device record pairing a name, location, UDP port string and system type with a
 * power-supply resetter; defaults are empty strings, Unknown and a new resetter.
 */
using System;
using VELSATO.Application.Powersupply;

namespace VELSATO.Application
{
  [Serializable]
  public class ConnectionMap
  {
    public string Name;
    public string Location;
    public string UdpPort;
    public SystemInfo.SystemType Type;
    public IP_Powersupply Resetter;

    public ConnectionMap()
    {
      Name = "";
      Location = "";
      UdpPort = "";
      Type = SystemInfo.SystemType.Unknown;
      Resetter = new IP_Powersupply();
    }
  }
}
