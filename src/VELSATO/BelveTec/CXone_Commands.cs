/*
 * Declares an empty class with only a parameterless constructor and no state.
 */
namespace BelveTec
{
    class CXone_Commands
    {
        public CXone_Commands()
        {
        }
    }
}
