/*
 * Defines the argument object carried by printer message events, plus enums for card dispensing,
 * magnet tracks, displays, card material, fonts and printer functions. A PrinterMessageEventArgs
 * is filled once by a constructor and then only read. The exception is EventNumber, which can be
 * set afterwards to number entries in the printer message log.
 */
using System;

namespace VELSATO.Printer
{
    public class PrinterMessageEventArgs : EventArgs
    {
        public enum PrinterMessageType
        {
            msgNotDefined = 0,
            msgInfo,
            msgCXone,
            msgSMART,
            msgData,
            // the names the state handlers filter on, equal to what the printers send
            StateMessage = msgCXone,
            PrintEvent = msgCXone,
            _Answer = msgCXone,
            RESPONSE_ONLY = msgSMART,
            Information = msgInfo
        }
        private PrinterMessageType _MessageType;
        private string _Message;
        private byte[] _Data;
        private int _DataCount;
        private int _ErrorNumber;

        // for printer msg log
        private UInt64 _EventNumber = 0x00;

        public PrinterMessageType MessageType
        {
            get
            {
                return _MessageType;
            }
        }

        public string Message
        {
            get
            {
                return _Message;
            }
        }
        public byte[] Data
        {
            get
            {
                return _Data;
            }
        }
        public int DataCount
        {
            get
            {
                return _DataCount;
            }
        }
        public int ErrorNumber
        {
            get
            {
                return _ErrorNumber;
            }
        }
        public UInt64 EventNumber
        {
            get
            {
                return _EventNumber;
            }

            set
            {
                _EventNumber = value;
            }
        }

        /// <summary>
        /// DataCount is stored as given, so it may describe only part of Data.
        /// </summary>
        public PrinterMessageEventArgs(PrinterMessageType tMessageType, string tMessage, byte[] tData, int tDataCount, int tErrorNumber)
        {
            _MessageType = tMessageType;
            _Message = tMessage;
            _Data = tData;
            _DataCount = tDataCount;
            _ErrorNumber = tErrorNumber;
        }

        /// <summary>
        /// DataCount comes from the array length, or 0 for null, and ErrorNumber is 0; a 5-byte
        /// array gives DataCount 5.
        /// </summary>
        public PrinterMessageEventArgs(PrinterMessageType tMessageType, string tMessage, byte[] tData)
            : this(tMessageType, tMessage, tData, tData == null ? 0 : tData.Length, 0)
        {
        }
    }

    public enum CollecterMode { DROP_CARD = 0, STACK_CARD }  //CARD DISPENSING MODE
    public enum MagnetTrack
    {
        ISO_Track1 = 0,
        ISO_Track2,
        ISO_Track3,
        JIS_I_Track1,
        JIS_I_Track2,
        JIS_I_Track3,
        JIS_II
    }; // MAGNET READER TRACK

    /// <summary>
    /// Serialized enums store the numeric value, so reordering members changes what saved data
    /// means.
    /// </summary>
    [Serializable]
    public enum PrinterDisplayTypes
    {
        NONE,
        EPS3_DISPLAY,
        T1_DISPLAY,
        T2_DISPLAY,
        DISPLAY_DATE,
        Modern,
        T2Display,
        TFT640x480x16
    } //CARD DISPLAY MODE

    /// <summary>
    /// Members count up from the character '0' (48), so BLUE_TYPE_1 is '1' and IDENTIS_90_TRW is
    /// '6'.
    /// </summary>
    [Serializable]
    public enum TrwMaterialType { UNKNOWN_TYPE = '0', BLUE_TYPE_1, BLACK_TYPE_1, BLACK_TYPE_2, HIGH_QUALITY, HIGH_QUALITY_BT1, IDENTIS_90_TRW }; // TRW CARD MATERIAL

    /// <summary>
    /// Each size takes four consecutive values, so value = size*4 + variant; MediumDoubleHeight is
    /// 4+2 = 6.
    /// </summary>
    public enum PrinterFonts
    {
        Small = 0, SmallDoubleWidth, SmallDoubleHeight, SmallDoubleAll,  // 00h ~ 03h   SMALL FONT
        Medium, MediumDoubleWidth, MediumDoubleHeight, MediumDoubleAll,  // 04h ~ 07h   MIDDLE FONT
        Large, LargeDoubleWidth, LargeDoubleHeight, LargeDoubleAll,	// 08h ~ 0Bh   LARGE FONT
        Font7x9 // 0Ch   printer's built-in font, no font command
    };  // PRINTER FONES

    public enum PrinterFunc
    {
        pfStatus,
        pfFirmwareversion,
        pfVLSEvent,
        pfDirectiondetection,
        pfRFID,
        pfLoader,
        pfADValue,
        None,
        Info,
        PrintCard,
        PrintValidity
    };

}
