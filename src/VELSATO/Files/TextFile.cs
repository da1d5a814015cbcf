using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace VELSATO.Files
{
  /// <summary>
  /// Static File-Providing Class
  /// </summary>
  public static class TextFile
  {
    /// <summary>
    /// Writes a String with the given fileopen mode to file
    /// </summary>
    /// <param name="strText"></param>
    /// <param name="strFileName"></param>
    /// <param name="fmMode"></param>
    /// <returns></returns>
    public static bool WriteToFile(string strText, string strFileName, System.IO.FileMode fmMode)
    {
      bool _retVal = true;
      FileStream _fStream = null;
      StreamWriter _sw = null;
      try
      {
        // The FileMode decides the behaviour: Append adds text, while Open writes over the start
        // of the file without truncating it, leaving old bytes at the end when the new text is
        // shorter.
        _fStream = new FileStream(strFileName, fmMode);
        _sw = new StreamWriter(_fStream);
        _sw.Write(strText);
      }
      catch
      {
        _retVal = false;
      }
      finally
      {
        if (_sw != null)
        {
          // Closing the writer also closes the FileStream; the second Close and Dispose are
          // harmless.
          _sw.Close();
          _sw.Dispose();
        }
        if (_fStream != null)
        {
          _fStream.Close();
          _fStream.Dispose();
        }
      }
      return _retVal;
    }

    /// <summary>
    /// Writes a String with the supplied Encoding and the given fileopen mode to file
    /// </summary>
    /// <param name="strText"></param>
    /// <param name="strFileName"></param>
    /// <param name="fmMode"></param>
    /// <param name="enc"></param>
    /// <returns></returns>
    public static bool WriteToFile(string strText, string strFileName, System.IO.FileMode fmMode, Encoding enc)
    {
      bool _retVal = true;
      FileStream _fStream = null;
      StreamWriter _sw = null;
      try
      {
        _fStream = new FileStream(strFileName, fmMode);
        _sw = new StreamWriter(_fStream, enc);
        _sw.Write(strText);
      }
      catch
      {
        _retVal = false;
      }
      finally
      {
        if (_sw != null)
        {
          _sw.Close();
          _sw.Dispose();
        }
        if (_fStream != null)
        {
          _fStream.Close();
          _fStream.Dispose();
        }
      }
      return _retVal;
    }

    /// <summary>
    /// Reads string content from file and concats them with NO line-break.
    /// </summary>
    /// <param name="strText"></param>
    /// <param name="strFileName"></param>
    public static void ReadFromFile(ref string strText, string strFileName)
    {
      // Created outside the try, so a missing file throws to the caller instead of being
      // swallowed.
      StreamReader sReader = new StreamReader(strFileName);
      try
      {
        strText = "";
        do
        {
          // Line breaks are dropped, so "a" and "b" on two lines give "ab". An empty file adds one
          // null, leaving "".
          strText += sReader.ReadLine();
        }
        while (!sReader.EndOfStream);
        sReader.Close();
      }
      catch
      {
      }
      finally
      {
        sReader.Dispose();
      }
    }

    /// <summary>
    /// Reads content from an file and saves it with line independed line break.
    /// </summary>
    /// <param name="strText">String output reference</param>
    /// <param name="strFileName">Filename including path for reading</param>
    public static void ReadFromFileByLine(ref string strText, string strFileName)
    {
      StreamReader sReader = new StreamReader(strFileName);
      try
      {
        strText = "";
        do
        {
          // Every line, the last one included, gets a trailing CRLF whatever the file used.
          strText += sReader.ReadLine() + "\r\n";
        }
        while (!sReader.EndOfStream);
        sReader.Close();
      }
      catch
      {
      }
      finally
      {
        sReader.Dispose();
      }
    }

    /// <summary>
    /// Reads content from an file and saves it with line independed line break.
    /// </summary>
    /// <param name="strText">String output reference</param>
    /// <param name="strFileName">Filename including path for reading</param>
    public static void ReadFromFileByLine(ref List<string> strText, string strFileName)
    {
      // Opened before the list is reset, so a missing file throws and leaves the caller's list
      // untouched.
      StreamReader sReader = new StreamReader(strFileName);
      if (strText == null)
        strText = new List<string>();
      else
        strText.Clear();
      string _Line = "";
      try
      {
        _Line = "";
        do
        {
          _Line = sReader.ReadLine();
          // An empty file adds a single null entry, because the loop runs once before EndOfStream
          // is checked.
          strText.Add(_Line);
        }
        while (!sReader.EndOfStream);
        sReader.Close();
      }
      catch
      {
        strText.Clear();
      }
      finally
      {
        sReader.Dispose();
      }
    }

    /// <summary>
    /// Reads only the Last 'x' Txt from file
    /// </summary>
    /// <param name="strText">Output TxT</param>
    /// <param name="strFileName">Input from File</param>
    /// <param name="LineCount">Max Lines to Read</param>
    public static void ReadFromFileByLineDownsideUp(ref List<string> strText, string strFileName, uint LineCount)
    {
      StreamReader sReader = new StreamReader(strFileName);
      if (strText == null)
        strText = new List<string>();
      else
        strText.Clear();
      string _Line = "";
      try
      {
        do
        {
          _Line = sReader.ReadLine();
          strText.Add(_Line);
          // Keeps a sliding window of the last LineCount lines while streaming, in file order; a
          // LineCount of 0 still keeps one line, since only one is removed after each add.
          if(strText.Count > LineCount)
          {
            strText.RemoveAt(0);
          }
        }
        while (!sReader.EndOfStream);
        sReader.Close();
      }
      catch
      {
        strText.Clear();
      }
      finally
      {
        sReader.Dispose();
      }
    }

    /// <summary>
    /// Read all Data from an Text-File. Lines are concatenated without Seperator.
    /// </summary>
    /// <param name="strFileName">Path and Filename to read from</param>
    /// <returns>String of Text in file or NULL if not Successfull.</returns>
    public static string ReadAllFromFile(string strFileName)
    {
      string _retVal = "";
      StreamReader sReader = null;
      try
      {
        sReader = new StreamReader(strFileName);
        do
        {
          _retVal += sReader.ReadLine();
        }
        while (!sReader.EndOfStream);
        sReader.Close();
      }
      catch
      {
        // On any failure, including a missing file, null is returned, so callers must tell null
        // apart from "".
        if (_retVal != null) _retVal = "";
        _retVal = null;
      }
      finally
      {
        if (sReader != null)
          sReader.Dispose();
        sReader = null;
      }
      return _retVal;
    }

    public static string ReadAllFromFile(string strFileName, Encoding enc)
    {
      string _retVal = "";
      StreamReader sReader = null;
      try
      {
        sReader = new StreamReader(strFileName, enc);
        do
        {
          _retVal += sReader.ReadLine();
        }
        while (!sReader.EndOfStream);
        sReader.Close();
      }
      catch
      {
        if (_retVal != null) _retVal = "";
        _retVal = null;
      }
      finally
      {
        if (sReader != null)
          sReader.Dispose();
        sReader = null;
      }
      return _retVal;
    }

    /// <summary>
    /// Read all Data from an Text-File.
    /// </summary>
    /// <param name="strFileName">Path and Filename to read from</param>
    /// <returns>List of Lines in file or NULL if not Successfull.</returns>
    public static List<string> ReadFromFile(string strFileName)
    {
      List<string> _retVal = new List<string>();
      StreamReader sReader = null;
      try
      {
        sReader = new StreamReader(strFileName);
        do
        {
          _retVal.Add(sReader.ReadLine());
        }
        while (!sReader.EndOfStream);
        sReader.Close();
      }
      catch
      {
        // Returns null on failure instead of an empty list.
        if (_retVal != null) _retVal.Clear();
        _retVal = null;
      }
      finally
      {
        if (sReader != null)
          sReader.Dispose();
        sReader = null;
      }
      return _retVal;
    }

    public static void GetPathAndFilename(ref string strPathFilename, ref string strPath, ref string strFilename)
    {
      // Splits only on backslashes: "C:\a\b.txt" gives the path "C:\a\" with its trailing
      // separator and the file name "b.txt"; a name with no backslash gives an empty path.
      string[] tmp = strPathFilename.Split('\\');
      int n = tmp.Length;
      strPath = "";
      for (int i = 0; i < n - 1; i++)
      {
        strPath += tmp[i] + "\\";
      }
      strFilename = tmp[n - 1];
    }
  }
}
