using System;
using System.IO;

namespace VELSATO
{
    /// <summary>
    /// Object to create a log file
    /// </summary>
    public class Logger
    {

        /// <summary>
        /// Stream writer to write log file.
        /// </summary>
        private StreamWriter swLogger;

        /// <summary>
        /// Name of the logging file.
        /// </summary>
        private string _FileName;

        /// <summary>
        /// Holst the log file open
        /// </summary>
        private bool _KeepLogFileOpen = true;

        /// <summary>
        /// Remove an existing log file and start from the beginning
		/// It is IMPORTANT to look at this setting in the context of 
		/// keepfileopen. It is ONLY used for the first creation of the file!
		/// Further usage will add more log.
        /// </summary>
        private bool _AppendToLogFile = true;

        #region Logger Properties

        #region LogFile
        /// <summary>
        /// Set / Get filename for access.
        /// </summary>
        public string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                _FileName = value;
            }
        }
        #endregion LogFile

        /// <summary>
        /// Holst the log file open
        /// </summary>
        public bool KeepLogFileOpen
        {
            get { return _KeepLogFileOpen; }
            set { _KeepLogFileOpen = value; }
        }

        /// <summary>
		/// Remove an existing log file and start from the beginning
		/// It is IMPORTANT to look at this setting in the context of 
		/// keepfileopen. It is ONLY used for the first creation of the file!
		/// Further usage will add more log.
        /// </summary>
        public bool AppendToLogFile
        {
            get { return _AppendToLogFile; }
            set { _AppendToLogFile = value; }
        }

        #endregion Logger Properties

        #region Logger Methods

        #region LogToFile
        /// <summary>
        /// Log strings to a file
        /// </summary>
        /// <param name="strLogEntry">Log entry string</param>
        /// <returns>LogErrors.NoError/LogErrors.FileWriteError/LogErrors.NoFileNameError</returns>
        public int LogToFile(string strLogEntry)
        {
            int bSuccess = (int)LogErrors.NoError;

            // Only the empty string is caught here. With a null name, the StreamWriter constructor
            // throws and the result is FileWriteError.
            if (_FileName == "")
            {
                return (int)LogErrors.NoFileNameError;
            }

            /* Write entry control */
            try
            {
                if (swLogger == null)
                {
                    // The append flag applies whenever a writer is created. When KeepLogFileOpen
                    // is false, a writer is created for every entry, so AppendToLogFile set to
                    // false leaves only the latest entry in the file.
                    swLogger = new StreamWriter(_FileName, _AppendToLogFile);
                }

                swLogger.WriteLine(strLogEntry);

                // Disposing after each entry flushes the line to disk. A writer kept open buffers
                // output until StopLogging or until its buffer fills.
                if (_KeepLogFileOpen == false)
                {
                    swLogger.Dispose();
                    swLogger = null;
                }
            }
            catch
            {
                // Any failure to open or write is reported as a code, never as an exception. A
                // writer that failed to write stays in place for the next call.
                bSuccess = (int)LogErrors.FileWriteError;
            }

            return bSuccess;
        }

        /// <summary>
        /// Log strings to a file with current date and time
        /// </summary>
        /// <param name="strLogEntry">Log entry string</param>
        /// <returns>LogErrors.NoError/LogErrors.FileWriteError/LogErrors.NoFileNameError</returns>
        public int LogToFile_Date(string strLogEntry)
        {
            int iErr = (int)VELSATO.Logger.LogErrors.NoError;

            // The date uses the current culture's short date format. For example, an entry reads
            // "<date>_14:05:09.007 :: text", with two-digit time fields and three-digit
            // milliseconds.
            iErr = this.LogToFile(DateTime.Now.ToShortDateString() + "_"
                                + DateTime.Now.Hour.ToString("D02") + ":"
                                + DateTime.Now.Minute.ToString("D02") + ":"
                                + DateTime.Now.Second.ToString("D02") + "."
                                + DateTime.Now.Millisecond.ToString("D03") + " :: "
                                + strLogEntry);
                
            return iErr;
        }
        #endregion LogToFile

        #region StopLogging
        /// <summary>
        /// Stops loggin and closes log file
        /// </summary>
        public void StopLogging()
        {
            // Closing flushes buffered lines. A later LogToFile opens the file again, using the
            // current AppendToLogFile setting.
            if (swLogger != null)
            {
                swLogger.Close();
                swLogger = null;
            }
        }

        #endregion StopLogging

        #endregion Logger Methods

        #region LogErrors Enumerator
        /// <summary>
        /// Error codes returned by LogToFile() or he property FileName
        /// </summary>
        public enum LogErrors
        {
            NoError = 0,
            FileWriteError = -1,
            /// <summary>
            /// Shares the value -1 with FileWriteError.
            /// </summary>
            NoFileNameError = -1
        }
        #endregion LogErrors Enumerator
    }
}
