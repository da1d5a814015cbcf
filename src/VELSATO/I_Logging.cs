/*
 * Declares a logging contract with one method that takes text and a flag.
 */
namespace VELSATO
{
    public interface I_Logging
    {
        /// <summary>
        /// The default of true is compiled into each caller that omits the flag.
        /// </summary>
        void Logg(string Data, bool bfLogToDebugView = true);
    }
}
