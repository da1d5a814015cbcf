/*
 * Two language choices, Deutsch and English, in that order.
 */
namespace VELSATO.Files
{
    public enum Languages
    {
        Deutsch,
        English
    }
}
