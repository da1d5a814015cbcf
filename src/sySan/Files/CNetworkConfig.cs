/*
 * Serializable network settings that say whether UDP status is sent and where the UDP and license
 * servers are reached. Both addresses default to "localhost" and both ports to 58020, the same
 * number UDP_Server listens on by default, so an unchanged configuration points at a server
 * running on the same machine.
 */
using System;

namespace VELSATO.Files
{
    [Serializable()]
    public class CNetworkConfig
    {
        private bool _SendUdpStatus;

        private string _UdpServerAddress;

        private int _UdpServerPort;

        private string _LicenseServerAddress;

        private int _LicenseServerPort;

        public bool SendUdpStatus
        {
            get { return _SendUdpStatus; }
            set { _SendUdpStatus = value; }
        }

        public string UdpServerAddress
        {
            get { return _UdpServerAddress; }
            set { _UdpServerAddress = value; }
        }

        public int UdpServerPort
        {
            get { return _UdpServerPort; }
            set { _UdpServerPort = value; }
        }

        public string LicenseServerAddress
        {
            get { return _LicenseServerAddress; }
            set { _LicenseServerAddress = value; }
        }

        public int LicenseServerPort
        {
            get { return _LicenseServerPort; }
            set { _LicenseServerPort = value; }
        }

        public CNetworkConfig()
        {
            _SendUdpStatus = true;
            _UdpServerAddress = "localhost";
            // A setter applies any int, because no range check is made here.
            _UdpServerPort = 58020;
            _LicenseServerPort = 58020;
            _LicenseServerAddress = "localhost";
        }

    }
}
