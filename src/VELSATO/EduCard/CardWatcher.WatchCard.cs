using System;
using System.Collections.Specialized;
using System.Threading;

namespace EduCardLibrary
{
    public partial class CardWatcher
    {
        /// <summary>
        /// The watcher thread: lists the readers into SCard.SCardReaderState, then waits for state
        /// changes. An inserted card is tagged in pvUserData from its ATR ('T' for a terminal card,
        /// else ATR byte 7 of an "EPA" card), its PAN ID (ATR bytes 11-12) goes to SCardBasicData,
        /// and CardInserted is raised; a removal clears the tag and raises CardInserted with type 0.
        /// </summary>
        private void WatchCard()
        {
            try
            {
                if (SCard.hContext == IntPtr.Zero)
                {
                    IntPtr ctx;
                    if (SCard.SCardEstablishContext(SCard.SCARD_SCOPE_SYSTEM, out ctx) != 0) return;
                    SCard.hContext = ctx;
                }
                string[] names;
                if (SCard.SCardListReaders(SCard.hContext, out names) != 0) names = new string[0];
                int count = Math.Min(names.Length, SCard.MAXREADERS);
                Readers = new StringCollection();
                for (int i = 0; i < count; i++)
                {
                    Readers.Add(names[i]);
                    SCard.SCardReaderState[i].szReader = names[i];
                    SCard.SCardReaderState[i].dwCurrentState = SCard.SCARD_STATE_UNAWARE;
                    SCard.SCardReaderState[i].pvUserData = 0;
                }
                if (count == 0) return;

                while (!_RequestStop)
                {
                    int rc = SCard.SCardGetStatusChange(SCard.hContext, 200, count);
                    if (rc == 0)
                    {
                        for (int i = 0; i < count; i++)
                            CheckReader(i);
                    }
                    else if (rc != SCard.SCARD_E_TIMEOUT)
                    {
                        Thread.Sleep(200);
                    }
                    // Lets the card classes use the shared context between the waits.
                    Thread.Sleep(20);
                }
            }
            catch (ThreadAbortException)
            {
            }
        }

        private void CheckReader(int i)
        {
            SCARD_READERSTATE rs = SCard.SCardReaderState[i];
            uint state = rs.dwEventState & ~SCard.SCARD_STATE_CHANGED;
            bool wasPresent = (rs.dwCurrentState & SCard.SCARD_STATE_PRESENT) != 0;
            bool present = (state & SCard.SCARD_STATE_PRESENT) != 0;
            SCard.SCardReaderState[i].dwCurrentState = state;
            if (present == wasPresent && rs.dwCurrentState != SCard.SCARD_STATE_UNAWARE) return;
            if (!present)
            {
                if (!wasPresent) return;
                SCard.SCardReaderState[i].pvUserData = 0;
                SCard.SCardBasicData[i] = new SCARD_BASIC_DATA();
                OnCardInserted(i, 0, "Karte entfernt");
                return;
            }
            byte[] atr = rs.rgbAtr;
            int tag = 0;
            if (rs.cbAtr >= 14 && atr[12] == 'T' && atr[13] == 'K')
                tag = 'T';
            else if (rs.cbAtr >= 19 && atr[8] == 'E' && atr[9] == 'P' && atr[10] == 'A')
                tag = atr[7];
            SCard.SCardReaderState[i].pvUserData = tag;
            SCard.SCardBasicData[i] = new SCARD_BASIC_DATA();
            if (tag != 0 && tag != 'T')
                SCard.SCardBasicData[i].PanID = (ushort)((atr[11] << 8) | atr[12]);
            OnCardInserted(i, tag, tag == 0 ? "Unbekannte Karte" : "Karte eingesteckt");
        }
    }
}
