/*
 * Finds override files named GlobalConfigEx in a directory and flattens each one's XML text into
 * element-path and value entries. It then loads the base config that the BaseFile entry names,
 * relative to that directory, and writes each override value into the matching node of the base.
 * GetCollectedConfig drives this merge, and GetInstanceNameFromCollectedConfig reads TerminalName
 * from its result. IsOverloadConfigFile, GlobalConfigFilenameFromOverloadFile, GetBaseGlobalConfig
 * and GetCollectedConfig catch exceptions and return false or an empty string, while the other two
 * public methods let exceptions reach the caller.
 */
using VELSATO.Files;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace VELSATO.Service
{
    public static class ServiceInstanceHandler
    {
        public static bool IsOverloadConfigFile(string Filename)
        {
            bool retValue = false;
            try
            {
                if (File.Exists(Filename))
                {
                    // The match is a case-sensitive substring test on the file name alone, so a
                    // name like MyGlobalConfigEx.bak also qualifies.
                    if (Path.GetFileName(Filename).Contains("GlobalConfigEx"))
                    {
                        List<StringEntry> xmlOverride = new List<StringEntry>();
                        ScanFile(ref xmlOverride, Filename);

                        // A file counts only if it parses and has a non-empty BaseFile value; any
                        // failure on the way ends in the catch below as false.
                        if (xmlOverride.Find(x => x.Name == "/VELSATO_GlobalConfigDev/BaseFile").GetValueString() != string.Empty)
                            retValue = true;
                    }
                }
                else if(Directory.Exists(Filename))
                {
                    // Only top-level files are checked, and the loop stops at the first file that
                    // qualifies.
                    string[] files = Directory.GetFiles(Filename);
                    if (files != null && files.Length > 0)
                    {
                        foreach(string file in files)
                        {
                            if(IsOverloadConfigFile(file))
                            {
                                retValue = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                retValue = false;
            }

            return retValue;
        }

        public static string GlobalConfigFilenameFromOverloadFile(string Filename)
        {
            string retValue = string.Empty;

            try
            {
                if (File.Exists(Filename))
                {
                    if (Path.GetFileName(Filename).Contains("GlobalConfigEx"))
                    {
                        List<StringEntry> xmlOverride = new List<StringEntry>();
                        ScanFile(ref xmlOverride, Filename);

                        // BaseFile resolves against the override file's own folder, so an override
                        // in C:\cfg holding ..\base\GlobalConfig.xml yields
                        // C:\base\GlobalConfig.xml; a rooted BaseFile replaces the folder
                        // entirely.
                        string path = Path.GetDirectoryName(Path.GetFullPath(Filename));

                        retValue = Path.GetFullPath(Path.Combine(path, xmlOverride.Find(x => x.Name == "/VELSATO_GlobalConfigDev/BaseFile").GetValueString()));
                    }
                }
                else if (Directory.Exists(Filename))
                {
                    string[] files = Directory.GetFiles(Filename);
                    if (files != null && files.Length > 0)
                    {
                        foreach (string file in files)
                        {
                            if (IsOverloadConfigFile(file))
                            {
                                List<StringEntry> xmlOverride = new List<StringEntry>();
                                ScanFile(ref xmlOverride, file);

                                // Directory.GetFiles already prefixes the searched folder, and
                                // GetFullPath below turns a relative folder into an absolute
                                // result.
                                string path = Path.GetDirectoryName(file);

                                retValue = Path.Combine(path, xmlOverride.Find(x => x.Name == "/VELSATO_GlobalConfigDev/BaseFile").GetValueString());
                                retValue = Path.GetFullPath(retValue);
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                retValue = string.Empty;
            }
            return retValue;
        }

        public static bool CheckForOverloadConfigFile(string path)
        {
            bool retValue = false;
            // Unlike IsOverloadConfigFile, this requires the name prefix and the .xml extension
            // and does not look at BaseFile; a missing directory throws here because nothing
            // catches it.
            retValue = Directory.EnumerateFiles(path, "GlobalConfigEx*.xml", SearchOption.TopDirectoryOnly).Count() > 0;
            return retValue;
        }

        public static string GetBaseGlobalConfig(List<StringEntry> xmlOverride, string basePath)
        {
            string retValue = string.Empty;
            try
            {
                // Find returns the first match, so when several override files are merged, the
                // BaseFile of whichever file was enumerated first is used.
                string baseFile = xmlOverride.Find(x => x.Name == "/VELSATO_GlobalConfigDev/BaseFile").GetValueString();
                string baseFilePath = Path.Combine(basePath, baseFile);
                baseFilePath = Path.GetFullPath(baseFilePath);
                retValue = TextFile.ReadAllFromFile(baseFilePath);
            }
            catch
            {
                retValue = string.Empty;
            }
            return retValue;
        }

        public static string GetInstanceNameFromCollectedConfig(string path)
        {
            string config = GetCollectedConfig(path);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.InnerXml = config;
            // With no catch here, a failed parse or a missing TerminalName element (null from
            // SelectSingleNode) raises an exception in the caller.
            return doc.SelectSingleNode(".//TerminalName").InnerText;
        }

        public static string GetCollectedConfig(string path)
        {
            string retValue = string.Empty;
            try
            {
                // The argument may be a file or a folder; for a file such as C:\cfg\app.exe, the
                // search happens in C:\cfg.
                string basePath = Path.GetDirectoryName(path);
                if(Directory.Exists(path))
                {
                    basePath = path;
                }
                // Without any override file, the result stays empty instead of returning the base
                // config unchanged.
                if (CheckForOverloadConfigFile(basePath))
                {
                    List<StringEntry> xmlOverride = OverloadConfigToStringList(basePath);
                    
                    string baseConfig = GetBaseGlobalConfig(xmlOverride, basePath);

                    XmlDocument newConfig = new XmlDocument();
                    newConfig.XmlResolver = null;
                    newConfig.InnerXml = baseConfig;
                    // Entries apply in list order, so when two override files set the same path,
                    // the later one's value is the one kept.
                    foreach(StringEntry node in xmlOverride)
                    {
                        try
                        {
                            // Maps /VELSATO_GlobalConfigDev/Net/Port to
                            // //VELSATO_GlobalConfig/Net/Port; entries with no matching node in
                            // the base are skipped by the empty catch.
                            newConfig.SelectSingleNode(node.Name.Replace("/VELSATO_GlobalConfigDev", "//VELSATO_GlobalConfig")).InnerText = node.GetValueString();
                        }
                        catch
                        {

                        }

                    }
                    retValue = newConfig.InnerXml;
                }
            }
            catch
            {
                retValue = string.Empty;
            }
            return retValue;
        }

        /// <summary>
        /// Entries from every matching file go into one list in enumeration order, and duplicate
        /// paths are kept.
        /// </summary>
        private static List<StringEntry> OverloadConfigToStringList(string basePath)
        {
            List<StringEntry> xmlOverride = new List<StringEntry>();
            foreach (string file in Directory.EnumerateFiles(basePath, "GlobalConfigEx*.xml", SearchOption.TopDirectoryOnly))
            {
                ScanFile(ref xmlOverride, file);
            }
            return xmlOverride;
        }

        private static void ScanFile(ref List<StringEntry> xmlOverride, string Filename)
        {
            string xml = TextFile.ReadAllFromFile(Filename, Encoding.UTF8);
            XmlDocument document = new XmlDocument();
            // With no resolver set, the document does not fetch external resources it references.
            document.XmlResolver = null;
            document.InnerXml = xml;
            ScanXmlToText(document.DocumentElement, ref xmlOverride);
        }

        private static void ScanXmlToText(XmlNode parent, ref List<StringEntry> xmlOverride)
        {
            if (xmlOverride == null) xmlOverride = new List<StringEntry>();
            foreach (XmlNode node in parent.ChildNodes)
            {
                // Only text nodes become entries, keyed by their parent element's path, so
                // <Net><Port>80</Port></Net> under the root gives
                // ("/VELSATO_GlobalConfigDev/Net/Port", "80"); attributes never appear because
                // ChildNodes excludes them, and CDATA or comment nodes recurse without adding
                // anything.
                if (node.NodeType == XmlNodeType.Text)
                {
                    xmlOverride.Add(new StringEntry(GetXPathToNode(node.ParentNode),node.InnerText));
                }
                else
                {
                    ScanXmlToText(node,ref xmlOverride);
                }
            }
        }

        private static string GetXPathToNode(XmlNode node)
        {
            if (node.NodeType == XmlNodeType.Attribute)
            {
                // attributes have an OwnerElement, not a ParentNode; also they have     
                // to be matched by name, not found by position    
                return String.Format(
                    "{0}/@{1}",
                    GetXPathToNode(((XmlAttribute)node).OwnerElement),
                    node.Name
                );
            }

            if (node.ParentNode == null)
            {
                // the only node with no parent is the root node, which has no path     
                return "";
            }
            // Paths carry no position index, so same-named siblings share one path and a later
            // SelectSingleNode on it only reaches the first of them.
            return String.Format("{0}/{1}", GetXPathToNode(node.ParentNode), node.Name);
        }
    }
}
