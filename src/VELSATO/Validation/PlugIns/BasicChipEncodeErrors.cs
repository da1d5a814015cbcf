using System;
using System.Linq;
using VELSATO.Printer;
using VELSATO.RFID;
using VELSATO.StateHandler;
using VELSATO.Printer.Defines;
using VELSATO.WebService;

namespace VELSATO.Validation.PlugIns
{
    /// <summary>
    /// Maps error names to decimal code strings; lookups compare names case-sensitively and return
    /// the first match.
    /// </summary>
    public static class BasicChipEncodeErrors
    {
        private static string[][] errors = 
        {
            new string[] { "NOERROR", "0"},
            new string[] { "READSERIAL_ERROR", "61440"},
            new string[] { "SELECT_ERROR", "61441"},
            new string[] { "READ_ERROR", "61442"},
            new string[] { "WRITE_ERROR", "61443"},
            new string[] { "CHECKCRC_ERROR", "61444"},
            new string[] { "CALCCRC_ERROR", "61445"},
            new string[] { "ADDSEGMENT_ERROR", "61446"},
            new string[] { "DELETESEGMENT_ERROR", "61447"},
            new string[] { "NO_PRINTER_INTF", "4096"},
            new string[] { "WRONG_READER", "4097"},
            new string[] { "DB_DATA_ERROR", "8192"},
            new string[] { "UNKNOWN_ERROR", "15728640"},
            new string[] { "EXCEPTION_AT_EXECUTION", "15728641"},
            new string[] { "EXCEPTION_AT_CONVERSION", "15728642"},
            new string[] { "AUTH_ERROR", "15728643"},
            new string[] { "NO_CARD_ERROR", "15728644"},
            new string[] { "NOT_IMPLEMENTED", "1073741824"}
        };
        #region Public functions
        /*!
         * retrieve the errorvalue as string from its name
         * 
         * @param[in] Name  the name of the error to search for in the errorarray
         * @result the resulting string which containes the errorvalue
         * */
        public static string ErrorFromName(string Name)
        {
            string szReturn = "";
            
            // Linear scan over the table; with duplicate names the first entry wins.
            foreach (string[] e in errors)
            {
                if (e[0] == Name)
                {
                    szReturn = e[1];
                    break;
                }
            }
            // An unknown name yields the empty string, not a numeric code.
            return szReturn;
        }
        /*!
        * retrieve the errorvalue as Integer from its name
        * 
        * @param[in] Name  the name of the error to search for in the errorarray
        * @result the resulting Integer which containes the errorvalue
        */
        public static Int32 Int32ErrorFromName(string Name)
        {
            // Int32.MaxValue is the result for an unknown name, so callers cannot tell it apart
            // from a real code by sign.
            Int32 iReturn = Int32.MaxValue;

            foreach (string[] e in errors)
            {
                if (e[0] == Name)
                {
                    try
                    {
                        iReturn = Convert.ToInt32(e[1]);
                    }
                    catch 
                    {
                        // Recursion ends because the conversion entry holds a plain decimal that
                        // always parses.
                        iReturn = BasicChipEncodeErrors.Int32ErrorFromName("EXCEPTION_AT_CONVERSION");
                    }
                    break;
                }
            }
            return iReturn;
        }        
        #endregion Public functions

    }
}
