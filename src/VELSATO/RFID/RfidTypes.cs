// Names that the reader classes use and the first commit does not hold.
namespace VELSATO.Types
{
    /// <summary>Results of the TWN4 DESFire reader's calls.</summary>
    public enum ErrorCodes
    {
        NO_ERROR = 0,
        PROCEDURE_ERROR = -1,
    }
}

namespace VELSATO.RFID
{
    /// <summary>
    /// TWN4ReaderComm._PrinterCommMode: 0 = plain RS-232 stream (serial reader, or a printer's
    /// reader in transparent mode), 1 = reader commands wrapped in printer commands (firmware 419+).
    /// </summary>
    public static class PrinterCommModeEnum
    {
        public const int MODE_232 = 0;
        public const int MODE_PRINTER = 1;
    }
}

// Namespaces that the reader files name only in using lines.
namespace Core.Crypto { }
namespace Core.Utilities { }
namespace Services.RFIDChipReader { }
namespace Services.RFIDChipReader.Configuration { }
namespace Services.RFIDChipReader.Enums { }
namespace EVLEVIK_Base { }
namespace EVLEVIK_Printer { }
namespace VELSATO.IOPorts { }
namespace VELSATO.Utils { }
namespace VELSATO.StateHandler { }
namespace VELSATO.Printer.Defines { }
