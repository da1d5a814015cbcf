using System.Linq;
using VELSATO.Printer;
using VELSATO.RFID;
using VELSATO.WebService;

namespace VELSATO.Validation.PlugIns
{
    /// <summary>
    /// Base for encode plug-ins: each public entry point forwards to a protected virtual hook that
    /// returns NOT_IMPLEMENTED unless overridden.
    /// </summary>
    public class BasicChipEncode : IntfChipEncode
    {
        #region Protected functions
        //! disables the state handler from sending states to the fortend
        protected void DisableStateHandler(BasicPrinter pt)
        {
            // disable state handler
            pt.MessageToStateHandler = false;
            // Blocking mode stays on while state messages are off; EnableStateHandler reverses
            // both flags together.
            pt.WaitForAnswer = true;
        }

        //! enables the state handler for sending states to the frontend
        protected void EnableStateHandler(BasicPrinter pt)
        {
            // enable state handler
            pt.MessageToStateHandler = true;
            pt.WaitForAnswer = false;
        }
        #endregion

        #region Interface functions
        //! fire function for databaseselector reader
        public int ReadDatabaseSelector(BasicChipReader reader, ref string key)
        {
            int iReturn = BasicChipEncodeErrors.Int32ErrorFromName("NOERROR");

            // The NOERROR initial value is always overwritten by the hook's result.
            iReturn = CustomReadDatabaseSelector(reader, ref key);

            return iReturn;
        }
        //! function to implement in new InterfaceWrapper for databaseselector
        protected virtual int CustomReadDatabaseSelector(BasicChipReader reader, ref string key)
        {
            // Subclasses override this; without an override callers get 1073741824.
            return BasicChipEncodeErrors.Int32ErrorFromName("NOT_IMPLEMENTED");
        }
        //! fire function for chipreader
        public int ReadDataFromChip(BasicChipReader reader, ref BasicDataList data)
        {
            int iReturn = BasicChipEncodeErrors.Int32ErrorFromName("NOERROR");

            iReturn = CustomReadDataFromChip(reader, ref data);

            return iReturn;
        }
        //! function to implement in new InterfaceWrapper for chipreader
        protected virtual int CustomReadDataFromChip(BasicChipReader reader, ref BasicDataList data)
        {
            return BasicChipEncodeErrors.Int32ErrorFromName("NOT_IMPLEMENTED");
        }
        //! fire function for webservice
        public int ReadDatabase(BasicWebService service, string key, ref BasicDataList data)
        {
            int iReturn = BasicChipEncodeErrors.Int32ErrorFromName("NOERROR");

            iReturn = CustomReadDatabase(service, key, ref data);

            return iReturn;
        }
        //! function to implement in new InterfaceWrapper for webservice
        protected virtual int CustomReadDatabase(BasicWebService service, string key, ref BasicDataList data)
        {
            return BasicChipEncodeErrors.Int32ErrorFromName("NOT_IMPLEMENTED");
        }
        //! fire function for chipwriter
        public virtual int WriteChipCard(BasicChipReader reader, ref BasicWebService service, ref BasicDataList data)
        {
            int iReturn = BasicChipEncodeErrors.Int32ErrorFromName("NOERROR");

            iReturn = CustomWriteChipCard(reader, ref service, ref data);

            return iReturn;
        }
        //! function to implement in new Interfacewrapper for chipwriter
        protected virtual int CustomWriteChipCard(BasicChipReader reader, ref BasicWebService service, ref BasicDataList data)
        {
            return BasicChipEncodeErrors.Int32ErrorFromName("NOT_IMPLEMENTED");
        }
        #endregion Interface functions
    }
}
