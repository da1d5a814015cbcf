/*
 * Fills a caller-defined list of named result fields from one ODBC query keyed by a card serial,
 * and writes card data back through a templated SQL statement. Callers set OdbcSettings and
 * optionally Log, then register field names with AddResult before calling GetDBData. GetDBData
 * substitutes the serial into the configured command, runs it through ODBCInterface and copies
 * each named column of the first record into the matching ODBC_Result. A configured card-state
 * column that is not TRUE blanks every result, and a configured extra column is appended to the
 * first result. SetDBData and SetDBDataBrinetor fill placeholders in the SetDbData template,
 * including one for the first result, and run it in a transaction.
 */
#region NameSpace

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Odbc;
using VELSATO;
using VELSATO.Files;
using VELSATO.Database;

#endregion

namespace Validation
{
    public class ODBC_Connector
    {
        #region Builder & Destructor
        #region Builder
        /// <summary>
        /// Builder
        /// </summary>
        public ODBC_Connector()
        {
            // The interface object is created once and reused by every GetDBData call, which sets
            // its connection string afresh each time.
            this._Intf = new ODBCInterface();

            this._OdbcSettings = new VELSATO.Files.VELSATO_GlobalConfig.ODBC();
            // Command and connection name start empty, so settings must be assigned or filled in
            // before any query runs.
            this._OdbcSettings.ODBC_Command = "";
            this._OdbcSettings.ODBC_ConnectionName = "";

            this._Result = new System.Collections.Generic.List<ODBC_Result>();
        }
        #endregion
        #region Destructor
        /// <summary>
        /// Destructor
        /// </summary>
        ~ODBC_Connector()
        {
            // ClearResults runs before the list reference is dropped because it walks _Result.
            this._Intf = null;
            this._OdbcSettings = null;
            this.ClearResults();
            this._Result = null;
        }
        #endregion
        #endregion
        #region Methods

        #region AddResult
        /// <summary>
        /// Add a new record to the list of all results
        /// </summary>
        /// <param name="Name">DB Field Name</param>
        /// <returns></returns>
        public void AddResult(string Name)
        {
            // Results are matched to columns only by Name; String starts empty and stays empty
            // until a query fills it.
            ODBC_Result oResult = new ODBC_Result();
            oResult.Name = Name;
            oResult.String = "";
            this._Result.Add(oResult);
        }
        #endregion
        #region ClearResults
        /// <summary>
        /// Removes all the list of results and disposes
        /// </summary>
        public void ClearResults()
        {
            // Slots are nulled and the list cleared, so the field names are gone afterwards and
            // AddResult must register them again before the next query.
            for (int i = 0; i <= this._Result.Count - 1; i++)
            {
                this._Result[i] = null;
            }
            this._Result.Clear();
        }
        #endregion
        #region EmptyResults
        /// <summary>
        /// Empty all strings of result
        /// </summary>
        public void EmptyResults()
        {
            // Keeps names and list order and blanks only the values; every failure path below
            // calls this so callers never see values left from an earlier card. A null entry in
            // the list would throw here.
            for (int i = 0; i <= this._Result.Count - 1; i++)
            {
                this._Result[i].String = string.Empty;
            }
        }
        #endregion
        #region GetDBData
        /// <summary>
        /// Get data from Database
        /// </summary>
        /// <param name="Mifarenummer">Card serial number</param>
        /// <returns></returns>
        public int GetDBData_OLD(string Mifarenummer)
        {
            // Return codes: 0 for success or no rows, -1 for an ODBC error from the command, -2
            // for a connection error, -3 for a read error; on every non-zero code the result
            // strings are blank.
            int iReturnValue = 0;
            EmptyResults();

            // Variable Declaration
            OdbcConnection connection = null;
            OdbcDataReader reader = null;
            try
            {
                // connection keeps a reference outside the using block so the finally clause can
                // close it.
                using (OdbcConnection conn = connection = new OdbcConnection(this._OdbcSettings.ODBC_ConnectionName))
                {
                    conn.Open();

                    // %1% in the configured command becomes the trimmed serial with each single
                    // quote doubled, so a serial O'1 is inserted as O''1.
                    string odbcCommand = this._OdbcSettings.ODBC_Command.Replace("%1%", Mifarenummer.Trim().Replace("'", "''"));
                    if (this._log != null)
                    {
                        this._log.LogToFile(odbcCommand);
                    }

                    OdbcCommand command = null;
                    try
                    {
                        command = new OdbcCommand(odbcCommand, conn);


                        reader = command.ExecuteReader();
                        if (reader.HasRows)
                        {
                            try
                            {
                                #region Read Results
                                // read results
                                for (int i = 0; i <= this._Result.Count - 1; i++)
                                {
                                    // The column's .NET type name chooses the getter; a failing
                                    // getter blanks only that field.
                                    string fieldType = reader.GetFieldType(reader.GetOrdinal(this._Result[i].Name)).ToString();
                                    if (this._log != null)
                                    {
                                        this._log.LogToFile(this._Result[i].Name + " FieldType ist " + fieldType);
                                    }
                                    // Comparisons use the upper-cased full type name, e.g.
                                    // SYSTEM.INT32 for a 32-bit integer column; types not listed
                                    // are logged and left empty.
                                    if (fieldType.ToUpper() == "SYSTEM.DATETIME")
                                    {
                                        try
                                        {
                                            // Dates become short date strings in the current
                                            // culture.
                                            this._Result[i].String = reader.GetDate(reader.GetOrdinal(this._Result[i].Name)).ToShortDateString();
                                        }
                                        catch
                                        { this._Result[i].String = ""; }
                                    }
                                    else if (fieldType.ToUpper() == "SYSTEM.STRING")
                                    {
                                        try
                                        {
                                            this._Result[i].String = reader.GetString(reader.GetOrdinal(this._Result[i].Name));
                                        }
                                        catch
                                        { this._Result[i].String = ""; }
                                    }
                                    else if (fieldType.ToUpper() == "SYSTEM.INT32")
                                    {
                                        try
                                        {
                                            this._Result[i].String = reader.GetInt32(reader.GetOrdinal(this._Result[i].Name)).ToString();
                                        }
                                        catch
                                        { this._Result[i].String = ""; }
                                    }
                                    else if (fieldType.ToUpper() == "SYSTEM.BYTE")
                                    {
                                        try
                                        {
                                            this._Result[i].String = reader.GetByte(reader.GetOrdinal(this._Result[i].Name)).ToString();
                                        }
                                        catch
                                        { this._Result[i].String = ""; }
                                    }
                                    else if (fieldType.ToUpper() == "SYSTEM.DECIMAL")
                                    {
                                        try
                                        {
                                            this._Result[i].String = reader.GetDecimal(reader.GetOrdinal(this._Result[i].Name)).ToString();
                                        }
                                        catch
                                        { this._Result[i].String = ""; }
                                    }
                                    else if (fieldType.ToUpper() == "SYSTEM.INT16")
                                    {
                                        try
                                        {
                                            this._Result[i].String = reader.GetInt16(reader.GetOrdinal(this._Result[i].Name)).ToString();
                                        }
                                        catch
                                        { this._Result[i].String = ""; }
                                    }
                                    else
                                    {
                                        if (this._log != null)
                                        {
                                            this._log.LogToFile(this._Result[i].Name + ": Unknown Type - " + fieldType.ToUpper());
                                        }
                                        this._Result[i].String = "";
                                    }

                                    if (this._log != null)
                                    {
                                        this._log.LogToFile(this._Result[i].Name + ": " + this._Result[i].String);
                                    }

                                }
                                #endregion
                                #region Card State
                                //kartenstatus prüfen
                                if (this._OdbcSettings.CardStateColumnName.Length > 0)
                                {
                                    string strStatus = reader.GetString(reader.GetOrdinal(this._OdbcSettings.CardStateColumnName));
                                    // Any value other than TRUE after trimming and upper-casing,
                                    // such as "false" or "1", discards all results, but the return
                                    // value stays 0.
                                    if (strStatus.Trim().ToUpper() != "TRUE")
                                    {
                                        string strError = "Kartenstatus ist nicht 'TRUE'";
                                        if (this._log != null) this._log.LogToFile(strError);
                                        this.EmptyResults(); //kartenstatus ungültig - ergebnis löschen
                                    }
                                }
                                #endregion
                                #region Mensa information
                                // Mensa information
                                if (this._OdbcSettings.MensaColumnName.Length > 0)
                                {
                                    string strMensaResult = reader.GetString(reader.GetOrdinal(this._OdbcSettings.MensaColumnName));
                                    if (strMensaResult.Length > 0)
                                    {
                                        // The extra column's value is appended to the first
                                        // registered result after three spaces.
                                        if (this._Result.Count > 0) this._Result[0].String += "   " + strMensaResult;
                                    }
                                }
                                #endregion
                            }
                            catch (Exception ex)
                            {
                                // error reading results, possibly wrong DBMS
                                iReturnValue = -3;
                                // Any exception while reading columns, the card state or the extra
                                // column yields -3 and blank results.
                                string strReturnMessage = ex.Message;
                                if (this._log != null)
                                {
                                    this._log.LogToFile(strReturnMessage);
                                    this._log.LogToFile("Keine Daten vorhanden");
                                }
                                this.EmptyResults();
                            }
                        }
                        else
                        {
                            if (this._log != null)
                            {
                                this._log.LogToFile("Die Karte ist nicht aktiv, es kann keine Verlängerung durchgeführt werden");
                            }
                            // No rows also leaves the return value at 0, so callers must check the
                            // result strings to detect a card that was not found.
                            this.EmptyResults();
                        }
                    }
                    catch (OdbcException ex)
                    {
                        // -1 covers ODBC errors from creating or executing the command; exceptions
                        // during the column reads were already caught above as -3.
                        iReturnValue = -1;
                        this.EmptyResults();
                        string strReturnMessage = ex.Message;
                        //logging
                        if (this._log != null)
                        {
                            this._log.LogToFile(strReturnMessage);
                            this._log.LogToFile("Keine Verbindung zur Datenbank");
                        }
                    }
                }
            }
            catch (OdbcException ex)
            {
                // error connecting to DBMS
                iReturnValue = -2;
                // -2 covers ODBC errors outside the command block, mainly from conn.Open.
                this.EmptyResults();
                string strReturnMessage = ex.Message;
                if (this._log != null)
                {
                    this._log.LogToFile(strReturnMessage);
                    this._log.LogToFile("Keine Verbindung zur Datenbank");
                }
            }
            finally
            {
                // clean up
                if (connection != null)
                {
                    // Connection and reader are closed here whatever the outcome.
                    connection.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return iReturnValue;
        }

        /// <summary>
        /// Get data from Database
        /// </summary>
        /// <param name="Mifarenummer">Card serial number</param>
        /// <returns></returns>
        public int GetDBData(string Mifarenummer)
        {
            // Returns only 0 or -2. Per-field errors are absorbed in the loop, and any other
            // exception, such as a failed query, gives -2 and blank results.
            int iReturnValue = 0;
            EmptyResults();

            try
            {
                string odbcCommand = this._OdbcSettings.ODBC_Command.Replace("%1%", Mifarenummer.Trim().Replace("'", "''"));
                // ConnectionName is used as the whole connection string handed to ODBCInterface.
                this._Intf.ConnectionString = this._OdbcSettings.ODBC_ConnectionName;
                if (this._log != null) this._log.LogToFile("ODBC-Command: " + odbcCommand);

                // The query runs with Text output, and values are then read back by column name
                // from the first record only.
                this._Intf.QueryFnc(odbcCommand, ODBCInterface.QryOutputType.Text);
                for (int i = 0; i <= this._Result.Count - 1; i++)
                {
                    // Each field is read in its own try, so a missing column or an empty record
                    // list blanks only that field and the loop continues.
                    try
                    { 
                        if (this._log != null) this._log.LogToFile("ODBC-ResultName: " + this._Result[i].Name);
                        if (this._log != null) this._log.LogToFile("ODBC-ResultValueString: " + this._Intf.Result.Records[0].GetItemValueStringByName(this._Result[i].Name));
                        this._Result[i].String = this._Intf.Result.Records[0].GetItemValueStringByName(this._Result[i].Name);
                    }
                    catch (Exception ex)
                    {
                        if (this._log != null) this._log.LogToFile("ODBC-Result Exception: " + ex.Message);
                        this._Result[i].String = "";
                    }
                }
                if (this._log != null)
                {
                    for (int i = 0; i <= this._Result.Count - 1; i++)
                    {
                        this._log.LogToFile("ODBC-Result[" + i.ToString() + "]" + this._Result[i].String);
                    }
                }

                #region Card State
                //kartenstatus prüfen
                if (this._OdbcSettings.CardStateColumnName.Length > 0)
                {
                    string strStatus = "";
                    try
                    {
                        // If reading the state column fails, the empty string counts as not TRUE
                        // and all results are blanked; "  true " would pass after trimming.
                        strStatus = this._Intf.Result.Records[0].GetItemValueStringByName(this._OdbcSettings.CardStateColumnName);
                    }
                    catch { strStatus = ""; }
                    if (strStatus.Trim().ToUpper() != "TRUE")
                    {
                        string strError = "Kartenstatus ist nicht 'TRUE'";
                        if (this._log != null) this._log.LogToFile(strError);
                        this.EmptyResults(); //kartenstatus ungültig - ergebnis löschen
                    }
                }
                #endregion
                #region Mensa information
                // Mensa information
                if (this._OdbcSettings.MensaColumnName.Length > 0)
                {
                    string strMensaResult = "";
                    try
                    {
                        strMensaResult = this._Intf.Result.Records[0].GetItemValueStringByName(this._OdbcSettings.MensaColumnName);
                    }
                    catch { strMensaResult = ""; }
                    if (strMensaResult.Length > 0)
                    {
                        if (strMensaResult.Length > 0)
                        {
                            if (this._Result.Count > 0)
                            {
                                // The append happens only when the first result still holds a
                                // value, so nothing is appended after the card-state check has
                                // blanked the results.
                                if (this._Result[0].String.Length > 0)
                                {
                                    this._Result[0].String += "   " + strMensaResult;
                                }
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // error connecting to DBMS
                iReturnValue = -2;
                this.EmptyResults();
                string strReturnMessage = ex.Message;
                if (this._log != null)
                {
                    this._log.LogToFile(strReturnMessage);
                    this._log.LogToFile("Keine Verbindung zur Datenbank");
                }
            }
            return iReturnValue;
        }
        #endregion
        #region SetDBData
        /// <summary>
        /// Prepare data to save it
        /// </summary>
        /// <param name="Mifarenummer">Card serial Number</param>
        /// <param name="GueltigBis"></param>
        /// <returns></returns>
        public int SetDBData(string Mifarenummer, string GueltigBis)
        {
            // Initialisation
            int iReturnValue = 0;
            string strDbTable = string.Empty;

            // preparing string
            if (this._OdbcSettings.SetDbData.Length > 0)
            {
                // With no SetDbData template, 0 is returned and no connection is opened; %H% is
                // filled with an empty string here.
                strDbTable = PrepareInsertString(this._OdbcSettings.SetDbData, Mifarenummer, "");
            }
            else { return iReturnValue; }

            // Variable declaration
            using (OdbcConnection connection = new OdbcConnection(this._OdbcSettings.ODBC_ConnectionName))
            {
                OdbcCommand command = new OdbcCommand();
                OdbcTransaction transaction = null;
                command.Connection = connection;

                // Opening, beginning the transaction, executing and committing share one try; an
                // exception in any of them gives -1 and a rollback attempt.
                try
                {
                    // opening connection
                    connection.Open();

                    // begin transaction
                    transaction = connection.BeginTransaction();
                    command.Connection = connection;
                    command.Transaction = transaction;

                    // command attribution
                    command.CommandText = strDbTable;
                    if (this._log != null)
                    {
                        this._log.LogToFile(command.CommandText);
                    }
                    // run it
                    command.ExecuteNonQuery();
                    // Commit follows a successful ExecuteNonQuery; the affected row count is not
                    // checked, so a statement matching no row still returns 0.
                    transaction.Commit();
                    string strReport = "Update des Kartenstatus erfolgreich";
                    if (this._log != null)
                    {
                        this._log.LogToFile(strReport);
                    }
                }
                catch (Exception ex)
                {
                    iReturnValue = -1;
                    string strReturnMessage = ex.Message;
                    if (this._log != null)
                    {
                        this._log.LogToFile(strReturnMessage);
                    }
                    try
                    {
                        // If Open or BeginTransaction failed, transaction is still null, so this
                        // call throws and the code becomes -2, the same as a failed rollback.
                        transaction.Rollback();
                        if (this._log != null)
                        {
                            this._log.LogToFile("Update transction rollback");
                        }
                    }
                    catch
                    {
                        iReturnValue = -2;
                    }
                }
            }
            return iReturnValue;
        }
        #endregion
        #region SetDBDataBrinetor
        /// <summary>
        /// Prepare data to save it
        /// </summary>
        /// <param name="HonewellID">Honeywell ID</param>
        /// <param name="UID">Card serial Number</param>
        /// <param name="GueltigBis"></param>
        /// <returns></returns>
        public int SetDBDataBrinetor(string HonewellID, string UID, string GueltigBis)
        {
            // Initialisation
            int iReturnValue = 0;
            string strDbTable = string.Empty;

            // preparing string
            if (this._OdbcSettings.SetDbData.Length > 0)
            {
                // Same flow as SetDBData, except that %I% receives UID and %H% receives
                // HonewellID.
                strDbTable = PrepareInsertString(this._OdbcSettings.SetDbData, UID, HonewellID);
            }
            else { return iReturnValue; }

            // Variable declaration
            using (OdbcConnection connection = new OdbcConnection(this._OdbcSettings.ODBC_ConnectionName))
            {
                OdbcCommand command = new OdbcCommand();
                OdbcTransaction transaction = null;
                command.Connection = connection;

                try
                {
                    // opening connection
                    connection.Open();

                    // begin transaction
                    transaction = connection.BeginTransaction();
                    command.Connection = connection;
                    command.Transaction = transaction;

                    // command attribution
                    command.CommandText = strDbTable;
                    if (this._log != null)
                    {
                        this._log.LogToFile(command.CommandText);
                    }
                    // run it
                    command.ExecuteNonQuery();
                    transaction.Commit();
                    string strReport = "Update des Kartenstatus erfolgreich";
                    if (this._log != null)
                    {
                        this._log.LogToFile(strReport);
                    }
                }
                catch (Exception ex)
                {
                    iReturnValue = -1;
                    string strReturnMessage = ex.Message;
                    if (this._log != null)
                    {
                        this._log.LogToFile(strReturnMessage);
                    }
                    try
                    {
                        transaction.Rollback();
                        if (this._log != null)
                        {
                            this._log.LogToFile("Update transction rollback");
                        }
                    }
                    catch
                    {
                        // -2 means the rollback attempt itself threw, which includes the case
                        // where no transaction had started.
                        iReturnValue = -2;
                    }
                }
            }
            return iReturnValue;
        }
        #endregion
        #region PrepareInsertString
        /// <summary>
        /// Modify String to comply with required SQL pattern
        /// </summary>
        /// <param name="str">string to treat</param>
        /// <param name="IdNummer">Card serial number</param>
        /// <param name="HoneywellID">Honeywell ID</param>
        /// <returns></returns>
        private string PrepareInsertString(string str, string IdNummer, string HoneywellID)
        {
            // %G% takes the ToString() of the first result entry when one exists, otherwise an
            // empty string.
            if (this.Result.Count > 0 && this.Result[0] != null)
            {
                str = str.Replace("%G%", this._Result[0].ToString());
            }
            else
            { str = str.Replace("%G%", ""); }

            // date in standard localized format
            str = str.Replace("%D%", System.DateTime.Now.ToShortDateString());
            // serial number
            str = str.Replace("%I%", IdNummer.Replace("'", "''"));

            // %I% and %H% get single quotes doubled, as the query serial does; %D% above is the
            // current local date, so the written text depends on the machine's culture.
            str = str.Replace("%H%", HoneywellID.Replace("'", "''"));
            return str;
        }
        #endregion
        #endregion
        #region Properties
        /// <summary>
        /// GetDBData and the Set methods read the Length of CardStateColumnName, MensaColumnName
        /// and SetDbData, so those must be non-null once settings are assigned.
        /// </summary>
        VELSATO.Files.VELSATO_GlobalConfig.ODBC _OdbcSettings;
        /// <summary>
        /// SQL settings of the validator.
        /// </summary>
        public VELSATO.Files.VELSATO_GlobalConfig.ODBC OdbcSettings
        {
            get { return _OdbcSettings; }
            set { _OdbcSettings = value; }
        }

        /// <summary>
        /// Order matters only for the first entry, which receives the extra column and feeds %G%;
        /// other entries are looked up by Name.
        /// </summary>
        List<ODBC_Result> _Result;
        /// <summary>
        /// Results record List
        /// </summary>
        public List<ODBC_Result> Result
        {
            get { return _Result; }
            set { _Result = value; }
        }

        bool _UseDatabase;
        /// <summary>
        /// Use database, load, save, ...
        /// </summary>
        public bool UseDatabase
        {
            get { return _UseDatabase; }
            set { _UseDatabase = value; }
        }

        /// <summary>
        /// Optional: every log call checks for null, so leaving it unset only disables logging.
        /// </summary>
        private Logger _log;
        /// <summary>
        /// Link to the Log class
        /// </summary>
        public Logger Log
        {
            get { return _log; }
            set { _log = value; }
        }
        ODBCInterface _Intf;

        /// <summary>
        /// Exposes all records of the last GetDBData query, not just the first record used to fill
        /// Result.
        /// </summary>
        public VELSATO.RecordList Records
        {
            get { return _Intf.Result; }
        }

        #endregion
    }
}
