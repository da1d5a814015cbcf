/*
 * Dithering choices stored as long. NODITHERING and NoDitherUsed are aliases of None.
 */
namespace VELSATO.Imaging
{
    public enum Ditheringalgorithm : long
    {
        None,
        FloydSteinberg,
        Fans,
        Jarvis,
        Stucki,
        Ordered4x4,
        NODITHERING = None,
        NoDitherUsed = None
    }
}
