/*
 * Removes every leading occurrence of a given character from a text; for example, "00123" with "0"
 * gives "123".
 */
namespace VELSATO.Macro
{
    public class DeleteLeaderMacroCommand : BasicMacroCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DeleteLeaderMacroCommand()
        {
            this.Initialize();
            this._ParameterCount = 2;
            this._Command = "LED";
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
                // MC( CMD(Data,Del) )

                string value = this._Parameter[0];
                string delVal = this._Parameter[1];

                // Only a single-character delVal can match. When every character is removed,
                // Substring on the empty string throws and the catch returns "", so "000" with "0"
                // gives an empty result.
                while (value.Substring(0, 1) == delVal)
                {
                    value = value.Substring(1);
                }
                
                result = value;

            }
            catch
            {
                result = "";
            }
            return result;
        }
    }
}
