using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Timers;
using System.Threading;
using VELSATO;
using VELSATO.Printer;
using VELSATO.Interface;

namespace VELSATO.Printer
{
    /// <summary>
    /// Basisklasse für die Zustandsbehandlung eines Druckers.
    /// Eingehende Meldungen werden gepuffert und in einem Timer nacheinander abgearbeitet.
    /// </summary>
    public class BasicPrinterState
    {
        #region Events

        public event InformationEventHndler InfoEvent;
        public event ErrorMessageEventHandler MessageErrorEvent;
        public event FatalErrorMessageEventHandler MessageFatalErrorEvent;

        #endregion Events
        
        /// <summary>
        /// Filter, wann Statusausgabe durchlaufen werden sollte
        /// </summary>
		protected PrinterMessageEventArgs.PrinterMessageType MessageFilter = 0;

		/// <summary>
		/// Aktueller Status des Statuskonstruktes
		/// </summary>
        protected int _AutoState;
        protected byte _State;
        protected bool _UseDispatcher = true;

		/// <summary>
		/// Hält die eingehenden Daten für die Reihenfolge
		/// </summary>
        protected List<PrinterMessageEventArgs> _AnswerBuffers; //packt die Daten für die spätere Abarbeitung im Timer ...
        
		/// <summary>
		/// Timer für Statusabarbeitung
		/// </summary>
        protected System.Timers.Timer _TimerWork;

        protected bool _InWorkTimer;
		protected bool _HandleStateAfterError = true;
		
		/// <summary>
		/// StopTimerSave sets this to 1. The next tick that sees a non-zero value skips the restart
		/// and raises it to 2, which ends the wait.
		/// </summary>
		protected int _bfSignalTimerToStopp; //signalisiert dem Timer das Beenden (0 = Timer aktiv, 1 = Signal gesetzt, 2 = Signal vom Timer noch einmal geprüft)


		/// <summary>
		/// Zähler für Events (kontinuierlich bis zum Beenden)
		/// </summary>
		protected UInt64 _EventNr;
		protected bool _bRun;
	    protected PrinterDispatcher _printerDispatcher;
		protected BasicPrinter _Printer;

		public Boolean Run { get { return _bRun; } } 
		public bool UseDispatcher { get { return _UseDispatcher; } set { _UseDispatcher = value; } }
		public PrinterDispatcher PrinterDisp { get { return _printerDispatcher; } set { _printerDispatcher = value; } }
		public BasicPrinter Printer { get { return _Printer; } set { _Printer = value; } }
		public bool HandleStateAfterError { get { return _HandleStateAfterError; } set { _HandleStateAfterError = value; } }

        /// <summary>
        /// The timer starts at once, before any print job. Ticks with an empty queue do nothing.
        /// </summary>
        public BasicPrinterState()
        {
          _bRun = false;
          _State = 0;
          _AutoState = 0;
		  _bfSignalTimerToStopp = 0;
          _AnswerBuffers = new List<PrinterMessageEventArgs>();  
          _InWorkTimer = false;
          StartWorkTimer();
        }

		/// <summary>
		/// If no stop was signalled yet, this waits for the timer on the finalizer thread, for
		/// about 10 s at most (about 100 polls of 100 ms).
		/// </summary>
		~BasicPrinterState()
		{
			if (_bfSignalTimerToStopp == 0)
			{
				StopTimerSave(); 
			}

			_AnswerBuffers.Clear();
			_AnswerBuffers = null;

			_printerDispatcher = null;
			_Printer = null; 
		}

        #region Timer (Recv) procedures


        /// <summary>
        /// Hier wird der Timer für die Kommunikation "gestartet". 
        /// 
        /// siehe TimerHandleRecvData und das "_TimerWork_Elapsed" unten
        /// Hier wurde der _TimerWork.Interval = 100;  (also 100ms) vorgegeben
        /// </summary>
        protected virtual void StartWorkTimer() 
		{
			if (_TimerWork == null)
			{
				_TimerWork = new System.Timers.Timer();
				_TimerWork.Elapsed += new System.Timers.ElapsedEventHandler(_TimerWork_Elapsed);
			}

			// Disabling before re-enabling makes each call start a fresh 100 ms wait instead of
			// keeping an earlier schedule.
			_TimerWork.Enabled = false;
			_TimerWork.Interval = 100;
			_TimerWork.AutoReset = true;
			_TimerWork.Enabled = true;
        }


        protected virtual void StopWorkTimer()
    	{
        	if (_TimerWork != null)
        	{
        	    _TimerWork.Enabled = false;
        	    _TimerWork.Interval = 100;
        	}
    	}

        /// <summary>
        /// Timer-Routine, die nach dem Ablauf der StartWorkTimer erneut ausgelöst wird
        /// 
        /// Hier wird die Sendereihenfolge des Gerätes abgearbeitet.
        /// 
        /// Quasi: READ-POINTER bzw. POP-Funktion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _TimerWork_Elapsed(object sender, ElapsedEventArgs e)
        {
          try
          {
                // The timer is stopped while a message is handled, so ticks never overlap and at
                // most one message is handled per tick (about 10 per second).
                StopWorkTimer();
                _InWorkTimer = true;
                TimerHandleRecvData();

          }
		  catch(Exception excp)
		  {
			  Trace.WriteLine("############################EXCEPTION IN _TimerWork_Elapsed ##############################");
              Trace.WriteLine("Message: " + excp.Message);
		  }

          // Once a stop is signalled the timer is not restarted, and the counter moves on so
          // StopTimerSave can finish.
          if (_bfSignalTimerToStopp == 0)
			StartWorkTimer();
          else
			_bfSignalTimerToStopp++;

        _InWorkTimer = false;
        }

        /// <summary>
        /// Abarbeitung empfangener Daten
        /// </summary>
        protected virtual void TimerHandleRecvData()
        {
            // First in, first out: the oldest queued message is handled, one per tick.
            PrinterMessageEventArgs args = null;
            lock (_AnswerBuffers)
            {
                if (_AnswerBuffers.Count > 0)
                {
                    args = _AnswerBuffers[0];
                    _AnswerBuffers.RemoveAt(0);
                }
            }
            if (args != null)
                HandlePrinterMessage(this, args);
        }

        #endregion Timer (Recv) procedures


        #region Do functions (internal use/override to implement real job)


        /// <summary>
        /// Löst das MessageErrorEvent mit einer Fehlermeldung aus.
        /// </summary>
        /// <param name="msg">Error message (e.g. for mesage box)</param>
        protected void DoErrorMessage(String msg)
        {
            if (MessageErrorEvent != null)
                MessageErrorEvent(this, msg);
        }
        
        /// <summary>
        /// Löst das MessageFatalErrorEvent mit einer Fehlermeldung aus.
        /// </summary>
        /// <param name="msg">Fatal error message to display</param>
        protected void DoFatalErrorMessage(String msg)
        {
            if (MessageFatalErrorEvent != null)
                MessageFatalErrorEvent(this, msg);
        }

        /// <summary>
        /// -1 matches the "no window state" default of the two-argument constructor.
        /// </summary>
        protected void DoInfo(String msg, PrinterFunc prnfnc, int NewWindowState = -1)
        {
            if (InfoEvent != null)
                InfoEvent(this, new InfomationEventArg(msg, prnfnc, NewWindowState));
        }

        #endregion Do functions (internal use/override to implement real job)


        /// <summary>
        /// Use privat event handler to re-route printer events internaly to reduce sequence-dependance of events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReRouteHandler(object sender, PrinterMessageEventArgs e)
        {
			// The payload is copied into a new array, so the queued message does not share the
			// sender's buffer. If Data is null, the copy stays DataCount zero bytes.
			Byte[] Data = new Byte[e.DataCount];

			if(e.Data != null)
				Buffer.BlockCopy(e.Data, 0, Data, 0, e.DataCount);

            PrinterMessageEventArgs args = new PrinterMessageEventArgs(e.MessageType, e.Message, Data, e.DataCount, e.ErrorNumber);

            // Counts up from 0 for each queued message and records the order of arrival.
            args.EventNumber = _EventNr++;
            lock (_AnswerBuffers)
                _AnswerBuffers.Add(args);
        }

		/// <summary>
		/// Zunächst wird überprüft, ob ein MessageFilter gesetzt ist.
		/// Anschließend wird der StateHandler aufgerufen, wenn der Nachrichtentyp dem MessageFilter entspricht.
		/// 
		/// Hier wird auch die Fehlerbehandlung durchgeführt. wenn e.ErrorNumber != 0 ist, dann wird die Funktion ErrorHandler(sender, e) aufgerufen
		/// 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void HandlePrinterMessage(object sender, PrinterMessageEventArgs e)
		{

			// A subclass must set MessageFilter. Otherwise every queued message throws here and is
			// dropped by the timer handler.
			if (this.MessageFilter == 0)
				throw new InvalidOperationException("No MessageFilter for StateHandler defined!");

			// ErrorHandler runs for every message that has an error, whatever its type.
			// StateHandler then runs only for the filtered type, and after an error only if
			// HandleStateAfterError is set.
			if (e.ErrorNumber != 0)
			{
				this.ErrorHandler(sender, e);
			}

			if (e.ErrorNumber == 0 || ((e.ErrorNumber != 0 && this.HandleStateAfterError == true)))
			{
				if (this.MessageFilter == e.MessageType)
					this.StateHandler(sender, e);
			}
		}
		
		/// <summary>
		/// Needs PrinterDisp (with UseDispatcher) or Printer to be set first. Each call adds one
		/// more subscription, so pair every call with StopPrintJob.
		/// </summary>
		public void StartPrintJob()
		{
            _bRun = true;

            if (this.UseDispatcher)
            {
                _printerDispatcher.MsgEvent += new PrinterMessageEventHandler(ReRouteHandler);
            } else {
                _Printer.MessageEvent += new PrinterMessageEventHandler(ReRouteHandler);
            }

            if (this.UseDispatcher) 
            {
                _printerDispatcher.Printer.WaitForAnswer = false;
            } else {
                _Printer.WaitForAnswer = false;
            }

            // Pending received bytes are dropped before StartCommand, so only replies that arrive
            // after this point are queued.
            if (this.UseDispatcher)
            {
                _printerDispatcher.Printer.FlushReceiveBuffer();
            } else {
                _Printer.FlushReceiveBuffer();
            }

            _bfSignalTimerToStopp = 0;
            StartWorkTimer();

			StartCommand();
		}
		
		public void StopPrintJob()
		{
            _bRun = false;

            if (this.UseDispatcher)
            {
                // Removing works with a new delegate instance because delegates compare by target
                // and method.
                _printerDispatcher.MsgEvent -= new PrinterMessageEventHandler(ReRouteHandler);
            } else {
                _Printer.MessageEvent -= new PrinterMessageEventHandler(ReRouteHandler);
            }

            StopCommand();
		}
		
		
		/// <summary>
		/// Internal use
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void ErrorHandler(object sender, PrinterMessageEventArgs e)
		{
		}
		
		/// <summary>
		/// Internal use
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void StateHandler(object sender, PrinterMessageEventArgs e)
		{
		}
		
		protected virtual void StartCommand()
		{
		}
		
		/// <summary>
		/// Internal use
		/// </summary>
		protected virtual void StopCommand()
		{
            StopTimerSave();
		}
		

		
		/// <summary>
		/// Polls every 100 ms until the timer has seen the stop signal and no tick is in progress.
		/// It gives up after about 10 s.
		/// </summary>
		private void StopTimerSave()
		{
		  _bfSignalTimerToStopp = 1;
		  
		  int saveExit = 0;
          do
          {
        	System.Threading.Thread.Sleep(100);
        	if (saveExit++ > 100) return;
          }
         while (this._InWorkTimer || _bfSignalTimerToStopp <= 1);  //wait for the signal is logged TWICE!
		}
}
}
