/*
 * Provides the shared base for card validation state handlers. It holds the validation operator,
 * logger, display texts and network settings, and gives derived printer handlers one-shot
 * timeouts, UDP status messages, translated display output and lookups into the current database
 * result. StartCommand opens the UDP status channel when SendUdpStatus is set and hooks
 * DoInfoTranslation into the operator before the base printer cycle starts; StopCommand closes the
 * channels again. StartTimeout, ResetTimeout and TimeoutCallbackFunc share a lock and a token, so
 * only the latest timer can raise a timeout, and that timeout reaches ErrorHandler.
 * QueryDataValueByName and RetrieveDbPrintArea read from the operator's data sources in a fixed
 * order: macro data, then web service query data, then the ODBC result.
 */
using System;
using System.Text;
using System.Threading;

using VELSATO;
using VELSATO.Files;
using VELSATO.Interface;
using VELSATO.Network;
using VELSATO.Printer;
using VELSATO.Resources.Validation;

namespace Validation
{
    /// <summary>
    /// Holds the state and helpers that derived printer handlers share. The printer cycle itself
    /// comes from BasicPrinterState and from the per-printer overrides of StartCommand,
    /// StateHandler and ErrorHandler.
    /// </summary>
    public class Basic_Validity_StateHandler : BasicPrinterState
    {
        /// <summary>
        /// Display lines for the no-license screen. The two language arrays below each hold four
        /// space-padded lines, and the last line is blank.
        /// </summary>
        protected string[] szNoLicense;
        protected string[] szNoLicense_de = new string[] { " Keine Lizenz!    ", " Verbindung wird    ", " wieder hergestellt!", "                    " };
        protected string[] szNoLicense_en = new string[] { " No License!    ", " Trying to          ", " reconnect!",           "                    " };

        /// <summary>
        /// Set to DateTime.MinValue in the constructor.
        /// </summary>
        protected DateTime _LastLicense;
        /// <summary>
        /// When true, the CXone handler feeds cards from the front slot; otherwise it feeds them
        /// from the hopper.
        /// </summary>
        protected bool _InsertFromFrontSlot = true;
        public bool InsertFromFrontSlot
        {
            get { return _InsertFromFrontSlot; }
            set { _InsertFromFrontSlot = value; }
        }


        /// <summary>
        /// Steps of the validation cycle, stored as an int in _AutoState. The values count from 0,
        /// so Reset is 0, StartInsertCard 4, WaitForCardInserted 5, ReadDirectionDetection 6,
        /// ProcessCard 9, WaitForCardEjected 10 and CardEjected 11. The range check in ErrorHandler
        /// and the CXone state machine both depend on these numbers.
        /// </summary>
        protected enum Validierungsablauf
        {
            Reset,
            GetFirmware,
            GetPrinterState,
            ResetCardDirectionDetection,
            StartInsertCard,
            WaitForCardInserted,
            ReadDirectionDetection,
            CardToReaderPos,
            CardReadAndTransportToPrintPos,
            ProcessCard,
            WaitForCardEjected,
            CardEjected,
            WaitForRestartMessage
        }


        protected BaseCardValidation _vrf = null;
        public BaseCardValidation ValidationOperator
        {
            get { return _vrf; }
            set
            {
                // Each assignment subscribes _vrf_InfoEvent to the new operator, so the operator's
                // info messages reach the display through base.DoInfo. StartCommand needs this
                // operator to be set, because it assigns the translation callback on it.
                _vrf = value;
                _vrf.InfoEvent += new VELSATO.Printer.InformationEventHndler(_vrf_InfoEvent);
            }
        }


        protected VELSATO.Logger _log = null;
        public VELSATO.Logger Log
        {
            get { return _log; }
            set { _log = value; }
        }


        /// <summary>
        /// One-shot timer for the communication timeout. This timer and _timeoutToken are only read
        /// or changed while _timeoutLock is held.
        /// </summary>
        private System.Threading.Timer timerTimeout = null;
        private readonly object _timeoutLock = new object();
        /// <summary>
        /// Identifies the timer that is currently armed. A callback whose state object differs from
        /// this token belongs to a reset or replaced timer and is ignored.
        /// </summary>
        private object _timeoutToken = null;

        protected VELSATO_GlobalConfig.Network _NetworkSettings;
        public VELSATO_GlobalConfig.Network NetworkSettings
        {
            get { return _NetworkSettings; }
            set { _NetworkSettings = value; }
        }

        /// <summary>
        /// Send channel for UDP status messages. It is only opened in StartCommand when
        /// SendUdpStatus is set, and every UdpMessage method skips sending unless it is open.
        /// </summary>
        protected NetworkInterface _UdpChannel;
        /// <summary>
        /// Closed in StopCommand and in the finalizer together with _UdpChannel.
        /// </summary>
        protected NetworkInterface _UdpLicenseChannel;
        protected VELSATO_GlobalConfig.DisplaySettings _DisplaySetting;
        public VELSATO_GlobalConfig.DisplaySettings DisplaySetting
        {
            get { return _DisplaySetting; }
            set { _DisplaySetting = value; }
        }
        protected System.Resources.ResourceManager _ResMan;
        public System.Resources.ResourceManager ResMan
        {
            get { return _ResMan; }
            set { _ResMan = value; }
        }
        /// <summary>
        /// Passed unchanged as the detail level to every XmlMessage built for UDP.
        /// </summary>
        protected int _UdpMessageDetail;
        public int UdpMessageDetail
        {
            get { return _UdpMessageDetail; }
            set { _UdpMessageDetail = value; }
        }
        /// <summary>
        /// Identifier included in every UDP status message.
        /// </summary>
        private string _ID = "";
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        protected string _GlobalConfigPath;
        public string GlobalConfigPath
        {
            get { return _GlobalConfigPath; }
            set { _GlobalConfigPath = value; }
        }

        protected DataRingBuffer _RecvUdpData;

        protected string[] _PrintConditionDelimiter = { "=", "%%ELSE%%" };

        public Basic_Validity_StateHandler()
        {
            _LastLicense = DateTime.MinValue;
            _InsertFromFrontSlot = true;
            // Only printer answers are passed to the state handlers; derived handlers set the same
            // filter again.
            MessageFilter = PrinterMessageEventArgs.PrinterMessageType._Answer;
            _vrf = null;
            timerTimeout = null;
            _RecvUdpData = new DataRingBuffer(4096);
            _NetworkSettings = new VELSATO_GlobalConfig.Network();
            _DisplaySetting = new VELSATO_GlobalConfig.DisplaySettings();
        }

        ~Basic_Validity_StateHandler()
        {
            _NetworkSettings = null;
            _DisplaySetting = null;
            CloseUdpChannel(_UdpChannel);
            CloseUdpChannel(_UdpLicenseChannel);
        }

        /// <summary>
        /// Basic start command of the devicestate handler
        /// </summary>
        protected override void StartCommand()
        {
            // Without SendUdpStatus the channel stays null, and then all UdpMessage methods send
            // nothing.
            if (_NetworkSettings.SendUdpStatus)
                OpenUdpChannel(ref _UdpChannel);

            LogToFile("PrinterState - Start");
            // From here on, the operator routes its display messages through DoInfoTranslation, so
            // keys such as "ReadCard" are replaced and translated. _vrf must not be null at this
            // point.
            _vrf.DoInfoTranslationCallback = new BaseCardValidation.DoInfoCallback(DoInfoTranslation);
            base.StartCommand();
        }

        /// <summary>
        /// opens a udp channel for sending and/or receiving
        /// </summary>
        /// <param name="ch">the channel handle</param>
        /// <param name="Receive">flag for send or receive channel</param>
        private void OpenUdpChannel(ref NetworkInterface ch, bool Receive = false)
        {
            // A null handle gets a new NetworkInterface bound to this handler. An existing one is
            // closed first if it is open, so a second call restarts the same instance.
            if (ch == null)
            {
                ch = new NetworkInterface(this);
            }
            if (ch.IsOpen)
                ch.ClosePort();
            // Only a send channel takes the server address and port from the network settings; a
            // receive channel opens with whatever port settings it already has.
            if (!Receive)
            {
                ch.Port = _NetworkSettings.UdpServerAddress;
                ch.UdpPort = _NetworkSettings.UdpServerPort;
            }
            ch.OpenPort();
        }

        /// <summary>
        /// closes an udp channel if it is open
        /// </summary>
        /// <param name="ch">the channel to be closed</param>
        private void CloseUdpChannel(NetworkInterface ch)
        {
            // A null handle or a channel that is already closed is left as it is.
            if (ch != null)
            {
                if (ch.IsOpen)
                {
                    ch.ClosePort();
                }
                ch = null;
            }
        }

        private void _UdpChannel_DataReceived(object sender, DataReceivedEventArgs e)
        {
        }

        /// <summary>
        /// Base function for checking the valid license
        /// Acts a a placeholder when derived classes do not implement an own license method 
        /// </summary>
        /// <returns>valid license flag</returns>
        public virtual bool CheckLicense()
        {
            // In this base class the license is always reported as valid.
            return true;
        }

        /// <summary>
        /// Base function for handling a stall of the slot machine which is unknown to the control
        /// </summary>
        /// <param name="ErrorSource">string describing the function throwing the error</param>
        /// <param name="ErrorMessage">error message which can be passed to the lower level classes</param>
        /// <param name="CallPrinterState">empty parameter to be added right after the enumeration type statement</param>
        public virtual void StallHandler(string ErrorSource, string ErrorMessage, bool CallPrinterState = false)
        {
        }

        /// <summary>
        /// Virtual stopping command to be overiden by deriving state handlers.
        /// Closes open communication interfaces
        /// </summary>
        protected override void StopCommand()
        {
            LogToFile("Basic_Validity_StateHandler :: StopCommand - Start");

            base.StopCommand();

            LogToFile("Basic_Validity_StateHandler :: base.StopCommand - Done");

            // The base stop runs first, and then the thread blocks for 2 s before the UDP channels
            // are closed, so StopCommand takes at least 2 s.
            Thread.Sleep(2000);

            LogToFile("Basic_Validity_StateHandler :: Sleep(2000) - Done");

            CloseUdpChannel(_UdpChannel);
            CloseUdpChannel(_UdpLicenseChannel);

            LogToFile("Basic_Validity_StateHandler :: StopCommand - Ende");
        }

        /// <summary>
        /// Virtual base state handler for printers which have no error handler implemented in the deriving classes
        /// </summary>
        /// <param name="sender">hardware printer driver</param>
        /// <param name="e">information about the last state driver response</param>
        protected override void ErrorHandler(object sender, VELSATO.Printer.PrinterMessageEventArgs e)
        {
            LogToFile("Error: " + e.ErrorNumber.ToString());

            // When the operator is a CardValidationBrinetor the error is only logged and no UDP
            // error is sent.
            if (_vrf is CardValidationBrinetor)
                return;

            // States 6 to 10 are ReadDirectionDetection through WaitForCardEjected. For example,
            // _AutoState 9 (ProcessCard) sends UnknownPrinterState, while 5 (WaitForCardInserted)
            // or 0 sends nothing.
            if (_AutoState > 5 && _AutoState < 11)
            {
                UdpMessageError(PrinterErrors.UnknownPrinterState);
            }
        }

        /// <summary>
        /// Virtual base state handler for printers which have no state handler implemented in the deriving classes
        /// </summary>
        /// <param name="sender">hardware printer driver</param>
        /// <param name="e">information about the last state driver response</param>
        protected override void StateHandler(object sender, VELSATO.Printer.PrinterMessageEventArgs e)
        {
            // Runs the base handling first and then shows the ErrorNoStatehandler text, translated
            // if the resource manager knows that key.
            base.StateHandler(sender, e);
            DoInfoTranslation("ErrorNoStatehandler", PrinterFunc.Info, -1);
        }

        /// <summary>
        /// Handlers that print override this; the default only shows the ErrorNoCardData text.
        /// </summary>
        virtual protected void PrintCardData(PrinterMessageEventArgs e)
        {
            DoInfoTranslation("ErrorNoCardData", PrinterFunc.Info, -1);
        }

        private void _vrf_InfoEvent(object sender, VELSATO.Printer.InfomationEventArg e)
        {
            // Operator messages raised through InfoEvent go straight to base.DoInfo, without key
            // replacement or translation, and keep the current window state (-1).
            base.DoInfo(e.Msg, e.Prnfnc, -1);
        }

        protected void LogToFile(String msg)
        {
            // Logging is silently skipped while no Logger is assigned.
            if (_log != null)
                _log.LogToFile_Date(msg);
        }

        /// <summary>
        /// starts the communcation time out counter
        /// </summary>
        /// <param name="Timeout">timeout in ms</param>
        protected void StartTimeout(int Timeout)
        {
            // Creates a fresh token and a timer that fires once after Timeout ms; a period of -1
            // disables repeating. An earlier timer that is still pending cannot raise a timeout,
            // because its token no longer matches _timeoutToken. The CXone handler calls
            // ResetTimeout before every StartTimeout.
            lock (_timeoutLock)
            {
                object token = new object();
                _timeoutToken = token;
                timerTimeout = new System.Threading.Timer(new TimerCallback(TimeoutCallbackFunc), token, Timeout, -1);
            }
        }

        /// <summary>
        /// removes th timeout counter
        /// </summary>
        protected void ResetTimeout()
        {
            lock (_timeoutLock)
            {
                // Clearing the token makes any callback that is already queued on the thread pool
                // return without effect, even if it was queued before Dispose.
                _timeoutToken = null;
                if (timerTimeout != null)
                {
                    timerTimeout.Dispose();
                    timerTimeout = null;
                }
            }
        }

        /// <summary>
        /// communication timeout callback function:
        /// timeout is reached when card is to be processed and printed
        /// or printing or ejecting takes too long
        /// </summary>
        /// <param name="state">not used timer state</param>
        private void TimeoutCallbackFunc(object state)
        {
            lock (_timeoutLock)
            {
                // Only the token of the most recent StartTimeout passes this check, so callbacks
                // from reset or replaced timers end here.
                if (timerTimeout == null || state == null || state != _timeoutToken)
                    return;
                timerTimeout.Dispose();
                timerTimeout = null;
                _timeoutToken = null;
            }
            // ErrorHandler is called after the lock is released, on the timer's thread-pool thread
            // rather than on the printer thread. Because the method is virtual, a derived
            // handler's override runs here.
            ErrorHandler(this, new PrinterMessageEventArgs(PrinterMessageEventArgs.PrinterMessageType.Information, "Timeout bei der Kartenverarbeitung", new byte[] { }));
        }

        protected void UdpMessageLicense(Record args)
        {
        }

        protected void UdpMessageSystemInfo(Record args)
        {
            if (_NetworkSettings.SendUdpStatus && _UdpChannel != null && _UdpChannel.IsOpen)
            {
                try
                {
                    // The record is attached to a SYSTEMINFO message with event _Info and no
                    // error.
                    XmlMessage xm = new XmlMessage("SYSTEMINFO", PrinterEvents._Info, PrinterErrors.None, _ID, args, _UdpMessageDetail);
                    _UdpChannel.SendString(xm.XmlSerializeToString());
                    xm = null;
                }
                catch (Exception ex)
                {
                    // If sending fails, the channel is closed, the thread waits 200 ms, and the
                    // channel is reopened as a send channel with the configured address and port.
                    // The failed message is not sent again.
                    LogToFile("Exception - _UdpChannel.SendString: " + ex.Message);
                    CloseUdpChannel(_UdpChannel);
                    Thread.Sleep(200);
                    OpenUdpChannel(ref _UdpChannel);
                }
            }
        }

        /// <summary>
        /// udp status message: waitForCard ( drucker ist bereit f. jobempfang)
        /// </summary>
        protected void UdpMessageWaitForCard()
        {
            LogToFile("UdpMessageWaitForCard");
            // Every status message below follows the same pattern: the method name is always
            // logged, but nothing is sent unless SendUdpStatus is on and the channel is open.
            if (_NetworkSettings.SendUdpStatus && _UdpChannel != null && _UdpChannel.IsOpen)
            {
                try
                {
                    XmlMessage xm = new XmlMessage("Wait for card!", PrinterEvents.waitForCard, PrinterErrors.None, _ID, _UdpMessageDetail);
                    _UdpChannel.SendString(xm.XmlSerializeToString());
                    xm = null;
                }
                catch (Exception ex)
                {
                    LogToFile("Exception - _UdpChannel.SendString: " + ex.Message);
                    CloseUdpChannel(_UdpChannel);
                    Thread.Sleep(200);
                    OpenUdpChannel(ref _UdpChannel);
                }
            }
        }


        /// <summary>
        /// udp status message: cardEntered
        /// </summary>
        protected void UdpMessageCardInserted()
        {
            LogToFile("UdpMessageCardInserted");
            if (_NetworkSettings.SendUdpStatus && _UdpChannel != null && _UdpChannel.IsOpen)
            {
                try
                {
                    // The CXone handler sends this when the status answer shows bit value 8 set
                    // while it waits for a card.
                    XmlMessage xm = new XmlMessage("Card inserted!", PrinterEvents.cardEntered, PrinterErrors.None, _ID, _UdpMessageDetail);
                    _UdpChannel.SendString(xm.XmlSerializeToString());
                    xm = null;
                }
                catch (Exception ex)
                {
                    LogToFile("Exception - _UdpChannel.SendString: " + ex.Message);
                    CloseUdpChannel(_UdpChannel);
                    Thread.Sleep(200);
                    OpenUdpChannel(ref _UdpChannel);
                }
            }
        }

        /// <summary>
        /// udp status message: cardProcessing ( drucker wertet kartendaten aus )
        /// </summary>
        protected void UdpMessageReadingCard()
        {
            LogToFile("UdpMessageReadingCard");
            if (_NetworkSettings.SendUdpStatus && _UdpChannel != null && _UdpChannel.IsOpen)
            {
                try
                {
                    XmlMessage xm = new XmlMessage("Reading card!", PrinterEvents.cardProcessing, PrinterErrors.None, _ID, _UdpMessageDetail);
                    _UdpChannel.SendString(xm.XmlSerializeToString());
                    xm = null;
                }
                catch (Exception ex)
                {
                    LogToFile("Exception - _UdpChannel.SendString: " + ex.Message);
                    CloseUdpChannel(_UdpChannel);
                    Thread.Sleep(200);
                    OpenUdpChannel(ref _UdpChannel);
                }
            }
        }

        /// <summary>
        /// udp status message: cardOk ( karte fertig validiert, wird bedruckt )
        /// </summary>
        protected void UdpMessageCardUpdated()
        {
            LogToFile("UdpMessageCardUpdated");
            if (_NetworkSettings.SendUdpStatus && _UdpChannel != null && _UdpChannel.IsOpen)
            {
                try
                {
                    // The CXone PrintCardData sends this only when the card has a non-empty expire
                    // date.
                    XmlMessage xm = new XmlMessage("Card updated!", PrinterEvents.cardOk, PrinterErrors.None, _ID, _UdpMessageDetail);
                    _UdpChannel.SendString(xm.XmlSerializeToString());
                    xm = null;
                }
                catch (Exception ex)
                {
                    LogToFile("Exception - _UdpChannel.SendString: " + ex.Message);
                    CloseUdpChannel(_UdpChannel);
                    Thread.Sleep(200);
                    OpenUdpChannel(ref _UdpChannel);
                }
            }
        }

        /// <summary>
        /// udp status message: cardPrinted ( karte wurde bedruckt )
        /// </summary>
        protected void UdpMessageCardPrinted()
        {
            LogToFile("UdpMessageCardPrinted");
            if (_NetworkSettings.SendUdpStatus && _UdpChannel != null && _UdpChannel.IsOpen)
            {
                try
                {
                    XmlMessage xm = new XmlMessage("Card printed!", PrinterEvents.cardPrinted, PrinterErrors.None, _ID, _UdpMessageDetail);
                    _UdpChannel.SendString(xm.XmlSerializeToString());
                    xm = null;
                }
                catch (Exception ex)
                {
                    LogToFile("Exception - _UdpChannel.SendString: " + ex.Message);
                    CloseUdpChannel(_UdpChannel);
                    Thread.Sleep(200);
                    OpenUdpChannel(ref _UdpChannel);
                }
            }
        }

        /// <summary>
        /// udp status message: cardFinished ( statkarte bedruckt und ausgeworfen )
        /// </summary>
        protected void UdpMessageCardFinished()
        {
            LogToFile("UdpMessageCardFinished");
            if (_NetworkSettings.SendUdpStatus && _UdpChannel != null && _UdpChannel.IsOpen)
            {
                try
                {
                    // The CXone handler sends this when both status bits it checks are clear, just
                    // before the cycle returns to state 0.
                    XmlMessage xm = new XmlMessage("Card finished!", PrinterEvents.cardFinished, PrinterErrors.None, _ID, _UdpMessageDetail);
                    _UdpChannel.SendString(xm.XmlSerializeToString());
                    xm = null;
                }
                catch (Exception ex)
                {
                    LogToFile("Exception - _UdpChannel.SendString: " + ex.Message);
                    CloseUdpChannel(_UdpChannel);
                    Thread.Sleep(200);
                    OpenUdpChannel(ref _UdpChannel);
                }
            }
        }

        /// <summary>
        /// Maps an error code to a fixed German text and an event type, then sends the message.
        /// Codes without a case below, and None, build no message, so nothing is sent for them.
        /// </summary>
        protected void UdpMessageError(PrinterErrors Error, string ErrorMsg = "")
        {
            LogToFile("UdpMessageError");
            if (_NetworkSettings.SendUdpStatus && _UdpChannel != null && _UdpChannel.IsOpen)
            {
                try
                {
                    XmlMessage xm = null;
                    switch (Error)
                    {
                        // None clears the text and leaves xm null.
                        case PrinterErrors.None: ErrorMsg = ""; break;
                        case PrinterErrors.UnknownCard:
                            ErrorMsg = "Fehler: Keine gültige Karte - Karte wird ausgeworfen...";
                            xm = new XmlMessage(ErrorMsg, PrinterEvents.cardError, Error, _ID, _UdpMessageDetail);
                            break;
                        case PrinterErrors.UnknownPrinterState:
                            ErrorMsg = "Fehler: Drucker meldet keinen oder einen unbekannten Status!";
                            xm = new XmlMessage(ErrorMsg, PrinterEvents.cardError, Error, _ID, _UdpMessageDetail);
                            break;
                        case PrinterErrors.ExtendNotPossible:
                            ErrorMsg = "Fehler: Verlängerung nicht möglich!";
                            xm = new XmlMessage(ErrorMsg, PrinterEvents.cardError, Error, _ID, _UdpMessageDetail);
                            break;
                        case PrinterErrors.SystemError:
                            // SystemError is the only case that keeps a text supplied by the
                            // caller; the other cases overwrite ErrorMsg. For example,
                            // UdpMessageError(SystemError, "DB down") sends "DB down", while
                            // UdpMessageError(SystemError) sends the default text.
                            if (ErrorMsg == "")
                                ErrorMsg = "System-Fehler: Verlängerung nicht möglich!";
                            xm = new XmlMessage(ErrorMsg, PrinterEvents.systemError, Error, _ID, _UdpMessageDetail);
                            break;
                        // NoLicense is reported with the systemError event, like SystemError; the
                        // card-related errors above use cardError.
                        case PrinterErrors.NoLicense:
                            ErrorMsg = "Lizenz-Fehler: Verlängerung nicht möglich!";
                            xm = new XmlMessage(ErrorMsg, PrinterEvents.systemError, Error, _ID, _UdpMessageDetail);
                            break;
                    }


                    if (xm != null)
                        _UdpChannel.SendString(xm.XmlSerializeToString());
                    xm = null;
                }
                catch (Exception ex)
                {
                    LogToFile("Exception - _UdpChannel.SendString: " + ex.Message);
                    CloseUdpChannel(_UdpChannel);
                    Thread.Sleep(200);
                    OpenUdpChannel(ref _UdpChannel);
                }
            }
        }

        virtual protected void SetDisplayData(ref string[] szLines)
        {
        }

        /// <summary>
        /// override for doinfo:
        /// replaces known message keys by the texts of the display settings,
        /// translates the message with the resource manager and shows it
        /// </summary>
        /// <param name="msg">message or message key</param>
        /// <param name="prnfnc">printer function of the message</param>
        /// <param name="NewWindowState">new window state, -1 keeps the current one</param>
        protected virtual void DoInfoTranslation(string msg, PrinterFunc prnfnc = PrinterFunc.Info, int NewWindowState = -1)
        {
            // A known key is replaced by its configured display text only when that text is
            // neither null nor empty. For example, "WaitForCard" with an empty TextWaitForCard is
            // looked up in the resources as "WaitForCard". With TextWaitForCard set, the
            // configured text itself becomes the resource key.
            if (_DisplaySetting != null)
            {
                if (msg == "CardPrinted") { if ((_DisplaySetting.TextCardPrinted != null) && (_DisplaySetting.TextCardPrinted != "")) { msg = _DisplaySetting.TextCardPrinted; } }
                else if (msg == "DatabaseQuery") { if ((_DisplaySetting.TextDatabaseQuery != null) && (_DisplaySetting.TextDatabaseQuery != "")) { msg = _DisplaySetting.TextDatabaseQuery; } }
                else if (msg == "NoValidCard") { if ((_DisplaySetting.TextInvalidCard != null) && (_DisplaySetting.TextInvalidCard != "")) { msg = _DisplaySetting.TextInvalidCard; } }
                else if (msg == "PrintCard") { if ((_DisplaySetting.TextPrintCard != null) && (_DisplaySetting.TextPrintCard != "")) { msg = _DisplaySetting.TextPrintCard; } }
                else if (msg == "ReadCard") { if ((_DisplaySetting.TextReadCard != null) && (_DisplaySetting.TextReadCard != "")) { msg = _DisplaySetting.TextReadCard; } }
                else if (msg == "WaitForCard") { if ((_DisplaySetting.TextWaitForCard != null) && (_DisplaySetting.TextWaitForCard != "")) { msg = _DisplaySetting.TextWaitForCard; } }
                else if (msg == "TakeCard") { if ((_DisplaySetting.TextTakeCard != null) && (_DisplaySetting.TextTakeCard != "")) { msg = _DisplaySetting.TextTakeCard; } }
                else if (msg == "NonCompatibleCard") { if ((_DisplaySetting.TextNonPrintedCard != null) && (_DisplaySetting.TextNonPrintedCard != "")) { msg = _DisplaySetting.TextNonPrintedCard; } }
                else if (msg == "ChipDefekt") { if ((_DisplaySetting.TextChipDefekt != null) && (_DisplaySetting.TextChipDefekt != "")) { msg = _DisplaySetting.TextChipDefekt; } } 
            }

            string translatedMsg = msg;
            // A missing resource manager or a failed lookup throws, and a missing key returns
            // null. In each of these cases the untranslated text is shown.
            try
            {
                translatedMsg = _ResMan.GetString(msg);
            }
            catch
            {
                translatedMsg = msg;
            }
            if (translatedMsg == null)
            {
                translatedMsg = msg;
            }
            base.DoInfo(translatedMsg, prnfnc, NewWindowState);
        }

        /// <summary>
        /// an info message without a printer function
        /// </summary>
        protected void DoInfo(string msg)
        {
            // Shows the text unchanged, without key replacement or translation.
            base.DoInfo(msg, PrinterFunc.Info);
        }

        protected bool PrintOriginalDbText(string PrintCondition, string PrintConditionName, string PrintConditionValue)
        {
            // Returns true when there is no condition, when the value matches the chip data entry
            // of that name, or when it matches the database value. The checks short-circuit from
            // left to right, so the database lookup only runs when chip data does not match.
            // Example: name "Zone" with value "A" returns true if either source reports "A" for
            // Zone.
            return ((PrintCondition == "") || (PrintConditionValue == _vrf.ChipDataList.ValueByName(PrintConditionName)) || (PrintConditionValue == QueryDataValueByName(PrintConditionName)));
        }

        protected string QueryDataValueByName(string Name)
        {
            // Returns "" when no source has the name. A MacroProc with a null DataList also yields
            // "" without trying the web service or ODBC.
            string value = "";
            if (_vrf.MacroProc != null)
            {
                if (_vrf.MacroProc.DataList != null)
                {
                    // This loop has no break, so with duplicate names the last matching entry wins
                    // and each match is logged.
                    foreach (BasicTypeEntry d in _vrf.MacroProc.DataList)
                    {
                        if (d.Name == Name)
                        {
                            value = d.GetValueString();
                            _log.LogToFile_Date("WebDB-Value for Condition : " + value);
                        }
                    }
                }
            }
            else if (_vrf.DatabaseWebService != null)
            {
                if (_vrf.DatabaseWebService.QueryData != null)
                {
                    foreach (RecordItem d in _vrf.DatabaseWebService.QueryData)
                    {
                        // Only entries of type Rec count, and the first match wins.
                        if ((d.Name == Name) && (d.Type == RecordItemType.Rec))
                        {
                            value = d.Value;
                            _log.LogToFile_Date("WebDB-Value for Condition : " + value);
                            break;
                        }
                    }
                }
            }
            else
            {
                // This ODBC branch is taken whenever neither MacroProc nor DatabaseWebService is
                // present, and the first matching column wins.
                foreach (ODBC_Result sr in _vrf.OdbcConnection.Result)
                {
                    if (sr.Name == Name)
                    {
                        value = sr.String;
                        _log.LogToFile_Date("SQL-DB-Value for Condition : " + value);
                        break;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Erase rectangle read from the database result. A value of -1 marks a coordinate that was
        /// not found or could not be parsed.
        /// </summary>
        protected class EraseArea
        {
            public int EraseXStart = -1;
            public int EraseXEnd   = -1;
            public int EraseYStart = -1;
            public int EraseYEnd   = -1;
        }

        /// <summary>
        /// Uses the same source order as QueryDataValueByName and fills only the four Erase names
        /// it finds; all other entries are ignored.
        /// </summary>
        protected EraseArea RetrieveDbPrintArea()
        {
            EraseArea e = new EraseArea();
            if (_vrf.MacroProc != null)
            {
                if (_vrf.MacroProc.DataList != null)
                {
                    // Unlike QueryDataValueByName, every branch here scans all entries, so a later
                    // duplicate name overwrites an earlier value.
                    foreach (BasicTypeEntry d in _vrf.MacroProc.DataList)
                    {
                        if (d.Name == "EraseXStart")
                        {
                            try
                            {
                                // Convert.ToInt16 throws for non-numeric text and for values
                                // outside -32768..32767, such as "40000"; such a value becomes -1,
                                // as if it were missing. "120" gives 120.
                                e.EraseXStart = Convert.ToInt16(d.GetValueString());
                            }
                            catch
                            {
                                e.EraseXStart = -1;
                            }
                        }
                        else if (d.Name == "EraseXEnd")
                        {
                            try
                            {
                                e.EraseXEnd = Convert.ToInt16(d.GetValueString());
                            }
                            catch
                            {
                                e.EraseXEnd = -1;
                            }
                        }
                        else if (d.Name == "EraseYStart")
                        {
                            try
                            {
                                e.EraseYStart = Convert.ToInt16(d.GetValueString());
                            }
                            catch
                            {
                                e.EraseYStart = -1;
                            }
                        }
                        else if (d.Name == "EraseYEnd")
                        {
                            try
                            {
                                e.EraseYEnd = Convert.ToInt16(d.GetValueString());
                            }
                            catch
                            {
                                e.EraseYEnd = -1;
                            }
                        }
                    }
                }
            }
            else if (_vrf.DatabaseWebService != null)
            {
                if (_vrf.DatabaseWebService.QueryData != null)
                {
                    foreach (RecordItem d in _vrf.DatabaseWebService.QueryData)
                    {
                        // Web service entries are read whatever their RecordItemType, whereas
                        // QueryDataValueByName accepts only Rec.
                        if (d.Name == "EraseXStart")
                        {
                            try
                            {
                                e.EraseXStart = Convert.ToInt16(d.Value);
                            }
                            catch
                            {
                                e.EraseXStart = -1;
                            }
                        }
                        else if (d.Name == "EraseXEnd")
                        {
                            try
                            {
                                e.EraseXEnd = Convert.ToInt16(d.Value);
                            }
                            catch
                            {
                                e.EraseXEnd = -1;
                            }
                        }
                        else if (d.Name == "EraseYStart")
                        {
                            try
                            {
                                e.EraseYStart = Convert.ToInt16(d.Value);
                            }
                            catch
                            {
                                e.EraseYStart = -1;
                            }
                        }
                        else if (d.Name == "EraseYEnd")
                        {
                            try
                            {
                                e.EraseYEnd = Convert.ToInt16(d.Value);
                            }
                            catch
                            {
                                e.EraseYEnd = -1;
                            }
                        }
                    }
                }
            }
            else
            {
                // ODBC values are parsed from the column's String value, with the same -1
                // fallback.
                foreach (ODBC_Result d in _vrf.OdbcConnection.Result)
                {
                    if (d.Name == "EraseXStart")
                    {
                        try
                        {
                            e.EraseXStart = Convert.ToInt16(d.String);
                        }
                        catch
                        {
                            e.EraseXStart = -1;
                        }
                    }
                    else if (d.Name == "EraseXEnd")
                    {
                        try
                        {
                            e.EraseXEnd = Convert.ToInt16(d.String);
                        }
                        catch
                        {
                            e.EraseXEnd = -1;
                        }
                    }
                    else if (d.Name == "EraseYStart")
                    {
                        try
                        {
                            e.EraseYStart = Convert.ToInt16(d.String);
                        }
                        catch
                        {
                            e.EraseYStart = -1;
                        }
                    }
                    else if (d.Name == "EraseYEnd")
                    {
                        try
                        {
                            e.EraseYEnd = Convert.ToInt16(d.String);
                        }
                        catch
                        {
                            e.EraseYEnd = -1;
                        }
                    }
                }
            }
            // Any coordinate not found in the chosen source stays at -1.
            return e;
        }
    }
}
