// Stand-in for the missing part of the outside PC/SC wrapper "Core.Smartcard" (APDU command and
// response). Written from its callers in the RFID readers; no registry serves the original.
using System;

namespace Core.Smartcard
{
	/// <summary>
	/// An ISO 7816 command: CLA INS P1 P2, optional data (Lc taken from its length) and Le.
	/// </summary>
	public class APDUCommand
	{
		public byte Class { get; set; }
		public byte Ins { get; set; }
		public byte P1 { get; set; }
		public byte P2 { get; set; }
		public byte[] Data { get; set; }
		public byte Le { get; set; }

		public APDUCommand(byte bCla, byte bIns, byte bP1, byte bP2, byte[] baData, byte bLe)
		{
			Class = bCla;
			Ins = bIns;
			P1 = bP1;
			P2 = bP2;
			Data = baData;
			Le = bLe;
		}

		/// <summary>
		/// Without data the Le byte is always sent (Le 0 asks for all bytes); with data it is sent
		/// only when not 0.
		/// </summary>
		public byte[] ToArray()
		{
			int len = 4 + (Data != null && Data.Length > 0 ? 1 + Data.Length : 0);
			bool withLe = Data == null || Data.Length == 0 || Le != 0;
			byte[] buf = new byte[len + (withLe ? 1 : 0)];
			buf[0] = Class; buf[1] = Ins; buf[2] = P1; buf[3] = P2;
			if (len > 4)
			{
				buf[4] = (byte)Data.Length;
				Buffer.BlockCopy(Data, 0, buf, 5, Data.Length);
			}
			if (withLe)
				buf[len] = Le;
			return buf;
		}

		public override string ToString()
		{
			return BitConverter.ToString(ToArray()).Replace("-", " ");
		}
	}

	/// <summary>
	/// A card's answer: the data bytes and the status word SW1 SW2.
	/// </summary>
	public class APDUResponse
	{
		public const int SW_LENGTH = 2;

		public byte[] Data { get; private set; }
		public byte SW1 { get; private set; }
		public byte SW2 { get; private set; }

		public APDUResponse(byte[] baData)
		{
			if (baData == null || baData.Length < SW_LENGTH)
				throw new SmartCardException("APDU response too short");
			Data = new byte[baData.Length - SW_LENGTH];
			Buffer.BlockCopy(baData, 0, Data, 0, Data.Length);
			SW1 = baData[baData.Length - 2];
			SW2 = baData[baData.Length - 1];
		}

		public ushort SW { get { return (ushort)((SW1 << 8) | SW2); } }

		/// <summary>90 00 (ISO) or 91 00 (DESFire native) .</summary>
		public bool IsSuccessful { get { return SW == 0x9000 || SW == 0x9100; } }

		/// <summary>False for success, more data (61 xx) and the DESFire additional frame (91 AF).</summary>
		public bool IsError { get { return !(IsSuccessful || SW1 == 0x61 || SW == 0x91AF); } }

		public override string ToString()
		{
			return BitConverter.ToString(Data) + " SW " + SW.ToString("X4");
		}
	}

	/// <summary>
	/// Attribute ids for ICard.GetAttribute (class 9 = ICC state, as in PC/SC part 3).
	/// </summary>
	public static class SCARD_ATTR_VALUE
	{
		public const uint ATR_STRING = 0x00090303;
		public const uint ICC_PRESENCE = 0x00090300;
		public const uint CURRENT_PROTOCOL_TYPE = 0x00080201;
		public const uint VENDOR_NAME = 0x00010100;
	}
}
