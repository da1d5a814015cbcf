/*
 * Service configuration persisted as XML through the XMLConfig base: web server port, UDP bind
 * address, two feature flags, and DevMap, the list of ConnectionMap entries. A second list,
 * _DevConfig, holds one GlobalConfigDev per device. It has no public property;
 * ReadDeviceConfigurations rebuilds it from per-device files and SaveDeviceConfigurations writes
 * it back. AddDeviceConfiguration and RemoveDeviceConfiguration keep the two lists in step by
 * terminal name, and both adding and reading are capped by the license check. ConfigDifferent and
 * CopyData compare and deep-copy this class's own fields on top of whatever the base handles.
 */
using System;
using System.Collections.Generic;
using VELSATO.Files;
using System.Xml.Serialization;
using System.IO;
using VELSATO.Application.Powersupply;
using VELSATO.License;

namespace VELSATO.Application
{
  [Serializable]
  public class sySanCfg : XMLConfig
  {
    /// <summary>
    /// Per-device configurations, paired with DevMap entries through the terminal name rather than
    /// by index.
    /// </summary>
    private List<GlobalConfigDev> _DevConfig;
    private List<ConnectionMap> _DevMap;
    private int _WebServerPort;
    private string _UdpBindAddress;
    private bool _ShowCardStats;
    private bool _SNMPServer;

    public sySanCfg()
    {
      _ShowCardStats = false;
      _SNMPServer = false;
      _WebServerPort = 8181;
      _UdpBindAddress = "";
      _DevMap = new List<ConnectionMap>();
      _DevConfig = new List<GlobalConfigDev>();
    }


    #region Auto generated properties

    public List<ConnectionMap> DevMap
    {
      get { return _DevMap; }
      set { _DevMap = value; }
    }

    public int WebServerPort
    {
      get { return _WebServerPort; }
      set { _WebServerPort = value; }
    }

    public string UdpBindAddress
    {
      get { return _UdpBindAddress; }
      set { _UdpBindAddress = value; }
    }

    public bool ShowCardStats
    {
      get { return _ShowCardStats; }
      set { _ShowCardStats = value; }
    }

    public bool SNMPServer
    {
      get { return _SNMPServer; }
      set { _SNMPServer = value; }
    }
    #endregion

    /// <summary>
    /// Casts the argument to sySanCfg, so passing any other XMLConfig type throws
    /// InvalidCastException. Starts from the base comparison and ORs in each field difference.
    /// </summary>
    public override bool ConfigDifferent(XMLConfig c)
    {
      sySanCfg nC = (sySanCfg)c;
      bool bRet = base.ConfigDifferent(nC);

      bRet |= (_ShowCardStats != nC._ShowCardStats);
      bRet |= (_SNMPServer != nC._SNMPServer);
      bRet |= (_WebServerPort != nC._WebServerPort);
      bRet |= _UdpBindAddress != nC._UdpBindAddress;
      bRet |= (_DevMap.Count != nC._DevMap.Count);
      // Entries are compared pairwise by index only when the counts match and nothing else
      // differed, so the same devices in a different order count as a change.
      if (!bRet)
      {
        for (int i = 0; i < _DevMap.Count; i++)
        {
          bRet |= _DevMap[i].Location != nC._DevMap[i].Location;
          bRet |= _DevMap[i].Name != nC._DevMap[i].Name;
          bRet |= _DevMap[i].Type != nC._DevMap[i].Type;
          bRet |= _DevMap[i].UdpPort != nC._DevMap[i].UdpPort;
          bRet |= _DevMap[i].Resetter.IP != nC._DevMap[i].Resetter.IP;
          bRet |= (_DevMap[i].Resetter.Mode != nC._DevMap[i].Resetter.Mode);
          bRet |= (_DevMap[i].Resetter.Ports.Length != nC._DevMap[i].Resetter.Ports.Length);
          // Ports are compared element by element only when the lengths match, and the loop stops
          // at the first difference.
          if (!bRet)
          {
            for (int j = 0; j < nC._DevMap[i].Resetter.Ports.Length; j++)
            {
              bRet |= _DevMap[i].Resetter.Ports[j] != nC._DevMap[i].Resetter.Ports[j];
              if (bRet) break;
            }
          }
        }
      }
      return bRet;
    }

    /// <summary>
    /// Builds a new ConnectionMap, a new IP_Powersupply and a new port array for each entry, so
    /// later edits to the source's entries do not reach this copy. _DevConfig is not copied.
    /// </summary>
    public override void CopyData(XMLConfig c)
    {
      base.CopyData(c);

      sySanCfg nC = (sySanCfg)c;

      _ShowCardStats = nC._ShowCardStats;
      _SNMPServer = nC._SNMPServer;
      _WebServerPort = nC.WebServerPort;
      _UdpBindAddress = nC.UdpBindAddress;
      _DevMap = new List<ConnectionMap>();
      foreach (ConnectionMap d in nC.DevMap)
      {
        ConnectionMap n = new ConnectionMap();

        n.Location = d.Location;
        n.Name = d.Name;
        n.Type = d.Type;
        n.UdpPort = d.UdpPort;
        n.Resetter = new IP_Powersupply();
        n.Resetter.IP = d.Resetter.IP;
        n.Resetter.Mode = d.Resetter.Mode;
        n.Resetter.Ports = new int[d.Resetter.Ports.Length];
        for (int k=0; k<n.Resetter.Ports.Length; k++)
        {
          n.Resetter.Ports[k] = d.Resetter.Ports[k];
        }
        _DevMap.Add(n);
      }

    }

    /// <summary>
    /// Return codes: 0 added; -1 when a list is missing or an exception is thrown, including one
    /// from the license check; -2 when a device with the same terminal name or the same license
    /// server port already exists; -3 when the license allows no more devices.
    /// </summary>
    public int AddDeviceConfiguration(GlobalConfigDev device, string deviceLocation, IP_Powersupply resetter, SystemInfo.SystemType type)
    {
      int iRet = -1;

      if (_DevConfig != null && _DevMap != null)
      {
        try
        {
          string[] ListID;
          string ErrMsg;
          bool Server_OK;
          License.License.CheckLicense(out ListID, out Server_OK, out ErrMsg);
          // Adding is allowed when the license lists more IDs than there are current devices, or
          // whenever Server_OK is true. Example: with Server_OK false, 3 IDs and 2 devices allow a
          // third, while 3 IDs and 3 devices give -3.
          if ((ListID != null && _DevConfig.Count < ListID.Length) || Server_OK)
          {
            if (_DevConfig.Find(x => x.ValidationAppConfig.ValidationAdminConfig.TerminalName == device.ValidationAppConfig.ValidationAdminConfig.TerminalName) != null ||
                _DevConfig.Find(x => x.NetworkConfig.LicenseServerPort == device.NetworkConfig.LicenseServerPort) != null)
            {
              iRet = -2;
            }
            else
            {
              // The device config and its ConnectionMap are added together so the two lists stay
              // in step.
              _DevConfig.Add(device);
              CreateConnectionMap(device, deviceLocation, resetter, type);
              iRet = 0;
            }
          }
          else
          {
            iRet = -3;
          }
        }
        catch
        {
          iRet = -1;
        }
      }

      return iRet;
    }

    /// <summary>
    /// Name and UdpPort are taken from the device config, so ReadDeviceConfigurations can later
    /// find the per-device file from this entry or rebuild defaults from it. The port array is
    /// copied, so later changes to the caller's resetter do not affect the map.
    /// </summary>
    private void CreateConnectionMap(GlobalConfigDev device, string deviceLocation, IP_Powersupply resetter, SystemInfo.SystemType type)
    {
      ConnectionMap m = new ConnectionMap();

      m.Name = device.ValidationAppConfig.ValidationAdminConfig.TerminalName;
      m.UdpPort = device.NetworkConfig.LicenseServerPort.ToString();
      m.Location = deviceLocation;
      m.Type = type;
      m.Resetter.IP = resetter.IP;
      m.Resetter.Mode = resetter.Mode;
      m.Resetter.Ports = new int[resetter.Ports.Length];
      System.Array.Copy(resetter.Ports, m.Resetter.Ports, resetter.Ports.Length);
      _DevMap.Add(m);
    }

    /// <summary>
    /// A name missing from a list makes Find return null, and Remove then returns false. The result
    /// reflects only the DevMap removal, because the second assignment overwrites the first.
    /// </summary>
    public bool RemoveDeviceConfiguration(string name)
    {
      bool bRet = false;

      if (_DevConfig != null && _DevMap != null)
      {
        try
        {
          GlobalConfigDev eC = _DevConfig.Find(x => x.ValidationAppConfig.ValidationAdminConfig.TerminalName == name);
          bRet = _DevConfig.Remove(eC);
          ConnectionMap cM = _DevMap.Find(x => x.Name == name);
          bRet = _DevMap.Remove(cM);
        }
        catch { bRet = false; }
      }

      return bRet;
    }

    /// <summary>
    /// Returns null rather than an empty array when no device is configured, so callers have to
    /// check for null.
    /// </summary>
    public GlobalConfigDev[] GetDeviceConfiguration()
    {
      if (_DevConfig != null && _DevConfig.Count > 0)
      {
        return _DevConfig.ToArray();
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Returns -1 if BasePath does not exist. Otherwise it creates the clients subfolder and writes
    /// each device config, stopping at the first nonzero code. sySanCfg.xml is written only when
    /// every device write returned 0.
    /// </summary>
    public int SaveDeviceConfigurations(string BasePath)
    {
      int iRet = 0;

      if (!Directory.Exists(BasePath))
      {
        iRet = -1;
      }
      else
      {
        if (!Directory.Exists(BasePath + "\\clients"))
        {
          Directory.CreateDirectory(BasePath + "\\clients");
        }
        if (_DevConfig != null && _DevConfig.Count > 0)
        {
          foreach (GlobalConfigDev c in _DevConfig)
          {
            // Spaces are removed from the name, e.g. "Gate 1" gives GlobalConfigEx_Gate1.xml;
            // ReadDeviceConfigurations builds the same file name from ConnectionMap.Name.
            iRet = c.WriteToFile(BasePath + "\\clients\\GlobalConfigEx_" + c.ValidationAppConfig.ValidationAdminConfig.TerminalName.Replace(" ", "") + ".xml");
            if (iRet != 0) break;
          }
        }

        if (iRet == 0)
        {
          iRet = WriteToFile(BasePath + @"\sySanCfg.xml");
        }
      }
      return iRet;
    }

    /// <summary>
    /// Reads sySanCfg.xml, then clears _DevConfig and rebuilds it from the current DevMap in DevMap
    /// order. A nonzero code from ReadFromFile is returned but does not stop the rebuild.
    /// </summary>
    public int ReadDeviceConfigurations(string BasePath)
    {
      int iRet = 0;

      if (!Directory.Exists(BasePath))
      {
        iRet = -1;
      }
      else
      {
        if (iRet == 0)
        {
          iRet = ReadFromFile(BasePath + @"\sySanCfg.xml");
        }
        _DevConfig.Clear();
        if (_DevMap != null && _DevMap.Count > 0)
        {
          string[] ListID;
          string ErrMsg;
          bool Server_OK;
          License.License.CheckLicense(out  ListID, out  Server_OK, out  ErrMsg);
          foreach (ConnectionMap m in _DevMap)
          {
            // The license cap is checked for each entry. With Server_OK false, 2 licensed IDs and
            // 3 mapped devices, only the first two get a config; the third stays in DevMap without
            // one.
            if ((ListID != null && _DevConfig.Count < ListID.Length) || Server_OK)
            {
              string gCfg = BasePath + "\\clients\\GlobalConfigEx_" + m.Name.Replace(" ", "") + ".xml";

              if (File.Exists(gCfg))
              {
                GlobalConfigDev local = new GlobalConfigDev();
                local.ReadFromFile(gCfg);
                _DevConfig.Add(local);
              }
              else
              {
                // Without a per-device file, a default config is built from the map entry, with
                // both the license server and the UDP server on localhost at the entry's UdpPort.
                // UdpPort must parse as an integer, or Convert.ToInt32 throws out of this method.
                GlobalConfigDev def = new GlobalConfigDev();
                def.ValidationAppConfig.ValidationAdminConfig.TerminalName = m.Name;
                def.NetworkConfig.LicenseServerAddress = "localhost";
                def.NetworkConfig.LicenseServerPort = Convert.ToInt32(m.UdpPort);
                def.NetworkConfig.UdpServerAddress = "localhost";
                def.NetworkConfig.UdpServerPort = Convert.ToInt32(m.UdpPort);
                def.NetworkConfig.SendUdpStatus = true;
                def.BaseFile = "GlobalConfig.xml";
                def.ValidationAppConfig.LogfileName = @".\Validation.log";
                _DevConfig.Add(def);
              }
            }
          }
        }
      }
      return iRet;
    }
  }
}
