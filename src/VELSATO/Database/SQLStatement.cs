/*
 * Fills SQL templates by plain text substitution, returning 0, or -1 if the substitution throws.
 */
using System;

namespace VELSATO.Database
{
    public static class SQLStatement
    {
        public static Int32 ReplacePlaceHolderByData(String Data, String Placeholder, String SQLTemplate, ref String SQLStatement)
        {
            Int32 retVal = 0;//NoError
            try
            {
                // Every %%Placeholder%% occurrence is replaced; a null SQLTemplate throws, which
                // leaves SQLStatement unchanged.
                SQLStatement = SQLTemplate.Replace("%%" + Placeholder + "%%", Data);
            }
            catch
            {
                retVal = -1; //NoDataForPlaceholder
            }
            return retVal;
        }
    }
}
