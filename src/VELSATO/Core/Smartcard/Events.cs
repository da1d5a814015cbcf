/*
 * Card insertion and removal delegates: one pair passes the reader name, the Ex pair passes
 * argument objects.
 */
namespace Core.Smartcard
{
	public delegate void CardInsertedEventHandler(object sender, string reader);
	public delegate void CardRemovedEventHandler(object sender, string reader);


	public delegate void CardInsertedExEventHandler(object sender, CardInsertedArgs args);
	public delegate void CardRemovedExEventHandler(object sender, CardRemovedArgs args);
}
