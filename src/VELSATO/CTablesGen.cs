/*
 * Two shared static string-to-int dictionaries; they are not created here, so they start as null.
 */
using System.Collections.Generic;

namespace VELSATO
{
    internal class CTablesGen
    {
        internal static Dictionary<string, int> _mid;
        internal static Dictionary<string, int> _cfl;
    }
}
