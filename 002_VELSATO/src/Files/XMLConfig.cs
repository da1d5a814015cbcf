using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace VELSATO.Files
{
    //base xml class
    public class XMLConfig
    {
        //changes in this variable must be reflected in "HashFilesSavedInDB"
        protected int _ConfigVersion;
        protected int _ClassVersion;
        protected bool _FileConverted; //gets set by eg. ExtendedConfig if converted from VELSATO config
        public int ConfigVersion
        {
            get { return _ConfigVersion; }
            set { _ConfigVersion = value; }
        }
        protected int ClassVersion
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

        //settings for reading xml without document type definitions
        private static XmlReaderSettings SafeReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            return settings;
        }

        //writes class to file
        public virtual int WriteToFile(string file)
        {
            // Serializes the runtime type, so a derived config writes all of its own public
            // fields. File.CreateText overwrites an existing file.
            XmlSerializer xs = new XmlSerializer(this.GetType());
            System.IO.StreamWriter sWriter = System.IO.File.CreateText(file);
            xs.Serialize(sWriter, this);
            sWriter.Flush();
            sWriter.Close();
            sWriter.Dispose();
            xs = null;

            // Always returns 0; an exception from the serializer or file access is not caught
            // here.
            return 0;
        }

        //reads class from file
        public virtual int ReadFromFile(string file)
        {
            XmlSerializer xs;
            StreamReader sReader = null;
            try
            {
                xs = new XmlSerializer(this.GetType());
                xs.UnknownElement += new XmlElementEventHandler(xs_UnknownElement);
                sReader = System.IO.File.OpenText(file);

                //deserialize with this type to get the version number
                XMLConfig tmpcfg = (XMLConfig)xs.Deserialize(XmlReader.Create(sReader, SafeReaderSettings()));
                
                //copy old data in
                CopyData(tmpcfg);

                if (sReader != null)
                {
                    sReader.Close();

                    //reset filepointer to start of file
                    sReader = System.IO.File.OpenText(file);
                }
                
                //deserialize old file
                tmpcfg = (XMLConfig)xs.Deserialize(XmlReader.Create(sReader, SafeReaderSettings()));
            }
            catch
            {
                if (sReader != null)
                {
                    sReader.Close();
                    sReader.Dispose();
                }

                // Any exception, including a missing file or malformed XML, returns -1 and skips
                // CheckValidConfiguration.
                return -1;
            }
            if (sReader != null)
            {
                sReader.Close();
                sReader.Dispose();
            }
            
            if (xs!=null)
            {
                xs = null;
            }

            // Runs only after both passes succeed, so derived classes can fill defaults after
            // loading.
            CheckValidConfiguration();

            return 0;

        }

        //copies the data of another config into this one
        public virtual void CopyData(XMLConfig c)
        {
            this.ConfigVersion = c.ConfigVersion;
        }

        //checks whether another config differs from this one
        public virtual bool ConfigDifferent(XMLConfig c)
        {
            // Only ConfigVersion is compared here; derived classes extend the comparison.
            return !(this.ConfigVersion == c.ConfigVersion);
        }

        //calls "protected virtual HandleUnknownElements" as a workaround, so that you can override this... 
        void xs_UnknownElement(object sender, XmlElementEventArgs e)
        {
            this.HandleUnknownElements(sender, e);
        }

        //override this function
        protected virtual void HandleUnknownElements(object sender, XmlElementEventArgs e)
        {

        }

        //reads class from a stream. this method is needed to remember
        //the old sequence of fragments.
        public virtual int ReadFromStream(ref MemoryStream sStream)
        {
            XmlSerializer xs;
            try
            {
                xs = new XmlSerializer(this.GetType());

                //deserialize with this type to get the version number
                XMLConfig tmpcfg = (XMLConfig)xs.Deserialize(XmlReader.Create(sStream, SafeReaderSettings()));
                
                //copy old data in
                this.CopyData(tmpcfg);

                // The first Deserialize reads the stream to its end, so the position is reset to 0
                // before the second pass.
                sStream.Position = 0;

                //deserialize old file
                tmpcfg = (XMLConfig)xs.Deserialize(XmlReader.Create(sStream, SafeReaderSettings()));
            }
            catch
            {
                return -1;
            }

            if (xs != null)
            {
                xs = null;
            }

            CheckValidConfiguration();

            return 0;

        }

        //check if config is valid and set to default values
        protected virtual void CheckValidConfiguration()
        {
            
        }
    }
}
