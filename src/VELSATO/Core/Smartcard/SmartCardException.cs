/*
 * Defines two serializable exception types, one for smart card errors and one for errors in APDU
 * command documents, each with a default message and a constructor that takes the caller's
 * message.
 */
using System;

namespace Core.Smartcard
{
    [Serializable]
    public class SmartCardException : Exception
    {

        public SmartCardException() : base("Smart card exception")
        { }

        public SmartCardException(string Message) : base(Message)
        { }

    }

    [Serializable]
    public class ApduCommandException : Exception
    {

        /// <summary>
        /// These constants only hold message texts; a thrower passes one to the string constructor
        /// so that callers can compare Message against the same constant.
        /// </summary>
        public const string NotValidDocument = "The file is not a valid APDU command document";
        public const string NoSuchCommand = "No such APDU command in the document";
        public const string ParamLeFormat = "Le parameter format is not correct";
        public const string ParamP3Format = "P3 parameter format is not correct";
        public const string NoSuchSequence = "No such APDU sequence in the document";
        public const string MissingApduOrCommand = "An Apdu or a Sequence is missing in this Sequence";

        public ApduCommandException() : base("APDU command exception")
        { }

        public ApduCommandException(string Message) : base(Message)
        { }

    }

}
