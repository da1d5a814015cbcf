/*
 * Converts settings from an application's exe.config file into the sectioned global configuration
 * XML and loads the result into an XMLConfig. OldNames and NewNames are matched by index: entry i
 * of NewNames gives the new element name and the target list for old setting i, and an empty
 * target drops that setting. ConvertToGlobalConfig scans the file and puts each recognised value
 * into one of twelve per-section lists. It then calls ListsToGlobalConfigXml, which writes those
 * lists as nested elements into a memory stream and has NewConfig read from that stream. The lists
 * belong to the instance and only the finalizer clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using VELSATO.Files;

namespace VelleRix
{
    /// <summary>
    /// OldNames and NewNames must keep the same length and order, because the index found in
    /// OldNames is used to read NewNames; inserting into one array without the other shifts every
    /// later mapping.
    /// </summary>
    public class ExeConfigConverter
    {
        // Array mit allen Applikationsnamen (original)
        public static readonly string[] OldNames = {
				"OhneRahmen",
				"Hintergrundbild",
				"LogfileName",
				"MifareKeyB1",
				"MarsEraseStartX",
				"MarsEraseEndX",
				"MarsEraseStartY",
				"MarsEraseEndY",
				"Wartezeit",
				"TestIdBenutzen",
				"WebserviceBenutzen",
				"TestMifareId",
				"ODBCVerbindung",
				"SelectKommando",
				"SpaltennameDatum",
				"SpaltennameFlag",
				"SpaltennameMensa",
				"UpdateCommand1",
				"UpdateCommand2",
				"Benutzername",
				"Kennwort",
				"GültigkeitUniMars_uniWebservice_UnicardServiceV2",
				"TextXPosition",
				"TextYPosition",
				"TextXZoom",
				"TextYZoom",
				"TextPitch",
				"Schnittstelle",
				"Text180GradRotieren",
				"Schnelleinzug",
				"MifareGuetigkeitSchreiben",
				"WartenBeiStart",
				"BrinetorMode",
				"SpaltennameBibliothek",
				"MifareKeyA4",
				"Unicode",
				"TextUngueltig",
				"SmartPrinterPort",
				"Kontaktoffset",
				"Lagekontrolle",
				"LageWert1Min",
				"LageWert1Max",
				"LageWert2Min",
				"LageWert2Max",
				"LageWert3Min",
				"LageWert3Max",
				"LageWert4Min",
				"LageWert4Max",
				"LageWert5Min",
				"LageWert5Max",
				"Unbefristet",
				// LegicBlock
				"LegicBenutzen",
				"LegicSchnittstelle",

				"ReaderName",
				"MifareKeyB"
			};


        // Array mit neuen Applikationsnamen
        public static List<SingleXmlElement> NewNames = new List<SingleXmlElement> {
                new SingleXmlElement("ShowWindowBorder",    "_ValidationApp"),  // OhneRahmen
                new SingleXmlElement("BackgroundImage",     "_ValidationApp"),  // Hintergrundbild
                new SingleXmlElement("LogfileName",         "_ValidationApp"),  // LogfileName
                new SingleXmlElement("MifareKeyB1",         "_Mifare"),         // MifareKeyB1
                new SingleXmlElement("EraseXStart",         "_EA"),             // MarsEraseStartX
                new SingleXmlElement("EraseXEnd",           "_EA"),             // MarsEraseEndX
                new SingleXmlElement("EraseYStart",         "_EA"),             // MarsEraseStartY
                new SingleXmlElement("EraseYEnd",           "_EA"),             // MarsEraseEndY
                new SingleXmlElement("",                    ""),                // Wartezeit
                new SingleXmlElement("",                    ""),                // TestIdBenutzen
                new SingleXmlElement("",                    ""),                // WebserviceBenutzen
                new SingleXmlElement("TestId",              "_ValidationApp"),  // TestMifareId
                new SingleXmlElement("ODBC_ConnectionName", "_OdbcConfig"),     // ODBCVerbindung
                new SingleXmlElement("ODBC_Command",        "_OdbcConfig"),     // SelectKommando
                new SingleXmlElement("",                    ""),                // SpaltennameDatum
                new SingleXmlElement("CardStateColumnName", "_OdbcConfig"),     // SpaltennameFlag
                new SingleXmlElement("MensaColumnName",     "_OdbcConfig"),     // SpaltennameMensa
                new SingleXmlElement("SetDbData",           "_OdbcConfig"),     // UpdateCommand1
                new SingleXmlElement("",                    ""),                // UpdateCommand2
                new SingleXmlElement("WebUser",             "_WebService"),     // Benutzername
                new SingleXmlElement("WebPwd",              "_WebService"),     // Kennwort
                new SingleXmlElement("WebUrl",              "_WebService"),     // GültigkeitUniMars_uniWebservice_UnicardServiceV2
                new SingleXmlElement("XPos",                "_TF"),             // TextXPosition
                new SingleXmlElement("YPos",                "_TF"),             // TextYPosition
                new SingleXmlElement("TextXZoom",           "_TF"),             // TextXZoom
                new SingleXmlElement("TextYZoom",           "_TF"),             // TextYZoom
                new SingleXmlElement("TextPitch",           "_TF"),             // TextPitch
                new SingleXmlElement("",                    ""),    // Schnittstelle
                new SingleXmlElement("Rotate180Degrees",    "_TF"),             // Text180GradRotieren
                new SingleXmlElement("",                    ""),    // Schnelleinzug
                new SingleXmlElement("WriteExpireDateToChip", "_Mifare"),        // MifareGuetigkeitSchreiben
                new SingleXmlElement("",                    ""),    // WartenBeiStart
                new SingleXmlElement("",                    ""),    // BrinetorMode
                new SingleXmlElement("",                    ""),    // SpaltennameBibliothek
                new SingleXmlElement("MifareKeyA4",         "_Mifare"),         // MifareKeyA4
                new SingleXmlElement("UniCode",             "_Customer"),       // Unicode
                new SingleXmlElement("TextInvalid",         "_Customer"),       // TextUngueltig
                new SingleXmlElement("PortNr",              "_PrinterSmart"),   // SmartPrinterPort
                new SingleXmlElement("ChipReaderPos",       "_PrinterSmart"),   // Kontaktoffset
                new SingleXmlElement("UseDD",               "_PrinterSmartDD"), // Lagekontrolle
                new SingleXmlElement("DD_Val1_Min",         "_PrinterSmartDD"), // LageWert1Min
                new SingleXmlElement("DD_Val1_Max",         "_PrinterSmartDD"), // LageWert1Max
                new SingleXmlElement("DD_Val2_Min",         "_PrinterSmartDD"), // LageWert2Min
                new SingleXmlElement("DD_Val2_Max",         "_PrinterSmartDD"), // LageWert2Max
                new SingleXmlElement("DD_Val3_Min",         "_PrinterSmartDD"), // LageWert3Min
                new SingleXmlElement("DD_Val3_Max",         "_PrinterSmartDD"), // LageWert3Max
                new SingleXmlElement("DD_Val4_Min",         "_PrinterSmartDD"), // LageWert4Min
                new SingleXmlElement("DD_Val4_Max",         "_PrinterSmartDD"), // LageWert4Max
                new SingleXmlElement("DD_Val5_Min",         "_PrinterSmartDD"), // LageWert5Min
                new SingleXmlElement("DD_Val5_Max",         "_PrinterSmartDD"), // LageWert5Max
                new SingleXmlElement("ConvertedCardText",   "_CustomerUL"),     // Unbefristet
                new SingleXmlElement("",                    ""),        // LegicBenutzen
                new SingleXmlElement("PortNr",              "_Legic"),  // LegicSchnittstelle
                new SingleXmlElement("",                    ""),        // ReaderName
                new SingleXmlElement("MifareKeyB1",         "_Mifare")  // MifareKeyB
            };

        /// <summary>
        /// One list per target section, named to match the Value strings in NewNames;
        /// ConvertToGlobalConfig fills these lists and ListsToGlobalConfigXml writes them out.
        /// </summary>
        private List<SingleXmlElement> _WebService;
        /// <summary>
        /// No NewNames entry targets _PrinterMars, so this list stays empty and MarsConfig receives
        /// only the _EA and _TF values.
        /// </summary>
        private List<SingleXmlElement> _PrinterMars;
        private List<SingleXmlElement> _PrinterSmart;
        private List<SingleXmlElement> _PrinterSmartDD;
        private List<SingleXmlElement> _Mifare;
        private List<SingleXmlElement> _Customer;
        private List<SingleXmlElement> _CustomerUL;
        private List<SingleXmlElement> _ValidationApp;
        private List<SingleXmlElement> _OdbcConfig;
        private List<SingleXmlElement> _Legic;
        /// <summary>
        /// _EA is written into both MarsConfig and SmartConfig, and _TF into ValidityText and
        /// InvalidText of each, so every _EA value appears twice in the output and every _TF value
        /// four times.
        /// </summary>
        private List<SingleXmlElement> _EA;
        private List<SingleXmlElement> _TF;

        /// <summary>
        /// error codes that can be returned as negative values
        /// </summary>
        public enum ErrorCodes
        {
            /// <summary>
            /// The codes are negative so that callers can treat 0 as success; ConvertToGlobalConfig
            /// returns FILE_NOT_FOUND when the input file is missing.
            /// </summary>
            FILE_NOT_FOUND = -1,
            PARAM_NOT_FOUND = -2,
            PARAM_UNKNOWN = -3
        }

        /// <summary>
        /// A name/value pair: in NewNames, Value names the target list, while in the section lists
        /// it holds the setting value read from the file.
        /// </summary>
        public class SingleXmlElement
        {
            private string _Name;
            private string _Value;

            public string Name { get { return _Name; } set { _Name = value; } }
            public string Value { get { return _Value; } set { _Value = value; } }

            public SingleXmlElement(string name, string value)
            {
                _Name = name;
                _Value = value;
            }
        }

        /// <summary>
        /// Every list starts empty and must not be null, because the conversion and Clear use the
        /// lists without checks.
        /// </summary>
        public ExeConfigConverter()
        {
            _WebService = new List<SingleXmlElement>();
            _PrinterMars = new List<SingleXmlElement>();
            _PrinterSmart = new List<SingleXmlElement>(); 
            _PrinterSmartDD = new List<SingleXmlElement>();
            _Mifare = new List<SingleXmlElement>();
            _Customer = new List<SingleXmlElement>(); 
            _CustomerUL = new List<SingleXmlElement>();
            _ValidationApp = new List<SingleXmlElement>();
            _OdbcConfig = new List<SingleXmlElement>();
            _Legic = new List<SingleXmlElement>();
            _EA = new List<SingleXmlElement>();
            _TF = new List<SingleXmlElement>();
        }

        /// <summary>
        /// The finalizer empties the lists and drops the references to them.
        /// </summary>
        ~ExeConfigConverter()
        {
            Clear();
            _WebService = null;
            _PrinterMars = null;
            _PrinterSmart = null;
            _PrinterSmartDD = null;
            _Mifare = null;
            _Customer = null;
            _CustomerUL = null;
            _ValidationApp = null;
            _OdbcConfig = null;
            _Legic = null;
            _EA = null;
            _TF = null;
        }

        /// <summary>
        /// Sets each entry to null and then clears each list, leaving all twelve lists empty.
        /// </summary>
        private void Clear()
        {
            for (int idx = 0; idx < _WebService.Count; idx++) _WebService[idx] = null;
            _WebService.Clear();
            for (int idx = 0; idx < _PrinterMars.Count; idx++) _PrinterMars[idx] = null;
            _PrinterMars.Clear();
            for (int idx = 0; idx < _PrinterSmart.Count; idx++) _PrinterSmart[idx] = null;
            _PrinterSmart.Clear();
            for (int idx = 0; idx < _PrinterSmartDD.Count; idx++) _PrinterSmartDD[idx] = null;
            _PrinterSmartDD.Clear();
            for (int idx = 0; idx < _Mifare.Count; idx++) _Mifare[idx] = null;
            _Mifare.Clear();
            for (int idx = 0; idx < _Customer.Count; idx++) _Customer[idx] = null;
            _Customer.Clear();
            for (int idx = 0; idx < _CustomerUL.Count; idx++) _CustomerUL[idx] = null;
            _CustomerUL.Clear();
            for (int idx = 0; idx < _ValidationApp.Count; idx++) _ValidationApp[idx] = null;
            _ValidationApp.Clear();
            for (int idx = 0; idx < _OdbcConfig.Count; idx++) _OdbcConfig[idx] = null;
            _OdbcConfig.Clear();
            for (int idx = 0; idx < _Legic.Count; idx++) _Legic[idx] = null;
            _Legic.Clear();
            for (int idx = 0; idx < _EA.Count; idx++) _EA[idx] = null;
            _EA.Clear();
            for (int idx = 0; idx < _TF.Count; idx++) _TF[idx] = null;
            _TF.Clear();
        }

        /// <summary>
        /// reads the exe.config file and fills global list
        /// </summary>
        /// <param name="Filename">name (includes path) of input file</param>
        /// <param name="NewConfig">configuration that receives the converted values</param>
        public int ConvertToGlobalConfig(string Filename, ref XMLConfig NewConfig)
        {
            // Returns 0 on success, or a negative ErrorCodes value.
            int RetVal = 0;

            // A missing file returns -1 without reading anything or touching NewConfig.
            if (File.Exists(Filename))
            {
                XmlReader reader = XmlReader.Create(Filename);
                // Scans every node; the only elements used are those with a name attribute that
                // matches an OldNames entry and a value descendant holding the setting, for
                // example an element with name="TextPitch" and a child value element.
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Only element nodes are inspected for attributes; every other node
                            // type falls through the switch.
                            if (reader.HasAttributes)
                            {
                                while (reader.MoveToNextAttribute())
                                {
                                    // Only the attribute called name is compared, and the match is
                                    // exact and case-sensitive, so "textpitch" matches nothing.
                                    if (reader.Name == "name")
                                    {
                                        // search for parameter name
                                        for (int idx = 0; idx < OldNames.Length; idx++)
                                        {
                                            // The break below ends the search at the first match,
                                            // so idx is the position used to look up NewNames.
                                            if (OldNames[idx] == reader.Value)
                                            {
                                                string tmpValue;
                                                // Moves from the attribute back to the owning
                                                // element, so that the search for the value child
                                                // starts from there.
                                                reader.MoveToElement();
                                                // ReadToDescendant moves to the first value element
                                                // inside the current element, and ReadString then
                                                // returns its text.
                                                reader.ReadToDescendant("value");
                                                tmpValue = reader.ReadString();
                                                // Booleans in any casing are lowered, so "True"
                                                // becomes "true" and "FALSE" becomes "false"; all
                                                // other values keep their casing.
                                                if(tmpValue.ToLower()=="true") tmpValue = tmpValue.ToLower();
                                                if(tmpValue.ToLower()=="false") tmpValue = tmpValue.ToLower();
                                                // add to corresponding list
                                                switch (NewNames[idx].Value)
                                                {
                                                    case "_WebService":
                                                        _WebService.Add(new SingleXmlElement(NewNames[idx].Name, tmpValue));
                                                        break;
                                                    case "_Mifare":
                                                        // MifareKeyB1 and MifareKeyB both map to MifareKeyB1
                                                        // in this list, so a file that holds both settings
                                                        // yields two MifareKeyB1 elements.
                                                        _Mifare.Add(new SingleXmlElement(NewNames[idx].Name, tmpValue));
                                                        break;
                                                    case "_Customer":
                                                        _Customer.Add(new SingleXmlElement(NewNames[idx].Name, tmpValue));
                                                        break;
                                                    case "_CustomerUL":
                                                        _CustomerUL.Add(new SingleXmlElement(NewNames[idx].Name, tmpValue));
                                                        break;
                                                    case "_PrinterMars":
                                                        _PrinterMars.Add(new SingleXmlElement(NewNames[idx].Name, tmpValue));
                                                        break;
                                                    case "_PrinterSmart":
                                                        _PrinterSmart.Add(new SingleXmlElement(NewNames[idx].Name, tmpValue));
                                                        break;
                                                    case "_PrinterSmartDD":
                                                        _PrinterSmartDD.Add(new SingleXmlElement(NewNames[idx].Name, tmpValue));
                                                        break;
                                                    case "_ValidationApp":
                                                        _ValidationApp.Add(new SingleXmlElement(NewNames[idx].Name, tmpValue));
                                                        break;
                                                    case "_OdbcConfig":
                                                        _OdbcConfig.Add(new SingleXmlElement(NewNames[idx].Name, tmpValue));
                                                        break;
                                                    case "_Legic":
                                                        _Legic.Add(new SingleXmlElement(NewNames[idx].Name, tmpValue));
                                                        break;
                                                    case "_EA":
                                                        _EA.Add(new SingleXmlElement(NewNames[idx].Name, tmpValue));
                                                        break;
                                                    case "_TF":
                                                        _TF.Add(new SingleXmlElement(NewNames[idx].Name, tmpValue));
                                                        break;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
                // The lists are written only after the whole file is read, so the section order in
                // the output is fixed by ListsToGlobalConfigXml and does not depend on the input.
                // Because the lists are not cleared here, a second call on the same instance
                // writes the earlier entries again as well.
                reader.Close();
                ListsToGlobalConfigXml(ref NewConfig);
            }
            else RetVal = (int)ErrorCodes.FILE_NOT_FOUND;
            return (RetVal);
        }

        /// <summary>
        /// adds the lists to (new) global xml file
        /// </summary>
        /// <param name="NewConfig">configuration that is read from the generated xml</param>
        private void ListsToGlobalConfigXml(ref XMLConfig NewConfig)
        {
            // UTF-8 output; CloseOutput set to false keeps the MemoryStream open after
            // writer.Close, so the stream can be rewound and read below.
            XmlWriterSettings Settings = new XmlWriterSettings();
            Settings.Encoding = Encoding.UTF8;
            Settings.CloseOutput = false;

            MemoryStream ms = new MemoryStream();

            XmlWriter writer = XmlWriter.Create(ms, Settings);

            writer.WriteStartDocument();
            // Root element, which also declares the xsi and xsd namespace prefixes.
            writer.WriteStartElement("VELSATO_GlobalConfig");
            writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");

            // write webservice config
            writer.WriteStartElement("WebServiceConfig");
            // Each entry becomes one child element named after Name with the value as its text,
            // for example a WebUrl element under WebServiceConfig.
            foreach (SingleXmlElement tmp in _WebService) { writer.WriteElementString(tmp.Name, tmp.Value); }
            writer.WriteEndElement();

            // write mifare config
            writer.WriteStartElement("MifareConfig");
            foreach (SingleXmlElement tmp in _Mifare) { writer.WriteElementString(tmp.Name, tmp.Value); }
            writer.WriteEndElement();

            // write validation app config
            writer.WriteStartElement("ValidationAppConfig");
            foreach (SingleXmlElement tmp in _ValidationApp) { writer.WriteElementString(tmp.Name, tmp.Value); }
            writer.WriteEndElement();

            // write customer config
            writer.WriteStartElement("CustomerConfig");
            // CustomerConfig is left open here: UnlimitedCard is written as its child, and the
            // second WriteEndElement after it closes CustomerConfig.
            foreach (SingleXmlElement tmp in _Customer) { writer.WriteElementString(tmp.Name, tmp.Value); }

            // write unlimited Card Config
            writer.WriteStartElement("UnlimitedCard");
            foreach (SingleXmlElement tmp in _CustomerUL) { writer.WriteElementString(tmp.Name, tmp.Value); }
            writer.WriteEndElement();

            // Closes CustomerConfig.
            writer.WriteEndElement();

            // write mars config
            writer.WriteStartElement("MarsConfig");
            // MarsConfig holds the _PrinterMars values, then the _EA erase-area values, then the
            // same _TF text settings under both ValidityText and InvalidText.
            foreach (SingleXmlElement tmp in _PrinterMars) { writer.WriteElementString(tmp.Name, tmp.Value); }
            foreach (SingleXmlElement tmp in _EA) { writer.WriteElementString(tmp.Name, tmp.Value); }
            writer.WriteStartElement("ValidityText");
            foreach (SingleXmlElement tmp in _TF) { writer.WriteElementString(tmp.Name, tmp.Value); }
            writer.WriteEndElement();
            writer.WriteStartElement("InvalidText");
            foreach (SingleXmlElement tmp in _TF) { writer.WriteElementString(tmp.Name, tmp.Value); }
            writer.WriteEndElement();

            writer.WriteEndElement();

            // write smart printer config
            writer.WriteStartElement("SmartConfig");
            // SmartConfig first writes the printer port and chip reader position, then repeats the
            // _EA and _TF blocks of MarsConfig, and adds DD_Settings last.
            foreach (SingleXmlElement tmp in _PrinterSmart) { writer.WriteElementString(tmp.Name, tmp.Value); }
            foreach (SingleXmlElement tmp in _EA) { writer.WriteElementString(tmp.Name, tmp.Value); }
            writer.WriteStartElement("ValidityText");
            foreach (SingleXmlElement tmp in _TF) { writer.WriteElementString(tmp.Name, tmp.Value); }
            writer.WriteEndElement();
            writer.WriteStartElement("InvalidText");
            foreach (SingleXmlElement tmp in _TF) { writer.WriteElementString(tmp.Name, tmp.Value); }
            writer.WriteEndElement();
            // DD_Settings holds the UseDD flag and the five min/max value pairs.
            writer.WriteStartElement("DD_Settings");
            foreach (SingleXmlElement tmp in _PrinterSmartDD) { writer.WriteElementString(tmp.Name, tmp.Value); }
            writer.WriteEndElement();
            writer.WriteEndElement();

            // writer odbc config
            writer.WriteStartElement("OdbcConfig");
            foreach (SingleXmlElement tmp in _OdbcConfig) { writer.WriteElementString(tmp.Name, tmp.Value); }
            writer.WriteEndElement();

            // legic
            writer.WriteStartElement("LegicConfig");
            // Legic receives only its port number; LegicBenutzen has no target and is dropped.
            foreach (SingleXmlElement tmp in _Legic) { writer.WriteElementString(tmp.Name, tmp.Value); }
            writer.WriteEndElement();

            // Closes the root element.
            writer.WriteEndElement();

            writer.WriteEndDocument();
            // Close flushes the writer into ms, so the stream holds the complete document before
            // it is read.
            writer.Close();

            // Rewinds the stream so that ReadFromStream starts at the first byte.
            ms.Position = 0;
            // Any exception from ReadFromStream is caught, and NewConfig is written to a fixed
            // file path instead; the caller is not told, and ConvertToGlobalConfig still returns
            // 0.
            try
            {
                NewConfig.ReadFromStream(ref ms);
            }
            catch
            {
                NewConfig.WriteToFile(@"c:\Hallo.xml");
            }
        }
    }
}
