/*
 * Drives a networked power reset device over TCP: SwitchOff opens a connection to the configured
 * address on TCP port 50021, sends one escape-prefixed command string and closes it again without
 * waiting for a reply. CreateTcpPort builds the TcpInterface in both constructors. SwitchOff
 * discards it after every call and rebuilds it at the start of the next call. SwitchOn always
 * reports false and ConfigureRePowerTimeAfterSwitchOff always reports true, and neither touches
 * the device.
 */
using System;

using VELSATO.Interface;

namespace VELSATO.Application.Powersupply
{
    public class EPPowerReset : IPowersupply
    {
        private TcpInterface _Tcp;
        private string _IP;

        public string IP
        {
            get
            {
                return _IP;
            }
            set
            {
                _IP = value;
                // Points an existing connection object at the new address; while _Tcp is null
                // after a SwitchOff, the next CreateTcpPort picks up _IP instead.
                if (_Tcp != null) _Tcp.Port = _IP;
            }
        }

        private void CreateTcpPort()
        {
            _Tcp = new TcpInterface();
            _Tcp.Asyncron = true;
            _Tcp.MinDataToRead = 0; // No answer is expected.
            _Tcp.Parent = null;
            _Tcp.Port = _IP;
            _Tcp.Timeout = 1000; // No answer is expected.
            _Tcp.TcpPort = 50021;
        }

        public EPPowerReset()
        {
            _IP = "192.168.0.1";
            CreateTcpPort();
        }

        public EPPowerReset(string ip)
        {
            _IP = ip;
            CreateTcpPort();
        }

        public bool ConfigureRePowerTimeAfterSwitchOff(int Time, int portNumber)
        {
            return true;
        }

        public bool SwitchOn(int portNumber)
        {
            return false;
        }

        public bool SwitchOff(int portNumber)
        {
            bool ret = false;

            // Needed because the finally block below nulls _Tcp after every call, so each
            // SwitchOff after the first rebuilds the connection here.
            if (_Tcp == null)
                CreateTcpPort();

            try
            {
                // Zero from OpenPort and from SendString means success; any other value, or an
                // exception, gives false.
                if (_Tcp.OpenPort() == 0)
                {
                    // Send Reset Printer
                    if (_Tcp.SendString(Convert.ToChar(27) + "%r") == 0)
                    {
                        ret = true;
                    }
                    else
                        ret = false;
                }
                else
                    ret = false;
            }
            catch (Exception)
            {
                ret = false;
            }
            finally
            {
                if (_Tcp != null) _Tcp.ClosePort();
                // Dropping the object forces a fresh connection using the current _IP on the next
                // call.
                _Tcp = null;
            }

            return ret;
        }
    }
}
