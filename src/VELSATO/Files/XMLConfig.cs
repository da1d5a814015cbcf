/*
 * Base for configuration objects that save and load themselves as XML with an XmlSerializer built
 * for the runtime type, so a derived class's public members are written and read as well. Loading
 * deserializes into a temporary object and passes it to the virtual CopyData, which moves values
 * into this instance; the CheckValidConfiguration hook then runs. ReadFromXmlString wraps the text
 * in a UTF-8 MemoryStream and goes through ReadFromStream. The read methods report 0 for success
 * and negative codes for failure instead of throwing.
 */
using System.Text;
using System.IO;
using System.Xml.Serialization;

namespace VELSATO.Files
{
    public class XMLConfig
    {
        /// <summary>
        /// ConfigVersion is the only value that the base CopyData and ConfigDifferent look at.
        /// </summary>
        protected int _ConfigVersion;
        protected int _ClassVersion;
		protected bool _FileConverted;

		public int ConfigVersion
		{
			get { return _ConfigVersion; }
			set { _ConfigVersion = value; }
		}
        /// <summary>
        /// ClassVersion and FileConverted have only getters, so XmlSerializer neither writes nor
        /// reads them. In the code shown, they keep the values set in the constructor.
        /// </summary>
        public int ClassVersion
        {
            get { return _ClassVersion; }
        }

        
		public bool FileConverted
		{
			get { return _FileConverted; }
		}

        public XMLConfig()
        {
            _ConfigVersion = 0;
            _ClassVersion = 0;
 		    _FileConverted = false;
		}

        /// <summary>
        /// File.CreateText replaces any existing file. There is no try block, so I/O or
        /// serialization exceptions reach the caller. The method returns 0 whenever it returns
        /// normally.
        /// </summary>
        public virtual int WriteToFile(string file)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(this.GetType());
            StreamWriter streamWriter = File.CreateText(file);

            xmlSerializer.Serialize(streamWriter, this);

            streamWriter.Flush();
            streamWriter.Close();
            streamWriter.Dispose();
            xmlSerializer = null;

            return 0;
        }

        /// <summary>
        /// Any exception during serialization is swallowed, and the method returns an empty string
        /// instead.
        /// </summary>
        public virtual string GetXmlString()
        {
            string sRetVal = "";

            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(this.GetType());
                ExtentedStringWriter stringWriter = new ExtentedStringWriter(new StringBuilder(), Encoding.UTF8);

                xmlSerializer.Serialize(stringWriter, this);
                sRetVal = stringWriter.ToString();

                stringWriter.Flush();
                stringWriter.Close();
                stringWriter.Dispose();
                xmlSerializer = null;
            }
            catch
            {	// do nothing
            }

            return sRetVal;
        }

        /// <summary>
        /// Returns -1 if the file can't be opened or the XML doesn't match this type. Returns 0
        /// after a successful load and the validity check.
        /// </summary>
        public virtual int ReadFromFile(string file)
        {
            XmlSerializer xmlSerializer;
            StreamReader streamReader = null;

            try
            {
                xmlSerializer = new XmlSerializer(this.GetType());
                // Elements the serializer can't map go to HandleUnknownElements, so a derived
                // class can pick up values from older file layouts.
                xmlSerializer.UnknownElement += new XmlElementEventHandler(this.xs_UnknownElement);
                streamReader = File.OpenText(file);

                XMLConfig tempObject;

                tempObject = (XMLConfig)xmlSerializer.Deserialize(streamReader);
                // Values are copied before the file is reopened. If a later step throws, this
                // instance keeps the copied values even though the method returns -1.
                CopyData(tempObject);
                if (streamReader != null)
                {
                    streamReader.Close();
                    streamReader = File.OpenText(file);
                }
                tempObject = (XMLConfig)xmlSerializer.Deserialize(streamReader);
            }
            catch
            {
                if (streamReader != null)
                {
                    streamReader.Close();
                    streamReader.Dispose();
                }
                return -1;
            }

            if (streamReader != null)
            {
	            streamReader.Close();
                streamReader.Dispose();
            }
            if (xmlSerializer != null)
            {
                xmlSerializer = null;
            }

            // Runs only on the success path, after CopyData has filled this instance.
            CheckValidConfiguration();

            return 0;
        }

        /// <summary>
        /// The base copies only ConfigVersion. An override must copy its own members for them to
        /// survive a read.
        /// </summary>
        public virtual void CopyData(XMLConfig c)
        {
            ConfigVersion = c.ConfigVersion;
        }

        /// <summary>
        /// The base treats two configurations as different only when their ConfigVersion values
        /// differ.
        /// </summary>
        public virtual bool ConfigDifferent(XMLConfig c)
        {
            if (ConfigVersion != c.ConfigVersion)
            {
                return true;
            }
            return false;

        }

        private void xs_UnknownElement(object sender, XmlElementEventArgs e)
        {
            HandleUnknownElements(sender, e);
        }

        /// <summary>
        /// Empty hook. Unknown elements are ignored unless a subclass overrides this.
        /// </summary>
        protected virtual void HandleUnknownElements(object sender, XmlElementEventArgs e)
        {
            // Do nothing
        }

        /// <summary>
        /// The stream must be positioned at the start of the XML. No UnknownElement handler is
        /// attached here, so HandleUnknownElements is not called on this path.
        /// </summary>
        public virtual int ReadFromStream(ref MemoryStream sStream)
        {
            XmlSerializer xmlSerializer;

            try
            {
                xmlSerializer = new XmlSerializer(this.GetType());

                XMLConfig tempObject;

                tempObject = (XMLConfig)xmlSerializer.Deserialize(sStream);
                CopyData(tempObject);
                sStream.Position = 0;
                tempObject = (XMLConfig)xmlSerializer.Deserialize(sStream);
            }
            catch
            {
                return -1;
            }

            if (xmlSerializer != null)
            {
                xmlSerializer = null;
            }

            CheckValidConfiguration();

            return 0;
        }

        /// <summary>
        /// Returns ReadFromStream's result: 0 on success, -1 for XML that does not deserialize.
        /// Returns -2 when building the stream throws, as Encoding.UTF8.GetBytes does for a null
        /// string.
        /// </summary>
        public virtual int ReadFromXmlString(string XmlConfiguration)
        {
            int Status = -1;

            try
            {
                MemoryStream sStream = new MemoryStream(Encoding.UTF8.GetBytes(XmlConfiguration));
                Status = ReadFromStream(ref sStream);

                sStream.Dispose();
                sStream = null;
            }
            catch
            {
                Status = -2;
            }
            return Status;
        }
        
        /// <summary>
        /// Empty hook, called after every successful read so a subclass can check or correct the
        /// loaded values.
        /// </summary>
        protected virtual void CheckValidConfiguration()
        {
        }
    }
}
