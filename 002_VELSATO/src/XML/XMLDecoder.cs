/*
 * Reads flat XML strings whose root element holds one child per named value. The result is either
 * a list of name/value entries or a template with its %%Name%% placeholders filled in. Both public
 * methods load the text with XmlResolver set to null, so no external resources are fetched while
 * parsing. Any failure is rethrown as a WCF FaultException carrying only the original message
 * text.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Xml;

namespace VELSATO.XML
{
    // -------- internal section --------

    /*! <summary>Class to decode special XML strings</summary>*/
    internal class XMLDecoder
    {
        public List<BasicTypeEntry> XMLStringData2EntryList(string XMLStringData)
        {
            List<BasicTypeEntry> Content = new List<BasicTypeEntry>();
            StringEntry SEntry;

            Content.Clear();
            try
            {   // basic xml structure like this:
                // <Content>
                //   <TemplateEntry1>Value1</TemplateEntry1>
                //   <TemplateEntry2>Value2</TemplateEntry2>
                //   <TemplateEntry3>Value3</TemplateEntry3>
                // </Content>

                XmlDocument XmlDoc = new XmlDocument();
                XmlDoc.XmlResolver = null;
                XmlDoc.InnerXml = XMLStringData;
                XmlElement RootElement = XmlDoc.DocumentElement;

                // Every child node becomes an entry, so text or comment nodes directly under the
                // root appear with names such as #text or #comment. Nested elements contribute
                // their concatenated inner text.
                foreach (XmlNode Node in RootElement.ChildNodes)
                {
                    SEntry = new StringEntry(Node.Name);
                    SEntry.Value = Node.InnerText;
                    Content.Add(SEntry);
                }
            }
            catch (Exception e)
            {
                throw new FaultException(e.Message);
            }
            return Content;
        }


        public int XMLStringData2Template(string XMLStringData, ref string Template)
        {
            int ret = 0;
            int i = 0;
            List<string> ReplaceNames = new List<string>();
            try
            {   // basic xml structure like this:
                // <Content>
                //   <TemplateEntry1>Value1</TemplateEntry1>
                //   <TemplateEntry2>Value2</TemplateEntry2>
                //   <TemplateEntry3>Value3</TemplateEntry3>
                // </Content>

                ReplaceNames = GetReplacementName(Template, "%%");

                XmlDocument XmlDoc = new XmlDocument();
                XmlDoc.XmlResolver = null;
                XmlDoc.InnerXml = XMLStringData;
                XmlElement RootElement = XmlDoc.DocumentElement;

                foreach (XmlNode Node in RootElement.ChildNodes)
                {
                    // Elements that match no placeholder are skipped, and placeholders with no
                    // matching element stay as they are. For example, "Hi %%Name%%" with
                    // <Content><Name>Bob</Name></Content> becomes "Hi Bob"; Replace fills every
                    // occurrence of that placeholder.
                    i = ReplaceNames.IndexOf(Node.Name);
                    if (i >= 0)
                    {
                        Template = Template.Replace("%%" + ReplaceNames[i] + "%%", Node.InnerText);
                    }
                }
            }
            catch (Exception e)
            {
                ret = -1;
                throw new FaultException(e.Message);
            }
            return ret;
        }

        private List<string> GetReplacementName(string SQLTemplate, string Mark)
        {
            List<string> ReplaceNames = new List<string>();
            int pos1 = 0;
            int pos2 = 0;

            try
            {
                do
                {
                    // Marks are paired left to right: "a %%X%% b %%Y%%" yields X then Y, "%%%%"
                    // yields an empty name, and a final unmatched mark ends the scan without
                    // adding anything.
                    pos1 = SQLTemplate.IndexOf(Mark, pos2);
                    if (pos1 >= 0) // found
                    {
                        pos1 += Mark.Length; // add mark characters
                        pos2 = SQLTemplate.IndexOf(Mark, pos1); // end mark character
                        if (pos2 >= 0)
                        {
                            ReplaceNames.Add(SQLTemplate.Substring(pos1, pos2 - pos1)); // exctract string
                            pos1 = pos2 + Mark.Length;  // add mark characters
                            // The next search starts after the closing mark, so text between two
                            // placeholders is not read as a name.
                            pos2 = pos1;                // and set new start position
                        }
                    }
                }
                while ((pos1 >= 0) && (pos2 >= 0));
            }
            catch (Exception e)
            {
                ReplaceNames.Clear();
                throw new FaultException(e.Message);
            }
            return ReplaceNames;
        }

    }
}
