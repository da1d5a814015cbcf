/*
 * Enumerations for smart-card connection options: share mode, scope, protocol and disconnect
 * disposition.
 */
namespace Core.Smartcard
{
	public enum SHARE : int
	{
		Exclusive = 0x0001,
		Shared = 0x0002,
		Direct = 0x0003
	}

	public enum SCOPE
	{
		User = 0x0000,
		Terminal = 0x0001,
		System = 0x0002
	}

	public enum PROTOCOL : int
	{
		Undefined = 0x00000000,
		T0 = 0x00000001,
		T1 = 0x00000002,
		Raw = 0x00010000,
		Default = int.MinValue,
		/// <summary>
		/// Combines the two protocol bit flags, so 0x1 | 0x2 gives 0x3.
		/// </summary>
		T0orT1 = T0 | T1
	}

	public enum DISCONNECT : int
	{
		Leave = 0,
		Reset = 1,
		Unpower = 2,
		Eject = 3
	}


}
