/*
 * Switches the outputs of a networked power unit through SNMP v1 set requests, implementing
 * IPowersupply on top of the IP_Powersupply base. Each operation builds one SetMessage with a
 * fixed community string and a single variable whose OID ends with the port number, then sends it
 * to UDP port 161 at the configured IP. SwitchOn and SwitchOff write the same OID with 1 and 0,
 * while ConfigureRePowerTimeAfterSwitchOff writes Time under a different OID prefix.
 */
using System;
using System.Net;
using Dart.Snmp;
using SimpleType = Dart.Snmp.SimpleType;

namespace VELSATO.Application.Powersupply
{
    public class Lindy_PowerControl4_DINs : IP_Powersupply, IPowersupply
    {

        /// <summary>
        /// Copies the IP and port list from an existing configuration and fixes the mode for this
        /// device type.
        /// </summary>
        public Lindy_PowerControl4_DINs(IP_Powersupply config)
        {
            _IP = config.IP;
            _Mode = ResetModes.LINDY_IPowerControl4_DINs;
            SetPorts(config.Ports);
        }

        /// <summary>
        /// Switch an assigned SnmpPortItem On
        /// </summary>
        /// <param name="portNumber">SnmpPortItem on Lindy.IPowercontrol to switch on</param>
        /// <returns>return true if switch on worked, else false</returns>
        public bool SwitchOn(int portNumber)
        {
            bool ret = false;
            try
            {
                Manager manager = new Manager();
                SetMessage message = new SetMessage();
                message.Version = SnmpVersion.Ver1;
                message.Community = "private";
                // The port number becomes the last OID component, so port 3 makes the OID end in
                // .3.
                message.Variables.Add(
                    new Variable(
                        "1.3.6.1.4.1.28507.36.1.3.1.2.1.3." + portNumber.ToString(),
                        new SimpleType.Integer(1)));

                // Port 161 is the standard SNMP agent port. The result is true only when Send
                // returns a positive value; an unparsable IP string or a send error throws, and
                // the catch turns it into false.
                int sendret = manager.Send(message, new Dart.Snmp.IPEndPoint(IPAddress.Parse(this._IP), 161));
                ret = sendret > 0;

                manager.Dispose();
                manager = null;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Switch an assigned SnmpPortItem Off
        /// </summary>
        /// <param name="portNumber">SnmpPortItem on Lindy.IPowercontrol to switch off</param>
        /// <returns>return true if switch off worked, else false</returns>
        public bool SwitchOff(int portNumber)
        {
            bool ret = false;
            try
            {
                Manager manager = new Manager();
                SetMessage message = new SetMessage();
                message.Community = "private";
                message.Version = SnmpVersion.Ver1;
                message.Variables.Add(
                               new Variable(
                                   "1.3.6.1.4.1.28507.36.1.3.1.2.1.3." + portNumber.ToString(),
                                   new SimpleType.Integer(0)));

                int sendret = manager.Send(message, new Dart.Snmp.IPEndPoint(IPAddress.Parse(this._IP), 161));
                ret = sendret > 0;

                manager.Dispose();
                manager = null;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Time is sent unchanged as the SNMP integer value.
        /// </summary>
        public bool ConfigureRePowerTimeAfterSwitchOff(int Time, int portNumber)
        {
            bool ret = false;
            try
            {
                Manager manager = new Manager();
                SetMessage message = new SetMessage();
                message.Community = "private";
                message.Version = SnmpVersion.Ver1;
                message.Variables.Add(
                               new Variable(
                                   "1.3.6.1.4.1.28507.36.1.3.1.2.1.7." + portNumber.ToString(),
                                   new SimpleType.Integer(Time)));

                int sendret = manager.Send(message, new Dart.Snmp.IPEndPoint(IPAddress.Parse(this._IP), 161));
                ret = sendret > 0;

                manager.Dispose();
                manager = null;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        protected override void InitializeDevice()
        {
            base.InitializeDevice();

            // No mode has extra steps here; every mode falls through to default.
            switch (_Mode)
            {
                default:
                    break;
            }
        }
    }
}
