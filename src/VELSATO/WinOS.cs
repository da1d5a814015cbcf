using System;
using System.Runtime.InteropServices;

namespace VELSATO
{
    /// <summary>
    /// Calls into the Windows system (EasyPrinter_Validity_StateHandler keeps the display on).
    /// Where kernel32 is missing (Mono on Linux) the call throws and the caller's catch takes it.
    /// </summary>
    public static class WinOS
    {
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern uint SetThreadExecutionState(uint esFlags);

        /// <summary>
        /// resets the display and system idle timers once
        /// </summary>
        public static void PreventDisplaySleep()
        {
            SetThreadExecutionState(ES_DISPLAY_REQUIRED | ES_SYSTEM_REQUIRED);
        }
    }
}
