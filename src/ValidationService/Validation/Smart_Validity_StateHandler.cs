/*
 * Drives a printer with a chip reader as a state machine fed by printer response messages.
 * StartCommand resets the printer, and each answer then advances _AutoState through firmware and
 * state queries, optional direction detection and the card feed from the front slot. Chip
 * processing by _vrf, printing of the validity date and ejection follow, after which the cycle
 * starts over. Handled messages re-arm a timeout, 15 s by default and 30 s while waiting for a
 * card to be inserted. ErrorHandler and a card that fails detection or processing fall back to
 * resetting or ejecting rather than stopping.
 */
namespace Validation
{
    using System.Diagnostics;
    using System.Threading;
    using VELSATO.Files;
    using VELSATO.Printer;

    internal class Smart_Validity_StateHandler : Basic_Validity_StateHandler
    {
        /// <summary>
        /// Default per-step timeout in milliseconds (15 s); waiting for a card to be inserted uses
        /// 30 s instead.
        /// </summary>
        private const int _CTimeout = 15000;

        /// <summary>
        /// Values of _AutoState; each state is set just before the printer command whose answer it
        /// will handle.
        /// </summary>
        private static class AutoState
        {
            public const int START = 0;
            public const int RESETTING_PRINTER = 1;
            public const int GET_PRINTER_FIRMWARE = 2;
            public const int GET_PRINTER_STATE = 3;
            public const int RESET_DIRECTION_DETECTION = 4;
            public const int READ_DIRECTION_DETECTION = 6;
            public const int READ_DIRECTION_DETECTION_RESULT = 7;
            public const int READ_CARD_UID = 8;
            public const int READ_CARD_UID_RESULT = 9;
            public const int WAIT_FOR_CARD_EJECTED = 10;
        }

        private VELSATO_GlobalConfig.PrinterSmart _PrinterSmart;

        /// <summary>
        /// Holds the texts, erase area, chip reader position and direction detection settings; the
        /// constructor supplies a default instance.
        /// </summary>
        public VELSATO_GlobalConfig.PrinterSmart PrinterSmart
        {
            get { return _PrinterSmart; }
            set { _PrinterSmart = value; }
        }

        #region constructor/destructor

        /// <summary>
        /// Starts in START with no card validator; _vrf has to be assigned before a card reaches
        /// READ_CARD_UID, or the NullReferenceException lands in StateHandler's catch.
        /// </summary>
        public Smart_Validity_StateHandler()
        {
            _PrinterSmart = new VELSATO_GlobalConfig.PrinterSmart();
            MessageFilter = PrinterMessageEventArgs.PrinterMessageType.RESPONSE_ONLY;
            _InsertFromFrontSlot = true;
            _AutoState = 0;
            _vrf = null;
        }

        ~Smart_Validity_StateHandler()
        {
            _PrinterSmart = null;
        }

        #endregion

        #region Automatic State function

        /// <summary>
        /// RESETTING_PRINTER is set before PrinterReset3 so that the reset answer is matched in
        /// that state.
        /// </summary>
        protected override void StartCommand()
        {
            // Reset Printer
            base.StartCommand();

            StartTimeout(_CTimeout);

            _AutoState = AutoState.RESETTING_PRINTER;
            _printerDispatcher.PrinterReset3();
        }

        protected override void StopCommand()
        {
            _printerDispatcher.PrinterReset3();
            base.StopCommand();
        }

        /// <summary>
        /// Clears buffered answers and restarts from START with a reset. The reset answer then
        /// arrives in START, which issues a second reset and moves to RESETTING_PRINTER, so
        /// recovery passes through two resets.
        /// </summary>
        protected override void ErrorHandler(object sender, PrinterMessageEventArgs e)
        {
            StopWorkTimer();
            _AnswerBuffers.Clear();
            StartWorkTimer();
            StartTimeout(_CTimeout);
            _AutoState = AutoState.START;
            _printerDispatcher.PrinterReset3();
        }

        protected override void StateHandler(object sender, PrinterMessageEventArgs e)
        {
            try
            {
                // Messages that arrive while the handler is not running are dropped without
                // touching the timeout.
                if (!_bRun)
                {
                    return;
                }

                // Messages containing "VLS" count only while waiting for the inserted card, and
                // "PRINT-START" is always ignored; both return before ResetTimeout and leave the
                // timeout as it is.
                if (e.Message.Contains("VLS") && _AutoState != AutoState.READ_DIRECTION_DETECTION)
                {
                    return;
                }
                else if (e.Message.Contains("PRINT-START"))
                {
                    return;
                }

                ResetTimeout();

                // START treats any message as a cue to reset; WAIT_FOR_CARD_EJECTED and
                // ErrorHandler both enter it, so each card cycle begins with a reset.
                if (_AutoState == AutoState.START)
                {
                    _AutoState = AutoState.RESETTING_PRINTER;
                    StartTimeout(_CTimeout);

                    _printerDispatcher.PrinterReset3();
                }
                else if (_AutoState == AutoState.RESETTING_PRINTER)
                {
                    StartTimeout(_CTimeout);

                    // Any other answer keeps the state and waits for the next message under a
                    // fresh timeout.
                    if (e.Message.Contains("RESET OK received!"))
                    {
                        _AutoState = AutoState.GET_PRINTER_FIRMWARE;
                        _printerDispatcher.GetFirmware();
                    }
                    else
                    {
                        Trace.WriteLine("**************** FALSCHER STATUS IN GetFirmware STATE");
                    }
                }
                else if (_AutoState == AutoState.GET_PRINTER_FIRMWARE)
                {
                    StartTimeout(_CTimeout);

                    // Any firmware answer containing "SM" is accepted.
                    if (e.Message.Contains("SM"))
                    {
                        _AutoState = AutoState.GET_PRINTER_STATE;
                        _printerDispatcher.PrinterState();
                    }
                    else
                    {
                        Trace.WriteLine("**************** FALSCHER STATUS IN GetPrinterState STATE");
                    }
                }
                else if (_AutoState == AutoState.GET_PRINTER_STATE)
                {
                    // Only an empty printer lets the cycle continue; with direction detection on,
                    // it is reset first, otherwise the card feed starts right away.
                    if (e.Message.Contains("  * No ticket in printer"))
                    {
                        // Switch Direction Detection on/off
                        if (_PrinterSmart.DD_Settings.UseDD)
                        {
                            StartTimeout(_CTimeout);
                            _AutoState = AutoState.RESET_DIRECTION_DETECTION;
                            _printerDispatcher.ResetDirectionDetection();
                        }
                        else
                        {
                            _AutoState = AutoState.READ_DIRECTION_DETECTION;
                            _printerDispatcher.FeedCardFromFrontSlot();
                            // Timeout for Automatic Input
                            StartTimeout(30000);
                            DoInfoTranslation("WaitForCard", PrinterFunc.None, -1);
                        }
                    }
                    else
                    {
                        // A card left over from an earlier run is ejected while the state stays
                        // the same; any other answer repeats the state query until the printer
                        // reports no ticket.
                        Trace.WriteLine("TICKET IN PRINTER");

                        if (e.Message.Contains("  * Ticket in printer"))
                        {
                            StartTimeout(_CTimeout);
                            _printerDispatcher.ExitCard();
                        }
                        else
                        {
                            StartTimeout(_CTimeout);
                            _printerDispatcher.PrinterState();
                        }
                    }
                }
                else if (_AutoState == AutoState.RESET_DIRECTION_DETECTION)
                {
                    // The direction detection reset is repeated until an answer contains "(1)".
                    if (e.Message.Contains("(1)"))
                    {
                        _AutoState = AutoState.READ_DIRECTION_DETECTION;
                        _printerDispatcher.FeedCardFromFrontSlot();
                        // Timeout for Automatic Input
                        StartTimeout(30000);
                        DoInfoTranslation("WaitForCard", PrinterFunc.None, -1);
                    }
                    else
                    {
                        StartTimeout(_CTimeout);
                        _printerDispatcher.ResetDirectionDetection();
                    }
                }
                else if (_AutoState == AutoState.READ_DIRECTION_DETECTION)
                {
                    Trace.WriteLine("ReadDirectionDetection");

                    // Feed answers that arrive before the card is reported only re-arm the
                    // timeout.
                    if (e.Message.Contains("VLS"))
                    {
                        StartTimeout(_CTimeout);
                        Trace.WriteLine("**************** FALSCHER STATUS IN ReadDirectionDetection STATE");
                    }
                    else if (e.Message.Contains("  * Ticket in printer"))
                    {
                        // The reported card triggers the inserted notice and the direction
                        // detection read, whose answer holds the values that are checked below.
                        Trace.WriteLine("ReadDirectionDetection - STATE TICKET IN PRINTER");
                        UdpMessageCardInserted();
                        StartTimeout(_CTimeout);
                        _AutoState = AutoState.READ_DIRECTION_DETECTION_RESULT;
                        _printerDispatcher.ReadDirectionDetection();
                    }
                    else
                    {
                        StartTimeout(_CTimeout);
                        Trace.WriteLine("**************** FALSCHER STATUS IN ReadDirectionDetection1 STATE");
                    }
                }
                else if (_AutoState == AutoState.READ_DIRECTION_DETECTION_RESULT)
                {
                    StartTimeout(_CTimeout);
                    // With detection off, the values are not checked and the card moves straight
                    // to the chip reader position.
                    if (_PrinterSmart.DD_Settings.UseDD)
                    {
                        _log.LogToFile("DD-Values: " + e.Message);

                        // A nonzero result, -1 for out of range or -2 for unreadable, ejects the
                        // card as unknown.
                        if (DecodeDirectionDetection(e.Message) == 0)
                        {
                            _AutoState = AutoState.READ_CARD_UID;
                            _printerDispatcher.MoveCardBackward(_PrinterSmart.ChipReaderPos);
                        }
                        else
                        {
                            UdpMessageError(VELSATO.Network.PrinterErrors.UnknownCard, "");

                            DoInfoTranslation("NoValidCard", PrinterFunc.None, -1);

                            LogToFile("Keine gültige Karte - Karte wird ausgeworfen...");
                            _AutoState = AutoState.WAIT_FOR_CARD_EJECTED;
                            _printerDispatcher.ExitCard();

                            LogToFile("Wait for card exit!");
                        }
                    }
                    else
                    {
                        // If Direction Detection is deactivated => go on with next state
                        _AutoState = AutoState.READ_CARD_UID;
                        _printerDispatcher.MoveCardBackward(_PrinterSmart.ChipReaderPos);
                    }
                }
                else if (_AutoState == AutoState.READ_CARD_UID)
                {
                    // The two pauses, 1.25 s in all, block this handler thread before the chip is
                    // processed.
                    Thread.Sleep(250);

                    // Wait until all messages are received from printing module ...
                    Thread.Sleep(1000);

                    // Only 0 counts as success; the card is then moved forward, and the answer to
                    // that move triggers printing.
                    if (_vrf.ProcessCard() == 0)
                    {
                        _AutoState = AutoState.READ_CARD_UID_RESULT;
                        StartTimeout(_CTimeout);
                        _printerDispatcher.MoveCardForward(_PrinterSmart.ChipReaderPos);
                    }
                    else
                    {
                        UdpMessageError(VELSATO.Network.PrinterErrors.UnknownCard, "");

                        DoInfoTranslation("NoValidCard", PrinterFunc.None, -1);

                        LogToFile("Keine gültige Karte - Karte wird ausgeworfen...");

                        _AutoState = AutoState.WAIT_FOR_CARD_EJECTED;
                        StartTimeout(_CTimeout);
                        _printerDispatcher.ExitCard();
                        LogToFile("Wait for card exit!");
                    }
                }
                else if (_AutoState == AutoState.READ_CARD_UID_RESULT)
                {
                    StartTimeout(_CTimeout);

                    // The state is set before printing because PrintCardData ends with ExitCard,
                    // whose answers are matched in WAIT_FOR_CARD_EJECTED.
                    _AutoState = AutoState.WAIT_FOR_CARD_EJECTED;
                    PrintCardData(e);
                }
                else if (_AutoState == AutoState.WAIT_FOR_CARD_EJECTED)
                {
                    // Only an empty printer completes the card; the answer to the PrinterState
                    // request then reaches START and restarts the cycle with a reset.
                    if (e.Message.Contains("  * No ticket in printer"))
                    {
                        StartTimeout(_CTimeout);
                        UdpMessageCardFinished();
                        _AutoState = AutoState.START;
                        _printerDispatcher.PrinterState();
                    }
                    else
                    {
                        StartTimeout(_CTimeout);
                        Trace.WriteLine("**************** FALSCHER STATUS IN WaitForCardEjected STATE");
                    }
                }
                else
                {
                    // Reached only if _AutoState holds a value that none of the branches handles;
                    // the state is left unchanged.
                    Trace.WriteLine("UNKNOWN STATE");
                    UdpMessageError(VELSATO.Network.PrinterErrors.UnknownPrinterState, "");
                    StartTimeout(_CTimeout);
                }
            }
            catch (System.Exception ex)
            {
                // An exception keeps the current state and arms a short 2 s timeout.
                _log.LogToFile_Date("############################EXCEPTION IN STATEHANDLER ##############################");
                _log.LogToFile_Date("Message: " + ex.Message);
                StartTimeout(2000);
            }
        }

        /// <summary>
        /// prints the validity date (or the invalid text for an empty date) and the additional texts
        /// of the SMART settings into the erase area and sends the card out, whose leaving the
        /// ejection wait then sees
        /// </summary>
        protected override void PrintCardData(PrinterMessageEventArgs e)
        {
            // The validity text uses the short date form when the validator asks for it, and each
            // additional text gets its database value appended only when SourceDB is set.
            _printerDispatcher.Printer.InitPrintData();
            if (_vrf.ExpireDate == string.Empty)
            {
                _printerDispatcher.Printer.AddText(_PrinterSmart.InvalidText.FixText + _vrf.TextInvalid, _PrinterSmart.InvalidText.XPos, _PrinterSmart.InvalidText.YPos,
                    _PrinterSmart.InvalidText.Landscape, _PrinterSmart.InvalidText.Rotate180Degrees, _PrinterSmart.InvalidText.FontSize, false);
            }
            else
            {
                _printerDispatcher.Printer.AddText(_PrinterSmart.ValidityText.FixText + (_vrf.UseShortExpireDate ? _vrf.ShortExpireDate : _vrf.ExpireDate), _PrinterSmart.ValidityText.XPos,
                    _PrinterSmart.ValidityText.YPos, _PrinterSmart.ValidityText.Landscape, _PrinterSmart.ValidityText.Rotate180Degrees, _PrinterSmart.ValidityText.FontSize, false);
                foreach (SmartTextFragment text in _PrinterSmart.AdditionalText)
                {
                    _printerDispatcher.Printer.AddText(text.FixText + (text.SourceDB ? QueryDataValueByName(text.Name) : ""), text.XPos, text.YPos, text.Landscape, text.Rotate180Degrees, text.FontSize, false);
                }
                // The updated notice is sent only for a card that has a date.
                UdpMessageCardUpdated();
            }
            _printerDispatcher.Printer.AddPrintArea(_PrinterSmart.EraseXStart, _PrinterSmart.EraseXEnd, _PrinterSmart.EraseYStart, _PrinterSmart.EraseYEnd);
            LogToFile("Print: " + _vrf.ExpireDate);
            _printerDispatcher.PrintCard();
            Thread.Sleep(500);
            _printerDispatcher.ExitCard();
        }

        /// <summary>
        /// Reads five two-digit decimal values at offsets 1, 3, 5, 7 and 9, skipping the first
        /// character, and checks each against its inclusive min and max; for example, "x1234567890"
        /// gives 12, 34, 56, 78 and 90. Returns 0 if all fit, -1 if any is out of range, and -2 if
        /// the message is under 11 characters or a pair is not a number. Evaluation stops at the
        /// first failed check, so a short message can still return -1.
        /// </summary>
        private int DecodeDirectionDetection(string DDCode)
        {
            var iRet = -1;

            try
            {
                if (System.Convert.ToInt16(DDCode.Substring(1, 2)) >= _PrinterSmart.DD_Settings.DD_Val1_Min &&
                    System.Convert.ToInt16(DDCode.Substring(1, 2)) <= _PrinterSmart.DD_Settings.DD_Val1_Max &&
                    System.Convert.ToInt16(DDCode.Substring(3, 2)) >= _PrinterSmart.DD_Settings.DD_Val2_Min &&
                    System.Convert.ToInt16(DDCode.Substring(3, 2)) <= _PrinterSmart.DD_Settings.DD_Val2_Max &&
                    System.Convert.ToInt16(DDCode.Substring(5, 2)) >= _PrinterSmart.DD_Settings.DD_Val3_Min &&
                    System.Convert.ToInt16(DDCode.Substring(5, 2)) <= _PrinterSmart.DD_Settings.DD_Val3_Max &&
                    System.Convert.ToInt16(DDCode.Substring(7, 2)) >= _PrinterSmart.DD_Settings.DD_Val4_Min &&
                    System.Convert.ToInt16(DDCode.Substring(7, 2)) <= _PrinterSmart.DD_Settings.DD_Val4_Max &&
                    System.Convert.ToInt16(DDCode.Substring(9, 2)) >= _PrinterSmart.DD_Settings.DD_Val5_Min &&
                    System.Convert.ToInt16(DDCode.Substring(9, 2)) <= _PrinterSmart.DD_Settings.DD_Val5_Max)
                {
                    iRet = 0;
                }
            }
            catch
            {
                iRet = -2;
            }

            return iRet;
        }

        #endregion
    }
}
