/*
 * Runs a card printer with a chip reader as a polled state machine. Each state message from the
 * printer enters StateHandler, which acts on the current EasyPrinter_AutomatikStatus and then asks
 * the printer for its state again. A card is fed, its insert direction is checked, and its chip is
 * processed through _vrf. A validity text or a rendered layout is then printed and the card is
 * ejected. Link failures go through ErrorHandler, which reopens the port and resets the printer.
 * Database, reader, feeder and license stalls park the machine in PauseState until their error
 * timestamps are cleared. Display text, TFT graphics, audio tracks and UDP status records
 * accompany the steps.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Diagnostics;
using System.Data;
using System.IO;


namespace Validation
{
    /// <summary>
    /// Most methods here block with Thread.Sleep between printer commands, so one pass through
    /// StateHandler can last several seconds. Messages that arrive during that time are dropped by
    /// the _AlreadyInStateHandler guard rather than queued. Fields such as _AutoState,
    /// _printerDispatcher and _vrf are used here but declared outside this class, so they must be
    /// set up before the first state message.
    /// </summary>
    public class EasyPrinter_Validity_StateHandler : Basic_Validity_StateHandler
    {
        // Audio-Settings
        private enum Audio_TrackNumber
        {
            /// <summary>
            /// These values are sent as the title byte to Audio_PlayTitle. SetDisplayData chooses
            /// one of them from the display array it receives, while StopCommand and ErrorHandler
            /// play tnErrorOutOfOrder directly.
            /// </summary>
            tnWaitForCard = 1,
            tnTakeCard = 2,
            tnDatabaseQuery = 3,
            tnNonCompatibleCard = 4,
            tnInvalidCard = 5,
            tnExitCard = 6,
            tnPrintCard = 7,
            tnReadCard = 8,
            tnErrorDB = 9,
            tnErrorChipreader = 10,
            tnErrorOutOfOrder = 11,

            tnWaitForCardShort = 99
        }

        // Printer-Settings
        private VELSATO.Files.VELSATO_GlobalConfig.PrinterEasyPrinter _PrinterSettings;
        /// <summary>
        /// The T2Display paths read UserDisplayText, UserProgressBar, UserDisplayAnimation and
        /// UserStallScreen from this object without null checks. It therefore has to be assigned
        /// before any of those paths run.
        /// </summary>
        private VELSATO.Printer.T2DisplaySettings _T2DisplayConfig;
        public VELSATO.Printer.T2DisplaySettings T2DisplayConfig { get { return _T2DisplayConfig; } set { _T2DisplayConfig = value; } }

        /// <summary>
        /// UsePrinterDisplay gates the fallback text output in SetDisplayData, the progress bar,
        /// the animation and the stall screen. ShowUserMessageOnDisplay checks only the display
        /// type.
        /// </summary>
        private bool _UsePrinterDisplay;
        private VELSATO.Printer.PrinterDisplayTypes _UsePrinterDisplayType;
        /// <summary>
        /// Left, Top, Width and Height form the text rectangle that the T2 code clears before it
        /// draws. The far corner is passed as Left+Width and Top+Height, so Left 10 with Width 200
        /// clears x from 10 to 210.
        /// </summary>
        private int _PrinterDisplay_Left;
        public int PrinterDisplay_Left { get { return _PrinterDisplay_Left; } set { _PrinterDisplay_Left = value; } }
        private int _PrinterDisplay_Top;
        public int PrinterDisplay_Top { get { return _PrinterDisplay_Top; } set { _PrinterDisplay_Top = value; } }

        private int _PrinterDisplay_Width;
        public int PrinterDisplay_Width { get { return _PrinterDisplay_Width; } set { _PrinterDisplay_Width = value; } }

        private int _PrinterDisplay_Height;
        public int PrinterDisplay_Height { get { return _PrinterDisplay_Height; } set { _PrinterDisplay_Height = value; } }

        /// <summary>
        /// Used as the text colour on the T2 display. The background colour for these text calls is
        /// always White.
        /// </summary>
        private Color _PrinterDisplay_ForeColor;
        public Color PrinterDisplay_ForeColor { get { return _PrinterDisplay_ForeColor; } set { _PrinterDisplay_ForeColor = value; } }

        public VELSATO.Files.VELSATO_GlobalConfig.PrinterEasyPrinter PrinterSettings { get { return _PrinterSettings; } set { _PrinterSettings = value; } }
        public bool UsePrinterDisplay { get { return _UsePrinterDisplay; } set { _UsePrinterDisplay = value; } }
        public VELSATO.Printer.PrinterDisplayTypes UsePrinterDisplayType { get { return _UsePrinterDisplayType; } set { _UsePrinterDisplayType = value; } }

        // Infotexte am Display
        // Englisch
        private string[] szError_en = new string[] {
            " Timeout on COM!    ", 
            " Trying to          ",
            " reconnect!",
            "                    "
        };
        /// <summary>
        /// Each message is four display lines. On the plain printer display the four strings are
        /// joined into one string, so their padding to fixed widths decides where the text lands.
        /// The T2 path trims each line before drawing it.
        /// </summary>
        private string[] szWaitForCard_en = new string[] {
            "                    ", 
            "  Wait for card...  ",
            "                    ",
            "                    " 
        };
        private string[] szReadCard_en = new string[] {
            "                    ", 
            "     Reading        ",
            "     chipcard...    ",
            "                    "
        };
        private string[] szInvalidCard_en = new string[] {
            "                    ", 
            "   No valid card!   ",
            "    Card will be    ",
            "      ejected...    "
        };
        private string[] szPrintCard_en = new string[] {
            "                    ", 
            "     Print card     ",
            "    in progress...  ",
            "                    "
        };
        private string[] szTakeCard_en = new string[] {
            "                    ", 
            "     Please         ",
            "    take card...    ",
            "                    "
        };
        private string[] szNonCompatibleCard_en = new string[] {
            "                    ", 
            " Card not compatible",
            "      or wrong      ",
            "  insert direction! "
        };
        private string[] szChipDefective_en = new string[] {
            "                    ", 
            " Chipcard defective!",
            "                    ",
            "                    "
        };
        // Deutsch
        private string[] szError_de = new string[] {
            " Timeout on COM!    ", 
            " Verbindung wird    ",
            " wieder hergestellt!",
            "                    "
        };
        /// <summary>
        /// SetInfoText selects this German set for every Language resource value other than
        /// "English". The set holds the same messages as the English one.
        /// </summary>
        private string[] szWaitForCard_de = new string[] {
            "                    ", 
            " Warte auf Karte... ",
            "                    ",
            "                    "
        };
        private string[] szReadCard_de = new string[] {
            "                    ", 
            "     Karte wird     ",
            "     gelesen...     ",
            "                    "
        };
        private string[] szInvalidCard_de = new string[] {
            "                    ", 
            "Keine gueltige Karte",
            "     Karte wird     ",
            "   ausgeworfen...   "
        };
        private string[] szPrintCard_de = new string[] {
            "                    ", 
            "     Karte wird     ",
            "     gedruckt...    ",
            "                    "
        };
        private string[] szTakeCard_de = new string[] {
            "                    ", 
            "      Bitte         ",
            " Karte entnehmen... ",
            "                    "
        };
        private string[] szNonCompatibleCard_de = new string[] {
            "                    ", 
            " Karte inkompatibel ",
            "     oder falsch    ",
            "     zugeführt!     "
        };
        private string[] szChipDefective_de = new string[] {
            "                    ", 
            " Chipkarte defekt!  ",
            "                    ",
            "                    "
        };


        // Allgemeine Variablen
        string[] szError;
        /// <summary>
        /// These are the active message arrays. SetInfoText points them at the English or German
        /// set, and until it runs in StartCommand they are null. SetDisplayData tells the messages
        /// apart by array reference, so callers must pass these very fields and not copies.
        /// </summary>
        string[] szWaitForCard;
        string[] szReadCard;
        string[] szInvalidCard;
        string[] szPrintCard;
        string[] szTakeCard;
        string[] szNonCompatibleCard;
        string[] szChipDefective;

        /// <summary>
        /// This is the time before which the last audio clip is considered still playing.
        /// WaitForAudioReady polls until it has passed. Only some clips move it forward, for
        /// example 6 s for the invalid-card clip and 16 s for the chip-defect clip.
        /// </summary>
        private DateTime _AudioEndTime = DateTime.MinValue;

        /// <summary>
        /// Set on entry to StateHandler and cleared on every exit path. A state message that
        /// arrives while a previous one is still being handled is logged and ignored.
        /// </summary>
        private bool _AlreadyInStateHandler = false;
        /// <summary>
        /// Counts polls while cards come from the hopper. More than 40 polls in InsertWaitState
        /// without an inserted card raises a FEEDER stall. More than 60 polls in ExitCardState fall
        /// back to StartState. It is reset when feeding starts and when direction detection begins.
        /// </summary>
        private int _FeedRetry = 0;
        /// <summary>
        /// Set by StallHandler and cleared only when PauseState finds every error timestamp
        /// cleared. While it is true, StallHandler records no new error, and ProcessCard leaves
        /// ejection to the stall path.
        /// </summary>
        private bool _bfPaused = false;
        /// <summary>
        /// Makes sure that UdpMessageCardPrinted is sent only once per card, even though
        /// ExitCardState is polled repeatedly while the card waits to be taken. It is cleared
        /// whenever a card enters ExitCardState.
        /// </summary>
        private bool _bfCardPrintedSend = false;
        /// <summary>
        /// When true, system errors from ProcessCard and repeated communication failures in
        /// ErrorHandler call StallHandler. When false, such errors are only shown and reported.
        /// </summary>
        private bool _StallOnSystemError = false;
        /// <summary>
        /// An empty or blank value means no hardware resetter is configured. Otherwise
        /// HandleResetter splits the value on ':' into a controller name and a port number.
        /// </summary>
        private string _Resetter = "";

        /// <summary>
        /// Holds the result code of the last card. 0 means print, -98 marks an exception or reader
        /// failure, -99 a database failure, -100 a failed direction check, and other negative
        /// values select the messages in ProcessCard. ExitCardState reads it to decide between the
        /// take-card and non-compatible messages.
        /// </summary>
        private int _ProcessResult;
        /// <summary>
        /// Incremented by every ErrorHandler call and reset to 0 once a firmware answer is parsed
        /// in FeedWaitState. At 3 or more, with StallOnSystemError set, the printer is stalled.
        /// </summary>
        private int _ErrorRecoveryRetry = 0;

        /// <summary>
        /// DateTime.MinValue means no error of that kind. Any other value keeps the machine in
        /// PauseState. For the database entry, the value is also the base time for the next
        /// connection test.
        /// </summary>
        private DateTime _DatabaseError = DateTime.MinValue;
        private DateTime _LicenseError = DateTime.MinValue;
        private DateTime _PrinterError = DateTime.MinValue;
        private DateTime _ChipError = DateTime.MinValue;
        private DateTime _FeederError = DateTime.MinValue;

        /// <summary>
        /// This is the next time InsertWaitState may test the database connection. The first test
        /// can happen 90 s after construction, and later tests follow 5 minutes apart.
        /// </summary>
        private DateTime _CheckDBOnline = DateTime.Now.AddSeconds(90);

        /// <summary>
        /// Collects key/value items such as EPS3_CONN, EPS3_STATE, EPS3_FW and EPS3_CLEAN.
        /// AddUniqueRecordItem is used for every update, and the whole record is sent by
        /// UdpMessageSystemInfo.
        /// </summary>
        VELSATO.Record _UdpRecords = new VELSATO.Record();
        /// <summary>
        /// StateHandler sends the collected system info whenever more than 10 s have passed since
        /// this time, in addition to the sends in the StartState and WaitState branches.
        /// </summary>
        private DateTime _LastUdpMessage = DateTime.MinValue;

        private long _FWVersion;

        public bool StallOnSystemError { get { return _StallOnSystemError; } set { _StallOnSystemError = value; } }

        public string Resetter { get { return _Resetter; } set { _Resetter = value; } }
        
        

        /// <summary>
        /// Sets the starting values only. The filter is limited to state messages, cards come from
        /// the front slot by default, and the state machine starts in StartState. _vrf is left
        /// null, so a validator must be assigned before InsertWaitState runs, because that branch
        /// reads _vrf.DbErrorTestKey.
        /// </summary>
        public EasyPrinter_Validity_StateHandler()
        {
            Trace.WriteLine("$$$ EasyPrinter_Validity_StateHandler() $$$");
            
            _PrinterSettings = new VELSATO.Files.VELSATO_GlobalConfig.PrinterEasyPrinter();
            MessageFilter = VELSATO.Printer.PrinterMessageEventArgs.PrinterMessageType.StateMessage;
            _InsertFromFrontSlot = true;
            _FeedRetry = 0;
            _AutoState = EasyPrinter_AutomatikStatus.StartState;
            _vrf = null;
            _HandleStateAfterError = false;
            _ProcessResult = 0;
            _bfPaused = false;
            _FirmwareVersion = "EP000000";
        }

        ~EasyPrinter_Validity_StateHandler()
        {
        }

        /// <summary>
        /// This is the start sequence, run once. It assigns encryption and message texts, registers
        /// the port, starts the base handler and arms a 30 s timeout. It then resets the printer
        /// with pauses on both sides, clears the display, applies the optional material and energy
        /// settings, erases the area and starts the watchdog. The closing PrinterState call
        /// produces the first state message and so starts the polling loop.
        /// </summary>
        protected override void StartCommand()
        {
            (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).EncryptData = _PrinterSettings.EncipherCommunication;
            // Must run before any SetDisplayData call, because the active message arrays are null
            // until SetInfoText has assigned them.
            SetInfoText();

            _UdpRecords.AddUniqueRecordItem(new VELSATO.RecordItem("EPS3_CONN", _printerDispatcher.Printer.ComPort.Port));

            base.StartCommand();

            ResetTimeout();
            StartTimeout(30000);
            _printerDispatcher.Printer.ComPort.Logger = _log;

            // WaitState is set before the reset and the first poll, so the first state answer is
            // handled by the WaitState branch rather than StartState.
            _AutoState = EasyPrinter_AutomatikStatus.WaitState;
            Thread.Sleep(500);
            _printerDispatcher.PrinterReset1();
            Thread.Sleep(500);

            (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).SetDisplayContent(true, "");
            // Material type and print energy are sent only when the configuration marks them as
            // specified. Otherwise the printer keeps its own settings.
            if (PrinterSettings.PrinterSetting.SpecifiedTRWMaterial)
                (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).SetMaterialType(PrinterSettings.PrinterSetting.TRWMaterial);
            if (PrinterSettings.PrinterSetting.SpecifiedPrintEnergyOffset)
                (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).SetPrintEnergy(PrinterSettings.PrinterSetting.PrintEnergyOffset);

            (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).SendEraseArea(0, 0, 0, 0, VELSATO.Printer.EasyPrinterComm.EasyAreaEraseType.OvershootEdges);

            StartWatchdogAtPrinter();

            // This request starts the chain: the answer arrives as a state message, and every
            // branch of StateHandler ends by asking for the next one.
            _printerDispatcher.PrinterState();
        }

        /// <summary>
        /// If the configuration specifies the watchdog, WatchdogEnabled alone decides. If not, the
        /// watchdog is enabled only when the connection string contains neither "COM" nor "USB". A
        /// string with "USB" therefore gets no watchdog unless the configuration asks for one.
        /// </summary>
        private void StartWatchdogAtPrinter()
        {
            // DD-Watchdog setzen
            if (PrinterSettings.PrinterSetting.SpecifiedWatchdogEnabled)
            {
                if (PrinterSettings.PrinterSetting.WatchdogEnabled)
                    SendWatchdogEnable();
            }
            else
            {
                if (!_printerDispatcher.Printer.ComString.Contains("COM") && !_printerDispatcher.Printer.ComString.Contains("USB"))
                    SendWatchdogEnable();
            }
        }

        /// <summary>
        /// A positive WatchdogTimeout sends a four-byte command that ends in the timeout byte. A
        /// zero or negative value sends the three-byte command instead. The check against 120
        /// happens before the byte cast, so a value of 45 is sent as 45, while 200 is sent as 10
        /// and never wraps around.
        /// </summary>
        private void SendWatchdogEnable()
        {
            byte bWatchdogTimeout;
            if (PrinterSettings.PrinterSetting.WatchdogTimeout > 0)
            {
                bWatchdogTimeout = (byte)(PrinterSettings.PrinterSetting.WatchdogTimeout > 120 ? 10 : PrinterSettings.PrinterSetting.WatchdogTimeout);
                byte[] tray = { 0x1B, (byte)'%', (byte)'z', bWatchdogTimeout };
                (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).SendPrinterData(ref tray, 4, false);
            }
            else
            {
                byte[] tray = { 0x1B, (byte)'%', (byte)'Z' };
                (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).SendPrinterData(ref tray, 3, false);
            }
        }

        /// <summary>
        /// Shuts the printer down. It ejects any card and resets the printer. When audio is
        /// enabled, it plays the out-of-order track once and then switches back to continuous mode.
        /// It shows the error text before the base handler stops. The pauses give the printer time
        /// to act on each command.
        /// </summary>
        protected override void StopCommand()
        {
            LogToFile("EasyPrinter_Validity_StateHandler:: StopCommand() - Start");
            _printerDispatcher.ExitCard();
            Thread.Sleep(500);
            _printerDispatcher.PrinterReset1();
            Thread.Sleep(500);

            if (_PrinterSettings.AudioEnabled)
            {
                (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_Stop();
                Thread.Sleep(200);

                (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_SinglePlayMode();
                Thread.Sleep(200);

                (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_PlayTitle(1, (byte)Audio_TrackNumber.tnErrorOutOfOrder);
                Thread.Sleep(200);

                (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_ContinousPlayMode();
            }

            SetDisplayData(ref szError);
            Thread.Sleep(500);

            base.StopCommand();
            LogToFile("EasyPrinter_Validity_StateHandler:: StopCommand() - Ende");
        }

        /// <summary>
        /// Called when printer communication fails. It reports the error and returns to StartState.
        /// For connections other than COM it closes the port, optionally power-cycles the printer,
        /// rebuilds a USB interface when needed and reopens the port. Without a resetter it also
        /// resets the printer, shows the error and restarts the watchdog. At the end it flushes
        /// buffers, polls the state again and may stall after repeated failures.
        /// </summary>
        protected override void ErrorHandler(object sender, VELSATO.Printer.PrinterMessageEventArgs e)
        {
            int retcode = 0;

            try
            {
                VELSATO.WinOS.PreventDisplaySleep();
            }
            catch 
            {
            }

            // This count survives across calls and is cleared only by a successful firmware read.
            // Three consecutive failures without one trigger the stall check at the end of this
            // method.
            _ErrorRecoveryRetry++;

            if (_UdpMessageDetail > 0)
                UdpMessageError(VELSATO.Network.PrinterErrors.SystemError);

            LogToFile("ERROR: ErrorHandler");

            ResetTimeout();
            base.ErrorHandler(sender, e);
            _AutoState = EasyPrinter_AutomatikStatus.StartState;

            // Only connection strings without "COM" have their port closed and reopened here. COM
            // connections keep their port, and only the hardware resetter runs for them.
            if(!_printerDispatcher.Printer.ComString.Contains("COM"))
            { 
                _printerDispatcher.Printer.ComPort.ClosePort();

                HandleResetter();

                // For USB a new UsbInterface is built on the same port name and set on the
                // dispatcher. The printer type is set before the new port is assigned. The later
                // OpenPort call goes through _printerDispatcher.Printer.ComPort.
                if (_printerDispatcher.Printer.ComString.Contains("USB"))
                {
                    string szPort = _printerDispatcher.Printer.ComPort.Port ;
                    VELSATO.Interface.UsbInterface usbInterface = new VELSATO.Interface.UsbInterface();
                    usbInterface.Asyncron = false;
                    usbInterface.Port = szPort;
                    usbInterface.Timeout = 2000;
                    usbInterface.MinDataToRead = 1;
                    usbInterface.Timeout = 20000;

                    _printerDispatcher.Type = VELSATO.Printer.PrinterDispatcher.PrinterType.EasyPrinterUsb;
                    _printerDispatcher.ComPort = usbInterface;
                    usbInterface.Asyncron = false;
                }

                // retcode is still 0 at this point, so OpenPort is always attempted after the 5 s
                // wait. Its result then decides whether the reset, display and audio steps below
                // run.
                Thread.Sleep(5000);
                if (retcode == 0) retcode = _printerDispatcher.Printer.ComPort.OpenPort();
                LogToFile("ERROR: Close/Open port (StateHandler-Timeout):" + retcode.ToString());
            }
            else
            {
                HandleResetter();
            }


            // Timeout einmalig wieder starten (Service-Neustart nach 30s; Hintergrund: Absturz Drucker!)
            StartTimeout(30000);

            LogToFile("ERROR: Reset Printer and AutoState");
            _AutoState = EasyPrinter_AutomatikStatus.StartState;
            // Answers left over from before the failure are dropped, so they cannot be matched
            // against the commands that follow.
            if (_AnswerBuffers != null) _AnswerBuffers.Clear();
            
            // These reset and feedback steps run only without a hardware resetter. With a resetter
            // the printer has just been power-cycled by HandleResetter, and only the flush and
            // state poll below follow.
            if (_Resetter.Trim() == "")
            {
                if (retcode == 0)
                {
                    Thread.Sleep(500);
                    retcode = _printerDispatcher.PrinterReset1();
                    Thread.Sleep(500);
                } 

                if (retcode == 0)
                {
                    SetDisplayData(ref szError);

                    (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_Stop();
                    Thread.Sleep(200);

                    (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_SinglePlayMode();
                    Thread.Sleep(200);

                    (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_PlayTitle(1, (byte)Audio_TrackNumber.tnErrorOutOfOrder);
                    Thread.Sleep(200);

                    (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_ContinousPlayMode();

                    UdpMessageError(VELSATO.Network.PrinterErrors.SystemError);
                }

                if (retcode == 0)
                    StartWatchdogAtPrinter();
            }
           
            // Waits 5 s before the receive buffer is flushed. The buffer is flushed through the
            // dispatcher or the direct printer object, depending on _UseDispatcher.
            Thread.Sleep(5000);

            if (_UseDispatcher) _printerDispatcher.Printer.FlushReceiveBuffer();
            else _Printer.FlushReceiveBuffer();
                
            if (_AnswerBuffers != null) _AnswerBuffers.Clear();
            if (retcode == 0) retcode = _printerDispatcher.PrinterState();

            // With StallOnSystemError set, the third failure without a firmware read in between
            // stalls the printer with source PRINTER. The PrinterState poll is suppressed there,
            // since the poll above has already been sent.
            if (_StallOnSystemError)
                if (_ErrorRecoveryRetry >= 3)
                {
                    Thread.Sleep(1000);
                    StallHandler("PRINTER", "Drucker: Kommunikarionsfehler!", false);
                }
        }

        /// <summary>
        /// Does nothing when _Resetter is blank. Otherwise "name:3" becomes controller "name" and
        /// port 3, and the method waits 5 s after the reset. A value without a port part makes
        /// parts[1] throw, and a port that is not numeric makes Convert.ToInt32 throw.
        /// </summary>
        private void HandleResetter()
        {
            if (_Resetter.Trim() == "")
                return;

            string[] parts = _Resetter.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            string strController = parts[0];
            int nPort = Convert.ToInt32(parts[1]);
            VELSATO.Peripheral.HardwareReset.HWResetPrinter(strController, nPort);
            Thread.Sleep(5000);
        }

        /// <summary>
        /// Handles one printer message per call and moves _AutoState at most one step. Before the
        /// state branches, it restarts the 30 s timeout and returns at once if the handler is no
        /// longer running. A message with an error number resets the printer and returns to
        /// StartState. Any exception is turned into retcode -999. A non-zero retcode shortens the
        /// next timeout to 5 s, so a failing command soon reaches the timeout path.
        /// </summary>
        protected override void StateHandler(object sender, VELSATO.Printer.PrinterMessageEventArgs e)
        {
            int retcode = 0;
            try
            {
                try
                {
                    VELSATO.WinOS.PreventDisplaySleep();
                }
                catch 
                {
                }
                // A second message during a slow pass returns here without clearing the flag, so
                // the running pass stays the only one that clears it.
                if (_AlreadyInStateHandler)
                {
                    LogToFile("AlreadyInStateHandler!");
                    return;
                }
                _AlreadyInStateHandler = true;
                ResetTimeout();
                StartTimeout(30000);
                // The flag is cleared before returning, because the shared exit code at the end is
                // skipped on this path.
                if (_bRun == false)
                {
                    _AlreadyInStateHandler = false;
                    return;
                }
                Thread.Sleep(250);
                
                // An error in the message discards the current step. The printer is reset, the
                // machine returns to StartState and a new state is requested.
                if (e.ErrorNumber != 0)
                {
                    LogToFile("ERROR_STATE: Reset Printer and AutoState (" + e.ErrorNumber.ToString() +")");
                    _AutoState = EasyPrinter_AutomatikStatus.StartState;
                    if (retcode == 0)
                    {
                        Thread.Sleep(500);
                        retcode = _printerDispatcher.PrinterReset1();
                        Thread.Sleep(500);
                    }
                    if (retcode == 0) retcode = _printerDispatcher.PrinterState(ref _State);
                    _AlreadyInStateHandler = false;
                    return;
                }

                // StarteinzugEP 
                if (_AutoState == EasyPrinter_AutomatikStatus.StartState)
                {
                    // StartState records the raw status byte as hex, for example 0x0C as "0C", and
                    // sends the system info. It then chooses PauseState if any error timestamp is
                    // set and WaitState otherwise. Buffers are cleared before the next poll so
                    // that stale answers are not read as the new state.
                    _UdpRecords.AddUniqueRecordItem(new VELSATO.RecordItem("EPS3_STATE", e.Data[0].ToString("X02")));
                    UdpMessageSystemInfo(_UdpRecords);
                   
                    if (_LicenseError != DateTime.MinValue || _DatabaseError != DateTime.MinValue || _PrinterError != DateTime.MinValue || _FeederError != DateTime.MinValue || _ChipError != DateTime.MinValue)
                    {
                        _AutoState = EasyPrinter_AutomatikStatus.PauseState; ;
                    }
                    else
                    {
                        _AutoState = EasyPrinter_AutomatikStatus.WaitState;
                    }

                    (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).FlushReceiveBuffer();
                    if (_AnswerBuffers != null) _AnswerBuffers.Clear();
                    if (retcode == 0) retcode = _printerDispatcher.PrinterState(ref _State);
                }
                else if (_AutoState == EasyPrinter_AutomatikStatus.WaitState)
                {          
                    // WaitState treats a clear bit 8 in the status byte as ready to feed and asks
                    // for the firmware version. A set bit 8 ejects the card first and polls again,
                    // so the machine stays in WaitState until the bit clears.
                    _UdpRecords.AddUniqueRecordItem(new VELSATO.RecordItem("EPS3_STATE", e.Data[0].ToString("X02")));
                    UdpMessageSystemInfo(_UdpRecords);

                    if ((e.Data[0]&8)==0)
                    {
                        _AutoState = EasyPrinter_AutomatikStatus.FeedWaitState;
                        if (retcode == 0) retcode = _printerDispatcher.GetFirmware();
                    }
                    else
                    {
                        if (retcode == 0) retcode = _printerDispatcher.ExitCard();
                        Thread.Sleep(50);
                        if (retcode == 0) retcode = _printerDispatcher.PrinterState(ref _State);
                    }
                }

                    // Even as a replacement for the State-Event
                else if (_AutoState == EasyPrinter_AutomatikStatus.FeedWaitState)
                {
                    // The firmware request is answered with a message containing "EP". Any other
                    // message, including a plain state answer, sends the firmware request again.
                    // The comment above notes that the firmware answer takes the place of the
                    // state event in this state.
                    if (e.Message.Contains("EP"))
                    {
                        try
                        {
                            _ErrorRecoveryRetry = 0;
                            // If the converted data were "EP012345", characters 2 to 7 give
                            // "012345". As hex this is 74565 for the PrinterFirmwareVersion, and
                            // the text is kept as _FirmwareVersion. A short or non-hex answer
                            // jumps to the catch block, which still restores the message routing.
                            _FirmwareVersion = VELSATO.StringUtils.ByteArrayToString(e.Data);
                            _FirmwareVersion = _FirmwareVersion.Substring(2, 6);
                            _UdpRecords.AddUniqueRecordItem(new VELSATO.RecordItem("EPS3_FW", _FirmwareVersion));
                            (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).PrinterFirmwareVersion = Convert.ToInt32(_FirmwareVersion, 16);
                                    
                            // While the cleaning counter is read, the answer is awaited directly
                            // and not passed to StateHandler. Both flags must be set back
                            // afterwards, in the normal path and in the catch block, or later
                            // state messages would never reach this handler.
                            _printerDispatcher.Printer.WaitForAnswer = true;
                            _printerDispatcher.Printer.MessageToStateHandler = false;
                            string strClean = "";
                            _printerDispatcher.Printer.ReadCleaningCounter(ref strClean);
                            Trace.WriteLine("strClean: " +  strClean);

                            _UdpRecords.AddUniqueRecordItem(new VELSATO.RecordItem("EPS3_CLEAN", strClean));

                            _printerDispatcher.Printer.WaitForAnswer = false;
                            _printerDispatcher.Printer.MessageToStateHandler = true;
                        }
                        catch
                        {
                            _FWVersion = 0;
                            _printerDispatcher.Printer.WaitForAnswer = false;
                            _printerDispatcher.Printer.MessageToStateHandler = true;
                        }

                        // A front-slot feed does not touch _FeedRetry. A hopper feed resets it,
                        // because InsertWaitState counts the polls until the card arrives.
                        if (_InsertFromFrontSlot)
                        {
                            if (retcode == 0) retcode = _printerDispatcher.FeedCardFromFrontSlot();
                        }
                        else if (retcode == 0)
                        {
                            _FeedRetry = 0;
                            retcode = _printerDispatcher.FeedCardFromHopper();
                        }

                        // The animation on a T2 display replaces the wait-for-card text. The text
                        // is shown only when ShowTFT_Animation reports that no animation ran.
                        DoInfoTranslation("WaitForCard", default(VELSATO.Printer.PrinterFunc), 0);
                        if (!ShowTFT_Animation()) 
                            SetDisplayData(ref szWaitForCard);
                        UdpMessageWaitForCard();

                        _AutoState = EasyPrinter_AutomatikStatus.InsertWaitState;

                        Thread.Sleep(500);
                        if (retcode == 0) retcode = _printerDispatcher.PrinterState(ref _State);
                    }
                    else
                    {
                        if (retcode == 0) retcode = _printerDispatcher.GetFirmware();
                    }

                }
                else if (_AutoState == EasyPrinter_AutomatikStatus.InsertWaitState)
                {
                        // InsertWaitState treats a set bit 8 as a card that has arrived. It
                        // reports the card, stops the animation and asks for a direction reading
                        // whose answer is evaluated in DirectionDetectionWaitState. Without the
                        // bit it counts hopper retries, cycles the animation, tests the database
                        // on schedule and keeps polling.
                        _UdpRecords.AddUniqueRecordItem(new VELSATO.RecordItem("EPS3_STATE", e.Data[0].ToString("X02")));
                        if((e.Data[0]&8)!=0)
                        {
                            UdpMessageCardInserted();
                            DoInfoTranslation("ReadCard", default(VELSATO.Printer.PrinterFunc), 1);
                            ShowTFT_Online();
                            if (retcode == 0)
                            {
                                (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).FlushReceiveBuffer();
                                if (_AnswerBuffers != null) _AnswerBuffers.Clear();

                                // The kind of reading follows DD_Type: 1 reads a single sensor
                                // value, 2 reads the sensor buffer, and any other value uses the
                                // dispatcher's direction detection. DirectionDetectionCalculation
                                // parses each reply format in the same way.
                                if (_PrinterSettings.DD_Settings.DD_Type == 1)
                                    retcode = (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).ReadSensorValue();
                                else if (_PrinterSettings.DD_Settings.DD_Type == 2)
                                    retcode = (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).ReadSensorBuffer();
                                else
                                    retcode = _printerDispatcher.ReadDirectionDetection();
                            }
                            // The state changes even when the read command failed. The non-zero
                            // retcode then only shortens the timeout.
                            _AutoState = EasyPrinter_AutomatikStatus.DirectionDetectionWaitState;
                        }
                        else
                        {
                            // With the hopper, every poll without a card counts. On the 41st such
                            // poll a FEEDER stall pauses the machine, and the pause lasts until
                            // Unpause clears _FeederError.
                            if (!_InsertFromFrontSlot)
                            {
                                _FeedRetry++;
                                if (_FeedRetry > 40)
                                {
                                    LogToFile("ERROR: Fehler beim einziehen einer Karte vom Stapler!");
                                    ResetTimeout();
                                    StallHandler("FEEDER", "Fehler beim einziehen einer Karte vom Stapler!", false);
                                    _AutoState = EasyPrinter_AutomatikStatus.PauseState;
                                }
                            }
                            else
                            {
                                ShowTFT_Animation();
                            }

                            // Check for DB-OnlineStatus every 5 mins.
                            if (_vrf.DbErrorTestKey != "")
                            {
                                // The test runs only when a test key is configured and
                                // _CheckDBOnline has passed. A failing TestValitity stalls with
                                // the database's status message. StallHandler then overwrites
                                // _DatabaseError with the current time, which is when PauseState's
                                // 2-minute retest starts counting.
                                if (DateTime.Now.CompareTo(_CheckDBOnline) >= 0)
                                {
                                    _CheckDBOnline = DateTime.Now.AddMinutes(5);
                                    int dbRetcode = _vrf.TestValitity("");
                                    if (dbRetcode != 0)
                                    {
                                        _DatabaseError = DateTime.Now.AddMinutes(2);
                                        bool bfFoundOutputs = false;
                                        string WebMessage = "";
                                        GetStatusMessage(ref bfFoundOutputs, ref WebMessage);
                                        StallHandler("DATABASE", WebMessage, false);
                                    }
                                }
                            }

                            if (retcode == 0) retcode = _printerDispatcher.PrinterState(ref _State);
                        }
                }

                else if (_AutoState == EasyPrinter_AutomatikStatus.DirectionDetectionWaitState)
                    {
                        // The message in e carries the reply to the direction read. A failed check
                        // sets -100, shows the invalid-card text and ejects the card into
                        // ExitCardState. A passed check, or a disabled check, moves the card to
                        // the reader position and processes it. The buffers are always flushed
                        // afterwards and the handler waits 5 s before polling.
                        _ProcessResult = 0;
                        _FeedRetry = 0;

                        if (_PrinterSettings.DD_Settings.UseDD)
                        {
                            bool bfValidDD;
                            bfValidDD = DirectionDetectionCalculation(e);

                            if (!bfValidDD)
                            {
                                UdpMessageError(VELSATO.Network.PrinterErrors.UnknownCard);
                                _ProcessResult = -100;
                                DoInfoTranslation("NoValidCard");
                                SetDisplayData(ref szInvalidCard);
                                UdpMessageError(VELSATO.Network.PrinterErrors.UnknownCard);
                                LogToFile("Keine gültige Karte - Karte wird ausgeworfen...");
                                _AutoState = EasyPrinter_AutomatikStatus.ExitCardState;
                                _bfCardPrintedSend = false;

                                if (retcode == 0) retcode = _printerDispatcher.ExitCard();
                                Thread.Sleep(50);
                                LogToFile("Wait for card exit 1!");

                                if (retcode == 0) retcode = _printerDispatcher.PrinterState(ref _State);
                            }
                            else
                            {
                                // The 60 s timeout replaces the 30 s one for this pass only,
                                // because ProcessCard can take a long time. ProcessCard then sets
                                // 45 s when it finishes.
                                StartTimeout(60000);                    // einmalig einen größeren Timeout setzen (ProcessCard dauert ggf. sehr lange)
                                MoveCardToPeripherialPosition();

                                LogToFile("ProcessCard Start - with DD: sender: " + sender.ToString()
                                    + " EventsData: " + e.Message + " Error: " + e.ErrorNumber);
                                ProcessCard(e);
                            }
                        }
                        else
                        {
                        
                            MoveCardToPeripherialPosition();

                            LogToFile("ProcessCard Start - NO DD: sender: " + sender.ToString()
                                + " EventsData: " + e.Message + " Error: " + e.ErrorNumber);
                            ProcessCard(e);
                        }
                        
                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).FlushReceiveBuffer();
                        if (_AnswerBuffers != null) _AnswerBuffers.Clear();

                        // Replies that arrived during the long card processing are discarded here.
                        // The 5 s pause gives the printer time for the print or eject that
                        // ProcessCard started.
                        _printerDispatcher.ComPort.FlushBuffer();
                        _printerDispatcher.Printer.FlushReceiveBuffer();
                        Thread.Sleep(5000);

                        if (retcode == 0) retcode = _printerDispatcher.PrinterState(ref _State);
                    }

                    else if (_AutoState == EasyPrinter_AutomatikStatus.ExitCardState)
                    {
                        // ExitCardState treats the status byte with bits 16, 8, 4 and 2 all clear
                        // as a card that has left. The card is then marked as validated, the
                        // finish is reported and the machine returns to StartState. While bit 2 is
                        // set, the take-card or non-compatible message is shown instead.
                        _UdpRecords.AddUniqueRecordItem(new VELSATO.RecordItem("EPS3_STATE", e.Data[0].ToString("X02")));
                        // Status -> Karte soll benützt werden!
                        if ((e.Data[0] & 16) == 0
                            && (e.Data[0] & 8) == 0
                            && (e.Data[0] & 4) == 0
                            && (e.Data[0] & 2) == 0)
                        {
                            LogToFile("SetCardValidated()");
                            _vrf.SetCardValidated();

                            UdpMessageCardFinished();
                            _AutoState = EasyPrinter_AutomatikStatus.StartState;
                        }
                        else
                        {
                            // A card with result 0 shows the take-card text and reports "printed"
                            // once. A failed card shows the non-compatible text only when
                            // ShowNonCompatibleCardMessageOnEnd is set, and otherwise leaves the
                            // earlier message on the display.
                            if ((e.Data[0] & 2) != 0)
                            {
                                if (_ProcessResult != 0)
                                {
                                    if (_DisplaySetting.ShowNonCompatibleCardMessageOnEnd)
                                    {
                                        // Karte nicht kompatibel - Bitte 180° drehen;
                                        DoInfoTranslation("NonCompatibleCard");
                                        SetDisplayData(ref szNonCompatibleCard);
                                    }
                                }
                                else
                                {
                                    DoInfoTranslation("TakeCard");
                                    SetDisplayData(ref szTakeCard);
                                    if (!_bfCardPrintedSend)
                                    {
                                        _bfCardPrintedSend = true;
                                        UdpMessageCardPrinted();
                                    }
                                }
                            }

                            // Retry-Mechanismus wenn aus Stapler gezogen wird!
                            if (!_InsertFromFrontSlot)
                            {
                                // In hopper mode, more than 60 polls without the card leaving
                                // return to StartState without marking the card as validated.
                                _FeedRetry++;
                                if (_FeedRetry > 60)
                                {
                                    LogToFile("ERROR: Fehler 2 beim einziehen einer Karte vom Stapler!");
                                    ResetTimeout();
                                    _AutoState = EasyPrinter_AutomatikStatus.StartState;
                                    _FeedRetry = 0;
                                }
                            }
                        }

                        // State
                        if (retcode == 0) retcode = _printerDispatcher.PrinterState(ref _State);
                    }  
                    else if (_AutoState == EasyPrinter_AutomatikStatus.PauseState)
                    {
                        // The database is retested once 2 minutes have passed since
                        // _DatabaseError. A success clears it. A failure sets it to now plus 2
                        // minutes, so the next retest follows 4 minutes later: a failure at minute
                        // 0 leads to a retest at minute 4.
                        if (_DatabaseError != DateTime.MinValue)
                        {
                            if (_DatabaseError.AddMinutes(2).CompareTo(DateTime.Now) <= 0)
                            {
                                int dbRetcode = _vrf.TestValitity("");
                                if (dbRetcode == 0)
                                    _DatabaseError = DateTime.MinValue;
                                else
                                    _DatabaseError = DateTime.Now.AddMinutes(2);
                            }
                        }
                        // A printer error is cleared on the first pause poll, so a PRINTER stall
                        // lasts only one poll unless other errors remain. Nothing in this class
                        // clears _LicenseError or _ChipError, and Unpause is the only code that
                        // clears _FeederError.
                        if (_PrinterError != DateTime.MinValue)
                            _PrinterError = DateTime.MinValue;
                        // Resumes only when every timestamp is MinValue. It clears the pause flag,
                        // sends the "NONE" fatal-error message, ejects any card and restarts from
                        // StartState.
                        if (_LicenseError == DateTime.MinValue && _DatabaseError == DateTime.MinValue && _PrinterError == DateTime.MinValue && _FeederError == DateTime.MinValue && _ChipError == DateTime.MinValue)
                        {
                            _bfPaused = false;
                            DoFatalErrorMessage("NONE");
                            retcode = _printerDispatcher.ExitCard();
                            _AutoState = EasyPrinter_AutomatikStatus.StartState;
                        }

                        if (retcode == 0)
                            retcode = _printerDispatcher.PrinterState(ref _State);
                    }
                else
                {
                    // Any other _AutoState value is reported as an unknown printer state, the
                    // printer is reset and the machine restarts from StartState.
                    UdpMessageError(VELSATO.Network.PrinterErrors.UnknownPrinterState);
                    _AutoState = EasyPrinter_AutomatikStatus.StartState;
                    if (retcode == 0) 
                    {
                        Thread.Sleep(500);
                        retcode = _printerDispatcher.PrinterReset1();
                        Thread.Sleep(500);
                    }
                    Thread.Sleep(250);
                    if (retcode == 0) retcode = _printerDispatcher.PrinterState(ref _State);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any branch are caught here, so the flag at the end is still
                // cleared. The -999 value sets the short 5 s timeout below.
                LogToFile("EXCEPTION: Fehler im Statehandler des EasyPrinter: " + ex.Message);
                retcode = -999;
            }

            if (retcode != 0)
            {
                LogToFile("ERROR: Fehler beim senden eines Druckerbefehls! " + retcode.ToString());
                ResetTimeout();
                StartTimeout(5000);
            }

            // Sends a system-info record at most every 10 s, on top of the sends in StartState and
            // WaitState. _LastUdpMessage starts at MinValue, so the first pass always sends.
            if (_LastUdpMessage.AddSeconds(10) < DateTime.Now)
            {
                _LastUdpMessage = DateTime.Now;
                UdpMessageSystemInfo(_UdpRecords);
            }

            _AlreadyInStateHandler = false;
        }

        /// <summary>
        /// Does nothing unless _vrf is a CardValidation. A keyboard-type reader gets a hybrid read
        /// surrounded by two 2-second pauses. When ReaderInPeripherialPosition is set, the card
        /// position is toggled and the method waits 2 s. The returned code is not read by
        /// StateHandler.
        /// </summary>
        private int MoveCardToPeripherialPosition()
        {
            int retcode = 0;

            if (this._vrf is CardValidation)
            {
                CardValidation vrf = this._vrf as CardValidation;
                if (vrf.ChipReaderType == VELSATO.RFID.ChipReaderTypes.Keyboard)
                {
                    Thread.Sleep(2000);
                    vrf.HybridReadIep();
                    Thread.Sleep(2000);
                }

                if (_PrinterSettings.ReaderInPeripherialPosition && retcode == 0) 
                {
                    retcode = (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).ToggleCardPeripherialPosition();
                    Thread.Sleep(2000);
                }
            }

            return retcode;
        }

        /// <summary>
        /// Checks the reply held in e.Message against the direction limits from DD_Settings. For
        /// DD_Type 2 the average of the sensor buffer must lie in the first min/max pair.
        /// DecodeDirectionDetection checks four two-digit fields against four pairs. Parse failures
        /// give false rather than an exception.
        /// </summary>
        private bool DirectionDetectionCalculation(VELSATO.Printer.PrinterMessageEventArgs e)
        {
            bool bfRetVal = false;

            if (_PrinterSettings.DD_Settings.DD_Type == 1)
            {
                string szDD_Value = e.Message;
                // Prüfen -> gültige Richtung und Karte
                try
                {
                    // Characters 1 to 4 are read as one number. A message "(0512)" gives 512,
                    // which passes when 512 lies within DD_Val1_Min and DD_Val1_Max. A shorter
                    // message throws and leaves the result false.
                    szDD_Value = szDD_Value.Substring(1, 4);
                    short dd_value = Convert.ToInt16(szDD_Value);
                    LogToFile("DD-Value: " + dd_value.ToString());
                    if (dd_value >= _PrinterSettings.DD_Settings.DD_Val1_Min && dd_value <= _PrinterSettings.DD_Settings.DD_Val1_Max)
                        bfRetVal = true;
                }
                catch { }
            }
            if (_PrinterSettings.DD_Settings.DD_Type == 2)
            {
                try
                {
                    // Mittelwert berechnen
                    string szDD_Value = e.Message;
                    // The text between the parentheses is cut into 4-character values.
                    // "(0500052004900510)" gives 500, 520, 490 and 510. A value that does not
                    // parse counts as 0 and still lowers the average. A length that is not a
                    // multiple of 4 makes Substring throw, and the catch returns false.
                    char[] charSeparators = new char[] { ')', '(' };
                    string[] ssData = szDD_Value.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);
                    string[] ssToken = new string[ssData[0].Length/4];
                    int i = 0;
                    for (int pos=0; pos < ssData[0].Length; pos += 4)
                    {
                        ssToken[i++]= ssData[0].Substring(pos, 4);
                    }
                    short[] shValues = new short[ssToken.Length];
                    int sum = 0;
                    for (int j = 0; j < ssToken.Length; j++)
                    {
                        try
                        {
                            shValues[j] = Convert.ToInt16(ssToken[j]);
                        }
                        catch
                        { shValues[j] = 0; }
                        sum += shValues[j];
                    }
                    // Integer division truncates, so the sum 2020 from the example gives an
                    // average of 505, which is then compared with the first min/max pair.
                    sum = sum / shValues.Length;
                    LogToFile("DD-Average: " + sum.ToString());
                    // Prüfen -> gültige Richtung und Karte
                    if (sum >= _PrinterSettings.DD_Settings.DD_Val1_Min && sum <= _PrinterSettings.DD_Settings.DD_Val1_Max)
                        bfRetVal = true;
                }
                catch { bfRetVal = false; }
            }
            else
            {
                // Every DD_Type other than 2 reaches this branch. A code of 0 from
                // DecodeDirectionDetection means that all four fields were in range.
                LogToFile("DD-Values: " + e.Message);
                if (DecodeDirectionDetection(e.Message) == 0)
                    bfRetVal = true;
            }

            return bfRetVal;
        }

        /// <summary>
        /// Shows the reading message and runs _vrf.ProcessCard. An exception is treated as -98.
        /// -1002 resets the PC/SC driver and retries once. With a defect text configured,
        /// chip-defect codes are turned into a printable "CHIPDEFEKT" result. Result 0 resets the
        /// printer, prints and enters ExitCardState. Other results show the matching message and,
        /// unless paused, eject the card into ExitCardState.
        /// </summary>
        private void ProcessCard(VELSATO.Printer.PrinterMessageEventArgs e)
        {
            ResetTimeout();
            DoInfoTranslation("ReadCard");
            SetDisplayData(ref szReadCard);
            UdpMessageReadingCard();
            LogToFile("Karte wird gelesen...");
            Thread.Sleep(1000);
            
            try
            {
                _vrf.FirmwareVersion = _FWVersion;
                _ProcessResult = _vrf.ProcessCard();
            }
            catch (Exception ex)
            {
                LogToFile("####EXCEPTION AT _vrf.ProcessCard() #### :: " + ex.Message);
                _ProcessResult = -98;
            }

            // Only -1002 gets the driver reset and the second attempt. A second -1002 falls
            // through to the chip-defect handling like any other code below -1000.
            if (_ProcessResult == -1002)
            {
                ResetPCSCDriver();

                try
                {
                    LogToFile("####_VRF.PROCESSCARD() 2ND TRY####");
                    _vrf.FirmwareVersion = _FWVersion;
                    _ProcessResult = _vrf.ProcessCard();
                }
                catch (Exception ex)
                {
                    LogToFile("####EXCEPTION AT _vrf.ProcessCard() 2nd TRY#### :: " + ex.Message);
                    _ProcessResult = -98;
                }
            }

            // With TextCardDefekt set, codes -1, -2, -4, -5, -6 and every code below -1000 become
            // 0. A -1012 then prints the defect text instead of showing the reader failure below.
            // The -1007 and -1008 checks are already covered by the test for values below -1000.
            if (_vrf.TextCardDefekt != "")
            {
                if (_ProcessResult == -1
                    || _ProcessResult == -2
                    || _ProcessResult == -4
                    || _ProcessResult == -5
                    || _ProcessResult == -6
                    || _ProcessResult < -1000
                    || _ProcessResult == -1007
                    || _ProcessResult == -1008)
                {
                    _vrf.ExpireDate = "CHIPDEFEKT";
                    _vrf.ShortExpireDate = "CHIPDEFEKT";
                    _ProcessResult = 0;
                }
            }

            // The reset before printing clears the printer state left by the reading step.
            // WindowsFont chooses the bitmap layout renderer over text commands.
            if (_ProcessResult == 0)
            {
                _printerDispatcher.PrinterReset1();

                if (_PrinterSettings.PrinterSetting.WindowsFont)
                    PrintCardDataWinFont(e);
                else
                    PrintCardData(e);
                _AutoState = EasyPrinter_AutomatikStatus.ExitCardState;
                _bfCardPrintedSend = false;
                LogToFile("Wait for card exit 2!");
            }
            else
            {
                // -99 is reported as a system error and every other failure as an unknown card.
                // The status message is fetched here so that a message from the database or web
                // service can replace the standard text.
                if (_ProcessResult == -99) UdpMessageError(VELSATO.Network.PrinterErrors.SystemError);
                else UdpMessageError(VELSATO.Network.PrinterErrors.UnknownCard);
                bool bfFoundOutputs = false;
                string WebMessage = "";
                GetStatusMessage(ref bfFoundOutputs, ref WebMessage);
                if (!bfFoundOutputs || _ProcessResult != -99 || _ProcessResult != -98)
                {
                    // The branches are tested in order. -1012 meets the -98 branch before the
                    // chip-defect range, so it shows the reader failure. -1005 reaches the
                    // chip-defect branch, and -50 ends in the invalid-card text.
                    if (_ProcessResult == -99)
                    {
                        DoInfoTranslation("Systemfehler: Das Datenbankservice antwortet nicht!");
                        SetDisplayData(ref szInvalidCard);
                        UdpMessageError(VELSATO.Network.PrinterErrors.SystemError);
                        if (_StallOnSystemError)
                            StallHandler("DATABASE", WebMessage, false);
                    }
                    else if (_ProcessResult == -98 || _ProcessResult == -1012)
                    {
                        DoInfoTranslation("Systemfehler: Der Kartenleser antwortet nicht!");
                        SetDisplayData(ref szInvalidCard);
                        UdpMessageError(VELSATO.Network.PrinterErrors.SystemError);
                        if (_StallOnSystemError)
                            StallHandler("CHIPREADER", "Kartenleser defekt!", false);
                    }
                    else if (_ProcessResult == -102)
                    {
                        DoInfoTranslation("NonCompatibleCard");
                        SetDisplayData(ref szNonCompatibleCard);
                        UdpMessageError(VELSATO.Network.PrinterErrors.UnknownCard);
                    }
                    else if (_ProcessResult == -103)
                    {
                        DoInfoTranslation("NoValidCard");
                        SetDisplayData(ref szInvalidCard);
                        UdpMessageError(VELSATO.Network.PrinterErrors.UnknownCard);
                    }
                    else if (_ProcessResult == -1
                        || _ProcessResult == -2
                        || _ProcessResult == -4
                        || _ProcessResult == -5
                        || _ProcessResult == -6
                        || _ProcessResult < -1000
                        || _ProcessResult == -1007
                        || _ProcessResult == -1008)
                    {
                        DoInfoTranslation("ChipDefekt");
                        SetDisplayData(ref szChipDefective);
                        UdpMessageError(VELSATO.Network.PrinterErrors.UnknownCard);
                    }
                    else
                    {
                        DoInfoTranslation("NoValidCard");
                        SetDisplayData(ref szInvalidCard);
                        UdpMessageError(VELSATO.Network.PrinterErrors.UnknownCard);
                    }
                }
                else
                {
                    DoInfo(WebMessage);
                    ShowUserMessageOnDisplay(WebMessage);
                }

                LogToFile("Keine gültige Karte - Karte wird ausgeworfen...");
                // After a stall in this method, _bfPaused is true and StallHandler has already
                // ejected the card. The machine then stays in PauseState instead of moving to
                // ExitCardState.
                if (!_bfPaused)
                {
                    _AutoState = EasyPrinter_AutomatikStatus.ExitCardState;
                    _bfCardPrintedSend = false;
                    _printerDispatcher.ExitCard();
                    LogToFile("Wait for card exit 3!");
                }
            }

            // The 45 s timeout covers the print or eject that was just started, until the next
            // state message restarts the timer.
            StartTimeout(45000);
        }

        /// <summary>
        /// Sends a three-byte command and waits 10 s before the caller retries the card. Send
        /// errors are logged and not passed on.
        /// </summary>
        private void ResetPCSCDriver()
        {
            LogToFile("*********** RESET PC/SC DRIVER!!! ***********");
            try
            {
                byte[] tray = { 0x1B, (byte)'%', (byte)'R' };
                _printerDispatcher.Printer.SendPrinterData(ref tray, 3, false);
                Thread.Sleep(10000);
            }
            catch (Exception ex)
            {
                LogToFile("Exception at ResetPCSCDriver: " + ex.Message);
            }

            LogToFile("*********** RESET PC/SC DRIVER DONE !!! ***********");
        }

        /// <summary>
        /// For a T2 display it clears the user text area and draws each '|'-separated part 30
        /// pixels below the previous one. For the plain display it wraps the words into four
        /// 20-character lines, centres them with spaces and passes them to SetDisplayData. That
        /// array is not one of the known messages, so no audio plays for it. A null message is only
        /// handled on the T2 path.
        /// </summary>
        private void ShowUserMessageOnDisplay(string WebMessage)
        {
            if (_UsePrinterDisplayType == VELSATO.Printer.PrinterDisplayTypes.T2Display)
            {
                VELSATO.Printer.WinstarTftComm wtComm = new VELSATO.Printer.WinstarTftComm(_printerDispatcher.Printer);
                wtComm.ClearScreen(VELSATO.Printer.WinstarTftComm.Layers.Layer1, _PrinterDisplay_Left, _PrinterDisplay_Top, _PrinterDisplay_Left + _PrinterDisplay_Width, _PrinterDisplay_Top+_PrinterDisplay_Height);
                if (WebMessage != null && WebMessage != "")
                {
                    String[] lines = WebMessage.Split(new char[] { '|' });
                    for (int i = 0; i < lines.Length; i++)
                    {
                        wtComm.ShowText(lines[i], _PrinterDisplay_ForeColor, Color.White, _PrinterDisplay_Left, _PrinterDisplay_Top + (i * 30));
                    }
                }
                wtComm = null;
            }
            else
            {
                // Message auf dem EasyPrinterDisplay anzeigen!!!
                String[] display_data = new String[] { "", "", "", "" };
                // Words are split on single spaces, so two spaces in a row produce an empty word
                // that still adds a separator.
                string[] data_token = WebMessage.Split(new char[] { ' ' });
                int word_count = 0;
                int line_count = 1;
                // A message of up to 40 characters starts on the second line, and a longer one
                // starts on the first line, so short messages sit lower on the display.
                if (WebMessage.Length > 40)
                    line_count = 0;

                String online_data = "";
                while (online_data.Length < 20)
                {
                    if ((online_data + data_token[word_count]).Length < 20)
                    {
                        online_data += data_token[word_count] + " ";
                        word_count++;
                    }
                    else
                    {
                        display_data[line_count] = online_data;
                        online_data = "";
                        line_count++;
                        if (line_count >= 4)
                            break;
                        continue;
                    }
                    if (word_count > data_token.Length - 1)
                    {
                        display_data[line_count] = online_data;
                        break;
                    }
                }

                // Padding adds a space in front and then one behind until the line is 20
                // characters long. "Please see staff " (17) becomes "  Please see staff  ", and an
                // empty line becomes 20 spaces.
                for (int j = 0; j < 4; j++)
                {
                    while (display_data[j].Length < 20)
                    {
                        display_data[j] = " " + display_data[j];
                        if (display_data[j].Length < 20)
                            display_data[j] += " ";
                    }
                }
                this.SetDisplayData(ref display_data);
            }
        }

        /// <summary>
        /// Reads four two-digit numbers at offsets 1, 3, 5 and 7, so "(12345678)" gives 12, 34, 56
        /// and 78. It returns 0 only if each number lies within its own Val1 to Val4 pair. It
        /// returns -1 if any number is out of range and -2 if the text is too short or not numeric.
        /// </summary>
        private int DecodeDirectionDetection(String DDCode)
        {
            int iRetCode = -1;
            try
            {
                if (Convert.ToInt16(DDCode.Substring(1, 2)) >= _PrinterSettings.DD_Settings.DD_Val1_Min &&
                Convert.ToInt16(DDCode.Substring(1, 2)) <= _PrinterSettings.DD_Settings.DD_Val1_Max &&
                Convert.ToInt16(DDCode.Substring(3, 2)) >= _PrinterSettings.DD_Settings.DD_Val2_Min &&
                Convert.ToInt16(DDCode.Substring(3, 2)) <= _PrinterSettings.DD_Settings.DD_Val2_Max &&
                Convert.ToInt16(DDCode.Substring(5, 2)) >= _PrinterSettings.DD_Settings.DD_Val3_Min &&
                Convert.ToInt16(DDCode.Substring(5, 2)) <= _PrinterSettings.DD_Settings.DD_Val3_Max &&
                Convert.ToInt16(DDCode.Substring(7, 2)) >= _PrinterSettings.DD_Settings.DD_Val4_Min &&
                Convert.ToInt16(DDCode.Substring(7, 2)) <= _PrinterSettings.DD_Settings.DD_Val4_Max)
                    iRetCode = 0;
            }
            catch
            {
                iRetCode = -2;
            }
            return iRetCode;
        }

        /// <summary>
        /// Builds a text print job. The main text is the invalid text, the chip-defect text or the
        /// validity date. Each text can be swapped for an alternative or skipped by its print
        /// condition. Extra texts and images are added when a date exists. The print area comes
        /// from the database or, failing that, from the configuration. The job is sent no earlier
        /// than 2 s after the status message.
        /// </summary>
        protected override void PrintCardData(VELSATO.Printer.PrinterMessageEventArgs e)
        {
            DoInfo(_vrf.ExpireDate, VELSATO.Printer.PrinterFunc.PrintCard);
            bool bfFoundOutputs=false;
            String WebMessage = "";
            DateTime dtWait = DateTime.Now;
            GetStatusMessage(ref bfFoundOutputs, ref WebMessage);

            if (bfFoundOutputs == false)
            {
                DoInfoTranslation("PrintCard");
                SetDisplayData(ref szPrintCard);
                // Both branches set the same 2 s delay. The wait loop before PrintCard keeps the
                // message on the display for at least that long.
                dtWait = DateTime.Now.AddSeconds(2);
            }
            else
            {
                DoInfo(WebMessage);
                ShowUserMessageOnDisplay(WebMessage);
                dtWait = DateTime.Now.AddSeconds(2);
            }

            (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).InitPrintData();

            // && binds tighter than ||. With UseShortExpireDate, an empty ExpireDate or an empty
            // ShortExpireDate selects the invalid text. Without it, only an empty ExpireDate does.
            // So ExpireDate "x" with an empty ShortExpireDate counts as invalid when short dates
            // are used.
            if (_vrf.UseShortExpireDate && (_vrf.ExpireDate == string.Empty || _vrf.ShortExpireDate == string.Empty) || !_vrf.UseShortExpireDate && _vrf.ExpireDate == string.Empty)
            {
                // FixText
                string szPrintCondition_Name = VELSATO.StringUtils.GetNameFromNameValuePair(_PrinterSettings.InvalidText.PrintCondition, _PrintConditionDelimiter);
                string szPrintCondition_Value = VELSATO.StringUtils.GetValueFromNameValuePair(_PrinterSettings.InvalidText.PrintCondition, _PrintConditionDelimiter);
                string szPrintValues_Else = VELSATO.StringUtils.GetElseValueFromNameValuePair(_PrinterSettings.InvalidText.PrintCondition, _PrintConditionDelimiter);
                // PrintOriginalDbText decides whether the condition holds. If it does not, a
                // non-empty else value from the condition is printed after FixText. If the else
                // value is empty, nothing is printed for this text.
                if (PrintOriginalDbText(_PrinterSettings.InvalidText.PrintCondition, szPrintCondition_Name, szPrintCondition_Value))
                {
                    (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddText(_PrinterSettings.InvalidText.FixText + _vrf.TextInvalid,
                        _PrinterSettings.InvalidText.XPos, _PrinterSettings.InvalidText.YPos, _PrinterSettings.InvalidText.Landscape,
                        _PrinterSettings.InvalidText.Rotate180Degrees, _PrinterSettings.InvalidText.FontSize, false);
                }
                else
                {
                    _log.LogToFile_Date("Print Alternative Text or nothing!");
                    if (szPrintValues_Else != "")
                    {
                        _log.LogToFile_Date("Alternative Text set for PrintCondition not OK!");
                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddText(_PrinterSettings.InvalidText.FixText + szPrintValues_Else,
                            _PrinterSettings.InvalidText.XPos, _PrinterSettings.InvalidText.YPos, _PrinterSettings.InvalidText.Landscape,
                            _PrinterSettings.InvalidText.Rotate180Degrees, _PrinterSettings.InvalidText.FontSize, false);
                    }
                    else
                        _log.LogToFile_Date("PrintCondition no alternative Text!");
                }
                LogToFile("Print: " + _vrf.TextInvalid);
            }
            else if (_vrf.ExpireDate == "CHIPDEFEKT")
            {
                // FixText
                string szPrintCondition_Name = VELSATO.StringUtils.GetNameFromNameValuePair(_PrinterSettings.InvalidText.PrintCondition, _PrintConditionDelimiter);
                string szPrintCondition_Value = VELSATO.StringUtils.GetValueFromNameValuePair(_PrinterSettings.InvalidText.PrintCondition, _PrintConditionDelimiter);
                string szPrintValues_Else = VELSATO.StringUtils.GetElseValueFromNameValuePair(_PrinterSettings.InvalidText.PrintCondition, _PrintConditionDelimiter);
                if (PrintOriginalDbText(_PrinterSettings.InvalidText.PrintCondition, szPrintCondition_Name, szPrintCondition_Value))
                {
                    (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddText(_PrinterSettings.InvalidText.FixText + _vrf.TextCardDefekt,
                        _PrinterSettings.InvalidText.XPos, _PrinterSettings.InvalidText.YPos, _PrinterSettings.InvalidText.Landscape,
                        _PrinterSettings.InvalidText.Rotate180Degrees, _PrinterSettings.InvalidText.FontSize, false);
                }
                else
                {
                    _log.LogToFile_Date("Print Alternative TextCardDefekt or nothing!");
                    if (szPrintValues_Else != "")
                    {
                        _log.LogToFile_Date("Alternative TextCardDefekt set for PrintCondition not OK!");
                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddText(_PrinterSettings.InvalidText.FixText + szPrintValues_Else,
                            _PrinterSettings.InvalidText.XPos, _PrinterSettings.InvalidText.YPos, _PrinterSettings.InvalidText.Landscape,
                            _PrinterSettings.InvalidText.Rotate180Degrees, _PrinterSettings.InvalidText.FontSize, false);
                    }
                    else
                        _log.LogToFile_Date("PrintCondition no alternative Text!");
                }
                // The dates are cleared after the defect text is queued. The fragment check below
                // then finds empty dates, so no extra texts or images are printed on a defective
                // card.
                _vrf.ExpireDate = "";
                _vrf.ShortExpireDate = "";
            }

            else
            {
                // The short or full date is printed as UseShortExpireDate decides. If ExpireDate
                // equals the database text for unlimited cards, the converted unlimited text
                // replaces it in either case.
                string szToPrint = "";
                if (_vrf.UseShortExpireDate)
                {
                    szToPrint = _vrf.ShortExpireDate;
                }
                else
                {                    
                    szToPrint = _vrf.ExpireDate;
                }
                if (_vrf.ExpireDate == _vrf.UnlimitedCard.DatabaseValidityText)
                    szToPrint = _vrf.UnlimitedCard.ConvertedCardText;
                // FixText
                string szPrintCondition_Name = VELSATO.StringUtils.GetNameFromNameValuePair(_PrinterSettings.ValidityText.PrintCondition, _PrintConditionDelimiter);
                string szPrintCondition_Value = VELSATO.StringUtils.GetValueFromNameValuePair(_PrinterSettings.ValidityText.PrintCondition, _PrintConditionDelimiter);
                string szPrintValues_Else = VELSATO.StringUtils.GetElseValueFromNameValuePair(_PrinterSettings.ValidityText.PrintCondition, _PrintConditionDelimiter);
                if (PrintOriginalDbText(_PrinterSettings.ValidityText.PrintCondition, szPrintCondition_Name, szPrintCondition_Value))
                {
                    (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddText(_PrinterSettings.ValidityText.FixText + szToPrint,
                        _PrinterSettings.ValidityText.XPos, _PrinterSettings.ValidityText.YPos, _PrinterSettings.ValidityText.Landscape,
                        _PrinterSettings.ValidityText.Rotate180Degrees, _PrinterSettings.ValidityText.FontSize, false);
                }
                else
                {
                    _log.LogToFile_Date("Print Alternative Text or nothing!");
                    if (szPrintValues_Else != "")
                    {
                        _log.LogToFile_Date("Alternative Text set for PrintCondition not OK!");
                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddText(_PrinterSettings.ValidityText.FixText + szPrintValues_Else,
                            _PrinterSettings.ValidityText.XPos, _PrinterSettings.ValidityText.YPos, _PrinterSettings.ValidityText.Landscape,
                            _PrinterSettings.ValidityText.Rotate180Degrees, _PrinterSettings.ValidityText.FontSize, false);
                    }
                    else
                        _log.LogToFile_Date("PrintCondition no Alternative Text!");
                }
                LogToFile("Print: " + _vrf.ShortExpireDate);
                UdpMessageCardUpdated();
            }

            // Extra texts and images follow the same emptiness rule as the main text. With short
            // dates, either date being non-empty is enough. Without them, ExpireDate must be
            // non-empty.
            if (_vrf.UseShortExpireDate)
            {
                if (_vrf.ExpireDate != string.Empty || _vrf.ShortExpireDate != string.Empty)
                {
                    PrintAdditionalTextFragments();
                    PrintImageFragments();
                }
            }
            else if (_vrf.ExpireDate != string.Empty)
            {
                PrintAdditionalTextFragments();
                PrintImageFragments();
            }

            // The database area is used only if all four coordinates differ from -1. Otherwise the
            // configured erase rectangle applies.
            EraseArea area = RetrieveDbPrintArea();
            if (area.EraseXStart != -1 && area.EraseXEnd != -1 && area.EraseYStart != -1 && area.EraseYEnd != -1)
            {
                (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddPrintArea((uint)(area.EraseXStart), (uint)(area.EraseXEnd), (uint)(area.EraseYStart), (uint)(area.EraseYEnd));
            }
            else
            {
                (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddPrintArea(_PrinterSettings.EraseXStart, _PrinterSettings.EraseXEnd, _PrinterSettings.EraseYStart, _PrinterSettings.EraseYEnd);
            }
            _printerDispatcher.Printer.EdgeErase = _PrinterSettings.PrinterSetting.EdgeErase ;

            // Blocks until dtWait, checking every 250 ms, so the status display has been shown for
            // its full time before the print starts. The German comment below gives the
            // printer-side reason.
            while (DateTime.Now < dtWait)
                Thread.Sleep(250);
            // kurz warten wegen Synchro mit NRG-Quittung
            _printerDispatcher.PrintCard();

            area = null;
        }

        /// <summary>
        /// Renders the card as a bitmap. The card data goes into a card_fine XML document, one .xsd
        /// layout next to the global configuration is chosen, and CardCreator draws a preview. The
        /// preview is rotated, cropped to 584 by 1016 pixels and sent with Floyd–Steinberg
        /// dithering. The status message is held for at least 10 s before PrintCard.
        /// </summary>
        protected void PrintCardDataWinFont(VELSATO.Printer.PrinterMessageEventArgs e)
        {
            DoInfo(_vrf.ExpireDate, VELSATO.Printer.PrinterFunc.PrintCard);
            bool bfFoundOutputs = false;
            String WebMessage = "";
            DateTime dtWait = DateTime.Now;
            GetStatusMessage(ref bfFoundOutputs, ref WebMessage);

            if (bfFoundOutputs == false)
            {
                DoInfoTranslation("PrintCard");
                SetDisplayData(ref szPrintCard);
                dtWait = DateTime.Now.AddSeconds(10);
            }
            else
            {
                DoInfo(WebMessage);
                ShowUserMessageOnDisplay(WebMessage);
                dtWait = DateTime.Now.AddSeconds(10);
            }

            // Each field becomes an element whose value sits in a "value" attribute and not in the
            // element text. The layout lookup below depends on that.
            System.Xml.Linq.XDocument xCardData = new System.Xml.Linq.XDocument(new System.Xml.Linq.XElement("card_fine"));
            System.Xml.Linq.XElement xRoot = xCardData.Element("card_fine");
            xRoot.Add(new System.Xml.Linq.XElement("cardData", new System.Xml.Linq.XAttribute("value", _vrf.DatabaseKey)));
            xRoot.Add(new System.Xml.Linq.XElement("cardResult", new System.Xml.Linq.XAttribute("value", _vrf.ExpireDate)));
            xRoot.Add(new System.Xml.Linq.XElement("cfgUseShortExpireDate", new System.Xml.Linq.XAttribute("value", _vrf.UseShortExpireDate)));
            xRoot.Add(new System.Xml.Linq.XElement("shortExpireDate", new System.Xml.Linq.XAttribute("value", _vrf.ShortExpireDate)));
            xRoot.Add(new System.Xml.Linq.XElement("cfgUnlimitedCardDatabaseValidityText", new System.Xml.Linq.XAttribute("value", _vrf.UnlimitedCard.DatabaseValidityText)));
            xRoot.Add(new System.Xml.Linq.XElement("cfgUnlimitedCardConvertedCardText", new System.Xml.Linq.XAttribute("value", _vrf.UnlimitedCard.ConvertedCardText)));
            // Only the first available data source is copied: the macro data list, else the
            // web-service data, else the first ODBC record. An entry name that is not a valid XML
            // name makes XElement throw, and that exception reaches the catch in StateHandler.
            if (_vrf.MacroProc != null)
            {
                if (_vrf.MacroProc.DataList != null)
                {
                    foreach (VELSATO.BasicTypeEntry entry in _vrf.MacroProc.DataList)
                    {
                        xRoot.Add(new System.Xml.Linq.XElement(entry.Name, new System.Xml.Linq.XAttribute("value", entry.GetValueString())));
                        _log.LogToFile_Date(String.Format("Macro-Value added: {0} -- {1}", entry.Name, entry.GetValueString()));
                    }
                }
            }
            else if (_vrf.DatabaseWebService != null)
            {
                if (_vrf.DatabaseWebService.QueryData != null)
                {
                    foreach (var entry in _vrf.DatabaseWebService.QueryData)
                    {
                        xRoot.Add(new System.Xml.Linq.XElement(entry.Name, new System.Xml.Linq.XAttribute("value", entry.ToTextString())));
                        _log.LogToFile_Date(String.Format("WS-Value added: {0} -- {1}", entry.Name, entry.ToTextString()));
                    }
                }
            }
            else if (_vrf.OdbcConnection != null)
            {
                if (_vrf.OdbcConnection.Records != null && _vrf.OdbcConnection.Records.Records !=null && _vrf.OdbcConnection.Records.Records.Count > 0 && _vrf.OdbcConnection.Records.Records[0] != null && _vrf.OdbcConnection.Records.Records[0].RecordItems.Count>0)
                {
                    foreach (var entry in _vrf.OdbcConnection.Records.Records[0].RecordItems)
                    {
                        xRoot.Add(new System.Xml.Linq.XElement(entry.Name, new System.Xml.Linq.XAttribute("value", entry.Value)));
                        _log.LogToFile_Date(String.Format("ODBC-Value added: {0} -- {1}", entry.Name, entry.Value));
                    }
                }
            }

            string xResult = xCardData.ToString(System.Xml.Linq.SaveOptions.None);
            // Layout files are looked up in the directory of _GlobalConfigPath, for example
            // "defective.xsd", "valid.xsd" or "notvalid.xsd".
            string szPath = Path.GetDirectoryName(_GlobalConfigPath);
            VELSATO.Printer.CardCreator cardCreator = new VELSATO.Printer.CardCreator(1016, 638, 300);

            // With a selection field configured, the layout name comes from the first element with
            // that local name. Since the elements carry only attributes, the text lookup yields ""
            // and the value attribute gives the name, so a field "category" holding "staff" loads
            // "staff.xsd". A missing field falls back to notvalid.xsd.
            if (PrinterSettings.PrinterSetting.LayoutSelectionDatafieldName != string.Empty)
            {
                if (_vrf.ExpireDate != null && _vrf.ExpireDate == "CHIPDEFEKT")
                {
                    cardCreator.SetData(szPath + "\\defective.xsd", xResult);
                }
                else
                {
                    string szValue = "";
                    try
                    {
                        szValue = xCardData.Descendants().Where(p => p.Name.LocalName == PrinterSettings.PrinterSetting.LayoutSelectionDatafieldName).First().Value;
                        if (szValue == string.Empty)
                        {
                            szValue = xCardData.Descendants().Where(p => p.Name.LocalName == PrinterSettings.PrinterSetting.LayoutSelectionDatafieldName).First().Attributes("value").First().Value;
                        }
                        cardCreator.SetData(szPath + "\\" + szValue + ".xsd", xResult);
                    }
                    catch
                    {
                        cardCreator.SetData(szPath + "\\notvalid.xsd", xResult);
                    }
                }
            }
            else
            {
                // Without a selection field, "CHIPDEFEKT" chooses defective.xsd, any other
                // non-empty date chooses valid.xsd, and an empty or null date chooses
                // notvalid.xsd.
                if (_vrf.ExpireDate != null && _vrf.ExpireDate == "CHIPDEFEKT")
                {
                    cardCreator.SetData(szPath + "\\defective.xsd", xResult);
                }
                else if (_vrf.ExpireDate != null && _vrf.ExpireDate != string.Empty)
                {
                    cardCreator.SetData(szPath + "\\valid.xsd", xResult);
                }
                else
                {
                    cardCreator.SetData(szPath + "\\notvalid.xsd", xResult);
                }
            }

            cardCreator.PreView(1, false);
            cardCreator.PreViewImage.RotateFlip(RotateFlipType.Rotate270FlipNone);

            // Ausschneide Bereich simulieren
            int iX = 584;
            int iY = 1016;
            // The crop is centred. A 700-pixel-wide preview gives iOrigX = (700 − 584) / 2 = 58,
            // so the source rectangle is 584 wide starting at x 58. The source height is the full
            // preview height, so only the width is trimmed.
            int iOrigX = (cardCreator.PreViewImage.Width - iX) / 2;     // Korrekturwert errechnen
            int iOrigY = (cardCreator.PreViewImage.Height - iY) / 2;    // Korrekturwert errechnen

            Bitmap clippedImage = new Bitmap(iX, iY);
            clippedImage.SetResolution(cardCreator.PreViewImage.HorizontalResolution, cardCreator.PreViewImage.VerticalResolution);
            Graphics g = Graphics.FromImage(clippedImage);

            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            // The cropped image is drawn 17 pixels down in the 584 by 1016 target. The
            // high-quality settings smooth the scaling of the source rectangle into the target
            // rectangle.
            g.DrawImage(cardCreator.PreViewImage, new Rectangle(0, 17, iX, iY), iOrigX, iOrigY, cardCreator.PreViewImage.Width - (2 * iOrigX), cardCreator.PreViewImage.Height, GraphicsUnit.Pixel);

            g.Dispose();
            (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).InitPrintData();
            (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddBitmap(12, 80, clippedImage, 73, 1050, VELSATO.Imaging.Ditheringalgorithm.FloydSteinberg);

            // erstmal nur oben und unten war abgeschnitten
            EraseArea area = RetrieveDbPrintArea();
            // Uses the same print-area rule as PrintCardData: database coordinates if all four are
            // set, the configured rectangle otherwise.
            if (area.EraseXStart != -1 && area.EraseXEnd != -1 && area.EraseYStart != -1 && area.EraseYEnd != -1)
            {
                (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddPrintArea((uint)(area.EraseXStart), (uint)(area.EraseXEnd), (uint)(area.EraseYStart), (uint)(area.EraseYEnd));
            }
            else
            {
                (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddPrintArea(_PrinterSettings.EraseXStart, _PrinterSettings.EraseXEnd, _PrinterSettings.EraseYStart, _PrinterSettings.EraseYEnd);
            }
            _printerDispatcher.Printer.EdgeErase = _PrinterSettings.PrinterSetting.EdgeErase;

            while (DateTime.Now < dtWait)
                Thread.Sleep(250);
            // kurz warten wegen Synchro mit NRG-Quittung
            _printerDispatcher.PrintCard();

            area = null;
            cardCreator = null;
            System.GC.Collect();
            System.GC.Collect();
        }

        /// <summary>
        /// Looks for the first entry named "statusMessage" with a non-empty value, in the macro
        /// data list or else in the web-service data. If none is found, both ref arguments keep
        /// what the caller passed, and the callers pass false and "". ODBC data is not searched.
        /// </summary>
        private void GetStatusMessage(ref bool bfFoundOutputs, ref String WebMessage)
        {
            _log.LogToFile_Date("GetStatusMessage");
            if (_vrf.MacroProc != null)
            {
                if (_vrf.MacroProc.DataList != null)
                {
                    foreach (var entity in _vrf.MacroProc.DataList)
                    {
                        if (entity.Name == "statusMessage" && entity.Value != null && entity.GetValueString() != "")
                        {
                            bfFoundOutputs = true;
                            WebMessage = entity.GetValueString();
                            break;
                        }
                    }
                }
            }
            else if (_vrf.DatabaseWebService != null && _vrf.DatabaseWebService.QueryData != null)
            {
                foreach (var entity in _vrf.DatabaseWebService.QueryData)
                {
                    _log.LogToFile_Date("record found: " + entity.Name + " : " + entity.Value);
                    if (entity.Name == "statusMessage" && entity.Value != null && entity.Value != "")
                    {
                        bfFoundOutputs = true;
                        WebMessage = entity.Value;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// For each configured extra text, it looks up the value with the text's name and prints
        /// FixText plus that value when the print condition holds. Otherwise it prints FixText plus
        /// the else value, or nothing if that is empty. The chip value for the condition is only
        /// logged.
        /// </summary>
        private void PrintAdditionalTextFragments()
        {
            foreach (var textEntry in PrinterSettings.AdditionalText)
            {
                string szRetVal = "";
                szRetVal = QueryDataValueByName(textEntry.Name);
                string szPrintCondition_Name = VELSATO.StringUtils.GetNameFromNameValuePair(textEntry.PrintCondition, _PrintConditionDelimiter);
                string szPrintCondition_Value = VELSATO.StringUtils.GetValueFromNameValuePair(textEntry.PrintCondition, _PrintConditionDelimiter);
                string szPrintValues_Else = VELSATO.StringUtils.GetElseValueFromNameValuePair(textEntry.PrintCondition, _PrintConditionDelimiter);
                _log.LogToFile_Date("Condition: " + textEntry.PrintCondition);
                _log.LogToFile_Date("Value for Condition : " + _vrf.ChipDataList.ValueByName(szPrintCondition_Name));
                if (PrintOriginalDbText(textEntry.PrintCondition, szPrintCondition_Name, szPrintCondition_Value))
                {
                    _log.LogToFile_Date("Print DB Text!");
                    _log.LogToFile_Date("Print:" + textEntry.FixText + szRetVal);
                    (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddText(textEntry.FixText + szRetVal, textEntry.XPos, textEntry.YPos, textEntry.Landscape, textEntry.Rotate180Degrees, textEntry.FontSize, false);
                }
                else
                {
                    _log.LogToFile_Date("Print Alternative Text or nothing!");
                    _log.LogToFile_Date("Print:" + textEntry.FixText + szPrintValues_Else);

                    if (szPrintValues_Else != "")
                    {
                        _log.LogToFile_Date("Alternative Text set for PrintCondition not OK!");
                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddText(textEntry.FixText + szPrintValues_Else, textEntry.XPos, textEntry.YPos, textEntry.Landscape, textEntry.Rotate180Degrees, textEntry.FontSize, false);

                    }
                    else
                        _log.LogToFile_Date("PrintCondition not OK!");
                }
            }
        }

        /// <summary>
        /// For each configured image, it loads the bitmap from the validator data or from a file.
        /// The image is rotated and added only when it loads and its print condition holds. A
        /// failed load is logged and that image is skipped, and the loop goes on with the next one.
        /// </summary>
        private void PrintImageFragments()
        {
            Bitmap imgToPrint = null;
            foreach (var imgFragment in PrinterSettings.ImagesToPrint)
            {
                byte[] imagedata=null;
                imgToPrint = null;
                // Database images come from a byte-array entry in the macro data or an ImageData
                // item in the web-service data, matched by the fragment name. Without either
                // source the data stays null and the missing-image error is logged.
                if (imgFragment.SourceDB)
                {
                    if (_vrf.MacroProc != null)
                    {
                        if (_vrf.MacroProc.DataList != null)
                        {
                            foreach (var entity in _vrf.MacroProc.DataList)
                            {
                                if (entity.Name == imgFragment.Name && entity as VELSATO.ByteArrayEntry != null)
                                {
                                    imagedata = (byte[])entity.Value;
                                    break;
                                }
                            }
                        }
                    }
                    else if (_vrf.DatabaseWebService != null)
                    {
                        if (_vrf.DatabaseWebService.QueryData != null)
                        {
                            foreach (var entity in _vrf.DatabaseWebService.QueryData)
                            {
                                if (entity.Name == imgFragment.Name && entity.Type == VELSATO.RecordItemType.ImageData)
                                {
                                    imagedata = entity.ImageData;
                                    break;
                                }
                            }
                        }
                    }
                    else
                        imagedata = null;

                    if (imagedata != null)
                    {
                        try
                        {
                            System.IO.Stream ms = new System.IO.MemoryStream(imagedata);
                            Image imgX = Image.FromStream(ms);
                            imgToPrint = new Bitmap(imgX);
                        }
                        catch (Exception e)
                        {
                            imgToPrint = null;
                            LogToFile("ERROR: Image could not be converted!");
                            LogToFile("ERROR-DESC: " + e.Message);
                        }
                    }

                    else
                    {
                        imgToPrint = null;
                        LogToFile("ERROR: No image from WS received!");
                    }
                }
                else
                {

                    try
                    {
                        imgToPrint = new Bitmap(imgFragment.Filename);
                    }
                    catch (Exception e)
                    {
                        imgToPrint = null;
                        LogToFile("ERROR: Image could not be found!");
                        LogToFile("ERROR-DESC: " + e.Message);
                    }

                }
                // The print condition is evaluated only after an image has loaded, so a missing
                // image is never reported as a failed condition.
                if (imgToPrint != null)
                {
                    string szRetVal = "";
                    szRetVal = QueryDataValueByName(imgFragment.Name);
                    string szPrintCondition_Name = VELSATO.StringUtils.GetNameFromNameValuePair(imgFragment.PrintCondition, _PrintConditionDelimiter);
                    string szPrintCondition_Value = VELSATO.StringUtils.GetValueFromNameValuePair(imgFragment.PrintCondition, _PrintConditionDelimiter);
                    string szPrintValues_Else = VELSATO.StringUtils.GetElseValueFromNameValuePair(imgFragment.PrintCondition, _PrintConditionDelimiter);
                    _log.LogToFile_Date("Condition: " + imgFragment.PrintCondition);
                    _log.LogToFile_Date("Value for Condition : " + _vrf.ChipDataList.ValueByName(szPrintCondition_Name));
                    if (PrintOriginalDbText(imgFragment.PrintCondition, szPrintCondition_Name, szPrintCondition_Value))
                    {
                        LogToFile("PRINT BITMAP!");
                        imgToPrint.RotateFlip(imgFragment.Rotation);
                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).AddBitmap(imgFragment.XPos, imgFragment.YPos, imgToPrint, imgFragment.Width, imgFragment.Height, VELSATO.Imaging.Ditheringalgorithm.FloydSteinberg);
                    }
                    else
                    {
                        LogToFile("DO NOT PRINT BITMAP!");
                    }
                }
            }
        }

        /// <summary>
        /// Recognises the known message arrays by reference. For those it may show a configured
        /// replacement text, sets a progress value and, with audio enabled, plays the matching
        /// track after the previous clip has finished. If no replacement text was shown, the four
        /// lines go to the T2 display or to the plain printer display. The progress bar is updated
        /// at the end.
        /// </summary>
        protected override void SetDisplayData(ref String[] szLines)
        {
            int _iUserProgress = -1;
            bool _bfShowStandardText = false;
            // == on arrays compares references. Only the exact arrays chosen by SetInfoText match,
            // and any other array, such as the wrapped user message, skips every branch and gets
            // progress -1.
            if (szLines == szInvalidCard)
            {
                if (_DisplaySetting.TextInvalidCard != "")
                {
                    _bfShowStandardText = true;
                    ShowUserMessageOnDisplay(_DisplaySetting.TextInvalidCard);
                }
                _iUserProgress = 75;
                // The invalid-card clip blocks the next clip for 6 s. Each branch stops the
                // current playback and selects single play before it starts its title.
                if (_PrinterSettings.AudioEnabled)
                {
                    WaitForAudioReady();
                    // Dekodierungsfehler!
                    (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_Stop();
                    Thread.Sleep(100);

                    (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_SinglePlayMode();
                    Thread.Sleep(100);

                    (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_PlayTitle(1, (byte)Audio_TrackNumber.tnInvalidCard);
                    _AudioEndTime = DateTime.Now.AddSeconds(6);
                }
            }
            else if (szLines == szNoLicense)
            {
            }
            else if (szLines == szPrintCard)
                {
                    // The replacement print text is held for 1 s before the method goes on. This
                    // branch sets no audio end time, so the next clip can start at once.
                    if (_DisplaySetting.TextPrintCard != "")
                    {
                        _bfShowStandardText = true;
                        ShowUserMessageOnDisplay(_DisplaySetting.TextPrintCard);
                        Thread.Sleep(1000);
                    }
                    _iUserProgress = 50;
                    if (_PrinterSettings.AudioEnabled)
                    {
                        WaitForAudioReady();
                        //Karte in Bearbeitung...
                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_Stop();
                        Thread.Sleep(100);

                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_SinglePlayMode();
                        Thread.Sleep(100);

                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_PlayTitle(1, (byte)Audio_TrackNumber.tnPrintCard);
                    }
                }
                else if (szLines == szReadCard)
                {
                    if (_DisplaySetting.TextReadCard != "")
                    {
                        _bfShowStandardText = true;
                        ShowUserMessageOnDisplay(_DisplaySetting.TextReadCard);
                    }
                    _iUserProgress = 25;
                    if (_PrinterSettings.AudioEnabled)
                    {
                        WaitForAudioReady();
                        //Karte wird neu codiert...
                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_Stop();
                        Thread.Sleep(100);

                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_SinglePlayMode();
                        Thread.Sleep(100);

                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_PlayTitle(1, (byte)Audio_TrackNumber.tnReadCard);
                        _AudioEndTime = DateTime.Now.AddSeconds(5);
                    }
                }
                else if (szLines == szWaitForCard)
                {
                    // The wait-for-card track ends in continuous play mode, so it repeats until
                    // the next SetDisplayData branch stops it. No end time is set, so the next
                    // message never waits for it.
                    if (_DisplaySetting.TextWaitForCard != "")
                    {
                        _bfShowStandardText = true;
                        ShowUserMessageOnDisplay(_DisplaySetting.TextWaitForCard);
                    }
                    _iUserProgress = -1;
                    if (_PrinterSettings.AudioEnabled)
                    {
                        WaitForAudioReady();
                        //Karteneinschub...
                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_Stop();
                        Thread.Sleep(200);

                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_SinglePlayMode();
                        Thread.Sleep(200);

                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_PlayTitle(1, (byte)Audio_TrackNumber.tnWaitForCard);
                        Thread.Sleep(200);

                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_ContinousPlayMode();
                    }
                }
                else if (szLines == szTakeCard)
                {
                    if (_DisplaySetting.TextTakeCard != null && _DisplaySetting.TextTakeCard != "")
                    {
                        _bfShowStandardText = true;
                        ShowUserMessageOnDisplay(_DisplaySetting.TextTakeCard);
                    }
                    _iUserProgress = 100;
                    if (_PrinterSettings.AudioEnabled)
                    {
                        WaitForAudioReady();
                        //Bitte Karte entnehmen!
                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_Stop();
                        Thread.Sleep(100);

                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_SinglePlayMode();
                        Thread.Sleep(100);

                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_PlayTitle(1, (byte)Audio_TrackNumber.tnTakeCard);
                        _AudioEndTime = DateTime.Now.AddSeconds(6);
                    }
                }
                else if (szLines == szNonCompatibleCard)
                {
                    if (_DisplaySetting.TextNonPrintedCard != null && _DisplaySetting.TextNonPrintedCard != "")
                    {
                        _bfShowStandardText = true;
                        ShowUserMessageOnDisplay(_DisplaySetting.TextNonPrintedCard);
                    }
                    _iUserProgress = 75;
                    if (_PrinterSettings.AudioEnabled)
                    {
                        WaitForAudioReady();
                        //Karte nicht lesbar, bitte schwarzen Chip nach unten einsetzen!
                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_Stop();
                        Thread.Sleep(100);

                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_SinglePlayMode();
                        Thread.Sleep(100);

                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_PlayTitle(1, (byte)Audio_TrackNumber.tnNonCompatibleCard);
                        _AudioEndTime = DateTime.Now.AddSeconds(15);
                    }
                }
                else if (szLines == szChipDefective)
                {
                    if (_DisplaySetting.TextChipDefekt != null && _DisplaySetting.TextChipDefekt != "")
                    {
                        _bfShowStandardText = true;
                        ShowUserMessageOnDisplay(_DisplaySetting.TextChipDefekt);
                    }
                    _iUserProgress = 75;
                    if (_PrinterSettings.AudioEnabled)
                    {
                        WaitForAudioReady();
                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_Stop();
                        Thread.Sleep(100);

                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_SinglePlayMode();
                        Thread.Sleep(100);

                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).Audio_PlayTitle(1, (byte)Audio_TrackNumber.tnErrorChipreader);
                        _AudioEndTime = DateTime.Now.AddSeconds(16);

                    }
                }

            // Nothing is drawn here if a replacement text was already shown or if
            // UsePrinterDisplay is off.
            if (!_bfShowStandardText)
            {
                if (_UsePrinterDisplay)
                {
                    if (_UsePrinterDisplayType == VELSATO.Printer.PrinterDisplayTypes.T2Display)
                    {
                        VELSATO.Printer.WinstarTftComm wtComm = new VELSATO.Printer.WinstarTftComm(_printerDispatcher.Printer);
                        wtComm.ClearScreen(VELSATO.Printer.WinstarTftComm.Layers.Layer1, _PrinterDisplay_Left, _PrinterDisplay_Top, _PrinterDisplay_Left + _PrinterDisplay_Width, _PrinterDisplay_Top + _PrinterDisplay_Height);
                        for (int i = 0; i < 4; i++)
                        {
                            wtComm.ShowText(szLines[i].Trim(), _PrinterDisplay_ForeColor, Color.White, _PrinterDisplay_Left, _PrinterDisplay_Top + (i*_T2DisplayConfig.UserDisplayText.LineDistance));
                        }
                        wtComm = null;
                    }
                    else
                    {
                        // The plain display receives the four lines joined into one string. Line
                        // breaks therefore depend on each line filling the display width.
                        String outLine = "";
                        for (int i = 0; i < 4; i++)
                            outLine += szLines[i];
                        (_printerDispatcher.Printer as VELSATO.Printer.EasyPrinterComm).SetDisplayContent(false, outLine);
                    }
                }
            }
            // This runs even when nothing was drawn, so every message also updates the progress
            // bar.
            ShowTFT_UserProgressOnDisplay(_iUserProgress);
        }
        
        /// <summary>
        /// Skipped unless a T2 display is used and the progress frame is not all zeros. A value of
        /// 0 or less clears the frame, and a value of 0 or more draws the border and a fill of
        /// Width × Percent / 100. So 0 shows an empty frame and -1 only clears. The method then
        /// waits 500 ms.
        /// </summary>
        private void ShowTFT_UserProgressOnDisplay (int Percent)
        {
            if (_UsePrinterDisplay)
            {
                if (_UsePrinterDisplayType == VELSATO.Printer.PrinterDisplayTypes.T2Display)
                {
                    if (_T2DisplayConfig.UserProgressBar.ProgressBarFrame.X == 0 && _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Y == 0
                        && _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Width == 0 && _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Height == 0)
                        return;
                    VELSATO.Printer.WinstarTftComm wtComm = new VELSATO.Printer.WinstarTftComm(_printerDispatcher.Printer);
                    if (Percent == 0 || Percent < 0)
                    {
                        wtComm.ClearScreen(VELSATO.Printer.WinstarTftComm.Layers.Layer1, _T2DisplayConfig.UserProgressBar.ProgressBarFrame.X, _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Y, _T2DisplayConfig.UserProgressBar.ProgressBarFrame.X + _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Width,
                            _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Y + _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Height);
                    }
                    if (Percent >= 0)
                    {
                        wtComm.ShowRectangle(VELSATO.StringUtils.ConvertStringToColor(_T2DisplayConfig.UserProgressBar.ProgressBarBorder), VELSATO.StringUtils.ConvertStringToColor(_T2DisplayConfig.UserProgressBar.ProgressBarBorder),
                            _T2DisplayConfig.UserProgressBar.ProgressBarFrame.X, _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Y,
                            _T2DisplayConfig.UserProgressBar.ProgressBarFrame.X + _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Width,
                            _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Y + _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Height,
                            (byte)(_T2DisplayConfig.UserProgressBar.ProgressBarBorderPixels));

                        // With frame X 10, Width 200, border 2 and 50 %, the fill runs from x 12
                        // to 10 + 100 − 2 = 108. The height is inset by the border in the same
                        // way.
                        wtComm.ShowRectangle(VELSATO.StringUtils.ConvertStringToColor(_T2DisplayConfig.UserProgressBar.ProgressBarFill), VELSATO.StringUtils.ConvertStringToColor(_T2DisplayConfig.UserProgressBar.ProgressBarFill),
                            _T2DisplayConfig.UserProgressBar.ProgressBarFrame.X + _T2DisplayConfig.UserProgressBar.ProgressBarBorderPixels, _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Y + _T2DisplayConfig.UserProgressBar.ProgressBarBorderPixels,
                            _T2DisplayConfig.UserProgressBar.ProgressBarFrame.X + ((_T2DisplayConfig.UserProgressBar.ProgressBarFrame.Width * Percent) / 100) - _T2DisplayConfig.UserProgressBar.ProgressBarBorderPixels,
                            _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Y + _T2DisplayConfig.UserProgressBar.ProgressBarFrame.Height - _T2DisplayConfig.UserProgressBar.ProgressBarBorderPixels,
                            (byte)(_T2DisplayConfig.UserProgressBar.ProgressBarFrame.Height));
                    }

                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// Holds the next flash image number for the wait animation. The value 2 marks that the
        /// screen must be cleared before the cycle restarts at 3.
        /// </summary>
        int _iAnimation = 3;
        /// <summary>
        /// Returns true only on a T2 display with all three animation file names set. In that case
        /// one frame is shown per call. If a name is missing, the screen layers are cleared and
        /// false is returned, so the caller shows the text message instead.
        /// </summary>
        private bool ShowTFT_Animation()
        {
            bool _UserAnimationShown = false;
            if (_UsePrinterDisplay)
            {
                if (_UsePrinterDisplayType == VELSATO.Printer.PrinterDisplayTypes.T2Display)
                {
                    if (_T2DisplayConfig.UserDisplayAnimation.File01 != "" && _T2DisplayConfig.UserDisplayAnimation.File02 != "" && _T2DisplayConfig.UserDisplayAnimation.File03 != "")
                    {
                        _UserAnimationShown = true;
                        VELSATO.Printer.WinstarTftComm wtComm = new VELSATO.Printer.WinstarTftComm(_printerDispatcher.Printer);
                        if (_iAnimation == 2)
                        {
                            wtComm.ClearScreen(VELSATO.Printer.WinstarTftComm.Layers.Layer1 | VELSATO.Printer.WinstarTftComm.Layers.Layer7, 0, 0, 480, 272);
                            _iAnimation = 3;
                        }
                        // Each call shows the current image and moves on one step. 3, 4 and 5
                        // repeat in turn, because 6 wraps back to 3. After ShowTFT_Online has set
                        // 2, the next call clears the screen first.
                        wtComm.ShowFlashImage(_iAnimation++);
                        Thread.Sleep(20);
                        if (_iAnimation < 3 || _iAnimation > 5)
                            _iAnimation = 3;
                    }
                    else
                    {
                        _UserAnimationShown = false;
                        VELSATO.Printer.WinstarTftComm wtComm = new VELSATO.Printer.WinstarTftComm(_printerDispatcher.Printer);
                        wtComm.ClearScreen(VELSATO.Printer.WinstarTftComm.Layers.Layer1 | VELSATO.Printer.WinstarTftComm.Layers.Layer7, 0, 0, 480, 272);
                        Thread.Sleep(20);
                    }
                }
            }
            return _UserAnimationShown;
        }

        /// <summary>
        /// Clears the animation layers when a card arrives and sets the counter to 2. The next
        /// animation call then starts from a cleared screen.
        /// </summary>
        private void ShowTFT_Online()
        {
            if (_UsePrinterDisplay)
            {
                if (_UsePrinterDisplayType == VELSATO.Printer.PrinterDisplayTypes.T2Display)
                {
                    if (_T2DisplayConfig.UserDisplayAnimation.File01 != "" && _T2DisplayConfig.UserDisplayAnimation.File02 != "" && _T2DisplayConfig.UserDisplayAnimation.File03 != "")
                    {
                        VELSATO.Printer.WinstarTftComm wtComm = new VELSATO.Printer.WinstarTftComm(_printerDispatcher.Printer);
                        wtComm.ClearScreen(VELSATO.Printer.WinstarTftComm.Layers.Layer1 | VELSATO.Printer.WinstarTftComm.Layers.Layer7, 0, 0, 480, 272);
                        _iAnimation = 2;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the stall screen on a T2 display. It uses the configured screen for this error
        /// source when there is one, and that screen's text when no message is given. Otherwise it
        /// shows flash image 1. Any exception, including a message with fewer than four
        /// '|'-separated parts, ends the drawing without passing the error on.
        /// </summary>
        private void ShowTFT_StallMessage(string ErrorSource, string Message)
        {
           VELSATO.Printer.StallScreen stallScreen = null; 
            try
            {
                if (_UsePrinterDisplay)
                {
                    if (_UsePrinterDisplayType == VELSATO.Printer.PrinterDisplayTypes.T2Display)
                    {
                        VELSATO.Printer.WinstarTftComm wtComm = new VELSATO.Printer.WinstarTftComm(_printerDispatcher.Printer);

                        wtComm.ClearScreen(VELSATO.Printer.WinstarTftComm.Layers.Layer1, 0, 0, 480, 272);

                        try
                        {
                            // First throws when no screen matches ErrorSource. The empty catch
                            // leaves stallScreen null, so the default colours and position are
                            // used.
                            stallScreen = _T2DisplayConfig.UserDisplayText.UserStallScreen.Where(x => x.StallReason == ErrorSource).First();
                        }
                        catch { }

                        if(Message == string.Empty && stallScreen != null)
                            Message = stallScreen.Text;

                        if (Message != string.Empty && _T2DisplayConfig.UserStallScreen!="")
                        {
                            wtComm.ClearScreen(VELSATO.Printer.WinstarTftComm.Layers.Layer1, 0, 0, 480, 272);
                            wtComm.ShowFlashImage(2);
                            String[] lines = Message.Split(new char[] { '|' });
                            for (int i = 0; i < 4; i++)
                            {
                                if (stallScreen != null)
                                    wtComm.ShowText(lines[i].Trim(), VELSATO.StringUtils.ConvertStringToColor(stallScreen.Color), VELSATO.StringUtils.ConvertStringToColor(stallScreen.BgColor), stallScreen.PositionFrame.X, stallScreen.PositionFrame.Y + (i * _T2DisplayConfig.UserDisplayText.LineDistance));
                                else
                                    wtComm.ShowText(lines[i].Trim(), PrinterDisplay_ForeColor, Color.White, PrinterDisplay_Left, PrinterDisplay_Top + (i * _T2DisplayConfig.UserDisplayText.LineDistance));
                            }
                        }
                        else
                        {
                            wtComm.ShowFlashImage(1);
                        }
                       
                        wtComm = null;
                    }
                }
            }
            catch { }
        }
        #region AudioHandler

        /// <summary>
        /// Polls every 250 ms until _AudioEndTime has passed. A new clip therefore starts only
        /// after the time set for the previous one, for example up to 16 s after a chip-defect
        /// clip.
        /// </summary>
        private void WaitForAudioReady()
        {
            while (_AudioEndTime > DateTime.Now) Thread.Sleep(250);
        }

        #endregion


        #region Specific definitions
        /// <summary>
        /// Chooses the English set only when the Language resource is exactly "English". If
        /// GetString throws, the arrays keep their earlier values, which are null on the first
        /// start.
        /// </summary>
        private void SetInfoText()
        {
            try
            {
                if (_ResMan.GetString("Language") == "English")
                {
                    szError = szError_en;
                    szWaitForCard = szWaitForCard_en;
                    szReadCard = szReadCard_en;
                    szInvalidCard = szInvalidCard_en;
                    szPrintCard = szPrintCard_en;
                    szTakeCard = szTakeCard_en;
                    szNonCompatibleCard = szNonCompatibleCard_en;
                    szChipDefective = szChipDefective_en;
                    szNoLicense = szNoLicense_en;
                }
                else
                {
                    szError = szError_de;
                    szWaitForCard = szWaitForCard_de;
                    szReadCard = szReadCard_de;
                    szInvalidCard = szInvalidCard_de;
                    szPrintCard = szPrintCard_de;
                    szTakeCard = szTakeCard_de;
                    szNonCompatibleCard = szNonCompatibleCard_de;
                    szChipDefective = szChipDefective_de;
                    szNoLicense = szNoLicense_de;
                }
            }
            catch { }
        }

        #endregion

        /// <summary>
        /// Clears only the feeder error. Once no other error is set, the next PauseState poll
        /// resumes operation.
        /// </summary>
        public void Unpause()
        {
            _FeederError = DateTime.MinValue;
        }
        /// <summary>
        /// Ejects any card and pauses the machine. The first stall of a pause records its source:
        /// it shows a message and stamps the matching error time for DATABASE, PRINTER, CHIPREADER,
        /// FEEDER or NOLICENSE. Later stalls while paused only update the stall screen. An unknown
        /// or empty source stamps nothing, so the next pause poll resumes at once. The eject result
        /// is ignored, and the state is polled again only when CallPrinterState is true.
        /// </summary>
        public override void StallHandler(string ErrorSource, string ErrorMessage, bool CallPrinterState = true)
        {
            int retcode = 0;
            retcode = _printerDispatcher.ExitCard();
            if (!_bfPaused && ErrorSource != "")
            {
                if (ErrorSource == "DATABASE")
                {
                    DoFatalErrorMessage(ErrorSource);
                    _DatabaseError = DateTime.Now;
                }
                else if (ErrorSource == "PRINTER")
                {
                    DoFatalErrorMessage(ErrorSource);
                    _PrinterError = DateTime.Now;
                }
                else if (ErrorSource == "CHIPREADER")
                {
                    DoFatalErrorMessage(ErrorSource);
                    _ChipError = DateTime.Now;
                }
                else if (ErrorSource == "FEEDER")
                {
                    DoErrorMessage("Es konnte keine Karte vom Schacht eingezogen werden!" + Environment.NewLine
                            + "Den Schacht füllen und mit \"Neustart\" bestätigen um fortzufahren!" + Environment.NewLine
                            + "\"Beenden\" um die Applikation zu schließen!");
                    _FeederError = DateTime.Now;
                }
                else if (ErrorSource == "NOLICENSE")
                {
                    DoFatalErrorMessage("Keine Lizenz vorhanden!");
                    _LicenseError = DateTime.Now;
                }
                
            }
            // The stall screen is drawn for every call, paused or not, so the latest error source
            // and message replace the earlier screen.
            ShowTFT_StallMessage(ErrorSource, ErrorMessage);
            retcode = 0;
            _bfPaused = true;
            _AutoState = EasyPrinter_AutomatikStatus.PauseState;
            if (CallPrinterState && retcode == 0) retcode = _printerDispatcher.PrinterState(ref _State);
        }

        /// <summary>
        /// Always reports a valid license in this handler.
        /// </summary>
        public override bool CheckLicense()
        {
            return true;
        }

        /// <summary>
        /// Holds "EP000000" until FeedWaitState parses the firmware answer. After that it holds the
        /// six characters that follow "EP" in the reply.
        /// </summary>
        public string FirmwareVersion
        {
            get { return _FirmwareVersion; }
        }
        private string _FirmwareVersion="EP000000";
    }
}
