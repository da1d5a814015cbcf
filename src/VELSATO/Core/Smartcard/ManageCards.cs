/*
 * Event argument types for card reader events: a base class that carries the reader name, a
 * subtype for insertion that adds the card, and a subtype for removal that carries only the
 * reader.
 */
using System;

namespace Core.Smartcard {
	public abstract class CardEventArgs : EventArgs {
		public string Reader { get; private set; }

		public CardEventArgs(string reader) {
			Reader = reader;
		}
	}

	public class CardInsertedArgs : CardEventArgs {
		public ICard Card { get; private set; }

		public CardInsertedArgs(string reader, ICard card)
			: base(reader) {
			Card = card;
		}
	}

	public class CardRemovedArgs : CardEventArgs {
		public CardRemovedArgs(string reader)
			: base(reader) {
		}
	}
}
