/*
 * Lists the two selectable languages, Deutsch as 0 and English as 1.
 */
namespace VELSATO.Files
{
    public enum Languages
    {
        Deutsch = 0,
        English = 1
    }
}
