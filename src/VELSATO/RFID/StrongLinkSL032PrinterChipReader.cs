/*
 * Reads an RFID card number through a printer connection that is passed in, instead of through a
 * serial port of its own. Open casts the given printer to EasyPrinterComm and opens it.
 * ReadChipCardNumber sets the printer to answer synchronously, picks a read command by firmware
 * version, can reverse the byte order of the returned hex UID, and then formats the result. Close
 * only drops the printer reference.
 */
using VELSATO.Printer;
using System.Threading;


namespace VELSATO.RFID
{
    public class StrongLinkSL032PrinterChipReader : BasicChipReader
    {
        public StrongLinkSL032PrinterChipReader()
            : base()
        {
            _CardIdNrLen = 10;
            _Printer = null;
        }

        ~StrongLinkSL032PrinterChipReader()
        {
            Close();
        }
        private EasyPrinterComm _Printer = null;

        #region "Open / Close for Printer interface"

        public override int Open(BasicPrinter Printer)
        {
            int RetVal = 0;
            try
            {
                if (Printer != null)
                {
                    // The cast throws if the object is not an EasyPrinterComm. The catch turns
                    // that, or any exception from Open, into -1. A null printer gives -2 instead.
                    _Printer = (EasyPrinterComm)Printer;

                    _Printer.Open();
                }
                else
                {
                    RetVal = -2;
                }
            }
            catch
            {
                RetVal = -1;
            }
            return RetVal;
        }

        /// <summary>
        /// Opening by port name does nothing and reports success, because this reader only works
        /// through a printer.
        /// </summary>
        public override int Open(string strPortName)
        {
            return 0;
        }

        public override int Close()
        {
            // The printer itself stays open; only the reference is released, so later reads return
            // -1011.
            _Printer = null;
            return 0;
        }
        #endregion

        #region "Public Methodes"

        public override int ReadChipCardNumber()
        {
            int iRetCode = 0;
            string strRetBuf = "";
            if (_Printer != null)
            {
                // Answers are awaited synchronously and kept away from the printer's state handler
                // during the read. Both flags are set back once the read call returns.
                _Printer.WaitForAnswer = true;
                _Printer.MessageToStateHandler = false;
                Thread.Sleep(2000);
                int iPrinterRetCode = 0;
                // Firmware below 305 uses the basic read command; 305 and above use the extended
                // one.
                if (_FirmwareVersion < 305)
                {
                    iPrinterRetCode = _Printer.ReadRfidCardNumber(ref strRetBuf);
                }
                else
                {
                    iPrinterRetCode = _Printer.ReadExtRfidCardNumber(ref strRetBuf);
                }
                _Printer.WaitForAnswer = false;
                _Printer.MessageToStateHandler = true;

                if (iPrinterRetCode == 0)
                {
                    if (strRetBuf.Length >= 1)
                    {
                        _CardNrId = strRetBuf;
                        if (_UseReverseUID == true)
                        {
                            string s = _CardNrId;
                            // An 8-character UID is reversed in 2-character pairs, so "A1B2C3D4"
                            // becomes "D4C3B2A1".
                            if (s.Length == 8)
                            {
                                _CardNrId = s.Substring(6, 2) + s.Substring(4, 2) + s.Substring(2, 2) + s.Substring(0, 2);
                            }
                            else
                            {
                                _CardNrId = "";
                                // Other lengths are reversed pair by pair and an odd last
                                // character is dropped, so "ABCDE" gives "CDAB".
                                for (int i = 0; i + 1 < s.Length; i += 2)
                                {
                                    _CardNrId = s.Substring(i, 2) + _CardNrId;
                                }
                            }
                        }
                        FormatCardIdNr();
                    }
                    else
                    {
                        _CardNrId = string.Empty;
                        iRetCode = -1007;
                    }
                }
                else
                {
                    _CardNrId = string.Empty;
                    iRetCode = -1002;
                }
            }
            else
            {
                _CardNrId = string.Empty;
                iRetCode = -1011;
            }
            return iRetCode;
        }

        public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            return 0;
        }
        #endregion
    }
}
