namespace VELSATO.Printer
{
    /// <summary>
    /// DROP_CARD is 0, the default when no mode is set.
    /// </summary>
    public enum CollecterMode
    {
        /// <summary>
        /// LPT  only, Card will dropped into tray
        /// </summary>
        DROP_CARD,

        /// <summary>
        /// COM only, Card will stacked in printer
        /// </summary>
        STACK_CARD,
    }
}
