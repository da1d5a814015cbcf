namespace Validation
{
    /// <summary>
    /// Steps of the EasyPrinter automatic card cycle, stored in BasicPrinterState._AutoState. The values
    /// follow Basic_Validity_StateHandler.Validierungsablauf, so the error handler's range 6..10 covers
    /// the states where a card is inside the printer.
    /// </summary>
    public static class EasyPrinter_AutomatikStatus
    {
        public const int StartState = 0;
        public const int WaitState = 1;
        public const int PauseState = 2;
        public const int FeedWaitState = 4;
        public const int InsertWaitState = 5;
        public const int DirectionDetectionWaitState = 6;
        public const int ExitCardState = 10;
    }
}
