/*
 * Drives a CXone card printer through one validation cycle per card as a chain of commands. Each
 * printer answer arrives in StateHandler, which acts on the current _AutoState and sends the next
 * command, and that command's answer brings the next call. The cycle checks for a "CX" answer,
 * feeds a card, optionally checks direction detection, validates and prints through the operator,
 * then waits until the status bits clear and starts again at state 0. Every answer restarts a 15 s
 * timeout; if no answer arrives in time, ErrorHandler resets the printer and polls again. Invalid
 * cards are ejected and reported over UDP.
 */
using System;
using System.Linq;
using System.Threading;

using VELSATO;
using VELSATO.Resources.Printer;
using VELSATO.Printer;
using VELSATO.Files;
using VELSATO.Interface;
using VELSATO.Network;

namespace Validation
{
    /// <summary>
    /// CXone-specific state handler. The print layout and the direction-detection limits come from
    /// PrinterSettings.
    /// </summary>
    class CXone_Validity_StateHandler : Basic_Validity_StateHandler
    {
        private VELSATO_GlobalConfig.PrinterCXone _PrinterSettings;
        public VELSATO_GlobalConfig.PrinterCXone PrinterSettings
        {
            get { return _PrinterSettings; }
            set { _PrinterSettings = value; }
        }

        /// <summary>
        /// Starts in state 0 with front-slot feeding and default CXone settings.
        /// </summary>
        public CXone_Validity_StateHandler() : base()
        {
            _PrinterSettings = new VELSATO_GlobalConfig.PrinterCXone();
            MessageFilter = PrinterMessageEventArgs.PrinterMessageType._Answer;

            _InsertFromFrontSlot = true;

            _AutoState = 0;

            _vrf = null;
        }

        ~CXone_Validity_StateHandler()
        {
            _Printer = null;
        }


        /// <summary>
        /// starts the cycle: the first status poll delivers the first answer to StateHandler
        /// </summary>
        protected override void StartCommand()
        {
            base.StartCommand();
            // State 0 and the first poll come after base.StartCommand, which wires the operator
            // callback and opens UDP. The timeout covers the case where this first poll gets no
            // answer.
            _AutoState = 0;
            StartTimeout(15000);
            _printerDispatcher.PrinterState();
        }

        /// <summary>
        /// Base functionanonty to stop printer and background threads
        /// </summary>
        protected override void StopCommand()
        {
            // ExitCard and a reset are sent before the base stop and its 2 s wait.
            _printerDispatcher.ExitCard();
            _printerDispatcher.PrinterReset1();

            base.StopCommand();
        }

        /// <summary>
        /// state handler for errors cxone printer
        /// </summary>
        /// <param name="sender">printer driver</param>
        /// <param name="e">information about last driver response</param>
        protected override void ErrorHandler(object sender, PrinterMessageEventArgs e)
        {
            LogToFile("CXone: ErrorHandler");
            ResetTimeout();
            StartTimeout(15000);
            base.ErrorHandler(sender, e);
            _AutoState = 0;
            // If the connection string contains neither "COM" nor "USB", the port is closed and
            // reopened before the reset; COM and USB connections are only reset.
            if (!_printerDispatcher.Printer.ComString.Contains("COM") && !_printerDispatcher.Printer.ComString.Contains("USB") )
            {
                _printerDispatcher.Printer.ComPort.ClosePort();
                _printerDispatcher.Printer.ComPort.OpenPort();

                LogToFile("CXone: Close/Open port in case of StateHandler-Timeout");
            }

            LogToFile("CXone: Reset Printer and AutoState");
            _AutoState = 0;
            // The answer to this poll is handled in state 0, which restarts the cycle.
            _printerDispatcher.PrinterReset1();
            _printerDispatcher.PrinterState();
        }

        protected override void StateHandler(object sender, PrinterMessageEventArgs e)
        {
            ResetTimeout();
            StartTimeout(15000);

            // Once the handler is stopped, no further command is sent, so the poll chain ends
            // here.
            if (_bRun == false)
                return;

            Thread.Sleep(50);
            // Any error number in the answer resets the printer and restarts the cycle at state 0.
            if (e.ErrorNumber != 0)
            {
                LogToFile("CXone: Reset Printer and AutoState in cause of an ErrorNumber(" + e.ErrorNumber + ")");
                _AutoState = 0;
                _printerDispatcher.PrinterReset1();
                _printerDispatcher.PrinterState(ref _State);
                return;
            }

            if (_AutoState == 0)
            {
                // State 0 ignores the answer, moves to StartInsertCard and polls, so the next
                // answer is checked for "CX".
                _AutoState = (int)Validierungsablauf.StartInsertCard;
                _printerDispatcher.PrinterState(ref _State);
                return;
            }
            else if (_AutoState == (int)Validierungsablauf.GetFirmware)
            {
                // Bit value 8 of the first status byte decides the step. If it is clear, the
                // firmware is requested and the cycle continues in StartInsertCard. If it is set,
                // ExitCard is sent and the status is polled again in this state.
                if ((e.Data[0] & 8) == 0)
                {
                    _AutoState = (int)Validierungsablauf.StartInsertCard;
                    _printerDispatcher.GetFirmware();
                    return;
                }
                _printerDispatcher.ExitCard();
                Thread.Sleep(50);
                _printerDispatcher.PrinterState(ref _State);
                return;
            }
            else if (_AutoState == (int)Validierungsablauf.StartInsertCard)
            {
                // Only an answer containing "CX" starts feeding. Any other answer, such as the
                // status reply after state 0, requests the firmware and stays in this state, so
                // the firmware reply is checked here next.
                if (e.Message.Contains("CX"))
                {
                    DoInfoTranslation("WaitForCard", PrinterFunc.Info);
                    if (_InsertFromFrontSlot == true)
                        _printerDispatcher.FeedCardFromFrontSlot();
                    else
                        _printerDispatcher.FeedCardFromHopper();
                    _AutoState = (int)Validierungsablauf.WaitForCardInserted;
                    Thread.Sleep(500);
                    _printerDispatcher.PrinterState(ref _State);
                    return;
                }
                else
                {
                    _printerDispatcher.GetFirmware();
                    return;
                }
            }
            else if (_AutoState == (int)Validierungsablauf.WaitForCardInserted)
            {
                // Bit value 8 set counts as an inserted card. Direction detection is requested,
                // and its answer, not a status poll, is what reaches the ProcessCard state. While
                // the bit is clear, the status is polled again.
                if ((e.Data[0] & 8) != 0)
                {
                    UdpMessageCardInserted();
                    _printerDispatcher.ReadDirectionDetection();
                    _AutoState = (int)Validierungsablauf.ProcessCard;
                    return;
                }
                _printerDispatcher.PrinterState(ref _State);

                return;
            }
            else if (_AutoState == (int)Validierungsablauf.ProcessCard)
            {
                // With direction detection enabled, the answer text is checked against the
                // configured ranges first. A result other than 0 (out of range or unreadable)
                // ejects the card without validating it.
                if (_PrinterSettings.DD_Settings.UseDD)
                {
                    _log.LogToFile("DD-Values: " + e.Message);
                    if (DecodeDirectionDetection(e.Message) != 0)
                    {
                        UdpMessageError(PrinterErrors.UnknownCard);
                        DoInfoTranslation("NoValidCard", PrinterFunc.Info);
                        LogToFile("Keine gültige Karte - Karte wird ausgeworfen...");
                        _AutoState = (int)Validierungsablauf.WaitForCardEjected;
                        _printerDispatcher.ExitCard();
                        Thread.Sleep(50);
                        LogToFile("Wait for card exit!");
                        _printerDispatcher.PrinterState(ref _State);
                        return;
                    }
                    else
                    {
                        ProcessCard(e);
                    }
                }
                else
                {
                    ProcessCard(e);
                }
                // This poll is sent in every case except the invalid-card branch above, which has
                // already polled once and returned.
                _printerDispatcher.PrinterState(ref _State);
                return;
            }
            else if (_AutoState == (int)Validierungsablauf.WaitForCardEjected)
            {
                // The cycle restarts only when bit values 8 and 2 of the first status byte are
                // both clear. For example, 0x0A or 0x02 keeps waiting, while 0x00 or 0x01
                // finishes.
                if (((e.Data[0] & 8) == 0)
                    && ((e.Data[0] & 2) == 0))
                {
                    UdpMessageCardFinished();
                    _AutoState = 0;
                }
                _printerDispatcher.PrinterState(ref _State);
                return;
            }
            else
            {
                // Any _AutoState not handled above, such as GetPrinterState (2) or CardEjected
                // (11), is reported as an unknown state and the cycle restarts.
                UdpMessageError(PrinterErrors.UnknownPrinterState);
                _AutoState = 0;
                _printerDispatcher.PrinterReset1();
                Thread.Sleep(250);
                _printerDispatcher.PrinterState(ref _State);

                return;
            }
        }

        /// <summary>
        /// validates the card and prints the card data, an invalid card is ejected
        /// </summary>
        private void ProcessCard(PrinterMessageEventArgs e)
        {
            // Waits 1.5 s before validating; the operator's ProcessCard returns 0 for a valid
            // card.
            Thread.Sleep(1500);
            if (_vrf.ProcessCard() != 0)
            {
                UdpMessageError(PrinterErrors.UnknownCard);
                DoInfoTranslation("NoValidCard", PrinterFunc.Info);
                LogToFile("Keine gültige Karte - Karte wird ausgeworfen...");
                _AutoState = (int)Validierungsablauf.WaitForCardEjected;
                _printerDispatcher.ExitCard();
                LogToFile("Wait for card exit!");
                return;
            }

            PrintCardData(e);

            // Both outcomes leave the state at WaitForCardEjected, and StateHandler sends the next
            // status poll after this method returns.
            _AutoState = (int)Validierungsablauf.WaitForCardEjected;

            LogToFile("Wait for card exit!");
        }

        /// <summary>
        /// prints the validity date (or the invalid text for an empty date) and the additional texts
        /// of the CXone settings into the erase area, as the EasyPrinter handler does for its printer
        /// </summary>
        protected override void PrintCardData(PrinterMessageEventArgs e)
        {
            // Print data is rebuilt from scratch for each card.
            _printerDispatcher.Printer.InitPrintData();
            // An empty expire date prints only the invalid text; the additional texts and the
            // CardUpdated UDP message are only used with a valid date.
            if (_vrf.ExpireDate == string.Empty)
            {
                _printerDispatcher.Printer.AddText(_PrinterSettings.InvalidText.FixText + _vrf.TextInvalid, _PrinterSettings.InvalidText.XPos, _PrinterSettings.InvalidText.YPos,
                    _PrinterSettings.InvalidText.Landscape, _PrinterSettings.InvalidText.Rotate180Degrees, _PrinterSettings.InvalidText.FontSize, false);
            }
            else
            {
                _printerDispatcher.Printer.AddText(_PrinterSettings.ValidityText.FixText + (_vrf.UseShortExpireDate ? _vrf.ShortExpireDate : _vrf.ExpireDate), _PrinterSettings.ValidityText.XPos,
                    _PrinterSettings.ValidityText.YPos, _PrinterSettings.ValidityText.Landscape, _PrinterSettings.ValidityText.Rotate180Degrees, _PrinterSettings.ValidityText.FontSize, false);
                foreach (CXoneTextFragment text in _PrinterSettings.AdditionalText)
                {
                    // Texts marked SourceDB append the database value for their name, which is ""
                    // when no entry is found; other texts print only their fixed part.
                    _printerDispatcher.Printer.AddText(text.FixText + (text.SourceDB ? QueryDataValueByName(text.Name) : ""), text.XPos, text.YPos, text.Landscape, text.Rotate180Degrees, text.FontSize, false);
                }
                UdpMessageCardUpdated();
            }
            // In both branches the erase area comes from the printer settings, not from
            // RetrieveDbPrintArea.
            _printerDispatcher.Printer.AddPrintArea(_PrinterSettings.EraseXStart, _PrinterSettings.EraseXEnd, _PrinterSettings.EraseYStart, _PrinterSettings.EraseYEnd, _PrinterSettings.UsePartialErase);
            LogToFile("Print: " + _vrf.ExpireDate);
            _printerDispatcher.PrintCard();
        }

        private int DecodeDirectionDetection(string DDCode)
        {
            // Returns 0 when all four values lie within their min..max ranges, -1 when any value
            // is out of range, and -2 when the code is null, shorter than 9 characters, or
            // contains a non-numeric pair. The first character is skipped, so "D12345678" gives
            // 12, 34, 56 and 78; with DD_Val1 limits of 10..20, the first check passes.
            int iRc = -1;
            try
            {
                if (Convert.ToInt16(DDCode.Substring(1, 2)) >= _PrinterSettings.DD_Settings.DD_Val1_Min && Convert.ToInt16(DDCode.Substring(1, 2)) <= _PrinterSettings.DD_Settings.DD_Val1_Max)
                {
                    if (Convert.ToInt16(DDCode.Substring(3, 2)) >= _PrinterSettings.DD_Settings.DD_Val2_Min && Convert.ToInt16(DDCode.Substring(3, 2)) <= _PrinterSettings.DD_Settings.DD_Val2_Max)
                    {
                        if (Convert.ToInt16(DDCode.Substring(5, 2)) >= _PrinterSettings.DD_Settings.DD_Val3_Min && Convert.ToInt16(DDCode.Substring(5, 2)) <= _PrinterSettings.DD_Settings.DD_Val3_Max)
                        {
                            if (Convert.ToInt16(DDCode.Substring(7, 2)) >= _PrinterSettings.DD_Settings.DD_Val4_Min && Convert.ToInt16(DDCode.Substring(7, 2)) <= _PrinterSettings.DD_Settings.DD_Val4_Max)
                            {
                                iRc = 0;
                            }
                        }
                    }
                }
            }
            catch
            {
                iRc = -2;
            }
            return iRc;
        }
    }
}
