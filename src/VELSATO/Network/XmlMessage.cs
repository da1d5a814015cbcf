/*
 * Builds a UTF-8 XML text describing one printer event. The text has a printerMessage root, an ID
 * attribute, an event child, one child per record item and an error child. The detail level
 * decides whether the ID attribute and the record items are written; the error decides whether the
 * message text is. Each constructor sets every field, but only the last one sets record items.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

namespace VELSATO.Network
{
    /// <summary>
    /// Container class for a standard ValidatioNetwork XML Message.
    /// </summary>
    public class XmlMessage
    {
        protected string PrinterMessage
        {
            get { return _printerMessage; }
            set { _printerMessage = value; }
        }

        protected PrinterEvents PrinterEvent
        {
            get { return _printerEvent; }
            set { _printerEvent = value; }
        }

        protected PrinterErrors Error
        {
            get { return _Error; }
            set { _Error = value; }
        }

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private string _printerMessage = "";
        private PrinterEvents _printerEvent = PrinterEvents.cardError;
        private PrinterErrors _Error;
        /// <summary>
        /// Output gate: zero, set by the parameterless and three-argument constructors, leaves out
        /// the ID attribute and record items; any positive level includes them.
        /// </summary>
        private int _Level;
        private Record _Args;
        private string _ID;

        /// <summary>
        /// Empty default constructor.
        /// </summary>
        public XmlMessage()
        {
            _Level = 0;
            _ID = "Unkown";
            _printerMessage = "";
            _printerEvent = PrinterEvents.cardError;
            _Error = PrinterErrors.None;
            _Args = null;
        }

        public XmlMessage(string Msg, PrinterEvents PEvent, PrinterErrors PError)
        {
            _Level = 0;
            _printerMessage = Msg;
            _printerEvent = PEvent;
            _Error = PError;
            _Args = null;
            _ID = "Unkown";
        }

        public XmlMessage(string Msg, PrinterEvents PEvent, PrinterErrors PError, string id, int detailLevel = 1)
        {
            _ID = id;
            _Level = detailLevel;
            _printerMessage = Msg;
            _printerEvent = PEvent;
            _Error = PError;
            _Args = null;
        }

        public XmlMessage(string Msg, PrinterEvents PEvent, PrinterErrors PError, string id, Record args, int detailLevel = 1)
        {
            _ID = id;
            _Level = detailLevel;
            _printerMessage = Msg;
            _printerEvent = PEvent;
            _Error = PError;
            _Args = args;
        }

        /// <summary>
        /// Method to create an XML - String for describing a state event. Can be used for network transmission using Winsock.
        /// Encoding used is UTF8.
        /// </summary>
        /// <returns>String containing XML</returns>
        public string XmlSerializeToString()
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter mXmlWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);

            mXmlWriter.Flush();
            mXmlWriter.WriteStartDocument();

            mXmlWriter.WriteStartElement("printerMessage");

            // The attribute must be written directly after WriteStartElement, before any child
            // element, because the writer cannot add attributes once content has started.
            if (_Level > 0)
            {
                mXmlWriter.WriteAttributeString("ID", _ID);
            }

            mXmlWriter.WriteElementString("event", _printerEvent.ToString());

            // Each item becomes an element named after its Name, with its ToTextString() value as
            // the element text.
            if (_Level > 0 && _Args != null && _Args.RecordItems.Count > 0)
            {
                foreach (RecordItem item in _Args.RecordItems)
                {
                    mXmlWriter.WriteElementString(item.Name, item.ToTextString());
                }
            }

            // The error element carries the message string rather than the error value, and it is
            // omitted whenever the error is None.
            if (!(_Error == PrinterErrors.None))
                mXmlWriter.WriteElementString("error", _printerMessage);

            mXmlWriter.WriteEndElement();
            mXmlWriter.WriteEndDocument();

            mXmlWriter.Close();

            // GetBuffer returns the whole internal buffer, including unused zero-filled capacity,
            // so the decoded text is cut at the first NUL character.
            string returnValue = Encoding.UTF8.GetString(memoryStream.GetBuffer());
            int nullIndex = returnValue.IndexOf('\0');
            if (nullIndex >= 0)
                returnValue = returnValue.Remove(nullIndex);
            // Drops the first character, which is the byte order mark that Encoding.UTF8 writes as
            // a preamble and which decodes to U+FEFF.
            returnValue = returnValue.Substring(1);
            return returnValue;
        }
    }
}
