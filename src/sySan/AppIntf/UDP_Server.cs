/*
 * Listens for UDP datagrams on a configurable port, reassembles the received bytes into complete
 * XML messages and raises each one through OnReceivedInfo when a handler is attached. A one-second
 * timer polls the UdpServer receive buffer, so nothing is read until Start has created and opened
 * the server, and Stop makes later ticks do nothing. Bytes collect in XmlSystemData until the text
 * ends with a closing printerMessage or readerMessage tag, then any leading bytes before the
 * opening printerMessage tag are dropped. A message whose event element is _License is answered
 * with the result of CreateLicenseCode. CreateLicenseCode binds the first requesting printer ID
 * and sender IP, and reports each outcome through OnLicenseRequest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using VELSATO.Crypto;
using VELSATO.Network;
using System.Xml;

namespace VELSATO.Application.AppIntf
{
    public class UDP_Server
    {
        /// <summary>
        /// Same default as the UDP ports in CNetworkConfig; read by Start, so a change only takes
        /// effect on the next Start.
        /// </summary>
        private int _UdpPort = 58020;
        /// <summary>
        /// Together with _ClientIP, this is empty until the first license request fills it, and
        /// every later request must match both values.
        /// </summary>
        private string _ClientName;
        private string _ClientIP;

        private UdpServer _Server;
        /// <summary>
        /// Created in the constructor and never disposed here, so it keeps firing every second
        /// whether or not the server is started.
        /// </summary>
        private readonly System.Threading.Timer _MessageHandler;

        /// <summary>
        /// Empty means Start binds to the IP of the first active network entry instead of a fixed
        /// address.
        /// </summary>
        private string _UdpBindAddress;

        /// <summary>
        /// The end markers are held as bytes but compared as decoded strings; the start marker
        /// keeps its trailing space so it matches an opening tag that carries attributes.
        /// </summary>
        private readonly byte[] _Seperator;
        private readonly byte[] _RFSeperator;
        private readonly string _StartSeperator;
        /// <summary>
        /// Shared across timer ticks, so a message split over several datagrams stays here until
        /// its closing tag arrives.
        /// </summary>
        private List<byte> XmlSystemData;

        public int UdpPort
        {
            get { return _UdpPort; }
            set { _UdpPort = value; }
        }

        public string ClientName
        {
            get { return _ClientName; }
            set { _ClientName = value; }
        }

        public string ClientIP
        {
            get { return _ClientIP; }
            set { _ClientIP = value; }
        }

        public string UdpBindAddress
        {
            get { return _UdpBindAddress; }
            set { _UdpBindAddress = value; }
        }

        public event UdpMessageReceived OnReceivedInfo;
        public event LicenseRequestReceived OnLicenseRequest;

        public delegate void UdpMessageReceived(byte[] info);
        public delegate void LicenseRequestReceived(string info);

        public UDP_Server()
        {
            Logg("START UDP_Server");
            _Seperator = StringUtils.StringToByteArray("</printerMessage>");
            _StartSeperator = "<printerMessage ";
            _RFSeperator = StringUtils.StringToByteArray("</readerMessage>");
            // Due time and period are both 1000 ms; callbacks run on thread-pool threads, and a
            // new tick is not held back while an earlier one is still running.
            _MessageHandler = new System.Threading.Timer(timMessageHandler_Tick, null, 1000, 1000);
            XmlSystemData = new List<byte>();
            _UdpBindAddress = "";
        }

        public void Start()
        {
            // Clearing the bound client lets a restarted server accept a new first licensee.
            ClientName = "";
            ClientIP = "";
            _Server = new UdpServer();
            _Server.UdpPort = _UdpPort;
            // determine current machine IP
            if (_UdpBindAddress == "")
            {
                _Server.BindIP = NetworkInfo.GetNetworkInfo().Find(x => x.Active).IP;
            }
            else
            {
                _Server.BindIP = _UdpBindAddress;
            }
            // BindIP and UdpPort must be set before OpenPort, which is why the port is opened
            // last.
            _Server.OpenPort();
            Logg("_Server.OpenPort() :: " + _Server.BindIP);
        }

        public void Stop()
        {
            if (_Server != null)
            {
                _Server.ClosePort();
                // With _Server null, the timer callback skips all work until Start runs again.
                _Server = null;
            }
        }

        private void timMessageHandler_Tick(Object state)
        {
            if (_Server != null)
            {
                // Collect and build complete response only received
                while (_Server.Data.DataCount > 0)
                {
                    try
                    {
                        Byte b = 0;
                        // One byte per loop pass, and the whole buffer is decoded again after each
                        // byte, so the work grows with the message length.
                        _Server.Data.ReadByteBlocking(ref b);
                        XmlSystemData.Add(b);

                        string xml = StringUtils.ByteArrayToString(XmlSystemData.ToArray());
                        // check if XML String is complete
                        if (xml.EndsWith(StringUtils.ByteArrayToString(_Seperator)) 
                            || xml.EndsWith(StringUtils.ByteArrayToString(_RFSeperator)))
                        {
                            // drop anything received before the message start
                            int istart = xml.IndexOf(_StartSeperator,0);
                            Logg("ANDEBUG :: istart:" + istart.ToString());
                            // A result of 0 means the buffer already starts at the tag, and -1 (no
                            // start tag) keeps everything. For example, two stray bytes before the
                            // tag give istart 2, and two bytes are removed; the character index is
                            // used directly as a byte count.
                            if (istart > 0)
                            {
                                XmlSystemData.RemoveRange(0, istart);
                                xml = StringUtils.ByteArrayToString(XmlSystemData.ToArray());
                            }
                            
                            Logg("ANDEBUG :: s:" + xml);
                            // The buffer is cleared and the license reply sent only inside this
                            // block, so with no handler attached the bytes stay buffered.
                            if (OnReceivedInfo != null)
                            {
                                Byte[] data = new byte[XmlSystemData.Count];
                                // The copy is taken before Clear, so the handler receives its own
                                // array while the shared buffer is reused.
                                Buffer.BlockCopy(XmlSystemData.ToArray(), 0, data, 0, data.Length);
                                // reset buffer
                                XmlSystemData.Clear();

                                OnReceivedInfo.Invoke(data);
                                // Send licensing information
                                if (xml.Contains("<event>_License</event>"))
                                {
                                    // A failed license check still sends a reply, namely the empty
                                    // string returned by CreateLicenseCode.
                                    _Server.Send(StringUtils.StringToByteArray(CreateLicenseCode(xml)));
                                }
                                else
                                {
                                    Logg("timMessageHandler_Tick()-Client: " + _ClientIP + " - [" + _ClientName + "]: "+xml);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The loop goes on with the next byte and the buffer is kept, so a failing
                        // message is retried as more bytes arrive.
                        Logg("Exception - XmlSystemData: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the encrypted string "ID@IP" built from the printerMessage ID attribute and the
        /// sender address, or "" for a non-matching client or any error. The first request binds
        /// the pair, so a printer "P1" is accepted only from the IP it first used.
        /// </summary>
        private string CreateLicenseCode(string Data)
        {
            string strLicCode = "";
            string printer = "unknown";
            string strClient = "unknown";
            try
            {
                var doc = new XmlDocument();
                // With no resolver, external resources referenced by the message are not fetched
                // while parsing.
                doc.XmlResolver = null;
                doc.LoadXml(Data);
                // If the root is not printerMessage or ID is missing, SelectSingleNode returns
                // null and reading Value throws, which ends in the catch block below.
                printer = doc.SelectSingleNode("/printerMessage/@ID").Value;

                // The sender is read at reply time from _Server.Sender and cast to IPEndPoint.
                strClient = ((IPEndPoint)_Server.Sender).Address.ToString();

                if (_ClientName == "" && _ClientIP == "")
                {
                    _ClientName = printer;
                    Logg("_ClientName: " + _ClientName);
                    _ClientIP = strClient;
                    Logg("_ClientIP: " + _ClientIP);
                    DoLicenseRequestReceived("License drawn on port[:" + _UdpPort + "] by " + _ClientName + " on IP: " + _ClientIP + "!");
                }
                // Right after binding, this check passes for the same request, so the first client
                // is answered at once.
                if (_ClientName != "" && _ClientIP != ""
                   && _ClientName == printer && _ClientIP == strClient)
                {
                    string outString = _ClientName;
                    outString += "@";
                    outString += _ClientIP;
                    Logg("LICCODE0: " + outString);
                    // The bind IP is the second argument, so the client must know the server's
                    // address to use the code.
                    strLicCode = Encryption.EncryptString(outString, _Server.BindIP);
                }
                else
                {
                    strLicCode = "";
                    DoLicenseRequestReceived("License error - Unexpected client on port[:" + _UdpPort + "]: " + printer + " on IP: " + strClient + "!");
                }
            }
            catch 
            {
                strLicCode = "";
                DoLicenseRequestReceived("Exception - License error on port[:" + _UdpPort + "]: " + printer + " on IP: " + strClient + "!");
            }
            Logg("ANSWER: " + strLicCode);
            return strLicCode;
        }

        private void DoLicenseRequestReceived(string Message)
        {
            if (OnLicenseRequest != null)
            {
                // Prefixes the local time, for example "dd.MM.yyyy - HH:mm:ss :@: " followed by
                // the message.
                OnLicenseRequest.Invoke(DateTime.Now.ToString("dd.MM.yyyy") + " - " + DateTime.Now.ToString("HH:mm:ss") + " :@: " + Message);
            }
        }

        protected void Logg(String msg)
        {
            // ToString() gives the type name unless it is overridden, so each trace line names the
            // class it came from.
            Trace.WriteLine("sySan +++ " + ToString() + " :: " + DateTime.Now.ToLongTimeString() + " :: " + msg);
        }

    }
}
