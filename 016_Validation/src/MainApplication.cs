/*
 * Startup and main window of a card validation terminal. The constructor loads the global
 * configuration, which per-device override XML files may patch, and picks the language resources
 * and the log file. It then builds, in this order, the printer-specific state handler, the
 * chip-reader validator with its reader parameters, the ODBC settings and the database result
 * columns, because each later step reads objects made by earlier ones. On Load the window is
 * styled, the printer dispatcher and chip reader are opened and the state handler's print job is
 * started. State handler events may arrive on other threads, so the handlers marshal to the UI
 * thread with Invoke before touching the status label, dialogs or background images, or they send
 * a notification e-mail. Timers hide an idle mouse cursor, push the window back after busy
 * periods, and turn a long mouse press into a hardware reset followed by a machine restart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Resources;
using System.Xml;

using System.Net;
using System.Net.Sockets;
using System.Net.Mail;
using System.Xml.Serialization;

using VELSATO.Messages;
using VELSATO.Network;
using VELSATO.Printer;


using System.Globalization;

namespace Validation
{
    /// <summary>
    /// Owns every runtime object of the terminal. The config object _conf is cast to the global
    /// config type at almost every use, and the casts of _sh and _vrf depend on the branches in
    /// InitializeStateHandler and InitializeChipReader that created them.
    /// </summary>
    public class MainApplication : Form
    {
        #region ---------- Declarations ----------

        // Declare our objects
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Status text shown to the user. It is written mostly by sh_InfoEvent and by the port-open
        /// and Load error paths, and lblState_TextChanged logs every change after the designer's
        /// initial "-".
        /// </summary>
        private System.Windows.Forms.Label lblState;
        /// <summary>
        /// One-shot timer. Each Busy report under AutoFrontBack arms it with 5000 ms, an Idle
        /// report cancels it, and when it fires the window is sent behind other windows.
        /// </summary>
        private System.Windows.Forms.Timer timSendBackWin;
        /// <summary>
        /// Polls every 250 ms for a long mouse press. It is enabled only in CheckEvents, so no
        /// long-press detection happens before Form1_Load.
        /// </summary>
        private System.Windows.Forms.Timer timerAppSec;
        /// <summary>
        /// Enabled by the designer from the start. Every 250 ms it compares the cursor-hide
        /// deadline with the current time and shows or hides the cursor.
        /// </summary>
        private System.Windows.Forms.Timer timerMouseVisible;

        /// <summary>
        /// Printer dispatcher. It is created in the constructor before InitializeStateHandler,
        /// because the port-open methods set its Type and ComPort and several reader branches read
        /// its Printer. It is opened in Form1_Load and closed in Form1_FormClosed.
        /// </summary>
        private PrinterDispatcher _pd = null;

        /// <summary>
        /// Concrete type chosen by PrinterType: Mars, Smart, EasyPrinter or CXone handler. Later
        /// casts to a concrete handler type only hold for the configuration that created it.
        /// </summary>
        private Basic_Validity_StateHandler _sh = null;
        /// <summary>
        /// Validator created in InitializeChipReader. It stays null when ChipReaderType matches no
        /// branch, and the constructor then fails at the next step that dereferences it.
        /// </summary>
        private BaseCardValidation _vrf = null;
        /// <summary>
        /// Declared with the base config type but always assigned a global-config instance in
        /// BuildConfiguration, which is why every reader of it casts.
        /// </summary>
        private VELSATO.Files.XMLConfig _conf = null;
        /// <summary>
        /// Created only after BuildConfiguration, so configuration loading reports through Trace
        /// instead of this logger.
        /// </summary>
        private VELSATO.Logger _log = null;
        /// <summary>
        /// Reader parameters handed to _vrf.InitReader in Form1_Load. The MARS path also patches
        /// its PortName there from the printer's serial port string.
        /// </summary>
        private VELSATO.RFID.BasicChipReaderData _ChipReaderData = null;


        /// <summary>
        /// At most one of these three port objects is used for the printer. Which one depends on
        /// PrinterType and, for EasyPrinter, on the port name text.
        /// </summary>
        private VELSATO.Interface.SerialInterface _comPort = null;
        private VELSATO.Interface.TcpInterface _ipPort = null;
        private VELSATO.Interface.UsbInterface _usbPort = null;

        // Resource Manager
        private ResourceManager _ResMan = null;
        /// <summary>
        /// Culture name chosen from the configured language: "en-GB" for English, "de-DE" for
        /// anything else. It is applied to both culture properties of the constructing thread.
        /// </summary>
        private string _Language = "";
        /// <summary>
        /// Last segment of the working directory. It prefixes the log file name in EasyPrinter PATH
        /// mode and is used as the TCP target name there.
        /// </summary>
        private string _SubFolderName = "";

        /// <summary>
        /// Resolved path of the main config file, passed on to the state handler. For an overload
        /// file it is the file named inside it, not the overload file itself.
        /// </summary>
        private string _GlobalConfigPath = null;

        /// <summary>
        /// Pixel tolerance. Mouse moves within this distance on both axes of the last recorded
        /// point do not postpone hiding the cursor.
        /// </summary>
        private const int diff = 10;
        /// <summary>
        /// Path and value pairs collected from all override files. They are only added to, never
        /// cleared, so they accumulate if the override pass runs more than once.
        /// </summary>
        private List<VELSATO.StringEntry> xmlOverride = new List<VELSATO.StringEntry>();

        #endregion


        #region ---------- Config Handling ----------

        /// <summary>
        /// Collects text values from every GlobalConfigEx*.xml beside the main config, writes them
        /// into an XML copy of the loaded config, and reloads the config from that copy. The
        /// override files apply only values; they cannot add elements that the main config lacks.
        /// </summary>
        private void OverloadByDeviceConfigurationFile(string PathToGlobalConfig)
        {
            // Any failure while reading or parsing an override file, or while getting the current
            // XML, abandons the whole override pass and leaves the config as it was loaded. A
            // failure after the reload has nothing left to undo.
            try
            {
                // The overrides are searched next to the main file. For example, a main path
                // "C:\cfg\GlobalConfig.xml" searches the folder "C:\cfg", without subfolders.
                string BaseDir = System.IO.Path.GetDirectoryName(PathToGlobalConfig);
                // Files are scanned in the order the enumeration returns them. All their pairs are
                // appended to one list, so when two files set the same path, the pair applied
                // later wins.
                foreach (string file in Directory.EnumerateFiles(BaseDir, "GlobalConfigEx*.xml", SearchOption.TopDirectoryOnly))
                {
                    // Each override file is read completely as UTF-8 text before it is parsed.
                    string XmlAsString = VELSATO.Files.TextFile.ReadAllFromFile(file, Encoding.UTF8);
                    XmlDocument doc = new XmlDocument();
                    // Assigning InnerXml parses the text. A malformed file throws to the outer
                    // catch, and then no override from any file is applied.
                    doc.InnerXml = XmlAsString;

                    // Starting at the document element makes the root name the first path segment,
                    // which the rebasing step below relies on.
                    ScanXmlToText(doc.DocumentElement);
                }

                // The loaded config is turned back into XML so that the override paths can be
                // located with XPath.
                XmlDocument docMain = new XmlDocument();
                docMain.InnerXml = _conf.GetXmlString();

                // Pairs are applied one after another, so when a path repeats the later value
                // overwrites the earlier one.
                foreach (VELSATO.StringEntry InjectXML in xmlOverride)
                {
                    // A path missing from the main config makes SelectSingleNode return null, and
                    // the assignment then throws. That exception is swallowed, so only this entry
                    // is skipped and the rest still apply.
                    try
                    {
                        // Override files use the root element VELSATO_GlobalConfigDev. The path is
                        // rebased onto the main root. Example:
                        // "/VELSATO_GlobalConfigDev/ValidationAppConfig/Language" becomes
                        // "//VELSATO_GlobalConfig/ValidationAppConfig/Language". The paths carry no
                        // position index, so among repeated sibling elements of the same name only
                        // the first one can be overridden.
                        string replace = InjectXML.Name.Replace("/VELSATO_GlobalConfigDev", "//VELSATO_GlobalConfig");
                        // Setting InnerText replaces all content of the matched element with the
                        // plain text value.
                        docMain.SelectSingleNode(replace).InnerText = InjectXML.GetValueString();
                    }
                    catch
                    {
                    }
                }
                // Reloading from the patched XML is the only point at which the overrides take
                // effect in the config object.
                _conf.ReadFromXmlString(docMain.InnerXml);

                return;
            }
            catch
            { }
        }

        /// <summary>
        /// Walks the tree depth-first and records one pair for each text node: the element path of
        /// its parent and its text. Attributes are not among ChildNodes and are never visited, so
        /// attribute values in override files have no effect. Elements with no text content produce
        /// no pair.
        /// </summary>
        private void ScanXmlToText(XmlNode parent)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                switch (node.NodeType)
                {
                    // Only plain text nodes produce entries. For example,
                    // <Language>English</Language> under the root's ValidationAppConfig element
                    // gives the path of Language paired with "English".
                    case XmlNodeType.Text:
                        // The parent's path is used because the text node itself carries the name
                        // "#text", which would not match an element in the main config.
                        string nodePath = GetXPathToNode(node.ParentNode);
                        // InnerText of a text node is its own value, so it is copied exactly as
                        // written in the override file.
                        string value = node.InnerText;
                        xmlOverride.Add(new VELSATO.StringEntry(nodePath, value));

                        break;

                    default:
                        // Elements and any other node kinds are searched further. Nodes without
                        // children, such as comments, add nothing.
                        ScanXmlToText(node);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a slash-separated path of element names from the document down to the node.
        /// Example: the Language element under ValidationAppConfig under the root gives
        /// "/VELSATO_GlobalConfigDev/ValidationAppConfig/Language".
        /// </summary>
        private string GetXPathToNode(XmlNode node)
        {
            if (node.NodeType == XmlNodeType.Attribute)
            {
                // attributes have an OwnerElement, not a ParentNode; also they have 
                // to be matched by name, not found by position
                return string.Format(
                    "{0}/@{1}",
                    GetXPathToNode(((XmlAttribute)node).OwnerElement),
                    node.Name
                    );
            }
            if (node.ParentNode == null)
            {
                // the only node with no parent is the root node, which has no path
                return "";
            }

            // The path is built from the top down by recursing to the parent first. For example,
            // the document node gives "", the root element gives "/Root" and a child element gives
            // "/Root/Child".
            return string.Format(
                "{0}/{1}",
                GetXPathToNode(node.ParentNode),
              node.Name
                );
        }

        #endregion


        #region ---------- StateHandler ----------

        /// <summary>
        /// Dispatches on the upper-cased error source. PRINTER, CHIPREADER and DATABASE show the
        /// error image and send a notification mail, FEEDER is ignored, and NONE restores the
        /// normal screen. Any other value does nothing, and e must not be null because ToUpper is
        /// called on it.
        /// </summary>
        public void _sh_MessageFatalErrorEvent(object sender, string e)
        {
            // Each matching block passes the upper-cased source to the mail, so the subject and
            // body show it in capitals whatever case the handler sent.
            if (e.ToUpper() == "PRINTER")
            {
                // Show the ErrorScreen
                ShowErrorScreen();
                // Send Mail
                SendNotficationEMail(e.ToUpper());
            }

            if (e.ToUpper() == "CHIPREADER")
            {
                // Show the ErrorScreen
                ShowErrorScreen();
                // Send Mail
                SendNotficationEMail(e.ToUpper());
            }

            if (e.ToUpper() == "DATABASE")
            {
                // Show the ErrorScreen
                ShowErrorScreen();
                // Send Mail
                SendNotficationEMail(e.ToUpper());
            }

            // A feeder error leaves the screen unchanged and sends no mail.
            if (e.ToUpper() == "FEEDER")
            {
                return;
            }

            // NONE acts as the all-clear signal. It switches back from the error image to the
            // configured background and makes the status label visible again.
            if (e.ToUpper() == "NONE")
            {
                ShowCustomScreen();
            }
        }

        /// <summary>
        /// True while the error image is meant to be displayed. SetDialogStyle reads it so that it
        /// does not cover an error image with the normal background.
        /// </summary>
        private bool bfErrorScreenOn = false;

        /// <summary>
        /// Builds a plain-text mail with the error source, machine name, command line, network
        /// interfaces and the tail of the log file, then sends it with SmtpClient settings from the
        /// config. The send is synchronous, and every exception is caught and logged, so a failing
        /// mail never reaches the caller.
        /// </summary>
        private void SendNotficationEMail(string p)
        {
            // With no Bcc receivers configured no mail is built at all, even though a To address
            // exists in the SMTP settings.
            if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.ErrorMailReceiver.Count <= 0)
                return;

            try
            {
                MailMessage email_message = new MailMessage();

                // The subject is the terminal name and the source. For example, a terminal named
                // "T3" and source PRINTER give "T3: PRINTER".
                email_message.Subject = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.TerminalName + ": " +p;

                // The body labels are German text in the mail itself, so they are not taken from
                // the language resources.
                string strBody = "Fehlermeldung!" + Environment.NewLine;

                strBody += Environment.NewLine;
                strBody += Environment.NewLine;

                strBody += "***************************************************" + Environment.NewLine;
                strBody += "FEHLERQUELLE: " + p.ToUpper() + Environment.NewLine;
                strBody += "***************************************************" + Environment.NewLine;

                strBody += Environment.NewLine;
                strBody += Environment.NewLine;
                strBody += "SystemName: " + Environment.MachineName + Environment.NewLine;
                strBody += "CommandLine: " + Environment.CommandLine + Environment.NewLine;
                

                strBody += Environment.NewLine;
                strBody += Environment.NewLine;
                strBody += "Netzwerkinfos:" + Environment.NewLine;

                // Adds one block per entry returned by NetworkInfo, each with name, IP, MAC,
                // subnet and gateway, followed by a blank line.
                NetworkInfo.GetNetworkInfo().ForEach(
                        x =>
                        {
                            strBody += "Name: " + x.Name + Environment.NewLine;
                            strBody += "IP: " + x.IP + Environment.NewLine;
                            strBody += "MAC: " + x.MAC + Environment.NewLine;
                            strBody += "Subnet: " + x.Subnet + Environment.NewLine;
                            strBody += "Gateway: " + x.Gateway + Environment.NewLine;

                            strBody += Environment.NewLine;
                        });

                // The log tail is attached only when a log file name is configured. An empty name
                // skips this section entirely.
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.LogfileName != "")
                {
                    List<string> LogFooter = new List<string>();
                    // Asks for 100 lines counted from the end of the log file, which fills
                    // LogFooter through the ref parameter.
                    VELSATO.Files.TextFile.ReadFromFileByLineDownsideUp(ref LogFooter, ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.LogfileName, 100);

                    strBody += Environment.NewLine;
                    strBody += Environment.NewLine;
                    strBody += "Logfile: " + Environment.NewLine;
                    
                    // Each log line is prefixed with ">>>>> " so that it stands out from the
                    // header text of the mail.
                    LogFooter.ForEach(x => strBody += ">>>>> " + x + Environment.NewLine);

                    strBody += Environment.NewLine;
                    strBody += Environment.NewLine;
                    LogFooter = null;
                }

                email_message.Body = strBody;
                // MailAddress throws on a malformed From address. The outer catch then logs the
                // message and no mail is sent.
                email_message.From = new System.Net.Mail.MailAddress(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.SmtpClient.From);

                email_message.To.Add(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.SmtpClient.To);

                // Every configured receiver is added as Bcc, so receivers do not see each other's
                // addresses.
                foreach (var item in ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.ErrorMailReceiver)
                {
                    email_message.Bcc.Add(item);
                }

                // All connection settings come from the SmtpClient section of the config. Nothing
                // is hard-coded apart from the body layout.
                SmtpClient client = new SmtpClient();

                client.Port = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.SmtpClient.Port;
                client.EnableSsl = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.SmtpClient.EnableSsl;
                client.DeliveryMethod = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.SmtpClient.DeliveryMethod;
                client.UseDefaultCredentials = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.SmtpClient.UseDefaultCredentials;
                client.Host = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.SmtpClient.Host;

                string pwd = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.SmtpClient.Pwd;
                // The stored password is tried as encrypted text. If decryption throws, the stored
                // text is used unchanged as the password.
                try
                {
                    pwd = VELSATO.Crypto.Encryption.DecryptString(pwd, "<PASSWORD_DECRYPTION_KEY>");
                }
                catch
                {
                }
                // The user name comes from the config and the password is the possibly decrypted
                // value from above.
                client.Credentials = new NetworkCredential(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.SmtpClient.User, pwd);
                // Send blocks the thread that raised the fatal error event until the server
                // accepts the mail or an exception occurs.
                client.Send(email_message);
            }
            catch (Exception ex1)
            {
                // Covers every failure in building or sending the mail, including address format
                // errors and SMTP errors.
                this._log.LogToFile_Date("Exception at Mail send: " + ex1.Message);
            }
        }

        /// <summary>
        /// Shows the error text in a modeless dialog owned by this form. The work runs on the UI
        /// thread through Invoke, which blocks the raising thread until the dialog has been shown.
        /// The dialog needs the EasyPrinter handler, which only the EasyPrinter configuration
        /// creates.
        /// </summary>
        private void _sh_MessageErrorEvent(object sender, string e)
        {
            MethodInvoker metDelegate = () =>
            {
                StateHandlerMessageDlg dlg = new StateHandlerMessageDlg();
                // Setting Owner keeps the dialog above this form and ties its lifetime to the
                // form.
                dlg.Owner = this;
                // The dialog receives the state handler directly, so the dialog can act on the
                // handler itself.
                dlg.StateHandler = (EasyPrinter_Validity_StateHandler)_sh;
                dlg.MessageText = e;
                dlg.StartPosition = FormStartPosition.CenterScreen;
                dlg.Show();
                dlg.BringToFront();
            };
            // Invoke marshals to the UI thread, because the state handler may raise this event
            // from another thread.
            this.Invoke(metDelegate);

            return;
        }

        /// <summary>
        /// Forwards to the EasyPrinter handler. With any other handler type the as-cast yields
        /// null.
        /// </summary>
        public void Unpause()
        {
            (_sh as EasyPrinter_Validity_StateHandler).Unpause();
        }

        #endregion

        #region ---------- Designer ----------

        /// <summary>
        /// The components container holds the three timers, so disposing it also stops and releases
        /// them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout. It creates the status label and the three timers and hooks
        /// the form's Load, FormClosed and MouseMove events. Only timerMouseVisible starts enabled;
        /// the other two timers are started by code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainApplication));
            this.lblState = new System.Windows.Forms.Label();
            this.timSendBackWin = new System.Windows.Forms.Timer(this.components);
            this.timerAppSec = new System.Windows.Forms.Timer(this.components);
            this.timerMouseVisible = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblState
            // 
            this.lblState.BackColor = System.Drawing.SystemColors.Control;
            this.lblState.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblState.ForeColor = System.Drawing.Color.LimeGreen;
            this.lblState.Location = new System.Drawing.Point(475, 289);
            this.lblState.Name = "lblState";
            this.lblState.Size = new System.Drawing.Size(389, 167);
            this.lblState.TabIndex = 8;
            this.lblState.Text = "-";
            this.lblState.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblState.TextChanged += new System.EventHandler(this.lblState_TextChanged);
            // 
            // timSendBackWin
            // 
            this.timSendBackWin.Interval = 5000;
            this.timSendBackWin.Tick += new System.EventHandler(this.timSendBackWin_Tick);
            // 
            // timerAppSec
            // 
            this.timerAppSec.Interval = 250;
            this.timerAppSec.Tick += new System.EventHandler(this.timerAppSec_Tick);
            // 
            // timerMouseVisible
            // 
            this.timerMouseVisible.Enabled = true;
            this.timerMouseVisible.Interval = 250;
            this.timerMouseVisible.Tick += new System.EventHandler(this.timerMouseVisible_Tick);
            // 
            // MainApplication
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(886, 570);
            this.Controls.Add(this.lblState);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "VELSATO Validation";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseMove);
            this.ResumeLayout(false);
        }

        #endregion

        /*
         *  Constructor
         */
        #region ---------- Construktor ----------

        public MainApplication()
            : this("")
        {
        }

        

        /// <summary>
        /// Deadline after which the cursor is hidden. It starts at construction time, so the cursor
        /// hides on the first timer tick unless the mouse has moved far enough by then.
        /// </summary>
        private DateTime _MakeMouseCursorInvisibleTime = DateTime.Now;
        /// <summary>
        /// Remembers the last applied visibility, so that Cursor.Show and Cursor.Hide are called
        /// only on a change and stay balanced.
        /// </summary>
        private bool _MousePointerVisible = true;
        
        /// <summary>
        /// The order of steps matters. The config is loaded before anything reads it, the logger
        /// before the port-open methods that log, the dispatcher before the state handler that sets
        /// its port, the state handler and reader before the steps that cast _sh or use _vrf.
        /// </summary>
        public MainApplication(string PathToGlobalConfig)
        {
            // Runs first so that lblState exists when the port-open methods called from
            // InitializeStateHandler write error texts to it.
            InitializeComponent();

            // Starts with no error image recorded, so SetDialogStyle may load the normal
            // background.
            bfErrorScreenOn = false;

            // Fills _conf and _GlobalConfigPath. Every later step reads _conf.
            BuildConfiguration(PathToGlobalConfig);

            // Translate the UI Text
            string szLang = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.Language;
            // Only the exact value "English" selects English. Any other value, including empty or
            // differently cased text, falls back to German resources.
            switch (szLang)
            {
                case "English":
                    _Language = "en-GB";
                    // The resource base name is the form's namespace plus
                    // ".Properties.Messages_en-GB", looked up in this assembly.
                    _ResMan = new ResourceManager(this.GetType().Namespace + ".Properties.Messages_en-GB", this.GetType().Assembly);
                    break;
                default:
                    _Language = "de-DE";
                    _ResMan = new ResourceManager(this.GetType().Namespace + ".Properties.Messages_de-DE", this.GetType().Assembly);
                    break;
            }
            // Only the constructing thread is switched. This affects date and number formatting on
            // that thread.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(_Language);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(_Language);

            // Subfoldername ermitteln
            string fp = Environment.CurrentDirectory;
            // Splits on backslash and keeps the last part. For example, "C:\Apps\Terminal3" gives
            // "Terminal3", and a drive root such as "C:\" gives an empty string.
            string[] fol = fp.Split('\\');
            _SubFolderName = fol[fol.Length - 1];

           
            // The logger appends to an existing file and does not keep it open between writes.
            _log = new VELSATO.Logger();
            _log.AppendToLogFile = true;
            _log.KeepLogFileOpen = false;

            // Only the EasyPrinter type with a port name containing "PATH" and a non-empty log
            // name rewrites the log file name. Every other case uses the configured name
            // unchanged.
            if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.PrinterType == "EasyPrinter")
            {
                //Check Pfad!
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortName.ToString().Contains("PATH"))
                {
                    if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.LogfileName.Length > 0)
                    {
                        string szLogFileName = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.LogfileName;

                        // Keeps the folder part and prefixes the file part with the subfolder
                        // name. For example, "D:\log\valid.log" with subfolder "T3" gives
                        // "D:\log\T3_valid.log", and a bare "valid.log" gives "T3_valid.log".
                        string[] spValues = szLogFileName.Split('\\');
                        string szNewLogFilePath = "";
                        for (int i = 0; i < spValues.Length - 1; i++)
                        {
                            szNewLogFilePath = szNewLogFilePath + spValues[i] + "\\";
                        }

                        szNewLogFilePath = szNewLogFilePath + _SubFolderName + "_" + spValues[spValues.Length - 1];

                        _log.FileName = szNewLogFilePath;
                    }
                    else
                    {
                        // The name here is empty, so the logger receives an empty file name.
                        _log.FileName = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.LogfileName;
                    }
                }
                else
                {
                    _log.FileName = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.LogfileName;
                }
            }
            else
            {
                _log.FileName = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.LogfileName;
            }

            // The first log entries record the product version and the config path as given, which
            // may be empty or point to an overload file.
            _log.LogToFile_Date("VELSATO Validation v" + Application.ProductVersion + " started!");
            _log.LogToFile_Date("PathToGlobalConfig: " + PathToGlobalConfig);


            // create instances
            _pd = new PrinterDispatcher();

            // The state handler comes first. For SMART, EasyPrinter and CXone it opens the printer
            // port while it is built.
            InitializeStateHandler();
            // Some reader types take _pd.Printer as their interface, so the dispatcher must
            // already have its type and port.
            InitializeChipReader();
            // Dereferences _vrf, so ChipReaderType must have matched a branch in
            // InitializeChipReader.
            InitializeValidation();
            // Copies the ODBC settings onto the validator's connection before the result columns
            // are registered.
            InitializeOdbc();

            // Must come after both the state handler and the validator, because it adds columns to
            // _vrf and texts to the concrete handler type.
            ConfigureUsedDatabaseColumns();

            // Hands the validator to the state handler, which uses it during the print job.
            _sh.ValidationOperator = _vrf;
            // The validator receives the path exactly as passed in, which may be empty or an
            // overload file. This differs from _GlobalConfigPath.
            _vrf.PathToGlobalConfig = PathToGlobalConfig;
        }

        /// <summary>
        /// Loads the config from one of three sources. An overload file supplies a collected config
        /// XML and is not followed by the override pass. An empty path falls back to the path in
        /// the application settings. A normal path is read directly. The last two cases then apply
        /// the GlobalConfigEx override files from the same folder.
        /// </summary>
        private void BuildConfiguration(string PathToGlobalConfig)
        {
            _conf = new VELSATO.Files.VELSATO_GlobalConfig();


            // Only a non-empty path is checked for being an overload file.
            if (PathToGlobalConfig != string.Empty && VELSATO.Service.ServiceInstanceHandler.IsOverloadConfigFile(PathToGlobalConfig))
            {
                Trace.WriteLine("Das angegebene File ist ein OverloadConfigfile (PathToGlobalConfig): " + PathToGlobalConfig);

                // The service instance name is only written to Trace and not used further.
                string serviceName = VELSATO.Service.ServiceInstanceHandler.GetInstanceNameFromCollectedConfig(PathToGlobalConfig);
                Trace.WriteLine("ServiceName: " + serviceName);
                
                string configXml = VELSATO.Service.ServiceInstanceHandler.GetCollectedConfig(PathToGlobalConfig);
                
                // overriding exisitng global config variable!!! is okay, we need it 
                _GlobalConfigPath = VELSATO.Service.ServiceInstanceHandler.GlobalConfigFilenameFromOverloadFile(PathToGlobalConfig);
                Trace.WriteLine("_GlobalConfigPath: " + _GlobalConfigPath);

                // The overload case returns right after this, so GlobalConfigEx override files are
                // not applied to it.
                _conf.ReadFromXmlString(configXml);

                return;
            }
            Trace.WriteLine("Kein File angegeben oder es war ein NORMALES GlobalConfig.xml File (Standardvariante)!!!");


            // No path given: the config file location comes from the application settings.
            if (PathToGlobalConfig == null || PathToGlobalConfig == "")
            {
                // load the configuration
                string Path = "";

                Validation.Properties.Settings set = new Validation.Properties.Settings();
                Path = set.ConfigFile;

                set = null;

                // A missing file is first written from the freshly constructed config object, so
                // it holds its initial values, and then read back like any other file.
                if (!File.Exists(Path))
                {
                    // create file
                    _conf.WriteToFile(Path);
                }

                _conf.ReadFromFile(Path);

                // When reading converted an older file layout, the file is rewritten so that it
                // holds the converted form from then on.
                if (_conf.FileConverted)
                {
                    _conf.WriteToFile(Path);
                }

                // The fallback path becomes the resolved config path used by the state handler and
                // the override pass.
                _GlobalConfigPath = Path;
            }
            else
            {
                // An explicit normal file is read as given. How a missing file is handled is up to
                // ReadFromFile.
                _conf.ReadFromFile(PathToGlobalConfig);
                _GlobalConfigPath = PathToGlobalConfig;
            }

            Trace.WriteLine("PathToGlobalConfig: " + PathToGlobalConfig);

            // The override files are searched in the folder of the resolved path, which is the
            // settings path when none was given.
            OverloadByDeviceConfigurationFile(_GlobalConfigPath);
        }

        /// <summary>
        /// Creates a new serial interface with initial settings: COM1, 9600 baud, 8 data bits, no
        /// parity, one stop bit, 1000 ms timeout, asynchronous mode. It does not open the port, and
        /// each caller overwrites most of these values before opening.
        /// </summary>
        private void CreateComPort()
        {
            _comPort = new VELSATO.Interface.SerialInterface();

            _comPort.Asyncron = true;

            _comPort.ComBaudRate = 9600;
            _comPort.ComDataBits = 8;
            _comPort.MinDataToRead = 0;
            _comPort.ComParity = Parity.None;
            _comPort.Port = "COM1";
            _comPort.ComStopBits = StopBits.One;
            _comPort.Timeout = 1000;
        }

        #endregion

        /*
         *  Info Event
         */
        #region ---------- StateHandler Handling ----------

        private void ConfigureUsedDatabaseColumns()
        {
            // --- Ausgabetext definieren

            // -------------->SHORT-VALIDTO CARD STATUS
            if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.PrinterType == "MARS")
            {
                // For MARS the validity text column is always requested from the database.
                // Additional texts are requested only when flagged SourceDB, but every additional
                // text is handed to the printer settings, whether its text comes from the database
                // or is fixed.
                _vrf.OdbcConnection.AddResult(((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.ValidityText.Name);

                foreach (VELSATO.Files.MarsTextFragment AddText in ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.AdditionalText)
                {
                    if (AddText.SourceDB)
                    {
                        _vrf.OdbcConnection.AddResult(AddText.Name);
                    }
                    ((Mars_Validity_StateHandler)_sh).PrinterMars.AdditionalText.Add(AddText);
                }
            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.PrinterType == "SMART")
            {
                // SMART handles texts like MARS and additionally copies the images to print into
                // the printer settings.
                _vrf.OdbcConnection.AddResult(((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.ValidityText.Name);

                foreach (VELSATO.Files.SmartTextFragment AddText in ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.AdditionalText)
                {
                    if (AddText.SourceDB)
                    {
                        _vrf.OdbcConnection.AddResult(AddText.Name);
                    }
                    ((Smart_Validity_StateHandler)_sh).PrinterSmart.AdditionalText.Add(AddText);
                }

                foreach (VELSATO.Files.SmartPrinterImageFragmet AddImg in ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.ImagesToPrint)
                {
                    ((Smart_Validity_StateHandler)_sh).PrinterSmart.ImagesToPrint.Add(AddImg);
                }
            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.PrinterType == "EasyPrinter")
            {
                // EasyPrinter also registers the column named in each print condition, so that the
                // validator collects that column's value.
                _vrf.OdbcConnection.AddResult(((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ValidityText.Name);

                // The condition text is split with "=" and "%%ELSE%%" as separators to get its
                // column name. An empty result registers nothing, and an empty condition is
                // skipped.
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ValidityText.PrintCondition != "")
                {
                    string szConditon = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ValidityText.PrintCondition;
                    string ColumnNameString = string.Empty;

                    ColumnNameString = VELSATO.StringUtils.GetNameFromNameValuePair(szConditon, new string[] { "=", "%%ELSE%%" });

                    if (ColumnNameString != string.Empty)
                    {
                        // The column is added to ChipDataList with an empty value and the flag
                        // true, next to the database results.
                        _vrf.ChipDataList.Add(ColumnNameString, string.Empty, true);
                    }
                }

                // Each additional text gets the same treatment as the validity text: a database
                // column when SourceDB is set, and a condition column when a condition is present.
                foreach (VELSATO.Files.EasyPrinterTextFragment AddText in ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.AdditionalText)
                {
                    if (AddText.SourceDB)
                    {
                        _vrf.OdbcConnection.AddResult(AddText.Name);
                    }

                    if (AddText.PrintCondition != "")
                    {
                        string szConditon = AddText.PrintCondition;
                        string ColumnNameString = string.Empty;

                        ColumnNameString = VELSATO.StringUtils.GetNameFromNameValuePair(szConditon, new string[] { "=", "%%ELSE%%" });

                        if (ColumnNameString != string.Empty)
                        {
                            _vrf.ChipDataList.Add(ColumnNameString, string.Empty, true);
                        }
                    }

                    ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.AdditionalText.Add(AddText);
                }

                // All configured images are handed over unchanged. They are not registered as
                // columns.
                foreach (VELSATO.Files.EasyPrinterImageFragmet AddImg in ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ImagesToPrint)
                {
                    ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ImagesToPrint.Add(AddImg);
                }
            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.PrinterType == "CXone")
            {
                // CXone registers texts like MARS and has no images. Any PrinterType other than
                // these four registers no columns at all.
                _vrf.OdbcConnection.AddResult(((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.ValidityText.Name);

                foreach (VELSATO.Files.CXoneTextFragment AddText in ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.AdditionalText)
                {
                    if (AddText.SourceDB)
                    {
                        _vrf.OdbcConnection.AddResult(AddText.Name);
                    }
                    ((CXone_Validity_StateHandler)_sh).PrinterSettings.AdditionalText.Add(AddText);
                }
            }
        }

        /// <summary>
        /// Copies every ODBC setting one to one from the config onto the validator's connection
        /// settings.
        /// </summary>
        private void InitializeOdbc()
        {
            _vrf.OdbcConnection.OdbcSettings.UseOdbc = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).OdbcConfig.UseOdbc;
            _vrf.OdbcConnection.OdbcSettings.ODBC_ConnectionName = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).OdbcConfig.ODBC_ConnectionName;
            _vrf.OdbcConnection.OdbcSettings.ODBC_Command = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).OdbcConfig.ODBC_Command;
            _vrf.OdbcConnection.OdbcSettings.CardStateColumnName = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).OdbcConfig.CardStateColumnName;
            _vrf.OdbcConnection.OdbcSettings.MensaColumnName = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).OdbcConfig.MensaColumnName;
            _vrf.OdbcConnection.OdbcSettings.SetDbData = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).OdbcConfig.SetDbData;
        }

        /// <summary>
        /// Copies web-service, card-format and test settings onto the validator, together with the
        /// logger and the resource manager.
        /// </summary>
        private void InitializeValidation()
        {
            _vrf.Log = _log;
            _vrf.WebUser = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).WebServiceConfig.WebUser;
            _vrf.WebPwd = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).WebServiceConfig.WebPwd;
            _vrf.WebUrl = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).WebServiceConfig.WebUrl;
            _vrf.WebMensa = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).WebServiceConfig.UseMensa;

            _vrf.WebHybridData = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).WebServiceConfig.UseHybridData;

            _vrf.WebServiceType = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).WebServiceConfig.WebServiceType;
            // The selected web-service type is written both to Trace and to the log file, so it
            // appears in the log of each start.
            Trace.WriteLine("WEBSERVICETYPE: " + _vrf.WebServiceType.ToString());
            _log.LogToFile_Date("WEBSERVICETYPE: " + _vrf.WebServiceType.ToString());

            // RequestType is taken from the DatabaseField setting and ValidationDataField from the
            // CardMemory setting of the data link.
            _vrf.RequestType = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationDataLink.DatabaseField;
            _vrf.ValidationDataField = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationDataLink.CardMemory;
            _vrf.TestDatabaseKey = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.TestId;
            _vrf.TestDate = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.TestDatum;
            _vrf.TextInvalid = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.TextInvalid;
            _vrf.TextCardDefekt = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.ChipDefekt;


            _vrf.UseShortExpireDate = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.UseShortDate;
            _vrf.UseReverseUID = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.ReverseUID;

            _vrf.CardType = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.CardType;
            _vrf.UniCode = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.UniCode;

            _vrf.UnlimitedCard.ConvertedCardText = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.UnlimitedCard.ConvertedCardText;
            _vrf.UnlimitedCard.DatabaseValidityText = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.UnlimitedCard.DatabaseValidityText;
            _vrf.ExpireDateToChip = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.WriteExpireDateToChip;


            // The key used for database error tests comes from the admin section (DbTestID), not
            // from the general TestId above.
            _vrf.DbErrorTestKey = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.DbTestID;
            _vrf.ResMan = _ResMan;
        }

        /// <summary>
        /// Chooses the validator class and the reader parameter object from ChipReaderType. The
        /// match is an exact, case-sensitive comparison with the enum name. BrinetorMode selects
        /// CardValidationBrinetor instead of CardValidation in every branch. If no branch matches,
        /// _vrf and _ChipReaderData stay null.
        /// </summary>
        private void InitializeChipReader()
        {
            // Chipreader einrichten
            // -------->CHIPREADER<--------------------
            if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.MIFAREMARS))
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.MIFAREMARS);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.MIFAREMARS);

                // MIFAREMARS uses its own reader data type with fixed key slots and a data sector,
                // and sets no port. Form1_Load later gives it the printer's serial port string.
                _ChipReaderData = new VELSATO.RFID.MifareMarsChipReaderData();

                // In Brinetor mode, the A4 slot is filled with key A1.
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    ((VELSATO.RFID.MifareMarsChipReaderData)_ChipReaderData).MifareKeyA4 = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.MifareKeyA1;
                else
                    ((VELSATO.RFID.MifareMarsChipReaderData)_ChipReaderData).MifareKeyA4 = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.MifareKeyA4;

                ((VELSATO.RFID.MifareMarsChipReaderData)_ChipReaderData).MifareKeyB1 = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.MifareKeyB1;
                ((VELSATO.RFID.MifareMarsChipReaderData)_ChipReaderData).DataSector = (int)((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.ValidDataInSector;

            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.MIFARE))
            {
                // Plain MIFARE registers three keys by type letter and number (A1, A4, B1) and
                // uses the configured reader name as its port.
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.MIFARE);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.MIFARE);

                _ChipReaderData = new VELSATO.RFID.MifareChipReaderData();

                ((VELSATO.RFID.MifareChipReaderData)_ChipReaderData).AddKey('A', 1, ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.MifareKeyA1);
                ((VELSATO.RFID.MifareChipReaderData)_ChipReaderData).AddKey('A', 4, ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.MifareKeyA4);
                ((VELSATO.RFID.MifareChipReaderData)_ChipReaderData).AddKey('B', 1, ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.MifareKeyB1);

                ((VELSATO.RFID.MifareChipReaderData)_ChipReaderData).PortName = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.ReaderName;

            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.MIFARE_COMBI_MOBIFARE))
            {
                // Like MIFARE, plus HybridData, which takes the reader name of the contact chip
                // configuration.
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.MIFARE_COMBI_MOBIFARE);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.MIFARE_COMBI_MOBIFARE);

                _ChipReaderData = new VELSATO.RFID.MifareChipReaderData();

                ((VELSATO.RFID.MifareChipReaderData)_ChipReaderData).AddKey('A', 1, ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.MifareKeyA1);
                ((VELSATO.RFID.MifareChipReaderData)_ChipReaderData).AddKey('A', 4, ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.MifareKeyA4);
                ((VELSATO.RFID.MifareChipReaderData)_ChipReaderData).AddKey('B', 1, ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.MifareKeyB1);

                ((VELSATO.RFID.MifareChipReaderData)_ChipReaderData).PortName = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.ReaderName;
                ((VELSATO.RFID.MifareChipReaderData)_ChipReaderData).HybridData = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ContactChipConfig.ReaderName;

            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.LEGIC))
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.LEGIC);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.LEGIC);

                _ChipReaderData = new VELSATO.RFID.LegicChipReaderData();

                // The port string joins port number and baud rate. For example, PortNr 3 and
                // Baudrate 38400 give "COM3:38400". No printer interface is attached.
                _ChipReaderData.PortName = "COM" + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.PortNr.ToString() + ":" + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.Baudrate.ToString();
                _ChipReaderData.PrinterInterface = null;
            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.GIGATEK_125kHz_EasyPrinter))
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.GIGATEK_125kHz_EasyPrinter);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.GIGATEK_125kHz_EasyPrinter);

                // This reader is reached through the printer, so the port name stays empty and the
                // printer interface is attached.
                _ChipReaderData = new VELSATO.RFID.GIGATEK125kHzEasyPrinterChipReaderData();
                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = _pd.Printer;
            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.EPS3_INTERNAL_LEGIC))
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.EPS3_INTERNAL_LEGIC);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.EPS3_INTERNAL_LEGIC);

                // Internal Legic reader in the printer: the printer interface is attached, the SC,
                // SSC and reader mode settings are copied, and no port is set.
                _ChipReaderData = new VELSATO.RFID.LegicChipReaderData();

                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = _pd.Printer;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).SC = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.SC;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).SSC = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.SSC;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).ReaderMode = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.ReaderMode;
            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.EPS3_INTERNAL_LEGIC_COMBI_COMPARIBLE))
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.EPS3_INTERNAL_LEGIC_COMBI_COMPARIBLE);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.EPS3_INTERNAL_LEGIC_COMBI_COMPARIBLE);

                _ChipReaderData = new VELSATO.RFID.LegicChipReaderData();

                // The empty port name set here is replaced at the end of the block by the
                // "COM<nr>:<baud>" string. This branch does not set PrinterInterface.
                _ChipReaderData.PortName = "";
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).SC = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.SC;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).SSC = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.SSC;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).ReaderMode = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.ReaderMode;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).PortNr = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.PortNr;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).Baudrate = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.Baudrate;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).PortName = "COM" + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.PortNr + ":" + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.Baudrate;

            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.MIFARE_COMBI_LEGIC))
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.MIFARE_COMBI_LEGIC);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.MIFARE_COMBI_LEGIC);

                // PrinterInterface is explicitly null here. As in the previous branch, the empty
                // port name is later overwritten by the COM string.
                _ChipReaderData = new VELSATO.RFID.LegicChipReaderData();

                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = null;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).SC = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.SC;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).SSC = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.SSC;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).ReaderMode = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.ReaderMode;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).PortNr = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.PortNr;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).Baudrate = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.Baudrate;
                ((VELSATO.RFID.LegicChipReaderData)_ChipReaderData).PortName = "COM" + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.PortNr + ":" + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.Baudrate;


            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.TWN4_TLEGIC_INTERNAL))
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.TWN4_TLEGIC_INTERNAL);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.TWN4_TLEGIC_INTERNAL);

                // TWN4 reader: it gets the printer interface as well as a COM string, plus the
                // Legic settings.
                _ChipReaderData = new VELSATO.RFID.TWN4ChipReaderData();

                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = _pd.Printer;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).SC = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.SC;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).SSC = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.SSC;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).ReaderMode = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.ReaderMode;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).PortNr = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.PortNr;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).Baudrate = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.Baudrate;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).PortName = "COM" + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.PortNr + ":" + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.Baudrate;

                // Mifare is false only for the three Legic CardMemory values listed. Every other
                // CardMemory value, including non-Legic ones, sets it true.
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationDataLink.CardMemory == VELSATO.RFID.ValidationDataField.TWN4_LEGIC_READSECTOR4UID12 ||
                    ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationDataLink.CardMemory == VELSATO.RFID.ValidationDataField.TWN4_LEGIC_READSECTOR21UID12 ||
                    ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationDataLink.CardMemory == VELSATO.RFID.ValidationDataField.TWN4_LEGIC_READSECTOR21UID)
                {
                    ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).Mifare = false;
                }
                else
                {
                    ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).Mifare = true;
                }
            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.TWN4_TLEGIC_INTERNAL_COMBI_COMPARIBLE))
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.TWN4_TLEGIC_INTERNAL_COMBI_COMPARIBLE);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.TWN4_TLEGIC_INTERNAL_COMBI_COMPARIBLE);

                // Same setup as the TWN4 branch above, including the same Mifare decision from
                // CardMemory.
                _ChipReaderData = new VELSATO.RFID.TWN4ChipReaderData();

                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = _pd.Printer;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).SC = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.SC;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).SSC = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.SSC;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).ReaderMode = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.ReaderMode;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).PortNr = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.PortNr;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).Baudrate = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.Baudrate;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).PortName = "COM" + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.PortNr + ":" + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.Baudrate;

                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationDataLink.CardMemory == VELSATO.RFID.ValidationDataField.TWN4_LEGIC_READSECTOR4UID12 ||
                    ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationDataLink.CardMemory == VELSATO.RFID.ValidationDataField.TWN4_LEGIC_READSECTOR21UID12 ||
                    ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationDataLink.CardMemory == VELSATO.RFID.ValidationDataField.TWN4_LEGIC_READSECTOR21UID)
                {
                    ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).Mifare = false;
                }
                else
                {
                    ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).Mifare = true;
                }
            }

            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.TWN4_TLEGIC_INTERNAL_COMBI_Mifare_Compatible))
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.TWN4_TLEGIC_INTERNAL_COMBI_Mifare_Compatible);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.TWN4_TLEGIC_INTERNAL_COMBI_Mifare_Compatible);

                // Same setup as the TWN4 branch above, including the same Mifare decision from
                // CardMemory.
                _ChipReaderData = new VELSATO.RFID.TWN4ChipReaderData();

                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = _pd.Printer;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).SC = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.SC;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).SSC = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.SSC;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).ReaderMode = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.ReaderMode;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).PortNr = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.PortNr;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).Baudrate = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.Baudrate;
                ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).PortName = "COM" + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.PortNr + ":" + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).LegicConfig.Baudrate;

                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationDataLink.CardMemory == VELSATO.RFID.ValidationDataField.TWN4_LEGIC_READSECTOR4UID12 ||
                    ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationDataLink.CardMemory == VELSATO.RFID.ValidationDataField.TWN4_LEGIC_READSECTOR21UID12 ||
                    ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationDataLink.CardMemory == VELSATO.RFID.ValidationDataField.TWN4_LEGIC_READSECTOR21UID)
                {
                    ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).Mifare = false;
                }
                else
                {
                    ((VELSATO.RFID.TWN4ChipReaderData)_ChipReaderData).Mifare = true;
                }
            }

            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.CCR2500_SICARD))
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.CCR2500_SICARD);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.CCR2500_SICARD);

                // Uses the Mifare reader data type but registers no keys. It reads through the
                // printer with an empty port name.
                _ChipReaderData = new VELSATO.RFID.MifareChipReaderData();
                _ChipReaderData.PortName = "";
                _ChipReaderData.PrinterInterface = _pd.Printer;
            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.EDUCard))
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.EDUCard);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.EDUCard);

                // EDUCard reads a contact chip. The port is the contact reader name, and the
                // second reader name plus the EDUCard code, class and validity fields come from
                // the same config section.
                _ChipReaderData = new VELSATO.RFID.ChipcardReaderData();
                _ChipReaderData.PortName = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ContactChipConfig.ReaderName;
                ((VELSATO.RFID.ChipcardReaderData)_ChipReaderData).TkReaderName = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ContactChipConfig.TkReaderName;
                ((VELSATO.RFID.ChipcardReaderData)_ChipReaderData).CodeEduCardChip = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ContactChipConfig.CodeEduCardChip;
                ((VELSATO.RFID.ChipcardReaderData)_ChipReaderData).EduCardKlasse = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ContactChipConfig.EduCardKlasse;
                ((VELSATO.RFID.ChipcardReaderData)_ChipReaderData).EduCardValidFrom = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ContactChipConfig.EduCardValidFrom;
                ((VELSATO.RFID.ChipcardReaderData)_ChipReaderData).EduCardValidTo = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ContactChipConfig.EduCardValidTo;
            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.ALLCID_FEIGEN_COMBI))
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.ALLCID_FEIGEN_COMBI);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.ALLCID_FEIGEN_COMBI);

                // ALLCID combi reader: the reader data object is created with no parameters set.
                _ChipReaderData = new VELSATO.RFID.ChipcardReaderData();
            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderType == Enum.GetName(typeof(VELSATO.RFID.ChipReaderTypes), VELSATO.RFID.ChipReaderTypes.EPS3_INTERNAL_MIFARE_MULTI_KEY))
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    _vrf = new CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes.EPS3_INTERNAL_MIFARE_MULTI_KEY);
                else
                    _vrf = new CardValidation(VELSATO.RFID.ChipReaderTypes.EPS3_INTERNAL_MIFARE_MULTI_KEY);

                // Multi-key Mifare. Reader name "EPS3" (case-insensitive) means the printer's
                // internal reader with an empty port; any other name becomes the port name.
                _ChipReaderData = new VELSATO.RFID.MifareChipReaderData();

                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.ReaderName.ToUpper() == "EPS3")
                {
                    ((VELSATO.RFID.MifareChipReaderData)_ChipReaderData).PrinterInterface = _pd.Printer;
                    ((VELSATO.RFID.MifareChipReaderData)_ChipReaderData).PortName = "";
                }
                else
                {
                    ((VELSATO.RFID.MifareChipReaderData)_ChipReaderData).PortName = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MifareConfig.ReaderName;
                }

                // A reader name of "PRINTER" (case-insensitive) also attaches the printer
                // interface but keeps "PRINTER" as the port name. After the EPS3 case the port is
                // empty, so this check does not match there.
                if (((VELSATO.RFID.MifareChipReaderData)_ChipReaderData).PortName.ToUpper() == "PRINTER")
                {
                    _ChipReaderData.PrinterInterface = _pd.Printer;
                }
            }

            // Only set when a branch matched. The cast is correct because the same BrinetorMode
            // flag chose the class above.
            if (_ChipReaderData != null)
            {
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).CustomerConfig.BrinetorMode)
                    ((CardValidationBrinetor)_vrf).CardNrIdLen = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderCardNrDigits;
                else
                    ((CardValidation)_vrf).CardNrIdLen = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ChipReaderCardNrDigits;
            }
        }

        /// <summary>
        /// Builds the state handler for the configured PrinterType and copies that printer's
        /// settings onto it. For SMART, EasyPrinter and CXone it also opens the printer port here,
        /// during construction. Then it sets the common network, resource, config-path, dispatcher
        /// and log settings and subscribes the three events. PrinterType must be one of the four
        /// names, otherwise _sh stays null when the common settings are applied.
        /// </summary>
        private void InitializeStateHandler()
        {
            // Printerobjekt erzeugen
            if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.PrinterType == "MARS")
            {
                // MARS opens no port here. Its serial port string is taken from the printer in
                // Form1_Load.
                _pd.Type = PrinterDispatcher.PrinterType.Mars;
                _sh = new Mars_Validity_StateHandler();

                ((Mars_Validity_StateHandler)_sh).InsertFromFrontSlot = true;

                // Druckparameter
                ((Mars_Validity_StateHandler)_sh).PrinterMars.PrintEnergy = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.PrintEnergy;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.EraseXStart = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.EraseXStart;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.EraseXEnd = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.EraseXEnd;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.EraseYStart = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.EraseYStart;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.EraseYEnd = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.EraseYEnd;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.Landscape = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.ValidityText.Landscape;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.Rotate180Degrees = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.ValidityText.Rotate180Degrees;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.TextXZoom = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.ValidityText.TextXZoom;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.TextYZoom = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.ValidityText.TextYZoom;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.TextPitch = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.ValidityText.TextPitch;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.XPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.ValidityText.XPos;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.ValidityText.YPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.ValidityText.YPos;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.Landscape = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.InvalidText.Landscape;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.Rotate180Degrees = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.InvalidText.Rotate180Degrees;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.TextXZoom = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.InvalidText.TextXZoom;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.TextYZoom = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.InvalidText.TextYZoom;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.TextPitch = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.InvalidText.TextPitch;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.XPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.InvalidText.XPos;
                ((Mars_Validity_StateHandler)_sh).PrinterMars.InvalidText.YPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).MarsConfig.InvalidText.YPos;
            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.PrinterType == "SMART")
            {
                // Smart_OpenPort sets this type again and also assigns the opened serial port to
                // the dispatcher.
                _pd.Type = PrinterDispatcher.PrinterType.Atlas;
                // The port is opened before the handler exists. An open failure only shows the
                // error text and image, and construction goes on.
                Smart_OpenPort();

                _sh = new Smart_Validity_StateHandler();
                ((Smart_Validity_StateHandler)_sh).InsertFromFrontSlot = true;

                // Druckparameter
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.EraseXStart = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.EraseXStart;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.EraseXEnd = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.EraseXEnd;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.EraseYStart = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.EraseYStart;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.EraseYEnd = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.EraseYEnd;

                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.Landscape = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.ValidityText.Landscape;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.Rotate180Degrees = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.ValidityText.Rotate180Degrees;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.FontSize = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.ValidityText.FontSize;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.XPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.ValidityText.XPos;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.YPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.ValidityText.YPos;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.SourceDB = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.ValidityText.SourceDB;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.FixText = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.ValidityText.FixText;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.Name = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.ValidityText.Name;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ValidityText.PrintCondition = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.ValidityText.PrintCondition;

                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.UseDD = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.DD_Settings.UseDD;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val1_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.DD_Settings.DD_Val1_Min;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val2_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.DD_Settings.DD_Val2_Min;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val3_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.DD_Settings.DD_Val3_Min;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val4_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.DD_Settings.DD_Val4_Min;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val5_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.DD_Settings.DD_Val5_Min;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val1_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.DD_Settings.DD_Val1_Max;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val2_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.DD_Settings.DD_Val2_Max;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val3_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.DD_Settings.DD_Val3_Max;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val4_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.DD_Settings.DD_Val4_Max;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.DD_Settings.DD_Val5_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.DD_Settings.DD_Val5_Max;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.ChipReaderPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.ChipReaderPos;

                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.Landscape = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.InvalidText.Landscape;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.Rotate180Degrees = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.InvalidText.Rotate180Degrees;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.FontSize = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.InvalidText.FontSize;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.XPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.InvalidText.XPos;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.YPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.InvalidText.YPos;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.SourceDB = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.InvalidText.SourceDB;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.FixText = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.InvalidText.FixText;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.Name = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.InvalidText.Name;
                ((Smart_Validity_StateHandler)_sh).PrinterSmart.InvalidText.PrintCondition = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.InvalidText.PrintCondition;
            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.PrinterType == "EasyPrinter")
            {
                // EasyPrinter_OpenPort decides from the port name text whether a serial, USB or
                // TCP interface is used.
                _pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;
                EasyPrinter_OpenPort();

                // The handler ID is the terminal name, and the card is taken from the front slot
                // unless CardFromHopper is set.
                _sh = new EasyPrinter_Validity_StateHandler();

                ((EasyPrinter_Validity_StateHandler)_sh).ID = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.TerminalName;
                ((EasyPrinter_Validity_StateHandler)_sh).UdpMessageDetail = 1;
                ((EasyPrinter_Validity_StateHandler)_sh).InsertFromFrontSlot = !((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.CardFromHopper;

                // Druckparameter
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.EraseXStart = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.EraseXStart;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.EraseXEnd = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.EraseXEnd;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.EraseYStart = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.EraseYStart;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.EraseYEnd = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.EraseYEnd;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.Landscape = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ValidityText.Landscape;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.Rotate180Degrees = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ValidityText.Rotate180Degrees;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.FontSize = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ValidityText.FontSize;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.XPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ValidityText.XPos;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.YPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ValidityText.YPos;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.SourceDB = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ValidityText.SourceDB;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.FixText = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ValidityText.FixText;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.Name = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ValidityText.Name;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ValidityText.PrintCondition = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ValidityText.PrintCondition;

                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.UseDD = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.DD_Settings.UseDD;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Type = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.DD_Settings.DD_Type;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val1_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.DD_Settings.DD_Val1_Min;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val2_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.DD_Settings.DD_Val2_Min;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val3_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.DD_Settings.DD_Val3_Min;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val4_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.DD_Settings.DD_Val4_Min;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val5_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.DD_Settings.DD_Val5_Min;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val1_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.DD_Settings.DD_Val1_Max;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val2_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.DD_Settings.DD_Val2_Max;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val3_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.DD_Settings.DD_Val3_Max;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val4_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.DD_Settings.DD_Val4_Max;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val5_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.DD_Settings.DD_Val5_Max;

                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.ReaderInPeripherialPosition = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.ReaderInPeripherialPosition;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.EncipherCommunication = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.EncipherCommunication;

                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.SpecifiedTRWMaterial = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PrinterSetting.SpecifiedTRWMaterial;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.TRWMaterial = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PrinterSetting.TRWMaterial;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.SpecifiedPrintEnergyOffset = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PrinterSetting.SpecifiedPrintEnergyOffset;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.PrintEnergyOffset = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PrinterSetting.PrintEnergyOffset;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.SpecifiedWatchdogEnabled = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PrinterSetting.SpecifiedWatchdogEnabled;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.WatchdogEnabled = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PrinterSetting.WatchdogEnabled;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.WatchdogTimeout = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PrinterSetting.WatchdogTimeout;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.EdgeErase = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PrinterSetting.EdgeErase;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.WindowsFont = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PrinterSetting.WindowsFont;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.PrinterSetting.LayoutSelectionDatafieldName = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PrinterSetting.LayoutSelectionDatafieldName;

                // Audio abschalten
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.AudioEnabled = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.AudioEnabled;

                // Einstellungen für das Printerdisplay
                ((EasyPrinter_Validity_StateHandler)_sh).UsePrinterDisplay = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.UserDisplay;
                ((EasyPrinter_Validity_StateHandler)_sh).UsePrinterDisplayType = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.UserDisplayType;


                ((EasyPrinter_Validity_StateHandler)_sh).PrinterDisplay_Left = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ScreenDesign.Position.X;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterDisplay_Top = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ScreenDesign.Position.Y;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterDisplay_Width = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ScreenDesign.Position.Width;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterDisplay_Height = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ScreenDesign.Position.Height;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterDisplay_ForeColor = VELSATO.StringUtils.ConvertStringToColor(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ScreenDesign.FontColor);


                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextCardPrinted = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).DisplaySettingsConfig.TextCardPrinted;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextDatabaseQuery = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).DisplaySettingsConfig.TextDatabaseQuery;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextInvalidCard = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).DisplaySettingsConfig.TextInvalidCard;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextPrintCard = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).DisplaySettingsConfig.TextPrintCard;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextReadCard = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).DisplaySettingsConfig.TextReadCard;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextWaitForCard = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).DisplaySettingsConfig.TextWaitForCard;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextTakeCard = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).DisplaySettingsConfig.TextTakeCard;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextNonPrintedCard = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).DisplaySettingsConfig.TextNonPrintedCard;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.TextChipDefekt = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).DisplaySettingsConfig.TextChipDefekt;
                ((EasyPrinter_Validity_StateHandler)_sh).DisplaySetting.ShowNonCompatibleCardMessageOnEnd = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).DisplaySettingsConfig.ShowNonCompatibleCardMessageOnEnd;

                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.Landscape = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.InvalidText.Landscape;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.Rotate180Degrees = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.InvalidText.Rotate180Degrees;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.FontSize = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.InvalidText.FontSize;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.XPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.InvalidText.XPos;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.YPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.InvalidText.YPos;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.SourceDB = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.InvalidText.SourceDB;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.FixText = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.InvalidText.FixText;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.Name = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.InvalidText.Name;
                ((EasyPrinter_Validity_StateHandler)_sh).PrinterSettings.InvalidText.PrintCondition = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.InvalidText.PrintCondition;

                ((EasyPrinter_Validity_StateHandler)_sh).T2DisplayConfig = new VELSATO.Printer.T2DisplaySettings(((VELSATO.Files.VELSATO_GlobalConfig)_conf).T2DisplayConfig);

                // The handler stalls on system errors only when an error image is configured, that
                // is, when there is something to show during the stall.
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ErrorScreen == null || ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ErrorScreen == "")
                    ((EasyPrinter_Validity_StateHandler)_sh).StallOnSystemError = false;
                else
                    ((EasyPrinter_Validity_StateHandler)_sh).StallOnSystemError = true;

                // The resetter setting reaches the handler only when enabled in the admin config.
                // Otherwise the handler gets an empty string.
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.UseResetterInStateHandler)
                {
                    ((EasyPrinter_Validity_StateHandler)_sh).Resetter = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.ResetterConfig;
                }
                else
                {
                    ((EasyPrinter_Validity_StateHandler)_sh).Resetter = "";
                }
            }
            else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.PrinterType == "CXone")
            {
                // The type is set to EasyPrinter first, and CXone_OpenPort then overwrites it with
                // CXone, which is the final value.
                _pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;
                CXone_OpenPort();

                _sh = new CXone_Validity_StateHandler();
                ((CXone_Validity_StateHandler)_sh).InsertFromFrontSlot = true;

                // Druckparameter
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.EraseXStart = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.EraseXStart;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.EraseXEnd = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.EraseXEnd;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.EraseYStart = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.EraseYStart;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.EraseYEnd = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.EraseYEnd;

                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.Landscape = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.ValidityText.Landscape;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.Rotate180Degrees = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.ValidityText.Rotate180Degrees;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.FontSize = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.ValidityText.FontSize;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.XPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.ValidityText.XPos;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.YPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.ValidityText.YPos;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.SourceDB = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.ValidityText.SourceDB;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.FixText = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.ValidityText.FixText;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.ValidityText.Name = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.ValidityText.Name;

                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.UseDD = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.DD_Settings.UseDD;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val1_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.DD_Settings.DD_Val1_Min;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val2_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.DD_Settings.DD_Val2_Min;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val3_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.DD_Settings.DD_Val3_Min;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val4_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.DD_Settings.DD_Val4_Min;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val5_Min = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.DD_Settings.DD_Val5_Min;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val1_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.DD_Settings.DD_Val1_Max;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val2_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.DD_Settings.DD_Val2_Max;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val3_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.DD_Settings.DD_Val3_Max;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val4_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.DD_Settings.DD_Val4_Max;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.DD_Settings.DD_Val5_Max = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.DD_Settings.DD_Val5_Max;

                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.Landscape = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.InvalidText.Landscape;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.Rotate180Degrees = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.InvalidText.Rotate180Degrees;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.FontSize = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.InvalidText.FontSize;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.XPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.InvalidText.XPos;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.YPos = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.InvalidText.YPos;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.SourceDB = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.InvalidText.SourceDB;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.FixText = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.InvalidText.FixText;
                ((CXone_Validity_StateHandler)_sh).PrinterSettings.InvalidText.Name = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.InvalidText.Name;

                ((CXone_Validity_StateHandler)_sh).PrinterSettings.UsePartialErase = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.UsePartialErase;
            }


            // allgmeine State-Handler-Parameter übernehmen
            _sh.NetworkSettings.SendUdpStatus = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).NetworkConfig.SendUdpStatus;
            // The UDP status and license server settings are shared by all four handler types.
            _sh.NetworkSettings.UdpServerAddress = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).NetworkConfig.UdpServerAddress;
            _sh.NetworkSettings.UdpServerPort = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).NetworkConfig.UdpServerPort;
            _sh.NetworkSettings.LicenseServerAddress = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).NetworkConfig.LicenseServerAddress;
            _sh.NetworkSettings.LicenseServerPort = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).NetworkConfig.LicenseServerPort;

            // The handler gets the resolved config path, not the overload file path the
            // constructor may have received.
            _sh.ResMan = _ResMan;
            _sh.GlobalConfigPath = _GlobalConfigPath;


            // The dispatcher passed here is the same object that Form1_Load opens and
            // Form1_FormClosed closes.
            _sh.PrinterDisp = _pd;
            _sh.Log = _log;

            # region >-- AddEvent

            // The events are subscribed last, after the handler is fully configured. The handlers
            // marshal to the UI thread because the state handler may raise them from other
            // threads.
            _sh.InfoEvent += new InformationEventHndler(sh_InfoEvent);
            _sh.MessageErrorEvent += new ErrorMessageEventHandler(_sh_MessageErrorEvent);
            _sh.MessageFatalErrorEvent += new FatalErrorMessageEventHandler(_sh_MessageFatalErrorEvent);
            #endregion -----------
        }

        /// <summary>
        /// Copies the message into the status label on the UI thread. With AutoFrontBack, a Busy
        /// state drops TopMost and arms a 5 s timer that sends the window back, while an Idle state
        /// cancels that timer and raises and activates the window. Other states only update the
        /// text.
        /// </summary>
        private void sh_InfoEvent(object sender, InfomationEventArg e)
        {
           MethodInvoker metDelegate = () => 
                {
                    lblState.Text = e.Msg;
                    if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.AutoFrontBack)
                    {
                        switch (e.WindowState)
                        {
                            case StateHandler.WindowStates.Busy:
                                this.TopMost = false;
                                // Each Busy report sets the interval to 5000 ms and enables the
                                // timer, so the window goes back about 5 s after a Busy period
                                // starts unless an Idle report comes first.
                                this.timSendBackWin.Interval = 5000;
                                this.timSendBackWin.Enabled = true;
                                break;

                            // Idle stops the pending send-back before raising the window, so a
                            // timer tick cannot push it back right after it was brought forward.
                            case StateHandler.WindowStates.Idle:
                                this.timSendBackWin.Stop();
                                this.timSendBackWin.Enabled = false;

                                Thread.Sleep(50);

                                this.TopMost = true;
                                this.BringToFront();
                                this.Activate();
                                break;

                            default:
                                break;
                        }
                    }
                };

               // Invoke blocks the raising thread until the label and window changes are done on
               // the UI thread.
               this.Invoke(metDelegate);
        }

        #endregion

        /*
         *  FormLoad
         */

        private void Form1_Load(object sender, EventArgs e)
        {
            // Create Window UI-Prefs
            SetDialogStyle();

            // CheckEvents
            CheckEvents();

            // Print Obj. öffnen
            if (_pd.Open() != PrinterDispatcher.Errors.None)
            {
                // Open Error
                lblState.Text = _ResMan.GetString("ErrorOpenPrinter");
                // If the printer cannot be opened, the reader is never opened and the print job
                // never starts. The terminal stays on the error image.
                ShowErrorScreen();
                return;
            }

            // In Katena-Mars die SeriellerPort zuweisen...
            if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.PrinterType == "MARS")
            {
                // On MARS the chip reader talks through the printer's serial port, so this must
                // follow a successful _pd.Open.
                _ChipReaderData.PortName = _pd.Printer.ComString;
            }

            // Chipreader öffnen
            if (_vrf.InitReader(_ChipReaderData) != 0)
            {
                // Open Error
                lblState.Text = _ResMan.GetString("ErrorOpenChipreader");
                // Any nonzero result from InitReader stops start-up in the same way as a printer
                // failure.
                ShowErrorScreen();
                return;
            }

            // The print job starts half a second after the reader was opened, on the UI thread.
            Thread.Sleep(500);
            _sh.StartPrintJob();
        }

        #region ---------- Window Handling ----------

        /// <summary>
        /// Swaps the background for the configured error image and hides the status label. With no
        /// image configured nothing changes. The flag is set before the image is loaded, so if
        /// loading fails the flag is still true while the old background and visible label remain.
        /// </summary>
        private void ShowErrorScreen()
        {
            if ((((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ErrorScreen != null) && (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ErrorScreen != ""))
            {
                // Both branches do the same work. InvokeRequired only decides whether it has to be
                // marshalled to the UI thread first.
                if (this.InvokeRequired)
                {
                    MethodInvoker metDelegate = () =>
                    {
                        try
                        {
                            bfErrorScreenOn = true;

                            // A new bitmap is loaded from the path on each call. A missing or
                            // unreadable file throws and is swallowed by the catch below.
                            Bitmap bm = new Bitmap(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ErrorScreen);
                            this.BackgroundImageLayout = ImageLayout.Stretch;
                            this.BackgroundImage = (Image)bm;
                            lblState.Visible = false;
                        }
                        catch { }

                    };

                    this.Invoke(metDelegate);
                }
                else
                {
                    try
                    {
                        bfErrorScreenOn = true;

                        Bitmap bm = new Bitmap(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ErrorScreen);
                        this.BackgroundImageLayout = ImageLayout.Stretch;
                        this.BackgroundImage = (Image)bm;
                        lblState.Visible = false;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Leaves the error state. It shows the configured background image, or clears the
        /// background when none is configured, and always makes the status label visible again. The
        /// flag is cleared before the image is loaded, so a failed load still ends the error state.
        /// </summary>
        private void ShowCustomScreen()
        {
            if ((((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.BackgroundImage != null) && (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.BackgroundImage != ""))
            {
                if (this.InvokeRequired)
                {
                    MethodInvoker metDelegate = () =>
                    {
                        try
                        {
                            bfErrorScreenOn = false;

                            Bitmap bm = new Bitmap(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.BackgroundImage);
                            this.BackgroundImageLayout = ImageLayout.Stretch;
                            this.BackgroundImage = (Image)bm;
                            lblState.Visible = true;
                        }
                        catch { }
                    };

                    this.Invoke(metDelegate);
                }
                else
                {
                    try
                    {
                        bfErrorScreenOn = false;

                        Bitmap bm = new Bitmap(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.BackgroundImage);
                        this.BackgroundImageLayout = ImageLayout.Stretch;
                        this.BackgroundImage = (Image)bm;
                        lblState.Visible = true;
                    }
                    catch { }
                }
            }
            else
            {
                // With no background configured the form shows its plain back color.
                if (this.InvokeRequired)
                {
                    MethodInvoker metDelegate = () =>
                    {
                        bfErrorScreenOn = false;
                        this.BackgroundImage = null;
                        lblState.Visible = true;

                    };

                    this.Invoke(metDelegate);
                }
                else
                {
                    bfErrorScreenOn = false;
                    this.BackgroundImage = null;
                    lblState.Visible = true;
                }
            }
        }

        /// <summary>
        /// Applies the window settings from the config at load time. A hidden window is moved
        /// off-screen at 1 by 1 pixel and the method returns early. Otherwise it sets the border,
        /// the size, the status label position and font, and the background image.
        /// </summary>
        private void SetDialogStyle()
        {
            // The version is appended after any port suffix the open methods added during
            // construction. For example, the designer title, then " - COM3", then " v" and the
            // version.
            this.Text = this.Text + " v" + Application.ProductVersion.ToString();

            if (_conf != null)
            {
                // window style
                if (!((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ShowWindow)
                {
                    // Let it disapear by "moving" it to an unplausibel location
                    this.Location = new System.Drawing.Point(-2000, -2000);
                    // The early return also skips the label and background setup, since nothing is
                    // visible.
                    this.Size = new System.Drawing.Size(1, 1);
                    this.ShowInTaskbar = false;
                    this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                    return;
                }

                // is there a border?
                if (!((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ShowWindowBorder)
                {
                    // Without a border the window covers the screen area with no title bar.
                    this.FormBorderStyle = FormBorderStyle.None;
                }

                // in any normal situation, we are using screen size
                if (System.Environment.MachineName.ToUpper() == "DEVBOX-WINBOOK")
                {
                    // On one specific machine name the window uses the top-left quarter of the
                    // primary screen.
                    this.Top = 0;
                    this.Left = 0;
                    this.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / 2;
                    this.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / 2;
                }
                else
                {
                    // Otherwise the window covers the full bounds of the primary screen, taskbar
                    // area included.
                    this.Top = 0;
                    this.Left = 0;
                    this.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                    this.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
                }

                // A transparent label background only shows the form's background image when the
                // label is parented directly to the form.
                lblState.Parent = this;
                lblState.BackColor = Color.Transparent;

                // Config class versions above 12 have a ScreenDesign section for label position,
                // size, color and font. Older ones only set the font color and keep the designer
                // position and font.
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ClassVersion > 12)
                {
                    lblState.Left = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ScreenDesign.Position.X;
                    lblState.Top = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ScreenDesign.Position.Y;
                    lblState.Width = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ScreenDesign.Position.Width;
                    lblState.Height = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ScreenDesign.Position.Height;
                    lblState.ForeColor = VELSATO.StringUtils.ConvertStringToColor(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ScreenDesign.FontColor);

                    Font font = null;
                    try
                    {
                        // An invalid font name, size or style falls back to Arial 10 regular
                        // instead of failing the load.
                        font = new Font(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ScreenDesign.FontName, (float)((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ScreenDesign.FontSize, ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ScreenDesign.FontStyle);
                    }
                    catch
                    {
                        font = new Font("Arial", 10, FontStyle.Regular);
                    }
                    lblState.Font = font;
                }
                else
                {
                    lblState.ForeColor = VELSATO.StringUtils.ConvertStringToColor(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.FontColor);
                }

                // Background-Image - only when we got a Config and have no ErrorScreenShown
                if ((_conf != null) && (System.IO.File.Exists(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.BackgroundImage)) && (!bfErrorScreenOn))
                {
                    // The background is loaded only when the file exists and no error image was
                    // shown during construction, so an earlier port failure keeps its error image.
                    this.BackgroundImageLayout = ImageLayout.Stretch;
                    this.BackgroundImage = System.Drawing.Image.FromFile(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.BackgroundImage);
                }
            }
        }

        /// <summary>
        /// Stops the print job, detaches the info event, closes the printer and stops logging. Any
        /// exception ends the sequence silently, so the steps after a failing one are skipped.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                _sh.StopPrintJob();
                // A new delegate for the same method and target compares equal, so this removes
                // the subscription made in InitializeStateHandler. The two error events stay
                // subscribed.
                _sh.InfoEvent -= new InformationEventHndler(sh_InfoEvent);
                _pd.Close();
                _sh = null;
                _pd = null;
                _vrf = null;
                _conf = null;
                _log.StopLogging();
                _log = null;
            }
            catch { }
        }

        #endregion

        #region ---------- Printer handling ----------

        /// <summary>
        /// Opens the SMART printer's serial port: COM plus the configured number, the configured
        /// baud rate, 8N1, 2000 ms timeout and at least 1 byte per read. Unlike the other printer
        /// types it stays in asynchronous mode.
        /// </summary>
        private void Smart_OpenPort()
        {
            CreateComPort();
            _comPort.Port = "COM" + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.PortNr.ToString();
            _comPort.ComBaudRate = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).SmartConfig.Baudrate;
            _comPort.ComDataBits = 8;
            _comPort.ComParity = Parity.None;
            _comPort.ComStopBits = StopBits.One;
            _comPort.Timeout = 2000;
            _comPort.MinDataToRead = 1;
            _pd.Type = PrinterDispatcher.PrinterType.Atlas;
            // The port is handed to the dispatcher before it is opened, so the dispatcher holds
            // the port object even if opening fails.
            _pd.ComPort = _comPort;
            _comPort.Asyncron = true;
            // A failed open only shows the error text and image. Construction continues and
            // Form1_Load reports any further failure.
            if (_comPort.OpenPort() != VELSATO.Interface.PortErrors.None)
            {
                lblState.Text = _ResMan.GetString("ErrorOpenPrinter");
                ShowErrorScreen();
            }
        }

        /// <summary>
        /// Chooses the printer transport by substring tests on the port name, first match wins:
        /// "/dev/tty" or "COM" gives serial, then "USB", then "TCP/IP", then "PATH". For example,
        /// "USB-COM2" is treated as serial. With no match nothing is opened, and every exception in
        /// the method is swallowed.
        /// </summary>
        private void EasyPrinter_OpenPort()
        {
            try
            {
                // Each serial setup step is logged before it runs, so the log shows how far
                // opening got.
                _log.LogToFile_Date("Start Serial Open EasyPrinter");
                // Print 
                if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortName.ToString().Contains("/dev/tty") ||
                    ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortName.ToString().Contains("COM"))
                {
                    _log.LogToFile_Date("CreateComPort()");
                    CreateComPort();

                    _log.LogToFile_Date("_comPort.Port = " + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortName);
                    _comPort.Port = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortName;
                                        
                    _log.LogToFile_Date("_comPort.ComBaudRate = " + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortConfig);
                    // The baud rate comes from the PortConfig text. A non-numeric value falls back
                    // to 57600.
                    _comPort.ComBaudRate = ConvertStringToBaudrate(((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortConfig);
                                        
                    _log.LogToFile_Date("_comPort.ComDataBits = 8;");
                    _comPort.ComDataBits = 8;
                    
                    _log.LogToFile_Date("_comPort.ComParity = System.IO.Ports.Parity.None;");
                    _comPort.ComParity = Parity.None;
                    
                    _log.LogToFile_Date("_comPort.ComStopBits = System.IO.Ports.StopBits.One;");
                    _comPort.ComStopBits = StopBits.One;
                    
                    _log.LogToFile_Date("_comPort.Timeout = 2000;");
                    _comPort.Timeout = 2000;
                    
                    _log.LogToFile_Date("_comPort.MinDataToRead = 1;");
                    _comPort.MinDataToRead = 1;
                    
                    _log.LogToFile_Date("_pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;");
                    _pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;
                    
                    _log.LogToFile_Date("_pd.ComPort = _comPort;");
                    _pd.ComPort = _comPort;
                    
                    // !!!- Asyncronous mode is only used for testing purposes -!!!
                    _log.LogToFile_Date("_comPort.Asyncron = false;");
                    // The printer ports are run in synchronous mode.
                    _comPort.Asyncron = false;

                    _log.LogToFile_Date("_comPort.OpenPort()");
                    if (_comPort.OpenPort() != VELSATO.Interface.PortErrors.None)
                    {
                        lblState.Text = _ResMan.GetString("ErrorOpenPrinter");
                        ShowErrorScreen();
                    }
                    // The port name is appended to the window title even when opening failed.
                    this.Text = this.Text + " - " + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortName;
                }
                else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortName.ToString().Contains("USB"))
                {
                    // USB: the port name from the config is the device name, and the 20000 ms
                    // timeout replaces the 2000 ms set in CreateUsbPort.
                    CreateUsbPort();
                    _usbPort.Timeout = 20000;
                    _usbPort.MinDataToRead = 1;
                    _pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;
                    _pd.ComPort = _usbPort;
                    // !!!- Asyncronous mode is only used for testing purposes -!!!
                    _usbPort.Asyncron = false;
                    if (_usbPort.OpenPort() != VELSATO.Interface.PortErrors.None)
                    {
                        lblState.Text = _ResMan.GetString("ErrorOpenPrinter");
                        ShowErrorScreen();
                    }
                    this.Text = this.Text + " - " + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortName;
                }
                else if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortName.ToString().Contains("TCP/IP"))
                {
                    CreateTcpIpPort();
                    // TCP/IP: PortConfig holds the target address, and the TCP port stays at the
                    // value CreateTcpIpPort set.
                    _ipPort.Port = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortConfig;
                    _ipPort.Timeout = 20000;
                    _ipPort.MinDataToRead = 1;
                    _pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;
                    _pd.ComPort = _ipPort;
                    // !!!- Asyncronous mode is only used for testing purposes -!!!
                    _ipPort.Asyncron = false;
                    if (_ipPort.OpenPort() != VELSATO.Interface.PortErrors.None)
                    {
                        lblState.Text = _ResMan.GetString("ErrorOpenPrinter");
                        ShowErrorScreen();
                    }
                    this.Text = this.Text + " - TCP/IP: " + ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortConfig;
                }
                else  if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortName.ToString().Contains("PATH"))
                {
                    CreateTcpIpPort();
                    // PATH: the working directory's last folder name is used as the target
                    // address. For example, running from "...\printer07" connects to "printer07".
                    _ipPort.Port = _SubFolderName;
                    _ipPort.Timeout = 20000;
                    _ipPort.MinDataToRead = 1;
                    _pd.Type = PrinterDispatcher.PrinterType.EasyPrinter;
                    _pd.ComPort = _ipPort;
                    // !!!- Asyncronous mode is only used for testing purposes -!!!
                    _ipPort.Asyncron = false;
                    if (_ipPort.OpenPort() != VELSATO.Interface.PortErrors.None)
                    {
                        lblState.Text = _ResMan.GetString("ErrorOpenPrinter");
                        ShowErrorScreen();
                    }
                    // The title shows the subfolder name as the TCP/IP target.
                    this.Text = this.Text + " - TCP/IP: " + _SubFolderName;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Opens the CXone printer's serial port with the configured port name and baud rate text,
        /// 8N1, 2000 ms timeout, synchronous mode. The dispatcher type is set to CXone here.
        /// </summary>
        private void CXone_OpenPort()
        {
            CreateComPort();
            _comPort.Port = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.PortName;
            _comPort.ComBaudRate = ConvertStringToBaudrate(((VELSATO.Files.VELSATO_GlobalConfig)_conf).CXoneConfig.PortConfig);
            _comPort.ComDataBits = 8;
            _comPort.ComParity = Parity.None;
            _comPort.ComStopBits = StopBits.One;
            _comPort.Timeout = 2000;
            _comPort.MinDataToRead = 1;
            _pd.Type = PrinterDispatcher.PrinterType.CXone;
            _pd.ComPort = _comPort;
            _comPort.Asyncron = false;

            if (_comPort.OpenPort() != VELSATO.Interface.PortErrors.None)
            {
                lblState.Text = _ResMan.GetString("ErrorOpenPrinter");
                ShowErrorScreen();
            }
        }

        /// <summary>
        /// Parses the baud rate text. For example, "115200" gives 115200, and "fast" or "" throw
        /// inside and give 57600. A null string gives 0, because Convert.ToInt32 returns 0 for
        /// null.
        /// </summary>
        private int ConvertStringToBaudrate(string szBaudrate)
        {
            try
            {
                return Convert.ToInt32(szBaudrate);
            }
            catch
            {
            }
            return 57600;
        }

        /// <summary>
        /// Creates a TCP interface with initial settings: synchronous mode, 2000 ms timeout, at
        /// least 1 byte per read and TCP port 50020. The caller replaces the address and timeout
        /// before opening.
        /// </summary>
        private void CreateTcpIpPort()
        {
            _ipPort = new VELSATO.Interface.TcpInterface();

            // Communications Paramter              
            _ipPort.Asyncron = false;
            _ipPort.Port = "192.168.0.2";
            _ipPort.Timeout = 2000;
            _ipPort.MinDataToRead = 1;
            _ipPort.Timeout = 2000;
            _ipPort.TcpPort = 50020;
        }

        #endregion

        #region ---------- Chipreader handling ----------

        /// <summary>
        /// Logs every status text change. The null check covers changes after Form1_FormClosed has
        /// cleared the logger.
        /// </summary>
        private void lblState_TextChanged(object sender, EventArgs e)
        {
            Label lb = (Label)sender;
            if (_log != null)
            {
                _log.LogToFile_Date("LABEL-CHANGED-EVENT: " + lb.Text);
            }
        }

        /// <summary>
        /// Fires once per arming: it stops itself first and then sends the window behind other
        /// windows. A Forms timer ticks on the UI thread, so the Invoke runs the work directly.
        /// </summary>
        private void timSendBackWin_Tick(object sender, EventArgs e)
        {
            this.timSendBackWin.Stop();
            this.timSendBackWin.Enabled = false;

            MethodInvoker metDelegate = () =>
            {
                this.SendToBack();
            };

            this.Invoke(metDelegate);
        }

        /// <summary>
        /// Creates the USB interface with the configured EasyPrinter port name in synchronous mode.
        /// The caller raises the timeout to 20000 ms before opening.
        /// </summary>
        private void CreateUsbPort()
        {
            _usbPort = new VELSATO.Interface.UsbInterface();
            _usbPort.Asyncron = false;
            _usbPort.Port = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).EasyConfig.PortName;
            _usbPort.Timeout = 2000;
            _usbPort.MinDataToRead = 1;
            _usbPort.Timeout = 2000;
        }

        #endregion


        #region ---------- Mouse handling ----------

        /// <summary>
        /// Postpones hiding the cursor by 5 s only when the pointer moved more than diff pixels on
        /// either axis from the last recorded point. For example, with the point at (100,100), a
        /// move to (105,108) is ignored and a move to (111,100) counts. The handler is on the form
        /// only, so moves over the status label are not seen.
        /// </summary>
        private void Form1_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.X + diff < oldX || e.X - diff > oldX || e.Y + diff < oldY || e.Y - diff > oldY)
            {
                oldX = e.X;
                oldY = e.Y;
                _MakeMouseCursorInvisibleTime = DateTime.Now.AddSeconds(5);
            }
        }

        private void timerMouseVisible_Tick(object sender, EventArgs e)
        {
            // The cursor counts as visible while the deadline has not passed yet.
            bool visible = _MakeMouseCursorInvisibleTime.CompareTo(DateTime.Now) >= 0;

            // Cursor.Show and Cursor.Hide adjust a display counter, so they are called only when
            // the visibility actually changes to keep the calls balanced.
            if (visible != this._MousePointerVisible)
            {
                this._MousePointerVisible = visible;
                if (_MousePointerVisible)
                {
                    Cursor.Show();
                }
                else
                {
                    Cursor.Hide();
                }
            }
        }


        #endregion

        #region ---------- Unpause - MouseDown - MouseUp - And TimedDesicions ----------

        /// <summary>
        /// Last recorded pointer position, starting at (0,0). The first move more than diff pixels
        /// away from the top-left corner counts as movement.
        /// </summary>
        private int oldX, oldY = 0;

        /// <summary>
        /// Set by a mouse press, cleared by a release or once the long press has been handled.
        /// </summary>
        private bool _MouseDownActive = false;
        private DateTime _MouseDownTime = DateTime.Now;

        /// <summary>
        /// Hooks press and release on the form and on its direct child controls, then starts the
        /// polling timer. Controls nested deeper are not hooked. It is called once, from
        /// Form1_Load.
        /// </summary>
        private void CheckEvents()
        {
            this.MouseDown += new MouseEventHandler(c_MouseDown);
            this.MouseUp += new MouseEventHandler(c_MouseUp);

            foreach (System.Windows.Forms.Control c in this.Controls)
            {
                c.MouseDown += new MouseEventHandler(c_MouseDown);
                c.MouseUp += new MouseEventHandler(c_MouseUp);
            }

            this.timerAppSec.Enabled = true;
            this.timerAppSec.Start();
        }

        private void c_MouseUp(object sender, MouseEventArgs e)
        {
            _MouseDownActive = false;
        }

        private void c_MouseDown(object sender, MouseEventArgs e)
        {
            _MouseDownActive = true;
            _MouseDownTime = DateTime.Now;
        }

        /// <summary>
        /// A press held for at least MouseDownTime seconds triggers the timed action once. Polling
        /// every 250 ms can add up to a quarter second of delay. For example, with 10 s configured,
        /// a press at time t triggers on the first tick at or after t plus 10 s, and a release
        /// before that clears the flag.
        /// </summary>
        private void timerAppSec_Tick(object sender, EventArgs e)
        {
            if (_MouseDownActive)
            {
                if (_MouseDownTime.AddSeconds(((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.MouseDownTime).CompareTo(DateTime.Now) <= 0)
                {
                    // The flag is cleared before acting, so holding the button longer does not
                    // trigger the action again.
                    _MouseDownActive = false;
                    _MouseDownTime = DateTime.Now;

                    // With MouseDownTime zero or negative the deadline passes at once, but the
                    // action is skipped, so long presses do nothing.
                    if (((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.MouseDownTime > 0)
                    {
                        UserInteractionTimed();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the long-press action. The EasyPrinter handler's StallHandler is called, then up to
        /// three hardware reset requests go to the resetter address, and finally the machine is
        /// restarted.
        /// </summary>
        private void UserInteractionTimed()
        {
            // reusing the Application StateHandler to log it and do present outputs on Labels etc.
            // not completly clean, but reusing...
            if (_sh is EasyPrinter_Validity_StateHandler)
            {
                var x = (EasyPrinter_Validity_StateHandler)_sh;
                x.StallHandler("", "", true);
            }

            // the hardware alert...
            try
            {
                char[] del = { ':' };
                // ResetterConfig is expected as "host:port". For example, "resetter:4000" gives
                // host "resetter" and port 4000. A missing or non-numeric port throws, and the
                // exception is logged below.
                string[] d = ((VELSATO.Files.VELSATO_GlobalConfig)_conf).ValidationAppConfig.ValidationAdminConfig.ResetterConfig.Split(del, StringSplitOptions.RemoveEmptyEntries);

                string _ip = d[0];
                int _port = Convert.ToInt32(d[1]);
                
                // At most three attempts, stopping at the first success. Each failed attempt waits
                // one second, so three failures take about three seconds plus the time of the
                // calls.
                for (int i=0; i < 3; i++)
                {
                    if (VELSATO.Peripheral.HardwareReset.HWResetPrinter(_ip, _port)) break;

                    Thread.Sleep(1000);
                }

                // success or failure, we still want to restart the machine
            }
            catch(Exception ex)
            {
                // Parse and reset failures are only logged. The restart below still happens.
                this._log.LogToFile_Date("HardwareReset.HWResetPrinter Failed: " + ex.Message);
            }

            // On every machine except one specific name, this starts an immediate reboot with
            // "shutdown /r /t 0", whether or not the reset succeeded.
            if(Environment.MachineName.ToUpper() != "DEVBOX-PC")
                System.Diagnostics.Process.Start("shutdown", "/r /t 0");
        }


        #endregion
    }
}
