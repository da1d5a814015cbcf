/*
 * Produces and edits XML text. PrettyPrint re-indents a document. The encode and decode helpers
 * swap characters for entity and <br/> forms so values can be embedded in markup. The schema
 * helpers collect element names from an XSD, either to build a skeleton document or to validate
 * data and insert missing elements. The Data2Datenfeld overloads write one value into a pair of
 * comma-separated name and value lists, and one of them also sets the value attribute of the
 * matching element in a document. XPathExt builds a slash-separated path of node names from the
 * root to a node.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Schema;

namespace VELSATO.XML
{
    /// <summary>
    /// Common Utilities to generate xml data which contains valid characters
    /// </summary>
    public static class XmlUtils
    {
        /// <summary>
        /// Parses the XML, writes it indented through an XmlTextWriter into a MemoryStream and
        /// reads the stream back as text. Input that is not well-formed gives an empty string; any
        /// other exception is not caught here.
        /// </summary>
        public static string PrettyPrint(string XML)
        {
            string Result = "";
            MemoryStream MS = new MemoryStream();
            XmlTextWriter W = new XmlTextWriter( MS, System.Text.Encoding.Unicode );
            XmlDocument D = new XmlDocument();

            try
            {
                // Load the XmlDocument with the XML.
                D.LoadXml( XML );

                W.Formatting = Formatting.Indented;

                // Write the XML into a formatting XmlTextWriter
                D.WriteContentTo( W );
                W.Flush();
                MS.Flush();

                // Have to rewind the MemoryStream in order to read
                // its contents.
                MS.Position = 0;

                // Read MemoryStream contents into a StreamReader.
                StreamReader SR = new StreamReader( MS );

                // Extract the text from the StreamReader.
                String FormattedXML = SR.ReadToEnd();

                Result = FormattedXML;
            }
            catch( XmlException )
            {
            }

            MS.Close();
            W.Close();

            return Result;

        }

        /// <summary>
        /// converts a string from html format
        /// </summary>
        public static string HtmlDecodeSpecialChars(string strValue)
        {
            // do a little replacing for some of the special chars
            // that xml won't like
            strValue = strValue.Replace(@"&gt;", @">");
            // Order matters: "&amp;" is decoded after "&lt;"/"&gt;", so "&amp;lt;" becomes "&lt;"
            // rather than "<".
            strValue = strValue.Replace(@"&lt;", @"<");
            strValue = strValue.Replace(@"&amp;", @"&");
            strValue = strValue.Replace(@"&quot;", @"""");
            strValue = strValue.Replace(@"&#92;", @"\");
            // The "&lt;br/&gt;" that HtmlEncodeSpecialChars writes for a line break has become
            // "<br/>" by this step and turns back into Environment.NewLine; "<br />" and "<br>"
            // are accepted too.
            strValue = strValue.Replace(@"<br/>", Environment.NewLine);
            strValue = strValue.Replace(@"<br />", Environment.NewLine);
            strValue = strValue.Replace(@"<br>", Environment.NewLine);
            return strValue;
        }

        /// <summary>
        /// converts a string to html format
        /// </summary>
        public static string HtmlEncodeSpecialChars(string strValue)
        {
            // do a little replacing for some of the special chars
            // that xml won't like
            strValue = strValue.Replace(Environment.NewLine, @"<br/>");
            // "&" is replaced before "<" and ">", so the "&" of the "&gt;"/"&lt;" produced next
            // (the "<br/>" included) is not escaped again, and one decode restores the text.
            strValue = strValue.Replace(@"&", @"&amp;");
            strValue = strValue.Replace(@">", @"&gt;");
            strValue = strValue.Replace(@"<", @"&lt;");
            // Only double quotes are replaced; a single quote passes through unchanged.
            strValue = strValue.Replace(@"""", @"&quot;");
            // A backslash becomes "&#92;". Its "&" is not re-escaped because this runs after the
            // "&" step.
            strValue = strValue.Replace(@"\", @"&#92;");
            return strValue;
        }

        /// <summary>
        /// converts a string to html format
        /// </summary>
        public static string HtmlEncodeSpecialCharEx(string strValue)
        {
            // Unlike HtmlEncodeSpecialChars, every character outside the listed ranges is encoded,
            // line breaks included ('\n' gives "&#10;"), and the result is built one character at
            // a time.
            string strTemp = "";
            // do a little replacing for all chars
            // that xml won't like
            for (int i = 0; i < strValue.Length; i++)
            {
                char ch = strValue[i];
                // Only 0-9, A-Z and a-z pass through unchanged. Everything else becomes a decimal
                // character reference, e.g. ' ' -> "&#32;", '<' -> "&#60;", 'ä' -> "&#228;".
                if (ch < '0' || ch > 'z' || (ch > '9' && ch < 'A') || (ch > 'Z' && ch < 'a'))
                {
                    strTemp = strTemp + @"&#" + Convert.ToString((int)ch) + @";";
                }
                else
                {
                    strTemp = strTemp + Convert.ToString(ch);
                }
            }
            return strTemp;
        }

        #region Xsd-Schema and xml-validation
        /// <summary>
        /// Builds a document whose root is named after the first collected name and which has one
        /// empty child with value="" for each further name. E.g. names { "Root", "A", "B" } give
        /// &lt;Root&gt;&lt;A value="" /&gt;&lt;B value="" /&gt;&lt;/Root&gt;. If the schema cannot
        /// be read the list is null and indexing it throws to the caller.
        /// </summary>
        public static string CreateXmlFromXsdSchemaFile(string XsdSchemFileName)
        {
            string[] ElementNames = CreateElementNameListFromXSDSchema(XsdSchemFileName);

            XDocument document = new XDocument();

            using (XmlWriter writer = document.CreateWriter())
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(ElementNames[0]);

                int iCounter = 0;
                foreach (string Name in ElementNames)
                {
                    // The post-increment makes the test false only for the first name, which is
                    // already open as the root.
                    if (iCounter++ > 0)
                    {
                        writer.WriteStartElement(Name);
                        writer.WriteAttributeString("value", "");
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Close();
                // XDocument.ToString returns the indented markup without the XML declaration.
                string strData = document.ToString();
                document = null;
                return strData;
            }
        }

        /// <summary>
        /// Validates strDaten against the schema file and, with bfExtend, inserts missing elements
        /// and writes the repaired XML back. Returns true only when a pass ends with no unhandled
        /// element error; a parse or schema failure gives false.
        /// </summary>
        public static bool ValidateData(ref string strDaten, string ValidateSchemaFileName, bool bfExtend = true)
        {
            bool bfReturn = true;
            int ValidateState = 0;

            bool bfExtended = false;

            // An empty schema file name skips validation and returns true.
            if (ValidateSchemaFileName.Length > 0)
            {
                XDocument XMLvalid = null;
                try
                {
                    XmlSchemaSet schemaSet = new XmlSchemaSet();
                    schemaSet.Add("", ValidateSchemaFileName);
                    XMLvalid = XDocument.Parse(strDaten);
                    string[] ElementNames = CreateElementNameListFromXSDSchema(ValidateSchemaFileName);
                    // Each pass validates the whole document once. A pass in which the handler set
                    // ValidateState to 1 is followed by another, so repairs that reveal further
                    // missing elements are handled pass by pass, up to 256 passes.
                    for (int iLoop = 0; iLoop < 256; iLoop++)
                    {
                        bfReturn = true;
                        ValidateState = 0;
                        XDocument jsonContainer = XMLvalid;
                        XmlSchemaSet schema = schemaSet;
                        // The lambda captures bfReturn, ValidateState and bfExtended, so its
                        // assignments change this method's locals; Validate calls it once per
                        // error in a pass.
                        ValidationEventHandler handler = (sender, args) =>
                        {
                            bfReturn = false;
                            if (sender is XElement)
                            {
                                // Without bfExtend or a name list, an element error leaves
                                // bfReturn false and no rerun is requested.
                                if (bfExtend && null != ElementNames)
                                {
                                    XElement MyElement = (XElement)sender;
                                    int ElementNameIndex = 0;
                                    bool bfMissing = true;
                                    foreach (string strElementName in ElementNames)
                                    {
                                        if (strElementName == MyElement.Name)
                                        {
                                            bfMissing = false;
                                            break;
                                        }
                                        ElementNameIndex++;
                                    }
                                    //Fehlteam, dann hinzuaügen
                                    if (!bfMissing)
                                    {
                                        // The element the error is reported on is in the list,
                                        // so the schema name before it is the one missing, and it
                                        // is inserted before it. The first name (the root) gives
                                        // index -1, which throws here, and the outer catch
                                        // reports failure. An element not in the schema gets no
                                        // insertion.
                                        String strMissingName = ElementNames[ElementNameIndex - 1];
                                        MyElement.AddBeforeSelf(new XElement(strMissingName));
                                        bfExtended = true;
                                    }
                                    // ValidateState 1 requests another pass whether or not an
                                    // element was inserted; the return ends only this call of the
                                    // handler, and later errors in the same pass call it again.
                                    ValidateState = 1;
                                    bfReturn = true;
                                    return;
                                }
                            }
                            else
                            {
                                // Errors reported for a sender that is not an XElement, such as an
                                // attribute, are not counted as failures.
                                bfReturn = true;
                            }
                        };
                        jsonContainer.Validate(schema, handler, true);
                        if (ValidateState != 1)
                        {
                            break;
                        }
                    }
                    // ValidateState is still 1 only when the last allowed pass also requested a
                    // repair, and that case is reported as invalid.
                    if (ValidateState != 0)
                    {
                        bfReturn = false;
                    }
                    schemaSet = null;
                }
                catch
                {
                    bfReturn = false;
                }
                // übergebenen XmlString nur bei Extend überschreiben 
                if (bfExtended)
                {
                    // Overwrites the caller's text only after an insertion, so unchanged input
                    // keeps its own formatting; the new text is XDocument.ToString output.
                    strDaten = XMLvalid.ToString();
                }
            }

            return bfReturn;
        }

        /// <summary>
        /// Lists the name attribute of each xsd:element in document order, e.g. an element "Root"
        /// with a sequence of elements "A" and "B" gives { "Root", "A", "B" }; any failure, such as
        /// a missing file or malformed XML, gives null.
        /// </summary>
        public static string[] CreateElementNameListFromXSDSchema(string XsdSchemaFilePath)
        {
            string[] aOutString = null;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(XsdSchemaFilePath);

                XmlElement Root = doc.DocumentElement;
                List<String> lstStrings = new List<string>();
                foreach (XmlNode xElem in Root.ChildNodes)
                {
                    AddChilElementNames(ref lstStrings, xElem);
                }
                aOutString = new string[lstStrings.Count];
                lstStrings.CopyTo(aOutString);
                lstStrings.Clear();
                lstStrings = null;
            }
            catch
            {
                aOutString = null;
            }
            return aOutString;
        }

        #endregion

        /// <summary>
        /// Sets ElementName to Data in the parallel name and value lists and in the value attribute
        /// of the matching elements under XMLData's root, and rebuilds all three strings. E.g.
        /// names "A,B" and values "1,2" with ElementName "C" and Data "3" end as "A,B,C" and
        /// "1,2,3", if ReplaceKommaInHyphenString leaves them unchanged. Returns 0, or -2 when
        /// XMLData cannot be parsed.
        /// </summary>
        public static int Data2Datenfeld(string Data, string ElementName, ref string XMLData, ref string strDatenfeldNamen, ref string strDatenfeldWerte)
        {
            int iReturn = 0;
            int EntryIndex = -1;
            string Temp1 = StringUtils.ReplaceKommaInHyphenString(strDatenfeldNamen);
            string Temp2 = StringUtils.ReplaceKommaInHyphenString(strDatenfeldWerte);
            string[] strDatenFelder = Temp1.Split(',');
            string[] strWerte = Temp2.Split(',');
            for (int i = 0; i < strDatenFelder.Length; i++)
            {
                if (strDatenFelder[i] == ElementName)
                {
                    EntryIndex = i;
                    break;
                }
            }
            if (EntryIndex == -1)
            {
                Array.Resize(ref strDatenFelder, strDatenFelder.Length + 1);
                Array.Resize(ref strWerte, strWerte.Length + 1);
                strDatenFelder[strDatenFelder.Length - 1] = ElementName;
                EntryIndex = strWerte.Length - 1;
            }
            if (EntryIndex >= 0)
            {
                // The value list must have at least as many entries as the name list; a name found
                // beyond its end throws IndexOutOfRangeException here, outside the try.
                strWerte[EntryIndex] = Data;
                try
                {
                    XDocument xmlDocY = XDocument.Parse(XMLData);
                    bool bfNew = false;
                    // Every direct child of the root with this local name gets the value; the
                    // namespace is not compared.
                    foreach (XElement element in xmlDocY.Root.Elements())
                    {
                        string strElementName = element.Name.LocalName;
                        if (strElementName == ElementName)
                        {
                            bfNew = true;
                            if (element.Attribute("value") == null)
                            {
                                element.SetAttributeValue("value", Data);
                            }
                            else
                            {
                                element.Attribute("value").Value = Data;
                            }
                        }
                    }
                    // With no matching child, SetElementValue appends an empty element with no
                    // namespace to the root, and the value goes into its attribute.
                    if (!bfNew)
                    {
                        xmlDocY.Root.SetElementValue(ElementName, "");
                        xmlDocY.Root.Element(ElementName).SetAttributeValue("value", Data);
                    }
                    XMLData = XmlUtils.GetXmlString(ref xmlDocY);
                }
                catch
                {
                    // XMLData keeps its old text, but the name and value lists below are still
                    // rebuilt with the new value.
                    iReturn = -2;
                }
            }
            else
            {
                iReturn = (-1);
            }
            // Rejoins the arrays with commas; a name that was appended gets a slot in both lists,
            // so their counts stay equal.
            strDatenfeldWerte = "";
            int liLoop;
            for (liLoop = 0; liLoop < strWerte.Length; ++liLoop)
            {
                strWerte[liLoop] = strWerte[liLoop].Replace('\u001B', ',');
                strWerte[liLoop] = strWerte[liLoop].TrimEnd(' ');
                if (liLoop < strWerte.Length - 1)
                {
                    strDatenfeldWerte = strDatenfeldWerte + strWerte[liLoop] + ",";
                }
                else
                {
                    strDatenfeldWerte = strDatenfeldWerte + strWerte[liLoop];
                }
            }
            strDatenfeldNamen = "";
            for (liLoop = 0; liLoop < strDatenFelder.Length; ++liLoop)
            {
                strDatenFelder[liLoop] = strDatenFelder[liLoop].Replace('\u001B', ',');
                strDatenFelder[liLoop] = strDatenFelder[liLoop].TrimEnd(' ');
                if (liLoop < strDatenFelder.Length - 1)
                {
                    strDatenfeldNamen = strDatenfeldNamen + strDatenFelder[liLoop] + ",";
                }
                else
                {
                    strDatenfeldNamen = strDatenfeldNamen + strDatenFelder[liLoop];
                }
            }

            return iReturn;
        }

        /// <summary>
        /// Writes the document through an XmlTextWriter onto a StringWriter, without indentation,
        /// and returns the text; the document is only read.
        /// </summary>
        public static string GetXmlString(ref XDocument cDocument)
        {
            StringWriter JsonStringWriter = new StringWriter();
            XmlWriter xmlStrM = new XmlTextWriter(JsonStringWriter);
            cDocument.WriteTo(xmlStrM);
            return JsonStringWriter.ToString();
        }

        /// <summary>
        /// Same as the overload above, without XML. strDatenfeldWerte is rewritten, and a new name is
        /// appended to strDatenfeldNamen as it stands.
        /// </summary>
        public static int Data2Datenfeld(string Data, string ElementName, ref string strDatenfeldNamen, ref string strDatenfeldWerte)
        {
            // Returns 0 in the cases shown. An empty name list has one empty entry, so adding "C"
            // with Data "3" gives names ",C" and values ",3", two entries each.
            int iReturn = 0;
            int iEntryIndex = -1;
            string Temp1 = StringUtils.ReplaceKommaInHyphenString(strDatenfeldNamen);
            string Temp2 = StringUtils.ReplaceKommaInHyphenString(strDatenfeldWerte);
            string[] strDatenFelder = Temp1.Split(',');
            string[] strWerte = Temp2.Split(',');
            for (int i = 0; i < strDatenFelder.Length; i++)
            {
                if (strDatenFelder[i] == ElementName)
                {
                    iEntryIndex = i;
                    break;
                }
            }
            if (iEntryIndex == -1)
            {
                Array.Resize(ref strDatenFelder, strDatenFelder.Length + 1);
                Array.Resize(ref strWerte, strWerte.Length + 1);
                strDatenFelder[strDatenFelder.Length - 1] = ElementName;
                // The name is appended to the caller's text as given, not to the rebuilt array, so
                // its pieces are not trimmed or comma-restored the way the values are.
                strDatenfeldNamen = strDatenfeldNamen + "," + ElementName;
                iEntryIndex = strWerte.Length - 1;
            }
            if (iEntryIndex >= 0)
            {
                strWerte[iEntryIndex] = Data;
            }
            else
            {
                iReturn = (-1);
            }
            strDatenfeldWerte = "";
            int liLoop;
            for (liLoop = 0; liLoop < strWerte.Length; ++liLoop)
            {
                strWerte[liLoop] = strWerte[liLoop].Replace('\u001B', ',');
                strWerte[liLoop] = strWerte[liLoop].TrimEnd(' ');
                if (liLoop < strWerte.Length - 1)
                {
                    strDatenfeldWerte = strDatenfeldWerte + strWerte[liLoop] + ",";
                }
                else
                {
                    strDatenfeldWerte = strDatenfeldWerte + strWerte[liLoop];
                }
            }

            return iReturn;
        }

        /// <summary>
        /// Recursively collects element names, with any prefix for the schema namespace. A name can
        /// be added twice: once as a child of an xsd:element, and again when that child is visited.
        /// </summary>
        private static void AddChilElementNames(ref List<String> lstStrings, XmlNode ele)
        {

            if (ele.LocalName == "element" && ele.NamespaceURI == XmlSchema.Namespace)
            {
                foreach (XmlAttribute att in ele.Attributes)
                {
                    if (att.Name == "name")
                    {
                        lstStrings.Add(att.Value);
                    }
                }
            }
            {
                // Every child node is visited, annotations and text included; these add nothing
                // unless they contain xsd:element nodes.
                foreach (XmlNode chile in ele.ChildNodes)
                {
                    if (ele.LocalName == "element" && ele.NamespaceURI == XmlSchema.Namespace && chile.LocalName == "element")
                    {
                        foreach (XmlAttribute att in chile.Attributes)
                        {
                            if (att.Name == "name")
                            {
                                lstStrings.Add(att.Value);
                            }
                        }
                    }
                    AddChilElementNames(ref lstStrings, chile);
                }
            }

        }
    }

    public static class XPathExt
    {
        public static string GetXPathToNode(System.Xml.XmlNode node)
        {
            // An attribute's ParentNode is null, so its path continues from OwnerElement.
            if (node.NodeType == System.Xml.XmlNodeType.Attribute)
            {
                return string.Format(
                    "{0}/@{1}",
                    GetXPathToNode(((System.Xml.XmlAttribute)node).OwnerElement),
                    node.Name);
            }
            // The document node ends the recursion with "", so the document element's path starts
            // with "/".
            if (node.ParentNode == null)
            {
                return "";
            }

            return string.Format(
                "{0}/{1}",
                GetXPathToNode(node.ParentNode),
                node.Name);
        }
    }
}
