// Stand-in for the missing part of the outside PC/SC wrapper "Core.Smartcard": the card class that
// calls winscard. "winscard.dll" is mapped to pcsclite by VELSATO.dll.config; the calls follow
// pcsclite's types, where DWORD and LONG have pointer size (8 bytes on 64-bit Linux).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Core.Smartcard
{
	public class CardNative : CardBase
	{
		internal const int SCARD_S_SUCCESS = 0;
		internal const int SCARD_E_TIMEOUT = unchecked((int)0x8010000A);
		internal const int SCARD_STATE_CHANGED = 0x0002;
		internal const int SCARD_STATE_EMPTY = 0x0010;
		internal const int SCARD_STATE_PRESENT = 0x0020;
		internal const uint SCARD_ATTR_ATR_STRING = 0x00090303;

		[StructLayout(LayoutKind.Sequential)]
		internal struct SCARD_IO_REQUEST
		{
			public IntPtr dwProtocol;
			public IntPtr cbPciLength;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		internal struct SCARD_READERSTATE
		{
			public string szReader;
			public IntPtr pvUserData;
			public IntPtr dwCurrentState;
			public IntPtr dwEventState;
			public IntPtr cbAtr;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
			public byte[] rgbAtr;
		}

		[DllImport("winscard.dll")]
		internal static extern int SCardEstablishContext(IntPtr dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);
		[DllImport("winscard.dll")]
		internal static extern int SCardReleaseContext(IntPtr hContext);
		[DllImport("winscard.dll", CharSet = CharSet.Ansi)]
		internal static extern int SCardListReaders(IntPtr hContext, string mszGroups, byte[] mszReaders, ref IntPtr pcchReaders);
		[DllImport("winscard.dll", CharSet = CharSet.Ansi)]
		internal static extern int SCardConnect(IntPtr hContext, string szReader, IntPtr dwShareMode, IntPtr dwPreferredProtocols, out IntPtr phCard, out IntPtr pdwActiveProtocol);
		[DllImport("winscard.dll")]
		internal static extern int SCardDisconnect(IntPtr hCard, IntPtr dwDisposition);
		[DllImport("winscard.dll")]
		internal static extern int SCardBeginTransaction(IntPtr hCard);
		[DllImport("winscard.dll")]
		internal static extern int SCardEndTransaction(IntPtr hCard, IntPtr dwDisposition);
		[DllImport("winscard.dll")]
		internal static extern int SCardTransmit(IntPtr hCard, ref SCARD_IO_REQUEST pioSendPci, byte[] pbSendBuffer, IntPtr cbSendLength, IntPtr pioRecvPci, byte[] pbRecvBuffer, ref IntPtr pcbRecvLength);
		[DllImport("winscard.dll")]
		internal static extern int SCardControl(IntPtr hCard, IntPtr dwControlCode, byte[] pbSendBuffer, IntPtr cbSendLength, byte[] pbRecvBuffer, IntPtr cbRecvLength, out IntPtr lpBytesReturned);
		[DllImport("winscard.dll")]
		internal static extern int SCardGetAttrib(IntPtr hCard, IntPtr dwAttrId, byte[] pbAttr, ref IntPtr pcbAttrLen);
		[DllImport("winscard.dll")]
		internal static extern int SCardStatus(IntPtr hCard, byte[] szReaderName, ref IntPtr pcchReaderLen, out IntPtr pdwState, out IntPtr pdwProtocol, byte[] pbAtr, ref IntPtr pcbAtrLen);
		[DllImport("winscard.dll")]
		internal static extern int SCardGetStatusChange(IntPtr hContext, IntPtr dwTimeout, [In, Out] SCARD_READERSTATE[] rgReaderStates, IntPtr cReaders);
		[DllImport("winscard.dll")]
		internal static extern int SCardCancel(IntPtr hContext);

		private IntPtr _hContext = IntPtr.Zero;
		private IntPtr _hEventContext = IntPtr.Zero;
		private IntPtr _hCard = IntPtr.Zero;
		private IntPtr _Protocol = IntPtr.Zero;
		private readonly List<string> _Trace = new List<string>();

		~CardNative()
		{
			try
			{
				StopCardEvents();
				Disconnect(DISCONNECT.Leave);
				if (_hContext != IntPtr.Zero)
					SCardReleaseContext(_hContext);
			}
			catch
			{
			}
		}

		private static void Check(int rc, string call)
		{
			if (rc != SCARD_S_SUCCESS)
				throw new SmartCardException(call + " failed: 0x" + rc.ToString("X8"));
		}

		private IntPtr Context
		{
			get
			{
				if (_hContext == IntPtr.Zero)
					Check(SCardEstablishContext((IntPtr)(int)SCOPE.System, IntPtr.Zero, IntPtr.Zero, out _hContext), "SCardEstablishContext");
				return _hContext;
			}
		}

		public override string[] ListReaders()
		{
			IntPtr len = IntPtr.Zero;
			Check(SCardListReaders(Context, null, null, ref len), "SCardListReaders");
			byte[] buf = new byte[(int)len];
			Check(SCardListReaders(Context, null, buf, ref len), "SCardListReaders");
			return Encoding.ASCII.GetString(buf, 0, (int)len).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
		}

		public override void Connect(string Reader, SHARE ShareMode, PROTOCOL PreferredProtocols)
		{
			Disconnect(DISCONNECT.Leave);
			Check(SCardConnect(Context, Reader, (IntPtr)(int)ShareMode, (IntPtr)(int)PreferredProtocols, out _hCard, out _Protocol), "SCardConnect");
		}

		public override void Disconnect(DISCONNECT Disposition)
		{
			if (_hCard != IntPtr.Zero)
			{
				IntPtr h = _hCard;
				_hCard = IntPtr.Zero;
				Check(SCardDisconnect(h, (IntPtr)(int)Disposition), "SCardDisconnect");
			}
		}

		public override APDUResponse Transmit(APDUCommand apduCmd)
		{
			byte[] send = apduCmd.ToArray();
			byte[] recv = new byte[258];
			IntPtr recvLen = (IntPtr)recv.Length;
			SCARD_IO_REQUEST pci = new SCARD_IO_REQUEST();
			pci.dwProtocol = _Protocol;
			pci.cbPciLength = (IntPtr)Marshal.SizeOf(typeof(SCARD_IO_REQUEST));
			Check(SCardTransmit(_hCard, ref pci, send, (IntPtr)send.Length, IntPtr.Zero, recv, ref recvLen), "SCardTransmit");
			byte[] answer = new byte[(int)recvLen];
			Buffer.BlockCopy(recv, 0, answer, 0, answer.Length);
			lock (_Trace)
			{
				_Trace.Add(apduCmd.ToString() + " -> " + BitConverter.ToString(answer).Replace("-", " "));
				if (_Trace.Count > 100)
					_Trace.RemoveAt(0);
			}
			return new APDUResponse(answer);
		}

		public override ControlResponse Control(ControlCommand controlCmd)
		{
			byte[] c = controlCmd.ControlCode;
			int code = (c[0] << 24) | (c[1] << 16) | (c[2] << 8) | c[3];
			byte[] data = controlCmd.ControlData ?? new byte[0];
			byte[] recv = new byte[258];
			IntPtr got;
			Check(SCardControl(_hCard, (IntPtr)code, data, (IntPtr)data.Length, recv, (IntPtr)recv.Length, out got), "SCardControl");
			byte[] answer = new byte[(int)got];
			Buffer.BlockCopy(recv, 0, answer, 0, answer.Length);
			return new ControlResponse(answer.Length == 0 ? null : answer);
		}

		public override void BeginTransaction()
		{
			Check(SCardBeginTransaction(_hCard), "SCardBeginTransaction");
		}

		public override void EndTransaction(DISCONNECT Disposition)
		{
			Check(SCardEndTransaction(_hCard, (IntPtr)(int)Disposition), "SCardEndTransaction");
		}

		/// <summary>
		/// pcsclite's drivers may not answer SCardGetAttrib for the ATR; SCardStatus gives it then.
		/// </summary>
		public override byte[] GetAttribute(uint AttribId)
		{
			IntPtr len = (IntPtr)264;
			byte[] buf = new byte[264];
			int rc = SCardGetAttrib(_hCard, (IntPtr)(long)AttribId, buf, ref len);
			if (rc != SCARD_S_SUCCESS && AttribId == SCARD_ATTR_ATR_STRING)
			{
				IntPtr nameLen = (IntPtr)256, state, proto;
				len = (IntPtr)33;
				rc = SCardStatus(_hCard, new byte[256], ref nameLen, out state, out proto, buf, ref len);
			}
			Check(rc, "SCardGetAttrib");
			byte[] attr = new byte[(int)len];
			Buffer.BlockCopy(buf, 0, attr, 0, attr.Length);
			return attr;
		}

		public override string[] CommandTrace
		{
			get { lock (_Trace) return _Trace.ToArray(); }
		}

		protected override bool? WaitCardPresence(string Reader, bool? Known, int Timeout)
		{
			if (_hEventContext == IntPtr.Zero)
				Check(SCardEstablishContext((IntPtr)(int)SCOPE.System, IntPtr.Zero, IntPtr.Zero, out _hEventContext), "SCardEstablishContext");
			SCARD_READERSTATE[] rs = new SCARD_READERSTATE[1];
			rs[0].szReader = Reader;
			rs[0].rgbAtr = new byte[33];
			rs[0].dwCurrentState = (IntPtr)(Known == true ? SCARD_STATE_PRESENT : SCARD_STATE_EMPTY);
			int rc = SCardGetStatusChange(_hEventContext, (IntPtr)Timeout, rs, (IntPtr)1);
			if (rc == SCARD_E_TIMEOUT)
				return Known;
			if (rc != SCARD_S_SUCCESS)
			{
				System.Threading.Thread.Sleep(Timeout);
				return null;
			}
			return ((long)rs[0].dwEventState & SCARD_STATE_PRESENT) != 0;
		}

		protected override void CancelWait()
		{
			if (_hEventContext != IntPtr.Zero)
				SCardCancel(_hEventContext);
		}
	}
}
