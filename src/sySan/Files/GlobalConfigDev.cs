/*
 * Holds the device configuration, made of an id, a base file name and three section objects, and
 * converts it to and from XML by reflection. ClassToXml walks the public properties, recursing
 * into section values and writing the rest as text. XmlToClass walks the same properties and finds
 * each scalar by XPath under VELSATO_GlobalConfigDev. GetConfigurationXml and WriteToFile share
 * the build-then-indent path through ReformatXmlString. ReadFromFile fills the existing instance
 * in place, so values missing from the file keep their constructor defaults. Every public method
 * swallows exceptions; WriteToFile and ReadFromFile return 0 whether or not they succeed.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Reflection;

namespace VELSATO.Files
{
    /// <summary>
    /// Root of the device configuration. It is saved and loaded by reflection, with each public
    /// property written as an element under VELSATO_GlobalConfigDev.
    /// </summary>
    [Serializable]
    public class GlobalConfigDev
    {
        private String _UniqueId;
        public String UniqueId
        {
            get { return _UniqueId; }
            set { _UniqueId = value; }
        }

        private String _BaseFile;
        public String BaseFile
        {
            get { return _BaseFile; }
            set { _BaseFile = value; }
        }

        private CNetworkConfig _NetworkConfig;
        public CNetworkConfig NetworkConfig
        {
            get { return _NetworkConfig; }
            set { _NetworkConfig = value; }
        }

        private CValidationAppConfig _ValidationAppConfig;
        public CValidationAppConfig ValidationAppConfig
        {
            get { return _ValidationAppConfig; }
            set { _ValidationAppConfig = value; }
        }

        private CEasyConfig _EasyConfig;
        public CEasyConfig EasyConfig
        {
            get { return _EasyConfig; }
            set { _EasyConfig = value; }
        }

        public GlobalConfigDev() : base()
        {
            // Each new instance gets a fresh id; ReadFromFile replaces it only if the file
            // contains a UniqueId element.
            _UniqueId = Guid.NewGuid().ToString();
            _BaseFile = "GlobalConfig.xml";
            _NetworkConfig = new CNetworkConfig();
            _ValidationAppConfig = new CValidationAppConfig();
            _EasyConfig = new CEasyConfig();        
        }

        public override string ToString()
        {
            // Throws if ValidationAppConfig or its ValidationAdminConfig is null.
            return ValidationAppConfig.ValidationAdminConfig.TerminalName;
        }


        public String GetConfigurationXml()
        {
            // Stays empty if building fails, for example when a property value is null.
            String Out = "";
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // The root name must match the XPath used in ReadFromFile.
                doc.LoadXml("<VELSATO_GlobalConfigDev></VELSATO_GlobalConfigDev>");
                System.Xml.XmlElement rootNode = doc.DocumentElement;
                ClassToXml(doc, ref rootNode, this);
                Out = ReformatXmlString(doc.InnerXml, Formatting.Indented);
            }
            catch { }
            return Out;
        }

        /// <summary>
        /// Parses xml and writes it back through an XmlTextWriter with the requested Formatting
        /// into a memory stream, then reads the text out again; any parse error gives String.Empty.
        /// </summary>
        private String ReformatXmlString(String xml, Formatting Format)
        {
            String result = String.Empty;

            MemoryStream mStream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(mStream, Encoding.UTF8);
            XmlDocument document = new XmlDocument();

            try
            {
                // Load the XmlDocument with the XML.
                document.LoadXml(xml);

                writer.Formatting = Format;

                // Write the XML into a formatting XmlTextWriter
                document.WriteContentTo(writer);
                writer.Flush();

                // Have to rewind the MemoryStream in order to read
                // its contents.
                mStream.Position = 0;

                // Read MemoryStream contents into a StreamReader.
                StreamReader sReader = new StreamReader(mStream);

                // Extract the text from the StreamReader.
                String FormattedXML = sReader.ReadToEnd();
                // The stream is rewound after Flush, so ReadToEnd starts at the beginning of the
                // written XML.
                return FormattedXML;
            }
            catch { return String.Empty; }
        }

        public Int32 WriteToFile(String FileName)
        {
            Int32 Out = 0;
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.LoadXml("<VELSATO_GlobalConfigDev></VELSATO_GlobalConfigDev>");
                System.Xml.XmlElement rootNode = doc.DocumentElement;
                ClassToXml(doc, ref rootNode, this);
                // FileMode.Create replaces an existing file; if building fails, no file is
                // written.
                VELSATO.Files.TextFile.WriteToFile(ReformatXmlString(doc.InnerXml, Formatting.Indented), FileName, FileMode.Create, Encoding.UTF8);
            }
            catch { }
            return Out;
        }

        public Int32 ReadFromFile(String FileName)
        {
            Int32 Out = 0;
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // Keeps the parser from resolving DTDs or external entities while it loads the
                // file.
                doc.XmlResolver = null;
                doc.LoadXml(VELSATO.Files.TextFile.ReadAllFromFile(FileName, Encoding.UTF8));
                XmlElement rootNode = doc.DocumentElement;
                XmlToClass(doc, this, "//VELSATO_GlobalConfigDev");
            }
            catch { }
            return Out;
        }


        /// <summary>
        /// Only Boolean, Int16, Int32, Int64 and String properties are set; other types are
        /// skipped. A value that Convert cannot parse throws, which stops the load part way and
        /// leaves the properties before it already set.
        /// </summary>
        private void XmlToClass(XmlDocument doc, object o, String XPath)
        {
            foreach (PropertyInfo p in o.GetType().GetProperties())
            {
                Object v = p.GetValue(o, null);
                // Properties whose type name starts with VELSATO.Files.C are nested sections. The
                // element name is taken from the value's type name, not the property name:
                // "VELSATO.Files.CNetworkConfig" becomes "CNetworkConfig", then "NetworkConfig".
                // Splitting on '+' keeps only the inner name of a nested type.
                if (p.PropertyType.ToString().StartsWith("VELSATO.Files.C"))
                {
                    String[] parts = v.ToString().Replace("VELSATO.Files.", "").Split(new char[] { ',', '+' }, StringSplitOptions.RemoveEmptyEntries);
                    // This path matches the element ClassToXml wrote only while each section
                    // property is named after its type without the leading C.
                    XmlToClass(doc, v, XPath + "/" + parts[parts.Length - 1].Substring(1));
                }
                else
                {
                    Type type = p.PropertyType;
                    // A missing element is skipped, and the property keeps its current value.
                    XmlNode valueNode = doc.SelectSingleNode(XPath + "/" + p.Name);
                    if (valueNode == null)
                        continue;
                    String ConvertValue = valueNode.InnerText;
                    
                    if (type.Name.ToUpper() == "BOOLEAN")
                        p.SetValue(o, Convert.ToBoolean(ConvertValue), null);
                    else if (type.Name.ToUpper() == "INT16")
                        p.SetValue(o, Convert.ToInt16(ConvertValue), null);
                    else if (type.Name.ToUpper() == "INT32")
                        p.SetValue(o, Convert.ToInt32(ConvertValue), null);
                    else if (type.Name.ToUpper() == "INT64")
                        p.SetValue(o, Convert.ToInt64(ConvertValue), null);
                    else if (type.Name.ToUpper() == "STRING")
                        p.SetValue(o, ConvertValue, null);
                }
            }
        }

        /// <summary>
        /// Appends one element per public property under parentNode. A value whose ToString starts
        /// with VELSATO.Files.C, which holds for a section class that does not override ToString,
        /// becomes a nested element; every other value becomes text. A null value throws on
        /// ToString and ends the whole build.
        /// </summary>
        private void ClassToXml(XmlDocument doc, ref XmlElement parentNode, object o)
        {
            foreach (PropertyInfo p in o.GetType().GetProperties())
            {
                XmlElement childNode = doc.CreateElement(p.Name);
                Object v = p.GetValue(o, null);
                if (v.ToString().StartsWith("VELSATO.Files.C"))
                {
                    ClassToXml(doc, ref childNode, v);
                    parentNode.AppendChild(childNode);
                }
                else
                {
                    // Booleans are written as true or false rather than True or False.
                    if (v is Boolean)
                        childNode.InnerText = v.ToString().ToLowerInvariant();
                    else
                        childNode.InnerText = v.ToString();
                    parentNode.AppendChild(childNode);
                }
            }
        }
    }
}
