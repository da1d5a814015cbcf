/*
 * Switches the outlets of an SNMP-controlled power strip by sending one SNMP v1 Set request per
 * call to UDP port 161 at the configured address. The constructor copies the address and ports
 * from a base configuration and fixes the mode to this device type. SwitchOn and SwitchOff write 1
 * or 0 into the same table column, indexed by outlet number. ConfigureRePowerTimeAfterSwitchOff
 * writes the given time into a different column. Each method creates and disposes its own Manager,
 * and any exception turns into a false result.
 */
using Dart.Snmp;
using System;
using System.Net;


namespace VELSATO.Application.Powersupply
{
    /// <summary>
    /// Application Class for the IP Gateway LINDY IPowerStrip 4 via SNMP V1.
    /// </summary>
    public class Lindy_Powerstrip_4_v2 : VELSATO.Application.Powersupply.IP_Powersupply, IPowersupply
    {
        public Lindy_Powerstrip_4_v2(IP_Powersupply config)
        {
            _IP = config.IP;

            _Mode = ResetModes.LINDY_IPowerStrip4v2;
            // SetPorts clamps the copied list to at most four outlets numbered 1 to 4; a null or
            // empty list keeps the single outlet 1 set by the base constructor.
            SetPorts(config.Ports);
        }

        public bool SwitchOn(int portNumber)
        {
            bool ret = false;

            try
            {
                Manager snmpGw = new Manager();

                Dart.Snmp.SetMessage msgGw = new SetMessage();
                msgGw.Community = "private";
                msgGw.Version = SnmpVersion.Ver1;
                // The outlet number becomes the last OID component and is not checked against
                // Ports, so any integer is sent as given.
                Variable var = new Variable("1.3.6.1.4.1.28507.43.1.3.1.2.1.3." + portNumber.ToString(), new Dart.Snmp.SimpleType.Integer(1));
                msgGw.Variables.Add(var);

                int snmpRetVal = snmpGw.Send(msgGw, new Dart.Snmp.IPEndPoint(IPAddress.Parse(_IP), 161));

                // A positive return from Send counts as success; zero or a negative value gives
                // false.
                ret = (snmpRetVal > 0);

                snmpGw.Dispose();
                snmpGw = null;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        public bool SwitchOff(int portNumber)
        {
            bool ret = false;

            try
            {
                Manager snmpGw = new Manager();

                Dart.Snmp.SetMessage msgGw = new SetMessage();
                msgGw.Community = "private";
                msgGw.Version = SnmpVersion.Ver1;
                // Same request as SwitchOn, with value 0 in place of 1.
                Variable var = new Variable("1.3.6.1.4.1.28507.43.1.3.1.2.1.3." + portNumber.ToString(), new Dart.Snmp.SimpleType.Integer(0));
                msgGw.Variables.Add(var);

                int snmpRetVal = snmpGw.Send(msgGw, new Dart.Snmp.IPEndPoint(IPAddress.Parse(_IP), 161));

                ret = (snmpRetVal > 0);

                snmpGw.Dispose();
                snmpGw = null;
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        public bool ConfigureRePowerTimeAfterSwitchOff(int Time, int portNumber)
        {
            bool ret = false;

            try
            {
                Manager snmpGw = new Manager();

                Dart.Snmp.SetMessage msgGw = new SetMessage();
                msgGw.Community = "private";
                msgGw.Version = SnmpVersion.Ver1;
                // The time is sent unchanged as an SNMP integer, with no range check or unit
                // conversion. This OID differs from the switch-state OID only in the component
                // just before the outlet number.
                Variable var = new Variable("1.3.6.1.4.1.28507.43.1.3.1.2.1.7." + portNumber.ToString(), new Dart.Snmp.SimpleType.Integer(Time));
                msgGw.Variables.Add(var);

                int snmpRetVal = snmpGw.Send(msgGw, new Dart.Snmp.IPEndPoint(IPAddress.Parse(_IP), 161));

                ret = (snmpRetVal > 0);

                snmpGw.Dispose();
                snmpGw = null;
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Overrides only to call the empty base hook; nothing in this class calls it.
        /// </summary>
        protected override void InitializeDevice()
        {
            base.InitializeDevice();
        }
    }
}
