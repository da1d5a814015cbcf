using System.Collections.Generic;
using System.IO.Ports;

namespace VELSATO.RFID
{
    /// <summary>
    /// A named command for the reader, with the expected answer part: the answer from StartIndex
    /// over Length characters must contain CheckData.
    /// </summary>
    public class TWN4SimpleProtocolSequence
    {
        public string Name; //  Name of the Command (eg. READ_ON)
        public string Command; // e.g. RF2ON
        public int StartIndex; //2  
        public int Length; // Number of Chars // 0 makes the default -1
        public string CheckData; // e.g. RF2ON is OK // Leng is not checked only test if this substring is included.
    }

    /// <summary>
    /// Configuration of the TWN4 Reader.
    /// It saves the COM-Port Setting and the commands which are used to controll it.
    /// </summary>
    public class TWN4SimpleProtocol_Configuration
    {
        /// <summary>
        /// Port and baud rate in one string, as "COM1:9600".
        /// </summary>
        public string ComPort; // Should have a suitable constructor. like COM1:9600

        private List<TWN4SimpleProtocolSequence> _Commands;

        public List<TWN4SimpleProtocolSequence> Commands
        {
            get { return _Commands; }
            set { _Commands = value; }
        }

        /// <summary>
        /// Default constructor creates a List<TWN4SimpleProtocolSequence>
        /// </summary>
        public TWN4SimpleProtocol_Configuration()
        {
            ComPort = "COM1:9600";
            _Commands = new List<TWN4SimpleProtocolSequence>();
        }

        /// <summary>
        /// Copy-Constructor
        /// </summary>
        /// <param name="src"></param>
        public TWN4SimpleProtocol_Configuration(TWN4SimpleProtocol_Configuration src)
        {
            ComPort = src.ComPort;
            _Commands = new List<TWN4SimpleProtocolSequence>();
            if(src.Commands != null)
                for (int i = 0; i < src.Commands.Count; i++)
                {
                    // A shallow copy: the list is new but the sequence objects are shared with the
                    // source.
                    _Commands.Add(src.Commands[i]);
                }
        }

        ~TWN4SimpleProtocol_Configuration()
        {
            if (_Commands != null)
            {
                _Commands = null;
            }
        }
    }
}
