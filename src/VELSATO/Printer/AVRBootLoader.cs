/*
 * Downloads a firmware file to an AVR boot loader over a printer connection, either through a
 * PrinterDispatcher or a BasicPrinter directly. AvrBootloaderProgram loads an Intel HEX file and
 * calls StartPrintJob; that hooks the message event and calls StartCommand, which sends the first
 * command. Each answer the base class takes from its queue on the work timer then reaches
 * StateHandler, which picks a handler by _AutoState: Start, Sync, Type, Version, Erase, Data and
 * Exit. A handler checks the answer and either advances _AutoState and sends the next command, or
 * resends its own command up to five times before stopping the job with a reason in _ErrorMessage.
 * Files with 32-bit addresses (UC3) go one frame per acknowledged answer, while other files go in
 * one pass from SendDataBytesAT. Progress is reported through ProgressChanged.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Timers;
using VELSATO;
using VELSATO.Printer;


namespace VELSATO.Printer
{
    /// <summary>
    /// Loader for the AVR boot loader
    /// </summary>
    public class AVRBootLoader : BasicPrinterState
    {
        #region Internal class
        /// <summary>
        /// Currently used boot state
        /// </summary>
        private enum BootState
        {
            /// <summary>
            /// These values are stored in _AutoState, and the handlers advance with _AutoState++,
            /// so the numbers must stay consecutive and in protocol order.
            /// </summary>
            Boot_Start = 0,
            Boot_Sync = 1,
            Boot_Type = 2,
            Boot_Version = 3,
            Boot_Erase = 4,
            Boot_Data = 5,
            Boot_Exit = 6
        }

        /// <summary>
        /// Receives 0 when a download starts and 0 to 100 while data is sent; ErrorHandler passes
        /// -1 from the tenth error answer on.
        /// </summary>
        public delegate void ProgressChangedEventHandler(int ProgressPercent);

        #endregion Internal class

        #region Definitions

        /// <summary>
        /// Leads the four-byte start sequence in SendBootloaderStart.
        /// </summary>
        private const byte ESCAPE = 27;
        /// <summary>
        /// Acknowledge byte from the boot loader; the erase and data handlers compare Data[0] with
        /// it.
        /// </summary>
        private const byte CR = 13;
        private const int TIMEOUT = 300;
        private const int TIMEOUTP = 4000;
        private const int STARTWAIT = 200;
        /// <summary>
        /// Page size in 16-bit words: byte addresses are divided by 2*PAGESIZE to get the page, so
        /// one page spans 256 bytes. Example: byte address 0x0300 is page 3, whose start word
        /// address is 3*128 = 384.
        /// </summary>
        private const int PAGESIZE = 128;
        private const uint MAXFLASH = 262144;

        #endregion Definitions

        #region Vars

        private int _BytesWritten;
        /// <summary>
        /// AvrBootloaderProgram clears it, and the step that fails sets it. StopCommand passes it
        /// to DoInfo whenever the job stops.
        /// </summary>
        private string _ErrorMessage;
        /// <summary>
        /// Only Send and SendCommand read or change it; while it is zero, no echo byte is read
        /// back.
        /// </summary>
        private int Echocount;
        /// <summary>
        /// Running CRC over every byte that passes through Send, updated by UpdateCrc.
        /// </summary>
        private ushort Crc;
        /// <summary>
        /// Replaced on each AvrBootloaderProgram call. Its Is32BitAddress flag decides between the
        /// UC3 path and the AT path in the erase and data handlers.
        /// </summary>
        private IntelHexFile _HexFile;

        /// <summary>
        /// aktuelle Datenzeile für UC3 Loader
        /// </summary>
        private int _ActualHexFileLine;

        /// <summary>
        /// Splits a UC3 address change over two answers: at 0 the upper half goes out with 'B', and
        /// at 1 the lower half goes out with 'A', after which the address counts as current.
        /// </summary>
        int _InternalStep;
        /// <summary>
        /// The last percent sent through ProgressChanged, so the same value is not reported twice.
        /// </summary>
        int _LastProgress;
        /// <summary>
        /// Percent of HEX lines handled on the UC3 path. It is set to 100 at the end-of-file
        /// record.
        /// </summary>
        int _CurrentProgress;
        /// <summary>
        /// The byte address the loader writes next on the UC3 path. StartCommand sets it to
        /// 0xFFFFFFFF, so the first data record always differs from it and sends its address first.
        /// </summary>
        UInt32 _ActualAddress;

        /// <summary>
        /// Counts unexpected answers in the current state. A handler resets it on success and stops
        /// the job once it exceeds 5, so each state gets its first try plus up to five resends.
        /// </summary>
        int _Retry;
        /// <summary>
        /// Counts answers that carried an error number. While it is above zero, StateHandler only
        /// answers with 'r' until an answer starting with 'r' clears it.
        /// </summary>
        int _Error;

		/// <summary>
		/// Version of the VELSATO boot loader
		/// </summary>
        int _LoaderVersion;

        private string sFilename = "";

        #endregion Vars
			
        #region Events

		#region Var
        /// <summary>
        /// Backing delegate for ProgressChanged; it is invoked only after a null check.
        /// </summary>
        ProgressChangedEventHandler _ProgressChanged;
		#endregion Var
		
		#region Events
        /// <summary>
        /// Add and remove rebuild the delegate list and swap it in with
        /// Interlocked.CompareExchange, so handlers subscribed from several threads at once are not
        /// lost.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged
        {
            add
            {
                ProgressChangedEventHandler handler = this._ProgressChanged;
                ProgressChangedEventHandler obj;

                do
                {
                    obj = handler;
                    ProgressChangedEventHandler value2 = 
                        (ProgressChangedEventHandler)Delegate.Combine(obj, value);
                    // CompareExchange returns the value it found. If that is not obj, another
                    // thread changed the list in between, and the loop combines again with the
                    // newer list.
                    handler = System.Threading.Interlocked.CompareExchange<ProgressChangedEventHandler>(ref this._ProgressChanged, value2, obj);
                }
                while (handler != obj);
            }
            remove
            {
                ProgressChangedEventHandler handler = this._ProgressChanged;
                ProgressChangedEventHandler obj;

                do
                {
                    obj = handler;
                    ProgressChangedEventHandler value2 = 
                        (ProgressChangedEventHandler)Delegate.Remove(obj, value);
                    handler = System.Threading.Interlocked.CompareExchange<ProgressChangedEventHandler>(ref this._ProgressChanged, value2, obj);
                }
                while (handler != obj);
            }
        }
		#endregion Events
			
        #endregion Events

        #region Properties

        public int BytesWritten
        {
            get { return _BytesWritten; }
        }

        /// <summary>
        /// Reason for the last stop, or empty if no step has failed since AvrBootloaderProgram.
        /// </summary>
        public string ErrorMessage
        {
            get { return _ErrorMessage; }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// The base constructor has already started the work timer before this body runs. The
        /// filter chosen here is the only message type that HandlePrinterMessage passes to
        /// StateHandler, and a filter of msgNONE would make each queued answer throw.
        /// </summary>
        public AVRBootLoader()
        {
            MessageFilter = PrinterMessageEventArgs.PrinterMessageType.msgCXone;
            _AutoState = (int)BootState.Boot_Start;

            // With false, an answer carrying an error number goes only to ErrorHandler and never
            // to StateHandler, so such an answer cannot advance the state.
            _HandleStateAfterError = false;
            _ProgressChanged = null;
        }
	#endregion Constructor

	#region Public Functions
        #region AvrBootloaderProgram()

        /// <summary>
        /// Start die Übertragung der Datei
        /// </summary>
        /// <param name="sFilename"></param>
        /// <returns></returns>
        public int AvrBootloaderProgram(string sFilename)
        {
            // Returns 0 once the job is started, -1 if the file does not exist and -2 if loading
            // it threw. On a nonzero result _ErrorMessage holds the reason and nothing is sent.
            int iErr = 0;

            // Merke Dateinamen
            this.sFilename = sFilename;

            // Erzeuge HEX Datei
            _HexFile = new IntelHexFile();

            // Cleared first so that HandleBootErase can tell whether a later failure left its own
            // text.
            _ErrorMessage = "";

            // Datei existiert
            if (System.IO.File.Exists(sFilename) == false)
            {
                _ErrorMessage = string.Format("Die Datei '{0}' existiert nicht", sFilename);
                iErr = -1;
            }

            // Each step runs only while iErr is still 0, so a missing file skips the load.
            if (iErr == 0)
            {
                try
                {
                    // Ganze Datei in Intel HEX Datei
                    _HexFile.LoadFile(sFilename);
                }
                catch (Exception exc)
                {
                    _ErrorMessage = String.Format("Fehler '{0}' beim Laden der Datei", exc.Message);
                    iErr = -2;
                }
            }

            if (iErr == 0)
            {
                // StartPrintJob hooks the message event, flushes the receive buffer and calls
                // StartCommand. The rest of the download runs from the work timer, so this method
                // returns before any data is sent.
                StartPrintJob();
            }

            return iErr;
        }

        #endregion AvrBootloaderProgram()
	#endregion Public Functions

	#region State Handling
        #region StartCommand, StopCommand
        /// <summary>
        /// Start command
        /// </summary>
        protected override void StartCommand()
        {
            // Re-Try Versuche auf null setzen
            _Retry = 0;
            // Every start resets all counters and the position in the file, because the same
            // instance can be started again after a stop.
            _Error = 0;
            _AutoState = (int)BootState.Boot_Start;

            // no address
            _ActualAddress = 0xFFFFFFFF;
            // With 0, the first address change begins with the upper-half frame.
            _InternalStep = 0;

            // start at the line in HEX DAta
            _ActualHexFileLine = 0;

            #region sent no progress
            // Reports 0 before the first command, so a listener starts from an empty bar.
            if (_ProgressChanged != null)
            {
                _ProgressChanged(0);
            }
            #endregion sent no progress

            // The answer to this sequence arrives later through StateHandler in Boot_Start.
            SendBootloaderStart();

        }

        /// <summary>
        /// Stop command
        /// </summary>
        protected override void StopCommand()
        {
            #region sent message ...
            // Runs after StopPrintJob has cleared _bRun and unhooked the event, so the message
            // goes out on every stop, failed or not.
            this.DoInfo(_ErrorMessage, PrinterFunc.pfLoader);
            #endregion sent message ...
            base.StopCommand();
        }

        #endregion StartCommand, StopCommand


        #region ErrorHandler, StateHandler
        /// <summary>
        /// Error handling for statemachine
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ErrorHandler(object sender, PrinterMessageEventArgs e)
        {
            base.ErrorHandler(sender, e);

            _Error++;

            // The first nine error answers each send 'r'. From the tenth on, ProgressChanged gets
            // -1 and nothing more is sent, while _Error keeps counting.
            if (_Error < 10)
            {
                SendResetBuffers();
            }
            else
            {
                if (_ProgressChanged != null)
                {
                    _ProgressChanged(-1);
                }
            }
        }

        /// <summary>
        /// Statemachine handling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void StateHandler(object sender, PrinterMessageEventArgs e)
        {
            // Answers still queued after StopPrintJob are dropped here.
            if (!_bRun)
                return;

            base.StateHandler(sender, e);

            #region check for error
            // During an error phase, every answer gets another 'r'. An answer starting with 'r'
            // also clears _Error. The current state is not changed either way.
            if (_Error > 0)
            {
                if (e.Data[0] != 'r')
                {
                    SendResetBuffers();
                }
                else
                {
                    SendResetBuffers();
                    _Error = 0;
                }
                return;
            }
            #endregion check for error

            #region Boot_Start
            // Exactly one handler runs per answer. The returns stop a state that a handler just
            // advanced from being handled again with the same answer.
            if (_AutoState == (int)BootState.Boot_Start)
            {
                HandleBootStart(e);
                return;
            }
            #endregion Boot_Start

            #region Boot_Sync
            /* check sync */
            if (_AutoState == (int)BootState.Boot_Sync)
            {
                HandleBootSync(e);
                return;
            }
            #endregion Boot_Sync

            #region Boot_Type
            /* check loader type */
            if (_AutoState == (int)BootState.Boot_Type)
            {
                HandleBootType(e);
                return;
            }
            #endregion Boot_Type

            #region Boot_Version
            /* check loader version */
            if (_AutoState == (int)BootState.Boot_Version)
            {
                HandleBootVersion(e);
                return;
            }
            #endregion Boot_Version

            #region Boot_Erase
            /* Chip Erase */
            if (_AutoState == (int)BootState.Boot_Erase)
            {
                HandleBootErase(e);
                return;
            }
            #endregion Boot_Erase

            #region Boot_Data
            /* Data */
            if (_AutoState == (int)BootState.Boot_Data)
            {
                HandleBootDataSend(e);
                return;
            }
            #endregion Boot_Data

            #region Boot_Exit
            /* Exit */
            if (_AutoState == (int)BootState.Boot_Exit)
            {
                HandleBootExit(e);
                return;
            }
            #endregion Boot_Exit

        }
        #endregion ErrorHandler, StateHandler

        #region Handle..
        #region HandleBootStart
        /// <summary>
        /// Looks for the boot loader's banner text in the answer to the start sequence. A match
        /// moves to Boot_Sync and sends 'Q'; otherwise the start sequence is resent.
        /// </summary>
        private void HandleBootStart(PrinterMessageEventArgs e)
        {
            if (e.Message.Contains("DRALEFEN-UBOOT"))
            {
                _Retry = 0;
                _AutoState++;
                /* Sync with AVR */
                SendSyncWithMCU();

            }
            else
            {
                _Retry++;
                if (_Retry > 5)
                {
                    _ErrorMessage = "FEHLER: VELSATO Bootloader kann nicht gestartet werden!";
                    StopPrintJob();
                }
                else
                {
                    /* retry */
                    SendBootloaderStart();
                }
            }
        }
        #endregion HandleBootStart

        #region Handle Boot states
        /// <summary>
        /// Sync answer handle
        /// </summary>
        /// <param name="e"></param>
        private void HandleBootSync(PrinterMessageEventArgs e)
        {
            // Any answer whose text contains 'Q' counts as the sync reply, and the next step asks
            // for the loader type with 'S'.
            if (e.Message.Contains("Q"))
            {
                _Retry = 0;
                _AutoState++;
                SendCheckBootloadertype();
            }
            else
            {
                _Retry++;
                if (_Retry > 5)
                {
                    _ErrorMessage = "FEHLER: VELSATO Bootloader kann nicht synchronisiert werden!";
                    StopPrintJob();
                }
                else
                {
                    /* retry */
                    SendSyncWithMCU();
                }
            }
        }

        /// <summary>
        /// Check for bootloader type
        /// </summary>
        /// <param name="e"></param>
        private void HandleBootType(PrinterMessageEventArgs e)
        {
            // The same banner as in Boot_Start is expected, this time as the answer to 'S'.
            if (e.Message.Contains("DRALEFEN-UBOOT"))
            {
                _Retry = 0;
                _AutoState++;
                SendCheckVersion();
            }
            else
            {
                _Retry++;
                if (_Retry > 5)
                {
                    _ErrorMessage = "FEHLER: Nicht im VELSATO Bootloader!";
                    StopPrintJob();
                }
                else
                {
                    /* retry */
                    SendCheckBootloadertype();
                }
            }
        }

        /// <summary>
        /// Handle boot version
        /// </summary>
        /// <param name="e"></param>
        private void HandleBootVersion(PrinterMessageEventArgs e)
        {
            // The version sets the UC3 frame format in SendDataUC3Line: 1 sends frames without a
            // checksum, and 2 appends one. "01" is tested first, so a text containing both strings
            // counts as version 1.
            if (e.Message.Contains("01"))
            {
                _Retry = 0;
                /* Bootloader V1 */
                _LoaderVersion = 1;
                _AutoState++;
                SendChipErase();

            }
            else if (e.Message.Contains("02"))
            {
                _Retry = 0;
                /* Bootloader V2 */
                _LoaderVersion = 2;
                _AutoState++;
                SendChipErase();

            }
            else
            {
                _Retry++;
                if (_Retry > 5)
                {
                    _ErrorMessage = "FEHLER: Unbekannte Bootloader-Version!";
                    StopPrintJob();
                }
                else
                {
                    /* retry */
                    SendCheckVersion();
                }
            }
        }

        /// <summary>
        /// Automatic states while erase chip ...
        /// </summary>
        /// <param name="e"></param>
        private void HandleBootErase(PrinterMessageEventArgs e)
        {
            /* Received CR? */
            if (e.Data[0] == CR)
            {
                /* Are we in the UC3 boot mode */
                if (_HexFile.Is32BitAddress)
                {
                    /* Send HEX data to AVR */
                    int iResult = SendDataBytesUC3();
                    // On the UC3 path, the first frame goes out right after the erase CR. A result
                    // of 0 or more moves to Boot_Data, where each following CR sends the next
                    // frame.
                    if (iResult >= 0)
                    {
                        _Retry = 0;
                        _AutoState++;
                    }
                    else if (iResult < 0)
                    {
                        /* Error */
                        StopPrintJob();
                    }
                }
                else
                {
                    // The AT loader sends the whole file in one call and waits for each CR
                    // itself; only the exit command is left for the state machine. Not every
                    // failure in it names itself, so one without a message gets the general one.
                    if (SendDataBytesAT() == 0)
                    {
                        // Set directly rather than incremented, because Boot_Data lies in between
                        // and the AT data has already been sent.
                        _AutoState = (int)BootState.Boot_Exit;
                        SendBootloaderExit();
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(_ErrorMessage))
                            _ErrorMessage = "FEHLER: Programm kann nicht gesendet werden!";
                        StopPrintJob();
                    }
                }
            }
            else
            {
                // Any answer whose first byte is not CR counts as a failed erase and sends 'e'
                // again.
                _Retry++;

                if (_Retry > 5)
                {
                    _ErrorMessage = "FEHLER: Chip kann nicht gelöscht werden!";
                    StopPrintJob();
                }
                else
                {
                    SendChipErase();
                }
            }

        }

        /// <summary>
        /// Handles states of data transmission
        /// </summary>
        /// <param name="e"></param>
        private void HandleBootDataSend(PrinterMessageEventArgs e)
        {
            // Only the UC3 path reaches Boot_Data, because the AT path jumps from the erase state
            // to Boot_Exit. A CR for a non-UC3 file therefore does nothing here.
            if (e.Data[0] == CR)
            {
                #region Data sent correctly from printer to the boot loader

                /* Are we in the UC3 boot mode */
                if (_HexFile.Is32BitAddress)
                {
                    #region UC3 ...
                    // Each CR acknowledges the previous frame, so the retry count starts over
                    // before the next frame is sent.
                    _Retry = 0;

                    /* Send HEX data to AVR */
                    int iResult = SendDataBytesUC3();

                    // 0 means the end-of-file record was reached, so the state moves to Boot_Exit
                    // and 'E' is sent. A result of 1 needs nothing here, because the next CR sends
                    // the following frame.
                    if (iResult == 0)
                    {
                        #region Transmission Ready
                        _Retry = 0;
                        _AutoState++;

                        /* VELSATO Kommando */
                        this.SendBootloaderExit();

                        // Blocks the timer thread for half a second. The base class stops the work
                        // timer while an answer is handled, so no other answer is processed in
                        // this time.
                        System.Threading.Thread.Sleep(500);

                        // SendDataBytesUC3 sets 100 after its own progress report, so the final
                        // 100 is reported from here.
                        if (_CurrentProgress != _LastProgress)
                        {
                            _LastProgress = _CurrentProgress;
                            if (_ProgressChanged != null)
                                _ProgressChanged(_CurrentProgress);
                        }

                        #endregion Transmission Ready
                    }
                    else if (iResult < 0)
                    {
                        #region Error
						/* Error */
                        StopPrintJob();
                        #endregion Error
                    }
                    else if (iResult > 0)
                    {
                        /* Nacha +4 Bytes */

                    #endregion UC3 ...
                    }
                }

                #endregion Data sent correctly

            }
            else
            {

                #region Data sent with error from printer to bootloader
                // An answer whose first byte is not CR counts as a failed frame. Up to five
                // resends follow, and the sixth failure stops the job.
                _Retry++;
                if (_Retry <= 5)
                {
                    #region resend data
                    /* Are we in the UC3 boot mode */
                    if (_HexFile.Is32BitAddress)
                    {
                        #region resend UC3 data
                        _ActualHexFileLine--;

                        /* Send HEX data to AVR */
                        int iResult = SendDataBytesUC3();

                        // Same end handling as for an acknowledged frame.
                        if (iResult == 0)
                        {
                            #region Transmission Ready with UC3 retry
                            _Retry = 0;
                            _AutoState++;

                            /* VELSATO Kommando */
                            this.SendBootloaderExit();

                            System.Threading.Thread.Sleep(500);

                            if (_CurrentProgress != _LastProgress)
                            {
                                _LastProgress = _CurrentProgress;
                                if (_ProgressChanged != null)
                                    _ProgressChanged(_CurrentProgress);
                            }
                            #endregion Transmission Ready with UC3 retry
                        }
                        else if (iResult < 0)
                        {
                            #region Error (UC3 retry)
							/* Error */
                            StopPrintJob();
                            #endregion Error (UC3 retry)
                        }
                        else if (iResult > 0)
                        {
                            /* Nacha +4 Bytes */

                        }
                        #endregion resend UC3 data
                    }
                    #endregion resend data
                }
                else
                {
                    // Reached on the sixth answer in a row in Boot_Data whose first byte is not
                    // CR.
                    _ErrorMessage = "FEHLER: Programm kann nicht gesendet werden!";
                    StopPrintJob();
                }

                #endregion Data sent with error from printer to bootloader
            }
        }

        /// <summary>
        /// Handles states of exiting the boot loader
        /// </summary>
        /// <param name="e"></param>
        private void HandleBootExit(PrinterMessageEventArgs e)
        {
            // Every answer in Boot_Exit sends 'E' again. There is no state after this one, and
            // _bRun stays true until StopPrintJob is called.
            SendBootloaderExit();
        }
        #endregion Handle Boot states
        #endregion Handle..
	#endregion State Handling

	#region Communication Handling
        #region SendDataBytesAT
        /// <summary>
        /// Sends the whole file in one call on the timer thread and returns 0 or the first negative
        /// code. Addresses go to the loader as word addresses (byte address / 2), and data goes one
        /// 16-bit word at a time.
        /// </summary>
        int SendDataBytesAT()
        {
            int iErr;

            UInt32 iAdress;
            UInt32 iNewAdress;

            int lastPercent = 0;
            int Percent = 0;

			#region Send Start Adress
			// 'A' followed by two zero bytes sets word address 0 before the first record.
			SendCommand((byte)'A');  // Send Start Adress

			/* Set start adress */
			SendCommand(0x00);
			SendCommand(0x00);
			#endregion Send Start Adress

			// Byte address the loader writes next; it starts at 0 to match the address just sent.
			iAdress = 0;

			for (int i = 0; i < _HexFile.HexFileLines.Count; i++)
			{
				#region Show progress
				/* Show progress */
				Percent = (int)((((float)i / (float)(_HexFile.HexFileLines.Count))) * 100);
				// Example: with 200 lines, i = 3 gives 1.5, which the cast truncates to 1. A
				// report goes out only when this integer changes.
				if (Percent != lastPercent)
				{
					lastPercent = Percent;
                    if(_ProgressChanged != null)
    					_ProgressChanged(Percent);
				}
				
				// Yields the rest of the time slice to other ready threads.
				Thread.Sleep(0);
				#endregion Show progress
				
				/* Bearbeitung der Zeile */
				switch (_HexFile.HexFileLines[i].RecordType)
				{
					// Address and start records are ignored, so this path uses only the 16-bit
					// offsets of the data records.
					case IntelHexFile.eRecordType.ExtendedSegmentAddressRecord:
						/* not used  */
						break;
					case IntelHexFile.eRecordType.StartSegmentAddressRecord:
						/* not used  */
						break;
					case IntelHexFile.eRecordType.ExtendedLinearAddressRecord:
						/* not used  */
						break;
					case IntelHexFile.eRecordType.StartLinearAddressRecord:
						/* not used  */
						break;

					case IntelHexFile.eRecordType.DataRecord:     /* data ... */
						/* Adresssprung? */
						if (iAdress != _HexFile.HexFileLines[i].Address)
						{
							// On a jump into another page, the partly filled current page is
							// written first: its start word address is sent, then 'm', then the
							// current word address again. Example: iAdress 0x0100 (page 1) jumping
							// to 0x0400 (page 4) sends 128, writes the page, sends 0x80, then
							// sends 0x200 for the new record.
							iNewAdress = iAdress / (2 * PAGESIZE);

							if (iNewAdress != _HexFile.HexFileLines[i].Address / (2 * PAGESIZE))
							{
								/* Neue Page Adresse senden */
								iErr = SendAdress((UInt32)(iNewAdress * PAGESIZE));
								/* Page schreiben */
								if (iErr != 0)
									return iErr;
								iErr = SendWritePage();
								if (iErr != 0)
									return iErr;

								/* Page Zeile setzen */
								iErr = SendAdress(iAdress / 2);
								if (iErr != 0)
									return iErr;
							}

							/* Adresse senden */
							iErr = SendAdress(_HexFile.HexFileLines[i].Address / 2);
							if (iErr != 0)
								return iErr;
							// The inner loop counts on from the record's own address.
							iAdress = _HexFile.HexFileLines[i].Address;
						}

						// Two bytes go out per step, low byte first. Example: iAdress 0x00FE is in
						// page 0 and becomes 0x0100 (page 1), so word address 0 is sent, the page
						// is written and 0x80 is sent.
						for (int x = 0; x < _HexFile.HexFileLines[i].NumBytes; x += 2)
						{
							/* Daten an Drucker senden */
							iErr = SendDataAT(_HexFile.HexFileLines[i].Data[x], _HexFile.HexFileLines[i].Data[x + 1]);
							if (iErr != 0)
								return iErr;

							iNewAdress = iAdress / (2 * PAGESIZE);
							iAdress = iAdress + 2;
							if (iNewAdress != (iAdress / (2 * PAGESIZE)))
							{
								/* Neue Page Adresse senden */
								iErr = SendAdress((UInt32)(iNewAdress * PAGESIZE));
								/* Page schreiben */
								if (iErr != 0)
									return iErr;
								iErr = SendWritePage();
								if (iErr != 0)
									return iErr;

								/* Page Zeile setzen */
								iErr = SendAdress(iAdress / 2);
								if (iErr != 0)
									return iErr;
							}
						}
						break;

					// Writes the page that holds iAdress, the address after the last data word,
					// then sends the word address of iAdress + 2.
					case IntelHexFile.eRecordType.EndOfFileRecord:  
						
						/* end of file ... */
						iNewAdress = iAdress / (2 * PAGESIZE);
						
						iAdress = iAdress + 2;

						/* Neue Page Adresse senden */
						iErr = SendAdress((UInt32)(iNewAdress * PAGESIZE));
							
						/* Page schreiben */
						if (iErr != 0) return iErr;
						iErr = SendWritePage();
						if (iErr != 0) return iErr;

						/* Page Zeile setzen */
						iErr = SendAdress(iAdress / 2);
						if (iErr != 0) return iErr;
						break;
					// Any other record type ends the send with -50.
					default:  /* Illegal Recordtype */
						_ErrorMessage = "FEHLER: Unbekannter Befehl!";
						return (-50);
				}
			}

			// Reports 100 after the loop unless the last report was already 100.
			Percent = 100;

			/* Show progress */
			if (Percent != lastPercent)
			{
				lastPercent = Percent;
                if (_ProgressChanged != null)
                    _ProgressChanged(Percent);
			}
			Thread.Sleep(0);
			return 0;
		}
	#endregion SendDataBytesAT

        #region SendDataBytesUC3
        /// <summary>
        /// Sends at most one frame per call and returns, so each frame waits for its CR through
        /// StateHandler. Non-data records are skipped inside the loop without sending. Returns 1
        /// for more to come, 0 at end of file, -50 for an unknown record type and the send error of
        /// a line that could not be sent.
        /// </summary>
        int SendDataBytesUC3()
		{
			int iResult = 0;

			while (true)
			{
				/* Show progress */
				_CurrentProgress = (int)(((float)_ActualHexFileLine / (float)(_HexFile.HexFileLines.Count)) * 100);
				if (_CurrentProgress != _LastProgress)
				{
					_LastProgress = _CurrentProgress;
                    if (_ProgressChanged != null)
                        _ProgressChanged(_CurrentProgress);
				}

				/* Bearbeitung der Zeile */
				switch (_HexFile.HexFileLines[_ActualHexFileLine].RecordType)
				{
					// _ActualAddress differs on the first record and after any gap. The address
					// then goes out in two frames, one per call, and the line itself is sent on a
					// third call.
					case IntelHexFile.eRecordType.DataRecord:     /* data ... */
						/* Adresssprung? */
						if (_ActualAddress != _HexFile.HexFileLines[_ActualHexFileLine].Address)
						{
							switch (_InternalStep)
							{
								case 0:
									iResult = SendHAdress(_HexFile.HexFileLines[_ActualHexFileLine].Address);
									_InternalStep++;
									break;
								case 1:
									iResult = SendAdress(_HexFile.HexFileLines[_ActualHexFileLine].Address);
									_ActualAddress = _HexFile.HexFileLines[_ActualHexFileLine].Address;
									_InternalStep = 0;
									break;
							}
							/* address sent, wait for answer */
							iResult = 1;
							return (iResult);
						}
						iResult = SendDataUC3Line(_HexFile.HexFileLines[_ActualHexFileLine].Data, _HexFile.HexFileLines[_ActualHexFileLine].NumBytes);
						if (iResult < 0)
						{
							_ErrorMessage = "FEHLER: Daten konnten nicht gesendet werden!";
							return (iResult);
						}
						// Advancing by NumBytes lets a record that starts right after this one
						// skip the address frames. Example: 16 bytes at 0x80000000 leave
						// 0x80000010, so a next record at 0x80000010 sends only data.
						_ActualAddress += (uint)_HexFile.HexFileLines[_ActualHexFileLine].NumBytes;
						_ActualHexFileLine++;
						/* no error  */
						iResult = 1;
						return (iResult);

					case IntelHexFile.eRecordType.EndOfFileRecord:  /* end of file ... */
						_CurrentProgress = 100;
						/* no error  */
						iResult = 0;
						_ActualHexFileLine++;
						return (iResult);
					// A skipped record advances the line, and the while loop goes on to the next
					// line in the same call.
					case IntelHexFile.eRecordType.ExtendedSegmentAddressRecord:
						_ActualHexFileLine++;
						/* not used  */
						break;
					case IntelHexFile.eRecordType.StartSegmentAddressRecord:
						_ActualHexFileLine++;
						/* not used  */
						break;
					case IntelHexFile.eRecordType.ExtendedLinearAddressRecord:
						_ActualHexFileLine++;
						/* no error  */
						break;
					case IntelHexFile.eRecordType.StartLinearAddressRecord:
						_ActualHexFileLine++;
						/* no error  */
						break;
					default:
						 /* Illegal Recordtype */
						_ErrorMessage = "FEHLER: Unbekannter Befehl!";
						iResult = (-50);
						_ActualHexFileLine++;
						return (iResult);
				}             
			}
		}
        #endregion SendDataBytesUC3

        #region SendDataAT
        /// <summary>
        /// Sends one 16-bit word as two commands: 0x63 with the low byte, then 0x43 with the high
        /// byte. Each is followed by a Receive checked against CR, and -7 or -8 names the half that
        /// failed.
        /// </summary>
        int SendDataAT(byte data_low, byte data_high)
		{
			SendCommand(0x63);
			SendCommand(data_low);

			if ((byte)Receive(1 * 500) != CR)
			{
				_ErrorMessage = "FEHLER: Daten konnten nicht gesendet werden!";
				return (-7);
			}
			
			SendCommand(0x43);
			SendCommand(data_high);

			if ((byte)Receive(1 * 500) != CR)
			{
				_ErrorMessage = "FEHLER: Daten konnten nicht gesendet werden!";
				return (-8);
			}
			return 0;
		}
        #endregion SendDataAT

        #region SendDataUC3Line
        /// <summary>
        /// Frame layout: 'C', a length byte, the data bytes, and for loader version 2 an XOR of the
        /// data bytes. Example: data 0x12, 0x34 gives 'C', 2, 0x12, 0x34, 0x26. Any other version
        /// sends nothing and returns 0.
        /// </summary>
        int SendDataUC3Line(byte[] data, int iLen)
        {
            byte[] arrSend = new byte[255];
            int iIndex = 0;
            byte ucCheckSum = 0;

            int iResult = 0;

            arrSend[iIndex++] = (byte)'C';                  /* Write in UC3 data format C<cnt><data..><chk> */
            arrSend[iIndex++] = (byte)iLen;
            for (int i = 0; i < iLen; i++)
            {
                arrSend[iIndex++] = data[i];
                ucCheckSum ^= data[i];
            }

            if (_LoaderVersion == 1)
            {
                #region Backware compatible Bootloader V1
                if (_UseDispatcher)
                {
                    iResult = _printerDispatcher.SendPrinterData(ref arrSend, iIndex, 1, false);
                }
                else
                {
                    iResult = _Printer.SendPrinterData(ref arrSend, iIndex, 1, false);
                }
                #endregion Backware compatible Bootloader V1
            }
            else if (_LoaderVersion == 2)
            {
                #region Bootloader V2 with Checksum
                arrSend[iIndex++] = ucCheckSum;

                if (_UseDispatcher)
                {
                    iResult = _printerDispatcher.SendPrinterData(ref arrSend, iIndex, 1, false);
                }
                else
                {
                    iResult = _Printer.SendPrinterData(ref arrSend, iIndex, 1, false);
                }
                #endregion Bootloader V2 with Checksum
            }
            

            return iResult;
        }
        #endregion SendDataUC3Line

        #region SendAdress
        /// <summary>
        /// Sends 'A' with the low 16 bits of addr, high byte first; the casts drop bits 31..16.
        /// Example: 0x80001234 sends 'A', 0x12, 0x34. On the UC3 path, the upper half goes out
        /// separately through SendHAdress.
        /// </summary>
        int SendAdress(UInt32 addr)
		{
            byte[] arrSend = new byte[4];
            int iIndex = 0;

            arrSend[iIndex++] = (byte)'A';                  /* Adresskommando */

            arrSend[iIndex++] = (byte)(addr >> 8);          /* high address */
            arrSend[iIndex++] = (byte)(addr & 0xFF);		/* low address */

            if (_UseDispatcher)
            {
                return _printerDispatcher.SendPrinterData(ref arrSend, iIndex, 1, false);
            }
            return _Printer.SendPrinterData(ref arrSend, iIndex, 1, false);
        }
        #endregion SendAdress

        #region SendHAdress
        /// <summary>
        /// Sends bits 31..24 and then 23..16. For 0x80001234 that is 'B', 0x80, 0x00.
        /// </summary>
        int SendHAdress(UInt32 addr)
        {
            byte[] arrSend = new byte[4];
            int iIndex = 0;

            arrSend[iIndex++] = (byte)'B';                  /* Adresskommando UC3 */

            arrSend[iIndex++] = (byte)(addr >> 24);         /* byte 4 */
            arrSend[iIndex++] = (byte)(addr >> 16);		    /* byte 3 */

            if (_UseDispatcher)
            {
                return _printerDispatcher.SendPrinterData(ref arrSend, iIndex, 1, false);
            }
            return _Printer.SendPrinterData(ref arrSend, iIndex, 1, false);
        }
        #endregion SendHAdress

        #region SendWritePage
        /// <summary>
        /// Sends 'm' and compares the Receive result with CR; returns -9 if they differ.
        /// </summary>
        int SendWritePage()
		{
			SendCommand((byte)'m');     // Send write page command

			if ((byte)Receive(1 * 500) != CR)
			{
				_ErrorMessage = "FEHLER: FLASH-Page konnte nicht geschrieben werden!";
				return (-9);
			}
			return 0;
		}
		#endregion SendWritePage

        #region SendChipErase
        /// <summary>
        /// The answer is checked in Boot_Erase, where a CR starts the data transfer.
        /// </summary>
        int SendChipErase()
        {
            byte[] arrSend = new byte[4];
            int iIndex = 0;

            arrSend[iIndex++] = (byte)'e';                  /* Erase Kommando */

            if (_UseDispatcher)
            {
                return _printerDispatcher.SendPrinterData(ref arrSend, iIndex, 1, false);
            }
            return _Printer.SendPrinterData(ref arrSend, iIndex, 1, false);
        }
        #endregion SendChipErase

        #region SendSyncWithMCU
        /// <summary>
        /// The answer is checked in Boot_Sync for a 'Q'.
        /// </summary>
        int SendSyncWithMCU()
        {
            byte[] arrSend = new byte[4];
            int iIndex = 0;

            arrSend[iIndex++] = (byte)'Q';                  /* Q Kommando */

            if (_UseDispatcher)
            {
                return _printerDispatcher.SendPrinterData(ref arrSend, iIndex, 1, false);
            }
            return _Printer.SendPrinterData(ref arrSend, iIndex, 1, false);
        }
        #endregion SendSyncWithMCU

        #region SendBootloaderStart
        /// <summary>
        /// Resent on each retry in Boot_Start, where its answer must contain the banner text.
        /// </summary>
        int SendBootloaderStart()
        {
            byte[] arrSend = new byte[4];
            int iIndex = 0;

            arrSend[iIndex++] = ESCAPE;
            arrSend[iIndex++] = (byte)'>';
            arrSend[iIndex++] = (byte)'<';
            arrSend[iIndex++] = (byte)'1';

            if (_UseDispatcher)
            {
                return _printerDispatcher.SendPrinterData(ref arrSend, iIndex, 9, false);
            }
            return _Printer.SendPrinterData(ref arrSend, iIndex, 9, false);
        }
        #endregion SendBootloaderStart

        #region SendCheckBootloadertype
        /// <summary>
        /// HandleBootType expects the banner again as the answer.
        /// </summary>
        int SendCheckBootloadertype()
        {
            byte[] arrSend = new byte[4];
            int iIndex = 0;

            arrSend[iIndex++] = (byte)'S';

            if (_UseDispatcher)
            {
                return _printerDispatcher.SendPrinterData(ref arrSend, iIndex, 9, false);
            }
            return _Printer.SendPrinterData(ref arrSend, iIndex, 9, false);
        }
        #endregion SendCheckBootloadertype

        #region SendCheckVersion
        /// <summary>
        /// HandleBootVersion looks for "01" or "02" in the answer.
        /// </summary>
        int SendCheckVersion()
        {
            byte[] arrSend = new byte[4];
            int iIndex = 0;

            arrSend[iIndex++] = (byte)'V';

            if (_UseDispatcher)
            {
                return _printerDispatcher.SendPrinterData(ref arrSend, iIndex, 2, false);
            }
            return _Printer.SendPrinterData(ref arrSend, iIndex, 2, false);
        }
        #endregion SendCheckVersion

        #region low level: Send, Receive
        /// <summary>
        /// Sends a single byte, through the dispatcher or directly, and feeds it into Crc.
        /// </summary>
        void Send(byte vcByte)
		{
			byte[] arrSend = new byte[1];
			
			// When echo handling is active, the first byte after a command reads nothing. Each
			// later byte first reads one echoed byte with Receive(0).
			if (Echocount != 0)
			{
				if (Echocount > 1)
					Receive(0);		/* Lesen überflüssiges Byte (echo) */
				Echocount++;		/* Zähler erhöhen */
			}

			arrSend[0] = vcByte;

			if (_UseDispatcher)
			{
				_printerDispatcher.SendPrinterData(ref arrSend, 1, 1, false);
			}
			else
			{
				_Printer.SendPrinterData(ref arrSend, 1, 1, false);
			}

			UpdateCrc(vcByte);					/* Update checksum */
		}

		short Receive(int vnTimeout)
		{
            try
            {
                return -2;
            }
            catch
            {
                return (-1);
            }
		}

		/// <summary>
		/// Resets an active echo counter to 1, so no echo is read before the command byte itself.
		/// </summary>
		void SendCommand(byte vcCommand)
		{
			if (Echocount != 0)
				Echocount = 1;
			Send(vcCommand);
		}


		/// <summary>
		/// One CRC-16 step with the reflected polynomial 0xA001: the byte is XORed into the low
		/// bits, then eight right shifts follow, each XORing 0xA001 when the bit shifted out was 1.
		/// </summary>
		void UpdateCrc(byte vcByte)
		{
			byte i;

			Crc ^= vcByte;
			for (i = 8; i > 0; i--)
				Crc = (UInt16)((Crc >> 1) ^ ((Crc & 1) != 0 ? 0xa001 : 0));
		}
		#endregion low level: Send, Receive

        #region Exit Bootloader and Start App

        #region SendBootloaderExit
        /// <summary>
        /// Uses the SendPrinterData overload without the count argument that the other commands
        /// pass.
        /// </summary>
        int SendBootloaderExit()
        {
            byte[] arrSend = new byte[4];
            int iIndex = 0;

            arrSend[iIndex++] = (byte)'E';                  /* Exit COmmand */

            if (_UseDispatcher)
            {
                return _printerDispatcher.SendPrinterData(ref arrSend, iIndex, false);
            }
            return _Printer.SendPrinterData(ref arrSend, iIndex, false);
        }
        #endregion SendBootloaderExit

        #region SendBootloaderCancel
        int SendBootloaderCancel()
        {
            byte[] arrSend = new byte[4];
            int iIndex = 0;

            arrSend[iIndex++] = (byte)'X';                  /* cancel COmmand */

            if (_UseDispatcher)
            {
                return _printerDispatcher.SendPrinterData(ref arrSend, iIndex, false);
            }
            return _Printer.SendPrinterData(ref arrSend, iIndex, false);
        }
        #endregion SendBootloaderCancel

        #region SendResetBuffers
        /// <summary>
        /// Sent by ErrorHandler and StateHandler while _Error is above zero. An answer starting
        /// with 'r' ends the error phase.
        /// </summary>
        int SendResetBuffers()
        {
            byte[] arrSend = new byte[4];
            int iIndex = 0;

            arrSend[iIndex++] = (byte)'r';                  /* Reset both, printer and PC buffers */

            if (_UseDispatcher)
            {
                return _printerDispatcher.SendPrinterData(ref arrSend, iIndex, 1, false);
            }
            return _Printer.SendPrinterData(ref arrSend, iIndex, 1, false);
        }
        #endregion SendResetBuffers

        #endregion Exit Bootloader and Start App
	#endregion Communication Handling

    }
}
