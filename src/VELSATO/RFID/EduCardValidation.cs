using System;
using EduCardLibrary;

namespace VELSATO.RFID
{
    /// <summary>
    /// Writes the validity record (EF_GUELT: class, valid from, valid to) to the EduCard in the
    /// customer-card reader, authenticated by the terminal card in the terminal reader.
    /// </summary>
    public class EduCardValidation
    {
        public string CCReaderName { get; set; }
        public string TCReaderName { get; set; }

        private CardWatcher _Watcher;

        public EduCardValidation()
        {
            CCReaderName = "";
            TCReaderName = "";
        }

        /// <summary>
        /// Dates may be given as yyyyMMdd or in any form DateTime reads. Returns 0 when written, -1
        /// when no customer card is found within 3 s.
        /// </summary>
        public int ValidateCard(string Klasse, string ValidFrom, string ValidTo)
        {
            if (_Watcher == null)
                _Watcher = new CardWatcher();

            int cc = -1, tc = -1;
            for (int t = 0; t < 60 && cc < 0; t++)
            {
                cc = FindReader(CCReaderName, false);
                if (cc < 0) System.Threading.Thread.Sleep(50);
            }
            if (cc < 0)
                return -1;
            tc = FindReader(TCReaderName, true);

            EF_GUELT guelt = new EF_GUELT(cc, tc);
            guelt.Writer(Klasse ?? "", ToCardDate(ValidFrom), ToCardDate(ValidTo));
            return 0;
        }

        public void EndEduCardValidation()
        {
            if (_Watcher != null)
                _Watcher.StopWatching();
            _Watcher = null;
        }

        private static int FindReader(string Name, bool Terminal)
        {
            for (int i = 0; i < SCard.MAXREADERS; i++)
            {
                SCARD_READERSTATE rs = SCard.SCardReaderState[i];
                if (rs.szReader == null || (Name != null && Name != "" && !rs.szReader.Contains(Name)))
                    continue;
                bool isTerminal = rs.pvUserData == 'T';
                if (rs.pvUserData != 0 && isTerminal == Terminal)
                    return i;
            }
            return -1;
        }

        private static string ToCardDate(string Date)
        {
            DateTime d;
            if (Date == null) return "";
            if (Date.Length == 8 && DateTime.TryParseExact(Date, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out d))
                return Date;
            return DateTime.TryParse(Date, out d) ? d.ToString("yyyyMMdd") : Date;
        }
    }
}
