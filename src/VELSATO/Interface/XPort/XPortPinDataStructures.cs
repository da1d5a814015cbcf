/*
 * A packed 9-byte pin command (one command byte and two 32-bit parameters) and the pin command
 * codes; XPortUdp.Switch sends SetActiveLevel with a pin mask and level.
 */
using System;
using System.Runtime.InteropServices;

namespace VELSATO.Interface.XPort
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct XPortPinCmd
    {
        public byte Cmd;
        public UInt32 Param1;
        public UInt32 Param2;
    }

    public enum XPortPinCmds : byte
    {
        GetFunctions = 0x10,
        GetDirections = 0x11,
        GetActiveLevel = 0x12,
        GetCurrentState = 0x13,
        SetDirections = 0x19,
        SetActiveLevel = 0x1A,
        SetCurrentState = 0x1B,
    }
}
