// Stand-in for the missing part of the outside PC/SC wrapper "Core.Smartcard": the card base class
// with the inserted/removed events. Written from its callers in the RFID readers.
using System;
using System.Threading;

namespace Core.Smartcard
{
	/// <summary>
	/// ICard with card events: StartCardEvents watches one reader on a background thread and raises
	/// OnCardInserted when a card comes (or is there at the start) and OnCardRemoved when it goes.
	/// </summary>
	public abstract class CardBase : ICard
	{
		public event CardInsertedEventHandler OnCardInserted;
		public event CardRemovedEventHandler OnCardRemoved;

		private Thread _EventThread;
		private volatile bool _RunEvents;

		public abstract void Connect(string Reader, SHARE ShareMode, PROTOCOL PreferredProtocols);
		public abstract void Disconnect(DISCONNECT Disposition);
		public abstract string[] ListReaders();
		public abstract ControlResponse Control(ControlCommand controlCmd);
		public abstract APDUResponse Transmit(APDUCommand apduCmd);
		public abstract void BeginTransaction();
		public abstract void EndTransaction(DISCONNECT Disposition);
		public abstract byte[] GetAttribute(uint AttribId);
		public abstract string[] CommandTrace { get; }

		/// <summary>
		/// Waits up to timeout ms for the reader's state; true when a card is present, null when the
		/// state is unknown (timeout, no reader).
		/// </summary>
		protected abstract bool? WaitCardPresence(string Reader, bool? Known, int Timeout);

		/// <summary>Ends a waiting WaitCardPresence.</summary>
		protected abstract void CancelWait();

		public void StartCardEvents(string Reader)
		{
			StopCardEvents();
			_RunEvents = true;
			_EventThread = new Thread(() => WatchReader(Reader));
			_EventThread.IsBackground = true;
			_EventThread.Name = "Card events " + Reader;
			_EventThread.Start();
		}

		public void StopCardEvents()
		{
			Thread t = _EventThread;
			_RunEvents = false;
			_EventThread = null;
			if (t != null && t != Thread.CurrentThread)
			{
				CancelWait();
				t.Join(2000);
			}
		}

		private void WatchReader(string Reader)
		{
			bool present = false;
			while (_RunEvents)
			{
				bool? now;
				try
				{
					now = WaitCardPresence(Reader, present, 250);
				}
				catch (Exception)
				{
					now = null;
					Thread.Sleep(250);
				}
				if (!_RunEvents || now == null || now.Value == present)
					continue;
				present = now.Value;
				if (present)
					CardInserted(Reader);
				else
					CardRemoved(Reader);
			}
		}

		protected void CardInserted(string Reader)
		{
			if (OnCardInserted != null)
				OnCardInserted(this, Reader);
		}

		protected void CardRemoved(string Reader)
		{
			if (OnCardRemoved != null)
				OnCardRemoved(this, Reader);
		}
	}
}
