using System;
using VELSATO.Printer;

namespace VELSATO.RFID
{
    /// <summary>
    /// Base for all chip readers. Every operation returns -1 (or false, or null data) until a
    /// subclass overrides it; 0 means NO_ERROR.
    /// </summary>
    public abstract class BasicChipReader
    {
        /// <summary>Mono never raises SerialPort.DataReceived: there the serial readers' wait loops hand a waiting answer to their handler.</summary>
        protected static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;
        protected string _CardNrId;
        protected int _CardIdNrLen;

        protected bool _UseReverseUID;

        bool _RouteDataToStateHandler;

        protected string _ReaderName;

        protected ChipcardErrors _ErrorState;

        protected long _FirmwareVersion;
        public string ReaderName { get { return _ReaderName; } set { _ReaderName = value; } }

        public ChipcardErrors ErrorState { get { return _ErrorState; } }

        public long FirmwareVersion { get { return _FirmwareVersion; } set { _FirmwareVersion = value; } }

        public string CardNrId { get { return _CardNrId; } }

        public int CardIdNrLen { get { return _CardIdNrLen; } set { _CardIdNrLen = value; } }

        public bool RouteDataToStateHandler { get { return _RouteDataToStateHandler; } set { _RouteDataToStateHandler = value; } }

        public bool UseReverseUID { get { return _UseReverseUID; } set { _UseReverseUID = value; } }

        public bool CardInReader { get { return GetCardInReader(); } }

        public BasicChipReader()
        {
            _CardNrId = string.Empty;
            _CardIdNrLen = 0;
            _RouteDataToStateHandler = true;
            _ReaderName = "";
            _UseReverseUID = false;
            _FirmwareVersion = 0;
        }

        ~BasicChipReader()
        {
            _CardNrId = string.Empty;
        }

        /// <summary>
        /// Methode liefert die verfuegbaren COM Ports zurueck
        /// </summary>
        /// <returns>String Array, das die Comports enthaelt.</returns>
        public virtual string[] GetReaders()
        {
            // The placeholder text comes back as a one-element array, so callers cannot tell "no
            // reader" from the array length alone.
            return new string[] { "No Reader found!" };
        }

        /// <summary>
        /// Methode oeffnet den Comport zur Kommunikation mit dem Kartenleser.
        /// </summary>
        /// <param name="PortNumber">Comport zu dem die Verbindung aufgebaut werden soll.</param>
        /// <returns>0 = NO_ERROR</returns>
        public virtual int Open(string strPortName)
        {
            return -1;
        }

        /// <summary>
        /// Methode oeffnet den Comport zur Kommunikation mit dem Kartenleser.
        /// </summary>
        /// <param name="Printer">Instanz des Druckers, der an den Kartenleser angeschossen ist.</param>
        /// <returns>0 = NO_ERROR</returns> 
        public virtual int Open(BasicPrinter Printer)
        {
            return -1;
        }

        /// <summary>
        /// Methode schliesst den Comport.
        /// </summary>
        /// <returns>0 = NO_ERROR</returns>
        public virtual int Close()
        {
            return -1;
        }

        /// <summary>
        /// Methode liest die Kartennummer aus.
        /// </summary>
        /// <returns>0 = NO_ERROR</returns>
        public virtual int ReadChipCardNumber()
        {
            return -1;
        }

        /// <summary>
        /// Methode schreibt Daten in die Chipkarte
        /// </summary>
        /// <param name="iBlockNr">Block in den geschrieben werden soll</param>
        /// <param name="iNrOfBytes">Anzahl der Bytes welche auf die Chipkarte geschrieben werden sollen</param>
        /// <param name="bData">Array mit den Daten, welche geschrieben werden sollen</param>
        /// <returns>0 ERROR_NONE</returns>
        public virtual int Write(int iBlockNr, int NrOfBytes, byte[] bData)
        {
            return -1;
        }

        /// <summary>
        /// Methode liest Daten von einer Chipkarte
        /// </summary>
        /// <param name="iBlockNr">Block von dem die Daten gelesen werden sollen</param>
        /// <param name="iNrOfBytes">Anzahl der zu lesenden Bytes</param>
        /// <param name="bData">Array, in das die Daten reingelesen werden</param>
        /// <returns>0 ERROR_NONE</returns>
        public virtual int Read(int iBlockNr, int NrOfBytes, ref byte[] bData)
        {
            // The buffer is set to null so a caller never sees stale data after the -1.
            bData = null;
            return -1;
        }

        /// <summary>
        /// Diese Methode ist für die Chipkartenleser zuständig, bei denen die Authentifizierung mittels
        /// eines Schlüssels erfolgen soll. Die Funktion stellt den Schlüssel zur Authentifizierung zu Verfügung,
        /// der dann bei der AuthenticateToWrite und der AuthenticateToRead Methode verwendet wird.
        /// </summary>
        /// <param name="ChipreaderData">Die Daten durch die der Authentifikationsschlüssel vorgegeben wird.</param>
        /// <returns>0 ERROR_NONE</returns>
        public virtual int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            return -1;
        }

        /// <summary>
        /// Diese Methode ist für die Chipkartenleser zuständig, bei denen die Authentifizierung mittels
        /// eines Schlüssels erfolgen soll. Die Methode authentifiziert die Chipkarte zum Schreiben.
        /// Der zu verwendende Authentifizierungsschlüssel wird der Methode SetAuthentificationData übergeben.
        /// </summary>
        /// <param name="BlockNr">Der Block auf dem geschrieben werden soll.</param>
        /// <param name="KeyType">Der Schlüsseltyp mit dem authentifiziert werden soll.</param>
        /// <param name="KeyNumber">Die Nummer des Schlüssels, mit dem authentifiziert werden soll.</param>
        /// <returns>0 ERROR_NONE</returns>
        public virtual int AuthenticateToWrite(byte BlockNr, char KeyType, byte KeyNumber)
        {
            return -1;
        }

        /// <summary>
        /// Diese Methode ist für die Chipkartenleser zuständig, bei denen die Authentifizierung mittels
        /// eines Schlüssels erfolgen soll. Die Methode authentifiziert die Chipkarte zum Lesen.
        /// Der zu verwendende Authentifizierungsschlüssel wird der Methode SetAuthentificationData übergeben.
        /// </summary>
        /// <param name="BlockNr">Der Block von dem gelesen werden soll.</param>
        /// <param name="KeyType">Der Schlüsseltyp mit dem authentifiziert werden soll.</param>
        /// <param name="KeyNumber">Die Nummer des Schlüssels, mit dem authentifiziert werden soll.</param>
        /// <returns>0 ERROR_NONE</returns>
        public virtual int AuthenticateToRead(byte BlockNr, char KeyType, byte KeyNumber)
        {
            return -1;
        }

        /// <summary>
        /// liefert die entsprechende InReader-Property auf true, wenn Karte im Reader liegt 
        /// </summary>
        /// <returns></returns>
        protected virtual bool GetCardInReader()
        {
            return false;
        }

        /// <summary>
        /// A positive length keeps the rightmost characters or left-pads with zeros. With 8,
        /// "1234567890" becomes "34567890" and "ABC" becomes "00000ABC". A length of 0 leaves the
        /// number unchanged.
        /// </summary>
        protected void FormatCardIdNr()
        {
            if (_CardIdNrLen > 0)
            {
                // bei Laengenvorgabe > 0 auf vorgegebene Laenge auffuellen
                if (_CardNrId.Length > _CardIdNrLen)
                {
                    _CardNrId = _CardNrId.Substring(_CardNrId.Length - _CardIdNrLen);
                }
                else
                    while (_CardNrId.Length < _CardIdNrLen)
                    {
                        _CardNrId = "0" + _CardNrId;
                    }
            }
            else
            if (_CardIdNrLen == 0)
            {
            }
            else
            if (_CardIdNrLen == -2)
            {
                // -2 strips leading zeros: "000A1" becomes "A1", and an all-zero number becomes an
                // empty string.
                while (_CardNrId.Length > 0)
                {
                    if (_CardNrId.Substring(0, 1) == "0")
                    {
                        _CardNrId = _CardNrId.Substring(1);
                    }
                    else
                        break;
                }
            }
            else
            {
                // Any other negative length keeps at most the leftmost 10 characters, so
                // "123456789ABC" becomes "123456789A".
                if (_CardNrId.Length > 10)
                {
                    _CardNrId = _CardNrId.Substring(0, 10);
                }
            }
        }

        protected Logger _Log;

        public Logger Log
        {
            get { return _Log; }
            set { _Log = value; }
        }

        /// <summary>
        /// A logger is created only when a ..\Logs folder exists relative to the current working
        /// directory. Otherwise the message is dropped.
        /// </summary>
        public void Logg(string Data, bool bfLogToDebugView = true)
        {
            if (_Log == null)
            {
                if (System.IO.Directory.Exists("..\\Logs"))
                {
                    _Log = new Logger();
                    // One log file per concrete reader type, named after its full type name.
                    _Log.FileName = "..\\Logs\\" + this.GetType().FullName + ".log";
                    _Log.KeepLogFileOpen = false;
                    _Log.AppendToLogFile = true;
                }
            }
            if (_Log != null)
            {
                _Log.LogToFile_Date(Data);
                _Log.StopLogging();
            }
            // The logger is discarded after every call. Each message therefore reopens the file in
            // append mode, and a Log assigned through the property is used for one message only.
            _Log = null;
        }
    }
}
