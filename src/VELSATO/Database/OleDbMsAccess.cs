/*
 * Opens a Microsoft Access database file through the Jet OLE DB provider, lists its tables and
 * runs queries whose rows are collected into a RecordList. Setting FileName or using the file-name
 * constructor builds the connection string that later calls need. QueryFnc clears Result, opens a
 * connection and reader, lets DecodeAnswer turn each row into a Record of typed entries, releases
 * everything through CloseAll, and then renders Result as XML with or without types, or as
 * semicolon-separated text. Database exceptions are caught and reported through ErrorMsg.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using VELSATO.Base;

namespace VELSATO.Database
{
    public class OleDbMsAccess
    {
        private string _ConnectionString = "";
        private string _ErrorMsg = "";

        private OleDbConnection _Connection;
        private OleDbCommand _Command;
        private OleDbDataReader _Reader;
        private string _FileName;

        /// <summary>
        /// Selects how QueryFnc renders Result: XML without type information, XML with it, or, for
        /// Text, fields separated by ';'.
        /// </summary>
        public enum QryOutputType { XML, XMLwithType, Text };

        /// <summary>
        /// Setting the file rebuilds the connection string at once, so the next call uses the new
        /// file; the parameterless constructor leaves the connection string empty until this is
        /// set.
        /// </summary>
        public string FileName
        {
            get => _FileName;
            set
            {
                _FileName = value;
                BuildConnectionString();
            }
        }

        public string ErrorMsg => _ErrorMsg;

        /// <summary>
        /// Protected, so derived classes can reach the records directly; DecodeAnswer appends to
        /// it, and DeleteResult empties it at the start of each query.
        /// </summary>
        protected RecordList _Result;
        public RecordList Result { get => _Result; set => _Result = value; }

        #region ms dos functions

        public OleDbMsAccess()
        {
            _FileName = "";
            _ErrorMsg = "";
            _Result = new RecordList();
        }

        public OleDbMsAccess(string Filename)
        {
            _FileName = Filename;
            BuildConnectionString();

            _ErrorMsg = "";
            _Result = new RecordList();
        }

        ~OleDbMsAccess()
        {
            CloseAll();
            if (_Result != null)
                DeleteResult();
            _Result = null;
        }

        /// <summary>
        /// Closes the connection, disposes the command and reader, and nulls each field. It can be
        /// called when nothing is open, and being public it lets callers release the objects
        /// themselves.
        /// </summary>
        public void CloseAll()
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

        /// <summary>
        /// Uses the Jet 4.0 OLE DB provider with the file path as the data source.
        /// </summary>
        private void BuildConnectionString()
        {
            _ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                "data source=" + _FileName;
        }

        /// <summary>
        /// Returns the names of user tables only: the restriction array leaves catalog, schema and
        /// name open and sets the fourth restriction, the table type, to TABLE, which excludes
        /// views and system tables. In that schema table, column index 2 is TABLE_NAME. On failure
        /// the names gathered so far are returned and ErrorMsg holds the message.
        /// </summary>
        public System.Collections.Generic.List<string> GetTableNames()
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            names.Clear();

            try
            {
                OleDbConnection conn = new OleDbConnection(_ConnectionString);
                conn.Open();

                DataTable schema = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                conn.Close();

                int nrtables = schema.Rows.Count;

                for (int i = 0; i < nrtables; i++)
                {
                    names.Add(schema.Rows[i].ItemArray.GetValue(2).ToString());
                }
            }
            catch (Exception Exep)
            {
                _ErrorMsg = Exep.Message;
            }

            return names;
        }

        /// <summary>
        /// Runs SQLString and returns the whole answer, rendered as Type selects. A failed query
        /// leaves Result empty, so an output built from no records is still returned, and ErrorMsg
        /// carries the exception message.
        /// </summary>
        public virtual string QueryFnc(string SQLString, QryOutputType Type = QryOutputType.XML)
        {
            string sreturn = "";
            _ErrorMsg = "";

            DeleteResult();

            try
            {
                // open
                _Connection = new OleDbConnection(_ConnectionString);
                _Connection.Open();
                _Command = new OleDbCommand(SQLString, _Connection);

                // With CloseConnection, closing the reader also closes the connection.
                _Reader = _Command.ExecuteReader(CommandBehavior.CloseConnection);

                // read
                DecodeAnswer();
            }
            catch (Exception Exep)
            {
                Trace.WriteLine("ODBC Field Exception: " + Exep.Message);
                DeleteResult();
                _ErrorMsg = Exep.Message;
            }
            finally
            {
                CloseAll();
            }

            // The Trace lines around the rendering log the time to the millisecond together with
            // the record count, so the trace output shows how long the conversion takes.
            Trace.WriteLine("Result to XML: " + DateTime.Now.ToLongTimeString() + "-" +
                DateTime.Now.Millisecond.ToString() + ": " + _Result.Records.Count);

            switch (Type)
            {
                case QryOutputType.XML:
                    sreturn = _Result.GetXmlData(RecordOutputType.WithoutType);
                    break;

                case QryOutputType.XMLwithType:
                    sreturn = _Result.GetXmlData(RecordOutputType.WithType);
                    break;

                default:
                    sreturn = _Result.GetTextData(';');
                    break;
            }

            Trace.WriteLine("Result to XML-ended: " + DateTime.Now.ToLongTimeString() + "-" +
                DateTime.Now.Millisecond.ToString() + ": " + _Result.Records.Count);

            return sreturn;
        }

        /// <summary>
        /// Turns every row of the open reader into a Record; the record is added to Result before
        /// its fields are filled, and each column becomes one RecordItem in column order. No column
        /// is dropped: unknown types become a StringEntry with the value's ToString text, and NULL
        /// becomes a StringEntry with an empty string whatever the column type. For example, a row
        /// (5, NULL, 'x') from Int32, DateTime and String columns gives an Int32Entry, an empty
        /// StringEntry and a StringEntry.
        /// </summary>
        private void DecodeAnswer()
        {
            Record record;

            string fieldname;
            string fieldtype;
            object o;

            if (_Reader.HasRows)
            {
                while (_Reader.Read())
                {
                    record = new Record();
                    _Result.AddRecord(record);
                    Trace.WriteLine("Result added at " + DateTime.Now.ToLongTimeString() + "-" +
                        DateTime.Now.Millisecond.ToString() + ": " + _Result.Records.Count);

                    for (int i = 0; i < _Reader.FieldCount; ++i)
                    {
                        fieldname = _Reader.GetName(i);
                        fieldtype = _Reader.GetFieldType(i).ToString();
                        o = _Reader.GetValue(i);

                        // A DBNull value bypasses the typed entries and goes to the else branch
                        // below.
                        if (!(o is DBNull))
                        {
                            switch (fieldtype.ToUpper())
                            {
                                // String columns store the ToString text. The numeric, date and
                                // byte array cases hand the raw object to the entry, with 0 or
                                // null as the fallback if the assignment throws.
                                case "SYSTEM.STRING":
                                    {
                                        StringEntry entry = new StringEntry(fieldname);
                                        try
                                        {
                                            entry.Value = _Reader.GetValue(i).ToString();
                                        }
                                        catch { entry.Value = null; }
                                        record.AddRecordItem(new RecordItem(entry));
                                    }
                                    break;

                                case "SYSTEM.INT32":
                                    {
                                        Int32Entry entry = new Int32Entry(fieldname);
                                        try
                                        {
                                            entry.Value = _Reader.GetValue(i);
                                        }
                                        catch { entry.Value = 0; }
                                        record.AddRecordItem(new RecordItem(entry));
                                    }
                                    break;

                                case "SYSTEM.BYTE":
                                    {
                                        ByteEntry entry = new ByteEntry(fieldname);
                                        try
                                        {
                                            entry.Value = _Reader.GetValue(i);
                                        }
                                        catch { entry.Value = 0; }
                                        record.AddRecordItem(new RecordItem(entry));
                                    }
                                    break;

                                case "SYSTEM.DATETIME":
                                    {
                                        DateEntry entry = new DateEntry(fieldname);
                                        try
                                        {
                                            entry.Value = _Reader.GetValue(i);
                                        }
                                        catch { entry.Value = null; }
                                        record.AddRecordItem(new RecordItem(entry));
                                    }
                                    break;

                                case "SYSTEM.DECIMAL":
                                    {
                                        DecimalEntry entry = new DecimalEntry(fieldname);
                                        try
                                        {
                                            entry.Value = _Reader.GetValue(i);
                                        }
                                        catch { entry.Value = 0; }
                                        record.AddRecordItem(new RecordItem(entry));
                                    }
                                    break;

                                case "SYSTEM.BYTE[]":
                                    {
                                        ByteArrayEntry entry = new ByteArrayEntry(fieldname);
                                        try
                                        {
                                            entry.Value = _Reader.GetValue(i);
                                        }
                                        catch { entry.Value = null; }
                                        record.AddRecordItem(new RecordItem(entry));
                                    }
                                    break;

                                // Any other type, such as Double or Boolean, is kept as text
                                // rather than skipped.
                                default:
                                    {
                                        StringEntry entry = new StringEntry(fieldname);
                                        try
                                        {
                                            entry.Value = _Reader.GetValue(i).ToString();
                                        }
                                        catch { entry.Value = null; }
                                        record.AddRecordItem(new RecordItem(entry));
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // The column's type is lost here: the field keeps its name but becomes
                            // a string entry with an empty value.
                            StringEntry entry = new StringEntry(fieldname);
                            try
                            {
                                entry.Value = "";
                            }
                            catch { entry.Value = null; }
                            record.AddRecordItem(new RecordItem(entry));
                        }
                    }
                }
            }

            // Logs the final record count once all rows are read, including when the answer had no
            // rows.
            Trace.WriteLine("Result DONE: " + DateTime.Now.ToLongTimeString() + "-" +
                DateTime.Now.Millisecond.ToString() + ": " + _Result.Records.Count);
        }

        #endregion ms dos functions
    }
}
