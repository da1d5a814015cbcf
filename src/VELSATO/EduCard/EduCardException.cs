/*
 * Defines the two exceptions the card code throws: TransactionErrorException for a failed mutual
 * authentication or a rejected PIN length, carrying a message and optionally an inner exception,
 * and AcosErrorException for a card status word other than the normal one, which keeps that status
 * so callers such as Authenticate can accept specific values.
 */
using System;

namespace EduCardLibrary{
    public class TransactionErrorException : ApplicationException {

        public TransactionErrorException (string message) : base(message){ }
        public TransactionErrorException (string message, ushort SW1SW2, Exception innerException) : base(message, innerException) { }

    }

    public class AcosErrorException : ApplicationException {

        private ushort mSW1SW2;

        public AcosErrorException (string message, ushort SW1SW2) : base(message){
            mSW1SW2 = SW1SW2;
        }

        public AcosErrorException (string message, ushort SW1SW2, Exception innerException) : base(message, innerException){
            mSW1SW2 = SW1SW2;
        }

        public ushort SW1SW2
        {
            get
            {

                return mSW1SW2;
            }
        }
    }

}
