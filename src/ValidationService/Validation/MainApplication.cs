/*
 * Builds and runs a card validation service from an XML global configuration. The constructor
 * loads the configuration, either a collected overload file or a plain GlobalConfig.xml with
 * GlobalConfigEx*.xml overrides laid over it. It then picks message resources and culture, sets up
 * logging, and wires a printer dispatcher, a printer-specific state handler and a reader-specific
 * validator from the PrinterType and ChipReaderType strings. The Initialize steps share _conf,
 * _pd, _sh, _vrf and _ChipReaderData and must run in constructor order. Start begins the print job
 * and Stop tears down; fatal errors from the state handler can trigger a notification mail.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VELSATO.Network;
using VELSATO.Printer;
using VELSATO.Interface;
using VELSATO.RFID;
using System.Diagnostics;
using VELSATO.Files;
using VELSATO.Crypto;
using System.Net.Mail;
using VELSATO.Service;

namespace Validation
{
    /// <summary>
    /// Owns every service component for one terminal and holds no logic of its own beyond wiring.
    /// Nothing is ready until the constructor has finished, and the objects it creates are only
    /// usable between Start and Stop. After Stop most fields are null, so the instance cannot be
    /// restarted: a second Start throws inside its try block and silently does nothing.
    /// </summary>
    public class MainApplication
    {
        /// <summary>
        /// Dead-band in pixels for Form1_MouseMove: a move must go more than this far from the last
        /// recorded position on either axis before it counts. Jitter inside the band therefore does
        /// not keep the cursor visible.
        /// </summary>
        private const int MouseMoveTolerance= 10;
        /// <summary>
        /// Path/text pairs collected from every overload file by ScanXmlToText and applied later by
        /// OverloadByDeviceConfigurationFile. Entries keep the order of file enumeration and of the
        /// depth-first scan, and the list is never cleared. That is harmless only because the
        /// overlay runs once per instance.
        /// </summary>
        private List<VELSATO.StringEntry> xmlOverride = new List<VELSATO.StringEntry>();
        
        /// <summary>
        /// Chosen in the constructor from the configured Language and handed to both the state
        /// handler and the validator, so both resolve messages from the same resource set.
        /// </summary>
        private System.Resources.ResourceManager _ResMan;
        private string _Language;
        /// <summary>
        /// Last segment of the process working directory. It prefixes the log file name, and for an
        /// EasyPrinter whose PortName contains PATH it also serves as the TcpInterface Port value.
        /// </summary>
        private string _SubFolderName;

        #region Definitionen

        /// <summary>
        /// Printer dispatcher shared with the state handler (PrinterDisp) and with several reader
        /// setups through _pd.Printer. Its Type and ComPort are set inside InitializeStateHandler
        /// and the *_OpenPort helpers.
        /// </summary>
        private PrinterDispatcher _pd;
        /// <summary>
        /// Concrete subclass chosen by PrinterType in InitializeStateHandler.
        /// ConfigureUsedDatabaseColumns later casts it back to that subclass, so both methods must
        /// key on the same PrinterType value.
        /// </summary>
        private Basic_Validity_StateHandler _sh;
        /// <summary>
        /// Either CardValidation or CardValidationBrinetor, chosen by CustomerConfig.BrinetorMode
        /// in InitializeChipReader. It stays null when ChipReaderType matches no branch there.
        /// </summary>
        private BaseCardValidation _vrf;
        private VELSATO.Files.VELSATO_GlobalConfig _conf;        //Objekt mit der Konfiguration
        private VELSATO.Logger _log;
        /// <summary>
        /// Reader parameters built in InitializeChipReader and passed to _vrf.InitReader in Start.
        /// For MARS printers its PortName is filled only in Start, from the dispatcher's printer.
        /// </summary>
        private VELSATO.RFID.BasicChipReaderData _ChipReaderData;
        private SerialInterface _comPort;
        private TcpInterface _ipPort;
        private UsbInterface _usbPort;
        /// <summary>
        /// Path of the configuration actually in effect. For a collected overload file this is the
        /// restored GlobalConfig filename rather than the path passed in. It is also the directory
        /// searched for GlobalConfigEx*.xml and the value given to the state handler.
        /// </summary>
        private string _GlobalConfigPath;

        /// <summary>
        /// Last pointer position that moved outside the dead-band. Later moves are measured against
        /// it, not against the previous event.
        /// </summary>
        private int oldX;
        private int oldY;
        /// <summary>
        /// Deadline until which the cursor stays visible. It starts at construction time, so the
        /// first timer tick without mouse movement hides the cursor.
        /// </summary>
        private DateTime _MakeMouseCursorInvisibleTime = DateTime.Now;
        /// <summary>
        /// Last visibility actually applied through Cursor.Show or Cursor.Hide. The tick handler
        /// compares against it so each call is made only on a change.
        /// </summary>
        private bool _MousePointerVisible = true;
        #endregion


        /// <summary>
        /// Applies GlobalConfigEx*.xml files found beside the main configuration in two phases.
        /// First every file is flattened into path/text pairs; then _conf is serialized to XML,
        /// each pair's text is written into the first matching node, and _conf is reloaded from the
        /// edited XML. Only element text is carried over: attributes, CDATA and the structure of
        /// the overload files are ignored. Because _conf changes only at the final reload, any
        /// exception before it leaves the loaded configuration unchanged.
        /// </summary>
        private void OverloadByDeviceConfigurationFile(String PathToGlobalConfig)
        {
            // The outer catch swallows everything, including an unreadable directory or a
            // malformed overload file. One bad overload file therefore cancels the whole overlay,
            // even the entries scanned from files before it.
            try
            {
                // The overload files must sit in the same directory as the effective configuration
                // file, not in the working directory.
                String dir = System.IO.Path.GetDirectoryName(PathToGlobalConfig);
                // Only the top directory is searched. Enumeration order comes from the file system
                // and is not sorted here, yet it decides which file wins when two of them set the
                // same path.
                foreach (String overloadFile in System.IO.Directory.EnumerateFiles(dir, "GlobalConfigEx*.xml", System.IO.SearchOption.TopDirectoryOnly))
                {
                    // derzeit werden nur text-literale behandelt
                    String overloadXml = TextFile.ReadAllFromFile(overloadFile, System.Text.Encoding.UTF8);
                    System.Xml.XmlDocument overloadDoc = new System.Xml.XmlDocument();
                    // With no resolver, the parser does not fetch external DTDs or entities that
                    // an overload document references.
                    overloadDoc.XmlResolver = null;
                    // Assigning InnerXml parses the text. A parse error throws an XmlException
                    // that ends the whole method through the outer catch.
                    overloadDoc.InnerXml = overloadXml;

                    // Starting at the document element makes every collected path begin with the
                    // overload file's root name. The rewrite below depends on that prefix.
                    this.ScanXmlToText(overloadDoc.DocumentElement);
                }


                // now overwork the current configuration with the overload content
                System.Xml.XmlDocument origDoc = new System.Xml.XmlDocument();
                // The live configuration is round-tripped through its own XML form so the overload
                // paths can be resolved with XPath against it.
                origDoc.XmlResolver = null;
                // Any value not touched by an overload entry survives unchanged, because the
                // reload at the end reads back this same serialized text.
                origDoc.InnerXml = _conf.GetXmlString();
                foreach (VELSATO.StringEntry overloadedItem in this.xmlOverride)
                {
                    try
                    {
                        // Overload paths are built under the root name "VELSATO_GlobalConfigDev"
                        // and are rewritten to a descendant search ("//VELSATO_GlobalConfig/...")
                        // on the live configuration. If no node matches, SelectSingleNode returns
                        // null, the assignment throws, and the empty catch skips only that entry.
                        // Entries are applied in list order, so when two overload files set the
                        // same path, the file enumerated later wins.
                        origDoc.SelectSingleNode(
                            overloadedItem.Name.Replace("/VELSATO_GlobalConfigDev", "//VELSATO_GlobalConfig")
                            ).InnerText = overloadedItem.GetValueString();
                    }
                    catch
                    {
                    }
                }

                // Rebuilds _conf from the edited document, so every later Initialize step sees the
                // overloaded values. With no overload files the list is empty and the
                // configuration is simply re-read as it was.
                _conf.ReadFromXmlString(origDoc.InnerXml);

            }
            catch{}
        }

        /// <summary>
        /// Walks the tree depth-first and records one entry for each text child, paired with the
        /// path of its parent element. For example,
        /// &lt;R&gt;&lt;A&gt;1&lt;/A&gt;&lt;B&gt;&lt;C&gt;2&lt;/C&gt;&lt;/B&gt;&lt;/R&gt; yields
        /// ("/R/A","1") and then ("/R/B/C","2"). CDATA sections are neither Text nodes nor have
        /// children, so their content is skipped. An element with mixed content produces several
        /// entries with the same path.
        /// </summary>
        private void ScanXmlToText(System.Xml.XmlNode parent)
        {
            foreach (System.Xml.XmlNode child in parent.ChildNodes)
            {
                if (child.NodeType == System.Xml.XmlNodeType.Text)
                {
                    string szName = child.ParentNode.Name;

                    // The path belongs to the parent element, so applying the entry later replaces
                    // that element's whole InnerText.
                    xmlOverride.Add(new VELSATO.StringEntry(GetXPathToNode(child.ParentNode), child.InnerText));
                }
                else
                {
                    // Recursion covers elements and every other non-text node. Nodes without
                    // children, such as comments, simply contribute nothing.
                    this.ScanXmlToText(child);
                }
            }

        }

        /// <summary>
        /// Builds an element-name path with no position predicates. For example,
        /// &lt;VELSATO_GlobalConfigDev&gt;&lt;A&gt;&lt;B&gt;x&lt;/B&gt;&lt;/A&gt;&lt;/VELSATO_GlobalConfigDev&gt;
        /// gives "/VELSATO_GlobalConfigDev/A/B" for B. Because there are no positions, repeated
        /// sibling elements all map to the same path, and applying that path always hits the first
        /// match.
        /// </summary>
        private String GetXPathToNode(System.Xml.XmlNode node)
        {
            if (node.NodeType == System.Xml.XmlNodeType.Attribute)
            {
                // attributes have an OwnerElement, not a ParentNode; also they have
                // to be matched by name, not found by position
                return String.Format(
                    "{0}/@{1}",
                    GetXPathToNode(((System.Xml.XmlAttribute)node).OwnerElement),
                    node.Name
                    );
            }
            // The XmlDocument node returns an empty string here, so every element path starts with
            // a single slash, as in "/R/A".
            if (node.ParentNode == null)
            {
                // the only node with no parent is the root node, which has no path
                return "";
            }

            //the path to a node is the path to its parent, plus "/nodename"
            return String.Format(
                "{0}/{1}",
                GetXPathToNode(node.ParentNode),
                node.Name
                );
        }
        


        /// <summary>
        /// Subscribed to the state handler's MessageFatalErrorEvent in InitializeStateHandler. The
        /// source name is compared after ToUpper, so "printer" and "PRINTER" behave alike. PRINTER,
        /// CHIPREADER and DATABASE each send one mail carrying the uppercased name; FEEDER, NONE
        /// and any unknown value send nothing. A null argument throws on the first ToUpper, inside
        /// the event raiser's call.
        /// </summary>
        public void _sh_MessageFatalErrorEvent(object sender, string e)
        {
            if (e.ToUpper() == "PRINTER")
            {
                SendNotficationEMail(e.ToUpper());
            }
            else if (e.ToUpper() == "CHIPREADER")
            {
                SendNotficationEMail(e.ToUpper());
            }
            else if (e.ToUpper() == "DATABASE")
            {
                SendNotficationEMail(e.ToUpper());
            }
            else if (e.ToUpper() == "FEEDER")
            {
            }
            else if (e.ToUpper() == "NONE")
            {
            }
        }

        /// <summary>
        /// Builds and sends a plain-text notification synchronously, blocking the thread that
        /// raised the fatal-error event until the SMTP exchange ends. The body holds the error
        /// source, machine name, command line, one block per network interface and the configured
        /// log tail. Every failure inside, such as a bad address, a failed decrypt fallback or an
        /// SMTP error, is caught and written to the log instead of propagating.
        /// </summary>
        private void SendNotficationEMail(string errorSource)
        {
            // ErrorMailReceiver does double duty: it gates whether any mail is sent, and its
            // entries become Bcc recipients. With an empty list nothing is sent, even though
            // SmtpClient.To is configured.
            if (_conf.ValidationAppConfig.ValidationAdminConfig.ErrorMailReceiver.Count > 0)
            {
                try
                {
                    MailMessage msg = new MailMessage();
                    // Subject is terminal name, colon and source, e.g. TerminalName "T1" with
                    // source PRINTER gives "T1: PRINTER".
                    msg.Subject = _conf.ValidationAppConfig.ValidationAdminConfig.TerminalName + ": " + errorSource;
                    string strBody = "Fehlermeldung!" + Environment.NewLine;

                    strBody += Environment.NewLine;
                    strBody += Environment.NewLine;
                    strBody += "***************************************************" + Environment.NewLine;
                    // errorSource already arrives uppercased from the event handler; the second
                    // ToUpper changes nothing for those callers.
                    strBody += "FEHLERQUELLE: " + errorSource.ToUpper() + Environment.NewLine;
                    strBody += "***************************************************" + Environment.NewLine;

                    strBody += Environment.NewLine;
                    strBody += Environment.NewLine;
                    strBody += "SystemName: " + Environment.MachineName + Environment.NewLine;
                    strBody += "CommandLine: " + Environment.CommandLine + Environment.NewLine;
                    strBody += Environment.NewLine;
                    strBody += Environment.NewLine;
                    strBody += "Netzwerkinfos:" + Environment.NewLine;
                    // Each interface adds five labelled lines and a blank line, so the body grows
                    // with the number of adapters the helper returns.
                    NetworkInfo.GetNetworkInfo().ForEach(x =>
                    {
                        strBody += "Name: " + x.Name + Environment.NewLine;
                        strBody += "IP: " + x.IP + Environment.NewLine;
                        strBody += "MAC: " + x.MAC + Environment.NewLine;
                        strBody += "Subnet: " + x.Subnet + Environment.NewLine;
                        strBody += "Gateway: " + x.Gateway + Environment.NewLine;
                        strBody += Environment.NewLine;
                    });

                    // The log tail is attached only when a log file name is configured; an empty
                    // name skips the whole section.
                    if (_conf.ValidationAppConfig.LogfileName != "")
                    {
                        List<string> LogFile = new List<string>();

                        // Fills the list passed by ref with up to 100 lines from the configured
                        // log file. The lines are then added in the order the list holds them,
                        // each prefixed with ">>>>> ".
                        TextFile.ReadFromFileByLineDownsideUp(ref LogFile, _conf.ValidationAppConfig.LogfileName, 100);

                        strBody += Environment.NewLine;
                        strBody += Environment.NewLine;
                        strBody += "Logfile: " + Environment.NewLine;
                        LogFile.ForEach(x =>
                        {
                            strBody += ">>>>> " + x + Environment.NewLine;
                        });
                        strBody += Environment.NewLine;
                        strBody += Environment.NewLine;

                        LogFile = null;
                    }

                    msg.Body = strBody;

                    // MailAddress parses the sender here. An invalid From value throws a
                    // FormatException, which reaches the catch below, so no mail is sent and the
                    // error is logged.
                    msg.From = new MailAddress(_conf.ValidationAppConfig.ValidationAdminConfig.SmtpClient.From);
                    // MailAddressCollection.Add accepts a comma-separated list, so To may name
                    // several addresses in one configuration value.
                    msg.To.Add(_conf.ValidationAppConfig.ValidationAdminConfig.SmtpClient.To);
                    foreach (string AdditionalReceiver in _conf.ValidationAppConfig.ValidationAdminConfig.ErrorMailReceiver)
                    {
                        msg.Bcc.Add(AdditionalReceiver);
                    }

                    // All transport settings come from the configuration. The host is not
                    // validated, and an unreachable host only surfaces as an exception from Send.
                    SmtpClient client = new SmtpClient();
                    client.Port = _conf.ValidationAppConfig.ValidationAdminConfig.SmtpClient.Port;
                    client.EnableSsl = _conf.ValidationAppConfig.ValidationAdminConfig.SmtpClient.EnableSsl;
                    client.DeliveryMethod = _conf.ValidationAppConfig.ValidationAdminConfig.SmtpClient.DeliveryMethod;
                    client.UseDefaultCredentials = _conf.ValidationAppConfig.ValidationAdminConfig.SmtpClient.UseDefaultCredentials;
                    client.Host = _conf.ValidationAppConfig.ValidationAdminConfig.SmtpClient.Host;

                    string passwd = _conf.ValidationAppConfig.ValidationAdminConfig.SmtpClient.Pwd;
                    // If decryption throws, the stored Pwd value is used unchanged, so either an
                    // encrypted or a plain-text password in the configuration reaches the
                    // credential below.
                    try
                    {
                        passwd = Encryption.DecryptString(passwd, "MAIL_PASSWORD_KEY_PLACEHOLDER");
                    }
                    catch
                    {
                    }

                    client.Credentials = new System.Net.NetworkCredential(_conf.ValidationAppConfig.ValidationAdminConfig.SmtpClient.User, passwd);

                    // Send is the synchronous SmtpClient call; it returns only after the server
                    // accepts the message or an exception is thrown.
                    client.Send(msg);
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, without stack or inner exception. It
                    // uses _log, which is null after Stop.
                    _log.LogToFile_Date("Exception at Mail send: " + ex.Message);
                }
            }
        }
        

        /// <summary>
        /// An empty path makes BuildConfiguration fall back to GlobalConfig.xml in the Windows
        /// folder.
        /// </summary>
        public MainApplication() : this("")
        {
        }
        /// <summary>
        /// The order of the steps below is required. _conf must exist before anything else, _log
        /// before the state handler opens ports and logs, _pd before the state handler sets its
        /// type, the state handler before the chip reader reads _pd.Printer, and _vrf before
        /// validation, ODBC and column setup use it.
        /// </summary>
        public MainApplication(string PathToGlobalConfig)
        {
            #region Konfiguration
            // Runs before the logger exists, which is why configuration loading reports only
            // through Trace.
            BuildConfiguration(PathToGlobalConfig);
            
            #region Sprachdateien

            string Lang = _conf.ValidationAppConfig.Language;

            // Matching is exact and case-sensitive: only "English" selects en-GB resources. Every
            // other value, including "english" or an empty string, falls to German.
            switch (Lang)
            {
                case "English":
                    _Language = "en-GB";
                    // ResourceManager loads nothing at construction. A wrong base name surfaces
                    // later as a MissingManifestResourceException on the first string lookup.
                    _ResMan = new System.Resources.ResourceManager("ValidationService.Messages_en-GB", GetType().Assembly);
                    break;
                default:
                    _Language = "de-DE";
                    _ResMan = new System.Resources.ResourceManager("ValidationService.Messages_de-DE", GetType().Assembly);
                    break;
            }
            // Only the constructing thread gets this culture. Timer, event and worker threads keep
            // their own culture unless set elsewhere, which also affects the ToUpper calls in the
            // error handler when they run there.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(_Language);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(_Language);
            #endregion

            #region Subordner
            string Line= System.Environment.CurrentDirectory;
            // Takes the text after the last backslash, e.g. "C:\Services\Terminal7" gives
            // "Terminal7". The value depends on the working directory at construction time, not on
            // the executable's location.
            string [] split =Line.Split('\\');
            _SubFolderName = split[split.Length-1];
            #endregion

            // Created only after configuration and language setup, so any failure in those earlier
            // steps cannot be written to the log file.
            _log = new VELSATO.Logger();


            // The file is appended to across restarts and reopened for each write rather than held
            // open.
            _log.AppendToLogFile = true;

            _log.KeepLogFileOpen = false;

            // The log name gets a subfolder prefix only when PrinterType is EasyPrinter, its
            // PortName contains PATH and a name is configured; every other case uses the
            // configured name as is. For example, "C:\Logs\val.log" with subfolder "Terminal7"
            // splits into "C:", "Logs", "val.log". The loop rebuilds "C:\Logs\", giving
            // "C:\Logs\Terminal7_val.log".
            if (_conf.ValidationAppConfig.PrinterType == "EasyPrinter")
            {
                if (_conf.EasyConfig.PortName.ToString().Contains("PATH"))
                {
                    if (_conf.ValidationAppConfig.LogfileName.Length > 0)
                    {
                        String ConfiguredLogfile = _conf.ValidationAppConfig.LogfileName;
                        String[] szConfiguredLogfile = ConfiguredLogfile.Split('\\');

                        string LogFileName = "";
                        // Every segment but the last is re-joined with a trailing backslash. A
                        // name without any backslash yields no directory part, so "val.log"
                        // becomes "Terminal7_val.log".
                        for (int i = 0; i < szConfiguredLogfile.Length -1 ; i++)                        
                        {
                            LogFileName += szConfiguredLogfile[i] +"\\";
                        }

                        LogFileName += _SubFolderName + "_" + szConfiguredLogfile[szConfiguredLogfile.Length - 1];
                        _log.FileName = LogFileName;
                    }
                    else
                    {
                        _log.FileName = _conf.ValidationAppConfig.LogfileName;
                    }
                }
                else
                {
                    _log.FileName = _conf.ValidationAppConfig.LogfileName;
                }
            }
            else
            {
                _log.FileName = _conf.ValidationAppConfig.LogfileName;
            }


            // ProductVersion comes from the entry assembly's version information, so the logged
            // version follows the hosting executable.
            _log.LogToFile_Date("VELSATO Validation v" + System.Windows.Forms.Application.ProductVersion + " started!");
            _log.LogToFile_Date("PathToGlobalConfig: " + PathToGlobalConfig);
            // The dispatcher must exist before InitializeStateHandler, which sets its Type and
            // ComPort while opening the printer port.
            _pd = new PrinterDispatcher();
            InitializeStateHandler();
            // Must follow InitializeStateHandler, because several reader types take _pd.Printer as
            // their interface.
            InitializeChipReader();
            InitializeValidation();
            // InitializeValidation and InitializeOdbc only write settings onto _vrf.
            // ConfigureUsedDatabaseColumns then adds result columns and casts _sh, so it relies on
            // both objects already existing.
            InitializeOdbc();
            ConfigureUsedDatabaseColumns();

            // Links the validator into the state handler; before this the handler has no validator
            // to call.
            _sh.ValidationOperator = _vrf;
            _vrf.PathToGlobalConfig = PathToGlobalConfig;
            #endregion
        }

        /// <summary>
        /// Loads _conf along one of two paths. A non-empty path recognized as an overload config
        /// file is replaced by the collected XML, and the overlay step below is skipped. Otherwise
        /// the given file, or GlobalConfig.xml in the Windows folder when none is given, is read
        /// and then overlaid with any GlobalConfigEx*.xml files beside it. _GlobalConfigPath ends
        /// up holding the file the configuration belongs to in either case.
        /// </summary>
        private void BuildConfiguration(string PathToGlobalConfig)
        {
            this._conf = new VELSATO.Files.VELSATO_GlobalConfig();
            // neu: behandeln von overload-files, die einfach durch Kopieren einer GlobalConfig.xml enstehen sollen
            if (!string.Empty.Equals(PathToGlobalConfig)
                && VELSATO.Service.ServiceInstanceHandler.IsOverloadConfigFile(PathToGlobalConfig))
            {
                System.Diagnostics.Trace.WriteLine("Das angegebene File ist ein OverloadConfigfile (PathToGlobalConfig): " + PathToGlobalConfig);
                // The instance name is only traced. The configuration content comes from the next
                // call, and the effective path from the restored filename.
                string serviceName = VELSATO.Service.ServiceInstanceHandler.GetInstanceNameFromCollectedConfig(PathToGlobalConfig);
                System.Diagnostics.Trace.WriteLine("ServiceName: " + serviceName);

                string confXml = VELSATO.Service.ServiceInstanceHandler.GetCollectedConfig(PathToGlobalConfig);
                // set global config path to the restored filename
                this._GlobalConfigPath = VELSATO.Service.ServiceInstanceHandler.GlobalConfigFilenameFromOverloadFile(PathToGlobalConfig);
                System.Diagnostics.Trace.WriteLine("_GlobalConfigPath: " + _GlobalConfigPath);

                // This branch loads the collected XML directly and never calls
                // OverloadByDeviceConfigurationFile, so GlobalConfigEx files are not applied to
                // it.
                _conf.ReadFromXmlString(confXml);
            }
            else
            { // original behavior
                System.Diagnostics.Trace.WriteLine("Kein File angegeben oder es war ein NORMALES GlobalConfig.xml File (Standardvariante)!!!");
                if (PathToGlobalConfig == null || PathToGlobalConfig == "")
                {
                    string fileName = "";

                    // With the Windows folder at C:\Windows this resolves to
                    // "C:\Windows\GlobalConfig.xml".
                    fileName = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\GlobalConfig.xml";

                    if (!System.IO.File.Exists(fileName))
                    {
                        // A missing file is first created from the defaults of the freshly
                        // constructed configuration object, so the following read always finds a
                        // file.
                        _conf.WriteToFile(fileName);
                    }

                    _conf.ReadFromFile(fileName);

                    // When reading converted an older file layout, the converted form is written
                    // back so the next start reads it directly. This happens only for the default
                    // path, not for an explicit one.
                    if (_conf.FileConverted == true)
                    {
                        _conf.WriteToFile(fileName);
                    }

                    _GlobalConfigPath = fileName;
                }
                else
                {
                    // An explicit path is read as given, with no create-on-missing step.
                    _conf.ReadFromFile(PathToGlobalConfig);
                    _GlobalConfigPath = PathToGlobalConfig;
                }
                // now the overloading based on config in device config is to be done:
                System.Diagnostics.Trace.WriteLine("PathToGlobalConfig: " + PathToGlobalConfig);

                // Uses _GlobalConfigPath, so the overload search looks beside the file actually
                // read, including the Windows-folder default.
                OverloadByDeviceConfigurationFile(_GlobalConfigPath);

            }
        }

        /// <summary>
        /// Creates the serial interface with base settings. Every caller in this class then
        /// replaces Port, baud rate, Timeout, MinDataToRead and Asyncron, so only data bits, parity
        /// and stop bits keep the values set here.
        /// </summary>
        private void CreateComPort()
        {
            _comPort = new SerialInterface();
            _comPort.Asyncron = true;
            _comPort.ComBaudRate = 9600;
            _comPort.ComDataBits = 8;
            _comPort.MinDataToRead = 0;
            _comPort.ComParity = System.IO.Ports.Parity.None;
            _comPort.Port = "COM1";
            _comPort.ComStopBits = System.IO.Ports.StopBits.One;
            _comPort.Timeout = 1000;
        }

        /// <summary>
        /// Registers the database result columns the printed layout needs and copies extra text and
        /// image fragments onto the state handler. Each printer type registers its ValidityText
        /// name plus the name of every additional text flagged SourceDB. Every additional text
        /// fragment is still handed to the handler whether or not it comes from the database. The
        /// casts require that InitializeStateHandler created the handler subclass for the same
        /// PrinterType string.
        /// </summary>
        private void ConfigureUsedDatabaseColumns()
        {
            if (_conf.ValidationAppConfig.PrinterType == "MARS")
            {
                _vrf.OdbcConnection.AddResult(_conf.MarsConfig.ValidityText.Name);

                foreach (MarsTextFragment tmpTextEntry in _conf.MarsConfig.AdditionalText)
                {
                    if (tmpTextEntry.SourceDB == true)
                    {
                        _vrf.OdbcConnection.AddResult(tmpTextEntry.Name);
                    }

                    ((Mars_Validity_StateHandler)_sh).PrinterMars.AdditionalText.Add(tmpTextEntry);
                }
            }
            else if (_conf.ValidationAppConfig.PrinterType == "SMART")
            {
                _vrf.OdbcConnection.AddResult(_conf.SmartConfig.ValidityText.Name);
                foreach (SmartTextFragment tmpTextEntry in _conf.SmartConfig.AdditionalText)
                {
                    if (tmpTextEntry.SourceDB == true)
                    {
                        _vrf.OdbcConnection.AddResult(tmpTextEntry.Name);
                    }

                    ((Smart_Validity_StateHandler)_sh).PrinterSmart.AdditionalText.Add(tmpTextEntry);
                }

                foreach (SmartPrinterImageFragmet tmpImageEntry in _conf.SmartConfig.ImagesToPrint)
                {
                    ((Smart_Validity_StateHandler)_sh).PrinterSmart.ImagesToPrint.Add(tmpImageEntry);
                }
            }
            else if (_conf.ValidationAppConfig.PrinterType == "EasyPrinter")
            {
                _vrf.OdbcConnection.AddResult(_conf.EasyConfig.ValidityText.Name);

                // An empty PrintCondition means nothing extra is registered. Otherwise the helper
                // returns the name part for the separators "=" and "%%ELSE%%", and that name alone
                // is added to ChipDataList with an empty value and the flag true.
                if (_conf.EasyConfig.ValidityText.PrintCondition != "")
                {
                    string PrintCond = _conf.EasyConfig.ValidityText.PrintCondition;
                    string tmpNameFromPrintCond = string.Empty;

                    tmpNameFromPrintCond = VELSATO.StringUtils.GetNameFromNameValuePair(PrintCond, new string[] { "=", "%%ELSE%%" });

                    // The helper may return an empty name, for example when it finds no usable
                    // name; such conditions add nothing to ChipDataList.
                    if (tmpNameFromPrintCond != string.Empty)
                    {
                        _vrf.ChipDataList.Add(tmpNameFromPrintCond, string.Empty, true);
                    }
                }

                // Each additional text goes through the same steps as ValidityText above: database
                // column if SourceDB, chip data name if it has a print condition, and then the
                // handler's list.
                foreach (EasyPrinterTextFragment tmpTextEntry in _conf.EasyConfig.AdditionalText)
                {
                    if (tmpTextEntry.SourceDB == true)
                    {
                        _vrf.OdbcConnection.AddResult(tmpTextEntry.Name);
                    }

                    if (tmpTextEntry.PrintCondition != "")//B210304_2
                    {
                        string PrintCond = tmpTextEntry.PrintCondition;
                        string tmpNameFromPrintCond = string.Empty;

                        tmpNameFromPrintCond = VELSATO.StringUtils.GetNameFromNameValuePair(PrintCond, new string[] { "=", "%%ELSE%%" });

                        if (tmpNameFromPrintCond != string.Empty)
                        {
                            _vrf.ChipDataList.Add(tmpNameFromPrintCond, string.Empty, true);
                        }
                    }

                    ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.AdditionalText.Add(tmpTextEntry);
                }

                // Image fragments are copied without any database registration; only texts can
                // draw on ODBC columns.
                foreach (EasyPrinterImageFragmet tmpImageEntry in _conf.EasyConfig.ImagesToPrint)
                {
                    ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ImagesToPrint.Add(tmpImageEntry);
                }
            }
            else if (_conf.ValidationAppConfig.PrinterType == "CXone")
            {
                _vrf.OdbcConnection.AddResult(_conf.CXoneConfig.ValidityText.Name);
                foreach (CXoneTextFragment tmpTextEntry in _conf.CXoneConfig.AdditionalText)
                {
                    if (tmpTextEntry.SourceDB == true)
                    {
                        _vrf.OdbcConnection.AddResult(tmpTextEntry.Name);
                    }

                    ((CXone_Validity_StateHandler)_sh).PrinterSettings.AdditionalText.Add(tmpTextEntry);
                }
            }

        }

        /// <summary>
        /// Copies the ODBC settings onto the validator's connection. It requires _vrf to exist, so
        /// an unmatched ChipReaderType makes this step throw out of the constructor.
        /// </summary>
        private void InitializeOdbc()
        {
            _vrf.OdbcConnection.OdbcSettings.UseOdbc = _conf.OdbcConfig.UseOdbc;
            _vrf.OdbcConnection.OdbcSettings.ODBC_ConnectionName = _conf.OdbcConfig.ODBC_ConnectionName;
            _vrf.OdbcConnection.OdbcSettings.ODBC_Command = _conf.OdbcConfig.ODBC_Command;
            _vrf.OdbcConnection.OdbcSettings.CardStateColumnName = _conf.OdbcConfig.CardStateColumnName;
            _vrf.OdbcConnection.OdbcSettings.MensaColumnName = _conf.OdbcConfig.MensaColumnName;
            _vrf.OdbcConnection.OdbcSettings.SetDbData = _conf.OdbcConfig.SetDbData;
        }

        /// <summary>
        /// Pushes web service, data-link, customer and Mifare settings plus the shared logger and
        /// resources into the validator. The WebServiceType is written both to Trace and to the log
        /// file, which helps tell the two outputs apart when diagnosing startup.
        /// </summary>
        private void InitializeValidation()
        {
            _vrf.Log = _log;

            _vrf.WebUser = _conf.WebServiceConfig.WebUser;
            _vrf.WebPwd = _conf.WebServiceConfig.WebPwd;
            _vrf.WebUrl = _conf.WebServiceConfig.WebUrl;
            _vrf.WebMensa = _conf.WebServiceConfig.UseMensa;
            _vrf.WebHybridData = _conf.WebServiceConfig.UseHybridData;
            _vrf.WebServiceType = _conf.WebServiceConfig.WebServiceType;
            Trace.WriteLine("WEBSERVICETYPE: " + _vrf.WebServiceType.ToString());
            _log.LogToFile_Date("WEBSERVICETYPE: " + _vrf.WebServiceType.ToString());
            _vrf.RequestType = _conf.ValidationAppConfig.ValidationDataLink.DatabaseField;
            _vrf.ValidationDataField = _conf.ValidationAppConfig.ValidationDataLink.CardMemory;
            _vrf.TestDatabaseKey = _conf.ValidationAppConfig.TestId;
            _vrf.TestDate = _conf.ValidationAppConfig.TestDatum;
            _vrf.TextInvalid = _conf.CustomerConfig.TextInvalid;
            _vrf.TextCardDefekt = _conf.CustomerConfig.ChipDefekt;
            _vrf.UseShortExpireDate = _conf.CustomerConfig.UseShortDate;
            _vrf.UseReverseUID = _conf.CustomerConfig.ReverseUID;
            _vrf.CardType = _conf.CustomerConfig.CardType;
            _vrf.UniCode = _conf.CustomerConfig.UniCode;
            _vrf.UnlimitedCard.ConvertedCardText = _conf.CustomerConfig.UnlimitedCard.ConvertedCardText;
            _vrf.UnlimitedCard.DatabaseValidityText = _conf.CustomerConfig.UnlimitedCard.DatabaseValidityText;
            _vrf.ExpireDateToChip = _conf.MifareConfig.WriteExpireDateToChip;
            _vrf.DbErrorTestKey = _conf.ValidationAppConfig.ValidationAdminConfig.DbTestID;
            _vrf.ResMan = _ResMan;

        }
        /// <summary>
        /// Picks the validator class and the reader parameter object from ChipReaderType. The value
        /// is compared with enum member names by exact, case-sensitive equality, so "LEGIC" and
        /// "Legic" reach different branches. In every branch BrinetorMode alone chooses
        /// CardValidationBrinetor over CardValidation. Reader types that talk through the printer
        /// receive _pd.Printer as PrinterInterface. An unmatched type leaves _vrf and
        /// _ChipReaderData null and skips the final CardNrIdLen step.
        /// </summary>
        private void InitializeChipReader()
        {
            if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.MARS))
            {
                //Init Chipreader with COM-Port
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    // The validator class depends only on BrinetorMode. The cast at the end of this
                    // method relies on that same flag to pick the matching class.
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.MARS);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.MARS);
                }

                // The MARS reader gets its port name only in Start, from the printer's ComString,
                // so nothing port-related is set here.
                _ChipReaderData = new MifareMarsChipReaderData();

                // In Brinetor mode, key A1 is loaded into the reader's A4 slot. Otherwise A4 is
                // used.
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    ((MifareMarsChipReaderData)_ChipReaderData).MifareKeyA4 = _conf.MifareConfig.MifareKeyA1;
                }
                else
                {
                    ((MifareMarsChipReaderData)_ChipReaderData).MifareKeyA4 = _conf.MifareConfig.MifareKeyA4;
                }
                ((MifareMarsChipReaderData)_ChipReaderData).MifareKeyB1 = _conf.MifareConfig.MifareKeyB1;
                ((MifareMarsChipReaderData)_ChipReaderData).DataSector = (int)_conf.MifareConfig.ValidDataInSector;
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.SMART))
            {
                //Init Chipreader with COM-Port
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.SMART);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.SMART);
                }

                // Registers three keys as key type, slot number and key value: A slot 1, A slot 4
                // and B slot 1. ReaderName becomes the port name.
                _ChipReaderData = new MifareChipReaderData();

                ((MifareChipReaderData)_ChipReaderData).AddKey('A', 0x01, _conf.MifareConfig.MifareKeyA1);
                ((MifareChipReaderData)_ChipReaderData).AddKey('A', 0x04, _conf.MifareConfig.MifareKeyA4);
                ((MifareChipReaderData)_ChipReaderData).AddKey('B', 0x01, _conf.MifareConfig.MifareKeyB1);
                ((MifareChipReaderData)_ChipReaderData).PortName = _conf.MifareConfig.ReaderName;
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.MifareSmartHybrid))
            {
                //Init Chipreader with COM-Port
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.MifareSmartHybrid);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.MifareSmartHybrid);
                }

                // Same key setup as SMART, plus the contact-chip reader name placed in HybridData
                // so the hybrid reader can reach the second reader.
                _ChipReaderData = new MifareChipReaderData();

                ((MifareChipReaderData)_ChipReaderData).AddKey('A', 0x01, _conf.MifareConfig.MifareKeyA1);
                ((MifareChipReaderData)_ChipReaderData).AddKey('A', 0x04, _conf.MifareConfig.MifareKeyA4);
                ((MifareChipReaderData)_ChipReaderData).AddKey('B', 0x01, _conf.MifareConfig.MifareKeyB1);
                ((MifareChipReaderData)_ChipReaderData).PortName = _conf.MifareConfig.ReaderName;

                ((MifareChipReaderData)_ChipReaderData).HybridData = _conf.ContactChipConfig.ReaderName;                
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.LEGIC))
            {
                //Init Chipreader with COM-Port
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.LEGIC);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.LEGIC);
                }

                _ChipReaderData = new LegicChipReaderData();

                // The port string joins port number and baud rate, e.g. PortNr 3 and Baudrate
                // 38400 give "COM3:38400". PrinterInterface is set to null, so this reader does
                // not go through the printer.
                _ChipReaderData.PortName = "COM" + _conf.LegicConfig.PortNr.ToString() + ":" + _conf.LegicConfig.Baudrate.ToString(); ;
                _ChipReaderData.PrinterInterface = null;
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.GIGATEK_125khz))
            {
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.GIGATEK_125khz);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.GIGATEK_125khz);
                }

                // This reader has no port of its own and is reached only through the printer
                // interface.
                _ChipReaderData = new GIGATEK125kHzEasyPrinterChipReaderData();
                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = _pd.Printer;
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.Twn4_EpsPrinter))
            {
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.Twn4_EpsPrinter);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.Twn4_EpsPrinter);
                }

                // Uses the LEGIC parameter object but reaches the reader through the printer, with
                // SC, SSC and ReaderMode taken from LegicConfig.
                _ChipReaderData = new LegicChipReaderData();
                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = _pd.Printer;
                ((LegicChipReaderData)_ChipReaderData).SC = _conf.LegicConfig.SC;
                ((LegicChipReaderData)_ChipReaderData).SSC = _conf.LegicConfig.SSC;
                ((LegicChipReaderData)_ChipReaderData).ReaderMode = _conf.LegicConfig.ReaderMode;
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.Legic))
            {
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.Legic);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.Legic);
                }

                // The PortName set to empty here is replaced at the end of this branch by the
                // "COM<PortNr>:<Baudrate>" string built from LegicConfig.
                _ChipReaderData = new LegicChipReaderData();
                _ChipReaderData.PortName = "";
                ((LegicChipReaderData)_ChipReaderData).SC = _conf.LegicConfig.SC;
                ((LegicChipReaderData)_ChipReaderData).SSC = _conf.LegicConfig.SSC;
                ((LegicChipReaderData)_ChipReaderData).ReaderMode = _conf.LegicConfig.ReaderMode;
                ((LegicChipReaderData)_ChipReaderData).PortNr = _conf.LegicConfig.PortNr;
                ((LegicChipReaderData)_ChipReaderData).Baudrate = _conf.LegicConfig.Baudrate;
                ((LegicChipReaderData)_ChipReaderData).PortName = "COM" + _conf.LegicConfig.PortNr + ":" + _conf.LegicConfig.Baudrate;
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.Twn4_Legic))
            {
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.Twn4_Legic);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.Twn4_Legic);
                }

                // Same settings as the Legic branch, with PrinterInterface explicitly null so only
                // the COM port string is used.
                _ChipReaderData = new LegicChipReaderData();
                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = null;
                ((LegicChipReaderData)_ChipReaderData).SC = _conf.LegicConfig.SC;
                ((LegicChipReaderData)_ChipReaderData).SSC = _conf.LegicConfig.SSC;
                ((LegicChipReaderData)_ChipReaderData).ReaderMode = _conf.LegicConfig.ReaderMode;
                ((LegicChipReaderData)_ChipReaderData).PortNr = _conf.LegicConfig.PortNr;
                ((LegicChipReaderData)_ChipReaderData).Baudrate = _conf.LegicConfig.Baudrate;
                ((LegicChipReaderData)_ChipReaderData).PortName = "COM" + _conf.LegicConfig.PortNr + ":" + _conf.LegicConfig.Baudrate;
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.TWN4))
            {
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.TWN4);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.TWN4);
                }

                // TWN4 readers take their SC, SSC, mode and port values from LegicConfig and get
                // both the printer interface and a COM port string.
                _ChipReaderData = new TWN4ChipReaderData();
                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = _pd.Printer;
                ((TWN4ChipReaderData)_ChipReaderData).SC = _conf.LegicConfig.SC;
                ((TWN4ChipReaderData)_ChipReaderData).SSC = _conf.LegicConfig.SSC;
                ((TWN4ChipReaderData)_ChipReaderData).ReaderMode = _conf.LegicConfig.ReaderMode;
                ((TWN4ChipReaderData)_ChipReaderData).PortNr = _conf.LegicConfig.PortNr;
                ((TWN4ChipReaderData)_ChipReaderData).Baudrate = _conf.LegicConfig.Baudrate;
                ((TWN4ChipReaderData)_ChipReaderData).PortName = "COM" + _conf.LegicConfig.PortNr + ":" + _conf.LegicConfig.Baudrate;

                // Mifare is switched off only for GidAscii, GidBinary and GuardianECommerce card
                // memory; any other data field leaves the reader in Mifare mode. The TWN4_3578 and
                // TWN4_15693 branches repeat this same rule.
                if (_conf.ValidationAppConfig.ValidationDataLink.CardMemory == ValidationDataField.GidAscii ||
                    _conf.ValidationAppConfig.ValidationDataLink.CardMemory == ValidationDataField.GidBinary ||
                    _conf.ValidationAppConfig.ValidationDataLink.CardMemory == ValidationDataField.GuardianECommerce)
                {
                    ((TWN4ChipReaderData)_ChipReaderData).Mifare = false;
                }
                else
                {
                    ((TWN4ChipReaderData)_ChipReaderData).Mifare = true;
                }
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.TWN4_3578))
            {
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.TWN4_3578);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.TWN4_3578);
                }

                // Identical to the TWN4 branch except for the reader type passed to the validator.
                _ChipReaderData = new TWN4ChipReaderData();
                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = _pd.Printer;
                ((TWN4ChipReaderData)_ChipReaderData).SC = _conf.LegicConfig.SC;
                ((TWN4ChipReaderData)_ChipReaderData).SSC = _conf.LegicConfig.SSC;
                ((TWN4ChipReaderData)_ChipReaderData).ReaderMode = _conf.LegicConfig.ReaderMode;
                ((TWN4ChipReaderData)_ChipReaderData).PortNr = _conf.LegicConfig.PortNr;
                ((TWN4ChipReaderData)_ChipReaderData).Baudrate = _conf.LegicConfig.Baudrate;
                ((TWN4ChipReaderData)_ChipReaderData).PortName = "COM" + _conf.LegicConfig.PortNr + ":" + _conf.LegicConfig.Baudrate;
                if (_conf.ValidationAppConfig.ValidationDataLink.CardMemory == ValidationDataField.GidAscii ||
                    _conf.ValidationAppConfig.ValidationDataLink.CardMemory == ValidationDataField.GidBinary ||
                    _conf.ValidationAppConfig.ValidationDataLink.CardMemory == ValidationDataField.GuardianECommerce)
                {
                    ((TWN4ChipReaderData)_ChipReaderData).Mifare = false;
                }
                else
                {
                    ((TWN4ChipReaderData)_ChipReaderData).Mifare = true;
                }
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.TWN4_15693))
            {
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.TWN4_15693);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.TWN4_15693);
                }

                // Identical to the TWN4 branch except for the reader type passed to the validator.
                _ChipReaderData = new TWN4ChipReaderData();
                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = _pd.Printer;
                ((TWN4ChipReaderData)_ChipReaderData).SC = _conf.LegicConfig.SC;
                ((TWN4ChipReaderData)_ChipReaderData).SSC = _conf.LegicConfig.SSC;
                ((TWN4ChipReaderData)_ChipReaderData).ReaderMode = _conf.LegicConfig.ReaderMode;
                ((TWN4ChipReaderData)_ChipReaderData).PortNr = _conf.LegicConfig.PortNr;
                ((TWN4ChipReaderData)_ChipReaderData).Baudrate = _conf.LegicConfig.Baudrate;
                ((TWN4ChipReaderData)_ChipReaderData).PortName = "COM" + _conf.LegicConfig.PortNr + ":" + _conf.LegicConfig.Baudrate;
                if (_conf.ValidationAppConfig.ValidationDataLink.CardMemory == ValidationDataField.GidAscii ||
                    _conf.ValidationAppConfig.ValidationDataLink.CardMemory == ValidationDataField.GidBinary ||
                    _conf.ValidationAppConfig.ValidationDataLink.CardMemory == ValidationDataField.GuardianECommerce)
                {
                    ((TWN4ChipReaderData)_ChipReaderData).Mifare = false;
                }
                else
                {
                    ((TWN4ChipReaderData)_ChipReaderData).Mifare = true;
                }
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.Chipcard))
            {
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.Chipcard);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.Chipcard);
                }

                // A Mifare parameter object with no port and no keys; the reader is reached
                // through the printer interface only.
                _ChipReaderData = new MifareChipReaderData();
                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = _pd.Printer;
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.siemensChip))
            {
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.siemensChip);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.siemensChip);
                }

                // The contact-chip reader name becomes the port name, and the remaining
                // ContactChipConfig fields are copied onto the reader object.
                _ChipReaderData = new ChipcardReaderData();
                _ChipReaderData.PortName = _conf.ContactChipConfig.ReaderName;
                ((ChipcardReaderData)_ChipReaderData).TkReaderName = _conf.ContactChipConfig.TkReaderName;
                ((ChipcardReaderData)_ChipReaderData).CodeEduCardChip = _conf.ContactChipConfig.CodeEduCardChip;
                ((ChipcardReaderData)_ChipReaderData).EduCardKlasse = _conf.ContactChipConfig.EduCardKlasse;
                ((ChipcardReaderData)_ChipReaderData).EduCardValidFrom = _conf.ContactChipConfig.EduCardValidFrom;
                ((ChipcardReaderData)_ChipReaderData).EduCardValidTo = _conf.ContactChipConfig.EduCardValidTo;
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.ContactChip))
            {
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.ContactChip);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.ContactChip);
                }

                // No reader parameters are set, so the object keeps its own defaults.
                _ChipReaderData = new ChipcardReaderData();
            }
            else if (_conf.ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(ChipReaderTypes), ChipReaderTypes.CG_Mifare))
            {
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    _vrf = new CardValidationBrinetor(ChipReaderTypes.CG_Mifare);
                }
                else
                {
                    _vrf = new CardValidation(ChipReaderTypes.CG_Mifare);
                }

                _ChipReaderData = new MifareChipReaderData();

                // "EPS3", compared case-insensitively, routes the reader through the printer with
                // an empty port. Any other name becomes the port name. A ReaderName of "Printer"
                // in any case ends up with both that port name and the printer interface, through
                // the check below.
                if (_conf.MifareConfig.ReaderName.ToUpper() == "EPS3")
                {
                    _ChipReaderData.PrinterInterface = _pd.Printer;
                    _ChipReaderData.PortName = "";
                }
                else
                {
                    _ChipReaderData.PortName = _conf.MifareConfig.ReaderName;
                }
                if (_ChipReaderData.PortName.ToUpper() == "PRINTER")
                {
                    _ChipReaderData.PrinterInterface = _pd.Printer;
                }
            }
            // Skipped when no branch matched. The cast works because the branch used the same
            // BrinetorMode flag when it created _vrf.
            if (_ChipReaderData != null)
            {
                if (_conf.CustomerConfig.BrinetorMode)
                {
                    ((CardValidationBrinetor)_vrf).CardNrIdLen = _conf.ValidationAppConfig.ChipReaderCardNrDigits;
                }
                else
                {
                    ((CardValidation)_vrf).CardNrIdLen = _conf.ValidationAppConfig.ChipReaderCardNrDigits;
                }
            }
        }
        /// <summary>
        /// Creates the state handler for PrinterType and copies that printer's settings onto it.
        /// SMART, EasyPrinter and CXone open their printer port first and store it in the
        /// dispatcher; MARS opens none here. The common block at the end needs _sh, so a
        /// PrinterType other than the four handled strings leaves it null and throws out of the
        /// constructor there.
        /// </summary>
        private void InitializeStateHandler()
        {
            #region MARS
            if (_conf.ValidationAppConfig.PrinterType == "MARS")
            {
                // No port is opened for MARS here; Start later copies the printer's ComString into
                // the reader parameters instead.
                _pd.Type = PrinterDispatcher.PrinterType.MARS;
                _sh = new Mars_Validity_StateHandler();
                ((Mars_Validity_StateHandler)_sh).InsertFromFrontSlot = true;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.PrintEnergy = _conf.MarsConfig.PrintEnergy;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.EraseXStart = _conf.MarsConfig.EraseXStart;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.EraseXEnd = _conf.MarsConfig.EraseXEnd;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.EraseYStart = _conf.MarsConfig.EraseYStart;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.EraseYEnd = _conf.MarsConfig.EraseYEnd;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.Landscape = _conf.MarsConfig.ValidityText.Landscape;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.Rotate180Degrees = _conf.MarsConfig.ValidityText.Rotate180Degrees;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.TextXZoom = _conf.MarsConfig.ValidityText.TextXZoom;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.TextYZoom = _conf.MarsConfig.ValidityText.TextYZoom;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.TextPitch = _conf.MarsConfig.ValidityText.TextPitch;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.XPos = _conf.MarsConfig.ValidityText.XPos;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.YPos = _conf.MarsConfig.ValidityText.YPos;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.Landscape = _conf.MarsConfig.InvalidText.Landscape;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.Rotate180Degrees = _conf.MarsConfig.InvalidText.Rotate180Degrees;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.TextXZoom = _conf.MarsConfig.InvalidText.TextXZoom;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.TextYZoom = _conf.MarsConfig.InvalidText.TextYZoom;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.TextPitch = _conf.MarsConfig.InvalidText.TextPitch;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.XPos = _conf.MarsConfig.InvalidText.XPos;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.YPos = _conf.MarsConfig.InvalidText.YPos;
            }
            #endregion
            #region SMART
            else if (_conf.ValidationAppConfig.PrinterType == "SMART")
            {
                _pd.Type = PrinterDispatcher.PrinterType.SMART;
                // The port is opened before the handler exists, so a failing open throws out of
                // the constructor, because Smart_OpenPort catches nothing.
                Smart_OpenPort();
                _sh = new Smart_Validity_StateHandler();
                ((Smart_Validity_StateHandler)_sh).InsertFromFrontSlot = true;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.EraseXStart = _conf.SmartConfig.EraseXStart;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.EraseXEnd = _conf.SmartConfig.EraseXEnd;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.EraseYStart = _conf.SmartConfig.EraseYStart;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.EraseYEnd = _conf.SmartConfig.EraseYEnd;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.Landscape = _conf.SmartConfig.ValidityText.Landscape;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.Rotate180Degrees = _conf.SmartConfig.ValidityText.Rotate180Degrees;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.FontSize = _conf.SmartConfig.ValidityText.FontSize;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.XPos = _conf.SmartConfig.ValidityText.XPos;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.YPos = _conf.SmartConfig.ValidityText.YPos;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.SourceDB = _conf.SmartConfig.ValidityText.SourceDB;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.FixText = _conf.SmartConfig.ValidityText.FixText;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.Name = _conf.SmartConfig.ValidityText.Name;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.PrintCondition = _conf.SmartConfig.ValidityText.PrintCondition;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.UseDD = _conf.SmartConfig.DD_Settings.UseDD;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val1_Min = _conf.SmartConfig.DD_Settings.DD_Val1_Min;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val2_Min = _conf.SmartConfig.DD_Settings.DD_Val2_Min;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val3_Min = _conf.SmartConfig.DD_Settings.DD_Val3_Min;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val4_Min = _conf.SmartConfig.DD_Settings.DD_Val4_Min;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val5_Min = _conf.SmartConfig.DD_Settings.DD_Val5_Min;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val1_Max = _conf.SmartConfig.DD_Settings.DD_Val1_Max;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val2_Max = _conf.SmartConfig.DD_Settings.DD_Val2_Max;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val3_Max = _conf.SmartConfig.DD_Settings.DD_Val3_Max;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val4_Max = _conf.SmartConfig.DD_Settings.DD_Val4_Max;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val5_Max = _conf.SmartConfig.DD_Settings.DD_Val5_Max;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ChipReaderPos = _conf.SmartConfig.ChipReaderPos;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.Landscape = _conf.SmartConfig.InvalidText.Landscape;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.Rotate180Degrees = _conf.SmartConfig.InvalidText.Rotate180Degrees;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.FontSize = _conf.SmartConfig.InvalidText.FontSize;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.XPos = _conf.SmartConfig.InvalidText.XPos;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.YPos = _conf.SmartConfig.InvalidText.YPos;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.SourceDB = _conf.SmartConfig.InvalidText.SourceDB;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.FixText = _conf.SmartConfig.InvalidText.FixText;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.Name = _conf.SmartConfig.InvalidText.Name;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.PrintCondition = _conf.SmartConfig.InvalidText.PrintCondition;
            }
            #endregion
            #region EasyPrinter
            else if (_conf.ValidationAppConfig.PrinterType == "EasyPrinter")
            {
                _pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;
                // EasyPrinter_OpenPort writes to _log, which works only because the constructor
                // creates the logger before this method runs. It catches its own errors, so a
                // failed open does not stop construction.
                EasyPrinter_OpenPort();
                _sh = new EasyPrinter_Validity_StateHandler();
                ((EasyPrinter_Validity_StateHandler)_sh).ID = _conf.ValidationAppConfig.ValidationAdminConfig.TerminalName;
                ((EasyPrinter_Validity_StateHandler)_sh).UdpMessageDetail = 1;
                ((EasyPrinter_Validity_StateHandler)_sh).InsertFromFrontSlot = !_conf.EasyConfig.CardFromHopper;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.EraseXStart = _conf.EasyConfig.EraseXStart;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.EraseXEnd = _conf.EasyConfig.EraseXEnd;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.EraseYStart = _conf.EasyConfig.EraseYStart;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.EraseYEnd = _conf.EasyConfig.EraseYEnd;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.Landscape = _conf.EasyConfig.ValidityText.Landscape;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.Rotate180Degrees = _conf.EasyConfig.ValidityText.Rotate180Degrees;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.FontSize = _conf.EasyConfig.ValidityText.FontSize;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.XPos = _conf.EasyConfig.ValidityText.XPos;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.YPos = _conf.EasyConfig.ValidityText.YPos;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.SourceDB = _conf.EasyConfig.ValidityText.SourceDB;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.FixText = _conf.EasyConfig.ValidityText.FixText;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.Name = _conf.EasyConfig.ValidityText.Name;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.PrintCondition = _conf.EasyConfig.ValidityText.PrintCondition;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.UseDD = _conf.EasyConfig.DD_Settings.UseDD;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Type = _conf.EasyConfig.DD_Settings.DD_Type;

                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val1_Min = _conf.EasyConfig.DD_Settings.DD_Val1_Min;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val2_Min = _conf.EasyConfig.DD_Settings.DD_Val2_Min;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val3_Min = _conf.EasyConfig.DD_Settings.DD_Val3_Min;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val4_Min = _conf.EasyConfig.DD_Settings.DD_Val4_Min;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val5_Min = _conf.EasyConfig.DD_Settings.DD_Val5_Min;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val1_Max = _conf.EasyConfig.DD_Settings.DD_Val1_Max;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val2_Max = _conf.EasyConfig.DD_Settings.DD_Val2_Max;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val3_Max = _conf.EasyConfig.DD_Settings.DD_Val3_Max;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val4_Max = _conf.EasyConfig.DD_Settings.DD_Val4_Max;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val5_Max = _conf.EasyConfig.DD_Settings.DD_Val5_Max;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ReaderInPeripherialPosition = _conf.EasyConfig.ReaderInPeripherialPosition;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.EncipherCommunication = _conf.EasyConfig.EncipherCommunication;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.SpecifiedTRWMaterial = _conf.EasyConfig.PrinterSetting.SpecifiedTRWMaterial;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.TRWMaterial = _conf.EasyConfig.PrinterSetting.TRWMaterial;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.SpecifiedPrintEnergyOffset = _conf.EasyConfig.PrinterSetting.SpecifiedPrintEnergyOffset;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.PrintEnergyOffset = _conf.EasyConfig.PrinterSetting.PrintEnergyOffset;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.SpecifiedWatchdogEnabled = _conf.EasyConfig.PrinterSetting.SpecifiedWatchdogEnabled;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.WatchdogEnabled = _conf.EasyConfig.PrinterSetting.WatchdogEnabled;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.WatchdogTimeout = _conf.EasyConfig.PrinterSetting.WatchdogTimeout;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.EdgeErase = _conf.EasyConfig.PrinterSetting.EdgeErase;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.WindowsFont = _conf.EasyConfig.PrinterSetting.WindowsFont;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.LayoutSelectionDatafieldName = _conf.EasyConfig.PrinterSetting.LayoutSelectionDatafieldName;


                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.AudioEnabled = _conf.EasyConfig.AudioEnabled;
                ((EasyPrinter_Validity_StateHandler)_sh).UsePrinterDisplay = _conf.EasyConfig.UserDisplay;
                ((EasyPrinter_Validity_StateHandler)_sh).UsePrinterDisplayType = _conf.EasyConfig.UserDisplayType;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterDisplay_Left = _conf.ValidationAppConfig.ScreenDesign.Position.X;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterDisplay_Top = _conf.ValidationAppConfig.ScreenDesign.Position.Y;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterDisplay_Width = _conf.ValidationAppConfig.ScreenDesign.Position.Width;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterDisplay_Height = _conf.ValidationAppConfig.ScreenDesign.Position.Height;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterDisplay_ForeColor = VELSATO.StringUtils.ConvertStringToColor(_conf.ValidationAppConfig.ScreenDesign.FontColor);
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextCardPrinted = _conf.DisplaySettingsConfig.TextCardPrinted;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextDatabaseQuery = _conf.DisplaySettingsConfig.TextDatabaseQuery;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextInvalidCard = _conf.DisplaySettingsConfig.TextInvalidCard;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextPrintCard = _conf.DisplaySettingsConfig.TextPrintCard;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextReadCard = _conf.DisplaySettingsConfig.TextReadCard;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextWaitForCard = _conf.DisplaySettingsConfig.TextWaitForCard;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextTakeCard = _conf.DisplaySettingsConfig.TextTakeCard;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextNonPrintedCard = _conf.DisplaySettingsConfig.TextNonPrintedCard;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextChipDefekt = _conf.DisplaySettingsConfig.TextChipDefekt;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.ShowNonCompatibleCardMessageOnEnd = _conf.DisplaySettingsConfig.ShowNonCompatibleCardMessageOnEnd;
      
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.Landscape = _conf.EasyConfig.InvalidText.Landscape;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.Rotate180Degrees = _conf.EasyConfig.InvalidText.Rotate180Degrees;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.FontSize = _conf.EasyConfig.InvalidText.FontSize;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.XPos = _conf.EasyConfig.InvalidText.XPos;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.YPos = _conf.EasyConfig.InvalidText.YPos;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.SourceDB = _conf.EasyConfig.InvalidText.SourceDB;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.FixText = _conf.EasyConfig.InvalidText.FixText;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.Name = _conf.EasyConfig.InvalidText.Name;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.PrintCondition = _conf.EasyConfig.InvalidText.PrintCondition;
                ((EasyPrinter_Validity_StateHandler)_sh).T2DisplayConfig = new T2DisplaySettings(_conf.T2DisplayConfig);

                // A configured error screen makes the handler stall on system errors. A null or
                // empty ErrorScreen lets it continue.
                if (_conf.ValidationAppConfig.ErrorScreen == null || _conf.ValidationAppConfig.ErrorScreen == "")
                {
                    ((EasyPrinter_Validity_StateHandler)_sh).StallOnSystemError = false;
                }
                else
                {
                    ((EasyPrinter_Validity_StateHandler)_sh).StallOnSystemError = true;
                }

                // The resetter configuration is passed on only when UseResetterInStateHandler is
                // set; otherwise the handler gets an empty value.
                if (_conf.ValidationAppConfig.ValidationAdminConfig.UseResetterInStateHandler)
                {
                    ((EasyPrinter_Validity_StateHandler)_sh).Resetter = _conf.ValidationAppConfig.ValidationAdminConfig.ResetterConfig;
                }
                else
                {
                    ((EasyPrinter_Validity_StateHandler)_sh).Resetter = "";
                }
            }
            #endregion
            #region CXone
            else if (_conf.ValidationAppConfig.PrinterType == "CXone")
            {
                // The dispatcher first gets type EasyPrinter, but CXone_OpenPort assigns CXone on
                // the next line, so CXone is the final type.
                _pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;
                // Opens the port before the handler is created; like Smart_OpenPort it catches
                // nothing, so an open failure ends construction.
                CXone_OpenPort();
                _sh = new CXone_Validity_StateHandler();
                ((CXone_Validity_StateHandler)_sh).InsertFromFrontSlot = true;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.EraseXStart = _conf.CXoneConfig.EraseXStart;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.EraseXEnd = _conf.CXoneConfig.EraseXEnd;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.EraseYStart = _conf.CXoneConfig.EraseYStart;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.EraseYEnd = _conf.CXoneConfig.EraseYEnd;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.Landscape = _conf.CXoneConfig.ValidityText.Landscape;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.Rotate180Degrees = _conf.CXoneConfig.ValidityText.Rotate180Degrees;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.FontSize = _conf.CXoneConfig.ValidityText.FontSize;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.XPos = _conf.CXoneConfig.ValidityText.XPos;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.YPos = _conf.CXoneConfig.ValidityText.YPos;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.SourceDB = _conf.CXoneConfig.ValidityText.SourceDB;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.FixText = _conf.CXoneConfig.ValidityText.FixText;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.Name = _conf.CXoneConfig.ValidityText.Name;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.UseDD = _conf.CXoneConfig.DD_Settings.UseDD;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val1_Min = _conf.CXoneConfig.DD_Settings.DD_Val1_Min;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val2_Min = _conf.CXoneConfig.DD_Settings.DD_Val2_Min;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val3_Min = _conf.CXoneConfig.DD_Settings.DD_Val3_Min;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val4_Min = _conf.CXoneConfig.DD_Settings.DD_Val4_Min;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val5_Min = _conf.CXoneConfig.DD_Settings.DD_Val5_Min;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val1_Max = _conf.CXoneConfig.DD_Settings.DD_Val1_Max;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val2_Max = _conf.CXoneConfig.DD_Settings.DD_Val2_Max;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val3_Max = _conf.CXoneConfig.DD_Settings.DD_Val3_Max;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val4_Max = _conf.CXoneConfig.DD_Settings.DD_Val4_Max;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val5_Max = _conf.CXoneConfig.DD_Settings.DD_Val5_Max;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.Landscape = _conf.CXoneConfig.InvalidText.Landscape;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.Rotate180Degrees = _conf.CXoneConfig.InvalidText.Rotate180Degrees;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.FontSize = _conf.CXoneConfig.InvalidText.FontSize;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.XPos = _conf.CXoneConfig.InvalidText.XPos;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.YPos = _conf.CXoneConfig.InvalidText.YPos;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.SourceDB = _conf.CXoneConfig.InvalidText.SourceDB;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.FixText = _conf.CXoneConfig.InvalidText.FixText;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.Name = _conf.CXoneConfig.InvalidText.Name;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.UsePartialErase = _conf.CXoneConfig.UsePartialErase;
            }
            #endregion
            // Network, resource, path, dispatcher and logger settings are shared by all printer
            // types and are set once here on the base type.
            _sh.NetworkSettings.SendUdpStatus = _conf.NetworkConfig.SendUdpStatus;
            _sh.NetworkSettings.UdpServerAddress = _conf.NetworkConfig.UdpServerAddress;
            _sh.NetworkSettings.UdpServerPort = _conf.NetworkConfig.UdpServerPort;

            _sh.NetworkSettings.LicenseServerAddress = _conf.NetworkConfig.LicenseServerAddress;
            _sh.NetworkSettings.LicenseServerPort = _conf.NetworkConfig.LicenseServerPort;
            _sh.ResMan = _ResMan;
            _sh.GlobalConfigPath = _GlobalConfigPath;
            _sh.PrinterDisp = _pd;
            _sh.Log = _log;
            // Subscribed once per instance. Fatal errors reported by the handler from now on reach
            // the mail logic above.
            _sh.MessageFatalErrorEvent += new FatalErrorMessageEventHandler(_sh_MessageFatalErrorEvent);
        }


        /// <summary>
        /// Initializes the reader and then starts the state handler's print job after a 500 ms
        /// pause. A nonzero InitReader result only changes the trace text; the print job starts in
        /// both cases. Any exception, such as null fields from an unmatched reader type or a call
        /// after Stop, ends Start with nothing logged.
        /// </summary>
        public void Start()
        {
            try
            {
                if (_conf.ValidationAppConfig.PrinterType == "MARS")
                {
                    // MARS readers talk through the printer's port, so the reader parameters must
                    // take the printer's ComString before InitReader.
                    _ChipReaderData.PortName = _pd.Printer.ComString;
                }

                Trace.WriteLine("$$$ START SERVICE VALIDATION $$$");

                // Zero means the reader came up; any other value is traced as an error without a
                // log file entry.
                if (_vrf.InitReader(_ChipReaderData) != 0)
                {
                    Trace.WriteLine("$$$ START SERVICE VALIDATION ERROR $$$");

                    System.Threading.Thread.Sleep(500);
                    _sh.StartPrintJob();

                    Trace.WriteLine("$$$ START SERVICE VALIDATION ERROR1 START $$$");
                }
                else
                {
                    Trace.WriteLine("$$$ START SERVICE VALIDATION OK START $$$");

                    System.Threading.Thread.Sleep(500);
                    _sh.StartPrintJob();

                    Trace.WriteLine("$$$ START SERVICE VALIDATION OK1 START $$$");
                }
            }
            catch
            {
            }


        }

        /// <summary>
        /// Stops the print job, closes the dispatcher and only then stops logging, so shutdown
        /// steps can still log. The fields are nulled afterwards, and an exception at any step
        /// skips the rest, including stopping the logger.
        /// </summary>
        public void Stop()
        {
            try
            {
                _sh.StopPrintJob();

                _pd.Close();
                _sh = null;
                _pd = null;
                _vrf = null;
                _conf = null;

                _log.StopLogging();
                _log = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The port name is "COM" plus the configured number, e.g. PortNr 2 gives "COM2". Unlike
        /// the EasyPrinter and CXone serial setups, this port runs with Asyncron true.
        /// </summary>
        private void Smart_OpenPort()
        {
            CreateComPort();

            _comPort.Port = "COM" + _conf.SmartConfig.PortNr.ToString();
            _comPort.ComBaudRate = _conf.SmartConfig.Baudrate;
            _comPort.ComDataBits = 8;
            _comPort.ComParity = System.IO.Ports.Parity.None;
            _comPort.ComStopBits = System.IO.Ports.StopBits.One;
            _comPort.Timeout = 2000;
            _comPort.MinDataToRead = 1;

            _pd.Type = PrinterDispatcher.PrinterType.SMART;
            _pd.ComPort = _comPort;
            _comPort.Asyncron = true;
            _comPort.OpenPort();
        }
        /// <summary>
        /// Picks the transport by substrings of PortName, checked in order: "/dev/tty" or "COM",
        /// then "USB", "TCP/IP" and "PATH". A name matching none leaves the dispatcher without a
        /// port. OpenPort results are ignored and every exception is swallowed, so a printer that
        /// fails to open only shows up later, in the state handler.
        /// </summary>
        private void EasyPrinter_OpenPort()
        {
            try
            {
                _log.LogToFile_Date("Start Serial Open EasyPrinter");
                if (_conf.EasyConfig.PortName.ToString().Contains("/dev/tty") || _conf.EasyConfig.PortName.ToString().Contains("COM"))
                {
                    _log.LogToFile_Date("CreateComPort()");
                    CreateComPort();

                    _log.LogToFile_Date("_comPort.Port = " + _conf.EasyConfig.PortName);
                    _comPort.Port = _conf.EasyConfig.PortName;
                    _log.LogToFile_Date("_comPort.ComBaudRate = " + _conf.EasyConfig.PortConfig);
                    // For serial ports PortConfig holds the baud rate as text; the converter falls
                    // back when it is not a number.
                    _comPort.ComBaudRate = ConvertStringToBaudrate(_conf.EasyConfig.PortConfig);
                    _log.LogToFile_Date("_comPort.ComDataBits = 8;");
                    _comPort.ComDataBits = 8;
                    _log.LogToFile_Date("_comPort.ComParity = System.IO.Ports.Parity.None;");
                    _comPort.ComParity = System.IO.Ports.Parity.None;
                    _log.LogToFile_Date("_comPort.ComStopBits = System.IO.Ports.StopBits.One;");
                    _comPort.ComStopBits = System.IO.Ports.StopBits.One;
                    _log.LogToFile_Date("_comPort.Timeout = 2000;");
                    _comPort.Timeout =2000;
                    _log.LogToFile_Date("_comPort.MinDataToRead = 1;");
                    _comPort.MinDataToRead = 1;

                    _log.LogToFile_Date("_pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;");
                    _pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;
                    _log.LogToFile_Date("_pd.ComPort = _comPort;");
                    _pd.ComPort = _comPort;
                    _log.LogToFile_Date("_comPort.Asyncron = false;");
                    _comPort.Asyncron = false;
                    _log.LogToFile_Date("_comPort.OpenPort()");
                    if (_comPort.OpenPort() != 0)
                    {
                    }
                }
                else if (_conf.EasyConfig.PortName.ToString().Contains("USB"))
                {
                    CreateUsbPort();

                    // The USB port keeps the PortName string from CreateUsbPort but raises the
                    // timeout from 2000 to 20000 ms.
                    _usbPort.Timeout = 20000;
                    _usbPort.MinDataToRead = 1;

                    _pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;
                    _pd.ComPort = _usbPort;
                    _usbPort.Asyncron = false;
                    if (_usbPort.OpenPort() != 0)
                    {
                    }
                }
                else if (_conf.EasyConfig.PortName.ToString().Contains("TCP/IP"))
                {
                    CreateTcpIpPort();
                    // For TCP/IP, PortConfig holds the host rather than a baud rate, and TcpPort
                    // keeps 50020 from CreateTcpIpPort.
                    _ipPort.Port = _conf.EasyConfig.PortConfig;
                    _ipPort.Timeout = 20000;
                    _ipPort.MinDataToRead = 1;

                    _pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;
                    _pd.ComPort = _ipPort;
                    _ipPort.Asyncron = false;
                    if (_ipPort.OpenPort() != 0)
                    {
                    }
                }
                else if (_conf.EasyConfig.PortName.ToString().Contains("PATH"))
                {
                    CreateTcpIpPort();
                    // In PATH mode the working-directory subfolder name is used as the TCP host
                    // value, with the same 20000 ms timeout.
                    _ipPort.Port = _SubFolderName;
                    _ipPort.Timeout = 20000;
                    _ipPort.MinDataToRead = 1;

                    _pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;
                    _pd.ComPort = _ipPort;
                    _ipPort.Asyncron = false;
                    _ipPort.OpenPort();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// The same serial setup as EasyPrinter, with the port name taken directly from
        /// CXoneConfig.PortName. A non-numeric PortConfig falls back through
        /// ConvertStringToBaudrate, and open errors are not caught here.
        /// </summary>
        private void CXone_OpenPort()
        {
            CreateComPort();

            _comPort.Port = _conf.CXoneConfig.PortName;
            _comPort.ComBaudRate = ConvertStringToBaudrate(_conf.CXoneConfig.PortConfig);
            _comPort.ComDataBits = 8;
            _comPort.ComParity = System.IO.Ports.Parity.None;
            _comPort.ComStopBits = System.IO.Ports.StopBits.One;
            _comPort.Timeout = 2000;
            _comPort.MinDataToRead = 1;
            _pd.Type = PrinterDispatcher.PrinterType.CXone;
            _pd.ComPort = _comPort;
            _comPort.Asyncron = false;
            _comPort.OpenPort();
        }
        /// <summary>
        /// Parses the configured baud rate, e.g. "115200" gives 115200. Non-numeric text such as ""
        /// or "fast" throws a FormatException and yields 57600. A null string does not throw:
        /// Convert.ToInt32 returns 0 for it.
        /// </summary>
        private int ConvertStringToBaudrate(string szBaudrate)
        {
            try
            {
                return Convert.ToInt32(szBaudrate);
            }
            catch
            {
                return 57600;
            }
        }
        /// <summary>
        /// Creates the TCP interface with default host, timeout and TcpPort 50020.
        /// EasyPrinter_OpenPort then replaces Port and raises Timeout, while TcpPort stays as set
        /// here.
        /// </summary>
        private void CreateTcpIpPort()
        {
            _ipPort = new TcpInterface();
            _ipPort.Asyncron = false;
            _ipPort.Port = "192.168.0.2";
            _ipPort.Timeout = 2000;
            _ipPort.MinDataToRead = 1;
            _ipPort.Timeout = 2000;
            _ipPort.TcpPort = 50020;

        }
        /// <summary>
        /// The whole configured PortName, the string that contained "USB", becomes the USB port
        /// identifier.
        /// </summary>
        private void CreateUsbPort()
        {
            _usbPort = new UsbInterface();
            _usbPort.Asyncron = false;
            _usbPort.Port = _conf.EasyConfig.PortName;
            _usbPort.Timeout = 2000;
            _usbPort.MinDataToRead = 1;
            _usbPort.Timeout = 2000;
        }

        /// <summary>
        /// Records a new position and pushes the hide deadline 5 seconds ahead only when the
        /// pointer leaves the dead-band. With old position (100,100), a move to (105,108) changes
        /// nothing, while a move to (111,100) counts. The comparisons are strict, so a move of
        /// exactly 10 pixels does not count.
        /// </summary>
        void Form1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.X + MouseMoveTolerance < oldX || e.X - MouseMoveTolerance > oldX || e.Y + MouseMoveTolerance < oldY || e.Y - MouseMoveTolerance > oldY)
            {
                oldX = e.X;
                oldY = e.Y;

                _MakeMouseCursorInvisibleTime = DateTime.Now.AddSeconds(5);
            }
        }

        private void timerMouseVisible_Tick(object sender, EventArgs e)
        {
            // The cursor should be visible while the deadline has not yet passed; equality with
            // the current time still counts as visible.
            bool bMouseVisible = _MakeMouseCursorInvisibleTime.CompareTo(DateTime.Now) >= 0 ? true : false;

            // Cursor.Show and Cursor.Hide adjust a system display counter rather than setting a
            // state. Calling them only when visibility changes keeps one Hide matched by one Show.
            if (bMouseVisible != _MousePointerVisible)
            {
                _MousePointerVisible = bMouseVisible;

                if (_MousePointerVisible)
                {
                    System.Windows.Forms.Cursor.Show();
                }
                else
                {
                    System.Windows.Forms.Cursor.Hide();
                }
            }
        }
    }
}
