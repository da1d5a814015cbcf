/*
 * Reads the IEP number from the card in the given reader: 30 bytes from offset 3 of EF 0x0101
 * under DF 0xDF01, without first selecting the master file, deactivating the card even when the
 * read throws. The first five bytes form a 40-bit big-endian number, written in decimal and
 * left-padded with zeros to 12 digits for BoersenNummer.
 */
using System;

namespace EduCardLibrary{
    /// <summary>
    /// Returns the IEP number of the Inserted Card
    /// </summary>
    /// 

     public class IEPNummer {

        private string mIEPNo;

        public IEPNummer (int ReaderNumber) {

            byte[] Response = new byte[35];
            int ResponseLength = Response.Length;

            CustomerCard Kk = new CustomerCard();
            try {
                Kk.Activate(ReaderNumber);
                Kk.ReadFile(0x0000, 0xDF01, 0x0101, Response, out ResponseLength, 30, 3);
            }
            finally {
                Kk.Deactivate();
            }

            UInt64 IntIepNo = 0;
            // Shifts of 32, 24, 16, 8 and 0: bytes 00 00 00 01 00 give 256, shown as 000000000256.
            for (int i = 0; i < 5; i++) {
                UInt64 temp = System.Convert.ToUInt64(Response[i]);
                IntIepNo = IntIepNo | (temp << (32-(i*8)));
            }

            mIEPNo = System.Convert.ToString(IntIepNo);
            mIEPNo = mIEPNo.PadLeft(12, '0');

        }

        public string BoersenNummer{

            get{
                return mIEPNo;
            }
        }
    }

}
