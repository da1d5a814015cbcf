/*
 * Exception raised by the license check when the decoded license does not match this machine.
 */
using System;
using System.Runtime.Serialization;

namespace VELSATO.License
{
    [Serializable]
    public class InvalidLicenseException : System.Exception
    {
        public InvalidLicenseException() : base() { }
        public InvalidLicenseException(string message) : base(message) { }
        protected InvalidLicenseException(
            SerializationInfo info,
            StreamingContext context) { }

        /// <summary>
        /// Returns only the message, without the type name or stack trace.
        /// </summary>
        public override string ToString()
        {
            return Message;
        }

    } // Class InvalidLicenseException

}
