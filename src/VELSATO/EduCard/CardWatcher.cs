using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace EduCardLibrary
{
	/// <summary>
	/// Watches the card readers for cards being inserted or removed.
	/// </summary>
	public partial class CardWatcher
	{
		public delegate void CardInsertedHandler(int ReaderNumber, int CardType, String Message);
		private static Thread myThread;

		private static volatile bool _RequestStop = false;

		public CardWatcher()
		{
			// The watcher thread is static and shared, so only the first instance starts it; later
			// instances return here without resetting the stop flag.
			if (myThread != null) return;
			_RequestStop = false;
			ThreadStart myThreadStart;
			myThreadStart = new ThreadStart(WatchCard);
			myThread = new Thread(myThreadStart);
			myThread.Name = "Card Watcher";
			myThread.IsBackground = true;
			myThread.Start();
			while(!myThread.IsAlive) Thread.Sleep(1);
			Thread.Sleep(10);
		}
	
		/// <summary>
		/// Call to end SCARD Watcher thread.
		/// </summary>
		public void StopWatching()
		{
			_RequestStop = true;
			Thread.Sleep(1);
			if (myThread != null)
			{
				// Cancels any blocking PC/SC call on the shared context so the thread can see the
				// stop request.
				SCard.SCardCancel(SCard.hContext);
				Thread.Sleep(1);
				myThread.Abort();
				Thread.Sleep(0);
				while (myThread.IsAlive) myThread.Join(10);
				// Clearing the field lets the next constructor start a new thread.
				myThread = null;
			}
		}

		~CardWatcher()
		{
		}

		private StringCollection Readers;

		/// <summary>
		/// General event when any change is made to reader
		/// </summary>
		[Category("Action"), Description("Fires when a card is inserted into or removed from the reader.")]
		public static event CardWatcher.CardInsertedHandler CardInserted;

		protected virtual void OnCardInserted(int ReaderNumber, int CardType, String Message)
		{
			if (CardInserted != null)
			{
				CardInserted(ReaderNumber, CardType, Message);
			}

		}

		/// <summary>
		/// Get string name of Reader.
		/// </summary>
		public string GetReader(int ReaderNumber)
		{
			try
			{
				return SCard.SCardReaderState[ReaderNumber].szReader;
			}
			catch
			{
				// Any failed lookup, such as an out-of-range number, returns this text.
				return "Reader not found";
			}
		}

		/// <summary>
		/// PC card readers
		/// </summary>
		public StringCollection CardReaders
		{
			get
			{
				return this.Readers;
			}
		}
	}
}
