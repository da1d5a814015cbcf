/*
 * Each method opens a card session on the reader chosen at construction, runs one card read or
 * write, and deactivates the card in a finally block, so an exception from the card call still
 * ends the session. Every method returns false, so results come back only through Data and
 * ResponseLenght, or as exceptions.
 */
namespace EduCardLibrary
{
    public class EF_ANY_FILE
    {
        /// <summary>
        /// Reader index passed to every Activate call in this class.
        /// </summary>
        private int ReaderNumber = 0;

        public EF_ANY_FILE(int ReaderNumber)
        {
            this.ReaderNumber = ReaderNumber;
        }

        /// <summary>
        /// The card is deactivated whether the write returns normally or throws.
        /// </summary>
        public bool WriteAnyFileWithKeys(int MfId, uint DfId, uint EfId, byte KkKeyId, byte TkKeyId, byte[] Data, int DataLength, int Offset)
        {
            CustomerCard Karte = new CustomerCard();
            // Activate runs before the try, so Deactivate is reached only after activation has
            // succeeded.
            Karte.Activate(ReaderNumber);
            try
            {
                Karte.WriteFileWithKeys(MfId, DfId, EfId, KkKeyId, TkKeyId, Data, DataLength, Offset);
            }
            finally
            {
                Karte.Deactivate();
            }

            return false;
        }
        public bool ReadAnyFile(uint MfId, uint DfId, uint EfId, byte[] Data, out int ResponseLenght, int DataLength, int Offset)
        {
            CustomerCard Karte = new CustomerCard();
            Karte.Activate(ReaderNumber);
            try
            {
                Karte.ReadFile(MfId, DfId, EfId, Data, out ResponseLenght, DataLength, Offset);
            }
            finally
            {
                Karte.Deactivate();
            }

            return false;
        }
        public bool ReadAnyFileWithKey(uint MfId, uint DfId, uint EfId, byte KkKeyId, byte TkKeyId, byte[] Data, out int ResponseLenght, int DataLength, int Offset)
        {
            CustomerCard Karte = new CustomerCard();
            Karte.Activate(ReaderNumber);
            try
            {
                Karte.ReadFileWithKeys(MfId, DfId, EfId, KkKeyId, TkKeyId, Data, out ResponseLenght, DataLength, Offset);
            }
            finally
            {
                Karte.Deactivate();
            }

            return false;
        }
        public bool ReadAnyFileWithPin(uint MfId, uint DfId, uint EfId, byte KkKeyId, string Pin3, byte[] Data, out int ResponseLenght, int DataLength, int Offset)
        {
            CustomerCard Karte = new CustomerCard();
            Karte.Activate(ReaderNumber);
            try
            {
                // DfId is narrowed to ushort for PIN verification, so only its low 16 bits count:
                // 0x1DF81 becomes 0xDF81.
                Karte.VerfyPin(Pin3, (ushort)DfId, KkKeyId);
                // After the PIN check, the read passes zero for the MF and DF ids and addresses
                // the file by EfId alone.
                Karte.ReadFile(0x0000, 0x0000, EfId, Data, out ResponseLenght, DataLength, Offset);
            }
            finally
            {
                Karte.Deactivate();
            }

            return false;
        }
        public bool WriteAnyFileWithPin(uint MfId, uint DfId, uint EfId, byte KkKeyId, string Pin3, byte[] Data, int DataLength, int Offset)
        {
            CustomerCard Karte = new CustomerCard();
            Karte.Activate(ReaderNumber);
            try
            {
                Karte.VerfyPin(Pin3, (ushort)DfId, KkKeyId);
                // Unlike the other writes, no MF or DF id is passed here, only EfId, the data, its
                // length and the offset.
                Karte.WritePreselectedFile(EfId, Data, DataLength, Offset);
            }
            finally
            {
                Karte.Deactivate();
            }

            return false;
        }
    }
}
