/*
 * Converts between XML strings and the program's record and entry types. The parsers load the text
 * into an XmlDocument and walk the root's child nodes, or its attributes, creating one StringEntry
 * per node. On any error they return an empty result, and the record-list parsers also log the
 * message to a file. The writers go the other way, either through an XmlWriter backed by an
 * XDocument or by string concatenation with encoded values. XMLStringData2Template fills
 * "%%name%%" placeholders in a template from child elements with matching names.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace VELSATO.XML
{
    /// <summary>
    /// Has no instance state apart from the lazily created logger, so one instance can serve any
    /// number of conversions.
    /// </summary>
    internal class XMLDecoder
    {
        /// <summary>
        /// Created on first use, and only if a "..\Logs" folder exists relative to the current
        /// directory.
        /// </summary>
        private Logger _Log;
        protected void LogDataToFile(string Message)
        {
            // Messages are cut to their first 250 characters.
            if (Message.Length > 250)
                Message = Message.Substring(0, 250);
            // When the folder is missing, _Log stays null, the message is dropped, and the check
            // is repeated on the next call.
            if (_Log == null)
                if (System.IO.Directory.Exists("..\\Logs"))
                {
                    _Log = new Logger();
                    _Log.FileName = "..\\Logs\\XMLDecoder.xml";
                    _Log.KeepLogFileOpen = false;
                    _Log.AppendToLogFile = true;
                }
            if (_Log != null)
            {
                _Log.LogToFile_Date(Message);
                // Logging is stopped after each message, so the file is reopened and appended to
                // for every entry.
                _Log.StopLogging();
            }
        }
        /// <summary>
        /// Chooses between two shapes. If any child of the root has child nodes, each child becomes
        /// one record. Otherwise a single record holds one item per child.
        /// </summary>
        public RecordList XMLStringData2RecordList(string XMLStringData)
        {
            RecordList retval = new RecordList();
            retval.Records.Clear();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = XMLStringData;

                XmlElement root = doc.DocumentElement;
                bool MainChildOwnChildren = false;
                // Text content counts as a child node. So "<r><a>1</a></r>" takes the per-child
                // branch, giving one record with item "a"="1", while "<r><a/><b/></r>" takes the
                // flat branch, giving one record with "a"="" and "b"="".
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.HasChildNodes) { MainChildOwnChildren = true; }
                }
                if (MainChildOwnChildren)
                {
                    foreach (XmlNode childnode in root.ChildNodes)
                    {
                        Record rec = new Record();
                        foreach (XmlNode node in childnode.ChildNodes)
                        {
                            StringEntry XmlEntry = null;
                            if (node.NodeType == XmlNodeType.Element)
                            {
                                // An element grandchild is named parent.child, so
                                // "<r><row><id>1</id></row></r>" yields an item "row.id"="1".
                                XmlEntry = new StringEntry(childnode.Name + "." + node.Name);
                            }
                            else
                            {
                                // A non-element grandchild, such as the text inside "<a>1</a>",
                                // takes the parent's name alone.
                                XmlEntry = new StringEntry(childnode.Name);
                            }
                            XmlEntry.Value = node.InnerText;
                            RecordItem recItem = new RecordItem(XmlEntry); 
                            rec.AddRecordItem(recItem);
                        }
                        retval.AddRecord(rec);
                    }
                }
                else
                {
                    Record rec = new Record();
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        StringEntry XmlEntry = new StringEntry(node.Name);
                        XmlEntry.Value = node.InnerText;
                        RecordItem recItem = new RecordItem(XmlEntry);
                        rec.AddRecordItem(recItem);
                    }
                    retval.AddRecord(rec);
                }
            }
            catch (Exception ex)
            {
                LogDataToFile(ex.Message);
                // Records added before the failure are removed, so callers never get a partial
                // list.
                retval.Records.Clear();
            }
            return retval;        
        }
        /// <summary>
        /// Always gives one record with one item per root child. InnerText joins all nested text,
        /// so "&lt;r&gt;&lt;a&gt;&lt;b&gt;1&lt;/b&gt;&lt;c&gt;2&lt;/c&gt;&lt;/a&gt;&lt;/r&gt;"
        /// yields "a"="12".
        /// </summary>
        public RecordList XMLStringData2RecordListEx(string XMLStringData)
        {
            RecordList retval = new RecordList();
            retval.Records.Clear();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = XMLStringData;

                XmlElement root = doc.DocumentElement;
                Record rec = new Record();
                foreach (XmlNode node in root.ChildNodes)
                {
                    StringEntry XmlEntry = new StringEntry(node.Name);
                    XmlEntry.Value = node.InnerText;
                    RecordItem recItem = new RecordItem(XmlEntry);
                    rec.AddRecordItem(recItem);
                }
                retval.AddRecord(rec);
            }
            catch (Exception ex)
            {
                LogDataToFile(ex.Message);
                retval.Records.Clear();
            }
            return retval; 

        }
        /// <summary>
        /// Returns one entry per root child, holding that child's InnerText. Any parse error gives
        /// an empty list without logging.
        /// </summary>
        public List<BasicTypeEntry> XMLStringData2EntryList(string XMLStringData)
        {
            List<BasicTypeEntry> retval = new List<BasicTypeEntry>();
            retval.Clear();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = XMLStringData;

                XmlElement root = doc.DocumentElement;
                foreach (XmlNode node in root.ChildNodes)
                {
                    StringEntry XmlEntry = new StringEntry(node.Name);
                    XmlEntry.Value = node.InnerText;
                    retval.Add(XmlEntry);
                }
            }
            catch
            {
                retval.Clear();
            }
            return retval;
        }

        /// <summary>
        /// For example: XML with the values stored in an attribute.
        /// </summary>
        /// <param name="XMLStringData"></param>
        /// <param name="AttributeNameForValue"></param>
        /// <returns></returns>
        public List<BasicTypeEntry> XMLStringData2EntryList(string XMLStringData, string AttributeNameForValue)
        {
            List<BasicTypeEntry> retval = new List<BasicTypeEntry>();
            retval.Clear();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = XMLStringData;

                XmlElement root = doc.DocumentElement;
                foreach (XmlNode node in root.ChildNodes)
                {
                    StringEntry XmlEntry = new StringEntry(node.Name);
                    string attrValue = "";
                    // The last attribute with the requested name wins, and a child without it gets
                    // "". Attributes is null for non-element children such as text, so such a
                    // child makes the loop throw, and the whole list comes back empty.
                    foreach (XmlAttribute xmlAttrib in node.Attributes)
                    {
                        if (xmlAttrib.Name == AttributeNameForValue) { attrValue = xmlAttrib.Value; }
                    }
                    XmlEntry.Value = attrValue;
                    retval.Add(XmlEntry);
                }
            }
            catch
            {
                retval.Clear();
            }
            return retval;
        }

        /// <summary>
        /// For example: ID-Card-XML (Student and Employee).
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="AttributeNameForValue"></param>
        /// <returns></returns>
        public string EntryList2XMLStringData(List<BasicTypeEntry> Data, string AttributeNameForValue)
        {
            // Writes a "card" root element with one empty child per entry and the value in an
            // attribute named "value". For example, Name "id" with value "7" gives "<card><id
            // value=\"7\" /></card>". An entry name that is not a valid XML name makes the writer
            // throw, and that exception is not caught here.
            XDocument doc = new XDocument();
            XmlWriter writer = doc.CreateWriter();
            writer.WriteStartDocument();
                writer.WriteStartElement("card");
                foreach (BasicTypeEntry entry in Data)
                {
                    writer.WriteStartElement(entry.Name);
                    writer.WriteAttributeString("value", entry.GetValueString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
            // XDocument.ToString returns the element tree without an XML declaration.
            string retval = doc.ToString();
            doc = null;
            return retval;
        }

        /// <summary>
        /// Same as the attribute variant, but with a "data" root and each value as the element's
        /// text.
        /// </summary>
        public string EntryList2XMLStringData(List<BasicTypeEntry> Data)
        {
            XDocument doc = new XDocument();
            XmlWriter writer = doc.CreateWriter();
            writer.WriteStartDocument();
                writer.WriteStartElement("data");
                foreach (BasicTypeEntry entry in Data)
                {
                    writer.WriteStartElement(entry.Name);
                    writer.WriteString(entry.GetValueString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
            string retval = doc.ToString();
            doc = null;
            return retval;
        }

        /// <summary>
        /// Builds a fragment with no root element by concatenation. Values pass through
        /// XmlUtils.HtmlEncodeSpecialChars, and names are inserted as they are. For example, Name
        /// "a" with value "x" gives "&lt;a&gt;x&lt;/a&gt;", and with the flag set, "&lt;a
        /// type=\"...\"&gt;x&lt;/a&gt;" using GetXMLTypeString.
        /// </summary>
        public string EntryList2XMLStringDataNoDoc(List<BasicTypeEntry> Data, bool bfAddTypeAttribute = false)
        {
            string retval = "";
            foreach (BasicTypeEntry entry in Data)
            {
                if (bfAddTypeAttribute)
                {
                    retval += "<" + entry.Name + " type=\"" + entry.GetXMLTypeString() + "\">";
                    retval += XmlUtils.HtmlEncodeSpecialChars(entry.GetValueString());
                    retval += "</" + entry.Name + ">";
                }
                else
                {
                    retval += "<" + entry.Name + ">";
                    retval += XmlUtils.HtmlEncodeSpecialChars(entry.GetValueString());
                    retval += "</" + entry.Name + ">";
                }
            }
            return retval;

        }


        /// <summary>
        /// Returns 0 on success and -1 if an exception occurs. For example, the template "Dear
        /// %%title%%" with "&lt;d&gt;&lt;title&gt;Dr&lt;/title&gt;&lt;/d&gt;" becomes "Dear Dr".
        /// Placeholders with no matching element stay as they are. A name repeated in the XML only
        /// applies its first element, because Replace has already removed every occurrence of that
        /// placeholder.
        /// </summary>
        public Int32 XMLStringData2Template(string XMLStringData, ref string Template)
        {
            Int32 retval = 00; // 0 ... no Error

            try
            {
                // <xmldata><name>Anna</name>...</xmldata>
                List<string> replacementNames = GetReplacementName(Template, "%%");

                XmlDocument doc = new XmlDocument();
                doc.InnerXml = XMLStringData;

                XmlElement root = doc.DocumentElement;
                foreach (XmlNode node in root.ChildNodes)
                {
                    Int32 itemPos = replacementNames.IndexOf(node.Name);
                    if (itemPos >= 0)
                    {
                        Template = Template.Replace("%%" + replacementNames[itemPos] + "%%", node.InnerText);
                    }
                }
            }
            catch
            {
                retval = -1; // Fehler
            }
            return retval;

        }

        /// <summary>
        /// Collects the text between pairs of marks, left to right. For "a %%X%% b %%Y%%", the
        /// first "%%" is at 2, so the name starts at 4 and the closing "%%" is at 5, giving "X".
        /// Scanning resumes at 7 and gives "Y", then stops when no further mark is found. An
        /// opening mark with no closing one ends the scan. Repeated names are added again.
        /// </summary>
        private List<string> GetReplacementName(string SQLTemplate, string Mark)
        {
            List<string> retval = new List<string>();
            // z.B.: Template %%NAME%%
            try
            {
                Int32 foundPos = 0;
                Int32 beginPos = 0;
                do
                {
                    foundPos = SQLTemplate.IndexOf(Mark, beginPos); // Len=2 (es sind 2 %)
                    if (foundPos >= 0)
                    {
                        foundPos += Mark.Length;
                        beginPos = SQLTemplate.IndexOf(Mark, foundPos);
                        if (beginPos >= 0)
                        {
                            string replacementName = SQLTemplate.Substring(foundPos, beginPos - foundPos);
                            // Any single "%" left inside a name is removed, for example where
                            // three percent signs touch.
                            replacementName = replacementName.Replace("%", "");
                            retval.Add(replacementName);
                        }
                        // The scan resumes after the closing mark, so a closing mark is never
                        // reused as the next opening one.
                        foundPos = beginPos >= 0 ? beginPos + Mark.Length : -1;
                        beginPos = foundPos;
                    }
                } while (foundPos >= 0 && beginPos >= 0); // Das letzte "%%" wird nicht mehr gefunden...
            }
            catch
            {
                retval.Clear();
            }
            return retval;
        }
        /// <summary>
        /// For example: XML with the values stored as attributes of the root element.
        /// </summary>
        /// <param name="XMLStringData"></param>
        /// <returns></returns>
        public List<BasicTypeEntry> XMLRootAttributes2EntryList(string XMLStringData)
        {
            List<BasicTypeEntry> retval = new List<BasicTypeEntry>();
            retval.Clear();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = XMLStringData;

                XmlElement root = doc.DocumentElement;
                // Each attribute of the root becomes one entry in document order; child elements
                // are ignored.
                foreach (XmlAttribute value in root.Attributes)
                {
                    StringEntry XmlEntry = new StringEntry(value.Name);
                    XmlEntry.Value = value.Value;
                    retval.Add(XmlEntry);
                }
            }
            catch
            {
                retval.Clear();
            }
            return retval;
        }
    }
}
