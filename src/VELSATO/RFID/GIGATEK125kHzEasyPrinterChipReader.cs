/*
 * Reads a 125 kHz card number through an already connected EasyPrinterComm rather than through a
 * port of its own. Open takes the printer object, ReadChipCardNumber asks it for the number as a
 * hex string and stores it in the inherited _CardNrId, and Close only drops the reference. Key
 * data is not used.
 */
using VELSATO.Printer;
using VELSATO.Crypto;

namespace VELSATO.RFID
{
    public class GIGATEK125kHzEasyPrinterChipReader : BasicChipReader
    {
        private EasyPrinterComm _Printer;
        
        public GIGATEK125kHzEasyPrinterChipReader()
        {
            _Printer = null;
            _CardIdNrLen = 10;
        }
        ~GIGATEK125kHzEasyPrinterChipReader()
        {
            Close();
        }

        public override int Open(BasicPrinter Printer)
        {
            int iRet = 0;
            try
            {
                if(Printer !=null)
                {
                    // A printer object that is not an EasyPrinterComm makes this cast throw, and
                    // the catch turns that into -1; a null printer gives -2.
                    _Printer = (EasyPrinterComm)Printer;
                    _Printer.Open();
                    
                }
                else
                {
                    iRet = -2;
                }
            }
            catch
            {
                iRet = -1;
            }
 
            return iRet;
        }

        public override int Open(string strPortName)
        {
            return 0;// Printer is already open...
        }

        public override int Close()
        {
            _Printer = null;
            return 0;
        }

        override public int ReadChipCardNumber()
        {
            int iRet = 0;
            
            string CardIDHexString = "";

            if (_Printer != null)
            {
                // The two flags are switched only for the duration of ReadRfidCardNumber and are
                // set back afterwards, whatever the result.
                _Printer.WaitForAnswer = true;
                _Printer.MessageToStateHandler = false;

                int iResult = _Printer.ReadRfidCardNumber(ref CardIDHexString);

                _Printer.WaitForAnswer = false;
                _Printer.MessageToStateHandler = true;

                if (iResult == 0)
                {
                    // On success the raw hex string is stored and then passed to the base class
                    // FormatCardIdNr. -1002 means the printer read failed, and -1011 means Open
                    // never succeeded or Close has run.
                    _CardNrId = CardIDHexString;
                    FormatCardIdNr();
                }
                else
                {
                    _CardNrId = string.Empty;
                    iRet = -1002;
                }
            }
            else
            {
                _CardNrId = string.Empty;
                iRet = -1011;
            }

            return iRet;
        }

        override public int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            return 0; // Not suported!!
        }
    }
}
