using System;

namespace VELSATO
{
    namespace Database
    {
        /// <summary>
        /// Fills named placeholders in SQL templates that are kept outside the code.
        /// </summary>
        public static class SQLStatement
        {
            /// <summary>
            /// Replaces a Dynamic Element within an SQL Statement:
            /// Ex.: 
            ///     SQLTemplate: "SELECT * FROM %%TABLE%%";
            ///     Placeholder: "TABLE"
            ///     Data:        "TestTable"
            ///
            /// will store in "SQLStatement" the value: "SELECT * FROM TestTable" 
            /// 
            /// The usage of placeholders is only usefull if you want to exclude configuration on your Application
            /// and prefer to have all configuration stored in an external xml document:
            /// 
            /// Ex.:
            ///    &lt;SQLStatementTemplate Placeholder="TABLE"&gt;SELECT * From %%TABLE%%&lt;/SQLStatementTemplate&gt;
            /// 
            /// </summary>
            /// <param name="Data"></param>
            /// <param name="Placeholder"></param>
            /// <param name="SQLTemplate"></param>
            /// <param name="SQLStatement"></param>
            /// <returns></returns>
            public static int ReplacePlaceHolderByData(string Data, string Placeholder, string SQLTemplate, ref string SQLStatement)
            {
                int iRetCode = 0;
      
                try
                {
                    // Every occurrence of %%Placeholder%% is replaced, matching case-sensitively.
                    // A null Data removes the placeholders.
                    SQLStatement = SQLTemplate.Replace("%%" + Placeholder + "%%", Data);
                }
                catch
                {
                    // Reached when Replace throws, for example on a null SQLTemplate. SQLStatement
                    // then keeps its previous value.
                    iRetCode = -1;
                }
 
                return iRetCode;
            }
        }
    }
}
