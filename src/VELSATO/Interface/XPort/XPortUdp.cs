/*
 * Talks to an XPort device over UDP: it reads and writes the device's configuration blocks on the
 * setup port and drives its pins on the GPIO port, both through one shared NetworkBaseComm. Each
 * public operation points the shared interface at the right UDP port, opens it, sends a 4-byte
 * command header or a packed struct, waits for a reply of a precomputed length, and closes the
 * port in finally. DecodeAnswer checks each reply's header against the expected answer code and
 * stores the decoded struct in the matching cached field. The properties, ToString and the XML
 * save and load methods all share those fields. Failures are logged to a file and reported as
 * negative return codes.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using VELSATO.Interface;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Xml.Serialization;


namespace VELSATO.Interface.XPort
{
    public class XPortUdp
    {
        /// <summary>
        /// Both ports are public mutable fields, read each time an operation selects its port, so
        /// changing one affects later calls. Switch uses the GPIO port; GetFirmware, GetSetup and
        /// SetSetup use the setup port.
        /// </summary>
        public ushort XPORT_GPIO_CTRL_PORT = 30704;
        public ushort XPORT_SETUP_PORT = 30718;

        /// <summary>
        /// Every operation shares _com: its UdpPort is reassigned on each call, and its Port string
        /// holds the target address.
        /// </summary>
        protected NetworkBaseComm _com;
        protected Logger _Log;
        /// <summary>
        /// These cached blocks are filled by DecodeAnswer or LoadSetupFromFile. Until then they
        /// hold only what InitializeData assigned.
        /// </summary>
        protected XPortFirmware _Firmware;
        protected XPortSetup0 _Setup0;
        protected XPortSetup1 _Setup1;
        protected XPortSetup3 _Setup3;
        protected XPortSetup4 _Setup4;
        protected XPortSetup7 _Setup7;
        /// <summary>
        /// _RemoteIP stays null after the parameterless constructor until RemoteIP is set.
        /// </summary>
        protected IPAddress _RemoteIP;

        public XPortFirmware Firmware
        {
            get { return _Firmware; }
        }
        public XPortSetup0 Setup0
        {
            get { return _Setup0; }
        }
        public XPortSetup1 Setup1
        {
            get { return _Setup1; }
        }
        public XPortSetup3 Setup3
        {
            get { return _Setup3; }
        }
        public XPortSetup4 Setup4
        {
            get { return _Setup4; }
        }
        public IPAddress RemoteIP
        {
            get { return _RemoteIP; }
            // Setting the address also rewrites the interface's Port string, so the next operation
            // goes to the new device. A null value throws here.
            set { _RemoteIP = value; _com.ComPort.Port = _RemoteIP.ToString(); }
        }
        public XPortSetup7 Setup7
        {
            get { return _Setup7; }
        }

        public IPAddress IP
        {
            // IPAddress(long) treats the lowest-order byte of the value as the first octet, so the
            // octets follow the byte order in which Setup0.IP is stored.
            get { return new IPAddress(_Setup0.IP); }
        }

        /// <summary>
        /// MAC-Adress of XPort device
        /// </summary>
        public string MAC
        {
            get
            {
                // With two hex digits per byte, the 6-byte MAC gives 12 characters. Each insertion
                // lengthens the string by one, so positions 2, 5, 8, 11 and 14 each fall after a
                // pair, giving six pairs and five dashes, 17 characters in all.
                string tmpMac = StringUtils.ByteArrayToHexString(_Firmware.mac).ToUpper();
                tmpMac = tmpMac.Insert(2, "-");
                tmpMac = tmpMac.Insert(5, "-");
                tmpMac = tmpMac.Insert(8, "-");
                tmpMac = tmpMac.Insert(11, "-");
                tmpMac = tmpMac.Insert(14, "-");
                return tmpMac;
            }
        }

        public XPortUdp()
        {
            // Parameterless construction targets a fixed default address and leaves _RemoteIP
            // null; set RemoteIP to aim at another device.
            _com = CreateComPort("192.168.0.33", this.XPORT_GPIO_CTRL_PORT);

            // initialize data structures
            InitializeData();
        }

        /// <summary>
        /// Builds a synchronous UDP interface with Timeout 3000 and MinDataToRead 1, and wraps it
        /// in a NetworkBaseComm that waits for answers.
        /// </summary>
        private NetworkBaseComm CreateComPort(string ip, int udpPort)
        {
            NetworkInterface udpPortInterface = new NetworkInterface(this);
            udpPortInterface.UdpPort = udpPort;
            udpPortInterface.Timeout = 3000;
            udpPortInterface.Asyncron = false;
            udpPortInterface.MinDataToRead = 0x01;
            udpPortInterface.ProtType = ProtocolType.Udp;
            udpPortInterface.Port = ip;

            NetworkBaseComm com = new NetworkBaseComm();
            com.ComPort = udpPortInterface;
            com.WaitForAnswer = true;

            return com;
        }

        /// <summary>
        /// Uses the same interface settings as CreateComPort, built inline for the given address.
        /// </summary>
        public XPortUdp(IPAddress remoteAddr)
        {
            _RemoteIP = remoteAddr;
            // configure network interface communication
            NetworkInterface udpPortInterface = new NetworkInterface(this);
            udpPortInterface.UdpPort = this.XPORT_GPIO_CTRL_PORT;
            udpPortInterface.Timeout = 3000;
            udpPortInterface.Asyncron = false;
            udpPortInterface.MinDataToRead = 0x01;
            udpPortInterface.ProtType = ProtocolType.Udp;
            udpPortInterface.Port = _RemoteIP.ToString();
            _com = new NetworkBaseComm();
            _com.ComPort = udpPortInterface;
            _com.WaitForAnswer = true;

            // initialize data structures
            InitializeData();
        }

        /// <summary>
        /// Get a string representation of the XPort device
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // oem_data is assigned only when Setup4 is read from the device or loaded from XML,
            // and is null before that. Trailing NULs from the fixed 93-byte field are trimmed.
            return StringUtils.ByteArrayToString(_Setup4.oem_data).TrimEnd((char)0) 
                + " :: " + IP + " [MAC: " + MAC + "]";
        }

        /// <summary>
        /// Retrives firmware of the xPort device
        /// </summary>
        /// <returns></returns>
        public int GetFirmware()
        {
            // return value
            int ret = 0;

            // A nonzero code from OpenPort or the exchange stays in ret and triggers the throw
            // below. The catch logs the message and keeps that code, falling back to -1 only when
            // ret is still 0, meaning something threw before any code was set.
            try
            {
                ((NetworkInterface)_com.ComPort).UdpPort = this.XPORT_SETUP_PORT;
                // UdpPort is switched to the setup port just above, before opening, because the
                // shared interface may still be set to the GPIO port by Switch.
                ret = _com.OpenPort();
                _com.ComPort.FlushBuffer();

                if (ret == 0)
                {
                    // Get Firmware
                    byte[] bGetFirmware = CreateFirmwareCmd();
                    byte[] bReceiveData = null;

                    // This is the expected answer code; DecodeAnswer compares it with the reversed
                    // reply header.
                    uint rCmd = (byte)XPortConfigAnswers.xansFirmware;
                    // The expected reply size is 30 bytes with Pack=1: the 4-byte header plus 16 +
                    // 4 + 6.
                    int rLen = Marshal.SizeOf(Firmware);
                    // DataToSend's own return value is replaced by DecodeAnswer's result whenever
                    // data comes back.
                    ret = _com.DataToSend(bGetFirmware, bGetFirmware.Length, rLen, ref bReceiveData, 0, 3000);
                    if (bReceiveData != null)
                    {
                        ret = DecodeAnswer(bReceiveData, (Byte)rCmd);
                    }
                    else
                    {
                        // -4 means no reply data arrived.
                        ret = -4;
                    }
                }
                if (ret != 0)
                {
                    throw new Exception("XPort error!");
                }
            }
            catch (Exception ex)
            {
                LogDataToFile(ex.Message);
                if (ret == 0) ret = -1;
            }
            finally
            {
                _com.ClosePort();
            }
            return ret;
        }

        /// <summary>
        /// Sets one pin's level by sending a 9-byte pin command on the GPIO port. Returns 0 when
        /// the 5-byte reply starts with the same command byte, -3 when the first byte differs, and
        /// -4 when there is no reply.
        /// </summary>
        public int Switch(int Pin, bool OnOff)
        {
            // return value
            int ret = 0;

            try
            {
                ((NetworkInterface)_com.ComPort).UdpPort = this.XPORT_GPIO_CTRL_PORT;

                ret = _com.OpenPort();
                _com.ComPort.FlushBuffer();

                if (ret == 0)
                {
                    // command sequence
                    byte[] bGetFirmware = CreatePinCmd(Pin, OnOff);
                    byte[] bReceiveData = null;

                    ret = _com.DataToSend(bGetFirmware, bGetFirmware.Length, 5, ref bReceiveData, 0, 3000);
                    if (bReceiveData != null)
                    {
                        // Only the first reply byte is compared; the remaining bytes are not
                        // inspected.
                        if (bReceiveData[0] == bGetFirmware[0])
                        {
                            ret = 0;
                        }
                        else
                        {
                            ret = -3;
                        }
                    }
                    else
                    {
                        ret = -4;
                    }
                }
                if (ret != 0)
                {
                    throw new Exception("XPort error!");
                }
            }
            catch (Exception ex)
            {
                LogDataToFile(ex.Message);
                if (ret == 0) ret = -1;
            }
            finally
            {
                _com.ClosePort();
            }
            return ret;
        }

        /// <summary>
        /// Reads one setup block. Only xcmdGetSetup0 to xcmdGetSetup9 are sent, and only blocks 0,
        /// 1, 3, 4 and 7 have a known reply length in GetAnswerLength.
        /// </summary>
        public int GetSetup(XPortConfigCmds xCmd)
        {
            // return value
            int ret = 0;

            try
            {
                ((NetworkInterface)_com.ComPort).UdpPort = this.XPORT_SETUP_PORT;
                ret = _com.OpenPort();
                _com.ComPort.FlushBuffer();

                if (ret == 0)
                {
                    byte[] bSendData = null;
                    byte[] bReceiveData = null;
                    uint Cmd = 0x00;
                    int rLen = 0;

                    // check setup command
                    if (xCmd >= XPortConfigCmds.xcmdGetSetup0 && xCmd <= XPortConfigCmds.xcmdGetSetup9)
                    {
                        // correct setup command
                        bSendData = CreateGetSetupCmd(xCmd, out Cmd, out rLen);
                        // GetAnswerLength returns -1 for blocks it has no size for, and the send
                        // is then skipped.
                        if (rLen < 0)
                        {
                            ret = -5;
                        }
                        if (ret == 0)
                        {
                            ret = _com.DataToSend(bSendData, bSendData.Length, rLen, ref bReceiveData, 0, 3000);
                        }
                    }
                    if (bReceiveData != null)
                    {
                        // Cmd holds the answer code computed by CreateGetSetupCmd, which selects
                        // the cached block to fill.
                        ret = DecodeAnswer(bReceiveData, (Byte)Cmd);
                    }
                    else
                    {
                        ret = -4;
                    }
                }
                if (ret != 0)
                {
                    throw new Exception("XPort error!");
                }
            }
            catch (Exception ex)
            {
                LogDataToFile(ex.Message);
                if (ret == 0) ret = -1;
            }
            finally
            {
                _com.ClosePort();
            }
            return ret;
        }

        /// <summary>
        /// Writes one setup block. The packed bytes of SetupData are sent after their first 4 bytes
        /// are replaced by the command header.
        /// </summary>
        public int SetSetup(XPortConfigCmds xCmd, Object SetupData)
        {
            // return value
            int ret = 0;

            try
            {
                ((NetworkInterface)_com.ComPort).UdpPort = this.XPORT_SETUP_PORT;
                ret = _com.OpenPort();
                _com.ComPort.FlushBuffer();

                if (ret == 0)
                {
                    byte[] bSendData = null;
                    byte[] bReceiveData = null;
                    uint Cmd = 0x00;
                    int rLen = 0;

                    // xcmdSetSetup0 is 0xFD, outside the 0xC1–0xC9 run, so it needs its own test.
                    if (xCmd == XPortConfigCmds.xcmdSetSetup0 ||
                        (xCmd >= XPortConfigCmds.xcmdSetSetup1 && xCmd <= XPortConfigCmds.xcmdSetSetup9))
                    {
                        bSendData = CreateSetSetupCmd(xCmd, SetupData, out Cmd, out rLen);
                        if (rLen < 0)
                        {
                            ret = -5;
                        }
                        if (ret == 0)
                        {
                            ret = _com.DataToSend(bSendData, bSendData.Length, rLen, ref bReceiveData, 0, 3000);
                        }
                    }
                    if (bReceiveData != null)
                    {
                        // A set reply is 4 bytes, and only its header is checked.
                        ret = DecodeAnswer(bReceiveData, (Byte)Cmd);
                    }
                    else
                    {
                        ret = -4;
                    }
                }
                if (ret != 0)
                {
                    throw new Exception("XPort error!");
                }
            }
            catch (Exception ex)
            {
                LogDataToFile(ex.Message);
                if (ret == 0) ret = -1;
            }
            finally
            {
                _com.ClosePort();
            }
            return ret;
        }

        /// <summary>
        /// Replaces Setup0, 1, 3 and 4 from the files XPortSetup0.xml, XPortSetup1.xml,
        /// XPortSetup3.xml and XPortSetup4.xml in BasePath. Returns -1 when the folder is missing
        /// and -2 on any read or parse error.
        /// </summary>
        public int LoadSetupFromFile(string BasePath)
        {
            int ret = 0;
            // Trailing backslashes are trimmed so each file path is joined with exactly one.
            BasePath = BasePath.TrimEnd(new char[] { '\\' });
            if (Directory.Exists(BasePath))
            {

                // Files are read in the order 0, 1, 3, 4, so an error part way through leaves the
                // earlier blocks already replaced. Setup7 and Firmware are not loaded.
                try
                {
                    XmlSerializer xmlSer = new XmlSerializer(typeof(XPortSetup0));
                    StreamReader sReader;
                    sReader = new StreamReader(BasePath + @"\XPortSetup0.xml");
                    _Setup0 = (XPortSetup0)xmlSer.Deserialize(sReader);
                    sReader.Close();
                    xmlSer = null;
                    sReader.Dispose();
                    sReader = null;

                    xmlSer = new XmlSerializer(typeof(XPortSetup1));
                    sReader = new StreamReader(BasePath + @"\XPortSetup1.xml");
                    _Setup1 = (XPortSetup1)xmlSer.Deserialize(sReader);
                    sReader.Close();
                    xmlSer = null;
                    sReader.Dispose();
                    sReader = null;

                    xmlSer = new XmlSerializer(typeof(XPortSetup3));
                    sReader = new StreamReader(BasePath + @"\XPortSetup3.xml");
                    _Setup3 = (XPortSetup3)xmlSer.Deserialize(sReader);
                    sReader.Close();
                    xmlSer = null;
                    sReader.Dispose();
                    sReader = null;

                    xmlSer = new XmlSerializer(typeof(XPortSetup4));
                    sReader = new StreamReader(BasePath + @"\XPortSetup4.xml");
                    _Setup4 = (XPortSetup4)xmlSer.Deserialize(sReader);
                    sReader.Close();
                    xmlSer = null;
                    sReader.Dispose();
                    sReader = null;
                }
                catch
                {
                    ret = -2;
                }
            }
            else
            {
                ret = -1;
            }
            return ret;
        }

        /// <summary>
        /// Writes the same four blocks to the same file names, overwriting existing files. A
        /// failure part way through leaves the files already written in place.
        /// </summary>
        public int SaveSetupToFile(string BasePath)
        {
            int ret = 0;
            BasePath = BasePath.TrimEnd(new char[] { '\\' });
            if (Directory.Exists(BasePath))
            {

                try
                {
                    XmlSerializer xmlSer = new XmlSerializer(typeof(XPortSetup0));
                    StreamWriter sWriter;
                    sWriter = new StreamWriter(BasePath + @"\XPortSetup0.xml");
                    xmlSer.Serialize(sWriter, this.Setup0);
                    sWriter.Close();
                    xmlSer = null;
                    sWriter.Dispose();
                    sWriter = null;

                    xmlSer = new XmlSerializer(typeof(XPortSetup1));
                    sWriter = new StreamWriter(BasePath + @"\XPortSetup1.xml");
                    xmlSer.Serialize(sWriter, this.Setup1);
                    sWriter.Close();
                    xmlSer = null;
                    sWriter.Dispose();
                    sWriter = null;

                    xmlSer = new XmlSerializer(typeof(XPortSetup3));
                    sWriter = new StreamWriter(BasePath + @"\XPortSetup3.xml");
                    xmlSer.Serialize(sWriter, this.Setup3);
                    sWriter.Close();
                    xmlSer = null;
                    sWriter.Dispose();
                    sWriter = null;

                    xmlSer = new XmlSerializer(typeof(XPortSetup4));
                    sWriter = new StreamWriter(BasePath + @"\XPortSetup4.xml");
                    xmlSer.Serialize(sWriter, this.Setup4);
                    sWriter.Close();
                    xmlSer = null;
                    sWriter.Dispose();
                    sWriter = null;
                }
                catch
                {
                    ret = -2;
                }
            }
            else
            {
                ret = -1;
            }
            return ret;
        }

        /// <summary>
        /// Gives the expected reply size in bytes: 4 for the listed set commands (header only),
        /// otherwise the packed struct size, e.g. Firmware 30, Setup1 129, Setup3 70, Setup4 130
        /// and Setup7 130. Any other command yields -1.
        /// </summary>
        private int GetAnswerLength(XPortConfigCmds xCmd)
        {
            int rLen = -1;
            switch (xCmd)
            {
                case XPortConfigCmds.xcmdFirmware:
                    rLen = Marshal.SizeOf(Firmware);
                    break;
                case XPortConfigCmds.xcmdSetSetup0:
                    rLen = 4;
                    break;
                case XPortConfigCmds.xcmdSetSetup1:
                case XPortConfigCmds.xcmdSetSetup3:
                case XPortConfigCmds.xcmdSetSetup4:
                    rLen = 4;
                    break;

                case XPortConfigCmds.xcmdGetSetup0:
                    rLen = Marshal.SizeOf(Setup0);
                    break;
                case XPortConfigCmds.xcmdGetSetup1:
                    rLen = Marshal.SizeOf(Setup1);
                    break;
                case XPortConfigCmds.xcmdGetSetup3:
                    rLen = Marshal.SizeOf(Setup3);
                    break;
                case XPortConfigCmds.xcmdGetSetup4:
                    rLen = Marshal.SizeOf(Setup4);
                    break;
                case XPortConfigCmds.xcmdGetSetup7:
                    rLen = Marshal.SizeOf(Setup7);
                    break;
                default:
                    break;
            }
            return rLen;
        }

        private int DecodeAnswer(byte[] bReceiveData, byte rCmd, XPortUdp instance = null)
        {
            // return value
            int ret = 0;

            // reverse bytes for correct command recognition
            Array.Reverse(bReceiveData, 0, 4);
            // decode response
            UInt32 tmpHeader = BitConverter.ToUInt32(bReceiveData, 0);

            // Callers in this class pass no instance, so the result goes into this object.
            if (instance == null) instance = this;

            // check received header (supported commands)
            if (tmpHeader == rCmd)
            {
                // The expected code picks which cached block the whole reply buffer is decoded
                // into.
                switch ((XPortConfigAnswers)rCmd)
                {
                    // A set reply only needs its header to match; there is no payload.
                    case XPortConfigAnswers.xansSetSetup0:
                    case XPortConfigAnswers.xansSetSetup1:
                    case XPortConfigAnswers.xansSetSetup3:
                    case XPortConfigAnswers.xansSetSetup4:
                        break;
                    case XPortConfigAnswers.xansGetSetup0:
                        instance._Setup0 = Conversion.fromBytes<XPortSetup0>(bReceiveData);
                        break;
                    case XPortConfigAnswers.xansGetSetup1:
                        instance._Setup1 = Conversion.fromBytes<XPortSetup1>(bReceiveData);
                        break;
                    case XPortConfigAnswers.xansGetSetup3:
                        instance._Setup3 = Conversion.fromBytes<XPortSetup3>(bReceiveData);
                        break;
                    case XPortConfigAnswers.xansGetSetup4:
                        instance._Setup4 = Conversion.fromBytes<XPortSetup4>(bReceiveData);
                        break;
                    case XPortConfigAnswers.xansGetSetup7:
                        instance._Setup7 = Conversion.fromBytes<XPortSetup7>(bReceiveData);
                        break;
                    case XPortConfigAnswers.xansFirmware:
                        instance._Firmware = Conversion.fromBytes<XPortFirmware>(bReceiveData);
                        break;
                    default:
                        // A matching header whose code has no case here, such as xansSetSetup7,
                        // gives -1.
                        ret = -1;
                        break;
                }
            }
            else
            {
                // -3 means the reply carries a different answer code than expected.
                ret = -3;
            }
            return ret;
        }

        private byte[] CreateSetSetupCmd(XPortConfigCmds xCmd, Object SetupData, out uint rCmd, out int rLen)
        {
            byte[] bData = Conversion.getBytes(SetupData);
            // The struct's own first 4 bytes (its cmd field) are overwritten with the header 00 00
            // 00 cmd, so whatever cmd holds in SetupData is not sent. SetupData must serialize to
            // at least 4 bytes.
            bData[0] = 0x00;
            bData[1] = 0x00;
            bData[2] = 0x00;
            bData[3] = (Byte)xCmd;
            if (xCmd == XPortConfigCmds.xcmdSetSetup0)
            {
                rCmd = (Byte)XPortConfigAnswers.xansSetSetup0;
            }
            else
            {
                // Set commands 1–9 map onto answers in parallel, e.g. xcmdSetSetup3 gives 0xB1 +
                // (0xC3 − 0xC1) = 0xB3. SetSetup0 breaks the pattern and is handled above.
                rCmd = (UInt32)((Byte)XPortConfigAnswers.xansSetSetup1) + (UInt32)((Byte)xCmd - (Byte)XPortConfigCmds.xcmdSetSetup1);
            }
            rLen = GetAnswerLength(xCmd);
            return bData;
        }

        private byte[] CreateGetSetupCmd(XPortConfigCmds xCmd, out uint rCmd, out int rLen)
        {
            int index = 0;
            byte[] buf = new byte[4];
            buf[index++] = 0x00;
            buf[index++] = 0x00;
            buf[index++] = 0x00;
            buf[index++] = (Byte)xCmd;

            // Example: xcmdGetSetup4 (0xE4) gives 0xD0 + (0xE4 − 0xE0) = 0xD4.
            rCmd = (UInt32)((Byte)XPortConfigAnswers.xansGetSetup0) + (UInt32)((Byte)xCmd - (Byte)XPortConfigCmds.xcmdGetSetup0);
            rLen = GetAnswerLength(xCmd);

            return buf;
        }

        /// <summary>
        /// Sets each cached block's cmd to its matching answer code. It also gives Firmware its
        /// arrays so that MAC and ToString have data to format before any device read.
        /// </summary>
        private void InitializeData()
        {
            _Firmware.cmd = (Byte)XPortConfigAnswers.xansFirmware;
            _Firmware.code = StringUtils.HexStringToByte("00000000000000000000000000000000");
            _Firmware.serial = StringUtils.HexStringToByte("00000000");
            _Firmware.mac = StringUtils.HexStringToByte("000000000000");

            _Setup0.cmd = (Byte)XPortConfigAnswers.xansGetSetup0;
            _Setup1.cmd = (Byte)XPortConfigAnswers.xansGetSetup1;
            _Setup3.cmd = (Byte)XPortConfigAnswers.xansGetSetup3;
            _Setup4.cmd = (Byte)XPortConfigAnswers.xansGetSetup4;
            _Setup7.cmd = (Byte)XPortConfigAnswers.xansGetSetup7;
        }

        /// <summary>
        /// Builds the same 4-byte header form as CreateGetSetupCmd, with the firmware command in
        /// the last byte.
        /// </summary>
        private static byte[] CreateFirmwareCmd()
        {
            int index = 0;
            byte[] buf = new byte[4];
            buf[index++] = 0x00;
            buf[index++] = 0x00;
            buf[index++] = 0x00;
            buf[index++] = (Byte)XPortConfigCmds.xcmdFirmware;
            return buf;
        }
        private static byte[] CreatePinCmd(int Pin, bool OnOff)
        {
            XPortPinCmd pinData = new XPortPinCmd();
            byte[] buf = null;

            pinData.Cmd = (Byte)XPortPinCmds.SetActiveLevel;
            // Param1 is the mask of the pin to change and Param2 its new level: pin 2 on gives 4
            // and 4, and pin 2 off gives 4 and 0. The shift count is taken modulo 32, so pin 33
            // acts like pin 1.
            pinData.Param1 = (UInt32)1 << Pin;
            pinData.Param2 = (UInt32)(OnOff ? 1 << Pin : 0);
            // XPortPinCmd is packed, so the command is 9 bytes: 1 command byte and two 4-byte
            // parameters.
            buf = VELSATO.Conversion.getBytes(pinData);
            return buf;
        }
        protected void LogDataToFile(string Message)
        {
            const string logLocation = @"..\Logs";

            // Long messages are cut to 250 characters.
            if (Message.Length > 250)
                Message = Message.Substring(0, 250);

            // The Logger is created lazily, and only if the Logs folder exists relative to the
            // current working directory. Otherwise the message is dropped and the check repeats on
            // the next call.
            if (_Log == null &&
                Directory.Exists(logLocation))
            {
                _Log = new Logger();
                // The file name uses the runtime type's full name, so a subclass logs to its own
                // file.
                _Log.FileName = logLocation + "\\" + this.GetType().FullName + ".log";
                _Log.KeepLogFileOpen = false;
                _Log.AppendToLogFile = true; // append all errors at the end of file (history)
            }
            if (_Log != null)
            {
                _Log.LogToFile_Date(Message);
                _Log.StopLogging();
            }
        }
    }
}
