using System.Text.RegularExpressions;

namespace VELSATO.Files
{
    /// <summary>
    /// A file name pattern with * (any characters) and ? (one character), matched without regard to case.
    /// </summary>
    public class Wildcard : Regex
    {
        public Wildcard(string pattern)
            : base("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase)
        {
        }

        public new bool IsMatch(string fileName)
        {
            return base.IsMatch(System.IO.Path.GetFileName(fileName));
        }
    }
}
