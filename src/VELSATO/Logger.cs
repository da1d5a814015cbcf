using System;
using System.IO;

namespace VELSATO
{
  /// <summary>
  /// Class to handle Logged Outputs and write them to a File.
  /// </summary>
  public class Logger
  {
    /// <summary>
    /// Errors Returned in Loggig Actions.
    /// Error with Filewrite or NoFileName given!
    /// </summary>
    public enum LogErrors
    {
      /// <summary>
      /// No Error
      /// </summary>
      NoError = 0,
      /// <summary>
      /// Error with Filewrite
      /// </summary>
      FileWriteError = -1,
      /// <summary>
      /// noFilename given!
      /// </summary>
      NoFileNameError = FileWriteError
    }

    // Filename
    private string _FileName;
    private StreamWriter swLogger;
    /// <summary>
    /// With true, the writer stays open between calls and entries may stay buffered until
    /// StopLogging closes it.
    /// </summary>
    private bool _KeepLogFileOpen = true;
    private bool _AppendToLogFile = true;

    /// <summary>
    /// Path and Filename of Log-File
    /// </summary>
    public string FileName
    {
      get { return _FileName; }
      set { _FileName = value;  }
    }

    /// <summary>
    /// Flag to keep the LogFile open for more Access, 
    /// otherwise File will be closed emidient.
    /// </summary>
    public bool KeepLogFileOpen
    {
      get { return _KeepLogFileOpen; }
      set { _KeepLogFileOpen = value; }
    }

    /// <summary>
    /// Flag, if true => Erases Logfile before new Logging Session.
    /// If false, the Logs a appendend to the Logfile.
    /// </summary>

    public bool AppendToLogFile
    {
      get { return _AppendToLogFile; }
      set { _AppendToLogFile = value; }
    }

    /// <summary>
    /// Logging an entry to the Logfile.
    /// To set Filename or Logging File Path, see .FileName !
    /// </summary>
    /// <param name="strLogEntry">String Content, the Text to Log.</param>
    /// <returns>0: OK </returns>
    public int LogToFile(string strLogEntry)
    {
      // A null FileName is not caught here; the StreamWriter constructor throws and the catch
      // reports -1.
      if(_FileName == "")
      {
        return (int)LogErrors.NoFileNameError;
      }

      try
      {
        if (swLogger == null)
        {
          // The file is opened lazily on the first write; AppendToLogFile true appends, false
          // truncates when it is opened.
          swLogger = new StreamWriter(_FileName, _AppendToLogFile);
        }
        swLogger.WriteLine(strLogEntry);
        if (!_KeepLogFileOpen)
        {
          swLogger.Dispose();
          swLogger = null;
        }
        return (int)LogErrors.NoError;
      }
      catch
      {
        return (int)LogErrors.FileWriteError;
      }
    }

    /// <summary>
    /// Logging an entry to the Logfile.
    /// This function also adds Time-Stamp [DateTime.Now] convert it to String.
    /// To set Filename or Logging File Path, see .FileName !
    /// </summary>
    /// <param name="strLogEntry">String Content, the Text to Log.</param>
    /// <returns>0: OK,  -1: Error in File Write or No Filename given!</returns>
    public int LogToFile_Date(string strLogEntry)
    {
      // DateTime.Now is read four times, so the fields can come from different instants across a
      // second boundary. The date part uses the current culture's short date format. Example:
      // "…_09:05:03.007 :: text".
      string _Txt = DateTime.Now.ToShortDateString() + "_" +
           DateTime.Now.Hour.ToString("D02") + ":" +
      DateTime.Now.Minute.ToString("D02") + ":" +
      DateTime.Now.Second.ToString("D02") + "." +
      DateTime.Now.Millisecond.ToString("D03") + " :: " +
      strLogEntry;

      return LogToFile(_Txt);
    }

    /// <summary>
    /// Stop Logging and Close LogFile;
    /// </summary>
    public void StopLogging()
    {
      if (swLogger != null)
      {
        try
        {
          // Close flushes buffered entries; errors while closing are ignored.
          if(swLogger.BaseStream != null) swLogger.Close();
        }
        catch { }

        swLogger = null;
      }
    }
  }

}
