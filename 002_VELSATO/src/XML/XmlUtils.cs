/*
 * Reads the element names declared in an XSD file, in document order, and uses them two ways.
 * CreateXmlFromXsdSchemaFile turns the list into a flat skeleton document. ValidateData checks XML
 * text against the schema and, on each element error, inserts an empty element named by the
 * preceding entry of the list. It repeats validation until a pass inserts nothing, and writes the
 * insertions back into the caller's string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Linq;
using System.Xml;

namespace VELSATO.XML
{
    static class XmlUtils
    {
        /// <summary>
        /// The first name becomes the root and every other name an empty child with value=""
        /// directly under it, whatever the nesting in the schema. For example, [Order, Id, Date]
        /// gives &lt;Order&gt;&lt;Id value="" /&gt;&lt;Date value="" /&gt;&lt;/Order&gt;. A schema
        /// that cannot be read gives a null list, and strNodes[0] then throws.
        /// </summary>
        public static String CreateXmlFromXsdSchemaFile(String XsdSchemFileName)
        {
            String[] strNodes = CreateElementNameListFromXSDSchema(XsdSchemFileName);
            
            XDocument xDoc = new XDocument();
            XmlWriter xWriter = xDoc.CreateWriter();
            
            xWriter.WriteStartDocument();
            xWriter.WriteStartElement(strNodes[0]);

            int iCnt = 0;

            foreach (String strNode in strNodes)
            {
                iCnt++;
                if (iCnt > 1)
                {
                    xWriter.WriteStartElement(strNode);
                    xWriter.WriteAttributeString("value", "");
                    xWriter.WriteEndElement();
                }
            }


            xWriter.WriteEndElement();
            xWriter.WriteEndDocument();
            xWriter.Close();

            return xDoc.ToString();
        
        }

        /// <summary>
        /// An empty schema file name returns true without parsing. The result is false on schema or
        /// parse failures, on errors not tied to an element, and on any validation error left after
        /// the passes.
        /// </summary>
        public static Boolean ValidateData(ref String strDaten, String ValidateSchemaFileName, Boolean bfExtend = true)
        {
            Boolean bfReturn = true;
            int ValidateState = 0;
            Boolean bfExtended = false;
            if (ValidateSchemaFileName.Length > 0)
            {
                try
                {
                    // Validieren
                    XmlSchemaSet sc = new XmlSchemaSet();
                    sc.Add("", ValidateSchemaFileName);

                    XDocument ToValidate = XDocument.Parse(strDaten);
                    String[] ElementNames = XmlUtils.CreateElementNameListFromXSDSchema(ValidateSchemaFileName);
                    // Runs once per validation error during Validate, and shares bfReturn,
                    // ValidateState and bfExtended with the loop below.
                    ValidationEventHandler ValidationHandler = (sender, args) =>
                    {
                        bfReturn = false;
                        if (sender is XElement)
                        {
                            if (bfExtend && ElementNames != null)
                            {
                                 //geänderten XML_Inhalt erzeugen
                                XElement element = (XElement)sender;
                                int iCnt = 0;
                                // Finds the failing element's position in the schema list and
                                // inserts an element with the previous name before it. For
                                // example, with [Order, Id, Date] an error at Date inserts an
                                // empty <Id/> before it.
                                foreach (String NodeName in ElementNames)
                                {
                                    if ((XName)NodeName == element.Name)
                                    {
                                        break;
                                    }
                                    iCnt++;
                                }
                                    element.AddBeforeSelf(new XElement((XName)ElementNames[iCnt - 1]));
                                
                                ValidateState =  1;
                                bfExtended = true;
                                return;
                            }
                        }
                        else
                        {
                            // Errors not raised on an element, such as on an attribute, stop the
                            // passes and make the result false.
                            ValidateState = -1;
                        }
                        return;
                    };

                    try
                    {
                        int iPass = 0;
                        // A pass that inserted something (state 1) is followed by another pass
                        // against the changed document, up to 256 passes. A pass with no insertion
                        // ends the loop.
                        do
                        {
                            bfReturn = true;
                            ValidateState = 0;
                            ToValidate.Validate(sc, ValidationHandler, true);
                            if (ValidateState != 1)
                            {
                                break;
                            }
                            iPass++;
                        } while (iPass < 256);

                        // State 1 here means the pass limit was reached while elements were still
                        // being inserted, which also counts as failure.
                        if (ValidateState != 0)
                        {
                            bfReturn = false;
                        }
                    }
                    catch
                    {
                        bfReturn = false;
                    }

                    // The changed document is written back even when validation still failed.
                    if (bfExtended)
                    {
                        strDaten = ToValidate.ToString();
                    }
                }
                catch
                {
                    bfReturn = false;
                }
            }

            return bfReturn;
        }


        /// <summary>
        /// Returns null when the file cannot be loaded or parsed.
        /// </summary>
        public static String[] CreateElementNameListFromXSDSchema(String XsdSchemaFilePath)
        {
            String[] strElementNames = null;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external references in the schema file are not fetched while
                // loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(XsdSchemaFilePath);
                XmlElement root = xmlDoc.DocumentElement;
                String strRoot = root.LocalName;
                List<String> lstStrings = new List<String>();

                // Only the root's children are walked, so the root node itself, normally
                // xs:schema, adds no name.
                foreach (XmlNode node in root.ChildNodes)
                {
                    AddChilElementNames(ref lstStrings, node);
                }

                strElementNames = new string[lstStrings.Count];
                lstStrings.CopyTo(strElementNames);
                lstStrings.Clear();
                lstStrings = null;


            }
            catch
            {
                strElementNames = null;

            }
            return strElementNames;
        }
        private static void AddChilElementNames(ref List<String> lstStrings, XmlNode ele)
        {
            // Element declarations count with any prefix for the schema namespace. Names are
            // collected depth first, in document order.
            if (ele.LocalName == "element" && ele.NamespaceURI == XmlSchema.Namespace)
            {
                // Only an unprefixed attribute called name counts, so declarations that use ref
                // add nothing.
                foreach (XmlAttribute attData in ele.Attributes)
                {
                    if (attData.Name == "name")
                    {
                        lstStrings.Add(attData.Value);
                    }
                }
            }
            foreach (XmlNode node in ele.ChildNodes)
            {
                if (ele.LocalName == "element" && ele.NamespaceURI == XmlSchema.Namespace && node.LocalName == "element")
                {
                    foreach (XmlAttribute attData in node.Attributes)
                    {
                        if (attData.Name == "name")
                        {
                            lstStrings.Add(attData.Value);
                        }
                    }
                }
                AddChilElementNames(ref lstStrings, node);
            }
        }
    }
    
    
}
