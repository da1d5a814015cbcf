/*
 * Runs a card printer through one validity-printing cycle per card as a polling state machine,
 * where each printer status message reaches StateHandler and the bits in e.Data[0] pick the next
 * step. The cycle resets (state 0), ejects leftovers and feeds a card from the front slot (4),
 * waits until it is drawn in (5), prints its validity data through PrintCardData (9), then waits
 * for the printed card to reach the front sensor (10) and to leave it (11) before starting over.
 * Each state branch asks for a fresh printer status before returning. The retry counters shared by
 * states 5, 10 and 11 turn those polls into timeouts that re-feed or eject the card. StartCommand
 * sets the cycle off, and ErrorHandler reopens the printer connection.
 */
using System;

using VELSATO;
using VELSATO.Files;
using VELSATO.Printer;
using VELSATO.Network;

namespace Validation
{
    /// <summary>
    /// Every MarsComm call casts the dispatcher's printer with as and uses the result without a
    /// null check, so that printer must be a MarsComm.
    /// </summary>
    internal class Mars_Validity_StateHandler : Basic_Validity_StateHandler
    {
        /// <summary>
        /// Counts status polls in the current wait of states 5, 10 and 11; it is zeroed on each
        /// state change, so every wait times out on its own count.
        /// </summary>
        private int _iRetryCount;
        /// <summary>
        /// Counts eject retries while waiting in states 10 and 11 and picks the timeout tier there;
        /// it is reset only in state 9, so state 11 continues from the value state 10 left.
        /// </summary>
        private int _iRetryLongCount;

        /// <summary>
        /// Base poll count for all timeouts: 40 in state 5 and the middle tier, 40 / 3 = 13 by
        /// integer division for the short tier, 40 * 60 = 2400 for the long tier; with the 250 ms
        /// sleep per poll, 41 polls take at least about 10 seconds.
        /// </summary>
        private int _RetryBorder = 40;

        /// <summary>
        /// Latches once bit 0x02 is seen in state 5, so the insert timeout keeps counting even if
        /// that bit drops again before bit 0x04 appears.
        /// </summary>
        private bool _LsWasActive = false;

        /// <summary>
        /// Layout and print settings that PrintCardData reads for every card: text positions and
        /// zoom, extra text fragments, erase area and print energy.
        /// </summary>
        private VELSATO_GlobalConfig.PrinterMars _PrinterMars;
        public VELSATO_GlobalConfig.PrinterMars PrinterMars
        {
            get { return _PrinterMars; }
            set { _PrinterMars = value; }
        }

        public Mars_Validity_StateHandler()
            : base()
        {
            // Default settings, used until the PrinterMars property is assigned.
            _PrinterMars = new VELSATO_GlobalConfig.PrinterMars();

            // Cards come from the front slot, only print events reach the handlers, and the cycle
            // starts in the reset state; PrintCardData dereferences _vrf, so it has to be assigned
            // before a card reaches state 9.
            _InsertFromFrontSlot = true;
            MessageFilter = PrinterMessageEventArgs.PrinterMessageType.PrintEvent;
            _AutoState = 0;
            _vrf = null;
        }

        ~Mars_Validity_StateHandler()
        {
            _PrinterMars = null;
        }

        /// <summary>
        /// Restarts at state 0 with a cleared latch and zero Mifare offset; the closing
        /// PrinterState call requests the first status that StateHandler reacts to.
        /// </summary>
        protected override void StartCommand()
        {
            base.StartCommand();

            _AutoState = 0;
            _LsWasActive = false;
            (_printerDispatcher.Printer as MarsComm).SetMifareOffset(0);
            _printerDispatcher.PrinterState();
        }

        protected override void StopCommand()
        {
            // Aborts any running feed and ejects the card before the base class stop runs.
            _printerDispatcher.AbortFeed();
            _printerDispatcher.ExitCard();
            base.StopCommand();
        }

        protected override void ErrorHandler(Object sender, PrinterMessageEventArgs e)
        {
            // The log entries bracket the base handling, Close and Open, so the log shows how far
            // the reconnect got.
            LogToFile("ErrorHandler - Begin");
            base.ErrorHandler (sender, e);

            LogToFile("ErrorHandler - Close");
            _printerDispatcher.Close();

            LogToFile("ErrorHandler - Close/Open");
            _printerDispatcher.Open();

            LogToFile("ErrorHandler - after Open");
        }

        protected override void StateHandler(Object sender, PrinterMessageEventArgs e)
        {
            // Status messages are ignored while _bRun is not set.
            if (!_bRun)
            {
                return;
            }

            // Throttles polling to at most one step per 250 ms; this blocks the calling thread,
            // and all timeouts are counted in these polls.
            System.Threading.Thread.Sleep(250);

            // State 0 only clears the latch and counter and moves to state 4; no card action is
            // taken yet.
            if (_AutoState == 0)
            {
                _LsWasActive = false;
                _iRetryCount = 0;
                LogToFile("Reset");

                _AutoState = 4;		// Reset
                _printerDispatcher.PrinterState();			// und den Status vom Drucker holen
                return;
            }

            // Feeding starts only when no sensor bit is set; otherwise the card found in the path
            // is ejected and state 4 is polled again until the path is clear.
            if (_AutoState == 4)
            {
                // Wenn keine Lichtschranke belegt ist...
                if (e.Data[0] == 0)
                {
                    // zeige Dialog an
                    DoInfoTranslation("WaitForCard", PrinterFunc.Info, -1);

                    LogToFile("FeedCard");
                    (_printerDispatcher.Printer as MarsComm).SetMifareOffset(0);

                    // The Mifare offset is set back to 0 before every feed, including the re-feed
                    // after an insert timeout.
                    _printerDispatcher.FeedCardFromFrontSlot();		// starte das Einziehen

                    _iRetryCount = 0;		// und gib dem Drucker Zeit zum aktuallisieren (reset der LS)

                    _AutoState = 5; 	// Status des Drucker abfragen, bis die Karte eingezogen wurde
                    LogToFile("Wait for insert Teil 1");
                }
                else
                {
                    LogToFile("Exit Card");
                    _printerDispatcher.ExitCard();					// eventuell hängende Karten auswerfen.
                }

                _printerDispatcher.PrinterState();		// und den Status vom Drucker holen
                return;
            }

            // warte auf Kartenstatus
            if (_AutoState == 5)
            {
                // wenn die 2. Schranke belegt ist...
                if ((e.Data[0] & 0x04) != 0)
                {
                    // Bit 0x04 means the card has passed the second barrier; state 9 then waits
                    // for PrintCardData to find it fully inside.
                    UdpMessageCardInserted();
                    _AutoState = 9;
                    LogToFile("Wait for insert Teil 2");
                }
                else if (((e.Data[0] & 0x02) != 0) ||
                        _LsWasActive)
                {
                    // Example: bit 0x02 is seen at one poll and 0x04 never follows; at the 41st
                    // counting poll the count is 41 > 40, so the feed is aborted and restarted,
                    // and counter and latch are cleared.
                    _iRetryCount++;
                    _LsWasActive = true;
                    if (_iRetryCount > _RetryBorder)
                    {
                        _LsWasActive = false;
                        _iRetryCount = 0;
                        LogToFile("Card Insert Timeout!!!");
                        _printerDispatcher.AbortFeed();
                        (_printerDispatcher.Printer as MarsComm).SetMifareOffset(0);
                        _printerDispatcher.FeedCardFromFrontSlot();
                    }
                }
                else
                {
                    // With no barrier touched yet the count stays 0, so a slot waiting for a card
                    // never times out.
                    _iRetryCount = 0;
                }

                _printerDispatcher.PrinterState();		// und den Status vom Drucker holen
                return;
            }

            // drucke die Daten auf den Kartenrohling
            if (_AutoState == 9)
            {
                // PrintCardData acts only once bit 0x04 is clear, so while it is still set the
                // state stays 9 and is polled again; resetting _iRetryLongCount here gives the
                // following eject waits a fresh tier count.
                PrintCardData(e);
                _printerDispatcher.PrinterState();		// und den Status vom Drucker holen
                _iRetryLongCount = 0;
                return;
            }

            // warte, bis die Karte gedruckt wurde
            if (_AutoState == 10)
            {
                // Bit 0x02 set means the card has reached the front sensor; state 11 then waits
                // for it to be taken out.
                if ((e.Data[0] & 0x02) != 0)
                {
                    _iRetryCount = 0;
                    _AutoState = 11;
                    LogToFile("Card printed!");
                }
                else
                {
                    _iRetryCount++;
                    // Tiers by _iRetryLongCount: the first four ejects (counts 0 to 3) follow
                    // after 14 polls each, the next 297 (counts 4 to 300) after 41 polls each;
                    // past 300 the count stops growing and ejects repeat every 2401 polls.
                    if (_iRetryLongCount > 300)
                    {
                        if (_iRetryCount > _RetryBorder * 60)
                        {
                            LogToFile("FrontSensor NOT set- Card Exit Long-Timeout!!!");
                            _iRetryCount = 0;
                            LogToFile("FrontSensor NOT set - ExitCard sent to printer!!!");
                            _printerDispatcher.ExitCard();					// eventuell hängende Karten auswerfen.
                        }
                    }
                    else if (_iRetryLongCount > 3)
                    {
                        if (_iRetryCount > _RetryBorder)
                        {
                            _iRetryCount = 0;
                            LogToFile("FrontSensor NOT set- Card Exit Long-Timeout!!!");
                            _iRetryLongCount++;
                            LogToFile("FrontSensor NOT set - ExitCard sent to printer!!!");
                            _printerDispatcher.ExitCard();					// eventuell hängende Karten auswerfen.
                        }
                    }
                    else if (_iRetryCount > _RetryBorder / 3)
                    {
                        _iRetryCount = 0;
                        LogToFile("FrontSensor NOT set - Card Exit Short-Timeout!!!");
                        _iRetryLongCount++;
                        LogToFile("FrontSensor NOT set - ExitCard sent to printer!!!");
                        _printerDispatcher.ExitCard();					// eventuell hängende Karten auswerfen.
                    }

                }

                _printerDispatcher.PrinterState();		// und den Status vom Drucker holen
                return;
            }

            // warte, bis der Drucker wieder verriegelt ist...
            if (_AutoState == 11)
            {
                // A clear front sensor means the card was removed: the finish is reported, "-" is
                // passed as validity info and the cycle returns to state 0 for the next card.
                if ((e.Data[0] & 0x02) == 0)
                {
                    UdpMessageCardFinished();
                    DoInfoTranslation("CardPrinted", PrinterFunc.Info, -1);
                    base.DoInfo("-", PrinterFunc.PrintValidity, -1);
                    _AutoState = 0;
                    _iRetryCount = 0;
                }
                else
                {
                    // Same three-tier eject escalation as state 10, continuing from the
                    // _iRetryLongCount left there.
                    _iRetryCount++;
                    if (_iRetryLongCount > 300)
                    {
                        if (_iRetryCount > _RetryBorder * 60)
                        {
                            LogToFile("FrontSensor set - Card Exit Long-Timeout!!!");
                            _iRetryCount = 0;
                            LogToFile("FrontSensor set - ExitCard sent to printer!!!");
                            _printerDispatcher.ExitCard();					// eventuell hängende Karten auswerfen.
                        }
                    }
                    else if (_iRetryLongCount > 3)
                    {
                        if (_iRetryCount > _RetryBorder)
                        {
                            _iRetryCount = 0;
                            LogToFile("FrontSensor set - Card Exit Timeout!!!");
                            _iRetryLongCount++;
                            LogToFile("FrontSensor set - ExitCard sent to printer!!!");
                            _printerDispatcher.ExitCard();					// eventuell hängende Karten auswerfen.
                        }
                    }
                    else if (_iRetryCount > _RetryBorder / 3)
                    {
                        _iRetryCount = 0;
                        LogToFile("FrontSensor set - Card Exit Short-Timeout!!!");
                        _iRetryLongCount++;
                        LogToFile("FrontSensor set - ExitCard sent to printer!!!");
                        _printerDispatcher.ExitCard();					// eventuell hängende Karten auswerfen.
                    }
                }

                _printerDispatcher.PrinterState();		// und den Status vom Drucker holen
            }
        }

        /// <summary>
        /// Builds and sends the print job once bit 0x04 is clear; the ProcessCard result picks the
        /// path: 0 prints the validity date and extra fragments, -4 prints the invalid text and
        /// reports ExtendNotPossible, any other value only ejects with UnknownCard. All three paths
        /// end in state 10.
        /// </summary>
        protected override void PrintCardData(PrinterMessageEventArgs e)
        {
            // Stays 0 for results 0 and -4; only the remaining results set it to -1 and trigger
            // the eject below.
            int erg = 0;

            // wenn die Karte eingefahren ist...
            if ((e.Data[0] & 0x04) == 0)
            {
                int result = _vrf.ProcessCard();		// und Daten drucken, bearbeite dazu die Karte
                if (result == 0)
                {
                    // The expiry date is reported before the job is built; InitPrintData starts a
                    // new job that the AddText and AddPrintArea calls fill.
                    base.DoInfo(_vrf.ExpireDate, PrinterFunc.PrintValidity, -1);
                    DoInfoTranslation("PrintCard", PrinterFunc.Info, -1);
                    (_printerDispatcher.Printer as MarsComm).InitPrintData();
                    string ExpText;
                    // In short format both ExpireDate and ShortExpireDate must be non-empty,
                    // otherwise the invalid text is printed instead of a date.
                    if (_vrf.UseShortExpireDate == true)
                    {
                        if (_vrf.ExpireDate == string.Empty || _vrf.ShortExpireDate == string.Empty)
                        {
                            (_printerDispatcher.Printer as MarsComm).AddText(_vrf.TextInvalid, _PrinterMars.InvalidText.XPos, _PrinterMars.InvalidText.YPos, _PrinterMars.InvalidText.Landscape, _PrinterMars.InvalidText.Rotate180Degrees, _PrinterMars.InvalidText.TextXZoom, _PrinterMars.InvalidText.TextYZoom, _PrinterMars.InvalidText.TextPitch);
                            LogToFile("Print: " + _vrf.TextInvalid);
                        }
                        else
                        {
                            ExpText = _vrf.ShortExpireDate;
                            // The unlimited-card check compares ExpireDate even in short format;
                            // on a match the converted card text is printed in place of the date.
                            if (_vrf.ExpireDate == _vrf.UnlimitedCard.DatabaseValidityText)
                            {
                                ExpText = _vrf.UnlimitedCard.ConvertedCardText;
                            }
                            (_printerDispatcher.Printer as MarsComm).AddText(ExpText, _PrinterMars.ValidityText.XPos, _PrinterMars.ValidityText.YPos, _PrinterMars.ValidityText.Landscape, _PrinterMars.ValidityText.Rotate180Degrees, _PrinterMars.ValidityText.TextXZoom, _PrinterMars.ValidityText.TextYZoom, _PrinterMars.ValidityText.TextPitch);
                            LogToFile("Print: " + _vrf.ShortExpireDate);
                            
                            this.UdpMessageCardUpdated();
                        }
                    }
                    else
                    {
                        if (_vrf.ExpireDate == string.Empty)
                        {
                            (_printerDispatcher.Printer as MarsComm).AddText(_vrf.TextInvalid, _PrinterMars.InvalidText.XPos, _PrinterMars.InvalidText.YPos, _PrinterMars.InvalidText.Landscape, _PrinterMars.InvalidText.Rotate180Degrees, _PrinterMars.InvalidText.TextXZoom, _PrinterMars.InvalidText.TextYZoom, _PrinterMars.InvalidText.TextPitch);
                            LogToFile("Print: " + _vrf.TextInvalid);
                        }
                        else
                        {
                            ExpText = _vrf.ExpireDate;
                            if (_vrf.ExpireDate == _vrf.UnlimitedCard.DatabaseValidityText)
                            {
                                ExpText = _vrf.UnlimitedCard.ConvertedCardText;
                            }
                            (_printerDispatcher.Printer as MarsComm).AddText(ExpText, _PrinterMars.ValidityText.XPos, _PrinterMars.ValidityText.YPos, _PrinterMars.ValidityText.Landscape, _PrinterMars.ValidityText.Rotate180Degrees, _PrinterMars.ValidityText.TextXZoom, _PrinterMars.ValidityText.TextYZoom, _PrinterMars.ValidityText.TextPitch);
                            LogToFile("Print: " + _vrf.ExpireDate);

                            this.UdpMessageCardUpdated();
                        }
                    }

                    // Each fragment prints FixText followed by the value whose Name matches it,
                    // taken from the first source present: MacroProc, else DatabaseWebService,
                    // else OdbcConnection. The first matching entry wins; with no match only
                    // FixText is printed, so FixText "No. " with a matching value "123" prints
                    // "No. 123".
                    foreach (MarsTextFragment marsTextFragment in _PrinterMars.AdditionalText)
                    {
	                    string SqlDataText = "";
	                    

	        	        // Macro-Funktionen im Datenfeld auswerten...
				        if (_vrf.MacroProc != null) {
		                    foreach (BasicTypeEntry bite in _vrf.MacroProc.DataList) {
			                    if (bite.Name == marsTextFragment.Name) {
				                    SqlDataText = bite.GetValueString();
				                    break;
			                    }
		                    }
		                }
		                else
        		        {
        			        if (_vrf.DatabaseWebService != null) {
		                        foreach (RecordItem ri in _vrf.DatabaseWebService.QueryData) {
			                        if (ri.Name == marsTextFragment.Name) {
				                        SqlDataText = ri.Value;
				                        break;
			                        }
		                        }
			                }
			                else
        			        {
		                        foreach (ODBC_Result res in _vrf.OdbcConnection.Result ) {
			                        if (res.Name == marsTextFragment.Name ) {
				                        SqlDataText = res.String;
				                        break;
			                        }
		                        }
			                }
		                }

                        (_printerDispatcher.Printer as MarsComm).AddText(marsTextFragment.FixText + SqlDataText, marsTextFragment.XPos, marsTextFragment.YPos, marsTextFragment.Landscape, marsTextFragment.Rotate180Degrees, marsTextFragment.TextXZoom, marsTextFragment.TextYZoom, marsTextFragment.TextPitch);
                    }

                    (_printerDispatcher.Printer as MarsComm).AddPrintArea(_PrinterMars.EraseXStart, _PrinterMars.EraseXEnd, _PrinterMars.EraseYStart, _PrinterMars.EraseYEnd);
                    // The erase area is added after all texts, then the energy is set, and
                    // PrintCard sends the job last.
                    _printerDispatcher.SetPrintEnergy(_PrinterMars.PrintEnergy);
                    _printerDispatcher.PrintCard();

                    // Zeroed so the state 10 wait starts its count fresh.
                    _iRetryCount = 0;		// und gib dem Drucker Zeit zum aktuallisieren (reset der LS)
                    _AutoState = 10;		// zum auswerfen der (gedruckten) Karte warten 
                }
                else if (result == -4) 		// Karte laesst sich nicht mehr verlängern
                {
                    (_printerDispatcher.Printer as MarsComm).InitPrintData();
                    (_printerDispatcher.Printer as MarsComm).AddText(_vrf.TextInvalid, _PrinterMars.InvalidText.XPos, _PrinterMars.InvalidText.YPos, _PrinterMars.InvalidText.Landscape, _PrinterMars.InvalidText.Rotate180Degrees, _PrinterMars.InvalidText.TextXZoom, _PrinterMars.InvalidText.TextYZoom, _PrinterMars.InvalidText.TextPitch);
                    // This path prints only the invalid text, without the extra fragments, but the
                    // card still goes through printing and on to state 10.
                    LogToFile("Print: " + _vrf.TextInvalid);
                    this.UdpMessageError(PrinterErrors.ExtendNotPossible, "");

                    (_printerDispatcher.Printer as MarsComm).AddPrintArea(_PrinterMars.EraseXStart, _PrinterMars.EraseXEnd, _PrinterMars.EraseYStart, _PrinterMars.EraseYEnd);
                    _printerDispatcher.SetPrintEnergy(_PrinterMars.PrintEnergy);
                    _printerDispatcher.PrintCard();

                    _iRetryCount = 0;		// und gib dem Drucker Zeit zum aktuallisieren (reset der LS)
                    _AutoState = 10;		// zum auswerfen der (gedruckten) Karte warten 
                }
                else
                {
                    erg = -1;
                }

                // No job is built here; the card is ejected directly, and state 10 then waits for
                // it at the front sensor just like a printed card.
                if (erg != 0)
                {
                    this.UdpMessageError(PrinterErrors.UnknownCard, "");
                    DoInfoTranslation("NoValidCard", PrinterFunc.Info, -1);
                    LogToFile("Keine gültige Karte - Karte wird ausgeworfen...");
                    _printerDispatcher.ExitCard();					// eventuell hängende Karten auswerfen.
                    
                    _iRetryCount = 0;		// und gib dem Drucker Zeit zum aktuallisieren (reset der LS)
                    _AutoState = 10;		// und zum auswerfen der Karte warten 
                    LogToFile("Wait for card exit - Teil 1!");
                }
            }
        }
    }
}
