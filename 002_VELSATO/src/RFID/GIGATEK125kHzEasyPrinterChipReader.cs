using VELSATO.Printer;

namespace VELSATO.RFID
{
    /*! <summary> Special class to use the EasyPrinter chip reader </summary>
     */
    public class GIGATEK125kHzEasyPrinterChipReader : BasicChipReader
    {
        /// <summary>
        /// The printer is borrowed from the caller; this class never closes it.
        /// </summary>
        EasyPrinterComm _Printer;

        // c'tor
        public GIGATEK125kHzEasyPrinterChipReader()
        {
            _Printer = null;
        }

        ~GIGATEK125kHzEasyPrinterChipReader()
        {
            // Close only drops the reference, so the finalizer leaves the printer port open.
            Close();
        }

        public override int Open(BasicPrinter Printer)
        {
            int ret = 0;

            try
            {
                if (Printer != null)
                {
                    // A printer that is not an EasyPrinterComm throws InvalidCastException here,
                    // and the catch reports it as -1, the same as a port failure.
                    _Printer = (EasyPrinterComm)Printer;
                    _Printer.Open();
                }
                else
                {
                    ret = -2; // no printer given
                }
            }
            catch
            {
                ret = -1; // printer port could not be opened
            }

            return ret;
        }

        public override int Close()
        {
            _Printer = null; // don't close. It will be closed by the calling function.
            return 0;
        }

        /// <summary>
        /// Returns 0 on success, -1002 when the chip could not be read, and -1011 when no printer
        /// is open.
        /// </summary>
        public override int ReadChipCardNumber()
        {
            int ret = 0;
            string strBuf = "";

            if (_Printer != null)
            {
                // Waits for the reply and keeps the answer away from the state handler during the
                // read; both flags are set back afterwards.
                _Printer.WaitForAnswer = true;
                _Printer.MessageToStateHandler = false;
                int cmd_ret = _Printer.ReadRfidCardNumber(ref strBuf);
                _Printer.WaitForAnswer = false;
                _Printer.MessageToStateHandler = true;
                if (cmd_ret == 0)
                {
                    _CardNrId = strBuf;
                }
                else
                {
                    _CardNrId = string.Empty;
                    ret = -1002; // chip could not be read
                }
            }
            else
            {
                _CardNrId = string.Empty;
                ret = -1011; // no printer opened
            }

            return ret;
        }

        /*! <summary>Set authentification data to reader device</summary>
         * <param name="ChipreaderData">Chip reader data </param>
         * <returns>always 0</returns>
         */
        public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            return 0; // there is no plausible method to give authentification data to this device
        }
    } // Class GIGATEK125kHzEasyPrinterChipReader
}
