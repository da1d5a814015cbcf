/*
 * Drives a 480x272 TFT panel over an EasyPrinterComm link by building short command frames and
 * sending them as printer data. Each command method follows one pattern: save and override the
 * interface's state-handler flags, flush the receive buffer, send one or more frames that each
 * start with the prefix 0x1b 0x25 0x44 and a command byte, optionally read one reply byte that
 * must be 0x00, then restore the flags. LoadImageToFlash converts a bitmap to RGB565 and chains
 * four private steps that each repeat that pattern, reporting progress through the
 * LoadImageProgress event. Methods return 0 on success, and otherwise a negative code or the
 * interface's own non-zero result.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Drawing;
using System.Drawing.Imaging;

namespace VELSATO.Printer
{
    /// <summary>
    /// Holds no connection of its own; every command goes through _Interface, and each command
    /// method returns -1 when that field is null.
    /// </summary>
    public class WinstarTftComm
    {
        /// <summary>
        /// Panel size in millimetres; 480 px over 95.04 mm and 272 px over 53.86 mm both come to
        /// about 128 pixels per inch, which matches the DPI constants below.
        /// </summary>
        public const double TFT_WIDTH_MM = 95.04;
        public const double TFT_HEIGHT_MM = 53.86;
        public const int TFT_WIDTH_PIX = 480;
        public const int TFT_HEIGHT_PIX = 272;
        public const int TFT_WIDTH_DPI = 128;
        public const int TFT_HEIGHT_DPI = 128;
        /// <summary>
        /// Integer division: 272 / 9 gives 30, so nine lines at this spacing use 270 of the 272
        /// rows.
        /// </summary>
        public const int TFT_STD_LINE_DIST = TFT_HEIGHT_PIX / 9;
        /// <summary>
        /// Swapped into ComPort.Timeout only around the single-byte reply reads of EraseFlash and
        /// the image transfer steps, and restored right after each read.
        /// </summary>
        private const int TFT_SPECIAL_TIMEOUT = 20000;

        /// <summary>
        /// These values are never sent as they are; ClearScreen maps each one to its own selector
        /// byte. Layer1 and Layer7 share the values of Main and Icon, so they take the same switch
        /// cases.
        /// </summary>
        public enum Layers
        {
            All = 0,
            Main = 0x36,
            Icon = 0x41,
            Layer1 = Main,
            Layer7 = Icon
        }

        /// <summary>
        /// Stays null after the parameterless constructor, or when the constructor is given a
        /// BasicPrinter that is not an EasyPrinterComm.
        /// </summary>
        private EasyPrinterComm _Interface;

        /// <summary>
        /// Single saved copy of the interface's two flags, written by DisableStateHandler and read
        /// back by EnableStateHandler, so the two calls must alternate and never nest.
        /// </summary>
        private bool MessageToStateHandler;
        private bool WaitForAnswer;

        private Logger _Log;


        /// <summary>
        /// Builds a fresh logger on every call, and only when a ..\Logs directory exists relative
        /// to the current working directory; otherwise the message is dropped without error.
        /// </summary>
        public void Logg(String Data, bool bfLogToDebugView = true)
        {
            if (_Log == null)
                if (Directory.Exists(@"..\Logs"))
                {
                    _Log = new Logger();
                    // Named after the runtime type, so a subclass logs to a file of its own, and
                    // entries are appended.
                    _Log.FileName = @"..\Logs\" + this.GetType().FullName + ".log";
                    _Log.KeepLogFileOpen = false;
                    _Log.AppendToLogFile = true;
                }
            if (_Log != null)
            {
                _Log.LogToFile_Date(Data);
                // Stopping the logger and nulling the field after each entry means no file stays
                // open between calls.
                _Log.StopLogging();
            }
            _Log = null;
        }

        /// <summary>
        /// Saves the current flags, then sets MessageToStateHandler false and WaitForAnswer true
        /// for the duration of one command. Calling it twice before EnableStateHandler would
        /// overwrite the saved values with these overrides.
        /// </summary>
        private void DisableStateHandler()
        {
            MessageToStateHandler = _Interface.MessageToStateHandler;
            WaitForAnswer = _Interface.WaitForAnswer;
            _Interface.MessageToStateHandler = false;
            _Interface.WaitForAnswer = true;
        }

        /// <summary>
        /// Restores exactly what the last DisableStateHandler saved; every command path with an
        /// interface calls it once before returning, including after a failed send.
        /// </summary>
        private void EnableStateHandler()
        {
            _Interface.MessageToStateHandler = MessageToStateHandler;
            _Interface.WaitForAnswer = WaitForAnswer;
        }

        public WinstarTftComm()
        {
            _Interface = null;
        }

        /// <summary>
        /// With any other BasicPrinter, _Interface stays null, so later commands return -1 instead
        /// of throwing.
        /// </summary>
        public WinstarTftComm(BasicPrinter intf)
        {
            if (intf is EasyPrinterComm)
                _Interface = (EasyPrinterComm)intf;
        }

        /// <summary>
        /// Sends a single five-byte frame with command byte 0x49 and Index as its last byte. Index
        /// is cast to a byte, so only 0 to 255 are distinct, and 256 wraps to 0.
        /// </summary>
        public int ShowFlashImage(int Index)
        {
            int Counter;
            // RetVal chains the steps, ExpBytes is the reply length to read, and RecBytes receives
            // the count actually read.
            int RetVal = 0;
            int ExpBytes = 0;
            int RecBytes = 0;
            if (_Interface != null)
            {
                DisableStateHandler();
                Byte[] SendBuf = new Byte[255];
                Byte[] RecBuf = new Byte[255];
                SendBuf = new Byte[5];


                Counter = 0x00;
                SendBuf[Counter++] = 0x1b;
                SendBuf[Counter++] = 0x25;
                SendBuf[Counter++] = 0x44;
                SendBuf[Counter++] = 0x49;
                SendBuf[Counter++] = (Byte)(Index);


                // Each send is preceded by a flush, and a non-zero result from either call skips
                // every later step while the flags are still restored.
                if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }

                if (RetVal == 0x00)
                {
                    // ExpBytes is 0 here, so no reply is read.
                    if (ExpBytes > 0)
                    {
                        for (int CounterRec = 0x00; CounterRec < RecBuf.Length; CounterRec++) { RecBuf[CounterRec] = (Byte)(0xAA); }
                        RetVal = _Interface.ReadPrinterData(ref RecBuf, ExpBytes, ref RecBytes);
                    }
                }


                if (RetVal == 0x00)
                {
                    // With nothing read, RecBytes 0 is not below ExpBytes 0, and RecBuf is still
                    // the zero-filled new array, so this check cannot yield -2 here.
                    if ((RecBytes < ExpBytes) || (RecBuf[0] != 0x00))
                    { RetVal = -2; }
                }

                EnableStateHandler();
            }
            else
            {
                RetVal = -1;
            }
            return RetVal;
        }

        /// <summary>
        /// Sends three frames in order: position (0x50), colours (0x43) and text (0x54). Text must
        /// not be null when an interface is present, because its Length is read unconditionally. No
        /// reply is read, so the result is that of the last flush or send.
        /// </summary>
        public int ShowText(String Text, Color Foreground, Color Background, int PosX, int PosY)
        {
            int Counter;
            int RetVal = 0;
            int ExpBytes = 0;
            int RecBytes = 0;
            if (_Interface != null)
            {
                DisableStateHandler();

                Byte[] SendBuf = new Byte[255];
                Byte[] RecBuf = new Byte[255];


                Counter = 0x00;
                SendBuf[Counter++] = 0x1b;
                SendBuf[Counter++] = 0x25;
                SendBuf[Counter++] = 0x44;
                SendBuf[Counter++] = 0x50;
                // Coordinates go out as 16-bit big-endian values: PosX 300 (0x012C) gives 0x01
                // then 0x2C. Bits above 16 are dropped, and -1 becomes 0xFF 0xFF.
                SendBuf[Counter++] = (Byte)((PosX & 0xFF00) >> 8);
                SendBuf[Counter++] = (Byte)((PosX & 0x00FF));
                SendBuf[Counter++] = (Byte)((PosY & 0xFF00) >> 8);
                SendBuf[Counter++] = (Byte)((PosY & 0x00FF));
                // These four bytes fill the places where ShowRectangle and ClearScreen send Width
                // and Height; read the same way, they give 0x01E0 = 480 and 0x0110 = 272, the
                // values of TFT_WIDTH_PIX and TFT_HEIGHT_PIX.
                SendBuf[Counter++] = 0x01;
                SendBuf[Counter++] = 0xE0;  //Font Index (1-Byte)
                SendBuf[Counter++] = 0x01;
                SendBuf[Counter++] = 0x10;

                if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }

                // SendBuf is reused, and only the first Counter bytes are sent, so bytes left over
                // from the longer previous frame are never transmitted.
                Counter = 0x00;
                SendBuf[Counter++] = 0x1b;
                SendBuf[Counter++] = 0x25;
                SendBuf[Counter++] = 0x44;
                SendBuf[Counter++] = 0x43;
                // Foreground R, G, B, then Background R, G, B, one byte each; Color components are
                // already bytes, so the & 0xFF masks change nothing.
                SendBuf[Counter++] = (Byte)((Foreground.R & 0xFF));
                SendBuf[Counter++] = (Byte)((Foreground.G & 0xFF));
                SendBuf[Counter++] = (Byte)((Foreground.B & 0xFF));
                SendBuf[Counter++] = (Byte)((Background.R & 0xFF));
                SendBuf[Counter++] = (Byte)((Background.G & 0xFF));
                SendBuf[Counter++] = (Byte)((Background.B & 0xFF));

                if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }

                // The text frame gets a buffer of its own size, so any text its 16-bit length can
                // carry fits.
                SendBuf = new Byte[6 + Text.Length];
                Counter = 0x00;
                SendBuf[Counter++] = 0x1b;
                SendBuf[Counter++] = 0x25;
                SendBuf[Counter++] = 0x44;
                SendBuf[Counter++] = 0x54;
                SendBuf[Counter++] = (Byte)((Text.Length & 0xFF00) >> 8);
                SendBuf[Counter++] = (Byte)((Text.Length & 0x00FF));
                // Each char is cast to its low 8 bits: 'A' (0x0041) gives 0x41, while U+20AC gives
                // 0xAC.
                for (int CounterX = 0x00; CounterX < Text.Length; CounterX++)
                {
                    SendBuf[Counter++] = (Byte)Text[CounterX];
                }

                if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }


                if (RetVal == 0x00)
                {
                    if (ExpBytes > 0)
                    {
                        for (int CounterRec = 0x00; CounterRec < RecBuf.Length; CounterRec++) { RecBuf[CounterRec] = (Byte)(0xAA); }
                        RetVal = _Interface.ReadPrinterData(ref RecBuf, ExpBytes, ref RecBytes);
                    }
                }


                if (RetVal == 0x00)
                {
                    if ((RecBytes < ExpBytes) || (RecBuf[0] != 0x00))
                    { RetVal = -2; }
                }

                EnableStateHandler();
            }
            else
            {
                RetVal = -1;
            }
            return RetVal;
        }

        /// <summary>
        /// Sends the rectangle's position and size, then the colours, then a frame with command
        /// byte 0x52 whose only argument is BoundingLinePixels. All four 16-bit fields use the same
        /// big-endian split as PosX, so Width 480 becomes 0x01 0xE0. No reply is read.
        /// </summary>
        public int ShowRectangle(Color Foreground, Color Background, int PosX, int PosY, int Width, int Height, Byte BoundingLinePixels)
        {
            int Counter;
            int RetVal = 0;
            int ExpBytes = 0;
            int RecBytes = 0;
            if (_Interface != null)
            {
                DisableStateHandler();

                Byte[] SendBuf = new Byte[255];
                Byte[] RecBuf = new Byte[255];

                Counter = 0x00;
                SendBuf[Counter++] = 0x1b;
                SendBuf[Counter++] = 0x25;
                SendBuf[Counter++] = 0x44;
                SendBuf[Counter++] = 0x50;
                SendBuf[Counter++] = (Byte)((PosX & 0xFF00) >> 8);
                SendBuf[Counter++] = (Byte)((PosX & 0x00FF));
                SendBuf[Counter++] = (Byte)((PosY & 0xFF00) >> 8);
                SendBuf[Counter++] = (Byte)((PosY & 0x00FF));
                SendBuf[Counter++] = (Byte)((Width & 0xFF00) >> 8);
                SendBuf[Counter++] = (Byte)((Width & 0x00FF));
                SendBuf[Counter++] = (Byte)((Height & 0xFF00) >> 8);
                SendBuf[Counter++] = (Byte)((Height & 0x00FF));

                if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }

                Counter = 0x00;
                SendBuf[Counter++] = 0x1b;
                SendBuf[Counter++] = 0x25;
                SendBuf[Counter++] = 0x44;
                SendBuf[Counter++] = 0x43;
                SendBuf[Counter++] = (Byte)((Foreground.R & 0xFF));
                SendBuf[Counter++] = (Byte)((Foreground.G & 0xFF));
                SendBuf[Counter++] = (Byte)((Foreground.B & 0xFF));
                SendBuf[Counter++] = (Byte)((Background.R & 0xFF));
                SendBuf[Counter++] = (Byte)((Background.G & 0xFF));
                SendBuf[Counter++] = (Byte)((Background.B & 0xFF));

                if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }

                // BoundingLinePixels goes out unchanged as a single byte, 0 to 255.
                Counter = 0x00;
                SendBuf[Counter++] = 0x1b;
                SendBuf[Counter++] = 0x25;
                SendBuf[Counter++] = 0x44;
                SendBuf[Counter++] = 0x52;
                SendBuf[Counter++] = BoundingLinePixels;


                if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }


                if (RetVal == 0x00)
                {
                    if (ExpBytes > 0)
                    {
                        for (int CounterRec = 0x00; CounterRec < RecBuf.Length; CounterRec++) { RecBuf[CounterRec] = (Byte)(0xAA); }
                        RetVal = _Interface.ReadPrinterData(ref RecBuf, ExpBytes, ref RecBytes);
                    }
                }


                if (RetVal == 0x00)
                {
                    if ((RecBytes < ExpBytes) || (RecBuf[0] != 0x00))
                    { RetVal = -2; }
                }

                EnableStateHandler();
            }
            else
            {
                RetVal = -1;
            }
            return RetVal;
        }


        /// <summary>
        /// Sends the region frame (0x50), then a frame with command byte 0x44 that carries one
        /// layer selector byte. No reply is read.
        /// </summary>
        public int ClearScreen(Layers Layer, int PosX, int PosY, int Width, int Height)
        {
            int Counter;
            int RetVal = 0;
            int ExpBytes = 0;
            int RecBytes = 0;
            if (_Interface != null)
            {
                DisableStateHandler();

                Byte[] SendBuf = new Byte[255];
                Byte[] RecBuf = new Byte[255];

                Counter = 0x00;
                SendBuf[Counter++] = 0x1b;
                SendBuf[Counter++] = 0x25;
                SendBuf[Counter++] = 0x44;
                SendBuf[Counter++] = 0x50;
                SendBuf[Counter++] = (Byte)((PosX & 0xFF00) >> 8);
                SendBuf[Counter++] = (Byte)((PosX & 0x00FF));
                SendBuf[Counter++] = (Byte)((PosY & 0xFF00) >> 8);
                SendBuf[Counter++] = (Byte)((PosY & 0x00FF));
                SendBuf[Counter++] = (Byte)((Width & 0xFF00) >> 8);
                SendBuf[Counter++] = (Byte)((Width & 0x00FF));
                SendBuf[Counter++] = (Byte)((Height & 0xFF00) >> 8);
                SendBuf[Counter++] = (Byte)((Height & 0x00FF));

                if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }

                Counter = 0x00;
                SendBuf[Counter++] = 0x1b;
                SendBuf[Counter++] = 0x25;
                SendBuf[Counter++] = 0x44;
                SendBuf[Counter++] = 0x44;
                // Layers.All and any value outside the enum both send 0x41; Main (and its alias
                // Layer1) sends 0x30, and Icon (and Layer7) sends 0x31.
                switch (Layer)
                {
                    case Layers.All:
                        SendBuf[Counter++] = 0x41;
                        break;
                    case Layers.Main:
                        SendBuf[Counter++] = 0x30;
                        break;
                    case Layers.Icon:
                        SendBuf[Counter++] = 0x31;
                        break;
                    default:
                        SendBuf[Counter++] = 0x41;
                        break;
                }

                if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }


                if (RetVal == 0x00)
                {
                    if (ExpBytes > 0)
                    {
                        for (int CounterRec = 0x00; CounterRec < RecBuf.Length; CounterRec++) { RecBuf[CounterRec] = (Byte)(0xAA); }
                        RetVal = _Interface.ReadPrinterData(ref RecBuf, ExpBytes, ref RecBytes);
                    }
                }


                if (RetVal == 0x00)
                {
                    if ((RecBytes < ExpBytes) || (RecBuf[0] != 0x00))
                    { RetVal = -2; }
                }

                EnableStateHandler();
            }
            else
            {
                RetVal = -1;
            }
            return RetVal;
        }

        /// <summary>
        /// The only public command here that reads a reply: one byte that must be 0x00, read under
        /// TFT_SPECIAL_TIMEOUT. A short read or any other byte yields -2, and a failing read
        /// returns the interface's own code.
        /// </summary>
        public int EraseFlash()
        {
            int Counter;
            int RetVal = 0;
            int ExpBytes = 1;
            int RecBytes = 0;
            if (_Interface != null)
            {
                DisableStateHandler();

                Byte[] SendBuf = new Byte[255];
                Byte[] RecBuf = new Byte[255];


                Counter = 0x00;
                SendBuf[Counter++] = 0x1b;
                SendBuf[Counter++] = 0x25;
                SendBuf[Counter++] = 0x44;
                SendBuf[Counter++] = 0x78;

                if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }

                if (RetVal == 0x00)
                {
                    if (ExpBytes > 0)
                    {
                        // RecBuf is pre-filled with 0xAA, so a slot the read leaves unwritten
                        // cannot pass the 0x00 check below.
                        for (int CounterRec = 0x00; CounterRec < RecBuf.Length; CounterRec++) { RecBuf[CounterRec] = (Byte)(0xAA); }

                        // The port timeout is lengthened for this read only and put back straight
                        // after, so later traffic uses the caller's setting again.
                        int Timeout = _Interface.ComPort.Timeout;
                        _Interface.ComPort.Timeout = TFT_SPECIAL_TIMEOUT;
                        RetVal = _Interface.ReadPrinterData(ref RecBuf, ExpBytes, ref RecBytes);
                        _Interface.ComPort.Timeout = Timeout;
                    }
                }


                if (RetVal == 0x00)
                {
                    if ((RecBytes < ExpBytes) || (RecBuf[0] != 0x00))
                    { RetVal = -2; }
                }

                EnableStateHandler();
            }
            else
            {
                RetVal = -1;
            }
            return RetVal;
        }

        /// <summary>
        /// Payload for LoadImageProgress. During LoadImageToFlash, Progess runs from 0 to 100, and
        /// every call in this class passes an empty Message.
        /// </summary>
        public class LoadImageEventArgs
        {
            public int Progess;
            public String Message;

            /// <summary>
            /// Defaults to Progess 1 and an empty message; NotifyProgress uses the two-argument
            /// form instead.
            /// </summary>
            public LoadImageEventArgs()
            {
                Progess = 1;
                Message = "";
            }

            public LoadImageEventArgs(int progress, String message)
            {
                this.Progess = progress;
                this.Message = message;
            }
        }

        public delegate void LoadImageProgressEventHandler(object sender, LoadImageEventArgs e);
        /// <summary>
        /// Raised synchronously on the thread running LoadImageToFlash: once before conversion,
        /// after each step and after every data frame, so a slow handler slows the transfer
        /// directly.
        /// </summary>
        public event LoadImageProgressEventHandler LoadImageProgress = null;

        /// <summary>
        /// Returns -99 when Source is null or not exactly 480x272, and nothing is sent then, though
        /// the 0 notification has already fired. Otherwise the whole bitmap is converted before any
        /// transfer starts. The four steps then run in order, each only if the previous one
        /// returned 0, so the first failing step's code is returned.
        /// </summary>
        public int LoadImageToFlash(Bitmap Source)
        {
            NotifyProgress(0, "");
            int RetVal = 0x00;
            Byte[] Data = null;

            if ((Source == null) || (Source.Width != TFT_WIDTH_PIX) || (Source.Height != TFT_HEIGHT_PIX))
            {
                RetVal = -99;
            }

            if (RetVal == 0x00)
            {
                // Two bytes per pixel: 480 x 272 x 2 = 261120 bytes, stored row by row, with each
                // pixel at ImageLine * 960 + 2 * ImageColumn.
                int Mult = 2;
                Data = new Byte[Source.Width * Source.Height * Mult];
                for (int ImageLine = 0x00; ImageLine < Source.Height; ImageLine++)
                {
                    for (int ImageColumn = 0x00; ImageColumn < Source.Width; ImageColumn++)
                    {
                        // Packs the pixel as RGB565, high byte first, and ignores alpha. PixHi
                        // holds R's top 5 bits in bits 7-3 and G's top 3 bits in bits 2-0 (G >> 2
                        // >> 3 equals G >> 5). PixLo holds G's next 3 bits in bits 7-5 and B's top
                        // 5 bits. Example: R 255, G 128, B 0 gives PixHi 0xF8 | 4 = 0xFC and PixLo
                        // 0x00, which is RGB565 0xFC00.
                        Byte PixHi = (Byte)((Source.GetPixel(ImageColumn, ImageLine).R >> 3) << 3);
                        PixHi |= (Byte)((Source.GetPixel(ImageColumn, ImageLine).G >> 2 >> 3) & 0x07);


                        Byte PixLo = (Byte)(((Source.GetPixel(ImageColumn, ImageLine).G >> 2) & 0x07) << 5);
                        PixLo |= (Byte)((Source.GetPixel(ImageColumn, ImageLine).B >> 3) & 0x1F);

                        Data[ImageLine * Source.Width * Mult + Mult * ImageColumn] = PixHi;
                        Data[ImageLine * Source.Width * Mult + Mult * ImageColumn + 1] = PixLo;
                    }
                }


                //----------------------------
                if (RetVal == 0x00)
                {
                    // The fixed order is: command 0x42, start (0x53), data frames (0x58), end
                    // (0x45).
                    RetVal = SendChangeBaudrateHigh();
                }
                if (RetVal == 0x00)
                {
                    RetVal = SendImageStart();
                }
                if (RetVal == 0x00)
                {
                    RetVal = SendImageData(Data);
                }
                if (RetVal == 0x00)
                {
                    RetVal = SendImageEnd();
                }
                //-------------------
                Data = null;
                // Dropping the 261120-byte buffer and forcing a collection releases it before
                // returning; the -99 path never allocates it.
                System.GC.Collect();
            }
            return RetVal;

        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void NotifyProgress(int Value, String Message)
        {
            if (LoadImageProgress != null)
            {
                LoadImageProgress(this, new LoadImageEventArgs(Value, Message));
            }
        }

        /// <summary>
        /// Sends the four-byte command 0x42 and waits, under TFT_SPECIAL_TIMEOUT, for one 0x00
        /// byte. It reports progress 1 after restoring the flags, whether or not the step
        /// succeeded; with no interface it returns -1 and reports nothing.
        /// </summary>
        private int SendChangeBaudrateHigh()
        {
            int Counter;
            int RetVal = 0;
            int ExpBytes = 1;
            int RecBytes = 0;
            if (_Interface != null)
            {
                DisableStateHandler();


                Byte[] SendBuf = new Byte[255];
                Byte[] RecBuf = new Byte[255];


                Counter = 0x00;
                SendBuf[Counter++] = 0x1b;
                SendBuf[Counter++] = 0x25;
                SendBuf[Counter++] = 0x44;
                SendBuf[Counter++] = 0x42;

                if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }

                if (RetVal == 0x00)
                {
                    if (ExpBytes > 0)
                    {
                        for (int CounterRec = 0x00; CounterRec < RecBuf.Length; CounterRec++) { RecBuf[CounterRec] = (Byte)(0xAA); }

                        int Timeout = _Interface.ComPort.Timeout;
                        _Interface.ComPort.Timeout = TFT_SPECIAL_TIMEOUT;
                        RetVal = _Interface.ReadPrinterData(ref RecBuf, ExpBytes, ref RecBytes);
                        _Interface.ComPort.Timeout = Timeout;
                    }
                }

                if (RetVal == 0x00)
                {
                    if ((RecBytes < ExpBytes) || (RecBuf[0] != 0x00))
                    { RetVal = -2; }
                }

                EnableStateHandler();
                NotifyProgress(1, "");
            }
            else
            {
                RetVal = -1;
            }
            return RetVal;

        }

        /// <summary>
        /// Same exchange as SendChangeBaudrateHigh, with command byte 0x53; it reports progress 2
        /// afterwards, also on failure.
        /// </summary>
        private int SendImageStart()
        {
            int Counter;
            int RetVal = 0;
            int ExpBytes = 1;
            int RecBytes = 0;
            if (_Interface != null)
            {
                DisableStateHandler();


                Byte[] SendBuf = new Byte[255];
                Byte[] RecBuf = new Byte[255];


                Counter = 0x00;
                SendBuf[Counter++] = 0x1b;
                SendBuf[Counter++] = 0x25;
                SendBuf[Counter++] = 0x44;
                SendBuf[Counter++] = 0x53;

                if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }

                if (RetVal == 0x00)
                {
                    if (ExpBytes > 0)
                    {
                        for (int CounterRec = 0x00; CounterRec < RecBuf.Length; CounterRec++) { RecBuf[CounterRec] = (Byte)(0xAA); }

                        int Timeout = _Interface.ComPort.Timeout;
                        _Interface.ComPort.Timeout = TFT_SPECIAL_TIMEOUT;
                        RetVal = _Interface.ReadPrinterData(ref RecBuf, ExpBytes, ref RecBytes);
                        _Interface.ComPort.Timeout = Timeout;
                    }
                }

                if (RetVal == 0x00)
                {
                    if ((RecBytes < ExpBytes) || (RecBuf[0] != 0x00))
                    { RetVal = -2; }
                }

                EnableStateHandler();
                NotifyProgress(2, "");
            }
            else
            {
                RetVal = -1;
            }
            return RetVal;

        }
        /// <summary>
        /// Same exchange, with command byte 0x45; it reports progress 100 afterwards, also on
        /// failure.
        /// </summary>
        private int SendImageEnd()
        {
            int Counter;
            int RetVal = 0;
            int ExpBytes = 1;
            int RecBytes = 0;
            if (_Interface != null)
            {
                DisableStateHandler();


                Byte[] SendBuf = new Byte[255];
                Byte[] RecBuf = new Byte[255];


                Counter = 0x00;
                SendBuf[Counter++] = 0x1b;
                SendBuf[Counter++] = 0x25;
                SendBuf[Counter++] = 0x44;
                SendBuf[Counter++] = 0x45;

                if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }

                if (RetVal == 0x00)
                {
                    if (ExpBytes > 0)
                    {
                        for (int CounterRec = 0x00; CounterRec < RecBuf.Length; CounterRec++) { RecBuf[CounterRec] = (Byte)(0xAA); }

                        int Timeout = _Interface.ComPort.Timeout;
                        _Interface.ComPort.Timeout = TFT_SPECIAL_TIMEOUT;
                        RetVal = _Interface.ReadPrinterData(ref RecBuf, ExpBytes, ref RecBytes);
                        _Interface.ComPort.Timeout = Timeout;
                    }
                }

                if (RetVal == 0x00)
                {
                    if ((RecBytes < ExpBytes) || (RecBuf[0] != 0x00))
                    { RetVal = -2; }
                }

                EnableStateHandler();
                NotifyProgress(100, "");
            }
            else
            {
                RetVal = -1;
            }
            return RetVal;

        }

        /// <summary>
        /// Splits the RGB565 buffer into frames with command byte 0x58, each answered by one 0x00
        /// byte before the next frame is built. The loop ends at the first non-zero result or when
        /// every byte is sent. The flags stay overridden for the whole loop.
        /// </summary>
        private int SendImageData(Byte[] ImageDataRGB565)
        {
            int Counter;
            int RetVal = 0;
            if (_Interface != null)
            {
                DisableStateHandler();


                Byte[] SendBuf = new Byte[255];
                Byte[] RecBuf = new Byte[255];
                // send data
                int SendCounter = 0x00;
                int ExpBytes;
                int RecBytes;

                // MaxBytes caps the payload of all but the last frame; SendHeaderSize counts the
                // outer bytes (prefix, 0x58 and two length bytes) that the checksum skips.
                int MaxBytes = 200;
                int SendHeaderSize = 6;

                while ((RetVal == 0x00) && (SendCounter < ImageDataRGB565.Length))
                {
                    // Reset for each frame, so a count from the previous reply cannot satisfy this
                    // frame's check.
                    ExpBytes = 1;
                    RecBytes = 0;

                    // A full 200-byte chunk is taken only while more than 201 bytes remain, so the
                    // last frame carries 1 to 201 bytes. For 261120 bytes, 1305 full frames bring
                    // SendCounter to 261000, then one frame of 120 bytes follows: 1306 frames in
                    // all. Since Size + 8 is at most 209, the single-byte length copy never wraps.
                    if ((ImageDataRGB565.Length - 1 - SendCounter) > MaxBytes)
                    {
                        // Frame layout: 0x1b 0x25 0x44 0x58, a 16-bit big-endian length L, then L
                        // bytes: 0x01, L again as one byte, 0x03 0x04 0x23, the payload, 0x0A, the
                        // checksum and 0x0D. With 200 payload bytes, L is 208 and the frame is 214
                        // bytes.
                        SendBuf = new Byte[MaxBytes + 8 + SendHeaderSize];
                        Counter = 0x00;
                        SendBuf[Counter++] = 0x1b;
                        SendBuf[Counter++] = 0x25;
                        SendBuf[Counter++] = 0x44;
                        SendBuf[Counter++] = 0x58;
                        SendBuf[Counter++] = (Byte)(((MaxBytes + 8) & 0xFF00) >> 8);
                        SendBuf[Counter++] = (Byte)((MaxBytes + 8) & 0x00FF);
                        SendBuf[Counter++] = 0x01;
                        SendBuf[Counter++] = (Byte)(MaxBytes + 8);   // 8-Bytes hex command
                        SendBuf[Counter++] = 0x03;
                        SendBuf[Counter++] = 0x04;
                        SendBuf[Counter++] = 0x23;
                        for (int PayloadCounter = 0x00; PayloadCounter < MaxBytes; PayloadCounter++)
                        {
                            SendBuf[Counter++] = ImageDataRGB565[SendCounter++];
                        }
                        SendBuf[Counter++] = 0x0A;
                        // The variable named CRC holds a plain XOR of every byte from index 6
                        // through the 0x0A just written, so the outer header and the closing 0x0D
                        // are excluded.
                        int CRC = 0x00;
                        for (int i = SendHeaderSize; i < Counter; i++)
                        {
                            CRC = (CRC ^ SendBuf[i]);
                        }
                        SendBuf[Counter++] = (Byte)(CRC & 0xFF);
                        SendBuf[Counter++] = 0x0D;
                    }
                    else
                    {
                        // Size is whatever remains, so after this frame SendCounter equals the
                        // buffer length and the loop ends.
                        int Size = ImageDataRGB565.Length - SendCounter;
                        SendBuf = new Byte[Size + 8 + SendHeaderSize];
                        Counter = 0x00;
                        SendBuf[Counter++] = 0x1b;
                        SendBuf[Counter++] = 0x25;
                        SendBuf[Counter++] = 0x44;
                        SendBuf[Counter++] = 0x58;
                        SendBuf[Counter++] = (Byte)(((Size + 8) & 0xFF00) >> 8);
                        SendBuf[Counter++] = (Byte)((Size + 8) & 0x00FF);
                        SendBuf[Counter++] = 0x01;
                        SendBuf[Counter++] = (Byte)(Size + 8);   // 8-Bytes hex command
                        SendBuf[Counter++] = 0x03;
                        SendBuf[Counter++] = 0x04;
                        SendBuf[Counter++] = 0x23;
                        for (int PayloadCounter = 0x00; PayloadCounter < Size; PayloadCounter++)
                        {
                            SendBuf[Counter++] = ImageDataRGB565[SendCounter++];
                        }
                        SendBuf[Counter++] = 0x0A;
                        int CRC = 0x00;
                        for (int i = SendHeaderSize; i < Counter; i++)
                        {
                            CRC = (CRC ^ SendBuf[i]);
                        }
                        SendBuf[Counter++] = (Byte)(CRC & 0xFF);
                        SendBuf[Counter++] = 0x0D;
                    }

                    if (RetVal == 0x00) { RetVal = _Interface.FlushReceiveBuffer(); }
                    if (RetVal == 0x00) { RetVal = _Interface.SendPrinterData(ref SendBuf, Counter, false); }

                    if (RetVal == 0x00)
                    {
                        if (ExpBytes > 0)
                        {
                            for (int CounterRec = 0x00; CounterRec < RecBuf.Length; CounterRec++) { RecBuf[CounterRec] = (Byte)(0xAA); }

                            // The timeout is set and restored around each frame's read, not once
                            // for the whole loop.
                            int Timeout = _Interface.ComPort.Timeout;
                            _Interface.ComPort.Timeout = TFT_SPECIAL_TIMEOUT;
                            RetVal = _Interface.ReadPrinterData(ref RecBuf, ExpBytes, ref RecBytes);
                            _Interface.ComPort.Timeout = Timeout;
                        }
                    }

                    if (RetVal == 0x00)
                    {
                        if ((RecBytes < ExpBytes) || (RecBuf[0] != 0x00))
                        { RetVal = -2; }
                    }
                    // Truncated percentage of bytes sent: after the first frame, 200 / 261120 *
                    // 100 is about 0.08, giving 0; after the last frame it is 100. It is raised
                    // even when this frame failed, just before the loop exits.
                    NotifyProgress(((int)(((double)SendCounter / (ImageDataRGB565.Length)) * 100)), "");
                }

                EnableStateHandler();
            }
            else
            {
                RetVal = -1;
            }
            return RetVal;
        }

    }
}
