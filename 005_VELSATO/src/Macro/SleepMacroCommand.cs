/*
 * Pauses the calling thread for the given number of milliseconds and returns an empty string
 * whether or not the pause happens.
 */
using System;

namespace VELSATO.Macro
{
    /// <summary>
    /// MC(SLPparameter)
    /// </summary>
    public class SleepMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SleepMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 1;
            this._Command = "SLP";
            this._MacroHandler = null;            
        }

        /// <summary>
        /// Process the passed MacroCommand
        /// </summary>
        protected override string ExecuteCommand()
        {
            string result = "";
            try
            {
                // Convert.ToInt16 limits the wait to 32767 ms. Larger or non-numeric values throw
                // and skip the pause, and negative values below -1 make Thread.Sleep throw, which
                // also ends in the catch.
                short waitTime = Convert.ToInt16(this._Parameter[0]);

                System.Threading.Thread.Sleep(waitTime);

                result = "";

            }
            catch
            {
                result = "";
            }
            return result;
        }
    }
}
