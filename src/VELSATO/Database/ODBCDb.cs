/*
 * Runs SQL through ODBC and turns the answer into XML strings, keeping one connection, command and
 * reader at a time in fields that CloseAll releases at the end of every call. WriteFnc executes a
 * statement that returns no rows, optionally binding a byte array as an image parameter, and maps
 * the affected row count to 0, -2 or -1, with a message in ErrorMsg. GetDbSchema and QueryFnc
 * empty the shared Result list, fill it with typed entries chosen by each column's .NET type, then
 * serialize it through TableSchemaToXml or TableResultToXml. Because Result is reused, each query
 * replaces the previous one's entries. A failure leaves Result empty, so the returned XML holds
 * only the root element.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using VELSATO.Base;

namespace VELSATO.Database
{
    internal class ODBCDb
    {
        private string _ConnectionString = "";
        private string _ErrorMsg = "";

        /// <summary>
        /// Each public call creates a new connection and command here, and CloseAll nulls them in
        /// its finally block, so these fields hold objects only while a call is running; two
        /// overlapping calls on one instance would share them.
        /// </summary>
        private OdbcConnection _Connection;
        private OdbcCommand _Command;
        private OdbcDataReader _Reader;

        /// <summary>
        /// Shared between the query methods and the XML builders: entries are appended in column
        /// order, and the XML methods emit them in that same order.
        /// </summary>
        private List<BasicTypeEntry> _Result;

        public string ConnectionString { get => _ConnectionString; set => _ConnectionString = value; }
        public string ErrorMsg => _ErrorMsg;
        public List<BasicTypeEntry> Result { get => _Result; set => _Result = value; }

        // public functions
        #region public, global functions

        //-----------------------------------------------------------------------
        // construktor/descructor

        public ODBCDb()
        {
            _Result = new List<BasicTypeEntry>();
        }

        /// <summary>
        /// Repeats the cleanup each call already performs in its finally block, then clears the
        /// entries and drops the list.
        /// </summary>
        ~ODBCDb()
        {
            CloseAll();

            if (_Result != null)
                DeleteResult();

            _Result = null;
        }

        /// <summary>
        /// Closes the connection, disposes the command and reader, and sets every field to null, so
        /// it can run again with nothing open and the next call starts from fresh objects.
        /// </summary>
        private void CloseAll()
        {
            if (_Connection != null)
            {
                if (_Connection.State != System.Data.ConnectionState.Closed)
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

        /// <summary>
        /// ClearResult resets each entry through its own Clear before the list is emptied, so
        /// entries a caller still holds through the Result property are reset too.
        /// </summary>
        private void DeleteResult()
        {
            ClearResult();
            _Result.Clear();
        }

        private void ClearResult()
        {
            foreach (BasicTypeEntry entry in _Result)
            {
                entry.Clear();
            }
        }
        #endregion public, global functions

        /// <summary>
        /// Executes a statement that returns no rows and reduces the affected-row count to a
        /// status: an UPDATE touching 3 rows gives 3, which becomes 0 with "Databaseaction OK!",
        /// while one touching no rows gives 0 and becomes -2. An exception yields -1 with its
        /// message in ErrorMsg.
        /// </summary>
        public int WriteFnc(string SQLString)
        {
            _ErrorMsg = "";
            int nret = 0;

            try
            {
                _Connection = new OdbcConnection(ConnectionString);
                _Connection.Open();
                _Command = new OdbcCommand(SQLString, _Connection);
                nret = _Command.ExecuteNonQuery();

                // ExecuteNonQuery reports -1 for statements that do not count rows, so those also
                // land in the -2 branch.
                if (nret >= 1)
                {
                    _ErrorMsg = "Databaseaction OK!";
                    nret = 0;
                }
                else
                {
                    _ErrorMsg = "Dataset not written to database!";
                    nret = -2;
                }
            }
            catch (Exception e)
            {
                nret = -1;
                _ErrorMsg = e.Message;
            }
            finally
            {
                CloseAll();
            }

            return nret;
        }

        /// <summary>
        /// writes the images into the database
        /// </summary>
        /// <param name="SQLString">insert image into databasetable (column,value) values (@image,image)</param>
        /// <param name="bImage">the bytes of the image</param>
        /// <returns>
        /// 0: ok
        /// -1: exception
        /// -2: no record added
        /// </returns>
        /// <example>
        /// string sqlquery = "INSERT INTO ";
        /// sqlquery += tablename;
        /// sqlquery += " ([Picture]) values (@image)";
        /// 
        /// OdbcDb.WriteFnc(sqlquery, bImage)
        /// </example>
        public int WriteFnc(string SQLString, byte[] bImage)
        {
            _ErrorMsg = "";
            int nret = 0;

            try
            {
                _Connection = new OdbcConnection(ConnectionString);
                _Connection.Open();
                _Command = new OdbcCommand(SQLString, _Connection);

                // A null array adds no parameter, so the command runs exactly as the SQL text
                // reads.
                if (bImage != null)
                {
                    // The type is set to Image both in the Add call and on the next line, and the
                    // byte array is bound as the value.
                    OdbcParameter odbcPar = _Command.Parameters.Add("@image", OdbcType.Image);
                    odbcPar.OdbcType = OdbcType.Image;
                    odbcPar.Value = bImage;
                }

                nret = _Command.ExecuteNonQuery();

                if (nret >= 1)
                {
                    _ErrorMsg = "Databaseaction OK!";
                    nret = 0;
                }
                else
                {
                    _ErrorMsg = "Dataset not written to database!";
                    nret = -2;
                }
            }
            catch (Exception e)
            {
                nret = -1;
                _ErrorMsg = e.Message;
            }
            finally
            {
                CloseAll();
            }

            return nret;
        }

        /// <summary>
        /// Returns the column layout of a table or query as XML without reading any row. With
        /// IsSQLStatement false, Parameter is a table name wrapped into SELECT * FROM name WHERE
        /// 0=1, whose always-false condition returns the columns but no data; with true, Parameter
        /// is run as given. For a table with columns Id (Int32) and Name (String), Result gets an
        /// Int32Entry and then a StringEntry.
        /// </summary>
        public string GetDbSchema(string Parameter, bool IsSQLStatement = false)
        {
            string Schema = "";
            _ErrorMsg = "";

            // The previous call's entries are removed first, so the schema lists only this table's
            // columns.
            DeleteResult();

            try
            {
                // open
                _Connection = new OdbcConnection(ConnectionString);
                _Connection.Open();

                if (IsSQLStatement == true)
                    _Command = new OdbcCommand(Parameter, _Connection);
                else
                    _Command = new OdbcCommand("SELECT * FROM " + Parameter + " WHERE 0=1", _Connection);

                _Reader = _Command.ExecuteReader();

                // read
                {
                    for (int i = 0; i < _Reader.FieldCount; ++i)
                    {
                        string fieldname = _Reader.GetName(i);
                        string fieldtype = _Reader.GetFieldType(i).ToString();

                        // Only these six .NET types produce an entry; a column of any other type,
                        // such as System.Double or System.Boolean, is left out of the schema
                        // without an error.
                        switch (fieldtype.ToUpper())
                        {
                            case "SYSTEM.STRING":
                                _Result.Add(new StringEntry(fieldname));
                                break;

                            case "SYSTEM.INT32":
                                _Result.Add(new Int32Entry(fieldname));
                                break;

                            case "SYSTEM.BYTE":
                                _Result.Add(new ByteEntry(fieldname));
                                break;

                            case "SYSTEM.DATETIME":
                                _Result.Add(new DateEntry(fieldname));
                                break;

                            case "SYSTEM.DECIMAL":
                                _Result.Add(new DecimalEntry(fieldname));
                                break;

                            case "SYSTEM.BYTE[]":
                                _Result.Add(new ByteArrayEntry(fieldname));
                                break;
                        }
                    }
                }
            }
            catch (Exception Exep)
            {
                // On any failure the partly filled list is emptied, so the XML below holds just
                // the root element, and ErrorMsg says why.
                DeleteResult();
                _ErrorMsg = Exep.Message;
            }
            finally
            {
                CloseAll();
            }

            // Serialization runs after CloseAll, so the connection is already released. If
            // building the XML throws, the list is emptied and the XML is built again, this time
            // with no entries to turn into elements.
            try
            {
                Schema = TableSchemaToXml();
            }
            catch (Exception Exep)
            {
                DeleteResult();
                _ErrorMsg = Exep.Message;
                Schema = TableSchemaToXml();
            }

            return Schema;
        }


        /// <summary>
        /// build the output
        /// </summary>
        public virtual string QueryFnc(string SQLString)
        {
            // Builds an XML document from the first answer row, one element per supported column,
            // named after the column and carrying its type and value.
            string output = "";
            _ErrorMsg = "";

            DeleteResult();

            try
            {
                // open
                _Connection = new OdbcConnection(ConnectionString);
                _Connection.Open();
                _Command = new OdbcCommand(SQLString, _Connection);
                _Reader = _Command.ExecuteReader();

                // decode answer
                if (_Reader.Read())
                {
                    // Reached only when Read found a row. Read is called once, so this loop covers
                    // only the first row, and later rows never reach Result.
                    for (int i = 0; i < _Reader.FieldCount; ++i)
                    {
                        string fieldname = _Reader.GetName(i);
                        string fieldtype = _Reader.GetFieldType(i).ToString();

                        // As in GetDbSchema, columns of other types are skipped. Each case reads
                        // its value in its own try block and, if the entry rejects it, falls back
                        // to null for string, date and byte array entries and to 0 for numeric
                        // ones, so one bad field does not abort the row.
                        switch (fieldtype.ToUpper())
                        {
                            case "SYSTEM.STRING":
                                {
                                    StringEntry e = new StringEntry(fieldname);
                                    try
                                    {
                                        e.Value = _Reader.GetValue(i);
                                    }
                                    catch { e.Value = null; }
                                    _Result.Add(e);
                                }
                                break;

                            case "SYSTEM.INT32":
                                {
                                    Int32Entry e = new Int32Entry(fieldname);
                                    try
                                    {
                                        e.Value = _Reader.GetValue(i);
                                    }
                                    catch { e.Value = 0; }
                                    _Result.Add(e);
                                }
                                break;

                            case "SYSTEM.BYTE":
                                {
                                    ByteEntry e = new ByteEntry(fieldname);
                                    try
                                    {
                                        e.Value = _Reader.GetValue(i);
                                    }
                                    catch { e.Value = 0; }
                                    _Result.Add(e);
                                }
                                break;

                            case "SYSTEM.DATETIME":
                                {
                                    DateEntry e = new DateEntry(fieldname);
                                    try
                                    {
                                        e.Value = _Reader.GetValue(i);
                                    }
                                    catch { e.Value = null; }
                                    _Result.Add(e);
                                }
                                break;

                            case "SYSTEM.DECIMAL":
                                {
                                    DecimalEntry e = new DecimalEntry(fieldname);
                                    try
                                    {
                                        e.Value = _Reader.GetValue(i);
                                    }
                                    catch { e.Value = 0; }
                                    _Result.Add(e);
                                }
                                break;

                            case "SYSTEM.BYTE[]":
                                {
                                    ByteArrayEntry e = new ByteArrayEntry(fieldname);
                                    try
                                    {
                                        e.Value = _Reader.GetValue(i);
                                    }
                                    catch { e.Value = null; }
                                    _Result.Add(e);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception Exep)
            {
                DeleteResult();
                _ErrorMsg = Exep.Message;
            }
            finally
            {
                CloseAll();
            }

            try
            {
                output = TableResultToXml();
            }
            catch (Exception Exep)
            {
                DeleteResult();
                _ErrorMsg = Exep.Message;
                output = TableResultToXml();
            }

            return output;
        }

        /// <summary>
        /// Produces a DBFields root with one empty child per entry, each carrying only a Type
        /// attribute supplied by the entry.
        /// </summary>
        private string TableSchemaToXml()
        {
            string output = "";

            // table schema
            XDocument document = new XDocument();
            XElement table;
            XElement element;

            // add schema
            table = new XElement("DBFields");
            document.Add(table);

            foreach (BasicTypeEntry entry in _Result)
            {
                // Column names become XML element names. A name with spaces or a leading digit
                // makes XElement throw, and the caller reports that through ErrorMsg.
                element = new XElement(entry.Name);
                element.SetAttributeValue("Type", entry.GetXMLTypeString());
                table.Add(element);
            }

            // get as testring
            output = GetXmlString(ref document);

            return output;
        }

        /// <summary>
        /// Works like TableSchemaToXml, but under a DBData root and with each element's text set to
        /// the entry's value string.
        /// </summary>
        private string TableResultToXml()
        {
            string output = "";

            // table data
            XDocument document = new XDocument();
            XElement table;
            XElement element;

            // add data
            table = new XElement("DBData");
            document.Add(table);

            foreach (BasicTypeEntry entry in _Result)
            {
                // The same element-name limit applies here; an invalid column name throws, and
                // QueryFnc then returns the empty DBData document.
                element = new XElement(entry.Name);
                element.SetAttributeValue("Type", entry.GetXMLTypeString());
                element.SetValue(entry.GetValueString());
                table.Add(element);
            }

            // get as testring
            output = GetXmlString(ref document);

            return output;
        }

        // helper functions
        #region helper functions

        private static string GetXmlString(ref XDocument cDocument)
        {
            // The document is written through an XmlTextWriter into a StringWriter, and the
            // StringWriter's buffer is returned as the result.
            StringWriter writer = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(writer);

            cDocument.WriteTo(xtw);

            return writer.ToString();
        }

        #endregion helper functions
    }
}
