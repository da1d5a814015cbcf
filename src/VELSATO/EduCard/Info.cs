/*
 * Collects card details for one reader at construction. If the reader state's pvUserData is not
 * one of three marker values, it returns with every field at its default. Otherwise PanID and
 * QuickBalance are copied from SCard.SCardBasicData, and only for PanID 0x9010 are 20 bytes read
 * from EF 0x02 under DF 0xDF81: bytes 0 to 2 form the 24-bit Auflage and bytes 3 to 9 the
 * Schulkennzahl, decoded as Windows-1252. The properties format these values for display.
 */
using System;
using System.Text;

namespace EduCardLibrary
{
    /// <summary>
    /// Returns all Information about the Inserted Card
    /// </summary>
    public class Info {

        private ushort mPanID;
        private ushort mSW1SW2;
        private string mSKZ;
        private int mAuflage;
        private int mQuickBalance;

        public Info (int ReaderNumber) {

            // No card inserted
            if (SCard.SCardReaderState[ReaderNumber].pvUserData != 0x45 &&
                SCard.SCardReaderState[ReaderNumber].pvUserData != 0x53 &&
                SCard.SCardReaderState[ReaderNumber].pvUserData != 0x42)
                return;

            byte[] Response = new byte[128];
            int ResponseLength = Response.Length;

            // Universal data
            mPanID = SCard.SCardBasicData[ReaderNumber].PanID;
            mQuickBalance = SCard.SCardBasicData[ReaderNumber].QuickBalance;

            if (SCard.SCardBasicData[ReaderNumber].PanID == 0x9010){

                CustomerCard Kk = new CustomerCard();
                try{
                    Kk.Activate(ReaderNumber);
                    Kk.ReadFile(0x3F00, 0xDF81, 0x02, Response, out ResponseLength, 20, 0);
                }
                finally{
                    Kk.Deactivate();
                }

                // The shared status word PCSCRequest stored for the last exchange, here the final
                // read; Deactivate sends no APDU, so it leaves the value unchanged.
                mSW1SW2 = SCard.SW1SW2;
                mSKZ = Encoding.GetEncoding(1252).GetString(Response, 3, 7);
                mAuflage = Convert.ToInt32(((Response[0]) << 16) + ((Response[1]) << 8) + (Response[2]));
            }
        }

        public string PanID {
            get {
                // Four uppercase hex digits: 0x9010 gives 9010.
                return String.Format("{0:X4}", mPanID);
            }
        }

        public int SW1SW2 {
            get {
                return mSW1SW2;
            }
        }

        public string Schulkennzahl {
            get {
                return mSKZ;
            }
        }

        public int Auflage {
            get {
                return mAuflage;
            }
        }

        public string QuickBalance {
            get {
                // The stored value is in hundredths: 1234 becomes 12.34, formatted as currency in
                // the current culture.
                return String.Format("{0:C2}", Convert.ToDouble(mQuickBalance) / 100.0);
            }
        }
    }
}
