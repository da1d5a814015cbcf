using System;
using System.Runtime.InteropServices;

namespace EduCardLibrary
{
    /// <summary>
    /// Reader state that CardWatcher keeps for one reader slot. pvUserData holds the tag of the card
    /// in it: 'T' terminal card, 'E'/'S'/'B' customer card (ATR byte 7), 0 none.
    /// </summary>
    public struct SCARD_READERSTATE
    {
        public string szReader;
        public int pvUserData;
        public uint dwCurrentState;
        public uint dwEventState;
        public uint cbAtr;
        public byte[] rgbAtr;
    }

    public struct SCARD_IO_REQUEST
    {
        public uint dwProtocol;
        public uint cbPciLength;
    }

    /// <summary>
    /// What CardWatcher reads from a customer card when it is inserted.
    /// </summary>
    public struct SCARD_BASIC_DATA
    {
        public ushort PanID;
        public int QuickBalance;
    }

    /// <summary>
    /// The winscard calls and the reader table shared by CustomerCard, TerminalCard, Info and
    /// CardWatcher. "winscard.dll" is mapped to pcsclite by VELSATO.dll.config; the native calls use
    /// pointer-sized DWORD/LONG as pcsclite does on 64-bit Linux.
    /// </summary>
    public class SCard
    {
        /// <summary>
        /// Sizes both shared tables. Count passed to SCardGetStatusChange must not exceed it.
        /// </summary>
        public const int MAXREADERS = 10;
        public const uint SCARD_SCOPE_SYSTEM = 2;
        public const uint SCARD_SHARE_SHARED = 2;
        public const uint SCARD_PROTOCOL_T0 = 1;
        public const uint SCARD_PROTOCOL_T1 = 2;
        public const int SCARD_LEAVE_CARD = 0;
        public const int SCARD_RESET_CARD = 1;
        public const uint SCARD_STATE_UNAWARE = 0x0000;
        public const uint SCARD_STATE_CHANGED = 0x0002;
        public const uint SCARD_STATE_EMPTY = 0x0010;
        public const uint SCARD_STATE_PRESENT = 0x0020;
        public const uint SCARD_STATE_INUSE = 0x0100;
        /// <summary>
        /// Error codes kept as signed ints so they compare directly with the int results of the
        /// native calls.
        /// </summary>
        public const int SCARD_E_TIMEOUT = unchecked((int)0x8010000A);
        public const int SCARD_E_CANCELLED = unchecked((int)0x80100002);
        public const ushort SW1SW2_NORMAL = 0x9000;

        public static IntPtr hContext = IntPtr.Zero;
        /// <summary>
        /// Each slot gets its ATR buffer once, so SCardGetStatusChange clears and fills it in
        /// place. At most 33 of its 36 bytes are ever written.
        /// </summary>
        public static SCARD_READERSTATE[] SCardReaderState = NewReaderStates();
        public static SCARD_BASIC_DATA[] SCardBasicData = new SCARD_BASIC_DATA[MAXREADERS];
        /// <summary>Status word of the last command sent to a card.</summary>
        public static ushort SW1SW2;

        private static SCARD_READERSTATE[] NewReaderStates()
        {
            SCARD_READERSTATE[] states = new SCARD_READERSTATE[MAXREADERS];
            for (int i = 0; i < MAXREADERS; i++)
                states[i].rgbAtr = new byte[36];
            return states;
        }

        /// <summary>
        /// Field order and sizes must match the native reader state: DWORD fields as pointer-sized
        /// IntPtr, with the ATR held inline as exactly 33 bytes. Any change shifts the offsets the
        /// native call reads and writes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct NativeReaderState
        {
            public string szReader;
            public IntPtr pvUserData;
            public IntPtr dwCurrentState;
            public IntPtr dwEventState;
            public IntPtr cbAtr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
            public byte[] rgbAtr;
        }

        /// <summary>
        /// Both DWORD fields are pointer-sized, so the header is 16 bytes on 64-bit and 8 on
        /// 32-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NativeIoRequest
        {
            public IntPtr dwProtocol;
            public IntPtr cbPciLength;
        }

        private static class Native
        {
            [DllImport("winscard.dll")]
            internal static extern int SCardEstablishContext(IntPtr dwScope, IntPtr r1, IntPtr r2, out IntPtr phContext);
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
            internal static extern int SCardTransmit(IntPtr hCard, ref NativeIoRequest pioSendPci, byte[] pbSendBuffer, IntPtr cbSendLength, IntPtr pioRecvPci, byte[] pbRecvBuffer, ref IntPtr pcbRecvLength);
            [DllImport("winscard.dll")]
            internal static extern int SCardGetStatusChange(IntPtr hContext, IntPtr dwTimeout, [In, Out] NativeReaderState[] rgReaderStates, IntPtr cReaders);
            [DllImport("winscard.dll")]
            internal static extern int SCardCancel(IntPtr hContext);
        }

        public static int SCardEstablishContext(uint dwScope, out IntPtr phContext)
        {
            return Native.SCardEstablishContext((IntPtr)dwScope, IntPtr.Zero, IntPtr.Zero, out phContext);
        }

        /// <summary>The reader names, an empty array when there are none.</summary>
        public static int SCardListReaders(IntPtr Context, out string[] Readers)
        {
            Readers = new string[0];
            IntPtr len = IntPtr.Zero;
            // The first call passes no buffer and only asks for the length. The second call fills
            // a buffer of that size.
            int rc = Native.SCardListReaders(Context, null, null, ref len);
            // On any error Readers stays the empty array.
            if (rc != 0) return rc;
            byte[] buf = new byte[(int)len];
            rc = Native.SCardListReaders(Context, null, buf, ref len);
            if (rc == 0)
                Readers = System.Text.Encoding.ASCII.GetString(buf, 0, (int)len).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            return rc;
        }

        public static int SCardConnect(IntPtr Context, string Reader, uint ShareMode, uint PreferredProtocols, out IntPtr CardHandle, out uint ActiveProtocol)
        {
            IntPtr ap;
            int rc = Native.SCardConnect(Context, Reader, (IntPtr)ShareMode, (IntPtr)PreferredProtocols, out CardHandle, out ap);
            // Only the low 32 bits of the pointer-sized result are kept.
            ActiveProtocol = (uint)(long)ap;
            return rc;
        }

        public static int SCardDisconnect(IntPtr CardHandle, int Disposition)
        {
            return Native.SCardDisconnect(CardHandle, (IntPtr)Disposition);
        }

        public static int SCardBeginTransaction(IntPtr CardHandle)
        {
            return Native.SCardBeginTransaction(CardHandle);
        }

        public static int SCardEndTransaction(IntPtr CardHandle, int Disposition)
        {
            return Native.SCardEndTransaction(CardHandle, (IntPtr)Disposition);
        }

        /// <summary>
        /// Sends Request[0..RequestLength) and receives at most Response.Length bytes. RecvPci is
        /// the (unused) receive protocol header, 0 for none.
        /// </summary>
        public static int SCardTransmit(IntPtr CardHandle, ref SCARD_IO_REQUEST IoRequest, byte[] Request, int RequestLength, uint RecvPci, byte[] Response, out int ResponseLength)
        {
            NativeIoRequest pci = new NativeIoRequest();
            pci.dwProtocol = (IntPtr)IoRequest.dwProtocol;
            // The header length is its own native size, which depends on the process bitness.
            pci.cbPciLength = (IntPtr)Marshal.SizeOf(typeof(NativeIoRequest));
            // Goes in as the buffer capacity and comes back as the number of bytes received.
            IntPtr len = (IntPtr)Response.Length;
            int rc = Native.SCardTransmit(CardHandle, ref pci, Request, (IntPtr)RequestLength, IntPtr.Zero, Response, ref len);
            // Reported as 0 on any error, so callers never see a length left over from a failed
            // call.
            ResponseLength = rc == 0 ? (int)len : 0;
            return rc;
        }

        public static int SCardCancel(IntPtr Context)
        {
            // With no context there is nothing to cancel. Success is returned without calling
            // winscard.
            return Context == IntPtr.Zero ? 0 : Native.SCardCancel(Context);
        }

        /// <summary>
        /// Waits up to Timeout ms for a change of the first Count slots of SCardReaderState against
        /// their dwCurrentState, and copies the event state and ATR back.
        /// </summary>
        public static int SCardGetStatusChange(IntPtr Context, uint Timeout, int Count)
        {
            // A fresh native array is built for every call. pvUserData is neither passed in nor
            // copied back, so the managed card tag survives.
            NativeReaderState[] rs = new NativeReaderState[Count];
            for (int i = 0; i < Count; i++)
            {
                rs[i].szReader = SCardReaderState[i].szReader;
                rs[i].dwCurrentState = (IntPtr)SCardReaderState[i].dwCurrentState;
                // Must be exactly 33 bytes to match the ByValArray SizeConst.
                rs[i].rgbAtr = new byte[33];
            }
            int rc = Native.SCardGetStatusChange(Context, (IntPtr)Timeout, rs, (IntPtr)Count);
            // On any error, including SCARD_E_TIMEOUT and SCARD_E_CANCELLED, the managed table
            // keeps its previous values.
            if (rc == 0)
            {
                for (int i = 0; i < Count; i++)
                {
                    // dwCurrentState is left unchanged here. Unless the caller copies dwEventState
                    // into it, the next wait sees the same difference and returns at once.
                    SCardReaderState[i].dwEventState = (uint)(long)rs[i].dwEventState;
                    SCardReaderState[i].cbAtr = (uint)(long)rs[i].cbAtr;
                    // Clearing first means a shorter new ATR leaves no bytes from the previous
                    // card. The copy is capped at 33 whatever cbAtr reports.
                    Array.Clear(SCardReaderState[i].rgbAtr, 0, SCardReaderState[i].rgbAtr.Length);
                    Buffer.BlockCopy(rs[i].rgbAtr, 0, SCardReaderState[i].rgbAtr, 0, Math.Min(33, (int)SCardReaderState[i].cbAtr));
                }
            }
            return rc;
        }
    }
}
