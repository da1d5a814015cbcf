using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace VELSATO.Network
{
    /// <summary>
    /// One network adapter of this machine with its first IPv4 address. Active is true for an
    /// adapter that is up, is not the loopback and has an IPv4 address.
    /// </summary>
    public class NetworkInfo
    {
        public string Name { get; set; }
        public string IP { get; set; }
        public string MAC { get; set; }
        public string Subnet { get; set; }
        public string Gateway { get; set; }
        public bool Active { get; set; }

        /// <summary>
        /// Lists the adapters, active ones first.
        /// </summary>
        public static List<NetworkInfo> GetNetworkInfo()
        {
            List<NetworkInfo> list = new List<NetworkInfo>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                IPInterfaceProperties p = nic.GetIPProperties();
                UnicastIPAddressInformation ip = p.UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                GatewayIPAddressInformation gw = p.GatewayAddresses.FirstOrDefault(g => g.Address.AddressFamily == AddressFamily.InterNetwork);
                string mask = "";
                try { if (ip != null && ip.IPv4Mask != null) mask = ip.IPv4Mask.ToString(); } catch { }
                list.Add(new NetworkInfo
                {
                    Name = nic.Name,
                    IP = ip != null ? ip.Address.ToString() : "",
                    MAC = string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2"))),
                    Subnet = mask,
                    Gateway = gw != null ? gw.Address.ToString() : "",
                    Active = nic.OperationalStatus == OperationalStatus.Up
                             && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && ip != null
                });
            }
            return list.OrderBy(n => n.Active ? 0 : 1).ToList();
        }
    }
}
