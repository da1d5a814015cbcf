/*
 * Declares a smart-card access contract: insertion and removal events, connecting to a named
 * reader with a share mode and preferred protocols, APDU and control exchange, transactions and
 * attribute reads.
 */
using System;

namespace Core.Smartcard
{

  /// <summary>
  /// SCPI card interface, extends the SCard API
  /// </summary>

  public interface ICard
  {
	event CardInsertedEventHandler OnCardInserted;
	event CardRemovedEventHandler OnCardRemoved;

	void Connect(String Reader, SHARE ShareMode, PROTOCOL PreferredProtocols);
   
	void Disconnect(DISCONNECT Disposition);

	string[] ListReaders();

	ControlResponse Control(ControlCommand controlCmd);
 
	APDUResponse Transmit(APDUCommand apduCmd);

	void BeginTransaction();
	void EndTransaction(DISCONNECT Disposition);

	byte[] GetAttribute(uint AttribId);
	string[] CommandTrace
	{
		get;
	}

  }

}
