/*
 * Runs SQL against an ODBC data source, opening a fresh connection from ConnectionString for each
 * public call and closing it again in a finally block through CloseAll. Exceptions are caught
 * rather than thrown: their message goes to ErrorMsg, and write methods return -1, while read
 * methods return an empty string or list. Write calls return 0 on success and -2 when too few rows
 * were affected. QueryFnc reads rows through DecodeAnswer into the shared _Result list and then
 * renders them as XML, text or a single value; GetTableSchema and GetDbSchema describe columns
 * instead. Connection, command, reader, result and error text are instance fields, so each call
 * overwrites what the previous call left there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data.Odbc;
using System.Data;
using System.IO;
using System.Xml;
using System.Diagnostics;

namespace VELSATO.Database
{
    public class ODBCInterface
    {
        /// <summary>
        /// Per-column flags filled by GetTableSchema from the reader's schema table; each flag
        /// stays false when the schema reports null or a non-Boolean value.
        /// </summary>
        public class ColumnProps
        {
            public String Name;
            public Boolean AutoIncrement = false;
            public Boolean Key = false;
            public Boolean Unique = false;
            public Boolean ReadOnly = false;
        }

        /// <summary>
        /// These three live only for the span of one public call; CloseAll releases them and sets
        /// them to null in every finally block.
        /// </summary>
        private OdbcConnection _Connection;
        private OdbcCommand _Command;
        private OdbcDataReader _Reader;

        /// <summary>
        /// Rows decoded by the last QueryFnc call; CallFnc, GetDbSchema and QueryFnc empty it
        /// first, while WriteFnc and GetTableSchema leave it untouched.
        /// </summary>
        protected RecordList _Result;
        private Logger _log;

        #region Properties
        public String ConnectionString
        {
            get { return _ConnectionString; }
            set { _ConnectionString = value; }
        }
        /// <summary>
        /// Empty after a successful call, otherwise an exception message or the fixed "not written"
        /// text; each public database method resets it on entry.
        /// </summary>
        public String ErrorMsg
        {
            get { return _ErrorMsg; }
        }
        public RecordList Result
        {
            get { return _Result; }
            set { _Result = value; }
        }
        #endregion

        #region Var
        private String _ConnectionString = "";
        private String _ErrorMsg = "";
        #endregion

        public ODBCInterface()
        {
            _Result = new RecordList();
        }
        /// <summary>
        /// Releases whatever a call left open and empties the record list when the object is
        /// finalized.
        /// </summary>
        ~ODBCInterface()
        {
            CloseAll();
            if (_Result != null) DeleteResult();
            _Result = null;
        }

        /// <summary>
        /// Each object is checked for null before use, so this works whether a call failed before
        /// or after creating it; resetting the fields lets the next call and the finalizer start
        /// from a clean state.
        /// </summary>
        private void CloseAll()
        {
            if (_Connection != null)
            {
                if (_Connection.State != ConnectionState.Closed)
                    _Connection.Close();
            }
            _Connection = null;

            if (_Command != null)
                _Command.Dispose();
            _Command = null;

            if (_Reader != null)
            {
                _Reader.Close();
                _Reader.Dispose();
            }
            _Reader = null;
        }

        private void DeleteResult()
        {
            _Result.DeleteRecords();
        }

        ///<summary>File for logging.</summary>
        public Logger Log
        {
            get { return _log; }
            set { _log = value; }
        }

        /// <summary>
        /// Chooses how QueryFnc renders _Result: XML without or with type information, text
        /// separated by ';', or only the first value of the first row.
        /// </summary>
        public enum QryOutputType
        {
            XML,
            XMLwithType,
            Text,
            TypeScalar
        }

        /// <summary>
        /// Runs a non-query statement and compares the driver's affected-row count with
        /// MinResCount. Example: an UPDATE that matches no rows returns -2 with the default
        /// MinResCount 1, but returns 0 when MinResCount is 0.
        /// </summary>
        public Int32 WriteFnc(String SQLString, Int32 MinResCount = 1)
        {
            _ErrorMsg = "";
            Int32 result = 0;
            try
            {
                _Connection = new OdbcConnection(ConnectionString);
                _Connection.Open();
                _Command = new OdbcCommand(SQLString, _Connection);
                result = _Command.ExecuteNonQuery();

                // A row count below MinResCount, including a negative count from the driver, leads
                // to -2.
                if (result >= MinResCount)
                {
                    ///* Success */
                    _ErrorMsg = "";
                    result = 0; /* 0 is success in match with the macros, but when OK != 0 */
                }
                else
                {
                    _ErrorMsg = "Dataset not written to database!";
                    result = -2; // DB_MSG_SQL_NOT_SAVED
                }
            }
            catch (Exception ex)
            {
                result = -1;
                _ErrorMsg = ex.Message;
            }
            finally
            {
                CloseAll();
            }

            return result;
        }

        /// <summary>
        /// Runs strProc as command text with one parameter per list entry. OdbcCommand binds
        /// parameters by position, not by name, so the "@" names only label them and the list order
        /// must match the "?" markers in strProc. At least one affected row counts as success, with
        /// the same return codes as WriteFnc.
        /// </summary>
        public Int32 CallFnc(String strProc, List<BasicTypeEntry> Parameters)
        {
            _ErrorMsg = "";
            Int32 result = 0;

            // _Result is emptied here even though this call decodes no rows, so a previous query's
            // result is gone afterwards.
            DeleteResult();
            try
            {
                _Connection = new OdbcConnection(ConnectionString);
                _Connection.Open();
                _Command = new OdbcCommand(strProc, _Connection);

                //parameters
                OdbcParameter parameter;
                // A null Parameters list throws inside the try block and ends as -1 with the
                // exception message in ErrorMsg.
                foreach (BasicTypeEntry i in Parameters)
                {
                    // StringEntry values are bound as VarChar and Int32Entry values as Int; every
                    // other entry type gets an ODBC type inferred from its value.
                    if (i is StringEntry)
                    {
                        parameter = _Command.Parameters.Add("@" + i.Name, OdbcType.VarChar);
                        parameter.Value = i.Value;
                    }
                    else if (i is Int32Entry)
                    {
                        parameter = _Command.Parameters.Add("@" + i.Name, OdbcType.Int);
                        parameter.Value = i.Value;
                    }
                    else
                    {
                        parameter = _Command.Parameters.AddWithValue("@" + i.Name, i.Value);
                    }
                }

                result = _Command.ExecuteNonQuery();

                if (result >= 1)
                {
                    ///* Success */
                    _ErrorMsg = "";
                    result = 0; /* 0 is success in match with the macros, but when OK != 0 */
                }
                else
                {
                    _ErrorMsg = "Dataset not written to database!";
                    result = -2; // DB_MSG_SQL_NOT_SAVED
                }
            }
            catch (Exception ex)
            {
                result = -1;
                _ErrorMsg = ex.Message;
            }
            finally
            {
                CloseAll();
            }

            return result;
        }

        /// <summary>
        /// Runs SQLString with bImage bound as its only positional parameter, so the statement
        /// needs exactly one "?" marker for it. A null bImage runs the statement without
        /// parameters. Success requires at least one affected row.
        /// </summary>
        public Int32 WriteFnc(String SQLString, Byte[] bImage)
        {
            _ErrorMsg = "";
            Int32 result = 0;
            try
            {
                _Connection = new OdbcConnection(ConnectionString);
                _Connection.Open();
                _Command = new OdbcCommand(SQLString, _Connection);
                //Bild
                if (bImage != null)
                {
                    OdbcParameter op = _Command.Parameters.Add("@image", OdbcType.Image);
                    op.OdbcType = OdbcType.Image;
                    op.Value = bImage;
                }
                result = _Command.ExecuteNonQuery();

                if (result >= 1)
                {
                    ///* Success */
                    _ErrorMsg = "";
                    result = 0; /* 0 is success in match with the macros, but when OK != 0 */
                }
                else
                {
                    _ErrorMsg = "Dataset not written to database!";
                    result = -2; // DB_MSG_SQL_NOT_SAVED
                }
            }
            catch (Exception ex)
            {
                result = -1;
                _ErrorMsg = ex.Message;
            }
            finally
            {
                CloseAll();
            }

            return result;
        }

        /// <summary>
        /// Scans the whole list using case-sensitive ordinal string equality and does not stop at a
        /// hit, so with duplicate names the last match wins. Returns null when no column matches.
        /// </summary>
        public static ColumnProps GetColPropPerName(String Name, List<ColumnProps> ColProps)
        {
            ColumnProps retVal = null;
            foreach (ColumnProps CP in ColProps)
            {
                if (CP.Name == Name)
                    retVal = CP;
            }
            return retVal;
        }

        /// <summary>
        /// Executes SELECT * on TableName only to read the reader's schema table; no rows are read.
        /// TableName is placed into the SQL text as given. On any exception the list is emptied and
        /// ErrorMsg is set, so callers must check ErrorMsg to tell a failure from a successful
        /// call.
        /// </summary>
        public List<ColumnProps> GetTableSchema(String TableName)
        {
            List<ColumnProps> ColProps = new List<ColumnProps>();
            ColProps.Clear();

            _ErrorMsg = "";
            try
            {
                _Connection = new OdbcConnection(ConnectionString);
                _Connection.Open();
                _Command = new OdbcCommand("Select * from " + TableName + ";", _Connection);
                _Reader = _Command.ExecuteReader();
                DataTable schemaTable = _Reader.GetSchemaTable();

                // IndexOf returns -1 for a schema column the driver does not supply; the ItemArray
                // lookup below then throws, and the catch returns an empty list.
                Int32 iColumName = schemaTable.Columns.IndexOf("ColumnName");
                Int32 iColumAuto = schemaTable.Columns.IndexOf("IsAutoIncrement");
                Int32 iColumKey = schemaTable.Columns.IndexOf("IsKey");
                Int32 iColumUnique = schemaTable.Columns.IndexOf("IsUnique");
                Int32 iColumRdOnly = schemaTable.Columns.IndexOf("IsReadOnly");
                Int32 iColumType = schemaTable.Columns.IndexOf("DataType");

                foreach (DataRow tableRow in schemaTable.Rows)
                {
                    ColumnProps tempCP = new ColumnProps();
                    tempCP.Name = tableRow.ItemArray[iColumName].ToString();
                    // The "as Boolean?" cast turns DBNull or any non-Boolean value into null,
                    // which ?? maps to false.
                    tempCP.AutoIncrement = (tableRow.ItemArray[iColumAuto] as Boolean?) ?? false;
                    tempCP.Key = (tableRow.ItemArray[iColumKey] as Boolean?) ?? false;
                    tempCP.Unique = (tableRow.ItemArray[iColumUnique] as Boolean?) ?? false;
                    tempCP.ReadOnly = (tableRow.ItemArray[iColumRdOnly] as Boolean?) ?? false;

                    ColProps.Add(tempCP);
                }
            }
            catch (Exception ex)
            {
                _ErrorMsg = ex.Message;
                ColProps.Clear();
            }
            finally
            {
                CloseAll();
            }

            return ColProps;
        }

        /// <summary>
        /// Parameter is either a table name, wrapped in a SELECT whose WHERE 0=1 returns no rows,
        /// or a complete statement when IsSQLStatement is true. Each column's .NET type is mapped
        /// to an entry type, and the result is rendered as DBFields XML. Returns an empty string on
        /// error.
        /// </summary>
        public String GetDbSchema(String Parameter, Boolean IsSQLStatement = false)
        {
            String retVal = "";
            _ErrorMsg = "";
            List<BasicTypeEntry> Result = new List<BasicTypeEntry>();
            DeleteResult();
            try
            {
                _Connection = new OdbcConnection(ConnectionString);
                _Connection.Open();
                if (IsSQLStatement)
                {
                    _Command = new OdbcCommand(Parameter, _Connection);
                }
                else
                {
                    _Command = new OdbcCommand("SELECT * FROM " + Parameter + " WHERE 0=1", _Connection);
                }

                _Reader = _Command.ExecuteReader();

                // FieldCount, GetName and GetFieldType work without calling Read, so an empty
                // result still describes its columns.
                for (Int32 i = 0; i < _Reader.FieldCount; i++)
                {
                    String name = _Reader.GetName(i);
                    String fieldType = _Reader.GetFieldType(i).ToString();
                    // Matches the upper-cased full type name, for example "SYSTEM.INT32"; a column
                    // of any other type, such as System.Single, gets no entry and is missing from
                    // the XML.
                    switch (fieldType.ToUpper())
                    {
                        case "SYSTEM.STRING":
                            Result.Add(new StringEntry(name));
                            break;
                        case "SYSTEM.INT16":
                            Result.Add(new Int16Entry(name));
                            break;
                        case "SYSTEM.INT32":
                            Result.Add(new Int32Entry(name));
                            break;
                        case "SYSTEM.INT64":
                            Result.Add(new Int64Entry(name));
                            break;
                        case "SYSTEM.BOOLEAN":
                            Result.Add(new BooleanEntry(name));
                            break;
                        case "SYSTEM.DOUBLE":
                            Result.Add(new DoubleEntry(name));
                            break;
                        case "SYSTEM.BYTE":
                            Result.Add(new ByteEntry(name));
                            break;
                        case "SYSTEM.DATETIME":
                            Result.Add(new DateEntry(name));
                            break;
                        case "SYSTEM.DECIMAL":
                            Result.Add(new DecimalEntry(name));
                            break;
                        case "SYSTEM.BYTE[]":
                            Result.Add(new ByteArrayEntry(name));
                            break;
                    }
                }

                retVal = TableSchemaToXml(Result);
            }
            catch (Exception Ex)
            {
                _ErrorMsg = Ex.Message;
                retVal = "";
            }
            finally
            {
                CloseAll();
            }

            // Runs after both success and failure, so the temporary entries are cleared once the
            // XML string has been built or abandoned.
            foreach (BasicTypeEntry O in Result)
            {
                O.Clear();
            }
            Result.Clear();
            return retVal;
        }

        /// <summary>
        /// Empties _Result, reads all rows through DecodeAnswer, closes the connection, and only
        /// then formats the in-memory result. On an exception any partially read rows are
        /// discarded, so the output is whatever the empty result renders to, and ErrorMsg holds the
        /// message.
        /// </summary>
        public virtual String QueryFnc(String SQLString, QryOutputType Type = QryOutputType.XML)
        {
            String retVal = "";
            _ErrorMsg = "";
            DeleteResult();
            try
            {
                _Connection = new OdbcConnection(ConnectionString);
                _Connection.Open();
                _Command = new OdbcCommand(SQLString, _Connection);
                _Reader = _Command.ExecuteReader();

                DecodeAnswer();
            }
            catch (Exception Ex)
            {
                DeleteResult();
                _ErrorMsg = Ex.Message;
            }
            finally
            {
                CloseAll();
            }

            if (Type == QryOutputType.XML)
            {
                retVal = _Result.GetXmlData(RecordOutputType.NoType);
            }
            else if (Type == QryOutputType.XMLwithType)
            {
                retVal = _Result.GetXmlData(RecordOutputType.WithType);
            }
            else if (Type == QryOutputType.TypeScalar)
            {
                // Example: for SELECT COUNT(*) this is the count's value; it is an empty string
                // when there are no rows or the first row has no items.
                retVal = (_Result.Records.Count > 0 && _Result.Records[0].RecordItems.Count > 0) ? _Result.Records[0].RecordItems[0].Value : "";
            }
            else
            {
                // Text is the fallback for any value other than the three checked above.
                retVal = _Result.GetTextData(';');
            }
            return retVal;
        }

        /// <summary>
        /// Requires _Reader to be open on a result. Each row becomes a Record holding its columns
        /// in reader order, but columns whose type the switch does not list are skipped, so a
        /// record can have fewer items than FieldCount.
        /// </summary>
        private void DecodeAnswer()
        {
            while (_Reader.Read())
            {
                Record tempRecord = new Record();
                // The record is added before it is filled, so an exception partway through a row
                // leaves a partial record, which QueryFnc then clears.
                _Result.AddRecord(tempRecord);
                for (Int32 i = 0; i < _Reader.FieldCount; i++)
                {
                    String name = _Reader.GetName(i);
                    String fieldType = _Reader.GetFieldType(i).ToString();
                    switch (fieldType.ToUpper())
                    {
                        case "SYSTEM.STRING":
                            StringEntry tempString = new StringEntry(name);
                            // The try covers both GetValue and the entry's Value setter, so an
                            // exception from either falls back to the default assigned in each
                            // catch.
                            try { tempString.Value = _Reader.GetValue(i); }
                            catch { tempString.Value = null; }
                            tempRecord.AddRecordItem(new RecordItem(tempString));
                            break;
                        case "SYSTEM.INT16":
                            Int16Entry tempInt16 = new Int16Entry(name);
                            try { tempInt16.Value = _Reader.GetValue(i); }
                            catch { tempInt16.Value = 0; }
                            tempRecord.AddRecordItem(new RecordItem(tempInt16));
                            break;
                        case "SYSTEM.INT32":
                            Int32Entry tempInt32 = new Int32Entry(name);
                            try { tempInt32.Value = _Reader.GetValue(i); }
                            catch { tempInt32.Value = 0; }
                            tempRecord.AddRecordItem(new RecordItem(tempInt32));
                            break;
                        case "SYSTEM.INT64":
                            Int64Entry tempInt64 = new Int64Entry(name);
                            try { tempInt64.Value = _Reader.GetValue(i); }
                            catch { tempInt64.Value = 0; }
                            tempRecord.AddRecordItem(new RecordItem(tempInt64));
                            break;
                        case "SYSTEM.BYTE":
                            ByteEntry tempByte = new ByteEntry(name);
                            try { tempByte.Value = _Reader.GetValue(i); }
                            catch { tempByte.Value = 0; }
                            tempRecord.AddRecordItem(new RecordItem(tempByte));
                            break;
                        case "SYSTEM.BOOLEAN":
                            BooleanEntry tempBool = new BooleanEntry(name);
                            try { tempBool.Value = _Reader.GetValue(i); }
                            catch { tempBool.Value = 0; }
                            tempRecord.AddRecordItem(new RecordItem(tempBool));
                            break;
                        case "SYSTEM.DATETIME":
                            DateEntry tempDate = new DateEntry(name);
                            try { tempDate.Value = _Reader.GetValue(i); }
                            catch { tempDate.Value = null; }
                            tempRecord.AddRecordItem(new RecordItem(tempDate));
                            break;
                        case "SYSTEM.DECIMAL":
                            DecimalEntry tempDecimal = new DecimalEntry(name);
                            try { tempDecimal.Value = _Reader.GetValue(i); }
                            catch { tempDecimal.Value = 0; }
                            tempRecord.AddRecordItem(new RecordItem(tempDecimal));
                            break;
                        case "SYSTEM.DOUBLE":
                            DoubleEntry tempDouble = new DoubleEntry(name);
                            try { tempDouble.Value = _Reader.GetValue(i); }
                            catch { tempDouble.Value = 0; }
                            tempRecord.AddRecordItem(new RecordItem(tempDouble));
                            break;
                        case "SYSTEM.BYTE[]":
                            ByteArrayEntry tempByteArray = new ByteArrayEntry(name);
                            try { tempByteArray.Value = _Reader.GetValue(i); }
                            catch { tempByteArray.Value = null; }
                            tempRecord.AddRecordItem(new RecordItem(tempByteArray));
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Builds a DBFields root with one child element per entry, named after the column and
        /// carrying a Type attribute from the entry. A column name that is not a valid XML name,
        /// such as one containing a space, makes the XElement constructor throw, which GetDbSchema
        /// turns into an empty result.
        /// </summary>
        private String TableSchemaToXml(List<BasicTypeEntry> Result)
        {
            String retVal = "";

            XDocument cDocument = new XDocument();
            XElement cFirstEl = new XElement("DBFields");
            cDocument.Add(cFirstEl);

            foreach (BasicTypeEntry cEntry in Result)
            {
                XElement cRes = new XElement(cEntry.Name);
                cRes.SetAttributeValue("Type", cEntry.GetXMLTypeString());
                cFirstEl.Add(cRes);
            }

            retVal = GetXmlString(ref cDocument);

            return retVal;
        }

        /// <summary>
        /// XmlTextWriter's default Formatting is None, so the document is written without
        /// indentation.
        /// </summary>
        private static String GetXmlString(ref XDocument cDocument)
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter textWriter = new XmlTextWriter(stringWriter);
            cDocument.WriteTo(textWriter);
            return stringWriter.ToString();
        }

        #region Trace
        /// <summary>
        /// Prefixes the message with the class name and writes it to the Logger file when one is
        /// set, and always to the Trace listeners.
        /// </summary>
        private void LogMe(String Msg)
        {
            if (_log != null) _log.LogToFile_Date("ODBCInterface :: " + Msg);
            Trace.WriteLine("ODBCInterface :: " + Msg);
        }
        #endregion
    }
}
