namespace VELSATO.RFID
{
    /// <summary>
    /// Settings for a Legic reader; the low byte of ReaderMode selects how the card answer is
    /// parsed by the reader class.
    /// </summary>
    public class LegicChipReaderData : BasicChipReaderData
    {
        /// <summary>
        /// Defines the Mode of the Legic Reader.
        /// </summary>
        protected int _ReaderMode;
        /// <summary>
        /// SecurityCode
        /// </summary>
        protected string _SC;
        /// <summary>
        /// SelectSecurityCode
        /// </summary>
        protected string _SSC;
        /// <summary>
        /// Number of Port to use
        /// </summary>
        protected int _PortNr;
        /// <summary>
        /// Baudrate to use
        /// </summary>
        protected int _Baudrate;

        /// <summary>
        /// constructor for LegicChipReaderData
        /// </summary>
        public LegicChipReaderData()
        {
            // Defaults: mode 0, empty codes, port 2 at 9600 baud.
            _ReaderMode = 0;
            _SC = "";
            _SSC = "";
            _PortNr = 2;
            _Baudrate = 9600;
        }

        #region Data-Access functions
        //! get or set readermode for chipreader
        public int ReaderMode
        {
            get { return _ReaderMode; }
            set { _ReaderMode = value; }
        }
        //! get or set securitycode
        public string SC
        {
            get { return _SC; }
            set { _SC = value; }
        }
        //! gt or set selectsecuritycode
        public string SSC
        {
            get { return _SSC; }
            set { _SSC = value; }
        }
        //! get or set portnumber
        public int PortNr
        {
            get { return _PortNr; }
            set { _PortNr = value; }
        }
        //! get or set baudrate
        public int Baudrate
        {
            get { return _Baudrate; }
            set { _Baudrate = value; }
        }
        #endregion Data-Access functions
    }

    /// <summary>
    /// Adds a Mifare flag; when true, ReadChipCardNumber reads the UID instead of the Legic data.
    /// </summary>
    public class TWN4ChipReaderData : LegicChipReaderData
    {
        /// <summary>
        /// Defines if the Mifareflag is enabled
        /// </summary>
        private bool _Mifare;

        /// <summary>
        /// constructor for TWN4ChipReader
        /// </summary>
        public TWN4ChipReaderData()
        {
            // Repeats the base defaults, which the base constructor has already set, then clears
            // the Mifare flag.
            _ReaderMode = 0;
            _SC = "";
            _SSC = "";
            _PortNr = 2;
            _Baudrate = 9600;
            _Mifare = false;
        }

        #region Data-Access functions
        /// <summary>
        /// Get or set Mifareflag
        /// </summary>
        public bool Mifare
        {
            get { return _Mifare; }
            set { _Mifare = value; }
        }
        #endregion Data-Access functions 
    }
}
