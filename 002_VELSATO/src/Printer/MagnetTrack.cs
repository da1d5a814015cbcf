namespace VELSATO.Printer
{
    public enum MagnetTrack
    {
        /// <summary>
        /// Values count up from 0 in declaration order, with ISO_Track1 as the default.
        /// </summary>
        ISO_Track1,
        ISO_Track2,
        ISO_Track3,
        JIS_I_Track1,
        JIS_I_Track2,
        JIS_I_Track3,
        JIS_II
    }
}
