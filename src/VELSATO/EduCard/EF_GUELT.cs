/*
 * Holds a 34-byte card record with a 10-byte class text, two 8-character yyyyMMdd dates and 8 flag
 * bytes, stored in file 0x0002 under 0x3F00/0xDF81. Reader fills the fields from fixed offsets 0,
 * 10, 18 and 26. The property setters cut or pad values to those widths, and the Writer overloads
 * either lay the fields out again at the same offsets or write caller-supplied bytes unchanged.
 * Reading activates only the CC reader, while writing activates both the CC and TCC readers.
 */
namespace EduCardLibrary
{
    public class EF_GUELT
    {
        /// <summary>
        /// Second reader passed to Activate when writing; the one-argument constructor sets it to
        /// -1.
        /// </summary>
        private int mTccReaderNumber;
        private int mCcReaderNumber;
        private string mKlasse;
        private string mGueltigAb;
        private string mGueltigBis;
        /// <summary>
        /// The same array is kept for the object's lifetime: the Flags setter copies into it and
        /// the getter returns it, so a caller can change it in place.
        /// </summary>
        private byte[] mFlags = new byte[8];

        public EF_GUELT(int ReaderNumber)
        {
            mCcReaderNumber = ReaderNumber;
            mTccReaderNumber = -1;
        }

        public EF_GUELT(int CcReaderNumber, int TcReaderNumber)
        {
            mCcReaderNumber = CcReaderNumber;
            mTccReaderNumber = TcReaderNumber;
        }
        

        public void Reader()
        {
            // The buffer is 40 bytes for a 0x22 (34) byte read, and the decoding below uses fixed
            // offsets whatever length comes back.
            byte[] Response = new byte[40];
            int ResponseLenght = Response.Length;
            CustomerCard Karte = new CustomerCard();
            try
            {
                Karte.Activate(mCcReaderNumber);
                Karte.ReadFile(0x3F00, 0xDF81, 0x0002, Response, out ResponseLenght, 0x0022, 0x0000);
            }
            finally
            {
                Karte.Deactivate();
            }
            // Klasse is decoded as code page 1252 and stripped of trailing NULs and spaces, so the
            // value read from the card is unpadded, unlike a value set through the Klasse setter.
            mKlasse = System.Text.Encoding.GetEncoding(1252).GetString(Response, 0, 10);
            mKlasse = mKlasse.TrimEnd('\0');
            mKlasse = mKlasse.TrimEnd();
            mGueltigAb = System.Text.Encoding.ASCII.GetString(Response, 10, 8);
            mGueltigBis = System.Text.Encoding.ASCII.GetString(Response, 18, 8);
            for (int i = 0; i < 8; i++)
                mFlags[i] = Response[26 + i];
        }
        public string Klasse
        {
            get { return mKlasse; }
            set
            {
                // Leading whitespace is dropped, then the text is cut or right-padded to exactly
                // 10 characters; for example, "  5a" becomes "5a" followed by eight spaces.
                value = value.TrimStart();
                if (value.Length > 10)
                {
                    mKlasse = value.Substring(0, 10);
                }
                else
                {
                    mKlasse = value.PadRight(10);
                }
            }
        }

        public string GueltigAb
        {
            get { return mGueltigAb; }
            set
            {
                value = value.TrimStart();
                if (value.Length > 8)
                {
                    mGueltigAb = value.Substring(0, 8);
                }
                else
                {
                    mGueltigAb = value.PadRight(8);
                }
            }
        }

        public System.DateTime GueltigBisDatum
        {
            get
            {
                // Rearranges the stored yyyyMMdd text as yyyy-MM-dd for Convert.ToDateTime, and
                // throws if the field is shorter than 8 characters or its digits do not form a
                // date.
                return System.Convert.ToDateTime(mGueltigBis.Substring(0, 4) + "-" + mGueltigBis.Substring(4, 2) + "-" + mGueltigBis.Substring(6, 2));
            }
            set
            {
                // The yyyyMMdd format always produces 8 characters, so the date setters write the
                // field directly instead of going through the padding setters.
                mGueltigBis = string.Format("{0:yyyyMMdd}", value);
            }
        }
        public System.DateTime GueltigVonDatum
        {
            get
            {
                return System.Convert.ToDateTime(GueltigAb.Substring(0, 4) + "-" + mGueltigAb.Substring(4, 2) + "-" + mGueltigAb.Substring(6, 2));
            }
            set
            {
                mGueltigAb = string.Format("{0:yyyyMMdd}", value);
            }
        }
        public string GueltigBis
        {
            get { return mGueltigBis; }
            set
            {
                value = value.TrimStart();
                if (value.Length > 8)
                {
                    mGueltigBis = value.Substring(0, 8);
                }
                else
                {
                    mGueltigBis = value.PadRight(8);
                }
            }
        }

        public byte[] Flags
        {
            get { return mFlags; }
            set
            {
                // At most 8 bytes are copied; a shorter array overwrites only the leading bytes,
                // and the rest keep their earlier values.
                int len = 8;
                if (value.Length < 8)
                    len = value.Length;
                System.Buffer.BlockCopy(value, 0, mFlags, 0, len);
            }
        }

        public void Writer(string AlleDaten)
        {
            byte[] authData = new byte[34];
            System.Text.Encoding TextEnkoder = System.Text.Encoding.GetEncoding(1252);
            int position = 0;

            // The text is encoded in code page 1252 and at most 34 bytes are copied, so the rest
            // of authData stays zero: a 20-byte text is followed by 14 zero bytes, and a longer
            // text is cut off at 34.
            int OriginalBytesLen = TextEnkoder.GetBytes(AlleDaten).Length;

            int AuthDataLen = authData.Length;
            if (OriginalBytesLen > AuthDataLen)
                OriginalBytesLen = AuthDataLen;

            System.Buffer.BlockCopy(TextEnkoder.GetBytes(AlleDaten), 0, authData, position, OriginalBytesLen);

            CustomerCard Karte = new CustomerCard();
            try
            {
                Karte.Activate(mCcReaderNumber, mTccReaderNumber);
                Karte.WriteFile(0x3F00, 0xDF81, 0x0002, authData, authData.Length, 0x0000);
            }
            finally
            {
                Karte.Deactivate();
            }
        }
        public void Writer(byte[] AlleDaten)
        {
            CustomerCard Karte = new CustomerCard();
            try
            {
                Karte.Activate(mCcReaderNumber, mTccReaderNumber);
                // The array is written as given, using its own length, starting at offset 0.
                Karte.WriteFile(0x3F00, 0xDF81, 0x0002, AlleDaten, AlleDaten.Length, 0x0000);
            }
            finally
            {
                Karte.Deactivate();
            }
        }
        public void Writer()
        {
            // Writes the current fields, so Reader or the setters must run first, because a null
            // text makes the four-argument overload's setter calls throw.
            Writer(mKlasse, mGueltigAb, mGueltigBis, mFlags);
        }
        public void Writer(string Klasse, string GueltigAb, string GueltigBis)
        {
            // The flags default to eight zero bytes.
            byte[] Flags = new byte[8];
            Writer(Klasse, GueltigAb, GueltigBis, Flags);
        }
        public void Writer(string Klasse, string GueltigAb, string GueltigBis, byte[] Flags)
        {
            byte[] authData = new byte[34];
            System.Text.Encoding TextEnkoder = System.Text.Encoding.GetEncoding(1252);
            int position = 0;

            // Passing the arguments through the property setters fixes each text at its width, so
            // the position advances by 10, 8 and 8 and the flags start at byte 26, matching the
            // layout Reader decodes.
            this.Klasse = Klasse;
            this.GueltigAb = GueltigAb;
            this.GueltigBis = GueltigBis;
            this.Flags = Flags;
            // kdvalues.klasse
            System.Buffer.BlockCopy(TextEnkoder.GetBytes(mKlasse), 0, authData, position, TextEnkoder.GetBytes(mKlasse).Length);
            // Code page 1252 uses one byte per character, so the character count equals the number
            // of bytes just copied.
            position += mKlasse.Length;
            // GültigAb
            System.Buffer.BlockCopy(TextEnkoder.GetBytes(mGueltigAb), 0, authData, position, TextEnkoder.GetBytes(mGueltigAb).Length);
            position += mGueltigAb.Length;
            // gültigBis
            System.Buffer.BlockCopy(TextEnkoder.GetBytes(mGueltigBis), 0, authData, position, TextEnkoder.GetBytes(mGueltigBis).Length);
            position += mGueltigBis.Length;
            //Flags
            System.Buffer.BlockCopy(mFlags, 0, authData, position, mFlags.Length);

            CustomerCard Karte = new CustomerCard();
            try
            {
                Karte.Activate(mCcReaderNumber, mTccReaderNumber);
                Karte.WriteFile(0x3F00, 0xDF81, 0x0002, authData, authData.Length, 0x0000);
            }
            finally
            {
                Karte.Deactivate();
            }
        }
    }
}
