using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;

namespace VELSATO
{
  /// <summary>
  /// Holds Record objects in insertion order and serializes them as a RECORDLIST root with one
  /// Record element per entry; reading back replaces the whole list.
  /// </summary>
  public class RecordList
  {
    private Logger _Log;
    private List<Record> _Records;

    /// <summary>
    /// Logger Write Logs
    /// </summary>
    public Logger Log
    {
      get { return _Log; }
      set { _Log = value; }
    }

    /// <summary>
    /// Records-List 
    /// </summary>
    public List<Record> Records
    {
      get { return _Records; }
      set { _Records = value; }
    }

    /// <summary>
    /// RecordsList Constructor
    /// </summary>
    public RecordList()
    {
      _Records = new List<Record>();
    }

    /// <summary>
    /// RecordsList Constr.
    /// </summary>
    /// <param name="item">Item to add Directly</param>
    public RecordList(Record item)
    {
      _Records = new List<Record>();
      _Records.Add(item);
    }

    /// <summary>
    /// Delete all Records on Delete-RecordList
    /// </summary>
    ~RecordList()
    {
      DeleteRecords();
      _Records = null;
    }

    /// <summary>
    /// Delete all Records out of RecordsArray 
    /// </summary>
    public virtual void DeleteRecords()
    {
      if(_Records != null)
      { 
        for(int i=0; i < _Records.Count; i++)
        { 
          _Records[i] = null; 
        }
        _Records.Clear();
      }
    }

    /// <summary>
    /// Add a Record to the Records-List 
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public virtual bool AddRecord(Record item)
    {
      _Records.Add(item);
      return true;
    }
    
    /// <summary>
    /// Returns all Records XML Data
    /// </summary>
    /// <param name="type">Output Format: RecordOutputType.XML,.CSV,.HTML,.LIST</param>
    /// <returns></returns>
    public virtual string GetXmlData(RecordOutputType type = RecordOutputType.XML)
    {
      // Plain concatenation, so each record copies the whole string built so far; cost grows
      // quadratically with the record count.
      string _Output = "";
      foreach (Record item in _Records)
      {
        // Each Record's own XML is wrapped here, so Record.GetXmlData must return only the child
        // elements, not its own Record tag.
        _Output += "<Record>";
        _Output += item.GetXmlData(type);
        _Output += "</Record>";
      }

      return _Output;
    }

    /// <summary>
    /// Returns all Records in Text-Data Format
    /// </summary>
    /// <param name="Seperator">Char Seperator to Seperate the Items i.e '|','+','!',...</param>
    /// <returns></returns>
    public virtual string GetTextData(char Seperator)
    {
      string _Output = "";
      int _Count = 0;
      foreach (Record item in _Records)
      {
        // The separator goes only between records: three records give "a|b|c", and an empty list
        // gives an empty string.
        if (_Count++ > 0) _Output += Seperator;
        _Output += item.GetTextData();
      }
      return _Output;
    }

    /// <summary>
    /// Saves the RecordList to a File 
    /// </summary>
    /// <param name="FileName">File Path and Filename</param>
    /// <param name="FormatXml">Flag Format Xml Output  (not yet implemented)</param>
    /// <returns>0: OK; -1: Error in File-Write!</returns>
    public virtual int SaveToFile(string FileName, bool FormatXml = false)
    {
      int _retval = 0;
      try
      {
        string _Content = GetXmlData(RecordOutputType.XML);
        // The root element is added here so the record fragments form a single well-formed
        // document before indenting.
        _Content = FormatXMLString("<RECORDLIST>" + _Content + "</RECORDLIST>");

        // CreateText overwrites any existing file with UTF-8 text.
        StreamWriter sw = File.CreateText(FileName);
        sw.Flush();
        sw.Write(_Content);
        sw.Close();
        sw.Dispose();
        sw = null;
      }
      catch (Exception ex)
      {
        // Any failure, including bad XML, ends here and returns -1; the message is cut to 250
        // characters by Logg.
        Logg("Exception beim schreiben in Datei! Message: " + ex.Message);
        _retval = -1;
      }
      return _retval;
    }

    /// <summary>
    /// Reads the Recordist from a File
    /// </summary>
    /// <param name="FileName">File Path and File Name</param>
    /// <returns>0: OK; -1: Error in File-Read!; -2: File not found</returns>
    public virtual int ReadFromFile(string FileName)
    {
      int _RetVal = 0;
      // The list is emptied before the file check, so a missing or unreadable file still leaves
      // Records empty.
      DeleteRecords();
      if (!File.Exists(FileName))
      {
        _RetVal = -2;
        return _RetVal;
      }
      try
      {

        string _ContentXml = File.ReadAllText(FileName);

        XmlDocument _Document = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched while parsing.
        _Document.XmlResolver = null;
        _Document.InnerXml = _ContentXml;

        XmlElement _Element = _Document.DocumentElement;

        // Get RecordList
        foreach (XmlNode RecordNode in _Element.ChildNodes)
        {
          Record _Record = new Record();
          // Get Record
          foreach (XmlNode _RecordEntry in RecordNode.ChildNodes)
          {
            RecordItem _Item = new RecordItem();
            _Item.Name = _RecordEntry.Name;
            // InnerText flattens any nested markup into one value string.
            _Item.Value = _RecordEntry.InnerText;
            _Record.AddRecordItem(_Item);
          }
          // This goes through the virtual AddRecord, so subclasses such as HistoryList apply their
          // own rules while loading.
          AddRecord(_Record);
        }
      }
      catch
      {
        _RetVal = -1;
      }
      return _RetVal;
    }

    /// <summary>
    /// Reads the RecordList from a XML String-Content !
    /// </summary>
    /// <param name="XMLStringData">XML Text Content</param>
    /// <returns>0: OK, -1: Error in Read</returns>
    public virtual int ReadFromString(string XMLStringData)
    {
      int _RetVal = 0;
      // Same parsing as ReadFromFile, but from a string; there is no -2 case here.
      DeleteRecords();
      try
      {
        XmlDocument _Document = new XmlDocument();
        _Document.XmlResolver = null;
        _Document.InnerXml = XMLStringData;

        XmlElement _Element = _Document.DocumentElement;

        // Get RecordList
        foreach (XmlNode RecordNode in _Element.ChildNodes)
        {
          Record _Record = new Record();
          // Get Record
          foreach (XmlNode _RecordEntry in RecordNode.ChildNodes)
          {
            RecordItem _Item = new RecordItem();
            _Item.Name = _RecordEntry.Name;
            _Item.Value = _RecordEntry.InnerText;
            _Record.AddRecordItem(_Item);
          }
          AddRecord(_Record);
        }
      }
      catch
      {
        _RetVal = -1;
      }
      return _RetVal;
    }

    /// <summary>
    /// Internal send to Log to File
    /// </summary>
    /// <param name="Message">Message</param>
    protected virtual void Logg(string Message)
    {
      // Logging is skipped silently when no Logger is set.
      if (_Log != null)
      {
        if (Message.Length > 250) Message = Message.Substring(0, 250);
        _Log.LogToFile_Date("RecordList :: " + Message);
      }
    }

    /// <summary>
    /// Format a String with XML outputs.
    /// Format is not the XHTML, but has right indent...
    /// </summary>
    /// <param name="XML">XML as string theat will be formatted</param>
    /// <returns></returns>
    private string FormatXMLString(string XML)
    {
      string _Formatted = "";
      MemoryStream memStr = new MemoryStream();
      // Unicode (UTF-16) is used for the memory stream, and the StreamReader below detects it from
      // the written byte order mark.
      XmlTextWriter xmlWriter = new XmlTextWriter(memStr, Encoding.Unicode);
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.XmlResolver = null;

      try
      {
        xmlDoc.LoadXml(XML);
        xmlWriter.Formatting = Formatting.Indented;
        // WriteContentTo writes the element tree without an XML declaration.
        xmlDoc.WriteContentTo(xmlWriter);
        xmlWriter.Flush();
        memStr.Flush();
        memStr.Position = 0;
        StreamReader sReader = new StreamReader(memStr);
        string formattedXml = sReader.ReadToEnd();
        _Formatted = formattedXml;
        sReader.Dispose();
        sReader = null;
        xmlDoc = null;
      }
      catch (XmlException)
      {
        memStr.Close();
        xmlWriter.Close();
        throw;
      }

      memStr.Close();
      xmlWriter.Close();

      return _Formatted;
    }
  }
}
