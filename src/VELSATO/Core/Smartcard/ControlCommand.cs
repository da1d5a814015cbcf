/*
 * Holds a control code and its data payload; only the constructor enforces the 4-byte code length,
 * since both public setters accept any array afterwards.
 */
using System;

namespace Core.Smartcard
{
    public class ControlCommand
   {
        private const int CODE_LENGTH = 4;

        public byte[] ControlCode { get; set; }
        public byte[] ControlData { get; set; }

        public ControlCommand(byte[] controlCode, byte[] controlData)
        {
            if(controlCode.Length != CODE_LENGTH)
            {
                throw new ArgumentOutOfRangeException("controlCode buffer must be 4 bytes long");
            }
            
            ControlCode = controlCode;
            ControlData = controlData;
        }
    }
}
