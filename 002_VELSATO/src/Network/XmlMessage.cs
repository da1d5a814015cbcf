/*
 * Builds a small UTF-8 XML text that reports a printer event, adding an error element only when an
 * error is set. The properties are protected, so outside code supplies the message, event and
 * error through the constructor. XmlSerializeToString writes them to a memory stream and decodes
 * the bytes back into a string.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace VELSATO.Network
{
    //message about a printer event, written as xml
    public class XmlMessage
    {
        private PrinterErrors _Error;
        private string _printerMessage = "";
        private PrinterEvents _printerEvent = PrinterEvents.cardError;

        /// <summary>
        /// The field initializers and this constructor give the same defaults: an empty message,
        /// the cardError event and no error.
        /// </summary>
        public XmlMessage()
        {
            _printerMessage = "";
            _printerEvent = PrinterEvents.cardError;
            _Error = PrinterErrors.None;
        }

        public XmlMessage(string Msg, PrinterEvents PEvent, PrinterErrors PError)
        {
            _printerMessage = Msg;
            _printerEvent = PEvent;
            _Error = PError;
        }

        //properties
        protected string PrinterMessage
        {
            get
            {
                return _printerMessage;
            }
            set
            {
                _printerMessage = value;
            }
        }
        protected PrinterEvents PrinterEvent
        {
            get
            {
                return _printerEvent;
            }
            set
            {
                _printerEvent = value;
            }
        }
        protected PrinterErrors Error
        {
            get
            {
                return _Error;
            }
            set
            {
                _Error = value;
            }
        }

        //writes the message as an xml document into a string
        public string XmlSerializeToString()
        {
            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
            writer.Flush();
            writer.WriteStartDocument();
            writer.WriteStartElement("printerMessage");
            writer.WriteElementString("event", _printerEvent.ToString());
            // The error element is written only when _Error isn't None, and it holds the message
            // text rather than the error value. For example, event cardError with error None gives
            // just the declaration and printerMessage containing an event element with cardError.
            if (_Error != PrinterErrors.None)
            {
                writer.WriteElementString("error", _printerMessage);
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();

            // The Encoding.UTF8 given to XmlTextWriter writes a byte order mark before the
            // declaration; GetString turns those three bytes into one leading character, which
            // Substring(1) drops. ToArray still works after Close has closed the memory stream.
            string result = Encoding.UTF8.GetString(stream.ToArray());
            //remove the byte order mark
            result = result.Substring(1);
            return result;
        }
    }
}
