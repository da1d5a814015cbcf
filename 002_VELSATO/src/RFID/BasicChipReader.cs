using System;

using VELSATO.Printer;

namespace VELSATO.RFID
{
    /*! <summary> Basis class for all chip readers </summary>
     */
    public class BasicChipReader
    {
        /// <summary>
        /// Derived readers set this in ReadChipCardNumber. It stays an empty string when no card
        /// has been read or when reading fails.
        /// </summary>
        protected string _CardNrId;
        private bool _RouteDataToStateHandler;

        /*! <summary> Getter for Chip ID </summary>
         */
        public string CardNrId
        {
            get { return _CardNrId; }
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        protected bool RouteDataToStateHandler
        {
            get { return _RouteDataToStateHandler; }
            set { _RouteDataToStateHandler = value; }
        }

        /*! <summary> Basis class c'tor </summary>
         */
        public BasicChipReader()
        {
            _CardNrId = string.Empty;
            _RouteDataToStateHandler = true;
        }

        /*! <summary> Basis class d'tor </summary>
         */
        ~BasicChipReader()
        {
            _CardNrId = string.Empty;
        }

        /*! <summary>list all availeable reader of the class type</summary>
         * <returns>string[] -> actual readers</returns>
         */
        public virtual string[] GetReaders()
        {
            // The base class has no device list, so it returns a single placeholder entry and
            // never an empty array.
            string[] Readers = { "No Reader found!" };

            return Readers;
        }

        /*! <summary>Open chip reader with COM port number</summary>
         * <param name="strPortName">String containing COM port number</param>
         * <returns> Basis class return -1</returns>
         */
        public virtual int Open(string strPortName)
        {
            // Every base method returns -1, so a reader type that does not override an operation
            // reports failure instead of throwing.
            return -1;
        }

        /*! <summary>Open chip reader with printer object like VELSATO.Printer.BasicPrinter</summary>
         * <param name="Printer">Printer object</param>
         * <returns>Basis class return -1</returns>
         */
        public virtual int Open(BasicPrinter Printer)
        {
            return -1;
        }

        /*! <summary>Close chip reader</summary>
         * <returns>Basis class return -1</returns>
         */
        public virtual int Close()
        {
            return -1;
        }

        /*! <summary>Contact chip reader and get chip ID</summary>
         * <returns>Basis class return -1</returns>
         */
        public virtual int ReadChipCardNumber()
        {
            return -1;
        }

        /*! <summary>Write a block of chip memory to reader</summary>
         * <param name="iBlockNr">Memory block to write to</param>
         * <param name="NrOfBytes">Length of data array</param>
         * <param name="bData">containing byte data</param>
         * <returns>Basis class return -1</returns>
         */
        public virtual int Write(int iBlockNr, int NrOfBytes, byte[] bData)
        {
            return -1;
        }

        /*! <summary>Read a block of chip memory from reader</summary>
         * <param name="iBlockNr">Memory block to read from</param>
         * <param name="NrOfBytes">Length of data array</param>
         * <param name="bData">containing byte data</param>
         * <returns>Basis class return -1</returns>
         */
        public virtual int Read(int iBlockNr, int NrOfBytes, byte[] bData)
        {
            // Assigning null changes only the local parameter; the caller's array is untouched.
            bData = null;
            return -1;
        }

        /*! <summary>Set authentification data to reader device</summary>
         * <param name="ChipreaderData">Chip reader data </param>
         * <returns>Basis class return -1</returns>
         */
        public virtual int SetAuthentificationData(BasicChipReaderData ChipreaderData)
        {
            // Derived readers override this with their own data type and cast the argument to it.
            return -1;
        }

        /*! <summary>Do authentification with reader device for write access</summary>
         * <param name="BlockNr>chip memory block to authentificate</param>
         * <param name="KeyType>"A" or "B" key</param>
         * <param name="KeyNumber>actual key number</param>
         * <returns>Basis class return -1</returns>
         */
        public virtual int AuthenticateToWrite(byte BlockNr, char KeyType, byte KeyNumber)
        {
            // Derived readers may ignore BlockNr and KeyNumber, for example when the device only
            // switches between key sets.
            return -1;
        }

        /*! <summary>Do authentification with reader device for read access</summary>
         * <param name="BlockNr>chip memory block to authentificate</param>
         * <param name="KeyType>"A" or "B" key</param>
         * <param name="KeyNumber>actual key number</param>
         * <returns>Basis class return -1</returns>
         */
        public virtual int AuthenticateToRead(byte BlockNr, char KeyType, byte KeyNumber)
        {
            return -1;
        }

    } // Class BasicChipReader
}
