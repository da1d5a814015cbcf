/*
 * Two classes whose constructors do all the work: VerifyPin checks one PIN and VerifyChangePin
 * replaces one, both on the card in the given reader. Each rejects a PIN longer than 16 characters
 * with TransactionErrorException before the card is opened, pads it on the right with '0' to
 * exactly 16 characters for the packing in CustomerCard, and deactivates the card in finally; a
 * rejected PIN surfaces as an exception from the constructor.
 */
namespace EduCardLibrary{
    public class VerifyPin{

        public VerifyPin(int ReaderNumber, string Pin, int PinNummer) {

            if (Pin.Length > 16){

                throw new TransactionErrorException("Die Pin ist zu lang!");
            }

            // Example: 1234 becomes 1234000000000000, which the card code packs as 12 34 00 00 00
            // 00 00 00.
            Pin = Pin.PadRight(16, '0');

            CustomerCard Kk = new CustomerCard();
            try {
                Kk.Activate(ReaderNumber);
                Kk.VerfyPin(Pin, PinNummer);
            }
            finally {
                Kk.Deactivate();
            }
        }
    }

    public class VerifyChangePin{

        public VerifyChangePin (int ReaderNumber, string OldPin, string NewPin, int PinNummer) {

            if (OldPin.Length > 16) {
                throw new TransactionErrorException("Die alte PIN ist zu lang!");
            }
            OldPin = OldPin.PadRight(16, '0');

            if (NewPin.Length > 16) {
                throw new TransactionErrorException("Die neue PIN ist zu lang!");
            }
            NewPin = NewPin.PadRight(16, '0');
            
            CustomerCard Kk = new CustomerCard();
            try {
                Kk.Activate(ReaderNumber);
                Kk.VerfyChangePin(OldPin, NewPin, PinNummer);
            }
            finally {
                Kk.Deactivate();
            }
        }
    }
}
