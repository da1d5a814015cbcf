/*
 * Holds the settings shared by IP controlled power supplies: a reset mode, the device address and
 * up to four outlet numbers. A new instance starts with mode None and the single outlet 1.
 * Subclasses copy these fields from a configuration instance and may override SetPorts and
 * InitializeDevice, which does nothing here. Both the class and its ResetModes enum are marked
 * Serializable.
 */
using System;

namespace VELSATO.Application.Powersupply
{
    /// <summary>
    /// Base configuration of an IP controlled power supply.
    /// </summary>
    [Serializable()]
    public class IP_Powersupply
    {
        [Serializable()]
        public enum ResetModes
        {
            None,
            LINDY_IPowerStrip4v2,
            LINDY_IPowerControl4_DINs,
            VELSATO_IP_PowerSupply,
            VELSATO_IP_PowerSupply_Printer
        }

        protected ResetModes _Mode;
        public ResetModes Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                _Mode = value;
            }
        }

        protected string _IP;
        public string IP
        {
            get
            {
                return _IP;
            }
            set
            {
                _IP = value;
            }
        }

        /// <summary>
        /// Within this class _Ports always holds one to four entries, each from 1 to 4, because the
        /// constructor and SetPorts are its only writers here.
        /// </summary>
        protected int[] _Ports;
        /// <summary>
        /// Get or set a list of ports on which the IP_Gateway shall work.
        /// Max count is 4. Port numbers must be between 1 and 4.
        /// </summary>
        public int[] Ports
        {
            get
            {
                return _Ports;
            }
            set
            {
                SetPorts(value);
            }
        }

        protected virtual void SetPorts(int[] value)
        {
            // A null or empty array is ignored, so the previous ports stay in place.
            if (value == null)
                return;
            if (value.Length <= 0)
                return;

            // Longer input is cut to its first four entries; for example {2, 9, 3, 4, 1} becomes
            // {2, 1, 3, 4}.
            _Ports = new int[(value.Length <= 4) ? value.Length : 4];
            for (int i = 0; i < _Ports.Length; i++)
            {
                // An out-of-range value is replaced by port 1 instead of being rejected, so the
                // array keeps its length and position order.
                if ((value[i] >= 1) && (value[i] <= 4))
                    _Ports[i] = value[i];
                else
                    _Ports[i] = 1;
            }
        }

        public IP_Powersupply()
        {
            _Mode = ResetModes.None;
            _IP = "192.168.0.1";
            _Ports = new int[1];
            _Ports[0] = 1;
        }

        /// <summary>
        /// Empty hook for subclasses to override.
        /// </summary>
        protected virtual void InitializeDevice()
        {
        }
    }
}
