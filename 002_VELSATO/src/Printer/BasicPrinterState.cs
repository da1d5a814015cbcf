using System;
using System.Collections.Generic;
using System.Timers;
using VELSATO;
using VELSATO.Printer;

namespace VELSATO.Printer
{
    /// <summary>
    /// Basic printer state for using
    /// other basic stets.
    /// </summary>
    public class BasicPrinterState
    {
        /// <summary>
        /// When true, sends and message subscription go through the dispatcher and its Printer;
        /// when false, through _Printer directly. Set it before StartPrintJob, because StopPrintJob
        /// unsubscribes from whichever source this flag names at that time.
        /// </summary>
        protected bool _UseDispatcher = true;
        /// <summary>
        /// When false, a message with a nonzero ErrorNumber reaches only ErrorHandler and never
        /// StateHandler.
        /// </summary>
        protected bool _HandleStateAfterError = true;
        /// <summary>
        /// event to show statemachine (loader) infos
        /// </summary>
        private InformationEventHndler _InfoEvent;
        /// <summary>
        /// event to show statemachine (loader) infos
        /// </summary>
        private ErrorMessageEventHandler _MessageErrorEvent;

         #region Protected vars

        /// <summary>
        /// Only messages of this type reach StateHandler. A derived class must set it in its
        /// constructor, because msgNONE makes every queued message throw on the timer thread.
        /// </summary>
        protected PrinterMessageEventArgs.PrinterMessageType MessageFilter;
        /// <summary>
        /// Holds the current step of the derived state machine, stored as an int so each subclass
        /// can use its own enum.
        /// </summary>
        protected int _AutoState;
        protected byte _State;
        /// <summary>
        /// List with received messages
        /// </summary>
        protected List<PrinterMessageEventArgs> _AnswerBuffers;

        /// <summary>
        /// a timer to handle recevied messages.
        /// </summary>
        protected System.Timers.Timer _TimerWork;

        /// <summary>
        /// True if in Timer event for working after timer
        /// elapsed
        /// </summary>
        protected bool _InWorkTimer;

        /// <summary>
        /// True if job started
        /// </summary>
        protected Boolean _bRun;
        /// <summary>
        /// the printer dispatcher
        /// </summary>
        protected PrinterDispatcher _printerDispatcher;
        /// <summary>
        /// the CX-One printer
        /// </summary>
        protected BasicPrinter _Printer;
        
        #endregion Protected vars

        #region Events

        /// <summary>
        /// <see cref="InformationEventHndler"/>
        /// </summary>
        public event InformationEventHndler InfoEvent
        {
            // Lock-free subscribe: combine onto a snapshot and publish it with CompareExchange
            // only if the field still holds that snapshot; otherwise retry with the newer value,
            // so concurrent adds are not lost.
            add
            {
                InformationEventHndler handler = this._InfoEvent;
                InformationEventHndler obj;

                do
                {
                    obj = handler;
                    InformationEventHndler value2 = 
                        (InformationEventHndler)Delegate.Combine(obj, value);
                    handler = System.Threading.Interlocked.CompareExchange<InformationEventHndler>(ref this._InfoEvent, value2, obj);
                }
                while (handler != obj);
            }
            // Same compare-and-swap loop as add, so a concurrent add or remove is never
            // overwritten.
            remove
            {
                InformationEventHndler handler = this._InfoEvent;
                InformationEventHndler obj;

                do
                {
                    obj = handler;
                    InformationEventHndler value2 = 
                        (InformationEventHndler)Delegate.Remove(obj, value);
                    handler = System.Threading.Interlocked.CompareExchange<InformationEventHndler>(ref this._InfoEvent, value2, obj);
                }
                while (handler != obj);
            }
        }

        /// <summary>
        /// <see cref="ErrorMessageEventHandler"/>
        /// </summary>
        public event ErrorMessageEventHandler MessageErrorEvent
        {
            // Same lock-free pattern as InfoEvent.
            add
            {
                ErrorMessageEventHandler handler = this._MessageErrorEvent;
                ErrorMessageEventHandler obj;

                do
                {
                    obj = handler;
                    ErrorMessageEventHandler value2 = 
                        (ErrorMessageEventHandler)Delegate.Combine(obj, value);
                    handler = System.Threading.Interlocked.CompareExchange<ErrorMessageEventHandler>(ref this._MessageErrorEvent, value2, obj);
                }
                while (handler != obj);
            }
            remove
            {
                ErrorMessageEventHandler handler = this._MessageErrorEvent;
                ErrorMessageEventHandler obj;

                do
                {
                    obj = handler;
                    ErrorMessageEventHandler value2 = 
                        (ErrorMessageEventHandler)Delegate.Remove(obj, value);
                    handler = System.Threading.Interlocked.CompareExchange<ErrorMessageEventHandler>(ref this._MessageErrorEvent, value2, obj);
                }
                while (handler != obj);
            }
        }


        #endregion Events




        /// <summary>
        /// True if job started
        /// </summary>
        public Boolean Run
        {
            get
            {
                return _bRun;
            }
        }

        /// <summary>
        /// get/set printer dispatcher
        /// </summary>
        public PrinterDispatcher PrinterDisp
        {
            get{ return _printerDispatcher;}
            set{ _printerDispatcher = value;}
        }
        /// <summary>
        /// Get/set Printer
        /// </summary>
        public BasicPrinter Printer
        {
            get{ return _Printer;}
            set{ _Printer = value;}
        }

        /// <summary>
        /// Use printer dispatcher for sending or not
        /// </summary>
        public Boolean UseDispatcher
        {
            get { return _UseDispatcher;}
            set {_UseDispatcher = value; }
        }

        /// <summary>
        /// stop printing to this state if an error is 
        /// occurd.
        /// </summary>
        public Boolean HandleStateAfterError
        {
            get { return _HandleStateAfterError; }
            set { _HandleStateAfterError = value; }
        }

        #region Constructors

        /// <summary>
        /// Creates a BasicPrinterState instance and starts the work timer
		/// </summary>
		public BasicPrinterState()
        {
            _bRun = false;
            _State = 0;
            _AutoState = 0;

            #region Setup a list with received messages
            _AnswerBuffers = new List<PrinterMessageEventArgs>();
            #endregion Setup a list with received messages

            // The timer starts here, so queued messages are polled from construction on, not only
            // after StartPrintJob.
            StartWorkTimer();
        }

        /// <summary>
        /// Runs on the finalizer thread at an unpredictable time, so this is not a reliable point
        /// at which polling ends.
        /// </summary>
        ~BasicPrinterState()
        {
            StopWorkTimer();
            _AnswerBuffers.Clear();
            _AnswerBuffers = null;
        }



        #endregion Constructors

        #region Timer Handling

        /// <summary>
        /// Start the work timer
        /// </summary>
        protected virtual void StartWorkTimer()
        {
            _InWorkTimer = false;
            if (_TimerWork == null)
            {
                _TimerWork = new System.Timers.Timer();
                _TimerWork.Elapsed += new System.Timers.ElapsedEventHandler(_TimerWork_Elapsed);
            }
            // Disabled while Interval and AutoReset are set and then re-enabled, so a reused
            // instance restarts a full 100 ms period.
            _TimerWork.Enabled = false;
            // Each tick handles at most one message, so the queue drains at about 10 messages per
            // second.
            _TimerWork.Interval = 100;
            _TimerWork.AutoReset = true;
            _TimerWork.Enabled = true;

        }

        /// <summary>
        /// Stop the work timer
        /// </summary>
        protected virtual void StopWorkTimer()
        {
            if (_TimerWork != null)
            {
                _TimerWork.Enabled = false;
                _TimerWork.Dispose();
                _TimerWork = null;
            }

        }

        /// <summary>
        /// Handle working in work timer context
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _TimerWork_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first means a slow handler, such as one that sleeps 500 ms, cannot overlap
            // with another Elapsed call. StopWorkTimer disposes the timer, so StartWorkTimer below
            // builds a new one.
            StopWorkTimer();

            _InWorkTimer = true;

            try
            {
                TimerHandleRecvData();
            }
            finally
            {
                _InWorkTimer = false;


                StartWorkTimer();
            }
        }

        /// <summary>
        /// Handle working in work timer context.
        /// Timer has elapsed a check for received data
        /// is started. Here finally is the right thread
        /// for handling printer messages
        /// </summary>
        protected virtual void TimerHandleRecvData()
        {
            #region Check for messages and handle ...
            // FIFO order: the oldest answer is removed before it is handled, so a handler that
            // throws does not leave it queued.
            PrinterMessageEventArgs pm = null;
            lock (_AnswerBuffers)
            {
                if (_AnswerBuffers.Count > 0)
                {
                    pm = _AnswerBuffers[0];
                    _AnswerBuffers.RemoveAt(0);
                }
            }
            if (pm != null)
            {
                HandlePrinterMessage(this, pm);
            }
            #endregion Check for messages and handle ...
        }

        #endregion Timer Handling

        #region Both / Loader ... messages?

        /// <summary>
        /// Forward and emit a error message
        /// </summary>
        /// <param name="msg"></param>
        protected void DoErrorMessage(String msg)
        {
            if(_MessageErrorEvent != null)
                _MessageErrorEvent(this, msg);
        }

        /// <summary>
        /// Forward and emit an informations message
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="prnfnc"></param>
        protected void DoInfo(String msg, PrinterFunc prnfnc)
        {
            if (_InfoEvent != null)
                _InfoEvent(this, new InfomationEventArg(msg, prnfnc));
        }
        #endregion Both / Loader ... messages?

        #region Printer handling

        /// <summary>
        /// Routes received messages out of the events context
        /// into the list
        /// of this class. This prevents from thread problems or missing messages.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReRouteHandler(object sender, PrinterMessageEventArgs e)
        {
            #region Create a copy of the message
            // Only DataCount bytes are copied, so the queued message has its own array, separate
            // from the buffer in the incoming event args.
            byte[] recvData = new byte[e.DataCount];

            System.Buffer.BlockCopy(e.Data, 0, recvData, 0, e.DataCount);

            PrinterMessageEventArgs pm = new PrinterMessageEventArgs(e.MessageType, e.Message, recvData, e.DataCount, e.ErrorNumber);

            #endregion Create a copy of the message

            #region Add the copy to the list for handling
            lock (_AnswerBuffers)
            {
                _AnswerBuffers.Add(pm);
            }
            #endregion Add the copy to the list for handling
        }

        /// <summary>
        /// <see cref="HandlePrinterMessage(object, PrinterMessageEventArgs)"/>
        /// </summary>
        /// <param name="sender"><see cref="HandlePrinterMessage(object, PrinterMessageEventArgs)"/></param>
        /// <param name="e"><see cref="HandlePrinterMessage(object, PrinterMessageEventArgs)"/></param>
        private void HandlePrinterMessage(object sender, PrinterMessageEventArgs e)
        {
            // Throwing here ends the current tick; the work timer is started again all the same.
            if (MessageFilter == PrinterMessageEventArgs.PrinterMessageType.msgNONE)
                throw new InvalidOperationException("No MessageFilter for StateHandler defined!");

            // Errors always reach ErrorHandler first, whatever the message type or the
            // HandleStateAfterError setting.
            if (e.ErrorNumber != 0)
            {
                // ReceivedEvent wird auf alle Fälle gebraucht für eventuelle Fehleranalyse 
                ErrorHandler(sender, e);
            }

            // StateHandler runs for a clean message, or for an errored one only when
            // HandleStateAfterError is set, and in both cases only for the filtered type.
            if (e.ErrorNumber == 0 || (e.ErrorNumber != 0 && this._HandleStateAfterError))
            {
                if (this.MessageFilter == e.MessageType)
                {
                    StateHandler(sender, e);
                }
            }
        }

        #endregion Printer handling
			
        /// <summary>
        /// Start the print job
        /// </summary>
        public void StartPrintJob()
        {
            // Set before subscribing and before StartCommand, so handlers that check _bRun accept
            // the first answers.
            this._bRun = true;

            #region hook into printer events ...
            if (_UseDispatcher)
            {
                this._printerDispatcher.MsgEvent
                    += new PrinterMessageEventHandler(ReRouteHandler);
            }
            else
            {
                _Printer.MessageEvent
                    += new PrinterMessageEventHandler(ReRouteHandler);
            }
            #endregion hook into printer events ...


            // Answer waiting is turned off and old input flushed before the first command, so
            // stale bytes are not taken as its reply.
            if (_UseDispatcher)
            {
                _printerDispatcher.Printer.WaitForAnswer = false;
            }
            else
            {
                _Printer.WaitForAnswer = false;
            }
            if (_UseDispatcher)
            {
                _printerDispatcher.Printer.FlushReceiveBuffer();
            }
            else
            {
                _Printer.FlushReceiveBuffer();
            }

            // StartCommand runs last, after the subscription is in place, so the reply to the
            // first command can be queued.
            StartCommand();

        }

        /// <summary>
        /// Stopt the print job
        /// </summary>
        public void StopPrintJob()
        {
            // Cleared first, so a handler that checks _bRun ignores messages still queued after
            // the stop.
            this._bRun = false;
            
            #region release from printer events ...
            // A new delegate built on the same method and target compares equal, so this removes
            // the one added in StartPrintJob.
            if (_UseDispatcher)
            {
                this._printerDispatcher.MsgEvent
                    -= new PrinterMessageEventHandler(ReRouteHandler);
            }
            else
            {
                this._Printer.MessageEvent
                    -= new PrinterMessageEventHandler(ReRouteHandler);
            }
            #endregion release from printer events ...


            // Runs after unsubscribing, so no further answers are queued during StopCommand.
            StopCommand();
        }


        #region Overridable Protected methods

        /// <summary>
        /// Handle errores messages
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ErrorHandler(object sender, PrinterMessageEventArgs e)
        {
        }

        /// <summary>
        /// Handle state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void StateHandler(object sender, PrinterMessageEventArgs e)
        {
        }

        /// <summary>
        /// Start a the print command
        /// </summary>
        protected virtual void StartCommand()
        {
        }

        /// <summary>
        /// Stop a print command
        /// </summary>
        protected virtual void StopCommand()
        {
        }

        #endregion Overridable Protected methods

    }
}
