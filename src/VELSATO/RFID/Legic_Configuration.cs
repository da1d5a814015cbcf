using System;

using System.Xml.Serialization;

namespace VELSATO.RFID
{
    /*  *****************************************************
     *  Legic Serial Chip Reader Object
     * *****************************************************
    */
    #region Legic Serial Chip Reader Object

    /// <summary>
    /// Configuration datastructure for the Legic Sal Object
    /// </summary>
    public class Legic_Configuration
    {
        #region Local Properties

        #region ChipPortNr
        /// <summary>
        /// Property that stores/retrieves the number of the port we're using for this reader.
        /// </summary>
        public int PortNr
        {
            get { return _PortNr; }
            set { _PortNr = value; }
        }

        #endregion

        #region XML Element Mapping Names
        /// <summary>
        /// Property that stores/retrieves the name of the XML element that stores the chip number of our Legic reader.
        /// </summary>
        public string CardNumberElementName
        {
            get { return _CardNumberElementName; }
            set { _CardNumberElementName = value; }
        }
        /// <summary>
        /// Property that stores/retrieves the name of the XML element that stores the chip serial number of our Legic reader.
        /// </summary>
        public string CardSerialNumberElementName
        {
            get { return _CardSerialNumberElementName; }
            set { _CardSerialNumberElementName = value; }
        }
        /// <summary>
        /// Property that stores/retrieves the name of the XML element that stores the chip library of our Legic reader.
        /// </summary>
        public string LibraryNumberElementName
        {
            get { return _LibraryNumberElementName; }
            set { _LibraryNumberElementName = value; }
        }

        #endregion

        #region ReaderMode
        /// <summary>
        /// Store the operating mode of the reader
        /// 0: Auto-scan, 1:Request-Scan
        /// </summary>
        public int ReaderMode
        {
            get { return _ReaderMode; }
            // Values other than 0 and 1 are stored without a check.
            set { _ReaderMode = value; }
        }
        #endregion
        #endregion

        /// <summary>
        /// XmlSerializer sees only the public properties. These private fields are reached through
        /// them.
        /// </summary>
        private int _PortNr;
        private string _CardNumberElementName;
        private string _CardSerialNumberElementName;
        private string _LibraryNumberElementName;
        private int _ReaderMode;


        /// <summary>
        /// Constructor.
        ///  default 2, "", "chipID", "", 0
        /// </summary>
        public Legic_Configuration()
        {
            // Port 2 and auto-scan mode (0). Only the serial number has an element name; the card
            // and library number names stay empty.
            _PortNr= 2;
            _CardNumberElementName = "";
            _CardSerialNumberElementName = "chipID";
            _LibraryNumberElementName = "";
            _ReaderMode = 0;
        }


    }

    #endregion
}
