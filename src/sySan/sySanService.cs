/*
 * Runs as a Windows service that receives XML status messages from printers and readers over UDP,
 * keeps a SystemInfo per device in _Infos, and serves that list to a web server and an optional
 * SNMP agent. OnStart resolves the configuration path, loads the configuration, starts a UDP
 * server for each licensed device, and then starts the web server thread and the SNMP agent. UDP
 * callbacks update _Infos through DecodeXml, while the web and SNMP handlers call CheckOffline and
 * copy _Infos into the list they are given. License request strings go into a bounded log, newest
 * first, that the web server reads. OnStop stops the UDP servers and aborts the web thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceProcess;
using System.Diagnostics;
using VELSATO.Application.AppIntf;
using System.Threading;
using VELSATO.Application;
using VELSATO.Application.Http;
using VELSATO.Application.Powersupply;
using VELSATO.Interface.XPort;
using System.Net;
using VELSATO.License;
using System.Xml;



namespace VELSATO.Application
{




    public partial class sySanService : ServiceBase
    {

        /// <summary>
        /// One UDP_Server per licensed device; the list is created in OnStart, filled by
        /// CreateDeviceSpecifics, and stopped and set to null in OnStop.
        /// </summary>
        private List<UDP_Server> _uSrv;
        /// <summary>
        /// Loaded or replaced by ReadConfiguration; every later startup step reads device, port and
        /// display settings from it.
        /// </summary>
        private sySanCfg _Cfg;
        private MyHttpServer _HttpServer;
        private Thread _WebThread;
        private SNMP_Agent _SNMP;

        private sySanDatabase _Db;

        /// <summary>
        /// Shared device status list: it is preloaded with non-RFxx devices from the configuration,
        /// extended on the first message from an unknown ID, and read by the web and SNMP handlers.
        /// </summary>
        private List<SystemInfo> _Infos;

        /// <summary>
        /// Upper bound on _LicenseLogg entries; Srv_OnLicenseRequest removes anything past this
        /// index.
        /// </summary>
        private const Int32 MAX_LIC_LOG_LENGTH = 100;
        /// <summary>
        /// License request texts, newest at index 0, with at most one entry per name tail; the list
        /// is created in OnStart.
        /// </summary>
        List<String> _LicenseLogg;

        /// <summary>
        /// Initialisiert eine neue Instanz der sySanService-Klasse.
        /// </summary>
        public sySanService()
        {
            InitializeComponent();            
            _uSrv = null;
            _Infos = new List<SystemInfo>();
            // Holds default settings until ReadConfiguration loads the real file in OnStart.
            _Cfg = new sySanCfg();
            _Db = new sySanDatabase();

            // ODBC data source settings that sySanDatabase uses for the card statistics read in
            // DecodeXml and _HttpServer_OnValidationAction.
            _Db.OdbcName = "sySan";
            _Db.OdbcPassword = "<ODBC_PASSWORD>";
            _Db.OdbcUser = "sySan";

        }


        /// <summary>
        /// When implemented in a derived class, executes when a Start command is sent to the service by the Service Control Manager (SCM) or when the operating system starts (for a service that starts automatically). Specifies actions to take when the service starts.
        /// </summary>
        /// <param name="args">Data passed by the start command.</param>
        protected override void OnStart(string[] args)
        {

            // Must run first, because when the SCM passes no start parameters the configuration
            // path has to come from the command line or a default path.
            args = DecodeAppArgs(args);

            // Both lists are created before CreateDeviceSpecifics, since starting UDP servers adds
            // to _uSrv and their license requests write to _LicenseLogg.
            _uSrv = new List<UDP_Server>();
            _LicenseLogg = new List<string>();

            ReadConfiguration(args);

            // Needs the loaded configuration, so it follows ReadConfiguration.
            CreateDeviceSpecifics();



            StartWebServer();

            // The SNMP agent is created only when the configuration enables it; its data requests
            // are answered by _SNMP_OnValidationAction.
            if (_Cfg.SNMPServer)
            {
                _SNMP = new SNMP_Agent();
                _SNMP.OnValidationAction += _SNMP_OnValidationAction;
            }
        }

        /// <summary>
        /// Answers an SNMP data request by first marking stale devices offline and then registering
        /// each SystemInfo's fields as endpoints keyed by device name, with index c running from 0
        /// in _Infos order, so three devices get 0, 1 and 2. Any exception is swallowed here.
        /// </summary>
        void _SNMP_OnValidationAction(List<SystemInfo> args)
        {

            try
            {
                CheckOffline();

                if (_Infos.Count > 0)
                {
                   int c = 0;
                    foreach (SystemInfo info in _Infos)
                    {
                        _SNMP.RegisterIntEndpoint(info.Name, c++, SnmpValidationDataType.svdtIndex);
                        _SNMP.RegisterEndpoint(info.Name, info.Name.ToString(), SnmpValidationDataType.svdtName);                        
                        _SNMP.RegisterEndpoint(info.Name, info.Online.ToString(), SnmpValidationDataType.svdtOnline);
                        _SNMP.RegisterEndpoint(info.Name, info.ErrorMessage.ToString(), SnmpValidationDataType.svdtErrorMessage);                        
                        _SNMP.RegisterEndpoint(info.Name, info.CanReset.ToString(), SnmpValidationDataType.svdtCanReset);                        
                        _SNMP.RegisterEndpoint(info.Name, info.LastContact.ToString(), SnmpValidationDataType.svdtLastContact);                        
                        _SNMP.RegisterEndpoint(info.Name, info.Location.ToString(), SnmpValidationDataType.svdtLocation);                        
                        _SNMP.RegisterEndpoint(info.Name, info.PrinterState.ToString(), SnmpValidationDataType.svdtPrinterState);                        
                        _SNMP.RegisterEndpoint(info.Name, info.Type.ToString(), SnmpValidationDataType.svdtType);                        
                        _SNMP.RegisterEndpoint(info.Name, info.ValidationState.ToString(), SnmpValidationDataType.svdtValidationState);

                    }
                }
                else
                    args = null;
                
            }
            catch { }
        }

        /// <summary>
        /// Erzeugt freie Ports für die registrierten Geräte
        /// </summary>
        private void CreateDeviceSpecifics()
        {
            // Starts UDP servers only for as many configured devices as the license allows. Device
            // i starts when i is below the number of license entries, or for any i in trial mode.
            // Example: five mapped devices and three license entries start devices 0 to 2 only,
            // while with isTrial all five start.
            if (_Cfg.DevMap != null && _Cfg.DevMap.Count > 0)
            {
                string[] lic;
                string ver = "";
                bool isTrial=false;
                License.License.CheckLicense(out lic, out isTrial, out ver);
                
                for (int i = 0; i < _Cfg.DevMap.Count; i++)
                {

                    // A license slot for index i or trial mode is enough; a null lic falls back to
                    // the trial flag alone.
                    if ((lic != null && i < lic.Length) | isTrial)
                    {
                        Logg("Start UDP: " + _Cfg.DevMap[i].UdpPort);

                        UDP_Server uSrv = new UDP_Server();
                        // The configured port is converted with Convert.ToInt32, so a non-numeric
                        // value throws out of OnStart.
                        uSrv.UdpPort = Convert.ToInt32(_Cfg.DevMap[i].UdpPort);
                        uSrv.UdpBindAddress = _Cfg.UdpBindAddress;
                        // Handlers are attached before Start so that messages and license requests
                        // arriving right after startup reach this service.
                        uSrv.OnReceivedInfo += _uSrv_OnReceivedInfo;
                        uSrv.OnLicenseRequest += Srv_OnLicenseRequest;

                        uSrv.Start();
                        _uSrv.Add(uSrv);
                        // RFxx readers are not preloaded into _Infos; DecodeXml adds them when
                        // their first readerMessage arrives.
                        if (_Cfg.DevMap[i].Type!=SystemInfo.SystemType.RFxx)
                        {
                            SystemInfo si = new SystemInfo(_Cfg.DevMap[i].Name, _Cfg.DevMap[i].Location, "t.b.d.", _Cfg.DevMap[i].Type);
                            // A device can be reset from the web interface only when its resetter
                            // mode is not None.
                            si.CanReset = _Cfg.DevMap[i].Resetter.Mode!=IP_Powersupply.ResetModes.None;
                            _Infos.Add(si);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// An dieser Stelle werden Lizenz-Anfragen entgegen genommen.
        /// </summary>
        /// <param name="info"></param>
        void Srv_OnLicenseRequest(string info)
        {
            // Keeps one entry per requester. The new text goes to index 0, then older entries that
            // contain the same tail starting at " :@: " are removed, and the list is cut to
            // MAX_LIC_LOG_LENGTH. Example: "A :@: dev1" followed by "B :@: dev1" leaves only the
            // second. Text without " :@: " makes Substring throw, and the catch then leaves the
            // new entry at index 0 with no deduplication or trimming.
            try
            {
                _LicenseLogg.Insert(0, info);

                string name = info.Substring(info.IndexOf(" :@: "));
                // Walks backwards so RemoveAt does not shift entries not yet visited, and stops
                // before index 0 so the new entry is kept.
                for (int i = _LicenseLogg.Count - 1; i > 0; i--)
                {
                    if(_LicenseLogg[i] != null && _LicenseLogg[i].Contains(name))
                        _LicenseLogg.RemoveAt(i);
                }

                // Removing index MAX_LIC_LOG_LENGTH repeatedly drops the oldest entries until 100
                // remain.
                while (_LicenseLogg.Count > MAX_LIC_LOG_LENGTH)
                {
                    _LicenseLogg.RemoveAt(MAX_LIC_LOG_LENGTH);
                }
            }
            catch { }

        }

        /// <summary>
        /// read xml-format configuration file
        /// </summary>
        /// <param name="args"></param>
        private void ReadConfiguration(string[] args)
        {

            // Only args[0] is used. An existing file is loaded into _Cfg, and a missing one is
            // replaced by a default configuration written to that path, so the next start finds
            // it. An empty argument array raises the SystemException and fails the start.
            if (args.Length > 0)
            {
                //cfg file exists
                if (System.IO.File.Exists(args[0]))
                {
                    Logg("Read Config!");
                    _Cfg.ReadFromFile(args[0]);
                    Logg("Read Config end!");
                }
                else
                {
                    Logg("Create Config!");
                    _Cfg = new sySanCfg();
                    _Cfg.WriteToFile(args[0]);
                }
            }
            else
                throw new SystemException(
                      "ANsySan Server: Configurationfile not found! " +
                    "\r\n 'sySanCfg.xml' must be passed as argument!");
        }

        /// <summary>
        /// Determines the start arguments; falls back to the command line or the default configuration file.
        /// </summary>
        private string[] DecodeAppArgs(string[] args)
        {

            Trace.WriteLine("$$$ ONSTART() $$$");
            Trace.WriteLine("args-len:" + args.Length);

            for (int i = 0; i < args.Length; i++)
            {
                Trace.WriteLine("Parameter args[" + i + "]: " + args[i]);
            }

            // When the SCM supplies no start parameters, the process command line is used without
            // its first element, the executable path. If nothing follows it, GlobalConfig.xml in
            // the Windows folder becomes the single argument. Example: "sySan.exe cfg.xml" yields
            // args = ["cfg.xml"].
            if (args == null || args.Length==0)
            {
                string[] a = Environment.GetCommandLineArgs();

                for (int i = 0; i < a.Length; i++)
                {
                    Trace.WriteLine("GetCommandLineArgs[" + i + "]: " + a[i]);
                }

                if (a.Length > 1)
                {
                    args = new string[a.Length-1];
                    for (int i = 0; i < a.Length-1; i++)
                    {
                        args[i] = a[i+1];
                    }
                }
                else
                {
                    args = new String[1];

                    args[0] = 
                        Environment.GetFolderPath(System.Environment.SpecialFolder.Windows)
                        + "\\GlobalConfig.xml";
                }
            }


            for (int i = 0; i < args.Length; i++)
            {
                Trace.WriteLine("args[" + i + "]: " + args[i]);
            }

            return args;
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM). Specifies actions to take when a service stops running.
        /// </summary>
        protected override void OnStop()
        {


            // Each UDP server is stopped, then the list is cleared and set to null so a repeated
            // OnStop skips this block.
            if (_uSrv != null)
            {
                foreach (UDP_Server uSrv in _uSrv)
                {
                    uSrv.Stop();
                }
                _uSrv.Clear();
                _uSrv = null;
            }

            if (_WebThread != null)
            {
                // Abort stops the thread that runs HttpServer.listen, whose loop polls for
                // connections while is_active holds.
                _WebThread.Abort();
                _WebThread = null;
            }
        }

        /// <summary>
        /// Starts the web interface in its own thread.
        /// </summary>
        private void StartWebServer()
        {
            // The license is checked again here only to learn whether this is a trial, and in that
            // case the returned version string goes to the web server.
            string[] lic;
            string ver="";
            bool isTrial=false;
            License.License.CheckLicense(out lic, out isTrial, out ver);
            Logg("Start Webserver on Port " + _Cfg.WebServerPort + "!");
            _HttpServer = new MyHttpServer(_Cfg.WebServerPort);
            _HttpServer.ShowCardStats = _Cfg.ShowCardStats;
            if (isTrial)
                _HttpServer.TrialVersion=ver;

            // The web server pulls its data through these events: each handler fills the list it
            // receives or acts on the device name it is given.
            _HttpServer.OnValidationAction += _HttpServer_OnValidationAction;
            _HttpServer.OnLicenseAction +=_HttpServer_OnLicenseAction;
            _HttpServer.OnResetDeviceAction += _HttpServer_OnResetDeviceAction;

            // listen blocks in its polling loop, so it runs on its own thread and OnStart can
            // return to the SCM.
            _WebThread = new System.Threading.Thread(new ThreadStart(_HttpServer.listen));
            _WebThread.Start();
            Logg("Webserver on Port " + _Cfg.WebServerPort + "started!");


        }

        /// <summary>
        /// Resets the device whose configured name matches arg, ignoring case, by switching off its
        /// power through the resetter kind in its configuration. Lindy strips get a re-power time
        /// of 6 configured on every port before all ports are switched off, and the two VELSATO
        /// kinds call SwitchOff(0) at the resetter's IP. Each kind has its own try, so a failure is
        /// only traced; unknown names and None mode do nothing.
        /// </summary>
        void _HttpServer_OnResetDeviceAction(string arg)
        {
            if (arg == null)
                return;
            try
            {
                ConnectionMap cm = 
                    _Cfg.DevMap.Find(x => x.Name.ToUpper() == arg.ToUpper());
                if (cm != null)
                {
                    Trace.Write("Device: " + cm.Name);
                    Trace.Write("dev.Resetter.Mode: " + cm.Resetter.Mode);

                    if (cm.Resetter.Mode == IP_Powersupply.ResetModes.LINDY_IPowerStrip4v2)
                    {
                        Trace.Write("dev.Resetter.Mode == Powersupply.IP_Powersupply.ResetModes.LINDY_IPowerStrip4v2");
                        try
                        {
                            Lindy_Powerstrip_4_v2 pw = new Lindy_Powerstrip_4_v2(cm.Resetter);

                            // All ports are configured in a first pass and switched off in a
                            // second, so no port is off before its re-power time is set.
                            for (int i = 0; i < pw.Ports.Length; i++)
                            {
                                Trace.Write("SNMP CMD Device " + cm.Name + " CONFIGURE");
                                pw.ConfigureRePowerTimeAfterSwitchOff(6,pw.Ports[i]);
                            }

                            for (int i = 0; i < pw.Ports.Length; i++)
                            {
                                Trace.Write("SNMP CMD Device " + cm.Name + " OFF");
                                pw.SwitchOff(pw.Ports[i]);
                            }
                        }
                        catch (Exception x)
                        {
                            Trace.Write("EXCEPTION - _HttpServer_OnResetDeviceAction: " + x.Message);
                        }
                    }
                    if (cm.Resetter.Mode == IP_Powersupply.ResetModes.LINDY_IPowerControl4_DINs)
                    {
                        Trace.Write("dev.Resetter.Mode == Powersupply.IP_Powersupply.ResetModes.LINDY_IPowerControl4_DINs");
                        try
                        {
                            Lindy_PowerControl4_DINs pw = new Lindy_PowerControl4_DINs(cm.Resetter);

                            for (int i = 0; i < pw.Ports.Length; i++)
                            {
                                Trace.Write("SNMP CMD Device " + cm.Name + " CONFIGURE");
                                pw.ConfigureRePowerTimeAfterSwitchOff(6, pw.Ports[i]);
                            }

                            for (int i = 0; i < pw.Ports.Length; i++)
                            {
                                Trace.Write("SNMP CMD Device " + cm.Name + " OFF");
                                pw.SwitchOff(pw.Ports[i]);
                            }
                        }
                        catch (Exception x)
                        {
                            Trace.Write("EXCEPTION - _HttpServer_OnResetDeviceAction: " + x.Message);
                        }

                    }

                    if (cm.Resetter.Mode == IP_Powersupply.ResetModes.VELSATO_IP_PowerSupply)
                    {
                        Trace.Write("dev.Resetter.Mode == Powersupply.IP_Powersupply.ResetModes.VELSATO_IP_PowerSupply");
                        try
                        {
                            XPortHandler pw = new XPortHandler();
                            // IPAddress.Parse throws a FormatException on a malformed address,
                            // which the catch below traces.
                            pw.SelectDevice(IPAddress.Parse(cm.Resetter.IP));
                            pw.SwitchOff(0);

                        }
                        catch (Exception x)
                        {
                            Trace.Write("EXCEPTION - _HttpServer_OnResetDeviceAction: " + x.Message);
                        }
                    }

                    if (cm.Resetter.Mode == IP_Powersupply.ResetModes.VELSATO_IP_PowerSupply_Printer)
                    {
                        Trace.Write("dev.Resetter.Mode == Powersupply.IP_Powersupply.ResetModes.VELSATO_IP_PowerSupply_Printer");
                        try
                        {
                            EPPowerReset epr = new EPPowerReset(cm.Resetter.IP);
                            epr.SwitchOff(0);

                        }
                        catch (Exception x)
                        {
                            Trace.Write("EXCEPTION - _HttpServer_OnResetDeviceAction: " + x.Message);
                        }
                    }

                }
            }
            catch { }
        }

        /// <summary>
        /// Copies the license log, newest first, into the list the web server passes in; the caller
        /// reads the results back from that same list.
        /// </summary>
        void _HttpServer_OnLicenseAction(List<string> args)
        {
            try 
            {
                if (_LicenseLogg != null)
                {
                    foreach (string lic in _LicenseLogg)
                    {
                        args.Add(lic);
                    }
                }
            }
            catch { }


        }
        /// <summary>
        /// MyHttpserver ask for SystemInfo-Entries.
        /// </summary>
        /// <param name="args"></param>
        void _HttpServer_OnValidationAction(List<SystemInfo> args)
        {
            // Refreshes Online flags, loads database statistics into each SystemInfo, and then
            // appends every entry to the caller's list, which is how the results return to the web
            // server.
            try
            {

                CheckOffline();
                if (_Infos.Count > 0)
                {

                    if (_Db != null)
                    {
                        for (int i = 0; i < _Infos.Count; i++)
                        {
                            // GetStatistics takes a ref parameter and a list element cannot be
                            // passed by ref, so the entry is first read into a local.
                            SystemInfo si = _Infos[i];
                            _Db.GetStatistics(ref si);
                        }

                    }

                    foreach (SystemInfo info in _Infos)
                    {
                        args.Add(info);
                    }
                }
                else
                    args = null;

            }
            catch { }

        }

        /// <summary>
        /// Received messages from the UDP servers.
        /// </summary>
        /// <param name="info"></param>
        void _uSrv_OnReceivedInfo(byte[] info)
        {
            // Each datagram is logged as UTF-8 text and decoded; malformed XML or any other
            // failure is caught and logged here rather than passed to the UDP server.
            try
            {
                Logg("Message arrived: " + System.Text.Encoding.UTF8.GetString(info));

                DecodeXml(info);
                Logg("Message decoded!");


            }
            catch (Exception x)
            {
                Logg("_uSrv_OnReceivedInfo Exception: " + x.Message);
            }
        }

        /// <summary>
        /// Dispatches on the root element. printerMessage and readerMessage update the SystemInfo
        /// named by the root's ID attribute, creating one of type Unknown or RFxx if the ID is new,
        /// and mark it online with the current time; any other root is only logged. Each optional
        /// child element is read in its own try, so one bad value leaves the rest applied.
        /// </summary>
        private void DecodeXml( byte[] receivedData )
        {
            SystemInfo info= null;
            string message = StringUtils.ByteArrayToString(receivedData);

            Logg(message);
            XmlDocument xd = new XmlDocument();
            // LoadXml throws on malformed text, and the exception goes back to
            // _uSrv_OnReceivedInfo, which logs it.
            xd.LoadXml(message);

            if (xd.DocumentElement.Name == "printerMessage")
            {

            try
            {

                    Logg("printerMessage received: " + message);

                    string Name = xd.SelectSingleNode("/printerMessage").Attributes["ID"].InnerText;

                    try
                    {
                        if (_Infos.Exists(x => x.Name == Name))
                        {
                            info = _Infos.Find(x => x.Name == Name);

                        }
                        else
                        {
                            info = new SystemInfo(Name, "", "", SystemInfo.SystemType.Unknown);
                            _Infos.Add(info);

                        }
                    }
                    catch (Exception x)
                    {

                        Logg("EX-GetDeviceObject: "+x.Message );
                    }

                    try
                    {
                        //LastContact
                        info.LastContact = DateTime.Now;
                    }
                    catch (Exception x)
                    {

                        Logg("EX-Lastcontact: "+x.Message);
                    }



                    try
                    {
                        //Check for Validationevent
                        if (!xd.SelectSingleNode("/printerMessage/event").InnerText.StartsWith("_"))
                        {
                            info.ValidationState = xd.SelectSingleNode("/printerMessage/event").InnerText;
                            info.ErrorMessage = "";
                        }
                    }
                    catch { }

                    try
                    { //is there an epson state
                        // EPS3_STATE is parsed as hexadecimal, so "1A" becomes 26; a value above
                        // FF overflows a byte, throws and is ignored.
                        if (xd.SelectSingleNode("/printerMessage/EPS3_STATE") != null)
                            info.PrinterState = Convert.ToByte(xd.SelectSingleNode("/printerMessage/EPS3_STATE").InnerText, 16);
                    }
                    catch { }

                    try
                    { //is there an epson connection state
                        if (xd.SelectSingleNode("/printerMessage/EPS3_CONN") != null)
                            info.Connection = xd.SelectSingleNode("/printerMessage/EPS3_CONN").InnerText;
                    }
                    catch { }

                    try
                    { //is there an printer firmware info
                        if (xd.SelectSingleNode("/printerMessage/EPS3_FW") != null)
                            info.Firmware = "EP" + xd.SelectSingleNode("/printerMessage/EPS3_FW").InnerText;
                    }
                    catch { }

                    try
                    {   //If the is an error state
                        // The error text is stamped with the local time, so "E1" becomes "E1 @ "
                        // followed by the current date and time, and it stays until a
                        // non-underscore event clears it.
                        if (xd.SelectSingleNode("/printerMessage/error") != null)
                            info.ErrorMessage = xd.SelectSingleNode("/printerMessage/error").InnerText + " @ " + DateTime.Now;
                    }
                    catch { }

                    try
                    {   //Anzahl der cleaninigsteps
                        if (xd.SelectSingleNode("/printerMessage/EPS3_CLEAN") != null)
                        {
                            info.CleaningCounter = Convert.ToInt32(xd.SelectSingleNode("/printerMessage/EPS3_CLEAN").InnerText);
                        }
                    }

                    catch { }

                    try
                    {
                        info.Online = true;
                    }
                    catch { }

                    // Card statistics are kept only when enabled: a CARDENTERED state, compared
                    // without case, is recorded in the database, and then the entry's statistics
                    // are reloaded.
                    if (_Cfg.ShowCardStats)
                    {

                        if (info.ValidationState.ToUpper() == "CARDENTERED")
                        {
                            if (_Db != null)
                            {
                                _Db.CardEnteredEvent( ref info);
                            }
                        }

                        if (_Db != null)
                        {
                                _Db.GetStatistics(ref info);
                        }
                    }


                }
                catch (Exception x)
                {
                    Logg("EX: " + x.Message);
                }
            }
            else if (xd.DocumentElement.Name == "readerMessage")
            {

                try
                {

                    Logg("readerMessage received: " + message);

                    // Reader IDs not seen before are added as RFxx entries, which is how readers
                    // get into _Infos, since CreateDeviceSpecifics skips them.
                    string Name = xd.SelectSingleNode("/readerMessage").Attributes["ID"].InnerText;

                    try
                    {
                        if (_Infos.Exists(x => x.Name == Name))
                        {
                            info = _Infos.Find(x => x.Name == Name);

                        }
                        else
                        {
                            info = new SystemInfo(Name, "", "", SystemInfo.SystemType.RFxx);
                            _Infos.Add(info);

                        }
                    }
                    catch (Exception x)
                    {

                        Logg("EX-GetDeviceObject: " + x.Message);
                    }

                    try
                    {
                        //LastContact
                        info.LastContact = DateTime.Now;
                    }
                    catch (Exception x)
                    {

                        Logg("EX-Lastcontact: " + x.Message);
                    }

                    try
                    { //is there an QUERY state
                        // The QUERY text becomes the reader's ValidationState; reader messages
                        // never change ErrorMessage.
                        if (xd.SelectSingleNode("/readerMessage/QUERY") != null)
                            info.ValidationState = xd.SelectSingleNode("/readerMessage/QUERY").InnerText;
                    }
                    catch { }

                    try
                    { //is there an WS-RESULT state
                        if (xd.SelectSingleNode("/readerMessage/WS-RESULT") != null)
                            info.WsResult = xd.SelectSingleNode("/readerMessage/WS-RESULT").InnerText;
                    }
                    catch { }

                    try
                    { //is there an Connection
                        if (xd.SelectSingleNode("/readerMessage/Connection") != null)
                            info.Connection = xd.SelectSingleNode("/readerMessage/Connection").InnerText;
                    }
                    catch { }

                    try
                    {
                        info.Online = true;
                    }
                    catch { }
 
                }
                catch (Exception x)
                {
                    Logg("EX RFxx: " + x.Message);
                }
                
            }
            else
            {
                Logg("unknownMessage received: " + message );
            }


       }

        /// <summary>
        /// Marks devices offline after 60 seconds without a message, and only DecodeXml sets Online
        /// back to true when the device sends again. Example: a last contact at 12:00:00 reads as
        /// offline from just after 12:01:00.
        /// </summary>
        private void CheckOffline()
        {
            if (_Infos != null && _Infos.Count > 0)
            {
                foreach (SystemInfo i in _Infos)
                {
                    if (i.LastContact.AddSeconds(60) < DateTime.Now)
                        i.Online = false;
                }


            }

            
        }

        /// <summary>
        /// Kapselt den Trace.Writeline Debug Mechanismus
        /// </summary>
        /// <param name="msg"></param>
        protected void Logg(String msg)
        {
            // Each trace line carries the service's ToString text and the local time before the
            // message.
            Trace.WriteLine(this.ToString() + " :: " + DateTime.Now.ToLongTimeString() + " :: " + msg);
        }
    }
}
