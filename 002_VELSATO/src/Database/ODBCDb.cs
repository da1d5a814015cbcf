/*
 * Runs SQL over ODBC and returns the outcome as status codes or XML strings, keeping the column
 * values it reads as typed entries in a reusable list. Every public call opens a fresh connection
 * from ConnectionString and executes one command. It then tears down the connection, command and
 * reader in a finally block through CloseAll, so nothing stays open between calls. Read calls
 * first empty the shared Result list, refill it from column metadata or from the first row, and
 * then serialize it with TableSchemaToXml or TableResultToXml. Exceptions are caught, not
 * rethrown: write calls report through return codes, reads return an empty XML root, and both
 * store the exception message in ErrorMsg.
 */
using System;
using System.Collections.Generic;

using System.IO;

// General Part:
   using System.Data.Odbc;
   using System.Xml.Linq;
// General Part End.

namespace VELSATO.Database
{
    /// <summary>
    /// Connection, command, reader, Result and ErrorMsg are instance fields shared by every call,
    /// so concurrent calls on one instance would overwrite one another's objects and results.
    /// </summary>
    internal class ODBCDb
    {
        // Internal Fields:
        private OdbcConnection  _Connection 	= null;
        /// <summary>
        /// The command and reader are only set while a public call runs; CloseAll disposes and
        /// nulls them together with the connection.
        /// </summary>
        private OdbcCommand     _Command 		= null;
        private OdbcDataReader  _Reader 		= null;


        // External Properties
        public string ConnectionString
        {
            // Read by each public call when it builds its OdbcConnection, so a change takes effect
            // on the next call.
            set {   _ConnectionString = value;          }
            get {   return _ConnectionString;           }
        }

        /// <summary>
        /// Every public call resets this to empty. WriteFnc stores a status text on success and on
        /// zero affected rows, while the read calls only store a message when an exception occurs.
        /// </summary>
        public string ErrorMsg
        {
            get { return _ErrorMsg; }
        }

        /// <summary>
        /// Exposes the same list that the read calls clear and refill, so a caller holding it sees
        /// its contents change on the next read. Setting it to null makes the next GetDbSchema or
        /// QueryFnc throw from DeleteResult, which runs before their try block.
        /// </summary>
        public List<BasicTypeEntry> Result
        {
            get { return _Result; }
            set { _Result = value; }
        }

                // Internal Properties:
                private string _ConnectionString = "";
                private string _ErrorMsg = "";
                private List<BasicTypeEntry> _Result = null;

        /// <summary>
        /// The list is created once here and reused by every read call, which empties it rather
        /// than replacing it.
        /// </summary>
        public ODBCDb()
        {
            _Result = new List<BasicTypeEntry>();
        }

        // Destructor
        ~ODBCDb()
        {

            // Runs on finalization: releases any ADO objects still referenced, then clears the
            // entries before dropping the list.
            CloseAll();
            // Delete Result:
            if (_Result != null)
                DeleteResult();
            _Result = null;
        }

        // Internal Functions:
        /// <summary>
        /// Close Connections, Datareaders and clear Commands
        /// </summary>
        private void CloseAll()
        {
            // Close Connection
            if(_Connection != null)
            {
                 // Close is only called on a connection that is not already closed; the field is
                 // nulled either way, so the next call builds a new one.
                 if(_Connection.State != System.Data.ConnectionState.Closed)
                    _Connection.Close();
            }
            _Connection = null;

            // Kill Command:
            if (_Command != null)
            {
                _Command.Dispose();
            }
            _Command = null;


            // Close Datareader
            if(_Reader != null)
            {
                _Reader.Close();
                _Reader.Dispose();
            }
            _Reader = null;

        }

        /// <summary>
        /// Clears Results
        /// </summary>
        private void DeleteResult()
        {
            // Clear Result
            ClearResult();
            // Delete Collection
            _Result.Clear();
        }

        /// <summary>
        /// Internal on the reference stored Value to NULL or similar
        /// </summary>
        private void ClearResult()
        {
            // Each entry gets its own Clear call first; DeleteResult only then removes the entries
            // from the list.
            foreach (BasicTypeEntry cEntry in _Result)
                cEntry.Clear();
        }

        //////////////////////////////////////////////////////////////
        #region Exe Functions
        /// <summary>
        /// Makes a Write to Database INSERT / UPDATE/ DELETE
        /// </summary>
        /// <param name="SQLString"></param>
        /// <returns></returns>
        public int WriteFnc(string SQLString)
        {
            // Returns 0 when the statement affected at least one row, -2 when it affected none,
            // and -1 when opening or executing threw; CloseAll runs in every case.
            _ErrorMsg = ""; 
            int iRetCode = 0;

            try
            {
                _Connection = new OdbcConnection(ConnectionString);

                _Connection.Open();

                _Command = new OdbcCommand(SQLString, _Connection);

                iRetCode = _Command.ExecuteNonQuery();

                // Example: an UPDATE matching 3 rows gives 3, which maps to 0 with the OK text. An
                // UPDATE matching nothing gives 0, and a statement such as CREATE TABLE gives -1
                // from ExecuteNonQuery; both map to -2.
                if (iRetCode >= 1)
                {
                    _ErrorMsg = "Databaseaction OK!";
                    iRetCode = 0;
                }
                else
                {
                    _ErrorMsg = "Dataset not written to database!";
                    iRetCode = -2;
                }

            }
            catch (Exception ex)
            {
                // -1 stays distinct from -2, so callers can tell an exception (message in
                // ErrorMsg) from a statement that ran but wrote nothing.
                iRetCode = -1;
                _ErrorMsg = ex.Message;
            }
            finally
            {
                // Kill Open Connections
                CloseAll();
            }

            return iRetCode;
        }

        /// <summary>
        /// Executes Write Statement with a  attached an Image
        /// </summary>
        /// <param name="SQLString"></param>
        /// <param name="bImage"></param>
        /// <returns></returns>
        public int WriteFnc(string SQLString, byte[] bImage)
        {
            // Same flow and return codes as WriteFnc(string), with an optional binary value bound
            // to the statement.
            _ErrorMsg = "";
            int iRetCode = 0;

             try
            {
                _Connection = new OdbcConnection(ConnectionString);

                _Connection.Open();

                _Command = new OdbcCommand(SQLString, _Connection);
                // With a null array no parameter is added, and the call runs like the plain
                // overload; a statement that contains a marker then has no value to bind.
                if (bImage != null)
                {
                    // The ODBC provider binds parameters by position to ? markers in the SQL text,
                    // so the name @image is not matched against the statement; the byte array
                    // fills the first marker.
                    OdbcParameter parm = _Command.Parameters.Add("@image", OdbcType.Image);
                    parm.OdbcType = OdbcType.Image;
                    parm.Value = bImage;
                }
                iRetCode = _Command.ExecuteNonQuery();

                if (iRetCode >= 1)
                {
                    _ErrorMsg = "Databaseaction OK!";
                    iRetCode = 0;
                }
                else
                {
                    _ErrorMsg = "Dataset not written to database!";
                    iRetCode = -2;
                }

            }
            catch (Exception ex)
            {
                iRetCode = -1;
                _ErrorMsg = ex.Message;
            }
            finally
            {
                // Kill Open Connections
                CloseAll();
            }

            return iRetCode;
        }


        /// <summary>
        /// Dumps Database Schema in a porper XML Format
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public string GetDbSchema(string TableName)
        {
            // Builds one typed, value-less entry per supported column of TableName and returns
            // them as a DBFields XML document. On error the document has an empty root and
            // ErrorMsg holds the message.
            string strResult = "";
            _ErrorMsg = "";

              // Delete Result Table:
            DeleteResult();


            try
            {
                _Connection = new OdbcConnection(ConnectionString);

                _Connection.Open();

                // The always-false WHERE 0=1 returns no rows, so the reader carries column names
                // and types without transferring data.
                _Command = new OdbcCommand("SELECT * FROM " + TableName + " WHERE 0=1", _Connection);

                _Reader = _Command.ExecuteReader();

                for (int i = 0; i < _Reader.FieldCount; i++)
                {
                    string ColumnName   = _Reader.GetName(i);
                    string ColumnType   = _Reader.GetFieldType(i).ToString();

                    // GetFieldType gives the .NET type, whose ToString is the full name such as
                    // System.Int32, and the upper-case comparison matches it against six types.
                    // Example: columns Id INT, Name VARCHAR and Price FLOAT yield Int32Entry and
                    // StringEntry, while Price reports System.Double and is skipped.
                    switch (ColumnType.ToUpper())
                    {
                        case "SYSTEM.STRING":
                            _Result.Add(new StringEntry(ColumnName));
                            break;
                        case "SYSTEM.INT32":
                            _Result.Add(new Int32Entry(ColumnName));
                            break;
                        case "SYSTEM.BYTE":
                            _Result.Add(new ByteEntry(ColumnName));
                            break;
                        case "SYSTEM.BYTE[]":
                            _Result.Add(new ByteArrayEntry(ColumnName));
                            break;
                        case "SYSTEM.DATETIME":
                            _Result.Add(new DateEntry(ColumnName));
                            break;
                        case "SYSTEM.DECIMAL":
                            _Result.Add(new DecimalEntry(ColumnName));
                            break;
                        // Columns of any other type produce no entry, so the XML can list fewer
                        // fields than the table has.
                        default:
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                // Delete Entries:
                DeleteResult();
                // Store Error:
                _ErrorMsg = ex.Message;
            }
            finally
            {
                // Kill Open Connections
                CloseAll();
            }

            // This runs outside the try, so it also runs after an error, when the list was just
            // emptied.
            strResult = TableSchemaToXml();

            return strResult;
        }



        /// <summary>
        /// Executes a normal query:
        /// </summary>
        /// <param name="SQLString"></param>
        /// <returns></returns>
        public string QueryFnc(string SQLString)
        {
            // Executes SQLString and returns the supported columns of the first row as a DBData
            // XML document of name, type and value; further rows are ignored.
            string strResult = "";
            _ErrorMsg = "";


              // Delete Result Table:
            DeleteResult();

            try
            {
                _Connection = new OdbcConnection(ConnectionString);
                _Connection.Open();
                _Command = new OdbcCommand(SQLString, _Connection);
                _Reader = _Command.ExecuteReader();


                // Read is called only once, so with no rows the list stays empty and the result is
                // a bare DBData root, with ErrorMsg still empty.
                if (_Reader.Read())
                {
                    for (int i = 0; i < _Reader.FieldCount; i++)
                    {
                        string ColumnName = _Reader.GetName(i);
                        string ColumnType = _Reader.GetFieldType(i).ToString();

                        switch (ColumnType.ToUpper())
                        {
                            case "SYSTEM.STRING":
                                StringEntry cNewStringEntry = new StringEntry(ColumnName);

                                // Each value is read inside its own try, so one failing column
                                // does not drop the row. The catch stores a per-type fallback:
                                // null for strings, dates and byte arrays, and 0 for the numeric
                                // types. GetValue returns DBNull.Value for a database NULL rather
                                // than throwing.
                                try
                                {
                                    cNewStringEntry.Value = _Reader.GetValue(i);
                                }
                                catch
                                {
                                    cNewStringEntry.Value = null;
                                }
                              
                                _Result.Add(cNewStringEntry);
                                break;
                            case "SYSTEM.INT32":
                                Int32Entry cNewInt32Entry = new Int32Entry(ColumnName);

                                try
                                {
                                    cNewInt32Entry.Value = _Reader.GetValue(i);
                                }
                                catch
                                {
                                    cNewInt32Entry.Value = 0;
                                }

                                _Result.Add(cNewInt32Entry);
                                break;
                            case "SYSTEM.BYTE":
                                ByteEntry cNewByteEntry = new ByteEntry(ColumnName);

                                try
                                {
                                    cNewByteEntry.Value = _Reader.GetValue(i);
                                }
                                catch
                                {
                                    cNewByteEntry.Value = 0;
                                }

                                _Result.Add(cNewByteEntry);
                                break;
                            case "SYSTEM.DATETIME":
                                DateEntry cNewDateEntry = new DateEntry(ColumnName);
                                try
                                {
                                    cNewDateEntry.Value = _Reader.GetValue(i);
                                }
                                catch
                                {
                                    cNewDateEntry.Value = null;
                                }

                                _Result.Add(cNewDateEntry);
                                break;
                            case "SYSTEM.DECIMAL":
                                DecimalEntry cNewDecimalEntry = new DecimalEntry(ColumnName);

                                try
                                {
                                    cNewDecimalEntry.Value = _Reader.GetValue(i);
                                }
                                catch
                                {
                                    cNewDecimalEntry.Value = 0;
                                }

                                _Result.Add(cNewDecimalEntry);
                                break;
                            case "SYSTEM.BYTE[]":
                                ByteArrayEntry cNewByteArrayEntry = new ByteArrayEntry(ColumnName);
                                try
                                {
                                    cNewByteArrayEntry.Value = _Reader.GetValue(i);
                                }
                                catch
                                {
                                    cNewByteArrayEntry.Value = null;
                                }

                                _Result.Add(cNewByteArrayEntry);
                                break;

                            // Unsupported column types are skipped as in GetDbSchema, so DBData
                            // can have fewer elements than the query has columns.
                            default:
                                break;
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // Delete Entries:
                DeleteResult();
                // Store Error:
                _ErrorMsg = ex.Message;
            }
            finally
            {
                // Kill Open Connections
                CloseAll();
            }

            // This also runs after the finally block. After an exception, DeleteResult has already
            // dropped any entries added before it failed, so the root comes back empty.
            strResult = TableResultToXml();

            return strResult;
        }


        /// <summary>
        /// Returns Database DataTable Schema Values to XML
        /// </summary>
        /// <returns></returns>
        private string TableSchemaToXml()
        {
            // Produces a DBFields root with one empty element per entry, named after the column
            // and carrying only a Type attribute.
            string strReturnValue = "";

            XDocument             cDocument       = new XDocument();
            XElement              xElements       = new XElement("DBFields");
            XElement              xElement        = null;

            cDocument.Add(xElements);

            foreach(BasicTypeEntry cEntry in _Result)
            {
                // EncodeLocalName escapes characters that are not allowed in XML names, so a
                // column named Order Date becomes Order_x0020_Date instead of making XElement
                // throw; names that are already valid pass through unchanged.
                xElement = new XElement(System.Xml.XmlConvert.EncodeLocalName(cEntry.Name));
                xElement.SetAttributeValue("Type", cEntry.GetXMLTypeString());
                xElements.Add(xElement);
            }

            strReturnValue = GetXmlString(ref cDocument);
           
            return strReturnValue;
        }


        /// <summary>
        /// Returns a "Table" Result to XML
        /// </summary>
        /// <returns></returns>
        private string TableResultToXml()
        {
            string strReturnValue = "";

            XDocument cDocument = new XDocument();
            // Same layout as TableSchemaToXml but under a DBData root, and each element also
            // carries text.
            XElement xElements = new XElement("DBData");
            XElement xElement = null;

            cDocument.Add(xElements);

            foreach (BasicTypeEntry cEntry in _Result)
            {
                xElement = new XElement(System.Xml.XmlConvert.EncodeLocalName(cEntry.Name));
                xElement.SetAttributeValue("Type", cEntry.GetXMLTypeString());
                // The text comes from GetValueString, so each entry type decides how a fallback
                // null or 0 from QueryFnc appears.
                xElement.SetValue(cEntry.GetValueString());
                xElements.Add(xElement);
            }

            strReturnValue = GetXmlString(ref cDocument);
            return strReturnValue;
        }


        /// <summary>
        /// Returns a simple XML String
        /// </summary>
        /// <param name="cDocument"></param>
        /// <returns></returns>
        private static string GetXmlString(ref XDocument cDocument)
        {
            // Writes the document through an XmlTextWriter into an in-memory StringWriter and
            // returns the collected text; no formatting option is set, so the XML is written
            // without indentation.
            StringWriter cSWriter = new StringWriter();

            System.Xml.XmlTextWriter cXmlWriter = new System.Xml.XmlTextWriter(cSWriter);

                cDocument.WriteTo(cXmlWriter);
 
             return cSWriter.ToString();
        }

        #endregion


    }
}
