/*
 * Byte-exact layouts of the XPort configuration and firmware records exchanged over UDP, with the
 * command codes that request them and the answer codes that identify the replies. Each record
 * starts with a 4-byte cmd header followed by its payload. Pack=1 removes padding, so the
 * marshalled bytes line up with the reply buffer DecodeAnswer turns into these structs and with
 * the send buffer CreateSetSetupCmd builds from them. XPortUdp also saves and loads Setup0, 1, 3
 * and 4 as XML.
 */
using System;
using System.Runtime.InteropServices;

namespace VELSATO.Interface.XPort
{
    /// <summary>
    /// Get codes run 0xE0–0xE9 and set codes 0xC1–0xC9, so block N has its run's base plus N; set
    /// block 0 (0xFD) and firmware (0xF6) stand outside both runs.
    /// </summary>
    public enum XPortConfigCmds : byte
    {
        xcmdFirmware = 0xF6,
        xcmdGetSetup0 = 0xE0,
        xcmdGetSetup1 = 0xE1,
        xcmdGetSetup2 = 0xE2,
        xcmdGetSetup3 = 0xE3,
        xcmdGetSetup4 = 0xE4,
        xcmdGetSetup5 = 0xE5,
        xcmdGetSetup6 = 0xE6,
        xcmdGetSetup7 = 0xE7,
        xcmdGetSetup8 = 0xE8,
        xcmdGetSetup9 = 0xE9,
        xcmdSetSetup0 = 0xFD,
        xcmdSetSetup1 = 0xC1,
        xcmdSetSetup2 = 0xC2,
        xcmdSetSetup3 = 0xC3,
        xcmdSetSetup4 = 0xC4,
        xcmdSetSetup5 = 0xC5,
        xcmdSetSetup6 = 0xC6,
        xcmdSetSetup7 = 0xC7,
        xcmdSetSetup8 = 0xC8,
        xcmdSetSetup9 = 0xC9,
    }

    /// <summary>
    /// Each answer mirrors its command: get replies are 0xD0 + N, set replies 0xB0 + N for blocks
    /// 1–9, with 0xFB for set block 0 and 0xF7 for firmware. XPortUdp derives answer codes
    /// arithmetically from these runs, so they must stay contiguous.
    /// </summary>
    public enum XPortConfigAnswers : byte
    {
        xansFirmware = 0xF7,
        xansGetSetup0 = 0xD0,
        xansGetSetup1 = 0xD1,
        xansGetSetup2 = 0xD2,
        xansGetSetup3 = 0xD3,
        xansGetSetup4 = 0xD4,
        xansGetSetup5 = 0xD5,
        xansGetSetup6 = 0xD6,
        xansGetSetup7 = 0xD7,
        xansGetSetup8 = 0xD8,
        xansGetSetup9 = 0xD9,
        xansSetSetup0 = 0xFB,
        xansSetSetup1 = 0xB1,
        xansSetSetup2 = 0xB2,
        xansSetSetup3 = 0xB3,
        xansSetSetup4 = 0xB4,
        xansSetSetup5 = 0xB5,
        xansSetSetup6 = 0xB6,
        xansSetSetup7 = 0xB7,
        xansSetSetup8 = 0xB8,
        xansSetSetup9 = 0xB9,
    }

    /// <summary>
    /// DataStructure for Firmware settings
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct XPortFirmware
    {
        /// <summary>
        /// The record is 30 bytes in all: the 4-byte header plus arrays of 16, 4 and 6 bytes. When
        /// marshalled, each ByValArray must hold exactly SizeConst elements.
        /// </summary>
        public UInt32 cmd;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] code;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] serial;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] mac;
    }

    /// <summary>
    /// DataStructure for Channel Settings Xml of Setup0
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct XPortChannelInfo
    {
        /// <summary>
        /// One channel's block, embedded twice in XPortSetup0; with Pack=1 its fields sit at fixed
        /// offsets with no padding.
        /// </summary>
        public byte IntfMode;
        public byte Baudrate;
        public byte Flow;
        public byte r1;
        public UInt16 MyTCPPort;
        public UInt16 YourTCP;
        public UInt32 YourIP;
        public byte ConnMode;
        public byte DisconnMd;
        public byte DiscMins;
        public byte DiscSecs;
        public byte SndTrig1;
        public byte SndTrig2;
        public byte FlushMd;
        public byte PackCtrl;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] r2;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] Name;
    }

    /// <summary>
    /// DataStructure for Setup0 (Device Network Settings)
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct XPortSetup0
    {
        /// <summary>
        /// The cmd field receives the reply header, and the two channel blocks are laid inline one
        /// after the other.
        /// </summary>
        public UInt32 cmd;
        /// <summary>
        /// Read by XPortUdp.IP, which passes it to IPAddress.
        /// </summary>
        public UInt32 IP;
        public byte r1;
        public byte Flag;
        public byte HBits;
        public byte TCPAlive;
        public UInt32 TelPwd;
        public UInt32 GateWay;
        public XPortChannelInfo Channel1;
        public XPortChannelInfo Channel2;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] r3;
    }

    /// <summary>
    /// DataStructure for Setup1 (Advanced Network Settings)
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct XPortSetup1
    {
        /// <summary>
        /// The record is 129 bytes packed, and XPortUdp expects exactly this many bytes in a get
        /// reply for block 1.
        /// </summary>
        public UInt32 cmd;
        public byte Flag;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] TwoFish;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] EnhPwd;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public byte[] SNMP;
        public byte AddSecFlag;
        public byte KeyLen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] AESKey;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public byte[] R1;
        public byte R2;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] R3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
        public byte[] NU;
    }

    /// <summary>
    /// DataStructure for Setup3 (Host Configuration)
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct XPortSetup3
    {
        /// <summary>
        /// The record is 70 bytes packed; Pack=1 puts the UInt16 hlRetryTio directly after one
        /// byte, at offset 5.
        /// </summary>
        public UInt32 cmd;
        public byte hlRetryCnt;
        public UInt16 hlRetryTio;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] hlList;
        public byte StartChrC1;
        public byte StartChrC2;
        public byte EthernetSpd;
        public UInt16 MTUSize;
        public UInt16 ServicePrt;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
        public byte[] r1;
        public UInt16 ARPTio;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] DHCPName2;
        public UInt16 HTTPPort;
        public UInt16 SMTPPort;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] r2;
        public byte Flags1;
        public byte Flags2;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] r3;
    }

    /// <summary>
    /// DataStructure for Setup4 (Device Info)
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct XPortSetup4
    {
        /// <summary>
        /// The record is 130 bytes packed; oem_data supplies the text XPortUdp.ToString shows.
        /// </summary>
        public UInt32 cmd;
        public UInt32 oem_id;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] oem_mac;
        public byte country;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public byte[] r1;
        public byte conf_len;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 93)]
        public byte[] oem_data;
    }

    /// <summary>
    /// DataStructure for Setup7 (Serial Port / UserIO Settings)
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct XPortSetup7
    {
        /// <summary>
        /// The record is 130 bytes packed; XPortUdp reads it from the device but does not save or
        /// load it as XML.
        /// </summary>
        public UInt32 cmd;
        public byte CP1;
        public byte CP2;
        public byte CP3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
        public byte[] r1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 107)]
        public byte[] r2;
        public byte LNK_State;
        public byte TS485_TXen;
        public byte UserIO;
    }

    /// <summary>
    /// Container for XPort-Device information (MAC, IP, devicename)
    /// </summary>
    public struct XPortInfo
    {
        /// <summary>
        /// A plain text holder with no layout attributes, so it is not part of any byte layout.
        /// </summary>
        public String MAC;
        public String IP;
        public String DeviceName;
    }
}
