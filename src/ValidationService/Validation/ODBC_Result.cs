#region NameSpaces
using System;
#endregion

namespace Validation
{
    /// <summary>
    /// Holds a name and its string value as a pair.
    /// </summary>
    public class ODBC_Result
    {
        #region Properties Declaration
        private string _Name;
        private string _String;
        #endregion
        #region Contructor, Destructor
        /// <summary>
        /// Contructor. Initialize Properties
        /// </summary>
        public ODBC_Result()
        {
            // Both fields start empty rather than null, and stay non-null unless a setter assigns
            // null.
            _Name = "";
            _String = "";
        }
        #endregion
        #region Properties
        /// <summary>
        /// DB Name of data
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// String result of data
        /// </summary>
        public string String
        {
            get { return _String; }
            set { _String = value; }
        }
        #endregion
    }
}
