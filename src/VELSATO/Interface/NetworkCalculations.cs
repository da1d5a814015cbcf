/*
 * Static helpers for IPv4 subnet arithmetic on address and mask strings. The network address is
 * the address ANDed with the mask, and the broadcast address is that network address with all host
 * bits set. GetIPListOfSubnet lists the host addresses strictly between the two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;

namespace VELSATO.Interface
{
    public static class NetworkCalculations
    {
        /// <summary>
        /// Returns the Network Address part of a specific IP-Address
        /// </summary>
        /// <param name="address">IP Address of a device.</param>
        /// <param name="subnet">Subnet-Mask of a device</param>
            public static IPAddress GetNetworkAddress(String address, String subnet)
            {
                // IPAddress.Parse throws FormatException for text that is not an address.
                byte[] subnetArray = IPAddress.Parse(subnet).GetAddressBytes();
                byte[] addressArray = IPAddress.Parse(address).GetAddressBytes();
                byte[] netArray = BitConverter.GetBytes(BitConverter.ToUInt32(addressArray, 0) & BitConverter.ToUInt32(subnetArray, 0));
                return new IPAddress(netArray);
            }

            public static IPAddress GetBroadcastAddress(String address, String subnet)
            {
                byte[] subnetArray = IPAddress.Parse(subnet).GetAddressBytes();
                // The inverted mask has ones in the host bits; XOR with the network address, whose
                // host bits are zero, sets them, so the example above yields 192.168.1.255.
                byte[] subnetBytes = subnetArray.Select(x => (byte)~x).ToArray();
                IPAddress networkAddress = GetNetworkAddress(address, subnet);
                byte[] broadcastArray = BitConverter.GetBytes(BitConverter.ToUInt32(networkAddress.GetAddressBytes(), 0) ^ BitConverter.ToUInt32(subnetBytes, 0));
                return new IPAddress(broadcastArray);
            }

            public static List<IPAddress> GetIPListOfSubnet(String address, String subnet)
            {
                IPAddress networkAddress = GetNetworkAddress(address, subnet);
                IPAddress broadcastAddress = GetBroadcastAddress(address, subnet);

                List<IPAddress> ipList = new List<IPAddress>();
                ipList.Clear();

                // Reversing the network-order bytes makes the last octet the low byte on a
                // little-endian machine, so ip++ steps through the host part. Both ends are
                // excluded: a /24 gives .1 to .254 (254 entries), and a /31 or /32 gives an empty
                // list.
                for (uint ip = BitConverter.ToUInt32(networkAddress.GetAddressBytes().Reverse().ToArray(), 0) + 1; ip < BitConverter.ToUInt32(broadcastAddress.GetAddressBytes().Reverse().ToArray(), 0); ip++)
                {
                    // Bytes are reversed back into network order before each address is built.
                    ipList.Add(new IPAddress(BitConverter.GetBytes(ip).Reverse().ToArray()));
                }

                return ipList;
            }
    }
}
