/*
 * Talks to a TWN4 card reader over a serial port using short ASCII commands that end in a carriage
 * return. It reads card serial numbers, works on LEGIC segments (select, read, write, add, delete,
 * CRC check and calculation) and on Mifare blocks (authenticate, read, write). Each command clears
 * the port buffers and sometimes first sends "T", waiting for _CommandState to move from 1 to 2;
 * it then writes the command and polls every 10 ms until _CommandState changes or the timeout runs
 * out. The reply is judged from _ReadData and _ReadCardNrError, which, like _CommandState and
 * _ReadLen, are shared with the base class and updated outside these methods, so only one command
 * may be in flight at a time. Results are 0 for success and negative codes otherwise, and segment
 * reads and writes are cut into pieces of at most 60 bytes.
 */
using System;
using System.Threading;
using EVLEVIK_Base;
using EVLEVIK_Printer;

namespace VELSATO.RFID
{
    /// <summary>
    /// Takes the serial port, the reply fields and the LEGIC card-number logic from
    /// TWN3LegicSerialChipReader_v1_4, and adds the I_TWN4Mifare operations on the same
    /// command-and-wait pattern.
    /// </summary>
    public class TWN4LegicNfcSerialChipReader : TWN3LegicSerialChipReader_v1_4, I_TWN4Mifare
    {
        /// <summary>
        /// Every control character plus the space, used only to trim log text. For the 4-byte
        /// buffer in ReadCardSerialNumber, "T\r\0\0" becomes "T&lt;CR&gt;\0\0" after the Replace
        /// calls, and the trim then drops the two trailing NUL characters so the log shows
        /// "T&lt;CR&gt;".
        /// </summary>
        private char[] _TrimChars;

        public TWN4LegicNfcSerialChipReader()
        {
            _TrimChars = new char[33]; // 00-32 
            for (byte i = 0; i < 33; i++)
            {
                _TrimChars[i] = (char)i;
            }

            Logg("TWN4LegicNfcSerialChipReader created!", true);
        }

        /// <summary>
        /// Only writes a log line when the garbage collector finalizes the object; it does not
        /// close or release the serial port.
        /// </summary>
        ~TWN4LegicNfcSerialChipReader()
        {
            Logg("TWN4LegicNfcSerialChipReader disposed!", true);
        }

        #region Base/.../I_RFID

        /// <summary>
        /// Abfragen der CardSerial-Nummer
        /// </summary>
        /// <param name="Type"></param>
        /// <returns>0 = OK, sonst Fehler</returns>
        public override int ReadCardSerialNumber(CardType Type = CardType.Legic)
        {
            // Gets the card serial number into _CardSerialNumber. For Legic and LegicAdvant it
            // first sends "T" and waits for the handshake; then, for every type, it sends "C" and
            // waits for _CommandState to leave 3, and _ReadData becomes the serial only if no step
            // failed. Codes: -1 handshake timeout, -2 exception during the handshake, -3 timeout
            // after "C", -4 when _ReadCardNrError is set, -5 exception in the "C" step.
            int iErrCode = 0;

            int iMilliSecondIntervall = 0;

            Logg("ReadCardSerialNumber " + Type.ToString().ToUpper() + " startet", true);

            _ReadCardNrError = false;
            // 14 is 7 bytes at two hex characters each, the expected reply length.
            _ReadLen = 14; // bei 7 Byte-Seriennummern

            long lReceiveTimeout = _ReceiveTimeout; // aktuellen TimeoutVaue merken
            // Raised to 2500 for this call and put back at the end, also after caught exceptions.
            // The wait loops test _ReceiveTimeout >= 0 but divide the ReceiveTimeout property by
            // 10; with a value of 2500 that allows 250 passes of at least 10 ms, and the 251st
            // pass ends the wait. A negative _ReceiveTimeout removes the limit, so a loop then
            // waits until _CommandState changes.
            _ReceiveTimeout = 2500;

            // Cleared before anything is sent, so a failed or skipped read never leaves the
            // previous card's number behind.
            _CardSerialNumber = string.Empty;

            if (_SerialPort.IsOpen)
            {
                byte[] buffer = new byte[4];

                // Only the two LEGIC types go through the "T" handshake; any other type, such as
                // Mifare from ReadUID, goes straight to state 3 and only the "C" command. The
                // non-short-circuit | evaluates both comparisons, which changes nothing here.
                if (Type == CardType.Legic | Type == CardType.LegicAdvant)
                {
                    try
                    {
                        _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                        _SerialPort.DiscardOutBuffer(); // TXBuffer löschen

                        // Only the first two of the four buffer bytes are written to the port; the
                        // remaining zeros appear only in the log text and are trimmed away there.
                        buffer[0] = (byte)('T');
                        buffer[1] = 0x0D;
                        // State 1 marks waiting for the handshake reply; the loop below ends as
                        // soon as the state moves on.
                        _CommandState = 1;
                        Logg("SendToReader[1]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                        _SerialPort.Write(buffer, 0, 2);
                        iMilliSecondIntervall = 0;
                        // The loop never changes _CommandState itself, so it ends only when the
                        // state is moved outside this method, or by the timeout. When IsMono is
                        // true, pending bytes are handed to sp_DataReceived from inside the loop,
                        // so the reply is processed during the wait itself.
                        while (_CommandState == 1)
                        {
                            Thread.Sleep(10);
                            if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                            iMilliSecondIntervall++;
                            if (_ReceiveTimeout >= 0L) 
                            {
                                if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                                {
                                    iErrCode = -1;
                                    break;
                                }
                            }
                        }
                        // Set to 3 even after a timeout, so the "C" step below still runs; the -1
                        // stays unless a later step sets another code, and in either case it
                        // blocks the serial copy.
                        _CommandState = 3;
                    }
                    catch
                    {
                        iErrCode = -2;
                    }
                }
                else
                {
                    // Non-LEGIC types skip the handshake, and the port buffers are not discarded
                    // before "C" on this path.
                    _CommandState = 3;
                }

                try
                {
                    // An exception thrown after the state was set to 1 leaves it there, so "C" is
                    // not sent and the code stays -2; a state of 3 means the handshake ended or
                    // was skipped.
                    if (_CommandState > 1)
                    {// Rücksetzen Controller
                        // "C" goes out for every card type once the state is above 1, and
                        // _ReadData is read only after the wait that follows it.
                        buffer[0] = (byte)('C');
                        buffer[1] = 0x0D;
                        Logg("SendToReader[2]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                        _SerialPort.Write(buffer, 0, 2);
                        iMilliSecondIntervall = 0;

                        // Waits for any change away from the current value, normally 3, not for
                        // one particular next state.
                        int iLastCommandState = _CommandState;
                        while (_CommandState == iLastCommandState)
                        {
                            Thread.Sleep(10);
                            if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                            iMilliSecondIntervall++;
                            if (_ReceiveTimeout >= 0L)
                            {
                                if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                                {
                                    iErrCode = -3;
                                    break;
                                }
                            }
                        }
                    }

                    // The serial is taken only when no error code has been set, so a handshake
                    // timeout (-1) also yields an empty serial even if "C" was answered.
                    if (iErrCode == 0)
                    {
                        _CardSerialNumber = _ReadData;
                    }
                    else
                    {
                        _CardSerialNumber = string.Empty;
                    }

                    // A set _ReadCardNrError turns the result into -4, whatever code stood before.
                    if (_ReadCardNrError)
                    {
                        iErrCode = -4;
                    }
                }
                catch (Exception)
                {
                    _CardSerialNumber = string.Empty;
                    iErrCode = -5;
                }
            }
            Logg("ReadCardSerialNumber " + Type.ToString().ToUpper() + " _ReadData: " + _ReadData.Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
            Logg("ReadCardSerialNumber " + Type.ToString().ToUpper() + " ended: " + iErrCode.ToString(), true);

            _ReceiveTimeout = lReceiveTimeout;

            return iErrCode;
        }

        /// <returns>Fehler als negativer Wert (0=OK)</returns>
        public override int ReadChipCardNumber(CardType Type = CardType.Legic)
        {
            // Mifare reads the serial through ReadCardSerialNumber above and copies it to
            // _CardNrId on success; every other type goes to the base class as CardType.Legic, so
            // a LegicAdvant request reaches the base as Legic.
            int iErrCode = 0;
            if (Type == CardType.Mifare)
            {
                // Calls the override in this class, so Mifare gets no "T" handshake, only "C".
                iErrCode = this.ReadCardSerialNumber(CardType.Mifare);
                if (iErrCode == 0)
                {
                    // Only on success; after an error _CardNrId keeps whatever it held before.
                    _CardNrId = _CardSerialNumber;
                }
            }
            else
            {
                iErrCode = base.ReadChipCardNumber(CardType.Legic);
            }
            return iErrCode;
        }
        #endregion

        #region I_TWN4Mifare - LEGIC NFC|SERIAL

        /// <summary>
        /// Selects a LEGIC segment: "T" handshake, then "D" with the segment number, the stamp
        /// length, the stamp bytes and a carriage return, each byte in hex. Segment 1 with stamp
        /// {0x12, 0x34} gives "D01021234" plus CR. Success needs the one-character reply "S".
        /// Codes: -1 handshake timeout, -4 reply timeout, -3 _ReadCardNrError, -2 exception, -5
        /// port closed, and -6 whenever the reply is not "S".
        /// </summary>
        public int SelectSegment(byte Segment, byte [] Stamp)
        {
            int iErrCode = 0;
            int iMilliSecondIntervall = 0;

            _ReadCardNrError = false;
            // The expected reply is one character, the "S" tested at the end.
            _ReadLen = 1;

            Logg("SelectSegment startet", true);

            if (_SerialPort.IsOpen)
            {
                // The command is built before the try, so a null Stamp throws out of this method
                // instead of giving -2.
                string strCmd = "";
                strCmd += "D";
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte [] { Segment }, 1);
                // Only the low 8 bits of the stamp length are sent.
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Stamp.Length & 0xFF) }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(Stamp, Stamp.Length);
                strCmd += (char)0x0D;

                // Sized for the command. The same buffer first carries "T" and CR in its first two
                // bytes, and its trailing zeros then appear only in the log, where they are
                // trimmed.
                byte[] buffer = new byte[strCmd.Length];

                try
                {
                    _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                    _SerialPort.DiscardOutBuffer(); // TXBuffer löschen
                    
                    buffer[0] = (byte)('T');
                    buffer[1] = 0x0D;
                    _CommandState = 1;
                    Logg("SendToReader[1]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                    _SerialPort.Write(buffer, 0, 2);

                    iMilliSecondIntervall = 0;
                    // Ends when the handshake moves the state off 1, or after the timeout with -1
                    // and the state still 1.
                    while (_CommandState == 1)
                    {
                        Thread.Sleep(10);
                        if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                        iMilliSecondIntervall++;
                        if (_ReceiveTimeout >= 0L)
                        {
                            if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                            {
                                iErrCode = -1;
                                break;
                            }
                        }
                    }

                    // The command goes out only if the handshake left exactly state 2; after a
                    // timeout, or in any other state, it is never sent.
                    if (_CommandState == 2)
                    {// Command senden
                        for (int i = 0; i < strCmd.Length; i++)
                        {
                            // Buffer and command have the same length, so this overwrites the
                            // handshake bytes completely.
                            buffer[i] = (byte)strCmd[i];
                        }
                        Logg("SendToReader[2]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                        _SerialPort.Write(buffer, 0, buffer.Length);

                        iMilliSecondIntervall = 0;
                        // Waits for the reply to move the state off 2; -4 on timeout.
                        while (_CommandState == 2)
                        {
                            Thread.Sleep(10);
                            if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                            iMilliSecondIntervall++;
                            if (_ReceiveTimeout >= 0L)
                            {
                                if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                                {
                                    iErrCode = -4;
                                    break;
                                }
                            }
                        }
                    }

                    if (_ReadCardNrError)
                    {
                        iErrCode = -3;
                    }
                }
                catch (Exception) 
                { 
                    iErrCode = -2;
                }
            }
            else
            {
                iErrCode = -5;
            }

            // Runs after every path, including a closed port, so any result without the reply "S"
            // in _ReadData ends as -6, replacing the more specific code.
            if (_ReadData != "S")
            {
                iErrCode = -6;
            }
            
            Logg("SelectSegment _ReadData: " + _ReadData.Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
            Logg("SelectSegment ended: " + iErrCode.ToString(), true);

            return iErrCode;
        }

        /// <summary>
        /// Reads Length bytes starting at Offset in 60-byte pieces through ReadSegmentEx and joins
        /// them in Data. Length 130 is read as 60 + 60 + 10 bytes at Offset, Offset+60 and
        /// Offset+120. A Length of 0 leaves Data as an empty array and returns 0. The first failing
        /// piece stops the loop and its code (-6) is returned; pieces read before it are already in
        /// Data and the rest stay zero.
        /// </summary>
        public int ReadSegment(ushort Offset, ushort Length, ref byte[] Data)
        {
            int iErrCode = 0;
            int iLeft = Length;
            int iChunkLen;
            // Only a placeholder: ReadSegmentEx assigns a fresh array through ref on every call.
            byte[] baChunk = new byte[60];
            Data = new byte[iLeft];
            for (int i = 0; i < iLeft; i += iChunkLen)
            {
                // A piece is 60 bytes while more than 60 remain past i; otherwise it takes the
                // rest. With Length 120, at i = 60 the test 120 < 120 is false, so the second
                // piece is the last 60 bytes.
                if (i + 60 < iLeft)
                {
                    iChunkLen = 60;
                }
                else
                {
                    iChunkLen = iLeft - i;
                }
                // ReadSegmentEx refuses offsets above 255, so a read that runs past that fails on
                // the first piece whose start passes 255: Offset 200 with Length 100 reads 60
                // bytes at 200, then fails at 260 with -6.
                iErrCode = ReadSegmentEx((ushort)(Offset + i), (ushort)(iChunkLen), ref baChunk);
                if (iErrCode != 0)
                {
                    break; // Exit For
                }
                // Copies exactly iChunkLen bytes of the decoded reply to position i.
                Buffer.BlockCopy(baChunk, 0, Data, i, iChunkLen);
            }
            return iErrCode;
        }

        /// <summary>
        /// Sends "R" with the offset, the byte count and the expected hex-character
        /// count, each as one byte in hex. For Length 60 the fields are 3C and 78. There is no 'T'
        /// handshake: the state is set straight to 2.
        /// </summary>
        private int ReadSegmentEx(ushort Offset, ushort Length, ref byte [] Data)
        {
            // Reads one piece of the selected segment. Unlike the commands that expect "S",
            // success here means that no error code was set, and the reply in _ReadData is decoded
            // from hex into Data. Every failure is turned into -6 before the end, so the log line
            // and the caller both see -6 rather than -2, -3, -4 or -5.
            int iErrCode = 0;
            int iMilliSecondIntervall = 0;

            // Requests above 128 bytes or past offset 255 are rejected without touching the port. The else branch
            // below then sets -5, and the final check sets -6, so the caller sees -6.
            if (Length > 128 || Offset > 0xFF)
            {
                iErrCode = -99; // Hard-Limit, der vom TWN-Reader genutzt wird
            }
            
            // Data is null on any failure; the array the caller passed in is dropped either way.
            Data = null;

            _ReadCardNrError = false;
            // Expected reply length in characters, two per byte: 60 bytes expect 120 characters.
            _ReadLen = (int)(Length * 2);

            Logg("ReadSegment startet", true);

            if (iErrCode == 0 && _SerialPort.IsOpen)
            {
                string strCmd = "";
                strCmd += "R";
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Offset & 0xFF) }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Length & 0xFF) }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((Length * 2)  & 0xFF) }, 1);
                strCmd += (char)0x0D;

                byte[] buffer = new byte[strCmd.Length];

                try
                {
                    _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                    _SerialPort.DiscardOutBuffer(); // TXBuffer löschen

                    // Set directly to 2, the state the handshake would have produced, so the reply
                    // wait below is the only wait.
                    _CommandState = 2;

                    if (_CommandState == 2)
                    {// Command senden
                        for (int i = 0; i < strCmd.Length; i++)
                        {
                            buffer[i] = (byte)strCmd[i];
                        }
                        Logg("SendToReader[2]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                        _SerialPort.Write(buffer, 0, buffer.Length);

                        iMilliSecondIntervall = 0;
                        // Waits for the reply to move the state off 2; a timeout gives -4, which
                        // the end of the method turns into -6.
                        while (_CommandState == 2)
                        {
                            Thread.Sleep(10);
                            if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                            iMilliSecondIntervall++;
                            if (_ReceiveTimeout >= 0L)
                            {
                                if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                                {
                                    iErrCode = -4;
                                    break;
                                }
                            }
                        }
                    }

                    // _ReadCardNrError gives -3, which also becomes -6 below.
                    if (_ReadCardNrError)
                    {
                        iErrCode = -3;
                    }
                }
                catch (Exception)
                {
                    iErrCode = -2;
                }
            }
            else
            {
                iErrCode = -5;
            }
            if (iErrCode == 0)
            {
                // The array has _ReadData.Length / 2 elements with integer division: a
                // 120-character reply gives 60, and 121 characters still give 60.
                Data = new byte[_ReadData.Length / 2];
                StringUtils.ConvertAsciiHexString2ByteArray(ref Data, _ReadData);
            }
            else
            {
                Data = null;
                iErrCode = -6;
            }

            Logg("ReadSegment _ReadData: " + _ReadData.Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
            Logg("ReadSegment ended: " + iErrCode.ToString(), true);

            return iErrCode;
        }

        /// <summary>
        /// Writes Length bytes of Data starting at Offset, in pieces of at most 60 bytes split as
        /// in ReadSegment, with the same offset limit of 255 per piece. Data must hold at least
        /// Length bytes, or Buffer.BlockCopy throws. A Length of 0 sends nothing and returns 0. The
        /// loop stops at the first failing piece and returns its code; nothing here undoes the
        /// pieces written before it.
        /// </summary>
        public int WriteSegment(ushort Offset, ushort Length, byte [] Data)
        {
            int iErrCode = 0;
            int iLeft = Length;
            int iChunkLen;
            byte[] baChunk = null;

            for (int i = 0; i < iLeft; i += iChunkLen)
            {
                if (i + 60 < iLeft)
                {
                    iChunkLen = 60;
                }
                else
                {
                    iChunkLen = iLeft - i;
                }

                // A fresh array sized to each piece, because WriteSegmentEx sends all of its Data
                // and must not get stale bytes from a longer earlier piece.
                baChunk = new byte [iChunkLen];
                Buffer.BlockCopy(Data, (int)i, baChunk,0, (int)iChunkLen);
                iErrCode = WriteSegmentEx((ushort)(Offset + i), (ushort)(iChunkLen), baChunk);
                if (iErrCode != 0)
                {
                    break; // Exit For
                }
            }
            return iErrCode;
        }

        /// <summary>
        /// Sends "W" with the offset, the length byte and the data as hex, with no
        /// 'T' handshake. Success requires the reply "S". Above 128 bytes or offset 255 the -99 ends up as -6,
        /// because the port branch is skipped and the reply check runs.
        /// </summary>
        private int WriteSegmentEx(ushort Offset, ushort Length, byte[] Data)
        {
            // Writes one piece to the selected segment. The length field comes from Length but the
            // hex payload comes from all of Data, so the two must agree; WriteSegment keeps them
            // equal by sizing each piece array to the piece length.
            int iErrCode = 0;
            int iMilliSecondIntervall = 0;

            if (Length > 128 || Offset > 0xFF)
            {
                iErrCode = -99; // Hard-Limit, der vom TWN-Reader genutzt wird
            }
            
            _ReadCardNrError = false;
            // The reply is one character, checked for "S" at the end.
            _ReadLen = 1;

            Logg("WriteSegment startet", true);

            if (iErrCode == 0 && _SerialPort.IsOpen)
            {
                string strCmd = "";
                strCmd += "W";
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Offset & 0xFF) }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Length & 0xFF) }, 1);
                // Offset 0x10, Length 2 and Data {0xAB, 0xCD} give "W1002ABCD" plus CR.
                strCmd += StringUtils.ConvertDataToHexStringWo0x(Data, Data.Length);
                strCmd += (char)0x0D;

                byte[] buffer = new byte[strCmd.Length];

                try
                {
                    _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                    _SerialPort.DiscardOutBuffer(); // TXBuffer löschen

                    _CommandState = 2;

                    if (_CommandState == 2)
                    {// Command senden
                        for (int i = 0; i < strCmd.Length; i++)
                        {
                            buffer[i] = (byte)strCmd[i];
                        }
                        Logg("SendToReader[2]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                        _SerialPort.Write(buffer, 0, buffer.Length);

                        iMilliSecondIntervall = 0;
                        while (_CommandState == 2)
                        {
                            Thread.Sleep(10);
                            if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                            iMilliSecondIntervall++;
                            if (_ReceiveTimeout >= 0L)
                            {
                                if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                                {
                                    iErrCode = -4;
                                    break;
                                }
                            }
                        }
                    }

                    if (_ReadCardNrError)
                    {
                        iErrCode = -3;
                    }
                }
                catch (Exception)
                {
                    iErrCode = -2;
                }
            }
            else
            {
                iErrCode = -5;
            }

            if (_ReadData != "S") 
            {
                iErrCode = -6;
            }
            
            Logg("WriteSegment _ReadData: " + _ReadData.Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
            Logg("WriteSegment ended: " + iErrCode.ToString(), true);

            return iErrCode;
        }

        /// <summary>
        /// Asks the reader, with "P", to check a CRC over Length bytes from StartAddress against
        /// the CRC at CrcAddress. The return code only reports whether the exchange went through;
        /// the answer is in CrcOK, which is true only if the reply is "S", so a reply other than
        /// "S" with no communication error returns 0 with CrcOK false. Codes: -1 CRC address inside
        /// the range (nothing sent), -2 exception, -3 _ReadCardNrError, -4 timeout, -5 port closed.
        /// </summary>
        public int CheckCrc(uint StartAddress, uint Length, uint CrcAddress, out bool CrcOK)
        {
            int iErrCode = 0;
            int iMilliSecondIntervall = 0;
            CrcOK = false;

            // The end is exclusive: StartAddress 0x10 with Length 0x20 gives 0x30, so CrcAddress
            // 0x2F is refused with -1 and 0x30 is accepted.
            uint uiEndAddress = StartAddress + Length;

            if (CrcAddress >= StartAddress && CrcAddress < uiEndAddress) 
            {
                iErrCode = -1;
            }

            if (iErrCode == 0)
            {
                _ReadCardNrError = false;
                _ReadLen = 1;

                Logg("CheckCrc startet", true);

                if (_SerialPort.IsOpen)
                {
                    string strCmd = "";
                    strCmd += "P";
                    // Field order is the CRC address, then the start address, each as high byte
                    // then low byte, then one length byte. CrcAddress 0x0140, StartAddress 0x0100
                    // and Length 0x3C give "P014001003C" plus CR. Only the low 16 bits of each
                    // address are sent.
                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((CrcAddress & 0xFF00) >> 8) }, 1);
                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((CrcAddress) & 0xFF) }, 1);

                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((StartAddress & 0xFF00) >> 8) }, 1);
                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((StartAddress) & 0xFF) }, 1);
                    // Only the low byte of Length is sent, so 0x120 goes out as 20.
                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((Length) & 0xFF) }, 1);
                    
                    strCmd += (char)0x0D;

                    byte[] buffer = new byte[strCmd.Length];

                    try
                    {
                        _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                        _SerialPort.DiscardOutBuffer(); // TXBuffer löschen

                        // No "T" handshake comes before this command; the state goes straight to
                        // 2.
                        _CommandState = 2;

                        if (_CommandState == 2)
                        {// Command senden
                            for (int i = 0; i < strCmd.Length; i++)
                            {
                                buffer[i] = (byte)strCmd[i];
                            }
                            Logg("SendToReader[2]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                            _SerialPort.Write(buffer, 0, buffer.Length);

                            iMilliSecondIntervall = 0;
                            while (_CommandState == 2)
                            {
                                Thread.Sleep(10);
                                if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                                iMilliSecondIntervall++;
                                if (_ReceiveTimeout >= 0L)
                                {
                                    if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                                    {
                                        iErrCode = -4;
                                        break;
                                    }
                                }
                            }
                        }

                        if (_ReadCardNrError)
                        {
                            iErrCode = -3;
                        }
                    }
                    catch (Exception)
                    {
                        iErrCode = -2;
                    }
                }
                else
                {
                    iErrCode = -5;
                }
               
                // Only this reply decides CrcOK; it leaves iErrCode unchanged.
                if (_ReadData != "S")
                {
                    CrcOK = false;
                }
                else
                {
                    CrcOK = true;
                }
            }
            
            Logg("CheckCrc _ReadData: " + _ReadData.Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
            Logg("CheckCrc ended: " + iErrCode.ToString(), true);

            return iErrCode;
        }

        /// <summary>
        /// Sends the same fields as CheckCrc under the command letter "M". Here a reply other than
        /// "S" is an error (-6) rather than a flag, and that check runs after every path inside the
        /// range test, replacing the earlier code.
        /// </summary>
        public int CalculateCrc(uint StartAddress, uint Length, uint CrcAddress)
        {
            int iErrCode = 0;
            int iMilliSecondIntervall = 0;
            
            uint uiEndAddress = StartAddress + Length;

            // A CRC address inside [StartAddress, StartAddress + Length) gives -1 and no command
            // is sent. The final "S" check sits inside the branch below, so -1 is what the caller
            // gets.
            if (CrcAddress >= StartAddress && CrcAddress < uiEndAddress)
            {
                iErrCode = -1;
            }

            if (iErrCode == 0)
            {
                _ReadCardNrError = false;
                _ReadLen = 1;

                Logg("CalculateCrc startet", true);

                if (_SerialPort.IsOpen)
                {
                    string strCmd = "";
                    strCmd += "M";
                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((CrcAddress & 0xFF00) >> 8) }, 1);
                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((CrcAddress) & 0xFF) }, 1);

                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((StartAddress & 0xFF00) >> 8) }, 1);
                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((StartAddress) & 0xFF) }, 1);
                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((Length) & 0xFF) }, 1);
                    
                    strCmd += (char)0x0D;

                    byte[] buffer = new byte[strCmd.Length];

                    try
                    {
                        _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                        _SerialPort.DiscardOutBuffer(); // TXBuffer löschen

                        _CommandState = 2;

                        if (_CommandState == 2)
                        {// Command senden
                            for (int i = 0; i < strCmd.Length; i++)
                            {
                                buffer[i] = (byte)strCmd[i];
                            }
                            Logg("SendToReader[2]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                            _SerialPort.Write(buffer, 0, buffer.Length);

                            iMilliSecondIntervall = 0;
                            while (_CommandState == 2)
                            {
                                Thread.Sleep(10);
                                if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                                iMilliSecondIntervall++;
                                if (_ReceiveTimeout >= 0L)
                                {
                                    if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                                    {
                                        iErrCode = -4;
                                        break;
                                    }
                                }
                            }
                        }

                        if (_ReadCardNrError)
                        {
                            iErrCode = -3;
                        }
                    }
                    catch (Exception)
                    {
                        iErrCode = -2;
                    }
                }
                else
                {
                    iErrCode = -5;
                }

                if (_ReadData != "S")
                {
                    iErrCode = -6;
                }
            }
            
            Logg("CalculateCrc _ReadData: " + _ReadData.Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
            Logg("CalculateCrc ended: " + iErrCode.ToString(), true);

            return iErrCode;
        }

        /// <summary>
        /// Creates a LEGIC segment with "E" after a "T" handshake. Fields in order: the segment
        /// number (0xFF by default), the stamp length, the stamp bytes, Encryption as a byte, WRC,
        /// ReadOnlyAreaSize as high then low byte, 01 or 00 for ReadProtected, DataAreaSize as high
        /// then low byte, then CR. Success needs the reply "S"; the other codes match
        /// SelectSegment.
        /// </summary>
        public int AddSegment(byte[] Stamp, EncryptionType Encryption, byte WRC, ushort ReadOnlyAreaSize, bool ReadProtected, ushort DataAreaSize, byte SegmentNumber = 0xFF)
        {
            int iErrCode = 0;
            int iMilliSecondIntervall = 0;

            _ReadCardNrError = false;
            _ReadLen = 1;

            Logg("AddSegment startet", true);

            if (_SerialPort.IsOpen)
            {
                string strCmd = "";
                strCmd += "E";
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { SegmentNumber }, 1);
                // The stamp length is sent as one byte. Stamp must not be null, since this runs
                // before the try.
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Stamp.Length) }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(Stamp, Stamp.Length);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Encryption) }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { WRC }, 1); 
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((ReadOnlyAreaSize & 0xFF00) >> 8) }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((ReadOnlyAreaSize) & 0xFF) }, 1); 

                // The flag is sent as a full hex byte, 01 or 00, not as a single character.
                if (ReadProtected)
                {
                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)1 }, 1); 
                }
                else
                {
                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)0 }, 1); 
                }

                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((DataAreaSize & 0xFF00) >> 8) }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((DataAreaSize) & 0xFF) }, 1); 
                strCmd += (char)0x0D;

                byte[] buffer = new byte[strCmd.Length];

                try
                {
                    _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                    _SerialPort.DiscardOutBuffer(); // TXBuffer löschen
                    
                    // The buffer is as long as the command built above, so "T" and CR fit in its
                    // first two bytes.
                    buffer[0] = (byte)('T');
                    buffer[1] = 0x0D;
                    _CommandState = 1;
                    Logg("SendToReader[1]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                    _SerialPort.Write(buffer, 0, 2);

                    iMilliSecondIntervall = 0;
                    while (_CommandState == 1)
                    {
                        Thread.Sleep(10);
                        if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                        iMilliSecondIntervall++;
                        if (_ReceiveTimeout >= 0L)
                        {
                            if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                            {
                                iErrCode = -1;
                                break;
                            }
                        }
                    }

                    // The port buffers are cleared again between the handshake and the command, so
                    // any bytes still waiting from the handshake are discarded before the command
                    // goes out.
                    if (_CommandState == 2)
                    {// Command senden
                        _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                        _SerialPort.DiscardOutBuffer(); // TXBuffer löschen

                        for (int i = 0; i < strCmd.Length; i++)
                        {
                            buffer[i] = (byte)strCmd[i];
                        }
                        Logg("SendToReader[2]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                        _SerialPort.Write(buffer, 0, buffer.Length);

                        iMilliSecondIntervall = 0;
                        while (_CommandState == 2)
                        {
                            Thread.Sleep(10);
                            if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                            iMilliSecondIntervall++;
                            if (_ReceiveTimeout >= 0L)
                            {
                                if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                                {
                                    iErrCode = -4;
                                    break;
                                }
                            }
                        }
                    }

                    if (_ReadCardNrError)
                    {
                        iErrCode = -3;
                    }

                }
                catch (Exception) 
                { 
                    iErrCode = -2;
                }
            }
            else
            {
                iErrCode = -5;
            }
            // As in SelectSegment, this final test replaces -1, -5 and the other codes with -6
            // whenever the reply is not "S".
            if (_ReadData != "S") 
            {
                iErrCode = -6;
            }
            
            Logg("AddSegment _ReadData: " + _ReadData.Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
            Logg("AddSegment ended: " + iErrCode.ToString(), true);

            return iErrCode;
        }

        /// <summary>
        /// Works as AddSegment does, except that MasterTokenZone is inserted as a single raw
        /// character right after the segment number, not as hex. Its log lines also say
        /// "AddSegment", so the log does not tell the two methods apart.
        /// </summary>
        public int AddSegmentEx(char MasterTokenZone,byte[] Stamp, EncryptionType Encryption, byte WRC, ushort ReadOnlyAreaSize, bool ReadProtected, ushort DataAreaSize, byte SegmentNumber = 0xFF)
        {
            int iErrCode = 0;
            int iMilliSecondIntervall = 0;

            _ReadCardNrError = false;
            _ReadLen = 1;

            Logg("AddSegment startet", true);

            if (_SerialPort.IsOpen)
            {
                string strCmd = "";
                strCmd += "E";
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { SegmentNumber }, 1);
                // Appended as the character itself: 'A' adds the one character "A", where the hex
                // fields add two characters per byte.
                strCmd += MasterTokenZone.ToString();
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Stamp.Length) }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(Stamp, Stamp.Length);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(Encryption) }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { WRC }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((ReadOnlyAreaSize & 0xFF00) >> 8) }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((ReadOnlyAreaSize) & 0xFF) }, 1);

                if (ReadProtected)
                {
                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)1 }, 1);
                }
                else
                {
                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)0 }, 1);
                }

                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((DataAreaSize & 0xFF00) >> 8) }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((DataAreaSize) & 0xFF) }, 1);
                strCmd += (char)0x0D;

                byte[] buffer = new byte[strCmd.Length];

                try
                {
                    _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                    _SerialPort.DiscardOutBuffer(); // TXBuffer löschen

                    buffer[0] = (byte)('T');
                    buffer[1] = 0x0D;
                    _CommandState = 1;
                    Logg("SendToReader[1]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                    _SerialPort.Write(buffer, 0, 2);

                    iMilliSecondIntervall = 0;
                    while (_CommandState == 1)
                    {
                        Thread.Sleep(10);
                        if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                        iMilliSecondIntervall++;
                        if (_ReceiveTimeout >= 0L)
                        {
                            if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                            {
                                iErrCode = -1;
                                break;
                            }
                        }
                    }

                    if (_CommandState == 2)
                    {// Command senden
                        _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                        _SerialPort.DiscardOutBuffer(); // TXBuffer löschen

                        for (int i = 0; i < strCmd.Length; i++)
                        {
                            buffer[i] = (byte)strCmd[i];
                        }
                        Logg("SendToReader[2]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                        _SerialPort.Write(buffer, 0, buffer.Length);

                        iMilliSecondIntervall = 0;
                        while (_CommandState == 2)
                        {
                            Thread.Sleep(10);
                            if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                            iMilliSecondIntervall++;
                            if (_ReceiveTimeout >= 0L)
                            { 
                                if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                                {
                                    iErrCode = -4;
                                    break;
                                }
                            }
                        }
                    }

                    if (_ReadCardNrError)
                    {
                        iErrCode = -3;
                    }
                }
                catch (Exception) 
                {
                    iErrCode = -2;
                }
            }
            else
            {
                iErrCode = -5;
            }
            if (_ReadData != "S") 
            {
                iErrCode = -6;
            }
            
            Logg("AddSegment _ReadData: " + _ReadData.Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
            Logg("AddSegment ended: " + iErrCode.ToString(), true);

            return iErrCode;
        }

        /// <summary>
        /// Deletes a LEGIC segment with "F" and the segment number. Numbers above 127 are refused
        /// with -999 and nothing is sent; the final "S" test sits inside the same branch, so -999
        /// reaches the caller unchanged.
        /// </summary>
        public int DeleteSegment(byte SegmentNumber)
        {
            byte[] buffer = null;

            int iErrCode = 0;
            int iMilliSecondIntervall = 0;

            // 127 is accepted, 128 is refused.
            if (SegmentNumber > 127)
            {
                iErrCode = -999;
            }

            if (iErrCode == 0)
            {
                _ReadCardNrError = false;
                _ReadLen = 1;
                Logg("DeleteSegment startet", true);

                if (_SerialPort.IsOpen)
                {
                    // The buffer clearing and the "T" handshake here lie outside the try, so an
                    // exception from the port during them leaves this method instead of becoming
                    // -2.
                    _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                    _SerialPort.DiscardOutBuffer(); // TXBuffer löschen

                    buffer = new byte[2];
                    buffer[0] = (byte)('T');
                    buffer[1] = 0x0D;
                    _CommandState = 1;
                    Logg("SendToReader[1]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                    _SerialPort.Write(buffer, 0, 2);

                    iMilliSecondIntervall = 0;
                    while (_CommandState == 1)
                    {
                        Thread.Sleep(10);
                        if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                        iMilliSecondIntervall++;
                        if (_ReceiveTimeout >= 0L)
                        {
                            if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                            {
                                iErrCode = -1;
                                break;
                            }
                        }
                    }

                    // Unlike the other handshake commands, "F" is sent whatever the handshake
                    // gave: the state is forced to 2 below even after a -1 timeout, and that -1 is
                    // kept only if no later step sets another code.
                    string strCmd = "";
                    strCmd += "F";
                    strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { SegmentNumber }, 1);
                    strCmd += (char)0x0D;
                    
                    buffer = new byte[strCmd.Length];

                    try
                    {
                        _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                        _SerialPort.DiscardOutBuffer(); // TXBuffer löschen

                        _CommandState = 2;

                        if (_CommandState == 2)
                        {// Command senden
                            for (int i = 0; i < strCmd.Length; i++)
                            {
                                buffer[i] = (byte)strCmd[i];
                            }
                            Logg("SendToReader[2]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                            _SerialPort.Write(buffer, 0, buffer.Length);

                            iMilliSecondIntervall = 0;
                            while (_CommandState == 2)
                            {
                                Thread.Sleep(10);
                                if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                                iMilliSecondIntervall++;
                                if (_ReceiveTimeout >= 0L)
                                {
                                    if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                                    {
                                        iErrCode = -4;
                                        break;
                                    }
                                }
                            }
                        }

                        if (_ReadCardNrError)
                        {
                            iErrCode = -3;
                        }
                    }
                    catch (Exception)
                    {
                        iErrCode = -2;
                    }
                }
                else
                {
                    iErrCode = -5;
                }
                if (_ReadData != "S")
                {
                    iErrCode = -6;
                }
            }
            
            Logg("DeleteSegment _ReadData: " + _ReadData.Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
            Logg("DeleteSegment ended: " + iErrCode.ToString(), true);

            return iErrCode;
        }

        /// <summary>
        /// Authenticates a Mifare block with "A", the block number, the key type as a byte and the
        /// key in hex, with no "T" handshake. Success needs the reply "S". Codes: -2 exception, -3
        /// _ReadCardNrError, -4 timeout, -5 port closed, -6 reply not "S".
        /// </summary>
        public int Authenticate(byte BlockNr, MifareKeyType KeyType, byte[] Key)
        {
            int iErrCode = 0;
            int iMilliSecondIntervall = 0;

            _ReadCardNrError = false;
            _ReadLen = 1;
            Logg("Authenticate startet", true);

            if (_SerialPort.IsOpen)
            {
                string strCmd = "";
                strCmd += "A";
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(BlockNr & 0xFF) }, 1);
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)((byte)KeyType & 0xFF) }, 1);
                // The logged copy stops before the key and ends in the text "<KEY>", so key bytes
                // never reach the log; the command actually sent is completed on the next lines.
                string strLogCmd = strCmd + "<KEY>";
                strCmd += StringUtils.ConvertDataToHexStringWo0x(Key, Key.Length);
                strCmd += (char)0x0D;

                byte[] buffer = new byte[strCmd.Length];

                try
                {
                    _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                    _SerialPort.DiscardOutBuffer(); // TXBuffer löschen

                     _CommandState = 2;

                    if (_CommandState == 2)
                    {// Command senden
                        for (int i = 0; i < strCmd.Length; i++)
                        {
                            buffer[i] = (byte)strCmd[i];
                        }
                        Logg("SendToReader[2]: " + strLogCmd, true);
                        _SerialPort.Write(buffer, 0, buffer.Length);

                        iMilliSecondIntervall = 0;
                        while (_CommandState == 2)
                        {
                            Thread.Sleep(10);
                            if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                            iMilliSecondIntervall++;
                            if (_ReceiveTimeout >= 0L)
                            {
                                if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                                {
                                    iErrCode = -4;
                                    break;
                                }
                            }
                        }
                    }

                    if (_ReadCardNrError)
                    {
                        iErrCode = -3;
                    }
                }
                catch (Exception)
                {
                    iErrCode = -2;
                }
            }
            else
            {
                iErrCode = -5;
            }
            if (_ReadData != "S") 
            {
                iErrCode = -6;
            }
            
            Logg("Authenticate _ReadData: " + _ReadData.Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
            Logg("Authenticate ended: " + iErrCode.ToString(), true);

            return iErrCode;
        }

        /// <summary>
        /// Reads one Mifare block with "L" and the block number. The reply is decoded from hex into
        /// Data; there is no "S" test, and every failure becomes -6 with Data null.
        /// </summary>
        public int ReadBlock(byte BlockNr, ref byte[] Data)
        {
            int iErrCode = 0;
            int iMilliSecondIntervall = 0;
            Data = null;
            
            _ReadCardNrError = false;
            // 32 hex characters, that is 16 bytes of block data.
            _ReadLen = 32;
            Logg("ReadBlock startet", true);

            if (_SerialPort.IsOpen)
            {
                string strCmd = "";
                strCmd += "L";
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(BlockNr & 0xFF) }, 1);
                strCmd += (char)0x0D;

                byte[] buffer = new byte[strCmd.Length];

                try
                {
                    _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                    _SerialPort.DiscardOutBuffer(); // TXBuffer löschen

                    _CommandState = 2;

                    if (_CommandState == 2)
                    {// Command senden
                        for (int i = 0; i < strCmd.Length; i++)
                        {
                            buffer[i] = (byte)strCmd[i];
                        }
                        Logg("SendToReader[2]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                        _SerialPort.Write(buffer, 0, buffer.Length);

                        iMilliSecondIntervall = 0;
                        // A timeout here gives -4, which becomes -6 below like every other
                        // failure.
                        while (_CommandState == 2)
                        {
                            Thread.Sleep(10);
                            if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                            iMilliSecondIntervall++;
                            if (_ReceiveTimeout >= 0L)
                            {
                                if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                                {
                                    iErrCode = -4;
                                    break;
                                }
                            }
                        }
                    }

                    if (_ReadCardNrError)
                    {
                        iErrCode = -3;
                    }
                }
                catch (Exception)
                {
                    iErrCode = -2;
                }
            }
            else
            {
                iErrCode = -5;
            }
            if (iErrCode == 0)
            {
                    // The decoded length follows the actual reply: a 32-character reply gives 16
                    // bytes.
                    Data = new byte[_ReadData.Length / 2];
                    StringUtils.ConvertAsciiHexString2ByteArray(ref Data, _ReadData);
            }
            else
            {
                Data = null;
                iErrCode =  -6;
            }

            Logg("ReadBlock _ReadData: " + _ReadData.Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
            Logg("ReadBlock ended: " + iErrCode.ToString(), true);

            return iErrCode;
        }

        /// <summary>
        /// Writes one Mifare block with "S", the block number and Data in hex, without a "T"
        /// handshake. The length of Data is not checked here, and every byte of it is sent. Success
        /// needs the reply "S", otherwise -6.
        /// </summary>
        public int WriteBlock(byte BlockNr, byte[] Data)
        {
            int iErrCode = 0;
            int iMilliSecondIntervall = 0;

            _ReadCardNrError = false;
            _ReadLen = 1;
            Logg("WriteBlock startet", true);

            if (_SerialPort.IsOpen)
            {
                string strCmd = "";
                strCmd += "S";
                strCmd += StringUtils.ConvertDataToHexStringWo0x(new byte[] { (byte)(BlockNr & 0xFF) }, 1);
                // Data must not be null, since this runs before the try.
                strCmd += StringUtils.ConvertDataToHexStringWo0x(Data, Data.Length);
                
                strCmd += (char)0x0D;

                byte[] buffer = new byte[strCmd.Length];

                try
                {
                    _SerialPort.DiscardInBuffer(); // RXBuffer löschen
                    _SerialPort.DiscardOutBuffer(); // TXBuffer löschen

                    _CommandState = 2;

                    if (_CommandState == 2)
                    {// Command senden
                        for (int i = 0; i < strCmd.Length; i++)
                        {
                            buffer[i] = (byte)strCmd[i];
                        }
                        Logg("SendToReader[2]: " + System.Text.Encoding.ASCII.GetString(buffer).Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
                        _SerialPort.Write(buffer, 0, buffer.Length);

                        iMilliSecondIntervall = 0;
                        while (_CommandState == 2)
                        {
                            Thread.Sleep(10);
                            if (IsMono && _SerialPort.BytesToRead > 0) sp_DataReceived(_SerialPort, null);
                            iMilliSecondIntervall++;
                            if (_ReceiveTimeout >= 0L)
                            {
                                if (iMilliSecondIntervall > ReceiveTimeout / 10L)
                                {
                                    iErrCode = -4;
                                    break;
                                }
                            }
                        }
                    }

                    if (_ReadCardNrError)
                    {
                        iErrCode = -3;
                    }
                }
                catch (Exception)
                {
                    iErrCode = -2;
                }
            }
            else
            {
                iErrCode = -5;
            }
            if (_ReadData != "S") 
            {
                iErrCode = -6;
            }
            
            Logg("WriteBlock _ReadData: " + _ReadData.Replace("\r", "<CR>").Replace("\n", "<NL>").Trim(_TrimChars), true);
            Logg("WriteBlock ended: " + iErrCode.ToString(), true);

            return iErrCode;
        }

        /// <summary>
        /// Reads the UID by calling ReadCardSerialNumber with CardType.Mifare, which sends only
        /// "C". On success the number is stored in _CardNrId and returned in UID; on any error UID
        /// stays empty, _CardNrId is left as it was, and the code from ReadCardSerialNumber is
        /// returned.
        /// </summary>
        public int ReadUID(ref string UID)
        {
            UID = "";
            int iErrCode = this.ReadCardSerialNumber(CardType.Mifare);
            if (iErrCode == 0)
            {
                _CardNrId = _CardSerialNumber;
                UID = _CardNrId;
            }
            return iErrCode;
        }

        #endregion
    }
}
